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
                R("LobbyPrefabs", typeof(LobbyPrefabs)),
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

        /// After the first scene's Start: the downloader's DownLoad, as the scene called it.
        public static void AfterFirstFrame()
        {
            var dl = UnityEngine.Object.FindObjectOfType<Torvaria.ResourcesDownloader>();
            if (dl != null) dl.DownLoad();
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
