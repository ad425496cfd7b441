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
                R("LobbyCells", typeof(LobbyCells)),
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
            GameObject tutorial = Placeholders.Template("Tutorial");
            GameObject panel = Child(tutorial, "Opening");
            Child(panel, "Back");
            Child(panel, "Title").AddComponent<TweenAlpha>();
            logic.mTutorial = tutorial;
        }

        /// The lists of the achievement and content screens: each grid's cell prefab (the slot the list shows), as the prefabs
        /// held it; where the slot lists its parts by hand, they are made here, else the slot's script is the one whose data
        /// the list holds.
        public static void SetupCells(Torvaria.AchievementUpperObject _achievement, Torvaria.ContentUpperObject _content)
        {
            GameObject achieve = Cell<Torvaria.AchievementInfoBoxUI>("AchievementInfoBox", c => c.mItemReward = Parts<Torvaria.AttendRewardSlot>(c, "mItemReward", 3));
            var list = _achievement.mAchievementListUI;
            list.mNormalAchievementUI.creatureSlot.m_CellPrefab = achieve;
            list.mServerAchievementUI.mGird.m_CellPrefab = achieve;
            list.mAccessAchievementUI.mGird.m_CellPrefab = achieve;
            // the mission screen: three missions, each with its gold and three rewards; the reward window's three items
            var mission = _content.mMissionUI;
            mission.mMissionSlots = Parts<Torvaria.MissionSlot>(mission, "mMissionSlots", 3, true);
            foreach (var slot in mission.mMissionSlots) slot.mRewardSlots = Parts<Torvaria.AttendRewardSlot>(slot, "mRewardSlots", 4, true);
            mission.mRewardItems = Parts<Torvaria.ShopItemSlot>(mission, "mRewardItems", 3, true);
            // the endless dungeon's rewards (every fifth floor: gold and three items)
            _content.mInfiniteDungeonUI.mRewardGrid.m_CellPrefab = Cell<Torvaria.InfiniteRewardSlot>("InfiniteRewardSlot", c => c.mItemRewards = Parts<Torvaria.ShopItemSlot>(c, "mItemRewards", 3));
            _content.mInfiniteDungeonUI.mBtnLabels = Parts<UILabel>(_content.mInfiniteDungeonUI, "mBtnLabels", 2, true);
            var raid = _content.mInfiniteDungeonUI.mInfiniteRaidUI;
            raid.mRaidFiftySlot = Parts<Torvaria.InfiniteRaidSlot>(raid, "mRaidFiftySlot", 1, true)[0];
            raid.mRaidNinetySlot = Parts<Torvaria.InfiniteRaidSlot>(raid, "mRaidNinetySlot", 1, true)[0];
            // the party screen's start button: the prefab's click sends the party screen OnClickPvPGame (SetEnterCount may rename it)
            var party = Torvaria.LobbySceneLogic.Inst.partyInfoUI;
            party.playButton.GetComponent<Torvaria.UIClickEvent>().signalOnClick.functions = new[] {
                new Torvaria.FCHelperEX.HelperEX { function = "SendMessage", param1 = new UnityEngine.Object[] { party.gameObject }, param2 = "OnClickPvPGame" } };
            // the expedition screens: the party's four members and class tabs, the time tabs (1, 4, 10 hours) and two drops
            var expedition = _content.mExpeditionUI.mExpeditionPartyUI;
            expedition.mPartyMembers = Parts<Torvaria.ServantSlotUI>(expedition, "mPartyMembers", 4, true);
            expedition.mTabLabels = Parts<UILabel>(expedition, "mTabLabels", 4, true);
            var expeditions = _content.mExpeditionUI;
            var result = Parts<Torvaria.ExpeditionResultUI>(expeditions, "mExpeditionResultUI", 1, true)[0];
            var system = Parts<Torvaria.ExpeditionSystemUI>(expeditions, "mExpeditionSystemUI", 1, true)[0];
            result.mItemSlots = Parts<Torvaria.ShopItemSlot>(result, "mItemSlots", 2, true);
            expeditions.mExpeditionGrid.m_CellPrefab = Cell<Torvaria.ExpeditionSlot>("ExpeditionSlot", c =>
            {
                c.mExpeditionPartyUI = expedition; c.mExpeditionResultUI = result; c.mExpeditionSystemUI = system;
                c.mItemSlots = Parts<Torvaria.ShopItemSlot>(c, "mItemSlots", 2);
                c.mPartyMembers = Parts<Torvaria.ServantSlotUI>(c, "mPartyMembers", 4);
            });
            expedition.mGuardianGird.m_CellPrefab = Placeholders.Template("PartyGuardianSlot");
            var time = expedition.mExpeditionSelectUI;
            time.mTabLabels = Parts<UILabel>(time, "mTabLabels", 3, true);
            time.mDisTabLabels = Parts<UILabel>(time, "mDisTabLabels", 3, true);
            time.mItemSlots = Parts<Torvaria.ShopItemSlot>(time, "mItemSlots", 2, true);
            if (time.window == null) time.window = Child(time.gameObject, "window");
            if (time.mFristTab == null) time.mFristTab = Parts<UIToggle>(time, "mFristTab", 1, true)[0];
            if (time.mGold == null) time.mGold = Parts<UILabel>(time, "mGold", 1, true)[0];
            if (time.mTitle == null) time.mTitle = Parts<UILabel>(time, "mTitle", 1, true)[0];
            if (time.mBtn == null) time.mBtn = Parts<UILabel>(time, "mBtn", 1, true)[0];
            // the bonus-stage hub's three stages, a content's screen: six levels, three backgrounds, the team's five icons
            var bonus = _content.mBonusEventUI;
            bonus.mBounsEvents = Parts<UIPanel>(bonus, "mBounsEvents", 3, true);
            bonus.mBounsEventInfos = Parts<Torvaria.DailyStageIndex>(bonus, "mBounsEventInfos", 3, true);
            var level = _content.mBonusEventLevelUI;
            level.mWorldMapSlot = Parts<Torvaria.WorldMapSlot>(level, "mWorldMapSlot", 6, true);
            level.mBacks = Enumerable.Range(0, 3).Select(i => Child(level.gameObject, "mBacks_" + i)).ToArray();
            level.mPartySettingInfoUI.mGuardianIcons = Parts<Torvaria.ServantSlotUI>(level.mPartySettingInfoUI, "mGuardianIcons", 5, true);
            // the scenario window's five script lines (one line; two lines at 3 and 4; three lines at 0, 1, 2)
            var scenario = Torvaria.References.Inst.scenarioSceneSystem;
            if (scenario.scriptLabels.Length < 5) scenario.scriptLabels = Parts<UILabel>(scenario, "scriptLabels", 5, true);
            foreach (Component screen in new Component[] { _achievement, _content })
                foreach (UIReuseGrid grid in screen.GetComponentsInChildren<UIReuseGrid>(true))
                    if (grid.m_CellPrefab == null) grid.m_CellPrefab = Placeholders.Template(grid.name + "Cell");
        }

        /// A cell prefab: a placeholder carrying the slot T (its references filled), then what setup gives it.
        static GameObject Cell<T>(string _name, Action<T> _setup) where T : Component
        {
            GameObject go = Placeholders.Template(_name);
            _setup(go.AddComponent<T>());
            return go;
        }

        /// N parts of a prefab (or of a scene's object: _inScene) that its script lists by hand: children NAME_i, each carrying T.
        static T[] Parts<T>(Component _owner, string _name, int _n, bool _inScene = false) where T : Component
        {
            return Enumerable.Range(0, _n).Select(i =>
            {
                GameObject go = Placeholders.Template(_name + "_" + i);
                if (_inScene) { go = UnityEngine.Object.Instantiate(go); go.name = _name + "_" + i; }
                go.transform.parent = _owner.transform;
                return go.AddComponent<T>();
            }).ToArray();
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

    /// The lobby screens' lists and parts, set once the scene has loaded (its screens are made and hold their references).
    public class LobbyCells : MonoBehaviour
    {
        void OnLevelWasLoaded(int _level)
        {
            var logic = FindObjectOfType<Torvaria.LobbySceneLogic>();
            Scenes.SetupCells(logic.achievementUpperObject, logic.contentUpperObject);
        }
    }
}
