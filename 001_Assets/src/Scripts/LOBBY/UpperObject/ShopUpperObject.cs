/*
 * Creates the lobby shop panels from prefabs under this object when LoadUI is called, storing each
 * instance in its public field. Other lobby code reaches the shop panels through these fields, for
 * example the top menu opening the main or crystal shop.
 */
using UnityEngine;
using Torvaria;

namespace Torvaria {
public class ShopUpperObject : MonoBehaviour {

    public ShopMainUI mShopMainUI;
    public ShopSevantCard mShopServantCard;
    public GuildShopUI mPointShopUI;
    public SpecialEvent mSpecialEvent;
    public ShopItemSellUI mShopItemSellUI; //아이템 판매
    public ShopEffectUI mShopEffectUI; //상점 이펙트    
    public ShopCrystalUI mShopCrystalUI;    //크리스탈 상점
    public ShopEvent mShopEventEffect; //이벤트 겔럭시 이펙트
    public ShopSoulStoneUI mShopSoulStoneUI;

    public void LoadUI()
    {
        // Each call fills the field passed by ref; the final argument is true only for the effect
        // panel and false for every other panel.
        LobbySceneLogic.LoadUI(ref this.mShopEffectUI, "UIPrefabs/Shop/00_ShopEffect", this.transform, true);
        LobbySceneLogic.LoadUI(ref this.mShopMainUI, "UIPrefabs/Shop/01_ShopMain", this.transform, false);
        LobbySceneLogic.LoadUI<ShopSevantCard>(ref this.mShopServantCard, "UIPrefabs/Shop/02_SavantCard", this.transform, false);
        LobbySceneLogic.LoadUI<GuildShopUI>(ref this.mPointShopUI, "UIPrefabs/Shop/03_Shop", this.transform, false);
        LobbySceneLogic.LoadUI<SpecialEvent>(ref this.mSpecialEvent, "UIPrefabs/Shop/04_ShopSpecial", this.transform, false);
        LobbySceneLogic.LoadUI<ShopItemSellUI>(ref this.mShopItemSellUI, "UIPrefabs/Shop/05_ShopItemSell", this.transform, false);
        LobbySceneLogic.LoadUI<ShopCrystalUI>(ref this.mShopCrystalUI, "UIPrefabs/Shop/06_CrystalShop", this.transform, false);
        LobbySceneLogic.LoadUI(ref this.mShopSoulStoneUI, "UIPrefabs/Shop/08_ShopSoulStone", this.transform, false);
    }
	// Use this for initialization
	void Awake () {
	
	}
	

	
}

}
