/*
 * Shows one guild's details and lets the player join it. The guild arrives as the show parameter
 * and is kept in mGuild, which every panel, tab and join step reads. Two tabs swap the description
 * label between the guild's intro and its effect text, and mTabIndex stops repeat clicks on the
 * same tab. Joining goes through a yes/no dialog, then sends a Join request when IsApprove is true
 * or an Apply request otherwise. The response handlers turn server result codes into messages and,
 * after a join, store the new guild number and open the guild screen.
 */
using UnityEngine;
using static Fensanix.Util;
//using Torvaria.Gacha;

//using QgsInfo;
using Torvaria.Net;

namespace Torvaria
{
    public class FindGuildInfoUI : BaseSceneUI
    {
	
	    public UISprite mGuildIcon;
	
	    public UITabSlot[] mTabs;
	
	    public UILabel mGuildName;
	    public UILabel mGuildMaster;
	    public UILabel mGuildPeopleCount;
        public UILabel mGuildDesc;
        public UILabel mGuildApporve;
        public UILabel mGuildLevel;

        public UILabel mMasterLabel;
        public UILabel mGuildInfoLabel;
        public UILabel mGuildJoinBtnLabel;
        public UILabel mGuildMemberLabel;
	
        /// <summary>
        /// Guild being displayed, set by OnShow or SetGuild and read by every panel, tab and join
        /// method, so it must be set before any of them runs.
        /// </summary>
        private Guild mGuild;
        /// <summary>
        /// Index of the active tab, or -1 after OnShow so that the first toggle always applies.
        /// </summary>
        private int mTabIndex;

	    /// <summary>
	    /// Reopens the panel with the guild already held, passing it back through the parameter
	    /// that OnShow casts to Guild.
	    /// </summary>
	    public void Show()
        {
            Show(mGuild);
	    }

	    public void Refersh()
        {
	    }

	    protected override void OnShow(object _param)
        {
            // Shows the top menu and gives it this panel's Hide as the callback.
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
            mGuild = (Guild)_param;
            // Reset to -1 so that OnClickToggle(0) below is not skipped by its same-index guard
            // when the panel reopens on tab 0.
            mTabIndex = -1;

		    // Tabs are initialised before the toggle, so SetTabActive acts on slots that are
		    // already set up.
		    SetTab();
		    OnClickToggle(0);
	    	// SetPanel writes the intro into mGuildDesc again, which matches tab 0 selected just
	    	// above.
	    	SetPanel();
            SetLabel();
	    }

        public void SetTab()
        {
            mTabs[0].Init(0, StringTable.Get("$$DescWritting"), OnClickToggle, false);
            mTabs[1].Init(1, StringTable.Get("$$Guild")+StringTable.Get("$$Effect"), OnClickToggle, false);
        }

        /// <summary>
        /// Switches on only the slot at _Index and switches off all the others; an index outside
        /// the array leaves every tab off.
        /// </summary>
        public void SetTabActive(int _Index)
        {
            for (int i = 0; i < mTabs.Length; i++)
            {
                if (i == _Index)
                    mTabs[i].SetToggle(true);
                else
                    mTabs[i].SetToggle(false);
            }
        }

        public void SetGuild(Guild _Guild)
        {
            mGuild = _Guild;
        }

        void SetPanel()
        {
            mGuildIcon.spriteName    = mGuild.mIconName;
            mGuildName.text          = StringTable.Get("$$Guild") + StringTable.Get("$$Name") + ": " + References._GamerData.GetShorter(mGuild.mName);
            mGuildMaster.text        = References._GamerData.GetShorter(mGuild.mMaster);
            mGuildDesc.text          = mGuild.mIntro;
            mGuildApporve.text       = mGuild.GetApproveString();
            mGuildLevel.text         = "Lv." + mGuild.mLevel.ToString();
            // Shown as current/maximum, so 12 members of a 30-member limit reads 12/30.
            mGuildPeopleCount.text   = mGuild.mMemCount.ToString() + "/" + mGuild.mMaxMemberCount.ToString();
        }

        void SetLabel()
        {
            mMasterLabel.text = StringTable.Get("$$Master") + ":";
            mGuildJoinBtnLabel.text = StringTable.Get("$$Guild") + StringTable.Get("$$Join");
            mGuildMemberLabel.text = StringTable.Get("$$GuildPeople");
            mGuildInfoLabel.text = StringTable.Get("$$Guild");
        }

	    public void OnClickJoin()
        {
            RequsetGuildJoin(mGuild);
	    }
	
