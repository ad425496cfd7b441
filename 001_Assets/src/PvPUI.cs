/*
 * Runs the league (PvP) lobby screen. Show creates four empty Match records, sets up three tabs
 * and requests league information. OnResponseSetPvPSlot then fills three opponents from the
 * "high", "middle" and "low" tiers, shows the player's rank and remaining challenges, and starts a
 * one-second countdown. If the server says the player has not joined, a team is built from the
 * player's guardians and registered, and the information request runs again. The ranking tab
 * downloads a JSON file once and caches it in GamerData.mPvPRankers. mCount, IsEnter and
 * IsTimeEnter decide what clicking an opponent does.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
using System.Collections;
using System.Collections.Generic;
using System;
using Torvaria;
using Torvaria.Net.Request;
using Torvaria.Msg;
using LitJson;
using System.Linq;

namespace Torvaria
{
    /// <summary>
    /// Screen controller for the league; the refresh, shop, party and reward handlers below are
    /// reached through UI callbacks and tab slots.
    /// </summary>
    public class PvPUI : BaseSceneUI
    {
        /// <summary>
        /// One opponent or ranker: profile fields plus a five-entry party, filled from server data
        /// by PvPUI or locally by Init.
        /// </summary>
        [System.Serializable]
        public class Match
        {
            public int mTeamLevel;

            public int mRank;

            public string mNickName;

            public int mPower;

            public int mMainCharID;

            public int mUserNum;

            public string mIcon;

            /// <summary>
            /// Guardian ids from the server's league_a.slot list; SetMatchPlayer assigns it and
            /// walks it in order to build mParty.
            /// </summary>
            public List<int> mSlots = new List<int>();

            /// <summary>
            /// Always five entries; entries past the server's slot count are set to null, and
            /// SetPower skips them.
            /// </summary>
            public Servant[] mParty = new Servant[5];

            /// <summary>
            /// The array starts with null references, so SetSlotParty and SortParty need every
            /// entry filled first, for example by ServentToSlot.
            /// </summary>
            public StringSlot[] mSlot = new StringSlot[5];

            public Match()
            {

            }

            /// <summary>
            /// Replaces mParty with five new Servants copied from mSlot; a slot whose servant id is
            /// 0 or below gives a Servant with tableID 0, which SetPower later ignores.
            /// </summary>
            public void SetSlotParty()
            {
                Servant[] _backup = mParty;

                mParty = new Servant[5];

                for (int j = 0; j < mSlot.Length; ++j)
                {
                    mParty[j] = new Servant();

                    if (mSlot[j].mServnatID > 0)
                    {
                        mParty[j].tableID = mSlot[j].mServnatID;
                        mParty[j].rarityId = mSlot[j].mRarity;
                        mParty[j].grade = mSlot[j].mGrade;
                        mParty[j].level = mSlot[j].mLevel;
                    }
                    else
                    {
                        mParty[j].tableID = 0;
                    }
                }

                // This only runs when mSlot is shorter than five, so every mParty index is filled.
                for (int j = mSlot.Length; j < mParty.Length; ++j)
                {
                    mParty[j] = new Servant();

                    mParty[j].tableID = 0;
                }
            }

            /// <summary>
            /// Recomputes mPower as the sum of GetPower over entries that are non-null and have a
            /// positive tableID; an all-empty party gives 0.
            /// </summary>
            public void SetPower()
            {
                mPower = 0;

                for (int i = 0; i < mParty.Length; ++i)
                {
                    if (mParty[i] == null)

                        continue;

                    if (mParty[i].tableID <= 0)

                        continue;

                    mPower += mParty[i].GetPower();

                }
            }

            /// <summary>
            /// Reorders the current party to follow mSlot order. A servant whose table id is not
            /// among the player's own guardians is swapped for a random owned guardian that is not
            /// already in the party.
            /// </summary>
            public void SortParty()
            {
                Servant[] _backup = mParty;

                mParty = new Servant[5];

                int[] _arrSort = new int[5];

                // _arrSort[i] holds the index in the old party whose tableID equals slot i's
                // servant id, or -1 for an empty slot; if no old entry matches, it keeps its
                // default of 0.
                for (int i = 0; i < mSlot.Length; ++i)
                {
                    if (mSlot[i].mServnatID <= 0)
                    {
                        _arrSort[i] = -1;
                    }
                    else
                    {
                        for (int j = 0; j < _backup.Length; ++j)
                        {
                            if (_backup[j] == null)

                                continue;

                            if (_backup[j].tableID == mSlot[i].mServnatID)
                            {
                                _arrSort[i] = j;

                                break;
                            }
                        }
                    }
                }

                // Candidates for replacement: the player's guardian ids that are not in the old
                // party, excluding ids below 10 and the single id 5048.
                List<int> _List = new List<int>();

                foreach (int id in References._GamerData.guardianTableIds)
                {

                    bool _bCheck = false;

                    for (int j = 0; j < _backup.Length; ++j)
                    {
                        if (_backup[j] == null)

                            continue;

                        if (_backup[j].tableID == id)

                            _bCheck = true;

                    }

                    if (id < 10)

                        _bCheck = true;

                    if (id == 5048)

                        _bCheck = true;

                    if(_bCheck == false)

                        _List.Add(id);

                }

                // Upper bound for the integer Random.Range pick below, whose maximum is exclusive.
                int count = _List.Count - 1;

                for (int j = 0; j < _backup.Length; ++j)
                {
                    if (_backup[j] == null)

                        continue;

                    UnityEngine.Debug.Log("Currnt Party TableID " +_backup[j].tableID);

                }

                for (int i = 0; i < _arrSort.Length; ++i)
                {
                    if (_arrSort[i] < 0)

                        continue;

                    // The second test adds nothing once the first passes, because _List only holds
                    // ids from guardianTableIds.
                    if(!References._GamerData.guardianTableIds.Contains(_backup[_arrSort[i]].tableID) && !_List.Contains(_backup[_arrSort[i]].tableID))
                    {                        
                        // After the id changes, type, slots, grade and skills are rebuilt from the
                        // character table, so the skill list is just the ultimate at level 2.
                        _backup[_arrSort[i]].tableID = _List[UnityEngine.Random.Range(0, count)];

                        AData _Character = GameDataRepository.Inst.GetCharacterTableData(_backup[_arrSort[i]].tableID);

                        _backup[_arrSort[i]].characterType = _Character.GetValueInt(CharacterTableKey.character_type);

                        _backup[_arrSort[i]].InitServantSlot();

                        _backup[_arrSort[i]].grade = _Character.GetValueInt(CharacterTableKey.grade);

                        _backup[_arrSort[i]].skillList = new Skill[0];

                        int _UltimateId = _Character.GetValueInt(CharacterTableKey.ultimate_skill_id);

                        int _nLevel = 2;

                        _backup[_arrSort[i]].CreateSkill(new Skill(_UltimateId, _nLevel));
                    }
                  
                    // mParty shares the same Servant objects as the old array, including any
                    // rewritten above.
                    mParty[i] = _backup[_arrSort[i]];

                    UnityEngine.Debug.Log("Party TableID " + mParty[i].tableID);

                }
            }

            /// <summary>
            /// Fills a random party: a hero in slot 0 and four servants. mPower is the sum of the
            /// first four values of GetPlusParam and of the base parameters for each member, each
            /// value truncated to int on its own.
            /// </summary>
            public void Init()
            {
                mParty[0] = RendomHero();

                float[] _plusParam = GetPlusParam(mParty[0]);

                float[] _haddle = Stat.GetParameters(mParty[0].GetBaseParamTableData());

                int power = (int)_plusParam[0]
                          + (int)_plusParam[1]
                          + (int)_plusParam[2]
                          + (int)_plusParam[3]
                          + (int)_haddle[0]
                          + (int)_haddle[1]
                          + (int)_haddle[2]
                          + (int)_haddle[3];

                for (int i = 1; i < 5; ++i)
                {
                    mParty[i] = RendomServent();
                    _plusParam = GetPlusParam(mParty[i]);

                    _haddle = Stat.GetParameters(mParty[i].GetBaseParamTableData());

                    power += (int)_plusParam[0]
                            + (int)_plusParam[1]
                            + (int)_plusParam[2]
                            + (int)_plusParam[3]
                            + (int)_haddle[0]
                            + (int)_haddle[1]
                            + (int)_haddle[2]
                            + (int)_haddle[3];
                }

                mPower = power;
            }

            /// <summary>
            /// Per stat: level value + rarity value + rarity value × level. For example, with a
            /// level value of 5, a rarity value of 2 and level 10, the result is 5 + 2 + 20 = 27.
            /// </summary>
            public float[] GetPlusParam(Servant _servant)
            {
                float[] _arrPlusParam1 = Stat.GetParameters(_servant.GetLevelParamTableData());

                float[] _arrPlusParam2 = Stat.GetParameters(_servant.GetServantRarityParamTableData());

                float[] _arrPlusParam3 = Stat.GetParameters(_servant.GetServantRarityParamTableData());

                float[] _returnParam = new float[_arrPlusParam1.Length];

                for (int i = 0; i < _returnParam.Length; ++i)
                {
                    _returnParam[i] = _arrPlusParam1[i] + _arrPlusParam2[i] + _arrPlusParam3[i] * _servant.level;
                }

                return _returnParam;
            }

            /// <summary>
            /// Integer Random.Range excludes its maximum: tableID is 5001..5019 and rarity is 1 or
            /// 2. Level runs from max(1, teamLevel-3) to teamLevel+2; with team level 2 that is
            /// 1..4.
            /// </summary>
            private Servant RendomServent()
            {
                Servant servant = new Servant();

                servant.tableID = UnityEngine.Random.Range(5001,5020);

                servant.level = UnityEngine.Random.Range(References._GamerData.teamLevel - 3 <= 0 ? 1 : References._GamerData.teamLevel - 3, References._GamerData.teamLevel+3);

                servant.grade = 1;

                servant.rarityId = UnityEngine.Random.Range(1, 3);

                return servant;
            }

            /// <summary>
            /// Picks table id 1..3 and records it as mMainCharID; level is 1..19 and rarity is 1 or
            /// 2.
            /// </summary>
            private Servant RendomHero()
            {
                Servant servant = new Servant();

                servant.tableID = UnityEngine.Random.Range(1, 4);

                mMainCharID = servant.tableID;

                servant.level = UnityEngine.Random.Range(1, 20);

                servant.grade = 2;

                servant.rarityId = UnityEngine.Random.Range(1, 3);

                return servant;
            }
        }

        /// <summary>
        /// One parsed entry of a slot string from ServentToSlot; mServnatID of 0 means the slot is
        /// empty.
        /// </summary>
        [System.Serializable]
        public class StringSlot
        {
            public int mSlot;

            public int mServnatID;

            public int mLevel;

            public int mGrade;

            public int mRarity;

            public StringSlot()
            {
                mServnatID = 0;
            }
        }

        public PartySettingInfoUI mPartySettingInfoUI;

        public UISprite mMyIcon;

        public UILabel mTitle;

        public UILabel mMyRanking;

        public UILabel mPower;

        public UILabel mChanceCount;

        public UILabel mTime;

        public UILabel mName;

        public UILabel mLevel;

        public UILabel mBestRanking;

        public UILabel mMatchRefreshCrystal;

        public UILabel mShopPoint;

        public GameObject mResetTime;

        /// <summary>
        /// Each slot i shows mMatchPlayer[i], so this array must not be longer than the four
        /// records Show creates.
        /// </summary>
        public MatchSlot[] mMatchSlots;

        /// <summary>
        /// Show creates four records and the server fills indexes 0..2; OnClickSetPvPParty reads
        /// index _Match-1.
        /// </summary>
        public Match[] mMatchPlayer;

        /// <summary>
        /// Set while a refresh request is in flight so OnClickRefreash ignores repeated clicks;
        /// cleared when a successful refresh response arrives and on Hide.
        /// </summary>
        public bool Sreach;

        /// <summary>
        /// Index 1 receives the league timer text from LobbySceneLogic; indexes 0, 2, 3 and 4 get
        /// fixed captions in SetLabel.
        /// </summary>
        public UILabel[] mBtnLabels;

        public UILabel mBestRankingLabel;

        public UILabel mEndPvPDesc;

        public UILabel mMatchRefreshLabel;

        public UILabel mCountLabel;

        public UILabel mNoChallengeLabel;

        public UILabel mPowerLabel;

        public UILabel mNonRankingLabel;

        public PvPRewardUI mPvPRewardUI;

        public PvPRankingUI mPvPRankingUI;

        public GameObject mPvPMatcherInfo;

        public GameObject NoChallengeObj;

        public GameObject ChallengeObj;

        private int mSelectCount;

        public UITabSlot[] mTabs;
        /// <summary>
        /// Show sets this to -1 so the first OnChangeTab(0) is not skipped by the same-index check.
        /// </summary>
        private int mTabIndex;

        /// <summary>
        /// Remaining challenges: VIP maximum minus challenges used, computed in SetCount.
        /// </summary>
        private int mCount;
        public int ChanceCount
        {
            get { return mCount; }
        }

        /// <summary>
        /// Countdown in seconds until the next challenge is allowed; the timer coroutine lowers it
        /// by one each second and can go below zero.
        /// </summary>
        private int mEnterTime;

        /// <summary>
        /// True only when SetTime finds a challenge allowed: not hour 0, challenges left and the
        /// countdown finished.
        /// </summary>
        private bool IsEnter;
        /// <summary>
        /// True during hour 0 of GamerData's current time, when the league is shown as closed.
        /// </summary>
        private bool IsTimeEnter;

        /// <summary>
        /// Set when league information is requested; only used for the elapsed-time message when
        /// switchingContents is on.
        /// </summary>
        private float timeStamp;

        /// <summary>
        /// The running onGachaTimer; stopped before every restart so only one countdown runs.
        /// </summary>
        private Coroutine mTimerRoutine;

        /// <summary>
        /// Order matters: the match records must exist before the league response fills them, and
        /// the tabs are wired before OnChangeTab(0) shows the opponent page.
        /// </summary>
        public void Show()
        {
            mTabIndex = -1;
            mMatchPlayer = new Match[4];

            for (int i = 0; i < 4; ++i)
            {
                mMatchPlayer[i] = new Match();
            }

            mTabs[0].Init(0, StringTable.Get("$$OppoentInfo"), OnChangeTab);
            mTabs[1].Init(1, StringTable.Get("$$RankLabel"), OnChangeTab);
            mTabs[2].Init(2, StringTable.Get("$$Reward"), OnChangeTab);
            OnChangeTab(0);
            LoadUI();
            RequestPvPSlot();
        }

        /// <summary>
        /// Fills static captions from the string table; called each time league information
        /// arrives.
        /// </summary>
        void SetLabel()
        {
            AData _MainContentsTableData = GameDataRepository.Inst.GetContentsInfoTableData((int)Party.ID.League);

            mTitle.text = StringTable.GetContentText((int)Party.ID.League, ContentsInfoTableKey.group_name_str, _MainContentsTableData);

            mCountLabel.text = StringTable.Get("$$RemainCount") + ":";

            mNoChallengeLabel.text = StringTable.Get("$$NonChallenge");

            mPowerLabel.text = StringTable.Get("$$GuardianPower");

            mEndPvPDesc.text = StringTable.Get("$$PvPCloseMent");

            mMatchRefreshLabel.text = StringTable.Get("$$RefreshMatch");

            mNonRankingLabel.text = StringTable.Get("$$Rank_Check_On");

            mBtnLabels[0].text = StringTable.Get("$$PvP_Defense_Setting");

            mBtnLabels[2].text = StringTable.Get("$$MenuShop");

            mBtnLabels[3].text = StringTable.Get("$$ResetCount");

            mBtnLabels[4].text = StringTable.Get("$$ResetCount");
        }

        /// <summary>
        /// Turns on the toggle object of the selected tab and turns it off on all the others.
        /// </summary>
        public void SetTabActive(int _Index)
        {
            for (int i = 0; i < mTabs.Length; ++i)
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
        /// Hides all three pages and then shows the chosen one. The ranking page downloads data
        /// only when the cache is null or empty; otherwise it shows the cached list.
        /// </summary>
        public void OnChangeTab(int _Index)
        {
            if (mTabIndex == _Index)

                return;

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

                if (References._GamerData.mPvPRankers == null)
                {
                    // The cache is set to an empty list before the download, so switching back
                    // before the response arrives sees Count 0 and requests again.
                    References._GamerData.mPvPRankers = new List<Match>();

                    // The file name is built from the server name, server GUID and GamerData's
                    // time string, under the league-data path of the local server config.
                    string _Url = "league/" + References.serverName + References.serverGUID.ToString() + "/league_a_rank_set-" + References._GamerData.GetStrTime()+".json";

                    string url = Net.Config.localServer + "/league-data/" + _Url;

                    SingletonBase<DebugLog>.instance.DebugLogPlus(_Url);

                    UnityEngine.Debug.Log(_Url);


                    StartCoroutine(WaitForRequest(url, OnResponseFailRanking, OnResponseRanking));
                }
                else
                {
                    if (References._GamerData.mPvPRankers.Count<=0)
                    {
                        References._GamerData.mPvPRankers = new List<Match>();

                        string _Url = "league/" + References.serverName + References.serverGUID.ToString() + "/league_a_rank_set-" + References._GamerData.GetStrTime() + ".json";

                        string url = Net.Config.localServer + "/league-data/" + _Url;

                        SingletonBase<DebugLog>.instance.DebugLogPlus(_Url);

                        UnityEngine.Debug.Log(_Url);


                        StartCoroutine(WaitForRequest(url, OnResponseFailRanking, OnResponseRanking));
                    }
                    else
                    {
                        mNonRankingLabel.gameObject.SetActive(false);

                        mPvPRankingUI.Show(References._GamerData.mPvPRankers);
                    }

                    
                }
            }
            else if (mTabIndex == 2)
            {
                mPvPRewardUI.Show(ShopRandomUI.ShopType.PvP);
            }

            SetTabActive(mTabIndex);
        }

        /// <summary>
        /// Coroutine that fetches a URL with WWW and turns the JSON body into a ResultRequestServer
        /// with empty error and result strings and NoID, so the success callback reads the same
        /// message shape as normal requests.
        /// </summary>
        public IEnumerator WaitForRequest(string _url,NetworkProcessor.DelegateOnResponse _error, NetworkProcessor.DelegateOnResponse _success)
        {
            WWW www = new WWW(_url);

            // The loading indicator is started before the yield; each branch below ends it.
            NetworkProcessor.Inst.StartWaitNetworkLoading(null);

            yield return www;

            JsonData data = null;

            string result = "ERR_FAILED";

            if (www.error == null)
            {
                data = JsonMapper.ToObject(www.text);

                SingletonBase<DebugLog>.instance.DebugLogPlus(www.text);

                // An empty body is treated as failure even when there was no transport error.
                if (string.IsNullOrEmpty(www.text))
                {
                    // Failure callbacks get null; OnResponseFailRanking does not read its
                    // argument.
                    _error(null);

                    NetworkProcessor.Inst.EndWaitNetworkLoading();

                    yield break;
                }

                ResultRequestServer msg = new ResultRequestServer(
                    string.Empty,
                    string.Empty,
                    data,
                    Net.Request.ID.NoID);

                if (_success != null)
                {
                    _success(msg);
                }

                NetworkProcessor.Inst.EndWaitNetworkLoading();
            }
            else
            {
                NetworkProcessor.Inst.EndWaitNetworkLoading();

                if(_error != null)
                    _error(null);

                SingletonBase<DebugLog>.instance.DebugLogPlus(www.error);
            }
        }

        /// <summary>
        /// Has no body; Show calls it, just as Hide calls DeleteUI.
        /// </summary>
        public void LoadUI()
        {

        }

        void DeleteUI()
        {

        }


        #region 리퀘스트 리스펀스

        /// <summary>
        /// On a successful league team update, reloads league information so the screen matches the
        /// server.
        /// </summary>
        void OnResponseLeagueTeam(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }
            RequestPvPSlot();
        }

        /// <summary>
        /// Builds the ranking list from a string-keyed dictionary of entries. Each party slot comes
        /// from the entry's guardians through GetGuardian, and positions past the slot count are
        /// null. The result replaces the cache and is shown.
        /// </summary>
        void OnResponseRanking(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (string.IsNullOrEmpty(_msg.data.ToJson())) 
            {
                return;
            }

            mNonRankingLabel.gameObject.SetActive(false);

            Dictionary<string, ServerDataScheme.PvPRanking> _dicResult = JsonMapper.ToObject<Dictionary<string, ServerDataScheme.PvPRanking>>(_msg.data.ToJson());

            List<Match> _arrMatch = new List<Match>();

            foreach (ServerDataScheme.PvPRanking _server in _dicResult.Values)
            {
                Match _match = new Match();

                _match.mIcon = References.GetIconName(_server.icon);

                _match.mNickName = References.UTF8toKorean(_server.nick);

                _match.mRank = _server.rank_no;

                for (int i = 0; i < _server.slot.Count; ++i)
                {
                    _match.mParty[i] = GetGuardian(_server.slot[i], _server.guardians);
                }

                for (int i = _server.slot.Count; i < _match.mParty.Length; ++i)
                {
                    _match.mParty[i] = null;
                }

                _match.SetPower();

                _arrMatch.Add(_match);
            }

            References._GamerData.mPvPRankers = _arrMatch;

            mPvPRankingUI.Show(_arrMatch);
        }

        /// <summary>
        /// Shows an empty ranking list with the notice label, so the tab never keeps stale rows
        /// after a failed download.
        /// </summary>
        void OnResponseFailRanking(Torvaria.Msg.ResultRequestServer _msg)
        {
            List<Match> _arrMatch = new List<Match>();

            mPvPRankingUI.Show(_arrMatch);

            mNonRankingLabel.gameObject.SetActive(true);  
        }

        /// <summary>
        /// Returns a Servant for the last guardian whose number matches, or null when none match.
        /// </summary>
        Servant GetGuardian(int _GuardianId, List<ServerDataScheme.PvPGuardian> _Guardians)
        {
            Servant _Servant = null;

            foreach (ServerDataScheme.PvPGuardian _Guardian in _Guardians)
            {
                if (_Guardian.guardian_no == _GuardianId)
                {
                    _Servant = new Servant(_Guardian);
                }
            }

            return _Servant;
        }

        /// <summary>
        /// Collects the league party's table ids, skipping empty (0) positions.
        /// </summary>
        private static Net.Request.League.Team CreateLeagueTeamData()
        {
            List<int> mSlots = new List<int>();

            foreach (int teamID in References._GamerData.GetPartyTableIDs((int)Party.ID.League))
            {
                if (teamID == 0)
                {
                    continue;
                }

                mSlots.Add(teamID);
            }

            return new Net.Request.League.Team(mSlots);
        }
        public static void RequestLeagueTeam(NetworkProcessor.DelegateOnResponse _response)
        {
            NetworkProcessor.Inst.Request(CreateLeagueTeamData(), _response);
        }
        /// <summary>
        /// Records the request time, then asks for league information; OnResponseSetPvPSlot handles
        /// both the normal and the not-joined reply.
        /// </summary>
        public void RequestPvPSlot()
        {
            timeStamp = UnityEngine.Time.realtimeSinceStartup;

            NetworkProcessor.Inst.Request(
                new Net.Request.League.Information(),
                OnResponseSetPvPSlot);
        }

        /// <summary>
        /// On error, only the not-joined result gets handled: a team is registered and
        /// OnRegisterResponse then requests again. On success, it parses the three opponent tiers,
        /// guardian and user sets and the player's own entry keyed by user number, then refreshes
        /// count, opponents, defense team, labels and the timer.
        /// </summary>
        void OnResponseSetPvPSlot(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_LEAGUE_NOT_JOIN)
                {

                    List<Servant> _normalOrder = new List<Servant>();

                    List<Servant> _strengh = new List<Servant>();

                    List<int> _arr = new List<int>();

                    List<int> _removeArr = new List<int>();

                    // Splits the player's guardians by characterType 0 versus any other type.
                    foreach (Servant _server in References._GamerData.guardians.mGuardianList)
                    {
                        if (_server.characterType == 0)
                        {
                            _normalOrder.Add(_server);
                        }
                        else
                        {
                            _strengh.Add(_server);
                        }
                    }
                    // At most one type-0 guardian is taken, because the loop stops once the list
                    // is non-empty.
                    foreach (Servant _ser in _normalOrder)
                    {
                        if (_arr.Count > 0)

                            break;

                        _arr.Add(_ser.tableID);

                    }

                    // Other guardians fill the list up to ContentsInfoTableKey.slot_id_type_count
                    // entries.
                    foreach (Servant servant in _strengh)
                    {
                        if (_arr.Count >= ContentsInfoTableKey.slot_id_type_count)

                            break;

                        _arr.Add(servant.tableID);

                    }

                    NetworkProcessor.Inst.Request(
                            new Net.Request.League.Register(_arr),
                            OnRegisterResponse);
                }

                return;
            }

            // Shows seconds elapsed since RequestPvPSlot when the switchingContents config flag is
            // on.
            if (Torvaria.Net.Config.switchingContents)
            {
                References.Inst.sysMsgUI.Show("Test Time: " + (UnityEngine.Time.realtimeSinceStartup - timeStamp));
            }

            // Hide is passed as the top menu callback, so closing from the top menu tears down
            // this screen.
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);

            References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());

            ServerDataScheme.NMatchPlayer robot = GetMatchPlayer(JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NMatchPlayer>>(_msg.data["leagues"]["high"].ToJson()));

            ServerDataScheme.NMatchPlayer mid = GetMatchPlayer(JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NMatchPlayer>>(_msg.data["leagues"]["middle"].ToJson()));

            ServerDataScheme.NMatchPlayer low = GetMatchPlayer(JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NMatchPlayer>>(_msg.data["leagues"]["low"].ToJson()));

            List<ServerDataScheme.PvPGuardian> guardians = JsonMapper.ToObject<List<ServerDataScheme.PvPGuardian>>(_msg.data["guardian_set"].ToJson());

            List<ServerDataScheme.MatchPlayerInfo> infos = JsonMapper.ToObject<List<ServerDataScheme.MatchPlayerInfo>>(_msg.data["user_set"].ToJson());

            ServerDataScheme.MatchPlayer myData = JsonMapper.ToObject<ServerDataScheme.MatchPlayer>(_msg.data["leagues"][References._GamerData.userNum.ToString()].ToJson());

            References._GamerData.MyRanking = myData.rank_no;

            mMyRanking.text = myData.rank_no.ToString() + " " + StringTable.Get("$$Rank");

            // SetCount uses the nowTime stored above to compute the countdown, so it must run
            // after that assignment.
            SetCount();

            SetMatchPlayer(mMatchPlayer[0], robot, guardians, infos);

            SetMatchPlayer(mMatchPlayer[1], mid, guardians, infos);

            SetMatchPlayer(mMatchPlayer[2], low, guardians, infos);

            // The fourth record is never filled by the server, keeps rank 0, and SetMatch shows it
            // as an empty slot.
            for (int i = 0; i < mMatchSlots.Length; ++i)
            {
                SetMatch(i, mMatchPlayer[i]);
            }

           

            SetDefendTeam();

            window.SetActive(true);

            SetLabel();

            // Stops any earlier countdown before starting a new one, so repeated responses do not
            // stack timers.
            if (mTimerRoutine != null)
                StopCoroutine(mTimerRoutine);

            mTimerRoutine = StartCoroutine(onGachaTimer());
        }

        /// <summary>
        /// Example: a VIP maximum of 5 with 2 used gives mCount 3 and "[FFBB00]3[FFFFFF]/5"; the
        /// highlight color appears only when some challenges are used. mEnterTime is n_time minus
        /// the current server time.
        /// </summary>
        void SetCount()
        {
            int _maxCount = References._GamerData.mVip.mResetCount.mPvPMax;

            mCount = _maxCount - References._GamerData.mPvPInfo.count;

            string _countColor = string.Empty;

            mShopPoint.text = References._GamerData.pvpPoint.ToString();

            if (mCount < _maxCount)
            {
                _countColor = "[FFBB00]";
            }


            mChanceCount.text = _countColor + mCount.ToString() + "[FFFFFF]/" + _maxCount.ToString();

            mEnterTime = References._GamerData.mPvPInfo.n_time - (int)References._GamerData.nowTime;

            LobbySceneLogic.Inst.SetPvPTime(mBtnLabels[1], true);

            SetTime(mEnterTime);
        }

        /// <summary>
        /// Returns the last value enumerated from the dictionary, or a new blank instance when it
        /// is empty.
        /// </summary>
        ServerDataScheme.NMatchPlayer GetMatchPlayer(Dictionary<string, ServerDataScheme.NMatchPlayer> _Players)
        {
            ServerDataScheme.NMatchPlayer _matchPlayer;

            _matchPlayer = new ServerDataScheme.NMatchPlayer();

            foreach (ServerDataScheme.NMatchPlayer _match in _Players.Values)
            {
                _matchPlayer = _match;
            }
            return _matchPlayer;
        }

        /// <summary>
        /// Creates one blank Match per dictionary entry; no fields are copied from the server data.
        /// </summary>
        List<PvPUI.Match> GetMatchPlayers(Dictionary<string, ServerDataScheme.NMatchPlayer> _Players)
        {
            List<Match> _matchPlayer = new List<Match>();

            foreach (ServerDataScheme.NMatchPlayer _match in _Players.Values)
            {
                Match match = new Match();

                _matchPlayer.Add(match);
            }
            return _matchPlayer;
        }
        #endregion

        /// <summary>
        /// Ticks once per second without end until StopCoroutine; SetTime treats a countdown at or
        /// below zero as open.
        /// </summary>
        IEnumerator onGachaTimer()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);

                mEnterTime--;

                SetTime(mEnterTime);

                LobbySceneLogic.Inst.SetPvPTime(mBtnLabels[1], true);
            }
        }

        /// <summary>
        /// Checks run in priority order: hour 0 closes the league; then no remaining challenges;
        /// then a finished countdown opens entry; otherwise a countdown is shown. For example, 3725
        /// seconds gives hh 1, remainder 125, m 2, s 5, and the text "(02 : 05)". Hours are not
        /// shown.
        /// </summary>
        void SetTime(int _Time)
        {
            DateTime mDate = References._GamerData.GetDateTime();

            ChallengeObj.SetActive(true);
            NoChallengeObj.SetActive(false);

            if (mDate.Hour == 0)
            {
                IsEnter = false;
                IsTimeEnter = true;
                mResetTime.SetActive(false);
                mTime.text = string.Empty;

                ChallengeObj.SetActive(false);
                NoChallengeObj.SetActive(true);
                return;
            }

            IsTimeEnter = false;

            if (mCount <= 0)
            {
                IsEnter = false;
                mResetTime.SetActive(true);
                mTime.text = string.Empty;
                return;
            }

            if (_Time <= 0)
            {
                IsEnter = true;
                mResetTime.SetActive(false);
                mTime.text = string.Empty;
                return;
            }
            else
            {

                int m, s, hh;

                hh = _Time / 60 / 60;

                int mmss = _Time - ((hh * 60) * 60);

                m = mmss / 60;

                mmss = mmss - (m * 60);

                s = mmss;

                mTime.text = "(" + m.ToString("00") + " : " + s.ToString("00") + ")";

                IsEnter = false;

                mResetTime.SetActive(true);
            }
        }

        /// <summary>
        /// Rank and user number are copied before the info lookup. If the info has level 0 or
        /// below, the method returns early, and a reused record keeps the name, icon and party from
        /// its last fill.
        /// </summary>
        void SetMatchPlayer(Match _PlayerData, ServerDataScheme.NMatchPlayer _PlayerServer, List<ServerDataScheme.PvPGuardian> _Guardians, List<ServerDataScheme.MatchPlayerInfo> _MatchPlayerInfos)
        {
            _PlayerData.mRank = _PlayerServer.rank_no;

            _PlayerData.mUserNum = _PlayerServer.user_no;

            ServerDataScheme.MatchPlayerInfo _playerInfo = GetMatchPlayerInfo(_PlayerData.mUserNum, _MatchPlayerInfos);

            if (_playerInfo.level <= 0)
            {
                return;
            }

            _PlayerData.mNickName = References.UTF8toKorean(_playerInfo.nick);

            _PlayerData.mTeamLevel = _playerInfo.level;

            _PlayerData.mIcon = References.GetIconName(_playerInfo.icon);

            _PlayerData.mSlots = _playerInfo.league_a.slot;

            for (int i = 0; i < _PlayerData.mSlots.Count; ++i)
            {
                int guardianId = _PlayerData.mSlots[i];

                Servant _Servant = GetGuardian(_PlayerData.mUserNum, guardianId, _Guardians);

                // A guardian missing from the guardian set falls back to a Servant built from its
                // id alone.
                if(_Servant == null)
                {
                    _Servant = new Servant(guardianId);
                }

                _PlayerData.mParty[i] = _Servant;
            }

            for (int i = _PlayerData.mSlots.Count; i < _PlayerData.mParty.Length; ++i)
            {
                _PlayerData.mParty[i] = null;
            }
           
            _PlayerData.SetPower();
        }

        /// <summary>
        /// Returns the first info with this user number, or the type's default when none matches.
        /// </summary>
        ServerDataScheme.MatchPlayerInfo GetMatchPlayerInfo(int _UserNum, List<ServerDataScheme.MatchPlayerInfo> _MatchPlayerInfos)
        {
            foreach (ServerDataScheme.MatchPlayerInfo _MatchInfo in _MatchPlayerInfos)
            {
                if (_MatchInfo.user_no == _UserNum)
                {
                    return _MatchInfo;
                }
            }

            return default(ServerDataScheme.MatchPlayerInfo);
        }

        /// <summary>
        /// Like the single-id overload, but also requires the guardian's owner to match; the last
        /// match wins, or null when none match.
        /// </summary>
        Servant GetGuardian(int _UserNum, int _GuardianId, List<ServerDataScheme.PvPGuardian> _Guardians)
        {
            Servant _Servant = null;

            foreach (ServerDataScheme.PvPGuardian _Guardian in _Guardians)
            {
                if (_Guardian.user_no == _UserNum)
                {
                    if (_Guardian.guardian_no == _GuardianId)
                    {
                        _Servant = new Servant(_Guardian);
                    }
                }
            }

            return _Servant;
        }

        /// <summary>
        /// Parses a separator-joined list of entries shaped "slot_servantId_level_grade_rarity"
        /// into five StringSlots placed in list order. For example, "2_5003_15_3_1" gives slot 2,
        /// id 5003, level 15, grade 3 and rarity 1. Slots with no entry keep servant id 0.
        /// </summary>
        public static StringSlot[] ServentToSlot(string _Slots)
        {
            int len = _Slots.Length;

            StringSlot[] _Slot = new StringSlot[5];

            for (int i = 0; i < _Slot.Length; ++i)
            {
                _Slot[i] = new StringSlot();
            }

            string[] _Servants = _Slots.Split(Define.String.SlotSep);

            for (int i = 0; i < _Servants.Length; ++i)
            {
                string temp = string.Empty;

                int count = 0;

                for (int j = 0; j < _Servants[i].Length; ++j)
                {
                    // Each underscore ends a field, and the field counter picks which member the
                    // text so far is parsed into.
                    if (_Servants[i][j] == '_')
                    {
                        if (count == 0)
                        {
                            _Slot[i].mSlot = int.Parse(temp);
                        }
                        else if (count == 1)
                        {
                            _Slot[i].mServnatID = int.Parse(temp);
                        }
                        else if (count == 2)
                        {
                            _Slot[i].mLevel = int.Parse(temp);
                        }
                        else if (count == 3)
                        {
                            _Slot[i].mGrade = int.Parse(temp);
                        }

                        temp = string.Empty;

                        ++count;
                    }
                    else
                    {
                        temp += _Servants[i][j];
                    }
                }

                // Rarity is the text after the fourth underscore; it is set only when an entry has
                // exactly four underscores.
                if (count == 4)
                {
                    _Slot[i].mRarity = int.Parse(temp);
                }
            }

            return _Slot;
        }

        /// <summary>
        /// Stops the countdown and resets the entry flags and countdown, so a later Show starts
        /// from a closed state until the server replies.
        /// </summary>
        public override void Hide()
        {
           Clear();

            Sreach = false;

            IsEnter = false;

            mEnterTime = 0;

            if (mTimerRoutine != null)
                StopCoroutine(mTimerRoutine);

            mTimerRoutine = null;

            DeleteUI();

            base.Hide();
        }

        void Clear()
        {

        }

        /// <summary>
        /// Shows the player's own league party, power, level, shortened id and best rank in the
        /// defense panel.
        /// </summary>
        public void SetDefendTeam()
        {
            Clear();

            int index = 0;
           
            int power = References._GamerData.GetPartyPower((int)Party.ID.League);

            Party _Party = References._GamerData.GetPartyObject((int)Party.ID.League);

            mPartySettingInfoUI.Init(_Party, 1);

            mMyIcon.spriteName = References.GetIconName(References._GamerData.iconName);

            mPower.text = "[409FFF]" + power.ToString();

            mLevel.text = "Lv." + References._GamerData.teamLevel.ToString();

            mName.text = References._GamerData.GetShorter(References._GamerData.userId);

            mBestRankingLabel.text = StringTable.Get("$$BestRanking");

            mBestRanking.text = References._GamerData.mPvPInfo.t_rank.ToString() + " "+ StringTable.Get("$$Rank");

        }

        public void SetIcon()
        {
            mMyIcon.spriteName = References.GetIconName(References._GamerData.iconName);
        }

        /// <summary>
        /// A rank of 0 or below marks an opponent the server did not supply, and its slot is shown
        /// empty.
        /// </summary>
        public void SetMatch(int _Num, Match _MatchPlayer)
        {
            if (_MatchPlayer.mRank <= 0)
            {
                mMatchSlots[_Num].Init();
            }
            else
            {
                mMatchSlots[_Num].Init(_MatchPlayer);
            }
        }

        /// <summary>
        /// Ignores its argument and always opens party settings for the league party.
        /// </summary>
        void OnClickSetParty(int _partyid)
        {
            References._GamerData.selectPartyID = (int)Party.ID.League;

            LobbySceneLogic.Inst.partyInfoUI.Show();
        }

        /// <summary>
        /// _Match is 1-based. When entry is allowed, it stores the chosen opponent and opens party
        /// setup against it. Otherwise it shows one message in priority order: league closed, no
        /// challenges left, then cooldown.
        /// </summary>
        void OnClickSetPvPParty(int _Match)
        {
            if (IsEnter)
            {
                References._GamerData.matchPlayer = mMatchPlayer[_Match - 1];
                References._GamerData.selectPartyID = (int)Party.ID.OpponentTeam;

                References._GamerData.IsFriendFight = false;

                LobbySceneLogic.Inst.partyInfoUI.Show();
            }
            else if(IsTimeEnter)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$PvPNotOpen"));
            }
            else if (mCount <= 0)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NonChallengeCount"));
            }
            else
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$PvPCoolTime"));
            }
        }
        /// <summary>
        /// After a successful registration, it stores the returned league info and requests league
        /// information again to fill the screen.
        /// </summary>
        void OnRegisterResponse(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            References._GamerData.SetPvPInfo(_msg);

            RequestPvPSlot();
        }
        

        /// <summary>
        /// Sums the list; returns 0 for an empty list.
        /// </summary>
        private int GetPower(List<int> _Power)
        {
            int _iPower = 0;

            foreach (int _data in _Power)
            {
                _iPower += _data;
            }

            return _iPower;
        }

        /// <summary>
        /// Blocked while a refresh is pending or when LobbySceneLogic refuses the refresh.
        /// </summary>
        public void OnClickRefreash()
        {
            if (Sreach)
            {
                return;
            }

            if (!LobbySceneLogic.Inst.IsRefreshPvP(true))
            {
                return;
            }

            Sreach = true;

            NetworkProcessor.Inst.Request(
            new Net.Request.League.Information(),
            OnResponseRefreash);
        }

        void OnClickShowShop()
        {
           LobbySceneLogic.Inst.shopUpperObject.mPointShopUI.Show(ShopRandomUI.ShopType.PvP);
        }


        /// <summary>
        /// Same parsing as the initial response, but only the three opponents and the timer label
        /// are updated; rank, count and countdown stay as they are.
        /// </summary>
        void OnResponseRefreash(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            ServerDataScheme.NMatchPlayer robot = GetMatchPlayer(JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NMatchPlayer>>(_msg.data["leagues"]["high"].ToJson()));

            ServerDataScheme.NMatchPlayer mid = GetMatchPlayer(JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NMatchPlayer>>(_msg.data["leagues"]["middle"].ToJson()));

            ServerDataScheme.NMatchPlayer low = GetMatchPlayer(JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NMatchPlayer>>(_msg.data["leagues"]["low"].ToJson()));

            List<ServerDataScheme.PvPGuardian> guardians = JsonMapper.ToObject<List<ServerDataScheme.PvPGuardian>>(_msg.data["guardian_set"].ToJson());

            List<ServerDataScheme.MatchPlayerInfo> infos = JsonMapper.ToObject<List<ServerDataScheme.MatchPlayerInfo>>(_msg.data["user_set"].ToJson());

            SetMatchPlayer(mMatchPlayer[0], robot, guardians, infos);

            SetMatchPlayer(mMatchPlayer[1], mid, guardians, infos);

            SetMatchPlayer(mMatchPlayer[2], low, guardians, infos);

            for (int i = 0; i < mMatchSlots.Length; ++i)
            {
                SetMatch(i, mMatchPlayer[i]);
            }

            LobbySceneLogic.Inst.SetPvPTime(true);

            LobbySceneLogic.Inst.SetPvPTime(mBtnLabels[1], true);

            Sreach = false;
        }

        /// <summary>
        /// Ignored while entry is already allowed. With no challenges left, it offers a count reset
        /// priced from the refill table by how many resets were used, limited by the VIP reset
        /// count. Otherwise it offers a cooldown reset. Both confirm through SetRefresh.
        /// </summary>
        void OnClickCountRefresh()
        {
            if (IsEnter)
            {
                return;
            }


            string _strTitle = StringTable.Get("$$ResetPvPTime");

            if (mCount <= 0)
            {
                

                int[] count = RefillCostTable.GetRefillCostTableData(RefillCostTable.typeId.pvpReset, References._GamerData.mRefreshCount.mPvPCountRefresh);

                if (!LobbySceneLogic.Inst.CheckCrystalShow(count[0]))
                {
                    return;
                }

                int _maxCount = References._GamerData.mVip.mResetCount.mPvP;

                // For example, a VIP limit of 3 with 1 reset used gives _remain 2 and the text
                // "(2/3)".
                int _remain = _maxCount - References._GamerData.mRefreshCount.mPvPCountRefresh;

                if (References._GamerData.mRefreshCount.mPvPCountRefresh >= _maxCount)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NoReset") + " (" + _remain.ToString() + "/" + _maxCount.ToString() + ")");

                    return;
                }


                _strTitle = StringTable.Get("$$ResetPvPCount");

                References.Inst.sysMsgUI.SetFuncYes(SetRefresh);

                References.Inst.sysMsgUI.SetFuncNo(Cancel);

                string text = "(" + _remain + "/" + _maxCount.ToString() + ")";

                References.Inst.sysMsgUI.Show(_strTitle + " \n(" + count[0].ToString()+" "+ StringTable.Get("$$Crystal_Use") +") "+ text, false);
            }
            else
            {
                References.Inst.sysMsgUI.SetFuncYes(SetRefresh);

                References.Inst.sysMsgUI.SetFuncNo(Cancel);

                References.Inst.sysMsgUI.Show(_strTitle + " \n(" + 10 + " " + StringTable.Get("$$Crystal_Use") + ") ", false);
            }

           
        }

        /// <summary>
        /// Sends the league reset request; OnResetCountResponse applies the result.
        /// </summary>
        void SetRefresh(params object[] _params)
        {
            NetworkProcessor.Inst.Request(
             new Net.Request.League.New(),
             OnResetCountResponse);
        }

        void Cancel(params object[] _params)
        {
             
        }
        /// <summary>
        /// Stops the timer before SetCount recomputes the countdown from the new league info, then
        /// starts a fresh timer and updates the player's currency display.
        /// </summary>
        void OnResetCountResponse(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

         

            if (mTimerRoutine != null)
                StopCoroutine(mTimerRoutine);

            References._GamerData.SetPayment(_msg);

            References._GamerData.SetPvPInfo(_msg);

            ReferencesSound.Inst.Play(GUIACType.snd_Coin);

            ReferencesSound.Inst.Play(GUIACType.snd_Fill);

            SetCount();

            mTimerRoutine = StartCoroutine(onGachaTimer());

            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }

        public void OnClickPvPRewardInfo()
        {
            mPvPRewardUI.Show(ShopRandomUI.ShopType.PvP);
        }

        /// <summary>
        /// Uses the same per-stat formula as Match.GetPlusParam: level value + rarity value +
        /// rarity value × level.
        /// </summary>
        public float[] GetPlusParam(Servant _servant)
        {
            float[] _arrPlusParam1 = Stat.GetParameters(_servant.GetLevelParamTableData());

            float[] _arrPlusParam2 = Stat.GetParameters(_servant.GetServantRarityParamTableData());

            float[] _arrPlusParam3 = Stat.GetParameters(_servant.GetServantRarityParamTableData());

            float[] _returnParam = new float[_arrPlusParam1.Length];

            for (int i = 0; i < _returnParam.Length; ++i)
            {
                _returnParam[i] = _arrPlusParam1[i] + _arrPlusParam2[i] + _arrPlusParam3[i] * _servant.level;
            }

            return _returnParam;
        }
    }
}
