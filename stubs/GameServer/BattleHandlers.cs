// Stand-in for the game's server: the requests of a stage played in battle (not the game's server code).
// Stage.Begin spends the stage's leaves and rolls its drops; Stage.End pays the stage's gold and EXP (team and party),
// gives the drops and the stars (3 without deaths, 2 for one or two, else 1); Stage.Fail ends the run with nothing. Replies hold what
// StageInfoPanelUI.OnResponseNormalBegin, GameEndUI/NormalStageEndUI and GameOverUI read.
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

        static JsonObject End(Request r)
        {
            Account a = r.Account;
            StageRun run = TakeRun(r);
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
    }
}
