/*
 * Runs the guild world boss screen. It asks the server for the guild's boss state and shows the
 * guild members ranked by score. It also lets the player switch between a member tab, the current
 * guild ranking and the previous boss's guild ranking, start a boss run, or claim a reward.
 * OnShow() sends the info request. OnResponseWorldBoss stores the boss number, points, remaining
 * entries and reward flag in the shared GamerData, then passes the sorted member array to Show,
 * and OnShow(object) expects that argument as a Member[]. SetPanel draws the panel and starts a
 * one-second coroutine that counts mEnterTime and mStageEnterTime down. The boss number is stored
 * in selectGuildAreaID and later used as the stage id for the begin request and the scene lookup.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using Torvaria.Msg;
using Torvaria.ServerDataScheme;
using Torvaria.Net.Request.Guild;
//using NetUtils;
using LitJson;
using System.Collections.Generic;
namespace Torvaria
{
  public class WorldBossUI : BaseSceneUI
    {

        public UIReuseGrid mRankingGrid;
        public UIReuseScrollView mRankingScrollView;
        public UIToggle mFristTab;
        public UILabel mJoinMemberCount;
        public PartySettingInfoUI mPartySettingInfoUI;
        public UITexture mBossTextrue;
      public UILabel mBossName, mGuildPoint, mMyPoint, mEnterCount, mReEnterTime, mRemainTime;
        public GameObject mRewardBtn, mReEnterInfolObj;
        public WorldBossRankSlot mWorldBossRankSlot;

        /// <summary>
        /// Boss numbers as the server reports them. SetBoss and the previous-boss wrap in
        /// OnClickToggle compare against these values, so they must match boss_no.
        /// </summary>
        private enum Boss
        {
            Eden = 99801,
            Maman = 99802,
            Anteon = 99803,
        }
        /// <summary>
        /// Tab indices passed to OnClickToggle. Any index other than Member or Guild is handled as
        /// the last-week tab.
        /// </summary>
        private enum GirdType
        {
            Member = 1,
            Guild = 2,
            PerGuild =3,
        }
        public UILabel mBossNameLabel, mGuildPointLabel, mMyPointLabel, mEnterCountLabel;
        public UILabel[] mBtnLabels;
        public Member[] mMember;
        /// <summary>
        /// mBossNum holds the server's boss_no, which is also used as a stage id. mAppearNum is
        /// only forwarded to the ranking request.
        /// </summary>
        private int mBossNum = 0, mAppearNum = 0;
        /// <summary>
        /// mEnterTime and mStageEnterTime are seconds left until end_time and e_time, measured from
        /// the server's "now" and decremented once a second by onGachaTimer. OnClickSetParty
        /// refuses entry while mStageEnterTime is above zero.
        /// </summary>
        int mCount, mEnterTime, mStageEnterTime, mGuildTotalPoint, mMemberCount;
        /// <summary>
        /// The selected tab. OnClickToggle ignores a click on the tab already shown, and OnShow()
        /// resets it to the member tab.
        /// </summary>
        private int mToggleIndex;
        /// <summary>
        /// Handle to the running countdown, kept so SetPanel and Hide can stop it and only one
        /// timer ticks at a time.
        /// </summary>
        private Coroutine mTimerCoroutine;

        /// <summary>
        /// Opens the screen by requesting the guild's world boss info. The panel itself is drawn
        /// only after OnResponseWorldBoss returns.
        /// </summary>
        public void OnShow()
        {
            mToggleIndex = 1;
            int a = Util.GetCurrentWeekOfYear(References._GamerData.resetTime);
            // Week parity gives a provisional boss number. OnResponseWorldBoss overwrites it with
            // the server's boss_no before anything reads it.
            mBossNum = a % 2;
            // Hide is registered as the top menu's close callback.
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.WorldBoss.Info(References._GamerData.myGuild.mNum), OnResponseWorldBoss);
        }
        protected override void OnShow(object _param)
        {
            // Receives the sorted member array that OnResponseWorldBoss handed to Show.
            mMember = _param as Member[];
            // dummyMember is rebuilt on every show. It holds each participant except the local
            // player, and a participant's icon is refreshed from the guild roster when the roster
            // knows that member.
            References._GamerData.dummyMember = new List<Member>();
            foreach (Member a in mMember)
            {
                if (References._GamerData.Id == a.mID)
                    continue;
                if (References._GamerData.myGuild.GetMembers().ContainsKey(a.mID))
                    a.mIcon = References._GamerData.myGuild.GetMembers()[a.mID].mIcon;
                References._GamerData.dummyMember.Add(a);
            }
            // The party setup widget is initialised for world boss content and registered on the
            // lobby before the panel is drawn.
            mPartySettingInfoUI.Init((int)Define.ID.WorldBoss);
            LobbySceneLogic.Inst.mPartySettingInfoUI = mPartySettingInfoUI;
            SetPanel(mMember);
            SetLabel();
        }

        /// <summary>
        /// Adds up every entry of a player's score list, and an empty list gives 0. For example,
        /// [120, 80, 0] gives 200.
        /// </summary>
        private int GetScore(List<int> _Scores)
        {
            int Score = 0;
            for (int i = 0; i < _Scores.Count; i++)
            {
                Score += _Scores[i];
            }
            return Score;
        }
        /// <summary>
        /// Handles the world boss info response. It updates the shared GamerData, works out the
        /// local player's points and remaining entries, and builds the ranked member list.
        /// </summary>
        public void OnResponseWorldBoss(ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                // When the player is no longer in the guild, the local guild number is cleared to
                // 0 and the top menu UI is hidden, so the screen is not left open.
                if(_msg.result == Define.ServerResult.ERR_FAILED_GUILD_NOT_JOIN)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildError_AlreadyOut"));
                    References._GamerData.myGuild.mNum = 0;
                    LobbySceneLogic.Inst.topMenuUpperObject.AllHideUI();
                }
                return;
            }
            WorldBoss _data = JsonMapper.ToObject<WorldBoss>(_msg.data["gboss"].ToJson());
            mBossNum = _data.boss_no;
            mAppearNum = _data.appear_no;
            References._GamerData.myGuild.mGuildRecord.mWorldBossPoint = _data.score_no;
            // The boss number is kept as the selected area. RequestWorldBossBegin sends it, and
            // OnResponseWroldBossBegin uses it as the stage id.
            References._GamerData.selectGuildAreaID = mBossNum;
            // The server's "now" advances the local clock and is the base for both countdowns. For
            // example, if end_time is 3600 after now, mEnterTime starts at 3600.
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            int a = int.Parse(_msg.data["now"].ToString());
            mEnterTime =_data.end_time - a;
            System.DateTime b = GamerData.GetDateTime(_data.end_time);
            mStageEnterTime = _data.e_time - a;
            List<Member> meme = new List<Member>();
            foreach (WorldBossMember _user in _data.members.Values)
            {
                // Each participant is built with the General job, whatever their real guild rank.
                // Only the nick, icon and user number come from the server.
                Member _member = new Member(_user.nick, _user.icon, _user.user_no, (int)Define.GuildJob.General);
                // Only the local player's entry updates the personal points, the remaining entry
                // count and the reward flag.
                if(_member.mID == References._GamerData.userId)
                {
                    References._GamerData.myGuild.mMyWorldPoint = GetScore(_user.scores);
                    References._GamerData.myGuild.mMyGuildRecord.WorldBossPoint = GetScore(_user.scores);
                    ANewGDR.AData _ada = GameDataRepository.Inst.GetContentsInfoTableData((int)Define.ID.WorldBoss);
                    int Count = _ada.GetValueInt(ContentsTableKey.enter_limit);
                    // If the daily window's e_time has passed, the daily counters are stale, so
                    // the full limit is restored and the reward flag is cleared. Otherwise
                    // remaining = limit - count: with a limit of 3 and a count of 1, 2 entries
                    // remain.
                    if(_user.daily.e_time <= References._GamerData.nowTime)
                    {
                        References._GamerData.myGuild.mMyGuildRecord.mWroldBossCount = Count;
                        References._GamerData.mRefreshCount.mWMode.reward = false;
                    }
                    else
                    {
                        References._GamerData.myGuild.mMyGuildRecord.mWroldBossCount = Count - _user.daily.count;
                        References._GamerData.mRefreshCount.mWMode.reward = _user.daily.reward;
                    }
                }
                _member.SetWorldBossPoint(GetScore(_user.scores));
                meme.Add(_member);
            }
            // Members are ordered by GamerData's ranking sort, and the result goes through Show
            // into OnShow(object).
            Show(References._GamerData.SetMemberRankingSort(meme));
        }
 
        /// <summary>
        /// Handles the current guild ranking (tab 2) by building Guild rows from name strings and
        /// score records.
        /// </summary>
        public void OnResponseWorldBossGuild(ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                return;
            }
            string[] NameString = new string[0];
            List<WorldBossScore> Score= new List<WorldBossScore>();
            // A guilds node without "info" leaves both lists empty, so the grid is cleared and
            // shows no rows.
            if (_msg.data["gboss"]["guilds"].ToJson().Contains("info"))
            {
                // "info" is an array of guild JSON strings, and each usable string becomes a Guild
                // further down.
                NameString = JsonMapper.ToObject<string[]>(_msg.data["gboss"]["guilds"]["info"].ToJson());
                // Parsing starts at index 1, so the first child is never read as a score, and
                // array children are skipped. Only object entries become WorldBossScore records.
                for (int i = 1; i < _msg.data["gboss"]["guilds"].Count; i++)
                {
                    Debug.Log(_msg.data["gboss"]["guilds"][i].IsArray);
                    if (_msg.data["gboss"]["guilds"][i].IsArray == true)
                        continue;
                    WorldBossScore GuildScore = JsonMapper.ToObject<WorldBossScore>(_msg.data["gboss"]["guilds"][i].ToJson());
                    Score.Add(GuildScore);
                }
            }
            List<GuildRecord> _userRecord = new List<GuildRecord>();
            List<Guild> _guilds = new List<Guild>();

            foreach (WorldBossScore _item in Score)
            {
                GuildRecord _score = new GuildRecord();
                // guild_no arrives as a string and is parsed to an int, and the score is cast to
                // int.
                _score.SetRecord(int.Parse(_item.guild_no), (int)_item.score);
                _userRecord.Add(_score);
            }
            // Null strings and strings without "guild_no" are skipped. Each kept Guild receives
            // the whole record list through SetRecord.
            foreach (string _item in NameString)
            {
                if (_item == null) continue;
                if (_item.Contains("guild_no") == false)
                    continue;
                Guild _guild = new Guild(_item);
                _guild.SetRecord(_userRecord);
                _guilds.Add(_guild);
            }
            SetGuild(References._GamerData.SetGuildRankingSort(_guilds));
        }

        /// <summary>
        /// Handles the last-week ranking (tab 3). Parsing matches the current-week handler, except
        /// that every child from index 1 on is read as a score with no array check.
        /// </summary>
        public void OnResponseWorldBossLastWeekGuild(ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                return;
            }
            string[] NameString = new string[0];
            List<WorldBossScore> Score = new List<WorldBossScore>();
            if (_msg.data["gboss"]["guilds"].ToJson().Contains("info"))
            {
                NameString = JsonMapper.ToObject<string[]>(_msg.data["gboss"]["guilds"]["info"].ToJson());
                for (int i = 1; i < _msg.data["gboss"]["guilds"].Count; i++)
                {
                    WorldBossScore GuildScore = JsonMapper.ToObject<WorldBossScore>(_msg.data["gboss"]["guilds"][i].ToJson());
                    Score.Add(GuildScore);
                }
            }
            List<GuildRecord> _userRecord = new List<GuildRecord>();
            List<Guild> _guilds = new List<Guild>();

            foreach (WorldBossScore _item in Score)
            {
                GuildRecord _score = new GuildRecord();
                _score.SetRecord(int.Parse(_item.guild_no), (int)_item.score);
                _userRecord.Add(_score);
            }
            foreach (string _item in NameString)
            {
                if (_item == null) continue;
                if (_item.Contains("guild_no") == false)
                    continue;
                Guild _guild = new Guild(_item);
                _guild.SetRecord(_userRecord);
                _guilds.Add(_guild);
            }
            SetGuild(References._GamerData.SetGuildRankingSort(_guilds));
        }

        /// <summary>
        /// Draws the panel from GamerData and the countdown fields, then restarts the timer.
        /// </summary>
        private void SetPanel(Member[] _Members)
        {
          // For example, 8 participants in a 20-member guild are shown as "8/20" after the
          // localized prefix.
          mJoinMemberCount.text = StringTable.Get("$$Participation") + " " + StringTable.Get("$$GuildPeople") + " "+ _Members.Length.ToString() + "/" + References._GamerData.myGuild.GetMembers().Count.ToString();
          SetTime(mEnterTime);
            SetTime();
            mMyPoint.text =References._GamerData.myGuild.mMyGuildRecord.WorldBossPoint.ToString();
            mGuildPoint.text = References._GamerData.myGuild.mGuildRecord.mWorldBossPoint.ToString();
            SetBoss(mBossNum);
            SetMember(_Members);
            SetEnterCount();
            // The previous countdown is stopped first. Otherwise repeated shows would stack
            // timers, each decrementing the same counters.
            if (mTimerCoroutine != null)
                StopCoroutine(mTimerCoroutine);
            mTimerCoroutine = StartCoroutine(onGachaTimer());
        }

        /// <summary>
        /// Shows the wait until stage entry opens, or the entry-open text once mStageEnterTime
        /// reaches zero or below.
        /// </summary>
        private void SetTime()
        {
            if (mStageEnterTime <= 0)
            {
                mRemainTime.text = StringTable.Get("$$OkEnter");
                StopCoroutine(onGachaTimer());
            }
            else
            {
                // Splits the seconds into hours, minutes and seconds, but only minutes and seconds
                // reach the label. For example, 3725 gives hours 1, remainder 125, minutes 2,
                // seconds 5, and shows "02 : 05".
                int Time = mStageEnterTime;
                int _Time3 = Time / 60 / 60;
                int _Total3 = Time - (_Time3 * 60 * 60);
                int _Time4 = _Total3 / 60;
                _Total3 -= (_Time4 * 60);
                int _Time5 = _Total3;
                mRemainTime.text = StringTable.Get("$$GuildDungeonWait") + ": " + _Time4.ToString("00") + " : " + _Time5.ToString("00");
            }
        }

        /// <summary>
        /// Sets the boss name and portrait from Resources. A number matching no Boss value leaves
        /// the previous name and texture in place.
        /// </summary>
        private void SetBoss(int _Count)
        {
            if (_Count == (int)Boss.Eden)
            {
                mBossName.text = StringTable.Get("$$Eden");
                mBossTextrue.mainTexture = Resources.Load<Texture2D>("PortTexture/Eden");
            }
            else if (_Count == (int)Boss.Maman)
            {
                mBossName.text = StringTable.Get("$$Maman");
                mBossTextrue.mainTexture = Resources.Load<Texture2D>("PortTexture/Maman");
            }
            else if (_Count == (int)Boss.Anteon)
            {
                mBossName.text = StringTable.Get("$$Anteon");
                mBossTextrue.mainTexture = Resources.Load<Texture2D>("PortTexture/Anteon");
            }
        }
        /// <summary>
        /// mBtnLabels needs at least five entries, in the order member contribution, guild ranking,
        /// last-week ranking, reward and enter.
        /// </summary>
        private void SetLabel()
        {
            mBossNameLabel.text = StringTable.Get("$$World") + StringTable.Get("$$Boss");
            mGuildPointLabel.text = StringTable.Get("$$Guild") + " " + StringTable.Get("$$RecordPoint");
            mMyPointLabel.text = StringTable.Get("$$My") + " " + StringTable.Get("$$RecordPoint");
            mEnterCountLabel.text = StringTable.Get("$$EnterCount") + ":";
            mBtnLabels[0].text = StringTable.Get("$$GuildPeople") +StringTable.Get("$$Contribution");
            mBtnLabels[1].text = StringTable.Get("$$Guild") + StringTable.Get("$$Ranking");
            mBtnLabels[2].text = StringTable.Get("$$LastWeek") + StringTable.Get("$$Ranking");
            mBtnLabels[3].text = StringTable.Get("$$GetReward");
            mBtnLabels[4].text = StringTable.Get("$$Enter");
        }

        /// <summary>
        /// Rebuilds the shared ranking grid with member rows. The slot template is flagged as a
        /// member slot before InitData, then the old items are cleared, the new items added, the
        /// cells refreshed and the scroll reset.
        /// </summary>
        public void SetMember(Member[] _Members)
        {
            mRankingGrid.ClearPrefab();
            mWorldBossRankSlot.IsMember = true;
            mRankingGrid.InitData(null, null, string.Empty);
            mRankingGrid.ClearItem(true);
            foreach (Member _item in _Members)
            {
                mRankingGrid.AddItem(_item, false);
            }
            mRankingGrid.UpdateAllCellData();
            mRankingScrollView.ResetPosition();
        }

        /// <summary>
        /// Same rebuild as SetMember, but the slot template is flagged as not a member so the cells
        /// render guilds.
        /// </summary>
        public void SetGuild(Guild[] _Guilds)
        {
            mRankingGrid.ClearPrefab();
            mWorldBossRankSlot.IsMember = false;
            mRankingGrid.InitData(null, null, string.Empty);
            mRankingGrid.ClearItem(true);
            foreach (Guild _item in _Guilds)
            {
                mRankingGrid.AddItem(_item, false);
            }
            mRankingGrid.UpdateAllCellData();
            mRankingScrollView.ResetPosition();
        }

        /// <summary>
        /// Shows remaining/limit entries and chooses between the re-enter info and the reward
        /// button.
        /// </summary>
        public void SetEnterCount()
        {
            mReEnterTime.gameObject.SetActive(true);
            ANewGDR.AData _userData = GameDataRepository.Inst.GetContentsInfoTableData((int)Define.ID.WorldBoss);
            int _EnterCount = _userData.GetValueInt(ContentsTableKey.enter_limit);
            int _RemainCount = References._GamerData.myGuild.mMyGuildRecord.mWroldBossCount;
            mEnterCount.text = _RemainCount.ToString() + "/" + _EnterCount.ToString();
            // With no entries left, the reward flag decides what shows. If the reward is already
            // flagged, the info shows; if not, the reward button shows. While entries remain, the
            // info shows and the button stays hidden.
            if (References._GamerData.myGuild.mMyGuildRecord.mWroldBossCount <= 0)
            {
                mReEnterInfolObj.SetActive(References._GamerData.mRefreshCount.mWMode.reward);
                mRewardBtn.SetActive(!References._GamerData.mRefreshCount.mWMode.reward);
            }
            else
            {
                mReEnterInfolObj.SetActive(true);
                mRewardBtn.SetActive(false);
            }
        }

        /// <summary>
        /// Ticks once a second until SetPanel or Hide stops it. The counters keep going below zero,
        /// and both SetTime overloads treat that as finished.
        /// </summary>
        IEnumerator onGachaTimer()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);
                mEnterTime--;
                mStageEnterTime--;
                SetTime(mEnterTime);
                SetTime();
            }
        }

        /// <summary>
        /// Shows the boss's overall remaining time. The label is empty at zero or below; otherwise
        /// References.GetTimeSecond formats the seconds.
        /// </summary>
        private void SetTime(int _Time)
        {
            if (_Time <= 0)
            {
                mReEnterTime.text = string.Empty;
            }
            else
            {
                int _Time0 = _Time / 60/60/24;
                int _Total0 = _Time - (_Time0 * 60*60*24);
                int _Time1 = _Total0 / 60 / 60;
                int _Total1 = _Total0 - (_Time1 * 60 * 60);
                int _Time2 = _Total1 / 60;
                _Total1 -= (_Time2 * 60);
                int _Time3 = _Total1;
                mReEnterTime.text = StringTable.Get("$$GuildBossRemainTime") + ": " + References.GetTimeSecond(_Time);
            }
        }

        /// <summary>
        /// Switches the ranking tab. The member tab uses the local list, while the guild tabs
        /// request data and fill the grid when the response arrives.
        /// </summary>
        public void OnClickToggle(int _Index)
        {
            if (mToggleIndex == _Index) return;

            mToggleIndex = _Index;
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);
            if (_Index == (int)GirdType.Member)
            {
                SetMember(mMember);
                mJoinMemberCount.text = StringTable.Get("$$Participation") + " " + StringTable.Get("$$GuildPeople") + " " + mMember.Length.ToString() + "/" + References._GamerData.myGuild.GetMembers().Count.ToString();
            }
            else if(_Index == (int)GirdType.Guild)
            {
                // Rows arrive in OnResponseWorldBossGuild. The member count label is cleared
                // because it applies only to the member tab.
                NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.WorldBoss.rank(mBossNum, mAppearNum), OnResponseWorldBossGuild);
                mJoinMemberCount.text = string.Empty;
            }
            else
            {
                // The previous boss is the current number minus one, wrapping below Eden to Eden +
                // BossCount - 1. For example, 99802 gives 99801, and 99801 wraps to the last
                // number in the sequence.
                int a = mBossNum;
                a--;
                if (a < (int)Boss.Eden)
                    a = (int)Boss.Eden + Define.Value.BossCount - 1;
                // bossno -1
                NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.WorldBoss.before(References._GamerData.myGuild.mNum, a), OnResponseWorldBossLastWeekGuild);
                mJoinMemberCount.text = string.Empty;
            }
        }

        /// <summary>
        /// Entry needs at least one remaining entry and a stage wait that has run out
        /// (mStageEnterTime at zero or below).
        /// </summary>
        public void OnClickSetParty()
        {
            int Count = References._GamerData.myGuild.mMyGuildRecord.mWroldBossCount;
            if (Count <= 0)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
                return;
            }
            if (mStageEnterTime > 0)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildDungeonOterEnter"));
                return;
            }
            References._GamerData.selectPartyID = (int)Define.ID.WorldBoss;
            // RequestWorldBossBegin is passed as the continuation that runs once the party step
            // completes.
            PartySettingInfoUI.NonPartyPlay(References._GamerData.selectPartyID, RequestWorldBossBegin);
        }

        private void RequestWorldBossBegin()
        {
            // selectGuildAreaID holds the boss_no that OnResponseWorldBoss stored.
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.WorldBoss.begin(References._GamerData.myGuild.mNum, References._GamerData.selectGuildAreaID), OnResponseWroldBossBegin);
        }

        private void OnResponseWroldBossBegin(ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                // If another guild player is already inside, the lobby's world boss screen is
                // refreshed through its own OnShow(), a message is shown and this screen hides.
                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_PLAYER_EXIST)
                {
                    LobbySceneLogic.Inst.contentUpperObject.mGuildContentUI.mWorldBossUI.OnShow();
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildDungeonOterEnter"));
                    Hide();
                }
                return;
            }
            int StageID = References._GamerData.selectGuildAreaID;
            WorldBoss _data = JsonMapper.ToObject<WorldBoss>(_msg.data["gboss"].ToJson());
            // The stage uuid from the server is stored before the scene loads.
            References._GamerData.selectGuildStageuuID = _data.stage.uuid;
            // The boss number becomes the stage id, and the scene file name is read from that
            // stage's table entry.
            References._GamerData.selectStageID = References._GamerData.selectGuildAreaID;

            ANewGDR.AData _userData = GameDataRepository.Inst.GetStageTableData(References._GamerData.selectStageID);
            string sceneName = _userData.GetValue(StageTableKey.SceneFile);
            References.Inst.sceneMgr.LoadLevel(sceneName);

        }

        /// <summary>
        /// Claims the reward for the current boss number.
        /// </summary>
        public void OnClickGetReward()
        {
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.WorldBoss.reward(References._GamerData.myGuild.mNum, mBossNum), OnResponseWorldBossReward);
        }
        public void OnResponseWorldBossReward(ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                return;
            }
            WorldBossEndInfo _data = JsonMapper.ToObject<WorldBossEndInfo>(_msg.data["gboss"].ToJson());
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            int a = int.Parse(_msg.data["now"].ToString());
            References._GamerData.myGuild.mMyWorldPoint = GetScore(_data.info.scores);
            References._GamerData.myGuild.mMyGuildRecord.WorldBossPoint = GetScore(_data.info.scores);


            ANewGDR.AData _ada = GameDataRepository.Inst.GetContentsInfoTableData((int)Define.ID.WorldBoss);
            int Count = _ada.GetValueInt(ContentsTableKey.enter_limit);
            // Same daily rule as OnResponseWorldBoss: an expired window restores the full limit
            // and clears the reward flag.
            if (_data.info.daily.e_time <= References._GamerData.nowTime)
            {
                References._GamerData.myGuild.mMyGuildRecord.mWroldBossCount = Count;
                References._GamerData.mRefreshCount.mWMode.reward = false;
            }
            else
            {
                References._GamerData.myGuild.mMyGuildRecord.mWroldBossCount = Count - _data.info.daily.count;
                References._GamerData.mRefreshCount.mWMode.reward = _data.info.daily.reward;
            }
            SetEnterCount();
            // After the entry display refreshes, the mail list is reloaded. OnResponseMails stores
            // it, shows the mail notification and a message.
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Mail.Load(), OnResponseMails);
        }

        private void OnResponseMails(ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                return;
            }
            References._GamerData.SetMails(JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.Mail>>(_msg.data["mails"].ToJson()));
            LobbySceneLogic.Inst.ShowNotyifyMail();
            References.Inst.sysMsgUI.Show(StringTable.Get("$$MailReward"));
        }

        /// <summary>
        /// Resets the tab toggles, stops the countdown and clears its handle, so a later SetPanel
        /// starts a fresh timer.
        /// </summary>
        public override void Hide()
        {
            mFristTab.value = true;
            if (UIToggle.GetActiveToggle(mFristTab.group) != null)
            {
                UIToggle.GetActiveToggle(mFristTab.group).value = false;
            }
            if (mTimerCoroutine != null)
            {
                StopCoroutine(mTimerCoroutine);
                mTimerCoroutine = null;
            }
            base.Hide();
        }
    }
}
