using System;
using System.Linq;
using Torvaria.GameServer;
using Xunit;

namespace Tests.Game
{
    // The guardian screens (LobbySceneLogic.servantUpperObject.mGuardianSelectUI) through the start program, with the
    // server stand-in's ServantHandlers answering their requests from the account and the tables.
    public class GuardianTests
    {
        /// The dumps of a screen (each dump ends at a blank line) whose first line is the name: the n-th of them.
        static string Dump(string _screen, string _name, int _n = 0)
        {
            string[] dumps = _screen.Replace("\r", "").Split("\n\n");
            return dumps.Select(d => string.Join("\n", d.Split('\n').SkipWhile(l => l == "" || l.StartsWith("! "))))   // after a command's note
                .Where(d => d.StartsWith(_name + "\n")).ElementAt(_n);
        }

        [Fact]
        public void BrowseGuardiansByClassOpenOneAndTurnTheModelView()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                a.Guardians[201] = new Guardian { No = 201, Level = 7 };   // an owned tanker guardian
                a.Items[2000206] = 4;                                       // 4 of Moon Priest's 10 soul stones

                string screen = Play.InLobby(server, Play.Script("guardian-browse"));
                string tankers = Dump(screen, "mGuardianGrid", 0);
                Assert.Contains("Icon_Hero_Leon", tankers);
                Assert.Contains("Icon_Guardian_IronGolem", tankers);
                Assert.Contains("label=\"Lv.7\"", tankers);
                Assert.DoesNotContain("Icon_Hero_Kaia", tankers);

                string info = Dump(screen, "mGuardianInfoUI");
                Assert.Contains("mName label=\"카이아\"", info);
                Assert.Contains("mPower label=\"717\"", info);
                Assert.Contains("Icon_Skill_10211", info);
                Assert.Contains("mMaterial sprite=Material1", Dump(screen, "mGuardianPromotionGearUI"));

                string supporters = Dump(screen, "mGuardianGrid", 1);
                Assert.Contains("Icon_Guardian_MoonPriest", supporters);
                Assert.Contains("mInActiveLabel label=\"4/10\"", supporters);
                Assert.DoesNotContain("Icon_Guardian_IronGolem", supporters);
                Assert.Contains("mName label=\"달의 사제\"", Dump(screen, "mGuardianSummonInfoUI"));

                Assert.Contains("mName label=\"카이아\"", Dump(screen, "mGuardianShowModelUI", 0));
                Assert.Contains("mName label=\"미르\"", Dump(screen, "mGuardianShowModelUI", 1));
                Assert.Contains("mName label=\"카이아\"", Dump(screen, "mGuardianShowModelUI", 2));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void SummonAGuardianFromSoulStonesRefusedWhenShortOfStonesOrGold()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                a.Gold = 15000;
                a.Items[2000201] = 12;   // Iron Golem (grade 1): 10 stones and 10,000 gold
                a.Items[2000202] = 4;    // Rune Warden (grade 2): 4 of 30
                a.Items[2000206] = 10;   // Moon Priest (grade 1): stones enough, gold not after the first

                string screen = Play.InLobby(server, Play.Script("guardian-summon"));
                Assert.Contains("Icon_Guardian_IronGolem", Dump(screen, "mGuardianGrid", 0));
                Assert.True(a.Guardians.ContainsKey(201));
                Assert.Equal(2, a.Items[2000201]);
                Assert.Equal(5000, a.Gold);
                Assert.Contains("mInActiveLabel label=\"4/30\"", Dump(screen, "mGuardianGrid", 1));
                Assert.Contains("mName label=\"룬 수호자\"", Dump(screen, "mGuardianSummonInfoUI"));
                Assert.False(a.Guardians.ContainsKey(206));
                Assert.Contains("골드", Dump(screen, "sysMsgUI"));
                Assert.Contains("gold label=\"5,000\"", screen);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void LevelUpWithExpPotionsTappedAndHeldNoHigherThanTheTeamLevel()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                a.TeamLevel = 3;
                a.Items[7000001] = 3;    // 100 exp each
                a.Items[7000002] = 5;    // 500 exp each

