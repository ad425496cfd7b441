using System.IO;
using Torvaria;
using UnityEngine;

namespace Tests.Game
{
    // What the game loads at its start, as its first scene holds it: one object with the string table and the
    // data repository (their readers are singletons, so once per test process).
    static class GameData
    {
        public static bool Prerequisites, Other;

        public static void Load()
        {
            // Loads once per process: a second call finds the repository's singleton set and
            // returns.
            if (GameDataRepository.Inst != null) return;
            Resources.rootFolder = Path.Combine(Application.dataPath, "Resources");
            var go = new GameObject("DataManager");
            Object.DontDestroyOnLoad(go);
            // Kept inactive until the string assets are assigned, so the components' Awake runs
            // only on SetActive(true).
            go.SetActive(false);
            var strings = go.AddComponent<StringTable>();
            strings.PatchString = Resources.Load<TextAsset>("StringTable/PatchString");
            strings.BanChattingString = Resources.Load<TextAsset>("StringTable/BanChattingString");
            var data = go.AddComponent<GameDataRepository>();
            go.SetActive(true);
            strings.Init();
            Prerequisites = data.LoadPrerequisites();
            Other = data.LoadOther();
            strings.LoadAll();
        }
    }
}
