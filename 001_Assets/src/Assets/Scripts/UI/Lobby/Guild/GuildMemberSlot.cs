/*
 * Grid cell for one guild member or applicant, whose numeric type picks one of four modes: plain
 * list, approval, delegation or kick-out. SetData draws the member and shows the one button group
 * for that mode. The button handlers open a yes/no dialog, then send a Delegate, KickOut or
 * Approve request for this member. Each response updates local guild data (master, members,
 * applicant list) and asks the guild member panel to reload a list. The grid reuses cells, so
 * mMember changes whenever UpdateData rebinds one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using static Fensanix.Util;
using Torvaria.Net.Request;
//using QgsInfo;
using Torvaria.Net;

namespace Torvaria
{
    public class GuildMemberSlot : UIReuseScrollViewCell
    {
        public UISprite     mIcon;
        public UILabel      mName;
        public UILabel      mLevel;
        public UILabel      mAccessTime;
        public UILabel      mPosition;
        public UILabel      mActivePoint;
        public UISprite     mPosSprite;
        public UILabel      mActievePointLabel;
        public UILabel[]    mBtnLabels;
        public GameObject[] mBtnLists;
        public GameObject   mActivePointObj;
        public UISprite     mPostionBack;
        public UISprite     mBack;

        /// <summary>
        /// Background widths: 575 for every mode except Approve, which uses 524.
        /// </summary>
        private int OriWidth = 575;
        private int ApproveWidth = 524;

        private MemberSlotType  mSlotType;
        private Member          mMember;
        /// <summary>
        /// Member captured when an approve or reject is confirmed, so the response acts on that
        /// member even if the cell has since been rebound to another.
        /// </summary>
        private Member          AproveMember;

        /// <summary>
        /// Order matters: the value is cast from the member's type and used as an index into
        /// mBtnLists, so List is 0, Approve 1, Delegation 2 and KickOut 3.
        /// </summary>
        public enum MemberSlotType
        {
            List,
            Approve,
            Delegation,
            KickOut,
        }

        public override void UpdateData(object CellData, int index)
        {
            mMember = CellData as Member;

            SetData();
        }

        public void SetData()
        {
            SetLabel();

            mIcon.spriteName = References.GetIconName(mMember.mIcon);
            // The member's type sets the mode; it must be 0 to 3 because it indexes mBtnLists
            // below.
            mSlotType = (GuildMemberSlot.MemberSlotType)mMember.mType;
            mName.text = References._GamerData.GetShorter(mMember.mID);
            mLevel.text = "Lv." + mMember.mLevel.ToString();
            mAccessTime.text = StringTable.Get("$$Final") + StringTable.Get("$$Access") + StringTable.Get("$$Hour") + ": " + References.GetAccessTime(mMember.mLastmodified);

            // The default position is member, with sprite ButtonE; a master gets the master label
            // and ButtonC instead.
            if (mPosition != null)
                mPosition.text = StringTable.Get("$$GuildPeople");
            mPostionBack.spriteName = "ButtonE";
            if (true == mMember.IsMaster)
            {
                mPosition.text = StringTable.Get("$$Master");
                mPostionBack.spriteName = "ButtonC";
            }

            // Hides every button group, then shows the one whose index equals the mode, so mode 3
            // shows mBtnLists[3].
            for (int i = 0; i < mBtnLists.Length; ++i)
                mBtnLists[i].SetActive(false);
            mBtnLists[(int)mSlotType].SetActive(true);

            // Activity points are shown in every mode except Approve.
            mActivePointObj.SetActive(mSlotType == MemberSlotType.List || mSlotType == MemberSlotType.Delegation || mSlotType == MemberSlotType.KickOut);
            if (mSlotType == MemberSlotType.List || mSlotType == MemberSlotType.Delegation || mSlotType == MemberSlotType.KickOut)
                mActivePoint.text = mMember.mActivePoint.point.ToString();

            // A master shown in kick-out or delegation mode gets the group at index 0 instead, so
            // those actions are not offered on the master.
            if (true == mMember.IsMaster)
            {
                if (mSlotType == MemberSlotType.KickOut || mSlotType == MemberSlotType.Delegation)
                {
                    mBtnLists[(int)mSlotType].SetActive(false);
                    mBtnLists[0].SetActive(true);
                }
            }

            if (mSlotType == MemberSlotType.Approve)
                mBack.width = ApproveWidth;
            else
                mBack.width = OriWidth;
        }

        /// <summary>
        /// Button captions are fixed by index: 0 delegation, 1 approve, 2 reject, 3 kick-out.
        /// </summary>
        public void SetLabel()
        {
            mActievePointLabel.text = StringTable.Get("$$Guild") + StringTable.Get("$$ActivePoint");
            mBtnLabels[0].text = StringTable.Get("$$Delegation");
            mBtnLabels[1].text = StringTable.Get("$$Approve");
            mBtnLabels[2].text = StringTable.Get("$$NoAprove");
            mBtnLabels[3].text = StringTable.Get("$$KickOut");
        }

        public void Refresh()
        {
            if (mMember != null)
                SetData();
        }

        /// <summary>
        /// Opens the member message panel only when the viewing player is master of their guild and
        /// the clicked member is not a master.
        /// </summary>
        private void OnClickMemeber()
        {
            if (false == References._GamerData.myGuild.IsMaster)
                return;

            if (true == mMember.IsMaster)
                return;

            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.mGuildMsgUI.Show(mMember, mSlotType);
        }

        public void OnClickDelegation()
        {
            // The dialog's yes button sends the request; no runs the empty Cancel.
            References.Inst.sysMsgUI.SetFuncYes(YesDelegation, null);
            References.Inst.sysMsgUI.SetFuncNo(Cancel, null);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$DelegationConfirmation"), false);
        }

        void YesDelegation(params object[] _params)
        {
             
                NetworkProcessor.Inst.Request( new Torvaria.Net.Request.Guild.Admin.Delegate(References._GamerData.myGuild.mNum, mMember.mNum), OnResponseDelegation );

        }

        void Cancel(params object[] _params)
        {
        }

        /// <summary>
        /// On success, the new master data from data.guilds is copied into the player's guild, then
        /// the guild info panel and the member list are refreshed.
        /// </summary>
        void OnResponseDelegation(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            ServerDataScheme.Guild JsonGuild = JsonMapper.ToObject<ServerDataScheme.Guild>(_msg.data["guilds"].ToJson());
            References._GamerData.myGuild.SetMaster(JsonGuild);

            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.Refersh();
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.RefershList(1, MemberSlotType.List);
        }

        public void KickOut()
        {
            References.Inst.sysMsgUI.SetFuncYes(YesKickOut, null);
            References.Inst.sysMsgUI.SetFuncNo(Cancel, null);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$MemberKickOut"), false);
        }

        void YesKickOut(params object[] _params)
        {
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.Admin.KickOut(References._GamerData.myGuild.mNum, mMember.mNum), OnResponseKickOut);
        }

        void OnResponseKickOut(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            // The removed member is identified by data.guilds.nick, converted with UTF8toKorean
            // before it is looked up in the local guild.
            string member_ID = _msg.data["guilds"]["nick"].ToString();
            References._GamerData.myGuild.DeleteMember(References.UTF8toKorean(member_ID));

            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.RefershList(1, MemberSlotType.KickOut);
        }

        public void Approve()
        {
            // When IsJoinGuild reports false, the member-limit message is shown and no dialog
            // opens.
            if (References._GamerData.myGuild.IsJoinGuild() == false)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$MaxGuilMember"));
                return;
            }

            References.Inst.sysMsgUI.SetFuncYes(YesApprove, null);
            References.Inst.sysMsgUI.SetFuncNo(Cancel, null);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$ApproveConfirmation"), false);
        }

        public void NoApprove()
        {
            References.Inst.sysMsgUI.SetFuncYes(YesNoApprove, null);
            References.Inst.sysMsgUI.SetFuncNo(Cancel, null);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$PlayerNoAprove"), false);
        }

        void YesApprove(params object[] _params)
        {
             
                AproveMember = mMember;
                // Approve and reject use the same request; the last argument is 1 to approve and 0
                // to reject.
                NetworkProcessor.Inst.Request( new Torvaria.Net.Request.Guild.Admin.Approve(References._GamerData.myGuild.mNum, mMember.mNum, 1), OnResponseApprove );
        }

        void YesNoApprove(params object[] _params)
        {
             
                AproveMember = mMember;
                NetworkProcessor.Inst.Request( new Torvaria.Net.Request.Guild.Admin.Approve(References._GamerData.myGuild.mNum, mMember.mNum, 0), OnResponseNoApprove );
        }

        void OnResponseApprove(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                // An applicant who has already joined elsewhere is still taken off the applicant
                // list and the list is reloaded; member-limit and cooldown failures only show a
                // message.
                if(_msg.result == Define.ServerResult.ERR_FAILED_GUILD_ALREADY_JOIN)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildLeader_AllreadyJoin"));
                    LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.DeleteApplyPerson(mMember.mNum.ToString());
                    LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.RefershList(3, MemberSlotType.Approve);
                    return;
                }
                else if(_msg.result == Define.ServerResult.ERR_FAILED_GUILD_MEMBER_MAX)
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$MaxGuilMember"));

                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_WAIT_COOLTIME)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildCanNotJoin"));
                }

                return;
            }
         
            
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            // On success, the applicant is removed by number. The returned member nick, when
            // present, is added to the local guild under that converted name, using the captured
            // member's data.
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.DeleteApplyPerson(AproveMember.mNum.ToString());

            ServerDataScheme.Member JsonMember = JsonMapper.ToObject<ServerDataScheme.Member>(_msg.data["guilds"].ToJson());

            if (!string.IsNullOrEmpty(JsonMember.nick))
                References._GamerData.myGuild.SetMember(References.UTF8toKorean(JsonMember.nick), AproveMember);

            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.RefershList(3, MemberSlotType.Approve);

        }

        void OnResponseNoApprove(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            // A rejection only drops the applicant and reloads the approval list.
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.DeleteApplyPerson(AproveMember.mNum.ToString());
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.RefershList(3, MemberSlotType.Approve);
        }

    }
}
