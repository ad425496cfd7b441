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
            ("Management/App", new[] { typeof(Torvaria.App), typeof(Fensanix.MonoBehaviourFunctions) }),
            ("Management/References", new[] { typeof(Torvaria.References), typeof(Torvaria.ReferencesSound) }),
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
            logic.gameObject.AddComponent<GearLayout>();
        }

        /// The older lobby windows beside LobbySceneLogic (LobbyUITriggerManager requires it and finds them on its object), each
        /// with its own window and tabs, and the buttons that trigger them (LobbyUIEventTrigger, with a tab parameter). Added once
        /// the scene has woken, so that LobbySceneLogic's own references are the scene's.
        static void SetupTriggerWindows(GameObject _go)
        {
            _go.AddComponent<Torvaria.LobbyUITriggerManager>();
            foreach (Type type in new[] { typeof(Torvaria.CharacterStatusUI), typeof(Torvaria.LeaderListUI), typeof(Torvaria.EquipmentUI),
                typeof(Torvaria.StorageUI), typeof(Torvaria.SkillUI), typeof(Torvaria.ItemInfoUI) })
            {
                var ui = (Torvaria.BaseSceneUI)_go.AddComponent(type);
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
