/*
 * Chat window for world and guild modes, driven by ChattingManager. Show registers this window
 * with the manager and returns early if there is no connection. Otherwise it sets the channel, the
 * tabs and the chosen mode. SetChat(ChatToggle) shows that mode's notice and channel controls, and
 * ManagerChatSet passes message dictionaries along the same path that fills the grid. Sending
 * turns square brackets into parentheses and rejects banned words; Hide clears the grid and
 * unregisters from the manager.
 */
using System.Collections.Generic;
using UnityEngine;
using Torvaria.ServerDataScheme;
using Torvaria.Net.Request.Chat;

namespace Torvaria
{
    public class ChatUI : BaseSceneUI
    {
        public UIReuseGrid mChats;
        public UIReuseScrollView mChatsView;
        public UIInput mChatInput;
        public UIInput mChannelInput;

        public UILabel mChatCount;

        public UILabel mTitle;
        public UILabel mNotice;

        public GameObject mGuildTabObject;
        public UITabSlot[] mTabs;

        public UILabel mWorldBtnLabel;
        public UILabel mGuildBtnLabel;
        public UILabel mSendBtnLabel;

        public UILabel mCrystalCount;

        public UILabel mChannelDesc;

        public GameObject mCrystalUse;
        public GameObject mChannelObj;
        public GameObject mGuildChannelObj;

        string mNoticeText = null;
        int mLastIndex;
        ChatToggle mChatToggle;
        int mChatUserCount;
        int mChannel;

        int MaxChatCount = 28;
        int mChatCode = 101;
        int MaxChatUserCount = 10;
        /// <summary>
        /// The values match tab indices 0 and 1, which OnClickToggle and SetTabActive cast to and
        /// from.
        /// </summary>
        public enum ChatToggle
        {
            World,
            Guild,
        }

        void OnEnable()
        {

        }

        void Start()
        {
            // Registers with the chat manager at startup; Show registers again and Hide
            // unregisters by passing null.
            ChattingManager.getInstance().setChatUI(this.gameObject.GetComponent<ChatUI>());
        }

        public void SetTab()
        {
            // Only the first two tab slots are initialised, so mTabs needs at least two entries.
            mTabs[0].Init(0, StringTable.Get("$$Ticket"), OnClickToggle, false);
            mTabs[1].Init(1, StringTable.Get("$$RaidTicket"), OnClickToggle, false);
        }

        public void SetTabActive(int _Index)
        {
            // Turns on the toggle object of the tab at _Index and turns off all the others; an
            // out-of-range index turns every tab off.
            for (int i = 0; i < mTabs.Length; i++)
            {
                if (i == _Index)
                {
                    mTabs[i].SetToggleObj(true);
                }
                else
                {
                    mTabs[i].SetToggleObj(false);
                }
            }
        }

        public void Show(ChatToggle _Type)
        {
            ChattingManager.getInstance().setChatUI(this.gameObject.GetComponent<ChatUI>());
            // Without a connection nothing is shown and the back-button handler is not registered.
            if (!ChattingManager.getInstance().getConnected())
            {
                return;
            }
            References.SetUIHide(References.UIBack.Chetting, Hide);

            SetChannel();

            SetTab();
            SetTabActive((int)_Type);
            SetChat(_Type);

            ChattingManager.getInstance().Toggle((int)_Type);
        }

        public void SetChannel()
        {
            mChannel = ChattingManager.getInstance().channelNum;
            // The field shows the channel the manager reports, which ChangeChannel compares
            // against.
            mChannelInput.value = mChannel.ToString();
        }

        public void SetChat(ChatToggle _Type)
        {
            mChatToggle = _Type;
            if (_Type == ChatToggle.World)
            {
                mNoticeText = References._GamerData.notice;
                mNotice.text = "[" + StringTable.Get("$$Notice") + "]: " + mNoticeText;
                mChatCode = 501;
                mChatCode = 101;
                mChannelObj.SetActive(true);
                mGuildChannelObj.SetActive(false);
                mChannelDesc.text = StringTable.Get("$$ChannelUpMsg");
                ChattingManager.getInstance().ChatSet();
            }
            else if (_Type == ChatToggle.Guild)
            {
                mNoticeText = References._GamerData.myGuild.mNotice;
                mNotice.text = "[" + StringTable.Get("$$Notice") + "]: " + mNoticeText;
                mChatCode = 501;
                mChannelObj.SetActive(false);
                mGuildChannelObj.SetActive(true);
                mChannelDesc.text = StringTable.Get("$$GuildChatUp");
                ChattingManager.getInstance().GuildChatSet();
            }
            // An empty dictionary goes to the base Show overload, the same path ManagerChatSet
            // uses for real message sets.
            Dictionary<string,ServerDataScheme.ChatData> Chats = new Dictionary<string, ServerDataScheme.ChatData>();
            Show(Chats);
        }

