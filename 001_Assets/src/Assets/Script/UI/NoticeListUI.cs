/*
 * Builds and shows the mail list for one tab and handles selecting and deleting mails. SetList is
 * the only place mMails is replaced: GetMails builds it from the player's data and the grid is
 * refilled from it. Notice shows event mails that are open now; Present shows stored mails newest
 * first and then one mail per gacha ticket. OnClickMail marks the clicked mail and opens it in
 * GachaSubstanceUI. DeleteMails changes the player's data and then calls SetList again with the
 * stored tab, so the list always reflects that data.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Torvaria
{
    //우편 목록.. 선물 탭은 받은 우편(GamerData.mMails)과 소환권(mGachaTickets), 공지 탭은 열려 있는 이벤트 우편(mEventMails).
    public class NoticeListUI : BaseSceneUI
    {
        public UIReuseGrid          mMailGrid;
        public UIReuseScrollView    mMailView;
        public GachaSubstanceUI     mGachaSubstanceUI;      //우편 내용 (소환권 사용)
        public GameObject           mEmpty;                 //우편 없음
        public UILabel              mEmptyLabel;
        public UILabel              mCount;

        private MailUI.MailType     mType = MailUI.MailType.Present;
        private List<Mail>          mMails = new List<Mail>();

        public List<Mail> Mails { get { return mMails; } }

        public void SetList(MailUI.MailType _Type)
        {
            mType = _Type;
            // The tab is kept so DeleteMails can rebuild the same tab.
            mMails = GetMails(_Type);

            mMailGrid.ClearItem(false);
            foreach (Mail mail in mMails)
            {
                mMailGrid.AddItem(mail, false);
            }
            mMailGrid.UpdateAllCellData();
            mMailGrid.ResetPosition();

            if (mEmpty != null)
            {
                mEmpty.SetActive(mMails.Count == 0);
            }
            if (mEmptyLabel != null)
            {
                mEmptyLabel.text = (mMails.Count == 0) ? StringTable.Get("$$NoMail") : string.Empty;
            }
            if (mCount != null)
            {
                // The count includes the per-ticket mails, so two tickets of one kind add 2.
                mCount.text = mMails.Count.ToString();
            }
        }

        static List<Mail> GetMails(MailUI.MailType _Type)
        {
            List<Mail> list = new List<Mail>();
            if (References._GamerData == null)
            {
                // Without player data both tabs come out empty.
                return list;
            }

            if (_Type == MailUI.MailType.Notice)
            {
                foreach (Mail mail in References._GamerData.mEventMails.Values)
                {
                    // An event mail with no mNoticeInfo is always listed; one with it is listed
                    // only while IsOpen is true for nowTime cast to int.
                    if (mail.mNoticeInfo != null && !mail.mNoticeInfo.IsOpen((int)References._GamerData.nowTime))
                    {
                        continue;
                    }
                    // Mail is a reference type, so these fields are set on the stored event mail
                    // objects themselves.
                    mail.mType = Mail.EventType.TimeEvent;
                    mail.IsNotice = true;
                    list.Add(mail);
                }
                return list;
            }

            foreach (KeyValuePair<string, Mail> pair in References._GamerData.mMails)
            {
                Mail mail = pair.Value;
                // A missing id is filled from the dictionary key so that DeleteMails can find the
                // mail by that key.
                if (string.IsNullOrEmpty(mail.mMailId))
                {
                    mail.mMailId = pair.Key;
                }
                mail.mType = Mail.EventType.Normal;
                list.Add(mail);
            }
            // Sorts newest first before the tickets are added, so ticket mails always follow every
            // stored mail.
            list.Sort((a, b) => b.mLastmdified.CompareTo(a.mLastmdified));

            //소환권은 장마다 한 통
            foreach (KeyValuePair<int, int> ticket in References._GamerData.mGachaTickets)
            {
                // A ticket id 3 with count 2 yields two mails built from "3", with mIndex 0 and 1,
                // each holding {"3": 1}.
                for (int i = 0; i < ticket.Value; ++i)
                {
                    Mail mail = new Mail(ticket.Key.ToString());
                    mail.mIndex = i;
                    mail.mType = Mail.EventType.Normal;
                    mail.mTitle = StringTable.Get("$$SummonTicket");
                    mail.mBody = StringTable.Get("$$SummonTicketMsg");
                    mail.mGachaTickets = new Dictionary<string, int>();
                    mail.mGachaTickets.Add(ticket.Key.ToString(), 1);
                    list.Add(mail);
                }
            }

            // Mails without tickets get their list position as mIndex; ticket mails keep the
            // per-ticket index set above.
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].mGachaTickets == null || list[i].mGachaTickets.Count == 0)
                {
                    list[i].mIndex = i;
                }
            }
            return list;
        }

        //우편 하나를 누르면 내용을 연다.
        public void OnClickMail(Mail _Mail)
        {
            if (_Mail == null)
            {
                return;
            }

            foreach (Mail mail in mMails)
            {
                // Compares by reference, so exactly the clicked object is marked; the grid refresh
                // redraws every mark.
                mail.IsSelect = (mail == _Mail);
            }
            mMailGrid.UpdateAllCellData();

            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Button1);
            if (mGachaSubstanceUI != null)
            {
                // The popup is shown before the mail is set on it.
                mGachaSubstanceUI.Show(null);
                mGachaSubstanceUI.SetMail(_Mail);
            }
        }

        //받은 우편을 지운다 (소환권이면 한 장을 뺀다).
        public void DeleteMails(string _MailId, int _Index)
        {
            // The id is tried as a stored mail key first; otherwise it is parsed as a ticket id
            // and that ticket's count drops by one.
            if (References._GamerData.mMails.ContainsKey(_MailId))
            {
                References._GamerData.mMails.Remove(_MailId);
            }
            else
            {
                int ticketId;
                if (int.TryParse(_MailId, out ticketId) && References._GamerData.mGachaTickets.ContainsKey(ticketId))
                {
                    References._GamerData.mGachaTickets[ticketId]--;
                    // A count of 2 becomes 1 and stays; 1 becomes 0 and the ticket key is removed.
                    if (References._GamerData.mGachaTickets[ticketId] <= 0)
                    {
                        References._GamerData.mGachaTickets.Remove(ticketId);
                    }
                }
            }

            if (mGachaSubstanceUI != null)
            {
                // The content popup is closed before the list is rebuilt without the deleted mail.
                mGachaSubstanceUI.InGameUIClose();
            }

            SetList(mType);
        }
    }
}
