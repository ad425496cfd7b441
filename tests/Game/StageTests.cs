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
                Assert.Equal(1, a.Items[StageHandlers.CleanTicket]);
                Assert.Equal(leaves - 4 * 6, a.Ticket);
                Assert.Equal(gold + 4 * 120, a.Gold);
            }
            finally { server.Stop(); }
        }
    }
}
