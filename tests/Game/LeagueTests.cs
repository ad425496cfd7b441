using System.Collections.Generic;
using System.Linq;
using Torvaria.GameServer;
using Xunit;

namespace Tests.Game
{
    // The league jobs through the start program (player/pvp-menu.txt, league-*.txt after login.txt), then the server's rules
    // they rest on (LeagueHandlers).
    public class LeagueTests
    {
        /// The part of a run's stderr from one request to another (the lobby's part of a job, before the arena loads).
        static string Between(string _text, string _from, string _to)
        {
            int from = _text.IndexOf(_from);
            return _text.Substring(from, _text.IndexOf(_to, from) - from);
        }

        /// A server whose clock is out of the league's closed hour (the hour after midnight, when no fight is taken).
        static Server StartServer()
        {
            var server = Play.StartServer();
            if (System.DateTimeOffset.FromUnixTimeSeconds(server.Now).ToLocalTime().Hour == 0) server.ClockOffset = 3600;
            return server;
        }

        /// Every robot of the superior league defends with these teams, a unit each (line, unit, level).
        static void RobotTeams(Server _server, params (string line, int no, int level)[] _teams)
        {
            foreach (var robot in LeagueHandlers.Of(_server, true).Ranks)
            {
                robot.Guardians.Clear();
                foreach (var (line, no, level) in _teams)
                {
                    robot.Teams[line] = new List<int> { no };
                    robot.Guardians.Add(new Guardian { No = no, Level = level }.FirstSkills(_server.Tables));
                }
            }
        }

