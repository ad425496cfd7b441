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
            // 로그인 씬: 시작 객체와 로그인 UI 들 (LoginSelectUI 는 다른 화면들이 준비된 다음에 그것들로 로그인을 시작한다)
            ("Login", new[] {
                R("LoginLauncher", typeof(Torvaria.LoginLauncher)),
                R("LoginGuestUI", typeof(Torvaria.LoginGuestUI)),
                R("CreatePlayerUI", typeof(Torvaria.CreatePlayerUI)),
                R("ServerSelectUI", typeof(Torvaria.ServerSelectUI)),
                R("NickNameUI", typeof(Torvaria.NickNameUI)),
                R("LoginSetUI", typeof(Torvaria.LoginSetUI)),
                R("SelectLanguageUI", typeof(Torvaria.SelectLanguageUI)),
                R("LoginSelectUI", typeof(Torvaria.LoginSelectUI)),
            }),
            // 로비 씬
            ("Lobby", new[] {
                R("LobbySceneLauncher", typeof(Torvaria.LobbySceneLauncher)),
                R("LobbySceneLogic", typeof(Torvaria.LobbySceneLogic)),
            }),
            // 결투장 씬: 아레나 시작 객체 (양 팀 자리, 자동 전투 규칙)
            ("Area_03_01", new[] {
                R("ArenaLauncher", typeof(ArenaPositions), typeof(Torvaria.ArenaLauncher), typeof(Torvaria.ArenaAIRule)),
            }),
        };

        /// Prefabs loaded from Resources whose components the code uses.
        static readonly (string path, Type[] components)[] prefabs =
        {
            ("Management/App", new[] { typeof(Torvaria.App), typeof(Fensanix.MonoBehaviourFunctions) }),
        };

        public static void Register()
        {
            foreach (var (path, comps) in prefabs)
                Resources.RegisterPrefab(path, comps);
            Resources.RegisterPrefab("Management/StringTable", go => SetupStringTable(go));
            Resources.RegisterPrefab(Torvaria.References.PrefabPathReferences, go => SetupReferences(go));

            foreach (var (scene, roots) in table)
                SceneTable.Register(scene, () =>
                {
                    if (scene == First && Torvaria.StringTable.Inst == null) SetupStringTable(SceneTable.CreateRoot("StringTable"));   // kept across scenes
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
            dl.StartCoroutine(DownLoadAfterStart(dl));
        }

        /// The scene calls the downloader's DownLoad once it has started (each time the first scene loads).
        static System.Collections.IEnumerator DownLoadAfterStart(Torvaria.ResourcesDownloader _dl)
        {
            yield return null;
            _dl.DownLoad();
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
            logic.gameObject.AddComponent<LobbyParts>();
        }

        /// The lobby's parts that were prefabs of their own, set up once the scene's objects are made and filled (its Awake).
        class LobbyParts : MonoBehaviour
        {
            void Awake()
            {
                SetupPvP(GetComponent<Torvaria.LobbySceneLogic>());
                SetupPartyInfo(GetComponent<Torvaria.LobbySceneLogic>().partyInfoUI);
            }
        }

        /// The PvP screens as their prefabs had them: the league screen a prefab of its own (its parts filled from its own
        /// root), its lists at their lengths: three opponents (mMatchNum 1..3), three tabs, five button labels, a team of five;
        /// its reward list and the opponent's team screen (three teams of five) prefabs of their own too; the superior league's
        /// screen likewise (four button labels).
        public static void SetupPvP(Torvaria.LobbySceneLogic _logic)
        {
            var up = _logic.contentUpperObject.mPvPUpperUI;
            var pvp = up.mNomralPvP = Prefab<Torvaria.PvPUI>(up, "mNomralPvP");
            pvp.mMatchSlots = Many<Torvaria.MatchSlot>(pvp, "mMatchSlots", 3);
            for (int i = 0; i < 3; i++) pvp.mMatchSlots[i].mMatchNum = i + 1;
            pvp.mTabs = Many<UITabSlot>(pvp, "mTabs", 3);
            pvp.mBtnLabels = Many<UILabel>(pvp, "mBtnLabels", 5);
            Team(pvp.mPartySettingInfoUI = Prefab<Torvaria.PartySettingInfoUI>(pvp, "mPartySettingInfoUI"));
            var rewards = pvp.mPvPRewardUI = Prefab<Torvaria.PvPRewardUI>(pvp, "mPvPRewardUI");
            rewards.mRewardSlot = RewardRow();
            var sup = up.mSuperiorPvPUI = Prefab<Torvaria.SuperiorPvPUI>(up, "mSuperiorPvPUI");
            sup.mMatchSlots = Many<Torvaria.MatchSlot>(sup, "mMatchSlots", 3);
            for (int i = 0; i < 3; i++) sup.mMatchSlots[i].mMatchNum = i + 1;
            sup.mTabs = Many<UITabSlot>(sup, "mTabs", 3);
            sup.mBtnLabels = Many<UILabel>(sup, "mBtnLabels", 4);
            Team(sup.mPartySettingInfoUI = Prefab<Torvaria.PartySettingInfoUI>(sup, "mPartySettingInfoUI"));
            (sup.mPvPRewardUI = Prefab<Torvaria.PvPRewardUI>(sup, "mPvPRewardUI")).mRewardSlot = RewardRow();
            var info = up.mMatchPlayerInfoUI = Prefab<Torvaria.MatchPlayerInfoUI>(up, "mMatchPlayerInfoUI");
            info.mGuardianIcons = Many<Torvaria.ServantSlotUI>(info, "mGuardianIcons", 5);
            info.mTeamBtns = Many<UIButtonLabel>(info, "mTeamBtns", 3);
        }

        /// A rank's reward row, the prefab PvPRewardUI copies for each rank: point, crystal and gold rewards and an item
        /// reward for each item column of the reward table.
        static GameObject RewardRow()
        {
            GameObject row = Placeholders.Template("mRewardSlot");
            var slot = row.AddComponent<Torvaria.PvPRewardSlot>();
            UnityEngine.Object.DestroyImmediate(row.transform.Find("mItemReward").gameObject);
            slot.mItemReward = new Torvaria.AttendRewardSlot[Torvaria.PvPRewardKey.item_count];
            for (int i = 0; i < slot.mItemReward.Length; i++)
            {
                GameObject item = Placeholders.Template("mItemReward" + i);
                item.transform.parent = row.transform;
                slot.mItemReward[i] = item.AddComponent<Torvaria.AttendRewardSlot>();
            }
            return row;
        }

        /// The party screen (team selection before a fight): five party members, three superior-league team buttons and two
        /// dimension-door ones; its enter button calls (UIClickEvent) the enter method that SetEnterCount names.
        static void SetupPartyInfo(Torvaria.PartyInfoUI _party)
        {
            _party.partyMembers = Many<Torvaria.ServantSlotUI>(_party, "partyMembers", 5);
            _party.SuperiorPvPBtnLabel = Many<UIButtonLabel>(_party, "SuperiorPvPBtnLabel", 3);
            _party.InfiniteBtnLabel = Many<UIButtonLabel>(_party, "InfiniteBtnLabel", 2);
            var click = _party.playButton.AddComponent<Torvaria.UIClickEvent>();
            click.signalOnClick.functions = new[] { new Torvaria.FCHelperEX.HelperEX { function = "SendMessage", param1 = new UnityEngine.Object[] { _party.gameObject }, param2 = "OnClickPvPGame" } };
        }

        /// A team panel: five guardian icons.
        static void Team(Torvaria.PartySettingInfoUI _team)
        {
            _team.mGuardianIcons = Many<Torvaria.ServantSlotUI>(_team, "mGuardianIcons", 5);
        }

        /// A part of a screen that was a prefab of its own: made from a placeholder (in place of the one filled in), under _parent.
        static T Prefab<T>(Component _parent, string _name) where T : Component
        {
            Transform old = _parent.transform.Find(_name);
            if (old != null) UnityEngine.Object.DestroyImmediate(old.gameObject);
            GameObject template = Placeholders.Template(_name);
            template.AddComponent<T>();
            var go = (GameObject)UnityEngine.Object.Instantiate(template);
            go.name = _name;
            go.transform.parent = _parent.transform;
            return go.GetComponent<T>();
        }

        /// A list the scene held _count of (the engine's fill makes one): _name0.. under _parent, each made as a prefab.
        static T[] Many<T>(Component _parent, string _name, int _count) where T : Component
        {
            Transform old = _parent.transform.Find(_name);
            if (old != null) UnityEngine.Object.DestroyImmediate(old.gameObject);
            var list = new T[_count];
            for (int i = 0; i < _count; i++) list[i] = Prefab<T>(_parent, _name + i);
            return list;
        }

        static GameObject Child(GameObject _parent, string _name)
        {
            var go = new GameObject(_name);
            go.transform.parent = _parent.transform;
            return go;
        }

        /// The References prefab: the references, the UI sounds; its summoner holds a portrait per summoned guardian, and
        /// the scenario window waits inactive until ScenarioSceneSystem.Show activates its root.
        static void SetupReferences(GameObject _go)
        {
            var refs = _go.AddComponent<Torvaria.References>();
            _go.AddComponent<Torvaria.ReferencesSound>();
            refs.summoner.info.portraits = Enumerable.Range(0, Torvaria.Define.Value.SummonCreatureCount)
                .Select(i => Child(refs.summoner.gameObject, "portrait" + i).AddComponent<UISprite>()).ToArray();
            refs.scenarioSceneSystem.root = refs.scenarioSceneSystem.gameObject;
            refs.scenarioSceneSystem.gameObject.SetActive(false);
        }

        static void SetupStringTable(GameObject _go)
        {
            var st = _go.AddComponent<Torvaria.StringTable>();
            st.PatchString = Resources.Load<TextAsset>("StringTable/PatchString");
            st.BanChattingString = Resources.Load<TextAsset>("StringTable/BanChattingString");
            _go.AddComponent<Torvaria.GameDataRepository>();
        }
    }
}
