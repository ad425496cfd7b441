// Stand-in for the game's server: the requests of the guardians' gear (not the game's server code).
// Gear levels, limit breaks, grades and random options of a guardian's gear, and the hero's necklace and ring, computed from
// the account and the tables (ItemLevelCost, ItemLevelLimit, itemGrade_Up, RandomOption, CostTotal, SystemOpen). Replies hold
// what the client's response code reads: user (gold, jewel), guardians { no: { guardian_no, equips: { slot: gear } } }, items.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Torvaria.GameServer
{
    public static class GearHandlers
    {
        static readonly Random random = new Random();

        public static void Register(Server s)
        {
            s.On("Servant/SlotLevelUp", r => LevelUp(r, false));
            s.On("Servant/SlotMaxLevelUp", r => LevelUp(r, true));
            s.On("Servant/SlotLimitBreak", LimitBreak);
            s.On("Servant/SlotGredeUp", r => GradeUp(r, "ABCDEFGH"));
            s.On("Servant/HeroSlotGredeUp", r => GradeUp(r, "IJ"));
            s.On("Servant/SlotRandomOption", r => RandomOption(r, "GH", 35));
            s.On("Servant/HeroSlotRandomOption", r => RandomOption(r, "IJ", 36));
            s.On("Servant/SlotRandomOptionUp", r => RandomOptionUp(r, "GH"));
            s.On("Servant/HeroSlotRandomOptionUp", r => RandomOptionUp(r, "IJ"));
            s.On("Servant/HeroItemEquip", HeroItemEquip);
            s.On("Inventory/Enhance", Enhance);
            s.On("Charge/Enhance", ChargeEnhance);
        }

        static Guardian Owned(Request r)
        {
            Guardian g;
            if (!r.Account.Guardians.TryGetValue(r.Int("guardian_no"), out g)) throw new ResultException(Results.FAILED);
            return g;
        }

        static string Slot(Request r, string slots)
        {
            string slot = r.Str("slot");
            if (slot.Length != 1 || !slots.Contains(slot)) throw new ResultException(Results.FAILED);
            return slot;
        }

        /// A system of SystemOpen (SystemOpenTable.Type) is open from its team level.
        static void CheckOpen(Request r, int system)
        {
            if (r.Account.TeamLevel < Table.Int(r.Server.Tables["SystemOpen"].Row(system), "open_lv")) throw new ResultException(Results.FAILED);
        }

        static void Pay(Account a, int gold, int jewel)
        {
            if (a.Gold < gold || a.Jewel < jewel) throw new ResultException(Results.FAILED);
            a.Gold -= gold;
            a.Jewel -= jewel;
        }

        /// Takes the items (item -> count) or refuses when one is short; the changed rows go into items.
        static void TakeItems(Account a, Dictionary<int, int> need, JsonObject items)
        {
            foreach (var n in need)
            {
                int have;
                a.Items.TryGetValue(n.Key, out have);
                if (have < n.Value) throw new ResultException(Results.FAILED);
            }
            foreach (var n in need)
            {
                a.Items[n.Key] -= n.Value;
                items[n.Key.ToString()] = new JsonObject { ["item_no"] = n.Key, ["count"] = a.Items[n.Key] };
            }
        }

        /// item_id_0N / item_count_0N of a cost row.
        static Dictionary<int, int> Materials(Dictionary<string, string> row)
        {
            var need = new Dictionary<int, int>();
            for (int i = 1; i <= 5; i++)
            {
                int id = Table.Int(row, "item_id_0" + i), count = Table.Int(row, "item_count_0" + i);
                if (id > 0 && count > 0) need[id] = (need.ContainsKey(id) ? need[id] : 0) + count;
            }
            return need;
        }

        static JsonObject Reply(Request r, Guardian g, string slot, JsonObject items)
        {
            Account a = r.Account;
            var reply = new JsonObject
            {
                ["user"] = new JsonObject { ["gold"] = a.Gold, ["jewel"] = a.Jewel },
                ["guardians"] = new JsonObject { [g.No.ToString()] = new JsonObject { ["guardian_no"] = g.No, ["equips"] = Account.EquipsJson(g, slot) } },
            };
            reply["items"] = items ?? new JsonObject();
            return reply;
        }

        /// One level for the gold of the level (ItemLevelCost), or up to the gear's cap for the sum of the levels.
        static JsonObject LevelUp(Request r, bool toMax)
        {
            Account a = r.Account;
            Guardian g = Owned(r);
            Gear gear = g.GearOf(Slot(r, "ABCDEF"));
            CheckOpen(r, 4);
            if (gear.Level >= gear.MaxLevel) throw new ResultException(Results.FAILED);
            int to = toMax ? gear.MaxLevel : gear.Level + 1, gold = 0;
            for (int l = gear.Level; l < to; l++) gold += Table.Int(r.Server.Tables["ItemLevelCost"].Row(l), "gold");
            Pay(a, gold, 0);
            gear.Level = to;
            return Reply(r, g, r.Str("slot"), null);
        }

        /// At its cap, a gear's cap goes to next_lv for the row's gold and materials (ItemLevelLimit); the guardian must have the level.
        static JsonObject LimitBreak(Request r)
        {
            Account a = r.Account;
            Guardian g = Owned(r);
            Gear gear = g.GearOf(Slot(r, "ABCDEF"));
            CheckOpen(r, 4);
            var row = r.Server.Tables["ItemLevelLimit"].Row(gear.MaxLevel);
            if (row == null || gear.Level < gear.MaxLevel || g.Level < gear.MaxLevel) throw new ResultException(Results.FAILED);
            if (a.Gold < Table.Int(row, "gold")) throw new ResultException(Results.FAILED);
            var items = new JsonObject();
            TakeItems(a, Materials(row), items);
            Pay(a, Table.Int(row, "gold"), 0);
            gear.MaxLevel = Table.Int(row, "next_lv");
            return Reply(r, g, r.Str("slot"), items);
        }

        /// A grade for the gold and materials of itemGrade_Up (slot position, current grade); superior and hero gear gain an option
        /// with each grade (the first grade unseals them).
        static JsonObject GradeUp(Request r, string slots)
        {
            Account a = r.Account;
            Guardian g = Owned(r);
            string slot = Slot(r, slots);
            Gear gear = g.GearOf(slot);
            int position = slot[0] - 'A' + 1;
            CheckOpen(r, position <= 6 ? 7 : 5);
            var row = r.Server.Tables["itemGrade_Up"].Rows.FirstOrDefault(x => Table.Int(x, "slot") == position && Table.Int(x, "rank") == gear.Grade);
            if (row == null || gear.Grade >= 5) throw new ResultException(Results.FAILED);
            if (a.Gold < Table.Int(row, "gold")) throw new ResultException(Results.FAILED);
            var items = new JsonObject();
            TakeItems(a, Materials(row), items);
            Pay(a, Table.Int(row, "gold"), 0);
            gear.Grade++;
            if (position > 6) gear.Options.Add(NewOption(r.Server.Tables, gear.Options.Count + 1));
            return Reply(r, g, slot, items);
        }

        /// An option of RandomOption for the n-th option line: rows of grade 100 + n (else any), drawn by rate; a reroll draws
        /// another than the line's option now.
        static int NewOption(Tables t, int n, int now = 0)
        {
            var rows = t["RandomOption"].Rows.Where(x => Table.Int(x, "grade") == 100 + n).ToList();
            if (rows.Count == 0) rows = t["RandomOption"].Rows;
            if (rows.Count > 1) rows = rows.Where(x => Table.Int(x, "id") != now).ToList();
            int total = rows.Sum(x => Math.Max(1, Table.Int(x, "rate")));
            int pick;
            lock (random) pick = random.Next(total);
            foreach (var row in rows)
            {
                pick -= Math.Max(1, Table.Int(row, "rate"));
                if (pick < 0) return Table.Int(row, "id");
            }
            return Table.Int(rows[0], "id");
        }

        /// New options for an unsealed gear, shown beside the old ones: paid with one option item (CostTotal item_id) when the player
        /// holds one, else with the row's crystals.
        static JsonObject RandomOption(Request r, string slots, int costId)
        {
            Account a = r.Account;
            Guardian g = Owned(r);
            string slot = Slot(r, slots);
            Gear gear = g.GearOf(slot);
            if (gear.Grade <= 0) throw new ResultException(Results.FAILED);
            var cost = r.Server.Tables["CostTotal"].Row(costId);
            int item = Table.Int(cost, "item_id"), have;
            a.Items.TryGetValue(item, out have);
            var items = new JsonObject();
            if (have > 0) TakeItems(a, new Dictionary<int, int> { [item] = 1 }, items);
            else Pay(a, 0, Table.Int(cost, "cash"));
            gear.FOptions = gear.Options.Select((x, i) => NewOption(r.Server.Tables, i + 1, x)).ToList();
            return Reply(r, g, slot, items);
        }

        /// keep 1 takes the new options (the client's "change"), 0 keeps the old ones.
        static JsonObject RandomOptionUp(Request r, string slots)
        {
            Guardian g = Owned(r);
            string slot = Slot(r, slots);
            Gear gear = g.GearOf(slot);
            if (gear.FOptions == null) throw new ResultException(Results.FAILED);
            if (r.Int("keep") == 1) gear.Options = gear.FOptions;
            gear.FOptions = null;
            return Reply(r, g, slot, null);
        }

        /// The hero wears a necklace (slot 7) or ring (slot 8) from the inventory; the one worn before goes back.
        static JsonObject HeroItemEquip(Request r)
        {
            Account a = r.Account;
            Guardian g = Owned(r);
            int slot = r.Int("slot"), item = r.Int("item_no");
            if (slot != 7 && slot != 8) throw new ResultException(Results.FAILED);
            var items = new JsonObject();
            TakeItems(a, new Dictionary<int, int> { [item] = 1 }, items);
            int old;
            if (g.HeroItems.TryGetValue(slot, out old))
            {
                a.Items[old] = (a.Items.ContainsKey(old) ? a.Items[old] : 0) + 1;
                items[old.ToString()] = new JsonObject { ["item_no"] = old, ["count"] = a.Items[old] };
            }
            g.HeroItems[slot] = item;
            return new JsonObject
            {
                ["heroes"] = new JsonArray(new JsonObject { ["guardian_no"] = g.No, ["equips"] = new JsonArray(new JsonObject { ["slot"] = slot, ["item_no"] = item }) }),
                ["items"] = items,
            };
        }

        /// The ItemUpgrade row of an item's grade, as ServantUpgradeEquipUI reads it: from 1 (rarity 1), 2 (rarity 2) or 5 (rarity 3)
        /// plus the grade, the row before when the row is of another rarity.
        static Dictionary<string, string> UpgradeRow(Tables t, int rarity, int grade)
        {
            int id = (rarity == 1 ? 1 : rarity == 2 ? 2 : 5) + grade;
            var row = t["ItemUpgrade"].Row(id);
            if (row == null || Table.Int(row, "RARITY_ID") != rarity) row = t["ItemUpgrade"].Row(id - 1);
            if (row == null) throw new ResultException(Results.FAILED);
            return row;
        }

        /// The item a guardian holds in a slot (p_equips) and its { grade, exp }.
        static int[] Upgrade(Request r, Guardian g, out Dictionary<string, string> item)
        {
            int held;
            string slot = r.Str("slot");
            if (!g.Slots.TryGetValue(slot, out held) || held != r.Int("item_no")) throw new ResultException(Results.FAILED);
            item = r.Server.Tables["Item"].Row(held);
            int[] up;
            if (!g.SlotUpgrades.TryGetValue(slot, out up)) g.SlotUpgrades[slot] = up = new int[2];
            if (up[0] >= Table.Int(item, "MAX_UPGRADE")) throw new ResultException(Results.FAILED);
            return up;
        }

        static JsonObject EnhanceReply(Request r, Guardian g, int[] up, JsonObject items)
        {
            var reply = Reply(r, g, "", items);
            reply["guardians"][g.No.ToString()]["p_equips"] = new JsonObject { [r.Str("slot")] = new JsonObject { ["item_no"] = r.Int("item_no"), ["grade"] = up[0], ["exp"] = up[1] } };
            return reply;
        }

        /// Materials (item_no, count) give their ITEM_EXP to the item in the slot for 100 gold an EXP; its grade rises by the
        /// ItemUpgrade rows' UPGRADE_EXP up to the item's MAX_UPGRADE.
        static JsonObject Enhance(Request r)
        {
            Account a = r.Account;
            Guardian g = Owned(r);
            Dictionary<string, string> item;
            int[] up = Upgrade(r, g, out item);
            var need = new Dictionary<int, int>();
            foreach (JsonNode m in JsonNode.Parse(r.Str("materials") is var text && text.Length > 0 ? text : "[]").AsArray())
            {
                int no = (int)m["item_no"], count = (int)m["count"];
                if (count > 0) need[no] = (need.ContainsKey(no) ? need[no] : 0) + count;
            }
            int exp = need.Sum(n => Table.Int(r.Server.Tables["Item"].Row(n.Key), "ITEM_EXP") * n.Value);
            if (exp <= 0 || a.Gold < exp * 100) throw new ResultException(Results.FAILED);
            var items = new JsonObject();
            TakeItems(a, need, items);
            Pay(a, exp * 100, 0);
            int rarity = Table.Int(item, "rarity_type"), max = Table.Int(item, "MAX_UPGRADE");
            up[1] += exp;
            while (up[0] < max && up[1] >= Table.Int(UpgradeRow(r.Server.Tables, rarity, up[0]), "UPGRADE_EXP"))
                up[1] -= Table.Int(UpgradeRow(r.Server.Tables, rarity, up[0]++), "UPGRADE_EXP");
            if (up[0] >= max) up[1] = 0;
            return EnhanceReply(r, g, up, items);
        }

        /// The item to its highest grade at once for the crystals of its grade's row (MAX_COST).
        static JsonObject ChargeEnhance(Request r)
        {
            Account a = r.Account;
            Guardian g = Owned(r);
            Dictionary<string, string> item;
            int[] up = Upgrade(r, g, out item);
            Pay(a, 0, Table.Int(UpgradeRow(r.Server.Tables, Table.Int(item, "rarity_type"), up[0]), "MAX_COST"));
            up[0] = Table.Int(item, "MAX_UPGRADE");
            up[1] = 0;
            return EnhanceReply(r, g, up, null);
        }
    }
}
