// Stand-in for the Unity engine (UnityEngine): headless object model (GameObject); not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_InScene;            // false for asset templates (Resources placeholders, bundle assets)
        internal bool m_Placeholder;        // stands in for a missing prefab: GetComponent<T> adds T
        internal bool m_AutoFill;           // scene root or placeholder: null reference fields of added components are filled
        internal int m_PlaceholderDepth;
        internal bool m_DontDestroyOnLoad;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            if (components != null) foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_InScene = inScene;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (inScene) World.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        /// <summary>
        /// Any int is stored as the layer, unlike Unity, which reports an error for a layer outside
        /// 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any non-empty string is accepted as a tag, and null or empty is stored as Untagged,
        /// unlike Unity, which raises an error for a tag not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!m_InScene || m_Destroyed || !m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        [Obsolete("use activeSelf / SetActive")]
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool isStatic { get; set; }
        /// <summary>
        /// This is a plain string comparison, unlike Unity, which logs an error when the tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) Lifecycle.Propagate(this, now);
        }
        [Obsolete] public void SetActiveRecursively(bool state)
        {
            foreach (Transform t in transform.GetComponentsInChildren<Transform>(true)) if (t != transform) t.gameObject.m_ActiveSelf = state;
            bool was = activeInHierarchy; m_ActiveSelf = state;
            if (was != activeInHierarchy) Lifecycle.Propagate(this, state); else if (state) Lifecycle.Propagate(this, true);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // The mesh is a new Mesh with only its name set, not Unity's built-in primitive
            // geometry.
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            // Cylinder falls to the default BoxCollider, and Plane and Quad get flat box
            // colliders, unlike Unity, which gives a cylinder a CapsuleCollider and a plane or
            // quad a MeshCollider.
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: go.AddComponent<CapsuleCollider>(); break;
                case PrimitiveType.Plane: go.AddComponent<BoxCollider>().size = new Vector3(10, 0, 10); break;
                case PrimitiveType.Quad: go.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0); break;
                default: go.AddComponent<BoxCollider>(); break;
            }
            return go;
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return World.AddComponent(this, componentType); }
        public Component AddComponent(string className)
        {
            Type t = TypeLookup.Find(className);
            if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("AddComponent: class '" + className + "' not found"); return null; }
            return AddComponent(t);
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            if (type == null) return null;
            Component c = FindComponent(type);
            // On a placeholder object, a missing component is created through Placeholders.AddFor
            // instead of null being returned, unlike Unity, whose GetComponent never adds a
            // component.
            if (c == null && m_Placeholder && !m_Destroyed) c = Placeholders.AddFor(this, type);
            return c;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            // A placeholder may also add the component when the name resolves to a type, unlike
            // Unity, which only finds existing components.
            if (m_Placeholder) { Type t = TypeLookup.Find(type); if (t != null) return GetComponent(t); }
            return null;
        }
        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) { return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }

        internal void CollectInChildren(Type type, bool includeInactive, List<Component> into, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy && m_InScene) return;
            if (!includeInactive && !m_InScene && !m_ActiveSelf) return;
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) { into.Add(c); if (firstOnly) return; }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.CollectInChildren(type, includeInactive, into, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var l = new List<Component>();
            CollectInChildren(type, includeInactive, l, true);
            // When nothing is found on a placeholder, this falls back to GetComponent, which can
            // add the component there.
            if (l.Count == 0 && m_Placeholder) return GetComponent(type);
            return l.Count > 0 ? l[0] : null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var l = new List<Component>();
            CollectInChildren(type, includeInactive, l, false);
            return l.ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(false)); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (t.gameObject.m_InScene && !t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.FindComponent(type);
                if (c != null) return c;
            }
            // A placeholder again falls back to GetComponent, which can add the component.
            return m_Placeholder ? GetComponent(type) : null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var l = new List<Component>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || !t.gameObject.m_InScene || t.gameObject.activeInHierarchy) l.AddRange(t.gameObject.GetComponents(type));
            return l.ToArray();
        }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }

        // ---- Unity 4 shortcut properties ----
        public Collider collider { get { return (Collider)GetComponent(typeof(Collider)); } }
        public Rigidbody rigidbody { get { return (Rigidbody)GetComponent(typeof(Rigidbody)); } }
        public Animation animation { get { return (Animation)GetComponent(typeof(Animation)); } }
        public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }
        public AudioSource audio { get { return (AudioSource)GetComponent(typeof(AudioSource)); } }
        public Camera camera { get { return (Camera)GetComponent(typeof(Camera)); } }
        public ParticleSystem particleSystem { get { return (ParticleSystem)GetComponent(typeof(ParticleSystem)); } }
        public Light light { get { return (Light)GetComponent(typeof(Light)); } }
        public GUITexture guiTexture { get { return (GUITexture)GetComponent(typeof(GUITexture)); } }
        public GUIText guiText { get { return (GUIText)GetComponent(typeof(GUIText)); } }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool got = Messages.Send(this, methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver && activeInHierarchy) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool got = false;
            for (Transform t = m_Transform; t != null; t = t.m_Parent) got |= Messages.Send(t.gameObject, methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver && activeInHierarchy) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool got = Broadcast(this, methodName, parameter, true);
            if (!got && options == SendMessageOptions.RequireReceiver && activeInHierarchy) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        static bool Broadcast(GameObject go, string method, object arg, bool self)
        {
            if (!self && !go.activeInHierarchy) return false;
            bool got = Messages.Send(go, method, arg);
            foreach (Transform c in go.m_Transform.m_Children.ToArray()) got |= Broadcast(c.gameObject, method, arg, false);
            return got;
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject r in World.Objects)
                {
                    if (r.m_Transform.m_Parent != null || r.name != rootName || !r.activeInHierarchy) continue;
                    if (slash < 0) return r;
                    Transform t = r.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject g in World.Objects) if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// An unknown tag just gives null here, unlike Unity, which throws when the tag is not
        /// defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in World.Objects) if (g.m_Tag == tag && g.activeInHierarchy) return g;
            return null;
        }
        /// <summary>
        /// An unknown tag gives an empty array here, unlike Unity, which throws when the tag is not
        /// defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return World.Objects.Where(g => g.m_Tag == tag && g.activeInHierarchy).ToArray(); }
    }
}
