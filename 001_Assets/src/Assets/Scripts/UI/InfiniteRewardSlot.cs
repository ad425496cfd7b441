/*
 * Renders one endless-dungeon reward row in a reused scroll cell. The cell data is a floor number,
 * which is looked up in the dungeon stage table to show its gold and each drop item.
 */
using System;
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	public class InfiniteRewardSlot : UIReuseScrollViewCell
	{
		public ShopItemSlot[]	mItemRewards;
		public UILabel			mGold;
		public UILabel			mFloor;
		public UILabel			mRewardLabel;

		int						mFloorNum;
		int						mIndex;

		public override void UpdateData(System.Object CellData, int index)
		{
			mFloorNum = (int)CellData;
			mIndex = index;
			SetData();
		}

		public void SetData()
		{
			SetLabel();
			SetPanel();
		}

		void SetPanel()
		{
			Fensanix.ANewGDR.AData UDTable = GameDataRepository.Inst.GetUDTableData(mFloorNum);
			
			mFloor.text = mFloorNum.ToString() + StringTable.Get("$$Floor") + " " + StringTable.Get("$$Reward");
			mGold.text = UDTable.GetValueInt(UnlimitedDungeonStageTableKey.gold).ToString();

			// Item columns are read by key name, separator and a 1-based index, so slot i reads
			// column i+1. mItemRewards must hold at least count_item_id entries.
			for(int i = 0;i < UnlimitedDungeonStageTableKey.count_item_id; i++)
			{
				int itemID = UDTable.GetValueInt(UnlimitedDungeonStageTableKey.drop_item_id + Define.String.ArraySep + (i + 1));
				int itemCount = UDTable.GetValueInt(UnlimitedDungeonStageTableKey.drop_item_count + Define.String.ArraySep + (i + 1));

				// Only the first two rows (index 0 and 1) pass true as the third InitData
				// argument, and later rows pass false.
				if(mIndex < 2)
					mItemRewards[i].InitData((int)itemID, (int)itemCount, true);
				else
					mItemRewards[i].InitData((int)itemID, (int)itemCount, false);
			}
		}

		void SetLabel()
		{
			mRewardLabel.text = StringTable.Get("$$Reward") + " " + StringTable.Get("$$Substance");
		}
	}
}
