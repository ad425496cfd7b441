/*
 * Grid cell for one guild in the search results. UpdateData binds a Guild and fills in the icon,
 * shortened name, master, approval text and member count. Its buttons hand the guild to the shared
 * guild info panel for viewing or joining.
 */
using UnityEngine;
using static Fensanix.Util;
using Torvaria.Net.Request;
using Torvaria.Msg;
using LitJson;
using UnityEngine;
using Torvaria.ServerDataScheme;
using Torvaria.Net;

namespace Torvaria
{
    public class GuildListSlot : UIReuseScrollViewCell
    {
        public UISprite mIcon;
        public UILabel  mName;
        public UILabel  mMasterName;
        public UILabel  mApproveType;
        public UILabel  mMemberCount;
        public UILabel mInfoBtnLabel;
        public UILabel mJoinBtnLabel;
	
	    Guild			mGuild;
	
	    public override void UpdateData(object CellData, int index)
        {
    	    mGuild = CellData as Guild;
            SetData();
	    }
	
	    public void SetData()
        {
            SetLabel();
	        SetPanel();
	    }
	
	    void SetPanel()
        {
            mIcon.spriteName    = mGuild.mIconName;
            mName.text          = References._GamerData.GetShorter(mGuild.mName);
            mMasterName.text    = StringTable.Get("$$Master") + " : " + mGuild.mMaster;
            mApproveType.text   = mGuild.GetApproveString();
            // Reads as the members label followed by, for example, 12/30 for 12 members of 30.
            mMemberCount.text   = StringTable.Get("$$GuildPeople") + ":" +mGuild.mMemCount.ToString() + "/" + mGuild.mMaxMemberCount.ToString();
        }

        void SetLabel()
        {
            mInfoBtnLabel.text = StringTable.Get("$$Information");
            mJoinBtnLabel.text = StringTable.Get("$$Join");
        }

        /// <summary>
        /// For an IsApprove guild that is full, the message is shown here before any dialog;
        /// otherwise RequsetGuildJoin chooses between join and apply and runs its own checks.
        /// </summary>
        public void OnClickJoin()
        {
            if (mGuild.IsApprove)
            {
                if (mGuild.mMaxMemberCount <= mGuild.mMemCount)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$MaxGuilMember"));
                    return;
                }
            }
            LobbySceneLogic.Inst.guildUpperObject.mGuildSearchUI.mFindGuildInfoUI.RequsetGuildJoin(mGuild);
	    }
	
	    public void OnClickInfo()
        {
            LobbySceneLogic.Inst.guildUpperObject.mGuildSearchUI.mFindGuildInfoUI.Show(mGuild);
	    }
	

	    /// <summary>
	    /// Skips redrawing when no guild has been bound yet.
	    /// </summary>
	    public void Refresh()
        {
		    if (mGuild != null)
			    SetData();
	    }
    }
}
