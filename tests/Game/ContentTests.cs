using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Torvaria.GameServer;
using Xunit;

namespace Tests.Game
{
    // The contents' jobs through the start program: achievements, missions, bonus/daily stages, the endless dungeon, expeditions,
    // the lobby's tutorial and cutscenes; then the server rules they rest on.
    public class ContentTests
    {
        /// One request to the server as the signed-in account sends it.
        static JsonObject Ask(Server _server, Account _a, string _path, params (string, string)[] _form)
        {
            // Every call opens a new session and reads the server's Now at that moment, so a
            // ClockOffset set before a call applies to it.
            var r = new Request { Server = _server, Path = "/" + _path, Now = _server.Now, Session = _server.NewSession(_a) };
            // A key given twice keeps its last value.
            foreach (var (k, v) in _form) r.Form[k] = v;
            return _server.Answer(r);
        }

        [Fact]
        public void AchievementsDailyAndNormalTabsClaimFinishedOnes()
        {
            var server = Play.StartServer();
            // The server stops even when an assert fails, so the next test starts its own.
            try
            {
                var a = Play.Account(server);
                a.Dailys[1].Count = 3;      // three stages cleared today: 3000 gold and 20 team exp
                a.StageStars[1] = 3;           // stage 1-1 cleared: its achievement's 1000 gold and 20 crystals
                a.TeamLevel = 3;               // the daily "summon once" open
                string screen = Play.InLobby(server, Play.Script("achievement-claim"));
                Assert.Contains("스테이지를 3회 클리어하세요.(3/3)", screen);
                Assert.Contains("1-1 스테이지를 클리어하세요.(1/1)", screen);
                // 10000 starting gold, plus the daily's 3000, plus the 1-1 achievement's 1000.
                Assert.Equal(14000, a.Gold);
                // 100 starting crystals plus the achievement's 20.
                Assert.Equal(120, a.Jewel);
                Assert.Equal(20, a.TeamExp);
                Assert.True(a.Dailys[1].Reward);
                Assert.Contains(1002, a.Quests.Keys);            // the next of the chain opens
                Assert.Contains("gold label=\"14,000\"", screen);
                // Carriage returns are removed so the "\n" pattern matches.
                Assert.Contains("\n01_ShopMain(Clone)\n  mShopGachaUI\n", screen.Replace("\r", ""));   // the unfinished daily's content
                Assert.DoesNotContain("AchievementInfoBox", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void ALevelUpFromAnAchievementNoticesTheContentsItOpens()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.StageStars[1] = 3;                      // past the opening; the 1-1 achievement taken (no tutorial)
                a.Quests.Remove(1001); a.QuestRewards.Add(1001); a.Quests[1002] = 0;
                a.Dailys[1].Count = 3;                 // 20 team exp: level 9 -> 10
                // 20 more exp from the daily carries 1250 over the level-10 mark.
                a.TeamLevel = 9; a.TeamExp = 1250;
                string screen = Play.InLobby(server, Play.Script("achievement-levelup"));
                Assert.Contains("mLevelLabel label=\"팀 레벨 10\"", screen);       // the level-up window
                // The label must match the account's tickets after the level-up's grant.
                Assert.Contains("mLeafUp label=\"" + a.Ticket + "\"", screen);        // 61 leaves and level 9's up_ticket
                Assert.Contains("mMaxLeafUp label=\"48\"", screen);
                // Pieces minus one equals the number of times the notice text occurs.
                Assert.Equal(3, screen.Split(" 이(가) 열렸습니다!\"").Length - 1);     // three notices of the contents level 10 opens
                Assert.Contains("teamLevel label=\"10\"", screen);
                Assert.Equal(10, a.TeamLevel);
                Assert.Single(a.LeagueTeam);                                         // the league opened: its defence team (a hero) registered
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void AnAchievementIsRefusedUntilFinishedAndRewardedOnce()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Achievement/Daily", ("quest_no", "9"))["result"]);
                a.Dailys[9].Count = 3;
                Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Achievement/Daily", ("quest_no", "9"))["result"]);
                Assert.Equal("ERR_FAILED_DAILY_ALREADY_REWARD", (string)Ask(server, a, "Achievement/Daily", ("quest_no", "9"))["result"]);
                // The starting 61 plus a single 10 from daily 9, even though it was asked for
                // twice.
                Assert.Equal(61 + 10, a.Ticket);
                // team level 5 (type 18) is read from the account
                Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Achievement/Normal", ("quest_no", "1003"))["result"]);
                a.TeamLevel = 5;
                Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Achievement/Normal", ("quest_no", "1003"))["result"]);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void AchievementsEarnedByPlayAreClaimedTheirNextOpens()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 12;                                                  // the draw and gold-buy dailies open at 3 and 7
                string screen = Play.InLobby(server, Play.Script("achievement-earn"));
                Assert.Contains("1-1 스테이지를 클리어하세요.(1/1)", screen);              // stage 1-1 won
                Assert.Contains("소환을 1회 하세요.(2/1)", screen);                         // the free gold and crystal draws, not the refused one
                Assert.Contains("label label=\"크리스탈이 부족합니다.\"", screen);
                Assert.Contains("골드를 1회 구매하세요.(1/1)", screen);
                Assert.Contains("스테이지를 3회 클리어하세요.(1/3)", screen);
                Assert.Contains("1-10 스테이지를 클리어하세요.(0/1)", screen);             // the next of the chain
                Assert.True(a.QuestRewards.Contains(1001) && a.Dailys[5].Reward && a.Dailys[6].Reward);
                // Searching back from just before the last "creatureSlot" finds the one before it.
                // The slice therefore starts at the second-to-last listing and holds the last two.
                // With fewer than two occurrences the start is -1 and Substring throws.
                string after = screen.Substring(screen.LastIndexOf("creatureSlot\n", screen.LastIndexOf("creatureSlot\n") - 1));
                Assert.DoesNotContain("소환을", after);                                     // the daily tab after the claims: taken for the day
                Assert.Contains("스테이지를 3회 클리어하세요.(1/3)", after);
                Assert.Contains("cash label=\"" + a.Jewel + "\"", screen);
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void EachAchievementCountsWhatItsTypeNames()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                Assert.Equal(0, (int)Ask(server, a, "Achievement/NormalList")["user"]["quest"]["1004"]["count"]);   // heroes are no guardians
                a.Guardians[201] = new Guardian { No = 201 };
                Assert.Equal(1, (int)Ask(server, a, "Achievement/NormalList")["user"]["quest"]["1004"]["count"]);
                // Level, crystals and tickets let the stage, the draw and the sweep through.
                a.TeamLevel = 10; a.Jewel = 1000; a.Items[StageHandlers.CleanTicket] = 2;
                var begin = Ask(server, a, "Stage/Begin", ("stage_no", "1"), ("guardians", "[101]"));
                // Begin alone leaves the daily count alone; only End counts the clear.
                Assert.Equal(0, a.Dailys[1].Count);
                var end = Ask(server, a, "Stage/End", ("uuid", (string)begin["user"]["stage"]["1"]["uuid"]), ("die_count", "0"));
                Assert.Equal(1, (int)end["user"]["daily"]["dailys"][0]["count"]);   // the stage's end reply carries the count
                Assert.Equal(1, (int)end["user"]["quest"]["1001"]["count"]);        // its clear-stage achievement (option 1) done
                Ask(server, a, "Stage/CleanUp", ("stage_no", "1"), ("count", "2"));  // a sweep: its runs
                // One won run plus the sweep's two. The two clean tickets pay for the sweep.
                Assert.Equal(3, a.Dailys[1].Count);
                Ask(server, a, "Box/GoldOne");
                a.Jewel = 0;
                Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Box/JewelTen")["result"]);   // refused: not counted
                Assert.Equal(1, a.Dailys[5].Count);
                var pal = server.Accounts.Create("pal", "pw", server.Tables, server.Now);
                // Each is on the other's list before a ticket can be sent.
                a.Friends.Add(pal.UserNo); pal.Friends.Add(a.UserNo);
                Ask(server, a, "Friend/SendTicket", ("friend_no", pal.UserNo.ToString()));
                Ask(server, a, "Friend/SendTicket", ("friend_no", pal.UserNo.ToString()));   // refused: once a day each
                Assert.Equal(1, a.Dailys[9].Count);
                a.Guardians[101].Level = 5;
                Ask(server, a, "Servant/SPoint", ("guardian_no", "101"), ("skills", "[{\"skill_no\":10111,\"point\":3}]"));
                // Three skill points raise three levels, and each level counts.
                Assert.Equal(3, a.Dailys[3].Count);                                         // each level raised
                Assert.Equal(3, a.Quests[1005]);
                // One day later; the day's counts start from zero.
                server.ClockOffset = 86400;
                Ask(server, a, "Box/GoldOne");
                // Only the new day's draw counts. Yesterday's three clears are gone.
                Assert.Equal((1, 0), (a.Dailys[5].Count, a.Dailys[1].Count));           // a new day counts anew
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void MissionsOpenSweepWithCrystalsAndReshuffle()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 15;               // the mission door opens at 12
                a.Jewel = 500;
                string screen = Play.InLobby(server, Play.Script("mission-sweep"));
                Assert.Equal(3, a.Missions.Count);
                Assert.Equal(1, a.MissionCount);                              // one sweep done of the day's five
                Assert.Contains("mMissionCount label=\"4/5\"", screen);
                Assert.Contains("소탕권이", screen);                             // no sweep tickets: refused on the client
                Assert.True(a.Gold > 10000);                                  // the swept mission's gold
                Assert.Contains("cash label=\"" + a.Jewel + "\"", screen);    // sweep and reshuffle paid in crystals
                // At least 30 crystals spent. The bound also holds if more was paid.
                Assert.True(a.Jewel <= 500 - 20 - 10);
                Assert.Contains("label label=\"방어 팀에 수호자가 없습니다.\"", screen);   // the mission's start on the party screen
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheOpeningStoryPlaysToItsEndThenTheFirstLobbyTutorialFires()
        {
            var server = Play.StartServer();
            try
            {
                Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("lobby-opening"));
                Assert.Contains("charName label=\"마을 장로\"", screen);        // scenario 19031
                Assert.Contains("charName label=\"레온\"", screen);            // 19032, the last
                Assert.Contains("되찾겠습니다", screen);                          // its last line
                // Only the last screen dump is checked. If "References\n" is absent, the index is
                // -1 and Substring throws.
                string end = screen.Substring(screen.LastIndexOf("References\n"));
                Assert.DoesNotContain("scenarioSceneSystem", end);                // the story has ended (its screen, its own root, is off)
                Assert.Contains("tutorialPrefab(Clone)", end);                    // tutorial step 1: no stage cleared yet
                Assert.DoesNotContain("Invalid group ID", Play.Errors);
                Assert.DoesNotContain("CheckOpening", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void EndlessDungeonScreenShowsEntriesAndRewardsAndTheClimbBegins()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("endless-climb"));
                Assert.Contains("mEnterCount label=\"1/1\"", screen);          // ContentsInfo 16: one entry a day
                Assert.Contains("mFloor label=\"5층 보상\"", screen);
                Assert.Contains("mGold label=\"2000\"", screen);               // floor 10's gold
                Assert.Contains("mCrystal label=\"100\"", screen);             // the 90 percent pass
                Assert.Contains("label label=\"비활성 스킬\"", screen);          // no best floor yet: no pass
                Assert.Equal(1, a.EndlessCount);                                  // the climb entered (Endless.Open)
                Assert.Equal(1, a.EndlessPlaying);                                // floor 1 begun
                Assert.DoesNotContain("Level 'UD_01'", Play.Errors);               // its scene (UD_01) loads next (endless-floors goes on)
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void EndlessFloorEndsAndTheNextFloorBegins()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("endless-floors"));
                Assert.Contains("startMsg label=\"Stage 01\"", screen);            // floor 1 in its scene, its spawner's wave
                Assert.Contains("UnlimitedDungeonSpawner\n    SpawnA", screen);
                Assert.Contains("charName label=\"카이아\"", screen);              // the floor's clear story
                Assert.Equal(1, a.EndlessFloor);                                    // Endless.End of floor 1
                Assert.Equal(new[] { 1 }, a.EndlessSteps);
                Assert.Equal(2, a.EndlessPlaying);                                  // Endless.Begin of floor 2
                Assert.Contains("startMsg label=\"Stage 02\"", screen);            // in its own scene
                Assert.Contains("Level_UD_02(Clone)", screen);
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void EndlessClimbsFloorByFloorRewardsEveryFifthAndSellsPasses()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Endless/Open")["result"]);
                // Floors are begun in order; floor 2 before floor 1 is refused.
                Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Endless/Begin", ("floor", "2"))["result"]);   // the next floor only
                for (int f = 1; f <= 5; f++)
                {
                    Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Endless/Begin", ("floor", f.ToString()))["result"]);
                    var end = Ask(server, a, "Endless/End", ("floor", f.ToString()));
                    // The step reached equals the floor just ended.
                    Assert.Equal(f, (int)end["endless"]["step_no"]);
                }
                Assert.Equal(10000 + 1000, a.Gold);              // floor 5: 1000 gold, 5 iron ore, 2 potions, 1 sweep ticket
                Assert.Equal(5, a.Items[7000001]);
                Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Endless/Open")["result"]);                     // one entry a day
                server.ClockOffset = 86400;
                Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Endless/Open")["result"]);
                a.Jewel = 40;
                // The 50 percent pass costs 50, so 40 is refused.
                Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Endless/Clean", ("percent", "50"))["result"]);  // 50 crystals
                a.Jewel = 150;
                var clean = Ask(server, a, "Endless/Clean", ("percent", "90"));                                  // 90%: floor 4 of 5
                // The pass rounds down. 90 percent of a best floor of 5 is 4.5, which gives step
                // 4. Likewise 50 percent gives floor 2.
                Assert.Equal(4, (int)clean["endless"]["step_no"]);
                // 150 less the 100 the 90 percent pass costs.
                Assert.Equal(50, a.Jewel);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void EndlessFloorsThreeToFiveAreFoughtInTheirScenesAndTheFifthGivesItsReward()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.EndlessMax = 5;                                                   // the best floor: half of it passed
                a.Jewel = 60;                                                       // the 50 percent pass, not the 90
                a.Guardians[101].Level = 60;                                        // a hero who clears each floor
                // Carriage returns are removed so the "\n" patterns below match on either line
                // ending.
                string screen = Play.InLobby(server, Play.Script("endless-fifth")).Replace("\r", "");
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.DoesNotContain("\n! ", screen);
                Assert.Contains("mFloor label=\"2층\"", screen);                                 // the 50 percent pass: floors 1 and 2
                Assert.Contains("label label=\"크리스탈이 부족합니다.\"", screen);                 // the 90 percent pass: 100 crystals
                string[] floors = screen.Split("startMsg label=\"Stage ");
                // Splitting on the start message gives the text before floor 3 plus one piece per
                // floor fought (3, 4 and 5). So floors[1] is floor 3.
                Assert.Equal(4, floors.Length);
                // Floor 3's piece must open with its number and scene, then point SpawnA holding a
                // Mob and point SpawnB holding a Mob or a Boss.
                Assert.Matches("^03\"\n\nLevel_UD_03\\(Clone\\)\n(.*\n)*    SpawnA\n      Mob_(.*\n)*    SpawnB\n      (Mob|Boss)_", floors[1]);   // UDgroupInfo 2's two points
                Assert.Contains("charName label=\"카이아\"", floors[1]);                          // the floor's clear story
                // Scenes repeat every three floors: floor 3 uses UD_03, 4 uses UD_01, 5 uses
                // UD_02.
                Assert.StartsWith("04\"\n\nLevel_UD_01(Clone)", floors[2]);                   // floor 4 in its own scene
                Assert.StartsWith("05\"\n\nLevel_UD_02(Clone)", floors[3]);
                Assert.Contains("mGold label=\"1000\"", floors[3]);                              // the fifth floor's reward
                Assert.Contains("_ItemImg sprite=Icon_Item_7000001", floors[3]);
                Assert.Contains("_ItemCount label=\"x5\"", floors[3]);
                Assert.Equal(new[] { 1, 2, 3, 4, 5 }, a.EndlessSteps);
                Assert.Equal(5, a.EndlessFloor);
                // 60 less the 50 percent pass's 50.
                Assert.Equal(10, a.Jewel);
                Assert.Equal(10000 + 1000, a.Gold);
                Assert.Equal(5, a.Items[7000001]);
            }
            finally { server.Stop(); }
        }

        /// The account's first guardians (not heroes) of the Character table.
        static List<int> GiveGuardians(Server _server, Account _a, int _n)
        {
            // Guardians are rows of character_type 1 with view 1, taken in the table's order.
            // Fewer than _n such rows give fewer ids.
            var ids = _server.Tables["Character"].Rows.Where(r => Table.Int(r, "character_type") == 1 && Table.Int(r, "view") == 1).Take(_n).Select(r => Table.Int(r, "id")).ToList();
            foreach (int id in ids) _a.Guardians[id] = new Guardian { No = id };
            return ids;
        }

        [Fact]
        public void ExpeditionSendsTwoGuardiansForFourHours()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                var sent = GiveGuardians(server, a, 2);
                string screen = Play.InLobby(server, Play.Script("expedition-send"));
                Assert.Contains("label label=\"파티가 없습니다.\"", screen);     // the time screen before any guardian is picked
                // 5000 gold for each of the 3 steps past one hour.
                Assert.Contains("mGold label=\"15000\"", screen);            // 4 hours: 5000 gold x3
                Assert.Contains("mTimeInfo label=\"4시간 0분\"", screen);
                HuntState h = a.Hunts[1];
                Assert.Equal(4, h.Hours);
                Assert.Equal(sent.OrderBy(x => x), h.Guardians.OrderBy(x => x));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void ExpeditionReturnsWhenItsTimeIsOver()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                var sent = GiveGuardians(server, a, 3);                 // three guardians: always found
                // The expedition ended a minute ago, so the lobby finds it over.
                a.Hunts[2] = new HuntState { No = 2, Hours = 1, End = server.Now - 60, Guardians = sent };
                string screen = Play.InLobby(server, Play.Script("expedition-return"));
                Assert.Contains("mTimeInfo label=\"00:00:00\"", screen);
                Assert.Contains("mGold label=\"12000\"", screen);             // row 2's gold, one hour
                Assert.Empty(a.Hunts);
                // The 12000 is given once, and the hunt is removed.
                Assert.Equal(10000 + 12000, a.Gold);
                Assert.Equal(5, a.Items[7000001]);
                Assert.Contains("gold label=\"22,000\"", screen);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void ExpeditionRulesHeroesAwayGuardiansAndTheExtraSlotsPrice()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                var g = GiveGuardians(server, a, 4);
                // The account starts with a hero, which is the one key not among the guardians
                // just given. First throws if there is none.
                int hero = a.Guardians.Keys.First(k => !g.Contains(k));
                // Each expedition here runs one hour.
                string Begin(int no, params int[] ids) => (string)Ask(server, a, "Hunt/Begin", ("hunt_no", no.ToString()), ("time", "1"), ("guardians", "[" + string.Join(",", ids) + "]"))["result"];
                // A hero is refused before any guardian goes.
                Assert.Equal("ERR_FAILED", Begin(1, hero));                  // heroes stay home
                Assert.Equal("ERR_SUCCEED", Begin(1, g[0]));
                Assert.Equal("ERR_FAILED", Begin(2, g[0]));                  // already away
                Assert.Equal("ERR_SUCCEED", Begin(2, g[1]));
                a.Jewel = 40;
                Assert.Equal("ERR_FAILED", Begin(3, g[2]));                  // the third costs 50 crystals
                a.Jewel = 100;
                Assert.Equal("ERR_SUCCEED", Begin(3, g[2]));
                Assert.Equal(50, a.Jewel);
                // The first hunt was begun this second and has an hour to go.
                Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Hunt/End", ("hunt_no", "1"))["result"]);   // not back yet
            }
            finally { server.Stop(); }
        }

