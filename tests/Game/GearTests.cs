using System;
using System.Linq;
using Torvaria.GameServer;
using Xunit;

namespace Tests.Game
{
    // The guardians' gear: the jobs' scripts (player/gear-*.txt) through the start program against the server
    // stand-in, then the server's rules they rest on.
    public class GearTests
    {
        const string Equip = "LobbySceneLogic/servantUpperObject/mGuardianSelectUI/mGuardianEquipUI/";

        /// <summary>
        /// The lowest guardian number on the account; Min throws if the account has no guardians.
        /// </summary>
        static int Hero(Account _a) { return _a.Guardians.Keys.Min(); }

        /// The lines of the dump under the object NAME (its first appearance after the text AFTER).
        static string Part(string _screen, string _name, string _after = "")
        {
            // An empty AFTER is found at 0; an AFTER that is absent gives -1, which Math.Max turns
            // into a search from the start.
            int from = _screen.IndexOf(_after, StringComparison.Ordinal);
            // The name must fill a whole line, so a longer object name starting with it does not
            // match; a name on the screen's very first line, with no newline before it, is never
            // found.
            int i = _screen.IndexOf("\n" + _name + "\n", Math.Max(0, from), StringComparison.Ordinal);
            // Empty, so a Contains on a missing object fails as an assertion rather than an
            // exception.
            if (i < 0) return "";
            // A dump ends at the next blank line, or at the end of the screen; the search starts
            // past the newline at i.
            int end = _screen.IndexOf("\n\n", i + 1, StringComparison.Ordinal);
            return _screen.Substring(i, (end < 0 ? _screen.Length : end) - i);
        }

