// Stand-in for the game's server: guilds - search, join and apply, create, my guild's info and its master's applicants,
// leave, the master's menu (notice, intro, auto-approve, hand over, kick out, approve, level up), the guild skills,
// activity rewards and check-ins, the guild dungeon's areas and stages (begin, end), the world boss's info, rankings (this
// week, last week), fights (begin, end) and daily reward (not the game's server code).
// Each reply holds what the client's response code reads (FindGuildUI, FindGuildInfoUI, MakeGuildUI, MyGuildInfoUI,
// GuildNoticeUI, GuildMemberUI, GuildMemberSlot, GuildManageUI, MyGuildSkillInfoUI, GuildActivePointSlot, GuildAttendUI,
// GuildAreaSlot, StageInfoPanelUI, GuildDungeonEndUI, WorldBossUI, WorldBossEndUI); guilds live in memory beside the accounts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

namespace Torvaria.GameServer
{
    public class GuildData
    {
        public int No;
        public string Name = "", Symbol = "", Intro = "", Notice = "";
        public int Level = 1, Point;
        public int[] Skills = new int[4];
        public int Approve;                                   // 0: anyone joins at once, 1: the master approves requests
        public int Master;                                    // user number
        public readonly List<int> Members = new List<int>();  // user numbers, the master among them
        public readonly List<int> Applicants = new List<int>();
        public readonly Dictionary<int, Dictionary<int, int>> Areas = new Dictionary<int, Dictionary<int, int>>();   // open dungeon areas: stage -> clears
        public readonly HashSet<int> AreasOpened = new HashSet<int>();                                             // areas opened before (reopen price)
    }

    public static class GuildHandlers
    {
        public const string NOT_JOIN = "ERR_FAILED_GUILD_NOT_JOIN", ALREADY_JOIN = "ERR_FAILED_GUILD_ALREADY_JOIN",
            MEMBER_MAX = "ERR_FAILED_GUILD_MEMBER_MAX", COOLTIME = "ERR_FAILED_GUILD_WAIT_COOLTIME";

        static readonly ConditionalWeakTable<Server, List<GuildData>> guilds = new ConditionalWeakTable<Server, List<GuildData>>();

        public static List<GuildData> Guilds(Server s) { return guilds.GetOrCreateValue(s); }

        public static GuildData Find(Server s, int no) { lock (Guilds(s)) return Guilds(s).FirstOrDefault(g => g.No == no); }

        public static void Register(Server s)
        {
            s.On("Guild/Search", Search);
            s.On("Guild/Join", Join);
            s.On("Guild/Apply", Apply);
            s.On("Guild/Create", Create);
            s.On("Guild/Info", Info);
            s.On("Guild/Leave", Leave);
            s.On("Guild/Admin/Manage", r => new JsonObject { ["senders"] = Senders(r.Server, Mine(r, true), r.Now) });
            s.On("Guild/Admin/Menu/Notice", r => { var g = Mine(r, true); g.Notice = r.Str("notice"); return new JsonObject { ["guilds"] = new JsonObject { ["notice"] = g.Notice } }; });
            s.On("Guild/Admin/Menu/Intro", r => { var g = Mine(r, true); g.Intro = r.Str("intro"); return new JsonObject { ["guilds"] = new JsonObject { ["intro"] = g.Intro } }; });
            s.On("Guild/Admin/Menu/Approve", r => { var g = Mine(r, true); g.Approve = r.Int("approve"); return new JsonObject { ["guilds"] = new JsonObject { ["approve"] = g.Approve } }; });
            s.On("Guild/Admin/Delegate", Delegate);
            s.On("Guild/Admin/KickOut", KickOut);
            s.On("Guild/Admin/Approve", ApproveRequest);
            s.On("Guild/Admin/Level", LevelUp);
            s.On("Guild/Admin/Skill", SkillUp);
            s.On("Guild/ActivePoint/Get", ActivePointGet);
            s.On("Guild/Attend/Personal", AttendPersonal);
            s.On("Guild/Attend/Member", AttendMember);
            s.On("Guild/GuildDungeon/Info", r => new JsonObject { ["guilds"] = DungeonJson(r.Account, Mine(r, false)) });
            s.On("Guild/Admin/Menu/Area", OpenArea);
            s.On("Guild/WorldBoss/Info", WorldBossInfo);
            s.On("Guild/WorldBoss/rank", WorldBossRank);
            s.On("Guild/WorldBoss/before", WorldBossBefore);
            s.On("Guild/WorldBoss/begin", WorldBossBegin);
            s.On("Guild/WorldBoss/end", WorldBossEnd);
            s.On("Guild/WorldBoss/reward", WorldBossReward);
            s.On("Guild/GuildDungeon/begin", DungeonBegin);
            s.On("Guild/GuildDungeon/end", DungeonEnd);
        }

