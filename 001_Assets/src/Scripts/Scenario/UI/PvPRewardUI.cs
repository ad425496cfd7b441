/*
 * Fills a scrollable grid with one reward entry per row of the arena reward table, for the shop
 * type passed to OnShow. Each row becomes a RewardSlot, the slots are sorted by their upper rank
 * bound, and one slot prefab is created for each; Hide empties the grid, so every show rebuilds
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Fensanix;
using static Fensanix.ANewGDR;
namespace Torvaria{
	public class PvPRewardUI : BaseSceneUI {


		public UITable mRewardGrid;
		public UIScrollView mRewardScrollView;

		public GameObject mRewardSlot; // 보상 인벤
		public UILabel mRewardDesc; // 랭크 아레나 보상 정보
		// Use this for initialization
		void Start () {
			SetLabel();
		}

		public void SetLabel()
		{
			mRewardDesc.text = StringTable.Get("$$PvPRewardMent");
		}

		void ClearIcon()
		{
			foreach (Transform obj in mRewardGrid.transform)
			{
				Destroy(obj.gameObject);
			}
		}

		void AddIcon(RewardSlot _RewardSlot)
		{
			var kRewardIcon = Util.InstantiatePrefab(mRewardSlot, mRewardGrid.transform);
			kRewardIcon.GetComponent<PvPRewardSlot>().SetData(_RewardSlot);
			kRewardIcon.SetActive(true);
		}


		/// <summary>
		/// on Show inherited
		/// </summary>
		protected override void OnShow (object _param)
		{
			// _param must box an int, or unboxing throws; the int is then converted to ShopType.
			var param = (ShopRandomUI.ShopType) (int) _param;
			SetRankReward (param);
		}

		public override void Hide ()
		{
			ClearIcon();
			base.Hide ();
		}
		public void UIClose()
		{
			Hide();
		}

		public void SetRankReward(ShopRandomUI.ShopType _Type)
		{
			// Clearing first keeps repeated calls from stacking a second copy of the list.
			ClearIcon ();
			AHandle RewardTH = GameDataRepository.Inst.GetArenaTableHanle();
			Hashtable RewardTable = GameDataRepository.Inst.GetArenaTableData();

			List<RewardSlot> RewardList = new List<RewardSlot>();
			foreach(DictionaryEntry kPair in RewardTable)
			{
				AData RewardTd = ANewGDR.Inst.GetData(RewardTH, (string)kPair.Key);

				RewardSlot slot = new RewardSlot();
				slot.SetItem(RewardTd, _Type);

				RewardList.Add(slot);
			}
			// Hashtable order is unspecified, so sorting gives a fixed display order, ascending by
			// mRankMax, e.g. 1, 3, 10.
			RewardList.Sort(new sortOnReward());

			foreach(RewardSlot _Reward in RewardList)
			{
				AddIcon(_Reward);
			}

			// Layout and the scroll reset run once, after every icon is in the grid.
			mRewardGrid.Reposition();
			mRewardScrollView.ResetPosition();
		}
		public class RewardSlot
		{
			public string mRanking;
			public int mRankMax;
			public int mCash;
			public int mGold;
			public int mPoint;
			public Inventory.Item[] mItems;
			public ShopRandomUI.ShopType mType;
			public void SetItem(AData _RewardTd, ShopRandomUI.ShopType _Type)
			{
				int RankMax = _RewardTd.GetValueInt(PvPRewardKey.rank_max);
				mRankMax = RankMax;
				int RankMin = _RewardTd.GetValueInt(PvPRewardKey.rank_min);

				// Equal bounds show one rank, e.g. min 1 and max 1 give "1" plus the rank text;
				// min 4 and max 10 give "4 ~ 10" plus the rank text.
				if(RankMax == RankMin)
				{
					mRanking = RankMax.ToString() + " " + StringTable.Get("$$Rank");
				}
				else
				{
					mRanking = RankMin.ToString() + " ~ " + RankMax.ToString() + " " + StringTable.Get("$$Rank");
				}


				mCash   = _RewardTd.GetValueInt(PvPRewardKey.cash);
				mGold   = _RewardTd.GetValueInt(PvPRewardKey.gold);
				mPoint  = _RewardTd.GetValueInt(PvPRewardKey.point);

				mItems = new Inventory.Item[PvPRewardKey.item_count];
				for(int i = 0; i < PvPRewardKey.item_count; ++i)
				{
					mItems[i] = new Inventory.Item();
					// Column names are a key prefix plus a 1-based suffix: slot i reads the prefix
					// followed by i+1, for i from 0 to item_count - 1.
					mItems[i].tableID 		= _RewardTd.GetValueInt(PvPRewardKey.item_0 + (i+1).ToString());
					mItems[i].stackCount 	= _RewardTd.GetValueInt(PvPRewardKey.itemcount_0 + (i+1).ToString());
				}

				mType = _Type;
			}
		}
		public class sortOnReward : IComparer<RewardSlot>
		{
			public int Compare(RewardSlot a, RewardSlot b)
			{
				// Ties return 0, and List.Sort is not stable, so rows with the same mRankMax may
				// appear in either order.
				if(a.mRankMax > b.mRankMax)
					return 1;
				else if(a.mRankMax < b.mRankMax)
					return -1;

				return 0;
			}
		}

	}
}
