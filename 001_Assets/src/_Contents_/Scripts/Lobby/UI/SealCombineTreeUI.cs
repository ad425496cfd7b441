/*
 * Shows up to four ingredient slots of a seal creation recipe for mItemID and runs the
 * combination. Show(id) goes through OnShow and SetCombine to ShowItemDownLevel, which caches the
 * four ingredient ids that Combination later checks, so Combination relies on an earlier show of
 * the same item. Combination checks inventory counts and opens a confirm dialog showing the gold
 * cost. Confirming calls RequsetCombination, which checks gold and sends the request. The response
 * applies payment and items, then redraws the slots and the guardian views.
 */
using System.Collections.Generic;
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
namespace Torvaria {
	public class SealCombineTreeUI : BaseSceneUI
	{
		/// <summary>
		/// Needs at least four entries, because ShowItemDownLevel writes indexes 0 to 3.
		/// </summary>
		public ShopItemSlot[]		mSeals;


		
		private int					mItemID;
		/// <summary>
		/// Ingredient ids cached by ShowItemDownLevel; 0 marks an unused recipe line.
		/// </summary>
		private int downLevelItem1Id;
		private int downLevelItem2Id;
		private int downLevelItem3Id;
		private int downLevelItem4Id;

		/// <summary>
		/// Filled by Combination with the non-zero ingredient ids.
		/// </summary>
		private int [] itemMixIds;
		private int itemMixSize;

		
		void Start()
		{
			SetLabel();
		}
		
		
		protected override void OnShow(object _param)
		{
			// The parameter must be a boxed int; a null or other type throws on unboxing.
			mItemID				= (int)_param;
			SetCombine(mItemID);
		}
		public void SetCombine(int _ItemId)
		{
			mItemID				= _ItemId;
			AData td		= GameDataRepository.Inst.GetItemTableData(mItemID);
			ShowItemDownLevel();
		}

		
		private void SetLabel()
		{
		}
		private void ShowItemDownLevel()
		{
			// The recipe row is read without a null check, so mItemID must have one.
			AData tblItemSealCreate = GameDataRepository.Inst.GetServantSealCreationTableData(mItemID);
			downLevelItem1Id = tblItemSealCreate.GetValueInt(SealCreationTableKey.item1_id);
			downLevelItem2Id = tblItemSealCreate.GetValueInt(SealCreationTableKey.item2_id);
			downLevelItem3Id = tblItemSealCreate.GetValueInt(SealCreationTableKey.item3_id);
			downLevelItem4Id = tblItemSealCreate.GetValueInt(SealCreationTableKey.item4_id);

			ShowItemDownLevel(downLevelItem1Id,0,tblItemSealCreate.GetValueInt(SealCreationTableKey.item1_count));
			ShowItemDownLevel(downLevelItem2Id,1,tblItemSealCreate.GetValueInt(SealCreationTableKey.item2_count));
			ShowItemDownLevel(downLevelItem3Id,2,tblItemSealCreate.GetValueInt(SealCreationTableKey.item3_count));
			ShowItemDownLevel(downLevelItem4Id,3,tblItemSealCreate.GetValueInt(SealCreationTableKey.item4_count));
		}

		/// <summary>
		/// An id of 0 hides the slot at _index; otherwise the slot shows the owned count against
		/// _Count.
		/// </summary>
		private int ShowItemDownLevel(int _itemId,int _index,int _Count)
		{
			int iMyCount = 0;
			if (_itemId != 0)
			{
				mSeals[_index].gameObject.SetActive(true);
				int iHaveCount = References._GamerData.Inven.GetItemCount(_itemId);

				mSeals[_index].InitSlotData(_itemId, iHaveCount,_Count);
			}
			else
			{
				mSeals[_index].gameObject.SetActive(false);
			}
			return iMyCount;
		}

		
		public void HideItemDownLevel()
		{
			for (int iCount = 0; iCount < mSeals.Length; iCount++)
			{
				mSeals[iCount].gameObject.SetActive(false);
			}
		}

		
		public override void Hide()
		{
			base.Hide();
		}
		