        /// A new guild with its master (tests and the stand-in's own players make guilds this way too).
        public static GuildData Make(Server s, Account master, string name, string symbol, string intro, int approve = 0)
        {
            var list = Guilds(s);
            lock (list)
            {
                var g = new GuildData { No = list.Count == 0 ? 1 : list.Max(x => x.No) + 1, Name = name, Symbol = symbol, Intro = intro, Approve = approve, Master = master.UserNo };
                g.Members.Add(master.UserNo);
                master.GuildNo = g.No;
                list.Add(g);
                return g;
            }
        }

        /// The most members a guild takes (CostTotal guild_number, as the client reads it).
        public static int MaxMembers(Server s, GuildData g) { return Table.Int(s.Tables["CostTotal"].Row(42), "value"); }

        static Account Nick(Server s, int no) { return s.Accounts.Find(no); }

        /// FindGuildUI reads each guild as "key:value|key:value" text (Guild(string)).
        static string SearchText(Server s, GuildData g)
        {
            return "guild_no:" + g.No + "|guild_id:" + g.Name + "|admin_nick:" + Nick(s, g.Master)?.Nick + "|level:" + g.Level + "|symbol:" + g.Symbol
                + "|intro:" + g.Intro + "|approve:" + g.Approve + "|members:" + g.Members.Count + "|skills:[" + string.Join(",", g.Skills) + "]";
        }

        static void CheckCooltime(Request r)
        {
            if (r.Account.GuildLeave + 86400 > r.Now) throw new ResultException(COOLTIME);
        }

        /// Guilds to browse, up to count (the player's own left out).
        static JsonObject Search(Request r)
        {
            CheckCooltime(r);
            var o = new JsonObject();
            List<GuildData> list = Guilds(r.Server);
            lock (list)
                foreach (var g in list.Where(g => g.No != r.Account.GuildNo).Take(Math.Max(1, r.Int("count"))))
                    o[g.No.ToString()] = SearchText(r.Server, g);
            return new JsonObject { ["guilds"] = o };
        }

        static GuildData Joinable(Request r)
        {
            Account a = r.Account;
            if (a.GuildNo > 0) throw new ResultException(ALREADY_JOIN);
            CheckCooltime(r);
            GuildData g = Find(r.Server, r.Int("guild_no"));
            if (g == null) throw new ResultException(NOT_JOIN);
            if (g.Members.Count >= MaxMembers(r.Server, g)) throw new ResultException(MEMBER_MAX);
            return g;
        }

        /// A guild without approval takes the player at once.
        static JsonObject Join(Request r)
        {
            GuildData g = Joinable(r);
            if (g.Approve != 0) throw new ResultException(Results.FAILED);
            g.Members.Add(r.Account.UserNo);
            r.Account.GuildNo = g.No;
            return new JsonObject { ["user"] = new JsonObject { ["guild_no"] = g.No } };
        }

        /// A request to a guild whose master approves.
        static JsonObject Apply(Request r)
        {
            GuildData g = Joinable(r);
            if (!g.Applicants.Contains(r.Account.UserNo)) g.Applicants.Add(r.Account.UserNo);
            return new JsonObject();
        }

