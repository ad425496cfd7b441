/*
 * Inspector monitor for one ActionAgent. Awake picks the agent from the player character, the
 * explicit target or this object, in that order of priority. It subscribes to the agent's action
 * start, moving-animation, death and destination events, and starts a coroutine that copies the
 * last action error and knock-down state into public fields. Each handler logs only while its Log
 * flag is on, so flags can be toggled live.
 */
using UnityEngine;
using System.Collections;
using Fensanix.Action;
using static Fensanix.Util;
using Torvaria;

namespace Test
{
    public class ActionAgentViewer : MonoBehaviour
    {
        #region Declare
        private ActionAgent targetAgent;

        #region inner class
        [System.Serializable]
        public class Setting
        {
            public GameObject target;
            public bool pc;
            public float updateFrequency = 0.35f;
        }

        [System.Serializable]
        public class Log
        {
            public bool action;
            public bool movingAnimation;
            public bool death;
            public bool move;
        }
        #endregion

        #region Spectator
        public Setting setting = new Setting();

        public Log log = new Log();

        public AActionAgent.PlayActionError LastError;

        public bool KnockDown;
        #endregion
        #endregion

        #region Entry Point
        void Awake()
        {
            if (setting.pc)
            {
                targetAgent = ActionAgent.Get(Torvaria.References.Inst.pc.PlayerGameObject);
            }
            else if (setting.target != null)
            {
                targetAgent = ActionAgent.Get(setting.target);
            }
            else
            {
                targetAgent = ActionAgent.Get(gameObject);
            }

            // The controller must be an AActionController and also an ActionController, since both
            // as-casts yield null otherwise and the subscriptions throw.
            AActionController ac = targetAgent.GetAC() as AActionController;
            ac.eventOnStartAction += OnStartAction;
            (ac as ActionController)._MovingAnimation.eventOnSetActive += OnSetActiveMA;
            targetAgent._Stat.eventOnDie += OnDie;
            targetAgent.Motor.eventOnSetDestination += OnSetDestination;

            // Started by name, so the string must match the coroutine method's name.
            StartCoroutine("CoroutineUpdate");
        }

        #endregion

        #region Private Functions

        private void UpdateProperties()
        {
            LastError = targetAgent.LastError;
            KnockDown = targetAgent.GetAC().DownState;
        }
        #endregion

        #region Coroutine

        private IEnumerator CoroutineUpdate()
        {
            while (true)
            {
                // The wait comes first, so fields first refresh after one interval; at 0.35
                // seconds that is about three refreshes a second.
                yield return new WaitForSeconds(setting.updateFrequency);

                UpdateProperties();
            }
        }
        #endregion

        #region Event
        void OnStartAction(object[] _params)
        {
            if (!log.action)
            {
                return;
            }

            Debug.Log("OnStartAction: " + targetAgent.gameObject.name + ", " + (targetAgent.Target != null ? targetAgent.Target.name : "null"));
        }

        void OnSetActiveMA(object[] _params)
        {
            if (!log.movingAnimation)
            {
                return;
            }

            // Index 1 of the event data holds the active flag.
            Debug.Log("OnSetActiveMA: " + (bool)_params[1] + ", " + targetAgent.gameObject.name);
        }

        void OnDie(object[] _params)
        {
            if (!log.death)
            {
                return;
            }

            Debug.Log("OnDie: " + targetAgent.gameObject.name);
        }

        void OnSetDestination(object[] _params)
        {
            if (!log.move)
            {
                return;
            }

            Debug.Log("OnSetDestination" + targetAgent.gameObject.name);
        }
        #endregion
    }
}
