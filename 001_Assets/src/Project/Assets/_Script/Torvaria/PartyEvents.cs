/*
 * Subscribes to the death event of each party member at Start. One frame after any death, it runs
 * the solo events if the party list then holds exactly one agent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;

namespace Torvaria
{
    [AdvancedInspector(true)]
    public class PartyEvents : MonoBehaviour
    {
        [CreateDerived]
        [Tooltip("아군 한기만 남고 모두 죽었을 때")]
        public ATemplateBaseEvent[] funcOnSolo;

        void Start()
        {
            // Only agents in the party at Start are watched; members added later are not
            // subscribed.
            foreach (ActionAgent a in Summoner.GetParty())
            {
                a._Stat.eventOnDie += OnDied;
            }
        }

        IEnumerator CoroutineOnDied(object[] _params)
        {
            // The count is read a frame after the death, not inside the death event itself.
            yield return null;
            ArrayList list = Summoner.GetParty();
            if (list.Count == 1)
            {
                OnSolo();
            }
        }

        void OnDied(object[] _params)
        {
            StartCoroutine(CoroutineOnDied(_params));
        }
        void OnSolo()
        {
            CheckCall(funcOnSolo);
        }

        void CheckCall(ATemplateBaseEvent[] _events)
        {
            // A null array is ignored, and null entries are skipped below.
            if (_events == null)
            {
                return;
            }
            foreach (ATemplateBaseEvent bed in _events)
            {
                if (bed == null)
                {
                    continue;
                }
                bed.Call();
            }
        }
    }
}