        [Fact]
        public void AGuardiansEquipmentShowsItsGearAndTheSlotPicked()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("gear-equip"));
                // A line starting "! " is a command's note; none is expected anywhere in the run.
                Assert.DoesNotContain("\n! ", screen);
                // the first gear's stats at level 1 (and the next level's), then the third gear picked: its own stat
                Assert.Contains("mTitle label=\"마법 방어력\"", Part(screen, "mNormalEquipInfoUI"));
                string equip = Part(screen, "mGuardianEquipUI");
                Assert.Contains("mName label=\"영웅 투구\"", equip);
                Assert.Contains("mFrame sprite=goldbox", equip);             // the superior gear slots
                Assert.Contains("mTitle label=\"생명력\"", equip);            // gear C (boots) selected
                Assert.Contains("mParamDisable", Part(screen, "mSuperiorEquipInfoUI"));   // superior gear G, still sealed
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void GearLevelsUpOneLevelThenAllGearToItsCapWithinTheGold()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 5;            // gear level-up opens at team level 4
                a.Gold = 20000;
                string screen = Play.InLobby(server, Play.Script("gear-levelup"));
                Assert.DoesNotContain("\n! ", screen);
                var g = a.Guardians[Hero(a)];
                // A: one level (110), then A and B to their cap of 10 (7,240 + 7,350); C's 7,350 is more than the 5,300 left
                Assert.Equal(10, g.GearOf("A").Level);
                Assert.Equal(10, g.GearOf("B").Level);
                Assert.Equal(1, g.GearOf("C").Level);
                // 20,000 - 110 - 7,240 - 7,350 = 5,300, the gold the screen shows next.
                Assert.Equal(20000 - 110 - 7240 - 7350, a.Gold);
                Assert.Contains("mLv label=\"Lv.2\"", Part(screen, "mGears0"));
                Assert.Contains("gold label=\"5,300\"", screen);
                Assert.Contains("label label=\"한계 돌파 골드\"", screen);     // all to the cap again: not gold enough for C
                Assert.Contains("label label=\"레벨 제한에 걸렸습니다.\"", screen);   // A's limit break: the guardian is below 10
                // The limit break was refused, so A's cap is still 10.
                Assert.Equal(10, g.GearOf("A").MaxLevel);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void GearBreaksItsLimitGradesUpAndASuperiorGearIsUnsealed()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 25;           // gear grade-up opens at 10, superior gear at 20
                a.Gold = 50000;
                var g = a.Guardians[Hero(a)];
                g.Level = 20;
                // At its cap of 10, with the guardian at 20, A's limit break is not refused for
                // level as it is in the level-up test.
                g.GearOf("A").Level = 10;
                a.Items[7200001] = 2;       // limit break 10 -> 20: 5,000 gold, 2 limit stones
                a.Items[7400001] = 3;       // grade 0 -> 1: 1,000 gold, 2 grade stones; 1 -> 2 would take 4 and 2 iron ores
                a.Items[7300001] = 2;       // superior gear G 0 -> 1: 1,000 gold, 2 superior stones
                string screen = Play.InLobby(server, Play.Script("gear-gradeup"));
                Assert.DoesNotContain("\n! ", screen);
                Assert.Equal(20, g.GearOf("A").MaxLevel);
                Assert.Equal(1, g.GearOf("A").Grade);
                Assert.Equal(1, g.GearOf("G").Grade);
                Assert.Single(g.GearOf("G").Options);
                // 50,000 - 5,000 - 1,000 - 1,000 = 43,000: the limit break, A's first grade-up and
                // G's unsealing.
                Assert.Equal(50000 - 5000 - 1000 - 1000, a.Gold);
                // Limit stones 2 - 2 and superior stones 2 - 2; one grade stone is left of three,
                // short of the second grade-up's four.
                Assert.Equal(new[] { 0, 1, 0 }, new[] { a.Items[7200001], a.Items[7400001], a.Items[7300001] });
                Assert.Contains("label label=\"재료가 부족합니다.\"", screen);   // the second grade-up: materials short
                // The first superior gear view after the gold readout, joined with the first on
                // the screen: mParamsEnable in either passes.
                Assert.Contains("mParamsEnable", Part(screen, "mSuperiorEquipInfoUI", "mPlayerInfo/gold") + Part(screen, "mSuperiorEquipInfoUI"));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void RandomOptionsAreRerolledThenChangedOrKeptForSuperiorAndHeroGear()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 25;
                a.Jewel = 160;              // a superior reroll takes 50 crystals, a hero gear's 100
                a.Items[7300001] = 1;       // one option item
                var g = a.Guardians[Hero(a)];
                g.GearOf("G").Grade = 1;
                // Each gear starts at grade 1 with one option, as an unsealed gear has (the
                // grade-up test's G gets one).
                g.GearOf("G").Options.Add(1);
                g.GearOf("I").Grade = 1;
                g.GearOf("I").Options.Add(2);
                string screen = Play.InLobby(server, Play.Script("gear-option"));
                Assert.DoesNotContain("\n! ", screen);
                Assert.Equal(0, a.Items[7300001]);
                // 160 - 50 - 100 = 10, too few for another reroll, which the crystals-short
                // message reports.
                Assert.Equal(10, a.Jewel);
                Assert.Null(g.GearOf("G").FOptions);
                Assert.Null(g.GearOf("I").FOptions);
                // G: 1 (physical attack) changed to 2 (magic attack), then a reroll kept away; the necklace: 2 changed to 1
                Assert.Equal(new[] { 2 }, g.GearOf("G").Options);
                Assert.Equal(new[] { 1 }, g.GearOf("I").Options);
                Assert.Contains("mNextOptionSlots0\n    mTitle label=\"마법 공격력 : +10\"", screen);
                Assert.Contains("label label=\"크리스탈이 부족합니다.\"", screen);
                Assert.Contains("cash label=\"10\"", screen);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheHerosGearIsShownGradedUpAndARingPutOn()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 25;
                a.Items[7300001] = 2;       // the first hero gear's grade 0 -> 1: 1,000 gold, 2 superior stones
                a.Items[8000001] = 2;       // two rings
                string screen = Play.InLobby(server, Play.Script("gear-hero"));
                Assert.DoesNotContain("\n! ", screen);
                var g = a.Guardians[Hero(a)];
                Assert.Equal(1, g.GearOf("I").Grade);
                Assert.Single(g.GearOf("I").Options);
                // I's grade-up used both superior stones, so J's grade-up is refused with
                // materials short.
                Assert.Equal(0, g.GearOf("J").Grade);
                Assert.Contains("mIcon sprite=Icon_Item_8000002", Part(screen, "mGuardianHeroGearUI"));   // the view: its two slots
                Assert.Contains("label label=\"재료가 부족합니다.\"", screen);     // the second gear: no stones left
                Assert.Contains("mCount label=\"x2\"", Part(screen, "mItemList"));  // the ring list
                string info = Part(screen, "mHeroItemInfoUI");
                Assert.Contains("mName label=\"영웅의 반지\"", info);
                Assert.Contains("mBtn1 label=\"장착\"", info);
                Assert.Equal(8000001, g.HeroItems[7]);
                // One of the two rings went on, one is left in the bag.
                Assert.Equal(1, a.Items[8000001]);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheBagIsBrowsedByTabAndAnItemTappedForItsDetails()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.Items[101001] = 3;        // a helmet (equipment)
                a.Items[8000001] = 1;       // a hero ring (equipment)
                a.Items[7000001] = 5;       // iron ore (material)
                a.Items[7400001] = 2;       // grade stones (material)
                string screen = Play.InLobby(server, Play.Script("inventory-browse"));
                Assert.DoesNotContain("\n! ", screen);
                Assert.Contains("mItemCount label=\"4\"", screen);                       // all: four kinds
                Assert.Contains("Icon sprite=Icon_Item_8000001", Part(screen, "mItemGrid"));   // equipment: the helmet and the ring
                string bag = Part(screen, "01_Inventory(Clone)");             // the bag screen (its prefab's object, loaded into mInventoryUI)
                Assert.Contains("Count label=\"x5\"", bag);                               // materials: the ore and the stones
                Assert.Contains("mItemCount label=\"2\"", bag);
                Assert.Contains("mInfoName label=\"승급석\"", bag);                        // the stones tapped
                Assert.Contains("mInfoCount label=\"2\"", bag);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheOlderLobbyWindowsOpenFromTheirTriggers()
        {
            var server = Play.StartServer();
            try
            {
                Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("inventory-windows"));
                Assert.DoesNotContain("\n! ", screen);
                Assert.Contains("\nCharacterStatusUI\n", screen);
                Assert.Contains("\nLeaderListUI\n", screen);
                // equipment (its Equip tab), storage (its Consume tab), skill (its passive tab): the tab picked is the one on
                Assert.Contains("tab1On", Part(screen, "EquipmentUI"));
                Assert.Contains("tab3On", Part(screen, "StorageUI"));
                Assert.Contains("tab3On", Part(screen, "SkillUI"));
                // Split yields one more piece than the separator's count: a single EquipmentUI
                // dump.
                Assert.Equal(1, screen.Split("\nEquipmentUI\n").Length - 1);   // not opened before the status window
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void EquipmentIsEnhancedWithMaterialsForThePreviewedGoldThenToTheTopForCrystals()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                var g = a.Guardians[101];
                g.Slots["1"] = 102001;          // a rare helmet (up to grade 2) in the hero's slot 1
                a.Items[101001] = 3;            // 20 EXP each
                a.Items[7000001] = 5;           // 10 EXP each
                a.Gold = 20000;
                a.Jewel = 5000;
                string screen = Play.InLobby(server, Play.Script("gear-enhance"));
                Assert.DoesNotContain("\n! ", screen);
                Assert.DoesNotContain("[Exception]", Play.Errors);
                string window = Part(screen, "servantUpgradeEquipUI");
                Assert.Contains("mIcon sprite=Icon_Item_102001", window);
                Assert.Contains("mExp label=\"0/200\"", window);                        // grade 0 of 2: 200 EXP to the next
                Assert.Contains("label label=\"재료 아이템이 없습니다.\"", screen);     // nothing picked: refused
                Assert.Contains("mCount label=\"3/3\"", Part(screen, "m_CellPrefab_1"));
                // 3 x 20 EXP = 60 for 6,000 gold, 100 gold an EXP; the five ores add 50 EXP and
                // 5,000 gold.
                Assert.Contains("mExp label=\"60/200\"", screen);                       // three helmets: 60 EXP, 6,000 gold
                Assert.Contains("mGoldLabel label=\"6000\"", screen);
                Assert.Contains("mGoldLabel label=\"11000\"", screen);                  // and five potions: 110 EXP
                // each reply shown: the EXP gained, the materials gone, the gold paid; then the top grade and the crystals paid
                string enhanced = Part(screen, "servantUpgradeEquipUI", "강화하시겠습니까?");
                // enhanced is the first window dump after the confirm prompt: the reply's.
                Assert.Contains("mExp label=\"110/200\"", enhanced);
                Assert.DoesNotContain("m_CellPrefab", enhanced);
                Assert.Contains("gold label=\"9,000\"", Part(screen, "mPlayerInfo", "강화하시겠습니까?"));
                // The first window dump after an mCashLabel line shows the charge enhance's
                // result.
                string top = Part(screen, "servantUpgradeEquipUI", "\nmCashLabel");
                Assert.Contains("mStars1", top);
                Assert.Contains("mExp label=\"Max\"", top);
                Assert.Contains("cash label=\"1,000\"", Part(screen, "mPlayerInfo", "\nmCashLabel"));
                // the server: 110 EXP for 11,000 gold, still grade 0; then the top grade for grade 0's 4,000 crystals
                Assert.Equal(new[] { 2, 0 }, g.SlotUpgrades["1"]);
                // Grade 2 with 0 EXP; 20,000 - 11,000 = 9,000 gold and 5,000 - 4,000 = 1,000
                // crystals.
                Assert.Equal(9000, a.Gold);
                Assert.Equal(1000, a.Jewel);
                Assert.Equal(0, a.Items[101001]);
                Assert.Equal(0, a.Items[7000001]);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void ACommonGearShowsItsNameAndMaterialsAndIsEnhancedToItsOneGrade()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.Items[101001] = 1;            // the hero's first seal: a common helmet
                a.Items[101002] = 3;            // 20 EXP each
                a.Items[7000001] = 5;           // 10 EXP each
                string screen = Play.InLobby(server, Play.Script("gear-enhance-common"));
                Assert.DoesNotContain("[Exception]", Play.Errors);
                string window = Part(screen, "servantUpgradeEquipUI");
                Assert.Contains("mItemName label=\"일반 투구\"", window);
                Assert.Contains("mExp label=\"0/100\"", window);                        // grade 0 of 1: row 1's 100 EXP
                Assert.Contains("Icon_Item_7000001", window);
                Assert.Contains("Icon_Item_101002", window);
                Assert.Contains("label label=\"재료 아이템이 없습니다.\"", screen);       // nothing picked
                Assert.Contains("label label=\"크리스탈이 부족합니다.\"", screen);       // row 1's 2,000 crystals, 100 held
                Assert.Contains("mExp label=\"30/100\"", screen);
                Assert.Contains("mExp label=\"100/100\"", screen);
                Assert.Contains("mGoldLabel label=\"10000\"", screen);
                Assert.Equal(new[] { 1, 0 }, a.Guardians[101].SlotUpgrades["1"]);
                // Gold ends at 0 after the 10,000 paid for the enhance.
                Assert.Equal(0, a.Gold);
                // 100 EXP takes three items at 20 and four ores at 10, leaving one ore.
                Assert.Equal((0, 1), (a.Items[101002], a.Items[7000001]));
            }
            finally { server.Stop(); }
        }

        /// A request to the server stand-in as the client's request class sends it (path and form fields), from the account.
        static string Ask(Server _server, Account _a, string _path, params (string name, object value)[] _form)
        {
            // A fresh session for the account on each call; the time is the server's own.
            var r = new Request { Server = _server, Path = _path, Session = _server.NewSession(_a), Now = _server.Now };
            // Every form value is sent as a string.
            foreach (var f in _form) r.Form[f.name] = Convert.ToString(f.value);
            return (string)_server.Answer(r)["result"];
        }

        [Fact]
        public void LevelUpIsRefusedBeforeItsTeamLevelOrWithoutTheGoldAndCostsTheLevelsGold()
        {
            var server = new Server(System.IO.Path.Combine(AppContext.BaseDirectory, "Datas"));
            var a = server.Accounts.Create("gear-rules", "pw", server.Tables, server.Now);
            int no = Hero(a);
            a.Gold = 1000;
            Assert.Equal("ERR_FAILED", Ask(server, a, "/Servant/SlotLevelUp", ("guardian_no", no), ("slot", "A")));   // team level 1 < 4
            a.TeamLevel = 4;
            Assert.Equal("ERR_SUCCEED", Ask(server, a, "/Servant/SlotLevelUp", ("guardian_no", no), ("slot", "A")));
            Assert.Equal(2, a.Guardians[no].GearOf("A").Level);
            // Level 1 to 2 costs 110, leaving 890.
            Assert.Equal(1000 - 110, a.Gold);
            Assert.Equal("ERR_FAILED", Ask(server, a, "/Servant/SlotMaxLevelUp", ("guardian_no", no), ("slot", "A")));   // 7,240 > 890
            Assert.Equal("ERR_FAILED", Ask(server, a, "/Servant/SlotLevelUp", ("guardian_no", no), ("slot", "G")));      // no level on superior gear
            // The refused requests leave A at level 2.
            Assert.Equal(2, a.Guardians[no].GearOf("A").Level);
        }

        [Fact]
        public void EnhanceTurnsMaterialsIntoGradesForGoldAndChargeEnhanceTakesCrystalsToTheTop()
        {
            var server = new Server(System.IO.Path.Combine(AppContext.BaseDirectory, "Datas"));
            var a = server.Accounts.Create("enhance-rules", "pw", server.Tables, server.Now);
            int no = Hero(a);
            var g = a.Guardians[no];
            g.Slots["1"] = 102001;          // a rare helmet (rarity 2, up to grade 2: ItemUpgrade rows 2 and 3) in slot 1
            g.Slots["2"] = 101002;          // a common armour (rarity 1, one grade: row 1)
            a.Gold = 40000;
            a.Jewel = 3000;
            a.Items[101001] = 8;            // 20 EXP each
            a.Items[7000001] = 15;          // 10 EXP each
            // 8 x 20 + 5 x 10 = 210 EXP; at 100 gold an EXP, 21,000 gold.
            string mats = "[{\"item_no\":101001,\"count\":8},{\"item_no\":7000001,\"count\":5}]";
            // Item 102002 is not what slot 1 holds, so refused.
            Assert.Equal("ERR_FAILED", Ask(server, a, "/Inventory/Enhance", ("guardian_no", no), ("item_no", 102002), ("slot", "1"), ("materials", mats)));
            Assert.Equal("ERR_FAILED", Ask(server, a, "/Inventory/Enhance", ("guardian_no", no), ("item_no", 102001), ("slot", "1"),
                ("materials", "[{\"item_no\":101001,\"count\":9}]")));       // only eight held
            // The two refusals took nothing, so the eight helmets are still held.
            Assert.Equal("ERR_SUCCEED", Ask(server, a, "/Inventory/Enhance", ("guardian_no", no), ("item_no", 102001), ("slot", "1"), ("materials", mats)));
            // 210 EXP for 21,000 gold: grade 0 needs 200, so grade 1 with 10 over
            Assert.Equal(new[] { 1, 10 }, g.SlotUpgrades["1"]);
            Assert.Equal(19000, a.Gold);
            Assert.Equal(0, a.Items[101001]);
            // to the top at once: grade 1's row asks 6,000 crystals, more than held
            Assert.Equal("ERR_FAILED", Ask(server, a, "/Charge/Enhance", ("guardian_no", no), ("item_no", 102001), ("slot", "1")));
            a.Jewel = 6500;
            Assert.Equal("ERR_SUCCEED", Ask(server, a, "/Charge/Enhance", ("guardian_no", no), ("item_no", 102001), ("slot", "1")));
            Assert.Equal(new[] { 2, 0 }, g.SlotUpgrades["1"]);
            // 6,500 - 6,000 = 500 left.
            Assert.Equal(500, a.Jewel);
            // the common armour: row 1's 100 EXP make its one grade; at its top, refused (ores held)
            string ores = "[{\"item_no\":7000001,\"count\":5}]";
            Assert.Equal("ERR_SUCCEED", Ask(server, a, "/Inventory/Enhance", ("guardian_no", no), ("item_no", 101002), ("slot", "2"), ("materials", ores)));
            // 5 ores x 10 = 50 EXP, half of row 1's 100.
            Assert.Equal(new[] { 0, 50 }, g.SlotUpgrades["2"]);
            Assert.Equal("ERR_SUCCEED", Ask(server, a, "/Inventory/Enhance", ("guardian_no", no), ("item_no", 101002), ("slot", "2"), ("materials", ores)));
            Assert.Equal(new[] { 1, 0 }, g.SlotUpgrades["2"]);
            // 19,000 less 5,000 for each 50 EXP enhance of the armour.
            Assert.Equal(9000, a.Gold);
            // The ores are refilled so that the refusal below comes from the top grade, not from
            // missing ores: 15 - 5 - 5 - 5 = 0 were left.
            a.Items[7000001] = 5;
            Assert.Equal("ERR_FAILED", Ask(server, a, "/Inventory/Enhance", ("guardian_no", no), ("item_no", 101002), ("slot", "2"), ("materials", ores)));
        }
    }
}
