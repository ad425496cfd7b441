/*
 * Shows one opponent's defending party as guardian icons plus a total power label. There are two
 * ways in. Showing a SuperiorPvPUI.Match turns on the team buttons, keeps the match, draws party 0
 * and highlights the first button. Showing a PvPUI.Match hides the team buttons and draws its
 * single party. Only the first way stores the match that OnClickTeam later redraws from.
 */
using UnityEngine;
using Torvaria;

namespace Torvaria
{
public class MatchPlayerInfoUI : BaseSceneUI
{
    public GameObject mTeamBtn;
    public UIButtonLabel[] mTeamBtns;
    public ServantSlotUI[] mGuardianIcons;

    public UILabel mPower;
    public UILabel mTitle;
    public UILabel mPowerLabel;
    public UILabel mHeroLabel;

    /// <summary>
    /// Set only by the SuperiorPvPUI.Match overload of Show; OnClickTeam reads it, so that Show
    /// must run before any team click.
    /// </summary>
    SuperiorPvPUI.Match mSuperiorMatch;
	public void Start()
    {
        SetLabel();
    }

    public void Show(SuperiorPvPUI.Match _Match)
    {
        mTeamBtn.SetActive(true);

        mSuperiorMatch = _Match;
        SetDefendTeam(0, mSuperiorMatch);

        for (int i = 0; i < mTeamBtns.Length; i++)
        {
            if (i == 0)
            {
                mTeamBtns[i].SetSprite(true);
            }
            else
            {
                mTeamBtns[i].SetSprite(false);
            }
        }

        base.Show(null);
    }

    public void Show(PvPUI.Match _Match)
    {
        mTeamBtn.SetActive(false);

        SetDefendTeam(_Match);

        base.Show(null);
    }

    protected override void OnShow(object _param)
    {
        // Passes base.Hide to the upper top menu, so closing through that menu hides this panel.
        LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, base.Hide);
    }

    void SetLabel()
    {
        for (int i = 0; i < mTeamBtns.Length; i++)
        {
            // Buttons are numbered from 1: index 0 gets "1" followed by the localized team text.
            mTeamBtns[i].SetLabel((i + 1).ToString() + StringTable.Get("$$SetTeam"));
        }

        mTitle.text = StringTable.Get("$$PartyMember");
        mHeroLabel.text = StringTable.Get("$$HeroSlot");
        mPowerLabel.text = StringTable.Get("$$GuardianPower");
    }

	public override void Hide()
	{
		base.Hide();
	}

    public void OnClickTeam(int _Index)
    {
       
        // Redraws the icons from the stored match, then lights only the clicked button and turns
        // the rest off.
        SetDefendTeam(_Index,mSuperiorMatch);

        for (int i = 0; i < mTeamBtns.Length; i++)
        {
            if (i == _Index)  
            {
                mTeamBtns[i].SetSprite(true);
            }
            else
            {
                mTeamBtns[i].SetSprite(false);
            }
        }
    }

    public void SetDefendTeam(PvPUI.Match _Match)
    {
        int index = 0;

        int totalPower = _Match.mPower;
        // Icons are filled by position in mParty. The index advances even for null or tableID <= 0
        // entries, which are hidden, so slots stay aligned with party positions. Icons past the
        // party's length keep whatever they showed before.
        foreach (Servant sevant in _Match.mParty)
        {

            if (sevant != null)
            {
                if (sevant.tableID > 0)
                {
                    mGuardianIcons[index].Init(sevant, false);
                }
                else
                {
                    mGuardianIcons[index].SetPartyActive(false);
                }
            }
            else
            {
                mGuardianIcons[index].SetPartyActive(false);
            }
            index++;
        }

        mPower.text = totalPower.ToString();
    }

    public void SetDefendTeam(int _Index,SuperiorPvPUI.Match _MatchPlayer)
    {
        int index = 0;

        // _Index picks one of the match's parties, and it must be within mPartys.
        int totalPower = _MatchPlayer.mPartys[_Index].mPower;
        foreach (Servant sevant in _MatchPlayer.mPartys[_Index].mServants)
        {
            if (sevant != null)
            {
                if (sevant.tableID > 0)
                {
                    mGuardianIcons[index].Init(sevant, false);
                }
                else
                {
                    mGuardianIcons[index].SetPartyActive(false);
                }
            }
            else
            {
                mGuardianIcons[index].SetPartyActive(false);
            }
            index++;
        }

        mPower.text = totalPower.ToString();
    }

    void Clear()
    {
    }

    //////////////////////////////
    //# EventHandler
    //////////////////////////////
    public void UIClose()
	{
		// Closes the upper top menu.
		LobbySceneLogic.Inst.topMenuUpperObject.HideUI();			
	}
}
}
