/*
 * Replays the sibling FCHelperOnEvent's function list at once, skipping the chosen indices.
 * Entries are grouped by delay, the delays are sorted ascending, and each group is called in turn
 * without waiting out its delay.
 */
using UnityEngine;

using System.Collections;

using Fensanix;

namespace Torvaria
{
    [RequireComponent(typeof(FCHelperOnEvent))]
    public class SkipFCHelperOnEvent : ASkipProcessor
    {
        public int[] ignoreIndices;

        bool IsIgnore(int _check)
        {
            foreach (int ignoreIndex in ignoreIndices)
            {
                if (ignoreIndex == _check)
                {
                    return true;
                }
            }
            return false;
        }

        public override void Do()
        {
            FCHelperOnEvent helperEvent = GetComponent<FCHelperOnEvent>();

            ArrayList delayList = new ArrayList();
            Hashtable delayHash = new Hashtable();

            for (int i = 0; i < helperEvent.functions.functions.Length; i++)
            {
                if (IsIgnore(i))
                {
                    continue;
                }
                FCHelperEX.HelperEX item = helperEvent.functions.functions[i];
                // Hashtable keys compare boxed floats by value, so equal delays share one list and
                // delayList holds each delay once.
                ArrayList list = delayHash[item.delay] as ArrayList;
                if (list == null)
                {
                    delayHash.Add(item.delay, list = new ArrayList());
                    delayList.Add(item.delay);
                }
                list.Add(item);
            }
            // Example: delays 0.5, 0, 0.5 with index 1 ignored give a single group at 0.5 that
            // holds entries 0 and 2, in that order.
            delayList.Sort();

            foreach (float delay in delayList)
            {
                // Within a group, entries keep their original index order.
                foreach (FCHelperEX.HelperEX item in delayHash[delay] as ArrayList)
                {
                    FunctionCollection.Inst.Call(item);
                }
            }
        }
    }
}
