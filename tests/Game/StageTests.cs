/*
 * Two kinds of tests check the stage features. The first kind starts a server, seeds an account
 * through Play.Account, plays a named script in the lobby with Run, and then checks both the
 * dumped screen text and the account's fields; each of these stops its server in a finally block.
 * The second kind builds a Server straight from the Datas folder and sends single requests through
 * Ask, with no screen at all, checking the result code and the account changes. NoErrors reads
 * Play.Errors after a run to look for stack frames from the stage screens.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Torvaria.GameServer;
using Xunit;

namespace Tests.Game
{
    // The world map, stage start, repeat battles, sweeps and hard stage resets through the start program (player/stage-*.txt).
    public class StageTests
    {
        /// <summary>
        /// Plays one script and returns the screen dump; when TORVARIA_TEST_OUT names a folder, it
        /// also saves the dump and the error log there, split by a dashed line, in a file named
        /// after the script (for example stage-sweep.txt).
        /// </summary>
        static string Run(Server _server, string _script)
        {
            string screen = Play.InLobby(_server, Play.Script(_script));
            string dir = System.Environment.GetEnvironmentVariable("TORVARIA_TEST_OUT");
            if (dir != null) File.WriteAllText(Path.Combine(dir, _script + ".txt"), screen + "\n----\n" + Play.Errors);
            return screen;
        }

        /// No exception from the screens of these jobs.
        static void NoErrors()
        {
            // Each name is searched as a stack frame "at Torvaria.<name>."; the Replace keeps
            // "Torvaria.Party" from becoming "at Torvaria.Torvaria.Party.".
            foreach (string ui in new[] { "StageSelectUI", "WorldMapUI", "WorldMapSlot", "StageUI", "StageSlot", "StageInfoPanelUI", "RaidEndUI", "RaidEndInfoUI",
                                          "CleanUpInfoMsgUI", "PartyInfoUI", "PartySettingInfoUI", "PartyGuardianSlot", "Torvaria.Party" })
                Assert.DoesNotContain("at Torvaria." + ui.Replace("Torvaria.", "") + ".", Play.Errors);
        }

        [Fact]
        public void APartyIsEditedFilteredByClassSavedAsATeamAndAnotherTeamStartsTheStage()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                // Gives the account three extra guardians so the party screen has members to add,
                // filter by class and take out.
                foreach (int g in new[] { 201, 203, 205 }) a.Guardians[g] = new Guardian { No = g };
                string screen = Run(server, "party-edit");
                NoErrors();
                Assert.Contains("Member2\n  Icon sprite=Icon_Guardian_IronGolem", screen);
                Assert.Contains("Member3\n  Icon sprite=Icon_Guardian_FlameWitch", screen);
                // The party total with the hero and two guardians; the later 2002 is the same
                // party after one guardian is removed.
                Assert.Contains("mPower label=\"2568\"", screen);                    // hero and two guardians
                Assert.Contains("mSortLabel label=\"탱커\"", screen);
                // Looks only at the 1200 characters after the sort label, so a third cell with an
                // icon there would mean a third unit passed the filter.
                Assert.DoesNotContain("m_CellPrefab_2\n    mIcon", screen.Substring(screen.IndexOf("mSortLabel label=\"탱커\""), 1200)); // tankers: Leon, Iron Golem
                Assert.Contains("mPower label=\"2002\"", screen);                    // Flame Witch off
                Assert.Contains("label label=\"영웅이 없습니다.\"", screen);
                Assert.Contains("Member1\n  Icon sprite=Icon_Hero_Kaia", screen);
                Assert.Contains("BtnEnterLabel label=\"팀 설정 완료\"", screen);          // the stage party is a team setting
                Assert.Contains("label label=\"팀 저장\"", screen);                      // saving the team asked
                Assert.Contains("Member1\n  Rarity", screen);                            // team 2 empty at first
                Assert.Contains("mPower label=\"1718\"", screen);                      // Leon and Blade Wolf
                // The begun stage's party is the second team's two members, not the first team
                // that was edited.
                Assert.Equal(new[] { 101, 203 }, a.BegunStages.Values.Single().Guardians); // team 2 chosen

            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheWorldMapShowsTheReachedWorldsStagesWarnsOfLockedWorldsAndSwitchesMode()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                // Stars on stages 1 to 10 clear every stage of world 1, so world 2 is the reached
                // world and its 2-1 is open.
                for (int st = 1; st <= 10; st++) a.StageStars[st] = 2;
                // Stage 1 is raised to three stars and stage 2 lowered to one, so the world 1
                // slots show different star counts.
                a.StageStars[1] = 3;
                a.StageStars[2] = 1;
                // Team level 10 sits below the level 15 that hard mode needs, which brings up the
                // team-level notice.
                a.TeamLevel = 10;
                string screen = Run(server, "stage-world");
                NoErrors();
                Assert.Matches("World01\\n\\s+mName label=\"숲의 땅\"", screen);
                Assert.Matches("World02\\n\\s+mName label=\"불의 사막\"\\n\\s+mSelectName label=\"불의 사막\"\\n\\s+mWorldMap", screen);
                Assert.Matches("World03\\n\\s+mName label=\"얼음 산맥\"\\n\\s+mSelectName label=\"얼음 산맥\"\\n\\s+mLockObject", screen);
                // world 2 picked (the reached one): 2-1 to play, 2-2 on locked
                Assert.Matches("mName label=\"바위 언덕\"\\n\\s+mStageNum label=\"2 - 1\"\\n\\s+mBtnObj\\n", screen);
                Assert.Matches("mStageNum label=\"2 - 2\"\\n\\s+mLockObj\\n", screen);
                // world 1 (shown first): 1-1 three stars, 1-2 one star
                Assert.Matches("mStageNum label=\"1 - 1\"\\n\\s+mBtnObj\\n\\s+mClearObj\\n.*\\n\\s+Star1\\n\\s+Star2\\n\\s+Star3\\n", screen);
                Assert.Matches("mStageNum label=\"1 - 2\"\\n\\s+mBtnObj\\n\\s+mClearObj\\n.*\\n\\s+Star1\\n\\s+mStageSlot", screen);
                Assert.Contains("label label=\"업데이트가 필요합니다.\"", screen);     // world 3 not reached
                Assert.Contains("label label=\"팀 15 편성 가능\"", screen);            // hard mode at team level 15
                Assert.Matches("mName label=\"심연 6\"", screen);                        // hell mode's six stages, the last the boss's
                Assert.Matches("mImage sprite=Icon_Boss_OgreChief", screen);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void AStageIsInspectedAndStartedWithThePartyItsLeavesPaidAndDropsKept()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                // With 10 leaves and a 6-leaf stage, one start succeeds and leaves 4, which is too
                // few for a second start.
                a.Ticket = 10;
                string screen = Run(server, "stage-start");
                NoErrors();
                Assert.Contains("label label=\"이전 스테이지를 먼저 클리어하세요.\"", screen);   // 1-2 before 1-1
                Assert.Contains("mStageName label=\"숲의 관문\"", screen);
                Assert.Contains("mTicketCount label=\"6\"", screen);
                Assert.Contains("_ItemImg sprite=Icon_Item_3000001", screen);                   // a drop
                Assert.Contains("Icon sprite=Icon_Mob_OrcArcher", screen);                      // a monster
                Assert.Contains("label label=\"수호자가 없습니다.\"", screen);                   // free guardian slots: asked
                // The leaves counter shows the 4 left and the 61 beside it.
                Assert.Contains("ticket label=\"4[626262]/[409FFF]61\"", screen);
                Assert.Contains("label label=\"행동력이 부족합니다.\"", screen);                 // 4 leaves, the stage takes 6
                Assert.Equal(4, a.Ticket);
                // Single fails unless exactly one stage was begun, so the refused second start
                // left no record.
                BegunStage begun = a.BegunStages.Values.Single();
                Assert.Equal(1, begun.StageNo);
                Assert.Equal(new[] { 101 }, begun.Guardians);
                Assert.Contains("Level_Stage_01_01(Clone)", screen);                             // the stage's scene (the battle's) loaded
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void ARepeatBattleStartsTheStageAgainUntilStopped()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                // Three stars on stages 1 and 2 let the script start stage 2, which is 1-2, and
                // skip the scenes played on first clears.
                a.StageStars[1] = 3; a.StageStars[2] = 3;                           // past the opening and stage 1's cutscene
                a.Quests.Remove(1001); a.QuestRewards.Add(1001); a.Quests[1002] = 0; // the 1-1 achievement taken: tutorial 2 is over
                string screen = Run(server, "stage-repeat");
                NoErrors();
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.Contains("label label=\"자동 진행\"", screen);
                // Splitting on the scene line and subtracting one counts how often the 1-2 scene
                // was loaded.
                Assert.Equal(2, screen.Split("\nLevel_Stage_01_02(Clone)\n").Length - 1);   // the battle, then the second start's
                Assert.Contains("mStageName label=\"", screen);                     // back at the stage after the result
                Assert.Contains("label label=\"돌아가기\"", screen);
                Assert.Equal(2, a.BegunStages.Count);       // two starts; stopped before the third
                // Two starts at 6 leaves each take 12 from the account's 61.
                Assert.Equal(61 - 12, a.Ticket);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void SweepingAClearedStageOnceAndThreeTimesShowsEachRunAndRefusesWithoutTickets()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.StageStars[1] = 3;
                // Five sweep tickets pay for one single sweep and one triple sweep (4 in all),
                // which leaves 1 for the refused second triple.
                a.Items[StageHandlers.CleanTicket] = 5;
                // 26 leaves minus four runs at 6 each leaves 2, so the last single sweep is
                // refused for leaves and not for tickets.
                a.Ticket = 26;
                // Gold and leaves are read before the script runs so the later checks can be
                // written as differences.
                int gold = a.Gold, leaves = a.Ticket;
                string screen = Run(server, "stage-sweep");
                NoErrors();
                Assert.Contains("mRaidTicketCount label=\"x5\"", screen);
                Assert.Contains("indexLabel label=\"3 개\"", screen);        // three run cards, then the potions
                Assert.Contains("indexLabel label=\"경험치 물약\"", screen);
                Assert.Contains("goldLabel label=\"120\"", screen);
                Assert.Contains("mRaidTicketCount label=\"x1\"", screen);
                Assert.Contains("label label=\"소탕권이 없습니다.\"", screen); // x3 again with one ticket
                Assert.Contains("label label=\"행동력이 부족합니다.\"", screen); // x1 with 2 leaves
                // The lobby gold shown after the four runs' 4 × 120.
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
                // Team level 15 unlocks hard mode, and stage 1 at three stars clears the normal
                // stage that hard stage 10001 follows.
                a.TeamLevel = 15;
                a.StageStars[1] = 3;
                a.StageStars[10001] = 2;
                // Three entries of three are used, so the stage shows 3/3 and the script buys the
                // entries back.
                a.StageEntries[10001] = 3;
                string screen = Run(server, "stage-hardreset");
                Assert.Contains("mName label=\"숲의 관문 (어려움)\"", screen);
                Assert.Contains("mEnterCount label=\"0/3\"", screen);
                // The refill offer with its price and the day's count, one reset at VIP 0.
                Assert.Contains("(10 크리스탈 사용) (0/1)", screen);
                Assert.Contains("mEnterCount label=\"3/3\"", screen);
                Assert.Contains("cash label=\"90\"", screen);
                Assert.Contains("VIP가 되어 혜택을 받으세요!", screen);
                NoErrors();
                // After the reset the entries drop to 0 and one reset is recorded for the day.
                Assert.Equal(0, a.StageEntries[10001]);
                Assert.Equal(1, a.StageResets[10001]);
                // The reset's 10 crystals come out of the account's 100.
                Assert.Equal(100 - 10, a.Jewel);
            }
            finally { server.Stop(); }
        }
    

        [Fact]
        public void TheWorldMapsStagesLoadTheirBattlesAndAreFoughtInEachMode()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                // Every stage of world 1 and hard 1-1 are cleared, so 1-3, 2-1, hard 1-2 and hell
                // 1 can all be started.
                for (int st = 1; st <= 10; st++) a.StageStars[st] = 3;
                a.StageStars[10001] = 3;
                a.Quests.Remove(1001); a.QuestRewards.Add(1001); a.Quests[1002] = 0;   // the 1-1 achievement taken: no lobby tutorial
                a.TeamLevel = 15;
                // Raising guardian 101, the party's hero, to level 60 lets each of the four
                // battles be won.
                a.Guardians[101].Level = 60;                                            // a hero who wins each fight
                // Carriage returns are removed so the patterns below can match on "\n" alone.
                string screen = Run(server, "stage-modes").Replace("\r", "");
                NoErrors();
                Assert.DoesNotContain("[Exception]", Play.Errors);
                // Each stage screen begins a new part; part 0 comes before the first stage, so 5
                // parts means four stage screens.
                string[] stages = screen.Split("mStageName label=");
                Assert.Equal(5, stages.Length);
                Assert.StartsWith("\"고블린 야영지\"", stages[1]);                             // 1-3: its scene, its rows (a goblin, an archer)
                // The scene's dump lists spawn row 1 with its points sp0 and sp1, each with the
                // monster it holds.
                Assert.Matches("Level_Stage_01_03\\(Clone\\)\n(  .*\n)*  1\n    sp0\n      Mob_Goblin(.*\n)*    sp1\n      Mob_OrcArcher", stages[1]);
                Assert.Contains("mGold label=\"160\"", stages[1]);                            // won: the stage's gold
                Assert.Contains("label label=\"이전 스테이지를 먼저 클리어하세요.\"", stages[1]);   // 2-2 before 2-1
                Assert.StartsWith("\"바위 언덕\"", stages[2]);                                  // 2-1
                Assert.Contains("Level_Stage_02_01(Clone)", stages[2]);
                Assert.Contains("mGold label=\"320\"", stages[2]);
                Assert.StartsWith("\"이끼 낀 길 (어려움)\"", stages[3]);                        // hard 1-2 in 1-2's level
                Assert.Contains("Level_Stage_01_02(Clone)", stages[3]);
                // The label level of 12 is the rows' level 2 plus hard mode's 10.
                Assert.Contains("level label=\"Lv.12\"", stages[3]);                       // its rows' goblins at level 2, and hard mode's ten
                Assert.Contains("mGold label=\"380\"", stages[3]);
                Assert.StartsWith("\"심연 1\"", stages[4]);                                    // hell 1: three goblins, then the boss
                // Counts goblins only from the hell scene up to the next blank line, so monsters
                // listed further down the dump are not counted.
                Assert.Equal(3, Regex.Matches(stages[4].Substring(0, stages[4].IndexOf("\n\n", stages[4].IndexOf("Level_Stage_Hell_01"))), "\n      Mob_Goblin").Count);
                Assert.Contains("Boss_OgreChief(Clone)", stages[4]);
                Assert.Contains("mGold label=\"900\"", stages[4]);
                Assert.Contains("gold label=\"11,760\"", stages[4]);
                // Each of the four won battles leaves exactly one /Stage/End line in the log.
                Assert.Equal(4, Play.Errors.Split('\n').Count(l => l.Contains("/Stage/End")));
                // The stages fought, 1-3 (3), 2-1 (11), hard 1-2 (10002) and hell 1 (9001), all
                // have stars recorded.
                Assert.True(new[] { 3, 11, 10002, 9001 }.All(a.StageStars.ContainsKey));
                // No run is left open once the four battles have ended.
                Assert.Empty(a.Runs);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void HellModesListShowsTheWonStagesStarsAndStartsTheNextOne()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                for (int st = 1; st <= 10; st++) a.StageStars[st] = 3;
                // Hell 1 at three stars and hell 2 at two stars make hell 3 the next one to start
                // and hell 4 a locked stage.
                a.StageStars[9001] = 3;
                a.StageStars[9002] = 2;
                a.TeamLevel = 15;
                string screen = Run(server, "stage-hell").Replace("\r", "");
                NoErrors();
                // The added leading "\n" lets the check also cover the first line of the dump.
                Assert.DoesNotContain("\n! ", "\n" + screen);
                Assert.Matches("mStageNum label=\"1 - 1\"(\n    .*)*\n    Star1\n    Star2\n    Star3\n  mHellStageSlot", screen);    // hell 1: three stars
                Assert.Matches("mStageNum label=\"1 - 2\"(\n    .*)*\n    Star1\n    Star2\n  mHellStageSlot", screen);               // hell 2: two
                Assert.DoesNotContain("mStageName label=\"심연 4\"", screen);               // hell 4, locked: its tap opens nothing
                Assert.Contains("mStageName label=\"심연 3\"", screen);                      // hell 3 started
                Assert.Contains("Level_Stage_Hell_03(Clone)", screen);
                // The tap on the locked hell 4 began nothing, so the only begun stage is hell 3.
                Assert.Equal(9003, a.BegunStages.Values.Single().StageNo);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheBattleScenesAndLevelsAreTheTablesOneRuleAKindAndTheTutorialsStaysOut()
        {
            // No started server is needed here; the tables are read from the Datas folder beside
            // the test assembly.
            var server = new Server(Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            // The scenes are registered before the scene names are read into the set.
            Player.Scenes.Register();
            var names = UnityEngine.SceneTable.Names.ToHashSet();
            // Keeps the stage rows with ids below 99801 and outside 1001 to 1100 inclusive.
            var stages = server.Tables["StageStatus"].Rows.Where(r => Table.Int(r, "id") < 99801 && (Table.Int(r, "id") < 1001 || Table.Int(r, "id") > 1100)).ToList();
            // Checks that the filter still keeps hell stages, here hell 1.
            Assert.Contains(stages, r => Table.Int(r, "id") == 9001);                               // hell, hard, training, bonus among them
            // Every kept stage except 2995, and every guild stage, must name a registered scene.
            foreach (var r in stages.Where(r => Table.Int(r, "id") != 2995).Concat(server.Tables["Guild_Stage"].Rows))
                Assert.Contains(Table.Str(r, "SceneFile"), names);
            foreach (var r in server.Tables["UnlimitedDungeon"].Rows)
                Assert.Contains(Table.Str(r, "scene_name"), names);
            // The tutorial scene is not in the registered names.
            Assert.DoesNotContain("Stage_Tutorial", names);                                          // named, reached by no start
            // an endless floor's level: the spawn points of the groups its floors name (UDgroupInfo 1: SpawnA; 2: SpawnA, SpawnB)
            string Points(string _level) => string.Join(",", UnityEngine.Resources.Load<UnityEngine.GameObject>(_level).transform.Find("UnlimitedDungeonSpawner")
                .Cast<UnityEngine.Transform>().Select(t => t.name));
            // Level_UD_01 has one spawn point and Level_UD_03 has two, in this order.
            Assert.Equal("SpawnA", Points("Level_UD_01"));
            Assert.Equal("SpawnA,SpawnB", Points("Level_UD_03"));
        }

        // ---- the server's rules (requests answered in-process) ----

        static string Ask(Server _server, Account _a, string _path, params (string, string)[] _form)
        {
            // Each call opens a new session for the account and uses the server's current time, so
            // a later ClockOffset change shows up in the next request.
            var req = new Request { Server = _server, Path = "/" + _path, Now = _server.Now, Session = _server.NewSession(_a) };
            foreach (var (k, v) in _form) req.Form[k] = v;
            // Only the "result" entry of the answer is returned; the tests read every other effect
            // from the account.
            return (string)_server.Answer(req)["result"];
        }

        [Fact]
        public void BeginRefusesAStageWhosePreviousOneIsNotClearedTooFewLeavesOrAnotherPlayersGuardian()
        {
            // No server is started; each request goes straight to Answer.
            var server = new Server(Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = Play.Account(server);
            // Each refused request below leaves the account unchanged, so the next request still
            // starts from the same state.
            Assert.Equal(Results.FAILED, Ask(server, a, "Stage/Begin", ("stage_no", "2"), ("guardians", "[101]")));     // 1 not cleared
            Assert.Equal(Results.FAILED, Ask(server, a, "Stage/Begin", ("stage_no", "1"), ("guardians", "[101,201]"))); // 201 not had
            Assert.Equal(Results.FAILED, Ask(server, a, "Stage/Begin", ("stage_no", "10001"), ("guardians", "[101]"))); // normal 1 not cleared
            a.Ticket = 5;
            Assert.Equal(Results.FAILED, Ask(server, a, "Stage/Begin", ("stage_no", "1"), ("guardians", "[101]")));     // needs 6 leaves
            a.Ticket = 6;
            // With exactly 6 leaves the start succeeds and uses them all.
            Assert.Equal(Results.SUCCEED, Ask(server, a, "Stage/Begin", ("stage_no", "1"), ("guardians", "[101]")));
            Assert.Equal(0, a.Ticket);
            // The drop items chosen at the start are kept on the begun stage, and all of them must
            // belong to the stage's drop set.
            Assert.Subset(new System.Collections.Generic.HashSet<int> { 101001, 3000001, 2000201 }, a.BegunStages.Values.Single().Drops.ToHashSet());
        }

        [Fact]
        public void AHardStageTakesItsEntriesOfTheDayAndSweepsCountAgainstThem()
        {
            var server = new Server(Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = Play.Account(server);
            a.StageStars[1] = 3;
            a.StageStars[10001] = 3;
            a.Items[StageHandlers.CleanTicket] = 10;
            // A triple sweep of the hard stage uses all three of the day's entries, just as three
            // starts would.
            Assert.Equal(Results.SUCCEED, Ask(server, a, "Stage/CleanUp", ("stage_no", "10001"), ("count", "3")));
            Assert.Equal(3, a.StageEntries[10001]);
            // A fourth entry on the same day is refused, whether it is a sweep or a start.
            Assert.Equal(Results.FAILED, Ask(server, a, "Stage/CleanUp", ("stage_no", "10001"), ("count", "1")));     // three a day
            Assert.Equal(Results.FAILED, Ask(server, a, "Stage/Begin", ("stage_no", "10001"), ("guardians", "[101]")));
            // Moving the clock ahead by 86400 seconds puts the next request on the next day, where
            // the entry count starts over.
            server.ClockOffset = 86400;                                                                                 // the next day
            Assert.Equal(Results.SUCCEED, Ask(server, a, "Stage/Begin", ("stage_no", "10001"), ("guardians", "[101]")));
        }

        [Fact]
        public void SweepsNeedThreeStarsATicketEachAndTheLeaves()
        {
            var server = new Server(Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = Play.Account(server);
            a.StageStars[1] = 2;
            a.Items[StageHandlers.CleanTicket] = 2;
            // A sweep needs three stars, so a two-star stage is refused even though tickets are
            // there.
            Assert.Equal(Results.FAILED, Ask(server, a, "Stage/CleanUp", ("stage_no", "1"), ("count", "1")));        // two stars
            a.StageStars[1] = 3;
            // Three sweeps need three tickets and only two are held.
            Assert.Equal(Results.FAILED, Ask(server, a, "Stage/CleanUp", ("stage_no", "1"), ("count", "3")));        // two tickets
            a.Ticket = 11;
            // Two sweeps need 2 × 6 = 12 leaves, one more than the 11 held.
            Assert.Equal(Results.FAILED, Ask(server, a, "Stage/CleanUp", ("stage_no", "1"), ("count", "2")));        // 12 leaves
            // One sweep takes one ticket (2 → 1) and 6 leaves (11 → 5).
            Assert.Equal(Results.SUCCEED, Ask(server, a, "Stage/CleanUp", ("stage_no", "1"), ("count", "1")));
            Assert.Equal(1, a.Items[StageHandlers.CleanTicket]);
            Assert.Equal(5, a.Ticket);
            // The sweep also gives the stage's team experience, which totals 35 here.
            Assert.Equal(35, a.TeamExp);
        }

        [Fact]
        public void AnEntryResetCostsTheCrystalsOfItsRefillRowAndStopsAtTheVipLimit()
        {
            var server = new Server(Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = Play.Account(server);
            a.StageStars[1] = 3;
            // Resets are refused for a hard stage that has no stars yet and for any normal stage.
            Assert.Equal(Results.FAILED, Ask(server, a, "Stage/New", ("stage_no", "10001")));                       // not cleared
            Assert.Equal(Results.FAILED, Ask(server, a, "Stage/New", ("stage_no", "1")));                           // not a hard stage
            a.StageStars[10001] = 1;
            a.StageEntries[10001] = 2;
            a.Jewel = 9;
            // The refill row's price is 10 crystals, one more than the 9 held.
            Assert.Equal(Results.FAILED, Ask(server, a, "Stage/New", ("stage_no", "10001")));                       // costs 10
            a.Jewel = 25;
            Assert.Equal(Results.SUCCEED, Ask(server, a, "Stage/New", ("stage_no", "10001")));
            // 25 − 10 = 15 crystals, and the entries go back to 0.
            Assert.Equal(15, a.Jewel);
            Assert.Equal(0, a.StageEntries[10001]);
            // A second reset on the same day is refused at VIP 0, and no crystals are taken.
            Assert.Equal(Results.FAILED, Ask(server, a, "Stage/New", ("stage_no", "10001")));                       // VIP 0: one a day
            Assert.Equal(15, a.Jewel);
            a.VipLevel = 2;
            // At VIP 2 a second reset is allowed and costs 10 again, taking 15 to 5.
            Assert.Equal(Results.SUCCEED, Ask(server, a, "Stage/New", ("stage_no", "10001")));                      // VIP 2: two a day
            Assert.Equal(5, a.Jewel);
        }
    }
}
