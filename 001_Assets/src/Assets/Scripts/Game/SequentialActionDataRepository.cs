/*
 * Loads the rows of the AI table provided by GameDataRepository and groups them by each row's hp
 * value. Each group goes into a SortedDictionary, so Actions lists the groups in ascending hp
 * order. Load must run before Actions holds anything.
 */
using UnityEngine;
using System.Collections;
using Fensanix;

namespace Torvaria
{

    public class SequentialActionDataRepository : MonoBehaviour
    {
        public static class Key
        {
            public static readonly int count_act = 8;
            public static readonly string id = "id";
            public static readonly string hp = "hp";
            public static readonly string act = "act";
            public static readonly string delay = "delay";
        }


        /// <summary>
        /// Maps an hp value to the list of rows that share it. Rows with the same hp follow
        /// Hashtable enumeration order, which is not defined.
        /// </summary>
        private System.Collections.Generic.SortedDictionary<int, ArrayList> actions = new System.Collections.Generic.SortedDictionary<int, ArrayList>();
        public System.Collections.Generic.SortedDictionary<int, ArrayList> Actions { get { return actions; } }

        public void Load()
        {
            // Clearing first makes repeated loads replace the groups rather than append duplicate
            // rows to them.
            actions.Clear();

            Hashtable datas = GameDataRepository.Inst.GetMamanAITableData();
            ANewGDR.AHandle handle = GameDataRepository.Inst.GetMamanAITableHandle();

            foreach (DictionaryEntry pair in datas)
            {
                ANewGDR.AData data = ANewGDR.Inst.GetData(handle, (string)pair.Key);

                ArrayList inner = null;
                // Rows whose hp values are equal share one list.
                int hp = data.GetValueInt(Key.hp);

                if (false == actions.ContainsKey(hp))
                {
                    inner = new ArrayList();
                    actions.Add(hp, inner);
                }
                else
                {
                    inner = actions[hp];
                }

                inner.Add(data);
            }
        }
    }
}
