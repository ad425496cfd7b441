/*
 * Holds the player's guild state as the client receives it from the server: the guild profile,
 * skill levels, member list, weekly attendance, activity rewards and world-boss scores. Guild is
 * filled either from a '|'-separated string of 'key:value' pieces or from ServerDataScheme objects
 * and LitJson responses. Text fields are decoded with References.UTF8toKorean, and limits are read
 * from GameDataRepository tables. Member wraps one guild member, and GuildRecord carries
 * world-boss and dungeon figures for a user or a guild. Many methods read shared state through
 * References._GamerData (current user id, nowTime, myGuild), so that state must be loaded before
 * these classes are built or queried.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using static Fensanix.ANewGDR;
using LitJson;
using Torvaria;
using Torvaria.Msg;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
    
    /// <summary>
    /// World-boss and guild-dungeon figures for one user or one guild. Every constructor except the
    /// copy constructor, and also Reset, refills the entry count from the enter_limit column of the
    /// contents table entry that the code requests.
    /// </summary>
    public class GuildRecord
    {
        public string mUserID;                  // 유저 아이디
        public int mWroldBossCount;             // 월드보스 입장 횟수
        public bool mWorldBossReward;           // 보상 할건지 말건지
        public int mWorldBossPoint;             // 월드보스 점수
        public int mWorldBossRanking;           // 월드보스 랭킹
        public int mGuildDungeonPoint;          // 길드 던전 포인트
        public int mGuildNum;
        /// <summary>
        /// Point value at the last read of WorldBossPoint. The setter subtracts it to produce
        /// RemainPoint.
        /// </summary>
        private int mPerWorldBossPoint;
        /// <summary>
        /// Difference between the latest value written to WorldBossPoint and the value last read
        /// from it. It is exposed only through RemainPoint.
        /// </summary>
        private int mRemainPoint;

        public GuildRecord()
        {
            mUserID = string.Empty;
            mWorldBossPoint = 0;
            mWorldBossRanking = 0;

            AData contentsData = GameDataRepository.Inst.GetContentsInfoTableData(24);
            int dayCount = contentsData.GetValueInt(ContentsTableKey.enter_limit);
            mWroldBossCount = dayCount;
        }

        public GuildRecord(string _UserID, int _Point, int _Ranking)
        {
            mUserID = _UserID;
            mWorldBossPoint = _Point;
            mWorldBossRanking = _Ranking;

            AData contentsData = GameDataRepository.Inst.GetContentsInfoTableData(24);
            int dayCount = contentsData.GetValueInt(ContentsTableKey.enter_limit);
            mWroldBossCount = dayCount;
        }

        /// <summary>
        /// Copies through the WorldBossPoint getter, so the snapshot on the source record is also
        /// refreshed to its current point value.
        /// </summary>
        public GuildRecord(GuildRecord _Record)
        {
            mUserID = _Record.mUserID;
            mWorldBossPoint = _Record.WorldBossPoint;
            mWorldBossRanking = _Record.WorldBossRanking;
            mGuildDungeonPoint = _Record.mGuildDungeonPoint;
            mWroldBossCount = _Record.mWroldBossCount;
        }

        /// <summary>
        /// Writes the score field directly rather than through the property, so RemainPoint is not
        /// recalculated here.
        /// </summary>
        public void SetRecord(int _GuildNum, int _Score)
        {
            mWorldBossPoint = _Score;
            mGuildNum = _GuildNum;
        }

        /// <summary>
        /// Expects one 'key:value' piece. An empty value is ignored, and only the guild_no key is
        /// recognised. A value that contains ':' keeps only the text before its second colon.
        /// </summary>
        private void SetRecord(string _Data)
        {
            string[] data = _Data.Split(':');
            if (string.IsNullOrEmpty(data[1]))
            {
                return;
            }

            switch (data[0])
            {
                case "guild_no":
                    mGuildNum = int.Parse(data[1]);
                    break;
            }
        }

        /// <summary>
        /// The getter and setter work as a pair. A read remembers the current value, and the next
        /// write stores the gain since that read in RemainPoint. For example, reading 100 and then
        /// writing 150 gives a RemainPoint of 50. A second write of 170 with no read in between
        /// gives 70, because the snapshot is still 100.
        /// </summary>
        public int WorldBossPoint
        {
            get { mPerWorldBossPoint = mWorldBossPoint; return mWorldBossPoint; }
            set
            {
                mWorldBossPoint = value; mRemainPoint = mWorldBossPoint - mPerWorldBossPoint;
            }
        }

        public int RemainPoint
        {
            get { return mRemainPoint; }
        }

        public int WorldBossRanking
        {
            get { return mWorldBossRanking; }
            set
            {
                mWorldBossRanking = value;
            }
        }

        /// <summary>
        /// Clears points and ranking and refills the daily entry count from the table. mUserID,
        /// mGuildNum and the RemainPoint snapshot are left as they were.
        /// </summary>
        public void Reset()
        {
            mWorldBossPoint = 0;
            mWorldBossRanking = 0;
            AData contentsData = GameDataRepository.Inst.GetContentsInfoTableData(24);
            int dayCount = contentsData.GetValueInt(ContentsTableKey.enter_limit);
            mWroldBossCount = dayCount;
            mGuildDungeonPoint = 0;
        }

        /// <summary>
        /// Same field set as the copy constructor, applied to an existing instance. Reading the
        /// source's WorldBossPoint refreshes that source's snapshot.
        /// </summary>
        public void SetRecord(GuildRecord _Record)
        {
            mUserID = _Record.mUserID;
            mWorldBossPoint = _Record.WorldBossPoint;
            mWorldBossRanking = _Record.WorldBossRanking;
            mWroldBossCount = _Record.mWroldBossCount;
            mGuildDungeonPoint = _Record.mGuildDungeonPoint;
        }

        /// <summary>
        /// Produces "id{sep}ranking{sep}point" using Define.String.ArraySep. Fields are read
        /// directly, so the RemainPoint snapshot is not touched.
        /// </summary>
        public string GetNetworkData()
        {
            string send_data = string.Empty;
            send_data = mUserID + Define.String.ArraySep + mWorldBossRanking.ToString() + Define.String.ArraySep + mWorldBossPoint.ToString();

            return send_data;
        }
    }

    /// <summary>
    /// Client copy of one guild. It is refreshed piecemeal by the SetXxx methods as server
    /// responses arrive. IsMaster and IsApprove describe the local player's relation to the guild
    /// and its join mode.
    /// </summary>
    public class Guild
    {
        public string mName;
        public string mIconName;
        public string mMaster;
        public string mIntro;
        public string mNotice;
        public int mNum;
        public int mPoint;
        public int mLevel;
        public int[] mSkills;
        public bool IsMaster;
        public bool IsApprove;
        public int mMemCount;

        public GuildRecord mGuildRecord;
        public GuildRecord mMyGuildRecord;
        /// <summary>
        /// Stays 0 unless a caller assigns it. None of the shown methods write it.
        /// </summary>
        public int mMyWorldPoint = 0;
        /// <summary>
        /// Activity points and the list of reward ids already claimed by the local player. SetGuild
        /// resets it when the server's e_time has passed.
        /// </summary>
        public ServerDataScheme.GuildActivePoint mMyGuildActivePoint;

        /// <summary>
        /// Member cap read from the guild_number row of the cost table. IsJoinGuild compares
        /// against it.
        /// </summary>
        public int mMaxMemberCount;

        /// <summary>
        /// Seven attendance slots, Monday in slot 0 through Sunday in slot 6. A nonzero entry means
        /// that day is checked.
        /// </summary>
        public int[] mMyAttend;
        /// <summary>
        /// Time from which the player may join a guild again. 0 means no restriction is active.
        /// </summary>
        private int mGuildLeaveEndTime;
        private int mMyGuildShopPoint;

        public int mGuildPerAttendCount;
        public bool IsMemberAttend;

        /// <summary>
        /// Keyed by member ID (nickname). The SetGuild overloads and LoginSetGuild replace it with
        /// a new empty dictionary.
        /// </summary>
        private Dictionary<string, Member> mMembers;              // 길드멤버

        /// <summary>
        /// Parses a '|'-separated list of 'key:value' pieces, for example
        /// "guild_no:5|level:3|skills:[1,0,2]". Each piece goes through SetGuild(string). The
        /// member dictionary is not created here.
        /// </summary>
        public Guild(string _Guild)
        {
            string[] serverGuild = _Guild.Split('|');
            mGuildRecord = new GuildRecord();
            mMyGuildRecord = new GuildRecord();

            for (int i = 0; i < serverGuild.Length; i++)
            {
                SetGuild(serverGuild[i]);
            }
        }

        public Guild(int _Num, string _UserID)
        {
            mName = string.Empty;
            mIconName = string.Empty;
            mNum = _Num;
            mPoint = 0;
            mLevel = 0;
            IsMaster = false;
            mNotice = string.Empty;
            mIntro = string.Empty;
            mMaster = string.Empty;
            mMembers = new Dictionary<string, Member>();
            mGuildRecord = new GuildRecord();
            mMyGuildRecord = new GuildRecord();
            mGuildLeaveEndTime = 0;
        }

        /// <summary>
        /// The name and master nickname arrive UTF-8 encoded and are decoded before storing.
        /// UserIsMaster then sets IsMaster by comparing the decoded master with the local user id.
        /// </summary>
        public Guild(string _Name, string _IconName, string _Master, int _Num, int _Point, int _Level)
        {
            mName = References.UTF8toKorean(_Name);
            mIconName = _IconName;
            mNum = _Num;
            mPoint = _Point;
            mLevel = _Level;

            mMembers = new Dictionary<string, Member>();
            mGuildRecord = new GuildRecord();
            mMyGuildRecord = new GuildRecord();

            UserIsMaster(References.UTF8toKorean(_Master));
        }

        /// <summary>
        /// Each piece must contain ':' so that data[1] exists. A piece with an empty value is
        /// skipped before the lookup. Unknown keys and admin_no are ignored. The member cap is
        /// re-read from the cost table after every piece that is not skipped.
        /// </summary>
        private void SetGuild(string _Data)
        {
            string[] data = _Data.Split(':');
            if (string.IsNullOrEmpty(data[1]))
            {
                return;
            }

            switch (data[0])
            {
                case "guild_no":
                    mNum = int.Parse(data[1]);
                    break;
                case "guild_id":
                    mName = References.UTF8toKorean(data[1]);
                    break;
                case "admin_no":
                    break;
                case "admin_nick":
                    mMaster = References.UTF8toKorean(data[1]);
                    break;
                case "level":
                    mLevel = int.Parse(data[1]);
                    break;
                case "symbol":
                    mIconName = data[1];
                    break;
                case "intro":
                    mIntro = References.UTF8toKorean(data[1]);
                    break;
                case "approve":
                    SetApprove(int.Parse(data[1]));
                    break;
                case "members":
                    mMemCount = int.Parse(data[1]);
                    break;
                case "skills":
                    SetSkill(data[1]);
                    break;
            }

            // The cost table stores this value as a float, so it is cast to int before use.
            int maxMemberCount = (int)GameDataRepository.Inst.GetCostTableData(CostTable.ID.guild_number).GetValueSingle(CostTableKey.value);
            mMaxMemberCount = maxMemberCount;
        }

        /// <summary>
        /// Accepts a bracketed, comma-separated list. For example "[1, 0, 3]" is trimmed to "1, 0,
        /// 3", split into "1", " 0", " 3" and parsed to {1, 0, 3}. int.Parse accepts the leading
        /// spaces.
        /// </summary>
        private void SetSkill(string _Skill)
        {
            string data = _Skill.Trim(new char[] { '[', ']', ' ' });
            string[] skills = data.Split(',');

            mSkills = new int[skills.Length];
            for (int i = 0; i < skills.Length; i++)
            {
                mSkills[i] = int.Parse(skills[i]);
            }
        }

        /// <summary>
        /// Used at login. It maps the same profile fields as SetGuild but does not touch approve,
        /// members, attendance or the member cap, and it leaves the member dictionary empty.
        /// </summary>
        public void LoginSetGuild(ServerDataScheme.Guild _Guild)
        {
            mName = References.UTF8toKorean(_Guild.guild_id);
            mIconName = _Guild.symbol;
            mNum = _Guild.guild_no;
            mPoint = _Guild.point;
            mLevel = _Guild.level;
            mSkills = _Guild.skills;
            mMembers = new Dictionary<string, Member>();
            mIntro = References.UTF8toKorean(_Guild.intro);
            mNotice = References.UTF8toKorean(_Guild.notice);
            UserIsMaster(References.UTF8toKorean(_Guild.admin_nick));
        }

        public void LoginSetGuild(int GuilNum)
        {
            mNum = GuilNum;
        }

        /// <summary>
        /// Full refresh from a server guild object. The profile and master flag are set first. If
        /// the server sent no members, the method returns before attendance, activity and the
        /// member cap are updated.
        /// </summary>
        public void SetGuild(ServerDataScheme.Guild _Guild)
        {
            mName = References.UTF8toKorean(_Guild.guild_id);
            mIconName = _Guild.symbol;
            mNum = _Guild.guild_no;
            mPoint = _Guild.point;
            mLevel = _Guild.level;
            mSkills = _Guild.skills;
            mMembers = new Dictionary<string, Member>();
            mIntro = References.UTF8toKorean(_Guild.intro);
            mNotice = References.UTF8toKorean(_Guild.notice);

            UserIsMaster(References.UTF8toKorean(_Guild.admin_nick));
            SetApprove(_Guild.approve);

            if (_Guild.members == null)
            {
                return;
            }

            // Attendance state is cleared before the member loop, because only the local user's
            // entry fills it again.
            mMyAttend = new int[7];
            mGuildPerAttendCount = 0;
            IsMemberAttend = false;
            foreach (ServerDataScheme.Member valueScheme in _Guild.members.Values)
            {
                Member new_member = new Member(valueScheme);

                // A member is the master when its decoded nickname equals the master nickname
                // stored by UserIsMaster just above.
                if (mMaster != new_member.mID)
                {
                    new_member.IsMaster = false;
                }
                else
                {
                    new_member.IsMaster = true;
                }

                // Activity and attendance are taken only from the entry whose ID matches the
                // logged-in user.
                if (String.Equals(References._GamerData.userId, new_member.mID))
                {
                    // Expired activity (nowTime past e_time) is replaced by zero points and an
                    // empty claimed list, instead of the server's stale values.
                    if (References._GamerData.nowTime > valueScheme.activity.e_time)
                    {
                        mMyGuildActivePoint.sub = new List<int>();
                        mMyGuildActivePoint.point = 0;
                    }
                    else
                    {
                        mMyGuildActivePoint = valueScheme.activity;
                    }

                    if (valueScheme.attend != null)
                    {
                        SetAttend(valueScheme.attend, (int)References._GamerData.nowTime);
                    }
                    if (valueScheme.attends != null)
                    {
                        for (int i = 0; i < valueScheme.attends.Count; ++i)
                        {
                            // Checks for a member attendance stamp newer than two days (172800
                            // seconds). With nowTime 1,000,000 the cutoff is 827,200, and the
                            // first newer stamp stops the scan.
                            if (valueScheme.attends[i] > (int)References._GamerData.nowTime - 86400 * 2)
                            {
                                IsMemberAttend = true;
                                break;
                            }
                        }
                    }
                }

                int dayOfWeekIndex = GetPerDayOfWeekIndex(References._GamerData.nowTime);

                // SetMember ignores an ID that is already present, so for duplicate nicknames the
                // first entry wins.
                SetMember(new_member.mID, new_member);
            }

            int maxMemberCount = (int)GameDataRepository.Inst.GetCostTableData(CostTable.ID.guild_number).GetValueSingle(CostTableKey.value);
            mMaxMemberCount = maxMemberCount;
        }

        /// <summary>
        /// Keys are week-start times stored as strings, and keys that do not parse are skipped. A
        /// week matches when its start is before now and less than 604800 seconds (7 days) ago. For
        /// example, key "1000" matches at now 500,000, because 1000 &lt; 500,000 &lt; 605,800. A
        /// later matching key overwrites an earlier one. If nothing matches, mMyAttend keeps its
        /// previous array.
        /// </summary>
        private void SetAttend(Dictionary<string, int[]> _Attend, int _NowTime)
        {
            foreach (KeyValuePair<string, int[]> keyvalue in _Attend)
            {
                int timestamp = 0;
                if (!int.TryParse(keyvalue.Key, out timestamp))
                {
                    continue;
                }

                if (timestamp < _NowTime && timestamp + 604800 > _NowTime)
                {
                    mMyAttend = keyvalue.Value;
                }
            }
        }

        /// <summary>
        /// Like SetAttend, but each week start is shifted one day (86400) later before the window
        /// test. It returns the matching array, or seven zeros if none match, without touching
        /// mMyAttend.
        /// </summary>
        private int[] GetAttend(Dictionary<string, int[]> _Attend, int _NowTime)
        {
            int[] result = new int[7];
            foreach (KeyValuePair<string, int[]> keyvalue in _Attend)
            {
                int timestamp = 0;
                if (!int.TryParse(keyvalue.Key, out timestamp))
                {
                    continue;
                }
                timestamp += 86400;

                if (timestamp < _NowTime && timestamp + 604800 > _NowTime)
                {
                    result = keyvalue.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// The response's guilds.attend node is converted back to JSON text and mapped to a
        /// dictionary of week arrays. A response without that key changes nothing.
        /// </summary>
        public void SetAttend(ResultRequestServer _msg)
        {
            if (_msg.data["guilds"].Keys.Contains("attend"))
            {
                SetAttend(JsonMapper.ToObject<Dictionary<string, int[]>>(_msg.data["guilds"]["attend"].ToJson()), (int)References._GamerData.nowTime);
            }
        }

        /// <summary>
        /// Only ever sets IsMemberAttend to true, using the same two-day window as SetGuild.
        /// Clearing the flag is left to SetGuild.
        /// </summary>
        public void SetMemberAttend(ResultRequestServer _msg)
        {
            if (_msg.data["guilds"].Keys.Contains("attends"))
            {
                List<int> attends = JsonMapper.ToObject<List<int>>(_msg.data["guilds"]["attends"].ToJson());
                for (int i = 0; i < attends.Count; ++i)
                {
                    if (attends[i] > (int)(References._GamerData.nowTime) - 86400 * 2)
                    {
                        IsMemberAttend = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Counts checked days this week. mMyAttend must already hold at least seven entries.
        /// </summary>
        public int GetAttendCount()
        {
            int result = 0;
            for (int i = 0; i < 7; ++i)
            {
                if (0 < mMyAttend[i])
                {
                    ++result;
                }
            }
            return result;
        }

        /// <summary>
        /// Maps DayOfWeek so that Monday is 1 and Sunday, which is 0 in .NET, becomes 7. Slot
        /// index-1 is then read, so a Sunday time reads mMyAttend[6].
        /// </summary>
        public bool IsAttend(double _NowTime)
        {
            DateTime date = GamerData.GetDateTime(_NowTime);

            int index = (int)date.DayOfWeek;
            if (date.DayOfWeek == DayOfWeek.Sunday)
            {
                index = 7;
            }

            if (index <= 0 && 7 < index)
            {
                return false;
            }

            return !(mMyAttend[index - 1] == 0);
        }

        /// <summary>
        /// Same Monday-1 to Sunday-7 mapping, clamped to the range 1..7.
        /// </summary>
        private int GetDayOfWeekIndex(double _NowTime)
        {
            DateTime date = GamerData.GetDateTime(_NowTime);

            int index = (int)date.DayOfWeek;
            if (date.DayOfWeek == DayOfWeek.Sunday)
            {
                index = 7;
            }

            if (index <= 0)
            {
                return 1;
            }

            if (7 < index)
            {
                return 7;
            }

            return index;
        }

        /// <summary>
        /// Turns today into the zero-based slot of the previous day. Tuesday (2) gives 0, the
        /// Monday slot. Monday (1) gives -1, which wraps to 6, the Sunday slot.
        /// </summary>
        private int GetPerDayOfWeekIndex(double _NowTime)
        {
            int index = GetDayOfWeekIndex(_NowTime) - 2;
            if (index < 0)
            {
                return 6;
            }
            return index;
        }

        /// <summary>
        /// Takes the last guild in the dictionary's enumeration order, or an empty scheme if the
        /// dictionary is empty. It applies that guild to the player's own guild in
        /// References._GamerData, not to this instance.
        /// </summary>
        public void SetGuild(Dictionary<string, ServerDataScheme.Guild> _ServerGuilds)
        {
            ServerDataScheme.Guild valueScheme = new ServerDataScheme.Guild();
            foreach (KeyValuePair<string, ServerDataScheme.Guild> keyvalue in _ServerGuilds)
            {
                valueScheme = keyvalue.Value;
            }

            References._GamerData.myGuild.SetGuild(valueScheme);
        }

        /// <summary>
        /// Returns 0 when the player's own guild number is 0 or less, or when the skill's level is
        /// 0 or less. The skill enum value is a 1-based slot in mSkills, and the stored level
        /// selects the skill-table row. The column name is GuildSkillTableKey.skill, then the enum
        /// value, then '_' and GuildSkillTableKey.value.
        /// </summary>
        public float GetSkillValue(GuildSkillType _Skill)
        {
            if (References._GamerData.myGuild.mNum <= 0)
            {
                return 0;
            }

            int skillValue = (int)_Skill;
            if (mSkills[skillValue - 1] <= 0)
            {
                return 0;
            }

            AData skillData = GameDataRepository.Inst.GetGuildSkillTableData(mSkills[skillValue - 1]);
            float value = skillData.GetValueSingle(GuildSkillTableKey.skill + skillValue + "_" + GuildSkillTableKey.value);
            return value;
        }

        /// <summary>
        /// Fills a guild shown in the recommendation list. The master name is shortened for
        /// display, and neither IsMaster nor mPoint is set.
        /// </summary>
        public void SetGuild(ServerDataScheme.RecommendGuild _Guild)
        {
            mName = References.UTF8toKorean(_Guild.guild_id);
            mIconName = _Guild.symbol;
            mNum = _Guild.guild_no;
            mLevel = _Guild.level;
            mMembers = new Dictionary<string, Member>();
            mMaster = References._GamerData.GetShorter(References.UTF8toKorean(_Guild.admin_nick));
            mIntro = References.UTF8toKorean(_Guild.intro);
            SetApprove(_Guild.approve);
        }

        public void SetGuildLevel(ServerDataScheme.Guild _ServerGuilds)
        {
            mLevel = _ServerGuilds.level;
            mPoint = _ServerGuilds.point;
        }

        public void SetGuildSkill(ServerDataScheme.Guild _ServerGuilds)
        {
            mSkills = _ServerGuilds.skills;
            mPoint = _ServerGuilds.point;
        }

        /// <summary>
        /// Clears the guild-level IsMaster flag whatever the new master is, then re-marks only
        /// members already in the dictionary by comparing their ID with the new master nickname.
        /// </summary>
        public void SetMaster(ServerDataScheme.Guild _ServerGuilds)
        {
            IsMaster = false;
            mMaster = References.UTF8toKorean(_ServerGuilds.admin_nick);

            foreach (Member valueScheme in mMembers.Values)
            {
                if (mMaster != valueScheme.mID)
                {
                    valueScheme.IsMaster = false;
                }
                else
                {
                    valueScheme.IsMaster = true;
                }
            }
        }

        public void SetNotice(string _Notice)
        {
            mNotice = References.UTF8toKorean(_Notice);
        }

        public void SetIntro(string _Intro)
        {
            mIntro = References.UTF8toKorean(_Intro);
        }

        /// <summary>
        /// Duplicate IDs are ignored rather than replacing the existing member.
        /// </summary>
        public void SetMember(string _Name, Member _Member)
        {
            if (mMembers.ContainsKey(_Name))
            {
                return;
            }

            mMembers.Add(_Name, _Member);
        }

        public void DeleteMember(string _Name)
        {
            if (!mMembers.ContainsKey(_Name))
            {
                return;
            }

            mMembers.Remove(_Name);
        }


        /// <summary>
        /// A guild is joinable while its member count is below the cap. With a cap of 30, a 30th
        /// member makes this return false.
        /// </summary>
        public bool IsJoinGuild()
        {
            if (mMembers.Count >= mMaxMemberCount)
            {
                return false;
            }

            return true;
        }

        public Dictionary<string, Member> GetMembers()
        {
            return mMembers;
        }

        /// <summary>
        /// The master is identified by comparing the local user id with the master nickname, so
        /// both must use the same decoded form.
        /// </summary>
        public void UserIsMaster(string _Master)
        {
            mMaster = _Master;

            if (String.Equals(References._GamerData.userId, _Master))
            {
                IsMaster = true;
            }
            else
            {
                IsMaster = false;
            }
        }

        /// <summary>
        /// The server value 0 means free join (IsApprove true). Any other value means joining needs
        /// approval.
        /// </summary>
        public void SetApprove(int _Approve)
        {
            if (_Approve == 0)
            {
                IsApprove = true;
            }
            else
            {
                IsApprove = false;
            }
        }

        /// <summary>
        /// Encodes true as 1, the opposite of the 0 that SetApprove reads as true.
        /// </summary>
        public int GetApprove()
        {
            if (IsApprove)
            {
                return 1;
            }

            return 0;
        }

        public string GetApproveStringOnOff()
        {
            if (IsApprove)
            {
                return StringTable.Get("$$FreeJoin") + " On";
            }

            return StringTable.Get("$$FreeJoin") + " Off";
        }

        public string GetApproveString()
        {
            if (IsApprove)
            {
                return StringTable.Get("$$Join");
            }

            return StringTable.Get("$$Approve") + StringTable.Get("$$Join");
        }

        /// <summary>
        /// Goes through the WorldBossPoint setter, so the record's RemainPoint becomes the gain
        /// since the point was last read.
        /// </summary>
        public void SetMyWorldBossPoint(int _Point)
        {
            mMyGuildRecord.WorldBossPoint = _Point;
        }

        public int MyGuildShopPoint
        {
            get { return mMyGuildShopPoint; }
            set { mMyGuildShopPoint = value; }
        }

        /// <summary>
        /// Adds to the current balance, whereas the MyGuildShopPoint setter replaces it.
        /// </summary>
        public void SetMyGuildShopPoint(int _Point)
        {
            mMyGuildShopPoint += _Point;
        }

        public bool IsMember(string _Id)
        {
            if (mMembers.ContainsKey(_Id))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies only the world-boss point from the first record whose guild number equals this
        /// guild's. The field is written directly, so RemainPoint is left unchanged.
        /// </summary>
        public void SetRecord(List<GuildRecord> _Scores)
        {
            foreach (GuildRecord guildRecord in _Scores)
            {
                if (guildRecord.mGuildNum == mNum)
                {
                    mGuildRecord.mWorldBossPoint = guildRecord.mWorldBossPoint;
                    break;
                }
            }
        }

        /// <summary>
        /// Rejoining is allowed one day (86400 seconds) after the given leave time. A leave at 1000
        /// gives an end time of 87,400. IsGuildJoin returns false at 87,399 and true from 87,400.
        /// </summary>
        public void SetGuildLeaveTime(int _Time)
        {
            mGuildLeaveEndTime = _Time + 86400;
        }

        public bool IsGuildJoin(int _nowTime)
        {
            if (mGuildLeaveEndTime <= _nowTime)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Builds the effect summary from skill slots 0, 1 and 2 (exp, gold, item) and joins the
        /// non-empty lines with newlines. mSkills must hold at least three entries. If every level
        /// is 0 or less, the no-effect text is shown.
        /// </summary>
        public string GetEffect()
        {
            int[] skill = mSkills;
            if (mSkills == null)
            {
                return StringTable.Get("$$GuildNoEffect");
            }
            string result;
            string exp = GetEffect(StringTable.Get("$$ExpGain"), skill[0], (int)GuildSkillType.Exp);
            if (!string.IsNullOrEmpty(exp))
            {
                exp += "\n";
            }
            string gold = GetEffect(StringTable.Get("$$GoldGain"), skill[1], (int)GuildSkillType.Gold);
            if (!string.IsNullOrEmpty(gold))
            {
                gold += "\n";
            }
            string prisoner = GetEffect(StringTable.Get("$$ItemGain"), skill[2], (int)GuildSkillType.Prisoner);
            result = exp + gold + prisoner;
            if (string.IsNullOrEmpty(result))
            {
                result = StringTable.Get("$$GuildNoEffect");
            }
            return result;
        }

        /// <summary>
        /// Any type other than Exp or Gold reads the item slot. An unlearned skill yields the
        /// $$NoSkillEffect text, while a missing skill array yields $$GuildNoEffect.
        /// </summary>
        public string GetEffect(GuildSkillType _Type)
        {
            int[] skill = mSkills;
            if (mSkills == null)
            {
                return StringTable.Get("$$GuildNoEffect");
            }
            string result;
            if (_Type == GuildSkillType.Exp)
            {
                result = GetSlotEffect(StringTable.Get("$$ExpGain"), skill[0], (int)GuildSkillType.Exp);
            }
            else if (_Type == GuildSkillType.Gold)
            {
                result = GetSlotEffect(StringTable.Get("$$GoldGain"), skill[1], (int)GuildSkillType.Gold);
            }
            else
            {
                result = GetSlotEffect(StringTable.Get("$$ItemGain"), skill[2], (int)GuildSkillType.Prisoner);
            }

            if (string.IsNullOrEmpty(result))
            {
                result = StringTable.Get("$$NoSkillEffect");
            }
            return result;
        }

        /// <summary>
        /// Looks up the skill-table row for the level and converts the stored fraction to a
        /// percent. A value of 0.1 becomes "Name 10% " followed by the $$ObjectUp text. A level of
        /// 0 or less returns an empty string.
        /// </summary>
        private string GetEffect(string _Name, int _SkillLevel, int _SkillIndex)
        {
            string result = string.Empty;
            if (_SkillLevel <= 0)
            {
                return result;
            }

            AData skill = GameDataRepository.Inst.GetGuildSkillTableData(_SkillLevel);
            var level = skill.GetValueInt(String.Format("{0}{1}_{2}", GuildSkillTableKey.skill, _SkillIndex, GuildSkillTableKey.Point));
            var value = skill.GetValueSingle(String.Format("{0}{1}_{2}", GuildSkillTableKey.skill, _SkillIndex, GuildSkillTableKey.value)) * 100;

            result = _Name + " " + value + "% " + StringTable.Get("$$ObjectUp");

            return result;
        }

        /// <summary>
        /// Same lookup as GetEffect, but the name and the percentage are placed on separate lines
        /// for the slot display.
        /// </summary>
        private string GetSlotEffect(string _Name, int _SkillLevel, int _SkillIndex)
        {
            string result = string.Empty;
            if (_SkillLevel <= 0)
            {
                return result;
            }

            AData skill = GameDataRepository.Inst.GetGuildSkillTableData(_SkillLevel);
            var level = skill.GetValueInt(String.Format("{0}{1}_{2}", GuildSkillTableKey.skill, _SkillIndex, GuildSkillTableKey.Point));
            var value = skill.GetValueSingle(String.Format("{0}{1}_{2}", GuildSkillTableKey.skill, _SkillIndex, GuildSkillTableKey.value)) * 100;

            result = _Name + " \n" + value + "% " + StringTable.Get("$$ObjectUp");

            return result;
        }

        /// <summary>
        /// Replaces the whole activity record from the response's guilds.activity node, if present.
        /// </summary>
        public void SetActivePointActiveReward(ResultRequestServer _msg)
        {
            if (_msg.data["guilds"].Keys.Contains("activity"))
            {
                mMyGuildActivePoint = JsonMapper.ToObject<ServerDataScheme.GuildActivePoint>(_msg.data["guilds"]["activity"].ToJson());
            }
        }

        /// <summary>
        /// Records a reward id as claimed. It creates the list on first use and keeps each id only
        /// once.
        /// </summary>
        public void SetActivePointActiveReward(int _Id)
        {
            if (mMyGuildActivePoint.sub == null)
            {
                mMyGuildActivePoint.sub = new List<int>();
            }
            if (!mMyGuildActivePoint.sub.Contains(_Id))
            {
                mMyGuildActivePoint.sub.Add(_Id);
            }
        }

        /// <summary>
        /// True while the id has not been claimed yet. The claimed list must already exist, because
        /// it is read without a null check.
        /// </summary>
        public bool IsGetActivePointActiveReward(int _Id)
        {
            return !(mMyGuildActivePoint.sub.Contains(_Id));
        }
    }

    /// <summary>
    /// One guild member as shown in guild lists. Each constructor gives the member its own
    /// GuildRecord unless one is passed in.
    /// </summary>
    public class Member
    {
        public string mID;
        public string mIcon;
        public int mNum;
        public int mLevel;
        public int mLastmodified;
        public GuildRecord mRecord;
        public bool IsMaster;
        public int mType;
        public int mJob;    // Define.GuildJob

        public ServerDataScheme.GuildActivePoint mActivePoint;

        public Member()
        {
            mID = string.Empty;
            mNum = 0;
            mLevel = 0;
            mLastmodified = 0;
            mRecord = new GuildRecord();
        }

        /// 직위(Define.GuildJob)만 아는 길드원 (월드보스 참가자 목록)
        public Member(string _ID, string _Icon, int _Num, int _Job)
        {
            mID = References.UTF8toKorean(_ID);
            mIcon = _Icon;
            mNum = _Num;
            mJob = _Job;
            mRecord = new GuildRecord();
            IsMaster = false;
        }

        public Member(string _ID, string _Icon, int _Num, int _Level, int _Lastmdified)
        {
            mID = References.UTF8toKorean(_ID);
            mIcon = _Icon;
            mNum = _Num;
            mLevel = _Level;
            mLastmodified = _Lastmdified;
            mRecord = new GuildRecord();
            IsMaster = false;
        }

        public Member(string _ID, string _Icon, int _Num, int _Level, int _Lastmdified, GuildRecord _Record)
        {
            mID = References.UTF8toKorean(_ID);
            mIcon = _Icon;
            mNum = _Num;
            mLevel = _Level;
            mLastmodified = _Lastmdified;
            mRecord = _Record;
            IsMaster = false;
        }

        public Member(ServerDataScheme.Member _Mem)
        {
            // Nicknames are decoded the same way as the guild's master name, so the master
            // comparisons in Guild match.
            mID = References.UTF8toKorean(_Mem.nick);
            // The server sends an icon value that References.GetIconName resolves to the icon name
            // kept here.
            mIcon = References.GetIconName(_Mem.icon);
            mNum = _Mem.user_no;
            mLevel = _Mem.level;
            mLastmodified = _Mem.lastmodified;
            mActivePoint = _Mem.activity;
            mRecord = new GuildRecord();
            IsMaster = false;
        }

        /// <summary>
        /// Uses the record's property setter, so that record's RemainPoint is updated relative to
        /// its last read.
        /// </summary>
        public void SetWorldBossPoint(int _Point)
        {
            mRecord.WorldBossPoint = _Point;
        }
    }
}
