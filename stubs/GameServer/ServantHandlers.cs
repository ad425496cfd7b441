// Stand-in for the game's server: the guardian requests (summon, potions, grade, rarity and seals, skills), computed from
// the account and the tables (not the game's server code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Torvaria.GameServer
{
    public static class ServantHandlers
    {
        public static void Register(Server s)
        {
            s.On("Inventory/Summon", Summon);
            s.On("Servant/Potion", Potion);
            s.On("Inventory/Potion", ListPotion);
            s.On("Servant/Evolute", Evolute);
            s.On("Servant/Rarity", Rarity);
            s.On("Servant/ItemEquip", ItemEquip);
            s.On("Inventory/ItemCombine", ItemCombine);
            s.On("Servant/SPoint", SPoint);
            s.On("Charge/AddSkillPoint", AddSkillPoint);
        }

        static Table T(Request r, string name) { return r.Server.Tables[name]; }

        /// A CostTotal row's column by its name (soulstone_grade_N, grade_up_N, ...).
        static int Cost(Request r, string name, string col)
        {
            return Table.Int(T(r, "CostTotal").Rows.FirstOrDefault(x => Table.Str(x, "name") == name), col);
        }

        static int Count(Account a, int item) { int n; return a.Items.TryGetValue(item, out n) ? n : 0; }

        /// Takes n of the item (refused when short) and notes the new count in the reply's items.
        static void Take(Account a, int item, int n, JsonObject items)
        {
            if (n <= 0) return;
            if (Count(a, item) < n) throw new ResultException(Results.FAILED);
            a.Items[item] = Count(a, item) - n;
            items[item.ToString()] = new JsonObject { ["item_no"] = item, ["count"] = a.Items[item] };
        }

        static void Give(Account a, int item, int n, JsonObject items)
        {
            a.Items[item] = Count(a, item) + n;
            items[item.ToString()] = new JsonObject { ["item_no"] = item, ["count"] = a.Items[item] };
        }

        static void Pay(Account a, int gold)
        {
            if (a.Gold < gold) throw new ResultException(Results.FAILED);
            a.Gold -= gold;
        }

        static Guardian Owned(Request r, int no)
        {
            Guardian g;
            if (!r.Account.Guardians.TryGetValue(no, out g)) throw new ResultException(Results.FAILED);
            return g;
        }

        static JsonObject One(Account a, Guardian g) { return new JsonObject { [g.No.ToString()] = a.GuardianJson(g) }; }

        static JsonObject User(Account a, int now)
        {
            return new JsonObject { ["gold"] = a.Gold, ["jewel"] = a.Jewel, ["spoint"] = new JsonObject { ["count"] = a.SkillPoint, ["u_time"] = now } };
        }

        /// Soul stones of a guardian not yet summoned (all grades up to its own) and the gold of its grade make it.
        static JsonObject Summon(Request r)
        {
            Account a = r.Account;
            int stone = r.Int("stone_no");
            int no = Table.Int(T(r, "Item").Row(stone), "servant_id");
            var ch = T(r, "Character").Row(no);
            if (no == 0 || ch == null || a.Guardians.ContainsKey(no)) throw new ResultException(Results.FAILED);
            int grade = Table.Int(ch, "grade"), need = 0;
            for (int i = 1; i <= grade; i++) need += Cost(r, "soulstone_grade_" + i, "value");
            var items = new JsonObject();
            if (Count(a, stone) < need) throw new ResultException(Results.FAILED);
            Pay(a, Cost(r, "grade_up_" + grade, "gold"));
            Take(a, stone, need, items);
            var g = a.Guardians[no] = new Guardian { No = no, Grade = Math.Max(1, grade) };
            Learn(r, g);
            return new JsonObject { ["guardians"] = One(a, g), ["items"] = items, ["user"] = User(a, r.Now) };
        }

        /// Exp of the potions (Item exp) raises the level by the Level table, no higher than the team level.
        static void Feed(Request r, Guardian g, int exp)
        {
            g.Exp += exp;
            while (true)
            {
                int need = Table.Int(T(r, "Level").Row(g.Level), "exp");
                if (need <= 0 || g.Exp < need) break;
                if (g.Level >= r.Account.TeamLevel) { g.Exp = need - 1; break; }
                g.Exp -= need;
                g.Level++;
            }
        }

        static JsonObject Potion(Request r)
        {
            Account a = r.Account;
            Guardian g = Owned(r, r.Int("guardian_no"));
            var items = new JsonObject();
            int exp = 0;
            var use = JsonNode.Parse(r.Str("potions")).AsArray().Select(p => (item: (int)p["item_no"], n: (int)p["count"])).ToList();
            if (use.GroupBy(x => x.item).Any(x => Count(a, x.Key) < x.Sum(y => y.n))) throw new ResultException(Results.FAILED);
            foreach (var (item, n) in use)
            {
                Take(a, item, n, items);
                exp += Table.Int(T(r, "Item").Row(item), "exp") * n;
            }
            Feed(r, g, exp);
            return new JsonObject { ["guardians"] = new JsonObject { [g.No.ToString()] = new JsonObject { ["exp"] = g.Exp, ["level"] = g.Level } }, ["items"] = items };
        }

        /// The older list: one potion kind given to several guardians.
        static JsonObject ListPotion(Request r)
        {
            Account a = r.Account;
            int item = r.Int("potion_no");
            var items = new JsonObject();
            var guardians = new JsonObject();
            var use = JsonNode.Parse(r.Str("potions")).AsArray().Select(p => (g: Owned(r, (int)p["guardian_no"]), n: (int)p["count"])).ToList();
            if (Count(a, item) < use.Sum(x => x.n)) throw new ResultException(Results.FAILED);
            foreach (var (g, n) in use)
            {
                Take(a, item, n, items);
                Feed(r, g, Table.Int(T(r, "Item").Row(item), "exp") * n);
                guardians[g.No.ToString()] = new JsonObject { ["exp"] = g.Exp, ["level"] = g.Level };
            }
            return new JsonObject { ["guardians"] = guardians, ["inventory"] = items, ["items"] = items.DeepClone() };
        }

        /// One grade up: the stones and gold of the next grade, from the team level SystemOpen gives.
        static JsonObject Evolute(Request r)
        {
            Account a = r.Account;
            Guardian g = Owned(r, r.Int("guardian_no"));
            int stone = r.Int("stone_no"), next = g.Grade + 1;
            if (Table.Int(T(r, "Item").Row(stone), "servant_id") != g.No || Cost(r, "soulstone_grade_" + next, "value") == 0)
                throw new ResultException(Results.FAILED);
            var open = T(r, "SystemOpen").Rows.FirstOrDefault(x => Table.Str(x, "name") == "CharacterGradeUp");
            if (a.TeamLevel < Table.Int(open, "open_lv")) throw new ResultException(Results.FAILED);
            var items = new JsonObject();
            if (Count(a, stone) < Cost(r, "soulstone_grade_" + next, "value")) throw new ResultException(Results.FAILED);
            Pay(a, Cost(r, "grade_up_" + next, "gold"));
            Take(a, stone, Cost(r, "soulstone_grade_" + next, "value"), items);
            g.Grade = next;
            return new JsonObject { ["guardians"] = One(a, g), ["items"] = items, ["user"] = User(a, r.Now) };
        }

        /// The seals of a rarity (ServantSlot servant_id.rarity_id).
        static int[] Seals(Request r, Guardian g)
        {
            var row = T(r, "ServantSlot").Rows.FirstOrDefault(x => Table.Int(x, "servant_id") == g.No && Table.Int(x, "rarity_id") == g.Rare);
            return Enumerable.Range(1, 6).Select(i => Table.Int(row, "item" + i + "_id")).ToArray();
        }

        /// The skills a rarity opens, at level 1: the skill at place i (0 the ultimate, 1..4 skill_id_N) from rarity type i.
        static void Learn(Request r, Guardian g)
        {
            var ch = T(r, "Character").Row(g.No);
            int type = Table.Int(T(r, "ServantRarity").Row(g.Rare), "rarity_type");
            for (int i = 0; i < 5 && i <= type; i++)
            {
                string no = Table.Str(ch, i == 0 ? "ultimate_skill_id" : "skill_id_" + i);
                if (no != "0" && no != "" && !g.Skills.ContainsKey(no)) g.Skills[no] = 1;
            }
        }

        /// With all six seals on, the next rarity: the seals are spent, the slots empty.
        static JsonObject Rarity(Request r)
        {
            Account a = r.Account;
            Guardian g = Owned(r, r.Int("guardian_no"));
            int[] seals = Seals(r, g);
            if (T(r, "ServantRarity").Row(g.Rare + 1) == null || Enumerable.Range(1, 6).Any(i => !g.Slots.ContainsKey(i.ToString()) || g.Slots[i.ToString()] != seals[i - 1]))
                throw new ResultException(Results.FAILED);
            g.Rare++;
            g.Slots.Clear();
            Learn(r, g);
            return new JsonObject { ["guardians"] = One(a, g) };
        }

        /// An owned seal of the guardian's rarity into its slot (1..6).
        static JsonObject ItemEquip(Request r)
        {
            Account a = r.Account;
            Guardian g = Owned(r, r.Int("guardian_no"));
            int slot = r.Int("slot"), item = r.Int("item_no");
            if (slot < 1 || slot > 6 || Seals(r, g)[slot - 1] != item || g.Slots.ContainsKey(slot.ToString())
                || Table.Int(T(r, "Item").Row(item), "servant_level") > g.Level)
                throw new ResultException(Results.FAILED);
            var items = new JsonObject();
            Take(a, item, 1, items);
            g.Slots[slot.ToString()] = item;
            var p = new JsonObject { [slot.ToString()] = new JsonObject { ["item_no"] = item } };
            return new JsonObject { ["guardians"] = new JsonObject { [g.No.ToString()] = new JsonObject { ["guardian_no"] = g.No, ["p_equips"] = p } }, ["items"] = items };
        }

        /// A seal made from its ingredients and gold (SealCreation).
        static JsonObject ItemCombine(Request r)
        {
            Account a = r.Account;
            int item = r.Int("item_no");
            var row = T(r, "SealCreation").Row(item);
            if (row == null) throw new ResultException(Results.FAILED);
            var parts = Enumerable.Range(1, 4).Select(i => (id: Table.Int(row, "item" + i + "_id"), n: Table.Int(row, "item" + i + "_count"))).Where(x => x.id != 0).ToList();
            if (parts.Any(x => Count(a, x.id) < x.n)) throw new ResultException(Results.FAILED);
            Pay(a, Table.Int(row, "gold"));
            var items = new JsonObject();
            foreach (var x in parts) Take(a, x.id, x.n, items);
            Give(a, item, 1, items);
            return new JsonObject { ["items"] = items, ["user"] = User(a, r.Now) };
        }

        /// Skill points onto the guardian's skills, each level costing the Level table's skill gold of the skill's place.
        static JsonObject SPoint(Request r)
        {
            Account a = r.Account;
            Guardian g = Owned(r, r.Int("guardian_no"));
            var ch = T(r, "Character").Row(g.No);
            var spend = JsonNode.Parse(r.Str("skills")).AsArray().Select(p => (no: (int)p["skill_no"], n: (int)p["point"])).ToList();
            int points = spend.Sum(x => x.n), gold = 0;
            if (points > a.SkillPoint) throw new ResultException(Results.FAILED);
            var levels = new Dictionary<string, int>(g.Skills);
            foreach (var (no, n) in spend)
            {
                // the skill's place: 0 the ultimate, 1..4 skill_id_N; its gold column is skill_gold_(place + 1)
                int slot = Table.Int(ch, "ultimate_skill_id") == no ? 0 : Enumerable.Range(1, 4).FirstOrDefault(i => Table.Int(ch, "skill_id_" + i) == no);
                if ((slot == 0 && Table.Int(ch, "ultimate_skill_id") != no) || n <= 0) throw new ResultException(Results.FAILED);
                int lv;
                if (!levels.TryGetValue(no.ToString(), out lv)) throw new ResultException(Results.FAILED);   // not learned
                for (int i = 0; i < n; i++, lv++)
                {
                    if (lv >= g.Level) throw new ResultException(Results.FAILED);
                    gold += Table.Int(T(r, "Level").Row(lv), "skill_gold_" + (slot + 1));
                }
                levels[no.ToString()] = lv;
            }
            Pay(a, gold);
            a.SkillPoint -= points;
            foreach (var l in levels) g.Skills[l.Key] = l.Value;
            return new JsonObject { ["guardians"] = One(a, g), ["user"] = User(a, r.Now) };
        }

        /// Skill points for crystals: the RefillCost skillPoint row's n-th price and amount (n: buys so far today).
        static JsonObject AddSkillPoint(Request r)
        {
            Account a = r.Account;
            var row = T(r, "RefillCost").Rows.FirstOrDefault(x => Table.Str(x, "name") == "skillPoint");
            int n = a.SkillPointBuys + 1, price = Table.Int(row, "cost_" + n), value = Table.Int(row, "value_" + n);
            if (value == 0 || a.Jewel < price) throw new ResultException(Results.FAILED);
            a.Jewel -= price;
            a.SkillPoint += value;
            a.SkillPointBuys = n;
            return new JsonObject { ["user"] = User(a, r.Now) };
        }
    }
}
