/*
 * Grid cell that draws one Mail. The reusable grid hands each cell its data through UpdateData,
 * which casts it to Mail and fills title, sender, time, selection mark and one representative
 * reward. OnClick passes the cell's mail to NoticeListUI through the lobby's mail UI, which sets
 * selection and opens the mail.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Torvaria
{
    //우편 한 통 (NoticeListUI 그리드의 셀)
    public class MailSlot : UIReuseScrollViewCell
    {
        public UILabel      mTitle;
        public UILabel      mSender;
        public UILabel      mTime;
        public UISprite     mIcon;          //보상 아이콘
        public UILabel      mRewardCount;
        public GameObject   mSelect;

        private Mail        mMail;

        public Mail mail { get { return mMail; } }

        public override void UpdateData(object CellData, int index)
        {
            // The cast yields null for data that is not a Mail; SetData then returns and the
            // labels keep their previous text.
            mMail = CellData as Mail;
            SetData();
        }

        void SetData()
        {
            if (mMail == null)
            {
                return;
            }

            mTitle.text = mMail.mTitle;
            if (mSender != null)
            {
                // An empty sender id is shown as the localized $$Manager string.
                mSender.text = string.IsNullOrEmpty(mMail.mSenderId) ? StringTable.Get("$$Manager") : mMail.mSenderId;
            }
            if (mTime != null)
            {
                // A timestamp of 0 or below leaves the time label blank.
                mTime.text = (mMail.mLastmdified > 0) ? References.GetAccessTime(mMail.mLastmdified) : string.Empty;
            }
            if (mSelect != null)
            {
                // IsSelect is set by NoticeListUI.OnClickMail on every listed mail, so only the
                // clicked mail shows the mark.
                mSelect.SetActive(mMail.IsSelect);
            }

            SetReward();
        }

        //대표 보상 하나
        void SetReward()
        {
            // Picks one reward by fixed priority: gacha tickets, jewel, gold, leaf, PvP points,
            // SPvP points, then the first item; a mail with jewel 50 and gold 1000 shows
            // IconCryolite with x50.
            string sprite = string.Empty;
            int count = 0;

            if (mMail.mGachaTickets != null && mMail.mGachaTickets.Count > 0)
            {
                sprite = "IconTicket";
                // Sums every ticket entry; the ticket mails built by NoticeListUI hold one entry
                // of 1, so they show x1.
                foreach (int c in mMail.mGachaTickets.Values) count += c;
            }
            else if (mMail.mJewel > 0) { sprite = "IconCryolite"; count = mMail.mJewel; }
            else if (mMail.mGold > 0) { sprite = "IconGold"; count = mMail.mGold; }
            else if (mMail.mLeaf > 0) { sprite = "IconLeaf"; count = mMail.mLeaf; }
            else if (mMail.mPvPPoint > 0) { sprite = "IconGold_G"; count = mMail.mPvPPoint; }
            else if (mMail.mSPvPPoint > 0) { sprite = "IconGold_HG"; count = mMail.mSPvPPoint; }
            else if (mMail.mItems != null)
            {
                // Only the first entry of the items dictionary is used; break leaves after it.
                foreach (Torvaria.ServerDataScheme.NItem item in mMail.mItems.Values)
                {
                    Fensanix.ANewGDR.AData td = GameDataRepository.Inst.GetItemTableData(item.item_no);
                    sprite = (td != null) ? td.GetValue(ItemTableKey.icon) : string.Empty;
                    count = item.count;
                    break;
                }
            }

            if (mIcon != null)
            {
                // The icon is hidden when no reward matched, and a count of 0 leaves the count
                // label empty.
                mIcon.gameObject.SetActive(!string.IsNullOrEmpty(sprite));
                mIcon.spriteName = sprite;
            }
            if (mRewardCount != null)
            {
                mRewardCount.text = (count > 0) ? "x" + count.ToString() : string.Empty;
            }
        }

        public void OnClick()
        {
            // Selection and opening are handled by the list, which owns the mail list and the
            // content popup.
            LobbySceneLogic.Inst.mailUpperObject.mMailUI.mNoticeListUI.OnClickMail(mMail);
        }
    }
}
