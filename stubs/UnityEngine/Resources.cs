// Stand-in for the Unity engine (UnityEngine): Resources, asset bundles and placeholders for the missing prefabs and art; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes = new byte[0];
        public TextAsset() { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes ?? new byte[0]; }
        public byte[] bytes { get { return m_Bytes; } }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        /// <summary>Folders searched for real text assets (TextAsset); the start program sets them.</summary>
        public static readonly List<string> Folders = new List<string>();
        public static string rootFolder
        {
            get { return Folders.Count > 0 ? Folders[0] : null; }
            set { Folders.Clear(); if (!string.IsNullOrEmpty(value)) Folders.Add(value); }
        }
        static readonly string[] s_TextExt = { ".txt", ".bytes", ".xml", ".json", ".csv", ".html", ".htm", ".yaml", ".fnt", ".tsv", "" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static void ClearCache() { s_Cache.Clear(); }

        // ---- prefab table: what a missing prefab carried (the start program registers it) ----
        static readonly Dictionary<string, Action<GameObject>> s_Prefabs = new Dictionary<string, Action<GameObject>>();
        /// <summary>The placeholder loaded from Resources at path carries these components (added in order).</summary>
        public static void RegisterPrefab(string path, params Type[] components)
        {
            RegisterPrefab(path, go => { foreach (Type t in components) go.AddComponent(t); });
        }
        /// <summary>The placeholder loaded from Resources at path is set up by setup (add components, set their fields).</summary>
        public static void RegisterPrefab(string path, Action<GameObject> setup)
        {
            s_Prefabs[path.Replace('\\', '/')] = setup;
            s_Cache.Clear();
        }
        internal static GameObject PrefabTemplate(string path, string leaf)
        {
            GameObject go = Placeholders.Template(leaf);
            Action<GameObject> setup;
            if (path != null && s_Prefabs.TryGetValue(path.Replace('\\', '/'), out setup)) setup(go);
            return go;
        }

        internal static string FindTextFile(string path)
        {
            foreach (string root in Folders)
                foreach (string ext in s_TextExt)
                {
                    string f = Path.Combine(root, path + ext);
                    if (File.Exists(f)) return f;
                }
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        /// <summary>
        /// Unity's Resources.Load gives null for a path with no asset. This stub reads a real text
        /// file only from Folders, and otherwise makes a placeholder (a prefab template, blank
        /// texture, clip, material and so on), chosen by the type or, for Object, by words in the
        /// path. Only some cases still give null, such as a text asset with no matching file.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            string key = type.FullName + "|" + path.Replace('\\', '/');
            Object o;
            if (s_Cache.TryGetValue(key, out o) && o) return o;
            o = Placeholders.Asset(path, type, true);
            if (o) s_Cache[key] = o;
            return o;
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// This completes before it returns. In Unity a ResourceRequest loads in the background and
        /// isDone turns true on a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { var r = new ResourceRequest { asset = Load(path, type) }; r.Complete(); return r; }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).OfType<T>().ToArray(); }
        /// <summary>
        /// Only text files under Folders are found, and only for TextAsset or Object. Any other
        /// type gives an empty array, where Unity returns every asset of that type under the path.
        /// </summary>
        public static Object[] LoadAll(string path, Type type)
        {
            var list = new List<Object>();
            if (type == typeof(TextAsset) || type == typeof(Object))
                foreach (string root in Folders)
                {
                    string dir = Path.Combine(root, path ?? "");
                    if (!Directory.Exists(dir)) continue;
                    foreach (string f in Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal))
                        if (s_TextExt.Contains(Path.GetExtension(f).ToLowerInvariant()))
                            list.Add(new TextAsset(Path.GetFileNameWithoutExtension(f), File.ReadAllBytes(f)));
                }
            return list.ToArray();
        }
        public static Object LoadAssetAtPath(string assetPath, Type type) { return null; }
        public static T LoadAssetAtPath<T>(string assetPath) where T : Object { return null; }
        /// <summary>
        /// This frees nothing and completes at once, while Unity unloads assets that are no longer
        /// referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        /// <summary>
        /// The body is empty here; in Unity this unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Object.FindObjectsOfType(type).Concat(s_Cache.Values.Where(v => v && type.IsInstanceOfType(v))).Distinct().ToArray();
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }
    }

    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }
    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get; internal set; }
    }
    public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }

    /// <summary>An asset bundle: every asset asked of it is a blank placeholder named after the asset.</summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();
        internal Object m_Main;
        internal AssetBundle(string name) { this.name = name; }

        /// <summary>
        /// The file is never read, so a missing or invalid file still gives a bundle named after
        /// the file, whereas Unity returns null.
        /// </summary>
        public static AssetBundle LoadFromFile(string path) { return new AssetBundle(Path.GetFileNameWithoutExtension(path ?? "bundle")); }
        public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path); }
        public static AssetBundle CreateFromFile(string path) { return LoadFromFile(path); }
        /// <summary>
        /// The bytes are ignored here; Unity parses them and returns null for data that is not a
        /// bundle.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary) { return new AssetBundle("bundle"); }
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return new AssetBundle("bundle"); }
        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) { return Request(new AssetBundle("bundle")); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return Request(new AssetBundle("bundle")); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return Request(LoadFromFile(path)); }
        static AssetBundleCreateRequest Request(AssetBundle b) { var r = new AssetBundleCreateRequest { assetBundle = b }; r.Complete(); return r; }

        public Object mainAsset { get { return m_Main ?? (m_Main = Placeholders.Asset(name, typeof(GameObject), false)); } }
        public bool isStreamedSceneAssetBundle { get { return false; } }
        /// <summary>
        /// This is always true here; Unity answers true only for an asset the bundle holds.
        /// </summary>
        public bool Contains(string name) { return true; }
        public Object Load(string name) { return LoadAsset(name, typeof(Object)); }
        public Object Load(string name, Type type) { return LoadAsset(name, type); }
        public T Load<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            string key = type.FullName + "|" + name;
            Object o;
            if (m_Assets.TryGetValue(key, out o) && o) return o;
            return m_Assets[key] = Placeholders.Asset(name, type, false);
        }
        public AssetBundleRequest LoadAsync(string name, Type type) { return LoadAssetAsync(name, type); }
        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            Object a = LoadAsset(name, type);
            var r = new AssetBundleRequest { asset = a, allAssets = new[] { a } };
            r.Complete();
            return r;
        }
        public Object[] LoadAll() { return m_Assets.Values.ToArray(); }
        public Object[] LoadAll(Type type) { return m_Assets.Values.Where(type.IsInstanceOfType).ToArray(); }
        public Object[] LoadAllAssets() { return LoadAll(); }
        public Object[] LoadAllAssets(Type type) { return LoadAll(type); }
        public T[] LoadAllAssets<T>() where T : Object { return LoadAll(typeof(T)).Cast<T>().ToArray(); }
        /// <summary>
        /// This is always empty here, whereas Unity lists the names of the assets in the bundle.
        /// </summary>
        public string[] GetAllAssetNames() { return new string[0]; }
        public string[] GetAllScenePaths() { return new string[0]; }
        /// <summary>
        /// The argument is ignored: loaded objects are only forgotten, never destroyed, while Unity
        /// destroys them when unloadAllLoadedObjects is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { m_Assets.Clear(); m_Main = null; }
    }

    /// <summary>
    /// Stand-ins for the missing prefabs and art. A placeholder GameObject answers GetComponent&lt;T&gt; of a
    /// concrete component type by adding T. A component added to a scene root or placeholder gets its null
    /// public / [SerializeField] fields of GameObject, Component or array/List-of-those types filled: with an
    /// object of that type above it in the hierarchy (or on its own object), or the only such object already in
    /// the scene, else a new child placeholder named after the field (nesting capped at MaxDepth).
    /// </summary>
    public static class Placeholders
    {
        public static int MaxDepth = 3;
        /// <summary>Length in seconds of placeholder animation clips and audio clips.</summary>
        public static float ClipLength = 1f;

        internal static Type Concrete(Type t)
        {
            if (t == typeof(Collider)) return typeof(BoxCollider);
            if (t == typeof(Renderer)) return typeof(MeshRenderer);
            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.ContainsGenericParameters) return null;
            if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform)) return null;
            return t;
        }
        internal static Component AddFor(GameObject go, Type type)
        {
            Type c = Concrete(type);
            return c == null ? null : World.AddComponent(go, c);
        }

        /// <summary>A GameObject not in the scene that stands in for a prefab (Instantiate it to use it).</summary>
        public static GameObject Template(string name)
        {
            var go = new GameObject(name, false) { m_Placeholder = true, m_AutoFill = true };
            return go;
        }
        /// <summary>The prefab's own object holds all its components (the prefab table added them): as on a real prefab,
        /// GetComponent of a component it lacks gives null (its fields are still filled).</summary>
        public static void Whole(GameObject go) { go.m_Placeholder = false; }

        static readonly string[] s_Audio = { "sound", "audio", "bgm", "sfx", "voice", "snd" };
        static readonly string[] s_Texture = { "texture", "tex/", "image", "portrait", "icon", "sprite", "img" };

        internal static Object Asset(string path, Type type, bool fromResources)
        {
            string leaf = path.Replace('\\', '/');
            leaf = leaf.Substring(leaf.LastIndexOf('/') + 1);
            if (type == typeof(Object))
            {
                string lower = path.ToLowerInvariant();
                if (fromResources && Resources.FindTextFile(path) != null) type = typeof(TextAsset);
                else if (s_Audio.Any(lower.Contains)) type = typeof(AudioClip);
                else if (s_Texture.Any(lower.Contains)) type = typeof(Texture2D);
                else if (lower.Contains("material")) type = typeof(Material);
                else type = typeof(GameObject);
            }
            if (type == typeof(TextAsset))
            {
                string f = Resources.FindTextFile(path);
                if (f != null) return new TextAsset(leaf, File.ReadAllBytes(f));
                return fromResources ? null : new TextAsset(leaf, new byte[0]);
            }
            if (type == typeof(GameObject)) return fromResources ? Resources.PrefabTemplate(path, leaf) : Template(leaf);
            if (typeof(Component).IsAssignableFrom(type)) return (fromResources ? Resources.PrefabTemplate(path, leaf) : Template(leaf)).GetComponent(type);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = leaf;
                return so;
            }
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2) { name = leaf };
            if (type == typeof(Sprite)) { Sprite s = Sprite.Create(new Texture2D(2, 2) { name = leaf }, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f)); s.name = leaf; return s; }
            if (type == typeof(AudioClip)) return AudioClip.Create(leaf, (int)(ClipLength * 44100), 1, 44100, false);
            if (type == typeof(AnimationClip)) return new AnimationClip { name = leaf, length = ClipLength };
            if (type == typeof(Material)) return new Material(Shader.Find("Diffuse")) { name = leaf };
            if (type == typeof(Shader)) return Shader.Find(leaf);
            if (type.IsAbstract || type.IsInterface) return null;
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) return null;
            Object o = (Object)ctor.Invoke(null);
            o.name = leaf;
            return o;
        }

        // ---- filling references ----
        internal static void Fill(Component c)
        {
            if (c is Transform || c.GetType().Assembly == typeof(Object).Assembly) return;
            FillFields(c, c.GetType(), c, c.gameObject, 0);
        }

        /// <summary>
        /// Fills the serialized reference fields of target (the component itself, or a [Serializable] class held in one
        /// of its fields, which Unity never leaves null: it is made, and its own references are filled under a child
        /// placeholder named after the field).
        /// </summary>
        static void FillFields(object target, Type type, Component owner, GameObject go, int nest)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    if (f.IsDefined(typeof(NonSerializedAttribute), true) || f.IsDefined(typeof(HideInInspector), true)) continue;
                    Type ft = f.FieldType;
                    Type elem = ft.IsArray ? ft.GetElementType()
                        : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                    Type target2 = elem ?? ft;
                    object cur;
                    if (target2 != typeof(GameObject) && !typeof(Component).IsAssignableFrom(target2))
                    {
                        if (elem != null || nest >= 2 || !SerializedClass(ft)) continue;
                        try
                        {
                            cur = f.GetValue(target);
                            if (cur == null) { cur = Activator.CreateInstance(ft, true); f.SetValue(target, cur); }
                        }
                        catch { continue; }
                        Transform holder = Child(go, f.Name);
                        FillFields(cur, ft, owner, holder != null ? holder.gameObject : go, nest + 1);
                        continue;
                    }
                    try { cur = f.GetValue(target); } catch { continue; }
                    if (cur != null) continue;
                    Object v = Resolve(owner, go, target2, f.Name);
                    if (elem == null) { if (v) f.SetValue(target, v); continue; }
                    if (ft.IsArray)
                    {
                        Array a = Array.CreateInstance(elem, v ? 1 : 0);
                        if (v) a.SetValue(v, 0);
                        f.SetValue(target, a);
                    }
                    else
                    {
                        var l = (IList)Activator.CreateInstance(ft);
                        if (v) l.Add(v);
                        f.SetValue(target, l);
                    }
                }
        }

        /// <summary>A game's own [Serializable] class (not an engine or system type) that Unity would make for a field.</summary>
        internal static bool SerializedClass(Type t)
        {
#pragma warning disable SYSLIB0050
            if (!t.IsClass || t.IsAbstract || t.IsArray || t.IsGenericType || (t.Attributes & TypeAttributes.Serializable) == 0) return false;
#pragma warning restore SYSLIB0050
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t == typeof(string)) return false;
            if (t.Assembly == typeof(Object).Assembly || t.Assembly == typeof(object).Assembly) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        static Object Resolve(Component owner, GameObject go, Type type, string fieldName)
        {
            if (type == typeof(GameObject)) { Transform ch = Child(go, fieldName); return ch != null ? ch.gameObject : null; }
            if (type == typeof(Transform)) return Child(go, fieldName);
            for (Transform t = go.transform; t != null; t = t.m_Parent)
                foreach (Component c in t.gameObject.m_Components)
                    if (c != owner && !c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            if (go.m_InScene)
            {
                Component only = null; int n = 0;
                foreach (GameObject g in World.Objects)
                {
                    if (g.m_PlaceholderDepth > 0) continue;
                    foreach (Component c in g.m_Components)
                        if (c != owner && !c.m_Destroyed && type.IsInstanceOfType(c)) { only = c; n++; }
                }
                if (n == 1) return only;
            }
            Type concrete = Concrete(type);
            if (concrete == null) return null;
            Transform child = Child(go, fieldName);
            if (child == null) return null;
            Component have = child.gameObject.FindComponent(type);
            return have ?? World.AddComponent(child.gameObject, concrete);
        }

        static Transform Child(GameObject go, string name)
        {
            foreach (Transform t in go.m_Transform.m_Children) if (t.gameObject.name == name && !t.gameObject.m_Destroyed) return t;
            int depth = go.m_PlaceholderDepth + 1;
            if (depth > MaxDepth) return null;
            var child = new GameObject(name, go.m_InScene) { m_Placeholder = true, m_AutoFill = true, m_PlaceholderDepth = depth };
            child.layer = go.layer;
            child.m_Transform.m_Parent = go.m_Transform;
            Transform.s_Stamp++;
            go.m_Transform.m_Children.Add(child.m_Transform);
            return child.m_Transform;
        }
    }
}
