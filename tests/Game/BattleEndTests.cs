/*
 * Drives the game client through scripted sessions against a local server, then checks the screen
 * dump, the logged request paths and the account state. Scripted tests start a server, seed an
 * Account and run a script from the lobby; Play.Errors holds the log where request paths and
 * exceptions show up. The last three tests skip the client and send requests to a fresh Server
 * through Ask, to check the rules for ending, failing and once-only entries. ToHour shifts the
 * server clock so that time-windowed content is open.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Torvaria.GameServer;
using Xunit;

namespace Tests.Game
{
    // Around the battle, through the start program (player/battle-*.txt): the story dialogue in battle, the pause menu's
    // give-up and lobby buttons, and the end and fail requests of each content from the result and game-over screens.
    public class BattleEndTests
    {
        /// <summary>
        /// Runs the named script from the lobby and drops carriage returns so the asserts can match
        /// on \n alone.
        /// </summary>
        static string Run(Server _server, string _script)
        {
            return Play.InLobby(_server, Play.Script(_script)).Replace("\r", "");
        }

        [Fact]
        public void AStageStoryHoldsTheBattleAdvancesByTapsAndIsSkippedOnceCleared()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                // Stage 1 is cleared and tickets are given so the script can play stage 2, whose
                // clear is checked below.
                a.StageStars[1] = 3;
                a.Ticket = 30;
                string screen = Run(server, "battle-story");
                // Splitting on the scenario system's dump line gives one more part than there are
                // dumps, so parts[1] to parts[3] are the screens shown while the story is up.
                string[] parts = screen.Split("scenarioSceneSystem\n");
                Assert.Equal(4, parts.Length);                                  // three dumps while it shows, none in the cutscene or once cleared
                Assert.Equal(1, Play.Errors.Split('\n').Count(l => l.Contains("/Stage/End")));
                Assert.Contains("charName label=\"마을 장로\"", parts[1]);       // scenario group 1
                Assert.Contains("scriptLabels0 label=\"숲에서\"", parts[1]);
                // The backreference needs the same timer text in two dumps, so the clock did not
                // move while the story held the battle.
                Assert.Matches("timer label=\"(2:5[89])\"\n\ntimer label=\"\\1\"", parts[1]);   // the battle's time held
                Assert.Contains("scriptLabels4 label=\"도와주세요!\"", parts[2]);   // a tap: the line's next page
                Assert.Contains("charName label=\"레온\"", parts[3]);           // the next group (2), the hero's answer
                Assert.Contains("portrait texture=Portrait_101", parts[3]);
                Assert.Matches("timer label=\"2:5[0-7]\"\n+timer label=\"2:5[0-7]\"", parts[3]);   // ended: time runs, and again once cleared
                Assert.Equal(3, a.StageStars[2]);
                Assert.Equal(2, Play.Errors.Split('\n').Count(l => l.Contains("/Stage/Begin")));
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Builds a request the way the client would send it, with the account in its session and
        /// the server's current time, and returns the handler's JSON answer.
        /// </summary>
        static JsonObject Ask(Server _server, Account _a, string _path, params (string, string)[] _form)
        {
            var r = new Request { Server = _server, Path = _path, Session = new Session { Account = _a }, Now = _server.Now };
            foreach (var (k, v) in _form) r.Form[k] = v;
            return _server.Answer(r);
        }

        /// Seconds to add to the server's clock so that it reads the given UTC hour today.
        static int ToHour(Server _server, int _hour)
        {
            // now - now % 86400 is today's UTC midnight in Unix seconds. For example, at 15:00
            // (now % 86400 = 54000), asking for hour 10 gives 36000 - 54000 = -18000, five hours
            // back.
            int now = _server.Now;
            return now - now % 86400 + _hour * 3600 - now;
        }

        [Fact]
        public void ABonusStageWonSendsItsEndAndPaysItsGoldAndDrops()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                a.StageStars[1] = 3;
                a.TeamLevel = 10;
                a.Guardians[101].Level = 15;                                         // a hero who lives through the bonus stage's fight
                // The clock is set to 10:00 UTC, the hour this test and the give-up and timeout
                // tests play the first bonus stage in.
                server.ClockOffset = ToHour(server, 10);
                string screen = Run(server, "battle-bonus-win");
                Assert.Contains("Mob_Goblin(Clone)", screen);                        // the bonus stage's group 1 (Table_BonusContents)
                Assert.Contains("mGold label=\"3,000\"", screen);                  // its gold (StageStatus 22001)
                Assert.Contains("_ItemImg sprite=Icon_Item_7100001", screen);       // its drop, three of it
                Assert.Contains("_ItemCount label=\"x3\"", screen);
                // The 10,000 starting gold plus the stage's 3,000.
                Assert.Contains("gold label=\"13,000\"", screen);                  // back in the Lobby
                Assert.Equal(13000, a.Gold);
                Assert.Equal(3, a.Items[7100001]);
                Assert.Equal(50, a.TeamExp);                                         // the stage's EXP
                // The entry is closed, and one use of content 6 is counted.
                Assert.Empty(a.ContentStages);
                Assert.Equal(1, a.ContentCount[6]);
                Assert.Contains("/Daily/BounsStageEnd", Play.Errors);
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void BonusStagesTwoAndThreeAreFoughtInTheirWindowsAndTheOtherIsRefused()
        {
            (string, Account) Fight(int _hour, string _script)
            {
                // A fresh server for each call, so the two fights share no account or clock. Team
                // level 16 and the second guardian 201 let both stages be entered.
                var server = Play.StartServer();
                try
                {
                    Account a = Play.Account(server);
                    a.StageStars[1] = 3;
                    a.TeamLevel = 16;                                                // the third bonus stage opens at 16
                    a.Guardians[101].Level = 60;                                     // a hero who wins the fight
                    a.Guardians[201] = new Guardian { No = 201 };
                    // The hour decides which bonus stage is open: 14 for the second, 19 for the
                    // third.
                    server.ClockOffset = ToHour(server, _hour);
                    string screen = Run(server, _script);
                    Assert.DoesNotContain("[Exception]", Play.Errors);
                    Assert.DoesNotContain("\n! ", screen);
                    Assert.Single(Play.Errors.Split('\n').Where(l => l.Contains("/Daily/BounsStageEnd")));
                    Assert.Empty(a.ContentStages);
                    return (screen, a);
                }
                finally { server.Stop(); }
            }
            var (second, a2) = Fight(14, "bonus-second");
            Assert.Contains("mStageName label=\"수정 방어\"", second);
            Assert.Contains("label label=\"영웅이 없습니다.\"", second);                     // its team without the hero
            Assert.Contains("label label=\"방어 팀에 수호자가 없습니다.\"", second);
            Assert.Contains("Level_Bonus_02(Clone)\n  startingPoint\n  cameraFXs\n  1\n    sp0\n      Mob_Goblin", second);   // its group 1
            Assert.Contains("mGold label=\"300\"", second);                              // StageStatus 22002: gold, three potions
            Assert.Contains("_ItemImg sprite=Icon_Item_3000002", second);
            Assert.Contains("_ItemCount label=\"x3\"", second);
            // 10,000 plus 300 gold, three of item 3000002, and one use of content 7.
            Assert.Equal((10300, 3, 1), (a2.Gold, a2.Items[3000002], a2.ContentCount[7]));
            var (third, a3) = Fight(19, "bonus-third");
            Assert.Contains("mStageName label=\"비밀 상자\"", third);
            Assert.Contains("label label=\"필요한 수호자가 없습니다.\"", third);              // a guardian for the hero's own stage
            Assert.Contains("Level_Bonus_03(Clone)\n  startingPoint\n  cameraFXs\n  1\n    sp0\n      Mob_Goblin", third);
            Assert.Contains("mGold label=\"800\"", third);                               // StageStatus 22003
            Assert.Contains("_ItemImg sprite=Icon_Item_7200001", third);
            // 10,000 plus 800 gold, one of item 7200001, and one use of content 8.
            Assert.Equal((10800, 1, 1), (a3.Gold, a3.Items[7200001], a3.ContentCount[8]));
        }

        [Fact]
        public void GivingUpABonusStageSendsItsFail()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                a.StageStars[1] = 3;
                a.TeamLevel = 10;
                server.ClockOffset = ToHour(server, 10);
                string screen = Run(server, "battle-bonus-giveup");
                Assert.Contains("label label=\"전투를 포기하시겠습니까?\"", screen);
                Assert.Contains("timer label=\"2:57\"", screen);                   // "no": the battle went on
                Assert.Contains("label label=\"로비로 돌아가기\"", screen);          // the lobby button asks too
                // Only the confirmed give-up sends a fail, and only once. The entry left through
                // the lobby button stays open, and no gold is paid.
                Assert.Equal(1, Play.Errors.Split('\n').Count(l => l.Contains("/Daily/BounsStageFail")));
                Assert.Equal(2, a.ContentCount[6]);                                  // both entries used
                Assert.Single(a.ContentStages);                                      // the lobby button sent nothing
                Assert.Equal(10000, a.Gold);
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void ABonusStageLostOnTimeSendsItsFail()
        {
            var server = Play.StartServer();
            // A copy of the data in which the StageStatus text "\t180\tLevel_B" becomes
            // "\t8\tLevel_B", so time runs out before the fight ends. The folder is deleted in
            // finally.
            string data = Play.DataWith("StageStatus", "\t180\tLevel_B", "\t8\tLevel_B");   // the bonus stage's time limit shorter than its fight
            try
            {
                Account a = Play.Account(server);
                a.StageStars[1] = 3;
                a.TeamLevel = 10;
                a.Guardians[101].Level = 15;                                         // a hero who lives until the time runs out
                server.ClockOffset = ToHour(server, 10);
                // The login script runs first, then the timeout script, against the altered data
                // folder.
                string screen = Play.Run(server, Play.Script("login") + "\n" + Play.Script("battle-bonus-timeout"), null, data).Replace("\r", "");
                Assert.Contains("gameOver\n  timeOver sprite=", screen);
                Assert.Contains("/Daily/BounsStageFail", Play.Errors);
                Assert.Empty(a.ContentStages);
                Assert.Equal(10000, a.Gold);
                Assert.Contains("gold label=\"10,000\"", screen);
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); System.IO.Directory.Delete(data, true); }
        }

        [Fact]
        public void AFirstClearOfAStageOfFiveSendsTheSpecialStep()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                // Stages 1 to 4 are cleared so stage 5 is open but not yet cleared.
                for (int i = 1; i <= 4; i++) a.StageStars[i] = 3;
                string screen = Run(server, "battle-special");
                Assert.Contains("/Stage/SpecialStep", Play.Errors);
                Assert.DoesNotContain("/Stage/End", Play.Errors);
                Assert.Contains("star3\n    StarEffect3(Clone)", screen);             // no deaths: three stars
                Assert.Contains("mGold label=\"200\"", screen);                    // stage 5's gold
                Assert.Contains("gold label=\"10,200\"", screen);
                Assert.Equal(3, a.StageStars[5]);
                Assert.Equal(55, a.TeamExp);
                // The special step closes the run, so none stays open.
                Assert.Empty(a.Runs);
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void AMissionWonInBattleIsClearedWithItsRewards()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                a.Guardians[101].Level = 15;                                         // a hero who lives through the mission's fight
                a.StageStars[1] = 3;
                a.TeamLevel = 15;
                Ask(server, a, "/Mission/Info");                               // the day's missions drawn (three of the four rows)
                // Picks a drawn mission whose RandomTask row names 22001 in one of contents_1 to
                // contents_4, then moves it to the front, where the battle-mission script plays
                // it.
                MissionState m = a.Missions.First(x => Enumerable.Range(1, 4).Any(i => Table.Int(server.Tables["RandomTask"].Row(x.No), "contents_" + i) == 22001));
                a.Missions.Remove(m);
                a.Missions.Insert(0, m);                                        // the first: one on the first bonus stage
                m.Stage = 22001;
                string screen = Run(server, "battle-mission");
                // The expected gold comes from the same table row, so the test holds whatever that
                // mission pays.
                int gold = Table.Int(server.Tables["RandomTask"].Row(a.Missions[0].No), "gold");
                Assert.Contains("mGold label=\"" + gold + "\"", screen);           // the mission's gold on the result
                Assert.Equal(10000 + gold, a.Gold);
                Assert.True(a.Missions[0].Clear);
                Assert.Equal(1, a.MissionCount);
                Assert.Equal(100, a.Jewel);                                           // played: no crystals, no tickets
                Assert.Contains("mGuardianShowModelUI", screen);                      // the guardians button's view
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void SkippingTheTutorialBattleLeavesForTheLobbyWithNoRequest()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                string screen = Run(server, "battle-skip");
                Assert.Contains("label label=\"건너뛰기\"", screen);                 // $$TutorialSkip: confirm
                Assert.Contains("timer label=\"2:57\"", screen);                   // "no": the battle went on
                Assert.Contains("ticket label=\"55[626262]/[409FFF]61\"", screen);  // back in the Lobby, the leaves spent
                Assert.DoesNotContain("/Stage/Fail", Play.Errors);
                Assert.DoesNotContain("/Stage/End", Play.Errors);
                // Neither end nor fail was sent, so the run begun for the tutorial stays open.
                Assert.Single(a.Runs);
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheSpecialStepEndsTheOpenRunOfItsStageOnlyOnAFirstClear()
        {
            // A server built straight on the data folder with no client; requests reach it only
            // through Ask.
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            Account a = server.Accounts.Create("rules", null, server.Tables, server.Now);
            a.Ticket = 60;
            for (int i = 1; i <= 4; i++) a.StageStars[i] = 3;
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "/Stage/SpecialStep", ("stage_no", "5"), ("die_count", "0"))["result"]);   // not begun
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "/Stage/Begin", ("stage_no", "5"), ("guardians", "[101]"))["result"]);
            JsonObject end = Ask(server, a, "/Stage/SpecialStep", ("stage_no", "5"), ("die_count", "3"));
            // Three deaths give one star, 200 gold is paid, and the run closes.
            Assert.Equal(1, (int)end["user"]["stage"]["5"]["complete"]);    // three deaths: one star
            Assert.Equal(10000 + 200, a.Gold);
            Assert.Empty(a.Runs);
            Ask(server, a, "/Stage/Begin", ("stage_no", "5"), ("guardians", "[101]"));
            // Once stage 5 is cleared, SpecialStep refuses, and the newly begun run stays open.
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "/Stage/SpecialStep", ("stage_no", "5"), ("die_count", "0"))["result"]);   // cleared: Stage.End's
            Assert.Single(a.Runs);
        }

        [Fact]
        public void AContentEntryEndsOnceWithItsStagesRewardsOrFailsWithNothing()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            Account a = server.Accounts.Create("rules", null, server.Tables, server.Now);
            a.TeamLevel = 10;
            server.ClockOffset = ToHour(server, 10);
            // The UTC day of the week, 0 to 6, from the server's clock; a training stage's party
            // id is 9 plus it.
            int today = (int)System.DateTimeOffset.FromUnixTimeSeconds(server.Now).UtcDateTime.DayOfWeek;
            // Begins a daily content in slot 1 with guardian 101 and returns the uuid the answer
            // reports for stage 1.
            string Begin(string _path, int _party) => (string)Ask(server, a, "/Daily/" + _path, ("party_id", _party.ToString()), ("slot", "1"), ("guardians", "[101]"))["user"]["stage"]["1"]["uuid"];

            string bonus = Begin("BounsStageBegin", 6);
            JsonObject end = Ask(server, a, "/Daily/BounsStageEnd", ("party_id", "6"), ("slot", "1"), ("uuid", bonus));
            Assert.Equal(13000, (int)end["user"]["gold"]);
            Assert.Equal(3, (int)end["items"]["7100001"]["count"]);
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "/Daily/BounsStageEnd", ("party_id", "6"), ("slot", "1"), ("uuid", bonus))["result"]);   // once

            string training = Begin("TrainingStageBegin", 9 + today);
            // A training entry that has failed cannot then be ended, and it pays nothing: gold
            // stays at 13,000.
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "/Daily/TrainingStageFail", ("uuid", training))["result"]);
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "/Daily/TrainingStageEnd", ("party_id", (9 + today).ToString()), ("slot", "1"), ("uuid", training))["result"]);
            Assert.Equal(13000, a.Gold);
            // A new entry that is ended properly pays, and both entries are closed afterward.
            string again = Begin("TrainingStageBegin", 9 + today);
            Ask(server, a, "/Daily/TrainingStageEnd", ("party_id", (9 + today).ToString()), ("slot", "1"), ("uuid", again));
            Assert.Equal(13500, a.Gold);                                        // a training stage's 500 gold
            Assert.Equal(2, a.Items[3000002]);
            Assert.Empty(a.ContentStages);
        }

        [Fact]
        public void AMissionPlayedCostsNothingAndASweepStillPays()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            Account a = server.Accounts.Create("rules", null, server.Tables, server.Now);
            // With no sweep tickets, a sweep (type 1) fails. A played clear (type 0) succeeds and
            // leaves the jewels at 100.
            a.Items[StageHandlers.CleanTicket] = 0;
            Ask(server, a, "/Mission/Info");
            string no = a.Missions[0].No.ToString();
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "/Mission/Clear", ("mission_no", no), ("type", "1"))["result"]);    // a sweep: no tickets
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "/Mission/Clear", ("mission_no", no), ("type", "0"))["result"]);   // played
            Assert.Equal(100, a.Jewel);
            Assert.Equal(1, a.MissionCount);
            Assert.True(a.Missions[0].Clear);
        }
    }
}
