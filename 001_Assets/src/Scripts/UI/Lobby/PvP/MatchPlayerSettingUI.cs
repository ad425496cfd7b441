/*
 * Lists the opponents of a superior match in slots and opens the info panel for one of them. The
 * match array arrives through OnShow or SetMatchPlayers. Refresh sends a LeagueUp information
 * request and passes a good reply to SuperiorPvPUI.
 */
using UnityEngine;
using Torvaria;
//using Torvaria.Table;
//using KeyValue = Torvaria.Info.KeyValue;

namespace Torvaria
{
public class MatchPlayerSettingUI : BaseSceneUI
{
    public MatchSlot[] mMatchSlots;
    public SuperiorPvPUI.Match[] mMatchPlayer;    //상대 팀정보
	public MatchPlayerInfoUI mMatchPlayerInfoUI;
    public UILabel mMatchRefreshLabel;
	public UILabel mMatchRefreshCrystalCount;
    /// <summary>
    /// Stops repeated refresh requests. It is set on request and cleared only when a match array is
    /// applied.
    /// </summary>
    bool Sreach;
	protected override void OnShow(object _param)
	{	
		LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, base.Hide);
        Sreach = false;
        // If the show parameter is not a match array, this becomes null.
        mMatchPlayer = _param as SuperiorPvPUI.Match[];

        SetMatchPlayers();

        mMatchRefreshLabel.text = StringTable.Get("$$RefreshMatch");
    }

    public void SetMatchPlayers(SuperiorPvPUI.Match[] _MatchPlayer)
    {
        Sreach = false;
        mMatchPlayer = _MatchPlayer;
        SetMatchPlayers();
    }

    void SetMatchPlayers()
    {
        for (int i = 0; i < mMatchSlots.Length; i++)
        {
            // Loops over the slot count, so mMatchPlayer needs at least that many entries. An
            // entry with an empty nickname gets an empty slot.
            if (!string.IsNullOrEmpty(mMatchPlayer[i].mNickName))
            {
                mMatchSlots[i].Init(mMatchPlayer[i]);
            }
            else
            {
                mMatchSlots[i].Init();
            }
        }
    }

    public void OnClickSetPvPParty(int _Match)
    {
        // _Match is 1-based, so 1 opens mMatchPlayer[0].
        mMatchPlayerInfoUI.Show(mMatchPlayer[_Match - 1]);
    }

    public void OnClickRefresh()
    {
        if (Sreach == true)
            return;

        Sreach = true;

        Net.Request.LeagueUp.Information request = new Net.Request.LeagueUp.Information();
      
        NetworkProcessor.Inst.Request(request, OnResponseRefreash);
    }

    void OnResponseRefreash(Msg.ResultRequestServer _msg)
    {
        if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            return;

        // Responses that fail CheckErrorMsg stop above; a good reply goes to the SuperiorPvPUI
        // reached through the lobby content upper object.
        LobbySceneLogic.Inst.contentUpperObject.mPvPUpperUI.mSuperiorPvPUI.OnResponseRefreash(_msg);
    }

	public override void Hide()
	{
		base.Hide();
	}

	void Clear()
	{
	}	
}
}
