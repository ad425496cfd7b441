/*
 * Shows one world-boss ranking row, either a guild member or a guild. IsMember must be set before
 * UpdateData, because it decides both the cast of the cell data and which fields are shown.
 * SetMember and SetGuild fill the name, icon, rank and points, clear the level text and hide the
 * first button.
 */
using UnityEngine;
//using UnityGuild;
using Torvaria;

namespace Torvaria
{
    public class WorldBossRankSlot : UIReuseScrollViewCell
    {
        public UISprite mIcon;
        public UISprite mGuildIcon;
        public UILabel mName;
        public UILabel mLv;
        public UILabel mRanking;
        public UILabel mPoint;

        public bool IsMember;

        public GameObject[] mBtns;
        public UILabel[] mBtnLabels;

        public Member mMember;
        public Guild mGuild;

        /// <summary>
        /// Only the field that matches IsMember is replaced; the other keeps whatever a previous
        /// update put there.
        /// </summary>
        public override void UpdateData(object CellData, int index)
        {
            if (IsMember == true)
                mMember = CellData as Member;
            else
                mGuild = CellData as Guild;

            SetData();
        }

        public void SetData()
        {
            // Exactly one of the two icons is visible, depending on IsMember.
            mIcon.gameObject.SetActive(IsMember);
            mGuildIcon.gameObject.SetActive(!IsMember);

            SetLabel();
            SetPanel();
        }

        void SetPanel()
        {
            if(IsMember == true)
                SetMember();
            else
                SetGuild();
        }

        void SetMember()
        {
            mName.text = References._GamerData.GetShorter(mMember.mID);
            mIcon.spriteName = References.GetIconName(mMember.mIcon);
            mLv.text = string.Empty;
            mRanking.text = mMember.mRecord.WorldBossRanking.ToString();
            // Points are shown with the localized point label after them.
            mPoint.text = mMember.mRecord.WorldBossPoint + " " + StringTable.Get("$$Point");
            mBtns[0].gameObject.SetActive(false);
        }

        void SetGuild()
        {
            mGuildIcon.spriteName = mGuild.mIconName;
            mName.text = mGuild.mName;
            mLv.text = string.Empty;
            mRanking.text = mGuild.mGuildRecord.WorldBossRanking.ToString();
            mPoint.text = mGuild.mGuildRecord.WorldBossPoint.ToString() + " " + StringTable.Get("$$Point");
            mBtns[0].gameObject.SetActive(false);
        }

        void SetLabel()
        {
            mBtnLabels[0].text = StringTable.Get("$$Information");
        }
    }
}
