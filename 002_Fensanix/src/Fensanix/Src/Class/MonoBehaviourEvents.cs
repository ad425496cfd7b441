/*
 * Dispatches named lists of callbacks from Unity lifecycle messages. Awake, Start, OnEnable (as
 * Reset), Update and OnDestroy (as Terminate) each run the delegates registered under the matching
 * name, and Update passes Time.deltaTime as the only argument. Adding or removing a callback while
 * a list is running is queued per event name and applied when the run finishes, because changing
 * an ArrayList during foreach would throw. The Update list is also kept in a field, so each frame
 * skips the name lookup.
 */
using UnityEngine;
using System.Collections;

namespace Fensanix
{
    public class MonoBehaviourEvents : InstanceArchive
	{
        #region >> Fields
        private enum EventOp
        {
            Add,
            Remove,
        }
        private class AwaiterData
        {
            public readonly EventOp op;
            public readonly Util.BaseDelegateParams func;

            public AwaiterData(EventOp _op, Util.BaseDelegateParams _func)
            {
                op = _op;
                func = _func;
            }
        }

        public static readonly string AwakeEvent = "Awake";
        public static readonly string StartEvent = "Start";
        public static readonly string ResetEvent = "Reset";
        public static readonly string UpdateEvent = "Update";
        public static readonly string TerminateEvent = "Terminate";

        /// <summary>
        /// Maps event names to ArrayLists of Util.BaseDelegateParams; created in Awake when still
        /// null.
        /// </summary>
        private Hashtable events;
        private ArrayList updateEvents = new ArrayList();
		/// <summary>
		/// Maps event names to queued AwaiterData; filled only while calling is true and drained by
		/// CheckAwaiters.
		/// </summary>
		private Hashtable awaiters = new Hashtable();

        /// <summary>
        /// True while a callback list runs; AddEvent and RemoveEvent queue their change instead of
        /// editing the list then.
        /// </summary>
        private bool calling;
        #endregion

        #region >> Properties
        public Hashtable Events { get { return events; } }
        #endregion

        #region >> Methods
        /// <summary>
        /// Uses the given table as is and reuses its Update list, creating and storing one when it
        /// is missing, so OnUpdate stays in step with the table.
        /// </summary>
        public void ReplaceEvents(Hashtable _events)
        {
            events = _events;
            updateEvents = events[UpdateEvent] as ArrayList;
            if (updateEvents == null)
                updateEvents = new ArrayList();
            events[UpdateEvent] = updateEvents;
        }

        private void Wait(EventOp _op, string _event, Util.BaseDelegateParams _delegate)
        {
            ArrayList subAwaiters = awaiters[_event] as ArrayList;
            if (subAwaiters == null)
                awaiters.Add(_event, subAwaiters = new ArrayList());
            subAwaiters.Add(new AwaiterData(_op, _delegate));
        }

        /// <summary>
        /// A delegate already in the list is not added twice, and a new name gets its own list.
        /// </summary>
        public void AddEvent(string _event, Util.BaseDelegateParams _delegate)
        {
            if (calling)
            {
                Wait(EventOp.Add, _event, _delegate);
                return;
            }

            ArrayList subEvents = events[_event] as ArrayList;
            if (subEvents == null)
                events.Add(_event, subEvents = new ArrayList());

            if (!subEvents.Contains(_delegate))
                subEvents.Add(_delegate);
        }
        /// <summary>
        /// Unknown names and absent delegates are ignored.
        /// </summary>
        public void RemoveEvent(string _event, Util.BaseDelegateParams _delegate)
        {
            if (calling)
            {
                Wait(EventOp.Remove, _event, _delegate);
                return;
            }

            ArrayList subEvents = events[_event] as ArrayList;
            if (subEvents == null)
                return;

            subEvents.Remove(_delegate);
        }

        private void CallEvents(string _event)
        {
            ArrayList subEvents = events[_event] as ArrayList;
            if (subEvents == null)
                return;

            CallEvents(subEvents);
        }

        /// <summary>
        /// Applies queued changes in order for each event. calling is false here, so AddEvent and
        /// RemoveEvent edit the lists directly. The order between different event names follows
        /// Hashtable enumeration.
        /// </summary>
        private void CheckAwaiters()
        {
            //wait 없으면 무시
            foreach (DictionaryEntry e in awaiters)
            {
                foreach (AwaiterData ad in e.Value as ArrayList)
                {
                    switch (ad.op)
                    {
                        case EventOp.Add:
                            AddEvent(e.Key as string, ad.func);
                            break;
                        default:
                            RemoveEvent(e.Key as string, ad.func);
                            break;
                    }
                }
            }
            awaiters.Clear();
        }

        /// <summary>
        /// Named events receive an empty argument array; only Update passes deltaTime.
        /// </summary>
        private void CallEvents(ArrayList _events, params object[] _params)
        {
            calling = true;
            foreach (Util.BaseDelegateParams e in _events)
                e(_params);
            calling = false;

            CheckAwaiters();
        }
        protected virtual void OnAwake()
        {
            CallEvents(AwakeEvent);
        }
        protected virtual void OnStart()
        {
            CallEvents(StartEvent);
        }
        protected virtual void OnReset()
        {
            CallEvents(ResetEvent);
        }
        protected virtual void OnUpdate()
        {
            CallEvents(updateEvents, Time.deltaTime);
        }
        protected virtual void OnTerminate()
        {
            CallEvents(TerminateEvent);
        }
        #endregion

        #region >> Functions
        private void InitCachedData()
        {
            // Registers the list created with the field, so OnUpdate and the table share one
            // Update list.
            events.Add(UpdateEvent, updateEvents);
        }
        private void Init()
        {
            if (events == null)
                events = new Hashtable();
            InitCachedData();
        }

        private void Awake()
        {
            // Init runs before OnAwake so events exists when the Awake callbacks fire.
            Init();
            OnAwake();
        }
        private void Start()
        {
            OnStart();
        }
        private void OnEnable()
        {
            OnReset();
        }
        private void Update()
        {
            OnUpdate();
        }
        private void OnDestroy()
        {
            OnTerminate();
        }

        public void _StartCoroutine(IEnumerator _e)
        {
            // Lets code outside this component start a coroutine on it.
            StartCoroutine(_e);
        }
        #endregion
    }
}
