// Stand-in for the game's server: starting a campaign stage, sweeping a cleared one and buying back a hard stage's entries
// (not the game's server code). Replies hold what StageInfoPanelUI / StageInfoUI / PartyInfoUI (Begin), RaidEndUI (CleanUp)
// and StageInfoPanelUI.OnResetCountResponse (New) read; rows come from Table_StageStatus, ContentsInfo, RefillCost, Vip, Item.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Torvaria.GameServer
{
    /// <summary>A stage begun and not yet ended: what Stage.End (the battle's) settles.</summary>
    public class BegunStage
    {
        public string Uuid;
        public int StageNo;
        public List<int> Guardians = new List<int>();
        public List<int> Drops = new List<int>();     // item numbers, one per item dropped
    }

    public static class StageHandlers
    {
        public const int HardModeIndex = 10000;     // Stage.hardModeIndex
        public const int CleanTicket = 5000001;     // Define.Value.CleanTicket, the sweep ticket
        const int HardContents = 2;                 // ContentsInfo row of hard mode (enter_limit)
        const int HardReset = 3;                    // RefillCost type hardReset

        static readonly Random random = new Random();

        public static void Register(Server s)
        {
            s.On("Stage/Begin", Begin);
            s.On("Stage/CleanUp", CleanUp);
            s.On("Stage/New", New);
            s.Patch.Events["chapter_reward_star.xml"] = () => ChapterXml(s.Tables);
        }

        /// chapter_reward_star.xml (EventXmls.GetStarRewards): DATA/ACTIVE/CHAPTER ID=first stage of a world, OPEN 1 for each
        /// world whose stages the stage table holds (the worlds not there yet stay closed on the world map).
        static byte[] ChapterXml(Tables tables)
        {
            var xml = new System.Text.StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><DATA><ACTIVE>");
            for (int chapter = 1; chapter < HardModeIndex / 100; chapter += 10)
                if (tables["StageStatus"].Row(chapter) != null) xml.Append("<CHAPTER ID=\"" + chapter + "\"><OPEN>1</OPEN></CHAPTER>");
            return System.Text.Encoding.UTF8.GetBytes(xml.Append("</ACTIVE></DATA>").ToString());
        }

        static Dictionary<string, string> StageRow(Request r, int stageNo)
        {
            var row = r.Server.Tables["StageStatus"].Row(stageNo);
            if (row == null) throw new ResultException(Results.FAILED);
            return row;
        }

        static int HardLimit(Request r) { return Table.Int(r.Server.Tables["ContentsInfo"].Row(HardContents), "enter_limit"); }

        /// Entries of a hard stage left today.
        static int HardLeft(Request r, Account a, int stageNo)
        {
            int used;
            a.StageEntries.TryGetValue(stageNo, out used);
            return HardLimit(r) - used;
        }

        /// The items the stage drops this time: each drop_item_id_N with its drop_item_perc_N chance, drop_item_count_N of it.
        static List<int> RollDrops(Dictionary<string, string> row)
        {
            var drops = new List<int>();
            for (int i = 1; i <= 10; i++)
            {
                int id = Table.Int(row, "drop_item_id_" + i);
                if (id == 0) continue;
                int count = Math.Max(1, Table.Int(row, "drop_item_count_" + i));
                lock (random) if (random.Next(100) >= Table.Int(row, "drop_item_perc_" + i)) continue;
                for (int n = 0; n < count; n++) drops.Add(id);
            }
            return drops;
        }

        static JsonObject TicketJson(Request r, Account a) { return new JsonObject { ["count"] = a.Ticket, ["u_time"] = r.Now }; }

        /// Stage.Begin(stage_no, guardians): the stage before it cleared (need_clear_stage_id), a hard stage's normal one cleared
        /// and an entry left, the leaves (need_enter_point) paid; the drops are rolled and kept with a new uuid.
        static JsonObject Begin(Request r)
        {
            Account a = r.Account;
            LoginHandlers.ResetDay(a, r.Now);
            int stageNo = r.Int("stage_no");
            var row = StageRow(r, stageNo);
            int need = Table.Int(row, "need_clear_stage_id");
            if (need > 0 && !a.StageStars.ContainsKey(need)) throw new ResultException(Results.FAILED);
            if (stageNo >= HardModeIndex && (!a.StageStars.ContainsKey(stageNo - HardModeIndex) || HardLeft(r, a, stageNo) <= 0))
                throw new ResultException(Results.FAILED);
            List<int> guardians = r.Json<List<int>>("guardians") ?? new List<int>();
            if (guardians.Count == 0 || guardians.Any(g => !a.Guardians.ContainsKey(g))) throw new ResultException(Results.FAILED);
            int cost = Table.Int(row, "need_enter_point");
            if (a.Ticket < cost) throw new ResultException(Results.FAILED);

            a.Ticket -= cost;
            var begun = new BegunStage { Uuid = Guid.NewGuid().ToString("N"), StageNo = stageNo, Guardians = guardians, Drops = RollDrops(row) };
            lock (a.BegunStages) a.BegunStages[begun.Uuid] = begun;
            a.Runs[begun.Uuid] = new StageRun { Stage = stageNo, Party = guardians, Drops = begun.Drops };   // the battle's end takes it
            var items = new JsonArray();
            foreach (int d in begun.Drops) items.Add(d);
            return new JsonObject
            {
                ["user"] = new JsonObject
                {
                    ["ticket"] = TicketJson(r, a),
                    ["stage"] = new JsonObject { [stageNo.ToString()] = new JsonObject { ["uuid"] = begun.Uuid, ["items"] = items } },
                },
            };
        }

        /// Team exp: each level's team_exp (TeamLevel) moves to the next level.
        public static void AddTeamExp(Request r, Account a, int exp)
        {
            a.TeamExp += exp;
            for (var lv = r.Server.Tables["TeamLevel"].Row(a.TeamLevel); lv != null && Table.Int(lv, "team_exp") > 0 && a.TeamExp >= Table.Int(lv, "team_exp");
                 lv = r.Server.Tables["TeamLevel"].Row(a.TeamLevel))
            {
                a.TeamExp -= Table.Int(lv, "team_exp");
                a.TeamLevel++;
            }
        }

        /// Stage.CleanUp(stage_no, count): a stage cleared with three stars is swept count times, a sweep ticket and the leaves
        /// of one entry each run (a hard stage also an entry of the day); each run gives the stage's gold and exp and its drops
        /// (exp potions, item type 2, apart).
        static JsonObject CleanUp(Request r)
        {
            Account a = r.Account;
            LoginHandlers.ResetDay(a, r.Now);
            int stageNo = r.Int("stage_no");
            int count = r.Int("count");
            var row = StageRow(r, stageNo);
            int stars;
            if (count <= 0 || !a.StageStars.TryGetValue(stageNo, out stars) || stars < 3) throw new ResultException(Results.FAILED);
            int tickets;
            a.Items.TryGetValue(CleanTicket, out tickets);
            int cost = Table.Int(row, "need_enter_point") * count;
            if (tickets < count || a.Ticket < cost) throw new ResultException(Results.FAILED);
            bool hard = stageNo >= HardModeIndex;
            if (hard && HardLeft(r, a, stageNo) < count) throw new ResultException(Results.FAILED);

            a.Ticket -= cost;
            a.Items[CleanTicket] = tickets - count;
            var changed = new HashSet<int> { CleanTicket };
            var sweeps = new JsonArray();
            for (int i = 0; i < count; i++)
            {
                int gold = Table.Int(row, "gold"), exp = Table.Int(row, "exp");
                a.Gold += gold;
                AddTeamExp(r, a, exp);
                var items = new JsonArray();
                var potions = new JsonArray();
                foreach (int d in RollDrops(row))
                {
                    int have;
                    a.Items.TryGetValue(d, out have);
                    a.Items[d] = have + 1;
                    changed.Add(d);
                    if (Table.Int(r.Server.Tables["Item"].Row(d), "type") == 2) potions.Add(d); else items.Add(d);
                }
                sweeps.Add(new JsonObject { ["team_exp"] = exp, ["gold"] = gold, ["items"] = items, ["potion"] = potions });
            }
            if (hard) { int used; a.StageEntries.TryGetValue(stageNo, out used); a.StageEntries[stageNo] = used + count; }

            var itemsJson = new JsonObject();
            foreach (int id in changed.OrderBy(x => x)) itemsJson[id.ToString()] = new JsonObject { ["item_no"] = id, ["count"] = a.Items[id] };
            var user = new JsonObject
            {
                ["ticket"] = TicketJson(r, a), ["level"] = a.TeamLevel, ["exp"] = a.TeamExp, ["gold"] = a.Gold, ["quest"] = a.QuestJson(),
            };
            if (hard) user["stage_count"] = new JsonObject { [stageNo.ToString()] = new JsonObject { ["count"] = count, ["v_count"] = Resets(a, stageNo) } };
            return new JsonObject { ["user"] = user, ["items"] = itemsJson, ["sweeps"] = sweeps, ["mails"] = a.MailsJson() };
        }

        static int Resets(Account a, int stageNo) { int v; a.StageResets.TryGetValue(stageNo, out v); return v; }

        /// Stage.New(stage_no): a cleared hard stage's entries of the day back, for the crystals of the Nth reset of the day
        /// (RefillCost hardReset cost_N), as many times a day as the VIP rank allows (Vip hard_reset_count).
        static JsonObject New(Request r)
        {
            Account a = r.Account;
            LoginHandlers.ResetDay(a, r.Now);
            int stageNo = r.Int("stage_no");
            StageRow(r, stageNo);
            if (stageNo < HardModeIndex || !a.StageStars.ContainsKey(stageNo)) throw new ResultException(Results.FAILED);
            int resets = Resets(a, stageNo);
            if (resets >= Table.Int(r.Server.Tables["Vip"].Row(a.VipLevel), "hard_reset_count")) throw new ResultException(Results.FAILED);
            int price = Table.Int(r.Server.Tables["RefillCost"].Row(HardReset), "cost_" + Math.Min(resets + 1, 16));
            if (a.Jewel < price) throw new ResultException(Results.FAILED);

            a.Jewel -= price;
            int used;
            a.StageEntries.TryGetValue(stageNo, out used);
            a.StageEntries[stageNo] = 0;
            a.StageResets[stageNo] = resets + 1;
            // stage_count: the entries this request changed (the client takes them off its count): the used ones come back
            return new JsonObject
            {
                ["user"] = new JsonObject
                {
                    ["jewel"] = a.Jewel,
                    ["stage_count"] = new JsonObject { [stageNo.ToString()] = new JsonObject { ["count"] = -used, ["v_count"] = resets + 1 } },
                },
            };
        }

        /// user.stage_count at login: each hard stage's entries of today and resets bought.
        public static JsonObject StageCountJson(Account a)
        {
            var o = new JsonObject();
            foreach (int s in a.StageEntries.Keys.Union(a.StageResets.Keys).OrderBy(x => x))
            {
                int used;
                a.StageEntries.TryGetValue(s, out used);
                o[s.ToString()] = new JsonObject { ["count"] = used, ["v_count"] = Resets(a, s) };
            }
            return o;
        }
    }
}
