/*
 * Grid cell for one selectable guild icon. It shows the sprite and a selection marker from the
 * shared GuildIconSlotData, and reports a new pick to the guild-creation panel or the player info
 * panel.
 */
using UnityEngine;
using static Fensanix.Util;

namespace Torvaria
{
    public class GuildIconSlot : UIReuseScrollViewCell
    {
        public UISprite mIcon;
        public GameObject mSelect;
	
	    private MakeGuildUI.GuildIconSlotData mData;
	
	    public override void UpdateData(object CellData, int index)
        {
    	    mData = CellData as MakeGuildUI.GuildIconSlotData;
	        SetData();
	    }
	
	    public void SetData()
        {
            SetLabel();
		    SetPanel();
	    }

        void SetPanel()
        {
            mIcon.spriteName = mData.mIconName;
		    mSelect.SetActive(mData.IsSelect);
	    }

        void SetLabel()
        {
        }
	
	    /// <summary>
	    /// A cell that is already selected ignores clicks, so the receiver hears only of a change;
	    /// the flag is set on the shared data object before it is passed on.
	    /// </summary>
	    public void OnClickIcon()
        {
		    if (mData.IsSelect == true)
			    return;
		    mData.IsSelect = true;
		    SetData();
		    LobbySceneLogic.Inst.guildUpperObject.mGuildSearchUI.mMakeGuildUI.SetSelectGuildIcon(mData);
	    }

        public void OnClickUserIcon()
        {
		    if (mData.IsSelect == true)
			    return;
		    mData.IsSelect = true;
		    SetData();
			LobbySceneLogic.Inst.topMenuUpperObject.mPlayerUI.mPlayerInfoUI.SetSelectIcon(mData);
	    }

	    public void Refresh()
        {
		    if (mData != null)
			    SetData();
	    }
    }
}