        public void SetNotice(string _Notice)
        {
            // In world mode the notice label is updated; in guild mode the text is only stored in
            // References._GamerData.notice and the label is left unchanged.
            if(mChatToggle == ChatToggle.World)
            {
                mNoticeText = _Notice;
                mNotice.text = "[" + StringTable.Get("$$Notice") + "]: " + mNoticeText;
            }
            else if (mChatToggle == ChatToggle.Guild)
            {
                References._GamerData.notice = _Notice;
            }
        }
        public void SetLable()
        {
            mTitle.text = StringTable.Get("$$MenuChatting");
            mWorldBtnLabel.text = StringTable.Get("$$World");
            mGuildBtnLabel.text = StringTable.Get("$$MenuGuild");
            mSendBtnLabel.text = StringTable.Get("$$Send");
        }

        public void ManagerChatSet(Dictionary<string,Torvaria.ServerDataScheme.ChatData> Datas)
        {
            Debug.Log("managerChatset");
            Show(Datas);
        }

        public void Refersh()
        {
        }

        protected override void OnShow(object _param)
        {
            Dictionary<string, ServerDataScheme.ChatData> Chats = _param as Dictionary<string, ServerDataScheme.ChatData>;
            SetLable();
            // Init only records the current mode, so the mode set earlier by SetChat(ChatToggle)
            // is kept.
            Init(mChatToggle);
            // _param must be a Dictionary<string, ChatData>; anything else becomes null before
            // SetChat reads its values.
            SetChat(Chats);
        }

        void SetChatCount()
        {
            mChatUserCount = MaxChatUserCount - References._GamerData.mChatUserData.count;
            mChatCount.text = string.Empty;
            mCrystalUse.SetActive(false);
            if (mChatUserCount <= 0)
            {
                mCrystalUse.SetActive(true);
            }
            else
            {
                mChatCount.text = mChatUserCount + "/" + MaxChatUserCount;
            }
        }

        void Init(ChatToggle _Type)
        {
            mChatToggle = _Type;
            if (mChatToggle == ChatToggle.World)
            {
            }
            else if (mChatToggle == ChatToggle.Guild)
            {
            }
        }

        public void SetChat(Dictionary<string, ServerDataScheme.ChatData> _Datas)
        {
            if (mChats.transform.childCount == 0)
            {
                mChats.InitData(null, null);
            }

            mChats.ClearItem();

            List<ServerDataScheme.ChatData> list = new List<ServerDataScheme.ChatData>();

            foreach (var item in _Datas.Values)
            {
                mChats.AddItem(item);
            }

            mChats.UpdateAllCellData();
            // Sets the reset anchor to 1 when the list can scroll vertically and to 0 when it
            // fits, before ResetPosition applies it.
            if (mChatsView.canMoveVertically)
            {
                mChatsView.relativePositionOnReset.y = 1;
            }
            else
            {
                mChatsView.relativePositionOnReset.y = 0;
            }
            mChats.ResetPosition();
            mChats.UpdateAllCellData(); 
        }

        public void OnClickToggle(int _Index)
        {
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);

            // Reselecting the active tab plays the sound but changes nothing.
            if (mChatToggle == (ChatToggle)_Index)
            {
                return;
            }
            // Leaving world mode needs guild membership; an mNum of 0 or less counts as none and
            // shows a message instead.
            if (mChatToggle == ChatToggle.World && References._GamerData.myGuild.mNum <= 0)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildPossible"));
                return;
            }

            SetTabActive(_Index);

            if (_Index == 0)
            {
                SetChat(ChatToggle.World);
            }
            else if (_Index == 1)
            {
                SetChat(ChatToggle.Guild);
            }

            ChattingManager.getInstance().Toggle(_Index);
        }

        public void OnClickSendMsg()
        {
            // Empty input, and input matching the banned-word list, is not sent, and the input
            // field keeps its text.
            if (string.IsNullOrEmpty(mChatInput.value))
            {
                return;
            }

            if (StringTable.Inst.IsBanChattingList(mChatInput.value))
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NotAllowedWord"));
                return;
            }

            string text = mChatInput.value;
            // For example, "[red]hi" is sent as "(red)hi".
            text = text.Replace('[', '(');
            text = text.Replace(']', ')');

            if (mChatToggle == ChatToggle.World)
            {
                ChattingManager.getInstance().broadcastChat(text);
            }
            else if (mChatToggle == ChatToggle.Guild)
            {
                ChattingManager.getInstance().broadcastGuildChat(text);
            }
            mChatInput.value = string.Empty;
        }

        public void ChangeChannel()
        {
            Debug.Log("ChangeChanel");
            int tempChannel = 0;
            // Non-numeric input, or the number of the current channel, restores the field to the
            // manager's channel; any other number requests the change and rebuilds the chat for
            // the current mode.
            if (int.TryParse(mChannelInput.value, out tempChannel))
            {
                if (mChannel == tempChannel)
                {
                    SetChannel();

                    return;
                }
                ChattingManager.getInstance().ChangeChannel(References.serverGUID, tempChannel);
                SetChat(mChatToggle);
            }
            else
            {
                SetChannel();
            }
        }

        public void ChangeChannelName(string cName)
        {
            // Sets the channel field's text directly; ChangeChannel later parses it as a number.
            mChannelInput.value = cName;
        }

        public override void Hide()
        {
            mChats.ClearPrefab();

            mChats.ClearPrefab();
            window.SetActive(false);
            // Passes null to the manager, the reverse of the registration in Start and Show.
            ChattingManager.getInstance().setChatUI(null);
            References.SetUIStatue();
        }
    }
}
