/*
 * Shows the compact view of the one-time and weekly VIP packages for a level. It fills slots from
 * a pool: gold first, then one slot per item, with extra slots hidden. Each package label starts
 * with the purchasable text. It changes to a completed message when the level is at or below the
 * player's current VIP level and the player data reports that package as bought.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Torvaria
{
    public class VipSimpleGoods : MonoBehaviour
    {
        public UIGrid mOnceGrid;
        public UIGrid mWeekGrid;
        public GameObject mReward;
        public UILabel mOnceLabel;
        public UILabel mWeekLabel;

        List<GameObject> mItemOnceIcons = new List<GameObject>();
        List<GameObject> mItemWeekIcons = new List<GameObject>();

        bool IsNextLevel;

        int mOnceCount = 0;
        int mWeekCount = 0;

        void AddIcon(AttendUI.AttendRewardData _Data, UIGrid _Gird, ref List<GameObject> _ItemIcons)
        {
            GameObject item = Fensanix.Util.InstantiatePrefab(mReward, _Gird.transform);
            item.GetComponent<AttendRewardSlot>().Init(_Data);
            item.SetActive(true);
            _ItemIcons.Add(item);
        }

        /// <summary>
        /// The counts are reset before filling, because SetReward and SetItem index the pools by
        /// them.
        /// </summary>
        public void Init(int _VipLevel, bool _NextLevel)
        {
            mOnceCount = 0;
            mWeekCount = 0;
            IsNextLevel = _NextLevel;

            SetOnceItem(_VipLevel);
            SetWeekItem(_VipLevel);
        }

        void SetOnceItem(int _VipLevel)
        {
            VipOnceEvent.VipPackage Package = new VipOnceEvent.VipPackage();
            Package.SetItem(_VipLevel);
            SetReward(Package, this.mOnceGrid, ref this.mItemOnceIcons, ref this.mOnceCount);
            SetItem(Package, this.mOnceGrid, ref this.mItemOnceIcons, ref this.mOnceCount);
            SetBuyLabel(this.mOnceLabel, _VipLevel);
            SetOnceBuyLabel(_VipLevel);
            this.mOnceGrid.Reposition();
        }

        void SetWeekItem(int _VipLevel)
        {
            // Weekly packages are keyed by the level plus 100, so level 3 loads package 103.
            int WeekVip = _VipLevel + 100;
            VipOnceEvent.VipPackage Package = new VipOnceEvent.VipPackage();
            Package.SetItem(WeekVip);
            SetReward(Package, this.mWeekGrid, ref this.mItemWeekIcons, ref this.mWeekCount);
            SetItem(Package, this.mWeekGrid, ref this.mItemWeekIcons, ref this.mWeekCount);
            SetBuyLabel(this.mWeekLabel, _VipLevel);
            SetWeekBuyLabel(_VipLevel);
            this.mWeekGrid.Reposition();
        }

        /// <summary>
        /// Sets the default text; SetOnceBuyLabel and SetWeekBuyLabel run after it and may replace
        /// it.
        /// </summary>
        void SetBuyLabel(UILabel _Label, int _VipLevel)
        {
            _Label.text = StringTable.Get("$$BuyPossibility");
        }

        /// <summary>
        /// Levels above the player's current VIP level keep the default label, so BuyOncePackage is
        /// only asked about levels the player has reached.
        /// </summary>
        void SetOnceBuyLabel(int _VipLevel)
        {
            if (_VipLevel > References._GamerData.mVip.mLv)
                return;
            if (References._GamerData.mVip.BuyOncePackage(_VipLevel))
            {
                this.mOnceLabel.text = StringTable.Get("$$BuyComplete");
            }

        }
        
        /// <summary>
        /// Same rule for the weekly package: only levels at or below the player's VIP level can
        /// show as bought.
        /// </summary>
        void SetWeekBuyLabel(int _VipLevel)
        {
            if (_VipLevel > References._GamerData.mVip.mLv)
                return;
            if (References._GamerData.mVip.BuyWeekPackage(_VipLevel))
            {
                this.mWeekLabel.text = StringTable.Get("$$BuyComplete");
            }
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

                // When the pool has no slot at index _Count, a new slot is created. For example, a
                // pool of 1 with a count of 1 gains a second slot.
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
        /// cleared at once.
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
