// Stand-in for the game's server: the developers' test-account cheats (Cheat.AddTeamLevel, AddAllSoulstones, AddGold,
// AddItem) that SevantTestMobileCheat chains through the ServantTest* classes (not the game's server code). Each reply
// holds what those classes read. Crystals (Cheat.AddCash) stay the shop's: granted only when a store confirmed them paid.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace Torvaria.GameServer
{
    public static class CheatHandlers
    {
        public static void Register(Server s)
        {
            s.On("Cheat/AddTeamLevel", AddTeamLevel);
            s.On("Cheat/AddAllSoulstones", AddAllSoulstones);
            s.On("Cheat/AddGold", AddGold);
            s.On("Cheat/AddItem", AddItem);
        }

        /// The team level becomes the one asked, no higher than the Level table goes.
        static JsonObject AddTeamLevel(Request r)
        {
            int level = r.Int("level");
            if (level <= 0) throw new ResultException(Results.FAILED);
            int max = r.Server.Tables["Level"].Rows.Max(row => Table.Int(row, "lv"));
            r.Account.TeamLevel = Math.Min(level, max);
            return new JsonObject { ["level"] = r.Account.TeamLevel };
        }

        /// count soul stones of each guardian and hero that has them (Item rows of type 1 naming a servant_id).
        static JsonObject AddAllSoulstones(Request r)
        {
            int count = r.Int("count");
            if (count <= 0) throw new ResultException(Results.FAILED);
            int[] stones = r.Server.Tables["Item"].Rows.Where(row => Table.Int(row, "type") == 1 && Table.Int(row, "servant_id") > 0)
                .Select(row => Table.Int(row, "id")).ToArray();
            foreach (int id in stones) ShopHandlers.AddItem(r.Account, id, count);
            return new JsonObject { ["items"] = ShopHandlers.ItemsJson(r.Account, stones) };
        }

        static JsonObject AddGold(Request r)
        {
            int gold = r.Int("gold");
            if (gold <= 0) throw new ResultException(Results.FAILED);
            r.Account.Gold += gold;
            return new JsonObject { ["user"] = ShopHandlers.Wallet(r.Account) };
        }

        /// count of an item the Item table holds; the reply's item line holds the count added (TopMenuUpperObject.OnResponseAddItem
        /// adds it to what the bag holds).
        static JsonObject AddItem(Request r)
        {
            int item = r.Int("item_no"), count = r.Int("count");
            if (count <= 0 || r.Server.Tables["Item"].Row(item) == null) throw new ResultException(Results.FAILED);
            ShopHandlers.AddItem(r.Account, item, count);
            return new JsonObject { ["items"] = new JsonObject { [item.ToString()] = new JsonObject { ["item_no"] = item, ["count"] = count } } };
        }
    }
}
