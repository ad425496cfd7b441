/// <summary>
/// GuildMemberUI.cs
/// </summary>

using UnityEngine;
using System;
using System.Collections.Generic;

namespace Torvaria
{
    /// <summary>
    /// Guild Member UI
    /// </summary>
    public class GuildMemberUI : BaseSceneUI
    {
        /*
         * components
         */
        public MyGuildSkillUI mMyGuildSkillUI;
        /// <summary>
        /// Shown only when tab 4 is selected.
        /// </summary>
        public GuildActivePointUI mGuildActivePointUI;
        /// <summary>
        /// Shown only when tab 5 is selected.
        /// </summary>
        public GuildAttendUI mGuildAttendUI;
        public GuildMsgUI mGuildMsgUI;
        public GuildMemberSlot mMemberSlot;                     // Guild Member Slot 

        public GameObject mGuildMemebers;                       // Guild Member
        /// <summary>
        /// One grid serves both the member list and the applicant list; each fill clears it and
        /// adds the rows again.
        /// </summary>
        public UIReuseGrid mGuildMemberGrid;
        public UIReuseScrollView mGuildMemberScrollView;
        /// <summary>
        /// Exactly one of this button and mGuildAppliseBtn ends up visible: this one for the member
        /// list, the other for the applicant list.
        /// </summary>
        public GameObject mGuildMemBtn;
        public GameObject mGuildAppliseBtn;

        public UILabel mMemberCount;                            // Guild Member Count
        public UILabel mAttendTime;                             // Guild Attend Time
        public UILabel mTodayAttendCount;                       // Guild Today Attend Count
        public UILabel mYesterdayAttendCount;                   // Guild Yesterday Attend Count
        public UILabel mMemberCountLabel;
        public UILabel mAttendTimeLabel;
        /// <summary>
        /// Needs at least two labels; SetLabel writes indices 0 and 1.
        /// </summary>
        public UILabel[] mBtnLabel;
        /// <summary>
        /// mTabLabels and mTabOnLabels each need five entries, and both get the same captions for
        /// the tab's two states.
        /// </summary>
        public UILabel[] mTabLabels;
        public UILabel[] mTabOnLabels;
        public UIToggle mFristTab;
        public UIToggle mSkillTab;
        /// <summary>
        /// Tab 3, the applicant list. SetPenal shows it only to the guild master.
        /// </summary>
        public UIToggle mReadyTab;
        public UIToggle mRewardTab;
        public UIToggle mAttendTab;
        public UIButtonLabel mApproveOn;
        public UIButtonLabel mKickOut;
        public GameObject mAppoveObj;
        public GameObject mListObj;
        public UILabel mNotice;
        /// <summary>
        /// Background resized per tab: 480 for the skill tab and 420 for the others.
        /// </summary>
        public UISprite mBack;

        /*
         * const values
         */

        /*
         * static values
         */

        /*
         * values
         */
        private GuildMemberSlot.MemberSlotType mSlotType;       // guildmembers.memberType
        /// <summary>
        /// Set by SetGuildDelegation. While it is true, SetPenal forces tab 1 into Delegation mode,
        /// and Refresh(type) clears it back to List.
        /// </summary>
        private Boolean IsClick = false;
        /// <summary>
        /// Keyed by the applicant's number as a string, which is the key DeleteApplyPerson looks
        /// up. SetGuildApplisePeople iterates it, so SetApplise must run before the applicant tab
        /// is drawn.
        /// </summary>
        private Dictionary<String, ServerDataScheme.Member> mApplise;       // This guild applise list
        /// <summary>
        /// Tab numbers are 1 for members, 2 for skills, 3 for applicants, 4 for active-point
        /// rewards and 5 for attendance.
        /// </summary>
        private int mTabIndex = 1;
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
            mTabIndex = 1;
            // The index is boxed explicitly because OnShow unboxes the parameter with an int cast.
            Show((object)1);
        }

        public void Refresh(int _TabIndex)
        {
            // Branches on the stored mTabIndex: 1 redraws members in the current mode, 2 refreshes
            // skills, and any other value redraws the applicant list.
            if (mTabIndex == 1)
            {
                SetGuildPeople(mSlotType);
            }
            else if (mTabIndex == 2)
            {
                mMyGuildSkillUI.SetSkill();
            }
            else
            {
                SetGuildApplisePeople();
            }
        }

