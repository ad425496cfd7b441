using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Torvaria.GameServer;
using Xunit;

namespace Tests.Game
{
    // A stage played from the Lobby through the start program (player/battle-*.txt), and the server's rules for it.
    public class BattleTests
    {
        [Fact]
        public void AStageIsWonByFightingItsWavesAndTheWinPaysItsGoldAndExp()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                a.Gold = 500;
                // The server's start gives 500 + 120 = 620 gold and 35 EXP below.
                a.Guardians[101].Level = 8;                 // a hero who lives through both waves (at level 1 the fight took a third to three quarters of his HP, and all of it in 3 runs of 77)
                string screen = Play.InLobby(server, Play.Script("battle-win"));

                Assert.Contains("startMsg label=\"전투 시작!\"", screen);
                Assert.Contains("timer label=\"2:59\"", screen);
                Assert.Contains("Hero_Leon(Clone)", screen);
                Assert.Contains("Mob_Goblin(Clone)", screen);          // wave 1 (spawn group 1 of stage 1)
                Assert.Matches("_damage\\(Clone\\) label=\"\\d+\"", screen);   // the hits' damage numbers
                Assert.Matches("gauge sprite=- fill=0\\.\\d+", screen);         // a mob's HP bar down
                Assert.Contains("Mob_OrcArcher(Clone)", screen);       // wave 2, once wave 1 has died
                // Each piece is one moment of the dump, so no piece may hold an archer together
                // with a level-1 goblin's bar.
                foreach (string moment in screen.Split("\ntextFX\n"))   // all of it: no goblin's HP bar beside an archer
                    if (moment.Contains("Mob_OrcArcher")) Assert.DoesNotContain("level label=\"Lv.1\"", moment);
                Assert.Contains("mGold label=\"120\"", screen);         // the stage's gold on the result
                Assert.Contains("Exp label=\"EXP 35\"", screen);        // the hero's EXP from the stage
                Assert.Contains("gold label=\"620\"", screen);          // back in the Lobby
                Assert.Equal(620, a.Gold);
                Assert.Equal(35, a.TeamExp);
                Assert.Equal(3, a.StageStars[1]);
                Assert.Empty(a.Runs);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void RunningOutOfTimeShowsTheGameOverAndFailsTheStage()
        {
            var server = Play.StartServer();
            // The row's 180, the 3:00 timer, becomes 8 seconds; 0:06 is seen before the game over.
            string data = Play.DataWith("StageStatus", "\t180\tLevel_Stage_01_01", "\t8\tLevel_Stage_01_01");   // stage 1's time limit shorter than its fight
            try
            {
                Account a = Play.Account(server);
                string screen = Play.Run(server, Play.Script("login") + "\n" + Play.Script("battle-timeout"), null, data);

                Assert.Contains("timer label=\"0:06\"", screen);
                Assert.Contains("gameOver\n  timeOver sprite=", screen.Replace("\r", ""));
                Assert.Contains("MoveLobbyLabel label=\"로비로 이동\"", screen);
                // 61 - 6 = 55 leaves: the failed stage returns none.
                Assert.Contains("ticket label=\"55[626262]/[409FFF]61\"", screen);   // 6 leaves spent, none back
                Assert.Empty(a.Runs);
                Assert.False(a.StageStars.ContainsKey(1));
            }
            finally { server.Stop(); Directory.Delete(data, true); }
        }

        [Fact]
        public void GivingUpFailsTheStageAndTooFewLeavesKeepThePlayerInTheLobby()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                // 8 leaves: the first stage's 6 leave 2, too few for the next, so no second Begin
                // reaches the server.
                a.Ticket = 8;
                string screen = Play.InLobby(server, Play.Script("battle-giveup") + "\n" + Play.Script("battle-noleaf"));

