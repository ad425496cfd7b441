using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Game
{
    // The developers' test scenes beside the game (player/tools-device, -card, -tap, -sample, -bundle):
    // `scene NAME` loads one of the scene table, `tilt`, `drag`, `touch` and `gui` are the device's and the editor's input,
    // `transform PATH` prints where an object is.
    public class ToolSceneTests
    {
        /// The Y rotation (or position) of each `transform PATH` line of the run.
        static float[] Transforms(string _screen, string _path, bool _rotation)
        {
            // The pattern captures position x, position y and rotation y as groups 1, 2 and 3, and
            // the flag picks group 3 or group 2, so group 1 is never read. For example,
            // "GyroTest/Card position=(0.0, 1.0, 2.0) rotation=(0.0, 345.0, " yields 345 or 1. The
            // invariant culture keeps the decimal point readable under a comma locale.
            return Regex.Matches(_screen, Regex.Escape(_path) + " position=\\(([-\\d.]+), ([-\\d.]+), [-\\d.]+\\) rotation=\\([-\\d.]+, ([-\\d.]+), ")
                .Select(m => float.Parse(m.Groups[_rotation ? 3 : 2].Value, CultureInfo.InvariantCulture)).ToArray();
        }

        [Fact]
        public void TheDeviceSceneTurnsTheCardByTheTiltDropsTheBallAtTheMoonsGravityShowsBobLaterAndWalksToATouch()
        {
            var server = Play.StartServer();
            try
            {
                // Carriage returns are stripped so that the splits and patterns below, which are
                // written with "\n" alone, also match Windows line endings.
                string screen = Play.InLobby(server, Play.Script("tools-device")).Replace("\r", "");
                Assert.DoesNotContain("[Exception]", Play.Errors);
                float[] card = Transforms(screen, "GyroTest/Card", true);
                Assert.Equal(0f, card[0]);
                Assert.InRange(card[1], 340f, 355f);                 // tilted right: turning left
                Assert.InRange(card[2], 329.5f, 331f);               // stopped at its 30 degrees
                Assert.InRange(card[3], card[2] + 5f, 350f);         // tilted left: back
                float[] ball = Transforms(screen, "SetGravity/Ball", false);
                Assert.InRange(ball[0], 9.5f, 10f);                  // dropped from 10 m at the start
                Assert.InRange(ball[1], 5.5f, 9.5f);                 // a second on: Earth's gravity would have dropped it 4.9 m more
                Assert.InRange(ball[2], -100f, 0f);
                // Skip(1) drops the text before the first dump header, so bob[0], bob[1] and
                // bob[2] are the scene's successive dumps: first none, then Bob, then Bob and
                // Bob2.
                string[] bob = screen.Split("\nTestWithBob\n").Skip(1).ToArray();
                Assert.DoesNotContain("Bob", bob[0]);
                Assert.StartsWith("  Bob\n  Marker", bob[1]);
                Assert.StartsWith("  Bob\n  Bob2\n  Marker", bob[2]);
                Assert.Contains("TestWithBob/Marker position=(124.7, 0.0, 10.0)", screen);   // over (2, 1, 0) seen from 10 m
                Assert.Contains("SimpleController/Walker position=(0.0, 0.0, -3.0)", screen);
                Assert.Matches("Walker position=\\(-?0\\.0, -?0\\.0, -6\\.1\\).*\n.*Walker position=\\(-?0\\.0, -?0\\.0, -6\\.1\\).*\n.*Walker position=\\(2\\.2, -?0\\.0, -6\\.1\\)", screen);   // the sky: it stays
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheCardSceneSettlesOnTheDraggedCardAndKicksOnlyACharacter()
        {
            var server = Play.StartServer();
            try
            {
                string screen = Play.InLobby(server, Play.Script("tools-card")).Replace("\r", "");
                Assert.DoesNotContain("[Exception]", Play.Errors);
                // The pivot's three transform lines, read as Y rotations, are the angle it settled
                // on after each drag, in order.
                Assert.Equal(new[] { 90f, 270f, 180f }, Transforms(screen, "TestCardRotation2/Pivot", true));
                // As with the device scene, cards[i] is the text following the i-th dump header,
                // so each index is one dragged card's view.
                string[] cards = screen.Split("\nTestCardRotation2\n").Skip(1).ToArray();
                Assert.Contains("  KickButton\n  charName label=\"Leon\"\n  charDesc label=\"Leon history\"", cards[0]);
                Assert.Contains("  KickButton\n  charName label=\"Kaia\"", cards[1]);
                Assert.Contains("  Pivot\n  charName label=\"???\"\n  charDesc label=\"Coming soon.\"", cards[2]);   // no kick button
                // Only the text before the pivot's transform line is kept, so the check concerns
                // the kick's dump, which must end in empty lines with no prompt shown.
                Assert.EndsWith("functionsOnKick\n\n\n", cards[2].Substring(0, cards[2].IndexOf("TestCardRotation2/Pivot")));   // Kick: no question
                Assert.Contains("  KickButton\n  charName label=\"Mireu\"", cards[3]);
                Assert.Contains("sysMsgUI\n  label label=\"생성하시겠습니까?\"", cards[3]);
                Assert.EndsWith("nick label=\"Newbie\"\n\n", screen);                                        // back in the Lobby
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheTapSceneHidesAndShowsTheAttachedUIByATouchOnTheHero()
        {
            var server = Play.StartServer();
            try
            {
                string screen = Play.InLobby(server, Play.Script("tools-tap")).Replace("\r", "");
                Assert.DoesNotContain("[Exception]", Play.Errors);
                // Each piece starts right after a parentAttachedUI header, so its first line is
                // either the first attached child or an empty line when nothing is attached.
                string[] views = screen.Split("parentAttachedUI\n").Skip(1).ToArray();
                Assert.StartsWith("  HPBar_Mob(Clone)", views[0]);
                Assert.StartsWith("\n", views[1]);                   // the hero touched: hidden
                Assert.StartsWith("\n", views[2]);                   // no ally at the corner: unchanged
                Assert.StartsWith("  HPBar_Mob(Clone)", views[3]);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheNetworkSampleLogsInAsItsGuestAndLogsTheAccountsHeroes()
        {
            var server = Play.StartServer();
            try
            {
                // The extra argument starts the player in the ToolSample scene directly. No save
                // or data folder is passed, and no login script runs before the sample's own.
                Play.Run(server, Play.Script("tools-sample"), null, null, " --scene ToolSample");
                Assert.DoesNotContain("[Exception]", Play.Errors);
                var a = server.Accounts.Find("sampleguest2222");
                Assert.NotNull(a);
                // The heroes are checked in the error log, where they appear as id: id lines in
                // ascending id order.
                Assert.Contains("101: 101\n102: 102\n103: 103\n104: 104", Play.Errors.Replace("\r", ""));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheBundleHarnessDownloadsThePatchByItsOnGUIButtonAndMakesAndDestroysItsObjects()
        {
            var server = Play.StartServer();
            string save = Directory.CreateTempSubdirectory("torvaria-save").FullName;
            try
            {
                // The run has no Lobby login, and the temporary save folder is where the
                // downloaded patch files are looked for afterwards.
                string screen = Play.Run(server, Play.Script("tools-bundle"), save).Replace("\r", "");
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.Contains("GUI: Load Asset | AssetBundleLoad | Resouces.Load | UnLoadAssebBundle | DestroyObj", screen);
                Assert.Contains("GUI: Complete | AssetBundleLoad", screen);
                Assert.True(File.Exists(Path.Combine(save, "AssetBundleDependencyInfo.xml")));
                Assert.True(File.Exists(Path.Combine(save, "PatchTable.xml")));
                // The first StringTable dump must list two objects named New Game Object, and the
                // later one none.
                string[] dumps = screen.Split("\nStringTable\n").Skip(1).ToArray();
                Assert.Equal(2, Regex.Matches(dumps[0], "^New Game Object$", RegexOptions.Multiline).Count);
                Assert.DoesNotContain("New Game Object", dumps[1]);
            }
            finally { server.Stop(); Directory.Delete(save, true); }
        }
    }
}
