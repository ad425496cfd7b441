/*
 * Drives a three-tab league PvP screen. Show sets up the tabs and requests league information.
 * OnResponseSetPvPSlot then either registers the player automatically and asks again, or builds
 * three opponent Match records (high, middle, low) from the server JSON and fills the labels,
 * slots and a one-second countdown coroutine. Each Match holds parties of Servants; a party's
 * power is the sum of its servants' power, and a Match's power is its strongest party. The ranking
 * tab downloads a JSON file once and keeps the converted Match list in shared gamer data for later
 * visits, and Hide stops the countdown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
using Torvaria.ServerDataScheme;
using Torvaria;
using Fensanix;
using Torvaria.Msg;
using Torvaria.Net.Request;

namespace Torvaria
{
    /// <summary>
    /// Screen component; Show must run first, because the response handlers read mMatchPlayer,
    /// mTabs and mBtnLabels, which Show and OnResponseSetPvPSlot prepare.
    /// </summary>
    public class SuperiorPvPUI : BaseSceneUI
    {
        public PartySettingInfoUI mPartySettingInfoUI;
        /// <summary>
        /// Opponent records, rebuilt on every information response; indices 0, 1 and 2 are filled
        /// from the high, middle and low leagues, so superpvp_party_count must be at least 3.
        /// </summary>
        public Match[] mMatchPlayer;
        public UISprite mMyIcon;
        public UILabel mTitle;
        public UILabel mMyRanking;
        public UILabel mBestRanking;
        public UILabel mChanceCount;
        public UILabel mTime;
        public UILabel mName;
        public UILabel mPower;
        public UILabel mLevel;
        /// <summary>
        /// SetMatch is called for every index of this array with the same index into mMatchPlayer,
        /// so it must not be longer than mMatchPlayer.
        /// </summary>
        public MatchSlot[] mMatchSlots;
        public GameObject mRefreshTimeBtn;
        public UILabel mEndPvPDesc;
        public UILabel mMatchRefreshLabel;
        public UILabel mCountLabel;
        public UILabel mNoChallengeLabel;
        public UILabel mPowerLabel;
        public UILabel mBestRankingLabel;
        public UILabel mNonRankingLabel;

        /// <summary>
        /// Indices 0 to 2 receive fixed captions in SetLabel; index 3 is handed to
        /// LobbySceneLogic.SetPvPTime on each timer tick and refresh.
        /// </summary>
        public UILabel[] mBtnLabels;
        public PvPRewardUI mPvPRewardUI;
        public PvPRankingUI mPvPRankingUI;

        public GameObject mPvPMatcherInfo;
        public GameObject NoChallengeObj;
        public GameObject ChallengeObj;
        public UITabSlot[] mTabs;
        public UILabel mPoint;

        [System.Serializable]
        public class Match
        {
            public int mTeamLevel;
            public int mRank;
            public string mNickName;
            /// <summary>
            /// Keys "A", "B" and "C" of mSlots map to parties 0, 1 and 2, so this array needs at
            /// least three entries.
            /// </summary>
            public Party[] mPartys = new Party[ContentsInfoTableKey.superpvp_party_count];
            public int mUserNum;
            /// <summary>
            /// Maps a slot key ("A", "B", "C") to the guardian numbers in that party, copied
            /// straight from the server data.
            /// </summary>
            public Dictionary<string, List<int>> mSlots;
            public Dictionary<int, PvPUI.StringSlot[]> mLines;
            public string mIcon;

            public class Party
            {
                /// <summary>
                /// Created with slot_id_type_count default Servants so the string-based
                /// SetMatchPlayerLine can write fields into them without allocating; the list-based
                /// fillers may later replace entries with null.
                /// </summary>
                public Servant[] mServants;
                public int mMainCharID;
                public int mPower;
                public Party()
                {
                    mServants = new Servant[ContentsInfoTableKey.slot_id_type_count];
                    for (int i = 0; i < mServants.Length; i++)
                    {
                        mServants[i] = new Servant();
                    }
                }

                /// <summary>
                /// Adopts the given array by reference instead of copying it; _Guardians must have
                /// at least one element because index 0 is read, and the main character ID is taken
                /// only when that first entry has a positive table ID.
                /// </summary>
                public void Init(Servant[] _Guardians, int _Power)
                {
                    mServants = _Guardians;
                    if(_Guardians[0].tableID > 0)
                        mMainCharID = _Guardians[0].tableID;
                    mPower = _Power;
                }

                /// <summary>
                /// Builds a random party: slot 0 is a random hero and slots 1 to 4 are random
                /// servants. Power is the truncated sum of the first four components of the plus
                /// parameters and the base parameters of every member. The fixed bound 5 needs
                /// slot_id_type_count to be at least 5; any slots past index 4 stay null.
                /// </summary>
                public void Init()
                {
                    mServants = new Servant[ContentsInfoTableKey.slot_id_type_count];

                    mServants[0] = RendomHero();
                    float[] mainstat = GetPlusParam(mServants[0]);
                    float[] rateStst = Stat.GetParameters(mServants[0].GetBaseParamTableData());
                    int a = (int)mainstat[0] + (int)mainstat[1] + (int)mainstat[2] + (int)mainstat[3]
                        + (int)rateStst[0] + (int)rateStst[1] + (int)rateStst[2] + (int)rateStst[3];
                    for (int i = 1; i < 5; i++)
                    {
                        mServants[i] = RendomServent();
                        mainstat = GetPlusParam(mServants[i]);
                        rateStst = Stat.GetParameters(mServants[i].GetBaseParamTableData());
                        a += (int)mainstat[0] + (int)mainstat[1] + (int)mainstat[2] + (int)mainstat[3]
                            + (int)rateStst[0] + (int)rateStst[1] + (int)rateStst[2] + (int)rateStst[3];
                    }
                    mPower = a;
                }

                /// <summary>
                /// Recomputes power as the sum of Servant.GetPower over filled slots. Null entries
                /// and entries whose tableID is 0 or negative are skipped; for example, slots with
                /// IDs 3, 0 and null count only the servant with ID 3.
                /// </summary>
                public void SetPower()
                {
                    mPower = 0;
                    for (int i = 0; i < mServants.Length; i++)
                    {
                        if (mServants[i] == null)
                        {
                            continue;
                        }
                        if(mServants[i].tableID <= 0)
                        {
                            continue;
                        }
                        mPower += mServants[i].GetPower();
                    }
                }

                /// <summary>
                /// Per component: level[i] + rarity[i] + grade[i] × servant level, where both the
                /// rarity and grade arrays come from GetServantRarityParamTableData. Example: 10 +
                /// 5 + 2 × 4 = 23 for a level 4 servant. The result length follows the level array,
                /// so the other two arrays must be at least as long.
                /// </summary>
                public float[] GetPlusParam(Servant _servant)
                {
					float[] level = Stat.GetParameters(_servant.GetLevelParamTableData());
					float[] rarity= Stat.GetParameters(_servant.GetServantRarityParamTableData());
					float[] grade = Stat.GetParameters(_servant.GetServantRarityParamTableData());
					float[] plus= new float[level.Length];
                    for(int i = 0; i < plus.Length; i++)
                    {
                        plus[i] = level[i] + rarity[i] + grade[i] * _servant.level;
                    }
                    return plus;
				}

                private Servant RendomServent()
                {
                    Servant servant = new Servant();
                    // Random.Range with ints excludes the upper bound, so the roll is 5001 to
                    // 5032. The next lines remap some results: 5002–5004 become 5007–5009,
                    // 5010–5014 become 5019–5023, and 5017 or 5018 become 5019. For example, 5011
                    // becomes 5020.
                    servant.tableID = UnityEngine.Random.Range(5001, 5033);
                    if (servant.tableID >= 5002 && servant.tableID <= 5004) { servant.tableID += 5; }
                    else if (servant.tableID >= 5010 && servant.tableID <= 5014) { servant.tableID += 9; }
                    else if (servant.tableID == 5017 || servant.tableID == 5018) { servant.tableID = 5019; }
                    // Level is drawn from [teamLevel − 3, teamLevel + 3), with the lower end
                    // raised to 1 when it would be 0 or less. Team level 10 gives 7 to 12; team
                    // level 2 gives Range(1, 5), so 1 to 4.
                    servant.level = UnityEngine.Random.Range(References._GamerData.teamLevel - 3 <= 0 ? 1 : References._GamerData.teamLevel - 3, References._GamerData.teamLevel + 3);
                    servant.grade = 1;
                    // The upper bound is exclusive, so rarity is 1 or 2.
                    servant.rarityId = UnityEngine.Random.Range(1, 3);
                    servant.InitServantSlot();
                    return servant;
                }

                /// <summary>
                /// Picks hero table ID 1 to 3 and level 1 to 19; rarity is always 2 because
                /// Range(2, 3) has one possible int result. As a side effect it also sets this
                /// party's mMainCharID.
                /// </summary>
                private Servant RendomHero()
                {
                    Servant servant = new Servant();
                    servant.tableID = UnityEngine.Random.Range(1, 4);
                    mMainCharID = servant.tableID;
                    servant.level = UnityEngine.Random.Range(1, 20);
                    servant.grade = 2;
                    servant.rarityId = UnityEngine.Random.Range(2, 3);
                    servant.InitServantSlot();
                    return servant;
                }

            }

            /// <summary>
            /// Fills every party slot with a default Party so later code can index mPartys and
            /// their servants without null checks on a fresh Match.
            /// </summary>
            public Match()
            {
                for (int i = 0; i < mPartys.Length; i++)
                {
                    mPartys[i] = new Party();
                }

                mLines = new Dictionary<int, PvPUI.StringSlot[]>();
            }

            /// <summary>
            /// Replaces every party with a newly randomised one; servant and power data from the
            /// server are discarded.
            /// </summary>
            public void Init()
            {
                for (int _i = 0; _i < mPartys.Length; _i++)
                {
                    mPartys[_i] = new Party();
                    mPartys[_i].Init();
                }
            }

            /// <summary>
            /// Returns the strongest party's power, not the sum. Parties with 100, 250 and 180 give
            /// 250. Because the search starts at 0, all-negative powers yield 0.
            /// </summary>
            public int GetPower()
            {
                int power = 0;
                for (int i = 0; i < mPartys.Length; i++)
                {
                    power = power >= mPartys[i].mPower ? power : mPartys[i].mPower;
                }
                return power;
            }
        }

        /// <summary>
        /// Set to -1 in Show so that the following OnChangeTab(0) is not rejected as "same tab".
        /// </summary>
        private int mTabIndex;
        private bool Sreach;
        /// <summary>
        /// Remaining challenges: VIP maximum minus challenges used, recomputed in SetCount.
        /// </summary>
        private int mCount;
        /// <summary>
        /// Seconds until the next challenge is allowed. The timer lowers it once per second and it
        /// may go below zero, which SetTime treats as ready.
        /// </summary>
        private int mEnterTime;
        /// <summary>
        /// True once the cooldown has run out while challenges remain; OnClickCountRefresh does
        /// nothing while it is set.
        /// </summary>
        private bool IsEnter;
        /// <summary>
        /// Set when the game clock's hour is 0; OnClickSetPvPParty then refuses entry with a "not
        /// open" message.
        /// </summary>
        private bool IsTimeEnter;
        /// <summary>
        /// Handle of the running countdown so that a repeated response or Hide can stop it; only
        /// one countdown should run at a time.
        /// </summary>
        private Coroutine mTimerRoutine;

        public int ChanceCount { get { return mCount; } }

        void Start()
        {

        }


        /// <summary>
        /// Handler for the league information request. On an error it returns, except for "league
        /// not joined", where it registers and asks again through OnRegisterResponse. On success it
        /// rebuilds the opponents and refreshes the whole screen.
        /// </summary>
        private void OnResponseSetPvPSlot(ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_LEAGUE_NOT_JOIN)
                {
                    List<int> slot1 = new List<int>();
                    List<int> slot2 = new List<int>();
                    List<int> slot3 = new List<int>();
                    List<Servant> guardians1 = new List<Servant>();
                    List<Servant> guardians2 = new List<Servant>();
                    Dictionary<string, List<int>> _params = new Dictionary<string, List<int>>();


                    // Splits guardians by characterType: type 0 entries can lead a slot, and all
                    // others only fill slots that already have a leader.
                    foreach (Servant _guardiane in References._GamerData.guardians.mGuardianList)
                    {
                        if (_guardiane.characterType == 0)
                        {
                            guardians1.Add(_guardiane);
                        }
                        else
                        {
                            guardians2.Add(_guardiane);
                        }
                    }

                    // The first three type 0 guardians each lead one of the three slots; any
                    // further type 0 guardians are ignored.
                    foreach (Servant _guardiane in guardians1)
                    {
                        if (slot1.Count <= 0)
                        {
                            slot1.Add(_guardiane.tableID);
                        }
                        else if (slot2.Count <= 0)
                        {
                            slot2.Add(_guardiane.tableID);
                        }
                        else if (slot3.Count <= 0)
                        {
                            slot3.Add(_guardiane.tableID);
                        }
                    }

                    // Non-leaders fill slot 1 up to slot_id_type_count, then slot 2, then slot 3.
                    // While slot 1 has no leader, each non-leader takes the first branch and is
                    // dropped. With three leaders and a limit of 5, four go to each slot and any
                    // after twelve are ignored.
                    foreach (Servant _guardiane in guardians2)
                    {
                        if (slot1.Count < ContentsInfoTableKey.slot_id_type_count)
                        {
                            if (slot1.Count > 0)
                                slot1.Add(_guardiane.tableID);
                        }
                        else if (slot2.Count < ContentsInfoTableKey.slot_id_type_count)
                        {
                            if (slot2.Count > 0)
                                slot2.Add(_guardiane.tableID);
                        }
                        else if (slot3.Count < ContentsInfoTableKey.slot_id_type_count)
                        {
                            if (slot3.Count > 0)
                                slot3.Add(_guardiane.tableID);
                        }
                    }

                    // Registration needs all three slots led, so fewer than three type 0 guardians
                    // ends here with a message.
                    if (slot1.Count <= 0 || slot2.Count <= 0 || slot3.Count <= 0)
                    {
                        References.Inst.sysMsgUI.Show(StringTable.Get("$$NoThreeHero"));
                        return;
                    }
                    Debug.Log("Ser1 : " + slot1[0].ToString() + "Ser2 : " + slot2[0].ToString() + "Ser3 : " + slot3[0].ToString());
                    _params.Add("A", slot1);
                    _params.Add("B", slot2);
                    _params.Add("C", slot3);
                    // After a successful registration, OnRegisterResponse requests the information
                    // again with this same handler, so the success path below runs then.
                    NetworkProcessor.Inst.Request(new Net.Request.LeagueUp.Register(_params), OnRegisterResponse);
                }
                return;
            }
            // Re-enables the top menu and passes Hide as the callback it is shown with.
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);

            Sreach = false;
            int count = ContentsInfoTableKey.superpvp_party_count;
            mMatchPlayer = new Match[count];
            for(int i = 0; i < count; i++)
            {
                mMatchPlayer[i] = new Match();
            }

            // Must come before SetCount, which subtracts nowTime from the next entry time.
            References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());
            // Each league entry is a dictionary of players; GetMatchPlayer keeps only its last
            // value.
            NMatchPlayer high = GetMatchPlayer(JsonMapper.ToObject<Dictionary<string, NMatchPlayer>>(_msg.data["leagues"]["high"].ToJson()));
            NMatchPlayer middle = GetMatchPlayer(JsonMapper.ToObject<Dictionary<string, NMatchPlayer>>(_msg.data["leagues"]["middle"].ToJson()));
            NMatchPlayer low = GetMatchPlayer(JsonMapper.ToObject<Dictionary<string, NMatchPlayer>>(_msg.data["leagues"]["low"].ToJson()));

            // The player's own entry is keyed by their user number as a string; a missing key
            // makes the indexer fail before any label is set.
            SuperiorMatchPlayer mine = JsonMapper.ToObject<SuperiorMatchPlayer>(_msg.data["leagues"][References._GamerData.userNum.ToString()].ToJson());

            List<PvPGuardian> guardians = JsonMapper.ToObject<List<PvPGuardian>>(_msg.data["guardian_set"].ToJson());
            List<MatchPlayerInfo> matchPlayers = JsonMapper.ToObject<List<MatchPlayerInfo>>(_msg.data["user_set"].ToJson());

            mMyIcon.spriteName = References.GetIconName(References._GamerData.iconName);
            mMyRanking.text = mine.rank_no.ToString() + " " + StringTable.Get("$$Rank");
            mLevel.text = "Lv." + References._GamerData.teamLevel.ToString();
            mName.text = References._GamerData.GetShorter(References._GamerData.userId);
            mBestRankingLabel.text = StringTable.Get("$$BestRanking");
            mBestRanking.text = References._GamerData.mPvPInfo.t_rank.ToString() + " " + StringTable.Get("$$Rank");
            mPoint.text = References._GamerData.spvpPoint.ToString();
            References._GamerData.MyRanking = mine.rank_no;

            // SetCount runs before the opponents are filled, so the challenge count and the mCount
            // that SetTime checks are current when the slots are drawn.
            SetCount();
            SetMatchPlayer(mMatchPlayer[0], high, guardians, matchPlayers);
            SetMatchPlayer(mMatchPlayer[1], middle, guardians, matchPlayers);
            SetMatchPlayer(mMatchPlayer[2], low, guardians, matchPlayers);
            // BestPower also shows the strongest defence party in mPartySettingInfoUI, as a side
            // effect.
            mPower.text = BestPower().ToString();
            
            for (int i = 0; i < mMatchSlots.Length; i++)
            {
                SetMatch(i, mMatchPlayer[i]);
            }

            // The window is only made visible here, after all data is filled, and not in Show.
            window.SetActive(true);
            SetLabel();

            // Stops any countdown left from an earlier response so two coroutines never lower
            // mEnterTime together.
            if (mTimerRoutine != null)
                StopCoroutine(mTimerRoutine);
            mTimerRoutine = StartCoroutine(onGachaTimer());
        }

        /// <summary>
        /// Compares party objects 18, 19 and 20, with ties kept by the earlier party. For powers
        /// 500, 700 and 700, party 19 wins with 700. It returns the winning power and shows that
        /// party in mPartySettingInfoUI.
        /// </summary>
        public int BestPower()
        {
            int _maxid = 0;
            int power = 0;
            Party _party = References._GamerData.GetPartyObject(18);
            int _power = _party.GetPower();
            _maxid = 1;
            power = _power;
            _party = References._GamerData.GetPartyObject(19);
            _power = _party.GetPower();
            _maxid = (power >= _power) ? _maxid : 2;
            power = (power >= _power) ? power : _power;
            _party = References._GamerData.GetPartyObject(20);
            _power = _party.GetPower();
            _maxid = (power >= _power) ? _maxid : 3;
            power = (power >= _power) ? power : _power;
            if (_maxid == 1) { _party = References._GamerData.GetPartyObject(18); }
            else if (_maxid == 2) { _party = References._GamerData.GetPartyObject(19); }
            else { _party = References._GamerData.GetPartyObject(20); }
            mPartySettingInfoUI.Init(_party, 1);
            return power;
        }

        public void SetIcon() { mMyIcon.spriteName = References.GetIconName(References._GamerData.iconName); }

        /// <summary>
        /// A rank of 0 or less means no opponent, so the slot is shown empty; otherwise the slot is
        /// drawn from the Match.
        /// </summary>
        public void SetMatch(int _Num, Match _MatchPlayer)
        {
            if(_MatchPlayer.mRank <= 0)
            {
                mMatchSlots[_Num].Init();
            }
            else
            {
                mMatchSlots[_Num].Init(_MatchPlayer);
            }
        }

        /// <summary>
        /// Example: a limit of 5 with 2 used gives "[FFBB00]3[FFFFFF]/5". The count is amber when
        /// any challenge is used and white otherwise. Then the cooldown is computed as n_time −
        /// nowTime; for example, 1000 − 940 = 60 seconds.
        /// </summary>
        private void SetCount()
        {
            int limit = References._GamerData.mVip.mResetCount.mSuperiorPvPMax;
            mCount = limit - References._GamerData.mSuperiorPvPInfo.count;
            string strColor = string.Empty;
            if (mCount < limit)
            {
                strColor = "[FFBB00]";
            }
            mChanceCount.text = strColor + mCount.ToString() + "[FFFFFF]/" + limit.ToString();
            mEnterTime = References._GamerData.mSuperiorPvPInfo.n_time - (int)References._GamerData.nowTime;

            LobbySceneLogic.Inst.SetPvPTime(mBtnLabels[3], false);
            SetTime(mEnterTime);
        }

        /// <summary>
        /// Stores the new PvP info and asks for league information again, which routes back into
        /// OnResponseSetPvPSlot.
        /// </summary>
        private void OnRegisterResponse(ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }
            References._GamerData.SetPvPInfo(_msg);
            NetworkProcessor.Inst.Request(new Net.Request.LeagueUp.Information(), OnResponseSetPvPSlot);

        }

        /// <summary>
        /// Returns the last value in dictionary enumeration order, which is the only value for a
        /// one-player league. An empty dictionary yields a freshly constructed NMatchPlayer.
        /// </summary>
        private NMatchPlayer GetMatchPlayer(Dictionary<string, NMatchPlayer> _Players)
        {
            NMatchPlayer _result = new NMatchPlayer();

            foreach (NMatchPlayer _player in _Players.Values)
            {
                _result = _player;
            }

            return _result;
        }

        /// <summary>
        /// Creates one blank Match per entry; none of the entry's data is copied.
        /// </summary>
        private List<Match> GetMatchPlayers(Dictionary<string, SuperiorMatchPlayer> _Players)
        {
            List<Match> _result = new List<Match>();
            foreach (SuperiorMatchPlayer _player in _Players.Values)
            {
                Match _home = new Match();
                _result.Add(_home);
            }
            return _result;
        }

        /// <summary>
        /// Rank and user number are always copied. If the user has no info record (level 0 or
        /// less), it returns before the name, icon and parties are touched, leaving those fields as
        /// they were. mSlots must contain the keys A, B and C.
        /// </summary>
        private void SetMatchPlayer(Match _PlayerData, NMatchPlayer _PlayerServer, List<PvPGuardian> _Guardians, List<MatchPlayerInfo> _MatchPlayerInfos)
        {
            _PlayerData.mRank = _PlayerServer.rank_no;
            _PlayerData.mUserNum = _PlayerServer.user_no;
            MatchPlayerInfo _matchInfo = GetMatchPlayerInfo(_PlayerData.mUserNum, _MatchPlayerInfos);
            if (_matchInfo.level <= 0) return;
            _PlayerData.mNickName = References.UTF8toKorean(_matchInfo.nick);
            _PlayerData.mTeamLevel = _matchInfo.level;
            _PlayerData.mIcon = References.GetIconName(_matchInfo.icon);
            _PlayerData.mSlots = _matchInfo.league_b.slot;
            SetMatchPlayerLine(_PlayerData, _PlayerData.mSlots["A"], 0, _Guardians);
            SetMatchPlayerLine(_PlayerData, _PlayerData.mSlots["B"], 1, _Guardians);
            SetMatchPlayerLine(_PlayerData, _PlayerData.mSlots["C"], 2, _Guardians);
        }

        /// <summary>
        /// Returns the first record for the user, or a default record that callers detect by level
        /// ≤ 0.
        /// </summary>
        private MatchPlayerInfo GetMatchPlayerInfo(int _UserNum, List<MatchPlayerInfo> _MatchPlayerInfos)
        {
            foreach (MatchPlayerInfo _matchInfo in _MatchPlayerInfos)
            {
                if (_matchInfo.user_no == _UserNum)
                {
                    return _matchInfo;
                }
            }

            return new MatchPlayerInfo();
        }

        /// <summary>
        /// Looks for the guardian owned by this user with this number; if several match, the last
        /// one wins. It returns null when none match, and SetPower skips null.
        /// </summary>
        private Servant GetGuardian(int _UserNum, int _GuardianId, List<PvPGuardian> _Guardians)
        {
            Servant _result = null;
            foreach (PvPGuardian _guardian in _Guardians)
            {
                if(_guardian.user_no == _UserNum && _guardian.guardian_no == _GuardianId)
                    _result = new Servant(_guardian);
            }
            return _result;
        }

        /// <summary>
        /// Writes one party from a list of guardian numbers; _Slot.Count must not exceed the
        /// party's servant array length.
        /// </summary>
        private void SetMatchPlayerLine(Match _PlayerData, List<int> _Slot, int _Index, List<PvPGuardian> _Guardians)
        {
            if(_PlayerData.mPartys[_Index] == null)
                _PlayerData.mPartys[_Index] = new Match.Party();
            for (int i = 0; i < _Slot.Count; i++)
            {
                _PlayerData.mPartys[_Index].mServants[i] = GetGuardian(_PlayerData.mUserNum, _Slot[i], _Guardians);
            }
            // Nulls the remaining slots so servants from an earlier refresh of the same Match do
            // not stay in the party or count toward its power.
            for(int i = _Slot.Count; i < _PlayerData.mPartys[_Index].mServants.Length; i++)
            {
                _PlayerData.mPartys[_Index].mServants[i] = null;
            }
            _PlayerData.mPartys[_Index].SetPower();
        }

        /// <summary>
        /// Fills a party from an encoded slot string. It writes into the existing Servant objects,
        /// so every entry must be non-null, as the Party constructor provides. ServentToSlot always
        /// returns 5 entries, so the servant array needs at least 5.
        /// </summary>
        private void SetMatchPlayerLine(Match _PlayerData, string _Slot, int _Index, int _Power)
        {
            if (!string.IsNullOrEmpty(_Slot))
            {
                if (_PlayerData.mPartys[_Index] == null)
                    _PlayerData.mPartys[_Index] = new Match.Party();
                PvPUI.StringSlot[] _servants = ServentToSlot(_Slot);
                _PlayerData.mPartys[_Index].mMainCharID = _servants[0].mServnatID;
                for (int i = 0; i < _servants.Length; i++)
                {
                    _PlayerData.mPartys[_Index].mServants[i].tableID = _servants[i].mServnatID;
                    _PlayerData.mPartys[_Index].mServants[i].rarityId = _servants[i].mRarity;
                    _PlayerData.mPartys[_Index].mServants[i].level = _servants[i].mLevel;
                    _PlayerData.mPartys[_Index].mServants[i].grade = _servants[i].mGrade;
                }
                _PlayerData.mPartys[_Index].SetPower();
            }
        }

        private int GetPower(List<int> _Power)
        {
            int _result = 0;
            foreach (int _power in _Power)
            {
                _result += _power;
            }

            return _result;
        }

        /// <summary>
        /// Splits on SlotSep; each piece holds slot_id_servantID_level_grade_rarity. Example:
        /// "2_5007_12_1_2" gives slot 2, ID 5007, level 12, grade 1, rarity 2. Fewer than 5 pieces
        /// leave default entries, and more than 5 overflow the array.
        /// </summary>
        private PvPUI.StringSlot[] ServentToSlot(string _Slots)
        {
            int _Length = _Slots.Length;
            PvPUI.StringSlot[] _result = new PvPUI.StringSlot[5];

            for (int i = 0; i < _result.Length; i++)
            {
                _result[i] = new PvPUI.StringSlot();
            }

            string[] _tempString = _Slots.Split(Define.String.SlotSep);
            for (int i = 0; i < _tempString.Length; i++)
            {
                string _stringID = string.Empty;
                int _count = 0;
                for (int j = 0; j < _tempString[i].Length; j++)
                {
                    // Each underscore ends a field, and the counter picks which member gets it. An
                    // empty field makes int.Parse throw.
                    if (_tempString[i][j] == '_')
                    {
                        if (_count == 0)
                        {
                            _result[i].mSlot = int.Parse(_stringID);
                        }
                        else if (_count == 1)
                        {
                            _result[i].mServnatID = int.Parse(_stringID);
                        }
                        else if (_count == 2)
                        {
                            _result[i].mLevel = int.Parse(_stringID);
                        }
                        else if (_count == 3)
                        {
                            _result[i].mGrade = int.Parse(_stringID);
                        }
                        _stringID = string.Empty;
                        _count++;
                    }
                    else
                    {
                        _stringID += _tempString[i][j];
                    }
                }
                // Rarity is the text after the fourth underscore and is set only when there were
                // exactly four underscores; any other count leaves rarity at its default.
                if (_count == 4)
                    _result[i].mRarity = int.Parse(_stringID);
            }

            return _result;
        }

        #region Show, Hide
        /// <summary>
        /// Tabs are set up and tab 0 is shown at once, but the window only becomes active when the
        /// information response arrives.
        /// </summary>
        public void Show()
        {
            LoadUI();
            mTabs[0].Init(0, StringTable.Get("$$OppoentInfo"), OnChangeTab, false);
            mTabs[1].Init(1, StringTable.Get("$$RankLabel"), OnChangeTab, false);
            mTabs[2].Init(2, StringTable.Get("$$Ranking") +  " "  + StringTable.Get("$$Reward"), OnChangeTab, false);
            mTabIndex = -1;
            OnChangeTab(0);
            NetworkProcessor.Inst.Request(new Net.Request.LeagueUp.Information(), OnResponseSetPvPSlot);
        }

        public void LoadUI()
        {
        }

        private void DeleteUI()
        {
        }
        #endregion

        #region Request
        /// <summary>
        /// Builds the slots A, B and C from the table IDs of party objects 18, 19 and 20, leaving
        /// out empty (0) entries.
        /// </summary>
        private static Net.Request.LeagueUp.Team CreateLeagueTeamData()
        {
            List<int> slot1 = new List<int>();
            List<int> slot2 = new List<int>();
            List<int> slot3 = new List<int>();

            foreach(int id in References._GamerData.GetPartyTableIDs(18))
            {
                if(id != 0)
                    slot1.Add(id);
            }

            foreach (int id in References._GamerData.GetPartyTableIDs(19))
            {
                if (id != 0)
                    slot2.Add(id);
            }

            foreach (int id in References._GamerData.GetPartyTableIDs(20))
            {
                if (id != 0)
                    slot3.Add(id);
            }
            Dictionary<string, List<int>> slots = new Dictionary<string, List<int>>();
            slots.Add("A", slot1);
            slots.Add("B", slot2);
            slots.Add("C", slot3);

            int party1Power = References._GamerData.GetPartyPower(18);
            int party2Power = References._GamerData.GetPartyPower(19);
            int party3Power = References._GamerData.GetPartyPower(20);
            return new Net.Request.LeagueUp.Team(slots);
        }

        /// <summary>
        /// Recomputes and shows the best defence power, as after the defence team has changed.
        /// </summary>
        public void SetDefendTeam()
        {
            mPower.text = BestPower().ToString();
        }

        /// <summary>
        /// Sends the current defence parties to the server and passes the result to the caller's
        /// handler.
        /// </summary>
        public static void RequestLeagueTeam(NetworkProcessor.DelegateOnResponse _response)
        {
            NetworkProcessor.Inst.Request(CreateLeagueTeamData(), _response);
        }

        /// <summary>
        /// Same parsing as the initial response, but it reuses the existing mMatchPlayer records,
        /// so OnResponseSetPvPSlot must have run first. It does not update nowTime, the labels or
        /// the challenge count.
        /// </summary>
        public void OnResponseRefreash(ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            NMatchPlayer high = GetMatchPlayer(JsonMapper.ToObject<Dictionary<string, NMatchPlayer>>(_msg.data["leagues"]["high"].ToJson()));
            NMatchPlayer middle = GetMatchPlayer(JsonMapper.ToObject<Dictionary<string, NMatchPlayer>>(_msg.data["leagues"]["middle"].ToJson()));
            NMatchPlayer low = GetMatchPlayer(JsonMapper.ToObject<Dictionary<string, NMatchPlayer>>(_msg.data["leagues"]["low"].ToJson()));

            List<PvPGuardian> guardians = JsonMapper.ToObject<List<PvPGuardian>>(_msg.data["guardian_set"].ToJson());
            List<MatchPlayerInfo> matchPlayers = JsonMapper.ToObject<List<MatchPlayerInfo>>(_msg.data["user_set"].ToJson());


            SetMatchPlayer(mMatchPlayer[0], high, guardians, matchPlayers);
            SetMatchPlayer(mMatchPlayer[1], middle, guardians, matchPlayers);
            SetMatchPlayer(mMatchPlayer[2], low, guardians, matchPlayers);

            for (int i = 0; i < mMatchSlots.Length; i++)
            {
                SetMatch(i, mMatchPlayer[i]);
            }

            // Refreshes the lobby's PvP time state and the label at index 3 after the opponents
            // change.
            LobbySceneLogic.Inst.SetPvPTime(false);
            LobbySceneLogic.Inst.SetPvPTime(mBtnLabels[3], false);
        }

        private void SetLabel()
        {
            // Content table entry 21 supplies the screen title.
            Fensanix.ANewGDR.AData _regionData = GameDataRepository.Inst.GetContentsInfoTableData(21);
            mTitle.text = StringTable.GetContentText(21, ContentsInfoTableKey.group_name_str, _regionData);
            mCountLabel.text = StringTable.Get("$$RemainCount") +  ":";
            mNoChallengeLabel.text = StringTable.Get("$$NonChallenge");
            mPowerLabel.text = StringTable.Get("$$GuardianPower");
            mEndPvPDesc.text = StringTable.Get("$$PvPCloseMent");
            mNonRankingLabel.text = StringTable.Get("$$Rank_Check_On");
            mBtnLabels[0].text = StringTable.Get("$$PvP_Defense_Setting");
            mBtnLabels[1].text = StringTable.Get("$$MenuShop");
            mBtnLabels[2].text = StringTable.Get("$$ResetCount");
        }

        public void SetTabActive(int _Index)
        {
            for (int i = 0; i < mTabs.Length; i++)
            {
                if (i == _Index)
                {
                    mTabs[i].SetToggleObj(true);
                }
                else
                {
                    mTabs[i].SetToggleObj(false);
                }
            }
        }

        /// <summary>
        /// Re-selecting the current tab does nothing. Otherwise every panel is hidden first, so
        /// only the chosen tab's panel is visible.
        /// </summary>
        public void OnChangeTab(int _Index)
        {
            if (mTabIndex == _Index)
            {
                return;
            }

            mPvPMatcherInfo.SetActive(false);
            mPvPRewardUI.Hide();
            mPvPRankingUI.Hide();

            mTabIndex = _Index;

            if (mTabIndex == 0)
            {
                mPvPMatcherInfo.SetActive(true);
            }

            else if (mTabIndex == 1)
            {
                mNonRankingLabel.gameObject.SetActive(true);
                // The ranking list is cached in shared gamer data and downloaded only when the
                // cache is null or empty. A failed download leaves it empty, so the next visit
                // tries again.
                if (References._GamerData.mSuperiorPvPRankers == null)
                {
                    References._GamerData.mSuperiorPvPRankers = new List<Match>();
                    // The file path is built from the server name, the server GUID and the time
                    // string from GetStrTime.
                    string _name = string.Concat("league/", References.serverName, References.serverGUID.ToString(), "/league_b_rank_set-", References._GamerData.GetStrTime(), ".json");
                    string _path = Net.Config.localServer + "/rank-bucket/" + _name;
                    DebugLog.instance.DebugLogPlus(_name);
                    Debug.Log(_name);
                    StartCoroutine(WaitForRequest(_path, OnResponseFailRanking, OnResponseRanking));
                }
                else if (References._GamerData.mSuperiorPvPRankers.Count <= 0)
                {
                    References._GamerData.mSuperiorPvPRankers = new List<Match>();
                    string _name = string.Concat("league/", References.serverName, References.serverGUID.ToString(), "/league_b_rank_set-", References._GamerData.GetStrTime(), ".json");
                    string _path = Net.Config.localServer + "/rank-bucket/" + _name;
                    DebugLog.instance.DebugLogPlus(_name);
                    Debug.Log(_name);
                    StartCoroutine(WaitForRequest(_path, OnResponseFailRanking, OnResponseRanking));
                }
                else
                {
                    mPvPRankingUI.Show(References._GamerData.mSuperiorPvPRankers);
                }
            }

            else if (mTabIndex == 2)
            {
                mPvPRewardUI.Show(ShopRandomUI.ShopType.SuperiorPvP);
            }

            SetTabActive(mTabIndex);
        }

        /// <summary>
        /// Fetches a URL with WWW while the network loading indicator is shown. Success wraps the
        /// parsed JSON in a ResultRequestServer with empty error and result. Every failure ends the
        /// loading indicator and passes null to _error, so the error handler must not read its
        /// argument.
        /// </summary>
        public IEnumerator WaitForRequest(string _url, NetworkProcessor.DelegateOnResponse _error, NetworkProcessor.DelegateOnResponse _success)
        {
            WWW www = new WWW(_url);
            NetworkProcessor.Inst.StartWaitNetworkLoading(null);
            yield return www;

            JsonData _data = null;
            string _result = "ERR_FAILED";
            if (www.error == null)
            {
                _data = JsonMapper.ToObject(www.text);
                DebugLog.instance.DebugLogPlus(www.text);
                // An empty body counts as a failure; _error is called here without a null check.
                if (string.IsNullOrEmpty(www.text))
                {
                    _error(null);
                    NetworkProcessor.Inst.EndWaitNetworkLoading();
                    yield break;
                }

                Msg.ResultRequestServer _msg = new Msg.ResultRequestServer(string.Empty, string.Empty, _data, Net.Request.ID.NoID);

                if (_success != null)
                    _success(_msg);
                NetworkProcessor.Inst.EndWaitNetworkLoading();
            }
            else
            {
                NetworkProcessor.Inst.EndWaitNetworkLoading();
                if (_error != null)
                    _error (null);
                DebugLog.instance.DebugLogPlus(www.error);
            }
        }
        #endregion

        /// <summary>
        /// Counts the cooldown down once per second until Hide or a new response stops it, updating
        /// this screen and the lobby label.
        /// </summary>
        private IEnumerator onGachaTimer()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);

                mEnterTime--;
                SetTime(mEnterTime);
                LobbySceneLogic.Inst.SetPvPTime(mBtnLabels[3], false);
            }
        }

        /// <summary>
        /// The checks run in priority order. Hour 0 closes the mode and shows the no-challenge
        /// view. No challenges left shows the refresh button. A cooldown of 0 or less allows entry,
        /// and otherwise the remaining time is shown.
        /// </summary>
        private void SetTime(int _Time)
        {
            System.DateTime _nowTime = References._GamerData.GetDateTime();
            ChallengeObj.SetActive(true);
            NoChallengeObj.SetActive(false);
            if (_nowTime.Hour == 0)
            {
                IsEnter = false;
                IsTimeEnter = true;
                mRefreshTimeBtn.SetActive(false);
                mTime.text = string.Empty;
                ChallengeObj.SetActive(false);
                NoChallengeObj.SetActive(true);
                return;
            }

            if (mCount <= 0)
            {
                IsEnter = false;
                mTime.text = string.Empty;
                mRefreshTimeBtn.SetActive(true);
                return;
            }

            if (_Time <= 0)
            {
                IsEnter = true;
                mTime.text = string.Empty;
                mRefreshTimeBtn.SetActive(false);
            }
            else
            {
                // Hours are left out of the display. 3725 s gives hour 1, then 125 s left, min 2,
                // sec 5, shown as "(02 : 05)".
                int _hour = (_Time / 60 / 60);
                int sec = _Time - _hour * 60 * 60;
                int min = sec / 60;
                sec -= min * 60;
                mTime.text = "(" + min.ToString("00") + " : " + sec.ToString("00") + ")";
                IsEnter = false;
                mRefreshTimeBtn.SetActive(true);
            }
        }
        /// <summary>
        /// _Index is 1-based, because SetPvPParty reads mMatchPlayer[_Index - 1]. Entry requires
        /// the mode to be open, a challenge left and no cooldown, checked in that order.
        /// </summary>
        private void OnClickSetPvPParty(int _Index)
        {
            if (IsTimeEnter)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$PvPNotOpen"));
                return;
            }

            if (mCount <= 0)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NonChallengeCount"));
                return;
            }

            if (mEnterTime > 0)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$PvPCoolTime"));
                return;
            }

            SetPvPParty(_Index);
        }

        /// <summary>
        /// Stores the chosen opponent in shared gamer data and opens the party screen with party ID
        /// 21.
        /// </summary>
        public void SetPvPParty(int _Index)
        {
            References._GamerData.SuperiorMatchPlayer = mMatchPlayer[_Index - 1];
            References._GamerData.selectPartyID = 21;
            LobbySceneLogic.Inst.partyInfoUI.Show(null);
        }

        /// <summary>
        /// Opens the party screen for party ID 18, the first of the defence parties that BestPower
        /// compares.
        /// </summary>
        public void OnClickSetDefendParty()
        {
            References._GamerData.selectPartyID = 18;
            LobbySceneLogic.Inst.partyInfoUI.Show(null);
        }

        private void OnClickShowShop()
        {
            LobbySceneLogic.Inst.shopUpperObject.mPointShopUI.Show(ShopRandomUI.ShopType.SuperiorPvP);
        }
        /// <summary>
        /// Requests fresh opponents only when the lobby allows a refresh.
        /// </summary>
        public void OnClickRefresh()
        {
            if (!LobbySceneLogic.Inst.IsRefreshPvP(false))
            {
                return;
            }

            NetworkProcessor.Inst.Request(new Net.Request.LeagueUp.Information(), OnResponseRefresh);

        }

        /// <summary>
        /// Checks the error and then hands off to OnResponseRefreash, which checks it again.
        /// </summary>
        private void OnResponseRefresh(ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            OnResponseRefreash(_msg);
        }

        /// <summary>
        /// Converts each ranker into a Match built from their own guardian list, then caches the
        /// list in gamer data and shows it. Every ranker's slot must contain the keys A, B and C.
        /// </summary>
        private void OnResponseRanking(ResultRequestServer _msg)
        {
            Dictionary<string, SuperiorPvPRanking> _rankers = JsonMapper.ToObject<Dictionary<string, SuperiorPvPRanking>>(_msg.data.ToJson());
            List<Match> _players = new List<Match>();
            mNonRankingLabel.gameObject.SetActive(false);
            foreach (SuperiorPvPRanking _player in _rankers.Values)
            {
                Match _home = new Match();
                _home.mIcon = References.GetIconName(_player.icon);
                _home.mNickName = References.UTF8toKorean(_player.nick);
                _home.mRank = _player.rank_no;
                _home.mSlots = _player.slot;
                SetMatchRankerLine(_home, _home.mSlots["A"], 0, _player.guardians);
                SetMatchRankerLine(_home, _home.mSlots["B"], 1, _player.guardians);
                SetMatchRankerLine(_home, _home.mSlots["C"], 2, _player.guardians);
                _players.Add(_home);
            }
            References._GamerData.mSuperiorPvPRankers = _players;
            mPvPRankingUI.Show(_players);
        }

        /// <summary>
        /// Shows an empty ranking with the "no ranking" label; the null message it receives is not
        /// read.
        /// </summary>
        private void OnResponseFailRanking(ResultRequestServer _msg)
        {
            List<Match> _players = new List<Match>();
            mPvPRankingUI.Show(_players);

            mNonRankingLabel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Matches on guardian number only, because each ranker brings their own guardian list. If
        /// several match, the last one wins, and it returns null when none match.
        /// </summary>
        private Servant GetGuardian(int _GuardianId, List<PvPGuardian> _Guardians)
        {
            Servant _result = null;
            foreach (PvPGuardian _guardian in _Guardians)
            {
                if (_guardian.guardian_no == _GuardianId)
                    _result = new Servant(_guardian);
            }
            return _result;
        }

        /// <summary>
        /// Same filling and nulling rule as SetMatchPlayerLine, but it looks guardians up in the
        /// ranker's own list.
        /// </summary>
        private void SetMatchRankerLine(Match _PlayerData, List<int> _Slot, int _Index, List<PvPGuardian> _Guardians)
        {
            if (_PlayerData.mPartys[_Index] == null)
                _PlayerData.mPartys[_Index] = new Match.Party();
            for (int i = 0; i < _Slot.Count; i++)
            {
                _PlayerData.mPartys[_Index].mServants[i] = GetGuardian(_Slot[i], _Guardians);
            }
            for (int i = _Slot.Count; i < _PlayerData.mPartys[_Index].mServants.Length; i++)
            {
                _PlayerData.mPartys[_Index].mServants[i] = null;
            }
            _PlayerData.mPartys[_Index].SetPower();
        }

        /// <summary>
        /// Ignored once entry is possible. With no challenges left, it asks to buy a count reset at
        /// the refill-table price, within the VIP reset limit. Otherwise it offers to reset the
        /// cooldown at a fixed 10 crystals. Both dialogs call SetRefresh on yes.
        /// </summary>
        private void OnClickCountRefresh()
        {
            if (IsEnter)
            {
                return;
            }
            string _msg = StringTable.Get("$$ResetPvPTime");
            if (mCount <= 0)
            {
                // The price is read at the number of resets already used this period, so it
                // follows the refill cost table step by step.
                int _limit = RefillCostTable.GetRefillCostTableData(RefillCostTable.typeId.spvpReset, References._GamerData.mRefreshCount.mSPvPCountRefresh)[0];
                if(!LobbySceneLogic.Inst.CheckCrystalShow(_limit))
                {
                    return;
                }
                int _refreshLimit = References._GamerData.mVip.mResetCount.mSuperiorPvP;

                // Example: a VIP limit of 3 with 1 used shows "(2/3)"; once the used count reaches
                // the limit, the "no reset" message is shown instead.
                int _refreshCount = _refreshLimit - References._GamerData.mRefreshCount.mSPvPCountRefresh;
                if (References._GamerData.mRefreshCount.mSPvPCountRefresh >= _refreshLimit)
                {
                    LobbySceneLogic.Inst.ShowCheckCountMsg(StringTable.Get("$$NoReset") + " (" + _refreshCount.ToString() + "/" + _refreshLimit.ToString() + ")");
                    return;
                }

                _msg = StringTable.Get("$$ResetPvPCount");
                string _lastMsg = "(" + _refreshCount + "/" + _refreshLimit.ToString() + ")";

                References.Inst.sysMsgUI.SetFuncYes(SetRefresh, null);
                References.Inst.sysMsgUI.SetFuncNo(Cancel, null);

                References.Inst.sysMsgUI.Show(_msg + " \n(" + _limit.ToString() + " " + StringTable.Get("$$Crystal_Use") + ") " + _lastMsg, false);
            }
            else
            {
                References.Inst.sysMsgUI.SetFuncYes(SetRefresh, null);
                References.Inst.sysMsgUI.SetFuncNo(Cancel, null);
                References.Inst.sysMsgUI.Show(_msg + " \n(10 " + StringTable.Get("$$Crystal_Use") + ") ", false);
            }
        }

        private void SetRefresh(params object[] _params)
        {
            NetworkProcessor.Inst.Request(new Net.Request.LeagueUp.New(), OnResetCountResponse);
        }

        private void Cancel(params object[] _params)
        {
            
        }

        /// <summary>
        /// After the payment and PvP info are updated, SetCount recomputes mCount and mEnterTime
        /// and redraws the timer state.
        /// </summary>
        private void OnResetCountResponse(ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            References._GamerData.SetPayment(_msg);
            References._GamerData.SetPvPInfo(_msg);

            SetCount();
            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }

        /// <summary>
        /// Opens the reward panel with the PvP shop type, not the SuperiorPvP type the reward tab
        /// uses.
        /// </summary>
        public void OnClickPvPRewardInfo()
        {
            mPvPRewardUI.Show(ShopRandomUI.ShopType.PvP);
        }

        /// <summary>
        /// Stops the countdown and clears the entry state before the base class hides the screen,
        /// so no tick runs against a hidden window.
        /// </summary>
        public override void Hide()
        {
            Clear();
            IsEnter = false;
            mEnterTime = 0;
            if (mTimerRoutine != null)
            {
                StopCoroutine(mTimerRoutine);
                mTimerRoutine = null;
            }
            DeleteUI();
            base.Hide();
        }

        private void Clear()
        {
        }
    }
}
