// Stand-in for the Unity engine (UnityEngine): headless world registry, lifecycle, reflected messages and Instantiate's copier; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>The scene: every GameObject that is in it, in creation order, and the destroy queue.</summary>
    internal static class World
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> s_TimedDestroy = new List<KeyValuePair<float, Object>>();
        internal static bool s_DeferFill, s_DeferAwake;
        static int s_Removed;

        internal static GameObject[] Objects { get { return s_Objects.Where(g => !g.m_Destroyed && g.m_InScene).ToArray(); } }
        internal static IEnumerable<Component> Components
        {
            get { foreach (GameObject g in Objects) foreach (Component c in g.m_Components.ToArray()) if (!c.m_Destroyed) yield return c; }
        }

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static void Compact()
        {
            if (s_Removed == 0) return;
            s_Objects.RemoveAll(g => g.m_Destroyed || !g.m_InScene);
            s_Removed = 0;
        }
        internal static void SetInScene(GameObject go, bool inScene)
        {
            if (go.m_InScene != inScene)
            {
                go.m_InScene = inScene;
                if (inScene) s_Objects.Add(go); else s_Removed++;
            }
            foreach (Transform c in go.m_Transform.m_Children) SetInScene(c.gameObject, inScene);
        }
        internal static int RootIndex(Transform t)
        {
            int i = 0;
            foreach (GameObject g in Objects) { if (g.m_Transform.m_Parent != null) continue; if (g.m_Transform == t) return i; i++; }
            return 0;
        }

        // ---- components ----
        internal static Component CreateInstance(Type type)
        {
            try { return (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }
        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
        }
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go == null || type == null) return null;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent: '" + type.Name + "' is not a component type that can be added.");
                return null;
            }
            if (type == typeof(Transform)) return go.transform;
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.FindComponent(type) != null)
            {
                Debug.LogWarning("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added.");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && t != type && go.FindComponent(t) == null)
                        AddComponent(go, t.IsAbstract ? Placeholders.Concrete(t) : t);
            Component c = CreateInstance(type);
            SerializedDefaults(c, 0);
            Attach(go, c);
            if (go.m_AutoFill && !s_DeferFill) Placeholders.Fill(c);
            if (go.activeInHierarchy && !s_DeferAwake) Lifecycle.Activate(c);
            return c;
        }

        /// <summary>As Unity's serializer does for a script's serialized fields (public or [SerializeField]): a null
        /// string becomes "", a null array or List an empty one (those of
        /// GameObjects and components are left to the placeholder filling), a null [Serializable] class a new instance (nested too).</summary>
        internal static void SerializedDefaults(object o, int depth)
        {
            if (depth > 7 || o.GetType().Assembly == typeof(Object).Assembly) return;
            for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(NonSerializedAttribute), true)) continue;
                    Type ft = f.FieldType;
                    if (f.GetValue(o) != null) continue;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1) { if (!typeof(Object).IsAssignableFrom(ft.GetElementType())) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0)); }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { if (!typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0])) f.SetValue(o, Activator.CreateInstance(ft)); }
                    else if (Placeholders.SerializedClass(ft))
                    {
                        object v = Activator.CreateInstance(ft, true);
                        f.SetValue(o, v);
                        SerializedDefaults(v, depth + 1);
                    }
                }
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f) { s_TimedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj)); return; }
            if (obj.m_DestroyQueued) return;
            obj.m_DestroyQueued = true;
            s_DestroyQueue.Add(obj);
        }
        internal static void QueueDueTimedDestroys()
        {
            for (int i = 0; i < s_TimedDestroy.Count; i++)
                if (s_TimedDestroy[i].Key <= Time.time) { QueueDestroy(s_TimedDestroy[i].Value, 0f); s_TimedDestroy.RemoveAt(i--); }
        }
        internal static void ProcessDestroyQueue()
        {
            for (int guard = 0; s_DestroyQueue.Count > 0 && guard < 100; guard++)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Lifecycle.Propagate(go, false);
                DestroyTree(go);
                Transform p = go.m_Transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.m_Transform);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                // Destroying a Transform returns silently here, with nothing logged; Unity refuses
                // it and logs an error telling the caller to destroy the GameObject instead.
                if (c is Transform) return;
                Behaviour b = c as Behaviour;
                if (b != null) Lifecycle.Disable(b);
                Finish(c);
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
                return;
            }
            obj.m_Destroyed = true;
            Lifecycle.Safe(() => Messages.Call(obj, "OnDestroy"));
        }
        static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Transform ch in go.m_Transform.m_Children.ToArray()) DestroyTree(ch.gameObject);
            foreach (Component c in go.m_Components.ToArray()) Finish(c);
            go.m_Destroyed = true;
            s_Removed++;
        }
        static void Finish(Component c)
        {
            if (c.m_Destroyed) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) { Scheduler.Stop(mb, x => true); Scheduler.CancelInvoke(mb, null); }
            c.m_Destroyed = true;
            if (c.m_Awoken) Lifecycle.Safe(c.EngineDestroy);
        }

        /// <summary>Destroys every scene object (or every one not kept on load) at once.</summary>
        internal static void DestroyAll(bool keepDontDestroy)
        {
            ProcessDestroyQueue();
            foreach (GameObject g in Objects)
                if (!g.m_Destroyed && g.m_Transform.m_Parent == null && !(keepDontDestroy && g.m_DontDestroyOnLoad)) DestroyNow(g);
            Compact();
        }
        internal static void ClearQueues() { s_DestroyQueue.Clear(); s_TimedDestroy.Clear(); }
    }

    internal static class Lifecycle
    {
        internal static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Engine.HandleException(e); }
        }
        /// <summary>Makes sure c (on an active object) has had Awake and, if enabled, OnEnable.</summary>
        internal static void Activate(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Safe(c.EngineAwake);
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.m_Enabled && !c.m_Destroyed && c.m_GameObject.activeInHierarchy) Enable(b);
        }
        internal static void Enable(Behaviour b)
        {
            if (b.m_OnEnableCalled || b.m_Destroyed) return;
            b.m_OnEnableCalled = true;
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null && !mb.m_Started && !mb.m_StartQueued) { mb.m_StartQueued = true; Scheduler.QueueStart(mb); }
            Safe(b.EngineEnable);
        }
        internal static void Disable(Behaviour b)
        {
            if (!b.m_OnEnableCalled) return;
            b.m_OnEnableCalled = false;
            Safe(b.EngineDisable);
        }
        /// <summary>Runs the activation (Awake/OnEnable) or deactivation (OnDisable, coroutines stop) of a subtree.</summary>
        internal static void Propagate(GameObject go, bool active)
        {
            if (active)
            {
                if (!go.activeInHierarchy) return;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!go.activeInHierarchy) return;
                    Activate(c);
                }
                foreach (Transform ch in go.m_Transform.m_Children.ToArray())
                    if (ch.gameObject.m_ActiveSelf && !ch.gameObject.m_Destroyed) Propagate(ch.gameObject, true);
            }
            else
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null) Disable(b);
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) Scheduler.Stop(mb, x => true);
                }
                foreach (Transform ch in go.m_Transform.m_Children.ToArray())
                    if (ch.gameObject.m_ActiveSelf) Propagate(ch.gameObject, false);
            }
        }
    }

    /// <summary>Script messages found by reflection (public or private instance methods, most derived first).</summary>
    internal static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        internal static MethodInfo[] Candidates(Type type, string name)
        {
            lock (s_Cache)
            {
                Dictionary<string, MethodInfo[]> byName;
                if (!s_Cache.TryGetValue(type, out byName)) s_Cache[type] = byName = new Dictionary<string, MethodInfo[]>();
                MethodInfo[] r;
                if (byName.TryGetValue(name, out r)) return r;
                var l = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !l.Any(x => SameSig(x, m))) l.Add(m);
                return byName[name] = l.ToArray();
            }
        }
        static bool SameSig(MethodInfo a, MethodInfo b)
        {
            return a.GetParameters().Select(p => p.ParameterType).SequenceEqual(b.GetParameters().Select(p => p.ParameterType));
        }
        internal static MethodInfo Find(Type type, string name, object arg, bool coroutine = false)
        {
            MethodInfo[] c = Candidates(type, name);
            if (coroutine) c = c.Where(m => typeof(IEnumerator).IsAssignableFrom(m.ReturnType)).ToArray();
            if (arg != null)
            {
                foreach (MethodInfo m in c) { var ps = m.GetParameters(); if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(arg)) return m; }
                foreach (MethodInfo m in c) if (m.GetParameters().Length == 0) return m;
                return null;
            }
            foreach (MethodInfo m in c) if (m.GetParameters().Length == 0) return m;
            foreach (MethodInfo m in c) { var ps = m.GetParameters(); if (ps.Length == 1 && !ps[0].ParameterType.IsValueType) return m; }
            return null;
        }
        internal static object Invoke(object target, MethodInfo m, object arg)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Engine.HandleException(e.InnerException ?? e); return null; }
        }
        /// <summary>Calls a parameterless message if the object has it; returns what it returned.</summary>
        internal static object Call(object target, string name)
        {
            foreach (MethodInfo m in Candidates(target.GetType(), name))
                if (m.GetParameters().Length == 0) return Invoke(target, m, null);
            return null;
        }
        internal static bool Has(Type type, string name) { return Candidates(type, name).Length > 0; }
        /// <summary>SendMessage to every script on the object (inactive objects get none).</summary>
        internal static bool Send(GameObject go, string name, object arg)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool got = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo m = Find(mb.GetType(), name, arg);
                if (m == null) continue;
                got = true;
                Invoke(mb, m, arg);
            }
            return got;
        }
    }

    /// <summary>Finds a type by (full or short) name in the loaded assemblies.</summary>
    internal static class TypeLookup
    {
        static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();
        internal static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Cache)
            {
                Type r;
                if (s_Cache.TryGetValue(name, out r) && r != null) return r;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (Type t in types)
                        if (t.FullName == name || t.Name == name) { r = t; if (typeof(Component).IsAssignableFrom(t) || typeof(ScriptableObject).IsAssignableFrom(t)) break; }
                    if (r != null && (typeof(Component).IsAssignableFrom(r) || typeof(ScriptableObject).IsAssignableFrom(r))) break;
                }
                s_Cache[name] = r;
                return r;
            }
        }
    }

    /// <summary>Instantiate: copies an object tree with its components' fields; references into the tree point at the copies.</summary>
    internal static class Cloner
    {
        sealed class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        internal static Object Instantiate(Object original, Vector3? pos, Quaternion? rot, Transform parent, bool worldStays)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (srcGo == null)
            {
                Object copy = original is Material ? new Material((Material)original) : original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(new RefEq());
            var pairs = new List<KeyValuePair<Component, Component>>();
            bool inScene = parent == null || parent.gameObject.m_InScene;
            GameObject root = CloneTree(srcGo, null, inScene, map, pairs);
            root.name = srcGo.name + "(Clone)";
            Transform rt = root.m_Transform;
            if (parent != null) { rt.m_Parent = parent; parent.m_Children.Add(rt); Transform.s_Stamp++; }
            if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot ?? Quaternion.identity; }
            else if (parent == null || worldStays) { rt.position = srcGo.transform.position; rt.rotation = srcGo.transform.rotation; }
            foreach (var p in pairs) CopyComponent(p.Key, p.Value, map);
            if (root.activeInHierarchy) Lifecycle.Propagate(root, true);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, GameObject parentClone, bool inScene, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name, inScene);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.isStatic = src.isStatic;
            dst.m_Placeholder = src.m_Placeholder;
            dst.m_AutoFill = src.m_AutoFill;
            dst.m_PlaceholderDepth = src.m_PlaceholderDepth;
            dst.m_Transform.CopyLocalFrom(src.m_Transform);
            map[src] = dst;
            map[src.m_Transform] = dst.m_Transform;
            if (parentClone != null) { dst.m_Transform.m_Parent = parentClone.m_Transform; parentClone.m_Transform.m_Children.Add(dst.m_Transform); Transform.s_Stamp++; }
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component d = World.CreateInstance(c.GetType());
                World.Attach(dst, d);
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform ch in src.m_Transform.m_Children.ToArray())
                if (!ch.gameObject.m_Destroyed) CloneTree(ch.gameObject, dst, inScene, map, pairs);
            return dst;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            Behaviour bs = src as Behaviour;
            if (bs != null) ((Behaviour)dst).m_Enabled = bs.m_Enabled;
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field that is not readonly is copied, including private ones
                    // without [SerializeField], and ICloneable or System.Collections.Generic
                    // values such as Dictionary are duplicated too. Unity's Instantiate goes
                    // through serialization, so fields it does not serialize would keep their
                    // defaults in the copy.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // engine components copy their settings (properties), not their running state (m_ fields)
                    if (t.Assembly == typeof(Object).Assembly && f.Name.StartsWith("m_") && !f.IsDefined(typeof(SerializeField), false)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            dst.AfterClone(src, v => CopyValue(v, map, 0));
        }

        internal static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the copy. Unity's serializer would give a null string
            // field "" and a null [Serializable] class field a new instance.
            if (v == null) return null;
            Object uo = v as Object;
            if (!ReferenceEquals(uo, null)) { object m; return map.TryGetValue(uo, out m) ? m : uo; }
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Type || v is Delegate || depth > 8) return v;
            object done;
            // A reference-type value that was already copied comes back from the map, so two
            // fields sharing one plain object still share one copy. Unity serializes such objects
            // inline unless [SerializeReference] is used, and each field gets its own copy.
            if (map.TryGetValue(v, out done)) return done;
            Array a = v as Array;
            if (a != null)
            {
                if (a.Rank != 1) return a.Clone();
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.Namespace != null && t.Namespace.StartsWith("System"))
            {
                if (v is ICloneable) return map[v] = ((ICloneable)v).Clone();
                if (t.IsGenericType && t.Namespace == "System.Collections.Generic")
                {
                    try { return map[v] = Activator.CreateInstance(t, v); } catch { }
                }
                return v;
            }
#pragma warning disable SYSLIB0050
            bool serializable = (t.Attributes & TypeAttributes.Serializable) != 0;
#pragma warning restore SYSLIB0050
            if (serializable)
            {
                object o = RuntimeHelpers.GetUninitializedObject(t);
                map[v] = o;
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(o, CopyValue(f.GetValue(v), map, depth + 1));
                return o;
            }
            return v;
        }
    }
}
