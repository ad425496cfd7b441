using System;
using System.Linq;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The scene table: each scene of the game with the root components its scene would hold (in the order
    /// they wake), and the prefabs (Resources paths) whose components the code needs.
    /// </summary>
    public static class Scenes
    {
        public const string First = "Launcher";

        /// A root: its object's name and the components it carries.
        static (string name, Type[] components) R(string _name, params Type[] _components) { return (_name, _components); }

        static readonly (string scene, (string name, Type[] components)[] roots)[] table =
        {
            // 첫 씬: 패치 확인 후 로그인 씬으로 (UseAssetbundle 0 이면 바로)
            ("Launcher", new[] {
                R("ResourcesDownloader", typeof(Torvaria.ResourcesDownloader)),
            }),
            // 로그인 씬: 시작 객체와 로그인 UI 들
            ("Login", new[] {
                R("LoginLauncher", typeof(Torvaria.LoginLauncher)),
                R("LoginSelectUI", typeof(Torvaria.LoginSelectUI)),
                R("LoginGuestUI", typeof(Torvaria.LoginGuestUI)),
                R("CreatePlayerUI", typeof(Torvaria.CreatePlayerUI)),
                R("ServerSelectUI", typeof(Torvaria.ServerSelectUI)),
                R("NickNameUI", typeof(Torvaria.NickNameUI)),
                R("LoginSetUI", typeof(Torvaria.LoginSetUI)),
                R("SelectLanguageUI", typeof(Torvaria.SelectLanguageUI)),
            }),
            // 로비 씬
            ("Lobby", new[] {
                R("LobbySceneLauncher", typeof(Torvaria.LobbySceneLauncher)),
                R("LobbySceneLogic", typeof(Torvaria.LobbySceneLogic)),
            }),
            // 전투 씬 (스테이지 테이블의 SceneFile): 시작 객체
            ("Stage_01_01", new[] {
                R("WorldSceneLauncher", typeof(Torvaria.WorldSceneLauncher)),
            }),
        };

        /// Prefabs loaded from Resources whose components the code uses.
        static readonly (string path, Type[] components)[] prefabs =
        {
            ("Management/App", new[] { typeof(Torvaria.App), typeof(Fensanix.MonoBehaviourFunctions), typeof(Torvaria.InfoAgent) }),
        };

        public static void Register()
        {
            foreach (var (path, comps) in prefabs)
                Resources.RegisterPrefab(path, comps);
            Resources.RegisterPrefab("Management/StringTable", go => SetupStringTable(go));
            Resources.RegisterPrefab("Management/References", go => SetupReferences(go));

            foreach (var (scene, roots) in table)
                SceneTable.Register(scene, () =>
                {
                    if (scene == First) SetupStringTable(SceneTable.CreateRoot("StringTable"));
                    foreach (var (name, comps) in roots)
                        SceneTable.CreateRoot(name, comps);
                    if (scene == First) SetupLauncher();
                    if (scene == "Login") SetupLogin();
                    if (scene == "Lobby") SetupLobby();
                    if (scene.StartsWith("Stage_")) SetupWorld();
                });
        }

        /// The first scene's downloader as the scene had it: its version file and the level it goes to.
        /// (The first scene also holds the string table object, kept across scenes.)
        static void SetupLauncher()
        {
            var dl = UnityEngine.Object.FindObjectOfType<Torvaria.ResourcesDownloader>();
            dl.mVersionData = Resources.Load<TextAsset>("Version/VersionData");
            dl.level = "Login";
        }

        /// The login scene's objects that a scene lists by hand: the three login buttons (guest, Google, Mobi).
        static void SetupLogin()
        {
            var sel = UnityEngine.Object.FindObjectOfType<Torvaria.LoginSelectUI>();
            sel.mLoginObjs = new[] { "GuestLogin", "GoogleLogin", "MobiLogin" }.Select(n =>
            {
                var go = new GameObject(n);
                go.transform.parent = sel.transform;
                return go;
            }).ToArray();
        }

        /// The lobby's opening (a new player's first visit): the prefab LobbySceneLogic.mTutorial holds a panel whose
        /// second child fades in (a tween) and, when done, starts the opening story.
        static void SetupLobby()
        {
            var logic = UnityEngine.Object.FindObjectOfType<Torvaria.LobbySceneLogic>();
            GameObject tutorial = Placeholders.Template("Tutorial");
            GameObject panel = Child(tutorial, "Opening");
            Child(panel, "Back");
            Child(panel, "Title").AddComponent<TweenAlpha>();
            logic.mTutorial = tutorial;
        }

        /// The References prefab: its in-game UI (prefab2D) holds the battle input with its five class commands (one a party member).
        static void SetupReferences(GameObject _go)
        {
            var refs = _go.AddComponent<Torvaria.References>();
            refs.prefab2D = Placeholders.Template("prefab2D");     // a prefab of its own, not a child of the References
            GameObject input = Placeholders.Template("battleInput");
            input.transform.parent = refs.prefab2D.transform;
            var bis = input.AddComponent<Torvaria.NewBattleInputSystem>();
            bis.commands = new UISprite[5];
            bis.commandBacks = new UISprite[5];
            for (int i = 0; i < 5; i++)
            {
                GameObject cmd = Placeholders.Template("command" + (i + 1));
                cmd.transform.parent = bis.commandParent.transform;
                bis.commands[i] = Child(cmd, "icon").AddComponent<UISprite>();
                bis.commandBacks[i] = Child(cmd, "back").AddComponent<UISprite>();
            }
            // the story dialogue plays its voice lines through an AudioSource on its object
            refs.scenarioSceneSystem.gameObject.AddComponent<AudioSource>();
        }

        /// A battle scene: the in-game UI's story dialogue (made in the Lobby) has its AudioSource, as the prefab had it.
        static void SetupWorld()
        {
            foreach (var sss in Resources.FindObjectsOfTypeAll<Torvaria.ScenarioSceneSystem>())
                if (sss.GetComponent<AudioSource>() == null) sss.gameObject.AddComponent<AudioSource>();
        }

        static GameObject Child(GameObject _parent, string _name)
        {
            var go = new GameObject(_name);
            go.transform.parent = _parent.transform;
            return go;
        }

        static void SetupStringTable(GameObject _go)
        {
            var st = _go.AddComponent<Torvaria.StringTable>();
            st.PatchString = Resources.Load<TextAsset>("StringTable/PatchString");
            st.BanChattingString = Resources.Load<TextAsset>("StringTable/BanChattingString");
            _go.AddComponent<Torvaria.GameDataRepository>();
        }

        /// After the first scene's Start: the downloader's DownLoad, as the scene called it.
        public static void AfterFirstFrame()
        {
            var dl = UnityEngine.Object.FindObjectOfType<Torvaria.ResourcesDownloader>();
            if (dl != null) dl.DownLoad();
        }
    }
}
