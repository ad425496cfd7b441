// Stand-in for the game's server: achievements, missions, bonus/daily stages, the endless dungeon and expeditions
// (not the game's server code). Rewards and prices come from the tables the client ships and the account.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Torvaria.GameServer
{
    public static class ContentHandlers
    {
        public static void Register(Server s)
        {
            s.On("Achievement/NormalList", r => new JsonObject { ["user"] = new JsonObject { ["quest"] = NormalQuests(r), ["level"] = r.Account.TeamLevel } });
            s.On("Achievement/Daily", AchievementDaily);
            s.On("Achievement/Normal", AchievementNormal);
        }

        /// The normal achievements the player has open (a new account opens those that need none; a reward opens the next).
        /// Counts the account itself holds are read from it: team level (type 18) and guardians owned (type 8).
        static JsonObject NormalQuests(Request r)
        {
            Account a = r.Account;
            foreach (int id in a.Quests.Keys.ToList())
            {
                int type = Table.Int(r.Server.Tables["Normal_Achievement"].Row(id), "achievement_type");
                if (type == 18) a.Quests[id] = a.TeamLevel;
                if (type == 8) a.Quests[id] = a.Guardians.Count;
            }
            return a.QuestJson();
        }

        /// A daily achievement's reward: refused until its count reaches the table's value, and once given.
        static JsonObject AchievementDaily(Request r)
        {
            Account a = r.Account;
            LoginHandlers.ResetDay(a, r.Now);
            int id = r.Int("quest_no");
            var row = r.Server.Tables["Daily_Achievement"].Row(id);
            DailyState d;
            if (row == null || !a.Dailys.TryGetValue(id, out d)) throw new ResultException(Results.FAILED);
            if (d.Reward) throw new ResultException("ERR_FAILED_DAILY_ALREADY_REWARD");
            if (d.Count < Table.Int(row, "achievement_value")) throw new ResultException(Results.FAILED);
            d.Reward = true;
            var items = new JsonObject();
            GiveAchievementRewards(r, row, items);
            JsonObject user = Wallet(r);
            user["daily"] = a.DailyJson();
            user["quest"] = a.QuestJson();
            return new JsonObject { ["user"] = user, ["items"] = items, ["mails"] = a.MailsJson() };
        }

        static JsonObject AchievementNormal(Request r)
        {
            Account a = r.Account;
            int id = r.Int("quest_no");
            var row = r.Server.Tables["Normal_Achievement"].Row(id);
            if (row == null) throw new ResultException(Results.FAILED);
            if (a.QuestRewards.Contains(id)) throw new ResultException("ERR_FAILED_ALREADY_REWARD");
            NormalQuests(r);
            int count;
            if (!a.Quests.TryGetValue(id, out count) || count < Table.Int(row, "achievement_value")) throw new ResultException(Results.FAILED);
            a.QuestRewards.Add(id);
            a.Quests.Remove(id);
            foreach (var next in r.Server.Tables["Normal_Achievement"].Rows)
                if (Table.Int(next, "REQUISITE_ACHIEVE") == id) a.Quests[Table.Int(next, "ID")] = 0;
            var items = new JsonObject();
            GiveAchievementRewards(r, row, items);
            JsonObject user = Wallet(r);
            user["quest"] = NormalQuests(r);
            return new JsonObject { ["user"] = user, ["items"] = items };
        }

        /// reward_type_1/2 (AchievementTable.RewardType: gold, cash, ticket, item, stone, team exp) with their id and value.
        static void GiveAchievementRewards(Request r, Dictionary<string, string> row, JsonObject items)
        {
            for (int i = 1; i <= 2; i++)
            {
                string k = "reward_type_" + i;
                int value = Table.Int(row, k + "_value");
                if (value <= 0) continue;
                switch (Table.Int(row, k))
                {
                    case 0: r.Account.Gold += value; break;
                    case 1: r.Account.Jewel += value; break;
                    case 2: r.Account.Ticket += value; break;
                    case 3: case 4: GiveItem(r.Account, Table.Int(row, k + "_id"), value, items); break;
                    case 5: GiveTeamExp(r, value); break;
                }
            }
        }

        /// Items given: the account's count, and the item's line ("item_no" -> { item_no, count }) in the reply.
        public static void GiveItem(Account a, int itemNo, int count, JsonObject items)
        {
            if (itemNo <= 0 || count <= 0) return;
            int have;
            a.Items.TryGetValue(itemNo, out have);
            a.Items[itemNo] = have + count;
            items[itemNo.ToString()] = new JsonObject { ["item_no"] = itemNo, ["count"] = have + count };
        }

        /// Team exp: a level up at the TeamLevel table's team_exp, with that level's up_ticket leaves.
        public static void GiveTeamExp(Request r, int exp)
        {
            Account a = r.Account;
            a.TeamExp += exp;
            for (var row = r.Server.Tables["TeamLevel"].Row(a.TeamLevel); row != null && Table.Int(row, "team_exp") > 0 && a.TeamExp >= Table.Int(row, "team_exp"); row = r.Server.Tables["TeamLevel"].Row(a.TeamLevel))
            {
                a.TeamExp -= Table.Int(row, "team_exp");
                a.TeamLevel++;
                a.Ticket += Table.Int(row, "up_ticket");
            }
        }

        /// The player's purse and level as the replies carry them (GamerData.SetPayment and the level readers).
        public static JsonObject Wallet(Request r)
        {
            Account a = r.Account;
            return new JsonObject
            {
                ["gold"] = a.Gold, ["jewel"] = a.Jewel, ["ticket"] = new JsonObject { ["count"] = a.Ticket, ["u_time"] = r.Now },
                ["level"] = a.TeamLevel, ["exp"] = a.TeamExp,
            };
        }
    }
}
