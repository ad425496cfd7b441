/*
 * Runs the login flow end to end and checks both the printed screen dump and the server's account
 * store. Most tests go through Run: it starts a local game server and lets a setup callback seed
 * or capture it. It then runs the player with one or more player/ scripts and stops the server in
 * a finally block. Tests that need a saved login across several player runs share one temporary
 * save folder and manage the server themselves. One test instead loads the Login scene inside the
 * test process and steps frames and commands directly.
 */
using System;
using System.IO;
using System.Linq;
using Torvaria;
using Torvaria.GameServer;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    // The login jobs through the start program (player/login-*.txt) against the server stand-in.
    public class LoginTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so the tables load before each one; the
        /// StringTable lookups in the assertions depend on them.
        /// </summary>
        public LoginTests() { GameData.Load(); }

        /// <summary>
        /// Joins the scripts in the given order into one standard-input stream, adding a newline
        /// after each one so one script's last line cannot run into the next script's first line.
        /// For example, ("login-create", "login-server") sends login-create.txt, a newline,
        /// login-server.txt and another newline. _setup runs after the server starts and before the
        /// player does, so whatever it creates is what the player meets.
        /// </summary>
        static string Run(Action<Server> _setup, params string[] _scripts)
        {
            var server = Play.StartServer();
            try
            {
                // The server is stopped in the finally block even when setup throws, so no
                // listening server is left behind.
                _setup(server);
                return Play.Run(server, string.Concat(_scripts.Select(s => Play.Script(s) + "\n")));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void AnIdAndPasswordLogInAfterAWrongPasswordIsRefused()
        {
            // The account exists before the run, so the script's wrong password is checked against
            // a real id. The refusal must show the table's $$DontPassword text, and the server
            // list only appears after the later correct login.
            string screen = Run(s => s.Accounts.Create("maker22", "abcd1234", s.Tables, s.Now), "login-password");
            Assert.Contains("mPWCheckLabel label=\"" + StringTable.Get("$$DontPassword") + "\"", screen);
            Assert.Contains("mName label=\"토르바리아 2\"", screen);     // the server list
        }

        [Fact]
        public void AnAccountIsMadeOnlyOnceItsIdAndPasswordPassTheChecks()
        {
            // Captured through the setup callback so the account store can still be read after Run
            // has stopped the server.
            Server server = null;
            string screen = Run(s => server = s, "login-create");
            Assert.Contains("mIDCheckLabel label=\"아이디를 입력하세요.\"", screen);
            Assert.Contains("mPWCheckLabel label=\"비밀번호는 4자리 이상이어야 합니다.\"", screen);
            Assert.Contains("mName label=\"토르바리아 1\"", screen);
            // Single() fails on zero accounts and on more than one, so this proves the refused
            // attempts with an empty id and a short password created nothing.
            Assert.Equal("maker22", server.Accounts.All.Single().Id);      // the refused tries sent nothing
            Assert.Equal("abcd1234", server.Accounts.All.Single().Password);
        }

        [Fact]
        public void GoogleSignInIsRefusedAndADeviceThatIsNoTesterIsTold()
        {
            Server server = null;
            string screen = Run(s => server = s, "login-google");
            Assert.Contains("mAuthenticatingLabel label=\"게스트는 이용할 수 없습니다.\"", screen);
            // An empty store shows the refused Google sign-in created no account.
            Assert.Empty(server.Accounts.All);
        }

        [Fact]
        public void ATesterDeviceLogsInWithoutAPassword()
        {
            // the tester check's stand-in says "tester" only when a test asks it to: the login scene run in this process
            var server = Play.StartServer();
            // The field is static, so the finally block clears it; otherwise later tests in the
            // same process would also see a tester device.
            MobiProtocol.TestTesterId = "tester77";
            try
            {
                // A fresh save folder means no saved login from an earlier run can steer the
                // scene.
                Application.persistentDataPath = Directory.CreateTempSubdirectory("torvaria-save").FullName;
                Torvaria.Net.Config.ServerPath = "http://127.0.0.1:" + server.Port;
                Player.Scenes.Register();
                Application.LoadLevel("Login");
                // Three frames let the scene's start-up code run before the command fires.
                Engine.Frames(3);
                // The command's own output is discarded; only the server's and the client's state
                // are checked.
                Player.Commands.Run("fire LoginSelectUI MobiLogin", TextWriter.Null);
                // Only the password-less guest path leaves the password null, so a null here shows
                // which path made the account.
                Assert.Null(server.Accounts.Find("tester77").Password);        // made by LoginGuestNoPass
                Assert.Equal("tester77", References._GamerData.Id);
            }
            finally { MobiProtocol.TestTesterId = null; server.Stop(); }
        }

        [Fact]
        public void AReturningUserIsLoggedInWithTheSavedLoginAndEntersTheLastServer()
        {
            var server = Play.StartServer();
            string save = Directory.CreateTempSubdirectory("torvaria-save").FullName;
            try
            {
                // Both scripts in one run create maker22 and choose the second server. The shared
                // save folder carries the saved login into the next run.
                Play.Run(server, Play.Script("login-create") + "\n" + Play.Script("login-server"), save);
                // This run types no id: the account line, the last server and the nick must all
                // come from the save folder and the server.
                string screen = Play.Run(server, Play.Script("login-return"), save);
                Assert.Contains("mID label=\"계정: maker22\"", screen);
                Assert.Contains("mPerServer label=\"서버: 토르바리아 2\"", screen);
                Assert.Contains("nick label=\"Maker\"", screen);
            }
            finally { server.Stop(); Directory.Delete(save, true); }
        }

        [Fact]
        public void ANewUserPicksTheSecondServerAndANickNameThatPassesTheChecks()
        {
            Server server = null;
            string screen = Run(s => server = s, "login-create", "login-server");
            // Both refusals, for an empty nick and for a rejected nick, must be shown before the
            // accepted nick appears.
            Assert.Contains("mNickCheckLabel label=\"닉네임을 입력하세요.\"", screen);
            Assert.Contains("mNickCheckLabel label=\"사용할 수 없는 닉네임입니다.\"", screen);
            Assert.Contains("nick label=\"Maker\"", screen);
            // The nick shown on screen must also be the one the server stored on the account.
            Assert.Equal("Maker", server.Accounts.Find("maker22").Nick);
        }

        [Fact]
        public void TheChosenLanguageIsUsedAndKept()
        {
            var server = Play.StartServer();
            string save = Directory.CreateTempSubdirectory("torvaria-save").FullName;
            try
            {
                // After the script picks English, the next screens already use English texts.
                string screen = Play.Run(server, Play.Script("login-language"), save);
                Assert.Contains("mTitle label=\"Create ID\"", screen);
                Assert.Contains("mName label=\"Torvaria 2\"", screen);
                // A second player run in the same save folder only dumps the language label, so
                // the choice must have been kept in that folder.
                Assert.Contains("mLanguage label=\"English\"", Play.Run(server, "dump SelectLanguageUI/mLanguage\n", save));
            }
            finally { server.Stop(); Directory.Delete(save, true); }
        }

        [Fact]
        public void ChangingServerKeepsTheSavedLoginAndLoggingOutForgetsIt()
        {
            var server = Play.StartServer();
            string save = Directory.CreateTempSubdirectory("torvaria-save").FullName;
            try
            {
                // from the Lobby's settings: change to the second server, then log out (a player past the first stage, whom
                // the game doesn't take back to the tutorial's lobby)
                Play.Account(server).StageStars[1] = 3;
                // One run logs in and then goes through the Lobby settings; the dump must show the
                // second server and the login choice scene.
                string screen = Play.Run(server, Play.Script("login") + "\n" + Play.Script("login-settings"), save);
                Assert.Contains("mServer label=\"서버: [409FFF]토르바리아 2\"", screen);
                Assert.Contains("mSelectLogin", screen);
                // The only check on the save folder is that config.fensanix is absent there.
                Assert.False(File.Exists(Path.Combine(save, "config.fensanix")));

                // from the server list of a returning user
                Play.Run(server, Play.Script("login"), save);
                // This is a third run with the same folder, after a plain login run. The logout
                // must end on the login choice scene again.
                screen = Play.Run(server, Play.Script("login-logout"), save);
                Assert.Contains("mSelectLogin", screen);
                Assert.False(File.Exists(Path.Combine(save, "config.fensanix")));
            }
            finally { server.Stop(); Directory.Delete(save, true); }
        }

        [Fact]
        public void ABanOrMaintenanceQuitsAndANetworkErrorGoesBackToTheFirstScene()
        {
            // The ban runs from now until 86400 seconds (one day) later, so this login falls
            // inside it; the account has a null password.
            string banned = Run(s => { var a = s.Accounts.Create("bad01", null, s.Tables, s.Now); a.BanBegin = s.Now; a.BanEnd = s.Now + 86400; }, "login-error");
            Assert.Contains(StringTable.Get("$$BlockedUser"), banned);
            Assert.Contains("(the game quit)", banned);

            // With Down set, the server answers requests as under maintenance.
            string down = Run(s => s.Down = true, "login-error");
            Assert.Contains("label label=\"" + StringTable.Get("$$ERR_FAILED_SERVER_DOWN") + "\"", down);
            Assert.Contains("(the game quit)", down);

            // Stopping the server inside setup leaves nothing listening, so the player's requests
            // fail at the network level.
            string offline = Run(s => s.Stop(), "login-error");
            Assert.Contains("label label=\"" + StringTable.Get("$$ERR_NETWORK") + "\"", offline);
            Assert.Contains("mSelectLogin", offline);        // the first scene again, then the login scene
            // Unlike a ban or maintenance, a network error does not end the game.
            Assert.DoesNotContain("(the game quit)", offline);
        }
    }
}
