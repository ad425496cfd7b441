/*
 * Runs the random-option reroll window for a superior gear slot, for either normal or hero gear.
 * Show stores the gear and guardian, sets the item button's icon from the matching cost table and
 * hands the gear to mRandomOptionUI for display. Each reroll button opens a confirmation dialog
 * showing its cost. The dialog's callback checks the crystals or the item, then sends the normal
 * or hero reroll request. The shared response handler updates time, payment, inventory and
 * guardian gear options, then redraws the options. Hide refuses to close while the gear still has
 * FakeOptions.
 */
using UnityEngine;
using System.Collections.Generic;
using Fensanix;
using Torvaria;
using Torvaria.Msg;
using Torvaria.Net;
using LitJson;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
	/// <summary>
	/// IsHeroGear, set by Show, chooses between the hero and normal cost rows and between the hero
	/// and normal reroll requests in every handler below.
	/// </summary>
	public class RandomOptionInfoUI : BaseSceneUI
	{
		public RandomOptionUI mRandomOptionUI;
		public UISprite mItemBtnSprite;
		
		public UILabel mChangeBtnLabel;
		public UILabel mItemChagneBtnLabel;
		public UILabel mTitle;
		
		private ServantSuperGear mServantSuperGear;
		private Servant mGuardian;
		
		private int mItemId;
		private int mNeedCash;
		
		private bool IsHeroGear;
		
		/// <summary>
		/// True from Show until Hide actually closes the window. It stays true when Hide is
		/// refused.
		/// </summary>
		public bool IsOption = false;
		
		void Start()
		{
			SetLabel();
		}
		
		/// <summary>
		/// Calls the base Show first and then stores the gear, guardian and hero flag, which the
		/// click and response handlers read later. Show must therefore run before any reroll button
		/// is used.
		/// </summary>
		public void Show (ServantSuperGear _Gear, Servant _Guardian, bool _IsHeroGear)
		{
			Show(null);
			
			IsOption = true;
			mServantSuperGear = _Gear;
			mGuardian = _Guardian;
			IsHeroGear = _IsHeroGear;
			
			SetOption( mServantSuperGear, mGuardian );
			mRandomOptionUI.SetOption( mServantSuperGear, mGuardian, IsHeroGear );
		}
		
		protected override void OnShow (object _param)
		{
			
		}
		
		public void Refresh()
		{
			SetOption( mServantSuperGear, mGuardian );
		}
		
		/// <summary>
		/// Picks the cost row by gear kind, stores its item id and crystal price, and sets the item
		/// button's sprite to that item's icon.
		/// </summary>
		private void SetOption(ServantSuperGear _ServantSuperGear, Servant _Guardian)
		{
			ANewGDR.AData lo_CostData = null;
			
			if (IsHeroGear == false)
				lo_CostData = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_normal);
			else
				lo_CostData = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_hero);
			
			mItemId = lo_CostData.GetValueInt(CostTableKey.item_id);
			mNeedCash  = lo_CostData.GetValueInt(CostTableKey.cash);
			
			ANewGDR.AData _ItemData = GameDataRepository.Inst.GetItemTableData(mItemId);
			int mItemCount = References._GamerData.Inven.GetItemCount(mItemId);
			ANewGDR.AData lo_ItemData = GameDataRepository.Inst.GetItemTableData(mItemId);
			
			mItemBtnSprite.spriteName = lo_ItemData.GetValue(ItemTableKey.icon);
		}
		
		private void SetLabel()
		{
			mChangeBtnLabel.text = StringTable.Get("$$ObtionChange");
			mItemChagneBtnLabel.text = StringTable.Get("ObtionChange");
			mTitle.text = StringTable.Get("$$ObtionChange");
		}
	
		/// <summary>
		/// While the gear has FakeOptions, a system message is shown and the window stays open.
		/// IsOption stays true and base.Hide is not called. Otherwise the flag is cleared and the
		/// window closes.
		/// </summary>
		public override void Hide()
		{
			if (mServantSuperGear != null)
			{
				if (mServantSuperGear.FakeOptions != null)
				{
					References.Inst.sysMsgUI.Show( StringTable.Get("$$OptionMessage") );
					return;
				}
			}
			
			IsOption = false;
			base.Hide ();
		}
		
		public void UIClose()
		{
			Hide();
		}
		
		//============
		// Click
		//============
		public void OnClickCrystalChangeOption()
		{
			ANewGDR.AData lo_CostData = null;
			
			if (IsHeroGear == false)
				lo_CostData = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_normal);
			else
				lo_CostData = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_hero);
					
			int cash  = lo_CostData.GetValueInt(CostTableKey.cash);
			
			AttendUI.AttendRewardData[] datas = new AttendUI.AttendRewardData[1];
			datas[0] = new AttendUI.AttendRewardData( AttendRewardSlot.RewardType.Crystal, 0, cash, 0 );
			
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.Show(datas, 0, StringTable.Get("$$ObtionChange"), 
				                                                                                           StringTable.Get("$$SetRadomOption"), 
				                                                                                           new GuardianSystemMsgUI.Click(CrystalChangeOption));
		}
		
		/// <summary>
		/// Reads the price again when confirmed and stops if CheckCrystal rejects it. Otherwise it
		/// sends the normal or hero reroll request for this guardian's table id and the gear's slot
		/// number.
		/// </summary>
		private void CrystalChangeOption()
		{
			ANewGDR.AData lo_CostData = null;
			
			if (IsHeroGear == false)
				lo_CostData = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_normal);
			else
				lo_CostData = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_hero);
			
			int cash  = lo_CostData.GetValueInt(CostTableKey.cash);
			
			if (!LobbySceneLogic.Inst.CheckCrystal(cash))
				return;
			
			if (IsHeroGear == false)
				NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.SlotRandomOption( mGuardian.tableID, mServantSuperGear.GetSlotNum() ),  OnResponseChangeOption); 
			else
				NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.HeroSlotRandomOption( mGuardian.tableID, mServantSuperGear.GetSlotNum() ),  OnResponseChangeOption);
		}
		
		/// <summary>
		/// Shows a one-entry item cost, built from the reroll item's id, the currently owned count
		/// and 1, with ItemChangeOption as the confirm callback.
		/// </summary>
		public void OnClickItemChangeOption()
		{
			ANewGDR.AData lo_CostData = null;
			
			if (IsHeroGear == false)
				lo_CostData = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_normal);
			else
				lo_CostData = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_hero);
			
			int itemId  = lo_CostData.GetValueInt(CostTableKey.item_id);
			int count = References._GamerData.Inven.GetItemCount(itemId);
			
			AttendUI.AttendRewardData[] datas = new AttendUI.AttendRewardData[1];
			datas[0] = new AttendUI.AttendRewardData( AttendRewardSlot.RewardType.Item, itemId, count, 1 );
			
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.Show(datas, 0, StringTable.Get("$$ObtionChange"), 
				                                                                                           StringTable.Get("$$SetRadomOption"), 
				                                                                                           new GuardianSystemMsgUI.Click(ItemChangeOption));
		}
		
		private void ItemChangeOption()
		{
			ANewGDR.AData lo_CostData = null;
			
			if (IsHeroGear == false)
				lo_CostData = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_normal);
			else
				lo_CostData = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_option_hero);
			
			int itemId  = lo_CostData.GetValueInt(CostTableKey.item_id);
			int count = References._GamerData.Inven.GetItemCount(itemId);
			
			// The owned count is read again at confirm time. With none owned, no request is sent.
			if (count <= 0)
				return;
			
			if (IsHeroGear == false)
				NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.SlotRandomOption( mGuardian.tableID, mServantSuperGear.GetSlotNum() ),  OnResponseChangeOption); 
			else
				NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.HeroSlotRandomOption( mGuardian.tableID, mServantSuperGear.GetSlotNum() ),  OnResponseChangeOption);
		}
		
		/// <summary>
		/// On an error result, CheckErrorMsg returns false and nothing is updated. Otherwise the
		/// server time, payment, inventory and the guardians' gear options are applied before the
		/// option display is redrawn, so the display reads the new options.
		/// </summary>
		private void OnResponseChangeOption(Torvaria.Msg.ResultRequestServer _msg)
		{
			if (!Torvaria.Net.Response.CheckErrorMsg (_msg.error, _msg.result))
				return;
			
			References._GamerData.NowTimePass( double.Parse(_msg.data["now"].ToJson()) );
			References._GamerData.SetPayment ( _msg );
			
			References._GamerData.Inven.AddItem( _msg );
			
			// The "guardians" entry is parsed into a map of server guardian records, and their
			// gear options replace the local ones.
			Dictionary<string, Torvaria.ServerDataScheme.Servant> dicGuardian = JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson()) ;
			References._GamerData.guardians.SetGuardianGearOption( dicGuardian );
			
			LobbySceneLogic.Inst.UpdatePlayerInfo();
			
			mRandomOptionUI.SetOption( mServantSuperGear, mGuardian, IsHeroGear  );
			ReferencesSound.Inst.Play( GUIACType.Gacha );
		}
	}
}
