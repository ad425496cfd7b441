using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.Game
{
    // The start program as the README runs it, against the server stand-in: its scene table and loop take the game
    // from its first scene (patch check) through login to the Lobby.
    public class StartProgramTests
    {
        [Fact]
        public void ANewPlayerGoesFromTheFirstSceneThroughLoginToTheLobby()
        {
            var server = Play.StartServer();
            string save = Directory.CreateTempSubdirectory("torvaria-save").FullName;
            try
            {
                // the id the script signs up with, holding values of its own
                var account = Play.Account(server);
                // The account's values are set on the server before the run, so the Lobby's labels
                // can only come from the server. 12345 is shown grouped as "12,345", and the jewel
                // count is shown under the cash label.
                account.Gold = 12345;
                account.Jewel = 77;

                string screen = Play.Run(server, Play.Script("login"), save);
                Assert.Contains("nick label=\"Newbie\"", screen);
                Assert.Contains("gold label=\"12,345\"", screen);
                Assert.Contains("cash label=\"77\"", screen);
                // The server keeps the nick escaped, so it is unescaped before being compared with
                // what the script typed.
                Assert.Equal("Newbie", Uri.UnescapeDataString(server.Accounts.Find("newbie01").Nick));
            }
            finally
            {
                server.Stop();
                Directory.Delete(save, true);
            }
        }

        /// The game's files, with a version file that loads from asset bundles (its third line).
        static string BundleData()
        {
            string data = Play.DataCopy();
            // The whole file is replaced, so all six lines are written. Each test that calls this
            // gets its own data copy to change.
            File.WriteAllText(Path.Combine(data, "Resources", "Version", "VersionData.txt"), "1.0.1\n1\n1\n0\n1\n0\n");
            return data;
        }

        [Fact]
        public void ANewerAppOrAnUnreachablePatchServerStopsTheLaunchWithItsPrompt()
        {
            var server = Play.StartServer();
            string data = BundleData();
            try
            {
                server.Patch.ApkVersion = 2;          // above the version file's code (1): the store has a newer app
                string screen = Play.Run(server, "seconds 2\ndump ResourcesDownloader/mPatchSystemMsgUI/label\n", null, data);
                Assert.Contains("새 버전이 있습니다", screen);

                // The same data copy is used as in the first run, so only the stopped server
                // differs between the two prompts.
                server.Stop();                         // the patch check can't reach the server: the error prompt, and Yes tries again
                screen = Play.Run(server, "seconds 2\nfire ResourcesDownloader/mPatchSystemMsgUI OnYes\nseconds 2\ndump ResourcesDownloader/mPatchSystemMsgUI/label\ndump LoginSelectUI\n", null, data);
                Assert.Contains("내려받기에 실패했습니다", screen);
                Assert.Contains("! no object LoginSelectUI", screen);   // still in the first scene
            }
            finally
            {
                server.Stop();
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void AFirstLaunchWithBundlesAsksAndDownloadsThePatchThenGoesToLogin()
        {
            var server = Play.StartServer();
            string save = Directory.CreateTempSubdirectory("torvaria-save").FullName;
            string data = BundleData();
            try
            {
                // The downloads go to the save folder, not to the data copy. That is where the
                // patch table and the bundles are looked for below.
                string screen = Play.Run(server, "seconds 2\ndump ResourcesDownloader\nfire ResourcesDownloader/mPatchSystemMsgUI OnYes\nseconds 3\ndump LoginSelectUI\nquit\n", save, data);
                Assert.Contains("추가 데이터를 내려받으시겠습니까", screen);                 // the size prompt of a first download
                Assert.True(File.Exists(Path.Combine(save, "PatchTable.xml")));
                Assert.True(File.Exists(Path.Combine(save, "AssetBundle", "patchtest.unity3d")));
                Assert.True(File.Exists(Path.Combine(save, "AssetBundle", "patchzip.unity3d")));   // unzipped
                Assert.Contains("LoginSelectUI", screen);
            }
            finally
            {
                server.Stop();
                Directory.Delete(save, true);
                Directory.Delete(data, true);
            }
        }
    }
}