        [Fact]
        public void ThePvPMenuShowsEachModeWithItsLevelAndOpensTheLeagueButNotALockedMode()
        {
            var server = StartServer();
            try
            {
                Play.Account(server).TeamLevel = 12;
                string screen = Play.InLobby(server, Play.Script("pvp-menu"));
                Assert.Contains("mPvPName label=\"리그\"", screen);
                Assert.Contains("mLockLevel label=\"35\"", screen);            // the superior league's open level
                Assert.Contains("label label=\"팀 35 편성 가능\"", screen);     // ... refused at team level 12
                Assert.Contains("mTitle label=\"리그 방어\"", screen);          // the league opened
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("League/Information")));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void OpeningTheLeagueRegistersTheTeamAndShowsThreeOpponentsAboveTheRankAndTheFightsLeft()
        {
            var server = StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 12;
                a.StageStars[1] = 3;                                               // past the first stage (not the tutorial's lobby)
                a.Guardians[203] = new Guardian { No = 203, Level = 6, Rare = 2 };
                string screen = Play.InLobby(server, Play.Script("league-open"));

                Assert.Equal(new List<int> { 101, 203 }, a.LeagueTeam);        // the first hero and the guardian
                var league = LeagueHandlers.Of(server, false);
                Assert.Equal(LeagueHandlers.Robots + 1, league.Rank(a.UserNo));
                Assert.Contains("mMyRanking label=\"21 위\"", screen);
                Assert.Contains("mBestRanking label=\"21 위\"", screen);
                Assert.Contains("mChanceCount label=\"5[FFFFFF]/5\"", screen);
                int[] shown = league.Shown[a.UserNo];
                Assert.Equal(3, shown.Length);
                foreach (int no in shown)
                    Assert.Contains("mRank label=\"" + league.Rank(no) + "위\"", screen);
                Assert.True(shown.All(no => league.Rank(no) < 21));
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("League/Information")));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void OpponentsRefreshOnceInTenSecondsAndTheDaysFightsAreResetForCrystalsAfterARefusal()
        {
            var server = StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 12;
                a.StageStars[1] = 3;                                               // past the first stage (not the tutorial's lobby)
                a.LeagueTeam = new List<int> { 101 };
                LeagueHandlers.Of(server, false).Ranks.Add(new LeagueHandlers.Entry { UserNo = a.UserNo, Account = a });
                a.LeagueDay = server.Now - server.Now % 86400;
                a.VipLevel = 4;                                                      // VIP 4: 7 fights and 3 count resets a day
                a.LeagueCount = LeagueHandlers.MaxFights(server.Tables, a, false);     // the day's fights are used
                a.LeagueResets = 1;                                                  // and one reset (all of VIP 0's)
                string screen = Play.InLobby(server, Play.Script("league-reset"));

                Assert.Contains("mBtnLabels1 label=\"10초\"", screen);                  // the second refresh waits
                Assert.Contains("mChanceCount label=\"[FFBB00]0[FFFFFF]/7\"", screen);
                Assert.Contains("label label=\"도전 횟수가 없습니다.\"", screen);        // an opponent refused
                Assert.Contains("label label=\"도전 횟수 초기화 \\n(10 크리스탈 사용) (2/3)\"", screen);
                Assert.Contains("mChanceCount label=\"7[FFFFFF]/7\"", screen);          // the fights are back
                Assert.Contains("cash label=\"90\"", screen);
                Assert.Equal(90, a.Jewel);
                Assert.Equal(0, a.LeagueCount);
                Assert.Equal(2, a.LeagueResets);
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("League/Information")));
            }
            finally { server.Stop(); }
        }
    
        [Fact]
        public void TheDefenceTeamIsSetAndAChallengeIsRefusedWithoutAHeroThenFoughtInTheArenaAndItsResultShowsTheRankTaken()
        {
            var server = StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 12;
                a.StageStars[1] = 3;                                               // past the first stage (not the tutorial's lobby)
                a.Guardians[101].Level = 15;                                       // strong enough for the low opponent
                string screen = Play.InLobby(server, Play.Script("league-fight"));

                Assert.Equal(new List<int> { 102 }, a.LeagueTeam);                 // the defence team set
                Assert.Contains("Icon sprite=Icon_Hero_Kaia", screen);
                Assert.Contains("label label=\"영웅이 없습니다.\"", screen);      // no hero: refused
                var league = LeagueHandlers.Of(server, false);
                int low = int.Parse(System.Text.RegularExpressions.Regex.Match(screen, "mMatchSlots2\\n(?:.*\\n)*?  mRank label=\"(\\d+)위\"").Groups[1].Value);
                Assert.Equal(low, league.Rank(a.UserNo));                         // won: took the opponent's rank
                Assert.Equal(1, a.LeagueCount);
                Assert.True(a.LeagueNext > server.Now + 500);                     // the cool time (ContentsInfo 4: 600 s)
                Assert.Contains("ArenaLauncher\n  allyPos", screen);              // the arena scene loaded
                Assert.Contains("mRanking label=\"[FFBB00]다음 순위: [FFFFFF]" + low + "\"", screen);   // the result: the rank taken
                Assert.Contains("mRankPlus label=\"(▲" + (21 - low) + ")\"", screen);
                Assert.Contains("mCount label=\"[FFBB00]남은 횟수: [FFFFFF]4/5\"", screen);             // one of the day's fights used
                Assert.Contains("mMyRanking label=\"" + low + " 위\"", screen);                       // the league, back in the Lobby
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("League/Information")));
            }
            finally { server.Stop(); }
        }
    
        [Fact]
        public void TheRankingIsDownloadedFromTheServerWithARankersTeamAndTheRewardTableByRank()
        {
            var server = StartServer();
            var log = new List<string>();
            server.Log = x => { lock (log) log.Add(x); };
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 12;
                a.StageStars[1] = 3;                                               // past the first stage (not the tutorial's lobby)
                a.Guardians[205] = new Guardian { No = 205, Level = 9 };
                string screen = Play.InLobby(server, Play.Script("league-ranking"));

                Assert.Contains(log, x => x.StartsWith("GET /league-data/league/") && x.Contains("/league_a_rank_set-"));
                var league = LeagueHandlers.Of(server, false);
                Assert.Contains("mName label=\"Robot1\"", screen);
                Assert.Contains("mName label=\"Newbie\"\n      mPower label=\"수호자 전투력: ", screen);
                Assert.Contains("mRanking label=\"" + league.Rank(a.UserNo) + "\"", screen);
                // the second ranker's team (its information button)
                var second = league.Ranks[1];
                Assert.Contains("Icon sprite=Icon_Hero_Mireu\n    Rarity sprite=Icon_back_CaseC\n    Lv label=\"Lv." + second.Level + "\"", screen);
                // the reward table (Table_Arena): rank 1 and ranks 2-10
                Assert.Contains("mRanking label=\"1 위\"", screen);
                Assert.Contains("mRanking label=\"2 ~ 10 위\"", screen);
                Assert.Contains("mAnotherCount label=\"50,000\"", screen);
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("League/Information")));
            }
            finally { server.Stop(); }
        }
    
        [Fact]
        public void TheSuperiorLeagueRegistersThreeTeamsSetsItsDefenceResetsItsCountAndFightsThreeRoundsToItsResult()
        {
            var server = StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 40;
                a.StageStars[1] = 3;
                // the attack teams A (Leon: iron, no hit stops him) and C (with an iron guardian) far stronger than any defender's,
                // B (Kaia) far weaker: each defender's A and C a level-1 hero, its B Leon at 30
                foreach (int hero in new[] { 101, 103 }) a.Guardians[hero].Level = 30;
                a.Guardians[201] = new Guardian { No = 201, Level = 30 }.FirstSkills(server.Tables);
                a.LeagueDay = server.Now - server.Now % 86400;
                a.LeagueUpCount = LeagueHandlers.MaxFights(server.Tables, a, true);    // the day's fights are used
                RobotTeams(server, ("A", 104, 1), ("B", 101, 30), ("C", 102, 1));
                string screen = Play.InLobby(server, Play.Script("league-superior"));

                var league = LeagueHandlers.Of(server, true);
                Assert.Contains("mMyRanking label=\"21 위\"", screen);
                Assert.Equal(new List<int> { 104 }, a.LeagueUpTeams["A"]);              // the defence teams set
                Assert.Equal(new List<int> { 103 }, a.LeagueUpTeams["B"]);
                Assert.Equal(new List<int> { 102 }, a.LeagueUpTeams["C"]);
                Assert.Contains("\nIcon sprite=Icon_Hero_Mireu\n", screen);              // the strongest defence team shown (B, Lv.30)
                Assert.Contains("label label=\"도전 횟수가 없습니다.\"", screen);       // refused: no fights left
                Assert.Contains("mChanceCount label=\"5[FFFFFF]/5\"", screen);          // reset for crystals
                Assert.Equal(90, a.Jewel);
                Assert.Contains("label label=\"영웅이 없습니다.\"", screen);             // team C without a hero
                Assert.Equal(1, a.LeagueUpCount);                                       // then three rounds fought
                int rank = league.Rank(a.UserNo);
                Assert.True(rank < 21);                                                 // and won (two rounds of three)
                Assert.Contains("ArenaLauncher\n  allyPos", screen);
                Assert.Contains("startMsg label=\"Round 3 / 3\\nWin: 1, Lose: 1\"", screen);   // the arena's rounds, fought out
                Assert.Contains("scoreMarkRoot\n  scoreMark0\n  scoreMark1\n\nscoreMarkRoot\n  scoreMark0\n\n", screen);   // two to one
                Assert.Contains("mRanking label=\"[FFBB00]다음 순위: [FFFFFF]" + rank + "\"", screen);
                Assert.Contains("mRankPlus label=\"(▲" + (21 - rank) + ")\"", screen);
                Assert.Contains("mCount label=\"[FFBB00]남은 횟수: [FFFFFF]4/5\"", screen);
                Assert.Contains("mMyTeamBtns0\n      mLabel label=\"1팀 설정\"", screen);        // each team of three to look at
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("LeagueUp/Information")));
            }
            finally { server.Stop(); }
        }
    
        [Fact]
        public void TheSuperiorLeaguesDamageDealersTurnDevilAndItsRoundsArePlayedToTheirResult()
        {
            var server = StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 40;
                a.StageStars[1] = 3;
                // attack teams A Mireu (level 8), B Seren (1), C Leon (8); each defender's A Kaia (1), B Leon (8), C Mireu (1): A
                // and C won, B lost, each round long enough for a devil gauge or two to fill (Kaia's, Mireu's, Seren's devil
                // triggers threw - DevilTrigger rows 3-6 - and the fight stopped in its round)
                a.Guardians[103].Level = 8;
                a.Guardians[101].Level = 8;
                RobotTeams(server, ("A", 102, 1), ("B", 101, 8), ("C", 103, 1));
                string screen = Play.InLobby(server, Play.Script("league-superior-heroes"));

                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("LeagueUp/Information")));
                Assert.Contains("label label=\"영웅이 없습니다.\"", screen);             // team C without a hero
                Assert.Equal(1, a.LeagueUpCount);
                int rank = LeagueHandlers.Of(server, true).Rank(a.UserNo);
                Assert.True(rank < 21);                                                 // won: two rounds of three
                Assert.Contains("startMsg label=\"Round 3 / 3\\nWin: 1, Lose: 1\"", screen);   // played out to the last round
                Assert.Contains("scoreMarkRoot\n  scoreMark0\n  scoreMark1\n\nscoreMarkRoot\n  scoreMark0\n\n", screen);
                Assert.Contains("mRanking label=\"[FFBB00]다음 순위: [FFFFFF]" + rank + "\"", screen);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void AFriendBattleIsRefusedForAFriendOutOfTheLeagueAndFightsTheOtherFriendsTeamInTheArena()
        {
            var server = StartServer();
            try
            {
                var a = Play.Account(server);
                foreach (string id in new[] { "pal01", "pal02" })
                {
                    var f = server.Accounts.Create(id, "pw", server.Tables, server.Now);
                    f.Nick = id;
                    a.Friends.Add(f.UserNo);
                    f.Friends.Add(a.UserNo);
                }
                a.Guardians[101].Level = 60;                                       // Leon (iron: no hit stops him) far above the friend's team
                var pal = server.Accounts.Find("pal02");
                pal.Guardians[202] = new Guardian { No = 202, Level = 1 }.FirstSkills(server.Tables);
                pal.LeagueTeam = new List<int> { 103, 202 };                      // only the second friend is in the league
                string screen = Play.InLobby(server, Play.Script("friend-battle"));

                Assert.Contains("label label=\"친선전 팀이 등록되지 않았습니다.\"", screen);
                Assert.Contains("ArenaLauncher\n  allyPos", screen);             // the friendly match's arena
                Assert.Matches("mClearTime label=\"00 : [1-5]\\d\"", screen);       // fought out (no call of the arena's win)
                Assert.Contains("mPvPGuardianSlots1\n    Icon sprite=Icon_", screen); // the result: the friend's team of two
                Assert.DoesNotContain("mRanking label=\"[FFBB00]", screen);        // no rank, no fights counted
                Assert.Equal(0, a.LeagueCount);
                Assert.Contains("nick label=\"Newbie\"", screen);                 // back in the Lobby
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }
    }
}
