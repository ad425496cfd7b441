/*
 * Parent panel for the PvP modes. Showing it sets up three mode panels with their party types, and
 * hiding it first closes the normal, superior and match-info views.
 */
using UnityEngine;
using Torvaria;

namespace Torvaria
{
public class PvPUpperUI : BaseSceneUI
{
	public PvPSelectUI  mNormalPvPPanel;
	public PvPSelectUI  mSuperiorPvPPanel;
	public PvPSelectUI  mClassPvPPanel;

    public PvPUI mNomralPvP;
    public SuperiorPvPUI mSuperiorPvPUI;
    public MatchPlayerInfoUI mMatchPlayerInfoUI;

	protected override void OnShow(object _param)
	{	
		LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, base.Hide);
 
 		mNormalPvPPanel.Init(PartyType.ArenaAttack);
 		mSuperiorPvPPanel.Init(PartyType.SuperiorArenaAttack1);
 		mClassPvPPanel.Init(PartyType.ClassPvP);
	}
 
	private void DeleteUI()
	{
        mNomralPvP.Hide();
        mSuperiorPvPUI.Hide();
        mMatchPlayerInfoUI.Hide();
    }

    public void SetIcon()
    {
        // Each view refreshes its icons only if it is assigned.
        if (mNomralPvP != null)
        {
            mNomralPvP.SetIcon();
        }

        if (mSuperiorPvPUI != null)
        {
            mSuperiorPvPUI.SetIcon();
        }
    }

	public override void Hide()
	{
		// Child views are hidden first, so closing this panel also closes any PvP view opened from
		// it.
		DeleteUI();
		base.Hide();
	}

	public void HideContents()
	{
		// Same as Hide.
		Hide();
    }
}
}