                Assert.Contains("label label=\"전투를 포기하시겠습니까?\"\n  yesOrNo", screen.Replace("\r", ""));
                Assert.Contains("timer label=\"2:57\"", screen);        // "no": the battle went on
                Assert.Contains("ticket label=\"2[626262]/[409FFF]61\"", screen);
                Assert.Equal(2, a.Ticket);
                Assert.Empty(a.Runs);
                Assert.False(a.StageStars.ContainsKey(1));
                Assert.Equal(1, Play.Errors.Split('\n').Count(l => l.Contains("/Stage/Begin")));   // no second Stage.Begin
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheBattlesSpeedAndAutoButtonsToggle()
        {
            var server = Play.StartServer();
            try
            {
                Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("battle-controls")).Replace("\r", "");
                // Only the part from the battle's first speed button is looked at.
                int at = screen.IndexOf("icon2X sprite=Battle_Off");
                Assert.True(at >= 0);
                string battle = screen.Substring(at);
                Assert.Matches("icon2X sprite=Battle_Off\\s+icon2X sprite=Battle_On", battle);
                // Auto goes on and then off again, with speed back off.
                Assert.Matches("autoBattle sprite=Battle_On\\s+autoBattle sprite=Battle_Off\\s+icon2X sprite=Battle_Off", battle);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheHerosSkillAndDevilTriggerFromItsPortraitOnceTheGaugeIsFull()
        {
            var server = Play.StartServer();
            try
            {
                Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("battle-devil")).Replace("\r", "");
                // Two dumps of the hero's portrait give three pieces.
                string[] pc = screen.Split("\npc\n");
                Assert.Equal(3, pc.Length);
                Assert.DoesNotContain("DevilTrigger_01(Clone)", pc[1]);                          // refused: the gauge is filling
                // A fill of 0 or up to 0.8x: the gauge isn't full.
                Assert.Matches("devilGauge sprite=- fill=0(\\.[0-8]\\d*)?\n", pc[1]);
                Assert.Contains("DevilTrigger_01(Clone)", pc[2]);                                // the devil's FX on the hero
                Assert.Contains("UI_UltimateHeroGauge(Clone)", pc[2]);
                Assert.Matches("devilGauge sprite=- fill=0\\.\\d+", pc[2]);                      // the devil's time runs down
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void ADamageDealerLeadingTheStagesPartyTurnsDevilOnAutoBattle()
        {
            var server = Play.StartServer();
            // wave 1's goblins at ten times their HP stand around her till her gauge is full (with wave 2's archers at thirty times their
            // HP instead it was full after wave 1 now and then, and they shot the golem from 8 m: none came within her devil's reach,
            // 8.5 m, 3 runs of 17). The party at level 10 lives through them, the golem drawing them off her (at level 1 they wore her
            // down before her gauge was full, 2 runs of 13; with the golem at 3, they kept hitting her so that she never struck, 1 of 10):
            // full 9 to 32 s in, wave 1 over 21 to 38 s in, the stage won by 50 s (11 runs)
            string data = DataWith("001_020", ("\n1\t1\t3001\t0.5\t1\t3\t3\t1\t", "\n1\t1\t3001\t0.5\t1\t3\t3\t10\t"), ("\n1\t1\t3001\t0.5\t1\t2\t2\t1\t", "\n1\t1\t3001\t0.5\t1\t2\t2\t10\t"));
            try
            {
                Account a = Play.Account(server);
                a.Guardians[201] = new Guardian { No = 201, Level = 10 }.FirstSkills(server.Tables);   // Iron Golem takes the goblins' hits
                foreach (int hero in new[] { 101, 102, 103, 104 }) a.Guardians[hero].Level = 10;             // all four: the party list's order stays
                string screen = Play.Run(server, Play.Script("login") + "\n" + Play.Script("battle-devil-dealer"), null, data).Replace("\r", "");

                // Her icon comes before the second member's, so she leads the party.
                Assert.Contains("Icon sprite=Icon_Hero_Kaia", screen.Split("\nMember2\n")[0]);
                Assert.Contains("Hero_Kaia(Clone)", screen);
                Assert.Contains("DevilTrigger_03(Clone)", screen);          // her devil (Table_DevilTrigger row 3) on her
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); Directory.Delete(data, true); }
        }

        [Fact]
        public void EachDevilTriggersEffectsAreOnesTheHeroTakesItself()
        {
            // DevilTrigger.SetDevil gives its option effects to the hero with no hit: each must be one the hero takes itself
            // (EffectData.IsSelfTarget), else the effect asks for a hit it lacks (Kaia's, Mireu's and Seren's AttackUp did)
            GameData.Load();
            foreach (int hero in new[] { 101, 102, 103, 104 })
            {
                int devil = Torvaria.GameDataRepository.Inst.GetCharacterTableData(hero).GetValueInt(Torvaria.CharacterTableKey.devil_id);
                var row = Torvaria.GameDataRepository.Inst.GetDevilTriggerTableData(devil);
                int[] effects = Enumerable.Range(1, Torvaria.DevilTriggerTableKey.count_option_effect)
                    .Select(i => row.GetValueInt(Torvaria.DevilTriggerTableKey.option_effect_id + "_" + i)).TakeWhile(id => id != 0).ToArray();
                Assert.Equal(2, effects.Length);
                foreach (int id in effects)
                    Assert.True(Torvaria.GameDataRepository.Inst.GetSkillEffectTableData(id).GetValueInt("target") == 0, "hero " + hero + ": effect " + id);
            }
        }

        [Fact]
        public void AGuardiansUltimateIsSummonedFromItsPortrait()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                a.Guardians[203] = new Guardian { No = 203 };
                a.Guardians[203].Skills["20311"] = 1;                  // its ultimate and first skill, as a summon gives them
                a.Guardians[203].Skills["20321"] = 1;
                string screen = Play.InLobby(server, Play.Script("battle-guardian")).Replace("\r", "");
                // The run keeps its guardians in party order: the hero, then the wolf.
                Assert.Equal(new[] { 101, 203 }, a.BegunStages.Values.Single().Guardians);
                Assert.Matches("Summoned Creatures\n    1\n      Guardian_BladeWolf\\(Clone\\)", screen);   // summoned beside the hero
                Assert.Matches("portraits0 sprite=Icon_Guardian_BladeWolf fill=0\\.\\d+", screen);         // its portrait comes in
                Assert.Matches("skillGauges0 sprite=-( fill=(0\\.\\d+|1))?\n\nportraits0", screen);    // its gauge filled from the fight (its hits and the hits it takes; how much varies: goblins that keep hitting it stop its strikes, 0.53 once; fill=1: 0.995 and up)
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void AClassCommandWorksAndTheSharedCooldownRefusesTheNextUntilItRunsOut()
        {
            var server = Play.StartServer();
            // The archers' spawn row's last number goes from 1 to 30.
            string data = Play.DataWith("001_020", "\n1\t2\t3002\t0.5\t1\t3\t3\t1\t", "\n1\t2\t3002\t0.5\t1\t3\t3\t30\t");   // wave 2's archers outlast the cooldown (the stage was won 10 s in once: the clear slows the game's time, the cooldown ran on past the tanker command)
            try
            {
                Account a = Play.Account(server);
                a.Guardians[206] = new Guardian { No = 206 }.FirstSkills(server.Tables);   // Moon Priest, a supporter
                string screen = Play.Run(server, Play.Script("login") + "\n" + Play.Script("battle-commands"), null, data).Replace("\r", "");
                string[] cmds = screen.Split("\ncommandParent\n");
                // Five dumps of the command buttons give six pieces.
                Assert.Equal(6, cmds.Length);
                Assert.Matches("^  command1\n    icon sprite=Icon_Command_Tanker\n(.*\n){2}    icon sprite=Icon_Command_Supporter\n", cmds[1]);   // the party's classes, ready
                // From 0 to 0.2 or more: the supporter command adds a fifth of the gauge.
                Assert.Matches("skillGauges0 sprite=- fill=0\n\nskillGauges0 sprite=- fill=0\\.[2-9]", screen);   // the supporter command: a fifth of the gauge
                Assert.Contains("Common_Supporter_Back(Clone)", cmds[1]);
                Assert.Matches("Icon_Command_Tanker fill=0\\.0\\d", cmds[2]);                 // every button cooling
                Assert.Matches("Icon_Command_Tanker fill=0\\.[1-3]\\d", cmds[3]);             // still cooling...
                Assert.DoesNotContain("Common_Tanker_Provoke", cmds[2] + cmds[3]);             // ...and the tanker command refused
                Assert.DoesNotContain("fill=", cmds[4].Split("\n\n")[0]);                    // the cooldown over: ready
                Assert.Contains("Common_Tanker_Provoke(Clone)", cmds[4]);                      // the tanker command provokes
                Assert.Matches("Icon_Command_Tanker fill=0\\.0\\d", cmds[5]);                 // and cools the buttons again
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); Directory.Delete(data, true); }
        }