	    /// <summary>
	    /// Ignores a click on the tab that is already active; otherwise it records the index,
	    /// updates the toggles and fills the description: 0 shows the intro, 1 shows the effect
	    /// text, and any other index leaves the label as it was.
	    /// </summary>
	    public void OnClickToggle(int _Index)
        {
		    if (mTabIndex == _Index)
			    return;
		    mTabIndex = _Index;
		    SetTabActive(_Index);
		    if (_Index == 0)
			    mGuildDesc.text = mGuild.mIntro;
		    else if (_Index == 1)
                mGuildDesc.text = mGuild.GetEffect();
	    }

        /// <summary>
        /// For a guild with IsApprove true, a full guild stops here with a message (30 members of a
        /// maximum of 30 stops, since 30 &lt;= 30); otherwise the dialog's yes button sends a Join.
        /// Any other guild gets an Apply with no capacity check. The guild number is passed along
        /// as the yes parameter.
        /// </summary>
        public void RequsetGuildJoin(Guild _Guild)
        {
            if (true == _Guild.IsApprove)
            {
                if (_Guild.mMaxMemberCount <= _Guild.mMemCount)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$MaxGuilMember"));
                    return;
                }

                References.Inst.sysMsgUI.SetFuncYes(YesJoin, _Guild.mNum);
                References.Inst.sysMsgUI.SetFuncNo(CancleJoin, null);
                References.Inst.sysMsgUI.Show(StringTable.Get("$$JoinConfirmation"), false);
            }
            else
            {
                References.Inst.sysMsgUI.SetFuncYes(YesJoinApply, _Guild.mNum);
                References.Inst.sysMsgUI.SetFuncNo(CancleJoin, null);
                References.Inst.sysMsgUI.Show(StringTable.Get("$$JoinApplicationConfirmation"), false);
            }
        }

        void YesJoin(params object[] _params)
        {
            
                // _params[0] is the guild number given to SetFuncYes; the (int) cast unboxes it,
                // so it succeeds only if that boxed value is an int.
                NetworkProcessor.Inst.Request( new Torvaria.Net.Request.Guild.Join((int)_params[0]), OnResponseGuildJoin );

        }

        void YesJoinApply(params object[] _params)
        {
            
                NetworkProcessor.Inst.Request( new Torvaria.Net.Request.Guild.Apply((int)_params[0]), OnResponseGuildApply );

        }

        void CancleJoin(params object[] _params)
        {
        }

        /// <summary>
        /// Callback for the already-joined message: opens the guild screen.
        /// </summary>
        void OkJoin(params object[] _params)
        {
            LobbySceneLogic.Inst.topMenuUpperObject.ShowGuildUI();
        }

        /// <summary>
        /// Handles a result shaped like the join response. On failure it adds a message only for a
        /// full guild; on success it syncs the server time, stores user.guild_no and opens the
        /// guild screen.
        /// </summary>
        void OnResponseUserInfo(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_MEMBER_MAX)
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$MaxGuilMember"));
                return;
            }
            // The server's now value is read as JSON text and parsed into a double before the time
            // sync.
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            int GuildNo = int.Parse(_msg.data["user"]["guild_no"].ToString());
            References._GamerData.SetGuild(GuildNo);

            LobbySceneLogic.Inst.topMenuUpperObject.ShowGuildUI();
        }

        void OnResponseGuildJoin(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_ALREADY_JOIN)
                {
                    // A player already in a guild gets the message with OkJoin attached, so
                    // confirming it leads to the guild screen.
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildApply_AllreadyJoin"), new BaseDelegateParams( OkJoin ), new object[0]);
                    return;
                }

                // The member-limit check and the cooldown check are separate ifs; any other
                // failure code gets only what CheckErrorMsg does.
                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_MEMBER_MAX)
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$MaxGuilMember"));

                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_WAIT_COOLTIME)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildCanNotJoin"));
                }
                return;
            }

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            // guild_no from the response's user object becomes the player's guild, and only then
            // is the guild screen opened, so it sees that number.
            int GuildNo = int.Parse(_msg.data["user"]["guild_no"].ToString());
            References._GamerData.SetGuild(GuildNo);

            LobbySceneLogic.Inst.topMenuUpperObject.ShowGuildUI();
        }

        /// <summary>
        /// An apply only sends a request to the guild: on success the panel closes and the player's
        /// guild number stays unchanged.
        /// </summary>
        void OnResponseGuildApply(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_WAIT_COOLTIME)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildCanNotJoin"));
                }
                return;
            }

            Hide();
        }

        /// <summary>
        /// Hides the top menu upper object, not this panel.
        /// </summary>
        public void UIHide()
        {
            LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
        }

        public override void Hide()
        {
            base.Hide();
        }
    }
}
