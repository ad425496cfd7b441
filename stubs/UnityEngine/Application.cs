// Stand-in for the Unity engine (UnityEngine): Application, level loading from a scene table the start program registers; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7,
        IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, NaCl = 12, LinuxPlayer = 13, FlashPlayer = 15, LinuxEditor = 16,
        WebGLPlayer = 17, MetroPlayerX86 = 18, WSAPlayerX86 = 18, MetroPlayerX64 = 19, WSAPlayerX64 = 19, MetroPlayerARM = 20, WSAPlayerARM = 20,
        WP8Player = 21, BB10Player = 22, BlackBerryPlayer = 22, TizenPlayer = 23, PSP2 = 24, PS4 = 25, PSM = 26, XboxOne = 27
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French,
        German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown, Hungarian = 18
    }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string s_Persistent, s_Data, s_Streaming, s_Temp;
        static LogCallback s_LogCallback, s_LogCallbackThreaded;

        /// <summary>Folder for saved data; the start program sets it (default: a folder under the system temp folder).</summary>
        public static string persistentDataPath
        {
            // Settable here, and it defaults to a folder under the system temp folder, which the
            // getter creates; in Unity this property is read-only and points at a per-platform
            // user data folder.
            get { if (s_Persistent == null) s_Persistent = Path.Combine(Path.GetTempPath(), "Torvaria", "persistent"); Directory.CreateDirectory(s_Persistent); return s_Persistent; }
            set { s_Persistent = value; }
        }
        public static string dataPath
        {
            get { return s_Data ?? (s_Data = AppContext.BaseDirectory.TrimEnd('/', '\\')); }
            set { s_Data = value; }
        }
        public static string streamingAssetsPath { get { return s_Streaming ?? Path.Combine(dataPath, "StreamingAssets"); } set { s_Streaming = value; } }
        public static string temporaryCachePath
        {
            get { if (s_Temp == null) s_Temp = Path.Combine(Path.GetTempPath(), "Torvaria", "cache"); Directory.CreateDirectory(s_Temp); return s_Temp; }
            set { s_Temp = value; }
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get; set; }
        /// <summary>
        /// Always true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isWebPlayer { get { return false; } }
        /// <summary>
        /// Always true in this stub; Unity can report false for a player whose files were altered.
        /// </summary>
        public static bool genuine { get { return true; } }
        public static bool genuineCheckAvailable { get { return true; } }
        public static bool isShowingSplashScreen { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string version { get; set; } = "1.0";
        public static string bundleIdentifier { get; set; } = "com.torvaria.client";
        public static string identifier { get { return bundleIdentifier; } }
        public static string productName { get; set; } = "Torvaria";
        public static string companyName { get; set; } = "Torvaria";
        /// <summary>
        /// Fixed string here; Unity returns the version of the engine that is running.
        /// </summary>
        public static string unityVersion { get { return "4.6.9f1"; } }
        public static string absoluteURL { get { return ""; } }
        public static string cloudProjectId { get { return ""; } }
        /// <summary>
        /// Settable here with a fixed English default; in Unity it is read-only and reports the
        /// operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// Settable here with a fixed default; Unity reports the device's actual network state.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static string lastOpenedURL { get; private set; }

        /// <summary>True once Quit was called; the start program stops running frames.</summary>
        public static bool quitRequested { get; internal set; }
        public static event Action quitting;
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        public static void Quit()
        {
            if (quitRequested) return;
            quitRequested = true;
            Engine.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
            if (quitting != null) quitting();
        }
        public static void CancelQuit() { }
        /// <summary>
        /// Only records and logs the URL; Unity opens it in the browser or the matching app.
        /// </summary>
        public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("Application.OpenURL: " + url); }
        /// <summary>
        /// Writes no file here; Unity saves a PNG of the screen.
        /// </summary>
        public static void CaptureScreenshot(string filename) { }
        public static void CaptureScreenshot(string filename, int superSize) { }
        /// <summary>
        /// Does nothing here; Unity calls the named JavaScript function in the hosting web page.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args) { }
        public static bool CanStreamedLevelBeLoaded(string levelName) { return SceneTable.IndexOf(levelName) >= 0; }
        public static bool CanStreamedLevelBeLoaded(int levelIndex) { return SceneTable.NameAt(levelIndex) != null; }
        public static float GetStreamProgressForLevel(string levelName) { return 1f; }
        public static float GetStreamProgressForLevel(int levelIndex) { return 1f; }

        public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }
        public static void RegisterLogCallbackThreaded(LogCallback handler) { s_LogCallbackThreaded = handler; }
        internal static void DispatchLog(string condition, string stack, LogType type)
        {
            if (s_LogCallback != null) s_LogCallback(condition, stack, type);
            if (s_LogCallbackThreaded != null) s_LogCallbackThreaded(condition, stack, type);
            if (logMessageReceived != null) logMessageReceived(condition, stack, type);
            if (logMessageReceivedThreaded != null) logMessageReceivedThreaded(condition, stack, type);
        }

        // ---- levels ----
        public static int loadedLevel { get { return SceneLoader.s_LoadedIndex; } }
        public static string loadedLevelName { get { return SceneLoader.s_LoadedName; } }
        public static int levelCount { get { return SceneTable.Count; } }
        public static bool isLoadingLevel { get { return SceneLoader.s_Pending.Count > 0; } }
        public static void LoadLevel(string name) { SceneLoader.Request(name, false); }
        public static void LoadLevel(int index) { SceneLoader.Request(SceneTable.NameAt(index) ?? ("#" + index), false); }
        public static void LoadLevelAdditive(string name) { SceneLoader.Request(name, true); }
        public static void LoadLevelAdditive(int index) { SceneLoader.Request(SceneTable.NameAt(index) ?? ("#" + index), true); }
        public static AsyncOperation LoadLevelAsync(string name) { return SceneLoader.Request(name, false); }
        public static AsyncOperation LoadLevelAsync(int index) { return SceneLoader.Request(SceneTable.NameAt(index) ?? ("#" + index), false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return SceneLoader.Request(name, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(int index) { return SceneLoader.Request(SceneTable.NameAt(index) ?? ("#" + index), true); }

        internal static void ResetState() { quitRequested = false; }
    }

    /// <summary>
    /// The scene table the start program registers: scene name (build index = registration order) to the
    /// scene's root objects. Scenes themselves are not written; a scene is the components its roots carry.
    /// </summary>
    public static class SceneTable
    {
        sealed class Entry { public string name; public Action build; }
        static readonly List<Entry> s_Entries = new List<Entry>();

        /// <summary>Each type becomes a root GameObject named after the type, carrying that component.</summary>
        public static void Register(string sceneName, params Type[] rootComponents)
        {
            Type[] types = rootComponents ?? new Type[0];
            Register(sceneName, () => { foreach (Type t in types) CreateRoot(t.Name, t); });
        }
        /// <summary>The builder creates the scene's roots, e.g. with CreateRoot.</summary>
        public static void Register(string sceneName, Action build)
        {
            Entry e = s_Entries.FirstOrDefault(x => x.name == sceneName);
            if (e == null) s_Entries.Add(e = new Entry { name = sceneName });
            e.build = build;
        }
        /// <summary>Creates a scene root: its added components get their null reference fields filled (see Placeholders).</summary>
        public static GameObject CreateRoot(string name, params Type[] components)
        {
            var go = new GameObject(name, true);
            go.m_AutoFill = true;
            if (components != null) foreach (Type t in components) go.AddComponent(t);
            return go;
        }
        public static void Clear() { s_Entries.Clear(); }
        public static int Count { get { return s_Entries.Count; } }
        public static IEnumerable<string> Names { get { return s_Entries.Select(e => e.name); } }
        public static int IndexOf(string sceneName) { return s_Entries.FindIndex(e => e.name == sceneName); }
        public static string NameAt(int index) { return index >= 0 && index < s_Entries.Count ? s_Entries[index].name : null; }
        internal static Action BuilderOf(string sceneName) { Entry e = s_Entries.FirstOrDefault(x => x.name == sceneName); return e == null ? null : e.build; }
    }

    internal static class SceneLoader
    {
        internal sealed class Pending { public string name; public bool additive; public AsyncOperation op; }
        internal static readonly List<Pending> s_Pending = new List<Pending>();
        internal static int s_LoadedIndex = -1;
        internal static string s_LoadedName = "";

        internal static AsyncOperation Request(string name, bool additive)
        {
            var op = new AsyncOperation();
            if (SceneTable.BuilderOf(name) == null)
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return op;
            }
            var p = new Pending { name = name, additive = additive, op = op };
            s_Pending.Add(p);
            // Outside a frame, the load runs at once and finishes before this returns; Unity's
            // LoadLevel finishes at the next frame instead.
            if (!Engine.s_InFrame) ProcessPending();
            return op;
        }

        static bool s_Processing;
        internal static void ProcessPending()
        {
            if (s_Processing) return;
            s_Processing = true;
            try
            {
                while (s_Pending.Count > 0)
                {
                    Pending p = s_Pending[0];
                    s_Pending.RemoveAt(0);
                    Load(p.name, p.additive);
                    p.op.Complete();
                }
            }
            finally { s_Processing = false; }
        }

        static void Load(string name, bool additive)
        {
            if (!additive)
            {
                World.DestroyAll(true);
                s_LoadedName = name;
                s_LoadedIndex = SceneTable.IndexOf(name);
                Time.s_LevelLoad = Time.s_Time;
            }
            HashSet<GameObject> before = new HashSet<GameObject>(World.Objects);
            World.s_DeferFill = World.s_DeferAwake = true;
            try { Lifecycle.Safe(SceneTable.BuilderOf(name)); }
            finally { World.s_DeferFill = false; }
            GameObject[] created = World.Objects.Where(g => !before.Contains(g)).ToArray();
            try
            {
                foreach (GameObject g in created)
                    if (g.m_AutoFill) foreach (Component c in g.m_Components.ToArray()) Placeholders.Fill(c);
            }
            finally { World.s_DeferAwake = false; }
            foreach (GameObject g in created)
                if (g.m_Transform.m_Parent == null && !g.m_Destroyed) Lifecycle.Propagate(g, true);
            Engine.Broadcast("OnLevelWasLoaded", SceneTable.IndexOf(name));
        }

        internal static void Reset()
        {
            s_Pending.Clear();
            s_Processing = false;
            s_LoadedIndex = -1;
            s_LoadedName = "";
            Application.ResetState();
        }
    }
}
