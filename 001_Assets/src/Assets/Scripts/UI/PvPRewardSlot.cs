/*
 * Shows one rank bracket's rewards. It maps the shop type to a shop-point reward type, fills the
 * item, crystal, gold and point slots from a PvPRewardUI.RewardSlot, and repositions the grid. The
 * scroll view can drive it through UpdateData, or callers can use SetData with a slot.
 */
using System;
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	public class PvPRewardSlot : UIReuseScrollViewCell
	{
		public UILabel				mRanking;

		public UIGrid				mRewardGrid;
		public AttendRewardSlot		mPointReward;
		public AttendRewardSlot		mCrystalReward;
		public AttendRewardSlot		mGoldReward;
		public AttendRewardSlot[]	mItemReward;

		PvPRewardUI.RewardSlot		mRewardSlot;

		public override void UpdateData(System.Object CellData, int index)
		{
			mRewardSlot = CellData as PvPRewardUI.RewardSlot;
			SetData();
		}

		public void SetData(PvPRewardUI.RewardSlot _RewardSlot)
		{
			mRewardSlot = _RewardSlot;
			SetData();
		}

		public void SetData()
		{
			// The PvP point type is the default and is kept for any shop type the switch does not
			// list.
			AttendRewardSlot.RewardType rewardType = AttendRewardSlot.RewardType.PvPShopPoint;

			switch(mRewardSlot.mType)
			{
				case ShopRandomUI.ShopType.Guild:
					rewardType = AttendRewardSlot.RewardType.GuildShopPoint;
					break;

				case ShopRandomUI.ShopType.PvP:
					rewardType = AttendRewardSlot.RewardType.PvPShopPoint;
					break;

				case ShopRandomUI.ShopType.SuperiorPvP:
					rewardType = AttendRewardSlot.RewardType.SPvPShopPoint;
					break;
			}
		
			mRanking.text = mRewardSlot.mRanking;

			for(int i=0 ; i<mItemReward.Length ; i++)
			{
				// Items with tableID 0 or less hide their slot. mItems needs at least as many
				// entries as mItemReward.
				if(mRewardSlot.mItems[i].tableID <= 0)
				{
					mItemReward[i].gameObject.SetActive(false);
					continue;
				}

				Fensanix.ANewGDR.AData rewardData = GameDataRepository.Inst.GetItemTableData(mRewardSlot.mItems[i].tableID);
				mItemReward[i].InitReward(AttendRewardSlot.RewardType.Item, mRewardSlot.mItems[i].stackCount, mRewardSlot.mItems[i].tableID);
			}
			
			mCrystalReward.InitReward(AttendRewardSlot.RewardType.Crystal, mRewardSlot.mCash, 0);
			mGoldReward.InitReward(AttendRewardSlot.RewardType.Gold, mRewardSlot.mGold, 0);
			mPointReward.InitReward(rewardType, mRewardSlot.mPoint, 0);

			// Reposition runs after empty item slots are hidden, so the grid lays out whatever
			// remains.
			mRewardGrid.Reposition();
		}
	}
}