        /// A new guild: team level (CostTotal guild_make value), its gold, a name no other guild has.
        static JsonObject Create(Request r)
        {
            Account a = r.Account;
            var cost = r.Server.Tables["CostTotal"].Row(43);
            string name = r.Str("name").Trim();
            if (a.GuildNo > 0) throw new ResultException(ALREADY_JOIN);
            CheckCooltime(r);
            if (name.Length == 0 || a.TeamLevel < Table.Int(cost, "value") || a.Gold < Table.Int(cost, "gold")) throw new ResultException(Results.FAILED);
            lock (Guilds(r.Server)) if (Guilds(r.Server).Any(g => g.Name == name)) throw new ResultException(Results.NICK_EXIST);
            a.Gold -= Table.Int(cost, "gold");
            GuildData made = Make(r.Server, a, name, r.Str("icon"), r.Str("intro"));
            made.Notice = r.Str("notice");
            return new JsonObject { ["user"] = new JsonObject { ["guild_no"] = made.No, ["gold"] = a.Gold } };
        }

        /// The player's guild (the master's own when asked for the master's menu).
        static GuildData Mine(Request r, bool master)
        {
            GuildData g = Find(r.Server, r.Account.GuildNo);
            if (g == null || !g.Members.Contains(r.Account.UserNo)) throw new ResultException(NOT_JOIN);
            if (master && g.Master != r.Account.UserNo) throw new ResultException(Results.FAILED);
            return g;
        }

        static JsonObject MemberJson(Account m, int now)
        {
            return new JsonObject
            {
                ["user_no"] = m.UserNo, ["nick"] = m.Nick ?? "", ["icon"] = m.Icon, ["level"] = m.TeamLevel, ["lastmodified"] = now,
                ["activity"] = Activity(m, now), ["attend"] = AttendJson(m),
                ["attends"] = new JsonArray(m.GuildMemberAttends.Select(x => (JsonNode)x).ToArray()),
            };
        }

        /// ServerDataScheme.Guild.
        public static JsonObject GuildJson(Server s, GuildData g, int now)
        {
            var members = new JsonObject();
            foreach (int no in g.Members) { Account m = s.Accounts.Find(no); if (m != null) members[no.ToString()] = MemberJson(m, now); }
            return new JsonObject
            {
                ["guild_no"] = g.No, ["guild_id"] = g.Name, ["symbol"] = g.Symbol, ["level"] = g.Level, ["point"] = g.Point,
                ["skills"] = new JsonArray(g.Skills.Select(x => (JsonNode)x).ToArray()), ["intro"] = g.Intro, ["notice"] = g.Notice,
                ["admin_nick"] = s.Accounts.Find(g.Master)?.Nick ?? "", ["approve"] = g.Approve, ["members"] = members,
            };
        }

        /// At login: guild_no -> the player's guild (ServerSelectUI.SetGuilds).
        public static JsonObject LoginJson(Server s, Account a, int now)
        {
            GuildData g = Find(s, a.GuildNo);
            return g == null ? new JsonObject() : new JsonObject { [g.No.ToString()] = GuildJson(s, g, now) };
        }

        static JsonObject Info(Request r)
        {
            return new JsonObject { ["guilds"] = GuildJson(r.Server, Mine(r, false), r.Now) };
        }

        /// The requests to join, as MyGuildInfoUI splits them ("nick:..|icon:..|user_no:..|lastmodified:..|level:..").
        static JsonArray Senders(Server s, GuildData g, int now)
        {
            var list = new JsonArray();
            foreach (int no in g.Applicants)
            {
                Account m = s.Accounts.Find(no);
                if (m != null) list.Add("nick:" + m.Nick + "|icon:" + m.Icon + "|user_no:" + m.UserNo + "|lastmodified:" + now + "|level:" + m.TeamLevel);
            }
            return list;
        }

        /// Leaving: a master hands over first while others are in; the last one out closes the guild. A day before joining again.
        static JsonObject Leave(Request r)
        {
            GuildData g = Mine(r, false);
            Account a = r.Account;
            if (g.Master == a.UserNo && g.Members.Count > 1) throw new ResultException(Results.FAILED);
            g.Members.Remove(a.UserNo);
            if (g.Members.Count == 0) lock (Guilds(r.Server)) Guilds(r.Server).Remove(g);
            a.GuildNo = 0;
            a.GuildLeave = r.Now;
            return new JsonObject { ["user"] = new JsonObject { ["guild_no"] = 0, ["guild_leave"] = a.GuildLeave } };
        }

        static Account Member(Request r, GuildData g, string field)
        {
            Account m = r.Server.Accounts.Find(r.Int(field));
            if (m == null || !g.Members.Contains(m.UserNo) || m.UserNo == r.Account.UserNo) throw new ResultException(NOT_JOIN);
            return m;
        }

