/*
 * Watches an agent's HP change event and fires each configured threshold that the incoming damage
 * crosses, from the current rate down to the rate after damage.
 */
using UnityEngine;


namespace Torvaria
{
    public class ImpEventOnChangeHP : MonoBehaviour
    {
        EventOnChangeHP[] datas;
        ActionAgent agent;

        public void Init(ActionAgent _agent, EventOnChangeHP[] _data)
        {
            agent = _agent;
            datas = _data;
            agent._Stat.eventOnChangeHP += OnChangeHP;
        }

        private void OnChangeHP(object[] _params)
        {
            // The rates are read from the Stat of the agent in slot 1, not from the agent passed
            // to Init.
            ActionAgent from = _params[1] as ActionAgent;
            float damage = (float)_params[2];
            
            Stat stat = from._Stat as Stat;
            // Example: HPRate 0.8 with HP 80 of HPMax 100 and damage 40 gives 0.4, so a 0.5
            // threshold fires while 0.9 and 0.3 do not.
            float inputHPRate = (stat.HP - damage) / stat.HPMax;
            foreach (EventOnChangeHP d in datas)
            {
                if (d.hpRate < stat.HPRate)
                {
                    continue;
                }
                if (d.hpRate > inputHPRate)
                {
                    continue;
                }
                d.Call();
            }
        }
    }
}