        public void Refresh(GuildMemberSlot.MemberSlotType _Type)
        {
            // Leaves delegation mode: if the flag was set, falls back to List, clears the flag,
            // and redraws the current tab.
            if (IsClick)
                mSlotType = GuildMemberSlot.MemberSlotType.List;
            IsClick = false;
            SetPenal(mTabIndex, mSlotType);
        }

        public void RefershList(int _TabIndex, GuildMemberSlot.MemberSlotType _Type)
        {
            // Switches to the given tab. For tab 1, a set IsClick still overrides the given mode
            // with Delegation.
            SetPenal(_TabIndex, _Type);
        }

        /// <summary>
        /// OnShow
        /// </summary>
        protected override void OnShow(object _param)
        {
            // The parameter must be a boxed int, such as the (object)1 that Show passes.
            mTabIndex = (int)_param;
            SetPenal(mTabIndex, GuildMemberSlot.MemberSlotType.List);
        }

        #region Tab Event

        private void SetPenal(int _Index, GuildMemberSlot.MemberSlotType _Type)
        {
            // Every sub-panel and button is hidden first, so only the chosen tab's content ends up
            // active.
            mTabIndex = _Index;
            mGuildMemebers.SetActive(false);                      
            mMyGuildSkillUI.Hide();
            mGuildActivePointUI.Hide();
            mGuildAttendUI.Hide();
            mGuildMemBtn.SetActive(false);
            mGuildAppliseBtn.SetActive(false);
            mAppoveObj.SetActive(false);
            mListObj.SetActive(false);
            // Re-registers the kick-out callback on each switch. The kick-out button and the
            // applicant tab are visible only to the guild master.
            mKickOut.Init(StringTable.Get("$$GuildPeople") + " " + StringTable.Get("$$KickOut"), SetKickOutMember);
            mKickOut.gameObject.SetActive(References._GamerData.myGuild.IsMaster);
            mReadyTab.gameObject.SetActive(References._GamerData.myGuild.IsMaster);

            if (mTabIndex == 2)
            {
                mBack.height = 480;
            }
            else
            {
                mBack.height = 420;
            }

            // The toggle values are set explicitly because this path can be reached from code, not
            // only from a tab click.
            if (mTabIndex == 1)
            {
                mFristTab.value = true;
                mSkillTab.value = false;
                mReadyTab.value = false;
                mRewardTab.value = false;
                mAttendTab.value = false;    
                
                // A delegation started through SetGuildDelegation takes priority over the
                // requested mode.
                if (IsClick)
                {
                    mSlotType = GuildMemberSlot.MemberSlotType.Delegation;
                }
                else
                {
                    mSlotType = _Type;
                }

                SetGuildPeople(mSlotType);
            }
            else if (mTabIndex == 2)
            {
                SetSkill();
            }
            else if (mTabIndex == 4)
            {
                SetActiveReward();
            }
            else if (mTabIndex == 3)
            {
                SetGuildApplisePeople();
            }
            else if (mTabIndex == 5)
            {
                mGuildAttendUI.Show(null);
            }

            // The header fields are refreshed for every tab.
            SetPanel();
        }

