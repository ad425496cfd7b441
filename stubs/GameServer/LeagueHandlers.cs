// Stand-in for the game's server: the league (League.*), the superior league (LeagueUp.*), friend battles (Friend.Attack)
// and the rankings the client downloads (GET /league-data/...) - not the game's server code.
// Each league is a ranking of players: the accounts that registered, below the computer players the server seats when a
// league starts (made from the Character table, weaker the lower they stand). A fight is decided here from the two teams'
// strength (level x (rare + grade) of each member, from the account or the computer player); a win takes the defender's rank.
// Replies hold what PvPUI, SuperiorPvPUI, PartyInfoUI (OnResponseSetPvPMatchPlayer...) and FriendInfoSlot read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Torvaria.GameServer
{
    public static class LeagueHandlers
    {
        public const string NOT_JOIN = "ERR_FAILED_LEAGUE_NOT_JOIN";
        public const string RANKER_CHANGED = "ERR_FAILED_LEAGUE_RANKER_CHANGED";
        public const int Robots = 20;          // computer players seated when a league starts
        const int LeagueId = 4, LeagueUpId = 21;   // ContentsInfo rows of the attack parties (cool_time)
        const int RankingSize = 50;              // rankers in a downloaded ranking

        /// One place in a league: an account or a computer player.
        public class Entry
        {
            public int UserNo;
            public Account Account;
            public string Nick;
            public int Level;
            public List<Guardian> Guardians = new List<Guardian>();
            public List<int> Team = new List<int>();
            public Dictionary<string, List<int>> Teams = new Dictionary<string, List<int>>();
        }

        /// A league's ranking (index 0 = rank 1) and the opponents last shown to each player.
        public class League
        {
            public readonly List<Entry> Ranks = new List<Entry>();
            public readonly Dictionary<int, int[]> Shown = new Dictionary<int, int[]>();
            public int Rank(int userNo) { return Ranks.FindIndex(e => e.UserNo == userNo) + 1; }
            public Entry Find(int userNo) { return Ranks.Find(e => e.UserNo == userNo); }
        }

        class Leagues { public League A, B; }
        static readonly ConditionalWeakTable<Server, Leagues> all = new ConditionalWeakTable<Server, Leagues>();
        static readonly Random random = new Random();
        static readonly Account noOne = new Account();

        public static void Register(Server s)
        {
            s.On("League/Information", r => Information(r, false));
            s.On("League/Register", r => Join(r, false));
            s.On("League/Team", r => Team(r, false));
            s.On("League/New", r => New(r, false));
            s.On("League/Fight", r => Fight(r, false));
            s.On("LeagueUp/Information", r => Information(r, true));
            s.On("LeagueUp/Register", r => Join(r, true));
            s.On("LeagueUp/Team", r => Team(r, true));
            s.On("LeagueUp/New", r => New(r, true));
            s.On("LeagueUp/Fight", r => Fight(r, true));
            s.On("Friend/Attack", FriendAttack);
            s.Downloads["/league-data/"] = s.Downloads["/rank-bucket/"] = path => Ranking(s, path);
        }

        /// The league (A) or superior league (B) of a server, seated with its computer players on first use.
        public static League Of(Server s, bool up)
        {
            Leagues l = all.GetValue(s, x => new Leagues());
            lock (l)
            {
                if (up ? l.B == null : l.A == null)
                {
                    var league = new League();
                    for (int rank = 1; rank <= Robots; rank++) league.Ranks.Add(Robot(s.Tables, rank, up));
                    if (up) l.B = league; else l.A = league;
                }
                return up ? l.B : l.A;
            }
        }

        /// The computer player at a rank: stronger the higher it stands (a hero, then guardians of the Character table that
        /// summons give: random 1, not the tools' test dummy).
        static Entry Robot(Tables t, int rank, bool up)
        {
            var heroes = t["Character"].Rows.Where(r => Table.Int(r, "character_type") == 0).Select(r => Table.Int(r, "id")).ToList();
            var guardians = t["Character"].Rows.Where(r => Table.Int(r, "character_type") == 1 && Table.Int(r, "random") == 1).Select(r => Table.Int(r, "id")).ToList();
            int strength = Robots - rank;           // 0 at the bottom
            var e = new Entry { UserNo = rank, Nick = "Robot" + rank, Level = 1 + strength };   // levels 1-20 (rows of LevelParameter)
            int members = Math.Min(1 + strength / 4, 1 + guardians.Count);
            string[] lines = up ? new[] { "A", "B", "C" } : new[] { "" };
            for (int li = 0; li < lines.Length; li++)
            {
                var team = new List<int> { heroes[(rank + li) % heroes.Count] };
                for (int i = 1; i < members; i++) team.Add(guardians[(rank + li + i) % guardians.Count]);
                foreach (int no in team.Where(no => e.Guardians.All(g => g.No != no)))
                    e.Guardians.Add(new Guardian { No = no, Level = e.Level, Rare = 1 + strength / 7 }.FirstSkills(t));
                if (up) e.Teams[lines[li]] = team; else e.Team = team;
            }
            return e;
        }

        static Entry Mine(League l, Account a, bool up)
        {
            if ((up ? (object)a.LeagueUpTeams : a.LeagueTeam) == null) throw new ResultException(NOT_JOIN);
            lock (l) return l.Find(a.UserNo);
        }

        /// A team's strength: level x (rare + grade) of each member.
        public static int Strength(Entry e, IEnumerable<int> team)
        {
            int sum = 0;
            foreach (int no in team)
            {
                Guardian g = Guardian(e, no);
                if (g != null) sum += g.Level * (g.Rare + g.Grade);
            }
            return sum;
        }

        static Guardian Guardian(Entry e, int no)
        {
            if (e.Account == null) return e.Guardians.Find(g => g.No == no);
            Guardian g;
            return e.Account.Guardians.TryGetValue(no, out g) ? g : null;
        }

        /// The listed guardians, checked against the account (each owned, none twice, a hero first).
        static List<int> OwnTeam(Request r, Account a, List<int> team)
        {
            if (team == null || team.Count == 0 || team.Distinct().Count() != team.Count || team.Any(no => !a.Guardians.ContainsKey(no)))
                throw new ResultException(Results.FAILED);
            if (Table.Int(r.Server.Tables["Character"].Row(team[0]), "character_type") != 0) throw new ResultException(Results.FAILED);
            return team;
        }

        static Dictionary<string, List<int>> OwnTeams(Request r, Account a, Dictionary<string, List<int>> teams)
        {
            if (teams == null || !new[] { "A", "B", "C" }.All(teams.ContainsKey)) throw new ResultException(Results.FAILED);
            var all = teams.Values.SelectMany(x => x).ToList();
            if (all.Distinct().Count() != all.Count) throw new ResultException(Results.FAILED);
            return new[] { "A", "B", "C" }.ToDictionary(k => k, k => OwnTeam(r, a, teams[k]));
        }

        static JsonObject Join(Request r, bool up)
        {
            Account a = r.Account;
            League l = Of(r.Server, up);
            lock (l)
            {
                if (up) a.LeagueUpTeams = OwnTeams(r, a, r.Json<Dictionary<string, List<int>>>("teams"));
                else a.LeagueTeam = OwnTeam(r, a, r.Json<List<int>>("guardians"));
                if (l.Find(a.UserNo) == null) l.Ranks.Add(new Entry { UserNo = a.UserNo, Account = a });
                if (up) a.LeagueUpBest = Best(a.LeagueUpBest, l.Rank(a.UserNo)); else a.LeagueBest = Best(a.LeagueBest, l.Rank(a.UserNo));
            }
            return new JsonObject { ["user"] = UserLeague(r, a) };
        }

        static int Best(int best, int rank) { return best <= 0 || rank < best ? rank : best; }

        static JsonObject Team(Request r, bool up)
        {
            Account a = r.Account;
            Mine(Of(r.Server, up), a, up);
            if (up) a.LeagueUpTeams = OwnTeams(r, a, r.Json<Dictionary<string, List<int>>>("teams"));
            else a.LeagueTeam = OwnTeam(r, a, r.Json<List<int>>("guardians"));
            return new JsonObject { ["user"] = UserLeague(r, a) };
        }

        /// The player's rank and three opponents above (high, middle, low), picked anew each time from bands of the ranking.
        static JsonObject Information(Request r, bool up)
        {
            Account a = r.Account;
            League l = Of(r.Server, up);
            Mine(l, a, up);
            lock (l)
            {
                int mine = l.Rank(a.UserNo);
                var others = l.Ranks.Where(e => e.UserNo != a.UserNo).ToList();
                var picked = new List<Entry>();
                // bands above the player: 50-70%, 70-90% and 90-100% of its rank (below the top, those just under it)
                foreach (var band in new[] { (0.5, 0.7), (0.7, 0.9), (0.9, 1.0) })
                {
                    var pool = others.Where(e => !picked.Contains(e) && l.Rank(e.UserNo) >= Math.Max(1, (int)(mine * band.Item1)) && l.Rank(e.UserNo) < Math.Max(2, (int)Math.Ceiling(mine * band.Item2))).ToList();
                    if (pool.Count == 0) pool = others.Where(e => !picked.Contains(e)).OrderBy(e => Math.Abs(l.Rank(e.UserNo) - mine)).Take(1).ToList();
                    if (pool.Count > 0) picked.Add(pool[random.Next(pool.Count)]);
                }
                picked = picked.OrderBy(e => l.Rank(e.UserNo)).ToList();
                l.Shown[a.UserNo] = picked.Select(e => e.UserNo).ToArray();

                var leagues = new JsonObject();
                string[] names = { "high", "middle", "low" };
                for (int i = 0; i < names.Length; i++)
                    leagues[names[i]] = i < picked.Count ? Place(l, picked[i]) : new JsonObject();
                JsonObject me = new JsonObject { ["user_no"] = a.UserNo, ["rank_no"] = mine };
                if (up) { me["nick"] = a.Nick ?? ""; me["level"] = a.TeamLevel; me["icon"] = a.Icon; }
                leagues[a.UserNo.ToString()] = me;
                return new JsonObject
                {
                    ["leagues"] = leagues,
                    ["guardian_set"] = GuardianSet(picked),
                    ["user_set"] = new JsonArray(picked.Select(e => (JsonNode)UserInfo(e)).ToArray()),
                    ["user"] = UserLeague(r, a),
                };
            }
        }

        static JsonObject Place(League l, Entry e)
        {
            return new JsonObject { [e.UserNo.ToString()] = new JsonObject { ["user_no"] = e.UserNo, ["rank_no"] = l.Rank(e.UserNo) } };
        }

        static List<int> TeamOf(Entry e) { return e.Account != null ? e.Account.LeagueTeam ?? new List<int>() : e.Team; }
        static Dictionary<string, List<int>> TeamsOf(Entry e) { return e.Account != null ? e.Account.LeagueUpTeams ?? new Dictionary<string, List<int>>() : e.Teams; }

        /// user_set: nick, level, icon and the league teams (league_a.slot, league_b.slot A/B/C).
        static JsonObject UserInfo(Entry e)
        {
            var teams = new JsonObject();
            foreach (var t in TeamsOf(e)) teams[t.Key] = Ints(t.Value);
            return new JsonObject
            {
                ["user_no"] = e.UserNo, ["nick"] = e.Account != null ? e.Account.Nick ?? "" : e.Nick,
                ["level"] = e.Account != null ? e.Account.TeamLevel : e.Level, ["icon"] = e.Account != null ? e.Account.Icon : "0",
                ["league_a"] = new JsonObject { ["slot"] = Ints(TeamOf(e)) }, ["league_b"] = new JsonObject { ["slot"] = teams },
            };
        }

        static JsonArray Ints(IEnumerable<int> list) { return new JsonArray(list.Select(x => (JsonNode)x).ToArray()); }

        /// guardian_set: each team member of the entries as ServerDataScheme.PvPGuardian (with its user_no).
        static JsonArray GuardianSet(IEnumerable<Entry> entries)
        {
            var set = new JsonArray();
            foreach (Entry e in entries)
                foreach (int no in TeamOf(e).Concat(TeamsOf(e).Values.SelectMany(x => x)).Distinct())
                    set.Add(PvPGuardian(e, no));
            return set;
        }

        static JsonObject PvPGuardian(Entry e, int no)
        {
            Guardian g = Guardian(e, no) ?? new Guardian { No = no };
            JsonObject j = (e.Account ?? noOne).GuardianJson(g);
            j["user_no"] = e.UserNo;
            return j;
        }

        /// user: league / leagueup { count, n_time, e_time, t_rank }, l_coin, u_coin, jewel (what SetPvPInfo and SetPayment read).
        static JsonObject UserLeague(Request r, Account a)
        {
            NewDay(a, r.Now);
            int end = a.LeagueDay + 86400;
            return new JsonObject
            {
                ["league"] = new JsonObject { ["count"] = a.LeagueCount, ["n_time"] = a.LeagueNext, ["e_time"] = end, ["t_rank"] = a.LeagueBest },
                ["leagueup"] = new JsonObject { ["count"] = a.LeagueUpCount, ["n_time"] = a.LeagueUpNext, ["e_time"] = end, ["t_rank"] = a.LeagueUpBest },
                ["l_coin"] = a.LCoin, ["u_coin"] = a.UCoin, ["jewel"] = a.Jewel,
            };
        }

        /// A new day gives the fights and the count resets back.
        public static void NewDay(Account a, int now)
        {
            int day = now - now % 86400;
            if (a.LeagueDay == day) return;
            a.LeagueDay = day;
            a.LeagueCount = a.LeagueUpCount = a.LeagueResets = a.LeagueUpResets = 0;
        }

        /// Fights a day: the VIP table's arena_max / arena2_max at the account's VIP level.
        public static int MaxFights(Tables t, Account a, bool up) { return Table.Int(t["Vip"].Row(a.VipLevel), up ? "arena2_max" : "arena_max"); }

        /// League.New / LeagueUp.New: the day's fights back and the cool time gone, for crystals (RefillCost pvpReset /
        /// spvpReset, the Nth reset's cost), at most the VIP table's arena_reset_count / arena2_reset_count times a day.
        static JsonObject New(Request r, bool up)
        {
            Account a = r.Account;
            Mine(Of(r.Server, up), a, up);
            NewDay(a, r.Now);
            int resets = up ? a.LeagueUpResets : a.LeagueResets;
            if (resets >= Table.Int(r.Server.Tables["Vip"].Row(a.VipLevel), up ? "arena2_reset_count" : "arena_reset_count"))
                throw new ResultException(Results.FAILED);
            var row = r.Server.Tables["RefillCost"].Rows.First(x => Table.Str(x, "name") == (up ? "spvpReset" : "pvpReset"));
            int cost = Table.Int(row, "cost_" + (resets + 1));
            if (a.Jewel < cost) throw new ResultException(Results.FAILED);
            a.Jewel -= cost;
            if (up) { a.LeagueUpResets++; a.LeagueUpCount = 0; a.LeagueUpNext = r.Now; }
            else { a.LeagueResets++; a.LeagueCount = 0; a.LeagueNext = r.Now; }
            return new JsonObject { ["user"] = UserLeague(r, a) };
        }

        /// A challenge: the opponent must be one shown and still at the rank the client saw; the player must have fights
        /// left, its cool time over, and the league open (not in the hour after midnight). League: one fight of the attack
        /// team against the defence team. LeagueUp: three rounds, team A/B/C against the defender's A/B/C; two wins win.
        static JsonObject Fight(Request r, bool up)
        {
            Account a = r.Account;
            League l = Of(r.Server, up);
            Entry me = Mine(l, a, up);
            NewDay(a, r.Now);
            if (DateTimeOffset.FromUnixTimeSeconds(r.Now).ToLocalTime().Hour == 0) throw new ResultException(Results.FAILED);
            if ((up ? a.LeagueUpCount : a.LeagueCount) >= MaxFights(r.Server.Tables, a, up)) throw new ResultException(Results.FAILED);
            if ((up ? a.LeagueUpNext : a.LeagueNext) > r.Now) throw new ResultException(Results.FAILED);
            int target = r.Int("user_no");
            lock (l)
            {
                int[] shown;
                Entry them = l.Find(target);
                if (them == null || !l.Shown.TryGetValue(a.UserNo, out shown) || !shown.Contains(target)) throw new ResultException(Results.FAILED);
                if (l.Rank(target) != r.Int("rank")) throw new ResultException(RANKER_CHANGED);

                bool won;
                var scores = new JsonArray();
                if (up)
                {
                    var teams = OwnTeams(r, a, r.Json<Dictionary<string, List<int>>>("teams"));
                    int wins = 0;
                    foreach (string line in new[] { "A", "B", "C" })
                    {
                        List<int> theirs;
                        TeamsOf(them).TryGetValue(line, out theirs);
                        bool w = Strength(me, teams[line]) >= Strength(them, theirs ?? new List<int>());
                        if (w) wins++;
                        scores.Add(w ? a.UserNo : target);
                    }
                    won = wins >= 2;
                    a.LeagueUpCount++;
                }
                else
                {
                    won = Strength(me, OwnTeam(r, a, r.Json<List<int>>("guardians"))) >= Strength(them, TeamOf(them));
                    a.LeagueCount++;
                }
                int cool = Table.Int(r.Server.Tables["ContentsInfo"].Row(up ? LeagueUpId : LeagueId), "cool_time");
                if (up) a.LeagueUpNext = r.Now + cool; else a.LeagueNext = r.Now + cool;

                int myRank = l.Rank(a.UserNo), theirRank = l.Rank(target);
                if (won && theirRank < myRank)
                {
                    l.Ranks[theirRank - 1] = me;
                    l.Ranks[myRank - 1] = them;
                }
                int now = l.Rank(a.UserNo);
                if (up) a.LeagueUpBest = Best(a.LeagueUpBest, now); else a.LeagueBest = Best(a.LeagueBest, now);
                l.Shown.Remove(a.UserNo);

                JsonObject user = UserLeague(r, a);
                user["quest"] = a.QuestJson();
                user["daily"] = a.DailyJson();
                var leagues = new JsonObject { ["attacker"] = new JsonObject { ["user_no"] = a.UserNo, ["rank_no"] = now } };
                if (up) leagues["scores"] = scores;
                return new JsonObject { ["leagues"] = leagues, ["user"] = user };
            }
        }

        /// Friend.Attack: a friend's league defence team (the friend must have registered in the league).
        static JsonObject FriendAttack(Request r)
        {
            Account friend = r.Server.Accounts.Find(r.Int("friend_no"));
            if (friend == null || !r.Account.Friends.Contains(friend.UserNo)) throw new ResultException(Results.NOT_FOUND_USER);
            if (friend.LeagueTeam == null) throw new ResultException(NOT_JOIN);
            var e = new Entry { UserNo = friend.UserNo, Account = friend };
            return new JsonObject { ["guardian_set"] = new JsonArray(friend.LeagueTeam.Select(no => (JsonNode)PvPGuardian(e, no)).ToArray()) };
        }

        /// GET /league-data/league/<server name><gid>/league_a_rank_set-<yyyyMMdd>.json (/rank-bucket/.../league_b_... for the superior
        /// league): the ranking's top as PvPRanking / SuperiorPvPRanking by rank.
        static string Ranking(Server s, string path)
        {
            bool up;
            if (path.Contains("/league_a_rank_set-")) up = false;
            else if (path.Contains("/league_b_rank_set-")) up = true;
            else return null;
            League l = Of(s, up);
            var o = new JsonObject();
            lock (l)
                foreach (Entry e in l.Ranks.Take(RankingSize))
                {
                    var slot = new JsonObject();
                    foreach (var t in TeamsOf(e)) slot[t.Key] = Ints(t.Value);
                    o[l.Rank(e.UserNo).ToString()] = new JsonObject
                    {
                        ["guardians"] = GuardianSet(new[] { e }), ["slot"] = up ? slot : Ints(TeamOf(e)),
                        ["nick"] = e.Account != null ? e.Account.Nick ?? "" : e.Nick, ["icon"] = e.Account != null ? e.Account.Icon : "0",
                        ["level"] = e.Account != null ? e.Account.TeamLevel : e.Level, ["rank_no"] = l.Rank(e.UserNo),
                    };
                }
            return o.ToJsonString();
        }
    }
}
