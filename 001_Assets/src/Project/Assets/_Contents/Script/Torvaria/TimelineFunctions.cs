/*
 * On Start, unless disabled, it starts one coroutine per event entry; each waits the entry's time
 * and then calls that entry's events, skipping null ones.
 */
using AdvancedInspector;
using Fensanix;
using UnityEngine;

using System.Collections;

namespace Torvaria
{
    [AdvancedInspector(true)]
    public class TimelineFunctions : MonoBehaviour
    {
        [System.Serializable]
        [AdvancedInspector(true)]
        public class EventInfo
        {
            public float time;
            [CreateDerived]
            public ATemplateBaseEvent[] func;
        }

        public bool disable;
        public EventInfo[] events;

        void OnTime(object[] _params)
        {
            EventInfo ei = _params[0] as EventInfo;
            foreach (ATemplateBaseEvent e in ei.func)
            {
                if (e == null)
                {
                    continue;
                }
                e.Call();
            }
        }
        IEnumerator CoroutineCallAfterSeconds(EventInfo _ei)
        {
            // A time of 0 or less skips the wait, so those events fire inside the Start call
            // itself.
            if (_ei.time > 0f)
            {
                // WaitForSeconds uses scaled time, so changes to the time scale stretch or shrink
                // the wait.
                yield return new WaitForSeconds(_ei.time);
            }
            // The entry is wrapped in an object array to match OnTime's parameter shape.
            OnTime(new object[] { _ei });
        }
        void Start()
        {
            if (disable)
            {
                return;
            }
            foreach (EventInfo ei in events)
            {
                StartCoroutine(CoroutineCallAfterSeconds(ei));
            }
        }
    }
}
