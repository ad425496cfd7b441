// Stand-in for the Unity engine (UnityEngine): headless object model (Component, Behaviour, MonoBehaviour); not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }
        public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
        public string tag { get { return m_GameObject != null ? m_GameObject.tag : "Untagged"; } set { if (m_GameObject != null) m_GameObject.tag = value; } }
        public bool CompareTag(string tag) { return m_GameObject != null && m_GameObject.CompareTag(tag); }

        // engine hooks for built-in components (scripts get reflected messages instead)
        internal virtual void EngineAwake() { }
        internal virtual void EngineDestroy() { }
        internal virtual void EngineUpdate() { }
        internal virtual void AfterClone(Component src, Func<object, object> copy) { }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type t) { return m_GameObject.GetComponentInChildren(t); }
        public Component GetComponentInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentInChildren(t, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(t, includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type t) { return m_GameObject.GetComponentInParent(t); }
        public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }
        public Component[] GetComponentsInParent(Type t, bool includeInactive = false) { return m_GameObject.GetComponentsInParent(t, includeInactive); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName) { m_GameObject.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { m_GameObject.SendMessageUpwards(methodName, value); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }

        // Unity 4 shortcut properties
        public Collider collider { get { return m_GameObject.collider; } }
        public Rigidbody rigidbody { get { return m_GameObject.rigidbody; } }
        public Animation animation { get { return m_GameObject.animation; } }
        public Renderer renderer { get { return m_GameObject.renderer; } }
        public AudioSource audio { get { return m_GameObject.audio; } }
        public Camera camera { get { return m_GameObject.camera; } }
        public ParticleSystem particleSystem { get { return m_GameObject.particleSystem; } }
        public Light light { get { return m_GameObject.light; } }
        public GUITexture guiTexture { get { return m_GameObject.guiTexture; } }
        public GUIText guiText { get { return m_GameObject.guiText; } }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_OnEnableCalled;   // OnEnable ran and OnDisable not yet

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null && m_GameObject.activeInHierarchy && m_Awoken)
                {
                    if (value) Lifecycle.Enable(this); else Lifecycle.Disable(this);
                }
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && m_OnEnableCalled && m_GameObject != null && m_GameObject.activeInHierarchy; } }

        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;
        internal bool m_StartQueued;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        /// <summary>
        /// This defaults to false here, unlike Unity, where useGUILayout starts as true.
        /// </summary>
        public bool useGUILayout { get; set; }

        internal override void EngineAwake() { Messages.Call(this, "Awake"); }
        internal override void EngineEnable() { Messages.Call(this, "OnEnable"); }
        internal override void EngineDisable() { Messages.Call(this, "OnDisable"); }
        internal override void EngineDestroy() { Messages.Call(this, "OnDestroy"); }

        public static void print(object message) { Debug.Log(message); }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine, null); }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return Scheduler.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value, true);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object r;
            try { r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            var e2 = r as IEnumerator;
            if (e2 == null) { Debug.LogError("Coroutine '" + methodName + "' does not return IEnumerator"); return null; }
            return Scheduler.Start(this, e2, methodName);
        }
        public void StopCoroutine(string methodName) { Scheduler.Stop(this, c => c.m_MethodName == methodName); }
        public void StopCoroutine(IEnumerator routine) { if (routine != null) Scheduler.Stop(this, c => c.m_Root == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Scheduler.Stop(this, c => c == routine); }
        public void StopAllCoroutines() { Scheduler.Stop(this, c => true); }

        // ---- invoke ----
        public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddInvoke(this, methodName, time, Math.Max(0f, repeatRate)); }
        public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Scheduler.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }
    }
}
