/*
 * Shows the end-of-match window for friend, ranked and superior PvP results. Each public Show
 * method opens the window, and after mTween.duration seconds the matching Set method fills the
 * clear time and team level through EndGame, the player's party through SetGuardian, and the
 * opponent through a SetDefendTeam overload. Ranked and superior modes also show remaining
 * attempts and the ranking change. Only superior mode shows the team tabs, which OnClickMyTeam and
 * OnClickTeam use to switch between the player's three parties and the opponent's parties.
 */
using System;
using Fensanix;
using LitJson;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Torvaria.ServerDataScheme;
using Torvaria.Msg;

//using Torvaria.PvP;

namespace Torvaria
{
    public class PvPEndUI : MonoBehaviour
    {
        public GameObject mWindow = null;

        public ServantSlotUI[] mGuardianSlots = null;
        public ServantSlotUI[] mPvPGuardianSlots = null;
        public UIButtonLabel[] mTeamBtns;
        public UIButtonLabel[] mMyTeamBtns;
        public GameObject mTeamBtn;
        public GameObject mMyTeamBtn;

        public UILabel mClearTime = null;
        public UILabel mLevel = null;
        public UILabel mRanking = null;
        public UILabel mRankPlus = null;
        public UILabel mCount = null;

        public UILabel mTeamLabel = null;

        public UITweener mTween = null;

        public GameObject mPvPResult;

        void Start()
        {
            // The heading above the opponent slots is filled once when the component starts.
            mTeamLabel.text = StringTable.Get("$$OppoentInfo");
        }

        void Show()
        {
            mWindow.SetActive(true);
        }

        public void ShowPvP(int _MatchRanking, string _ClearTime)
        {
            Show();
            StartCoroutine(CoroutineSwitchPvP(mTween.duration, 0f, _MatchRanking, _ClearTime));
        }

        public void ShowFriendPvP(int _MatchRanking, string _ClearTime)
        {
            Show();
            StartCoroutine(CoroutineSwitchFriendPvP(mTween.duration, 0f, _MatchRanking, _ClearTime));
        }

        public void ShowSuperiorPvP(int _MatchRanking, string _ClearTime)
        {
            Show();
            StartCoroutine(CoroutineSwitchSuperiorPvP(mTween.duration, 0f, _MatchRanking, _ClearTime));
        }

        IEnumerator CoroutineSwitchFriendPvP(float _delay, float _moredelay, int _MatchRanking, string _ClearTime)
        {
            yield return new WaitForSeconds(_delay + _moredelay);
            SetFriendPvP(_MatchRanking, _ClearTime);
        }

        IEnumerator CoroutineSwitchPvP(float _delay, float _moredelay, int _MatchRanking, string _ClearTime)
        {
            yield return new WaitForSeconds(_delay + _moredelay);
            SetPvP(_MatchRanking, _ClearTime);
        }

        IEnumerator CoroutineSwitchSuperiorPvP(float _delay, float _moredelay, int _MatchRanking, string _ClearTime)
        {
            yield return new WaitForSeconds(_delay + _moredelay);
            SetSuperiorPvP(_MatchRanking, _ClearTime);
        }

        /// <summary>
        /// Friend matches hide the ranking panel and both tab rows; the opponent comes from
        /// matchPlayer.
        /// </summary>
        void SetFriendPvP(int _MatchRanking, string _ClearTime)
        {
            EndGame(_ClearTime);

            mPvPResult.SetActive(false);
            mMyTeamBtn.SetActive(false);
            mTeamBtn.SetActive(false);

            Party party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
            SetGuardian(party);
            SetDefendTeam(References._GamerData.matchPlayer);
        }

        /// <summary>
        /// The gain is MyRanking minus the new ranking, so going from 120 to 95 shows "(▲25)".
        /// Remaining attempts are the VIP maximum minus the used count, so a maximum of 5 with 2
        /// used shows "3/5". The bracketed hex codes are label colour tags.
        /// </summary>
        void SetPvP(int _MatchRanking, string _ClearTime)
        {
            EndGame(_ClearTime);

            int RankingPlus = References._GamerData.MyRanking - _MatchRanking;
            int TotalCount = References._GamerData.mVip.mResetCount.mPvPMax;
            int LeftCount = TotalCount - References._GamerData.mPvPInfo.count;

            mCount.text = "[FFBB00]" + StringTable.Get("$$RemainCount") + ": [FFFFFF]" + LeftCount.ToString() + "/" + TotalCount.ToString();
            mRanking.text = "[FFBB00]" + StringTable.Get("$$NextRanking") + ": [FFFFFF]" + _MatchRanking.ToString();
            mRankPlus.text = "(▲" + RankingPlus.ToString() + ")";

            mPvPResult.SetActive(true);
            mMyTeamBtn.SetActive(false);
            mTeamBtn.SetActive(false);

            Party party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
            SetGuardian(party);
            SetDefendTeam(References._GamerData.matchPlayer);
        }