        static JsonObject Delegate(Request r)
        {
            GuildData g = Mine(r, true);
            g.Master = Member(r, g, "user_no").UserNo;
            return new JsonObject { ["guilds"] = GuildJson(r.Server, g, r.Now) };
        }

        static JsonObject KickOut(Request r)
        {
            GuildData g = Mine(r, true);
            Account m = Member(r, g, "user_no");
            g.Members.Remove(m.UserNo);
            m.GuildNo = 0;
            m.GuildLeave = r.Now;
            return new JsonObject { ["guilds"] = new JsonObject { ["nick"] = m.Nick } };
        }

        /// A request accepted (approve 1: while there is room and the player is in no guild) or turned down (0).
        static JsonObject ApproveRequest(Request r)
        {
            GuildData g = Mine(r, true);
            Account m = r.Server.Accounts.Find(r.Int("user_no"));
            if (m == null || !g.Applicants.Contains(m.UserNo)) throw new ResultException(NOT_JOIN);
            g.Applicants.Remove(m.UserNo);
            if (r.Int("approve") == 1)
            {
                if (m.GuildNo > 0) throw new ResultException(ALREADY_JOIN);
                if (g.Members.Count >= MaxMembers(r.Server, g)) throw new ResultException(MEMBER_MAX);
                g.Members.Add(m.UserNo);
                m.GuildNo = g.No;
                return new JsonObject { ["guilds"] = MemberJson(m, r.Now) };
            }
            return new JsonObject();
        }

        /// The next level for the guild points the next level's row asks (Guild_Level guild_point), spent.
        static JsonObject LevelUp(Request r)
        {
            GuildData g = Mine(r, true);
            var next = r.Server.Tables["Guild_Level"].Row(g.Level + 1);
            if (next == null || g.Point < Table.Int(next, "guild_point")) throw new ResultException(Results.FAILED);
            int need = Table.Int(next, "guild_point");
            g.Point -= need;
            g.Level++;
            return new JsonObject { ["guilds"] = GuildJson(r.Server, g, r.Now) };
        }

        /// A guild skill's next level (skill: 0 exp, 1 gold, 2 items) for its Guild_Skill row's points, up to the guild's level.
        static JsonObject SkillUp(Request r)
        {
            GuildData g = Mine(r, true);
            int i = r.Int("skill");
            if (i < 0 || i >= g.Skills.Length) throw new ResultException(Results.FAILED);
            var row = r.Server.Tables["Guild_Skill"].Row(g.Skills[i] + 1);
            if (row == null || Table.Int(row, "need_level") > g.Level) throw new ResultException(Results.FAILED);
            int need = Table.Int(row, "skill_0" + (i + 1) + "_Point");
            if (g.Point < need) throw new ResultException(Results.FAILED);
            g.Point -= need;
            g.Skills[i]++;
            return new JsonObject { ["guilds"] = new JsonObject { ["skills"] = new JsonArray(g.Skills.Select(x => (JsonNode)x).ToArray()), ["point"] = g.Point } };
        }

        /// The week (Monday 00:00 UTC) of a time, and its day (0 Monday .. 6 Sunday).
        public static int WeekStart(int now) { int day = (int)(now / 86400 + 3) % 7; return now - now % 86400 - day * 86400; }

        /// The week's activity points and the rewards taken (ServerDataScheme.GuildActivePoint); a new week starts at 0.
        static JsonObject Activity(Account m, int now)
        {
            if (m.GuildActivityEnd <= now)
            {
                m.GuildActivity = 0;
                m.GuildActivityRewards.Clear();
                m.GuildActivityEnd = WeekStart(now) + 7 * 86400;
            }
            return new JsonObject
            {
                ["point"] = m.GuildActivity, ["sub"] = new JsonArray(m.GuildActivityRewards.Select(x => (JsonNode)x).ToArray()), ["e_time"] = m.GuildActivityEnd,
            };
        }

        static JsonObject AttendJson(Account m)
        {
            var o = new JsonObject();
            foreach (var w in m.GuildAttend) o[w.Key.ToString()] = new JsonArray(w.Value.Select(x => (JsonNode)x).ToArray());
            return o;
        }

