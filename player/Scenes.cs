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
            // 전투 씬 (스테이지 테이블의 SceneFile): 레벨 로더가 시작 객체를 붙이고 스테이지의 레벨 프리팹(Level_Prefab)을 만든다
            ("Stage_01_01", new[] {
                R("SceneEnvLoader", typeof(Torvaria.SceneEnvLoader)),
                R("InGameUILayout", typeof(InGameUILayout)),
            }),
            ("Stage_01_02", new[] {
                R("SceneEnvLoader", typeof(Torvaria.SceneEnvLoader)),
                R("InGameUILayout", typeof(InGameUILayout)),
            }),
        };

        /// Prefabs loaded from Resources whose components the code uses.
        static readonly (string path, Type[] components)[] prefabs =
        {
            ("Management/App", new[] { typeof(Torvaria.App), typeof(Fensanix.MonoBehaviourFunctions), typeof(Torvaria.InfoAgent), typeof(Torvaria.GameOverProcessor), typeof(Torvaria.TorvariaIdentifier), typeof(Extension.NCustomFunctions), typeof(Torvaria.ReferencesSound) }),
        };

        public static void Register()
        {
            foreach (var (path, comps) in prefabs)
                Resources.RegisterPrefab(path, comps);
            // the App, its identifier with allies on the layer Player, enemies on Enemy
            Resources.RegisterPrefab("Management/App", go =>
            {
                foreach (Type t in prefabs[0].components) go.AddComponent(t);
                var id = go.GetComponent<Torvaria.TorvariaIdentifier>();
                id.allyLayerMask = 1 << LayerMask.NameToLayer(Torvaria.Define.LayerName.Player);
                id.enemyLayerMask = 1 << LayerMask.NameToLayer(Torvaria.Define.LayerName.Enemy);
            });
            Resources.RegisterPrefab("Management/StringTable", go => SetupStringTable(go));
            Resources.RegisterPrefab("Management/References", go => SetupReferences(go));
            // the characters (Character table: reference_path/prefab_name): a model with its setup, navigation and collider
            foreach (string name in new[] { "Hero_Leon", "Hero_Kaia", "Hero_Mireu", "Hero_Seren", "Guardian_IronGolem", "Guardian_RuneWarden",
                "Guardian_BladeWolf", "Guardian_StormArcher", "Guardian_FlameWitch", "Guardian_MoonPriest", "Mob_Goblin", "Mob_OrcArcher",
                "Mob_DarkShaman", "Boss_OgreChief" })
                Resources.RegisterPrefab("Characters/" + name + "/" + name, typeof(Torvaria.ObjectSetup), typeof(NavMeshAgent), typeof(CapsuleCollider));
            foreach (int stage in new[] { 1, 2 })
                Resources.RegisterPrefab("Level_Stage_01_0" + stage, go => SetupLevel(go, stage));

            foreach (var (scene, roots) in table)
                SceneTable.Register(scene, () =>
                {
                    if (scene == First) SetupStringTable(SceneTable.CreateRoot("StringTable"));
                    if (scene.StartsWith("Stage_")) SetupWorld();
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
            // the in-game UI's buff icons (BuffIconSorter)
            Placeholders.Template("buffIcons").transform.parent = refs.prefab2D.transform;
            refs.prefab2D.transform.Find("buffIcons").gameObject.AddComponent<Torvaria.BuffIconSorter>();
            // the story dialogue plays its voice lines through an AudioSource on its object
            refs.scenarioSceneSystem.gameObject.AddComponent<AudioSource>();
        }

        /// A battle scene: its main camera (first, as the level's loader looks for it).
        static void SetupWorld()
        {
            SceneTable.CreateRoot("Main Camera", typeof(Camera)).tag = "MainCamera";
        }

        /// Wakes after the level's loader (whose launcher makes the in-game UI) and lays that UI out as its prefab had it.
        class InGameUILayout : MonoBehaviour
        {
            void Awake() { AfterWorldRoots(); }
        }

        /// The in-game UI (that the launcher has made from the References prefab) as the prefab had it: the result screens
        /// beside the battle UI (the game over hides the battle UI, then shows its screen), hidden until the game ends, with
        /// their stars, item icon and party slots; the References' story dialogue; the portrait bar's guardian slots.
        static void AfterWorldRoots()
        {
            var r2d = Torvaria.References2D.Inst;
            var ui = r2d.refInGameUI;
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
            itemIcon.AddComponent<Torvaria.ItemAnimtion>();
            clear.mNormalStageEndUI.mItemIcons = itemIcon;
            // the party's slots on the result (a slot a party member)
            var partySlots = new Torvaria.ServantSlotUI[Torvaria.ContentsInfoTableKey.slot_id_type_count];
            GameObject slotHolder = clear.mNormalStageEndUI.transform.Find("mGuardianSlots").gameObject;
            for (int i = 0; i < partySlots.Length; i++)
            {
                GameObject slot = Placeholders.Template("slot" + (i + 1));
                slot.AddComponent<Torvaria.ServantSlotUI>().ExpBar.name = "100";     // an EXP bar's object is named after its full width
                partySlots[i] = ((GameObject)UnityEngine.Object.Instantiate(slot, slotHolder.transform)).GetComponent<Torvaria.ServantSlotUI>();
            }
            clear.mNormalStageEndUI.mGuardianSlots = partySlots;
            // its story dialogue is the References' one (not a second one)
            if (ui.scenarioSceneSystem != Torvaria.References.Inst.scenarioSceneSystem)
            {
                UnityEngine.Object.DestroyImmediate(ui.scenarioSceneSystem.gameObject);
                ui.scenarioSceneSystem = Torvaria.References.Inst.scenarioSceneSystem;
            }
            // the portrait bar: one of each for the guardians' slots
            var si = ui.summonerinfo;
            foreach (var f in si.GetType().GetFields())
            {
                var have = (Array)f.GetValue(si);
                Type et = f.FieldType.GetElementType();
                var slots = Array.CreateInstance(et, Torvaria.Define.Value.SummonCreatureCount);
                for (int i = 0; i < slots.Length; i++)
                {
                    object e = i < have.Length ? have.GetValue(i) : null;
                    if (e == null)
                    {
                        var go = new GameObject(f.Name + i);
                        go.transform.parent = ui.transform;
                        e = et == typeof(GameObject) ? (object)go : go.AddComponent(et);
                    }
                    slots.SetValue(e, i);
                }
                f.SetValue(si, slots);
            }
        }

        /// A stage's level prefab: the environment (the party's starting point), the spawn groups "1" and "2" of the stage's
        /// spawn table (a spawn point each row; group 2 comes when group 1 has all died), and the game clear when group 2 has.
        static void SetupLevel(GameObject _go, int _stage)
        {
            _go.AddComponent<Torvaria.SceneEnvInfo>();
            GameObject clear = Template(_go, "GameClear");
            var exec = clear.AddComponent<Torvaria.ExecuteYF>();
            var arg = clear.AddComponent<Torvaria.ArgObject>();
            arg.targets = new UnityEngine.Object[0];
            exec.funcs = new[] { new Torvaria.TorvariaFuncData(exec) { function = "GameClear", args = arg } };
            clear.SetActive(false);

            GameObject next = clear;
            for (int group = 2; group >= 1; group--)
            {
                GameObject g = Template(_go, group.ToString());
                var info = g.AddComponent<Torvaria.SpawnInfo>();
                info.customSpawnEffect = null;          // the common spawn effect; the group's children are its spawn points only
                foreach (Transform t in g.transform.Cast<Transform>().ToArray()) UnityEngine.Object.DestroyImmediate(t.gameObject);
                for (int i = 0; i < 3; i++) Template(g, "sp" + i).transform.localPosition = new Vector3(i * 2f - 2f, 0f, 3f + group);
                info.stageID = _stage;
                info.groupID = group.ToString();
                var then = g.AddComponent<Torvaria.TSetActive>();
                then.targets = new UnityEngine.Object[] { next };
                info.funcOnAllDied = new Torvaria.ATemplateBaseEvent[] { then };
                if (group > 1) g.SetActive(false);
                next = g;
            }
        }

        static GameObject Template(GameObject _parent, string _name)
        {
            GameObject go = Placeholders.Template(_name);
            go.transform.parent = _parent.transform;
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

        /// After the first scene's Start: the downloader's DownLoad, as the scene called it.
        public static void AfterFirstFrame()
        {
            var dl = UnityEngine.Object.FindObjectOfType<Torvaria.ResourcesDownloader>();
            if (dl != null) dl.DownLoad();
        }
    }
}