        /// <summary>
        /// Same counts as SetPvP, but from the superior maximum and count. Every tab is labelled
        /// with its 1-based number, then tab 0 is selected on both sides.
        /// </summary>
        void SetSuperiorPvP(int _MatchRanking, string _ClearTime)
        {
            EndGame(_ClearTime);

            int RankingPlus = References._GamerData.MyRanking - _MatchRanking;
            int TotalCount = References._GamerData.mVip.mResetCount.mSuperiorPvPMax;
            int LeftCount = TotalCount - References._GamerData.mSuperiorPvPInfo.count;

            mCount.text = "[FFBB00]" + StringTable.Get("$$RemainCount") + ": [FFFFFF]" + LeftCount.ToString() + "/" + TotalCount.ToString();
            mRanking.text = "[FFBB00]" + StringTable.Get("$$NextRanking") + ": [FFFFFF]" + _MatchRanking.ToString();
            mRankPlus.text = "(▲" + RankingPlus.ToString() + ")";

            mPvPResult.SetActive(true);
            mMyTeamBtn.SetActive(true);
            mTeamBtn.SetActive(true);

            for (int i = 0; i < mTeamBtns.Length; ++i)
            {
                mTeamBtns[i].SetLabel((i + 1).ToString() + StringTable.Get("$$SetTeam"));
            }

            for (int i = 0; i < mMyTeamBtns.Length; ++i)
            {
                mMyTeamBtns[i].SetLabel((i + 1).ToString() + StringTable.Get("$$SetTeam"));
            }

            OnClickMyTeam(0);
            OnClickTeam(0);
        }

        /// <summary>
        /// Shared by every mode: writes the clear time and the player's team level.
        /// </summary>
        void EndGame(string _ClearTime)
        {
            mClearTime.text = _ClearTime.ToString();
            mLevel.text = "[FFBB00]Lv.[FFFFFF]" + References._GamerData.teamLevel.ToString();
        }

        /// <summary>
        /// Party positions map one-to-one onto mGuardianSlots; an ID of zero or less hides the
        /// slot.
        /// </summary>
        public void SetGuardian(Party _Party)
        {
            for (int i = 0; i < _Party.party.Length; i++)
            {
                if (_Party.party[i] <= 0)
                {
                    mGuardianSlots[i].SetPartyActive(false);
                }
                else
                {
                    Servant byID = References._GamerData.GetServantByTableID(_Party.party[i]);
                    mGuardianSlots[i].Init(byID, false);
                }
            }
        }

        /// <summary>
        /// Tab indices 0, 1 and 2 map to party IDs 21, 22 and 23; any other index passes a newly
        /// constructed Party. The chosen tab is highlighted and the rest are cleared.
        /// </summary>
        public void OnClickMyTeam(int _Index)
        {
            Party party = new Party();
            if (_Index == 0)
            {
                party = References._GamerData.GetPartyObject(21);
            }
            else if (_Index == 1)
            {
                party = References._GamerData.GetPartyObject(22);
            }
            else if (_Index == 2)
            {
                party = References._GamerData.GetPartyObject(23);
            }

            SetGuardian(party);

            for (int i = 0; i < mTeamBtns.Length; ++i)
            {
                if (i == _Index)
                {
                    mMyTeamBtns[i].SetSprite(true);
                }
                else
                {
                    mMyTeamBtns[i].SetSprite(false);
                }
            }
        }

        /// <summary>
        /// Shows the opponent's party at _Index from SuperiorMatchPlayer and highlights the
        /// matching tab.
        /// </summary>
        public void OnClickTeam(int _Index)
        {
            SetDefendTeam(_Index, References._GamerData.SuperiorMatchPlayer);

            for (int i = 0; i < mTeamBtns.Length; ++i)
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

        /// <summary>
        /// The slot index moves forward on every entry, including empty ones, so each opponent
        /// servant keeps its position. A null entry or a table ID of zero or less hides that slot.
        /// </summary>
        public void SetDefendTeam(PvPUI.Match _MatchPlayer)
        {
            int Index = 0;
            foreach (Servant servant in _MatchPlayer.mParty)
            {
                if (servant != null)
                {
                    if (servant.tableID > 0)
                    {
                        mPvPGuardianSlots[Index].Init(servant, false);
                    }
                    else
                    {
                        mPvPGuardianSlots[Index].SetPartyActive(false);
                    }
                }
                else
                {
                    mPvPGuardianSlots[Index].SetPartyActive(false);
                }
                ++Index;
            }
        }

        /// <summary>
        /// Same slot filling as the overload above, but for one chosen party of a superior match.
        /// </summary>
        public void SetDefendTeam(int _Index, SuperiorPvPUI.Match _MatchPlayer)
        {
            int Index = 0;
            foreach (Servant servant in _MatchPlayer.mPartys[_Index].mServants)
            {
                if (servant != null)
                {
                    if (servant.tableID > 0)
                    {
                        mPvPGuardianSlots[Index].Init(servant, false);
                    }
                    else
                    {
                        mPvPGuardianSlots[Index].SetPartyActive(false);
                    }
                }
                else
                {
                    mPvPGuardianSlots[Index].SetPartyActive(false);
                }
                ++Index;
            }
        }

        public void SetLabel()
        {
        }

        public void Hide()
        {
            mWindow.SetActive(false);
        }
    }
}