        /// A reward given: gold, crystals, guild shop points and items (totals, as the client sets them).
        static JsonObject Give(Account a, int gold, int jewel, int gcoin, params (int item, int count)[] items)
        {
            a.Gold += gold;
            a.Jewel += jewel;
            a.GCoin += gcoin;
            var o = new JsonObject();
            foreach (var (item, count) in items)
            {
                if (item <= 0 || count <= 0) continue;
                int have;
                a.Items.TryGetValue(item, out have);
                a.Items[item] = have + count;
                o[item.ToString()] = new JsonObject { ["item_no"] = item, ["count"] = have + count };
            }
            return new JsonObject { ["user"] = new JsonObject { ["gold"] = a.Gold, ["jewel"] = a.Jewel, ["g_coin"] = a.GCoin }, ["items"] = o };
        }

        /// An activity reward (Guild_Power_Point reward_id) once the week's points reach its min, once a week.
        static JsonObject ActivePointGet(Request r)
        {
            Account a = r.Account;
            Mine(r, false);
            Activity(a, r.Now);
            var row = r.Server.Tables["Guild_Power_Point"].Row(r.Int("reward_id"));
            if (row == null || a.GuildActivity < Table.Int(row, "min")) throw new ResultException(Results.FAILED);
            if (a.GuildActivityRewards.Contains(r.Int("reward_id"))) throw new ResultException("ERR_FAILED_ALREADY_REWARD");
            a.GuildActivityRewards.Add(r.Int("reward_id"));
            var reply = Give(a, Table.Int(row, "gold"), Table.Int(row, "cash"), Table.Int(row, "point"),
                (Table.Int(row, "item_01"), Table.Int(row, "itemcount_01")), (Table.Int(row, "item_02"), Table.Int(row, "itemcount_02")));
            reply["guilds"] = new JsonObject { ["activity"] = Activity(a, r.Now) };
            return reply;
        }

        /// Today's check-in: once a day; the reward of the week's n-th check-in (GuildRollBook_Per day n).
        static JsonObject AttendPersonal(Request r)
        {
            Account a = r.Account;
            Mine(r, false);
            int week = WeekStart(r.Now), day = (r.Now - week) / 86400;
            int[] days;
            if (!a.GuildAttend.TryGetValue(week, out days)) a.GuildAttend[week] = days = new int[7];
            if (days[day] > 0) throw new ResultException("ERR_FAILED_ALREADY_REWARD");
            days[day] = r.Now;
            int n = days.Count(x => x > 0);
            var row = r.Server.Tables["GuildRollBook_Per"].Rows.FirstOrDefault(x => Table.Int(x, "day") == n);
            var reply = row == null ? Give(a, 0, 0, 0) : Give(a, Table.Int(row, "gold"), Table.Int(row, "cash"), 0, (Table.Int(row, "item"), Table.Int(row, "item_count")));
            reply["guilds"] = new JsonObject { ["attend"] = AttendJson(a) };
            return reply;
        }

        /// The members' check-in reward: the GuildRollBook row of the most members who checked in yesterday, once in two days.
        static JsonObject AttendMember(Request r)
        {
            Account a = r.Account;
            GuildData g = Mine(r, false);
            int yesterday = r.Now - r.Now % 86400 - 86400, week = WeekStart(yesterday), day = (yesterday - week) / 86400;
            int count = g.Members.Select(no => r.Server.Accounts.Find(no)).Count(m => m != null && m.GuildAttend.TryGetValue(week, out var d) && d[day] > 0);
            var row = r.Server.Tables["GuildRollBook"].Rows.Where(x => Table.Int(x, "attend") > 0 && Table.Int(x, "attend") <= count)
                .OrderByDescending(x => Table.Int(x, "attend")).FirstOrDefault();
            if (row == null) throw new ResultException(Results.FAILED);
            if (a.GuildMemberAttends.Any(x => x > r.Now - 86400 * 2)) throw new ResultException("ERR_FAILED_ALREADY_REWARD");
            a.GuildMemberAttends.Add(r.Now);
            var reply = Give(a, Table.Int(row, "gold"), Table.Int(row, "cash"), 0, (Table.Int(row, "item"), Table.Int(row, "item_count")));
            reply["guilds"] = new JsonObject { ["attends"] = new JsonArray(a.GuildMemberAttends.Select(x => (JsonNode)x).ToArray()) };
            return reply;
        }