                string screen = Play.InLobby(server, Play.Script("guardian-levelup"));
                Assert.Contains("mCount label=\"x3\"", Dump(screen, "mGuardianLevelUpUI", 0));
                string used = Dump(screen, "mGuardianLevelUpUI", 1);
                Assert.Contains("mCount label=\"x2\"", used);                // one tapped
                Assert.Contains("mCount label=\"x3\"", used);                // two went in while held: the team level stops more
                Assert.Equal(3, a.Guardians[101].Level);                      // 100 + 1000 exp: levels 1 and 2 (120 + 280), capped at 3
                Assert.Equal(479, a.Guardians[101].Exp);
                Assert.Contains("mExp label=\"99%\"", screen);
                Assert.Equal(2, a.Items[7000001]);
                Assert.Equal(3, a.Items[7000002]);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void UnitsPastLevel20LogInAndLevelUpPast20()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                a.TeamLevel = 22;
                a.Guardians[101].Level = 20;                                   // Leon, 1,000 exp short of 21
                a.Guardians[101].Exp = 9000;
                a.Guardians[102].Level = 45;                                   // Kaia and Mireu at levels between the tens
                a.Guardians[103].Level = 37;
                a.Guardians[201] = new Guardian { No = 201, Level = 59 };      // Iron Golem
                a.Items[7000002] = 60;   // 500 exp each: more than the team level lets in

                string screen = Play.InLobby(server, Play.Script("guardian-levelup-high"));
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.Matches("\npower label=\"[1-9][0-9,]+\"", screen);          // the Lobby's power: every unit's level stats
                string grid = Dump(screen, "mGuardianGrid");
                Assert.Contains("label=\"Lv.45\"", grid);
                Assert.Contains("label=\"Lv.37\"", grid);
                Assert.Contains("mCount label=\"x12\"", Dump(screen, "mGuardianLevelUpUI"));   // held in until past level 22's exp
                Assert.Equal((22, 11879), (a.Guardians[101].Level, a.Guardians[101].Exp));      // 24,000 exp: 21, 22, capped there
                Assert.Equal(12, a.Items[7000002]);
                Assert.Contains("mLv label=\"22\"", screen);
                Assert.Matches("mPower label=\"[1-9][0-9]+\"", screen);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void EveryLevelAHeroOrGuardianReachesHasItsLevelStatsRisingWithIt()
        {
            GameData.Load();
            foreach (int unit in new[] { 101, 102, 103, 104, 201, 202, 203, 204, 205, 206 })
            {
                float last = -1;
                for (int lv = 1; lv <= Torvaria.Define.Value.PlayerMaxLv; lv++)
                {
                    Assert.NotNull(Torvaria.LevelTable.GetLevelTable(lv));
                    var row = Torvaria.LevelTable.GetLevelParamTable(unit, lv);
                    Assert.True(row != null, unit + " at level " + lv);
                    Assert.True(row.GetValueSingle("HP_MAX") > last, unit + " at level " + lv);
                    last = row.GetValueSingle("HP_MAX");
                }
            }
        }

        [Fact]
        public void TheOlderListTakesPotionsIntoGuardiansAndSendsThemOnClose()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                a.TeamLevel = 10;
                a.Items[7000001] = 3;    // the level tab's potion (100 exp)
                a.Items[3000001] = 3;    // the older list's exp water (100 exp each)

                string screen = Play.InLobby(server, Play.Script("guardian-listpotion"));
                Assert.DoesNotContain("[Exception]", Play.Errors);
                string before = Dump(screen, "guardianListUI", 0), after = Dump(screen, "guardianListUI", 1);
                Assert.Contains("Name label=\"Kaia\"", before);          // the owned guardians with their exp
                Assert.Contains("expAmount label=\"83%\"", before);      // Leon: the level tab's 100 of 120
                Assert.Contains("level label=\"Lv.2\"", after);          // two potions held into Leon: 300 exp, level 2
                Assert.Contains("expAmount label=\"64%\"", after);       // 180 of 280
                Assert.Equal((2, 180), (a.Guardians[101].Level, a.Guardians[101].Exp));
                Assert.Equal((1, 100), (a.Guardians[102].Level, a.Guardians[102].Exp));   // one tapped into Kaia
                Assert.Equal((1, 0), (a.Guardians[103].Level, a.Guardians[103].Exp));     // none left for Mireu
                Assert.Equal(0, a.Items[3000001]);
                string bag = Dump(screen, "01_Inventory(Clone)");                           // on close: the bag
                Assert.Contains("Icon_Item_7000001", bag);
                Assert.DoesNotContain("Icon_Item_3000001", bag);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void GradeUpWithSoulStonesAndGoldThenShortOfStonesShowsWhereToGetThem()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                a.TeamLevel = 8;         // grade-up from 5, the first bonus stage from 8
                a.Gold = 30000;
                a.Items[2000101] = 25;   // Leon: 20 stones and 20,000 gold to grade 2, then 50 to grade 3

