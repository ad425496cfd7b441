/*
 * Drives the shop screen's tabs: Show or Show(int) passes a ShopType to SetPenal, which hides both
 * the gacha and the random-shop panels, opens the one the type names and then syncs the tab
 * toggles through TabEnable. _mShopType remembers the open tab, and SetPenal ignores a request for
 * the tab that is already open. Hide resets it to None so the next Show rebuilds the panel. The
 * VIP tab stays locked under the mVipTabEnable overlay until the player's VIP data opens the rare
 * shop. The class also sends the inventory's sell list to the server and applies the reply.
 */
using LitJson;
using UnityEngine;
using Torvaria;
using System.Collections.Generic;

namespace Torvaria
{
	public class ShopMainUI : BaseSceneUI
	{
		/// <summary>
		/// Each value other than None maps to toggle index value minus one: Gacha 0, Normal 1, Vip
		/// 2, SoulStone 3, the same order as the labels in SetLabel.
		/// </summary>
		public enum ShopType
		{
			eShopType_None = 0,
			eShopType_Gacha,
			eShopType_Normal,
			eShopType_Vip,
			eShopType_SoulStone,
		}

		public ShopGachaUI mShopGachaUI;
		public ShopRandomUI mShopRandomUI;
		public UILabel _ShopNameLable;
		public ShopList _ShopSlotList;
		public GameObject _ShopTab;
		public ShopEventUI _ShopEventPage;
		public UILabel _ShopRefreshLabel;
		public GameObject _RefreshObj;
		public UIToggle[] ToggleArr;
		public UILabel[] Tabs, NoSelectTabs;
		public GameObject mVipTabEnable;
		public UILabel mVipTabEnableLabel;

		ShopType _mShopType = ShopType.eShopType_None;

		protected override void OnInit()
		{
		}

		private void TabEnable(ShopMainUI.ShopType _Index)
		{
			mVipTabEnable.SetActive(!References._GamerData.mVip.IsOpenRareShop);

			// The collider of the chosen tab's toggle is turned off so it can't be clicked again;
			// for Vip (3) that is ToggleArr[2].
			for (int i = 0; i < ToggleArr.Length; ++i)
			{
				if ((int)_Index - 1 == i)
					ToggleArr[i].collider.enabled = false;
				else
					ToggleArr[i].collider.enabled = true;
			}

			// The checked state follows _mShopType rather than _Index; with None (0) CurIndex is
			// -1 and every toggle is cleared.
			int CurIndex = (int)_mShopType - 1;

			for (int i = 0; i < ToggleArr.Length; ++i)
			{
				if (i == CurIndex)
					ToggleArr[i].value = true;
				else
					ToggleArr[i].value = false;
			}

		}

		void SetTableEnable(int _Index)
		{
			for (int i = 0; i < ToggleArr.Length; ++i)
			{
				if (i == _Index)
					continue;
				if (i == 1 || i == 3 || i == 4)
					continue;
				ToggleArr[i].collider.enabled = true;
			}
		}

		public void Refresh()
		{
			mVipTabEnable.SetActive(!References._GamerData.mVip.IsOpenRareShop);
		}

		public void OnEnable()
		{
		}

		public void InitShop()
		{
			LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
			mShopRandomUI.StartTime();

			mVipTabEnable.SetActive(!References._GamerData.mVip.IsOpenRareShop);
			int CurIndex = (int)_mShopType - 1;

			for (int i = 0; i < ToggleArr.Length; ++i)
			{
				if (i == CurIndex)
					ToggleArr[i].value = true;
				else
					ToggleArr[i].value = false;
			}
		}

		public void Show(ShopType _Type)
		{	

			SetPenal(_Type);
			_ShopNameLable.text = StringTable.Get("$$MenuShop");
			InitShop();
		}

