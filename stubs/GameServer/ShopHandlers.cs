// Stand-in for the game's server: shops, gacha and currencies (not the game's server code).
// Each reply holds what the client's response code reads: ShopRandomUI / ShopRandomSlot (rotating and point shops),
// ShopMainUI (Inventory.Sell), ShopGachaUI (Box.*), TopMenuGoldUI (Charge.AddGold, Charge.AddTicket).
// Prices and goods come from the tables: Item (buy / cash / pvp / pvp2 / Guild_Shop_Point and the none_* columns),
// Shop (how long a list lasts), RefillCost (refresh prices), Vip (refresh counts), CostTotal (gacha prices, free draws).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Torvaria.GameServer
{
    /// <summary>One rotating or point shop of an account: its goods by slot, when the list ends, refreshes bought today.</summary>
    public class ShopState
    {
        public readonly SortedDictionary<int, (int item, int count)> Slots = new SortedDictionary<int, (int item, int count)>();
        public int EndTime;
        public int Refreshes;
        public int RefreshEnd;
        public int Serial;
    }

    public static class ShopHandlers
    {
        /// A shop: its reply key, Shop table row, the Item column of its price, the Item column that keeps goods out,
        /// the currency it takes (gold, jewel, g_coin, l_coin, u_coin, soul: soul stones by CostTotal soulstone_exchange),
        /// its RefillCost row and the Vip column of its refresh count.
        class Kind
        {
            public string Key, Price, Out, Pay, VipCol; public int ShopRow, Refill;
        }

        static readonly Dictionary<string, Kind> kinds = new Dictionary<string, Kind>
        {
            ["Normal"] = new Kind { Key = "p_shop", ShopRow = 1, Price = "buy", Out = "none_random_shop_01", Pay = "gold", Refill = 7, VipCol = "store_reset_count" },
            ["Vip"] = new Kind { Key = "v_shop", ShopRow = 2, Price = "cash", Out = "none_random_shop_02", Pay = "jewel", Refill = 7, VipCol = "store_reset_count" },
            ["SoulStone"] = new Kind { Key = "shop_s", ShopRow = 1, Price = "buy", Out = "none_random_shop_03", Pay = "soul", Refill = 7, VipCol = "store_reset_count" },
            ["PvP"] = new Kind { Key = "l_shop", ShopRow = 3, Price = "pvp", Out = "none_pvp_01", Pay = "l_coin", Refill = 8, VipCol = "arena_store_reset_count" },
            ["SPvP"] = new Kind { Key = "u_shop", ShopRow = 4, Price = "pvp2", Out = "none_pvp_02", Pay = "u_coin", Refill = 6, VipCol = "arena2_store_reset_count" },
            ["Guild"] = new Kind { Key = "g_shop", ShopRow = 5, Price = "Guild_Shop_Point", Out = "none_guild_shop", Pay = "g_coin", Refill = 9, VipCol = "guild_store_reset_count" },
        };

        const int SlotCount = 6;

        public static void Register(Server s)
        {
            s.On("Shop/ItemList", r => List(r, kinds["Normal"]));
            s.On("Shop/Vip/Info", r => List(r, kinds["Vip"]));
            s.On("Shop/SoulStone/Info", r => List(r, kinds["SoulStone"]));
            s.On("Shop/PvPItemList", r => List(r, kinds["PvP"]));
            s.On("Shop/SPvPItemList", r => List(r, kinds["SPvP"]));
            s.On("Shop/GuildItemList", r => Guild(r, () => List(r, kinds["Guild"])));
            s.On("Shop/RefreshItemList", r => Refresh(r, kinds["Normal"]));
            s.On("Shop/Vip/RefreshItemList", r => Refresh(r, kinds["Vip"]));
            s.On("Shop/SoulStone/RefreshItemList", r => Refresh(r, kinds["SoulStone"]));
            s.On("Shop/RefreshPvPItemList", r => Refresh(r, kinds["PvP"]));
            s.On("Shop/RefreshSPvPItemList", r => Refresh(r, kinds["SPvP"]));
            s.On("Shop/RefreshGuildItemList", r => Guild(r, () => Refresh(r, kinds["Guild"])));
            s.On("Shop/BuyItem", r => Buy(r, kinds["Normal"], "shop"));
            s.On("Shop/Vip/Buy", r => Buy(r, kinds["Vip"], "v_shop"));
            s.On("Shop/PvPBuyItem", r => Buy(r, kinds["PvP"], "l_shop"));
            s.On("Shop/SPvPBuyItem", r => Buy(r, kinds["SPvP"], "u_shop"));
            s.On("Shop/GuildBuyItem", r => Guild(r, () => Buy(r, kinds["Guild"], "g_shop")));
            s.On("Inventory/Sell", Sell);
            s.On("Box/GoldOne", r => Box(r, false, 1));
            s.On("Box/GoldTen", r => Box(r, false, 10));
            s.On("Box/JewelOne", r => Box(r, true, 1));
            s.On("Box/JewelTen", r => Box(r, true, 10));
            s.On("Box/TicketOne", TicketOne);
            s.On("Cheat/AddCash", AddCash);
            s.On("Charge/AddGold", AddGold);
            s.On("Cheat/AddTicket", AddTicket);
            s.On("VipEvent/Once", r => VipPackage(r, false));
            s.On("VipEvent/Week", r => VipPackage(r, true));
            s.On("Event/Attend", Attend);
            s.On("Daily/Ticket", r => Daily(r, 0));
            s.On("Daily/Item", r => Daily(r, 1));
            s.On("Daily/Gold", r => Daily(r, 2));
        }

        static JsonObject Guild(Request r, Func<JsonObject> f)
        {
            if (r.Account.GuildNo == 0) throw new ResultException("ERR_FAILED_GUILD_NOT_JOIN");
            return f();
        }

        static Dictionary<string, string> Row(Request r, string table, int id) { return r.Server.Tables[table].Row(id); }

        /// The account's shop of that kind, its list made anew when the old one has ended.
        static ShopState Shop(Request r, Kind k)
        {
            Account a = r.Account;
            ShopState st;
            if (!a.Shops.TryGetValue(k.Key, out st)) a.Shops[k.Key] = st = new ShopState();
            if (st.RefreshEnd <= r.Now) { st.Refreshes = 0; st.RefreshEnd = a.DailyStart + 86400; }
            if (st.EndTime <= r.Now) Fill(r, k, st);
            return st;
        }

        /// New goods: the items the shop sells (a price in its column, not kept out; gear only as the evolution material of a
        /// guardian's slot 1-4, ServantSlot, as the client's item cell reads it), picked by the list's serial number.
        static void Fill(Request r, Kind k, ShopState st)
        {
            var slotGear = new HashSet<int>(r.Server.Tables["ServantSlot"].Rows.SelectMany(row => Enumerable.Range(1, 4).Select(i => Table.Int(row, "item" + i + "_id"))));
            var goods = r.Server.Tables["Item"].Rows.Where(row => (k.Pay == "soul" ? Table.Int(row, "type") == 1 : Table.Int(row, k.Price) > 0)
                && Table.Int(row, k.Out) == 0 && (Table.Int(row, "type") != 0 || slotGear.Contains(Table.Int(row, "id")))
                && (Table.Int(row, "type") != 12 || Table.Int(row, "servant_id") > 0)).Select(row => Table.Int(row, "id")).ToList();
            int life = Math.Max(60, Table.Int(Row(r, "Shop", k.ShopRow), "Retention_time01_09"));
            st.Serial++;
            st.EndTime = r.Now - r.Now % life + life;
            st.Slots.Clear();
            var rnd = new Random(r.Account.UserNo * 31 + st.Serial * 7 + k.Key.Length);
            for (int i = 1; i <= SlotCount && goods.Count > 0; i++)
            {
                int item = goods[rnd.Next(goods.Count)];
                st.Slots[i] = (item, k.Pay == "soul" ? 5 : 1 + rnd.Next(3));
            }
        }

        static JsonObject ItemsOf(ShopState st)
        {
            var o = new JsonObject();
            foreach (var s in st.Slots) o[s.Key.ToString()] = new JsonObject { ["item_no"] = s.Value.item, ["count"] = s.Value.count };
            return o;
        }

        static JsonObject ShopJson(Request r, Kind k, ShopState st)
        {
            return new JsonObject
            {
                ["items"] = ItemsOf(st), ["e_time"] = st.EndTime,
                ["vip"] = new JsonObject { ["v_count"] = st.Refreshes, ["e_time"] = st.RefreshEnd },
            };
        }

        /// The user's currencies as GamerData.SetPayment reads them.
        public static JsonObject Wallet(Account a)
        {
            return new JsonObject
            {
                ["gold"] = a.Gold, ["jewel"] = a.Jewel, ["ticket"] = a.Ticket,
                ["g_coin"] = a.GCoin, ["l_coin"] = a.LCoin, ["u_coin"] = a.UCoin,
            };
        }

        static JsonObject List(Request r, Kind k)
        {
            ShopState st = Shop(r, k);
            JsonObject user = Wallet(r.Account);
            user[k.Key] = ShopJson(r, k, st);
            return new JsonObject { ["user"] = user };
        }

        /// How much of a currency the account has; Take takes it (false, nothing taken, when short).
        static int Have(Account a, string pay)
        {
            switch (pay)
            {
                case "gold": return a.Gold;
                case "jewel": return a.Jewel;
                case "g_coin": return a.GCoin;
                case "l_coin": return a.LCoin;
                case "u_coin": return a.UCoin;
            }
            return 0;
        }

        public static bool Take(Account a, string pay, int amount)
        {
            if (amount < 0 || Have(a, pay) < amount) return false;
            switch (pay)
            {
                case "gold": a.Gold -= amount; break;
                case "jewel": a.Jewel -= amount; break;
                case "g_coin": a.GCoin -= amount; break;
                case "l_coin": a.LCoin -= amount; break;
                case "u_coin": a.UCoin -= amount; break;
            }
            return true;
        }

        /// A paid refresh: the price of the next refresh (RefillCost), no more than the VIP level allows a day.
        static JsonObject Refresh(Request r, Kind k)
        {
            Account a = r.Account;
            ShopState st = Shop(r, k);
            int max = Table.Int(Row(r, "Vip", a.VipLevel), k.VipCol);
            if (st.Refreshes >= max) throw new ResultException(Results.FAILED);
            int n = Math.Min(st.Refreshes + 1, 16);
            int cost = Table.Int(Row(r, "RefillCost", k.Refill), "cost_" + n);
            string pay = k.Pay == "gold" || k.Pay == "soul" ? "jewel" : k.Pay;
            if (!Take(a, pay, cost)) throw new ResultException(Results.FAILED);
            st.Refreshes++;
            Fill(r, k, st);
            return List(r, k);
        }

        /// Buys what one slot holds: its price per piece (Item table) times its count, then the slot is sold out.
        static JsonObject Buy(Request r, Kind k, string replyKey)
        {
            Account a = r.Account;
            ShopState st = Shop(r, k);
            int slot = r.Int("slot");
            (int item, int count) g;
            if (!st.Slots.TryGetValue(slot, out g) || g.item != r.Int("item_no") || g.count <= 0) throw new ResultException(Results.FAILED);
            int price = Table.Int(Row(r, "Item", g.item), k.Price) * g.count;
            if (!Take(a, k.Pay, price)) throw new ResultException(Results.FAILED);
            st.Slots[slot] = (g.item, 0);
            AddItem(a, g.item, g.count);
            JsonObject user = Wallet(a);
            user[replyKey] = ShopJson(r, k, st);
            return new JsonObject { ["user"] = user, ["items"] = ItemsJson(a, g.item) };
        }

        public static void AddItem(Account a, int item, int count)
        {
            int have;
            a.Items.TryGetValue(item, out have);
            if (have + count > 0) a.Items[item] = have + count; else a.Items.Remove(item);
        }

        /// "items" of a reply: the counts the account now has of these items (0 when none are left).
        public static JsonObject ItemsJson(Account a, params int[] items)
        {
            var o = new JsonObject();
            foreach (int i in items.Distinct())
            {
                int have;
                a.Items.TryGetValue(i, out have);
                o[i.ToString()] = new JsonObject { ["item_no"] = i, ["count"] = have };
            }
            return o;
        }

        /// Sells items for gold: the Item table's sell price each; none beyond what the account has.
        static JsonObject Sell(Request r)
        {
            Account a = r.Account;
            var list = JsonNode.Parse(r.Str("items") == "" ? "[]" : r.Str("items")) as JsonArray ?? new JsonArray();
            var sold = new List<int>();
            int gold = 0;
            foreach (JsonNode n in list)
            {
                int item = (int)n["item_no"], count = (int)n["count"], have;
                a.Items.TryGetValue(item, out have);
                int price = Table.Int(Row(r, "Item", item), "sell");
                if (count <= 0 || count > have || price <= 0) throw new ResultException(Results.FAILED);
                gold += price * count;
                sold.Add(item);
            }
            foreach (JsonNode n in list) AddItem(a, (int)n["item_no"], -(int)n["count"]);
            a.Gold += gold;
            return new JsonObject { ["user"] = Wallet(a), ["items"] = ItemsJson(a, sold.ToArray()) };
        }
    
        // ---- gacha (ShopGachaUI.OnGachaGoldResponse / OnGachaCrystalResponse, GachaSubstanceUI) ----

        static readonly Random dice = new Random();

        static int Cost(Request r, string name, string col)
        {
            var row = r.Server.Tables["CostTotal"].Rows.FirstOrDefault(x => Table.Str(x, "name") == name);
            return Table.Int(row, col);
        }

        /// A new day gives back the free gold draws (CostTotal random_gold_free_max).
        public static void FreeDay(Request r, Account a)
        {
            if (a.GBoxEnd > r.Now) return;
            a.GBoxCount = Cost(r, "random_gold_free_max", "value");
            a.GBoxEnd = a.DailyStart + 86400 > r.Now ? a.DailyStart + 86400 : r.Now - r.Now % 86400 + 86400;
        }

        /// What a box holds: the gold box the plainer goods (rarity 1-2 with a gold price), the crystal box the finer
        /// (rarity 2 and up with a crystal price) with the soul stones; gear only as ShopItemSlot shows it (slot 1-4 material),
        /// a soul card only when it names its guardian (servant_id).
        static List<int> Pool(Request r, bool jewel)
        {
            var slotGear = new HashSet<int>(r.Server.Tables["ServantSlot"].Rows.SelectMany(row => Enumerable.Range(1, 4).Select(i => Table.Int(row, "item" + i + "_id"))));
            return r.Server.Tables["Item"].Rows.Where(row =>
                (jewel ? Table.Int(row, "cash") > 0 && Table.Int(row, "rarity_type") >= 2 : Table.Int(row, "buy") > 0 && Table.Int(row, "rarity_type") <= 2)
                && (Table.Int(row, "type") != 0 || slotGear.Contains(Table.Int(row, "id")))
                && (Table.Int(row, "type") != 12 || Table.Int(row, "servant_id") > 0)).Select(row => Table.Int(row, "id")).ToList();
        }

        /// Draws n goods: a soul stone of a guardian the account lacks brings the guardian, else five stones join the items.
        static JsonObject Draw(Request r, Account a, List<int> pool, int n, JsonObject reply)
        {
            var dices = new JsonArray();
            var guardians = new JsonObject();
            var changed = new List<int>();
            for (int i = 0; i < n; i++)
            {
                int item = pool[dice.Next(pool.Count)];
                var row = Row(r, "Item", item);
                int count = Table.Int(row, "type") == 1 ? 5 : 1;
                int servant = Table.Int(row, "servant_id");
                if (Table.Int(row, "type") == 1 && servant > 0 && !a.Guardians.ContainsKey(servant))
                {
                    var g = new Guardian { No = servant, Grade = Math.Max(1, Table.Int(r.Server.Tables["Character"].Row(servant), "grade")) };
                    a.Guardians[servant] = g;
                    guardians[servant.ToString()] = a.GuardianJson(g);
                }
                else { AddItem(a, item, count); changed.Add(item); }
                dices.Add(new JsonArray(item, count));
            }
            reply["dice"] = dices;
            reply["items"] = ItemsJson(a, changed.ToArray());
            reply["guardians"] = guardians;
            return reply;
        }

        static JsonObject BoxUser(Request r, Account a)
        {
            JsonObject user = Wallet(a);
            user["gbox"] = new JsonObject { ["count"] = a.GBoxCount, ["n_time"] = a.GBoxNext, ["e_time"] = a.GBoxEnd };
            user["jbox"] = new JsonObject
            {
                ["free"] = new JsonObject { ["count"] = a.JBoxNext <= r.Now ? 1 : 0, ["e_time"] = a.JBoxNext },
                ["b_count"] = a.JBoxBonus, ["chance"] = new JsonObject { ["e_time"] = 0 },
            };
            return user;
        }

        /// One draw: free when a free draw is due (gold: free draws left and its cool time over; crystal: its cool time
        /// over), else the price of CostTotal random_gold_1 / random_cash_1; ten draws cost ten times that, as the client's
        /// slot shows and checks it (ShopGachaSlot; the crystal box gives eleven). Ten crystal draws bring a guardian's soul
        /// stone on the next.
        static JsonObject Box(Request r, bool jewel, int n)
        {
            Account a = r.Account;
            FreeDay(r, a);
            string pay = jewel ? "jewel" : "gold";
            bool free = n == 1 && (jewel ? a.JBoxNext <= r.Now : a.GBoxCount > 0 && a.GBoxNext <= r.Now);
            if (!free && !Take(a, pay, n * Cost(r, jewel ? "random_cash_1" : "random_gold_1", jewel ? "cash" : "gold")))
                throw new ResultException(Results.FAILED);
            if (free && jewel) a.JBoxNext = r.Now + Cost(r, "random_cash_free_cool_time", "time");
            if (free && !jewel) { a.GBoxCount--; a.GBoxNext = r.Now + Cost(r, "random_gold_free_cool_time", "time"); }
            List<int> pool = Pool(r, jewel);
            if (jewel && n == 1)
            {
                if (a.JBoxBonus >= 10) { pool = pool.Where(i => Table.Int(Row(r, "Item", i), "type") == 1).ToList(); a.JBoxBonus = 0; }
                else a.JBoxBonus++;
            }
            var reply = Draw(r, a, pool, jewel && n == 10 ? 11 : n, new JsonObject());
            reply["user"] = BoxUser(r, a);
            return reply;
        }

        /// user.gacha: ticket id -> count.
        public static JsonObject GachaJson(Account a)
        {
            var o = new JsonObject();
            foreach (var t in a.GachaTickets.OrderBy(x => x.Key)) o[t.Key.ToString()] = t.Value;
            return o;
        }

        /// A mail taken (GachaSubstanceUI sends Box.TicketOne for each mail of the gifts tab, the only request that takes
        /// one, and reads a box draw back): a mail of Mail.Load opens as a ticket, one crystal-box draw (or one per gacha
        /// ticket it carries), with its gold, crystals, tickets, coins and items; a mail_id naming a ticket of user.gacha
        /// is one draw of it. The mail or the ticket is gone; one taken already is refused (already rewarded).
        static JsonObject TicketOne(Request r)
        {
            Account a = r.Account;
            string id = r.Str("mail_id");
            MailItem m = a.Mails.FirstOrDefault(x => x.Id == id);
            int ticket = 0, have = 0;
            if (m == null && !(int.TryParse(id, out ticket) && a.GachaTickets.TryGetValue(ticket, out have) && have > 0)) throw new ResultException("ERR_FAILED_ALREADY_REWARD");
            var reply = Draw(r, a, Pool(r, true), m == null ? 1 : Math.Max(1, m.Gacha), new JsonObject());
            if (m == null)
            {
                if (have > 1) a.GachaTickets[ticket] = have - 1; else a.GachaTickets.Remove(ticket);
            }
            else
            {
                a.Mails.Remove(m);
                a.Gold += m.Gold; a.Jewel += m.Jewel; a.Ticket += m.Ticket; a.LCoin += m.LCoin; a.UCoin += m.UCoin;
                foreach (var i in m.Items)
                {
                    AddItem(a, i.Key, i.Value);
                    reply["dice"].AsArray().Add(new JsonArray(i.Key, i.Value));
                    reply["items"][i.Key.ToString()] = new JsonObject { ["item_no"] = i.Key, ["count"] = a.Items[i.Key] };
                }
            }
            reply["user"] = BoxUser(r, a);
            reply["user"]["gacha"] = GachaJson(a);
            return reply;
        }
    
        // ---- crystals for money (ShopCrystalSlot.OnResponseAddCash) ----

        /// Crystals a store has paid for: granted only up to what the store stand-in confirmed paid for the account
        /// (Account.StorePaid; the stand-in never confirms a purchase, only a test may). Bought crystals count toward
        /// the VIP level (Vip table buy_crystal).
        static JsonObject AddCash(Request r)
        {
            Account a = r.Account;
            int cash = r.Int("cash");
            if (cash <= 0 || cash > a.StorePaid) throw new ResultException(Results.FAILED);
            a.StorePaid -= cash;
            a.Jewel += cash;
            a.JewelBought += cash;
            a.VipPoint += cash;
            foreach (var row in r.Server.Tables["Vip"].Rows)
                if (Table.Int(row, "buy_crystal") <= a.VipPoint) a.VipLevel = Math.Max(a.VipLevel, Table.Int(row, "rank_id"));
            JsonObject user = Wallet(a);
            user["jewel"] = new JsonObject { ["count"] = a.Jewel, ["n_buy"] = new JsonObject { ["count"] = a.JewelBought, ["event_no"] = 0 } };
            user["vip"] = VipJson(a, r.Now);
            return new JsonObject { ["user"] = user };
        }
    
        // ---- gold and leaves for crystals (TopMenuGoldUI, TopMenuUpperObject.BuyTicket) ----

        /// A new day gives back the day's gold and leaf purchases.
        static void BuyDay(Request r, Account a)
        {
            if (a.BuyEnd > r.Now) return;
            a.GoldBuys = a.TicketBuys = 0;
            a.BuyEnd = r.Now - r.Now % 86400 + 86400;
        }

        /// The n-th purchase of a RefillCost row today: { crystals, what it gives } (the 16th price repeats after).
        static int[] Refill(Request r, int row, int n)
        {
            n = Math.Min(n + 1, 16);
            var t = Row(r, "RefillCost", row);
            return new[] { Table.Int(t, "cost_" + n), Table.Int(t, "value_" + n) };
        }

        /// Midas: count purchases of gold for crystals at once, each at today's next price, no more than the VIP level's count.
        static JsonObject AddGold(Request r)
        {
            Account a = r.Account;
            BuyDay(r, a);
            int count = r.Int("count");
            if (count <= 0 || a.GoldBuys + count > Table.Int(Row(r, "Vip", a.VipLevel), "gold_reset_count")) throw new ResultException(Results.FAILED);
            int jewel = 0, gold = 0;
            for (int i = 0; i < count; i++) { var c = Refill(r, 1, a.GoldBuys + i); jewel += c[0]; gold += c[1]; }
            if (!Take(a, "jewel", jewel)) throw new ResultException(Results.FAILED);
            a.Gold += gold;
            a.GoldBuys += count;
            JsonObject user = Wallet(a);
            user["gold"] = new JsonObject { ["count"] = a.Gold, ["vip"] = new JsonObject { ["v_count"] = a.GoldBuys, ["e_time"] = a.BuyEnd } };
            return new JsonObject { ["user"] = user };
        }

        /// Leaves for crystals: today's next price (RefillCost ticket), no more than the VIP level's count.
        static JsonObject AddTicket(Request r)
        {
            Account a = r.Account;
            BuyDay(r, a);
            if (a.TicketBuys >= Table.Int(Row(r, "Vip", a.VipLevel), "ticket_reset_count")) throw new ResultException(Results.FAILED);
            var c = Refill(r, 2, a.TicketBuys);
            if (!Take(a, "jewel", c[0])) throw new ResultException(Results.FAILED);
            a.Ticket += c[1];
            a.TicketBuys++;
            JsonObject user = Wallet(a);
            user["ticket"] = new JsonObject { ["count"] = a.Ticket, ["u_time"] = r.Now, ["vip"] = new JsonObject { ["v_count"] = a.TicketBuys, ["e_time"] = a.BuyEnd } };
            return new JsonObject { ["user"] = user };
        }
    
        // ---- VIP packages (VipPackageSlot, VipInfo.SetInfo) ----

        /// user.vip: level, points, the one-time packages bought, this week's packages bought and the week's end.
        public static JsonObject VipJson(Account a, int now)
        {
            if (a.VipWeekEnd <= now) { a.VipWeek.Clear(); a.VipWeekEnd = now - (now + 3 * 86400) % (7 * 86400) + 7 * 86400; }
            return new JsonObject
            {
                ["level"] = a.VipLevel, ["point"] = a.VipPoint, ["once"] = new JsonArray(a.VipOnce.Select(x => (JsonNode)x).ToArray()),
                ["week"] = new JsonObject { ["e_time"] = a.VipWeekEnd, ["no"] = new JsonArray(a.VipWeek.Select(x => (JsonNode)x).ToArray()) },
            };
        }

        /// A VIP level's package (VipPackage table: the level's row, the week's at 100 + level) for its sale price in crystals:
        /// open from that VIP level, the one-time package once, the weekly one once a week. Gives its gold and items.
        static JsonObject VipPackage(Request r, bool week)
        {
            Account a = r.Account;
            VipJson(a, r.Now);
            int level = r.Int("vip_level");
            var row = Row(r, "VipPackage", (week ? 100 : 0) + level);
            List<int> bought = week ? a.VipWeek : a.VipOnce;
            if (row == null || level <= 0 || level > a.VipLevel || bought.Contains(level)) throw new ResultException(Results.FAILED);
            if (!Take(a, "jewel", Table.Int(row, "crystal_sale"))) throw new ResultException(Results.FAILED);
            bought.Add(level);
            a.Gold += Table.Int(row, "gold");
            var items = new List<int>();
            for (int i = 1; i <= 3; i++)
                if (Table.Int(row, "item" + i) > 0 && Table.Int(row, "item" + i + "_count") > 0)
                {
                    AddItem(a, Table.Int(row, "item" + i), Table.Int(row, "item" + i + "_count"));
                    items.Add(Table.Int(row, "item" + i));
                }
            JsonObject user = Wallet(a);
            user["vip"] = VipJson(a, r.Now);
            return new JsonObject { ["user"] = user, ["items"] = ItemsJson(a, items.ToArray()) };
        }
    
        // ---- attendance (AttendUI, AttendRewardSlot, GamerData.SetAttendInfo) ----

        /// user.attend: this month's roll book (RollBook_MM), the days reached (a new day reaches the next day's reward,
        /// to claim until the day is over) and when the next reward can be claimed (n_time; now or before: claimable).
        public static JsonObject AttendJson(Request r, Account a)
        {
            var now = DateTimeOffset.FromUnixTimeSeconds(r.Now).ToLocalTime();
            var month = new DateTimeOffset(now.Year, now.Month, 1, 0, 0, 0, now.Offset);
            int start = (int)month.ToUnixTimeSeconds(), end = (int)month.AddMonths(1).ToUnixTimeSeconds();
            if (a.AttendMonth != start) { a.AttendMonth = start; a.AttendDays = 0; a.AttendNext = 0; }
            int days = r.Server.Tables["RollBook_" + now.Month.ToString("00")].Rows.Count;
            if (a.AttendNext <= r.Now && a.AttendDays < days && !a.AttendOpen) { a.AttendDays++; a.AttendOpen = true; }
            return new JsonObject
            {
                ["event_id"] = 1, ["version"] = 1, ["s_time"] = start, ["e_time"] = end,
                ["days"] = new JsonArray(Enumerable.Range(1, a.AttendDays).Select(x => (JsonNode)x).ToArray()),
                ["n_time"] = a.AttendOpen ? a.AttendNext : r.Now - r.Now % 86400 + 86400,
            };
        }

        /// Claims the day reached: its reward (item, crystals or gold of the roll book's row); once a day.
        static JsonObject Attend(Request r)
        {
            Account a = r.Account;
            AttendJson(r, a);
            if (!a.AttendOpen) throw new ResultException("ERR_FAILED_ALREADY_REWARD");
            var now = DateTimeOffset.FromUnixTimeSeconds(r.Now).ToLocalTime();
            var row = r.Server.Tables["RollBook_" + now.Month.ToString("00")].Row(a.AttendDays);
            var items = new List<int>();
            if (Table.Int(row, "item") > 0) { AddItem(a, Table.Int(row, "item"), Table.Int(row, "item_count")); items.Add(Table.Int(row, "item")); }
            a.Jewel += Table.Int(row, "cash");
            a.Gold += Table.Int(row, "gold");
            a.AttendOpen = false;
            a.AttendNext = r.Now - r.Now % 86400 + 86400;
            JsonObject user = Wallet(a);
            user["attend"] = AttendJson(r, a);
            return new JsonObject { ["user"] = user, ["items"] = ItemsJson(a, items.ToArray()) };
        }
    
        // ---- daily free claims of the special events window (LeafEvent, RaidTicketEvent, GoldEvent) ----

        /// The claim hours (9-11, 12-14, 18-20 o'clock) as the client's event pages show them: 1, 2, 3, else 0.
        static int DailyWindow(int now)
        {
            int h = DateTimeOffset.FromUnixTimeSeconds(now).ToLocalTime().Hour;
            return h >= 9 && h < 11 ? 1 : h >= 12 && h < 14 ? 2 : h >= 18 && h < 20 ? 3 : 0;
        }

        /// daily_ticket / daily_item / daily_gold: when each of the day's three claims was made (0: not yet).
        public static JsonObject EnterTime(Account a, int kind)
        {
            int t1, t2, t3;
            a.PartyEnter.TryGetValue(kind * 10 + 1, out t1);
            a.PartyEnter.TryGetValue(kind * 10 + 2, out t2);
            a.PartyEnter.TryGetValue(kind * 10 + 3, out t3);
            return new JsonObject { ["first"] = t1, ["second"] = t2, ["third"] = t3 };
        }

        /// A free claim in its hours, once each: 30 leaves, two raid tickets (item 5000001) or 5,000 gold, the amounts
        /// the event pages show (LeafEvent, RaidTicketEvent, GoldEvent).
        static JsonObject Daily(Request r, int kind)
        {
            Account a = r.Account;
            LoginHandlers.ResetDay(a, r.Now);
            int w = DailyWindow(r.Now);
            if (w == 0) throw new ResultException("ERR_FAILED_ALREADY_TIMEOUT");
            if (a.PartyEnter.ContainsKey(kind * 10 + w)) throw new ResultException("ERR_FAILED_ALREADY_REWARD");
            a.PartyEnter[kind * 10 + w] = r.Now;
            var reply = new JsonObject();
            if (kind == 0) a.Ticket += 30;
            if (kind == 1) { AddItem(a, 5000001, 2); reply["items"] = ItemsJson(a, 5000001); }
            if (kind == 2) a.Gold += 5000;
            JsonObject user = Wallet(a);
            user["ticket"] = new JsonObject { ["count"] = a.Ticket, ["u_time"] = r.Now };
            user["daily_ticket"] = EnterTime(a, 0);
            user["daily_item"] = EnterTime(a, 1);
            user["daily_gold"] = EnterTime(a, 2);
            reply["user"] = user;
            return reply;
        }
    }
}
