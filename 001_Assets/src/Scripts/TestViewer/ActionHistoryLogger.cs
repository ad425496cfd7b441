/*
 * Keeps a rolling, inspector-visible history of action events for the agent on this object. Awake
 * subscribes to the controller's start and end of action, damage and knock-down events, and each
 * handler appends a frame-stamped line through Add. A coroutine hooks AIController events once
 * that component appears, toggles a moving-animation log from logMovingAnim, and once a second
 * copies up to 100 of the newest entries into log, newest first.
 */
using UnityEngine;
using System.Collections;
using Torvaria;
using Fensanix.Action;
using static Fensanix.ANewGDR;
using static Fensanix.Util;
using System.Collections.Generic;

namespace Test
{
    public class ActionHistoryLogger : MonoBehaviour
    {
        #region Declare
        /// <summary>
        /// Sets both the size of the visible log array and the trimming step in Add.
        /// </summary>
        private static readonly int ItemCount = 100;

        public bool logMovingAnim;
        #endregion

        #region Spectator
        private AActionAgent agent;

        public string[] log = new string[ItemCount];
        #endregion

        #region Fields
        private ArrayList list = new ArrayList();
        #endregion

        #region Entry Point
        void Awake()
        {
            agent = ActionAgent.Get(gameObject);
            AActionController ac = agent.GetAC() as AActionController;

            ac.eventOnStartAction += OnStartAction;
            ac.eventOnEndAction += OnEndAction;
            ac.eventOnStartDamaged += OnStartDamaged;
            ac.eventOnEndDamaged += OnEndDamaged;
            ac.eventOnStartKnockDown += OnStartKnockDown;
            ac.eventOnEndKnockDown += OnEndKnockDown;

            StartCoroutine("CoroutineUpdate");
        }
        #endregion

        #region Event
        void OnAIAction(object[] _params)
        {
            bool isActive = (bool)_params[0];
            // The state arrives as a boxed int and must be unboxed as int before the enum cast.
            AIController.ActionState state = (AIController.ActionState)(int)_params[1];

            Add("[" + Time.frameCount + "]OnAIAction: " + isActive + ", " + state.ToString());
        }

        void OnAIEnabled(object[] _params)
        {
            bool isEnabled = (bool)_params[0];
            Add("[" + Time.frameCount + "]OnAIEnabled: " + isEnabled);
        }

        void OnLogMovingAnim(object[] _params)
        {
            bool active = (bool)_params[1];

            Debug.Log(gameObject.name + ", SetActive: " + active);
        }
        #endregion

        #region Coroutine
        private IEnumerator CoroutineUpdate()
        {
            AIController aiController = null;
            // Fetched once, so the controller must already be an ActionController when the
            // coroutine starts.
            IMovingAnimation ma = (agent.GetAC() as ActionController)._MovingAnimation;

            while (true)
            {
                // Retried each loop until an AIController is found, then subscribed only once.
                if (aiController == null)
                {
                    aiController = GetComponent<AIController>();

                    if (aiController != null)
                    {
                        aiController.eventOnAction += OnAIAction;
                        aiController.eventOnEnable += OnAIEnabled;
                    }
                }

                if (logMovingAnim)
                {
                    // Removing before adding keeps a single subscription even though this runs
                    // every second.
                    ma.eventOnSetActive -= OnLogMovingAnim;
                    ma.eventOnSetActive += OnLogMovingAnim;
                }
                else
                {
                    ma.eventOnSetActive -= OnLogMovingAnim;
                }

                yield return new WaitForSeconds(1f);

                // E.g. with 150 entries, min is 50 and begin is 149, so entries 149 down to 50
                // fill log[0] to log[99]. With 30 entries only log[0] to log[29] are written, and
                // the rest keep their earlier text.
                int min = Mathf.Max(list.Count - ItemCount, 0);

                int begin = list.Count - 1;
                for (int i = begin; i >= min; i--)
                {
                    log[begin - i] = list[i] as string;
                }
            }
        }
        #endregion

        #region Private Functions
        private void Add(string _s)
        {
            list.Add(_s);

            // When the list reaches 200 entries the oldest 100 are dropped, so after the first
            // trim it holds between 100 and 199 entries.
            if (list.Count >= ItemCount * 2)
            {
                list.RemoveRange(0, ItemCount);
            }
        }
        #endregion

        #region Event
        void OnStartAction(object[] _params)
        {
            AData data = _params[0] as AData;
            // The action is identified by its act_id from the skill table data.
            Add("[" + Time.frameCount + "]StartAction: " + data.GetValueInt(SkillTableKey.act_id));
        }

        void OnEndAction(object[] _params)
        {
            AData data = _params[0] as AData;
            Add("[" + Time.frameCount + "]EndAction: " + data.GetValueInt(SkillTableKey.act_id));
        }

        void OnCancelAction(object[] _params)
        {
            AData data = _params[0] as AData;
            Add("[" + Time.frameCount + "]CancelAction: " + data.GetValueInt(SkillTableKey.act_id));
        }

        void OnStartDamaged(object[] _params)
        {
            Add("[" + Time.frameCount + "]StartDamaged");
        }

        void OnEndDamaged(object[] _params)
        {
            Add("[" + Time.frameCount + "]EndDamaged");
        }

        void OnStartKnockDown(object[] _params)
        {
            Add("[" + Time.frameCount + "]StartKnockDown");
        }

        void OnEndKnockDown(object[] _params)
        {
            Add("[" + Time.frameCount + "]EndKnockDown");
        }
        #endregion
    }
}
