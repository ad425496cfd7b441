/*
 * Hosts the guild search screen and its three sub-panels: find, make and guild info. Showing it
 * sets the title and labels, starts a guild search through the find panel and hides the make
 * panel. Hiding it hides all three sub-panels before the screen itself.
 */
using UnityEngine;
namespace Torvaria
{
    public class GuildSearchUI : BaseSceneUI
    {
	    public MakeGuildUI	    mMakeGuildUI;
	    public FindGuildUI	    mFindGuildUI;
	    public FindGuildInfoUI  mFindGuildInfoUI;

	    public UILabel mTitle;
	    public UILabel mBtnFindGuildLabel;
	    public UILabel mBtnMakeGuildLabel;

        private enum GuildSearchToggle
        {
            FindGuild = 1,
            MakeGuild = 2,
        }

	    public void Refersh()
        {
	    }

	    /// <summary>
	    /// Called from Hide, so no sub-panel stays open after the screen closes.
	    /// </summary>
	    void DeleteUI()
        {
		    mMakeGuildUI.Hide();
		    mFindGuildUI.Hide();
		    mFindGuildInfoUI.Hide();
	    }

	    protected override void OnShow(object _param)
        {
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
		    SetPanel();
            SetLabel();
	    }

        private void SetLabel()
        {
            mBtnFindGuildLabel.text     = StringTable.Get("$$Guild") + " " + StringTable.Get("$$Search");
            mBtnMakeGuildLabel.text     = StringTable.Get("$$Guild") + " " + StringTable.Get("$$GuildMake");
        }

	    public override void Hide()
        {
		    DeleteUI();
        	base.Hide();
	    }

        void SetPanel()
        {
            mTitle.text = StringTable.Get("$$Guild") + " " + StringTable.Get("$$Search");
		    mFindGuildUI.Show();
		    mMakeGuildUI.Hide();
	    }

	    public void OnClickMakeGuild()
        {
		    // Opens the make panel with no parameter and leaves the find panel as it is.
		    mMakeGuildUI.Show(null);
	    }
    }
}