                string screen = Play.InLobby(server, Play.Script("guardian-gradeup"));
                Assert.Contains("mStoneCount label=\"25/20\"", Dump(screen, "mGuardianGredeUpInfoUI", 0));
                Assert.Contains("mAnotherCount label=\"20,000\"", Dump(screen, "mGuardianSystemMsgUI"));
                Assert.Contains("mPower label=\"1001 > 2887\"", Dump(screen, "02_SavantCard(Clone)"));   // the result popup
                Assert.Equal(2, a.Guardians[101].Grade);
                Assert.Equal(5, a.Items[2000101]);
                Assert.Equal(10000, a.Gold);
                Assert.Contains("mStoneCount label=\"5/50\"", Dump(screen, "mGuardianGredeUpInfoUI", 1));
                string where = Dump(screen, "mGuardianStageStoneListUI");
                Assert.Contains("mName label=\"레온 영혼석\"", where);
                Assert.Contains("stageNum label=\"일반 상자\"", where);
                Assert.Contains("stageNum label=\"[46BF00][함정 피하기] [FFFFFF]Lv. 8\"", where);   // an event's stage drops them too
                Assert.Contains("mName label=\"함정 피하기\"", Dump(screen, "04_BonusEvent(Clone)"));   // and opens the bonus events
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void SkillPointsBoughtWithCrystalsAndSpentWithGoldUpToTheGuardiansLevel()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                a.Guardians[101].Level = 3;
                a.SkillPoint = 0;

                string screen = Play.InLobby(server, Play.Script("guardian-skills"));
                Assert.Contains("mAnotherCount label=\"10\"", Dump(screen, "mGuardianSystemMsgUI"));      // 10 crystals asked
                Assert.Equal(90, a.Jewel);
                Assert.Contains("mNoActiveDesc label=\"[4CD833]희귀해금 레벨\"", Dump(screen, "mGuardianSkillInfoUI", 0));
                string raised = Dump(screen, "mGuardianSkillInfoUI", 1);
                Assert.Contains("mLv label=\"Lv.3\"", raised);
                Assert.Contains("mAmount label=\"839\"", raised);     // now, and at the next level
                Assert.Contains("mUpAmount label=\"1085\"", raised);
                Assert.Contains("label label=\"수호자 레벨보다 높일 수 없습니다.\"", screen);
                Assert.Equal(3, a.Guardians[101].Skills["10111"]);
                Assert.Equal(8, a.SkillPoint);                          // 10 bought, 2 spent
                Assert.Equal(10000 - 200 - 400, a.Gold);                // Level skill_gold_1 of levels 1 and 2
                Assert.Contains("gold label=\"9,400\"", screen);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void EquipTheSixSealsRaiseTheRarityAndCraftTheNextSeal()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                for (int i = 1; i <= 6; i++) a.Items[101000 + i] = 1;   // Leon's six seals of the first rarity
                a.Items[101001] = 3;                                     // and two more of the first, for crafting
                a.Items[7000001] = 6;
                a.Guardians[101].Level = 11;                             // the second rarity's seals ask level 11

                string screen = Play.InLobby(server, Play.Script("guardian-rarity"));
                Assert.Contains("label label=\"모든 장비를 장착해야 합니다.\"", screen);   // rarity up asked too early
                Assert.Contains("mEquipStatusName label=\"장착 가능\"", Dump(screen, "mGuardianPromotionGearUI", 0));
                string up = Dump(screen, "mGuardianRarityUpUI");
                Assert.Contains("▲\"", up);                                                 // the power gained
                Assert.Contains("mSkillName label=\"충격파\"", up);                      // the skill the rarity opens
                Assert.Equal(2, a.Guardians[101].Rare);
                Assert.Equal(1, a.Guardians[101].Skills["10122"]);
                Assert.Contains("_ItemCount label=\"[FFFFFF]2[FFFFFF]/2\"", Dump(screen, "mSealInfoUI"));   // the recipe, owned
                Assert.Contains("mAnotherCount label=\"4,000\"", Dump(screen, "mGuardianSystemMsgUI"));
                Assert.Equal(6000, a.Gold);
                Assert.Equal(0, a.Items[101001]);
                Assert.Equal(0, a.Items[7000001]);
                Assert.Equal(0, a.Items[102001]);                        // crafted, then equipped
                Assert.Equal(102001, a.Guardians[101].Slots["1"]);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void EvolutionPathAndCollectionBuffs()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                a.Guardians[201] = new Guardian { No = 201 };   // both of the first collection (Iron Golem, Rune Warden)
                a.Guardians[202] = new Guardian { No = 202, Grade = 2 };

