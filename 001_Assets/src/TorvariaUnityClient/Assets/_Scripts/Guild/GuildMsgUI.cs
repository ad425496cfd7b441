/// <summary>
/// GuildMsgUI.cs
/// 
/// Message it approve or kickout.
/// </summary>

using UnityEngine;
using Fensanix;
using static Fensanix.Util;

namespace Torvaria
{
    /// <summary>
    /// GuildMsgUI
    /// </summary>
    public class GuildMsgUI : BaseSceneUI
    {
        /*
         * components
         */
        public UISprite mIcon;
        public UILabel mName;
        public UILabel mDesc;
        public UILabel mLv;

        public UILabel mOkBtnLabel;
        public UILabel mCancelBtnLabel;

        /*
         * const values
         */

        /*
         * static values
         */

        /*
         * values
         */
        private GuildMemberSlot.MemberSlotType mType;
        /// <summary>
        /// Set only by Show(Member, Type). OnShow and every request read it, so the popup must be
        /// opened through that overload.
        /// </summary>
        private Member mMember;

        public void Show(Member _Mem, GuildMemberSlot.MemberSlotType _Type)
        {
            // Approval is refused while the guild is full. For example, with a limit of 30 and 30
            // members, only the message appears and the popup stays closed.
            if (_Type == GuildMemberSlot.MemberSlotType.Approve && References._GamerData.myGuild.mMaxMemberCount <= References._GamerData.myGuild.GetMembers().Count)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$MaxGuilMember"));
                return;
            }
            mMember = _Mem;
            mType = _Type;
            Show(null);
        }

        void Start()
        {
            SetLabel();
        }

        #region Member Method

        /// <summary>
        /// OnShow
        /// </summary>
        protected override void OnShow(object _param)
        {
            // The member's ID and level are shown whatever the mode.
            mName.text = mMember.mID;            
            mLv.text = "Lv." + mMember.mLevel;
            
            // Only the Approve and List modes set the texts; any other mode keeps the texts from
            // the previous showing.
            if (mType == GuildMemberSlot.MemberSlotType.Approve)
            {
                mDesc.text = StringTable.Get("$$ApproveConfirmation");
                mOkBtnLabel.text = StringTable.Get("$$Approve");
                mCancelBtnLabel.text = StringTable.Get("$$NoAprove");
            }
            else if (mType == GuildMemberSlot.MemberSlotType.List)
            {
                mDesc.text = StringTable.Get("$$MemberKickOut");
                mOkBtnLabel.text = StringTable.Get("$$Confirm");
                mCancelBtnLabel.text = StringTable.Get("$$Cancel");
            }
        }

        private void SetLabel()
        {

        }

        /// <summary>
        /// Hide
        /// </summary>
        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// OnClickOk
        /// </summary>
        public void OnClickOk()
        {
            // OK asks for confirmation: Approve leads to approval, and List leads to kick-out.
            // Other modes do nothing.
            if (mType == GuildMemberSlot.MemberSlotType.Approve)
            {
                Approve();
            }
            else if (mType == GuildMemberSlot.MemberSlotType.List)
            {
                KickOut();
            }
        }

        public void OnClickCancel()
        {
            // Cancel in Approve mode asks to reject the applicant; in List mode it just closes the
            // popup.
            if (mType == GuildMemberSlot.MemberSlotType.Approve)
            {
                NoApprove();
            }
            else if (mType == GuildMemberSlot.MemberSlotType.List)
            {
                NoKickOut();
            }
        }

        #region Guild Approve & NoApprove

        private void Approve()
        {
            // Approval takes two steps: this popup, then a yes/no system dialog whose Yes sends
            // the request.
            References.Inst.sysMsgUI.SetFuncYes(YesApprove);
            References.Inst.sysMsgUI.SetFuncNo(Cancel);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$ApproveConfirmation"), false);
        }

        private void NoApprove()
        {
            References.Inst.sysMsgUI.SetFuncYes(YesNoApprove);
            References.Inst.sysMsgUI.SetFuncNo(Cancel);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$PlayerNoAprove"), false);
        }

        private void YesApprove(params object[] _params)
        {
            // Same request as YesNoApprove except for the final argument: 1 here and 0 there.
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.Admin.Approve(References._GamerData.myGuild.mNum, mMember.mNum, 1), OnResponseApprove);
        }

        private void YesNoApprove(params object[] _params)
        {
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.Admin.Approve(References._GamerData.myGuild.mNum, mMember.mNum, 0), OnResponseNoApprove);
        }

        /// <summary>
        /// Empty handler registered for No, so declining sends nothing.
        /// </summary>
        private void Cancel(params object[] _params)
        {
        }

        private void OnResponseApprove(Msg.ResultRequestServer _msg)
        {
            // On an error result, returns early and the popup stays open.
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result)) return;

            // 클라이언트 & Unity 서버 & 웹 서버 시간 동기화
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            // Removes the applicant under the number-string key that mApplise uses, which also
            // redraws the applicant list.
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.DeleteApplyPerson(mMember.mNum.ToString());
            // Reads guilds[0].members. The guild gains a member only when the returned nick is
            // non-empty, under the converted nick and the popup's Member.
            ServerDataScheme.Member newMember = LitJson.JsonMapper.ToObject<ServerDataScheme.Member>(_msg.data["guilds"][0]["members"].ToJson());
            if (!string.IsNullOrEmpty(newMember.nick))
            {
                References._GamerData.myGuild.SetMember(References.UTF8toKorean(newMember.nick), mMember);
            }
            // GuildMemberUI redraws according to its own stored tab.
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.Refresh(3);                
            Hide();
        }

        private void OnResponseNoApprove(Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result)) return;

            // 클라이언트 & Unity 서버 & 웹 서버 시간 동기화
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            // A rejection only removes the applicant; guild membership is untouched.
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.DeleteApplyPerson(mMember.mNum.ToString());
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.Refresh(3);
            Hide();
        }

        #endregion Guild Approve & NoApprove

        #region Guild KickOut & NoKickOut

        private void KickOut()
        {
            References.Inst.sysMsgUI.SetFuncYes(YesKickOut);
            References.Inst.sysMsgUI.SetFuncNo(Cancel);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$MemberKickOut"), false);
        }

        private void NoKickOut()
        {
            // Declining a kick-out closes the popup without contacting the server.
            Hide();
        }

        private void YesKickOut(params object[] _params)
        {
            // Sends the guild number and the target member's number.
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.Admin.KickOut(References._GamerData.myGuild.mNum, mMember.mNum), OnResponseKickOut);
        }

        private void OnResponseKickOut(Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result)) return;

            // 클라이언트 & Unity 서버 & 웹 서버 시간 동기화
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            // The member is removed by the converted nickname from the response, not by the
            // popup's stored Member.
            ServerDataScheme.Member tempMem = LitJson.JsonMapper.ToObject<ServerDataScheme.Member>(_msg.data["guilds"][0]["members"].ToJson());
            References._GamerData.myGuild.DeleteMember(References.UTF8toKorean(tempMem.nick));

            // The member list redraws according to GuildMemberUI's stored tab, then the popup
            // closes.
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.Refresh(1);
            Hide();
        }

        #endregion Guild KickOut & NoKickOut

        #endregion Member Method
    }
}
