/*
 * Shows one guild-dungeon collection item in a slot: an icon, a name, the amount still needed and
 * a progress bar. SetData stores the item ID and three counts, and the chosen panel builder then
 * reads those stored fields. The in-game layout also shows the per-count figure in red, after the
 * name and in the amount label.
 */
using UnityEngine;

namespace Torvaria
{
    public class GuildCollectionSlot : MonoBehaviour
    {
        public UISprite mItemIcon;
        public UISprite mCharIcon;
        public UISprite mFrame;

        public UILabel mItemName;
        public UILabel mItemProgressAmount;

        public UIProgressBar mCollectionProgress;

        int mID;
        int mMaxCount;
        int mCount;
        int mPerCount;


        /// <summary>
        /// The four fields must be assigned before the panel builders run, because they read only
        /// the fields. _InGame chooses the layout with the per-count suffix.
        /// </summary>
        public void SetData(
            int _Id,
            int _MaxCount,
            int _Count,
            int _PerCount,
            bool _InGame)
        {
            mID = _Id;
            mMaxCount = _MaxCount;
            mCount = _Count;
            mPerCount = _PerCount;

            SetLabel();
            
            if (_InGame == true)
            {
                SetPanelInGame();
            }
            else
            {
                SetPanel();
            }
        }

        private void SetPanelInGame()
        {
            Fensanix.ANewGDR.AData table = GameDataRepository.Inst.GetItemTableData(mID);
            mItemIcon.spriteName = table.GetValue(ItemTableKey.icon);

            mItemName.text = StringTable.GetItemText(mID, ItemTableKey.name_str, table) + 
                "   [FF0000]" + 
                mPerCount.ToString() + 
                "[FFFFFF] " + StringTable.Get("$$GuilCollectionLabel");

            // Remaining is mMaxCount - mCount, floored at zero. For example, max 10, count 3 and
            // per 2 give "7/10 [FF0000](-2)", and a count of 12 shows "0/10". The [RRGGBB] tags
            // are NGUI label colour codes.
            mItemProgressAmount.text =
                ((mMaxCount - mCount) <= 0 ? 0 : (mMaxCount - mCount)).ToString() + "/" + mMaxCount.ToString() +
                    " [FF0000](-" + mPerCount.ToString() + ")";

            // The bar shows the fraction still remaining, not the fraction collected. Max 10 and
            // count 3 give 7/10 = 0.7.
            mCollectionProgress.value = (float)(mMaxCount - mCount <= 0 ? 0 : (mMaxCount - mCount)) / (float)mMaxCount;
        }

        private void SetPanel()
        {
            Fensanix.ANewGDR.AData table = GameDataRepository.Inst.GetItemTableData(mID);
            mItemIcon.spriteName = table.GetValue(ItemTableKey.icon);

            // Same as the in-game layout, but without the red per-count suffix in the name and
            // amount labels.
            mItemName.text = StringTable.GetItemText(mID, ItemTableKey.name_str, table);

            mItemProgressAmount.text = 
                ((mMaxCount - mCount) <= 0 ? 0 : (mMaxCount - mCount)).ToString() + "/" + mMaxCount.ToString();

            mCollectionProgress.value = (float)(mMaxCount - mCount <= 0 ? 0 : (mMaxCount - mCount)) / (float)mMaxCount;
        }

        private void SetLabel()
        {

        }
    }
}