        public void OnClickToggle(int _Index)
        {
            // Re-clicking the current tab does nothing and plays no sound. Any other tab opens in
            // List mode.
            if (mTabIndex == _Index) return;
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);
            SetPenal(_Index, GuildMemberSlot.MemberSlotType.List);
        }

        public void SetKickOutMember(Boolean _IsClick)
        {
            // True redraws the members in KickOut mode; false goes back to List.
            if (_IsClick)
            {
                SetGuildPeople(GuildMemberSlot.MemberSlotType.KickOut);
            }
            else
            {
                SetGuildPeople(GuildMemberSlot.MemberSlotType.List);
            }
        }

        #endregion Tab Event

        #region Set Apply

        public void SetApplise(Dictionary<String, ServerDataScheme.Member> _Applise)
        {
            mApplise = _Applise;
            // A null dictionary is replaced with an empty one, so ContainsKey and iteration later
            // work on an empty set.
            if (mApplise == null)
            {
                mApplise = new Dictionary<string, ServerDataScheme.Member>();                
            }   
        }

        public void DeleteApplyPerson(String _Num)
        {
            // An unknown number is ignored. A match is removed and the applicant list is redrawn.
            if (mApplise.ContainsKey(_Num))
            {
                mApplise.Remove(_Num);
                SetGuildApplisePeople();
            }
        }

        #endregion

        #region Set Panel
        /// <summary>
        /// Set Label
        /// </summary>
        private void SetLabel()
        {
            mBtnLabel[0].text = StringTable.Get("$$GetReward");
            mBtnLabel[1].text = StringTable.Get("$$Leave");
            mMemberCountLabel.text = StringTable.Get("$$GuildPeople");
            mAttendTimeLabel.text = StringTable.Get("$$Attend") + StringTable.Get("$$Deadline");
            mTabLabels[0].text = StringTable.Get("$$GuildPeople");
            mTabLabels[1].text = StringTable.Get("$$Guild") + StringTable.Get("$$Skill");
            mTabLabels[2].text = StringTable.Get("$$Guild") + StringTable.Get("$$ActivePoint");
            mTabLabels[3].text = StringTable.Get("$$Join") + StringTable.Get("$$Ready");
            mTabLabels[4].text = StringTable.Get("$$Guild") + StringTable.Get("$$Attend");

            mTabOnLabels[0].text = StringTable.Get("$$GuildPeople");
            mTabOnLabels[1].text = StringTable.Get("$$Guild") + StringTable.Get("$$Skill");
            mTabOnLabels[2].text = StringTable.Get("$$Guild") + StringTable.Get("$$ActivePoint");
            mTabOnLabels[3].text = StringTable.Get("$$Join") + StringTable.Get("$$Ready");
            mTabOnLabels[4].text = StringTable.Get("$$Guild") + StringTable.Get("$$Attend");
        }

        /// <summary>
        /// Set Panel
        /// </summary>
        private void SetPanel()
        {
            mTodayAttendCount.text = StringTable.Get("$$Attend") + StringTable.Get("$$PeopleCount") + ":";
            mYesterdayAttendCount.text = string.Empty;
            mNotice.text = StringTable.Get("$$Notice") + ": " + References._GamerData.myGuild.mNotice;
            // Shows current over maximum members; for example, 12 members with a limit of 30 gives
            // "12/30".
            mMemberCount.text = References._GamerData.myGuild.GetMembers().Count.ToString() + "/" + References._GamerData.myGuild.mMaxMemberCount.ToString();
            mApproveOn.SetLabel(References._GamerData.myGuild.GetApproveStringOnOff());
        }

        public void SetNotice()
        {
            mNotice.text = StringTable.Get("$$Notice") + ": " + References._GamerData.myGuild.mNotice;
        }

        #endregion Set Panel

        #region Guildpeople Event

        /// <summary>
        /// Set Guild Memeber List
        /// </summary>
        public void SetGuildPeople(GuildMemberSlot.MemberSlotType _Type)
        {
            // Stores the mode, so later Refresh calls redraw in the same mode.
            mSlotType = _Type;

            mGuildMemBtn.SetActive(true);
            mGuildAppliseBtn.SetActive(false);
            mGuildMemebers.SetActive(true);
            mListObj.SetActive(true);
            SetGuildMember(_Type);
        }

        public void SetGuildDelegation(Boolean _IsClick)
        {
            // True opens tab 1 in Delegation mode. False returns to the normal list, but only if
            // tab 1 is showing. The flag is stored afterwards, so RefershList still sees its
            // previous value.
            if (_IsClick)
            {
                RefershList(1, GuildMemberSlot.MemberSlotType.Delegation);
            }
            else if (mTabIndex == 1)
            {
                SetGuildPeople(GuildMemberSlot.MemberSlotType.List);
            }
            IsClick = _IsClick;
        }

        public void SetGuildMember(GuildMemberSlot.MemberSlotType _Type)
        {
            // Kick-out is hidden during delegation; otherwise it is visible only to the master.
            if(_Type == GuildMemberSlot.MemberSlotType.Delegation)
            {
                mKickOut.gameObject.SetActive(false);
            }
            else
            {
                mKickOut.gameObject.SetActive(References._GamerData.myGuild.IsMaster);
            }
            
            // The grid is initialised only while it has no child objects, that is, on first use.
            if (mGuildMemberGrid.transform.childCount == 0)
            {
                mGuildMemberGrid.InitData();
            }
            mGuildMemberGrid.ClearItem();

            List<Member> memberList = new List<Member>();
            foreach(Member it in References._GamerData.myGuild.GetMembers().Values)
            {
                // Each member carries the current mode, which the slot uses to decide how to draw
                // itself.
                it.mType = (int)_Type;

                // The master is added first and everyone else after, in collection order. For
                // members A, B (master) and C, the rows are B, A, C.
                if (it.IsMaster)
                {
                    mGuildMemberGrid.AddItem(it, false);
                }
                else
                {
                    memberList.Add(it);                   
                }
            }

            foreach(Member it in memberList)
            {
                mGuildMemberGrid.AddItem(it, false);
            }

            // Cell data is refreshed once after all rows are added, and the scroll view returns to
            // its start.
            mGuildMemberGrid.UpdateAllCellData();
            mGuildMemberScrollView.ResetPosition();
        }

        #endregion Guildpeople Event

        #region Skill Event

        public void SetSkill()
        {
            mMyGuildSkillUI.Show(null);
        }

        #endregion Skill Event

        #region Active Event

        public void SetActiveReward()
        {
            mGuildActivePointUI.Show(null);
        }

        #endregion Active Event

        #region Applise Event

        public void SetGuildApplisePeople()
        {
            // Shows the approval controls and hides kick-out, which does not apply to applicants.
            mGuildAppliseBtn.SetActive(true);
            mGuildMemBtn.SetActive(false);
            mGuildMemebers.SetActive(true);
            mAppoveObj.SetActive(true);
            mKickOut.gameObject.SetActive(false);
            if (mGuildMemberGrid.transform.childCount == 0)
            {
                mGuildMemberGrid.InitData();
            }
            mGuildMemberGrid.ClearItem();

            foreach (var it in mApplise.Values)
            {
                // Each applicant is wrapped in a Member in Approve mode, so the slot draws it as
                // an approval row.
                Member myMember = new Member(it);

                myMember.mType = (Int32)GuildMemberSlot.MemberSlotType.Approve;

                // An applicant whose ID matches the local user's ID is not listed.
                if (myMember.mID == References._GamerData.userId)
                {
                    continue;
                }

                mGuildMemberGrid.AddItem(myMember, false);
            }

            mGuildMemberGrid.UpdateAllCellData();
            mGuildMemberScrollView.ResetPosition();
        }

        #endregion Applise Event

        #region Btn Event

        public void OnClickLeave()
        {
            // A master alone in the guild leaves directly. A master with other members is sent to
            // the delegation list to choose a successor first. A non-master always goes straight
            // to the leave request.
            if (References._GamerData.myGuild.IsMaster)
            {
                if (References._GamerData.myGuild.IsMember(References._GamerData.userId) && References._GamerData.myGuild.GetMembers().Count <= 1)
                {
                    LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.OnRequestGuildLeave();
                }
                else
                {
                    RefershList(1, GuildMemberSlot.MemberSlotType.Delegation);
                }

            }
            else
            {
                LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.OnRequestGuildLeave();
            }
        }

        /// <summary>
        /// OnClickFreeApprove
        /// </summary>
        public void OnClickFreeApprove()
        {            
            // Sends the guild number and the value of GetApprove; OnResponseGuildApprove applies
            // the result.
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.Admin.Menu.Approve(References._GamerData.myGuild.mNum, References._GamerData.myGuild.GetApprove()), OnResponseGuildApprove);
        }

        #endregion Btn Event

        #region Network Requset & Response

        /// <summary>
        /// Response Set Guild Approve
        /// </summary>
        /// <param name="_msg"></param>
        private void OnResponseGuildApprove(Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result)) return;

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson())); 

            // Reads the new setting from guilds.approve, updates the button label, then resets
            // GuildInfoUI to its Intro tab.
            References._GamerData.myGuild.SetApprove(int.Parse(_msg.data["guilds"]["approve"].ToString()));
            mApproveOn.SetLabel(References._GamerData.myGuild.GetApproveStringOnOff());

            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildInfoUI.RefreshApprove();
        }

        #endregion Network Requset & Response

        #endregion
        #region Override Method
        /// <summary>
        /// Hide
        /// </summary>
        public override void Hide()
        {
            // Turns the first tab on, then turns off the toggle the group reports as active.
            mFristTab.value = true;
            if (UIToggle.GetActiveToggle(mFristTab.group) != null)
                UIToggle.GetActiveToggle(mFristTab.group).value = false;

            base.Hide();
        }
        #endregion
    }
}
