/*
 * Shows every guardian collection as a reusable grid of CollectionBuffSlot cells. OnShow rebuilds
 * the grid from the player's collection infos once per showing. The IsShow flag ignores repeated
 * OnShow calls until Hide clears it again.
 */
using UnityEngine;

namespace Torvaria
{
    public class GuardianCollectionBuffUI : BaseSceneUI
    {
        public UIReuseGrid mSlotGrid;
        public UILabel mTitle;

        private bool IsShow;

        void Start()
        {
            SetLabel();
        }

        protected override void OnShow(object _param)
        {
            if (IsShow) return;

            IsShow = true;

            SetColletion();
        }

        void SetColletion()
        {
            // The grid is initialised only while it has no children, that is on first use; later
            // showings reuse the cells created then.
            if (mSlotGrid.transform.childCount == 0)
            {
                mSlotGrid.InitData(null, null, string.Empty);
            }

            mSlotGrid.ClearItem();

            // One grid item per collection info, in the dictionary's enumeration order; each
            // CollectionBuffSlot cell binds one of them.
            foreach (GuardianCollectionInfo _Info in References._GamerData.guardians.mGuardianCollectionInfos.Values)
            {
                mSlotGrid.AddItem(_Info);
            }

            mSlotGrid.UpdateAllCellData();
            mSlotGrid.ResetPosition();
        }

        void SetLabel()
        {
            mTitle.text = StringTable.Get("$$CollectionBuff");
        }

        public override void Hide()
        {
            IsShow = false;
            base.Hide();
        }
    }
}
