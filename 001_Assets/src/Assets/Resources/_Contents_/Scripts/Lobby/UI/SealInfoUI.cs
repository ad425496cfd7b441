/*
 * Drives the info panel for one servant slot. Init stores the slot and guardian, then Refresh
 * picks one of three layouts: already equipped, owned and equippable subject to a level check, or
 * combinable through the recipe tree. Refresh records the chosen state in mSlotStatus, and
 * OnClickSealBtn dispatches on it to an equip request, a combination or a level warning. A
 * successful equip writes the returned item id into the slot, merges items into the inventory and
 * refreshes the guardian views reached through LobbySceneLogic.
 */
using System.Collections.Generic;
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
using Torvaria;
using LitJson;
namespace Torvaria {
	public class SealInfoUI : BaseSceneUI
	{

		/// <summary>
		/// States chosen by Refresh and read by OnClickSealBtn.
		/// </summary>
		private enum SlotStatus
		{
			Equip,
			NoEquip,
			Combine,
		}

		public	SealCombineTreeUI		mSealCombineTreeUI;
		public	ShopItemSlot			mItem;
		public	UILabel					mBtnName;
		public	GameObject				mBtn;
		public	UISprite				mBtnSprite;
		public	UILabel					mLevelLabel;
		/// <summary>
		/// SetEquipInfo never sets this, and SetEquipCombine sets it only when a recipe exists;
		/// otherwise the value from an earlier Refresh remains.
		/// </summary>
		private SlotStatus				mSlotStatus;
		private Servant					mGuardian;
		private ServantSlot				mSlot;


		public void Init( ServantSlot _Slot, Servant _Guardian)
		{
			// Init opens the panel and does its own setup, because OnShow below is empty.
			Show(null);
			AData ItemTd	= _Slot.GetTableDataPreloaded ();
			

			mGuardian		= _Guardian;
			mSlot			= _Slot;
			Refresh();
		}

		/// <summary>
		/// Checks run in order: equipped wins, then owned copies, then combining. For example, an
		/// unequipped slot with zero copies goes to SetEquipCombine.
		/// </summary>
		public void Refresh()
		{
			AData ItemTd	= mSlot.GetTableDataPreloaded();
			int iMyCount	= References._GamerData.Inven.GetItemCount(mSlot.tableIDPreloaded);


			mBtn.SetActive(true);
			mItem.gameObject.SetActive(true);
			// Shows the slot's item with the player's current inventory count.
			mItem.InitSlotData(mSlot.tableIDPreloaded, iMyCount,false);				



			
			if ( mSlot.IsEquiped () )
			{
				SetEquipInfo ();

			}
			else if( mSlot.GetItemCount() > 0 )
			{
				SetGuardianEquip( mSlot, mGuardian, ItemTd);
			}
			else
			{
				SetEquipCombine( mSlot, mGuardian, ItemTd);
			}
		}


		/// <summary>
		/// Hides the item, the button and the recipe tree; Hide reuses this method to reset the
		/// panel.
		/// </summary>
		private void SetEquipInfo ()
		{
			mItem.gameObject.SetActive(false);
			mBtn.SetActive(false);
			mSealCombineTreeUI.Hide();


		}