        /// The guild dungeon: the player's entries today and the open areas with their stages' clears.
        static JsonObject DungeonJson(Account a, GuildData g)
        {
            var areas = new JsonObject();
            foreach (var area in g.Areas)
                areas[area.Key.ToString()] = new JsonObject
                {
                    ["stage"] = new JsonArray(area.Value.Select(s => (JsonNode)new JsonObject { ["stage_no"] = s.Key, ["count"] = s.Value }).ToArray()),
                };
            return new JsonObject { ["joins_dungeon"] = new JsonObject { ["count"] = a.GuildDungeonCount }, ["dungeons"] = areas };
        }

        /// The master opens an area (Guild_Area row) for its Open_Point, or Reopen_Point once it was open before.
        static JsonObject OpenArea(Request r)
        {
            GuildData g = Mine(r, true);
            int area = r.Int("area");
            var row = r.Server.Tables["Guild_Area"].Row(area);
            if (row == null || g.Areas.ContainsKey(area)) throw new ResultException(Results.FAILED);
            int price = Table.Int(row, g.AreasOpened.Contains(area) ? "Reopen_Point" : "Open_Point");
            if (g.Point < price) throw new ResultException(Results.FAILED);
            g.Point -= price;
            g.AreasOpened.Add(area);
            g.Areas[area] = new Dictionary<int, int> { [Table.Int(row, "Stage_ID")] = 0 };
            var reply = DungeonJson(r.Account, g);
            reply["point"] = g.Point;
            return new JsonObject { ["guilds"] = reply };
        }

        /// The week's world boss (ServerDataScheme.WorldBoss): the boss of the week (its stage), the guild's total and each
        /// member's fights, until the week's end.
        static JsonObject WorldBossInfo(Request r)
        {
            GuildData g = Mine(r, false);
            int week = WeekStart(r.Now), day = r.Now - r.Now % 86400;
            var members = new JsonObject();
            int total = 0;
            foreach (int no in g.Members)
            {
                Account m = r.Server.Accounts.Find(no);
                if (m == null) continue;
                total += ThisWeek(m, r.Now);
                members[no.ToString()] = BossMemberJson(m, r.Now);
            }
            return new JsonObject
            {
                ["gboss"] = new JsonObject
                {
                    ["score_no"] = total, ["boss_no"] = Boss(r.Now), ["appear_no"] = week / (7 * 86400), ["e_time"] = 0,   // no wait to enter
                    ["end_time"] = week + 7 * 86400, ["members"] = members, ["stage"] = new JsonObject(),
                },
            };
        }

        /// This week's guild ranking (WorldBossUI.OnResponseWorldBossGuild): "info" the guilds (as the search's text), then each
        /// guild's total of its members' points.
        static JsonObject WorldBossRank(Request r)
        {
            return GuildRanking(r, m => ThisWeek(m, r.Now), false);
        }

        /// A guild ranking: "info" the guilds (as the search's text), then each guild's total of its members' points (only the
        /// guilds that scored, where asked).
        static JsonObject GuildRanking(Request r, Func<Account, int> points, bool scoredOnly)
        {
            var o = new JsonObject();
            var info = new JsonArray();
            o["info"] = info;
            List<GuildData> list = Guilds(r.Server);
            lock (list)
                foreach (var g in list)
                {
                    int total = g.Members.Select(no => r.Server.Accounts.Find(no)).Where(m => m != null).Sum(points);
                    if (scoredOnly && total == 0) continue;
                    info.Add(SearchText(r.Server, g));
                    o[(info.Count).ToString()] = new JsonObject { ["guild_no"] = g.No.ToString(), ["score"] = total };
                }
            return new JsonObject { ["gboss"] = new JsonObject { ["guilds"] = o } };
        }
    

        /// The week's boss: its stage (Define.Value.WorldBossStartID + week % BossCount: Eden, Maman).
        public static int Boss(int now) { return 99801 + WeekStart(now) / (7 * 86400) % 2; }

