/*
 * Fills a reused scroll cell with one PvP ranking entry: rank, shortened nickname, power and icon
 * sprite. Clicking its button opens the opponent info screen with that entry.
 */
using System;
using UnityEngine;
using Fensanix;
using LitJson;

namespace Torvaria
{
	public class PvPRankingSlot : UIReuseScrollViewCell
	{
		public UISprite mIcon;
		public UILabel mName;
		public UILabel mPower;
		public UILabel mRanking;
		public UILabel mRankLabel;
		public UILabel mInfoBtnLabel;

		PvPUI.Match mPlayerInfo;

		public override void UpdateData(System.Object CellData, int index)
		{
			// The direct cast throws InvalidCastException unless CellData is a PvPUI.Match. The
			// stored entry is what the info button passes on.
			mPlayerInfo = (PvPUI.Match)CellData;
			mRanking.text = mPlayerInfo.mRank.ToString();
			mRankLabel.text = StringTable.Get("$$Rank");
			mInfoBtnLabel.text = StringTable.Get("$$Information");
			mName.text = References._GamerData.GetShorter(mPlayerInfo.mNickName);
			mPower.text = StringTable.Get("$$GuardianPower") + ": " + mPlayerInfo.mPower;
			
			
			mIcon.spriteName = mPlayerInfo.mIcon;
		}

		public void OnClickSuperiorMatcherInfo()
		{
			LobbySceneLogic.Inst.contentUpperObject.mPvPUpperUI.mMatchPlayerInfoUI.Show(mPlayerInfo);
		}
	}
}
