/*
 * Fills a reused scroll-view cell with one endless-dungeon ranking entry. UpdateData casts the
 * cell data to a user record, and SetPanel writes the shortened name, last floor and last clear
 * time.
 */
using System;
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	public class InfiniteRankingSlot : UIReuseScrollViewCell
	{
		public UISprite mIcon;
		public UILabel mName;
		public UILabel mRanking;
		public UILabel mFloorCount;
		public UILabel mClearTime;

		InfiniteDungeonUI.UserRecord	mUser;

		public override void UpdateData(System.Object CellData, int index)
		{
			// CellData must be a UserRecord. The as cast leaves mUser null for any other type, and
			// SetPanel then reads members from it.
			mUser = CellData as InfiniteDungeonUI.UserRecord;
			SetData();
		}

		public void SetData()
		{
			SetLabel();
			SetPanel();
		}

		void SetPanel()
		{
			mName.text = References._GamerData.GetShorter(mUser.mID);
			mFloorCount.text = StringTable.Get("$$LastFloor") + ": " + mUser.mRecord.floor.ToString();
			mClearTime.text = StringTable.Get("$$LastTime") + ": " + mUser.mRecord.GetTime();
		}

		void SetLabel()
		{
		}
	}
}