        /// The member's points this week; a new week keeps the last one's total (Account.WorldBossPast).
        public static int ThisWeek(Account m, int now)
        {
            int week = WeekStart(now);
            if (m.WorldBossWeek != 0 && m.WorldBossWeek < week)
            {
                m.WorldBossPast[m.WorldBossWeek] = m.WorldBossScores.Sum();
                m.WorldBossScores.Clear();
            }
            m.WorldBossWeek = week;
            return m.WorldBossScores.Sum();
        }

        /// ServerDataScheme.WorldBossMember: the week's fights and today's (count, reward taken, the day's end).
        static JsonObject BossMemberJson(Account m, int now)
        {
            int day = now - now % 86400;
            ThisWeek(m, now);
            return new JsonObject
            {
                ["scores"] = new JsonArray(m.WorldBossScores.Select(x => (JsonNode)x).ToArray()), ["nick"] = m.Nick ?? "", ["icon"] = m.Icon, ["user_no"] = m.UserNo,
                ["daily"] = new JsonObject { ["count"] = m.WorldBossDay == day ? m.WorldBossCount : 0, ["reward"] = m.WorldBossRewardDay == day, ["e_time"] = day + 86400 },
            };
        }

        /// Last week's guild ranking, as this week's (the guilds' members' points of that week).
        static JsonObject WorldBossBefore(Request r)
        {
            Mine(r, false);
            int last = WeekStart(r.Now) - 7 * 86400;
            return GuildRanking(r, m =>
            {
                ThisWeek(m, r.Now);
                int p;
                return m.WorldBossPast.TryGetValue(last, out p) ? p : 0;
            }, true);
        }

        /// A world boss fight: today's entries (ContentsInfo 24 enter_limit) counted; the fight's uuid for its end.
        static JsonObject WorldBossBegin(Request r)
        {
            Account a = r.Account;
            Mine(r, false);
            int day = r.Now - r.Now % 86400, boss = r.Int("area");
            if (boss != Boss(r.Now)) throw new ResultException(Results.FAILED);
            if (a.WorldBossDay != day) { a.WorldBossDay = day; a.WorldBossCount = 0; }
            if (a.WorldBossCount >= Table.Int(r.Server.Tables["ContentsInfo"].Row(24), "enter_limit")) throw new ResultException(Results.FAILED);
            a.WorldBossCount++;
            string uuid = Guid.NewGuid().ToString("N");
            a.Runs[uuid] = new StageRun { Stage = boss };
            return new JsonObject
            {
                ["gboss"] = new JsonObject
                {
                    ["boss_no"] = boss, ["appear_no"] = WeekStart(r.Now) / (7 * 86400), ["e_time"] = day + 86400,
                    ["stage"] = new JsonObject { ["nick"] = a.Nick ?? "", ["user_no"] = a.UserNo, ["uuid"] = uuid, ["s_time"] = r.Now },
                },
            };
        }

        /// A fight's end: its points (the damage the score race counted) join the week's; ServerDataScheme.WorldBossEndInfo.
        static JsonObject WorldBossEnd(Request r)
        {
            Account a = r.Account;
            GuildData g = Mine(r, false);
            StageRun run;
            if (!a.Runs.TryGetValue(r.Str("uuid"), out run) || run.Stage != r.Int("area")) throw new ResultException(Results.FAILED);
            a.Runs.Remove(r.Str("uuid"));
            ThisWeek(a, r.Now);
            a.WorldBossScores.Add(Math.Max(0, r.Int("point")));
            int total = g.Members.Select(no => r.Server.Accounts.Find(no)).Where(m => m != null).Sum(m => ThisWeek(m, r.Now));
            return new JsonObject
            {
                ["gboss"] = new JsonObject
                {
                    ["score_no"] = total, ["boss_no"] = run.Stage, ["appear_no"] = WeekStart(r.Now) / (7 * 86400), ["e_time"] = r.Now - r.Now % 86400 + 86400,
                    ["info"] = BossMemberJson(a, r.Now),
                },
            };
        }

