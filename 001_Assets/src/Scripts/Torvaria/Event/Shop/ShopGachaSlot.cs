/*
 * Drives one shop tile for a gacha purchase, chosen by slot index 1 to 4: gold one, gold ten,
 * crystal one and crystal ten, as in eGachaType. AddData sets the title, icons and index. While
 * the tile is enabled, onGachaEvent is subscribed to ShopGachaUI.GachaEvent and refreshes the
 * price, free-count and countdown labels from the cost table and the passed times and counts. A
 * click checks currency, asks for confirmation, then sets the gacha UI's buyCount and sends the
 * request; a free single draw skips both the check and the dialog.
 */
using UnityEngine;
using Fensanix; using static Fensanix.Util;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class ShopGachaSlot : MonoBehaviour {
		#region public member variable
		public enum eGachaType {
			eGacha_Gold_One = 1,
			eGacha_Gold_Ten = 2,
			eGacha_Crystal_One = 3,
			eGacha_Crystal_Ten = 4,
            eGacha_Ticket_One  = 5,
		}
		public enum GachCountType {
			One = 0,
			Ten = 1,
		}
		#endregion
		
		#region private member variable
		private int _ItemID = -1;
		private int _SlotIndex = -1;

		private readonly string strCrystalImgName = "IconCryolite";
		private readonly string strGoldImgName = "IconGold";

		private readonly string strCrystalBGImgName = "btn_orange";
		private readonly string strGoldBGImgName = "btn_blue";

		/// <summary>
		/// Per-draw prices, overwritten from the cost table on every onGachaEvent; ten-draw costs
		/// are these times 10.
		/// </summary>
		private int oneGoldChance = 10000;
		private int oneCrystalChance = 288;
		
		/// <summary>
		/// Set by onGachaEvent when a free draw is available; ClickUIOne then buys with no check or
		/// dialog, and BuyOne clears both flags.
		/// </summary>
		private bool IsFreeGold = false;
		private bool IsFreeCash = false; 
		#endregion

		#region public member Control
		public UILabel _ItemPriceOne;
		public UILabel _FreeLabel;
		public UILabel _FreeTime;
		
		public UISprite _ItemBuyTypeOne;
		public UITexture _ItemBuyImgGold;
		public UITexture _ItemBuyImgCrystal;
		public UISprite _ItemTypeBG;

		public UILabel _Title;
		public UILabel _TenBuyDescLabel;
		public UILabel _BonusCount;
		
		public GameObject _EffectBack;
		public GameObject _EffectTrans;

		public GameObject _TimeBack;

		private GameObject goEffect = null;
		/// <summary>
		/// Marks that Start has subscribed, so OnEnable, which Unity runs before Start on first
		/// activation, does not subscribe too.
		/// </summary>
		private bool _Started = false;
		#endregion

		// Use this for initialization
		void Start () {
			_Started = true;
			ShopGachaUI s = LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.mShopGachaUI;
			if(s == null)
			{
				return;
			}
			s.GachaEvent += onGachaEvent;
			s.InvokeGaChaEvent();
			SetLabel();
		}

		private void SetLabel()
		{
		}

		void OnEnable()
		{
			if(!_Started)
			{
				return;
			}
			ShopGachaUI s = LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.mShopGachaUI;
			if(s == null)
			{
				return;
			}
			// Removing before adding keeps a single subscription even if OnEnable runs twice
			// without OnDisable.
			s.GachaEvent -= onGachaEvent;
			s.GachaEvent += onGachaEvent;
			s.InvokeGaChaEvent();
		}

		void OnDisable()
		{
			ShopGachaUI s = LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.mShopGachaUI;
			if(s == null)
			{
				return;
			}
			s.GachaEvent -= onGachaEvent;
			_FreeLabel.text = string.Empty;
			_ItemPriceOne.text = string.Empty;
		}

		public void onGachaEvent(int nGoldTime, int nGoldCount, int nCrystalTime, int nCrystalCount)
		{
			oneCrystalChance = GameDataRepository.Inst.GetCostTableData( CostTable.ID.random_cash_1 ).GetValueInt( CostTableKey.cash ) ;
			oneGoldChance = GameDataRepository.Inst.GetCostTableData( CostTable.ID.random_gold_1 ).GetValueInt( CostTableKey.gold ) ;
			int nFreeMaxGoldCount = ( int ) GameDataRepository.Inst.GetCostTableData( CostTable.ID.random_gold_free_max ).GetValueSingle( CostTableKey.value ) ;

			if(_SlotIndex == 1)
			{ // gold one
				// Once the gold rest time has passed, the free count is treated as the cost
				// table's maximum.
				if( References._GamerData.shopGoldRestTime <= References._GamerData.nowTime )
				{
					nGoldCount = nFreeMaxGoldCount ;

				}
				// When counts remain and the timer is at or below zero the draw is free; with no
				// count left the price shows; otherwise the countdown and price show.
				if(nGoldCount == 0 || nGoldTime <= 0)
				{
					// 무료 횟수가 수량은 남았지만 시간이 도래한 경우
					if(nGoldCount != 0)
					{
						_ItemPriceOne.text = StringTable.Get("$$FreeText");
						IsFreeGold = true;
					}
					else
					{
						// nGoldCount == 0 <== 무료 횟수 소진. 
						_ItemPriceOne.text = oneGoldChance.ToString("#,##0");
						IsFreeGold = false;
					}
					_FreeLabel.text = StringTable.Get("$$FreeCount") + " : " + nGoldCount.ToString() + "/" + nFreeMaxGoldCount.ToString() ;
					_FreeTime.text = string.Empty;
				}
				else
				{
					// Splits seconds with no zero padding: 3725 gives hour 1, minute1 2, minute2
					// 5, displayed as 1:2:5.
					int hour = nGoldTime / (60 * 60);
					int minute1 = (nGoldTime - hour * (60 * 60)) / 60;
					int minute2 = (nGoldTime - hour * (60 * 60)) - minute1 * 60;
					
					_FreeLabel.text = StringTable.Get("$$FreeCount") + " : " + nGoldCount.ToString() + "/" + nFreeMaxGoldCount.ToString() ;
					_FreeTime.text = StringTable.Get("$$RemainTime") + " : " +
						hour.ToString() + ":" + minute1.ToString() + ":" + minute2.ToString() ;
					_ItemPriceOne.text = oneGoldChance.ToString("#,##0");
				}
			}
			else if(_SlotIndex == 3)
			{ // cash one
				// The crystal single is free while a count remains or the timer is negative; a
				// timer of exactly 0 with no count takes the countdown branch and shows 0:0:0.
				if(nCrystalCount > 0 || nCrystalTime < 0)
				{
					_ItemPriceOne.text = StringTable.Get("$$FreeText");
					_FreeLabel.text = StringTable.Get("$$FreeCount") + " : 1/1 " ;
					_FreeTime.text = string.Empty;
					IsFreeCash = true;		
				}
				else
				{
					int hour = nCrystalTime / (60 * 60);
					int minute1 = (nCrystalTime - hour * (60 * 60)) / 60;
					int minute2 = (nCrystalTime - hour * (60 * 60)) - minute1 * 60;
					
					_FreeLabel.text = StringTable.Get("$$FreeCount") + " : 0/1 " ;
					_FreeTime.text = StringTable.Get("$$RemainTime") + " : " +
						hour.ToString() + ":" + minute1.ToString() + ":" + minute2.ToString() ;
					_ItemPriceOne.text = oneCrystalChance.ToString("#,##0");
				}
			}
			else if(_SlotIndex == 2)
			{ // gold ten
				// With the "#,##0" format a per-draw 10000 shows as 100,000.
				int TenCount = oneGoldChance * 10;
				_ItemPriceOne.text = TenCount.ToString("#,##0");
				_FreeLabel.text = string.Empty;
				_FreeTime.text = string.Empty;
			}
			else if(_SlotIndex == 4)
			{ // cash ten	
				int TenCount = oneCrystalChance * 10;
				_ItemPriceOne.text = TenCount.ToString("#,##0");
				_FreeLabel.text = string.Empty;
				_FreeTime.text = string.Empty;
			}
		}
		
		
		
		/// <summary>
		/// 10 or more shows the soulstone text; below that it shows draws left out of 11, e.g. 3
		/// gives 8/11.
		/// </summary>
		public void UpdateBonusCount(int _bonusCount)
		{
			if(_bonusCount >= 10)
			{
				_BonusCount.text = StringTable.Get("$$SoulstoneGet");
			}
			else
			{
				_BonusCount.text = (11 - _bonusCount) + "/11";
			}
		}
		
		
		/// <summary>
		/// Crystal slots also spawn the back effect on the UIFX layer, and goEffect prevents a
		/// second copy on later calls. _ItemID and _SlotIndex are set last; until then clicks stop
		/// at the -1 check.
		/// </summary>
		public void AddData(int ItemID, int SlotIndex, bool bSold, int _bonusCount)
		{
			_ItemBuyImgGold.gameObject.SetActive(false);
			_ItemBuyImgCrystal.gameObject.SetActive(false);
				
			_BonusCount.text = string.Empty;
			if(SlotIndex == 1 || SlotIndex == 2)
			{
				if(SlotIndex == 1)
				{
					_Title.text = StringTable.Get("$$GoldGachaOneLabel");
					_TenBuyDescLabel.text = string.Empty;
					_TimeBack.SetActive(true);
					
				}
				else if(SlotIndex == 2)
				{
					_Title.text = StringTable.Get("$$GoldGachaTenLabel");
					_TenBuyDescLabel.text = StringTable.Get("GachaDescGold");
					_TimeBack.SetActive(false);
					
				}
				_ItemBuyTypeOne.spriteName = strGoldImgName;
				_ItemBuyImgCrystal.gameObject.SetActive(true);
			}
			else
			{
				if(SlotIndex == 3)
				{
					_Title.text = StringTable.Get("$$CrystalGachaOneLabel");
					_TenBuyDescLabel.text = string.Empty;
					UpdateBonusCount(_bonusCount);
					
					_TimeBack.SetActive(true);
				}
				else if(SlotIndex == 4)
				{
					_Title.text = StringTable.Get("$$CrystalGachaTenLabel");
					_TenBuyDescLabel.text = StringTable.Get("GachaDesc10");
					
					_TimeBack.SetActive(false);
				}
				_ItemBuyTypeOne.spriteName = strCrystalImgName;
				_ItemBuyImgGold.gameObject.SetActive(true);

				if(goEffect == null)
				{
					goEffect = Util.InstantiatePrefab(_EffectBack, _EffectTrans.transform);
					References.ChangeLayersRecursively(goEffect.transform,"UIFX");
				}
			}
			
			_ItemID = ItemID;
			_SlotIndex = SlotIndex;
		}
		
		
		/// <summary>
		/// Slots 1 and 3 are single draws; any other index goes to ClickUITen.
		/// </summary>
		public void ClickUI()
		{
			if(_SlotIndex == 1 || _SlotIndex == 3 )
			{
				ClickUIOne();
			}
			else
			{
				ClickUITen();
			}
		}
		
		/// <summary>
		/// Paid draws need enough currency and then a confirmation; free draws call BuyOne at once
		/// and return.
		/// </summary>
		public void ClickUIOne()
		{
			Debug.Log("Shop UI Click!! ID:" + _ItemID);
			if(_ItemID == -1)
				return;
			
			if(_SlotIndex == 1)
			{
				if(!IsFreeGold)
				{
					if (false == LobbySceneLogic.Inst.CheckGoldNoUI(oneGoldChance))
						return;
				}
				else if(true == IsFreeGold)
				{
					BuyOne(null);
					return;
				}
			}
			else if(_SlotIndex == 3)
			{
				if(!IsFreeCash)
				{
					if (false == LobbySceneLogic.Inst.CheckCrystal(oneCrystalChance))
						return;
				}
				else if(true == IsFreeCash)
				{
					BuyOne(null);
					return;
				}
			}
			
			// Yes in the dialog runs BuyOne; no runs the empty BuyCancle.
			References.Inst.sysMsgUI.SetFuncYes(BuyOne, null);
			References.Inst.sysMsgUI.SetFuncNo(BuyCancle, null);
			References.Inst.sysMsgUI.Show(StringTable.Get("$$ShopItemBuy"), false);
		}

		public void ClickUITen()
		{
			Debug.Log("Shop UI Click!!Ten ID:" + _ItemID);
			if(_ItemID == -1)
				return;
			if(_SlotIndex == 2)
			{
				if (false == LobbySceneLogic.Inst.CheckGoldNoUI(oneGoldChance * 10))
					return;
			}
			else if(_SlotIndex == 4)
			{
				if (false == LobbySceneLogic.Inst.CheckCrystal(oneCrystalChance * 10))
					return;
			}
			
			References.Inst.sysMsgUI.SetFuncYes(BuyTen, null);
			References.Inst.sysMsgUI.SetFuncNo(BuyCancle, null);
			References.Inst.sysMsgUI.Show(StringTable.Get("$$ShopItemBuy"), false);
		}

		/// <summary>
		/// Sets the gacha UI's buyCount to 10 before sending, so the value is in place when
		/// OnGachaGoldResponse or OnGachaCrystalResponse runs.
		/// </summary>
		private void BuyTen( params object[] _params )
		{
			ShopGachaUI s = LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.mShopGachaUI;
			if(s == null)
			{
				return;
			}
            s.buyCount = 10;

			if(_SlotIndex == 2)
			{
                NetworkProcessor.Inst.Request(new Net.Request.Box.GoldTen(), s.OnGachaGoldResponse);
			}
			else if(_SlotIndex == 4)
			{
                NetworkProcessor.Inst.Request(new Net.Request.Box.JewelTen(), s.OnGachaCrystalResponse);
			}
		}
		/// <summary>
		/// After sending, both free flags are cleared, so a repeat click pays unless onGachaEvent
		/// marks a free draw again.
		/// </summary>
		private void BuyOne( params object[] _params )
		{
			ShopGachaUI s = LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.mShopGachaUI;
			if(s == null)
			{
				return;
			}
            s.buyCount = 1;

			if(_SlotIndex == 1)
			{
                NetworkProcessor.Inst.Request(new Net.Request.Box.GoldOne(), s.OnGachaGoldResponse);
			}
			else if(_SlotIndex == 3)
			{
                NetworkProcessor.Inst.Request(new Net.Request.Box.JewelOne(), s.OnGachaCrystalResponse);
			}

			IsFreeCash = false;
			IsFreeGold = false;
		}
		
		private void BuyCancle( params object[] _params )
		{
		}

		public void onResponse(params object[] _params)
		{
		}
	}
}
