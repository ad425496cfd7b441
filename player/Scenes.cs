using System;
using System.Linq;
using System.Reflection;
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
                R("ExitClass", typeof(Torvaria.ExitClass)),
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
                R("LobbyClock", typeof(Torvaria.LobbyClock)),
            }),
        };

        /// Prefabs loaded from Resources whose components the code uses.
        static readonly (string path, Type[] components)[] prefabs =
        {
        };

        /// The lobby's screens (LoadUI loads each from its path into a menu object, off until shown): the screen's own
        /// object is its window, and the screens inside it are off until shown.
        static readonly (string path, Type type)[] screens =
        {
            ("UIPrefabs/Achievement/01_AchievementList", typeof(Torvaria.AchievementListUI)), ("UIPrefabs/Achievement/02_AchieveShow", typeof(Torvaria.AchieveShowUI)),
            ("UIPrefabs/Inven/01_Inventory", typeof(Torvaria.InventoryUI)), ("UIPrefabs/Friend/01_Friend", typeof(Torvaria.FriendUI)),
            ("UIPrefabs/Content/01_PvP", typeof(Torvaria.PvPUpperUI)), ("UIPrefabs/Content/02_GuildContent", typeof(Torvaria.GuildContentUI)),
            ("UIPrefabs/Content/03_Mission", typeof(Torvaria.MissionUI)), ("UIPrefabs/Content/04_BonusEvent", typeof(Torvaria.BonusEventUI)),
            ("UIPrefabs/Content/05_BonusEventLevel", typeof(Torvaria.BonusEventLevelUI)), ("UIPrefabs/Content/06_Expedition", typeof(Torvaria.ExpeditionUI)),
            ("UIPrefabs/Content/07_InfiniteDungeon", typeof(Torvaria.InfiniteDungeonUI)), ("UIPrefabs/Content/00_Exploration", typeof(Torvaria.ExplorationUI)),
            ("UIPrefabs/Guild/01_MyGuild", typeof(Torvaria.MyGuildInfoUI)), ("UIPrefabs/Guild/02_GuildSearch", typeof(Torvaria.GuildSearchUI)),
            ("UIPrefabs/Shop/00_ShopEffect", typeof(Torvaria.ShopEffectUI)), ("UIPrefabs/Shop/01_ShopMain", typeof(Torvaria.ShopMainUI)),
            ("UIPrefabs/Shop/02_SavantCard", typeof(Torvaria.ShopSevantCard)), ("UIPrefabs/Shop/03_Shop", typeof(Torvaria.GuildShopUI)),
            ("UIPrefabs/Shop/04_ShopSpecial", typeof(Torvaria.SpecialEvent)), ("UIPrefabs/Shop/05_ShopItemSell", typeof(Torvaria.ShopItemSellUI)),
            ("UIPrefabs/Shop/06_CrystalShop", typeof(Torvaria.ShopCrystalUI)), ("UIPrefabs/Shop/08_ShopSoulStone", typeof(Torvaria.ShopSoulStoneUI)),
            ("UIPrefabs/Chat/01_Chat", typeof(Torvaria.ChatUI)), ("UIPrefabs/Mail/01_Mail", typeof(Torvaria.MailUI)),
            ("UIPrefabs/World/01_Stage", typeof(Torvaria.StageSelectUI)), ("UIPrefabs/World/02_StageInfo", typeof(Torvaria.StageInfoPanelUI)),
            ("UIPrefabs/MainUI/00_SysMsgUI", typeof(Torvaria.SystemMsgUI)), ("UIPrefabs/MainUI/02_CharacterInfo", typeof(Torvaria.CharacterInfosUI)),
            ("UIPrefabs/MainUI/04_Party_list", typeof(Torvaria.PartyInfoUI)), ("UIPrefabs/MainUI/08_SystemMsgUI", typeof(Torvaria.GuardianSystemMsgUI)),
            ("UIPrefabs/MainUI/05_Attend", typeof(Torvaria.AttendUI)), ("UIPrefabs/MainUI/06_RewardInfo", typeof(Torvaria.RewardInfoUI)),
            ("UIPrefabs/MainUI/07_VipInfo", typeof(Torvaria.VipInfoUI)),
        };

        static Component Screen(GameObject _go, Type _type)
        {
            Component top = _go.AddComponent(_type);
            Window(top, false);
            foreach (var ui in _go.GetComponentsInChildren<Torvaria.BaseSceneUI>(true)) if (ui != top) Window(ui, true);
            return top;
        }

        /// A screen or dialog whose window is its own object (the placeholder gave it a child of that name).
        static void Window(Component _ui, bool _off)
        {
            var f = _ui.GetType().GetField("window");
            if (f == null || f.FieldType != typeof(GameObject)) return;
            var window = (GameObject)f.GetValue(_ui);
            if (window != null && window.transform.parent == _ui.transform) UnityEngine.Object.DestroyImmediate(window);
            f.SetValue(_ui, _ui.gameObject);
            if (_off) _ui.gameObject.SetActive(false);
        }

        /// Prefabs set up as they were built: parts the placeholder lacks, parts off until shown, and lists of objects (the
        /// placeholder gives one of each) as long as the prefab held them.
        static void RegisterLists()
        {
            foreach (var (path, type) in screens) Resources.RegisterPrefab(path, go => Screen(go, type));
            // the app object also names the layers of allies (the player's side) and of enemies
            Resources.RegisterPrefab("Management/App", go =>
            {
                go.AddComponent<Torvaria.App>();
                go.AddComponent<Fensanix.MonoBehaviourFunctions>();
                var id = go.AddComponent<Torvaria.TorvariaIdentifier>();
                id.allyLayerMask = 1 << LayerMask.NameToLayer(Torvaria.Define.LayerName.Player);
                id.enemyLayerMask = 1 << LayerMask.NameToLayer(Torvaria.Define.LayerName.Enemy);
            });
            Resources.RegisterPrefab("Management/References", go =>
            {
                var refs = go.AddComponent<Torvaria.References>();
                go.AddComponent<Torvaria.ReferencesSound>();   // the interface sounds
                Window(refs.uiRoot.GetComponent<Torvaria.ReferencesUIRoot>().chatUI, true);
                Window(refs.gameQuitMsgUI, true);   // the dialogs are their own windows, off until asked
                Window(refs.sysMsgUI, true);
                // the story screen is its own root: off until a story shows
                refs.scenarioSceneSystem.root = refs.scenarioSceneSystem.gameObject;
                refs.scenarioSceneSystem.gameObject.SetActive(false);
                Many(refs.scenarioSceneSystem, "scriptLabels", 5, refs.scenarioSceneSystem.gameObject);   // three lines, or two
                refs.prefab2D = null;   // loaded from its own path (Check2D)
                var summoner = refs.summoner;
                foreach (var f in typeof(Torvaria.BaseSummoner.Info).GetFields().Where(f => f.FieldType.IsArray))
                    Many(summoner.info, f.Name, Torvaria.Define.Value.SummonCreatureCount, summoner.gameObject);
            });
            Resources.RegisterPrefab("Management/References2D", go =>
            {
                var skills = go.AddComponent<Torvaria.References2D>().refInGameUI.skillInfoView;
                Many(skills, "items", 3, skills.gameObject);
            });
            Resources.RegisterPrefab("UIPrefabs/MainUI/01_LobbyUI", go =>
            {
                var top = go.AddComponent<Torvaria.TopMenuUpperObject>();
                foreach (var ui in go.GetComponentsInChildren<Torvaria.BaseSceneUI>(true)) Window(ui, true);
                Many(top.mLeftArrow, "BtnLabels", 5, top.mLeftArrow.mMenu);
                Many(top.mRightArrow, "BtnLabels", 5, top.mRightArrow.mMenu);
                Many(top.mTopArrow, "BtnLabels", 4, top.mTopArrow.mMenu);
                Many(top.mPlayerUI, "mTabs", 4, top.mPlayerUI.gameObject);   // info, settings, account, etc.
                Cell(top.mPlayerUI.mPlayerInfoUI.mIconGrid, typeof(Torvaria.GuildIconSlot));
                var clock = Placeholders.Template("mTicketClock");             // the ticket count's regeneration clock
                clock.transform.parent = go.transform;
                var ticketClock = clock.AddComponent<Torvaria.LobbyTicketClockUI>();
                UnityEngine.Object.DestroyImmediate(ticketClock.ticketCount.gameObject);
                ticketClock.ticketCount = top.mPlayerInfo.ticket;
            });
            Resources.RegisterPrefab("UIPrefabs/Servant/01_GuardianSelect", go =>
            {
                var gear = ((Torvaria.GuardianSelectUI)Screen(go, typeof(Torvaria.GuardianSelectUI))).mGuardianHeroGearUI;
                Many(gear, "mNames", 2, gear.gameObject);
                Many(gear, "mDescs", 2, gear.gameObject);
            });
            // the guild search: the guild list's and the mark box's cells, a guild's two tabs (intro, effect)
            Resources.RegisterPrefab("UIPrefabs/Guild/02_GuildSearch", go =>
            {
                var search = (Torvaria.GuildSearchUI)Screen(go, typeof(Torvaria.GuildSearchUI));
                Cell(search.mFindGuildUI.mGuildGrid, typeof(Torvaria.GuildListSlot));
                Cell(search.mMakeGuildUI.mGuildIconGrid, typeof(Torvaria.GuildIconSlot));
                Many(search.mFindGuildInfoUI, "mTabs", 2, search.mFindGuildInfoUI.gameObject);
            });
            // the guild contents: the guild dungeon's area cells and the world boss's parts
            Resources.RegisterPrefab("UIPrefabs/Content/02_GuildContent", go =>
            {
                var contents = (Torvaria.GuildContentUI)Screen(go, typeof(Torvaria.GuildContentUI));
                Cell(contents.mGuildDungeonUI.mGuildDungeonGrid, typeof(Torvaria.GuildAreaSlot));
                var boss = contents.mWorldBossUI;   // the world boss: the ranking's cells, the fight's team of five
                UnityEngine.Object.DestroyImmediate(boss.mRankingGrid.m_CellPrefab);   // the ranking's cell is the rank slot the screen sets up
                boss.mRankingGrid.m_CellPrefab = boss.mWorldBossRankSlot.gameObject;
                boss.mWorldBossRankSlot.gameObject.SetActive(false);
                Many(boss.mPartySettingInfoUI, "mGuardianIcons", 5, boss.mPartySettingInfoUI.gameObject);
                Many(boss, "mBtnLabels", 5, boss.gameObject);   // contributions, guild ranking, last week, reward, enter
            });
            // my guild: the member list's cells, the tabs' and buttons' labels, the three guild skills, the week's check-in days
            Resources.RegisterPrefab("UIPrefabs/Guild/01_MyGuild", go =>
            {
                var mine = (Torvaria.MyGuildInfoUI)Screen(go, typeof(Torvaria.MyGuildInfoUI));
                var info = mine.mGuildInfoUI;
                var members = mine.mGuildMemberUI;
                Many(info, "mBtnLabels", 5, info.gameObject);
                Many(info.mGuildManageUI, "mBtnLabels", 2, info.mGuildManageUI.gameObject);
                foreach (var box in new[] { info.mGuildManageUI.mGuildNoticeUI.mNoticeBox, info.mGuildManageUI.mGuildNoticeUI.mIntroBox })
                {
                    // the notice's and the intro's input boxes, below the depth the placeholder fills: input, title, button label
                    GameObject input = Placeholders.Template("mInput"), title = Placeholders.Template("mTitle"), button = Placeholders.Template("mBtnLabel");
                    foreach (var part in new[] { input, title, button }) part.transform.parent = box.transform;
                    box.mInput = input.AddComponent<UIInput>();
                    box.mTitle = title.AddComponent<UILabel>();
                    box.mBtnLabel = button.AddComponent<UILabel>();
                }
                Cell(members.mGuildMemberGrid, typeof(Torvaria.GuildMemberSlot));
                foreach (var slot in new[] { members.mGuildMemberGrid.m_CellPrefab.GetComponent<Torvaria.GuildMemberSlot>(), members.mMemberSlot })
                {
                    Many(slot, "mBtnLabels", 4, slot.gameObject);   // delegate, approve, turn down, kick out
                    Many(slot, "mBtnLists", 4, slot.gameObject);    // one row of buttons for each MemberSlotType
                }
                Many(members, "mBtnLabel", 2, members.gameObject);
                Many(members, "mTabLabels", 5, members.gameObject);
                Many(members, "mTabOnLabels", 5, members.gameObject);
                Many(members.mMyGuildSkillUI, "mSkillSlots", 3, members.mMyGuildSkillUI.gameObject);
                foreach (var slot in members.mMyGuildSkillUI.mSkillSlots) Window(slot.mMyGuildSkillInfoUI, true);   // a skill's next level, off until asked
                Many(members.mGuildAttendUI, "mPersonalSlots", 7, members.mGuildAttendUI.gameObject);
                // the rows copied into the lists (an activity reward with its reward icons, a members' check-in reward), each a
                // prefab of its own below the depth the placeholder fills
                GameObject Row(GameObject _old, Component _holder, Type _slot)
                {
                    UnityEngine.Object.DestroyImmediate(_old);
                    GameObject row = Placeholders.Template(_old.name);
                    row.transform.parent = _holder.transform;
                    row.AddComponent(_slot);
                    row.SetActive(false);
                    return row;
                }
                var active = members.mGuildActivePointUI;
                active.mRewardObj = Row(active.mRewardObj, active, typeof(Torvaria.GuildActivePointSlot));
                var activeSlot = active.mRewardObj.GetComponent<Torvaria.GuildActivePointSlot>();
                activeSlot.mReward = Row(activeSlot.mReward, activeSlot, typeof(Torvaria.AttendRewardSlot));
                members.mGuildAttendUI.mAttendSlot = Row(members.mGuildAttendUI.mAttendSlot, members.mGuildAttendUI, typeof(Torvaria.AttendRewardSlot));
            });
        }

        /// A list's cell prefab as the prefab held it: a cell (a child of the grid) with its slot component.
        static void Cell(UIReuseGrid _grid, Type _slot)
        {
            if (_grid.m_CellPrefab != null) UnityEngine.Object.DestroyImmediate(_grid.m_CellPrefab);
            _grid.m_CellPrefab = Placeholders.Template("m_CellPrefab");
            _grid.m_CellPrefab.transform.parent = _grid.transform;
            _grid.m_CellPrefab.AddComponent(_slot);
        }

        /// An array field of a prefab's part as the prefab held it: _count objects (children named after the field) with
        /// the element's component.
        static void Many(object _holder, string _field, int _count, GameObject _parent)
        {
            var f = _holder.GetType().GetField(_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Type e = f.FieldType.GetElementType();
            foreach (object old in (Array)f.GetValue(_holder) ?? new object[0])   // the one the placeholder gave
            {
                GameObject o = old as GameObject ?? (old as Component)?.gameObject;
                if (o != null && o.name == _field) UnityEngine.Object.DestroyImmediate(o);
            }
            Array a = Array.CreateInstance(e, _count);
            for (int i = 0; i < _count; i++)
            {
                GameObject go = Placeholders.Template(_field + i);
                go.transform.parent = _parent.transform;
                a.SetValue(e == typeof(GameObject) ? (object)go : go.AddComponent(e), i);
            }
            f.SetValue(_holder, a);
        }

        public static void Register()
        {
            foreach (var (path, comps) in prefabs)
                Resources.RegisterPrefab(path, comps);
            RegisterLists();
            Resources.RegisterPrefab("Management/StringTable", go => SetupStringTable(go));

            foreach (var (scene, roots) in table)
                SceneTable.Register(scene, () =>
                {
                    if (scene == First && Torvaria.StringTable.Inst == null) SetupStringTable(SceneTable.CreateRoot("StringTable"));   // kept across scenes
                    if (scene == "Lobby") SetupLobbyMenus();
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

        /// The screens LobbySceneLogic loads itself (LoadUI) are empty in the scene.
        static readonly string[] lobbyLoads = { "sysMsgUI", "topMenuUpperObject", "bottomMenuUpperObject", "characterInfosUI", "partyInfoUI",
            "mNeedItemMsgUI", "attendUI", "rewardInfoUI", "vipInfoUI" };

        /// LobbySceneLogic as the scene held it: the menu objects of the scene, its own parts, and the lobby's opening (a new
        /// player's first visit): the prefab mTutorial holds a panel whose second child fades in (a tween) and, when done,
        /// starts the opening story.
        static void SetupLobby()
        {
            var root = new GameObject("LobbySceneLogic");
            var logic = root.AddComponent<Torvaria.LobbySceneLogic>();
            GameObject tutorial = Placeholders.Template("Tutorial");
            GameObject panel = Child(tutorial, "Opening");
            Child(panel, "Back");
            Child(panel, "Title").AddComponent<TweenAlpha>();
            logic.mTutorial = tutorial;
            foreach (var f in typeof(Torvaria.LobbySceneLogic).GetFields())
            {
                if (lobbyLoads.Contains(f.Name) || f.IsStatic || f.GetValue(logic) != null) continue;
                bool go = f.FieldType == typeof(GameObject);
                if (!go && !typeof(Component).IsAssignableFrom(f.FieldType)) continue;
                UnityEngine.Object have = go ? null : UnityEngine.Object.FindObjectOfType(f.FieldType);
                if (have == null)
                {
                    GameObject part = SceneTable.CreateRoot(f.Name);
                    part.transform.parent = root.transform;
                    have = go ? part : part.GetComponent(f.FieldType) ?? part.AddComponent(f.FieldType);
                }
                f.SetValue(logic, have);
            }
        }

        /// The lobby's menu objects (scene objects LobbySceneLogic holds): each loads its screens' prefabs (LoadUI) into the
        /// fields the scene left empty; the shop's event effect is a scene object of its own.
        static void SetupLobbyMenus()
        {
            foreach (Type t in new[] { typeof(Torvaria.WorldUpperObject), typeof(Torvaria.ServantUpperObject), typeof(Torvaria.InvenUpperObject),
                typeof(Torvaria.AchievementUpperObject), typeof(Torvaria.ShopUpperObject), typeof(Torvaria.ContentUpperObject),
                typeof(Torvaria.FriendUpperObject), typeof(Torvaria.ChatUpperObject), typeof(Torvaria.MailUpperObject), typeof(Torvaria.GuildUpperObject) })
                new GameObject(char.ToLower(t.Name[0]) + t.Name.Substring(1), t);
            var shop = UnityEngine.Object.FindObjectOfType<Torvaria.ShopUpperObject>();
            GameObject effect = SceneTable.CreateRoot("mShopEventEffect");
            effect.SetActive(false);
            effect.transform.parent = shop.transform;
            shop.mShopEventEffect = effect.AddComponent<Torvaria.ShopEvent>();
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
    }
}