		public void Combination()
		{
			AData ItemTable = GameDataRepository.Inst.GetServantSealCreationTableData(mItemID);

			int iilem1Count = ItemTable.GetValueInt(SealCreationTableKey.item1_count);
			int iilem2Count = ItemTable.GetValueInt(SealCreationTableKey.item2_count);
			int iilem3Count = ItemTable.GetValueInt(SealCreationTableKey.item3_count);
			int iilem4Count = ItemTable.GetValueInt(SealCreationTableKey.item4_count);

			// Lines are checked in order, and the first short one shows CantCombine and stops. For
			// example, needing 3 of item1 while owning 2 stops here.
			if (downLevelItem1Id != 0 &&  References._GamerData.Inven.GetItemCount(downLevelItem1Id) < iilem1Count)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$CantCombine"));
				return;
			}
			if (downLevelItem2Id != 0 &&  References._GamerData.Inven.GetItemCount(downLevelItem2Id) < iilem2Count)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$CantCombine"));
				return;
			}
			if (downLevelItem3Id != 0 &&  References._GamerData.Inven.GetItemCount(downLevelItem3Id) < iilem3Count)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$CantCombine"));
				return;
			}
			if (downLevelItem4Id != 0 &&  References._GamerData.Inven.GetItemCount(downLevelItem4Id) < iilem4Count)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$CantCombine"));
				return;
			}
	



			// The gold cost comes from the same recipe row.
			int iGold = ItemTable.GetValueInt(SealCreationTableKey.gold);

			List<int> iItems = new List<int>();
			// Zero ids are skipped, so ids 5, 0, 9, 0 give [5, 9].
			if(downLevelItem1Id != 0)
			{
				iItems.Add(downLevelItem1Id);
			}
			if(downLevelItem2Id != 0)
			{
				iItems.Add(downLevelItem2Id);
			}
			if(downLevelItem3Id != 0)
			{
				iItems.Add(downLevelItem3Id);
			}
			if(downLevelItem4Id != 0)
			{
				iItems.Add(downLevelItem4Id);
			}

			itemMixIds = iItems.ToArray();




			// The confirm dialog lists one gold entry carrying the cost and calls
			// RequsetCombination when accepted.
			AttendUI.AttendRewardData [] iRewardDatas = new AttendUI.AttendRewardData[1];
			iRewardDatas[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, iGold, 0);
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.Show(iRewardDatas, 0, StringTable.Get("$$Combination"), StringTable.Get("$$SelectCombine"), RequsetCombination);



		}

		public void RequsetCombination()
		{
			AData ItemTable = GameDataRepository.Inst.GetServantSealCreationTableData(mItemID);

			int iGold = ItemTable.GetValueInt(SealCreationTableKey.gold);
			// Gold is checked at confirm time; if CheckGold fails, no request is sent.
			if ( false == LobbySceneLogic.Inst.CheckGold( iGold ))return;
			
			NetworkProcessor.Inst.Request(new Net.Request.Inventory.ItemCombine(mItemID), OnResponseItemCombine);
		}
		private void OnResponseItemCombine(Msg.ResultRequestServer _msg)
		{
			if( false == Net.Response.CheckErrorMsg(_msg.error, _msg.result) )
				return;
			LitJson.JsonData userdata	= _msg.data["user"];
			// Payment is applied from the response before the returned items are merged.
			References._GamerData.SetPayment(_msg);

			Dictionary<string, Torvaria.ServerDataScheme.NItem> itemList= LitJson.JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.NItem> >(_msg.data["items"].ToJson());
			References._GamerData.Inven.AddItem(itemList);//인벤에 아이테 추가

			// Redraws the ingredient slots after the merge, so the counts come from the updated
			// inventory.
			ShowItemDownLevel();
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianPromotionGearUI.Refresh();
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();
			LobbySceneLogic.Inst.UpdatePlayerInfo();
			ReferencesSound.Inst.Play(GUIACType.snd_Hammer);
		}
	}
}
