using System.IO;
using System.Linq;
using Torvaria.GameServer;
using Xunit;

namespace Tests.Game
{
    // The world map, stage start, repeat battles, sweeps and hard stage resets through the start program (player/stage-*.txt).
    public class StageTests
    {
        static string Run(Server _server, string _script)
        {
            string screen = Play.InLobby(_server, Play.Script(_script));
            string dir = System.Environment.GetEnvironmentVariable("TORVARIA_TEST_OUT");
            if (dir != null) File.WriteAllText(Path.Combine(dir, _script + ".txt"), screen + "\n----\n" + Play.Errors);
            return screen;
        }

        [Fact]
        public void SweepingAClearedStageOnceAndThreeTimesShowsEachRunAndRefusesWithoutTickets()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.StageStars[1] = 3;
                a.Items[StageHandlers.CleanTicket] = 5;
                int gold = a.Gold, leaves = a.Ticket;
                string screen = Run(server, "stage-sweep");
                Assert.Contains("mRaidTicketCount label=\"x5\"", screen);
                Assert.Contains("indexLabel label=\"3 개\"", screen);        // three run cards, then the potions
                Assert.Contains("indexLabel label=\"경험치 물약\"", screen);
                Assert.Contains("goldLabel label=\"120\"", screen);
                Assert.Contains("mRaidTicketCount label=\"x1\"", screen);
                Assert.Contains("label label=\"소탕권이 없습니다.\"", screen); // x3 again with one ticket
                Assert.Contains("gold label=\"10,480\"", screen);
                Assert.Equal(1, a.Items[StageHandlers.CleanTicket]);
                Assert.Equal(leaves - 4 * 6, a.Ticket);
                Assert.Equal(gold + 4 * 120, a.Gold);
            }
            finally { server.Stop(); }
        }
    

        [Fact]
        public void AHardStagesEntriesAreBoughtBackForCrystalsOnceADayAtVipZero()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 15;
                a.StageStars[1] = 3;
                a.StageStars[10001] = 2;
                a.StageEntries[10001] = 3;
                string screen = Run(server, "stage-hardreset");
                Assert.Contains("mName label=\"숲의 관문 (어려움)\"", screen);
                Assert.Contains("mEnterCount label=\"0/3\"", screen);
                Assert.Contains("(10 크리스탈 사용) (0/1)", screen);
                Assert.Contains("mEnterCount label=\"3/3\"", screen);
                Assert.Contains("cash label=\"90\"", screen);
                Assert.Contains("VIP가 되어 혜택을 받으세요!", screen);
                Assert.DoesNotContain("[Exception] System.NullReferenceException: Object reference not set to an instance of an object.\n   at Torvaria.StageInfoPanelUI", Play.Errors);
                Assert.Equal(0, a.StageEntries[10001]);
                Assert.Equal(1, a.StageResets[10001]);
                Assert.Equal(100 - 10, a.Jewel);
            }
            finally { server.Stop(); }
        }
    }
}
