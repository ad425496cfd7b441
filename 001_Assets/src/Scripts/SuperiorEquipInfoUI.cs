/*
 * Shows a superior gear slot's options and runs its grade-up and option-reroll actions on the
 * guardian screen. Show stores the gear, guardian and slot, then draws either the option list or
 * the sealed panel, and sets which buttons work from the gear grade and the owned reroll items. If
 * the gear already has FakeOptions, the reroll window is opened on top. Grade-up and reroll each
 * show a cost dialog, send a request from its confirm callback, apply the server response to
 * player data and then refresh this and related views. Rerolling here always uses the normal cost
 * row and request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fensanix;
using Torvaria;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.ServerDataScheme;
using LitJson;

namespace Torvaria
{
	public class SuperiorEquipInfoUI : BaseSceneUI
	{
		//===============
		// Variable
		//===============
		
		public UISprite mChangeOptionItemIcon;
		
		/// <summary>
		/// Display slots for option strings. SetOption assumes there are no more options than
		/// slots.
		/// </summary>
		public GuardianSkillDescSlot[] mOptionSlots;
		
		public GameObject mParamsEnable;
		public GameObject mParamDisable;
		
		public UILabel mChangeToItemBtnLabel;
		public UILabel mChangeToCrystalBtnLabel;
		public UILabel mGradeUpBtnLabel;
		public UILabel mDisableLabel;
		
		public Collider mItemBtnCol;
		public Collider mCrystalBtnCol;
		
		private ServantSuperGear mServantSuperGear;
		private Servant mGuardian;
		private EquipItemSlot mEquipItemSlot;
		
		/// <summary>
		/// Materials read by GearGradeUp for the confirmation dialog and checked again by GradeUp.
		/// GearGradeUp must therefore run before GradeUp.
		/// </summary>
		private GearMaterial[] mGearMaterials;
		private int mItemId;
		/// <summary>
		/// Id of the reroll item from the normal cost row, stored by SetBtn.
		/// </summary>
		private int mGreaUpItemId;
		
		private bool IsItemChange;
		
		//================
		// Initialized
		//================
		void Start()
		{
			SetLabel();
		}
		
		public void Show (ServantSuperGear _ServantSuperGear, Servant _Guardian, EquipItemSlot _Slot)
		{
			Show(null);
			
			// Pending FakeOptions are handed to the reroll window, with the hero flag false, so
			// they are dealt with before anything else.
			if (_ServantSuperGear.FakeOptions != null)
			{
				LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mRandomOptionInfoUI.Show(_ServantSuperGear, _Guardian, false);
			}
			
			mServantSuperGear = _ServantSuperGear;
			
			mGuardian	   = _Guardian;
			mEquipItemSlot = _Slot;
			
			mItemId        = mGuardian.GetGearItemId( _ServantSuperGear.position);
			
			SetGear( _ServantSuperGear, mItemId );
			SetBtn ( _ServantSuperGear );
		}
		
		protected override void OnShow (object _param)
		{
			
		}
		
		public void SetLabel()
		{
			mChangeToItemBtnLabel.text = StringTable.Get("$$ObtionChange");
			mChangeToCrystalBtnLabel.text = StringTable.Get("$$ObtionChange");
		}
		
		//================
		// Refresh
		//================
		
		private void Refresh()
		{
			SetGear(mServantSuperGear, mItemId);
			SetBtn(mServantSuperGear );
		}
		
		/// <summary>
		/// At grade 0 both reroll buttons are disabled and grayed, and the grade-up label reads
		/// "$$GradeUpBreak". Above grade 0 the crystal button works, the item button works only
		/// with at least one reroll item, and IsItemChange records that.
		/// </summary>
		private void SetBtn(ServantSuperGear _ServantSuperGear)
		{ 
			int lv = _ServantSuperGear.grade;
			
			mGreaUpItemId = GameDataRepository.Inst.GetCostTableData( CostTable.ID.random_option_normal).GetValueInt(CostTableKey.item_id);
			ANewGDR.AData _ItemData = GameDataRepository.Inst.GetItemTableData( mGreaUpItemId );
			int count = References._GamerData.Inven.GetItemCount( mGreaUpItemId );
			
			mChangeOptionItemIcon.spriteName = _ItemData.GetValue(ItemTableKey.icon);
			
			mItemBtnCol.enabled = true;
			mCrystalBtnCol.enabled = true;
			
			if (lv > 0)
			{
				if (count > 0)
				{
					mChangeToItemBtnLabel.color = Color.white;
				}
				else
				{
					mItemBtnCol.enabled = false;
					mChangeToItemBtnLabel.color = Color.gray;
				}
				
				mChangeToCrystalBtnLabel.color = Color.white;
				
				
				mGradeUpBtnLabel.text = StringTable.Get("$$OpionPlus");
				
				IsItemChange = count > 0;
			}
			else
			{
				mItemBtnCol.enabled = false;
				mCrystalBtnCol.enabled = false;
				
				mChangeToItemBtnLabel.color = Color.gray;
				mChangeToCrystalBtnLabel.color = Color.gray;
				
				mGradeUpBtnLabel.text = StringTable.Get("$$GradeUpBreak");
			}
		}
		
		/// <summary>
		/// Hides both panels, then shows the option list when the grade is above 0, or the disabled
		/// panel otherwise.
		/// </summary>
		private void SetGear(ServantSuperGear _ServantSuperGear, int _ItemId)
		{
			mParamDisable.SetActive(false);
			mParamsEnable.SetActive(false);
			
			if (_ServantSuperGear.grade > 0)
			{
				SetOption(_ServantSuperGear);
				mParamsEnable.SetActive(true);
			}
			else
			{
				mParamDisable.SetActive(true);
			}
		}
		
		public void SetOption(ServantSuperGear _ServantSuperGear)
		{	
			string lo_strOption = string.Empty;
			// The gear's options are turned into display strings. Each string fills one slot, and
			// the slots beyond them are hidden: 2 strings and 4 slots leave slots 2 and 3 hidden.
			string[] lo_options = ItemTable.SetOption(_ServantSuperGear.options);
			
			for (int i = 0; i < lo_options.Length ; ++i)
			{
				mOptionSlots[i].gameObject.SetActive(true);
				mOptionSlots[i].Init( lo_options[i] );
			}
			
			for (int i = lo_options.Length; i < mOptionSlots.Length; ++i)
			{
				mOptionSlots[i].gameObject.SetActive(false);
			}
		}
		
		//================
		// Button
		//================
		public void OnClickGradeUp()
		{
			GearGradeUp();
		}
		
		//================
		// Grade Up
		//================
		public void GearGradeUp()
		{
			bool lo_IsAvailable = true;
			int  lo_AvailableLevel = 0;
			
			// A locked system shows the team level at which it opens and stops.
			lo_IsAvailable = SystemOpenTable.IsAvailable(SystemOpenTable.Type.HighEquipGradeUp);
			lo_AvailableLevel = SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.HighEquipGradeUp);
			
			if (!lo_IsAvailable)
			{
				References.Inst.sysMsgUI.Show( StringTable.Get("$$Team") + " " + lo_AvailableLevel.ToString() + " " + StringTable.Get("$$TeamPossible"));
				return;
			}
			
			
			// Gear at or above max_grade gets the evolution-end message and no dialog.
			if (mServantSuperGear.grade >= GradeUpItemTableKey.max_grade)
			{
				References.Inst.sysMsgUI.Show( StringTable.Get("$$Equip_Evo_End") );
				return;
			}
			
			if (! LobbySceneLogic.Inst.CheckGold( mServantSuperGear.GradeUpGold() ) )
				return;

			
			// Builds a dialog list with the gold cost first and one entry per material after it,
			// each with its owned and required counts. Two materials make an array of 3.
			mGearMaterials = mServantSuperGear.GetGradeUpItemId();
			
			AttendUI.AttendRewardData[] datas = new AttendUI.AttendRewardData[mGearMaterials.Length + 1];
			datas[0] = new AttendUI.AttendRewardData( AttendRewardSlot.RewardType.Gold, 0, mServantSuperGear.GradeUpGold(), 0);
			
			for (int i = 0; i < mGearMaterials.Length; ++i)
			{
				int count = References._GamerData.Inven.GetItemCount( mGearMaterials[i].mTableId );
				
				datas[i + 1] = new AttendUI.AttendRewardData( AttendRewardSlot.RewardType.Item, mGearMaterials[i].mTableId, count, mGearMaterials[i].mCount );
			}
			
			string msg = StringTable.Get("$$SelectOption");
			
			// Gear at grade 0 or below gets the sealed message instead of the option message.
			if (mServantSuperGear.grade <= 0)
				msg = StringTable.Get("$$SelectSealed");
			
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.Show(datas, 0, StringTable.Get("$$GearGradeUp"), 
				                                                                                           msg, 
				                                                                                           new GuardianSystemMsgUI.Click(GradeUp));
		}
		
		/// <summary>
		/// Confirm callback for grade-up. Material counts are checked again because the inventory
		/// may have changed while the dialog was open. The first shortfall shows a message and
		/// sends nothing.
		/// </summary>
		public void GradeUp()
		{
			for (int i = 0; i < mGearMaterials.Length; ++i)
			{
				int count = References._GamerData.Inven.GetItemCount( mGearMaterials[i].mTableId );
				
				if (count < mGearMaterials[i].mCount)
				{
					References.Inst.sysMsgUI.Show( StringTable.Get("$$NoMaterial") );
					return;
				}
			}
			
			NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.SlotGredeUp(mGuardian.tableID, mServantSuperGear.GetSlotNum()), OnResponseEquipGradeUp);
		}
		
		/// <summary>
		/// An error result stops here. Otherwise time, payment, gear grades and items are applied,
		/// and then this view, the equip view, the select view and the player info are refreshed,
		/// so they all read the updated data.
		/// </summary>
		private void OnResponseEquipGradeUp(Torvaria.Msg.ResultRequestServer _msg)
		{
			if (!Torvaria.Net.Response.CheckErrorMsg (_msg.error, _msg.result))
				return;

			References._GamerData.NowTimePass( double.Parse(_msg.data["now"].ToJson()) );
			
			References._GamerData.SetPayment ( _msg );
			
			Dictionary<string, Torvaria.ServerDataScheme.Servant> dicGuardian = JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson()) ;
			References._GamerData.guardians.SetGuardianGearGrade( dicGuardian );
			
			Dictionary<string, NItem> dicItem = JsonMapper.ToObject<Dictionary<string, NItem>>(_msg.data["items"].ToJson()) ;
			References._GamerData.Inven.AddItem( dicItem );
			
			Refresh();
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianEquipUI.RefreshSuperiorEquip();
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();
			LobbySceneLogic.Inst.UpdatePlayerInfo();
			ReferencesSound.Inst.Play( GUIACType.snd_Victory );
		}
		
		//=================
		// Change Option
		//=================
		public void OnClickCrystalChangeOption()
		{
			if (mServantSuperGear.grade <= 0)
				return;
			
			int cash  = GameDataRepository.Inst.GetCostTableData( CostTable.ID.random_option_normal).GetValueInt(CostTableKey.cash);
			
			AttendUI.AttendRewardData[] datas = new AttendUI.AttendRewardData[1];
			datas[0] = new AttendUI.AttendRewardData( AttendRewardSlot.RewardType.Crystal, 0, cash, 0 );
			
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.Show(datas, 0, StringTable.Get("$$ObtionChange"), 
				                                                                                           StringTable.Get("$$SetRadomOption"), 
				                                                                                           new GuardianSystemMsgUI.Click(CrystalChangeOption));
		}
		
		/// <summary>
		/// Checks the crystals again at confirm time before sending the normal reroll request for
		/// this slot.
		/// </summary>
		private void CrystalChangeOption()
		{
			int cash  = GameDataRepository.Inst.GetCostTableData( CostTable.ID.random_option_normal).GetValueInt(CostTableKey.cash);
			
			if (!LobbySceneLogic.Inst.CheckCrystal(cash))
				return;
			
			NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.SlotRandomOption( mGuardian.tableID, mServantSuperGear.GetSlotNum() ),  OnResponseChangeOption); 
		}
		
		public void OnClickItemChangeOption()
		{
			if (mServantSuperGear.grade <= 0)
				return;
			
			int itemId  = GameDataRepository.Inst.GetCostTableData( CostTable.ID.random_option_normal).GetValueInt(CostTableKey.item_id);
			int count = References._GamerData.Inven.GetItemCount(itemId);
			
			AttendUI.AttendRewardData[] datas = new AttendUI.AttendRewardData[1];
			datas[0] = new AttendUI.AttendRewardData( AttendRewardSlot.RewardType.Item, itemId, count, 1 );
			
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.Show(datas, 0, StringTable.Get("$$ObtionChange"), 
				                                                                                            StringTable.Get("$$SetRadomOption"), 
				                                                                                            new GuardianSystemMsgUI.Click(ItemChangeOption));
		}
		
		/// <summary>
		/// Sends nothing if no reroll item is owned when the dialog is confirmed.
		/// </summary>
		private void ItemChangeOption()
		{
			int itemId  = GameDataRepository.Inst.GetCostTableData( CostTable.ID.random_option_normal).GetValueInt(CostTableKey.item_id);
			int count = References._GamerData.Inven.GetItemCount(itemId);
			
			if (count <= 0)
				return;

			NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.SlotRandomOption( mGuardian.tableID, mServantSuperGear.GetSlotNum() ),  OnResponseChangeOption); 
		}
		
		/// <summary>
		/// After applying time, payment, items and gear options, opens the reroll window with this
		/// gear to show the newly rolled options.
		/// </summary>
		private void OnResponseChangeOption(Torvaria.Msg.ResultRequestServer _msg)
		{
			if (!Torvaria.Net.Response.CheckErrorMsg (_msg.error, _msg.result))
				return;
			
			References._GamerData.NowTimePass( double.Parse(_msg.data["now"].ToJson()) );
			References._GamerData.SetPayment ( _msg );
			
			Dictionary<string, NItem> dicItem = JsonMapper.ToObject<Dictionary<string, NItem>>(_msg.data["items"].ToJson()) ;
			References._GamerData.Inven.AddItem( dicItem );
			
			Dictionary<string, Torvaria.ServerDataScheme.Servant> dicGuardian = JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson()) ;
			References._GamerData.guardians.SetGuardianGearOption( dicGuardian );
			
			LobbySceneLogic.Inst.UpdatePlayerInfo();
			
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mRandomOptionInfoUI.Show( mServantSuperGear, mGuardian, false );
			ReferencesSound.Inst.Play( GUIACType.Gacha );
		}
		
		public override void Hide()
		{
			base.Hide();
		}
	}
}