		private void SetGuardianEquip( ServantSlot _Slot, Servant _Guardian, AData _ItemTd)
		{
			int iEquipLevel = _ItemTd.GetValueInt(ItemTableKey.servant_level);



			// The comparison is strict. An item needing level 30 on a level-25 guardian gives
			// NoEquip with a red label, while equal levels pass.
			if(_ItemTd.GetValueInt(ItemTableKey.servant_level) > _Guardian.level)
			{
				mSlotStatus = SlotStatus.NoEquip;
				mBtn.SetActive(false);
				mSealCombineTreeUI.Hide();
				mLevelLabel.text = "[FF0000]" + StringTable.Get("$$EquipLevel") +": "+ _ItemTd.GetValueInt(ItemTableKey.servant_level) +" Lv";
			}
			else 
			{
				mSealCombineTreeUI.Hide();
				mSlotStatus = SlotStatus.Equip;
				mBtn.SetActive(true);
				mLevelLabel.text = StringTable.Get("$$EquipLevel") +": "+ _ItemTd.GetValueInt(ItemTableKey.servant_level) +" Lv";
			}
			// The label is set in both branches, even though the button is hidden for NoEquip.
			mBtnName.text = StringTable.Get("$$PutOn");
		}
		private void SetEquipCombine( ServantSlot _Slot, Servant _Guardian, AData _ItemTd)
		{
			// The recipe is keyed by the item's id column. A null row leaves only the level label
			// cleared, with the button text and status unchanged.
			AData SealCreateTD = GameDataRepository.Inst.GetServantSealCreationTableData(_ItemTd.GetValueInt(ItemTableKey.id));
			int iEquipLevel = _ItemTd.GetValueInt(ItemTableKey.servant_level);
			string sEquipLevel = string.Empty;

			mLevelLabel.text = string.Empty;
			if (SealCreateTD != null)
			{
				mBtnName.text = StringTable.Get("$$Combination");
				mSlotStatus = SlotStatus.Combine;

				mSealCombineTreeUI.Show(_Slot.tableIDPreloaded);
				
			}
		}

		
		protected override void OnShow(object _param)
		{
		}
		/// <summary>
		/// Raises the click seal btn event.
		/// </summary>
		public void OnClickSealBtn()
		{
			if ( mSlotStatus == SlotStatus.Equip)
			{
				// Equip, NoEquip and Combine each map to one action here.
				OnRequestPutOnItem();
			}
			else if( mSlotStatus == SlotStatus.Combine )
			{
				mSealCombineTreeUI.Combination();
			}
			else if (mSlotStatus == SlotStatus.NoEquip )
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NoLevelHeroGear"));
			}
		}



		/// <summary>
		/// Raises the request put on item event.
		/// </summary>
		public void OnRequestPutOnItem()
		{
			AData ItemTd	= mSlot.GetTableDataPreloaded ();
			int iEquipLevel = ItemTd.GetValueInt(ItemTableKey.servant_level);

			// The level is checked again here, so no request is sent for a guardian below the
			// item's servant_level.
			if ( iEquipLevel > mGuardian.level)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$ServantNeedLevel") +" : " +iEquipLevel +"Lv");
				return;
			}
			
			
			// Unlike HeroItemInfoUI, this request sends the slot's own position as the slot
			// number.
			NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.ItemEquip(mGuardian.tableID, mSlot.position.ToString(), mSlot.tableIDPreloaded ), OnResponsePutOnItem); 
		}
		private void OnResponsePutOnItem(Msg.ResultRequestServer _msg)
		{
			if( false == Net.Response.CheckErrorMsg(_msg.error, _msg.result) )
				return;


			JsonData data = _msg.data["guardians"][0]["p_equips"];
			// Writing the returned item id into tableID marks the slot as equipped, so the next
			// Refresh takes the SetEquipInfo branch.
			mSlot.tableID = int.Parse( data[0]["item_no"].ToString() );

			Dictionary<string, Torvaria.ServerDataScheme.NItem> itemList= LitJson.JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.NItem> >(_msg.data["items"].ToJson());
			References._GamerData.Inven.AddItem(itemList);//인벤에 아이테 추가

			// SetEffect runs before Refresh on the promotion gear view.
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianPromotionGearUI.SetEffect();
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianPromotionGearUI.Refresh();
			// 서번트의 뷰를 수정한다.
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();

			ReferencesSound.Inst.Play(GUIACType.snd_inventorymove_rune);
		}

		/// <summary>
		/// Applies the equip locally without a server call: it copies the preloaded id into
		/// tableID, refreshes the promotion gear view and hides.
		/// </summary>
		public void SetPutOnItem()
		{
			mSlot.tableID = mSlot.tableIDPreloaded;
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianPromotionGearUI.SetEffect();
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianPromotionGearUI.Refresh();
			Hide();
		}

		public override void Hide()
		{
			// Resets the layout before hiding, so the tree panel closes along with this one.
			SetEquipInfo();
			base.Hide();
		}


	}
}