        /// Seconds to add to the server's clock so that it reads the given UTC hour today.
        static int ToHour(Server _server, int _hour)
        {
            int now = _server.Now;
            // Seconds from now to the given hour of today's UTC day. With now at 30000 seconds
            // past midnight (08:20) and hour 10, midnight is now - 30000, so the result is 36000 -
            // 30000 = 6000. The result is negative when the hour has already passed today, which
            // moves the clock back within the same day. It is measured from Now as read at the
            // call, so it is used before any other ClockOffset is set.
            return now - now % 86400 + _hour * 3600 - now;
        }

        [Fact]
        public void BonusStageEntersInItsTimeWindowWithAHeroInItsTeam()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 10;                        // the first bonus stage opens at 8, the third at 16
                server.ClockOffset = ToHour(server, 10); // 10:00: the first bonus stage's window (9:00-11:30)
                string screen = Play.InLobby(server, Play.Script("bonus-stage"));
                Assert.Contains("label label=\"팀 16 편성 가능\"", screen);     // the third is locked below level 16
                Assert.Contains("mStageName label=\"함정 피하기\"", screen);
                Assert.Contains("label label=\"방어 팀에 수호자가 없습니다.\"", screen);   // a team of the hero only: go on
                Assert.Equal(1, a.ContentCount[6]);
                Assert.Single(a.ContentStages);
                Assert.DoesNotContain("Level 'Bonus_01'", Play.Errors);   // the stage's scene (StageStatus SceneFile) loads next (the battle: BattleEndTests)
                Assert.Contains("label label=\"VIP가 되어 혜택을 받으세요!\"", screen);   // VIP rank 0 gives no resets
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TrainingStageOfTheDayEntersWithAHeroInItsTeam()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 10;                                                 // the training stages open at 10
                int day = (int)System.DateTimeOffset.FromUnixTimeSeconds(server.Now).UtcDateTime.DayOfWeek;
                // Days to the coming Sunday (DayOfWeek 0). On a Wednesday, (7 - 3) % 7 = 4. On a
                // Sunday, 7 % 7 = 0, so the clock stays on today. % and * bind alike and apply
                // left to right.
                server.ClockOffset = (7 - day) % 7 * 86400 + ToHour(server, 10);  // a Sunday, 10:00: Sunday's training
                string screen = Play.InLobby(server, Play.Script("training-stage"));
                Assert.Contains("mName label=\"일요일 던전\"", screen);                 // the seven days, Sunday first
                Assert.Contains("mDesc label=\"수요일 시련에 도전하세요.\"", screen);
                Assert.Contains("mStageName label=\"일요일 시련\"", screen);
                Assert.Contains("label label=\"방어 팀에 수호자가 없습니다.\"", screen);   // a team of the hero only: go on
                Assert.Equal(1, a.ContentCount[9]);                                  // Sunday's training entered
                Assert.DoesNotContain("Level 'Daily_01'", Play.Errors);              // its scene loads next (the fight: training-day)
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void EachWeekdaysTrainingStageIsFoughtInItsOwnScene()
        {
            // A new server for each day, so entries and clock start fresh.
            foreach (var (day, name, drop) in new[] { (3, "수요일 시련", 7000001), (6, "토요일 시련", 7400001) })   // Wednesday's and Saturday's
            {
                var server = Play.StartServer();
                try
                {
                    var a = Play.Account(server);
                    a.StageStars[1] = 3;                                              // past the Lobby's opening story
                    a.TeamLevel = 10;                                                 // the training stages open at 10
                    a.Guardians[101].Level = 60;                                      // a hero who wins the fight
                    int today = (int)System.DateTimeOffset.FromUnixTimeSeconds(server.Now).UtcDateTime.DayOfWeek;
                    // The + 7 keeps the C# remainder non-negative, because its sign follows the
                    // dividend. For Wednesday (3) seen on a Friday (5): (3 - 5 + 7) % 7 = 5 days
                    // ahead. The same day gives 0. The hour offset comes from today, and adding
                    // whole days keeps that hour.
                    server.ClockOffset = (day - today + 7) % 7 * 86400 + ToHour(server, 10);
                    string screen = Play.InLobby(server, Play.Script("training-day")).Replace("\r", "");
                    Assert.DoesNotContain("[Exception]", Play.Errors);
                    Assert.DoesNotContain("\n! ", screen);
                    Assert.Contains("mStageName label=\"" + name + "\"", screen);                      // the day's own stage
                    Assert.Contains("label label=\"영웅이 없습니다.\"", screen);                     // its team without the hero
                    // The lazy *? stops each match at the first "level" label after an HP bar, so
                    // every mob bar counts once. Only the lines indented four spaces under it are
                    // crossed.
                    Assert.Equal(4, Regex.Matches(screen, "HPBar_Mob\\(Clone\\)\n(    .*\n)*?    level label=\"Lv.10\"").Count);   // its first wave's four, spawned, before any hit (a crit kills one)
                    Assert.Contains("mGold label=\"500\"", screen);                                   // won: its gold and drops
                    Assert.Contains("_ItemImg sprite=Icon_Item_" + drop, screen);
                    Assert.Contains("gold label=\"10,500\"", screen);
                    // Exactly one TrainingStageEnd request is logged for the fight.
                    Assert.Single(Play.Errors.Split('\n').Where(l => l.Contains("/Daily/TrainingStageEnd")));
                    Assert.Equal(2, a.Items[drop]);
                    Assert.Empty(a.ContentStages);
                }
                finally { server.Stop(); }
            }
        }

