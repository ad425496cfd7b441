/*
 * Mail box screen with a Present tab and a Notice tab. Show(MailType) stores the tab, and OnShow
 * wires the top menu's back action to Hide, sets up the tab buttons, draws the list from cached
 * data through SetTab and then requests Mail.Load from the server. The response replaces the
 * player's mails, updates the lobby mail notice and redraws whichever tab is current at that
 * moment. Tab clicks switch the tab through SetTab, and Hide closes the list's content popup
 * before the base hide.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Torvaria.Msg;

namespace Torvaria
{
    //전서구 (우편함).. 열 때 서버에서 우편(Mail.Load)을 받아 선물/공지 탭으로 보여준다.
    public class MailUI : BaseSceneUI
    {
        public enum MailType
        {
            Present = 0,    //선물 (우편, 소환권)
            Notice,         //공지 (이벤트 우편)
        }

        public NoticeListUI mNoticeListUI;
        public UITabSlot[]  mTabs;
        public UILabel      mTitle;

        private MailType    mMailType = MailType.Present;

        public MailType CurrentType { get { return mMailType; } }

        void Start()
        {
            if (mTitle != null)
            {
                mTitle.text = StringTable.Get("$$MenuMail");
            }
        }

        public void Show(MailType _Type)
        {
            mMailType = _Type;
            // The tab is stored before Show(null) because OnShow reads mMailType to pick the tab.
            Show(null);
        }

        protected override void OnShow(object _param)
        {
            // The top menu's back action is Hide, so leaving that way also closes the list popup.
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);

            if (mTabs != null)
            {
                string[] names = { "$$Present", "$$Notice" };
                // Tab index i doubles as the MailType value, 0 Present and 1 Notice; the loop
                // stops at the shorter of the two arrays.
                for (int i = 0; i < mTabs.Length && i < names.Length; ++i)
                {
                    if (mTabs[i] != null)
                    {
                        mTabs[i].Init(i, StringTable.Get(names[i]), OnClickTab);
                    }
                }
            }

            // The list is drawn from cached data right away and drawn again when the load response
            // arrives.
            SetTab(mMailType);
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Mail.Load(), OnResponseMails);
        }

        private void OnResponseMails(ResultRequestServer _msg)
        {
            // On an error response the cached list on screen is left as it is.
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                return;
            }

            // The "mails" object is re-serialized and mapped to a dictionary of
            // ServerDataScheme.Mail before being handed to SetMails.
            References._GamerData.SetMails(JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.Mail>>(_msg.data["mails"].ToJson()));
            LobbySceneLogic.Inst.ShowNotyifyMail();
            // Uses mMailType at response time, so a tab switched while waiting is the one redrawn.
            mNoticeListUI.SetList(mMailType);
        }

        public void OnClickTab(int _Index)
        {
            // Clicking the active tab does nothing and plays no sound.
            if ((int)mMailType == _Index)
            {
                return;
            }

            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);
            SetTab((MailType)_Index);
        }

        void SetTab(MailType _Type)
        {
            mMailType = _Type;

            if (mTabs != null)
            {
                for (int i = 0; i < mTabs.Length; ++i)
                {
                    if (mTabs[i] != null)
                    {
                        mTabs[i].SetToggleObj(i == (int)_Type);
                    }
                }
            }

            // The list is shown before it is filled for the new tab.
            mNoticeListUI.Show(null);
            mNoticeListUI.SetList(_Type);
        }

        public override void Hide()
        {
            // Closes the list's content popup first, so it does not stay open after the screen
            // hides.
            mNoticeListUI.InGameUIClose();
            base.Hide();
        }
    }
}
