/*
 * Runs callbacks after a delay measured in the seconds passed to the Update event. Init subscribes
 * OnUpdate to the Update event of the MonoBehaviourEvents in the given container. Each update
 * subtracts the frame's delta from every pending entry, then calls and removes those at zero or
 * below. A Clear called from inside a callback is deferred through the updating and clear flags
 * and then drops every entry.
 */
using System.Collections;

namespace Fensanix
{
    public class TimeTrigger : InstanceArchive.IInstace
    {
        #region >> Fields
        private class Instance
        {
            public float time;
            public readonly Util.BaseDelegateParams listener;
            public readonly object[] listenerParams;

            public Instance(float _time, Util.BaseDelegateParams _listener, object[] _listenerParams)
            {
                time = _time;
                listener = _listener;
                listenerParams = _listenerParams;
            }

            public void Call()
            {
                listener(listenerParams);
            }
        }
        private ArrayList instances = new ArrayList();
        private bool updating;
        private bool clear;
        #endregion

        #region >> Properties
        public int Count { get { return instances.Count; } }
        #endregion

        #region >> Methods
        public void Init(object[] _params)
        {
            // Expects exactly one argument, an IMBEventsContainer; until this runs, no entry
            // counts down.
            Util.CheckCondition(_params.Length == 1);
            (_params[0] as IMBEventsContainer).MBEvents.AddEvent(MonoBehaviourEvents.UpdateEvent, OnUpdate);
        }

        public void Add(float _time, Util.BaseDelegateParams _listener, params object[] _listenerParams)
        {
            // Example: a _time of 1.0 with updates of 0.4 goes to 0.6, 0.2 and then -0.2, so the
            // listener fires on the third update. A time of zero or less fires on the next update.
            instances.Add(new Instance(_time, _listener, _listenerParams));
        }
        public void Clear()
        {
            if (updating)
            {
                clear = true;
                return;
            }

            instances.Clear();
        }
        #endregion

        #region >> Functions
        private void OnUpdate(object[] _params)
        {
            updating = true;

            float deltaTime = (float)_params[0];
            ArrayList clearInsts = new ArrayList();
            // Iterating a copy lets listeners Add new entries during the loop; those are not
            // counted down until the next update.
            foreach (Instance i in new ArrayList(instances))
            {
                i.time -= deltaTime;
                if (i.time <= 0f)
                {
                    i.Call();
                    clearInsts.Add(i);

                    // A listener called Clear, so the rest of this pass is skipped and every entry
                    // is removed, including ones just added.
                    if (clear)
                    {
                        updating = false;
                        clear = false;
                        Clear();
                        return;
                    }
                }
            }
            foreach (Instance i in clearInsts)
                instances.Remove(i);
            updating = false;
        }
        #endregion
    }
}
