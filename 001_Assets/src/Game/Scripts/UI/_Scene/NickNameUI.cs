/*
 * Drives the nickname creation window shown on the way into a server. Start wires the input box so
 * that its confirm action calls OnClickCreate. OnClickCreate checks the text locally against
 * emptiness, the non-word check and the ban list, and only then sends a Nick request. The reply
 * either shows a duplicate-name message or hands control back to the server selection UI through
 * SetUserInfo. Showing this window hides the server selection UI, and Close brings that UI back
 * with a locally chosen server.
 */
using UnityEngine;
using Torvaria.Msg;
using Torvaria.Net.Request.UserData;
using Torvaria.Net;

namespace Torvaria
{
    public class NickNameUI : BaseSceneUI
    {
        public ServerSelectUI mServerSelectUI;

        public InputBox mInputNick;
        public UILabel mNickCheckLabel;

        public UILabel mTitle;

        public GameObject mCrystalEvent;

        /// <summary>
        /// Set to true when a nickname request is sent, and back to false when the server reports
        /// that the name is taken.
        /// </summary>
        private bool IsClick = false;

        void Start()
        {
            IsClick = false;
            mTitle.text = StringTable.Get("$$CreateNickName");
            mInputNick.SetInput(StringTable.Get("$$CreateNick"), OnClickCreate);
            mInputNick.SetLabel(StringTable.Get("$$NickName"), StringTable.Get("$$Confirm"));
        }

        protected override void OnShow(object _param)
        {
            mServerSelectUI.Hide();

            // Clears any message left over from a previous attempt.
            mNickCheckLabel.text = string.Empty;
        }

        public override void Hide()
        {
            // Clears the typed text so that a reopened window starts empty.
            mInputNick.mInput.value = string.Empty;
            window.SetActive(false);
        }

        public void Close()
        {
            // The cookie is set first, then the local server is chosen and its result is passed to
            // the server selection UI before this window hides.
            Response.SetServerCookie();
            string _Result = mServerSelectUI.SetLocalSever();
            mServerSelectUI.Show(_Result);
            Hide();
        }

        public void OnClickShowCheck()
        {
            mServerSelectUI.SetUserInfo();
        }

        public void OnClickCreate()
        {
            // The checks run in order and stop at the first failure, each writing its own message.
            // Only text that passes all three reaches the server.
            if (string.IsNullOrEmpty(mInputNick.mInput.value) == true)
            {
                mNickCheckLabel.text = StringTable.Get("$$NoNickName");
                return;
            }
            else if (References.Inst.NonWordsNoMsg(mInputNick.mInput.value) == false)
            {
                mNickCheckLabel.text = StringTable.Get("$$NonWords");
                return;
            }
            else if (StringTable.Inst.IsBanChattingList(mInputNick.mInput.value) == true)
            {
                mNickCheckLabel.text = StringTable.Get("$$NotAllowedNick");
                return;
            }

            IsClick = true;

            string _Nick = mInputNick.mInput.value;
            // The nickname goes through References.KoreantoUTF8 before sending, and OnResponseNick
            // handles the reply.
            NetworkProcessor.Inst.Request(new Nick(References.KoreantoUTF8(_Nick)), OnResponseNick);
        }

        /// <summary>
        /// Has the same error handling as OnResponseNick, but on success it sends the current input
        /// as a Nick request, so it works as a check step chained in front of creation.
        /// </summary>
        private void OnResponseNickCheck(ResultRequestServer _msg)
        {
            if (Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_NICK_EXIST)
                {
                    mNickCheckLabel.text = StringTable.Get("$$NickNameOverLab");
                    IsClick = false;
                }
                return;
            }

            string _Nick = mInputNick.mInput.value;
            NetworkProcessor.Inst.Request(new Nick(References.KoreantoUTF8(_Nick)), OnResponseNick);
        }

        private void OnResponseNick(ResultRequestServer _msg)
        {
            // Only a duplicate-name result writes to the label. Any other failure returns without
            // changing it.
            if (Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_NICK_EXIST)
                {
                    mNickCheckLabel.text = StringTable.Get("$$NickNameOverLab");
                    IsClick = false;
                }
                return;
            }

            // After a successful creation, two analytics events are sent and the server selection
            // UI refreshes the user info.
            Igaw.FirstTime(IgawString.nickname_complete);
            Partytrack.sendEvent(60828);

            mServerSelectUI.SetUserInfo();
        }
    }
}