        [Fact]
        public void AGuardiansUltimateIsCastFromItsPortraitOnceItsGaugeIsFull()
        {
            var server = Play.StartServer();
            // The goblins' row in stage 5's spawn group goes from 1 to 3.
            string data = Play.DataWith("001_020", "\n5\t1\t3001\t0.5\t1\t3\t3\t1\t", "\n5\t1\t3001\t0.5\t1\t3\t3\t3\t");   // wave 1's goblins still around the golem at the cast (wave 2's shamans keep off: its hits found no one now and then)
            try
            {
                Account a = Play.Account(server);
                for (int stage = 1; stage <= 4; stage++) a.StageStars[stage] = 3;
                a.Guardians[201] = new Guardian { No = 201, Level = 5 }.FirstSkills(server.Tables);   // Iron Golem: its ultimate needs no aim
                a.Guardians[101].Level = 5;                                    // a party that lives through stage 1-5 well past the cast
                string screen = Play.Run(server, Play.Script("login") + "\n" + Play.Script("battle-ultimate"), null, data).Replace("\r", "");
                Assert.Contains("autoBattle sprite=Battle_Off", screen);
                // The gauge is at 0.8x or under, so the cast is refused.
                Assert.Matches("portraits0 sprite=Icon_Guardian_IronGolem fill=0\\.\\d+\n\nskillGauges0 sprite=- fill=0(\\.[0-8]\\d*)?\n", screen);   // refused: too early
                // A gauge with no fill is full.
                Assert.Matches("portraits0 sprite=Icon_Guardian_IronGolem\n\nskillGauges0 sprite=-\n\npostEffectPos\n  UI_UltimateHeroGauge", screen);   // both full
                string after = screen.Substring(screen.IndexOf("\npostEffectPos\n"));
                Assert.Matches("stun\\(Clone\\) label=\"기절\"|Amount_(damage|cri)\\(Clone\\) label=\"1\\d\\d\"", after);   // Awakening's hits (stun, 100+ damage)
                Assert.Matches("skillGauges0 sprite=- fill=0(\\.[0-7]\\d*)?\n", after);   // used up (filling again from the hits since)
                Assert.Contains("Common_Ultimate_Glyph00(Clone)", after);     // the ultimate's glyph on the guardian
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void WithAutoBattleOnTheHerosUltimateIsTheAutosAndAPortraitTapStartsItNoSecondTime()
        {
            var server = Play.StartServer();
            try
            {
                Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("battle-autotap")).Replace("\r", "");
                Assert.Contains("autoBattle sprite=Battle_On", screen);
                Assert.Contains("text label=\"각성\"", screen);                 // the auto's cast: Awakening's cut-in
                Assert.Contains("simpleFX(Clone)", screen);
                Assert.Single(screen.Split("DevilTrigger_01(Clone)").Skip(1));   // the auto's devil, no tap's on top of it
                Assert.DoesNotContain("[Exception]", Play.Errors);              // (a second start threw in CoolingInstances.Add)
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void ATouchOnAnEnemyTargetsItAndATouchOnTheGroundMovesTheHeroThere()
        {
            var server = Play.StartServer();
            try
            {
                Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("battle-touch")).Replace("\r", "");
                // The goblin spawned at sp1 (0, 0, 4); its position at the dump is kept for the
                // ring.
                var goblin = Regex.Match(screen, "/1/sp1 at \\(0\\.0, 0\\.0, 4\\.0\\).*\n  Mob_Goblin\\(Clone\\)\\d+ at (\\([^)]*\\))");
                Assert.True(goblin.Success);
                Assert.Contains("Common_Target_Ring_Main_1(Clone) at " + goblin.Groups[1].Value, screen);   // the ring at the touched goblin
                Assert.Matches("gradations\n    Common_Target_1\\(Clone\\)", screen);                      // the mark on its HP bar
                Assert.Contains("! no object Etc_MoveTarget(Clone)", screen);                              // the sky: no move
                // A y of 0 puts the mark on the ground; x and z are taken.
                var mark = Regex.Match(screen, "Etc_MoveTarget\\(Clone\\) at \\((-?[\\d.]+), -?0\\.0, (-?[\\d.]+)\\)");
                Assert.True(mark.Success);
                Assert.True(Num(mark.Groups[2].Value) < -3f);   // behind the hero's start
                var heroes = Regex.Matches(screen, "Hero_Leon\\(Clone\\)\\d+ at \\(-?[\\d.]+, -?0\\.0, (-?[\\d.]+)\\)")
                    .Select(m => Num(m.Groups[1].Value)).ToArray();
                // The hero's third dump lies behind the start and more than 2 m back from the
                // second.
                Assert.True(heroes[2] < 0f && heroes[2] < heroes[1] - 2f);                                  // walked back towards it
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void AGuardiansUltimateIsAimedOnTheGroundOrAtAnEnemyWithTheFinger()
        {
            string screen = Aim("battle-aim");
            var mark = Regex.Match(screen, "Common_Area_Circle_Glyph\\(Clone\\) at \\((-?[\\d.]+), -?[\\d.]+, (-?[\\d.]+)\\)");
            Assert.True(mark.Success);                                                                      // the range mark...
            var feet = Regex.Match(screen.Substring(mark.Index), "Guardian_FlameWitch\\(Clone\\)\\d+ at \\((-?[\\d.]+), -?[\\d.]+, (-?[\\d.]+)\\)");
            // The mark is within 0.5 m of where she stands.
            Assert.True((new UnityEngine.Vector3(Num(mark.Groups[1].Value), 0f, Num(mark.Groups[2].Value)) - new UnityEngine.Vector3(Num(feet.Groups[1].Value), 0f, Num(feet.Groups[2].Value))).magnitude < 0.5f);   // ...at her feet (seen a frame after the tap: she may be walking)
            var turned = Regex.Matches(screen, "Guardian_FlameWitch\\(Clone\\)\\d+ at \\([^)]*\\) facing \\((-?[\\d.]+),").Last();
            Assert.True(Num(turned.Groups[1].Value) > 0.7f);                                                // facing where the finger was lifted (right)
            Assert.Matches("skillGauges0 sprite=- fill=0(\\.\\d+)?\n\n! no object Common_Area_Circle_Glyph\\(Clone\\)", screen);   // gauge spent (refilling from her hits since the mark showed: up to 0.45 in those 2 s), mark gone
            Assert.Contains("\nbattleInput\n  listeners\n", screen);                                  // the battle input shown again after the ultimate

            screen = Aim("battle-aim-target");
            Assert.Contains("\n    highlight\n", screen);                                                  // its target's HP bar highlighted
            var archers = Regex.Matches(screen.Substring(screen.IndexOf("/2/sp0 at")), "Mob_OrcArcher\\(Clone\\)\\d+ at \\((-?[\\d.]+), -?[\\d.]+, (-?[\\d.]+)\\)")
                .Select(m => new UnityEngine.Vector3(Num(m.Groups[1].Value), 0f, Num(m.Groups[2].Value))).ToArray();
            var touch = new UnityEngine.Vector3(-2f, 0f, 5f);
            var byTouch = archers.OrderBy(p => (p - touch).magnitude).ToArray();
            var picked = byTouch[0];                                                                        // nearest to the touch
            var wolf = Regex.Match(screen, "Guardian_BladeWolf\\(Clone\\)\\d+ at \\((-?[\\d.]+), -?[\\d.]+, (-?[\\d.]+)\\) facing \\((-?[\\d.]+), -?[\\d.]+, (-?[\\d.]+)\\)");
            var to = (picked - new UnityEngine.Vector3(Num(wolf.Groups[1].Value), 0f, Num(wolf.Groups[2].Value))).normalized;
            // The check runs only when the pick is clear: within 4.5 m of the touch, and at least
            // 1 m nearer than the next archer. A dot product over 0.7 is within about 45 degrees.
            if ((picked - touch).magnitude < 4.5f && (byTouch.Length == 1 || (byTouch[1] - touch).magnitude > (picked - touch).magnitude + 1f))   // within the picking radius (5), still the nearest as the finger comes down
                Assert.True(to.x * Num(wolf.Groups[3].Value) + to.z * Num(wolf.Groups[4].Value) > 0.7f);    // the wolf turned to it (the archers walk on between the dumps: 20 degrees off seen)
            Assert.Matches("Summoned Creatures/2 at .*\n.*\nskillGauges1 sprite=- fill=0(\\.\\d+)?\n", screen);    // its gauge spent (refilling since the highlight)
        }

        /// A new player with Flame Witch and Blade Wolf runs an aiming script; stage 1-1's wave 2 outlasts the gauges.
        static string Aim(string _script)
        {
            var server = Play.StartServer();
            // The archers' spawn row's last number goes from 1 to 100.
            string data = Play.DataWith("001_020", "\n1\t2\t3002\t0.5\t1\t3\t3\t1\t", "\n1\t2\t3002\t0.5\t1\t3\t3\t100\t");   // a hundred times the archers' HP: the party at level 10 fights them 30 s (at thirty it cleared the stage by then now and then; at ten the cast's hit did: the clear stops her clip before its end)
            try
            {
                Account a = Play.Account(server);
                foreach (int g in new[] { 203, 205 })
                {
                    a.Guardians[g] = new Guardian { No = g, Level = 10 };   // at level 1 the archers killed one now and then before its gauge was full
                    // Skill ids are made from the guardian's number, so 203 gives "20311" and
                    // "20321".
                    a.Guardians[g].Skills[g + "11"] = 1;                  // its ultimate and first skill, as a summon gives them
                    a.Guardians[g].Skills[g + "21"] = 1;
                }
                string screen = Play.Run(server, Play.Script("login") + "\n" + Play.Script(_script), null, data).Replace("\r", "");
                Assert.DoesNotContain("[Exception]", Play.Errors);   // the ultimate's end gives the units back their layers
                return screen;
            }
            finally { server.Stop(); Directory.Delete(data, true); }
        }

        [Fact]
        public void ABossStagesScriptShowsTheBossIntroItsHPBarAndItsHPAndTimeEvents()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                for (int stage = 1; stage <= 9; stage++) a.StageStars[stage] = 3;
                a.TeamLevel = 60;
                a.Guardians[101].Level = 60;                                   // a hero who fights stage 1-10 through its boss
                string screen = Play.InLobby(server, Play.Script("battle-boss")).Replace("\r", "");
                Assert.Contains("Mob_Goblin(Clone)", screen);                            // wave 1
                Assert.Contains("startMsg label=\"서둘러라!\"", screen);                 // the time event
                int named = screen.IndexOf("mName label=\"오우거 족장\"");                 // the intro: the boss's name
                Assert.True(named > 0);
                string intro = screen.Substring(0, screen.IndexOf("\ntimer", named));
                intro = intro.Substring(intro.LastIndexOf("\nsp0\n"));
                Assert.Contains("Boss_OgreChief(Clone)", intro);                          // the boss (spawn group 2) on the field
                Assert.DoesNotContain("\nbattleInput\n", intro);                         // input hidden during the intro
                string after = screen.Substring(named);
                Assert.Contains("\nbattleInput\n", after);                               // and back after it
                var fights = Regex.Matches(after, "bossHPBar\n  gauge sprite=-(?: fill=(0(?:\\.\\d+)?))?\n  highlight\n\nstartMsg label=\"([^\"]*)\"")
                    .Select(m => (fill: m.Groups[1].Success ? Num(m.Groups[1].Value) : 1f, msg: m.Groups[2].Value)).ToArray();
                Assert.True(fights.Length > 8);
                Assert.True(fights.First().fill > fights.Last().fill && fights.Last().fill < 0.5f);   // the boss HP bar falls
                int rage = Array.FindIndex(fights, f => f.msg == "오우거 족장이 분노했다!");   // the HP event at half the boss's HP:
                Assert.True(rage > 0 && fights[rage + 1].fill <= 0.5f);                   // once it came down to half (its bar is dumped a moment before the message: the hit may come between)
                Assert.All(fights.Take(rage), f => Assert.True(f.fill >= 0.5f));          // not before
                Assert.DoesNotContain("[Exception]", Play.Errors);
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// The dump writes decimals with a dot whatever the device's culture.
        /// </summary>
        static float Num(string _s) { return float.Parse(_s, System.Globalization.CultureInfo.InvariantCulture); }

        /// A copy of the shipped data (Play.DataWith) with several rows of a table replaced.
        static string DataWith(string _table, params (string, string)[] _rows)
        {
            // The first pair makes the copy through Play.DataWith. The others are applied to its
            // table file, written back as UTF-16, and each Replace changes every match.
            string data = Play.DataWith(_table, _rows[0].Item1, _rows[0].Item2);
            string table = Path.Combine(data, "Datas", "Table_" + _table + ".txt");
            foreach (var (from, to) in _rows.Skip(1)) File.WriteAllText(table, File.ReadAllText(table).Replace(from, to), System.Text.Encoding.Unicode);
            return data;
        }

        static JsonObject Ask(Server _server, Account _a, string _path, params (string, string)[] _form)
        {
            var r = new Request { Server = _server, Path = _path, Session = new Session { Account = _a }, Now = _server.Now };
            foreach (var (k, v) in _form) r.Form[k] = v;
            return _server.Answer(r);
        }

        static string Begin(Server _server, Account _a, int _stage)
        {
            // The stage is begun with the hero alone, and Begin must succeed.
            JsonObject reply = Ask(_server, _a, "/Stage/Begin", ("stage_no", _stage.ToString()), ("guardians", "[101]"));
            Assert.Equal("ERR_SUCCEED", (string)reply["result"]);
            return (string)reply["user"]["stage"][_stage.ToString()]["uuid"];
        }

        [Fact]
        public void BeginSpendsTheStagesLeavesAndRefusesALockedStageOrTooFewLeaves()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            Account a = server.Accounts.Create("rules", null, server.Tables, server.Now);
            a.Ticket = 10;
            // Stage 2 needs stage 1 cleared first.
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "/Stage/Begin", ("stage_no", "2"), ("guardians", "[101]"))["result"]);   // needs 1-1
            Begin(server, a, 1);
            // 10 - 6 = 4.
            Assert.Equal(4, a.Ticket);
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "/Stage/Begin", ("stage_no", "1"), ("guardians", "[101]"))["result"]);   // 4 < 6
            Assert.Equal(4, a.Ticket);
        }

