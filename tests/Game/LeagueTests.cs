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
        const string PvP = "LobbySceneLogic/contentUpperObject/mPvPUpperUI";

        [Fact]
        public void ThePvPMenuShowsEachModeWithItsLevelAndOpensTheLeagueButNotALockedMode()
        {
            var server = Play.StartServer();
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
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 12;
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
    }
}
