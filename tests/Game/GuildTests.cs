/*
 * Exercises the guild features end to end. Most facts start a server, seed accounts and guilds
 * straight into its collections, then check results in one of two ways: they run a scripted lobby
 * session through Play.InLobby and search the rendered screen text, or they call single endpoints
 * through Ask and compare result codes. Others and MyGuild build the shared guilds and members,
 * and GuildErrors trims the run's exception log down to guild-related entries. Screen regexes
 * depend on the rendering's newline and indentation layout. Every fact that starts a server stops
 * it in a finally block, so a failed assertion still shuts it down.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Torvaria.GameServer;
using Xunit;

namespace Tests.Game
{
    // The guild's jobs through the start program (player/guild-*.txt after player/login.txt), then the rules the
    // server stand-in keeps for them.
    public class GuildTests
    {
        /// Other players and their guilds: Lions (anyone joins, master Brave), Owls (the master approves, master Calm),
        /// Giants (full: 30 members).
        static (GuildData lions, GuildData owls, GuildData giants) Others(Server _server)
        {
            // Local factory for the other players: each account is created against the server's
            // tables at the server's current time, then given the nickname and team level the
            // guild rules check.
            Account P(string _id, string _nick, int _level)
            {
                var p = _server.Accounts.Create(_id, "x", _server.Tables, _server.Now);
                p.Nick = _nick;
                p.TeamLevel = _level;
                return p;
            }
            // Lions passes no trailing argument and Owls and Mine pass 1, which is what lets Owls
            // ask for the master's approval while Lions lets anyone in.
            var lions = GuildHandlers.Make(_server, P("other01", "Brave", 20), "Lions", "GuildMark_02", "Brave lions");
            var owls = GuildHandlers.Make(_server, P("other02", "Calm", 15), "Owls", "GuildMark_03", "Quiet owls", 1);
            var giants = GuildHandlers.Make(_server, P("other03", "Dune", 12), "Giants", "GuildMark_04", "No room");
            // Adds 29 members by hand, writing both sides of the link (the guild's member list and
            // the account's GuildNo). Together with the master that Make records, this gives the
            // 30 that the find fact expects in the count and on the 30/30 label.
            for (int i = 0; i < 29; i++)
            {
                var m = P("giant" + i, "Giant" + i, 5);
                giants.Members.Add(m.UserNo);
                m.GuildNo = giants.No;
            }
            return (lions, owls, giants);
        }

        /// The run's exceptions that come from the guild's code.
        static string[] GuildErrors()
        {
            // Splits the log on each "[Exception]" marker and drops the text before the first one.
            // Each block keeps its first line plus the stack frames that follow it, up to the
            // first line that is not a frame. Only blocks mentioning Guild are returned. For
            // example, "x[Exception] Boom\n   at Guild.Join()\nnext" gives "Boom\n   at
            // Guild.Join()".
            return Play.Errors.Split("[Exception]").Skip(1)
                .Select(e => string.Join("\n", e.Split('\n').TakeWhile((l, i) => i == 0 || l.StartsWith("   at "))))
                .Where(e => e.Contains("Guild")).ToArray();
        }

        /// <summary>
        /// Runs the find script: browse the list, open the full guild and Owls, apply to Owls, join
        /// Lions, then view the new guild. The fact checks both the screen and the resulting guild
        /// state.
        /// </summary>
        [Fact]
        public void FindBrowsesDetailsAppliesAndJoins()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                // Level 10 is set because that is the team level the join rule checks. The
                // refusals fact shows that level 9 fails.
                a.TeamLevel = 10;                                   // CostTotal guild_join
                var (lions, owls, giants) = Others(server);
                string screen = Play.InLobby(server, Play.Script("guild-find"));
                // The joined error text is the assertion's message, so a failure prints the guild
                // exceptions themselves.
                Assert.True(GuildErrors().Length == 0, string.Join("\n", GuildErrors()));
                Assert.Contains("mName label=\"Lions\"", screen);
                Assert.Contains("mMasterName label=\"길드장 : Calm\"", screen);
                Assert.Contains("mMemberCount label=\"길드원:30/30\"", screen);
                Assert.Contains("label label=\"최대 길드원 수\"", screen);         // the full guild refused
                Assert.Contains("mGuildDesc label=\"Quiet owls\"", screen);        // Owls' details, then its effects
                Assert.Contains("mGuildDesc label=\"적용 중인 효과가 없습니다.\"", screen);
                // Owls only records the player as an applicant, while Lions takes the player in as
                // a member. So the same session leaves one pending request and one membership.
                Assert.Contains(a.UserNo, owls.Applicants);
                Assert.Equal(lions.No, a.GuildNo);
                Assert.Contains("mName label=\"길드이름: Lions\"", screen);         // my guild: Lions, with its two members
                Assert.Contains("mName label=\"Newbie\"", screen);
                // Still 30: the refused join left the full guild's member list untouched.
                Assert.Equal(30, giants.Members.Count);
            }
            finally { server.Stop(); }
        }

        /// A request to the server stand-in in-process, from the account.
        static string Ask(Server _server, Account _a, string _path, params (string k, object v)[] _form)
        {
            // Builds the request directly instead of going through a client session. The path gets
            // a leading slash, the clock comes from the server, and the session carries only the
            // account.
            var req = new Request { Server = _server, Path = "/" + _path, Now = _server.Now, Session = new Session { Account = _a } };
            // Every form value is sent as its ToString text, so numbers such as a guild number
            // arrive as decimal strings.
            foreach (var (k, v) in _form) req.Form[k] = v.ToString();
            // Returns only the result code. Callers that need other parts of the reply, such as a
            // world boss uuid, build the Request themselves.
            return (string)_server.Answer(req)["result"];
        }

        /// <summary>
        /// Runs the create script: an empty name is refused, a mark is picked from the table's six,
        /// the guild is confirmed, and then its screen is shown.
        /// </summary>
        [Fact]
        public void CreateChecksTheNameAndTakesTheGold()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 10;
                // 150,000 gold covers the 100,000 creation price. The fact expects 50,000 to be
                // left afterwards.
                a.Gold = 150000;
                // Others is called so the existing guild names are in place while the script is
                // creating its own guild.
                Others(server);
                string screen = Play.InLobby(server, Play.Script("guild-create"));
                Assert.True(GuildErrors().Length == 0, string.Join("\n", GuildErrors()));
                Assert.Contains("mIcon sprite=GuildMark_05", screen);                     // the six marks of the table
                Assert.Contains("label label=\"길드 이름을 입력하세요.\"", screen);       // the empty name refused
                Assert.Contains("label label=\"길드를 만드시겠습니까?\"", screen);
                GuildData made = GuildHandlers.Find(server, a.GuildNo);
                Assert.Equal("Falcons", made.Name);
                Assert.Equal(a.UserNo, made.Master);
                // The trailing newline anchors the sprite name, so a mark whose name only starts
                // with the picked one cannot match.
                Assert.Contains("mGuildIcon sprite=" + made.Symbol + "\n", screen);      // the mark picked
                Assert.Equal(50000, a.Gold);
                Assert.Contains("gold label=\"50,000\"", screen);
                Assert.Contains("mMaster label=\"길드장: Newbie\"", screen);
                Assert.Contains("mGuildDesc label=\"Swift and keen\"", screen);
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Checks each refusal of Create and Join by calling the endpoints directly, in an order
        /// where each step sets up the state the next one needs.
        /// </summary>
        [Fact]
        public void CreateAndJoinRefusals()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.Nick = "Newbie";
                a.TeamLevel = 10;
                a.Gold = 99999;
                var (lions, owls, giants) = Others(server);
                // 99,999 gold is one short of the 100,000 price. The next call raises gold to
                // 100,000 and drops the level instead, so each refusal has a single cause.
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/Create", ("name", "Hawks"), ("icon", "GuildMark_01")));      // short of gold
                a.Gold = 100000;
                a.TeamLevel = 9;
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/Create", ("name", "Hawks"), ("icon", "GuildMark_01")));      // team level
                a.TeamLevel = 10;
                // The name of an existing guild gets its own code, distinct from the plain
                // failure.
                Assert.Equal("ERR_FAILED_NICK_EXIST", Ask(server, a, "Guild/Create", ("name", "Lions"), ("icon", "GuildMark_01")));
                Assert.Equal("ERR_FAILED_GUILD_MEMBER_MAX", Ask(server, a, "Guild/Join", ("guild_no", giants.No)));
                // Owls requires approval, so a direct join returns the plain failure code.
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/Join", ("guild_no", owls.No)));                              // asks approval
                // The failed creations did not charge anything.
                Assert.Equal(100000, a.Gold);
                Assert.Equal("ERR_SUCCEED", Ask(server, a, "Guild/Join", ("guild_no", lions.No)));
                // Once the player is a member, creating a guild is refused with its own code,
                // before any gold check.
                Assert.Equal("ERR_FAILED_GUILD_ALREADY_JOIN", Ask(server, a, "Guild/Create", ("name", "Hawks"), ("icon", "GuildMark_01")));
                Assert.Equal("ERR_SUCCEED", Ask(server, a, "Guild/Leave", ("guild_no", lions.No)));
                // Leaving starts a wait before joining again, even for the guild just left.
                Assert.Equal("ERR_FAILED_GUILD_WAIT_COOLTIME", Ask(server, a, "Guild/Join", ("guild_no", lions.No)));         // a day to wait
                // Moving the clock one day (86,400 seconds) on clears the wait. The successful
                // create then takes the full 100,000 and leaves 0.
                server.ClockOffset = 86400;
                Assert.Equal("ERR_SUCCEED", Ask(server, a, "Guild/Create", ("name", "Hawks"), ("icon", "GuildMark_01")));
                Assert.Equal(0, a.Gold);
            }
            finally { server.Stop(); }
        }

        /// The player (newbie01) the master of Mine (level 1, 1500 points, the master approves) with Echo a member and
        /// Fern and Gale asking to join.
        static GuildData MyGuild(Server _server, Account _a)
        {
            // Level 10 is set so the player can master a guild, matching the creation minimum
            // checked in the refusals fact.
            _a.TeamLevel = 10;
            var g = GuildHandlers.Make(_server, _a, "Mine", "GuildMark_01", "My own", 1);
            // 1500 points: enough for skill levels at 500 each, but short of the 4000 that guild
            // level 2 costs.
            g.Point = 1500;
            foreach (var (id, nick, level) in new[] { ("other04", "Echo", 11), ("other05", "Fern", 13), ("other06", "Gale", 14) })
            {
                var p = _server.Accounts.Create(id, "x", _server.Tables, _server.Now);
                p.Nick = nick;
                p.TeamLevel = level;
                // Echo becomes a full member, with both the guild list and GuildNo written. Fern
                // and Gale only go on the applicant list, so their GuildNo stays 0.
                if (nick == "Echo") { g.Members.Add(p.UserNo); p.GuildNo = g.No; }
                else g.Applicants.Add(p.UserNo);
            }
            return g;
        }

        /// <summary>
        /// Runs the my-guild script as master: the member list with the master first, the requests
        /// tab, and the leave button, which for a master with members opens the hand-over list.
        /// </summary>
        [Fact]
        public void MyGuildShowsItsMembersAndRequestsAndAMasterHandsOverBeforeLeaving()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                var g = MyGuild(server, a);
                string screen = Play.InLobby(server, Play.Script("guild-my"));
                Assert.True(GuildErrors().Length == 0, string.Join("\n", GuildErrors()));
                Assert.Contains("mName label=\"길드이름: Mine\"", screen);
                Assert.Contains("mPoint label=\"1500\"", screen);
                // 2/30 counts the master and Echo. The two applicants are not counted.
                Assert.Contains("mMemberCount label=\"2/30\"", screen);
                // The first cell must be the master Newbie with the Leon hero icon. [^m]* skips to
                // the level line without passing into another field, then one more line is skipped
                // before the position label.
                Assert.Matches("m_CellPrefab_0\n    mIcon sprite=Icon_Hero_Leon\n    mName label=\"Newbie\"[^m]*mLevel[^\n]*\n[^\n]*\n    mPosition label=\"길드장\"", screen);
                Assert.Contains("mName label=\"Fern\"", screen);                   // the requests' tab
                Assert.Contains("mName label=\"Gale\"", screen);
                Assert.Contains("mBtnLists2", screen);                             // the hand-over list instead of leaving
                Assert.Equal(g.No, a.GuildNo);
                Assert.Equal(2, g.Members.Count);
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Runs the master's menu script in order: level up, edit notice and intro, switch to free
        /// joining, accept Fern then kick her, turn Gale down, hand over to Echo, leave, and then
        /// try to join again.
        /// </summary>
        [Fact]
        public void TheMastersMenu()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                var g = MyGuild(server, a);
                // 4500 points: level 2 costs 4000, which leaves 500. That is short of the 9000
                // level 3 asks, so the second level-up is refused.
                g.Point = 4500;
                var echo = server.Accounts.Find("other04");
                var fern = server.Accounts.Find("other05");
                var gale = server.Accounts.Find("other06");
                string screen = Play.InLobby(server, Play.Script("guild-master"));
                Assert.True(GuildErrors().Length == 0, string.Join("\n", GuildErrors()));
                Assert.Contains("mGuildNextPoint label=\"4000\"", screen);               // level 2 for 4000 points
                Assert.Contains("mGuildLevel label=\"길드레벨: 2\"", screen);
                Assert.Contains("mGuildPoint label=\"길드포인트: 500\"", screen);
                Assert.Contains("label label=\"길드 포인트가 부족합니다.\"", screen);     // level 3 asks 9000
                Assert.Equal((2, 500), (g.Level, g.Point));
                Assert.Contains("mNotice label=\"공지: Raid at nine\"", screen);
                Assert.Contains("mGuildDesc label=\"Wise owls welcome\"", screen);
                // The guild stores the notice and intro in the client's URL-escaped form, so they
                // are decoded before comparing.
                Assert.Equal(("Raid at nine", "Wise owls welcome"), (System.Net.WebUtility.UrlDecode(g.Notice), System.Net.WebUtility.UrlDecode(g.Intro)));   // kept as the client escapes them
                Assert.Contains("mLabel label=\"자유 가입 On\"", screen);
                Assert.Equal(0, g.Approve);
                Assert.Contains("mName label=\"Fern\"", screen);                        // accepted, then kicked out
                // Both end outside the guild: Fern was accepted and then kicked out, and Gale was
                // never admitted.
                Assert.Equal((0, 0), (fern.GuildNo, gale.GuildNo));
                Assert.Empty(g.Applicants);                                              // Gale turned down
                Assert.Contains("mMaster label=\"길드장: Echo\"", screen);               // handed over, then left
                Assert.Equal(echo.UserNo, g.Master);
                // After the hand-over and the player's leave, Echo is the only member left and is
                // also the master.
                Assert.Equal(new[] { echo.UserNo }, g.Members.ToArray());
                Assert.Equal(0, a.GuildNo);
                Assert.Contains("label label=\"길드에 가입할 수 없습니다.\"", screen);    // a day before joining again
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Runs the skill script: two skills each learn one level at 500 points, and a second level
        /// of a skill is refused while the guild is at level 1.
        /// </summary>
        [Fact]
        public void GuildSkillsAreLearntWithPointsUpToTheGuildsLevel()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                var g = MyGuild(server, a);
                string screen = Play.InLobby(server, Play.Script("guild-skill"));
                Assert.True(GuildErrors().Length == 0, string.Join("\n", GuildErrors()));
                Assert.Contains("mSkillDesc label=\"길드포인트 500 ", screen);              // the next level's price
                Assert.Contains("mNextValue label=\"1%\"", screen);
                Assert.Contains("mDesc label=\"경험치 획득 \\n1% 대상 강화\"", screen);
                Assert.Contains("mDesc label=\"골드 획득 \\n2% 대상 강화\"", screen);
                Assert.Contains("label label=\"길드 스킬 사용에 실패했습니다.\"", screen);  // level 2 waits for guild level 2
                Assert.Contains("mPoint label=\"500\"", screen);
                Assert.Equal(new[] { 1, 1, 0, 0 }, g.Skills);
                // 1500 - 500 - 500 = 500: the two learnt levels cost 500 each, and the refused
                // attempt cost nothing.
                Assert.Equal(500, g.Point);
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Direct calls for the master-only actions, checking who may act and what each action
        /// costs.
        /// </summary>
        [Fact]
        public void TheMastersMenuRefusals()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.Nick = "Newbie";
                var g = MyGuild(server, a);
                var echo = server.Accounts.Find("other04");
                // Guild level 2 costs 4000 points and Mine has 1500.
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/Admin/Level", ("guild_no", g.No)));              // 1500 of 4000
                Assert.Equal("ERR_FAILED", Ask(server, echo, "Guild/Admin/Skill", ("guild_no", g.No), ("skill", 0)));  // not the master
                // Only this one succeeds, so Skills ends with a single level at index 2.
                Assert.Equal("ERR_SUCCEED", Ask(server, a, "Guild/Admin/Skill", ("guild_no", g.No), ("skill", 2)));
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/Admin/Skill", ("guild_no", g.No), ("skill", 2)));    // guild level 1
                // Raising the level passes the level check, and 999 points is one short of the
                // 1000 that the second skill level costs.
                g.Level = 2;
                g.Point = 999;
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/Admin/Skill", ("guild_no", g.No), ("skill", 2)));    // 1000 points
                Assert.Equal(new[] { 0, 0, 1, 0 }, g.Skills);
                // A master with members cannot leave. Echo must be kicked or given the guild
                // first.
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/Leave", ("guild_no", g.No)));                         // a master with members
                // A plain member cannot kick out the master.
                Assert.Equal("ERR_FAILED", Ask(server, echo, "Guild/Admin/KickOut", ("guild_no", g.No), ("user_no", a.UserNo)));
                Assert.Equal("ERR_SUCCEED", Ask(server, a, "Guild/Admin/KickOut", ("guild_no", g.No), ("user_no", echo.UserNo)));
                // Echo is no longer a member after the kick, so a hand-over to Echo is refused as
                // not joined.
                Assert.Equal("ERR_FAILED_GUILD_NOT_JOIN", Ask(server, a, "Guild/Admin/Delegate", ("guild_no", g.No), ("user_no", echo.UserNo)));
                // A master alone can leave, and the guild is then deleted: Find returns null.
                Assert.Equal("ERR_SUCCEED", Ask(server, a, "Guild/Leave", ("guild_no", g.No)));                        // the last one out
                Assert.Null(GuildHandlers.Find(server, g.No));
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Runs the check-in and activity script: the activity reward, the player's own check-in, a
        /// repeated check-in, and the reward for members who checked in.
        /// </summary>
        [Fact]
        public void ActivityRewardsAndCheckIns()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.Gold = 150000;
                var g = MyGuild(server, a);
                // 350 activity points pass the 100 step but not the 600 one. The end time is the
                // end of this week, so the points count as current.
                a.GuildActivity = 350;
                a.GuildActivityEnd = GuildHandlers.WeekStart(server.Now) + 7 * 86400;
                // yesterday is the start of today's 86,400-second day minus one day, so it falls
                // on a day boundary. With Now 200,000, for example: 200,000 - 26,800 - 86,400 =
                // 86,400.
                int yesterday = server.Now - server.Now % 86400 - 86400, week = GuildHandlers.WeekStart(yesterday);
                for (int i = 0; i < 5; i++)                                     // five members checked in yesterday
                {
                    var m = server.Accounts.Create("att" + i, "x", server.Tables, server.Now);
                    m.Nick = "Att" + i;
                    g.Members.Add(m.UserNo);
                    m.GuildNo = g.No;
                    m.GuildAttend[week] = new int[7];
                    // (yesterday - week) / 86400 is yesterday's slot, 0 to 6, in that week's
                    // array. The value yesterday + 100 is a time inside that day.
                    m.GuildAttend[week][(yesterday - week) / 86400] = yesterday + 100;
                }
                string screen = Play.InLobby(server, Play.Script("guild-attend"));
                Assert.True(GuildErrors().Length == 0, string.Join("\n", GuildErrors()));
                Assert.Contains("mPoint label=\"350/100\"", screen);
                Assert.Contains("mPoint label=\"350/600\"", screen);
                // Only reward 1, the 100-point step, is taken. The 600 step stays out of reach at
                // 350.
                Assert.Equal(new[] { 1 }, a.GuildActivityRewards.ToArray());            // the 100 reward: 5000 gold, 2 items, 20 shop points
                Assert.Equal((3, 20), (a.Items[7400001], a.GCoin));                      // and one more for the first check-in
                // 150,000 + 5,000 from the activity reward = 155,000 before the check-in.
                Assert.Contains("gold label=\"155,000\"", screen);
                Assert.Matches("mPersonalSlots6\n(    .*\n)*    mAnotherCount label=\"7,000\"\n(    .*\n)*    mDay label=\"7\"", screen);  // the seventh day's check-in
                Assert.Contains("mDay label=\"20\"", screen);                           // the members' rewards: 5, 10, 20
                Assert.Contains("label label=\"이미 출석했습니다.\"", screen);            // a second check-in today
                Assert.Matches("\nmPersonalSlots0\n(  .*\n)*  mCheck\n(  .*\n)*  mDay label=\"1\"", screen);             // checked in
                // 155,000 + 1,000 for the day + 2,000 for five members checked in = 158,000.
                Assert.Contains("gold label=\"158,000\"", screen);                      // 1000 for the day, 2000 for five members
                Assert.Equal(158000, a.Gold);
                Assert.Single(a.GuildMemberAttends);
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Runs the guild shop and chat script: one purchase, one refused purchase, and a message
        /// exchange on the guild channel.
        /// </summary>
        [Fact]
        public void GuildShopAndGuildChatFromTheGuildScreen()
        {
            var server = Play.StartServer();
            // a member answers the player's message on the guild's channel
            server.Log = s =>
            {
                if (!s.Contains(" guildBroadcast ")) return;
                var me = server.Chat.Clients.First(c => s.Contains(c.Sid));
                server.Chat.Emit(me, "guildreceive", new System.Text.Json.Nodes.JsonObject { ["data"] = "count me in", ["nick"] = "Echo" }).Wait();
            };
            try
            {
                var a = Play.Account(server);
                MyGuild(server, a);
                a.GCoin = 100;
                string screen = Play.InLobby(server, Play.Script("guild-shop-chat"));
                Assert.True(GuildErrors().Length == 0, string.Join("\n", GuildErrors()));
                // Lines starting with "! " would be failures in the screen text, and none may
                // appear.
                Assert.DoesNotContain("\n! ", screen);
                Assert.Contains("mPoint label=\"30\"", screen);                          // the third good's price
                // 100 - 30 = 70 shop points after buying the third good.
                Assert.Equal(70, a.GCoin);
                // The bought slot's count drops to 0, which is the sold-out state.
                Assert.Equal(0, a.Shops["g_shop"].Slots[3].count);                          // bought: sold out
                Assert.Contains("mMyShopPoint label=\"70\"", screen);
                Assert.Contains("label label=\"길드 상점 포인트가 부족합니다.\"", screen);   // the first one dearer than the rest
                Assert.Contains("mChannelDesc label=\"길드 채팅\"", screen);
                Assert.Contains("mMsg label=\"Newbie: raid tonight?\"", screen);
                Assert.Contains("mMsg label=\"Echo: count me in\"", screen);
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Runs the dungeon script: the area list, a refused third area, opening and entering the
        /// first area, fighting its stage, and the rewards.
        /// </summary>
        [Fact]
        public void DungeonAreaOpenedEnteredFoughtAndEnded()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                var g = MyGuild(server, a);
                a.TeamLevel = 30;                                                    // ContentsInfo 25: the guild dungeon opens at 20
                foreach (var unit in a.Guardians.Values) unit.Level = 30;            // a team hero who lives until the waves end (at level 1 the archers killed him in 1 run of 12; all alike: the list sorts by level)
                // 250 points pays the first area's opening but not the third area's 300.
                g.Point = 250;
                int gold = a.Gold;
                string screen = Play.InLobby(server, Play.Script("guild-dungeon"));
                // Unlike the guild-only screens, this fact fails on any exception from the run.
                Assert.True(Play.Errors.IndexOf("[Exception]") < 0, Play.Errors);
                Assert.DoesNotContain("\n! ", screen);
                Assert.Contains("mName label=\"바위 전초기지\"", screen);               // the three areas (Guild_Area)
                Assert.Contains("mName label=\"용의 첨탑\"", screen);
                Assert.Contains("mNeedPointAmount label=\"300\"", screen);
                Assert.Contains("label label=\"길드 포인트가 부족합니다.\"", screen);    // the third area's 300 of 250
                Assert.Contains("mStageName label=\"길드 요새 1\"", screen);
                Assert.Contains("mEnterCount label=\"0/3\"", screen);
                Assert.Contains("label label=\"영웅이 없습니다.\"", screen);             // a team without its hero
                Assert.Contains("Mob_OrcArcher(Clone)", screen);                          // Table_021_040's first wave
                // The count records one entry, and Areas[1][50001] records one clear of that stage
                // in area 1.
                Assert.Equal(1, a.GuildDungeonCount);
                Assert.Equal(1, g.Areas[1][50001]);                                       // the stage cleared once
                Assert.Contains("mGold label=\"2,000\"", screen);                       // Guild_Stage 50001: gold, guild and shop points
                Assert.Contains("mGuildPoint label=\"10\"", screen);
                Assert.Contains("mGuildShopPoint label=\"20\"", screen);
                Assert.Equal((gold + 2000, 20), (a.Gold, a.GCoin));
                // 250 - 100 to open area 1, + 10 guild points from the stage = 160.
                Assert.Equal(160, g.Point);                                               // 250 - 100 + 10
                Assert.Contains("mPoint label=\"160\"", screen);
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Runs the script that opens areas two and three, lists area two's stages, and fights
        /// stages 50002 and 50003.
        /// </summary>
        [Fact]
        public void DungeonAreasTwoAndThreeListTheirStagesWhichAreFought()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                var g = MyGuild(server, a);
                a.StageStars[1] = 3;                                                 // past the Lobby's opening story
                a.TeamLevel = 30;                                                    // ContentsInfo 25: the guild dungeon opens at 20
                // Only hero 101 is raised, to level 60, so both fights are won.
                a.Guardians[101].Level = 60;                                         // a hero who wins both fights
                g.Point = 550;
                int gold = a.Gold;
                // Carriage returns are stripped so the regexes built on "\n" match whatever line
                // endings the screen has.
                string screen = Play.InLobby(server, Play.Script("guild-areas")).Replace("\r", "");
                Assert.True(Play.Errors.IndexOf("[Exception]") < 0, Play.Errors);
                Assert.DoesNotContain("\n! ", screen);
                Assert.Matches("m_CellPrefab_1\n    mName label=\"얼어붙은 요새\"\n(    .*\n)*?    mPlayBtn\n", screen);     // opened: its play button
                Assert.Matches("m_CellPrefab_2\n    mName label=\"용의 첨탑\"\n(    .*\n)*?    mPlayBtn\n", screen);
                Assert.Contains("label label=\"길드 포인트가 부족합니다.\"", screen);    // the first area's 100 of the 50 the opens' replies left: the client's own refusal
                // the second area's list: its world's areas' stages, each as its area is (the first not open)
                Assert.Contains("mStageNum label=\"1 - 1\"\n    mLockObj", screen);
                Assert.Contains("mName label=\"길드 요새 2\"\n    mStageNum label=\"2 - 2\"\n    mBtnObj", screen);
                Assert.Contains("mName label=\"길드 요새 3\"\n    mStageNum label=\"3 - 3\"\n    mBtnObj", screen);
                Assert.Contains("label label=\"이전 스테이지를 먼저 클리어하세요.\"", screen);   // the first area's stage: locked
                // Each fight screen begins with a stage name label. Three pieces therefore mean
                // exactly two fights, in pieces 1 and 2.
                string[] fights = screen.Split("mStageName label=");
                Assert.Equal(3, fights.Length);
                Assert.StartsWith("\"길드 요새 2\"", fights[1]);
                Assert.Contains("label label=\"영웅이 없습니다.\"", fights[1]);                   // the dungeon's team without a hero
                // Counts Goblin mobs placed directly under spawn points named sp and a digit.
                // There must be four.
                Assert.Equal(4, Regex.Matches(fights[1], "\n    sp\\d\n      Mob_Goblin").Count);   // Level_Guild_02: Table_021_040's first wave
                Assert.Contains("Level_Guild_02(Clone)", fights[1]);
                Assert.Contains("mGold label=\"4,000\"", fights[1]);                             // Guild_Stage 50002's rewards
                Assert.Contains("mGuildPoint label=\"20\"", fights[1]);
                Assert.StartsWith("\"길드 요새 3\"", fights[2]);
                Assert.Contains("Level_Guild_03(Clone)", fights[2]);
                Assert.Matches("allyHPs0 sprite=-( fill=0\\.9\\d)?\n", fights[2]);              // a fresh party: the hero's HP full (taken before the first wave can reach him)
                Assert.Contains("mGold label=\"6,000\"", fights[2]);
                Assert.Contains("mGuildPoint label=\"30\"", fights[2]);
                Assert.Equal(1, g.Areas[2][50002]);
                Assert.Equal(1, g.Areas[3][50003]);
                // 550 - 200 - 300 to open areas two and three, + 20 + 30 from their stages = 100.
                Assert.Equal(550 - 200 - 300 + 20 + 30, g.Point);
                Assert.Contains("mPoint label=\"100\"", screen);
                Assert.Equal(gold + 4000 + 6000, a.Gold);
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Runs the world boss script in Eden's week: last week's ranking, one fight, the score
        /// being sent, the daily mail reward, and a refused second fight.
        /// </summary>
        [Fact]
        public void WorldBossFightLastWeekAndTheDailyReward()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                var g = MyGuild(server, a);
                a.TeamLevel = 30;                                                    // ContentsInfo 24: the world boss opens at 25
                // The fact relies on a one-week shift switching Boss between 99801 and 99802, so
                // the run always lands in a week where Boss returns 99801.
                if (GuildHandlers.Boss(server.Now) != 99801) server.ClockOffset = 7 * 86400;     // a week of Eden's
                // Past scores are keyed by week start, so the week before the current one is
                // WeekStart minus 7 × 86,400.
                a.WorldBossPast[GuildHandlers.WeekStart(server.Now) - 7 * 86400] = 3300;       // last week's points
                int mails = a.Mails.Count;
                string screen = Play.InLobby(server, Play.Script("guild-worldboss-fight"));
                Assert.True(Play.Errors.IndexOf("[Exception]") < 0, Play.Errors);
                Assert.DoesNotContain("\n! ", screen);
                Assert.Contains("mBossName label=\"에덴\"", screen);
                Assert.Contains("mEnterCount label=\"1/1\"", screen);
                Assert.Matches("mName label=\"Mine\"\n(    .*\n)*    mPoint label=\"3300 포인트\"", screen);   // last week
                Assert.Contains("label label=\"영웅이 없습니다.\"", screen);
                Assert.Contains("WorldBoss_Eden(Clone)", screen);                           // the boss on the field
                // The score is read from the result label, because the hits make it vary from run
                // to run.
                int points = int.Parse(System.Text.RegularExpressions.Regex.Match(screen, "mResult label=\"(\\d+) Point\"").Groups[1].Value);
                Assert.True(points > 0);                                                    // the hits' points, sent with its end
                // The one fight adds exactly one score, equal to the number shown.
                Assert.Equal(new[] { points }, a.WorldBossScores.ToArray());
                Assert.Contains("mMyPoint label=\"" + points + "\"", screen);
                Assert.Contains("mEnterCount label=\"0/1\"", screen);
                Assert.Contains("label label=\"우편 보상\"", screen);                     // the day's reward by mail
                Assert.Equal(mails + 1, a.Mails.Count);
                Assert.Equal(5000, a.Mails.Last().Gold);                                     // StageStatus 99801's gold
                Assert.Contains("label label=\"횟수가 부족합니다.\"", screen);              // no second fight today
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// The same flow in a week where Boss returns 99802, checking Maman's own level, score
        /// label and clear time.
        /// </summary>
        [Fact]
        public void WorldBossFightInAWeekOfMaman()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                var g = MyGuild(server, a);
                a.TeamLevel = 30;
                if (GuildHandlers.Boss(server.Now) != 99802) server.ClockOffset = 7 * 86400;     // a week of Maman's
                a.WorldBossPast[GuildHandlers.WeekStart(server.Now) - 7 * 86400] = 1200;       // last week's points (Eden's week)
                int mails = a.Mails.Count;
                string screen = Play.InLobby(server, Play.Script("guild-worldboss-maman"));
                Assert.True(Play.Errors.IndexOf("[Exception]") < 0, Play.Errors);
                Assert.DoesNotContain("\n! ", screen);
                Assert.Contains("mBossName label=\"마망\"", screen);
                Assert.Contains("mEnterCount label=\"1/1\"", screen);
                // 1200 under last week's key is shown as the guild's last-week total.
                Assert.Matches("mName label=\"Mine\"\n(    .*\n)*    mPoint label=\"1200 포인트\"", screen);   // last week
                Assert.Contains("label label=\"영웅이 없습니다.\"", screen);
                Assert.Matches("MamanLevel\\(Clone\\)\n  mamanParent\n    WorldBoss_Maman\\(Clone\\)\n", screen);   // Maman on the field
                int points = int.Parse(System.Text.RegularExpressions.Regex.Match(screen, "mResult label=\"(\\d+) Point\"").Groups[1].Value);
                Assert.True(points > 0);                                                    // the hero's hits on Maman
                Assert.Contains("scoreLabel label=\"" + points + "\"", screen);           // the race's score
                Assert.Contains("mClearTime label=\"00 : ", screen);                       // felled by Maman before the time limit
                Assert.Equal(new[] { points }, a.WorldBossScores.ToArray());
                Assert.Contains("mMyPoint label=\"" + points + "\"", screen);
                Assert.Contains("mEnterCount label=\"0/1\"", screen);
                Assert.Equal(mails + 1, a.Mails.Count);                                     // the day's reward by mail
                Assert.Contains("label label=\"횟수가 부족합니다.\"", screen);
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Loads the game data without a server and checks the action rows the Maman repository
        /// reads.
        /// </summary>
        [Fact]
        public void MamansActionsFollowItsHpAndItsSkillsReplayAtItsOwnPace()
        {
            GameData.Load();
            // The repository is a component, so a GameObject is made to host it before Load is
            // called.
            var repo = new UnityEngine.GameObject("Maman").AddComponent<Torvaria.SequentialActionDataRepository>();
            repo.Load();
            // The keys are HP thresholds in ascending order.
            Assert.Equal(new[] { 50, 100 }, repo.Actions.Keys.ToArray());                  // MamanAI: at or under 50 % HP, at or under 100 %
            // For each row of a threshold, reads the act columns numbered 1 to count_act, named as
            // act, the array separator, and the index. Zero ids are empty columns and are dropped,
            // so the result is the row's action ids in column order.
            int[] Acts(int _hp) => repo.Actions[_hp].Cast<global::Fensanix.ANewGDR.AData>()
                .SelectMany(row => Enumerable.Range(1, Torvaria.SequentialActionDataRepository.Key.count_act)
                    .Select(i => row.GetValueInt(Torvaria.SequentialActionDataRepository.Key.act + Torvaria.Define.String.ArraySep + i)))
                .Where(id => id != 0).ToArray();
            Assert.Equal(new[] { 395201, 395202, 395221 }, Acts(100));                       // strike, follow-up, power blow
            Assert.Equal(new[] { 395221, 395211 }, Acts(50));                                // power blow, awakening
            // Distinct skips the power blow's repeat, so each id's cool time is checked once.
            var acts = Acts(100).Concat(Acts(50)).Distinct();
            foreach (int id in acts)                                                          // its controller plays them (ForceAnim), no cool time checked
                Assert.Equal(0f, Torvaria.GameDataRepository.Inst.GetSkillTableData(id).GetValueSingle(Torvaria.SkillTableKey.group_cool_time));
        }

        /// <summary>
        /// Direct calls checking how dungeon entries and world boss runs are counted, opened and
        /// closed.
        /// </summary>
        [Fact]
        public void DungeonStagesAndWorldBossFightsKeepTheirEntriesAndRuns()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                var g = MyGuild(server, a);
                g.Point = 500;
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/GuildDungeon/begin", ("guild_no", g.No), ("area", 1), ("stage", 50001)));   // not open
                // Opening area 1 costs 100 of the 500 points, and only that cost explains the 400
                // left.
                Assert.Equal("ERR_SUCCEED", Ask(server, a, "Guild/Admin/Menu/Area", ("guild_no", g.No), ("area", 1)));
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/GuildDungeon/begin", ("guild_no", g.No), ("area", 1), ("stage", 50002)));   // not the area's
                // Three begins succeed and the fourth is refused, which is the daily limit. The
                // begins cost no guild points.
                for (int i = 0; i < 3; i++)                                                                                               // ContentsInfo 25: 3 a day
                    Assert.Equal("ERR_SUCCEED", Ask(server, a, "Guild/GuildDungeon/begin", ("guild_no", g.No), ("area", 1), ("stage", 50001)));
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/GuildDungeon/begin", ("guild_no", g.No), ("area", 1), ("stage", 50001)));
                // An end with a uuid no begin returned is refused.
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/GuildDungeon/end", ("guild_no", g.No), ("area", 1), ("uuid", "none")));
                Assert.Equal(400, g.Point);

                int boss = GuildHandlers.Boss(server.Now), week = GuildHandlers.WeekStart(server.Now);
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/WorldBoss/reward", ("guild_no", g.No), ("boss_no", boss)));        // no fight yet
                // Whichever boss this week has, the other of the two ids is refused.
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/WorldBoss/begin", ("guild_no", g.No), ("area", boss == 99801 ? 99802 : 99801)));  // not this week's
                // The request is built by hand because the uuid sits in the reply's gboss.stage
                // part, which Ask does not return.
                var req = new Request { Server = server, Path = "/Guild/WorldBoss/begin", Now = server.Now, Session = new Session { Account = a } };
                req.Form["guild_no"] = g.No.ToString();
                req.Form["area"] = boss.ToString();
                string uuid = (string)server.Answer(req)["gboss"]["stage"]["uuid"];
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/WorldBoss/begin", ("guild_no", g.No), ("area", boss)));            // one a day
                // The end carries the begin's uuid and the claimed points. A second end with the
                // same uuid is refused.
                Assert.Equal("ERR_SUCCEED", Ask(server, a, "Guild/WorldBoss/end", ("guild_no", g.No), ("area", boss), ("uuid", uuid), ("point", 700)));
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/WorldBoss/end", ("guild_no", g.No), ("area", boss), ("uuid", uuid), ("point", 700)));   // once
                Assert.Equal("ERR_SUCCEED", Ask(server, a, "Guild/WorldBoss/reward", ("guild_no", g.No), ("boss_no", boss)));
                // A second reward claim for the same boss gets its own code.
                Assert.Equal("ERR_FAILED_ALREADY_REWARD", Ask(server, a, "Guild/WorldBoss/reward", ("guild_no", g.No), ("boss_no", boss)));
                server.ClockOffset = 7 * 86400;                                                                                      // a week on: last week's
                // A week later, the current-week total reads 0 and the 700 sits under the past
                // week's start.
                Assert.Equal(0, GuildHandlers.ThisWeek(a, server.Now));
                Assert.Equal(700, a.WorldBossPast[week]);
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Direct calls for opening and reopening areas: who may open, the price of each, and who
        /// may see the dungeon.
        /// </summary>
        [Fact]
        public void DungeonAreasOpenForTheMastersPoints()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.Nick = "Newbie";
                var g = MyGuild(server, a);
                g.Point = 250;
                var echo = server.Accounts.Find("other04");
                // A member may read the dungeon info but may not open an area.
                Assert.Equal("ERR_SUCCEED", Ask(server, echo, "Guild/GuildDungeon/Info", ("guild_no", g.No)));
                Assert.Equal("ERR_FAILED", Ask(server, echo, "Guild/Admin/Menu/Area", ("guild_no", g.No), ("area", 1)));  // the master's
                Assert.Equal("ERR_SUCCEED", Ask(server, a, "Guild/Admin/Menu/Area", ("guild_no", g.No), ("area", 1)));    // Open_Point 100
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/Admin/Menu/Area", ("guild_no", g.No), ("area", 1)));     // already open
                Assert.Equal("ERR_FAILED", Ask(server, a, "Guild/Admin/Menu/Area", ("guild_no", g.No), ("area", 3)));     // 300 of 150
                // 250 - 100 for area 1 = 150, which is short of the 300 that area 3 costs.
                Assert.Equal(150, g.Point);
                Assert.Equal(new[] { 50001 }, g.Areas[1].Keys.ToArray());
                // Removing the area's entry makes it closed again. The next open is priced as a
                // reopen at 50: 150 - 50 = 100.
                g.Areas.Remove(1);                                                                                        // cleared and closed
                Assert.Equal("ERR_SUCCEED", Ask(server, a, "Guild/Admin/Menu/Area", ("guild_no", g.No), ("area", 1)));    // Reopen_Point 50
                Assert.Equal(100, g.Point);
                // Fern is only an applicant, so she is refused as not joined.
                Assert.Equal("ERR_FAILED_GUILD_NOT_JOIN", Ask(server, server.Accounts.Find("other05"), "Guild/GuildDungeon/Info", ("guild_no", g.No)));
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Runs the world boss ranking script: members ranked by this week's points, the guild
        /// total, and the guilds ranked by their members' totals.
        /// </summary>
        [Fact]
        public void WorldBossRanksTheMembersByThisWeeksPoints()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                var g = MyGuild(server, a);
                a.TeamLevel = 25;                                                    // ContentsInfo 24: the world boss opens at 25
                // The player's scores add up to 2000 and Echo's to 2500, so Echo ranks first and
                // the guild totals 4500.
                a.WorldBossScores.AddRange(new[] { 1200, 800 });
                server.Accounts.Find("other04").WorldBossScores.Add(2500);
                var (lions, owls, _) = Others(server);
                server.Accounts.Find("other01").WorldBossScores.Add(9000);           // Lions' master
                server.Accounts.Find("other02").WorldBossScores.Add(3000);           // Owls' master
                string screen = Play.InLobby(server, Play.Script("guild-worldboss"));
                Assert.True(GuildErrors().Length == 0, string.Join("\n", GuildErrors()));
                Assert.Matches("mWorldBossRankSlot_0\n(      .*\n)*      mName label=\"Echo\"\n(      .*\n)*      mRanking label=\"1\"\n      mPoint label=\"2500 포인트\"", screen);
                Assert.Matches("mWorldBossRankSlot_1\n(      .*\n)*      mName label=\"Newbie\"\n(      .*\n)*      mRanking label=\"2\"\n      mPoint label=\"2000 포인트\"", screen);
                Assert.Contains("mGuildPoint label=\"4500\"", screen);                // the guild's total
                Assert.Contains("mMyPoint label=\"2000\"", screen);
                // The last ranking grid on the screen is the guild ranking, and the search is
                // limited to it.
                string guilds = screen.Substring(screen.LastIndexOf("\nmRankingGrid"));     // this week's guilds: Lions, Mine, Owls, Giants
                Assert.Matches("mName label=\"Lions\"\n(    .*\n)*    mRanking label=\"1\"\n    mPoint label=\"9000 포인트\"", guilds);
                Assert.Matches("mName label=\"Mine\"\n(    .*\n)*    mRanking label=\"2\"\n    mPoint label=\"4500 포인트\"", guilds);
                Assert.Matches("mName label=\"Owls\"\n(    .*\n)*    mRanking label=\"3\"", guilds);
            }
            finally { server.Stop(); }
        }
    }
}
