/*
 * Shows the detailed view of two VIP packages for a level, each in its own grid with its original
 * and sale crystal prices. The one-time package is loaded with the level number, and the weekly
 * package with the level plus 100. Each grid has a pool of reward slot objects and a running count
 * of used slots. SetReward shows every pooled slot and fills the gold slot first. SetItem fills
 * one slot per item, grows the pool when it runs out, and hides the leftover slots. Init must
 * reset both counts before these calls, because the pool is indexed by the count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Torvaria
{
    public class VipDetailGoods : MonoBehaviour 
	{   
		/// <summary>
		/// Groups the labels of one package's title and prices, so SetInfo can fill either package.
		/// </summary>
		[System.Serializable]
		public class GoodsCrystalInfo
		{
			public UILabel mTitle;
			public UILabel mOriCrystal;
			public UILabel mCrystal;
			public UILabel mOriLabel;
			public UILabel mSaleLabel;
		}

        public UIGrid mOnceGrid;
        public UIGrid mWeekGrid;
        public GameObject mReward;
        public GoodsCrystalInfo mOnceInfo;
        public GoodsCrystalInfo mWeekInfo;

        /// <summary>
        /// Slot pools that are kept across Init calls; only ClearIcon empties them.
        /// </summary>
        List<GameObject> mItemOnceIcons = new List<GameObject>();
        List<GameObject> mItemWeekIcons = new List<GameObject>();

        /// <summary>
        /// Index of the next free slot in each pool during one fill.
        /// </summary>
        int mOnceCount = 0;
        int mWeekCount = 0;

        /// <summary>
        /// Creates a new slot from the mReward prefab under the grid, fills it and shows it, then
        /// adds it to the pool so later fills reuse it.
        /// </summary>
        void AddIcon(AttendUI.AttendRewardData _Data, UIGrid _Gird, ref List<GameObject> _ItemIcons)
        {
            GameObject item = Fensanix.Util.InstantiatePrefab(mReward, _Gird.transform);
            item.GetComponent<AttendRewardSlot>().Init(_Data);
            item.SetActive(true);
            _ItemIcons.Add(item);
        }

        public void Init(int _VipLevel)
        {
            mOnceCount = 0;
            mWeekCount = 0;
            
            SetOnceItem(_VipLevel);
            SetWeekItem(_VipLevel);
        }

        void SetOnceItem(int _VipLevel)
        {
            VipOnceEvent.VipPackage Package = new VipOnceEvent.VipPackage();
            this.mOnceInfo.mTitle.text = StringTable.Get("$$VipPackageTitle");
            
            Package.SetItem(_VipLevel);
            SetReward(Package, this.mOnceGrid, ref this.mItemOnceIcons, ref this.mOnceCount);
            SetItem(Package, this.mOnceGrid, ref this.mItemOnceIcons, ref this.mOnceCount);

            SetInfo(Package, ref this.mOnceInfo);

            // Lays out the grid again after slots were added, refilled or hidden.
            this.mOnceGrid.Reposition();
        }

        void SetWeekItem(int _VipLevel)
        {
            // Weekly packages use the level plus 100 as their key, so level 3 loads package 103.
            int WeekVip = _VipLevel + 100;
            this.mWeekInfo.mTitle.text = StringTable.Get("$$VipWeekGoodsTitle");
            VipOnceEvent.VipPackage Package = new VipOnceEvent.VipPackage();
            Package.SetItem(WeekVip);
            SetReward(Package, this.mWeekGrid, ref this.mItemWeekIcons, ref this.mWeekCount);
            SetItem(Package, this.mWeekGrid, ref this.mItemWeekIcons, ref this.mWeekCount);

            SetInfo(Package, ref this.mWeekInfo);

            this.mWeekGrid.Reposition();
        }

		void SetInfo(VipOnceEvent.VipPackage _Package, ref GoodsCrystalInfo _Info)
		{
			_Info.mOriLabel.text = StringTable.Get("$$PrimeCost");
			_Info.mSaleLabel.text = StringTable.Get("$$SaleCost");
			
			_Info.mOriCrystal.text = _Package.mOriCrystal.ToString();
			_Info.mCrystal.text = _Package.mCrystal.ToString();
		}

        void SetReward(VipOnceEvent.VipPackage _Package, UIGrid _Gird, ref List<GameObject> _ItemIcons, ref int _Count)
        {
            // Every pooled slot is shown first; SetItem then hides the ones past the final count.
            for (int i = 0; i < _ItemIcons.Count; ++i)
            {
                _ItemIcons[i].SetActive(true);
            }

            if (_Package.mGold > 0)
            {
                AttendUI.AttendRewardData AttendData = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, _Package.mGold);

                // When the pool has no slot at index _Count, a new slot is created. For example,
                // with a pool of 2 and a count of 2, a third slot is added.
                if (_Count + 1 > _ItemIcons.Count)
                {
                    AddIcon(AttendData, _Gird, ref _ItemIcons);
                }
                else
                {
                    _ItemIcons[_Count].GetComponent<AttendRewardSlot>().Init(AttendData);
                }
                _Count++;
            }
        }

        void SetItem(VipOnceEvent.VipPackage _Package, UIGrid _Gird, ref List<GameObject> _ItemIcons, ref int _Count)
        {
            // With no item list, only the gold slot (if there is one) stays visible, and every
            // later pooled slot is hidden.
            if (_Package.mItems == null)
            {
                for (int i = _Count; i < _ItemIcons.Count; ++i)
                {
                    _ItemIcons[i].SetActive(false);
                }
                return;
            }

            foreach (ServerDataScheme.NItem _Item in _Package.mItems)
            {
                AttendUI.AttendRewardData AttendData = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item, _Item.item_no, _Item.count);

                if (_Count + 1 > _ItemIcons.Count)
                {
                    AddIcon(AttendData, _Gird, ref _ItemIcons);
                }
                else
                {
                    _ItemIcons[_Count].GetComponent<AttendRewardSlot>().Init(AttendData);
                }
                _Count++;    
            }

            // Hides slots left over from an earlier, larger fill; for example, a pool of 5 with 3
            // used hides slots 3 and 4.
            for (int i = _Count; i < _ItemIcons.Count; ++i)
            {
                _ItemIcons[i].SetActive(false);
            }
        }

        /// <summary>
        /// Destroys every child of both grids and empties the pools, so the next Init builds its
        /// slots from scratch. Destroy takes effect at the end of the frame, but the pools are
        /// cleared at once so no dying slot is reused.
        /// </summary>
        public void ClearIcon()
        {
            foreach (Transform child in this.mOnceGrid.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (Transform child in this.mWeekGrid.transform)
            {
                Destroy(child.gameObject);
            }

            mItemOnceIcons.Clear();
            mItemWeekIcons.Clear();
        }
    }
}