		void SetPenal(ShopType _Type)
		{	
			if (_mShopType == _Type)
				return;
			UnityEngine.Debug.Log("47");
			// A locked VIP tab leaves _mShopType unchanged and re-runs TabEnable for it, which
			// turns the toggles back to the tab that was open.
			if (_Type == ShopType.eShopType_Vip && !References._GamerData.mVip.IsOpenRareShop)
			{
				TabEnable(_mShopType);
				return;
			}

			_mShopType = _Type;
			TabEnable(_mShopType);
			mShopGachaUI.Hide();
			mShopRandomUI.SetData(ShopRandomUI.ShopType.Normal);
			mShopRandomUI.Hide();
			// The window is activated before any SetData call, since each of the calls below is
			// handed it.
			if(!window.activeSelf)
				window.SetActive(true);
			switch (_Type)
			{
				case ShopType.eShopType_Gacha:
					mShopGachaUI.SetData(window);
					break;
				case ShopType.eShopType_Normal:
					mShopRandomUI.SetActiveRefresh(true);
					mShopRandomUI.SetData(ShopRandomUI.ShopType.Normal, window, false);
					break;
				case ShopType.eShopType_Vip:
					mShopRandomUI.SetActiveRefresh(true);
					mShopRandomUI.SetData(ShopRandomUI.ShopType.Vip,window,false);
					break;
				case ShopType.eShopType_SoulStone:
					mShopRandomUI.SetActiveRefresh(true);
					mShopRandomUI.SetData(ShopRandomUI.ShopType.SoulStone, window, false);
					break;
			}
			SetLabel();
		}

		public void TutoShow()
		{
			TabEnable(ShopType.eShopType_Gacha);
			_ShopNameLable.text = StringTable.Get("$$MenuShop");
			mShopRandomUI.mShopView.gameObject.SetActive(false);
			mShopGachaUI.mScrollView.gameObject.SetActive(true);
			mShopRandomUI.SetActiveRefresh(false);
			mShopGachaUI.TutoSetData(window);
			SetLabel();
			InitShop();
		}

		public void Show(int _Type)
		{
			SetPenal((ShopType)_Type);
		}

		void SetLabel()
		{
			Tabs[0].text = StringTable.Get("$$Box");
			Tabs[1].text = StringTable.Get("$$RandomTab");
			Tabs[2].text = StringTable.Get("$$ExtraTab");
			Tabs[3].text = StringTable.Get("$$SoulStone");
			NoSelectTabs[0].text = StringTable.Get("$$Box");
			NoSelectTabs[1].text = StringTable.Get("$$RandomTab");
			NoSelectTabs[2].text = StringTable.Get("$$ExtraTab");
			NoSelectTabs[3].text = StringTable.Get("$$SoulStone");
			mVipTabEnableLabel.text = StringTable.Get("$$ExtraTab");
		}

		public void Hide()
		{
			mShopGachaUI.Hide();
			mShopRandomUI.Hide();
			_mShopType = ShopType.eShopType_None;
			LobbySceneLogic.Inst.ShowNotyifyServent();
			LobbySceneLogic.Inst.ShowNotyifyReward();

			if (LobbySceneLogic.Inst.IsNewAchievement())
				References.Inst.IsNewQuest = true;
			else
				References.Inst.IsNewQuest = false;

			base.Hide();
		}

		public void RandomShopGoldItemSell()
		{
			// GoldShop의 경우 요청 아이템을 셀업 요청한다.
			var sellItems = References._GamerData.Inven.SellItem();

			// No request is sent when nothing is marked for sale; each entry sends its stackCount
			// as count and its tableID as item_no.
			if (sellItems.Length > 0)
			{
				List<ServerDataScheme.SellItem> list = new List<ServerDataScheme.SellItem>();
				foreach (var item in sellItems)
				{
					ServerDataScheme.SellItem i = new ServerDataScheme.SellItem();
					i.count = item.stackCount;
					i.item_no = item.tableID;
					list.Add(i);
				}

				var request = new Net.Request.Inventory.Sell(list);

				NetworkProcessor.Inst.Request(request, OnSellResponse);
			}
		}

		void OnSellResponse(Msg.ResultRequestServer _msg)
		{
			// On an error reply the handler returns before touching time, payment or inventory.
			if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}

			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			References._GamerData.SetPayment(_msg);

			var sellResult =
				JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson());

			foreach (var item in sellResult)
			{
				References._GamerData.Inven.AddItem(item.Value);
				// Each returned item is merged into the inventory, and an entry with a count of
				// zero or less also closes the window through base.Hide.
				if (item.Value.count <= 0)
				{
					base.Hide();
				}
			}

			LobbySceneLogic.Inst.UpdatePlayerInfo();
		}
	}
}
