using System;
using System.Collections;
using System.Collections.Generic;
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
        /// <summary>
        /// The scene whose setup also makes the string table root, when none exists yet, and runs
        /// SetupLauncher.
        /// </summary>
        public const string First = "Launcher";

        /// A root: its object's name and the components it carries.
        static (string name, Type[] components) R(string _name, params Type[] _components) { return (_name, _components); }

        /// A battle scene's roots (the stage's, the guild dungeon's, an endless floor's, Eden's): the level loader attaches the
        /// start object and makes the stage's level prefab (Level_Prefab), under the battle UI's layout.
        static readonly (string name, Type[] components)[] battle =
        {
            R("SceneEnvLoader", typeof(Torvaria.SceneEnvLoader)),
            R("InGameUILayout", typeof(InGameUILayout)),
        };

        /// <summary>
        /// Each scene's roots, in the order they are created. Register adds the battle scenes from
        /// Battles that this list does not name, giving them the battle roots; a scene named in
        /// both keeps this entry.
        /// </summary>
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
            // 결투장 씬: 전투 UI 배치 (로비에서 만들어진 전투 UI, 시작 객체가 쓰기 전에), 아레나 시작 객체 (양 팀 자리, 자동 전투 규칙)
            ("Area_03_01", new[] {
                R("InGameUILayout", typeof(InGameUILayout)),
                R("ArenaLauncher", typeof(ArenaPositions), typeof(ArenaLayout), typeof(Torvaria.ArenaLauncher), typeof(Torvaria.ArenaAIRule)),
            }),
            // 월드 보스 씬 (에덴): 전투 씬(아래 Battles)과 같고, 레벨 프리팹이 점수 경쟁(ScoreRaceSetup)을 든다
            ("WorldBoss_Eden", battle),
            // 월드 보스 씬 (마망): 시작 객체(MamanSceneStart)가 시작 객체(MamanSceneLauncher)를 붙이고 레벨(bossstage/MamanLevel)을 만든다
            ("WorldBoss_Maman", new[] {
                R("MamanSceneStart", typeof(MamanSceneLayout), typeof(Torvaria.MamanSceneStart)),
                R("InGameUILayout", typeof(InGameUILayout)),
            }),
            // 개발 도구 씬: 표에서 캐릭터 능력치(Start)와 전투력 곡선([Inspect] Export)을 CSV 로 (--save 폴더에)
            ("ToolExport", new[] {
                R("ExportCharacterStat", typeof(Torvaria.ExportCharacterStat)),
                R("ExportPower", typeof(Torvaria.ExportPower)),
            }),
            // 아이템 시트 씬: ExportItemInfo 가 Start 에 상점에 나오는 아이템의 아이콘(ItemSlot)과 목록(ItemList.txt)을 내보낸다
            ("ToolItemSheet", new[] {
                R("ExportItemInfo", typeof(Torvaria.ExportItemInfo)),
            }),
            // 표 검사 씬: VerificationTable 이 Start 에 표들을 맞춰 보고, 개발 빌드의 로그 창(LogInGameUI)이 그 오류를 보여 준다
            ("ToolVerify", new[] {
                R("LogInGameUI", typeof(LogInGameUI)),
                R("VerificationTable", typeof(Torvaria.VerificationTable)),
                R("VerificationEquipCount", typeof(Torvaria.VerificationEquipCount), typeof(EquipCountButton)),
            }),
            // 미리보기 씬: 시나리오(대화), 패치 화면, 로딩 화면을 에디터 버튼([Inspect])으로 띄워 본다
            ("ToolPreview", new[] {
                R("TestScenarioScene", typeof(Torvaria.TestScenarioScene)),
                R("TestPatchUI", typeof(Torvaria.TestPatchUI)),
                R("TestLoadingCanvas", typeof(Torvaria.TestLoadingCanvas)),
            }),
            // 기기 시험 씬: 기울기로 도는 카드(GyroTest), 중력을 바꾸고 공을 떨어뜨리는 시작 함수(SetGravity), 늦게 나타나는 대상과 3D 점 위의 2D 표시(TestWithBob),
            // 땅을 누르면 그리로 걸어가는 캐릭터(SimpleController)
            ("ToolDevice", new[] {
                R("GyroTest", typeof(GyroTest)),
                R("SetGravity", typeof(Test.SetGravity)),
                R("TestWithBob", typeof(TestWithBob)),
                R("SimpleController", typeof(Fensanix.UserInputProcessor), typeof(Torvaria.SimpleController)),
            }),
            // 카드 선택 씬 (캐릭터 생성 씬의 시험판): 시작 객체(CreateCharacterLauncher)가 씬의 시험 항목(SceneTestPlay)을 초기화하고, 끌어 돌리는 카드 회전판(TestCardRotation2)
            ("ToolCard", new[] {
                R("CreateCharacterLauncher", typeof(Test.SceneTestPlay), typeof(Torvaria.CreateCharacterLauncher)),
                R("TestCardRotation2", typeof(Fensanix.UserInputProcessor), typeof(Test.TestCardRotation2)),
            }),
            // 네트워크 샘플 씬 (그 씬만 플레이: --scene ToolSample): 샘플 앱이 씬의 앱이 되어 게스트 로그인, 영웅 목록을 콘솔에
            ("ToolSample", new[] {
                R("NetworkSample", typeof(Test.NetworkSample_Torvaria2_5)),
            }),
            // 에셋 번들 시험 씬 (시작 씬이 패치 주소를 정한 뒤): NewBehaviourScript 의 OnGUI 버튼으로 패치를 받고 불러 본다
            ("ToolBundle", new[] {
                R("NewBehaviourScript", typeof(NewBehaviourScript)),
            }),
            // 전투 시험 씬: 스테이지 씬(SceneEnvLoader)에 개발자의 단축키(스킬, 스킬 ID)와 영웅의 행동 뷰어/기록기를 더한 것
            ("ToolBattle", new[] {
                R("StageTest", typeof(StageTest)),
                R("SceneEnvLoader", typeof(Torvaria.SceneEnvLoader)),
                R("InGameUILayout", typeof(InGameUILayout)),
                R("DrawEffectArea", typeof(Test.DrawEffectArea)), R("AutoDrawEffectArea", typeof(Test.AutoDrawEffectArea)),
                R("CreatureCounter", typeof(CounterSpawner), typeof(Test.CreatureCounter)),
                R("SkillHotKey", typeof(Test.SkillHotKey)),
                R("ManualSkillHotKey", typeof(Test.ManualSkillHotKey)),
                R("HeroTools", typeof(HeroTools)),
            }),
            // 터치 시험 씬: 스테이지 1-1 의 시험판에 개발자의 터치 도구 - 영웅을 누르면 머리 위 UI 를 끄고 켜고, 아군을 누르면 영웅 곁으로 부른다 (ViewTest)
            ("ToolTap", new[] {
                R("StageTest", typeof(StageTest)),
                R("SceneEnvLoader", typeof(Torvaria.SceneEnvLoader)),
                R("InGameUILayout", typeof(InGameUILayout)),
                R("ViewTest", typeof(Fensanix.UserInputProcessor), typeof(Test.ViewTest)),
            }),
            // 결투장 밸런스 씬: 결투장 씬을 로그인 없이 (test 체크) 열면 ArenaLauncher 가 ArenaSimul 프리팹의 시뮬레이터로 1:1 전투를 돌린다
            ("ToolArena", new[] {
                R("ArenaLauncher", typeof(ArenaPositions), typeof(ArenaLayout), typeof(ArenaTest), typeof(Torvaria.ArenaLauncher), typeof(Torvaria.ArenaAIRule)),
                R("InGameUILayout", typeof(InGameUILayout)),
            }),
        };

        /// Prefabs loaded from Resources whose components the code uses.
        static readonly (string path, Type[] components)[] prefabs =
        {
            ("Management/App", new[] { typeof(Torvaria.App), typeof(Fensanix.MonoBehaviourFunctions), typeof(Torvaria.InfoAgent), typeof(Torvaria.GameOverProcessor), typeof(Torvaria.TorvariaIdentifier), typeof(Extension.NCustomFunctions), typeof(Torvaria.CustomFunctions) }),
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

        /// <summary>
        /// Adds the screen type and makes its own object its window, left on. Every other
        /// BaseSceneUI below it also gets its own object as its window, switched off. Returns the
        /// added component.
        /// </summary>
        static Component Screen(GameObject _go, Type _type)
        {
            Component top = _go.AddComponent(_type);
            Window(top, false);
            // includeInactive is true, so screens already switched off are found as well. top is
            // skipped so it stays on.
            foreach (var ui in _go.GetComponentsInChildren<Torvaria.BaseSceneUI>(true)) if (ui != top) Window(ui, true);
            return top;
        }

        /// A screen or dialog whose window is its own object (the placeholder gave it a child of that name).
        static void Window(Component _ui, bool _off)
        {
            // Only a public field named "window" of type GameObject is handled. A UI without one
            // is left as it is.
            var f = _ui.GetType().GetField("window");
            if (f == null || f.FieldType != typeof(GameObject)) return;
            var window = (GameObject)f.GetValue(_ui);
            // Only a window that is a direct child is destroyed, but the field points at the UI's
            // own object either way.
            if (window != null && window.transform.parent == _ui.transform) UnityEngine.Object.DestroyImmediate(window);
            f.SetValue(_ui, _ui.gameObject);
            // Switched off after the field is set, so showing the window shows the whole UI.
            if (_off) _ui.gameObject.SetActive(false);
        }

        /// Prefabs set up as they were built: parts the placeholder lacks, parts off until shown, and lists of objects (the
        /// placeholder gives one of each) as long as the prefab held them.
        static void RegisterLists()
        {
            // Each lobby screen's prefab gets its screen type through Screen when its path is
            // registered.
            foreach (var (path, type) in screens) Resources.RegisterPrefab(path, go => Screen(go, type));
            // the app object (the table's entry, and the identifier naming the layers of allies - the player's side - and enemies)
            Resources.RegisterPrefab("Management/App", go =>
            {
                // The components come from the table's App entry, so this list and the plain
                // registration in Register stay the same.
                foreach (Type t in prefabs[0].components) go.AddComponent(t);
                var id = go.GetComponent<Torvaria.TorvariaIdentifier>();
                // A mask holding only that layer's bit: layer 8 gives 1 << 8 = 256. An undefined
                // layer name gives -1 from NameToLayer, and C# takes the shift count mod 32, so
                // bit 31 is set.
                id.allyLayerMask = 1 << LayerMask.NameToLayer(Torvaria.Define.LayerName.Player);
                id.enemyLayerMask = 1 << LayerMask.NameToLayer(Torvaria.Define.LayerName.Enemy);
            });
            Resources.RegisterPrefab("Management/References", go =>
            {
                var refs = go.AddComponent<Torvaria.References>();
                go.AddComponent<Torvaria.ReferencesSound>();   // the interface sounds
                // The chat UI is reached through the uiRoot's ReferencesUIRoot.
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
                // The story system's root becomes its own object, so showing the root shows the
                // whole system. It is switched off straight after.
                refs.scenarioSceneSystem.root = refs.scenarioSceneSystem.gameObject;
                refs.scenarioSceneSystem.gameObject.SetActive(false);
                Many(refs.scenarioSceneSystem, "scriptLabels", 5, refs.scenarioSceneSystem.gameObject);   // three lines, or two
                SetupReferences(refs);
                // the follow camera's pivot: the angle it looks down on the battlefield at (its own object: the follow camera turns to it)
                refs.ftc.pivot.parent = refs.transform;
                refs.ftc.pivot.rotation = Quaternion.Euler(45f, 0f, 0f);
                var summoner = refs.summoner;
                // There is only one player. The summoner's own player object is destroyed and
                // replaced by the References' one.
                if (summoner.info.pc != refs.pc)   // the guardians are summoned beside the References' player (one player)
                {
                    UnityEngine.Object.DestroyImmediate(summoner.info.pc.gameObject);
                    summoner.info.pc = refs.pc;
                }
                // Every array field of BaseSummoner.Info gets SummonCreatureCount entries,
                // whatever its element type.
                foreach (var f in typeof(Torvaria.BaseSummoner.Info).GetFields().Where(f => f.FieldType.IsArray))
                    Many(summoner.info, f.Name, Torvaria.Define.Value.SummonCreatureCount, summoner.gameObject);
            });
            // the patch screen: the movies it plays in turn (each a panel it fades in and out)
            Resources.RegisterPrefab("Switch/PatchUI", go =>
            {
                var patch = go.AddComponent<Torvaria.PatchUI>();
                Many(patch, "moviePrefabs", 2, go);
                foreach (var movie in patch.moviePrefabs) movie.AddComponent<UIPanel>();
            });
            Resources.RegisterPrefab("Management/References2D", go =>
            {
                var inGame = go.AddComponent<Torvaria.References2D>().refInGameUI;
                Many(inGame.skillInfoView, "items", 3, inGame.skillInfoView.gameObject);
                SetupTextFX(Child(go, "textFX").AddComponent<Torvaria.TextFX>());
                // the party's portraits (the hero's, then the guardians'): their parents, selection FX and HP
                foreach (string name in new[] { "portraitParents", "portraitEffectParents", "selectFXs", "allyHPs" })
                    Many(inGame, name, 1 + Torvaria.Define.Value.SummonCreatureCount, inGame.gameObject);
                // the portrait bar: one of each for the guardians' slots (the summoner fills them as the level's loader starts the party)
                var si = inGame.summonerinfo;
                foreach (var f in si.GetType().GetFields())
                {
                    // Every field of summonerinfo must already hold an array, because its Length
                    // is read. Existing entries keep their index, and only missing or null ones
                    // get a new child named after the field and the index.
                    var have = (Array)f.GetValue(si);
                    Type et = f.FieldType.GetElementType();
                    var slots = Array.CreateInstance(et, Torvaria.Define.Value.SummonCreatureCount);
                    for (int i = 0; i < slots.Length; i++)
                    {
                        object e = i < have.Length ? have.GetValue(i) : null;
                        if (e == null)
                        {
                            var slot = new GameObject(f.Name + i);
                            slot.transform.parent = inGame.transform;
                            // A GameObject array takes the new object itself. A component array
                            // takes the component added to it.
                            e = et == typeof(GameObject) ? (object)slot : slot.AddComponent(et);
                        }
                        slots.SetValue(e, i);
                    }
                    f.SetValue(si, slots);
                }
                // the characters' infos by the portraits (the hero's and each guardian's): star grid, level, buff and debuff counts
                inGame.characterInfos = Enumerable.Range(0, Torvaria.Define.Value.SummonCreatureCount + 1).Select(i =>
                {
                    GameObject info = Template(inGame.gameObject, "characterInfo" + i);
                    var grid = Child(info, "grid").AddComponent<UIGrid>();
                    return new Torvaria.RefInGameUI.CharacterInfo { grid = grid, level = Child(info, "level").AddComponent<UILabel>(),
                        buff = Child(info, "buff").AddComponent<UILabel>(), debuff = Child(info, "debuff").AddComponent<UILabel>(),
                        _stars = Enumerable.Range(1, 5).Select(n => Child(grid.gameObject, "star" + n).AddComponent<UISprite>()).ToArray() };
                }).ToArray();
                // the level-up window: where the effect of each rising value (1 leaves, 2 max leaves, 3 guardian level) plays
                var levelUp = go.GetComponent<Torvaria.References2D>().playerLevelUpDescUI;
                // Four transforms, mUIEffectTrans0 to mUIEffectTrans3, under the level-up window.
                levelUp.mUIEffectTrans = Enumerable.Range(0, 4).Select(i => Child(levelUp.gameObject, "mUIEffectTrans" + i).transform).ToArray();
                // the in-game UI's story dialogue is the References' one (the battle's layout joins them): the placeholder's stays off
                inGame.scenarioSceneSystem.gameObject.SetActive(false);
                // the endless dungeon's floor end: its first-victory banner tweens in (the end waits for the tween)
                Child(go.GetComponent<Torvaria.References2D>().gameUDEndUI.mFirstVictory, "banner").AddComponent<TweenScale>();
                // its reward window (every fifth floor): the floor's three items (UnlimitedDungeon drop_item_id_1..3)
                var udEnd = go.GetComponent<Torvaria.References2D>().gameUDEndUI;
                // The old reward objects are destroyed before their replacements, mItemRewards_0
                // to mItemRewards_2 under mResult, are made.
                foreach (var one in udEnd.mItemRewards) UnityEngine.Object.DestroyImmediate(one.gameObject);
                udEnd.mItemRewards = Parts<Torvaria.ShopItemSlot>(udEnd.mResult.transform, "mItemRewards", 3);
                foreach (var one in udEnd.mItemRewards) Stars(one.mMaterialSlot);
                // the 2x speed's and the ultimates' group cool time's overlays: off until their effect (the class commands and the portraits check them)
                go.GetComponent<Torvaria.References2D>().doubleSpeed.SetActive(false);
                go.GetComponent<Torvaria.References2D>().ultimateSkillBlock.SetActive(false);
                // the boss HP bar and the boss intro's name: off until a boss stage's script shows them (DetachHPBar, SetBossCamDirection)
                inGame.bossHPBar.gameObject.SetActive(false);
                inGame.bossCameraActionUI.mName.gameObject.SetActive(false);
            });
            Resources.RegisterPrefab("UIPrefabs/MainUI/01_LobbyUI", go =>
            {
                var top = go.AddComponent<Torvaria.TopMenuUpperObject>();
                // Unlike Screen, nothing here is left on: every BaseSceneUI under the lobby UI
                // starts switched off as its own window.
                foreach (var ui in go.GetComponentsInChildren<Torvaria.BaseSceneUI>(true)) Window(ui, true);
                Many(top.mLeftArrow, "BtnLabels", 5, top.mLeftArrow.mMenu);
                Many(top.mRightArrow, "BtnLabels", 5, top.mRightArrow.mMenu);
                Many(top.mTopArrow, "BtnLabels", 4, top.mTopArrow.mMenu);
                Many(top.mPlayerUI, "mTabs", 4, top.mPlayerUI.gameObject);   // info, settings, account, etc.
                Cell(top.mPlayerUI.mPlayerInfoUI.mIconGrid, typeof(Torvaria.GuildIconSlot));
                var clock = Placeholders.Template("mTicketClock");             // the ticket count's regeneration clock
                clock.transform.parent = go.transform;
                var ticketClock = clock.AddComponent<Torvaria.LobbyTicketClockUI>();
                // The clock's own count label is destroyed, and the clock then writes into the
                // ticket label the top menu shows.
                UnityEngine.Object.DestroyImmediate(ticketClock.ticketCount.gameObject);
                ticketClock.ticketCount = top.mPlayerInfo.ticket;
            });
            // the Lobby's characters' stand (LobbySceneLogic.Awake): the hero's place and a place for each guardian of a party
            Resources.RegisterPrefab("Switch/LobbySlots", go =>
                Many(go.AddComponent<Torvaria.LobbyCharacterPos>(), "creaturePos", Torvaria.Define.Value.SummonCreatureCount, go));
            Resources.RegisterPrefab("UIPrefabs/Servant/01_GuardianSelect", go =>
            {
                // Screen runs first, so the window fields are set before the parts below are made.
                var ui = (Torvaria.GuardianSelectUI)Screen(go, typeof(Torvaria.GuardianSelectUI));
                var gear = ui.mGuardianHeroGearUI;
                Many(gear, "mNames", 2, gear.gameObject);
                Many(gear, "mDescs", 2, gear.gameObject);
                ui.mRandomOptionInfoUI.mRandomOptionUI.gameObject.SetActive(true);   // a panel of its window: filled, never shown alone
                SetupGuardians(ui);
            });
            Resources.RegisterPrefab("UIPrefabs/Content/01_PvP", go => SetupPvP((Torvaria.PvPUpperUI)Screen(go, typeof(Torvaria.PvPUpperUI))));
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
                // The rank slot object itself becomes the ranking's cell and is switched off, so
                // only its copies show.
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
                Cell(members.mGuildMemberGrid, typeof(Torvaria.GuildMemberSlot));
                // The grid's cell and the standalone member slot get the same labels and button
                // rows.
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
                    string name = _old.name;
                    UnityEngine.Object.DestroyImmediate(_old);
                    GameObject row = Placeholders.Template(name);
                    row.transform.parent = _holder.transform;
                    row.AddComponent(_slot);
                    row.SetActive(false);
                    return row;
                }
                var active = members.mGuildActivePointUI;
                // The outer row is rebuilt first, so the inner reward row below is made inside the
                // new one.
                active.mRewardObj = Row(active.mRewardObj, active, typeof(Torvaria.GuildActivePointSlot));
                var activeSlot = active.mRewardObj.GetComponent<Torvaria.GuildActivePointSlot>();
                activeSlot.mReward = Row(activeSlot.mReward, activeSlot, typeof(Torvaria.AttendRewardSlot));
                members.mGuildAttendUI.mAttendSlot = Row(members.mGuildAttendUI.mAttendSlot, members.mGuildAttendUI, typeof(Torvaria.AttendRewardSlot));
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
            // Part destroys the old evolution row and makes a new one under the evolution info.
            var row = Part<Torvaria.EvolutionSlot>(evolution, "mEvolutionSlot");
            evolution.mEvolutionSlot = row.gameObject;
            Many(row, "mSlots", 6, row.gameObject);
            foreach (var slot in row.mSlots) Stars(slot.mMaterialSlot);
            // The row is a template for each rarity, off so only its copies show.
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
            // An existing child of that name is destroyed so only the new one remains. Without
            // one, the part is simply added.
            Transform old = _owner.transform.Find(_name);
            if (old != null) UnityEngine.Object.DestroyImmediate(old.gameObject);
            GameObject go = Placeholders.Template(_name);
            go.transform.parent = _owner.transform;
            return go.AddComponent<T>();
        }

        /// A list's cell prefab as the prefab held it: a cell (a child of the grid) with its slot component.
        static void Cell(UIReuseGrid _grid, Type _slot)
        {
            // The old cell prefab is destroyed. The new one is always named m_CellPrefab and sits
            // under the grid.
            if (_grid.m_CellPrefab != null) UnityEngine.Object.DestroyImmediate(_grid.m_CellPrefab);
            _grid.m_CellPrefab = Placeholders.Template("m_CellPrefab");
            _grid.m_CellPrefab.transform.parent = _grid.transform;
            _grid.m_CellPrefab.AddComponent(_slot);
        }

        /// An array field of a prefab's part as the prefab held it: _count objects (children named after the field) with
        /// the element's component.
        static void Many(object _holder, string _field, int _count, GameObject _parent)
        {
            // Public and non-public fields are searched. A name that matches no instance field
            // throws, because f is null, and the field must be an array.
            var f = _holder.GetType().GetField(_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Type e = f.FieldType.GetElementType();
            // A null array counts as empty. Only entries named exactly like the field are
            // destroyed; others stay in the scene but leave the array.
            foreach (object old in (Array)f.GetValue(_holder) ?? new object[0])   // the one the placeholder gave
            {
                GameObject o = old as GameObject ?? (old as Component)?.gameObject;
                if (o != null && o.name == _field) UnityEngine.Object.DestroyImmediate(o);
            }
            // A new array of _count entries. For example, "mTabs" with 4 gives children mTabs0 to
            // mTabs3.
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
            // The plain prefabs get just the listed components.
            foreach (var (path, comps) in prefabs)
                Resources.RegisterPrefab(path, comps);
            RegisterLists();
            Resources.RegisterPrefab("Management/StringTable", go => SetupStringTable(go));
            // 월드 (모험): 스테이지 선택과 스테이지 정보창 (WorldUpperObject.LoadUI), 창은 프리팹 자신
            Resources.RegisterPrefab("UIPrefabs/World/01_Stage", go => SetupStageSelect(go.AddComponent<Torvaria.StageSelectUI>()));
            Resources.RegisterPrefab("UIPrefabs/World/02_StageInfo", go => SetupStageInfo(go.AddComponent<Torvaria.StageInfoPanelUI>()));
            // the characters (Character table: reference_path/prefab_name): a model with its setup, navigation and collider
            foreach (string name in new[] { "Hero_Leon", "Hero_Kaia", "Hero_Mireu", "Hero_Seren", "Guardian_IronGolem", "Guardian_RuneWarden",
                "Guardian_BladeWolf", "Guardian_StormArcher", "Guardian_FlameWitch", "Guardian_MoonPriest", "Mob_Goblin", "Mob_OrcArcher",
                "Mob_DarkShaman", "Boss_OgreChief", "WorldBoss_Eden" })
                Resources.RegisterPrefab("Characters/" + name + "/" + name, go => SetupCharacter(go, name));
            // Battles reads the table files from Application.dataPath and registers every battle
            // level prefab, so it runs before the scene list below uses its result.
            var battles = Battles();
            Resources.RegisterPrefab("Level_Stage_01_02", go => SetupStoryStage(go));
            Resources.RegisterPrefab("Level_Stage_01_10", go => SetupBossStage(go));
            Resources.RegisterPrefab("World/Prefabs/ArenaSimul", go => SetupArenaSimul(go.AddComponent<Torvaria.ArenaSimulator>()));
            Resources.RegisterPrefab("Level_WorldBoss_Eden", go => SetupBossLevel(go));
            Resources.RegisterPrefab("bossstage/MamanLevel", go => SetupMamanLevel(go));
            Resources.RegisterPrefab("Characters/WorldBoss_Maman/WorldBoss_Maman", go => SetupMaman(go));
            // the HP bars over the characters: the gauge's gradation marks, one fewer than the HP bar table's most (5), off until set
            foreach (string bar in new[] { Torvaria.Define.UIPath.HeroHP, Torvaria.Define.UIPath.GuardianHP, Torvaria.Define.UIPath.EnemyGuardianHP,
                Torvaria.Define.UIPath.MobHP, Torvaria.Define.UIPath.FieldBossHP })
                Resources.RegisterPrefab(bar, go =>
                {
                    var hp = go.AddComponent<Torvaria.HPBar>();
                    for (int i = 1; i < 5; i++) Child(hp.gradations.gameObject, "gradation" + i).AddComponent<UISprite>().gameObject.SetActive(false);
                    hp.highlight.SetActive(false);      // shown on the unit an ultimate is aimed at
                });
            // a name over a character (a boss's, SetBossCamDirection): the name only, no HP bar (HPBar.Get looks through a unit's attached UIs)
            Resources.RegisterPrefab(Torvaria.Define.UIPath.AttachedName, go => Placeholders.Whole(go.AddComponent<Torvaria.AttachedName>().gameObject));
            // the arena's team bars (ArenaLauncher's PvPExtUI): a portrait place for each member a team can bring, and each side's
            // score marks of the superior league's best of three (two rounds won), off until a round is won
            Resources.RegisterPrefab("UIPrefabs/Battle/PvPExtUI", go =>
            {
                var ext = go.AddComponent<Torvaria.ArenaUIExt>();
                // One portrait place per party member, the hero and each guardian.
                Many(ext, "portParents", Torvaria.Define.Value.SummonCreatureCount + 1, go);
                foreach (var side in new[] { ext.allyTeamInfo, ext.enemyTeamInfo })
                {
                    // Two marks a side, for the two rounds won of a best of three.
                    Many(side, "scoreMark", 2, side.scoreMarkRoot);
                    side.InitScoreMarkFXs();
                }
            });

            // Battle scenes that the table does not name are added with the battle roots, each
            // scene once.
            foreach (var (scene, roots) in table.Concat(battles.Where(b => !table.Any(t => t.scene == b)).Select(b => (b, battle))))
                SceneTable.Register(scene, () =>
                {
                    // Made only when no string table exists from an earlier visit, so returning to
                    // the first scene does not make a second one.
                    if (scene == First && Torvaria.StringTable.Inst == null) SetupStringTable(SceneTable.CreateRoot("StringTable"));   // kept across scenes
                    // These are made before the table's roots. SetupWorld makes the main camera
                    // ahead of the level's loader.
                    if (scene == "Lobby") SetupLobbyMenus();
                    // World setup for scenes with a level loader or Maman's start object, and for
                    // the arena scenes.
                    if (roots.Any(r => r.name == "SceneEnvLoader" || r.name == "MamanSceneStart") || scene.StartsWith("Area_") || scene == "ToolArena") SetupWorld();
                    foreach (var (name, comps) in roots)
                        SceneTable.CreateRoot(name, comps);
                    // Runs after the roots, so the FindObjectOfType calls in these setups find the
                    // root components.
                    if (scene == First) SetupLauncher();
                    if (scene == "Login") SetupLogin();
                    if (scene == "Lobby") SetupLobby();
                    if (scene == "ToolExport") SetupToolExport();
                    if (scene == "ToolVerify") SetupToolVerify();
                    if (scene == "ToolPreview") SetupToolPreview();
                    if (scene == "ToolDevice") SetupToolDevice();
                    if (scene == "ToolCard") SetupToolCard();
                    // An empty listener list, because the tool registers itself through
                    // AddListener.
                    if (scene == "ToolTap") GameObject.Find("ViewTest").GetComponent<Fensanix.UserInputProcessor>().listeners = new Fensanix.UserInputProcessor.MonoBehaviourListener[0];   // the tools listen by AddListener
                    if (scene == "ToolBattle") SetupToolBattle();
                });
        }

        /// The first scene's downloader as the scene had it: its version file and the level it goes to.
        /// (The first scene also holds the string table object, kept across scenes.)
        static void SetupLauncher()
        {
            // The Launcher root's ResourcesDownloader must exist by now.
            var dl = UnityEngine.Object.FindObjectOfType<Torvaria.ResourcesDownloader>();
            dl.mVersionData = Resources.Load<TextAsset>("Version/VersionData");
            dl.level = "Login";
            dl.StartCoroutine(DownLoadAfterStart(dl));
        }

        /// The scene calls the downloader's DownLoad once it has started (each time the first scene loads).
        static System.Collections.IEnumerator DownLoadAfterStart(Torvaria.ResourcesDownloader _dl)
        {
            // Waits one frame so the scene's Start calls have run before DownLoad.
            yield return null;
            _dl.DownLoad();
        }

        /// The login scene's objects that a scene lists by hand: the three login buttons (guest, Google, Mobi).
        static void SetupLogin()
        {
            var sel = UnityEngine.Object.FindObjectOfType<Torvaria.LoginSelectUI>();
            // Three buttons, in this order.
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
            // the characters' stand (LobbySlots, made in Awake) under the lobby's own parentCharPos, not under an object kept across scenes
            var charPos = new GameObject("parentCharPos");
            charPos.transform.parent = root.transform;
            // A LobbySlots copy already under the old place is moved to the new one before the
            // field is replaced.
            Transform slots = logic.parentCharPos != null ? logic.parentCharPos.Find("LobbySlots(Clone)") : null;
            if (slots != null) slots.parent = charPos.transform;
            logic.parentCharPos = charPos.transform;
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
                // Skips the LoadUI fields, static fields and fields already set.
                if (lobbyLoads.Contains(f.Name) || f.IsStatic || f.GetValue(logic) != null) continue;
                bool go = f.FieldType == typeof(GameObject);
                if (!go && !typeof(Component).IsAssignableFrom(f.FieldType)) continue;
                // GameObject and Transform fields always get a new object. Other component types
                // reuse one found anywhere in the scene.
                UnityEngine.Object have = go || f.FieldType == typeof(Transform) ? null : UnityEngine.Object.FindObjectOfType(f.FieldType);   // a place (parentCharPos) is the scene's own
                if (have == null)
                {
                    GameObject part = SceneTable.CreateRoot(f.Name);
                    part.transform.parent = root.transform;
                    // The component is added only when CreateRoot did not already give the object
                    // one.
                    have = go ? part : part.GetComponent(f.FieldType) ?? part.AddComponent(f.FieldType);
                }
                f.SetValue(logic, have);
            }
            logic.gameObject.AddComponent<GearLayout>();
            // AfterLoad runs once when the level has loaded, then destroys itself.
            new GameObject("LobbySetup").AddComponent<AfterLoad>().run = () =>
            {
                if (Torvaria.LobbySceneLauncher.CustomLobby) return;   // the tutorial's own lobby loads none of these screens
                SetupParty(logic.partyInfoUI);
                // the content's party panel is the content's own: a content screen sets it when it shows (WorldBossUI)
                UnityEngine.Object.Destroy(logic.mPartySettingInfoUI.gameObject);
                logic.mPartySettingInfoUI = null;
            };
            new GameObject("LobbyPrefabs").AddComponent<LobbyPrefabs>();   // wakes after LobbySceneLogic
            new GameObject("LobbyCells").AddComponent<LobbyCells>();
        }

        /// The lobby's menu objects (scene objects LobbySceneLogic holds): each loads its screens' prefabs (LoadUI) into the
        /// fields the scene left empty; the shop's event effect is a scene object of its own.
        static void SetupLobbyMenus()
        {
            // the Lobby's 3D view: its main camera (on the characters' stand; LobbySceneLogic.Restore turns it back, a touch picks a character)
            SceneTable.CreateRoot("Main Camera", typeof(Camera)).tag = "MainCamera";
            // Named after the type with a lower-case first letter, e.g. ServantUpperObject becomes
            // servantUpperObject.
            foreach (Type t in new[] { typeof(Torvaria.ServantUpperObject), typeof(Torvaria.InvenUpperObject),
                typeof(Torvaria.AchievementUpperObject), typeof(Torvaria.ShopUpperObject), typeof(Torvaria.ContentUpperObject),
                typeof(Torvaria.FriendUpperObject), typeof(Torvaria.ChatUpperObject), typeof(Torvaria.MailUpperObject), typeof(Torvaria.GuildUpperObject) })
                new GameObject(char.ToLower(t.Name[0]) + t.Name.Substring(1), t);
            var shop = UnityEngine.Object.FindObjectOfType<Torvaria.ShopUpperObject>();
            GameObject effect = SceneTable.CreateRoot("mShopEventEffect");
            // Switched off first, so ShopEvent, added below, does not wake until the effect is
            // shown.
            effect.SetActive(false);
            effect.transform.parent = shop.transform;
            shop.mShopEventEffect = effect.AddComponent<Torvaria.ShopEvent>();
            // the guardian model view (a guardian turned with left and right): nothing in the code opens it, it stays in the
            // scene switched off (on, it trades the main camera for the model camera); a star for each grade (1-6)
            GameObject model = SceneTable.CreateRoot("mGuardianShowModelUI");
            model.transform.parent = UnityEngine.Object.FindObjectOfType<Torvaria.ServantUpperObject>().transform;
            var view = model.AddComponent<Torvaria.GuardianShowModelUI>();
            // A disabled component, so its update calls never run.
            view.enabled = false;
            view.mStarGrid = Child(model, "mStarGrid");
            // Six children, star1 to star6.
            for (int i = 1; i <= 6; i++) Child(view.mStarGrid, "star" + i);
            // the enhancement window (ServantInfoUI's servantUpgradeEquipUI: materials into a guardian's slot item), off until
            // shown: five grade stars, a material cell for each material held; nothing in the code opens it (its button, below)
            GameObject enhance = SceneTable.CreateRoot("servantUpgradeEquipUI");
            enhance.transform.parent = model.transform.parent;
            var upgrade = enhance.AddComponent<Torvaria.ServantUpgradeEquipUI>();
            enhance.AddComponent<EnhanceButton>();
            // the older guardian list (GuardianListUI: guardians by class; once an exp potion has been used, potions held into
            // its guardians, sent when it closes), off until shown: four class tabs (one group), a cell for each guardian;
            // nothing in the code opens it
            GameObject older = SceneTable.CreateRoot("guardianListUI");
            older.transform.parent = model.transform.parent;
            var list = older.AddComponent<Torvaria.GuardianListUI>();
            // Filled only after the level loads, once the scene's references to these objects are
            // taken.
            new GameObject("AfterLoad").AddComponent<AfterLoad>().run = () =>   // their parts are the scene's once filled
            {
                Window(list, true);
                Many(list, "tabs", 4, older);
                // All four tabs share group 1, so only one is on at a time.
                foreach (UIToggle tab in list.tabs) tab.group = 1;
                Many(list, "mTabs", 4, older);
                Many(list, "mTabOns", 4, older);
                // its cell, a prefab out of the scene (its card's parts are no scene objects for others' references to take);
                // the card: the parts its exp view sets (icon, name, class, level, stars, frame, two remarks)
                UnityEngine.Object.DestroyImmediate(list.mGuardianGrid.m_CellPrefab);
                list.mGuardianGrid.m_CellPrefab = Placeholders.Template("m_CellPrefab");
                list.mGuardianGrid.m_CellPrefab.AddComponent<Torvaria.ServantInfoBoxUI>();
                var card = list.mGuardianGrid.m_CellPrefab.GetComponent<Torvaria.ServantInfoBoxUI>().servantUI;
                card.elements = new[] { Torvaria.ServantUI.StatType.Icon, Torvaria.ServantUI.StatType.Name, Torvaria.ServantUI.StatType.ClassType,
                    Torvaria.ServantUI.StatType.Level, Torvaria.ServantUI.StatType.GradeStar, Torvaria.ServantUI.StatType.Cover,
                    Torvaria.ServantUI.StatType.Remark1, Torvaria.ServantUI.StatType.Remark2 }.Select(t =>
                {
                    GameObject part = Child(card.gameObject, t.ToString());
                    if (t == Torvaria.ServantUI.StatType.Icon) part.AddComponent<UIReuseSprite>();
                    else if (t == Torvaria.ServantUI.StatType.Cover || t == Torvaria.ServantUI.StatType.ClassType) part.AddComponent<UISprite>();
                    else if (t == Torvaria.ServantUI.StatType.GradeStar)   // a star for each grade (1-6)
                    {
                        part.AddComponent<UIGrid>();
                        for (int i = 1; i <= 6; i++) Child(part, "star" + i);
                    }
                    else if (!t.ToString().StartsWith("Remark")) part.AddComponent<UILabel>();
                    return new Torvaria.ServantUI.Info { statType = t, obj = part };
                }).ToArray();
                Window(upgrade, true);
                Many(upgrade, "mStars", 5, upgrade.mStarGrid.gameObject);
                Cell(upgrade.mItemList, typeof(Torvaria.MaterialItemSlot));   // a cell's tap picks one (its click event to itself)
                GameObject cell = upgrade.mItemList.m_CellPrefab;
                // A cell's click sends OnClickItemIcon to the cell itself.
                cell.GetComponent<Torvaria.UIClickEvent>().SetSendMsgEvent(true, cell, "OnClickItemIcon");
            };
        }

        /// The button that opens the enhancement window for a guardian's slot (its caller is not in the code), as a caller
        /// would: the guardian and the slot's number to the window, then the slot shown.
        sealed class EnhanceButton : MonoBehaviour
        {
            public void Open(int _guardian, int _slot)
            {
                var ui = GetComponent<Torvaria.ServantUpgradeEquipUI>();
                Torvaria.Servant servant = Torvaria.References._GamerData.GetServantByTableID(_guardian);
                ui.SetServnat(servant);
                ui.SetSlotNum(_slot);
                // _slot counts from 1, so slot 1 reads servantSlot[0].
                ui.Show(servant.servantSlot[_slot - 1]);
            }
        }

        /// The league screens (PvPUpperUI's prefab) as the prefab held them: the league screen (PvPUI) with its lists at their
        /// lengths - three opponents (mMatchNum 1..3), three tabs, five button labels, a team of five - its reward list's row and ranking cell;
        /// the superior league's screen likewise (four button labels); the opponent's team screen (three teams of five).
        static void SetupPvP(Torvaria.PvPUpperUI _up)
        {
            var pvp = _up.mNomralPvP;
            Many(pvp, "mMatchSlots", 3, pvp.gameObject);
            // mMatchNum is the index plus one, so 1 to 3.
            for (int i = 0; i < 3; i++) pvp.mMatchSlots[i].mMatchNum = i + 1;
            Many(pvp, "mTabs", 3, pvp.gameObject);
            Many(pvp, "mBtnLabels", 5, pvp.gameObject);
            Team(pvp.mPartySettingInfoUI);
            pvp.mPvPRewardUI.mRewardSlot = RewardRow();
            Cell(pvp.mPvPRankingUI.mRankGrid, typeof(Torvaria.PvPRankingSlot));
            var sup = _up.mSuperiorPvPUI;
            Many(sup, "mMatchSlots", 3, sup.gameObject);
            for (int i = 0; i < 3; i++) sup.mMatchSlots[i].mMatchNum = i + 1;
            Many(sup, "mTabs", 3, sup.gameObject);
            Many(sup, "mBtnLabels", 4, sup.gameObject);
            Team(sup.mPartySettingInfoUI);
            sup.mPvPRewardUI.mRewardSlot = RewardRow();
            Many(_up.mMatchPlayerInfoUI, "mGuardianIcons", 5, _up.mMatchPlayerInfoUI.gameObject);
            Many(_up.mMatchPlayerInfoUI, "mTeamBtns", 3, _up.mMatchPlayerInfoUI.gameObject);
        }

        /// A rank's reward row, the prefab PvPRewardUI copies for each rank: point, crystal and gold rewards and an item
        /// reward for each item column of the reward table.
        static GameObject RewardRow()
        {
            GameObject row = Placeholders.Template("mRewardSlot");
            var slot = row.AddComponent<Torvaria.PvPRewardSlot>();
            // One item reward per item column of the reward table.
            Many(slot, "mItemReward", Torvaria.PvPRewardKey.item_count, row);
            return row;
        }

        /// A team panel: five guardian icons.
        static void Team(Torvaria.PartySettingInfoUI _team)
        {
            Many(_team, "mGuardianIcons", 5, _team.gameObject);
        }

        /// The export tools as the test scene set them in the inspector: the ids and levels they export, written to the save folder.
        static void SetupToolExport()
        {
            var stat = UnityEngine.Object.FindObjectOfType<Torvaria.ExportCharacterStat>();
            // The CSV files go to Application.persistentDataPath.
            stat.fileInfo = new Torvaria.ExportCharacterStat.FileInfo { exportFilePath = System.IO.Path.Combine(Application.persistentDataPath, "CharacterStat.csv") };
            stat.characterInfo = new Torvaria.ExportCharacterStat.CharacterInfo { level = 10, grade = 2, rarity = 1, skillLVs = new[] { 2, 1, 1 }, equipLevels = new[] { 1, 2, 3, 1, 1, 1 } };
            // The first and last id of the range.
            stat.idRange = new[] { 101, 210 };   // heroes and guardians; ids between them that the table lacks are skipped
            var power = UnityEngine.Object.FindObjectOfType<Torvaria.ExportPower>();
            power.path = System.IO.Path.Combine(Application.persistentDataPath, "Power.csv");
            power.targetIDs = new[] { 101, 201, 205 };
            power.maxLV = 5;
            power.grade = 1;
            power.rarityInfos = new[] { new Torvaria.ExportPower.RarityInfo { level = 3, rarityID = 1 }, new Torvaria.ExportPower.RarityInfo { level = 5, rarityID = 2 } };
        }

        /// The table check as the test scene set it: the item, stage, skill and AI checks on (the prefab and voice checks need
        /// the editor's asset paths); a development build, so the log window shows.
        static void SetupToolVerify()
        {
            Debug.isDebugBuild = true;
            var check = UnityEngine.Object.FindObjectOfType<Torvaria.VerificationTable>();
            // The chained assignment sets all five checks on.
            check.ItemToServentSlot = check.ItemToStageStatus = check.SkillToCharacter = check.SkillEffectToSkill = check.CharacterToAISkill = true;
            // the gear count: the tables in their export form (Resources/Verification), the guardians counted up to rarity 4
            var count = UnityEngine.Object.FindObjectOfType<Torvaria.VerificationEquipCount>();
            count.keyRow = 4;
            count.itemTable = Resources.Load<TextAsset>("Verification/Item");
            count.servantSlotTable = Resources.Load<TextAsset>("Verification/ServantSlot");
            count.sealCreationTable = Resources.Load<TextAsset>("Verification/SealCreation");
            count.servnatId = new[] { 101, 201 };
            count.rarity = 4;
        }

        /// The gear count's inspector button (its custom editor is not in the first commit): loads the tables, then writes the
        /// items and crafting materials the guardians need into the save folder.
        class EquipCountButton : MonoBehaviour
        {
            public void Count()
            {
                var count = GetComponent<Torvaria.VerificationEquipCount>();
                count.Init();
                // The folder is joined by plain concatenation, hence the trailing slash. Init must
                // run first, to load the tables.
                count.Verification(Application.persistentDataPath + "/");
            }
        }

        /// The older lobby windows beside LobbySceneLogic (LobbyUITriggerManager requires it and finds them on its object), each
        /// with its own window and tabs, and the buttons that trigger them (LobbyUIEventTrigger, with a tab parameter). Added once
        /// the scene has woken, so that LobbySceneLogic's own references are the scene's.
        static void SetupTriggerWindows(GameObject _go)
        {
            // the trigger manager's message box (it requires one on its object): its window, text and buttons' labels
            var msg = _go.AddComponent<Torvaria.SystemMsgUI>();
            msg.window = Child(_go, "msgWindow");
            msg.window.SetActive(false);
            msg.label = Child(msg.window, "label").AddComponent<UILabel>();
            msg.yesOrNo = Child(msg.window, "yesOrNo");
            msg.ok = Child(msg.window, "ok");
            msg.okBtnLabel = Child(msg.ok, "Label").AddComponent<UILabel>();
            msg.YesBtnLabel = Child(msg.yesOrNo, "YesLabel").AddComponent<UILabel>();
            msg.noBtnLabel = Child(msg.yesOrNo, "NoLabel").AddComponent<UILabel>();
            _go.AddComponent<Torvaria.LobbyUITriggerManager>();
            foreach (Type type in new[] { typeof(Torvaria.CharacterStatusUI), typeof(Torvaria.LeaderListUI), typeof(Torvaria.EquipmentUI),
                typeof(Torvaria.StorageUI), typeof(Torvaria.SkillUI), typeof(Torvaria.ItemInfoUI) })
            {
                // Filled first so the UI's own parts exist. Its window is then replaced by a fresh
                // child, switched off.
                var ui = (Torvaria.BaseSceneUI)Filled(_go.AddComponent(type));
                ui.window = Child(_go, type.Name);
                ui.window.SetActive(false);
            }
            var leaders = _go.GetComponent<Torvaria.LeaderListUI>();
            leaders.itemParent = Child(leaders.window, "itemParent").transform;   // where its items go (emptied when it hides)
            _go.GetComponent<Torvaria.EquipmentUI>().closeBtn = Child(_go.GetComponent<Torvaria.EquipmentUI>().window, "closeBtn");   // the scene's root fills no references
            Tabs(_go.GetComponent<Torvaria.EquipmentUI>().tabUI, _go.GetComponent<Torvaria.EquipmentUI>().window);
            Tabs(_go.GetComponent<Torvaria.StorageUI>().tabUI, _go.GetComponent<Torvaria.StorageUI>().window);
            Tabs(_go.GetComponent<Torvaria.SkillUI>().tabUI, _go.GetComponent<Torvaria.SkillUI>().window);

            GameObject triggers = Child(_go, "Triggers");
            // One trigger button per LobbyUIEvent value, named after it. The three tab events also
            // carry the tab to open.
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
            // The model component is added while parts is off, so it never wakes before it is
            // destroyed.
            GameObject parts = Placeholders.Template(_c.GetType().Name + "Parts");
            parts.SetActive(false);
            parts.transform.parent = _c.transform;
            Component model = parts.AddComponent(_c.GetType());
            // Walks the type chain up to MonoBehaviour, so _c must derive from it. Only
            // reference-type fields that are not readonly and are still null take the model's
            // value.
            for (Type t = _c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsValueType && !f.IsInitOnly && f.GetValue(_c) == null) f.SetValue(_c, f.GetValue(model));
            UnityEngine.Object.DestroyImmediate(model);
            // parts is switched on so the parts taken over from the model show with the component.
            parts.SetActive(true);
            return _c;
        }

        /// Four tabs, each an on and an off sprite, under a window.
        static void Tabs(Torvaria.TabUI _tabs, GameObject _window)
        {
            // Four tabs: tab0On and tab0Off up to tab3On and tab3Off.
            _tabs.tabs = Enumerable.Range(0, 4).Select(i => new Torvaria.TabUI.Switch
            {
                on = Child(_window, "tab" + i + "On"),
                off = Child(_window, "tab" + i + "Off"),
            }).ToArray();
        }

        /// The lobby's windows are made when the scene wakes (LobbySceneLogic.Awake): their laid-out parts are set once it has.
        sealed class GearLayout : MonoBehaviour
        {
            /// <summary>
            /// Runs once the level has loaded, after the lobby's windows were made in
            /// LobbySceneLogic.Awake.
            /// </summary>
            void OnLevelWasLoaded(int _level)
            {
                if (Torvaria.LobbySceneLauncher.CustomLobby) return;   // the tutorial's own lobby loads none of these screens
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
            // Cells keeps the existing entries and copies the first for the rest, e.g. one tab and
            // nine wanted gives eight copies.
            ui.mTabs = Cells(ui.mTabs, 9);
            ui.mGuardianTabs = Cells(ui.mGuardianTabs, 2);
            ui.mSortLabels = Cells(ui.mSortLabels, 4);
            ui.mGuardianEquipUI.mGears = Cells(ui.mGuardianEquipUI.mGears, 8);
            // The two hero gear slots get five stars as well.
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
            // Each cell's HeroItemSlot points at the list's one item window. The cell's own copy,
            // which must exist, is destroyed.
            cell.AddComponent<Torvaria.HeroItemSlot>().mHeroItemInfoUI = list.mHeroItemInfoUI;
            UnityEngine.Object.DestroyImmediate(cell.transform.Find("mHeroItemInfoUI").gameObject);
            foreach (GameObject button in new[] { list.mHeroItemInfoUI.mBottomBtn1, list.mHeroItemInfoUI.mBottomBtn2 })
                button.GetComponent<Torvaria.UIClickEvent>().signalOnClick.functions = new[] { new Torvaria.FCHelperEX.HelperEX() };
            var random = ui.mRandomOptionInfoUI.mRandomOptionUI;
            random.gameObject.SetActive(true);   // a part of the reroll window (never shown itself): on with it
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
            // _have must hold at least one entry. Copies are made from _have[0] under its parent.
            GameObject first = _have[0] is GameObject ? _have[0] as GameObject : (_have[0] as Component).gameObject;
            string name = first.name;
            for (int i = 0; i < _count; i++)
            {
                // Entries past _count leave the array but stay in the scene. Every entry is
                // renamed to the first one's name plus its index.
                cells[i] = i < _have.Length ? _have[i] : UnityEngine.Object.Instantiate(_have[0], first.transform.parent);
                (cells[i] is GameObject ? cells[i] as GameObject : (cells[i] as Component).gameObject).name = name + i;
            }
            return cells;
        }

        /// A setup that needs the scene's objects filled and awake: run when the level has loaded.
        class AfterLoad : MonoBehaviour
        {
            public Action run;
            /// <summary>
            /// run must be set before the level loads. It runs once, then the object goes.
            /// </summary>
            void OnLevelWasLoaded(int _level) { run(); Destroy(gameObject); }
        }

        /// The party screen (04_Party_list): a slot for each party place (the hero, then the guardians), the team buttons of
        /// superior PvP and the endless dungeon, the class tabs (all, tanker, dealer, supporter) and its start button, which
        /// sends its method to the screen (the screen sets the method for the content).
        static void SetupParty(Torvaria.PartyInfoUI _ui)
        {
            GameObject go = _ui.gameObject;
            // Each list's first entry is destroyed and the list rebuilt, so each must hold at
            // least one entry.
            foreach (var old in new Component[] { _ui.partyMembers[0], _ui.SuperiorPvPBtnLabel[0], _ui.InfiniteBtnLabel[0], _ui.tabLabels[0] })
                UnityEngine.Object.DestroyImmediate(old.gameObject);
            // Member1 up to slot_id_type_count.
            _ui.partyMembers = Enumerable.Range(1, Torvaria.ContentsInfoTableKey.slot_id_type_count).Select(i => Cell<Torvaria.ServantSlotUI>(_ui.gameObject, "Member" + i)).ToArray();
            _ui.SuperiorPvPBtnLabel = Enumerable.Range(1, Torvaria.ContentsInfoTableKey.superpvp_party_count).Select(i => Cell<UIButtonLabel>(_ui.superiorPvPBtn, "Team" + i)).ToArray();
            _ui.InfiniteBtnLabel = Enumerable.Range(1, Torvaria.ContentsInfoTableKey.infinite_party_count).Select(i => Cell<UIButtonLabel>(_ui.infiniteBtn, "Team" + i)).ToArray();
            _ui.tabLabels = new[] { "All", "Tanker", "Dealer", "Supporter" }.Select(n => Child(Child(go, "Tab" + n), "Label").AddComponent<UILabel>()).ToArray();
            var click = _ui.playButton.AddComponent<Torvaria.UIClickEvent>();
            // SetupCells also sets this button's functions.
            click.signalOnClick.functions = new[] { new Torvaria.FCHelperEX.HelperEX { function = "SendMessage", param1 = new UnityEngine.Object[] { go }, param2 = "OnClickStartGame" } };
        }

        /// A list cell under _parent: a placeholder object with its component (and the objects that one refers to).
        static T Cell<T>(GameObject _parent, string _name) where T : Component
        {
            GameObject cell = Placeholders.Template(_name);
            cell.AddComponent<T>();
            // The template is kept. A copy goes under _parent and is renamed, dropping the
            // "(Clone)" suffix Instantiate adds.
            GameObject copy = UnityEngine.Object.Instantiate(cell, _parent.transform);
            copy.name = _name;
            return copy.GetComponent<T>();
        }

        /// The world map: a tab for each world (World01..), the stage list beside it.
        static void SetupStageSelect(Torvaria.StageSelectUI _ui)
        {
            Window(_ui, false);   // its window is the prefab itself
            Torvaria.WorldMapUI map = _ui.mWorldMapUI;
            UnityEngine.Object.DestroyImmediate(map.mWorldMapSlot[0].gameObject);
            map.mWorldMapSlot = Enumerable.Range(1, Torvaria.Define.Value.WorldCount).Select(i =>
            {
                // Two-digit names: World01, World02 and so on.
                GameObject tab = Placeholders.Template("World" + i.ToString("00"));
                tab.transform.parent = map.transform;
                return tab.AddComponent<Torvaria.WorldMapSlot>();
            }).ToArray();
            // a stage node with its three stars
            UnityEngine.Object.DestroyImmediate(_ui.mStageUI.mStageSlot);
            _ui.mStageUI.mStageSlot = Placeholders.Template("mStageSlot");
            var node = _ui.mStageUI.mStageSlot.AddComponent<Torvaria.StageSlot>();
            // The placeholder's first star is destroyed before Star1 to Star3 are made.
            UnityEngine.Object.DestroyImmediate(node.mStars[0]);
            node.mStars = new[] { "Star1", "Star2", "Star3" }.Select(n => Child(node.gameObject, n)).ToArray();
            // a hell stage node with its three stars
            UnityEngine.Object.DestroyImmediate(_ui.mStageUI.mHellStageSlot);
            _ui.mStageUI.mHellStageSlot = Placeholders.Template("mHellStageSlot");
            var hell = _ui.mStageUI.mHellStageSlot.AddComponent<Torvaria.HellStageSlot>();
            UnityEngine.Object.DestroyImmediate(hell.mStars[0]);
            hell.mStars = new[] { "Star1", "Star2", "Star3" }.Select(n => Child(hell.gameObject, n)).ToArray();
        }

        /// The stage info: its three stars and the labels of its six buttons (sweep x1, x3, start, reset, consecutive, open).
        static void SetupStageInfo(Torvaria.StageInfoPanelUI _ui)
        {
            Window(_ui, false);   // its window is the prefab itself
            UnityEngine.Object.DestroyImmediate(_ui.mStars[0]);
            UnityEngine.Object.DestroyImmediate(_ui.mBtnLabels[0].gameObject);
            _ui.mStars = new[] { "Star1", "Star2", "Star3" }.Select(n => Child(_ui.gameObject, n)).ToArray();
            // Labels in the same order as the six buttons.
            _ui.mBtnLabels = new[] { _ui.SotangBtn1, _ui.SotangBtn2, _ui.mGameStartBtn, _ui.mResetBtn, _ui.mConsecutivelyBtn, _ui.mActiveBtn }
                .Select(b => Child(b, "Label").AddComponent<UILabel>()).ToArray();
            // the sweep's run card is a prefab of its own (its item icons hold material slots)
            UnityEngine.Object.DestroyImmediate(_ui.mRaidEndUI.portraitPrefab);
            _ui.mRaidEndUI.portraitPrefab = Placeholders.Template("RaidEndInfo");
            _ui.mRaidEndUI.portraitPrefab.AddComponent<Torvaria.RaidEndInfoUI>();
            Stars(_ui.mItem.GetComponent<Torvaria.ShopItemSlot>().mMaterialSlot);   // a drop's icon: a gear's rarity stars (a hell stage's, up to 3)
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
            // a package event's page: a button image for each of its packages (Define.Value.PacakgeEventCount)
            Many(_shop.mSpecialEvent.mPackageEvent, "mPackageBtnTextrues", Torvaria.Define.Value.PacakgeEventCount, _shop.mSpecialEvent.mPackageEvent.gameObject);
            // the crystal events' reward tier: its own reward icons (attendance reward cells)
            _shop.mSpecialEvent.mCrystalEvent.mRewardObj = Cell<Torvaria.CrystalEventSlot>("CrystalEventSlot", s => s.mReward = Cell<Torvaria.AttendRewardSlot>("AttendRewardSlot"));
            // the special goods deal: its three goods slots (EventShopTableKey.slot_count)
            Many(_shop.mSpecialEvent.mSpecialGoodsEvent, "mSlots", Torvaria.EventShopTableKey.slot_count, _shop.mSpecialEvent.mSpecialGoodsEvent.gameObject);
            // the gacha's result cards: one item card, or eleven cards each with its own animation
            foreach (var fx in new[] { _shop.mShopEffectUI, _shop.mShopEventEffect.mShopEffectUI })
            {
                var one = Cell<Torvaria.ServantUpgadeEffectUI>("GachOneEffect").GetComponent<Torvaria.ServantUpgadeEffectUI>();
                Stars(one.mGachOne.mMaterialSlot);
                one.mGachOne.gameObject.AddComponent<BoxCollider>();
                fx.mGachOneEffect = one.gameObject;
                var ten = Cell<Torvaria.ServantUpgadeEffectUI>("GachTenEffect").GetComponent<Torvaria.ServantUpgadeEffectUI>();
                // Eleven cards, Card1 to Card11, each with its own item slot.
                ten.mGachTenAnis = Enumerable.Range(1, 11).Select(i => { var c = Placeholders.Template("Card" + i); c.transform.parent = ten.transform; return c; }).ToArray();
                ten.mGachTen = ten.mGachTenAnis.Select(c => { var slot = c.AddComponent<Torvaria.ShopItemSlot>(); Stars(slot.mMaterialSlot); return slot; }).ToArray();
                fx.mGachTenEffect = ten.gameObject;
            }
        }

        /// <summary>
        /// Passed by ref, so the event's own fields receive the new objects.
        /// </summary>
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

        /// The lists of the achievement and content screens: each grid's cell prefab (the slot the list shows), as the prefabs
        /// held it; where the slot lists its parts by hand, they are made here, else the slot's script is the one whose data
        /// the list holds.
        public static void SetupCells(Torvaria.AchievementUpperObject _achievement, Torvaria.ContentUpperObject _content)
        {
            // One achievement cell shared by the three achievement grids.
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
            // A single part is made as a list of one and read at index 0.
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
                // Each expedition cell uses the screen's own three sub-screens, so all cells point
                // at the same ones.
                foreach (Component own in new Component[] { c.mExpeditionPartyUI, c.mExpeditionResultUI, c.mExpeditionSystemUI })
                    UnityEngine.Object.DestroyImmediate(own.gameObject);   // the screen's own ones, not the slot's placeholders
                c.mExpeditionPartyUI = expedition; c.mExpeditionResultUI = result; c.mExpeditionSystemUI = system;
                c.mItemSlots = Parts<Torvaria.ShopItemSlot>(c, "mItemSlots", 2);
                c.mPartyMembers = Parts<Torvaria.ServantSlotUI>(c, "mPartyMembers", 4);
            });
            expedition.mGuardianGird.m_CellPrefab = Placeholders.Template("PartyGuardianSlot");
            var time = expedition.mExpeditionSelectUI;
            time.mTabLabels = Parts<UILabel>(time, "mTabLabels", 3, true);
            time.mDisTabLabels = Parts<UILabel>(time, "mDisTabLabels", 3, true);
            time.mItemSlots = Parts<Torvaria.ShopItemSlot>(time, "mItemSlots", 2, true);
            // Each of these is made only when the field is still empty.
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
            // the training stages' screen (DailyStageUI, held by no field: a script opens it with its Show): a day each, Sunday first,
            // in the grid it centres
            GameObject daily = UnityEngine.Object.Instantiate(Placeholders.Template("mDailyStageUI"));
            daily.name = "mDailyStageUI";
            daily.transform.parent = _content.transform;
            var training = daily.AddComponent<Torvaria.DailyStageUI>();
            Window(training, true);
            foreach (var one in training.mDailyEvents) UnityEngine.Object.DestroyImmediate(one.gameObject);   // the placeholder's one
            training.mDailyEvents = Parts<Torvaria.DailyStageIndex>(training.mCenter, "mDailyEvents", 7, true);
            // mDaily 0 to 6, Sunday first.
            for (int i = 0; i < 7; i++) training.mDailyEvents[i].mDaily = i;
            // the scenario window's five script lines (one line; two lines at 3 and 4; three lines at 0, 1, 2)
            var scenario = Torvaria.References.Inst.scenarioSceneSystem;
            // Rebuilt only when fewer than five exist.
            if (scenario.scriptLabels.Length < 5) scenario.scriptLabels = Parts<UILabel>(scenario, "scriptLabels", 5, true);
            foreach (Component screen in new Component[] { _achievement, _content })
                foreach (UIReuseGrid grid in screen.GetComponentsInChildren<UIReuseGrid>(true))
                    if (grid.m_CellPrefab == null) grid.m_CellPrefab = Placeholders.Template(grid.name + "Cell");
        }

        /// A cell prefab: a placeholder carrying the slot T (its references filled), then what setup gives it, if any.
        public static GameObject Cell<T>(string _name, Action<T> _setup = null) where T : Component
        {
            GameObject go = Placeholders.Template(_name);
            T slot = go.AddComponent<T>();
            if (_setup != null) _setup(slot);
            return go;
        }

        /// N parts of a prefab (or of a scene's object: _inScene) that its script lists by hand: children NAME_i, each carrying T.
        static T[] Parts<T>(Component _owner, string _name, int _n, bool _inScene = false) where T : Component
        {
            return Enumerable.Range(0, _n).Select(i =>
            {
                GameObject go = Placeholders.Template(_name + "_" + i);
                // With _inScene, a copy becomes the part and is renamed to NAME_i; otherwise the
                // template object itself is used.
                if (_inScene) { go = UnityEngine.Object.Instantiate(go); go.name = _name + "_" + i; }
                go.transform.parent = _owner.transform;
                return go.AddComponent<T>();
            }).ToArray();
        }

        /// The battle scenes the tables name, one rule a kind, each with its level prefab (Level_Prefab): the stages of the stage
        /// table that the world map (normal, hard, hell) and the contents (training, bonus) start, the guild dungeon's stages
        /// (Guild_Stage) and the endless dungeon's floors (UnlimitedDungeon: scene_name). Left out: the tutorial's stage (its
        /// lobby plays it, no battle scene), the world bosses' (set up on their own) and the endless floors' rows in the stage
        /// table (the floors' own table names their scenes).
        static string[] Battles()
        {
            var scenes = new System.Collections.Generic.List<string>();
            foreach (var row in Rows("StageStatus"))
            {
                int id = int.Parse(row["id"]);
                // Skipped here: the tutorial stage, endless floors, guild stages (they come from
                // Guild_Stage) and every id from WorldBossStartID up.
                if (id == Torvaria.Define.Value.TutorialStageID || Torvaria.Define.Value.IsUDMode(id) || Torvaria.Define.Value.IsGuildMode(id)
                    || id >= Torvaria.Define.Value.WorldBossStartID) continue;
                // A level prefab shared by several rows is registered once per row.
                Resources.RegisterPrefab(row["Level_Prefab"], go => SetupLevel(go));
                scenes.Add(row["SceneFile"]);
            }
            foreach (var row in Rows("Guild_Stage"))
            {
                Resources.RegisterPrefab(row["Level_Prefab"], go => SetupLevel(go));
                scenes.Add(row["SceneFile"]);
            }
            // an endless floor's spawn points: those of the spawn groups (UDgroupInfo spawn_id_NN) that the floors of its level name
            var groups = Rows("UDgroupInfo").ToDictionary(g => g["id"], g => g.Where(c => c.Key.StartsWith("spawn_id_") && c.Value != "").Select(c => c.Value));
            foreach (var floors in Rows("UnlimitedDungeon").GroupBy(f => f["Level_Prefab"]))
            {
                // Spawn points of all floors sharing a level, without repeats, sorted as strings,
                // so "sp10" comes before "sp2". Group ids missing from UDgroupInfo are ignored.
                string[] points = floors.SelectMany(f => f.Where(c => c.Key.StartsWith("group_id_") && groups.ContainsKey(c.Value)).SelectMany(c => groups[c.Value]))
                    .Distinct().OrderBy(n => n).ToArray();
                Resources.RegisterPrefab(floors.Key, go => SetupUDLevel(go, points));
                scenes.AddRange(floors.Select(f => f["scene_name"]));
            }
            // A scene named by several rows is listed once.
            return scenes.Distinct().ToArray();
        }

        /// A data table as the game ships it (Datas/Table_NAME.txt, UTF-16; the column names on the fifth line, as the game's
        /// reader takes them): its rows by column name.
        static Dictionary<string, string>[] Rows(string _table)
        {
            // Encoding.Unicode reads UTF-16 little-endian.
            string[] lines = System.IO.File.ReadAllLines(System.IO.Path.Combine(Application.dataPath, "Datas", "Table_" + _table + ".txt"), System.Text.Encoding.Unicode);
            // The file must have at least five lines, because the column names are read from the
            // fifth.
            string[] columns = lines[4].Split('\t');
            // Data starts on the sixth line and empty lines are skipped. Missing trailing cells
            // read as "", and a repeated column name makes ToDictionary throw.
            return lines.Skip(5).Where(l => l.Length > 0).Select(l => l.Split('\t'))
                .Select(f => columns.Select((c, i) => (c, i)).ToDictionary(c => c.c, c => c.i < f.Length ? f[c.i] : "")).ToArray();
        }

        /// An endless dungeon floor's level: its spawner, whose children are the spawn points the UDgroupInfo table names.
        static void SetupUDLevel(GameObject _go, string[] _points)
        {
            _go.AddComponent<Torvaria.SceneEnvInfo>();
            GameObject spawner = Template(_go, "UnlimitedDungeonSpawner");
            // Copied to an array first, so destroying children does not upset the enumeration.
            foreach (Transform t in spawner.transform.Cast<Transform>().ToArray()) UnityEngine.Object.DestroyImmediate(t.gameObject);
            // Points 4 apart along x at z 4: the first three at -2, 2 and 6.
            for (int i = 0; i < _points.Length; i++) Template(spawner, _points[i]).transform.localPosition = new Vector3(i * 4f - 2f, 0f, 4f);
            spawner.AddComponent<Torvaria.UnlimitedDungeonSpawner>();
        }

        /// The References prefab: its in-game UI (prefab2D) holds the battle input with its five class commands (one a party member).
        static void SetupReferences(Torvaria.References refs)
        {
            // The loaded References2D prefab itself is edited, so every later instance gets these
            // parts.
            refs.prefab2D = Resources.Load<GameObject>(Torvaria.References.PrefabPathReferences2D);   // a prefab of its own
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
            // the in-game UI's class skill buttons (where a command's use plays its FX) are these five
            refs.prefab2D.GetComponent<Torvaria.References2D>().refInGameUI.classSkills = bis.commands.Select(c => c.transform.parent).ToArray();
            // the in-game UI's buff icons (BuffIconSorter)
            Placeholders.Template("buffIcons").transform.parent = refs.prefab2D.transform;
            // Found again by name, so the template parented above must keep the name "buffIcons".
            var sorter = refs.prefab2D.transform.Find("buffIcons").gameObject.AddComponent<Torvaria.BuffIconSorter>();
            sorter.prefab = Placeholders.Template("buffIcon");   // an icon beside a unit's HP bar: the buff's sprite
            sorter.prefab.AddComponent<UISprite>();
            // Four icons a row, each 20 across and 20 up from the last, starting at (-30, 15).
            sorter.num = 4; sorter.next = new Vector2(20f, 20f); sorter.offset = new Vector3(-30f, 15f, 0f);   // four a row above the bar
            // the story dialogue plays its voice lines through an AudioSource on its object
            refs.scenarioSceneSystem.gameObject.AddComponent<AudioSource>();
            // the battle's global effects: colour blending and the camera shakes (a critical hit's)
            refs.gameObject.AddComponent<Torvaria.ChangeColorBlending>();
            var global = refs.gameObject.AddComponent<Torvaria.GlobalFunctions>();
            global.colorBlendingInfos = new Torvaria.ColorBlendingInfo[0];
            global.cameraShakeOptions = new Torvaria.GlobalFunctions.CameraShakeOptions
            {
                criticalHit = new Torvaria.CameraShakeOption { key = "criticalHit", time = 0.2f, amount = new Vector3(0.1f, 0.1f, 0f) },
                overPoweredHit = new Torvaria.CameraShakeOption { key = "overPoweredHit", time = 0.3f, amount = new Vector3(0.2f, 0.2f, 0f) },
            };
        }

        /// The battle's floating texts (damage numbers, dodge, stun...): each kind a label prefab that rises for a second.
        static void SetupTextFX(Torvaria.TextFX _fx)
        {
            // Fills nested Info fields depth first, joining names with "_": field B inside field A
            // takes the prefab name A_B.
            object Info(Type _t, string _name)
            {
                var info = Activator.CreateInstance(_t);
                foreach (var f in _t.GetFields().Where(f => typeof(Torvaria.TextFX.Info).IsAssignableFrom(f.FieldType)))
                    f.SetValue(info, Info(f.FieldType, _name + "_" + f.Name));
                if (info is Torvaria.TextFX.Info i)
                {
                    i.prefab = Placeholders.Template(_name);
                    i.prefab.AddComponent<UILabel>();
                    i.duration = 1f;
                    i.speed = 50f;
                }
                return info;
            }
            // Only class fields whose types are declared inside TextFX.
            foreach (var f in typeof(Torvaria.TextFX).GetFields().Where(f => f.FieldType.IsClass && f.FieldType.DeclaringType == typeof(Torvaria.TextFX)))
                f.SetValue(_fx, Info(f.FieldType, f.Name));
            _fx.hpUIInterval = 0.1f;
            _fx.infoUIInterval = 0.3f;
        }

        /// A battle scene: its main camera (first, as the level's loader looks for it) and the level's ground, the battlefield's
        /// terrain on the Terrain layer (where a touch lands, where a unit may back off to), its top at the units' feet: from behind
        /// the party's start, where the camera looks down from, to just past the waves' spawn points.
        static void SetupWorld()
        {
            // The main camera is made first because the level's loader looks for it.
            SceneTable.CreateRoot("Main Camera", typeof(Camera), typeof(UnderFollowCamera)).tag = "MainCamera";
            GameObject ground = SceneTable.CreateRoot("Terrain", typeof(BoxCollider));
            ground.layer = LayerMask.NameToLayer(Torvaria.Define.LayerName.Terrain);
            var box = ground.GetComponent<BoxCollider>();
            // Centre y -0.5 with height 1 puts the top at y 0. Centre z -2 with depth 16 spans z
            // -10 to 6.
            box.size = new Vector3(20f, 1f, 16f);
            box.center = new Vector3(0f, -0.5f, -2f);
        }

        /// The battle's main camera as it sat under the References' follow camera (FollowTargetCamera puts it at its own place and
        /// angle, at local zero): where the follow camera is, each frame.
        class UnderFollowCamera : MonoBehaviour
        {
            void LateUpdate()
            {
                // Until References and its follow camera exist, the camera stays where it is.
                Transform ftc = Torvaria.References.Inst != null && Torvaria.References.Inst.ftc != null ? Torvaria.References.Inst.ftc.transform : null;
                if (ftc != null) transform.SetPositionAndRotation(ftc.position, ftc.rotation);
            }
        }

        /// Wakes after the level's loader (whose launcher makes the in-game UI), or in the arena before its launcher (the UI the
        /// Lobby made), and lays that UI out as its prefab had it.
        class InGameUILayout : MonoBehaviour
        {
            void Awake() { AfterWorldRoots(); }
        }

        /// The arena's places as the scene had them (before its launcher wakes): a team's hero and guardians side by side, the
        /// two teams opposite each other.
        class ArenaLayout : MonoBehaviour
        {
            void Awake()
            {
                var places = GetComponent<ArenaPositions>();
                foreach (var (field, z) in new[] { ("allyPos", 0f), ("enemyPos", 8f) })
                {
                    Many(places, field, Torvaria.Define.Value.SummonCreatureCount + 1, gameObject);
                    var team = (Transform[])typeof(ArenaPositions).GetField(field).GetValue(places);
                    // Members 2 apart centred on x 0, e.g. five at -4, -2, 0, 2, 4. Allies stand
                    // at z 0 and enemies at z 8.
                    for (int i = 0; i < team.Length; i++) team[i].localPosition = new Vector3(i * 2f - 4f, 0f, z);
                }
            }
        }

        /// The in-game UI (that the launcher has made from the References prefab) as the prefab had it: the result screens
        /// beside the battle UI (the game over hides the battle UI, then shows its screen), hidden until the game ends, with
        /// their stars, item icon and party slots (and the PvP result's teams); the References' story dialogue; the portrait
        /// bar's guardian slots and the characters' infos.
        static void AfterWorldRoots()
        {
            var r2d = Torvaria.References2D.Inst;
            var ui = r2d.refInGameUI;
            // the in-game UI's place is its UI camera's, away from the battle field (its buttons' colliders out of the fight's reach)
            r2d.transform.position = new Vector3(0f, 10000f, 0f);
            foreach (GameObject end in new[] { ui.gameClear, ui.gameOver })
            {
                end.transform.parent = r2d.transform;
                end.SetActive(false);
            }
            var clear = ui.gameClear.GetComponent<Torvaria.GameEndUI>() ?? ui.gameClear.AddComponent<Torvaria.GameEndUI>();
            clear.Stars = new[] { Child(clear.starRoot, "star1"), Child(clear.starRoot, "star2"), Child(clear.starRoot, "star3") };
            foreach (GameObject star in clear.Stars) star.AddComponent<TweenScale>();
            clear.startEffects = new[] { Placeholders.Template("StarEffect1"), Placeholders.Template("StarEffect2"), Placeholders.Template("StarEffect3") };
            // the result's item icon prefab: an icon (ShopItemSlot) that flies into the list
            GameObject itemIcon = Placeholders.Template("ItemIcon");
            Stars(itemIcon.AddComponent<Torvaria.ItemAnimtion>().mItem.mMaterialSlot);   // a gear drop's rarity stars (a hell stage's, up to 3)
            clear.mNormalStageEndUI.mItemIcons = itemIcon;
            // the party's slots on the results (a slot a party member): the stage's, the guild dungeon's, the world boss's
            clear.mGuildDungeonEndUI.mItemIcons = itemIcon;
            foreach (Component end in new Component[] { clear.mNormalStageEndUI, clear.mGuildDungeonEndUI, clear.mWorldBossEndUI })
            {
                var partySlots = new Torvaria.ServantSlotUI[Torvaria.ContentsInfoTableKey.slot_id_type_count];
                GameObject slotHolder = end.transform.Find("mGuardianSlots").gameObject;
                for (int i = 0; i < partySlots.Length; i++)
                {
                    GameObject slot = Placeholders.Template("slot" + (i + 1));
                    // The EXP bar's object is named "100", its full width.
                    slot.AddComponent<Torvaria.ServantSlotUI>().ExpBar.name = "100";     // an EXP bar's object is named after its full width
                    // The template is kept and a copy goes under mGuardianSlots. That child must
                    // exist on each result screen.
                    partySlots[i] = ((GameObject)UnityEngine.Object.Instantiate(slot, slotHolder.transform)).GetComponent<Torvaria.ServantSlotUI>();
                }
                // Set by reflection, so each result type needs a field named mGuardianSlots.
                end.GetType().GetField("mGuardianSlots").SetValue(end, partySlots);
            }
            // the PvP result: the player's and the opponent's team (a slot a party member), the superior league's team buttons
            var pvp = clear.mPvPEndUI;
            // Built only when fewer slots exist than party places, so a later call leaves them
            // alone.
            if (pvp.mGuardianSlots.Length < Torvaria.ContentsInfoTableKey.slot_id_type_count)
            {
                Many(pvp, "mGuardianSlots", Torvaria.ContentsInfoTableKey.slot_id_type_count, pvp.gameObject);
                Many(pvp, "mPvPGuardianSlots", Torvaria.ContentsInfoTableKey.slot_id_type_count, pvp.gameObject);
                Many(pvp, "mTeamBtns", Torvaria.ContentsInfoTableKey.superpvp_party_count, pvp.mTeamBtn);
                Many(pvp, "mMyTeamBtns", Torvaria.ContentsInfoTableKey.superpvp_party_count, pvp.mMyTeamBtn);
            }
            // its story dialogue is the References' one (not a second one)
            if (ui.scenarioSceneSystem != Torvaria.References.Inst.scenarioSceneSystem)
            {
                UnityEngine.Object.DestroyImmediate(ui.scenarioSceneSystem.gameObject);
                ui.scenarioSceneSystem = Torvaria.References.Inst.scenarioSceneSystem;
            }
        }

        /// The characters' skill clips (the Skill table's animation_name) and the ones that shoot from afar (attack type 2).
        static readonly string[] skillClips = { "Attack01", "Attack02", "Skill01", "Skill02", "Skill03", "Skill04", "Ultimate", "Support", "Passive" };
        static readonly string[] ranged = { "Hero_Mireu", "Hero_Seren", "Guardian_StormArcher", "Guardian_FlameWitch", "Guardian_MoonPriest",
            "Mob_OrcArcher", "Mob_DarkShaman" };

        /// A character's prefab: its model with setup, navigation and collider, its skill clips, each carrying the hit event
        /// (AE_Hit "CLIP_Hit", as AnimEventTrigger.GetHitEffectInfo names it), and the AnimEventTrigger's hit data for each key
        /// (a combo hits its target, a skill the area), a guardian's ultimate's end signal; a clip's art stays blank.
        static void SetupCharacter(GameObject _go, string _name)
        {
            _go.AddComponent<Torvaria.ObjectSetup>();
            _go.AddComponent<NavMeshAgent>();
            _go.AddComponent<CapsuleCollider>();
            _go.AddComponent<Torvaria.CustomTarget>().target = _go;   // texts and effects stand on the character itself
            // The character prefab must have a child named "target".
            UnityEngine.Object.DestroyImmediate(_go.transform.Find("target").gameObject);
            var anim = _go.AddComponent<Animation>();
            foreach (string clip in skillClips)
            {
                var c = new AnimationClip { name = clip };
                // A flat curve from 0 to 1 s gives each clip a length of 1 s. The hit lands at 0.4
                // s, and a guardian's ultimate ends at 0.9 s.
                c.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, 0f, 1f, 0f));
                c.AddEvent(new AnimationEvent { time = 0.4f, functionName = "AE_Hit", stringParameter = clip + "_Hit" });
                if (clip == "Ultimate" && _name.StartsWith("Guardian_")) c.AddEvent(new AnimationEvent { time = 0.9f, functionName = "AE_SendSignals", stringParameter = "Ultimate_End" });
                anim.AddClip(c, clip);
            }
            var aet = _go.AddComponent<Torvaria.AnimEventTrigger>();
            // A range of 9 for characters that shoot from afar, 3 for the rest.
            float range = ranged.Contains(_name) ? 9f : 3f;
            aet.hitEffects = skillClips.Select(clip => new Torvaria.AnimEventTrigger.HitEffectInfo
            {
                key = clip + "_Hit",
                info = new Torvaria.EffectData.HitEffectInfo
                {
                    knockBackKey = "", prefabPath = "", customPrefabPath = null, audioPath = "", colorBlendingKey = "",   // no custom effect
                    targeting = clip.StartsWith("Attack"), areaRange1 = range, areaRange2 = range,
                    projectile = new Torvaria.EffectData.ProjectileInfo[0],
                },
            }).ToArray();
            aet.playSoundDatas = new Torvaria.AnimEventTrigger.PlaySoundData[0];
            aet.instantiateDatas = new Torvaria.AnimEventTrigger.InstantiateData[0];
            aet.cameraShakeOptions = new Torvaria.CameraShakeOption[0];
            aet.trailOptions = new Torvaria.AnimEventTrigger.TrailOption[0];
            aet.attackMoveOptions = new Torvaria.AnimEventTrigger.AttackMoveOption[0];
            // a guardian's ultimate (the summoner's, with its camera effect) gives the battle back at its end (USkillCamFX_Release)
            aet.signals = new[] { new Torvaria.AnimEventTrigger.SignalInfo { key = "Ultimate_End", info = Functions(("CustomFunction", _go, "USkillCamFX_Release")) } };
            aet.playAnimInfos = new Torvaria.AnimEventTrigger.PlayAnimInfo[0];
            aet.animLoopInfos = new Torvaria.AnimEventTrigger.AnimLoopInfo[0];
            aet.substituteInfos = new Torvaria.AnimEventTrigger.SubstituteInfo[0];
        }

        /// A stage's level prefab: the environment (the party's starting point), the spawn groups of the stage's spawn table
        /// (its rows' group_id, in the table's order: a spawn point each row; each group comes when the one before has all
        /// died), and the game clear when the last has. The groups' SpawnInfo name no stage: they spawn the rows of the stage
        /// played (the rule when stageID is 0), so a level that a normal and a hard stage share spawns each one's own rows.
        static void SetupLevel(GameObject _go)
        {
            _go.AddComponent<Torvaria.SceneEnvInfo>();
            GameObject clear = Template(_go, "GameClear");
            var exec = clear.AddComponent<Torvaria.ExecuteYF>();
            var arg = clear.AddComponent<Torvaria.ArgObject>();
            arg.targets = new UnityEngine.Object[0];
            exec.funcs = new[] { new Torvaria.TorvariaFuncData(exec) { function = "GameClear", args = arg } };
            clear.SetActive(false);

            // The waves come from the stage current when the prefab is set up.
            ArrayList waves = Torvaria.GameDataRepository.GetStageLevelTables(Torvaria.References.CurrentStageID);
            GameObject next = clear;
            // Built from the last wave back, so each group's TSetActive can name the next one
            // already made; the last wave names GameClear.
            for (int w = waves.Count - 1; w >= 0; w--)
            {
                var rows = (ArrayList)waves[w];
                // The group object is named by the first row's group_id. SetupBossStage and
                // SetupBossLevel find groups "2" and "1" by that name.
                string group = ((Fensanix.ANewGDR.AData)rows[0]).GetValue(Torvaria.StageLevelTableKey.group_id);
                GameObject g = Template(_go, group);
                var info = g.AddComponent<Torvaria.SpawnInfo>();
                info.customSpawnEffect = null;          // the common spawn effect; the group's children are its spawn points only
                foreach (Transform t in g.transform.Cast<Transform>().ToArray()) UnityEngine.Object.DestroyImmediate(t.gameObject);
                // Points 2 apart along x, e.g. three rows at -2, 0, 2. Each later wave stands 1
                // farther in z.
                for (int i = 0; i < rows.Count; i++) Template(g, "sp" + i).transform.localPosition = new Vector3(i * 2f - 2f, 0f, 4f + w);
                info.groupID = group;
                var then = g.AddComponent<Torvaria.TSetActive>();
                then.targets = new UnityEngine.Object[] { next };
                info.funcOnAllDied = new Torvaria.ATemplateBaseEvent[] { then };
                // Only the first wave is on at the start.
                if (w > 0) g.SetActive(false);
                next = g;
            }
        }

        /// Stage 1-2's level: the stage's level and its story, the village elder's call and the hero's answer (scenario groups 1, 2),
        /// once its opening cutscene (5 s) has played; a tap skips the cutscene (SkipCutScene: the story at once).
        static void SetupStoryStage(GameObject _go)
        {
            SetupLevel(_go);
            var story = Template(_go, "Story").AddComponent<Torvaria.ExecuteYF>();
            var id = story.gameObject.AddComponent<Torvaria.ArgInt32>();
            // Scenario group 1.
            id.value = 1;
            story.funcs = new[] { new Torvaria.TorvariaFuncData(story) { function = "ShowScenario", args = id } };
            story.gameObject.SetActive(false);
            GameObject cut = Template(_go, "Cutscene");
            var play = cut.AddComponent<Torvaria.ExecuteYF>();
            var then = cut.AddComponent<Torvaria.ArgObjectBooleanSingle>();
            then.targets = new UnityEngine.Object[] { story.gameObject };
            then.check = true;
            // A 5 s delay, the same as durCutScene, so skipping and waiting both show the story.
            then.value = 5f;
            play.funcs = new[] { new Torvaria.TorvariaFuncData(play) { function = "SetActiveDelayed", args = then } };
            cut.AddComponent<Fensanix.UserInputProcessor>();
            var skip = cut.AddComponent<Torvaria.SkipCutScene>();
            skip.durCutScene = 5f;
            skip.setActive = new[] { story.gameObject };
            skip.eventsOnSpawn = new Torvaria.ABaseEventOnSpawn[0];
            foreach (Component none in new Component[] { skip.camAnim, skip.camPathAnimator })   // no camera animation or path in this one
                if (none != null && none.transform.parent == cut.transform) UnityEngine.Object.DestroyImmediate(none.gameObject);
            skip.camAnim = null;
            skip.camPathAnimator = null;
        }

        /// A boss stage's level (stage 1-10, its boss in spawn group 2): the stage's level and its script. When the boss comes,
        /// its intro (SetBossCamDirection: the camera to it, its name, then the fight back), the boss HP bar (DetachHPBar) and an
        /// HP event at half its HP (AddEventOnChangeHP: a message); the stage's time events (StageTimeLimitEventController, on the
        /// stage's time limit): a message when a twentieth of the time has gone.
        static void SetupBossStage(GameObject _go)
        {
            SetupLevel(_go);
            // The level must have a spawn group named "2"; Find gives null otherwise.
            GameObject wave = _go.transform.Find("2").gameObject;
            GameObject rage = StartMsg(_go, "Rage", "오우거 족장이 분노했다!");
            GameObject intro = Template(_go, "BossIntro");
            var exec = intro.AddComponent<Torvaria.ExecuteYF>();
            var cam = intro.AddComponent<Torvaria.ArgObjectStringTransformObject>();
            if (cam.pivot != null) UnityEngine.Object.DestroyImmediate(cam.pivot.gameObject);   // the camera's own pivot (SetPivot)
            cam.targets = new UnityEngine.Object[] { wave };
            cam.text = string.Empty;
            cam.pivot = null;
            cam.secondTargets = new UnityEngine.Object[0];
            var bar = intro.AddComponent<Torvaria.ArgObjectBoolean>();
            bar.targets = new UnityEngine.Object[] { wave };
            bar.check = true;
            var onHalf = intro.AddComponent<Torvaria.TSetActive>();
            onHalf.targets = new UnityEngine.Object[] { rage };
            var hp = intro.AddComponent<Torvaria.ArgObjectEventOnChangeHP>();
            hp.targets = new UnityEngine.Object[] { wave };
            // Fires once the boss falls to half its HP.
            hp.funcData = new[] { new Torvaria.EventOnChangeHP(exec) { hpRate = 0.5f, functions = new Torvaria.ATemplateBaseEvent[] { onHalf } } };
            exec.funcs = new[] {
                new Torvaria.TorvariaFuncData(exec) { function = "SetBossCamDirection", args = cam },
                new Torvaria.TorvariaFuncData(exec) { function = "DetachHPBar", args = bar },
                new Torvaria.TorvariaFuncData(exec) { function = "AddEventOnChangeHP", args = hp } };
            intro.SetActive(false);
            var on = wave.AddComponent<Torvaria.TSetActive>();
            on.targets = new UnityEngine.Object[] { intro };
            var info = wave.GetComponent<Torvaria.SpawnInfo>();
            info.creatureEvent = new Torvaria.SpawnInfo.CreatureEvent { funcOnSpawn = new[] { new Torvaria.SpawnInfo.CreatureEvent.Info { func = on } } };

            GameObject hurry = StartMsg(_go, "Hurry", "서둘러라!");
            var time = _go.AddComponent<Torvaria.StageTimeLimitEventController>();
            // A key of 0.95 with parameter "1" sets Hurry on. 1 - 0.95 = 0.05 is the twentieth of
            // the time.
            time.signalOnEvent = new[] { new Torvaria.AEventController.SignalOnEvent { key = 0.95f, signals = Functions(("SetActive", hurry, "1")) } };
        }

        /// A level's script object that shows a message (SetStartMsg) when it is set active; off until then.
        static GameObject StartMsg(GameObject _level, string _name, string _text)
        {
            GameObject go = Template(_level, _name);
            var exec = go.AddComponent<Torvaria.ExecuteYF>();
            var msg = go.AddComponent<Torvaria.ArgString>();
            msg.text = _text;
            exec.funcs = new[] { new Torvaria.TorvariaFuncData(exec) { function = "SetStartMsg", args = msg } };
            go.SetActive(false);
            return go;
        }

        /// A world boss's level: the stage's level (its boss the first wave) and the score race (ScoreRaceSetup), which starts
        /// when the boss is on the field: its target the boss's spawn point (the boss under it).
        static void SetupBossLevel(GameObject _go)
        {
            SetupLevel(_go);
            // The world boss is the first wave, group "1".
            GameObject wave = _go.transform.Find("1").gameObject;
            foreach (Transform t in wave.transform.Cast<Transform>().ToArray()) UnityEngine.Object.DestroyImmediate(t.gameObject);
            var point = new GameObject("sp0");                              // the boss's one spawn point, a plain object of the level
            point.transform.parent = wave.transform;
            point.transform.localPosition = new Vector3(0f, 0f, 4f);
            GameObject race = Template(_go, "ScoreRace");
            race.SetActive(false);
            race.AddComponent<Torvaria.ScoreRaceSetup>().target = point;
            var on = wave.AddComponent<Torvaria.TSetActive>();
            on.targets = new UnityEngine.Object[] { race };
            on.delay = 1f;                                                  // once the boss has come out of its spawn effect
            var info = wave.GetComponent<Torvaria.SpawnInfo>();
            info.creatureEvent = new Torvaria.SpawnInfo.CreatureEvent { funcOnSpawn = new[] { new Torvaria.SpawnInfo.CreatureEvent.Info { func = on } } };
        }

        /// Maman's level (MamanLevel, as MamanSceneStart makes it): Maman (mamanPath, the character's prefab) under its place,
        /// facing the party, and the world boss's settings (ScoreRaceSetup: the score race on Maman, the one under its place),
        /// off until Maman is ready; the settings before it and the spawner Maman's death empties, plain objects of the level.
        static void SetupMamanLevel(GameObject _go)
        {
            new GameObject("mamanParent").transform.parent = _go.transform;   // Maman's place, a plain object of the level
            var level = _go.AddComponent<Torvaria.MamanLevel>();
            level.mamanPath = "Characters/WorldBoss_Maman/WorldBoss_Maman";
            level.mamanParent.localPosition = new Vector3(0f, 0f, 6f);
            // Turned 180 degrees about y to face -z, where the party starts.
            level.mamanParent.localRotation = Quaternion.Euler(0f, 180f, 0f);
            level.preWorldBossSettings.SetActive(false);
            level.worldBossSettings.SetActive(false);
            level.worldBossSettings.AddComponent<Torvaria.ScoreRaceSetup>().target = level.mamanParent.gameObject;
        }

        /// The boss Maman (Character 3952): the character's prefab (SetupCharacter; no target of its own, its hits are areas
        /// around it) with its controller (MamanController at the world boss stages' boss level: its actions by the MamanAI
        /// table, turning to its target; one madness, the Awakening, once half the fight's time has run).
        static void SetupMaman(GameObject _go)
        {
            SetupCharacter(_go, "WorldBoss_Maman");
            // Every hit is an area around Maman rather than a targeted hit.
            foreach (var hit in _go.GetComponent<Torvaria.AnimEventTrigger>().hitEffects) hit.info.targeting = false;
            _go.AddComponent<Fensanix.Action.ActionAgentContainer>();
            var mc = _go.AddComponent<Torvaria.MamanController>();
            mc.tableID = 3952;
            mc.level = 30;
            mc.angleSpeed = 90f;
            mc.threeStepAnims = new string[0];
            // One madness, at 50 percent HP, using skill 395211.
            mc.madness = new[] { new Torvaria.MamanController.Madness { hpPercentage = 50f, skillTableID = 395211 } };
        }

        /// The Maman scene's entry object as the scene had it (before MamanSceneStart wakes): the party's starting point and the
        /// madness's function target (off until Maman's madness sets it).
        class MamanSceneLayout : MonoBehaviour
        {
            void Awake()
            {
                Child(gameObject, "startPos").transform.localPosition = new Vector3(0f, 0f, -2f);
                Child(gameObject, "madFuncs").SetActive(false);
            }
        }

        static GameObject Template(GameObject _parent, string _name)
        {
            GameObject go = Placeholders.Template(_name);
            go.transform.parent = _parent.transform;
            return go;
        }

        /// The battle test scene's hot keys as the developers set them: 1-3 the selected hero's ultimate and first two active
        /// skills (SkillHotKey), Q and W skills by table id on the player (ManualSkillHotKey: Leon's first active and class skill).
        static void SetupToolBattle()
        {
            var skills = UnityEngine.Object.FindObjectOfType<Test.SkillHotKey>();
            skills.skillSemantics = new[] { "Ultimate", "Skill1", "Skill2" };
            skills.hotKeys = new[] { HotKey(KeyCode.Alpha1, "Ultimate"), HotKey(KeyCode.Alpha2, "Skill1"), HotKey(KeyCode.Alpha3, "Skill2") };
            var manual = UnityEngine.Object.FindObjectOfType<Test.ManualSkillHotKey>();
            manual.playerController = Torvaria.References.Inst.pc;
            // The skill ids are given as strings.
            manual.hotKeys = new[] { HotKey(KeyCode.Q, "10121"), HotKey(KeyCode.W, "10131") };
            // the effect-area drawers (the Scene view's gizmos): the player's hero's last effect, and the selected hero's in green
            UnityEngine.Object.FindObjectOfType<Test.DrawEffectArea>().autoTargetPC = true;
            UnityEngine.Object.FindObjectOfType<Test.AutoDrawEffectArea>().drawColor = Color.green;
        }

        static Test.AHotKeyController.HotKey HotKey(KeyCode _key, string _semantic)
        {
            return new Test.AHotKeyController.HotKey { keycode = _key, semantic = _semantic };
        }

        /// The battle test scene is a copy of stage 1-1's scene, played on its own (no Stage.Begin): the stage it holds, with
        /// the player's first party, set before the level's loader wakes.
        class StageTest : MonoBehaviour
        {
            void Awake()
            {
                Torvaria.References._GamerData.selectStageID = 1;
                Torvaria.References._GamerData.selectPartyID = 1;
            }
        }

        /// The battle test scene's creature counter as the scene held it: the spawners it counts are its children, of the kind
        /// hand-placed in a scene (Spawner: spawn points with a table id each, no stage table; the stage's own waves are SpawnInfo,
        /// which it does not count): one of two goblins (3001) at level 1 beside the stage's first wave, 2 s in. Its serialized
        /// signal lists empty, as the inspector leaves them.
        class CounterSpawner : MonoBehaviour
        {
            void Awake()
            {
                var go = new GameObject("Spawner");
                // Off while its settings go in, so Spawner wakes with them set.
                go.SetActive(false);
                go.transform.parent = transform;
                go.transform.position = new Vector3(3f, 0f, 4f);
                var spawner = go.AddComponent<Torvaria.Spawner>();
                spawner.manualDirection = true;
                spawner.signalOnDestroy = Functions();
                spawner.signalOnTime = Functions();
                spawner.signalOnChangeHP = new Torvaria.ASpawner.SignalOnChangeHP[0];
                spawner.spawnPoints = new[] { new Torvaria.Spawner.SpawnPoint { point = go.transform, tableID = 3001, num = 2, level = 1, delay = 2f,
                    signalOnSpawn = Functions(), signalOnDie = Functions(), killThemAll = new Torvaria.ASpawner[0] } };
                go.SetActive(true);
            }
        }

        /// The battle test scene's action viewer (the actions the hero starts and its death, logged to the console) aimed at
        /// the hero, the hero's action history logger (its inspector list) and the action test's keys: set once the level has
        /// spawned the hero.
        class HeroTools : MonoBehaviour
        {
            /// <summary>
            /// A coroutine that checks every frame, with no time limit, until the player's hero
            /// exists.
            /// </summary>
            IEnumerator Start()
            {
                while (Torvaria.References.Inst.pc.PlayerGameObject == null) yield return null;
                GameObject hero = Torvaria.References.Inst.pc.PlayerGameObject;
                var go = new GameObject("ActionAgentViewer");
                // Off while its settings go in; switched on after.
                go.SetActive(false);                                   // its inspector's settings are in before it wakes
                var viewer = go.AddComponent<Test.ActionAgentViewer>();
                viewer.setting.target = hero;
                viewer.log.action = viewer.log.death = true;
                go.SetActive(true);
                hero.AddComponent<Test.ActionHistoryLogger>();
                // the action test's keys on the player: space its dodge skill, A and S its combo attacks 1 and 2, D its idle clip
                var keys = new GameObject("TestActionSystem");
                // Off while its keys are set.
                keys.SetActive(false);
                var actions = keys.AddComponent<Test.TestActionSystem>();
                actions.pc = Torvaria.References.Inst.pc;
                actions.dodgeKey = KeyCode.Space;
                actions.comboInfos = new[] { new Test.TestActionSystem.SkillInfo { keycode = KeyCode.A, skillIndex = 1 }, new Test.TestActionSystem.SkillInfo { keycode = KeyCode.S, skillIndex = 2 } };
                actions.animController = new[] { new Test.TestActionSystem.AnimControlInfo { keycode = KeyCode.D, anim = "Idle" } };
                keys.SetActive(true);
            }
        }

        /// The arena scene's positions with their test box ticked (the balance simulation), set before the launcher wakes; the
        /// scene is played on its own as in the editor, with no player's data (the launcher's test for the simulation).
        class ArenaTest : MonoBehaviour
        {
            void Awake()
            {
                GetComponent<ArenaPositions>().test = true;
                // Nulling the player's data makes the launcher take the simulation path.
                Torvaria.References._GamerData = null;
            }
        }

        /// The arena simulator as the developers set it in its prefab: the heroes and guardians of one class (physical tankers)
        /// at grade 1, level 10 (rarity 1), one fight with each other of the class, one CSV per tested character in the save folder.
        static void SetupArenaSimul(Torvaria.ArenaSimulator _simul)
        {
            // Every class but the physical tanker is ignored.
            _simul.simulationInfo = new Torvaria.ArenaSimulator.SimulationInfo
            {
                grade = 1, rarityType = 0, battleCount = 1, speed = 2f, resultCSV = Application.persistentDataPath, skipExistingFile = true,
                ignoreClasses = new[] { Torvaria.ClassType.MagicTanker, Torvaria.ClassType.PhyiscalShortDealer, Torvaria.ClassType.PhyiscalLongDealer, Torvaria.ClassType.MagicDealer, Torvaria.ClassType.Supporter },
                rarityInfos = new[] { new Torvaria.ArenaSimulator.SimulationInfo.RarityInfo { rarityID = 1, level = 10 }, new Torvaria.ArenaSimulator.SimulationInfo.RarityInfo { rarityID = 2, level = 20 } },
            };
        }

        /// The previews as the test scene set them: the scenario group shown (its next group follows) and the loading image tried.
        static void SetupToolPreview()
        {
            UnityEngine.Object.FindObjectOfType<Torvaria.TestScenarioScene>().groupID = 1;
            var loading = UnityEngine.Object.FindObjectOfType<Torvaria.TestLoadingCanvas>();
            loading.testPrefab = Child(loading.gameObject, "LoadingImageTest");
        }

        /// The device test scene as the developers set it: its camera; a card turned by the tilt up to 30 degrees
        /// either way; the moon's gravity, and the start function that lets a ball drop (a scene without ground: it falls freely);
        /// two objects shown one and two seconds in, and a marker kept over a point of the world; a walker on a flat ground.
        static void SetupToolDevice()
        {
            SceneTable.CreateRoot("Main Camera", typeof(Camera), typeof(DeviceCamera)).tag = "MainCamera";
            var gyro = UnityEngine.Object.FindObjectOfType<GyroTest>();
            gyro.target = Child(gyro.gameObject, "Card").transform;
            gyro.speed = 20f;
            gyro.limitEulerY = 30f;
            var gravity = UnityEngine.Object.FindObjectOfType<Test.SetGravity>();
            // Moon gravity, 1.62 down.
            gravity.gravity = new Vector3(0f, -1.62f, 0f);
            GameObject ball = Child(gravity.gameObject, "Ball");
            ball.transform.position = new Vector3(0f, 10f, 0f);
            ball.AddComponent<Rigidbody>();
            ball.SetActive(false);
            gravity.functionsOnStart = Functions(("SetActive", ball, "1"));
            Physics.simulateGravity = true;
            var bob = UnityEngine.Object.FindObjectOfType<TestWithBob>();
            bob.delay = 1f;
            (bob.target = Child(bob.gameObject, "Bob").transform).gameObject.SetActive(false);
            (bob.target2 = Child(bob.gameObject, "Bob2").transform).gameObject.SetActive(false);
            bob.target2D = Child(bob.gameObject, "Marker").transform;
            bob.test3DPos = new Vector3(2f, 1f, 0f);
            var walk = UnityEngine.Object.FindObjectOfType<Torvaria.SimpleController>();
            walk.GetComponent<Fensanix.UserInputProcessor>().listeners = new Fensanix.UserInputProcessor.MonoBehaviourListener[0];   // it listens by AddListener
            GameObject ground = Child(walk.gameObject, "Ground");
            ground.layer = LayerMask.NameToLayer(Torvaria.Define.LayerName.Terrain);
            // A flat box 20 by 20 with no height, on the Terrain layer.
            ground.AddComponent<BoxCollider>().size = new Vector3(20f, 0f, 20f);
            walk.target = Child(walk.gameObject, "Walker").transform;
            walk.target.position = new Vector3(0f, 0f, -3f);
            walk.target.gameObject.AddComponent<NavMeshAgent>();
        }

        /// The device test scene's camera, 10 m back and 1 m up, looking ahead (placed as the scene starts: a place given while
        /// the scene is built is back at zero when it wakes).
        class DeviceCamera : MonoBehaviour
        {
            void Start() { transform.position = new Vector3(0f, 1f, -10f); }
        }

        /// The card scene as the developers set it: four cards a quarter turn apart (Leon, Kaia, Mireu, and one to come), turned
        /// by a drag (half a degree a pixel) that settles on the nearest card; a valid card shows the kick button.
        static void SetupToolCard()
        {
            var cards = UnityEngine.Object.FindObjectOfType<Test.TestCardRotation2>();
            cards.characterTableIDs = new[] { 101, 102, 103, 0 };
            // Cards a quarter turn (90 degrees) apart.
            cards.boundaryAngle = 90f;
            cards.rotationSpeed = 0.5f;
            cards.minForce = 0.5f;
            cards.checkStopForce = 1f;
            cards.stop = 0.5f;
            cards.rotationPivot = Child(cards.gameObject, "Pivot").transform;
            cards.sysMsgUI = Torvaria.References.Inst.sysMsgUI;
            GameObject kick = Child(cards.gameObject, "KickButton");
            cards.functionsOnSelectCard = Functions();
            cards.functionsOnSelectValidCard = Functions(("SetActive", kick, "1"));
            cards.functionsOnSelectInvalidCard = Functions(("SetActive", kick, "0"));
        }

        /// A scene's function list (FCHelperEX): each (function of FunctionCollection, the object, its parameter).
        static Torvaria.FCHelperEX Functions(params (string function, GameObject go, string param)[] _calls)
        {
            // Each call becomes one HelperEX holding the object in param1 and the parameter in
            // param2.
            return new Torvaria.FCHelperEX { functions = _calls.Select(c => new Torvaria.FCHelperEX.HelperEX { function = c.function, param1 = new UnityEngine.Object[] { c.go }, param2 = c.param }).ToArray() };
        }

        /// <summary>
        /// A bare new object under _parent, not made through Placeholders.
        /// </summary>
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
            // GameDataRepository sits on the same root as the string table.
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
            if (Torvaria.LobbySceneLauncher.CustomLobby) return;   // the tutorial's own lobby loads none of these screens
            var logic = FindObjectOfType<Torvaria.LobbySceneLogic>();
            // windows the prefabs held hidden: shown (and on the top menu's back list) only when the game opens them
            logic.topMenuUpperObject.AllHideUI();
            Scenes.SetupShop(logic.shopUpperObject);
            logic.attendUI.mAttendSlot = Scenes.Cell<Torvaria.AttendRewardSlot>("AttendRewardSlot");   // a day's cell
        }
    }

    /// The lobby screens' lists and parts, set once the scene has loaded (its screens are made and hold their references).
    public class LobbyCells : MonoBehaviour
    {
        /// <summary>
        /// Runs once the level has loaded, after the screens are made and hold their references.
        /// </summary>
        void OnLevelWasLoaded(int _level)
        {
            if (Torvaria.LobbySceneLauncher.CustomLobby) return;   // the tutorial's own lobby loads none of these screens
            var logic = FindObjectOfType<Torvaria.LobbySceneLogic>();
            Scenes.SetupCells(logic.achievementUpperObject, logic.contentUpperObject);
        }
    }
}
