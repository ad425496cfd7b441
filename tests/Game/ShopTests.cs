/*
 * Holds two kinds of tests. The first kind starts a local server, creates newbie01 with
 * Play.Account and runs the player with login.txt followed by one shop, gacha, VIP or event
 * script. These check the dump, the Account fields the server changed and that stderr after a
 * marker request holds no [Exception]. The second kind builds a server without starting it and
 * calls Answer directly through Ask. They move server.ClockOffset to cross cool times, claim
 * hours, days and weeks. Both rely on the account's starting 10,000 gold and 100 crystals, as the
 * arithmetic in the assertions shows.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Torvaria.GameServer;
using Xunit;

namespace Tests.Game
{
    // The shop's jobs through the start program (player/shop-*.txt after login.txt), against the server stand-in.
    public class ShopTests
    {
        /// The dump's lines from the first line that starts with the root's name.
        static string Part(string _screen, string _root)
        {
            // Searching for a newline plus the name matches only a line that starts with it. For
            // example, "x\nmShopGrid\n  a" gives "mShopGrid\n  a", and a missing root gives "".
            int i = _screen.IndexOf("\n" + _root);
            return i < 0 ? "" : _screen.Substring(i + 1);
        }

        [Fact]
        public void ShopOpensOnTheGachaBoxAndSwitchesTabsTheVipTabClosedBelowItsLevel()
        {
            var server = Play.StartServer();
            try
            {
                Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("shop-tabs"));
                Assert.Contains("_Title label=\"골드 1회 소환\"", screen);
                Assert.Contains("_FreeLabel label=\"무료 횟수 : 5/5\"", screen);
                Assert.Contains("mName label=\"일반 투구\"", screen);          // the normal shop's goods, priced in gold
                Assert.Contains("mPointSprite sprite=Item_0037", screen);      // the soul stone shop
                Assert.Contains("Tab3 toggle=on", screen);
                Assert.Contains("Tab0 toggle=off", screen);
                // Only stderr from the first /Shop/ request on is checked, so log lines from the
                // login part do not count.
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("/Shop/")));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void ARotatingShopIsListedAndRefreshedForCrystalsAPointShopWithoutPointsIsNot()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("shop-list"));
                // The refresh label shows 10 crystals per refresh and the 3/3 count.
                Assert.Contains("(10 크리스탈 사용) (3/3)", screen);
                // 100 starting crystals minus one refresh at 10 leaves 90, on screen and on the
                // account.
                Assert.Contains("cash label=\"90\"", screen);
                Assert.Equal(90, a.Jewel);
                Assert.Equal(1, a.Shops["p_shop"].Refreshes);
                // The slot list's serial went from 1 to 2 with the one refresh.
                Assert.Equal(2, a.Shops["p_shop"].Serial);
                Assert.Contains("포인트가 부족합니다. (10 포인트 사용)", screen);
                // The point shop's list keeps serial 1, because its refresh was refused for lack
                // of points.
                Assert.Equal(1, a.Shops["l_shop"].Serial);
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("/Shop/")));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void GoodsAreBoughtForGoldTheSlotSoldOutAndAPointShopRefusesWithoutPoints()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("shop-buy"));
                // After the script's two gold buys, slots 1 and 2 are sold out and slot 3 still
                // has stock.
                var shop = a.Shops["p_shop"].Slots;
                Assert.Equal(0, shop[1].count);
                Assert.Equal(0, shop[2].count);
                Assert.True(shop[3].count > 0);
                Assert.True(a.Items.ContainsKey(shop[1].item) && a.Items.ContainsKey(shop[2].item));
                // The account started with 10,000 gold, so this is what the goods cost in total.
                int paid = 10000 - a.Gold;
                Assert.True(paid > 0);
                Assert.Contains("gold label=\"" + a.Gold.ToString("#,##0") + "\"", screen);
                // Only lines at or after the shop grid are counted, and exactly two of them may
                // carry mSoldOut.
                Assert.Equal(2, Part(screen, "mShopGrid").Split('\n').Count(l => l.Contains("mSoldOut")));
                Assert.Contains("길드 상점 포인트가 부족합니다.", screen);
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("/Shop/")));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void SurplusItemsAreOfferedWhenAShopOpensAndSoldForGold()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                // 3 coins at 500 each give 1,500 gold, so 10,000 becomes 11,500 and the coin entry
                // disappears.
                a.Items[7100001] = 3;       // old coins: sell 500 each
                // The gear entry must keep its count of 2, because it is not offered for sale.
                a.Items[101001] = 2;        // gear: kept
                string screen = Play.InLobby(server, Play.Script("shop-sell"));
                Assert.Contains("[FFCD12]1500", screen);
                Assert.Contains("gold label=\"11,500\"", screen);
                Assert.Equal(11500, a.Gold);
                Assert.False(a.Items.ContainsKey(7100001));
                Assert.Equal(2, a.Items[101001]);
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("/Shop/")));
            }
            finally { server.Stop(); }
        }
    
        [Fact]
        public void FreeDrawsThenAPaidDrawShowTheirCardsAndACrystalDrawBeyondTheBalanceIsRefused()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                // Counted before the run, so guardians gained from the draws can be told apart
                // from existing ones.
                int heroes = a.Guardians.Count;
                string screen = Play.InLobby(server, Play.Script("gacha-one"));
                // Part starts at the first mGachOne line, and splitting on "\nmGachOne" yields one
                // piece plus one per later match; 3 pieces means three card lines.
                Assert.Equal(3, Part(screen, "mGachOne").Split("\nmGachOne").Length);     // three cards shown
                Assert.Contains("크리스탈이 부족합니다.", screen);
                Assert.Contains("_FreeLabel label=\"무료 횟수 : 4/5\"", screen);
                // The paid gold draw took all 10,000 starting gold.
                Assert.Contains("gold label=\"0\"", screen);
                Assert.Equal(0, a.Gold);
                Assert.Equal(100, a.Jewel);
                // One of the five free gold draws was used.
                Assert.Equal(4, a.GBoxCount);
                Assert.True(a.JBoxNext > server.Now);
                // New items plus new guardians must come to at least one reward.
                Assert.True(a.Items.Count + a.Guardians.Count - heroes >= 1);   // goods or guardians drawn
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("/Box/")));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TenDrawsForGoldAndElevenForCrystalsAreShownAndAdded()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                // 200,000 gold and 3,000 crystals cover one ten-draw of each kind.
                a.Gold = 200000;
                a.Jewel = 3000;
                string screen = Play.InLobby(server, Play.Script("gacha-ten"));
                Assert.Contains("ShopGachaSlot(Clone)\n  _ItemPriceOne label=\"100,000\"", screen);   // ten times random_gold_1
                Assert.Contains("ShopGachaSlot(Clone)\n  _ItemPriceOne label=\"2,800\"", screen);     // ten times random_cash_1
                // 200,000 − 100,000 leaves 100,000 gold, and 3,000 − 2,800 leaves 200 crystals.
                Assert.Contains("gold label=\"100,000\"", screen);                     // and so taken
                Assert.Contains("cash label=\"200\"", screen);
                Assert.Equal((100000, 200), (a.Gold, a.Jewel));
                // The crystal ten-draw shows an eleventh card.
                Assert.Contains("  Card11", screen);
                // A second crystal ten-draw would need 2,800 with only 200 left.
                Assert.Contains("label label=\"크리스탈이 부족합니다.\"", screen);    // ten more: refused
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("/Box/")));
            }
            finally { server.Stop(); }
        }

        // ---- the rules the jobs rest on, asked of the server stand-in as the client asks ----

        static JsonObject Ask(Server _server, Account _a, string _path, params (string, string)[] _form)
        {
            // Builds the request as the client sends it: the path gets a leading slash, the time
            // is the server's own Now and a new session is made for the account. Answer is called
            // directly, so the server need not be started. Each form pair becomes one field; for
            // example, ("mail_id", "gm7") sets Form["mail_id"] to "gm7".
            var r = new Request { Server = _server, Path = "/" + _path, Now = _server.Now, Session = _server.NewSession(_a) };
            foreach (var (k, v) in _form) r.Form[k] = v;
            return _server.Answer(r);
        }

        [Fact]
        public void AMailIsTakenOnceAsItsTicketsDrawsWithItsRewardsAndAGachaTicketIsOneDraw()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = Play.Account(server);
            // One mail carrying 100 gold, 7 crystals, 2 gacha draws and 4 of item 7000001.
            var m = new MailItem { Id = "gm7", Gold = 100, Jewel = 7, Gacha = 2 };
            m.Items[7000001] = 4;
            a.Mails.Add(m);
            a.GachaTickets[2] = 2;
            int gold = a.Gold, jewel = a.Jewel;
            var reply = Ask(server, a, "Box/TicketOne", ("mail_id", "gm7"));
            Assert.Equal("ERR_SUCCEED", (string)reply["result"]);
            Assert.Equal(3, reply["dice"].AsArray().Count);                  // two draws, then the mail's item
            Assert.Equal(4, (int)reply["items"]["7000001"]["count"]);
            Assert.Equal((gold + 100, jewel + 7), (a.Gold, a.Jewel));
            // Taking the same mail again is refused.
            Assert.Equal("ERR_FAILED_ALREADY_REWARD", (string)Ask(server, a, "Box/TicketOne", ("mail_id", "gm7"))["result"]);
            // A mail_id of "2" uses the ticket of kind 2: one draw, and the stock drops from 2 to
            // 1.
            reply = Ask(server, a, "Box/TicketOne", ("mail_id", "2"));
            Assert.Single(reply["dice"].AsArray());
            Assert.Equal(1, (int)reply["user"]["gacha"]["2"]);
            // No tickets of kind 3 exist, so the claim is refused with the already-rewarded
            // result.
            Assert.Equal("ERR_FAILED_ALREADY_REWARD", (string)Ask(server, a, "Box/TicketOne", ("mail_id", "3"))["result"]);
        }

        [Fact]
        public void TenDrawsCostTenTimesOneDrawsPriceAsTheSlotShowsIt()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = Play.Account(server);
            a.Gold = 99999;                     // random_gold_1 10,000: ten cost 100,000
            a.Jewel = 2799;                     // random_cash_1 280: ten cost 2,800 (for eleven cards)
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Box/GoldTen")["result"]);
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Box/JewelTen")["result"]);
            // One more of each is exactly the ten-draw price, so both succeed and leave 0.
            a.Gold++; a.Jewel++;
            Assert.Equal(10, Ask(server, a, "Box/GoldTen")["dice"].AsArray().Count);
            Assert.Equal(11, Ask(server, a, "Box/JewelTen")["dice"].AsArray().Count);
            Assert.Equal((0, 0), (a.Gold, a.Jewel));
        }

        [Fact]
        public void FiveFreeGoldDrawsADayEachAfterItsCoolTimeThenTheBoxIsPaid()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            // 86400 − Now % 86400 moves the clock to the next midnight, and +3600 moves it to one
            // o'clock. The five draws and their waits take about 50 minutes and stay inside that
            // day.
            server.ClockOffset = 86400 - server.Now % 86400 + 3600;    // 1:00 of a day: the draws' cool times stay in it
            var a = Play.Account(server);
            a.Gold = 10000;
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Box/GoldOne")["result"]);
                // The gold is unchanged, so every one of the five draws was free.
                Assert.Equal(10000, a.Gold);
                // The clock moves 601 seconds forward before each next draw.
                server.ClockOffset += 601;
            }
            Assert.Equal(0, a.GBoxCount);
            // The sixth draw is paid and takes the whole 10,000 gold.
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Box/GoldOne")["result"]);
            Assert.Equal(0, a.Gold);
            // A seventh draw with 0 gold is refused and takes nothing.
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Box/GoldOne")["result"]);
            Assert.Equal(0, a.Gold);
        }

        [Fact]
        public void ShopRefreshesStopAtTheVipLevelsCountAndASoldOutSlotIsNotSoldAgain()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = Play.Account(server);
            a.Jewel = 1000;
            for (int i = 0; i < 3; i++) Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Shop/RefreshItemList")["result"]);
            Assert.Equal(1000 - 10 - 10 - 20, a.Jewel);                                        // RefillCost shopReset 1..3
            // A fourth refresh on the same day is refused at VIP 0.
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Shop/RefreshItemList")["result"]);   // VIP 0: 3 a day
            a.VipLevel = 1;
            // VIP 1 allows at least one more refresh.
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Shop/RefreshItemList")["result"]);

            a.Gold = 100000;
            var slot = a.Shops["p_shop"].Slots[1];
            // The first purchase needs both the slot and its item number.
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Shop/BuyItem", ("slot", "1"), ("item_no", slot.item.ToString()))["result"]);
            int gold = a.Gold;
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Shop/BuyItem", ("slot", "1"), ("item_no", slot.item.ToString()))["result"]);
            // The refused second purchase must leave the gold unchanged.
            Assert.Equal(gold, a.Gold);
        }

        [Fact]
        public void PointShopsTakeTheirOwnPointsAndTheGuildShopNeedsAGuild()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = Play.Account(server);
            a.LCoin = 5000;
            // Requesting the list first creates the l_shop slots that the purchase reads.
            Ask(server, a, "Shop/PvPItemList");
            var slot = a.Shops["l_shop"].Slots[2];
            var reply = Ask(server, a, "Shop/PvPBuyItem", ("slot", "2"), ("item_no", slot.item.ToString()));
            // The price is the item's pvp column times the slot's count; the reply's l_coin must
            // be 5,000 minus that.
            int price = int.Parse(server.Tables["Item"].Row(slot.item)["pvp"]) * slot.count;
            Assert.Equal(5000 - price, (int)reply["user"]["l_coin"]);
            Assert.Equal(0, (int)reply["user"]["l_shop"]["items"]["2"]["count"]);
            // The gold stays at its starting 10,000, so this shop charges only its own points.
            Assert.Equal(10000, a.Gold);
            // The guild shop list is refused for an account without a guild.
            Assert.Equal("ERR_FAILED_GUILD_NOT_JOIN", (string)Ask(server, a, "Shop/GuildItemList")["result"]);
        }
    
        [Fact]
        public void CrystalPacksAreListedFromTheCoinShopTableAndBuyingOneGrantsNothing()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("shop-crystal"));
                // Two-space-indented ShopCrystalSlot lines under the grid are counted; there must
                // be six packs.
                Assert.Equal(6, Part(screen, "mShopGrid").Split('\n').Count(l => l.StartsWith("  ShopCrystalSlot(Clone)")));
                Assert.Contains("mPay label=\"5900원\"", screen);
                Assert.Contains("mCrystal label=\"300 크리스탈 보상\"", screen);
                Assert.Contains("상품 구매가 불가능 합니다.", screen);
                // The crystals stay at 100 after the refused purchase.
                Assert.Contains("cash label=\"100\"", screen);
                Assert.Equal(100, a.Jewel);
                // The [Exception] check starts 300 characters before the refusal's log marker.
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("구매불가") - 300));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void StoreCrystalsAreGrantedOnlyAsFarAsTheStoreConfirmedPaidAndRaiseTheVipLevel()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = Play.Account(server);
            // Refused while nothing has been confirmed as paid.
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Cheat/AddCash", ("cash", "300"))["result"]);
            Assert.Equal(100, a.Jewel);
            a.StorePaid = 300;        // as a store would confirm a 300-crystal purchase
            var reply = Ask(server, a, "Cheat/AddCash", ("cash", "300"));
            Assert.Equal(400, (int)reply["user"]["jewel"]["count"]);
            Assert.Equal(2, (int)reply["user"]["vip"]["level"]);           // Vip table: 300 crystals bought is level 2
            // The 300 confirmed is used up by the first grant, so the same request is refused
            // again and the balance stays at 400.
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Cheat/AddCash", ("cash", "300"))["result"]);
            Assert.Equal(400, a.Jewel);
        }
    
        [Fact]
        public void MidasIsLockedBelowItsTeamLevelAndLeavesAreBoughtWithCrystals()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("charge"));
                // At the starting team level Midas shows its unlock label instead of opening.
                Assert.Contains("label label=\"팀 7 편성 가능\"", screen);
                Assert.Contains("(2/2)", screen);
                Assert.Contains("ticket label=\"121[626262]/[409FFF]61\"", screen);
                // One leaf purchase took 10 of the 100 crystals, and no gold was spent.
                Assert.Equal(90, a.Jewel);
                Assert.Equal(10000, a.Gold);
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("편성") > 0 ? Play.Errors.IndexOf("편성") : Play.Errors.Length - 1));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void MidasSellsGoldForCrystalsAsManyTimesAsTheVipLevelAllows()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                // Team level 7 is the level the locked label names, so Midas opens.
                a.TeamLevel = 7;
                string screen = Play.InLobby(server, Play.Script("charge-gold"));
                // 30 crystals buy 21,000 gold: 10,000 + 21,000 = 31,000 gold and 100 − 30 = 70
                // crystals.
                Assert.Contains("mCashLabel label=\"30\"", screen);
                Assert.Contains("mGoldLabel label=\"21,000\"", screen);
                // 0/0 shows no purchases left for this VIP level.
                Assert.Contains("mPlusCount label=\"0/0\"", screen);
                Assert.Contains("gold label=\"31,000\"", screen);
                Assert.Equal(31000, a.Gold);
                Assert.Equal(70, a.Jewel);
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("Charge/AddGold")));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void GoldAndLeafPurchasesStopAtTheVipCountAndComeBackTheNextDay()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = Play.Account(server);
            a.Jewel = 1000;
            // A count of 3 is refused outright because VIP 0 allows only 2 a day, and it takes
            // nothing.
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Charge/AddGold", ("count", "3"))["result"]);   // VIP 0: 2
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Charge/AddGold", ("count", "2"))["result"]);
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Charge/AddGold", ("count", "1"))["result"]);
            // Two leaf purchases succeed and the third is refused.
            for (int i = 0; i < 2; i++) Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Cheat/AddTicket")["result"]);
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Cheat/AddTicket")["result"]);
            // The two gold purchases cost 30 crystals and the two leaf purchases cost 20.
            Assert.Equal(1000 - 30 - 20, a.Jewel);
            // One day later the daily counts start over.
            server.ClockOffset += 86400;
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Charge/AddGold", ("count", "1"))["result"]);
            // 10,000 starting gold, plus 21,000 from the first day's two purchases, plus 10,000
            // from the next day's single one.
            Assert.Equal(10000 + 21000 + 10000, a.Gold);
        }
    
        [Fact]
        public void VipBenefitsArePagedAndTheLevelsPackagesBoughtOnceAndForTheWeek()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.VipLevel = 1;
                // VIP 1 with 100 points gives the benefit page a level and progress to show.
                a.VipPoint = 100;
                a.Jewel = 500;
                string screen = Play.InLobby(server, Play.Script("vip"));
                Assert.Contains("mMyVipLv label=\"VIP 1\"", screen);
                Assert.Contains("mPageLv label=\"VIP 2\"", screen);
                Assert.Contains("골드 구매 횟수 4", screen);
                // Splitting on the completion label and subtracting one counts its appearances:
                // two, one per package.
                Assert.Equal(2, screen.Split("mBuyCompleteLabel label=\"구매가 완료되었습니다.\"").Length - 1);   // after each purchase
                Assert.Equal(500 - 50 - 30, a.Jewel);                  // VIP 1: once 50, weekly 30 crystals
                // 10,000 starting gold plus 10,000 and 5,000 from the two packages.
                Assert.Equal(10000 + 10000 + 5000, a.Gold);
                Assert.Equal(new[] { 1 }, a.VipOnce);
                Assert.Equal(new[] { 1 }, a.VipWeek);
                // 5 + 2 of item 5000001 from the two packages.
                Assert.Equal(5 + 2, a.Items[5000001]);
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("VipEvent")));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void AVipPackageNeedsItsLevelTheOneTimeOneSellsOnceTheWeeklyOneAgainNextWeek()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = Play.Account(server);
            a.Jewel = 1000;
            // At VIP 0 even the level-1 package is refused.
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "VipEvent/Once", ("vip_level", "1"))["result"]);
            a.VipLevel = 2;
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "VipEvent/Once", ("vip_level", "2"))["result"]);
            // The one-time package cannot be bought a second time.
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "VipEvent/Once", ("vip_level", "2"))["result"]);
            // A weekly package above the account's level 2 is refused.
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "VipEvent/Week", ("vip_level", "3"))["result"]);
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "VipEvent/Week", ("vip_level", "2"))["result"]);
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "VipEvent/Week", ("vip_level", "2"))["result"]);
            // Seven days later the weekly package can be bought again.
            server.ClockOffset += 7 * 86400;
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "VipEvent/Week", ("vip_level", "2"))["result"]);
            // 100 for the one-time package plus 60 for each of the two weekly buys.
            Assert.Equal(1000 - 100 - 60 - 60, a.Jewel);
        }
    
        [Fact]
        public void TodaysAttendanceRewardIsClaimedOnceAndOtherDaysAreNot()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("attend"));
                // The first claim is rewarded, and a second try says the day was already claimed.
                Assert.Contains("mDesc label=\"보상을 받았습니다.\"", screen);
                Assert.Contains("label label=\"이미 출석했습니다.\"", screen);
                // The check mark is the line just before day 1's label.
                Assert.Contains("  mCheck\n  mDay label=\"1\"", screen);
                Assert.Contains("gold label=\"15,000\"", screen);
                // 10,000 starting gold plus the day-1 reward of 5,000.
                Assert.Equal(15000, a.Gold);
                Assert.Equal(1, a.AttendDays);
                Assert.False(a.AttendOpen);
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("Event/Attend")));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void ANewDayReachesTheNextAttendanceRewardAndADayIsClaimedOnce()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = Play.Account(server);
            // −(Now % 86400) + 3600 sets the clock to one o'clock of the current day.
            server.ClockOffset = -(server.Now % 86400) + 3600;           // one in the morning: the month goes on today
            var now = System.DateTimeOffset.FromUnixTimeSeconds(server.Now).ToLocalTime();
            // Past the 25th, the clock moves ten days back so that adding one day below stays
            // within the same month. For example, the 27th becomes the 17th and then the 18th.
            if (now.Day > 25) server.ClockOffset -= 10 * 86400;
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Event/Attend")["result"]);
            Assert.Equal("ERR_FAILED_ALREADY_REWARD", (string)Ask(server, a, "Event/Attend")["result"]);
            server.ClockOffset += 86400;
            var user = Ask(server, a, "User")["user"];
            // After a day the attendance shows two days and a next time that has already passed,
            // so a second claim is open.
            Assert.Equal(2, user["attend"]["days"].AsArray().Count);
            Assert.True((int)user["attend"]["n_time"] <= server.Now);
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Event/Attend")["result"]);
            Assert.Equal(2, a.AttendDays);
        }
    
        [Fact]
        public void TheDailyFreeClaimsAreGivenInTheirHoursOnceEach()
        {
            var server = Play.StartServer();
            try
            {
                // 9 × 3600 + 1800 − Now % 86400 sets the clock to 9:30 of the current day.
                server.ClockOffset = 9 * 3600 + 1800 - server.Now % 86400;    // half past nine: the first claim hours
                var a = Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("special-daily"));
                Assert.Contains("mCountLabel label=\"행동력+30\"", screen);
                Assert.Contains("ticket label=\"91[626262]/[409FFF]61\"", screen);
                Assert.Contains("gold label=\"15,000\"", screen);
                // Two of item 5000001 and 5,000 gold come from the claims of these hours.
                Assert.Equal(2, a.Items[5000001]);
                Assert.Equal(15000, a.Gold);
                Assert.Contains("보상을 받았습니다.", screen);
                Assert.DoesNotContain("[Exception]", Play.Errors.Substring(Play.Errors.IndexOf("Daily/Ticket")));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheSpecialEventsShowTheServersEventsAndAReachedCrystalUseTierIsTaken()
        {
            var server = Play.StartServer();
            try
            {
                // Sets the clock to 12:30, inside the 12:00 to 14:00 hot time checked below.
                server.ClockOffset = 12 * 3600 + 1800 - server.Now % 86400;              // half past twelve: in the hot time
                var a = Play.Account(server);
                string screen = Play.InLobby(server, Play.Script("special-events"));
                Assert.DoesNotContain("[Exception]", Play.Errors);
                // No dump line may begin with "! ".
                Assert.DoesNotContain("\n! ", screen);
                Assert.Contains("mLabel label=\"크리스탈 사용 이벤트\"", screen);           // Event.Info's events open their tabs
                Assert.Contains("mLabel label=\"크리스탈 구매 이벤트\"", screen);
                Assert.Contains("mLabel label=\"Growth Packages\"", screen);                 // open_package_data.xml's events
                Assert.Contains("mPackageBtnTextrues2", screen);                                // a button for each of its three packages
                Assert.Contains("label label=\"구매하시겠습니까?\"", screen);
                Assert.Contains("구매불가", Play.Errors);                                        // buying disabled, as the code has it
                Assert.Contains("mCost label=\"33000\"", screen);                         // month_pay.xml
                Assert.Contains("mDailyCrystal label=\"100\"", screen);
                Assert.Contains("mCrysytalValue label=\"100/300\"", screen);            // the 100 crystals the deal just took
                // grids[2] holds the text after the second reward grid and grids[3] the text after
                // the third.
                string[] grids = screen.Split("mRewardGrid\n");
                Assert.Contains("label=\"100/100\"\n    mComplete\n", grids[2].Replace("\r", ""));   // the reached tier taken
                Assert.Contains("label=\"0/60\"", grids[3]);                                 // nothing bought
                // Only tier 1 was taken; a tier not yet reached sends no request.
                Assert.Equal(new[] { 1 }, a.JewelUseTaken);                                      // the tier not reached sent nothing
                // 10,000 starting gold, plus 50,000 from the deal and 10,000 from the reached
                // tier.
                Assert.Equal(10000 + 50000 + 10000, a.Gold);                                     // the deal's gold and the tier's
                Assert.Contains("gold label=\"70,000\"", screen);
                Assert.Contains("mTime label=\"12:00 ~ 14:00\"", screen);                 // the hot time's hours
                Assert.Contains("mDesc label=\"지금은 핫타임입니다! 전투 보상이 늘어납니다.\"", screen);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void CrystalsSpentCountTowardTheUseEventWhoseTiersAreTakenOnceWhenReached()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = Play.Account(server);
            a.Jewel = 1000;
            // The free crystal draw lies an hour ahead, so this draw must be paid.
            a.JBoxNext = server.Now + 3600;                                                // no free crystal draw: paid
            var draw = Ask(server, a, "Box/JewelOne");
            // The spent total equals the crystals the draw took from the 1,000.
            Assert.Equal(1000 - a.Jewel, a.JewelUsed);
            Assert.Equal(-a.JewelUsed, (int)draw["user"]["jewel"]["n_use"]["count"]);      // the reply counts the crystals it took
            // Tier 3 is not reached by one draw's spending, so it is refused.
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Own/JewelUse", ("event_id", "11"), ("reward_id", "3"))["result"]);
            int gold = a.Gold;
            var reply = Ask(server, a, "Own/JewelUse", ("event_id", "11"), ("reward_id", "1"));
            // Tier 1 adds 10,000 gold in the reply.
            Assert.Equal(gold + 10000, (int)reply["user"]["gold"]);
            Assert.Equal(-a.JewelUsed, (int)reply["user"]["jewel"]["n_use"]["count"]);
            // The same tier cannot be taken twice.
            Assert.Equal("ERR_FAILED_ALREADY_REWARD", (string)Ask(server, a, "Own/JewelUse", ("event_id", "11"), ("reward_id", "1"))["result"]);
            // Nothing has been bought, so the purchase event's first tier is refused.
            Assert.Equal("ERR_FAILED", (string)Ask(server, a, "Payment/JewelBuy", ("event_id", "12"), ("reward_id", "1"))["result"]);
        }

        [Fact]
        public void ADailyClaimOutsideItsHoursIsRefusedAndEachHoursClaimIsOnce()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = Play.Account(server);
            // Sets the clock to 11:00, outside any claim hours, so the claim is refused as timed
            // out.
            server.ClockOffset = 11 * 3600 - server.Now % 86400;
            Assert.Equal("ERR_FAILED_ALREADY_TIMEOUT", (string)Ask(server, a, "Daily/Gold")["result"]);
            // At 13:00 the claim is granted once and then refused for that period.
            server.ClockOffset += 2 * 3600;
            Assert.Equal("ERR_SUCCEED", (string)Ask(server, a, "Daily/Gold")["result"]);
            Assert.Equal("ERR_FAILED_ALREADY_REWARD", (string)Ask(server, a, "Daily/Gold")["result"]);
            // At 19:00 the reply shows both the second and the third claim fields set.
            server.ClockOffset += 6 * 3600;
            var reply = Ask(server, a, "Daily/Gold");
            Assert.True((int)reply["user"]["daily_gold"]["second"] > 0 && (int)reply["user"]["daily_gold"]["third"] > 0);
            // The gold rose by 10,000 over the two granted claims.
            Assert.Equal(20000, a.Gold);
        }

        [Fact]
        public void ASpecialGoodIsBoughtOnceItsSlotSoldOutAndTheSameSlotAgainRefused()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                // 400 crystals cover the 150 deal and leave 250, which is less than the third
                // slot's 300.
                a.Jewel = 400;
                string screen = Play.InLobby(server, Play.Script("special-goods"));
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.Contains("mName label=\"골드 보상 50000\"", screen);                 // the day's deal: Table_EventShop row 1
                Assert.Contains("mBuyValue label=\"150\"", screen);
                Assert.Contains("mSoldOut", screen);                                          // the bought slot sold out
                Assert.Contains("cash label=\"250\"", screen);
                Assert.Contains("label label=\"크리스탈이 부족합니다.\"", screen);              // the third (300) beyond the crystals left
                // The server logged the repeat buy of the same slot as already rewarded.
                Assert.Contains("EventShop/Buy\nERR_FAILED_ALREADY_REWARD", Play.Errors.Replace("\r", ""));   // the same slot again
                // The day's deal is row 1 of the event shop table.
                Assert.Equal(1, a.EShopNo);
                Assert.Equal(250, a.Jewel);                                                   // the second buy of the slot refused
                Assert.Equal(20, a.Items[5000001]);
                // Only slot index 1 records a purchase; slots 0 and 2 stay unbought.
                Assert.True(a.EShopBought[1] > 0 && a.EShopBought[0] == 0 && a.EShopBought[2] == 0);
            }
            finally { server.Stop(); }
        }
    }
}
