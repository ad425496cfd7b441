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
            ("Management/App", new[] { typeof(Torvaria.App), typeof(Fensanix.MonoBehaviourFunctions) }),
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
            // the app object (the table's entry, and the identifier naming the layers of allies - the player's side - and enemies)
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
                var chat = refs.uiRoot.GetComponent<Torvaria.ReferencesUIRoot>().chatUI;
                Window(chat, true);
                Many(chat, "mTabs", 2, chat.gameObject);      // world, guild
                Cell(chat.mChats, typeof(Torvaria.ChattingSlot));
                var announce = Placeholders.Template("chatAnnounceUI");  // the announcements' ticker over every scene
                announce.transform.parent = refs.uiRoot.transform;
                announce.AddComponent<Torvaria.ChatAnnounceUI>().mAnnounce.SetActive(false);
                Window(refs.gameQuitMsgUI, true);   // the dialogs are their own windows, off until asked
                Window(refs.sysMsgUI, true);
                // the story screen is its own root: off until a story shows
                UnityEngine.Object.DestroyImmediate(refs.scenarioSceneSystem.root);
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
                var ui = (Torvaria.GuardianSelectUI)Screen(go, typeof(Torvaria.GuardianSelectUI));
                var gear = ui.mGuardianHeroGearUI;
                Many(gear, "mNames", 2, gear.gameObject);
                Many(gear, "mDescs", 2, gear.gameObject);
                ui.mRandomOptionInfoUI.mRandomOptionUI.gameObject.SetActive(true);   // a panel of its window: filled, never shown alone
                SetupGuardians(ui);
            });
        }

        /// The guardian window's parts beside its gear (SetupGear): the skill icons of its information and its skill tab, the
        /// level tab's two potions, the evolution tab's six seal slots, the evolution path (a row per rarity: its six seals), the
        /// seal's recipe (four lower seals) and the collection buffs (a row per collection: its five members and three buffs).
        static void SetupGuardians(Torvaria.GuardianSelectUI _ui)
        {
            Torvaria.GuardianInfoUI info = _ui.mGuardianInfoUI;
            info.mGuardianStatusUI.gameObject.SetActive(true);   // the information's stats: filled with it (SetPanel), never shown alone
            Many(info, "mSkills", 4, info.gameObject);
            Many(info.mGuardianLevelUpUI, "mPotions", 2, info.mGuardianLevelUpUI.gameObject);
            Many(_ui.mGuardianSkillUI, "mSkills", 5, _ui.mGuardianSkillUI.gameObject);
            Torvaria.GuardianPromotionGearUI gear = _ui.mGuardianPromotionGearUI;
            Many(gear, "mEquips", 6, gear.gameObject);
            foreach (var slot in gear.mEquips) Stars(slot.mMaterialSlot);
            var evolution = gear.mGuardianEvolutionInfoUI;
            var row = Part<Torvaria.EvolutionSlot>(evolution, "mEvolutionSlot");
            evolution.mEvolutionSlot = row.gameObject;
            Many(row, "mSlots", 6, row.gameObject);
            foreach (var slot in row.mSlots) Stars(slot.mMaterialSlot);
            row.gameObject.SetActive(false);
            Torvaria.SealInfoUI seal = gear.mSealInfoUI;
            Stars((seal.mItem = Part<Torvaria.ShopItemSlot>(seal, "mItem")).mMaterialSlot);
            var tree = seal.mSealCombineTreeUI = Part<Torvaria.SealCombineTreeUI>(seal, "mSealCombineTreeUI");
            Many(tree, "mSeals", 4, tree.gameObject);
            foreach (var slot in tree.mSeals) Stars(slot.mMaterialSlot);
            Torvaria.GuardianCollectionBuffUI collection = _ui.mGuardianCollectionBuffUI;
            Cell(collection.mSlotGrid, typeof(Torvaria.CollectionBuffSlot));
            var cell = collection.mSlotGrid.m_CellPrefab.GetComponent<Torvaria.CollectionBuffSlot>();
            Many(cell, "mGuardians", 5, cell.gameObject);
            Many(cell, "mBuffSlots", 3, cell.gameObject);
        }

        /// A part nested deeper than the placeholder fills its own parts: made again under its owner, as its prefab held it.
        static T Part<T>(Component _owner, string _name) where T : Component
        {
            Transform old = _owner.transform.Find(_name);
            if (old != null) UnityEngine.Object.DestroyImmediate(old.gameObject);
            GameObject go = Placeholders.Template(_name);
            go.transform.parent = _owner.transform;
            return go.AddComponent<T>();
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
            // 월드 (모험): 스테이지 선택과 스테이지 정보창 (WorldUpperObject.LoadUI), 창은 프리팹 자신
            Resources.RegisterPrefab("UIPrefabs/World/01_Stage", go => SetupStageSelect(go.AddComponent<Torvaria.StageSelectUI>()));
            Resources.RegisterPrefab("UIPrefabs/World/02_StageInfo", go => SetupStageInfo(go.AddComponent<Torvaria.StageInfoPanelUI>()));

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
            // the world object as the scene held it: its screens not set, WorldUpperObject.LoadUI loads them from their prefabs
            var world = new GameObject("worldUpperObject");
            world.transform.parent = logic.transform;
            world.AddComponent<Torvaria.WorldUpperObject>();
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
            logic.gameObject.AddComponent<GearLayout>();
            new GameObject("LobbySetup").AddComponent<AfterLoad>().run = () =>
            {
                SetupParty(logic.partyInfoUI);
                // the content's party panel is the content's own: a content screen sets it when it shows (WorldBossUI)
                UnityEngine.Object.Destroy(logic.mPartySettingInfoUI.gameObject);
                logic.mPartySettingInfoUI = null;
            };
            new GameObject("LobbyPrefabs").AddComponent<LobbyPrefabs>();   // wakes after LobbySceneLogic
        }

        /// The lobby's menu objects (scene objects LobbySceneLogic holds): each loads its screens' prefabs (LoadUI) into the
        /// fields the scene left empty; the shop's event effect is a scene object of its own.
        static void SetupLobbyMenus()
        {
            foreach (Type t in new[] { typeof(Torvaria.ServantUpperObject), typeof(Torvaria.InvenUpperObject),
                typeof(Torvaria.AchievementUpperObject), typeof(Torvaria.ShopUpperObject), typeof(Torvaria.ContentUpperObject),
                typeof(Torvaria.FriendUpperObject), typeof(Torvaria.ChatUpperObject), typeof(Torvaria.MailUpperObject), typeof(Torvaria.GuildUpperObject) })
                new GameObject(char.ToLower(t.Name[0]) + t.Name.Substring(1), t);
            var shop = UnityEngine.Object.FindObjectOfType<Torvaria.ShopUpperObject>();
            GameObject effect = SceneTable.CreateRoot("mShopEventEffect");
            effect.SetActive(false);
            effect.transform.parent = shop.transform;
            shop.mShopEventEffect = effect.AddComponent<Torvaria.ShopEvent>();
            // the guardian model view (a guardian turned with left and right): nothing in the code opens it, it stays in the
            // scene switched off (on, it trades the main camera for the model camera); a star for each grade (1-6)
            GameObject model = SceneTable.CreateRoot("mGuardianShowModelUI");
            model.transform.parent = UnityEngine.Object.FindObjectOfType<Torvaria.ServantUpperObject>().transform;
            var view = model.AddComponent<Torvaria.GuardianShowModelUI>();
            view.enabled = false;
            view.mStarGrid = Child(model, "mStarGrid");
            for (int i = 1; i <= 6; i++) Child(view.mStarGrid, "star" + i);
        }

        /// The older lobby windows beside LobbySceneLogic (LobbyUITriggerManager requires it and finds them on its object), each
        /// with its own window and tabs, and the buttons that trigger them (LobbyUIEventTrigger, with a tab parameter). Added once
        /// the scene has woken, so that LobbySceneLogic's own references are the scene's.
        static void SetupTriggerWindows(GameObject _go)
        {
            // the manager's message box (it requires one on its object): its window, text, and ok, yes and no buttons
            var msg = _go.AddComponent<Torvaria.SystemMsgUI>();
            msg.window = Child(_go, "SystemMsgUI");
            msg.window.SetActive(false);
            msg.label = Child(msg.window, "label").AddComponent<UILabel>();
            msg.ok = Child(msg.window, "ok");
            msg.yesOrNo = Child(msg.window, "yesOrNo");
            msg.okBtnLabel = Child(msg.ok, "Label").AddComponent<UILabel>();
            msg.YesBtnLabel = Child(Child(msg.yesOrNo, "yes"), "Label").AddComponent<UILabel>();
            msg.noBtnLabel = Child(Child(msg.yesOrNo, "no"), "Label").AddComponent<UILabel>();
            msg.signalOnShow = new Torvaria.FCHelperEX { functions = new Torvaria.FCHelperEX.HelperEX[0] };
            msg.signalOnDisable = new Torvaria.FCHelperEX { functions = new Torvaria.FCHelperEX.HelperEX[0] };
            _go.AddComponent<Torvaria.LobbyUITriggerManager>();
            foreach (Type type in new[] { typeof(Torvaria.CharacterStatusUI), typeof(Torvaria.LeaderListUI), typeof(Torvaria.EquipmentUI),
                typeof(Torvaria.StorageUI), typeof(Torvaria.SkillUI), typeof(Torvaria.ItemInfoUI) })
            {
                var ui = (Torvaria.BaseSceneUI)Filled(_go.AddComponent(type));
                ui.window = Child(_go, type.Name);
                ui.window.SetActive(false);
            }
            Tabs(_go.GetComponent<Torvaria.EquipmentUI>().tabUI, _go.GetComponent<Torvaria.EquipmentUI>().window);
            Tabs(_go.GetComponent<Torvaria.StorageUI>().tabUI, _go.GetComponent<Torvaria.StorageUI>().window);
            Tabs(_go.GetComponent<Torvaria.SkillUI>().tabUI, _go.GetComponent<Torvaria.SkillUI>().window);

            GameObject triggers = Child(_go, "Triggers");
            foreach (Torvaria.LobbyUIEvent e in Enum.GetValues(typeof(Torvaria.LobbyUIEvent)))
            {
                GameObject button = Child(triggers, e.ToString());
                if (e == Torvaria.LobbyUIEvent.SelectInvenTab) button.AddComponent<Torvaria.EquipTabParam>().param = Torvaria.EquipmentUI.TabIndex.Equip;
                if (e == Torvaria.LobbyUIEvent.SelectStorageTab) button.AddComponent<Torvaria.StorageTabParam>().param = Torvaria.StorageUI.TabIndex.Consume;
                if (e == Torvaria.LobbyUIEvent.SelectSkillTab) button.AddComponent<Torvaria.SkillTabParam>().param = Torvaria.SkillUI.TabIndex.PassiveSkill;
                button.AddComponent<Torvaria.LobbyUIEventTrigger>().eventID = e;
            }
        }

        /// A component added to an object made by hand (no placeholder: nothing fills what is added to it), its references as
        /// the scene held them: filled on a stand-in under the object (their parts made there), then taken over.
        static Component Filled(Component _c)
        {
            GameObject parts = Placeholders.Template(_c.GetType().Name + "Parts");
            parts.SetActive(false);
            parts.transform.parent = _c.transform;
            Component model = parts.AddComponent(_c.GetType());
            for (Type t = _c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsValueType && !f.IsInitOnly && f.GetValue(_c) == null) f.SetValue(_c, f.GetValue(model));
            UnityEngine.Object.DestroyImmediate(model);
            parts.SetActive(true);
            return _c;
        }

        /// Four tabs, each an on and an off sprite, under a window.
        static void Tabs(Torvaria.TabUI _tabs, GameObject _window)
        {
            _tabs.tabs = Enumerable.Range(0, 4).Select(i => new Torvaria.TabUI.Switch
            {
                on = Child(_window, "tab" + i + "On"),
                off = Child(_window, "tab" + i + "Off"),
            }).ToArray();
        }

        /// The lobby's windows are made when the scene wakes (LobbySceneLogic.Awake): their laid-out parts are set once it has.
        sealed class GearLayout : MonoBehaviour
        {
            void OnLevelWasLoaded(int _level)
            {
                SetupGear(GetComponent<Torvaria.LobbySceneLogic>());
                SetupInventory(GetComponent<Torvaria.LobbySceneLogic>());
                SetupTriggerWindows(gameObject);
            }
        }

        /// The guardian window's gear parts as its prefab laid them out: nine tabs (two guardian tabs, four sort labels),
        /// eight gear slots (six normal, two superior) with five grade stars each, two hero gear slots, four option lines.
        static void SetupGear(Torvaria.LobbySceneLogic _logic)
        {
            Torvaria.GuardianSelectUI ui = _logic.servantUpperObject.mGuardianSelectUI;
            ui.mTabs = Cells(ui.mTabs, 9);
            ui.mGuardianTabs = Cells(ui.mGuardianTabs, 2);
            ui.mSortLabels = Cells(ui.mSortLabels, 4);
            ui.mGuardianEquipUI.mGears = Cells(ui.mGuardianEquipUI.mGears, 8);
            foreach (var slot in ui.mGuardianEquipUI.mGears.Concat(new[] { ui.mGuardianHeroGearUI.mHeroNecklace, ui.mGuardianHeroGearUI.mHeroRing }))
                slot.mStars = Cells(slot.mStars, 5);
            ui.mGuardianHeroGearUI.mOptionSlots = Cells(ui.mGuardianHeroGearUI.mOptionSlots, 4);
            ui.mGuardianHeroGearUI.mNames = Cells(ui.mGuardianHeroGearUI.mNames, 2);
            ui.mGuardianHeroGearUI.mDescs = Cells(ui.mGuardianHeroGearUI.mDescs, 2);
            ui.mGuardianEquipUI.mSuperiorEquipInfoUI.mOptionSlots = Cells(ui.mGuardianEquipUI.mSuperiorEquipInfoUI.mOptionSlots, 4);
            // the guardian window opens on its information: a star for each grade (1-6), one line (root, value, plus) per stat
            for (int i = 1; i <= 6; i++) Child(ui.mGuardianInfoUI.mStarGrid, "star" + i);

            Torvaria.ItemStatUI status = ui.mGuardianInfoUI.mGuardianStatusUI.mStatus;
            foreach (var info in status.elements)
            {
                info.root = Child(status.gameObject, info.type.ToString());
                info.stat = Child(info.root, "stat").AddComponent<UILabel>();
                info.plus = Child(info.root, "plus").AddComponent<UILabel>();
            }
            // the hero's rings and necklaces: a list (three tabs) of item cells whose tap opens the item's window, its two buttons
            Torvaria.HeroGearListUI list = ui.mGuardianHeroGearUI.mHeroGearListUI;
            list.ToggleArr = Cells(list.ToggleArr, 3);
            list.Tabs = Cells(list.Tabs, 3);
            list.NoSelectTabs = Cells(list.NoSelectTabs, 3);
            GameObject cell = list.mItemList.m_CellPrefab;
            cell.AddComponent<Torvaria.HeroItemSlot>().mHeroItemInfoUI = list.mHeroItemInfoUI;
            UnityEngine.Object.DestroyImmediate(cell.transform.Find("mHeroItemInfoUI").gameObject);
            foreach (GameObject button in new[] { list.mHeroItemInfoUI.mBottomBtn1, list.mHeroItemInfoUI.mBottomBtn2 })
                button.GetComponent<Torvaria.UIClickEvent>().signalOnClick.functions = new[] { new Torvaria.FCHelperEX.HelperEX() };
            var random = ui.mRandomOptionInfoUI.mRandomOptionUI;
            random.mOptionSlots = Cells(random.mOptionSlots, 4);
            random.mNextOptionSlots = Cells(random.mNextOptionSlots, 4);
        }

        /// The bag as its prefab laid it out: four tabs, item cells that answer a tap (their click event's one function).
        static void SetupInventory(Torvaria.LobbySceneLogic _logic)
        {
            Torvaria.InventoryUI bag = _logic.invenUpperObject.mInventoryUI;
            bag.mTabs = Cells(bag.mTabs, 4);
            GameObject cell = bag.mItemGrid.m_CellPrefab;
            cell.AddComponent<Torvaria.ItemSlot>();
            cell.GetComponent<Torvaria.UIClickEvent>().signalOnClick.functions = new[] { new Torvaria.FCHelperEX.HelperEX() };
        }

        /// An array the scene filled with one placeholder, as long as the prefab had it: copies of the first, named NAME0, NAME1...
        static T[] Cells<T>(T[] _have, int _count) where T : UnityEngine.Object
        {
            var cells = new T[_count];
            GameObject first = _have[0] is GameObject ? _have[0] as GameObject : (_have[0] as Component).gameObject;
            string name = first.name;
            for (int i = 0; i < _count; i++)
            {
                cells[i] = i < _have.Length ? _have[i] : UnityEngine.Object.Instantiate(_have[0], first.transform.parent);
                (cells[i] is GameObject ? cells[i] as GameObject : (cells[i] as Component).gameObject).name = name + i;
            }
            return cells;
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

        /// The shop prefabs (UIPrefabs/Shop/...): the main shop's four tabs (toggle, selected and unselected label each)
        /// and the cells its lists instantiate (gacha box, rotating shop goods).
        public static void SetupShop(Torvaria.ShopUpperObject _shop)
        {
            Torvaria.ShopMainUI main = _shop.mShopMainUI;
            main.ToggleArr = Enumerable.Range(0, 4).Select(i => { var t = Child(main.gameObject, "Tab" + i).AddComponent<UIToggle>(); t.gameObject.AddComponent<BoxCollider>(); return t; }).ToArray();
            main.Tabs = Enumerable.Range(0, 4).Select(i => Child(main.ToggleArr[i].gameObject, "On").AddComponent<UILabel>()).ToArray();
            main.NoSelectTabs = Enumerable.Range(0, 4).Select(i => Child(main.ToggleArr[i].gameObject, "Off").AddComponent<UILabel>()).ToArray();
            main.mShopGachaUI.mGachaPrefab = Cell<Torvaria.ShopGachaSlot>("ShopGachaSlot");
            main.mShopRandomUI.mShopSlot = Cell<Torvaria.ShopRandomSlot>("ShopRandomSlot");
            _shop.mPointShopUI.mShopRandomUI.mShopSlot = Cell<Torvaria.ShopRandomSlot>("ShopRandomSlot");
            foreach (var slot in new[] { main.mShopRandomUI.mShopSlot, _shop.mPointShopUI.mShopRandomUI.mShopSlot })
                Stars(slot.GetComponent<Torvaria.ShopRandomSlot>().mItemSlot.mMaterialSlot);
            _shop.mShopItemSellUI.mItem = Cell<Torvaria.ShopItemSlot>("ShopItemSlot");
            Stars(_shop.mShopItemSellUI.mItem.GetComponent<Torvaria.ShopItemSlot>().mMaterialSlot);
            _shop.mShopCrystalUI.mCrystalPrefab = Cell<Torvaria.ShopCrystalSlot>("ShopCrystalSlot");
            // the VIP package pages: a package (its rewards as attendance reward cells) and a level tab each
            VipPages(ref _shop.mSpecialEvent.mVipOnceEvent.mPackageObj, ref _shop.mSpecialEvent.mVipOnceEvent.mTab);
            VipPages(ref _shop.mSpecialEvent.mVipWeekEvent.mPackageObj, ref _shop.mSpecialEvent.mVipWeekEvent.mTab);
            // the gacha's result cards: one item card, or eleven cards each with its own animation
            foreach (var fx in new[] { _shop.mShopEffectUI, _shop.mShopEventEffect.mShopEffectUI })
            {
                var one = Cell<Torvaria.ServantUpgadeEffectUI>("GachOneEffect").GetComponent<Torvaria.ServantUpgadeEffectUI>();
                Stars(one.mGachOne.mMaterialSlot);
                one.mGachOne.gameObject.AddComponent<BoxCollider>();
                fx.mGachOneEffect = one.gameObject;
                var ten = Cell<Torvaria.ServantUpgadeEffectUI>("GachTenEffect").GetComponent<Torvaria.ServantUpgadeEffectUI>();
                ten.mGachTenAnis = Enumerable.Range(1, 11).Select(i => { var c = Placeholders.Template("Card" + i); c.transform.parent = ten.transform; return c; }).ToArray();
                ten.mGachTen = ten.mGachTenAnis.Select(c => { var slot = c.AddComponent<Torvaria.ShopItemSlot>(); Stars(slot.mMaterialSlot); return slot; }).ToArray();
                fx.mGachTenEffect = ten.gameObject;
            }
        }

        static void VipPages(ref GameObject _package, ref GameObject _tab)
        {
            _package = Cell<Torvaria.VipPackageSlot>("VipPackageSlot");
            _package.GetComponent<Torvaria.VipPackageSlot>().mReward = Cell<Torvaria.AttendRewardSlot>("AttendRewardSlot");
            _tab = Cell<UITabSlot>("UITabSlot");
        }

        /// An evolution material's icon: its five stars under its star grid.
        static void Stars(Torvaria.EvolutionMaterialSlot _slot)
        {
            _slot.mStars = Enumerable.Range(1, 5).Select(i => Child(_slot.mStarGrid.gameObject, "Star" + i)).ToArray();
        }

        /// A list cell's prefab: a placeholder carrying the cell's script (its widgets made under it).
        public static GameObject Cell<T>(string _name) where T : Component
        {
            GameObject go = Placeholders.Template(_name);
            go.AddComponent<T>();
            return go;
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

    /// <summary>
    /// The lobby's prefabs as they were built: the scene's objects are made (and their references filled) before any
    /// Awake, so this root, waking after LobbySceneLogic, sets up what the UI prefabs held in the order they list.
    /// </summary>
    public class LobbyPrefabs : MonoBehaviour
    {
        void Awake()
        {
            var logic = FindObjectOfType<Torvaria.LobbySceneLogic>();
            // windows the prefabs held hidden: shown (and on the top menu's back list) only when the game opens them
            logic.topMenuUpperObject.AllHideUI();
            Scenes.SetupShop(logic.shopUpperObject);
            logic.attendUI.mAttendSlot = Scenes.Cell<Torvaria.AttendRewardSlot>("AttendRewardSlot");   // a day's cell
        }
    }
}
