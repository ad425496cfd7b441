// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in memory and saved as a file under Application.persistentDataPath; not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

    /// <summary>
    /// Unlike Unity, which keeps prefs in platform storage (the registry on Windows), this stub
    /// keeps them in a dictionary that Save writes to one tab-separated text file. A change of
    /// FilePath reloads from the new file and drops any changes that were not saved.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly object s_Lock = new object();
        static Dictionary<string, object> s_Values;
        static string s_File;
        static bool s_Dirty;

        /// <summary>The file the prefs live in (under Application.persistentDataPath).</summary>
        public static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                string f = FilePath;
                if (s_Values == null || s_File != f) { s_File = f; s_Values = Load(f); s_Dirty = false; }
                return s_Values;
            }
        }
        static Dictionary<string, object> Load(string file)
        {
            var d = new Dictionary<string, object>();
            if (!File.Exists(file)) return d;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key;
                try { key = Encoding.UTF8.GetString(Convert.FromBase64String(p[1])); } catch (FormatException) { continue; }
                switch (p[0])
                {
                    case "i": int i; if (int.TryParse(p[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) d[key] = i; break;
                    case "f": float f; if (float.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out f)) d[key] = f; break;
                    case "s": try { d[key] = Encoding.UTF8.GetString(Convert.FromBase64String(p[2])); } catch (FormatException) { } break;
                }
            }
            return d;
        }
        static void Put(string key, object value) { lock (s_Lock) { Values[key] = value; s_Dirty = true; } }
        static T Read<T>(string key, T def) { lock (s_Lock) { object v; return key != null && Values.TryGetValue(key, out v) && v is T ? (T)v : def; } }

        public static void SetInt(string key, int value) { Put(key, value); }
        public static void SetFloat(string key, float value) { Put(key, value); }
        public static void SetString(string key, string value) { Put(key, value ?? ""); }
        public static int GetInt(string key) { return Read(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Read(key, defaultValue); }
        public static float GetFloat(string key) { return Read(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Read(key, defaultValue); }
        public static string GetString(string key) { return Read(key, ""); }
        public static string GetString(string key, string defaultValue) { return Read(key, defaultValue); }
        public static bool HasKey(string key) { lock (s_Lock) return key != null && Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) { if (key != null && Values.Remove(key)) s_Dirty = true; } }
        public static void DeleteAll() { lock (s_Lock) { Values.Clear(); s_Dirty = true; } }

        public static void Save()
        {
            lock (s_Lock)
            {
                var sb = new StringBuilder();
                foreach (var kv in Values)
                {
                    string k = Convert.ToBase64String(Encoding.UTF8.GetBytes(kv.Key));
                    if (kv.Value is int) sb.Append("i\t").Append(k).Append('\t').Append(((int)kv.Value).ToString(CultureInfo.InvariantCulture));
                    else if (kv.Value is float) sb.Append("f\t").Append(k).Append('\t').Append(((float)kv.Value).ToString("R", CultureInfo.InvariantCulture));
                    else sb.Append("s\t").Append(k).Append('\t').Append(Convert.ToBase64String(Encoding.UTF8.GetBytes((string)kv.Value)));
                    sb.Append('\n');
                }
                Directory.CreateDirectory(Path.GetDirectoryName(s_File));
                File.WriteAllText(s_File, sb.ToString());
                s_Dirty = false;
            }
        }
        /// <summary>Called at the end of every frame: changed prefs are written.</summary>
        internal static void FlushIfDirty() { if (s_Dirty) Save(); }
        /// <summary>Forgets the in-memory copy (the next access reads the file again).</summary>
        public static void Reload() { lock (s_Lock) { s_Values = null; s_Dirty = false; } }
    }
}
