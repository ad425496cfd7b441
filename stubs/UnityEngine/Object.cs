// Stand-in for the Unity engine (UnityEngine): headless object model (Object, ScriptableObject); not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    /// <summary>Base of every engine object. A destroyed object compares equal to null, as in Unity.</summary>
    public class Object
    {
        static int s_NextId;
        internal readonly int m_InstanceID = Interlocked.Increment(ref s_NextId);
        internal bool m_Destroyed;
        internal bool m_DestroyQueued;
        string m_Name;

        public virtual string name { get { return m_Name ?? ""; } set { m_Name = value; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return m_InstanceID; }
        public override int GetHashCode() { return m_InstanceID; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, (Object)other);
        }

        internal bool IsAlive { get { return !m_Destroyed; } }

        static bool CompareBaseObjects(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.m_Destroyed;
            bool bn = ReferenceEquals(b, null) || b.m_Destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
        public static implicit operator bool(Object exists) { return !ReferenceEquals(exists, null) && !exists.m_Destroyed; }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null, null, false); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation, null, true); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Instantiate(original, position, rotation, parent, true); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, null, null, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Instantiate(original, null, null, parent, instantiateInWorldSpace); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null, null, false); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, position, rotation, null, true); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, position, rotation, parent, true); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, null, null, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Instantiate(original, null, null, parent, worldPositionStays); }

        internal Object CloneShallow()
        {
            Object c = (Object)MemberwiseClone();
            typeof(Object).GetField("m_InstanceID", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(c, Interlocked.Increment(ref s_NextId));
            c.m_DestroyQueued = false;
            return c;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (obj is Transform) { Debug.LogError("Destroying the Transform component of '" + obj.name + "' is not allowed; destroy the GameObject instead."); return; }
            World.QueueDestroy(obj, t);
        }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored in this stub, unlike Unity, which refuses
        /// to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!obj) return;
            if (obj is Transform) { Debug.LogError("Destroying the Transform component is not allowed."); return; }
            World.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go == null) return;
            go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // ---- Find ----
        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return World.Objects.Where(g => g.activeInHierarchy).ToArray();
            var list = new List<Object>();
            foreach (GameObject g in World.Objects)
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindSceneObjectsOfType(Type type) { return FindObjectsOfType(type); }
        /// <summary>
        /// In this stub this returns only objects on GameObjects that are active in the hierarchy,
        /// the same as FindObjectsOfType. Unity's FindObjectsOfTypeAll also returns inactive
        /// objects and loaded assets.
        /// </summary>
        public static Object[] FindObjectsOfTypeAll(Type type) { return FindObjectsOfType(type); }
    }

    /// <summary>A data object that lives outside the scene (no GameObject).</summary>
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(string className)
        {
            Type t = TypeLookup.Find(className);
            return t != null && typeof(ScriptableObject).IsAssignableFrom(t) ? CreateInstance(t) : null;
        }
        public void SetDirty() { }
    }
}
