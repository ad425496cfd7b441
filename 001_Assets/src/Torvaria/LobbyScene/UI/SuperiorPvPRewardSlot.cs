/*
 * Fills a reusable scroll cell with one super-PvP match entry (rank, short nickname, power and
 * icon) and opens that player's info panel when its button is clicked.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    public class SuperiorPvPRewardSlot : UIReuseScrollViewCell
    {
        public UISprite mIcon;
        public UILabel mName;
        public UILabel mPower;
        public UILabel mRanking;
        public UILabel mRankLabel;
        public UILabel mInfoBtnLabel;

        SuperiorPvPUI.Match mPlayerInfo;

        public override void UpdateData(object CellData, int index)
        {
            // The cell data must be a SuperiorPvPUI.Match, or the cast throws.
            mPlayerInfo = (SuperiorPvPUI.Match)CellData;
            mRanking.text = mPlayerInfo.mRank.ToString();  

            mRankLabel.text = StringTable.Get("$$Rank");
            mInfoBtnLabel.text = StringTable.Get("$$Information");

            mName.text = References._GamerData.GetShorter(mPlayerInfo.mNickName);
            mPower.text = StringTable.Get("$$GuardianPower") + ": " + mPlayerInfo.GetPower().ToString();
            mIcon.spriteName = mPlayerInfo.mIcon;
        }

        /// <summary>
        /// Passes the Match stored by the last UpdateData, so the panel shows whichever entry this
        /// cell currently holds.
        /// </summary>
        public void OnClickSuperiorMatcherInfo()
        {
            LobbySceneLogic.Inst.contentUpperObject.mPvPUpperUI.mMatchPlayerInfoUI.Show(mPlayerInfo);
        }
    }
}
