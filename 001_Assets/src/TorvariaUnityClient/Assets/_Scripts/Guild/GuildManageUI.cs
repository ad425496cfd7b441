/// <summary>
/// GuildmanageUI.cs
/// 
/// Manage Guild.
/// Set Notice of Guild, Guild Level Up.
/// </summary>

using UnityEngine;
using System;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    /// <summary>
    /// Guild Manage UI
    /// </summary>
    public class GuildManageUI : BaseSceneUI
    {
        /*
         * components
         */
        public GuildNoticeUI mGuildNoticeUI;
        /// <summary>
        /// SetPanel calls Init on it with SetGuildDelegation as the callback, which forwards the
        /// toggle state to GuildMemberUI.
        /// </summary>
        public UIButtonLabel mGuildDelegationBtn;
        /// <summary>
        /// Hidden once the guild is at the highest level in the level table.
        /// </summary>
        public GameObject mLevelUpBtn;
        public UILabel mGuildLevel;                 // Guild Level
        public UILabel mGuildPoint;                 // Guild Point
        /// <summary>
        /// Shows the points required for the next level, or max-level text.
        /// </summary>
        public UILabel mGuildNextPoint;             // Guild Next Point
        public UILabel mApplyCountLabel;
        /// <summary>
        /// Needs at least two labels, because SetLabel writes indices 0 and 1.
        /// </summary>
        public UILabel[] mBtnLabels;
        public UILabel mGuildNoticeLabel;
        public UILabel mGuildMangeLabel;

        /*
         * static values
         */

        /*
         * values
         */
        private int mNeedPoint = 0;
        /// <summary>
        /// True from OnShow until Hide. It gates both the member-list redraw in Hide and
        /// ClickGuildDelegation.
        /// </summary>
        private bool IsShow = false;

        /// <summary>
        /// Start
        /// </summary>
        public void Start()
        {
            SetLabel();
        }

        #region Member Method

        /// <summary>
        /// Show
        /// </summary>
        public void Show()
        {           

        }

        /// <summary>
        /// Updates only the point label, leaving the level and next-level cost as they are.
        /// </summary>
        public void Refresh()
        {
            mGuildPoint.text = StringTable.Get("$$Guild") + StringTable.Get("$$Point") + ": " + References._GamerData.myGuild.mPoint.ToString();
        }

        /// <summary>
        /// OnShow
        /// </summary>
        protected override void OnShow(object _param)
        {
            // The flag is set before SetPanel, so Hide knows the panel was actually opened.
            IsShow = true;
            SetPanel();
        }

        /// <summary>
        /// Hide
        /// </summary>
        public override void Hide()
        {
            if (IsShow)
            {
                // When an open panel closes, asks GuildMemberUI to redraw its current tab; that
                // Refresh also drops a pending delegation mode back to List.
                LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.Refresh(GuildMemberSlot.MemberSlotType.List);           
            }
            IsShow = false;
            base.Hide();
        }

        #region Label Event

        private void SetLabel()
        {
            mGuildNoticeLabel.text = StringTable.Get("$$GuildTextChange");
            mGuildMangeLabel.text = StringTable.Get("$$GuildLevelManage");
            mBtnLabels[0].text = StringTable.Get("$$Level") + StringTable.Get("$$Up");
            mBtnLabels[1].text = StringTable.Get("$$NoticeChange");
        }

        /// <summary>
        /// Set Panel
        /// </summary>
        private void SetPanel()
        {
            // Refreshes the notice child, re-registers the delegation callback, then recomputes
            // the level data.
            mGuildNoticeUI.SetNotice();
            mGuildDelegationBtn.Init(StringTable.Get("$$Master") + " " + StringTable.Get("$$Delegation"), SetGuildDelegation);
            mGuildLevel.text = StringTable.Get("$$Guild") + StringTable.Get("$$Level") + ": " + References._GamerData.myGuild.mLevel;
            mGuildPoint.text = StringTable.Get("$$Guild") + StringTable.Get("$$Point") + ": " + References._GamerData.myGuild.mPoint;

            // Looks up the row for the next level. For example, a guild at level 3 reads row 4,
            // whose guild_point is the cost of reaching level 4.
            AData myAData_GuildLevelTable = GameDataRepository.Inst.GetGuildLevelTableData(References._GamerData.myGuild.mLevel + 1);

            // The button is shown by default and hidden only in the branch for a level past the
            // table's end.
            mLevelUpBtn.SetActive(true);
            // past the highest guild level in the level table
            if (myAData_GuildLevelTable == null)
            {
                // With no next level, the stored cost is set to 0 and the button is hidden.
                mNeedPoint = 0;
                mLevelUpBtn.SetActive(false);
                mGuildNextPoint.text = StringTable.Get("$$MaxCount") + " " + StringTable.Get("$$Level");
            }
            else
            {
                // mNeedPoint stays as stored until the next SetPanel. If the row holds 500 and the
                // guild has 420 points, OnClickLevelUp shows the not-enough-points message.
                mNeedPoint = myAData_GuildLevelTable.GetValueInt(GuildLevelTableKey.guild_point);
                mGuildNextPoint.text = mNeedPoint.ToString();
            }

        }

        #endregion Label Event

        #region Button Event
        /// <summary>
        /// Guild Delegation
        /// </summary>
        public void ClickGuildDelegation()
        {
            // The argument-less Init runs only while this panel is open.
            if (IsShow)
            {
                mGuildDelegationBtn.Init();
            }
        }

        public void SetGuildDelegation(Boolean _IsClick)
        {
            // Passes the button state straight through: true enters delegation mode, false goes
            // back to the normal list.
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.SetGuildDelegation(_IsClick);         
        }

        public void OnClickDelegation()
        {
            // Opens the member list's tab 1 in Delegation mode.
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.RefershList(1, GuildMemberSlot.MemberSlotType.Delegation);
        }

        /// <summary>
        /// OnClickChangeNotice
        /// </summary>
        public void OnClickChangeNotice()
        {
            mGuildNoticeUI.Show();
        }

        /// <summary>
        /// OnClickLevelUp
        /// </summary>
        public void OnClickLevelUp()
        {
            // Compares against the cost stored by the last SetPanel, so that method must have run
            // since the level last changed. For example, 300 points against a cost of 500 stops
            // here with a message.
            if (References._GamerData.myGuild.mPoint < mNeedPoint)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NoGuildPoint"));
                return;
            }

            // Both callbacks are registered before the dialog is shown, so choosing Yes sends the
            // level-up request and choosing No does nothing.
            References.Inst.sysMsgUI.SetFuncYes(YesLevelUp);
            References.Inst.sysMsgUI.SetFuncNo(Cancel);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$SetGearLevelUp"), false);
        }

        /// <summary>
        /// Cancel
        /// </summary>
        /// <param name="_params"></param>
        private void Cancel(params object[] _params)
        {
        }

        /// <summary>
        /// YesLevelUp
        /// </summary>
        /// <param name="_params"></param>
        private void YesLevelUp(params object[] _params)
        {
            // Sends only the guild number; OnResponseLevelUp handles the reply.
            NetworkProcessor.Inst.Request(new Net.Request.Guild.Admin.Level(References._GamerData.myGuild.mNum), OnResponseLevelUp);
        }
        #endregion Button Event

        #region Network Request & Response
        /// <summary>
        /// Response LevelUp
        /// </summary>
        /// <param name="_msg"></param>
        private void OnResponseLevelUp(Msg.ResultRequestServer _msg)
        {
            // On an error result, returns before touching any data, leaving the panel as it was.
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result)) return;

            // Passes the server's "now" value to NowTimePass.
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            // Maps "guilds" to a ServerDataScheme.Guild and applies its level. SetPanel then reads
            // the next level's cost based on the new level.
            ServerDataScheme.Guild myGuild = LitJson.JsonMapper.ToObject<ServerDataScheme.Guild>(_msg.data["guilds"].ToJson());
            References._GamerData.myGuild.SetGuildLevel(myGuild);
            SetPanel();
        }
        #endregion Network Request & Response

        #endregion Member Method
    }
}
