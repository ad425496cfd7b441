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
            SetupGuardians(logic);
        }

        /// The guardian hub (LobbySceneLogic.servantUpperObject) with what its prefab held by hand: nine tabs, two list tabs,
        /// four sort labels, the stat rows, grade stars, potion, skill and seal slots, the evolution and collection rows.
        static void SetupGuardians(Torvaria.LobbySceneLogic _logic)
        {
            _logic.servantUpperObject = Placed(_logic, "servantUpperObject").AddComponent<Torvaria.ServantUpperObject>();
            var ui = _logic.servantUpperObject.mGuardianSelectUI = Placed(_logic.servantUpperObject, "mGuardianSelectUI").AddComponent<Torvaria.GuardianSelectUI>();
            ui.mTabs = Slots<UITabSlot>(ui, "mTabs", 9);
            ui.mGuardianTabs = Slots<UITabSlot>(ui, "mGuardianTabs", 2);
            ui.mSortLabels = Slots<UILabel>(ui, "mSortLabels", 4);
            ui.mGuardianGrid = Part<UIReuseGrid>(ui, "mGuardianGrid");
            var info = ui.mGuardianInfoUI = Part<Torvaria.GuardianInfoUI>(ui, "mGuardianInfoUI");
            var status = info.mGuardianStatusUI = Part<Torvaria.GuardianStatusUI>(info, "mGuardianStatusUI");
            StatRows(status.mStatus = Part<Torvaria.ItemStatUI>(status, "mStatus"));
            info.mStarGrid = Stars(info, "mStarGrid");
            info.mSkills = Slots<Torvaria.SkillIconSlot>(info, "mSkills", 4);
            var level = info.mGuardianLevelUpUI = Part<Torvaria.GuardianLevelUpUI>(info, "mGuardianLevelUpUI");
            level.mPotions = Slots<Torvaria.PotionSlot>(level, "mPotions", 2);
            var skills = ui.mGuardianSkillUI = Part<Torvaria.GuardianSkillUI>(ui, "mGuardianSkillUI");
            skills.mSkills = Slots<Torvaria.SkillSlot>(skills, "mSkills", 5);
            var gear = ui.mGuardianPromotionGearUI = Part<Torvaria.GuardianPromotionGearUI>(ui, "mGuardianPromotionGearUI");
            gear.mEquips = Slots<Torvaria.GuardianItemSlot>(gear, "mEquips", 6);
            foreach (var slot in gear.mEquips) slot.mMaterialSlot = MaterialSlot(slot);
            // the evolution path: a row per rarity (its six seals)
            var evolution = gear.mGuardianEvolutionInfoUI = Part<Torvaria.GuardianEvolutionInfoUI>(gear, "mGuardianEvolutionInfoUI");
            var row = Part<Torvaria.EvolutionSlot>(evolution, "mEvolutionSlot");
            row.mSlots = Slots<Torvaria.ShopItemSlot>(row, "mSlots", 6);
            foreach (var slot in row.mSlots) slot.mMaterialSlot = MaterialSlot(slot);
            evolution.mEvolutionSlot = row.gameObject;
            row.gameObject.SetActive(false);
            var seal = gear.mSealInfoUI = Part<Torvaria.SealInfoUI>(gear, "mSealInfoUI");
            seal.mItem = Part<Torvaria.ShopItemSlot>(seal, "mItem");
            seal.mItem.mMaterialSlot = MaterialSlot(seal.mItem);
            var tree = seal.mSealCombineTreeUI = Part<Torvaria.SealCombineTreeUI>(seal, "mSealCombineTreeUI");
            tree.mSeals = Slots<Torvaria.ShopItemSlot>(tree, "mSeals", 4);
            foreach (var slot in tree.mSeals) slot.mMaterialSlot = MaterialSlot(slot);
            // the collection buffs: a row per collection, its five members and three buffs
            var collection = ui.mGuardianCollectionBuffUI = Part<Torvaria.GuardianCollectionBuffUI>(ui, "mGuardianCollectionBuffUI");
            collection.mSlotGrid = Part<UIReuseGrid>(collection, "mSlotGrid");
            var cell = Part<Torvaria.CollectionBuffSlot>(collection.mSlotGrid, "m_CellPrefab");
            cell.mGuardians = Slots<Torvaria.GuardianListSlot>(cell, "mGuardians", 5);
            cell.mBuffSlots = Slots<Torvaria.BuffSlot>(cell, "mBuffSlots", 3);
            collection.mSlotGrid.m_CellPrefab = cell.gameObject;
            // the model view (a guardian turned with left and right), nothing in the code opens it: it stays in the scene,
            // switched off (on, it trades the main camera for the model camera)
            var model = Part<Torvaria.GuardianShowModelUI>(_logic.servantUpperObject, "mGuardianShowModelUI");
            model.mStarGrid = Stars(model, "mStarGrid");
            model.enabled = false;
        }

        /// A stat list's rows (root, value and plus labels) that its prefab wired to each Info.
        static void StatRows(Torvaria.ItemStatUI _ui)
        {
            foreach (var row in _ui.elements)
            {
                row.root = Placed(_ui, row.type.ToString());
                row.stat = Part<UILabel>(row.root.transform, "stat");
                row.plus = Part<UILabel>(row.root.transform, "plus");
            }
        }

        /// A grid of six stars (one shown per grade).
        static GameObject Stars(Component _owner, string _name)
        {
            GameObject grid = Placed(_owner, _name);
            Slots<UISprite>(grid.transform, "star", 6);
            return grid;
        }

        /// A seal's icon with its six stars.
        static Torvaria.EvolutionMaterialSlot MaterialSlot(Component _owner)
        {
            var slot = Part<Torvaria.EvolutionMaterialSlot>(_owner, "mMaterialSlot");
            slot.mStars = Slots<UISprite>(slot, "mStars", 6).Select(x => x.gameObject).ToArray();
            return slot;
        }

        static T Part<T>(Component _owner, string _name) where T : Component { return Placed(_owner, _name).AddComponent<T>(); }

        /// N placeholder children of the owner named NAME_i, each carrying T (its references filled as a prefab's would be).
        static T[] Slots<T>(Component _owner, string _name, int _n) where T : Component
        {
            return Enumerable.Range(0, _n).Select(i => Placed(_owner, _name + "_" + i).AddComponent<T>()).ToArray();
        }

        /// A placeholder child of the owner in the scene (its components' references filled as a prefab's would be).
        static GameObject Placed(Component _owner, string _name)
        {
            GameObject go = UnityEngine.Object.Instantiate(Placeholders.Template(_name));
            go.name = _name;
            go.transform.parent = _owner.transform;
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
