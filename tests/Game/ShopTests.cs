using System.Linq;
using Xunit;

namespace Tests.Game
{
    // The shop's jobs through the start program (player/shop-*.txt after login.txt), against the server stand-in.
    public class ShopTests
    {
        /// The dump's lines from the first line that starts with the root's name.
        static string Part(string _screen, string _root)
        {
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
                Assert.Contains("(10 크리스탈 사용) (3/3)", screen);
                Assert.Contains("cash label=\"90\"", screen);
                Assert.Equal(90, a.Jewel);
                Assert.Equal(1, a.Shops["p_shop"].Refreshes);
                Assert.Equal(2, a.Shops["p_shop"].Serial);
                Assert.Contains("포인트가 부족합니다. (10 포인트 사용)", screen);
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
                var shop = a.Shops["p_shop"].Slots;
                Assert.Equal(0, shop[1].count);
                Assert.Equal(0, shop[2].count);
                Assert.True(shop[3].count > 0);
                Assert.True(a.Items.ContainsKey(shop[1].item) && a.Items.ContainsKey(shop[2].item));
                int paid = 10000 - a.Gold;
                Assert.True(paid > 0);
                Assert.Contains("gold label=\"" + a.Gold.ToString("#,##0") + "\"", screen);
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
                a.Items[7100001] = 3;       // old coins: sell 500 each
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
    }
}
