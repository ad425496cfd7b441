// Stand-in for the game's server: the special events window's event data (not the game's server code) - the daily
// bonus switch of version.xml (the leaf, raid ticket and gold-time tabs), month_pay.xml of each group (MonthPayView),
// open_package_data.xml's package events (their tabs; PackageEvent, whose buying the code disables),
// Event.Info's crystal use / buy events ("GID:group|jewel_use_reward", "...|jewel_buy_reward": CrystalEvent, CrystalEventSlot)
// and their reward claims (Own.JewelUse, Payment.JewelBuy), the player's crystals used and bought in user.jewel
// (n_use, n_buy) and the tiers taken (user.jewel_use_reward, user.jewel_buy_reward), and Event.Info's hot time
// ("...|hot_time_reward": its hours and each weekday's gold/exp bonus, HotTimeEvent, HotTimeInfoUI); the special goods deal
// (user.e_shop: a Table_EventShop row for the day, SpecialGoodsEvent) and its buying (Shop.EventShop.Buy, SpecialGoodsSlot).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Torvaria.GameServer
{
    public static class EventHandlers
    {
        /// The month pass this server sells (month_pay.xml PAY): price in won, crystals at once, crystals a day, days.
        public static (int id, int cost, int bonus, int daily, int days) MonthPay = (1, 33000, 300, 100, 30);

        /// The package events (open_package_data.xml EVENT): id, name and the ids of its packages (SUB), this month.
        public static readonly (int id, string name, int[] subs)[] Packages = { (30001, "Starter Package", new[] { 1 }), (30002, "Growth Packages", new[] { 1, 2, 3 }) };

        /// The crystal events: tier no -> crystals used (or bought) while the event runs, and its gold and items.
        public const int UseEventNo = 11, BuyEventNo = 12;
        public static readonly (int no, int need, int gold, int item, int count)[] UseTiers =
            { (1, 100, 10000, 0, 0), (2, 300, 20000, 3000002, 5), (3, 1000, 0, 7400002, 3) };
        public static readonly (int no, int need, int gold, int item, int count)[] BuyTiers =
            { (1, 60, 5000, 0, 0), (2, 300, 0, 7400001, 5) };

        /// The hot time: its hours each day, and the gold and exp bonus in percent of each weekday (1 Monday .. 7 Sunday).
        public static readonly int[][] HotHours = { new[] { 12, 14 }, new[] { 19, 21 } };
        public static readonly (int gold, int exp)[] HotBonus = { (50, 0), (0, 50), (50, 0), (0, 50), (50, 0), (100, 100), (100, 100) };

        public static void Register(Server s)
        {
            s.Patch.DailyBonus = 1;
            s.Patch.Events["month_pay.xml"] = () => MonthPayXml();
            s.Patch.Events["open_package_data.xml"] = () => PackageXml(s.Now);
            s.On("Own/JewelUse", r => Claim(r, true));
            s.On("Payment/JewelBuy", r => Claim(r, false));
            s.On("Shop/EventShop/Buy", BuyGoods);
        }

        static byte[] MonthPayXml()
        {
            return PatchFiles.Write(w =>
            {
                w.WriteStartElement("DATA");
                w.WriteStartElement("ACTIVE");
                w.WriteAttributeString("VERSION", "1");
                w.WriteStartElement("PAY");
                w.WriteAttributeString("ID", MonthPay.id.ToString());
                w.WriteAttributeString("cost", MonthPay.cost.ToString());
                w.WriteAttributeString("bonus_pay", MonthPay.bonus.ToString());
                w.WriteAttributeString("daily_pay", MonthPay.daily.ToString());
                w.WriteAttributeString("count", MonthPay.days.ToString());
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        /// The package events, the month they are asked in (times as the client reads them: yyyy-MM-dd-HH:mm:ss, its clock).
        static byte[] PackageXml(int now)
        {
            var (begin, end) = Month(now);
            Func<int, string> time = t => DateTimeOffset.FromUnixTimeSeconds(t).LocalDateTime.ToString("yyyy-MM-dd-HH:mm:ss");
            return PatchFiles.Write(w =>
            {
                w.WriteStartElement("DATA");
                w.WriteStartElement("ACTIVE");
                w.WriteAttributeString("VERSION", "1");
                foreach (var p in Packages)
                {
                    w.WriteStartElement("EVENT");
                    w.WriteAttributeString("ID", p.id.ToString());
                    w.WriteAttributeString("name", p.name);
                    w.WriteAttributeString("begin_time", time(begin));
                    w.WriteAttributeString("end_time", time(end));
                    foreach (int sub in p.subs)
                    {
                        w.WriteStartElement("SUB");
                        w.WriteAttributeString("ID", sub.ToString());
                        w.WriteAttributeString("google", "com.torvaria.package" + p.id + "_" + sub);
                        w.WriteAttributeString("onestore", "package" + p.id + "_" + sub);
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        /// Both crystal events run the month they are asked in.
        static (int begin, int end) Month(int now)
        {
            var d = DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime;
            var first = new DateTime(d.Year, d.Month, 1, 0, 0, 0, DateTimeKind.Utc);
            return ((int)new DateTimeOffset(first).ToUnixTimeSeconds(), (int)new DateTimeOffset(first.AddMonths(1)).ToUnixTimeSeconds());
        }

        /// Event.Info's crystal events: sub_N = { no, use|buy, reward { gold, items { n: { item_no, item_count } } } }.
        public static JsonObject Events(Request r, JsonObject reply)
        {
            var (begin, end) = Month(r.Now);
            foreach (bool use in new[] { true, false })
            {
                var ev = new JsonObject { ["event_no"] = use ? UseEventNo : BuyEventNo, ["begin_time"] = begin, ["end_time"] = end };
                int n = 0;
                foreach (var t in use ? UseTiers : BuyTiers)
                {
                    var items = new JsonObject();
                    if (t.item > 0) items["1"] = new JsonObject { ["item_no"] = t.item, ["item_count"] = t.count };
                    ev["sub_" + ++n] = new JsonObject { ["no"] = t.no, [use ? "use" : "buy"] = t.need, ["reward"] = new JsonObject { ["gold"] = t.gold, ["items"] = items } }.ToJsonString();
                }
                ev["sub_count"] = n;
                reply["GID:" + Math.Max(1, r.Session.Gid) + "|" + (use ? "jewel_use_reward" : "jewel_buy_reward")] = ev;
            }
            var hot = new JsonObject { ["event_no"] = 13, ["begin_time"] = begin, ["end_time"] = end, ["sub_count"] = HotBonus.Length };
            for (int d = 0; d < HotBonus.Length; d++)
                hot["sub_" + (d + 1)] = new JsonObject { ["no"] = d + 1, ["gold"] = HotBonus[d].gold, ["exp"] = HotBonus[d].exp }.ToJsonString();
            hot["time"] = System.Text.Json.JsonSerializer.Serialize(HotHours);
            reply["GID:" + Math.Max(1, r.Session.Gid) + "|hot_time_reward"] = hot;
            return reply;
        }

        /// user.jewel: the crystals, those used (n_use, counted negative) and bought (n_buy) in the events.
        public static JsonObject JewelJson(Account a)
        {
            return new JsonObject
            {
                ["count"] = a.Jewel, ["n_use"] = new JsonObject { ["count"] = -a.JewelUsed, ["event_no"] = UseEventNo },
                ["n_buy"] = new JsonObject { ["count"] = a.JewelBought, ["event_no"] = BuyEventNo },
            };
        }

        /// user.jewel_use_reward / jewel_buy_reward: event no -> the tiers taken.
        public static JsonObject Taken(List<int> tiers, int eventNo)
        {
            return new JsonObject { [eventNo.ToString()] = new JsonArray(tiers.Select(x => (JsonNode)x).ToArray()) };
        }

        /// A tier's reward, once, while the event runs, when the crystals used (bought) reach it.
        static JsonObject Claim(Request r, bool use)
        {
            Account a = r.Account;
            var (begin, end) = Month(r.Now);
            var taken = use ? a.JewelUseTaken : a.JewelBuyTaken;
            if (r.Int("event_id") != (use ? UseEventNo : BuyEventNo) || r.Now < begin || r.Now >= end) throw new ResultException("ERR_FAILED_EVENT_NOT_OPEN");
            var tier = (use ? UseTiers : BuyTiers).FirstOrDefault(t => t.no == r.Int("reward_id"));
            if (tier.no == 0 || (use ? a.JewelUsed : a.JewelBought) < tier.need) throw new ResultException(Results.FAILED);
            if (taken.Contains(tier.no)) throw new ResultException("ERR_FAILED_ALREADY_REWARD");
            taken.Add(tier.no);
            a.Gold += tier.gold;
            var items = new JsonObject();
            if (tier.item > 0)
            {
                ShopHandlers.AddItem(a, tier.item, tier.count);
                items = ShopHandlers.ItemsJson(a, tier.item);
            }
            JsonObject user = ShopHandlers.Wallet(a);
            user["jewel"] = JewelJson(a);
            user[use ? "jewel_use_reward" : "jewel_buy_reward"] = Taken(taken, use ? UseEventNo : BuyEventNo);
            return new JsonObject { ["user"] = user, ["items"] = items };
        }

        /// user.e_shop: the day's deal, a Table_EventShop row (the next row when the last one ended), ending with the day.
        public static JsonObject EShop(Request r, Account a)
        {
            if (a.EShopEnd <= r.Now)
            {
                var rows = r.Server.Tables["EventShop"].Rows;
                int next = rows.FindIndex(row => Table.Int(row, "id") == a.EShopNo) + 1;
                a.EShopNo = Table.Int(rows[next % rows.Count], "id");
                a.EShopEnd = r.Now - r.Now % 86400 + 86400;
                Array.Clear(a.EShopBought, 0, 3);
            }
            return new JsonObject { ["no"] = a.EShopNo, ["e_time"] = a.EShopEnd, ["first"] = a.EShopBought[0], ["second"] = a.EShopBought[1], ["third"] = a.EShopBought[2] };
        }

        /// A slot of the deal (index 0..2), once: its price (buy_type 0 gold, 1 crystals) taken, its goods given
        /// (type 0 gold, 1 crystals, 2 leaves, 3/4 items).
        static JsonObject BuyGoods(Request r)
        {
            Account a = r.Account;
            int i = r.Int("index");
            if (a.EShopEnd <= r.Now) throw new ResultException("ERR_FAILED_ALREADY_TIMEOUT");
            var row = r.Server.Tables["EventShop"].Row(a.EShopNo);
            if (row == null || i < 0 || i > 2) throw new ResultException(Results.FAILED);
            if (a.EShopBought[i] > 0) throw new ResultException("ERR_FAILED_ALREADY_REWARD");
            string slot = "slot" + (i + 1) + "_";
            if (!ShopHandlers.Take(a, Table.Int(row, slot + "buy_type") == 1 ? "jewel" : "gold", Table.Int(row, slot + "buy_value"))) throw new ResultException(Results.FAILED);
            a.EShopBought[i] = r.Now;
            int type = Table.Int(row, slot + "type"), value = Table.Int(row, slot + "value"), item = Table.Int(row, slot + "id");
            var items = new JsonObject();
            if (type == 0) a.Gold += value;
            else if (type == 1) a.Jewel += value;
            else if (type == 2) a.Ticket += value;
            else { ShopHandlers.AddItem(a, item, value); items = ShopHandlers.ItemsJson(a, item); }
            JsonObject user = ShopHandlers.Wallet(a);
            user["jewel"] = JewelJson(a);
            user["e_shop"] = EShop(r, a);
            user["ticket"] = LobbyHandlers.Ticket(a, r.Server.Tables, r.Now);   // SpecialGoodsSlot reads its count and u_time
            return new JsonObject { ["user"] = user, ["items"] = items };
        }
    }
}
