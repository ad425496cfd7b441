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
        };

        /// Prefabs loaded from Resources whose components the code uses.
        static readonly (string path, Type[] components)[] prefabs =
        {
            ("Management/App", new[] { typeof(Torvaria.App), typeof(Fensanix.MonoBehaviourFunctions), typeof(Torvaria.ReferencesSound) }),
        };

        public static void Register()
        {
            foreach (var (path, comps) in prefabs)
                Resources.RegisterPrefab(path, comps);
            Resources.RegisterPrefab("Management/StringTable", go => SetupStringTable(go));
            // 월드 (모험): 스테이지 선택과 스테이지 정보창 (WorldUpperObject.LoadUI), 창은 프리팹 자신
            Resources.RegisterPrefab("UIPrefabs/World/01_Stage", go => SetupStageSelect(go.AddComponent<Torvaria.StageSelectUI>()));
            Resources.RegisterPrefab("UIPrefabs/World/02_StageInfo", go => SetupStageInfo(go.AddComponent<Torvaria.StageInfoPanelUI>()));

            foreach (var (scene, roots) in table)
                SceneTable.Register(scene, () =>
                {
                    if (scene == First) SetupStringTable(SceneTable.CreateRoot("StringTable"));
                    foreach (var (name, comps) in roots)
                        SceneTable.CreateRoot(name, comps);
                    if (scene == First) SetupLauncher();
                    if (scene == "Login") SetupLogin();
                    if (scene == "Lobby") SetupLobby();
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
            // the world object as the scene held it: its screens not set, WorldUpperObject.LoadUI loads them from their prefabs
            var world = new GameObject("worldUpperObject");
            world.transform.parent = logic.transform;
            world.AddComponent<Torvaria.WorldUpperObject>();
            GameObject tutorial = Placeholders.Template("Tutorial");
            GameObject panel = Child(tutorial, "Opening");
            Child(panel, "Back");
            Child(panel, "Title").AddComponent<TweenAlpha>();
            logic.mTutorial = tutorial;
            new GameObject("LobbySetup").AddComponent<AfterLoad>().run = () =>
            {
                SetupParty(logic.partyInfoUI);
                // the content's party panel is the content's own: a content screen sets it when it shows (WorldBossUI)
                UnityEngine.Object.Destroy(logic.mPartySettingInfoUI.gameObject);
                logic.mPartySettingInfoUI = null;
            };
        }

        /// A setup that needs the scene's objects filled and awake: run when the level has loaded.
        class AfterLoad : MonoBehaviour
        {
            public Action run;
            void OnLevelWasLoaded(int _level) { run(); Destroy(gameObject); }
        }

        /// The party screen (04_Party_list): a slot for each party place (the hero, then the guardians), the team buttons of
        /// superior PvP and the endless dungeon, the class tabs (all, tanker, dealer, supporter) and its start button, which
        /// sends its method to the screen (the screen sets the method for the content).
        static void SetupParty(Torvaria.PartyInfoUI _ui)
        {
            GameObject go = _ui.gameObject;
            foreach (var old in new Component[] { _ui.partyMembers[0], _ui.SuperiorPvPBtnLabel[0], _ui.InfiniteBtnLabel[0], _ui.tabLabels[0] })
                UnityEngine.Object.DestroyImmediate(old.gameObject);
            _ui.partyMembers = Enumerable.Range(1, Torvaria.ContentsInfoTableKey.slot_id_type_count).Select(i => Cell<Torvaria.ServantSlotUI>(_ui.gameObject, "Member" + i)).ToArray();
            _ui.SuperiorPvPBtnLabel = Enumerable.Range(1, Torvaria.ContentsInfoTableKey.superpvp_party_count).Select(i => Cell<UIButtonLabel>(_ui.superiorPvPBtn, "Team" + i)).ToArray();
            _ui.InfiniteBtnLabel = Enumerable.Range(1, Torvaria.ContentsInfoTableKey.infinite_party_count).Select(i => Cell<UIButtonLabel>(_ui.infiniteBtn, "Team" + i)).ToArray();
            _ui.tabLabels = new[] { "All", "Tanker", "Dealer", "Supporter" }.Select(n => Child(Child(go, "Tab" + n), "Label").AddComponent<UILabel>()).ToArray();
            var click = _ui.playButton.AddComponent<Torvaria.UIClickEvent>();
            click.signalOnClick.functions = new[] { new Torvaria.FCHelperEX.HelperEX { function = "SendMessage", param1 = new UnityEngine.Object[] { go }, param2 = "OnClickStartGame" } };
        }

        /// A list cell under _parent: a placeholder object with its component (and the objects that one refers to).
        static T Cell<T>(GameObject _parent, string _name) where T : Component
        {
            GameObject cell = Placeholders.Template(_name);
            cell.AddComponent<T>();
            GameObject copy = UnityEngine.Object.Instantiate(cell, _parent.transform);
            copy.name = _name;
            return copy.GetComponent<T>();
        }

        /// The world map: a tab for each world (World01..), the stage list beside it.
        static void SetupStageSelect(Torvaria.StageSelectUI _ui)
        {
            Window(_ui);
            Torvaria.WorldMapUI map = _ui.mWorldMapUI;
            UnityEngine.Object.DestroyImmediate(map.mWorldMapSlot[0].gameObject);
            map.mWorldMapSlot = Enumerable.Range(1, Torvaria.Define.Value.WorldCount).Select(i =>
            {
                GameObject tab = Placeholders.Template("World" + i.ToString("00"));
                tab.transform.parent = map.transform;
                return tab.AddComponent<Torvaria.WorldMapSlot>();
            }).ToArray();
            // a stage node with its three stars
            UnityEngine.Object.DestroyImmediate(_ui.mStageUI.mStageSlot);
            _ui.mStageUI.mStageSlot = Placeholders.Template("mStageSlot");
            var node = _ui.mStageUI.mStageSlot.AddComponent<Torvaria.StageSlot>();
            UnityEngine.Object.DestroyImmediate(node.mStars[0]);
            node.mStars = new[] { "Star1", "Star2", "Star3" }.Select(n => Child(node.gameObject, n)).ToArray();
        }

        /// The stage info: its three stars and the labels of its six buttons (sweep x1, x3, start, reset, consecutive, open).
        static void SetupStageInfo(Torvaria.StageInfoPanelUI _ui)
        {
            Window(_ui);
            UnityEngine.Object.DestroyImmediate(_ui.mStars[0]);
            UnityEngine.Object.DestroyImmediate(_ui.mBtnLabels[0].gameObject);
            _ui.mStars = new[] { "Star1", "Star2", "Star3" }.Select(n => Child(_ui.gameObject, n)).ToArray();
            _ui.mBtnLabels = new[] { _ui.SotangBtn1, _ui.SotangBtn2, _ui.mGameStartBtn, _ui.mResetBtn, _ui.mConsecutivelyBtn, _ui.mActiveBtn }
                .Select(b => Child(b, "Label").AddComponent<UILabel>()).ToArray();
            // the sweep's run card is a prefab of its own (its item icons hold material slots)
            UnityEngine.Object.DestroyImmediate(_ui.mRaidEndUI.portraitPrefab);
            _ui.mRaidEndUI.portraitPrefab = Placeholders.Template("RaidEndInfo");
            _ui.mRaidEndUI.portraitPrefab.AddComponent<Torvaria.RaidEndInfoUI>();
        }

        /// A screen whose window is the prefab itself (shown and hidden as a whole).
        static void Window(Torvaria.BaseSceneUI _ui)
        {
            if (_ui.window != _ui.gameObject) UnityEngine.Object.DestroyImmediate(_ui.window);
            _ui.window = _ui.gameObject;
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
