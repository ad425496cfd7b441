using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.Game
{
    // The start program as the README runs it: its scene table and loop take a new player from the first scene
    // through login to the Lobby, against the server stand-in.
    public class StartProgramTests
    {
        static string Script()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "player", "login.txt"))) return File.ReadAllText(Path.Combine(d.FullName, "player", "login.txt"));
            throw new FileNotFoundException("player/login.txt");
        }

        [Fact]
        public void ANewPlayerGoesFromTheFirstSceneThroughLoginToTheLobby()
        {
            var server = new Torvaria.GameServer.Server(Path.Combine(AppContext.BaseDirectory, "Datas")) { Log = s => { } };
            server.Start();
            string save = Directory.CreateTempSubdirectory("torvaria-save").FullName;
            try
            {
                // the id the script signs up with, holding values of its own
                var account = server.Accounts.Create("newbie01", "pass1234", server.Tables, (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                account.Gold = 12345;
                account.Jewel = 77;

                var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" --save \"" + save + "\"")
                {
                    RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
                };
                start.Environment["TORVARIA_SERVER_PORT"] = server.Port.ToString();
                start.Environment["TORVARIA_CHAT_PORT"] = server.ChatPort.ToString();
                using (Process player = Process.Start(start))
                {
                    var errors = player.StandardError.ReadToEndAsync();
                    player.StandardInput.Write(Script());
                    player.StandardInput.Close();
                    string screen = player.StandardOutput.ReadToEnd();
                    Assert.True(player.WaitForExit(120000));
                    Assert.Contains("nick label=\"Newbie\"", screen);
                    Assert.Contains("gold label=\"12,345\"", screen);
                    Assert.Contains("cash label=\"77\"", screen);
                }
                Assert.Equal("Newbie", Uri.UnescapeDataString(server.Accounts.Find("newbie01").Nick));
            }
            finally
            {
                server.Stop();
                Directory.Delete(save, true);
            }
        }
    }
}