                string screen = Play.InLobby(server, Play.Script("guardian-evolution"));
                string path = Dump(screen, "mGuardianEvolutionInfoUI");
                Assert.Contains("mRarityName label=\"[FFFFFF]고급\"", path);                 // a row per rarity, its seals
                Assert.Contains("mSkillGetDesc label=\"[409FFF]충격파", path);                // and the skill it opens
                Assert.Contains("mMaterialBack sprite=Up_Item_Back2", path);

                string buffs = Dump(screen, "mGuardianCollectionBuffUI");
                Assert.Contains("mGrayIcon sprite=Icon_Guardian_MoonPriest", buffs);
                Assert.Contains("mInActiveLabel label=\"0/10\"", buffs);
                Assert.Contains("mEffectName label=\"물리 방어력 : 5%\"", buffs);
                Assert.Contains("mEffectName label=\"마법 공격력 : 3%\"", buffs);      // a collection's second effect, its own value
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void WhereASoulStoneComesFromAndGoingThere()
        {
            var server = Play.StartServer();
            try
            {
                Account a = Play.Account(server);
                for (int i = 1; i <= 5; i++) a.StageStars[i] = 3;   // world 1 up to stage 5 cleared: stage 6 open, hard mode not

                string screen = Play.InLobby(server, Play.Script("guardian-stones"));
                string where = Dump(screen, "mGuardianStageStoneListUI");
                Assert.Contains("mName label=\"달의 사제 영혼석\"", where);
                Assert.Contains("mCount label=\"0/10\"", where);
                Assert.Contains("stageNum label=\"[46BF00]보통 모드[FFFFFF] 1 - 6\"", where);   // the stages that drop it
                Assert.Contains("stageNum label=\"[FF0000]어려움 모드[FFFFFF] 1 - 6\"", where);
                Assert.Contains("stageNum label=\"일반 상자\"", where);                          // and the gacha shop
                Assert.Contains("\nworldUpperObject\n\n", screen);   // hard mode locked: nothing opens (the world object shows no screen)
                Assert.Contains("mStageName label=\"무너진 신전\"", Dump(screen, "02_StageInfo(Clone)"));
                Assert.Contains("_Title label=\"골드 1회 소환\"", Dump(screen, "01_ShopMain(Clone)"));              // the shop's gacha tab
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void AnItemsSourcesAreTheCampaignStagesAndTheContentStagesItsRowsShow()
        {
            GameData.Load();
            var list = new UnityEngine.GameObject("stones").AddComponent<Torvaria.ServantStageStoneListUI>();
            list.mGrid = new UnityEngine.GameObject("grid").AddComponent<UIReuseGrid>();
            list.Show(3000002, 0, 0);   // the exp potion: hard stages 10001-10010, the training stages 21001-21007, bonus stage 22002
            int[] stages = list.mGrid.Datas.Cast<Torvaria.ServantStageStoneInfoBoxUI.InfoBox>().Select(b => b.StageId).ToArray();
            // the contents whose stages a row shows are 6-9 (bonus, Sunday's training: ServantStageStoneInfoBoxUI.FindContents);
            // the other training days' stages are not listed; no gacha shop: not a soul stone
            Assert.Equal(Enumerable.Range(10001, 10).Append(21001).Append(22002), stages);
        }

        /// A request to the server stand-in as the client sends it, answered in-process.
        static string Ask(Server _server, Account _a, string _path, params (string key, string value)[] _form)
        {
            var r = new Request { Server = _server, Path = "/" + _path, Session = _server.NewSession(_a), Now = _server.Now };
            foreach (var (k, v) in _form) r.Form[k] = v;
            return (string)_server.Answer(r)["result"];
        }

        [Fact]
        public void TheServerRefusesWhatTheTablesDoNotAllow()
        {
            var server = new Server(System.IO.Path.Combine(AppContext.BaseDirectory, "Datas")) { Log = s => { } };
            Account a = Play.Account(server);
            const string ok = "ERR_SUCCEED", no = "ERR_FAILED";

            a.Items[2000205] = 79;   // Flame Witch (grade 3): 10 + 20 + 50 stones
            Assert.Equal(no, Ask(server, a, "Inventory/Summon", ("stone_no", "2000205")));
            a.Items[2000205] = 80;
            a.Gold = 49999;           // and grade_up_3's 50,000 gold
            Assert.Equal(no, Ask(server, a, "Inventory/Summon", ("stone_no", "2000205")));
            a.Gold = 50000;
            Assert.Equal(ok, Ask(server, a, "Inventory/Summon", ("stone_no", "2000205")));
            Assert.Equal((0, 0, 3), (a.Items[2000205], a.Gold, a.Guardians[205].Grade));
            Assert.Equal(no, Ask(server, a, "Inventory/Summon", ("stone_no", "2000205")));   // once

            a.Items[2000101] = 20; a.Gold = 20000;           // grade 2 is open from team level 5 (SystemOpen)
            Assert.Equal(no, Ask(server, a, "Servant/Evolute", ("guardian_no", "101"), ("stone_no", "2000101")));
            a.TeamLevel = 5;
            Assert.Equal(no, Ask(server, a, "Servant/Evolute", ("guardian_no", "101"), ("stone_no", "2000102")));   // another's stones
            Assert.Equal(ok, Ask(server, a, "Servant/Evolute", ("guardian_no", "101"), ("stone_no", "2000101")));

            a.Items[101002] = 1; a.Items[102001] = 1;        // a seal of its rarity, in its own slot only
            Assert.Equal(no, Ask(server, a, "Servant/ItemEquip", ("guardian_no", "101"), ("slot", "1"), ("item_no", "101002")));
            Assert.Equal(no, Ask(server, a, "Servant/ItemEquip", ("guardian_no", "101"), ("slot", "1"), ("item_no", "102001")));
            Assert.Equal(ok, Ask(server, a, "Servant/ItemEquip", ("guardian_no", "101"), ("slot", "2"), ("item_no", "101002")));
            Assert.Equal(no, Ask(server, a, "Servant/Rarity", ("guardian_no", "101")));       // five slots empty

            a.Items[101001] = 1; a.Items[7000001] = 6; a.Gold = 4000;   // a recipe short of an ingredient
            Assert.Equal(no, Ask(server, a, "Inventory/ItemCombine", ("item_no", "102001")));
            Assert.Equal(1, a.Items[101001]);

            a.SkillPoint = 1; a.Guardians[101].Level = 2;    // skill levels up to the guardian's, one point a level
            string up = "[{\"skill_no\":10111,\"point\":2}]";
            Assert.Equal(no, Ask(server, a, "Servant/SPoint", ("guardian_no", "101"), ("skills", up)));
            a.SkillPoint = 2;
            Assert.Equal(no, Ask(server, a, "Servant/SPoint", ("guardian_no", "101"), ("skills", up)));
            Assert.Equal(no, Ask(server, a, "Servant/SPoint", ("guardian_no", "101"), ("skills", "[{\"skill_no\":10122,\"point\":1}]")));   // not learned
            Assert.Equal(ok, Ask(server, a, "Servant/SPoint", ("guardian_no", "101"), ("skills", "[{\"skill_no\":10111,\"point\":1}]")));

            a.Items[7000001] = 3; a.TeamLevel = 5;           // the older list: one potion kind to several guardians
            string feed = "[{\"guardian_no\":102,\"count\":2},{\"guardian_no\":103,\"count\":2}]";
            Assert.Equal(no, Ask(server, a, "Inventory/Potion", ("potion_no", "7000001"), ("potions", feed)));
            a.Items[7000001] = 4;
            Assert.Equal(ok, Ask(server, a, "Inventory/Potion", ("potion_no", "7000001"), ("potions", feed)));
            Assert.Equal((2, 80), (a.Guardians[102].Level, a.Guardians[102].Exp));   // 200 exp: level 1's 120, then 80

            a.Jewel = 9;                                     // RefillCost skillPoint: 10 crystals the first time
            Assert.Equal(no, Ask(server, a, "Charge/AddSkillPoint"));
            a.Jewel = 10;
            Assert.Equal(ok, Ask(server, a, "Charge/AddSkillPoint"));
            Assert.Equal((0, 11), (a.Jewel, a.SkillPoint));
        }
    }
}