        /// The daily reward once the day's fights are used: by mail, the boss stage's gold and its first drop (StageStatus row).
        static JsonObject WorldBossReward(Request r)
        {
            Account a = r.Account;
            Mine(r, false);
            int day = r.Now - r.Now % 86400;
            int limit = Table.Int(r.Server.Tables["ContentsInfo"].Row(24), "enter_limit");
            if (a.WorldBossDay != day || a.WorldBossCount < limit) throw new ResultException(Results.FAILED);
            if (a.WorldBossRewardDay == day) throw new ResultException("ERR_FAILED_ALREADY_REWARD");
            a.WorldBossRewardDay = day;
            var row = r.Server.Tables["StageStatus"].Row(Boss(r.Now));
            var mail = new MailItem { Id = "gboss" + a.UserNo + "_" + day, Title = "World boss", Body = "The world boss's daily reward.", Time = r.Now, Gold = Table.Int(row, "gold") };
            if (Table.Int(row, "drop_item_id_1") > 0) mail.Items[Table.Int(row, "drop_item_id_1")] = Math.Max(1, Table.Int(row, "drop_item_count_1"));
            a.Mails.Add(mail);
            return new JsonObject { ["gboss"] = new JsonObject { ["boss_no"] = Boss(r.Now), ["info"] = BossMemberJson(a, r.Now) } };
        }

        /// A guild dungeon stage begun: an open area's stage, today's entries (ContentsInfo 25 enter_limit); its drops (Guild_Stage
        /// Clear_item_*) and guild points for its end.
        static JsonObject DungeonBegin(Request r)
        {
            Account a = r.Account;
            GuildData g = Mine(r, false);
            int area = r.Int("area"), stage = r.Int("stage");
            Dictionary<int, int> stages;
            if (!g.Areas.TryGetValue(area, out stages) || !stages.ContainsKey(stage)) throw new ResultException(Results.FAILED);
            if (a.GuildDungeonCount >= Table.Int(r.Server.Tables["ContentsInfo"].Row(25), "enter_limit")) throw new ResultException(Results.FAILED);
            a.GuildDungeonCount++;
            var row = r.Server.Tables["Guild_Stage"].Row(stage);
            var drops = new List<int>();
            lock (random)
                for (int i = 1; i <= 6; i++)
                    if (Table.Int(row, "Clear_item_id_" + i) > 0 && random.Next(100) < Table.Int(row, "Clear_item_perc_" + i))
                        for (int n = 0; n < Math.Max(1, Table.Int(row, "Clear_item_count_" + i)); n++) drops.Add(Table.Int(row, "Clear_item_id_" + i));
            string uuid = Guid.NewGuid().ToString("N");
            a.Runs[uuid] = new StageRun { Stage = stage, Drops = drops };
            var reply = DungeonJson(a, g);
            reply["dungeons"] = new JsonObject
            {
                [area.ToString()] = new JsonObject
                {
                    ["stage"] = new JsonArray(new JsonObject
                    {
                        ["uuid"] = uuid, ["stage_no"] = stage, ["count"] = stages[stage], ["g_point"] = Table.Int(row, "Guild_Point"),
                        ["items"] = new JsonArray(drops.Select(x => (JsonNode)x).ToArray()),
                    }),
                },
            };
            return new JsonObject { ["guilds"] = reply };
        }

        static readonly Random random = new Random();

        /// A guild dungeon stage's end: the stage's gold and shop points to the player, its guild points to the guild, its drops,
        /// and one more clear of the stage.
        static JsonObject DungeonEnd(Request r)
        {
            Account a = r.Account;
            GuildData g = Mine(r, false);
            StageRun run;
            Dictionary<int, int> stages;
            if (!a.Runs.TryGetValue(r.Str("uuid"), out run) || !g.Areas.TryGetValue(r.Int("area"), out stages) || !stages.ContainsKey(run.Stage))
                throw new ResultException(Results.FAILED);
            a.Runs.Remove(r.Str("uuid"));
            var row = r.Server.Tables["Guild_Stage"].Row(run.Stage);
            stages[run.Stage]++;
            g.Point += Table.Int(row, "Guild_Point");
            var reply = Give(a, Table.Int(row, "gold"), 0, Table.Int(row, "Shop_Point"), run.Drops.GroupBy(d => d).Select(d => (d.Key, d.Count())).ToArray());
            reply["now"] = r.Now;
            var guild = DungeonJson(a, g);
            guild["point"] = g.Point;
            reply["guilds"] = guild;
            return reply;
        }
    }
}