        [Fact]
        public void EndGivesStarsByDeathsRaisesLevelsAndARunEndsOnce()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            Account a = server.Accounts.Create("rules", null, server.Tables, server.Now);
            a.Ticket = 60;
            // 50 + 35 = 85 EXP; level 1's 60 are taken, leaving 25 at level 2.
            a.TeamExp = 50;                                             // level 1 needs 60: the stage's 35 make level 2
            string run = Begin(server, a, 1);
            JsonObject end = Ask(server, a, "/Stage/End", ("uuid", run), ("die_count", "1"));
            Assert.Equal(2, a.TeamLevel);
            Assert.Equal(25, a.TeamExp);
            Assert.Equal(2, a.StageStars[1]);                          // one death: 2 stars
            Assert.Equal(2, (int)end["user"]["level"]);
            Assert.Equal(54 + 12, a.Ticket);                            // 60 - 6 + the level-up's leaves (up_ticket of level 2)
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "/Stage/End", ("uuid", run), ("die_count", "0"))["result"]);

            string again = Begin(server, a, 1);
            Ask(server, a, "/Stage/End", ("uuid", again), ("die_count", "3"));
            // Three deaths give 1 star, but the earlier 2 are kept.
            Assert.Equal(2, a.StageStars[1]);                          // 3 deaths: 1 star, the best stays
            string failed = Begin(server, a, 2);
            // Fail ends the run, so End on it is refused and stage 2 gets no stars.
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "/Stage/Fail", ("uuid", failed))["result"]);
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "/Stage/End", ("uuid", failed), ("die_count", "0"))["result"]);
            Assert.False(a.StageStars.ContainsKey(2));
        }
    }
}
