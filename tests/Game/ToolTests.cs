using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Game
{
    // The developers' tools in their test scenes (player/tools-*.txt after player/login.txt: `scene NAME` loads a
    // test scene of the scene table, `fire` presses the editor's buttons).
    public class ToolTests
    {
        /// The run threw nowhere in these classes (the Lobby's own exceptions on the way in are the Lobby's).
        static void NoExceptionIn(string _classes)
        {
            // [^\[]*? keeps the match inside one exception's text, up to the next bracketed log
            // line, so a frame of a later exception doesn't count. The optional Torvaria. prefix
            // also matches namespaced frames. _classes is put into the pattern as-is, so it must
            // be a regex alternation of plain names.
            Assert.DoesNotMatch("\\[Exception\\][^\\[]*?\\bat (Torvaria\\.)?(" + _classes + ")", Play.Errors);
        }

        [Fact]
        public void TheExportSceneWritesTheCharacterStatsAndThePowerCurves()
        {
            var server = Play.StartServer();
            string save = Directory.CreateTempSubdirectory("torvaria-save").FullName;
            try
            {
                // The two scripts are joined with a newline and run as one session.
                Play.Run(server, Play.Script("login") + "\n" + Play.Script("tools-export"), save);
                NoExceptionIn("Export|Verification|LogInGameUI|DebugLog|LeaderListUI");
                string[] stats = File.ReadAllLines(Path.Combine(save, "CharacterStat.csv"));
                Assert.StartsWith("ID,PREFAB_NAME,LEVEL,GRADE,RARITY,DMG_PHYSICAL,", stats[0]);
                // The rows must be in id order, heroes then guardians, so stats[9], the ninth data
                // row, is 205.
                Assert.Equal(new[] { "101", "102", "103", "104", "201", "202", "203", "204", "205", "206" }, stats.Skip(1).Select(l => l.Split(',')[0]));
                Assert.StartsWith("205,Guardian_FlameWitch,10,2,1,", stats[9]);
                string[] power = File.ReadAllLines(Path.Combine(save, "Power.csv"));
                Assert.Equal("Level,101,201,205", power[0]);
                Assert.Equal(6, power.Length);                       // levels 1..5
                // Column 3 is character 205, the last id of the header.
                int[] witch = power.Skip(1).Select(l => int.Parse(l.Split(',')[3])).ToArray();
                // The growth must be strict: an equal power at two levels fails.
                for (int i = 1; i < witch.Length; i++) Assert.True(witch[i] > witch[i - 1]);   // power grows with the level
            }
            finally { server.Stop(); Directory.Delete(save, true); }
        }
    
        [Fact]
        public void TheTableCheckReportsARowBrokenOnPurposeInTheDebugLogWindow()
        {
            var server = Play.StartServer();
            string data = Play.DataCopy();
            try
            {
                string stages = Path.Combine(data, "Datas", "Table_StageStatus.txt");   // stage 2 drops an item no table has
                // The neighbouring tab-separated cells pin the replacement to stage 2's row, since
                // 101002 alone could match other cells. The file is written back as UTF-16.
                File.WriteAllText(stages, File.ReadAllText(stages).Replace("\t101002\t3000001\t2000202\t", "\t99999\t3000001\t2000202\t"), System.Text.Encoding.Unicode);
                string screen = Play.Run(server, Play.Script("login") + "\n" + Play.Script("tools-verify"), null, data);
                NoExceptionIn("Export|Verification|LogInGameUI|DebugLog|LeaderListUI");
                // views[0] is the text before the first window dump. views[1] is the window on its
                // Error filter, and views[2] is the window after switching to All.
                string[] views = screen.Split("\nLogInGameUI\n");
                Assert.Contains("mFillteringName label=\"Error\"", views[1]);
                Assert.Contains("Error : 7항의 ID: 2번 Stage drop_item_id_01의 99999가 없습니다.", views[1]);
                Assert.DoesNotContain("번 Stage drop_item_id_01의 101001", views[1]);   // stage 1's drop is in the item table
                Assert.Contains("mFillteringName label=\"All\"", views[2]);
            }
            finally { server.Stop(); Directory.Delete(data, true); }
        }
    

        [Fact]
        public void TheMobileCheatGivesTheTestAccountWhatItAsksUntilTheUnpaidCrystals()
        {
            var server = Play.StartServer();
            try
            {
                // This is the server's own account object, so the changes of both runs below show
                // in it.
                var a = Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("tools-cheat"));
                Assert.Contains("teamLevel label=\"1\"", screen);                 // not a development build: no cheat
                Assert.Equal(1, a.TeamLevel);
                Assert.False(a.Items.ContainsKey(2000201));
                Assert.Equal(6, a.Items[5000001]);                                 // the Lobby's item cheat checks no build
                Assert.Matches("Icon sprite=Icon_Item_5000001\n(.*\n){2}    Count label=\"x6\"", screen);   // 3 and 3 added in the bag

                // The second run uses the same account as the first, so item counts add to what
                // the first run left (6 held, 6 more).
                screen = Play.Run(server, Play.Script("login") + "\n" + Play.Script("tools-cheat"), null, null, " --development");
                NoExceptionIn("ServantTest|SevantTestMobileCheat|TopMenuUpperObject");
                Assert.Contains("teamLevel label=\"60\"", screen);                // 80 asked, the Level table ends at 60
                Assert.Contains("cash label=\"100\"", screen);                    // the crystals were refused, the chain stopped
                Assert.Equal(60, a.TeamLevel);
                Assert.Equal(100, a.Items[2000201]);                               // soul stones of each guardian
                Assert.Equal(100, a.Items[2000104]);
                Assert.Equal(10000, a.Gold);                                       // the gold step comes after the crystals
                Assert.Equal(12, a.Items[5000001]);
                Assert.Matches("Icon sprite=Icon_Item_5000001\n(.*\n){2}    Count label=\"x12\"", screen);   // 6 held, 6 added
                Assert.False(a.Items.ContainsKey(7000004));                        // an item the table lacks
            }
            finally { server.Stop(); }
        }
    

        [Fact]
        public void ThePreviewSceneShowsTheScenarioThePatchScreenAndALoadingImage()
        {
            var server = Play.StartServer();
            try
            {
                string screen = Play.InLobby(server, Play.Script("tools-preview"));
                NoExceptionIn("TestScenarioScene|TestPatchUI|TestLoadingCanvas|PatchUI|LoadingImage|ScenarioSceneSystem");
                Assert.Contains("charName label=\"마을 장로\"", screen);          // group 1: the elder (character 4001)
                Assert.Contains("portrait texture=Portrait_4001", screen);
                // (.*\n)* lets any children sit between PatchUI and the movie. \d accepts any
                // one-digit movie prefab.
                Assert.Matches("PatchUI\\(Clone\\)\n(.*\n)*  moviePrefabs\\d\\(Clone\\)", screen);   // a movie playing
                Assert.Contains("  LoadingImageTest(Clone)", screen);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheArenaSimulatorFightsEachTankerOfTheClassToItsEndAndWritesACsvPerTestedCharacter()
        {
            var server = Play.StartServer();
            string save = Directory.CreateTempSubdirectory("torvaria-save").FullName;
            try
            {
                string screen = Play.Run(server, Play.Script("tools-arena"), save);   // the arena scene played alone: no login
                NoExceptionIn("Arena|HPBar|RefInGameUI|ExportCharacterStat");
                // Either tanker of the class may stand in the first slot.
                Assert.Matches("allyPos0\\n    (Hero_Leon|Guardian_IronGolem)\\(Clone\\)", screen);
                Assert.Matches("allyTeamInfo\\n(.*\\n)*?    hpGauge sprite=- fill=0\\.\\d+", screen);     // 30 s in: the first fight's hits land
                foreach (string id in new[] { "101", "201" })
                {
                    string[] csv = File.ReadAllLines(Path.Combine(save, id + ".CSV"));
                    Assert.Equal("TestID," + id, csv[0]);
                    // The CSV's layout is fixed by row: the test id at 0, the class at 3, the
                    // level at 5, the fight header at 13, and the fights from 14.
                    Assert.Equal("Class,PhyiscalTanker", csv[3]);
                    Assert.Equal("Level,10", csv[5]);
                    Assert.Equal("ENEMY_ID,NAME,WIN_RATE,AVR_HPRATE,ENMY_AVR_HPRATE,TIMEOVER,HPRATE_1,ENEMY_HPRATE_1", csv[13]);
                    // each other of the class, and itself (the self check compares two table reads): each fight ended on its own,
                    // one side wiped out and the other left with HP (no time-over in the arena)
                    Assert.Equal(new[] { "101", "201" }, csv.Skip(14).Select(l => l.Split(',')[0]).OrderBy(x => x));
                    foreach (string row in csv.Skip(14))
                    {
                        // Skip(6) keeps only the per-fight HP rates, from HPRATE_1 on. The win
                        // rate and the averages are not checked.
                        float[] rates = row.Split(',').Skip(6).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                        Assert.Equal(0f, rates.Min());
                        Assert.InRange(rates.Max(), 0.1f, 100f);
                        // Column 5 is TIMEOVER, so it must be "0" in every fight.
                        Assert.Equal("0", row.Split(',')[5]);
                    }
                }
            }
            finally { server.Stop(); Directory.Delete(save, true); }
        }

        [Fact]
        public void TheGearCountWritesTheItemsAndMaterialsTheGuardiansNeed()
        {
            var server = Play.StartServer();
            string save = Directory.CreateTempSubdirectory("torvaria-save").FullName;
            try
            {
                Play.Run(server, Play.Script("login") + "\n" + Play.Script("tools-equipcount"), save);
                NoExceptionIn("Verification|ABDR");
                string[] items = File.ReadAllLines(Path.Combine(save, "필요한아이템갯수.txt"));
                Assert.Equal("ID,Name,Count", items[0]);
                Assert.Contains("101001,일반 투구,2", items);        // rarity 1 of Leon and of the Golem
                Assert.Contains("102001,희귀 투구,4", items);        // rarities 2 and 3 of both
                Assert.Contains("103006,영웅 무기,2", items);
                // The header plus 18 item rows.
                Assert.Equal(19, items.Length);
                string[] materials = File.ReadAllLines(Path.Combine(save, "필요한하위아이템갯수.txt"));
                Assert.Contains("7000001,철광석,288", materials);    // the ore in the rare and heroic pieces' recipes
                Assert.Contains("101001,일반 투구,16", materials);
            }
            finally { server.Stop(); Directory.Delete(save, true); }
        }

        [Fact]
        public void TheGearCountReportsACellBrokenOnPurposeWithItsRowAndColumn()
        {
            var server = Play.StartServer();
            string data = Play.DataCopy();
            string save = Directory.CreateTempSubdirectory("torvaria-save").FullName;
            try
            {
                string slots = Path.Combine(data, "Resources", "Verification", "ServantSlot.txt");   // the Golem's rarity 2: a letter O in an id
                // The character and rarity cells are part of the match so that only that one row
                // changes.
                File.WriteAllText(slots, File.ReadAllText(slots).Replace("201\t2\t102003\t102004\t", "201\t2\t102003\t1O2004\t"));
                string screen = Play.Run(server, Play.Script("login") + "\n" + Play.Script("tools-equipcount"), save, data);
                // The error names the column and the bad cell as read, then its position.
                Assert.Contains("! Invalid Type Casting: item2_id, 1O2004 (46,4)", screen);
                // A bad cell stops the count before anything is written, so no partial file is
                // left.
                Assert.False(File.Exists(Path.Combine(save, "필요한아이템갯수.txt")));
            }
            finally { server.Stop(); Directory.Delete(data, true); Directory.Delete(save, true); }
        }

        [Fact]
        public void TheBattleTestSceneDrivesTheHerosSkillsWithHotKeysAndLogsItsActions()
        {
            var server = Play.StartServer();
            try
            {
                string screen = Play.InLobby(server, Play.Script("tools-battle"));
                NoExceptionIn("SkillHotKey|ManualSkillHotKey|AHotKeyController|ActionAgentViewer|ActionHistoryLogger|AIController|ActionController");
                Assert.Matches("parent\\n  Hero_Leon\\(Clone\\)", screen);                    // stage 1-1's level, the party's hero
                Assert.Matches("OnStartAction: Hero_Leon\\(Clone\\)\\d+, Mob_Goblin\\(Clone\\)", Play.Errors);   // the viewer's console
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheEffectAreaDrawersDrawTheHerosLastEffectAsTheEditorsGizmos()
        {
            var server = Play.StartServer();
            try
            {
                string screen = Play.InLobby(server, Play.Script("tools-effectarea"));
                NoExceptionIn("DrawEffectArea|AutoDrawEffectArea|ActionEffectManager");
                // The check starts from the first DrawEffectArea dump. Its target line is followed
                // directly by a blank line, so no gizmo has been drawn.
                Assert.StartsWith("DrawEffectArea\n  target\n\n", screen.Substring(screen.IndexOf("DrawEffectArea")));   // no effect yet
                // the hero's blow: its circle around the forward point, the auto drawer's twice as wide in green, at each dump (after
                // its first blow, its second, then after the skill's key), and a targeting effect's sphere: of the first two blows one
                // at most is Power Blow (8 s cool time, no sphere), the other a normal blow
                var draws = System.Text.RegularExpressions.Regex.Matches(screen, "DrawEffectArea\n  gizmo WireSphere at (\\(.*\\)) radius ([\\d.]+) RGBA\\(1.000, 1.000, 1.000, 1.000\\)\n  target\n\n"
                    + "AutoDrawEffectArea\n  gizmo WireSphere at (\\(.*\\)) radius ([\\d.]+) RGBA\\(0.000, 1.000, 0.000, 1.000\\)\n(  gizmo Sphere at (\\(.*\\)) radius 1 RGBA\\(0.000, 1.000, 1.000, 1.000\\)\n)?");
                Assert.Equal(3, draws.Count);
                foreach (System.Text.RegularExpressions.Match m in draws)
                {
                    // Groups 1 and 3 are the two drawers' centres, and they must be equal. Groups
                    // 2 and 4 are the radii, and the auto drawer's must be exactly double, e.g.
                    // 1.5 and 3.
                    Assert.Equal(m.Groups[1].Value, m.Groups[3].Value);
                    Assert.Equal(2 * float.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture), float.Parse(m.Groups[4].Value, System.Globalization.CultureInfo.InvariantCulture));
                    // Group 5 is the optional targeting sphere, and group 6 its centre, which must
                    // be the blow's centre.
                    if (m.Groups[5].Success) Assert.Equal(m.Groups[1].Value, m.Groups[6].Value);
                }
                // At least one of the first two dumps must carry the sphere, so at least one of
                // the first two blows is a normal blow.
                Assert.Contains(draws.Take(2), m => m.Groups[5].Success);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheCreatureCounterCountsTheCreaturesOfTheSpawnersUnderIt()
        {
            var server = Play.StartServer();
            try
            {
                string screen = Play.InLobby(server, Play.Script("tools-creaturecounter"));
                NoExceptionIn("CreatureCounter|ASpawner|ABaseSpawner|Spawner");
                // The counts are in dump order, one per `CreatureCounter num=` line.
                int[] counts = System.Text.RegularExpressions.Regex.Matches(screen, "CreatureCounter num=(\\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
                Assert.Equal(7, counts.Length);
                Assert.Equal(new[] { 0, 2 }, counts.Take(2));                  // before the spawner's delay, then its two goblins (before a blow)
                Assert.Matches("CreatureCounter\n  Spawner\n    Mob_Goblin\\(Clone\\)\\d+\n(    .*\n)*    Mob_Goblin\\(Clone\\)", screen);
                for (int i = 2; i < counts.Length; i++) Assert.True(counts[i] <= counts[i - 1]);   // the hero kills them: never more
                Assert.True(counts[6] < 2);                                     // one or both dead by then (the first fell 7.5-16 s in, in 30 runs)
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheItemSheetListsTheItemsShopsSellWithAnIconEach()
        {
            var server = Play.StartServer();
            // The exporter writes above the data folder, so a temporary root keeps those writes
            // inside it. ItemList.txt lands in root, two levels above Assets.
            string root = Directory.CreateTempSubdirectory("torvaria-project").FullName;   // the exporter writes above the data folder
            string data = Path.Combine(root, "proj", "Assets");
            try
            {
                Play.DataCopy(data);
                // The icons are written into root/Test, which is created before the run.
                Directory.CreateDirectory(Path.Combine(root, "Test"));
                Play.Run(server, Play.Script("login") + "\n" + Play.Script("tools-itemsheet"), null, data);
                NoExceptionIn("ExportItemInfo|ItemSlot");
                string[] sheet = File.ReadAllLines(Path.Combine(root, "ItemList.txt"));
                Assert.Equal("Name\tDesc\tIcon", sheet[0]);
                Assert.Contains("일반 투구\t일반 투구입니다.\t101001.jpg", sheet);
                Assert.Contains("소탕권\t3성 클리어한 스테이지를 즉시 완료합니다.\t5000001.jpg", sheet);
                Assert.DoesNotContain(sheet, l => l.EndsWith("\t120001.jpg") || l.EndsWith("\t9100001.jpg"));   // sold nowhere; a soul card
                // There are 50 items and one icon each, so the row count and the jpg count must
                // match.
                Assert.Equal(50, sheet.Length - 1);
                Assert.Equal(50, Directory.GetFiles(Path.Combine(root, "Test"), "*.jpg").Length);
            }
            finally { server.Stop(); Directory.Delete(root, true); }
        }
    }
}
