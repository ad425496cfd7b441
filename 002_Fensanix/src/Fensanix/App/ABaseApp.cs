/*
 * Keeps one app object that survives scene loads. The first to Awake becomes Inst and creates
 * FunctionCollection if needed, and later copies destroy themselves before OnAwake runs. SendMsg
 * passes a message to the broadcast when an app exists and otherwise drops it.
 */
using UnityEngine;

namespace Fensanix.App
{
    /// <summary>
    /// 씬이 바뀌어도 남는 앱 객체: 하나만 있고, 메시지를 씬에 알린다.
    /// </summary>
    public abstract class ABaseApp : BaseBroadCaster
    {
        private static ABaseApp instApp;

        public static ABaseApp Inst { get { return instApp; } }

        public static void SendMsg(AMessage _msg)
        {
            if (instApp != null)
                instApp.Broadcast(_msg);
        }

        protected virtual void OnAwake()
        {
        }

        protected virtual void OnStart()
        {
        }

        private void Awake()
        {
            // The return stops a duplicate's Awake from running OnAwake before the deferred
            // Destroy takes effect.
            if (instApp != null && instApp != this)
            {
                Destroy(gameObject);
                return;
            }
            instApp = this;
            DontDestroyOnLoad(gameObject);
            if (FunctionCollection.Inst == null)
                FunctionCollection.Inst = new FunctionCollection();
            OnAwake();
        }

        private void Start()
        {
            OnStart();
        }

        private void OnDestroy()
        {
            // Only the registered instance clears Inst, so a destroyed duplicate leaves the live
            // app in place.
            if (instApp == this)
                instApp = null;
        }
    }
}
