// Stand-in for the game's server: the requests of a stage played in battle (not the game's server code).
// Stage.Begin spends the stage's leaves and rolls its drops; Stage.End pays the stage's gold and EXP (team and party),
// gives the drops and the stars (3 without deaths, 2 for one or two, else 1); Stage.SpecialStep is the end of a first clear of the
// special stages (the client's 5, 15, 21: no uuid, the open run of that stage); Stage.Fail ends the run with nothing.
// Daily.BounsStageEnd/TrainingStageEnd pay a bonus or training stage's gold, EXP and drops, Daily.*Fail end its entry with nothing.
// Replies hold what StageInfoPanelUI.OnResponseNormalBegin, GameEndUI/NormalStageEndUI and GameOverUI read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Torvaria.GameServer
{
    /// <summary>A stage begun and not ended: its stage, its party and the drops rolled for it.</summary>
    public class StageRun
    {
        public int Stage;
        public List<int> Party = new List<int>();
        public List<int> Drops = new List<int>();
    }

    public static class BattleHandlers
    {
        public const string NOT_ENOUGH_TICKET = Results.FAILED;
        public const string INVALID_STAGE = Results.FAILED;

        public static void Register(Server s)
        {
            s.On("Stage/End", End);       // of a stage StageHandlers began (Account.Runs)
            s.On("Stage/Fail", Fail);
            s.On("Stage/SpecialStep", SpecialStep);
            s.On("Daily/BounsStageEnd", ContentEnd);     // of an entry ContentHandlers began (Account.ContentStages)
            s.On("Daily/TrainingStageEnd", ContentEnd);
            s.On("Daily/BounsStageFail", ContentFail);
            s.On("Daily/TrainingStageFail", ContentFail);
        }

        static StageRun TakeRun(Request r)
        {
            StageRun run;
            if (!r.Account.Runs.TryGetValue(r.Str("uuid"), out run)) throw new ResultException(INVALID_STAGE);
            r.Account.Runs.Remove(r.Str("uuid"));
            return run;
        }

        /// Adds EXP to a level and exp pair along a table of exp per level (the exp to reach the next level).
        static void AddExp(Table table, string col, ref int level, ref int exp, int add)
        {
            exp += add;
            for (var row = table.Row(level); row != null && Table.Int(row, col) > 0 && exp >= Table.Int(row, col); row = table.Row(level))
            {
                exp -= Table.Int(row, col);
                level++;
            }
        }

        static JsonObject End(Request r) { return End(r, TakeRun(r)); }

        /// A special stage's first clear: the open run of that stage, refused once the stage is cleared.
        static JsonObject SpecialStep(Request r)
        {
            Account a = r.Account;
            int stage = r.Int("stage_no");
            var open = a.Runs.FirstOrDefault(x => x.Value.Stage == stage);
            if (open.Value == null || a.StageStars.ContainsKey(stage)) throw new ResultException(INVALID_STAGE);
            a.Runs.Remove(open.Key);
            return End(r, open.Value);
        }

        static JsonObject End(Request r, StageRun run)
        {
            Account a = r.Account;
            var row = r.Server.Tables["StageStatus"].Row(run.Stage);
            int deaths = r.Int("die_count");
            int stars = deaths == 0 ? 3 : deaths <= 2 ? 2 : 1;
            int old;
            a.StageStars.TryGetValue(run.Stage, out old);
            a.StageStars[run.Stage] = Math.Max(old, stars);

            a.Gold += Table.Int(row, "gold");
            int exp = Table.Int(row, "exp");
            int level = a.TeamLevel;
            AddExp(r.Server.Tables["TeamLevel"], "team_exp", ref a.TeamLevel, ref a.TeamExp, exp);
            for (int l = level; l < a.TeamLevel; l++) a.Ticket += Table.Int(r.Server.Tables["TeamLevel"].Row(l + 1), "up_ticket");
            var guardians = new JsonObject();
            foreach (int no in run.Party)
            {
                Guardian g = a.Guardians[no];
                AddExp(r.Server.Tables["Level"], "exp", ref g.Level, ref g.Exp, exp);
                guardians[no.ToString()] = a.GuardianJson(g);
            }
            var items = new JsonObject();
            foreach (var grp in run.Drops.GroupBy(d => d))
            {
                int have;
                a.Items.TryGetValue(grp.Key, out have);
                a.Items[grp.Key] = have + grp.Count();
                items[grp.Key.ToString()] = new JsonObject { ["item_no"] = grp.Key, ["count"] = a.Items[grp.Key] };
            }
            return new JsonObject
            {
                ["now"] = r.Now,
                ["user"] = new JsonObject
                {
                    ["gold"] = a.Gold, ["level"] = a.TeamLevel, ["exp"] = a.TeamExp,
                    ["ticket"] = new JsonObject { ["count"] = a.Ticket, ["u_time"] = r.Now },
                    ["stage"] = new JsonObject { [run.Stage.ToString()] = new JsonObject { ["complete"] = a.StageStars[run.Stage] } },
                    ["chapter"] = a.ChapterJson(), ["quest"] = a.QuestJson(), ["daily"] = a.DailyJson(),
                },
                ["guardians"] = guardians, ["items"] = items,
            };
        }

        static JsonObject Fail(Request r)
        {
            TakeRun(r);
            Account a = r.Account;
            return new JsonObject { ["now"] = r.Now, ["user"] = new JsonObject { ["gold"] = a.Gold, ["level"] = a.TeamLevel, ["exp"] = a.TeamExp } };
        }

        static int TakeContent(Request r)
        {
            int stage;
            if (!r.Account.ContentStages.TryGetValue(r.Str("uuid"), out stage)) throw new ResultException(INVALID_STAGE);
            r.Account.ContentStages.Remove(r.Str("uuid"));
            return stage;
        }

        /// A bonus or training stage won: its gold and team EXP (StageStatus), each drop_item_id_N drop_item_count_N times (as
        /// the entry listed them).
        static JsonObject ContentEnd(Request r)
        {
            Account a = r.Account;
            var row = r.Server.Tables["StageStatus"].Row(TakeContent(r));
            a.Gold += Table.Int(row, "gold");
            int level = a.TeamLevel;
            AddExp(r.Server.Tables["TeamLevel"], "team_exp", ref a.TeamLevel, ref a.TeamExp, Table.Int(row, "exp"));
            for (int l = level; l < a.TeamLevel; l++) a.Ticket += Table.Int(r.Server.Tables["TeamLevel"].Row(l + 1), "up_ticket");
            var items = new JsonObject();
            for (int i = 1; i <= 10; i++)
            {
                int id = Table.Int(row, "drop_item_id_" + i), count = Table.Int(row, "drop_item_count_" + i);
                if (id == 0 || count == 0) continue;
                int have;
                a.Items.TryGetValue(id, out have);
                a.Items[id] = have + count;
                items[id.ToString()] = new JsonObject { ["item_no"] = id, ["count"] = a.Items[id] };
            }
            JsonObject user = ContentHandlers.Wallet(r);
            user["stage"] = new JsonObject();
            return new JsonObject { ["user"] = user, ["guardians"] = new JsonObject(), ["items"] = items };
        }

        static JsonObject ContentFail(Request r)
        {
            TakeContent(r);
            return new JsonObject { ["user"] = ContentHandlers.Wallet(r) };
        }
    }
}