        [Fact]
        public void BonusAndTrainingStagesEnteredFromTheTeamScreenBeginTheStageShown()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.StageStars[1] = 3;                                                  // past the Lobby's opening story
                a.TeamLevel = 16;
                a.Guardians[101].Level = 60;                                          // a hero and a golem who win both fights
                a.Guardians[201] = new Guardian { No = 201, Level = 60 };             // (a weak one chases the archers out of sight)
                int today = (int)System.DateTimeOffset.FromUnixTimeSeconds(server.Now).UtcDateTime.DayOfWeek;
                // Saturday is DayOfWeek 6, the last, so 6 - today is never negative and no % 7 is
                // needed. A Saturday gives 0.
                server.ClockOffset = (6 - today) * 86400 + ToHour(server, 15);       // a Saturday, 15:00: bonus stage 2's window
                var asked = new System.Collections.Concurrent.ConcurrentQueue<string>();
                // Each request line the server handles is queued in order, so the stage shown can
                // be checked.
                server.Log = asked.Enqueue;
                string screen = Play.InLobby(server, Play.Script("contents-team")).Replace("\r", "");
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.DoesNotContain("\n! ", screen);
                Assert.Contains("label label=\"영웅이 없습니다.\"", screen);                     // Enter with no hero
                Assert.Contains(asked, l => l.StartsWith("/Daily/BounsStageBegin party_id=7&slot=1&"));     // the stage shown
                Assert.Contains("Level_Bonus_02(Clone)\n  startingPoint\n  cameraFXs\n  1\n    sp0\n      Mob_Goblin", screen);
                Assert.Contains("Level_Daily_07(Clone)\n  startingPoint\n  cameraFXs\n  1\n    sp0\n      Mob_Goblin", screen);
                Assert.Contains("mGold label=\"300\"\n\nmStageName", screen);                   // each won, its gold
                Assert.Contains("mGold label=\"500\"\n\ngold label=\"10,800\"", screen);
                Assert.Single(asked, l => l.StartsWith("/Daily/TrainingStageEnd party_id=15&slot=1&"));
                Assert.Empty(a.ContentStages);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void BonusAndTrainingStagesKeepTheirWindowsDaysEntriesAndResets()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 20;
                string Begin(string path, int party) => (string)Ask(server, a, "Daily/" + path, ("party_id", party.ToString()), ("slot", "1"), ("guardians", "[101]"))["result"];
                server.ClockOffset = ToHour(server, 14);                          // 14:00: the second window only
                // Party 6's window is closed at 14:00, so it answers a timeout rather than a plain
                // failure.
                Assert.Equal("ERR_FAILED_ALREADY_TIMEOUT", Begin("BounsStageBegin", 6));
                Assert.Equal("ERR_SUCCEED", Begin("BounsStageBegin", 7));
                Assert.Equal("ERR_SUCCEED", Begin("BounsStageBegin", 7));
                Assert.Equal("ERR_FAILED", Begin("BounsStageBegin", 7));          // two entries a day
                Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Daily/BounsStageReset", ("party_id", "7"))["result"]);   // VIP 0: no resets
                a.VipLevel = 4; a.Jewel = 100;
                Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Daily/BounsStageReset", ("party_id", "7"))["result"]);  // VIP 4: one a day
                // A reset puts the day's entries back to zero.
                Assert.Equal(0, a.ContentCount[7]);
                Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Daily/BounsStageReset", ("party_id", "7"))["result"]);
                int today = (int)System.DateTimeOffset.FromUnixTimeSeconds(server.Now).UtcDateTime.DayOfWeek;
                Assert.Equal("ERR_SUCCEED", Begin("TrainingStageBegin", 9 + today));                         // today's training
                // Training party ids run 9 to 15, one per weekday with Sunday (0) at 9 and
                // Saturday at 15. (today + 1) % 7 wraps Saturday's tomorrow to Sunday's 9.
                Assert.Equal("ERR_FAILED_ALREADY_TIMEOUT", Begin("TrainingStageBegin", 9 + (today + 1) % 7));  // tomorrow's
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void ServerOpenAndConnectionTabsClaimTheDaysRewardOnce()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("achievement-events"));
                Assert.Contains("LabelAchieveName label=\"서버 오픈 5일째\"", screen);
                Assert.Contains("LabelAchieveName label=\"접속 2일째\"", screen);
                Assert.Equal(new[] { 1 }, a.ServerDays);                 // day 1: 5000 gold and two potions
                Assert.Equal(new[] { 1 }, a.AccessDays);                 // day 1: 3000 gold, once
                Assert.Equal(10000 + 5000 + 3000, a.Gold);
                Assert.Equal(2, a.Items[3000001]);
                Assert.Contains("gold label=\"18,000\"", screen);
                server.ClockOffset = 86400;                              // the next day: day 2 of each
                Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Event/Server", ("version", "1"), ("event_id", "1"))["result"]);
                Assert.Equal(120, a.Jewel);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheSecondLobbyTutorialStepFiresUntilTheFirstStageAchievementIsTaken()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.StageStars[1] = 3;                      // stage 1 cleared, its achievement (1001, option 1) not taken
                string screen = Play.InLobby(server, Play.Script("lobby-tutorial"));
                Assert.Contains("LobbyTutorial: 2", Play.Errors);
                Assert.Contains("  tutorialPrefab(Clone)", screen);                  // the step's tutorial
                Assert.Contains("mLabel1 label=\"먼저 보상을 받아야 합니다.\"", screen);   // and the achievement to take
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheFirstClearsAchievementTakenEndsTheSecondTutorialStepAndTheStagesCutsceneShows()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("lobby-firstclear"));
                Assert.Contains("label label=\"이전 스테이지를 먼저 클리어하세요.\"", screen);     // stage 1-2 before 1-1
                // The step fires once, after the first win, and not after the second.
                Assert.Single(Regex.Matches(Play.Errors, "LobbyTutorial: 2"));               // after the first win only
                Assert.Contains("mLabel1 label=\"먼저 보상을 받아야 합니다.\"", screen);
                Assert.Contains("LabelAchieveDesc label=\"1-1 스테이지를 클리어하세요.(1/1)\"", screen);
                Assert.Contains("LabelAchieveDesc label=\"1-10 스테이지를 클리어하세요.(0/1)\"", screen);
                Assert.Contains(1001, a.QuestRewards);
                Assert.Contains("cash label=\"120\"", screen);
                Assert.Contains("charName label=\"마을 장로\"", screen);                      // Cutscene 1 after the second win
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void AStageCutsceneShowsInTheLobbyAfterTheClearOncePerDevice()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.StageStars[1] = 3;                      // past the opening; the 1-1 achievement taken (no tutorial)
                a.Quests.Remove(1001); a.QuestRewards.Add(1001); a.Quests[1002] = 0;
                string screen = Play.InLobby(server, Play.Script("lobby-cutscene"));
                Assert.Contains("charName label=\"마을 장로\"", screen);       // Cutscene 1 (stage 1): Scene group 1
                Assert.Contains("scriptLabels0 label=\"숲에서\"", screen);
                Assert.Contains("charName label=\"레온\"", screen);             // then group 2, the last
                // From the first "레온" line onward, the story must already be off.
                string after = screen.Substring(screen.IndexOf("charName label=\"레온\""));
                Assert.DoesNotContain("scenarioSceneSystem", after);            // tapped to its end, and not again after the second win
                Assert.Contains("gold label=\"10,240\"", screen);              // two wins of stage 1
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void EveryScenarioLineLeadsToALineOfTheTableOrEndsTheStory()
        {
            var server = Play.StartServer();
            try
            {
                var scene = server.Tables["Scene"];
                var groups = scene.Rows.Select(r => Table.Int(r, "group_id")).ToHashSet();
                Assert.Contains(19031, groups);                                     // the lobby's opening
                // Every stage cutscene must point to a group of the Scene table.
                foreach (var cut in server.Tables["Cutscene"].Rows) Assert.Contains(Table.Int(cut, "scene"), groups);   // stage cutscenes
                foreach (var row in scene.Rows)
                {
                    int next = Table.Int(row, "next_group_id");
                    // 99999 ends the story; any other next group must exist in the table.
                    Assert.True(next == 99999 || groups.Contains(next), "group " + Table.Int(row, "group_id") + " -> " + next);
                }
            }
            finally { server.Stop(); }
        }
    }
}
