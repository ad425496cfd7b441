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
            s.On("Mission/Info", r => new JsonObject { ["user"] = new JsonObject { ["tobol"] = Tobol(r) } });
            s.On("Mission/Clear", MissionClear);
            s.On("Mission/New", MissionNew);
            s.On("Endless/Info", r => new JsonObject { ["endless"] = Endless(r) });
            s.On("Endless/Open", EndlessOpen);
            s.On("Endless/Clean", EndlessClean);
            s.On("Endless/Begin", EndlessBegin);
            s.On("Endless/End", EndlessEnd);
            s.On("Hunt/Begin", HuntBegin);
            s.On("Hunt/End", HuntEnd);
            s.On("Daily/BounsStageBegin", r => ContentBegin(r, true));
            s.On("Daily/TrainingStageBegin", r => ContentBegin(r, false));
            s.On("Daily/BounsStageReset", ContentReset);
            s.On("Event/Server", r => AttendClaim(r, true));
            s.On("Event/Access", r => AttendClaim(r, false));
        }

        // ---- the server-open and connection events: a reward a day (ServerOpenEvent / AccessEvent rows, ID = day) from
        // the player's first day on this server, one claim a day ----

        const int ServerEventNo = 1, AccessEventNo = 2;

        static Table AttendTable(Request r, bool server) { return r.Server.Tables[server ? "ServerOpenEvent" : "AccessEvent"]; }

        static int EventStart(Account a) { if (a.EventStart == 0) a.EventStart = a.DailyStart; return a.EventStart; }

        /// Event.Info's "GID:group|server_open_reward" and "...|serial_open_reward": each day's reward (sub_N) and the window.
        public static JsonObject AttendEvents(Request r, JsonObject reply)
        {
            foreach (bool server in new[] { true, false })
            {
                var t = AttendTable(r, server);
                var ev = new JsonObject { ["event_no"] = server ? ServerEventNo : AccessEventNo, ["begin_time"] = EventStart(r.Account), ["end_time"] = EventStart(r.Account) + t.Rows.Count * 86400 };
                int n = 0;
                foreach (var row in t.Rows)
                {
                    var items = new JsonObject();
                    if (Table.Int(row, "item") > 0) items["1"] = new JsonObject { ["item_no"] = Table.Int(row, "item"), ["item_count"] = Table.Int(row, "item_count") };
                    var sub = new JsonObject { ["no"] = Table.Int(row, "ID"), ["reward"] = new JsonObject { ["gold"] = Table.Int(row, "gold"), ["jewel"] = Table.Int(row, "cash"), ["ticket"] = 0, ["items"] = items } };
                    ev["sub_" + ++n] = sub.ToJsonString();
                }
                ev["sub_count"] = n;
                reply["GID:" + Math.Max(1, r.Session.Gid) + "|" + (server ? "server_open_reward" : "serial_open_reward")] = ev;
            }
            return reply;
        }

        /// The player's progress: the days claimed, and when the next day's reward can be claimed.
        public static JsonObject AttendJson(Request r, Account a, bool server)
        {
            var days = server ? a.ServerDays : a.AccessDays;
            int next = days.Count == 0 ? EventStart(a) : a.DailyStart + (a.LastClaim(server) >= a.DailyStart ? 86400 : 0);
            return new JsonObject
            {
                ["event_id"] = server ? ServerEventNo : AccessEventNo, ["version"] = 1, ["s_time"] = EventStart(a),
                ["e_time"] = EventStart(a) + AttendTable(r, server).Rows.Count * 86400, ["n_time"] = next,
                ["days"] = new JsonArray(days.Select(x => (JsonNode)x).ToArray()),
            };
        }

        /// The next day's reward, once a day while the event runs; claimed again the same day: already rewarded.
        static JsonObject AttendClaim(Request r, bool server)
        {
            Account a = r.Account;
            LoginHandlers.ResetDay(a, r.Now);
            var days = server ? a.ServerDays : a.AccessDays;
            if (r.Int("event_id") != (server ? ServerEventNo : AccessEventNo)) throw new ResultException("ERR_FAILED_EVENT_NOT_OPEN");
            if (days.Count > 0 && a.LastClaim(server) >= a.DailyStart) throw new ResultException("ERR_FAILED_ALREADY_REWARD");
            var row = AttendTable(r, server).Row(days.Count + 1);
            if (row == null || r.Now >= EventStart(a) + AttendTable(r, server).Rows.Count * 86400) throw new ResultException("ERR_FAILED_EVENT_ALREADY_CLOSE");
            days.Add(days.Count + 1);
            if (server) a.ServerClaim = r.Now; else a.AccessClaim = r.Now;
            a.Gold += Table.Int(row, "gold");
            a.Jewel += Table.Int(row, "cash");
            var items = new JsonObject();
            GiveItem(a, Table.Int(row, "item"), Table.Int(row, "item_count"), items);
            JsonObject user = Wallet(r);
            user[server ? "event_n_server" : "event_n_serial"] = AttendJson(r, a, server);
            return new JsonObject { ["user"] = user, ["items"] = items };
        }

        // ---- bonus stages (ContentsInfo 6-8) in their time windows, weekday training stages (9-15) on their day ----

        /// The bonus windows as the lobby clock shows them: 9:00-11:30 the first, 12:00-17:30 the second, 18:00-8:30 the third.
        public static int BonusWindow(int now)
        {
            var t = DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime;
            int m = t.Hour * 60 + t.Minute;
            if (m >= 540 && m <= 690) return 1;
            if (m >= 720 && m <= 1050) return 2;
            if (m >= 1080 || m <= 510) return 3;
            return 0;
        }

        static JsonObject ContentsJson(Account a)
        {
            var o = new JsonObject();
            foreach (var c in a.ContentCount) o[c.Key.ToString()] = new JsonObject { ["count"] = c.Value, ["e_time"] = a.DailyStart + 86400, ["v_count"] = a.ContentResets.TryGetValue(c.Key, out int v) ? v : 0 };
            return o;
        }

        /// An entry: the content's window (bonus) or weekday (training, open_date from Sunday), its team level, its entries
        /// a day (enter_limit, given back by resets); the stage's drops (StageStatus drop_item_id/count) kept with the entry's uuid.
        static JsonObject ContentBegin(Request r, bool bonus)
        {
            Account a = r.Account;
            LoginHandlers.ResetDay(a, r.Now);
            if (a.ContentDay != a.DailyStart) { a.ContentDay = a.DailyStart; a.ContentCount.Clear(); a.ContentResets.Clear(); }
            int party = r.Int("party_id"), slot = r.Int("slot");
            var row = r.Server.Tables["ContentsInfo"].Row(party);
            if (row == null || (bonus ? party < 6 || party > 8 : party < 9 || party > 15)) throw new ResultException(Results.FAILED);
            var day = DateTimeOffset.FromUnixTimeSeconds(r.Now).UtcDateTime.DayOfWeek;
            string days = Table.Str(row, "open_date");
            if (bonus ? BonusWindow(r.Now) != party - 5 : days.Length < 7 || days[(int)day] != '1') throw new ResultException("ERR_FAILED_ALREADY_TIMEOUT");
            if (a.TeamLevel < Table.Int(row, "open_level_" + Math.Max(1, slot))) throw new ResultException(Results.FAILED);
            a.ContentCount.TryGetValue(party, out int count);
            if (count >= Table.Int(row, "enter_limit")) throw new ResultException(Results.FAILED);
            a.ContentCount[party] = count + 1;
            int stage = Table.Int(row, "stage_id_" + Math.Max(1, slot));
            var drops = new JsonArray();
            var srow = r.Server.Tables["StageStatus"].Row(stage);
            for (int i = 1; i <= 10; i++)
                for (int n = 0; n < Table.Int(srow, "drop_item_count_" + i) && Table.Int(srow, "drop_item_id_" + i) > 0; n++) drops.Add(Table.Int(srow, "drop_item_id_" + i));
            string uuid = Guid.NewGuid().ToString("N");
            a.ContentStages[uuid] = stage;
            JsonObject user = Wallet(r);
            user["contents"] = ContentsJson(a);
            user["stage"] = new JsonObject { [Math.Max(1, slot).ToString()] = new JsonObject { ["stage_no"] = stage, ["items"] = drops, ["uuid"] = uuid } };
            return new JsonObject { ["user"] = user };
        }

        /// Entries given back for crystals: the Nth reset of the day at RefillCost BonuceStageReset's cost_N, up to the VIP
        /// rank's bonus_contents_reset (a player here is VIP rank 0).
        static JsonObject ContentReset(Request r)
        {
            Account a = r.Account;
            int party = r.Int("party_id");
            a.ContentResets.TryGetValue(party, out int resets);
            if (resets >= Table.Int(r.Server.Tables["Vip"].Row(a.VipLevel), "bonus_contents_reset")) throw new ResultException(Results.FAILED);
            var cost = r.Server.Tables["RefillCost"].Row(14);   // RefillCostTable.typeId.BonuceStageReset
            int cash = Table.Int(cost, "cost_" + (resets + 1));
            if (cost == null || a.Jewel < cash) throw new ResultException(Results.FAILED);
            a.Jewel -= cash;
            a.ContentResets[party] = resets + 1;
            a.ContentCount[party] = 0;
            JsonObject user = Wallet(r);
            user["contents"] = ContentsJson(a);
            return new JsonObject { ["user"] = user };
        }

        // ---- expeditions (user.hunt): TreasureHunt rows; four at once, the third and fourth for 50 and 100 crystals ----

        public static JsonObject HuntJson(Account a)
        {
            var o = new JsonObject();
            foreach (HuntState h in a.Hunts.Values)
                o[h.No.ToString()] = new JsonObject { ["hunt_no"] = h.No.ToString(), ["time_no"] = h.Hours, ["e_time"] = h.End, ["guardians"] = new JsonArray(h.Guardians.Select(x => (JsonNode)x).ToArray()) };
            return o;
        }

        /// Guardians the player owns (not heroes, not already away) for 1, 4 or 10 hours.
        static JsonObject HuntBegin(Request r)
        {
            Account a = r.Account;
            int no = r.Int("hunt_no"), hours = r.Int("time");
            var guardians = r.Json<List<int>>("guardians") ?? new List<int>();
            var heroes = r.Server.Tables["Character"].Rows.Where(x => Table.Int(x, "character_type") == 0).Select(x => Table.Int(x, "id"));
            if (r.Server.Tables["TreasureHunt"].Row(no) == null || a.Hunts.ContainsKey(no) || a.Hunts.Count >= 4 || !new[] { 1, 4, 10 }.Contains(hours)
                || guardians.Count == 0 || guardians.Any(g => !a.Guardians.ContainsKey(g) || heroes.Contains(g) || a.Hunts.Values.Any(h => h.Guardians.Contains(g))))
                throw new ResultException(Results.FAILED);
            int cash = a.Hunts.Count >= 2 ? 50 * (a.Hunts.Count - 2 + 1) : 0;     // ExpeditionTableKey.cash_count = 2
            if (a.Jewel < cash) throw new ResultException(Results.FAILED);
            a.Jewel -= cash;
            a.Hunts[no] = new HuntState { No = no, Hours = hours, End = r.Now + hours * 3600, Guardians = guardians };
            JsonObject user = Wallet(r);
            user["hunt"] = HuntJson(a);
            return new JsonObject { ["user"] = user };
        }

        /// The expedition's return, once its time is over: found with a chance of a third per guardian sent; then the row's
        /// gold and drops times 1, 3 or 7 (the 1, 4 or 10 hours).
        static JsonObject HuntEnd(Request r)
        {
            Account a = r.Account;
            HuntState h;
            if (!a.Hunts.TryGetValue(r.Int("hunt_no"), out h) || h.End > r.Now) throw new ResultException(Results.FAILED);
            a.Hunts.Remove(h.No);
            var row = r.Server.Tables["TreasureHunt"].Row(h.No);
            bool find = Random.Shared.NextDouble() < h.Guardians.Count / 3.0;
            int times = h.Hours == 10 ? 7 : h.Hours == 4 ? 3 : 1;
            var items = new JsonObject();
            if (find)
            {
                a.Gold += Table.Int(row, "gold") * times;
                for (int i = 1; i <= 2; i++) GiveItem(a, Table.Int(row, "drop_" + i + "_id"), Table.Int(row, "drop_" + i + "_num") * times, items);
            }
            JsonObject user = Wallet(r);
            user["hunt"] = HuntJson(a);
            return new JsonObject { ["user"] = user, ["find"] = find, ["items"] = items };
        }

        // ---- the endless dungeon (dimension tower): floors of the UnlimitedDungeon table, ContentsInfo 16's entries a day ----

        static JsonObject Endless(Request r)
        {
            Account a = r.Account;
            LoginHandlers.ResetDay(a, r.Now);
            if (a.EndlessDay != a.DailyStart) { a.EndlessDay = a.DailyStart; a.EndlessCount = 0; }
            return new JsonObject
            {
                ["count"] = a.EndlessCount, ["step_no"] = a.EndlessFloor, ["step_max"] = a.EndlessMax,
                ["steps"] = new JsonArray(a.EndlessSteps.Select(x => (JsonNode)x).ToArray()), ["e_time"] = a.DailyStart + 86400,
            };
        }

        /// An entry of the day (ContentsInfo 16 enter_limit): the climb starts again from the ground.
        static JsonObject EndlessOpen(Request r)
        {
            Account a = r.Account;
            Endless(r);
            if (a.EndlessCount >= Table.Int(r.Server.Tables["ContentsInfo"].Row(16), "enter_limit")) throw new ResultException(Results.FAILED);
            a.EndlessCount++;
            a.EndlessFloor = 0;
            a.EndlessSteps.Clear();
            return new JsonObject { ["endless"] = Endless(r) };
        }

        /// A floor pass: 50 or 90 percent of the best floor (CostTotal clean_up_50_per / clean_up_90_per: its value and
        /// crystals), the floors passed counted cleared with the rewards of each fifth one.
        static JsonObject EndlessClean(Request r)
        {
            Account a = r.Account;
            var cost = r.Server.Tables["CostTotal"].Rows.FirstOrDefault(x => Table.Str(x, "name") == "clean_up_" + r.Int("percent") + "_per");
            if (cost == null || a.EndlessFloor > 0) throw new ResultException(Results.FAILED);
            if (a.Jewel < Table.Int(cost, "cash")) throw new ResultException(Results.FAILED);
            a.Jewel -= Table.Int(cost, "cash");
            var items = new JsonObject();
            int to = a.EndlessMax * Table.Int(cost, "value") / 100;
            for (int f = 1; f <= to; f++) ClearFloor(r, f, items);
            JsonObject user = Wallet(r);
            return new JsonObject { ["endless"] = Endless(r), ["items"] = items, ["user"] = user };
        }

        /// The next floor only, and only one the table has.
        static JsonObject EndlessBegin(Request r)
        {
            Account a = r.Account;
            int floor = r.Int("floor");
            if (floor != a.EndlessFloor + 1 || r.Server.Tables["UnlimitedDungeon"].Row(floor) == null) throw new ResultException(Results.FAILED);
            a.EndlessPlaying = floor;
            return new JsonObject { ["endless"] = Endless(r) };
        }

        static JsonObject EndlessEnd(Request r)
        {
            Account a = r.Account;
            int floor = r.Int("floor");
            if (floor != a.EndlessPlaying) throw new ResultException(Results.FAILED);
            a.EndlessPlaying = 0;
            var items = new JsonObject();
            ClearFloor(r, floor, items);
            JsonObject user = Wallet(r);
            user["quest"] = a.QuestJson();
            return new JsonObject { ["endless"] = Endless(r), ["items"] = items, ["user"] = user };
        }

        /// A floor cleared: the record moves on; every fifth floor gives its gold and drop items (UnlimitedDungeon table).
        static void ClearFloor(Request r, int floor, JsonObject items)
        {
            Account a = r.Account;
            a.EndlessFloor = floor;
            a.EndlessMax = Math.Max(a.EndlessMax, floor);
            if (!a.EndlessSteps.Contains(floor)) a.EndlessSteps.Add(floor);
            if (floor % 5 != 0) return;
            var row = r.Server.Tables["UnlimitedDungeon"].Row(floor);
            a.Gold += Table.Int(row, "gold");
            for (int i = 1; i <= 3; i++) GiveItem(a, Table.Int(row, "drop_item_id_" + i), Table.Int(row, "drop_item_count_" + i), items);
        }

        // ---- missions (user.tobol): three missions of the RandomTask table, a day's count of the VIP's task_max ----

        /// The day's missions, drawn when the player has none: each a RandomTask row, one of its stages, all its rewards.
        static JsonObject Tobol(Request r)
        {
            Account a = r.Account;
            LoginHandlers.ResetDay(a, r.Now);
            if (a.MissionDay != a.DailyStart) { a.MissionDay = a.DailyStart; a.MissionCount = 0; a.Missions.Clear(); }
            if (a.Missions.Count == 0) DrawMissions(r);
            var slots = new JsonObject();
            for (int i = 0; i < a.Missions.Count; i++)
            {
                MissionState m = a.Missions[i];
                slots[(i + 1).ToString()] = new JsonObject { ["no"] = m.No, ["stage_no"] = m.Stage, ["clear"] = m.Clear ? 1 : 0, ["reward"] = new JsonArray(m.Reward.Select(x => (JsonNode)x).ToArray()) };
            }
            return new JsonObject { ["count"] = a.MissionCount, ["slots"] = slots };
        }

        static void DrawMissions(Request r)
        {
            var rows = r.Server.Tables["RandomTask"].Rows.OrderBy(x => Random.Shared.Next()).Take(3);
            r.Account.Missions.Clear();
            foreach (var row in rows)
            {
                var stages = Enumerable.Range(1, 4).Select(i => Table.Int(row, "contents_" + i)).Where(x => x > 0).ToList();
                // rewards: item_0N (N) and item_1N (10 + N) that the row gives
                var reward = Enumerable.Range(0, 10).Where(i => Table.Int(row, "item_0" + i) > 0)
                    .Concat(Enumerable.Range(0, 10).Where(i => Table.Int(row, "item_1" + i) > 0).Select(i => 10 + i)).ToList();
                r.Account.Missions.Add(new MissionState { No = Table.Int(row, "id"), Stage = stages[Random.Shared.Next(stages.Count)], Reward = reward });
            }
        }

        /// Today's mission limit: task_max of the player's VIP rank.
        static int MissionMax(Request r) { return Table.Int(r.Server.Tables["Vip"].Row(r.Account.VipLevel), "task_max"); }

        /// A sweep: type 2 pays the row's clean_cash crystals, type 1 its item_value sweep tickets (clean_Item); type 0 is the
        /// mission's stage won in battle (GameEndUI); then the gold and reward items of the mission, which counts as done.
        static JsonObject MissionClear(Request r)
        {
            Account a = r.Account;
            Tobol(r);
            MissionState m = a.Missions.FirstOrDefault(x => x.No == r.Int("mission_no") && !x.Clear);
            if (m == null || a.MissionCount >= MissionMax(r)) throw new ResultException(Results.FAILED);
            var row = r.Server.Tables["RandomTask"].Row(m.No);
            var items = new JsonObject();
            if (r.Int("type") == 2)
            {
                if (a.Jewel < Table.Int(row, "clean_cash")) throw new ResultException(Results.FAILED);
                a.Jewel -= Table.Int(row, "clean_cash");
            }
            else if (r.Int("type") == 1)
            {
                int ticket = Table.Int(row, "clean_Item"), need = Table.Int(row, "item_value"), have;
                a.Items.TryGetValue(ticket, out have);
                if (have < need) throw new ResultException(Results.FAILED);
                a.Items[ticket] = have - need;
                items[ticket.ToString()] = new JsonObject { ["item_no"] = ticket, ["count"] = have - need };
            }
            m.Clear = true;
            a.MissionCount++;
            a.Gold += Table.Int(row, "gold");
            foreach (int k in m.Reward)
                GiveItem(a, Table.Int(row, (k < 10 ? "item_0" : "item_1") + k % 10), Table.Int(row, (k < 10 ? "item_count_0" : "item_count_1") + k % 10), items);
            JsonObject user = Wallet(r);
            user["tobol"] = Tobol(r);
            return new JsonObject { ["user"] = user, ["items"] = items };
        }

        /// New missions for the task_reget price in crystals.
        static JsonObject MissionNew(Request r)
        {
            Account a = r.Account;
            Tobol(r);
            int cash = Table.Int(r.Server.Tables["CostTotal"].Row(39), "cash");   // CostTable.ID.task_reget
            if (a.Jewel < cash) throw new ResultException(Results.FAILED);
            a.Jewel -= cash;
            DrawMissions(r);
            JsonObject user = Wallet(r);
            user["tobol"] = Tobol(r);
            return new JsonObject { ["user"] = user };
        }

        /// The normal achievements the player has open (a new account opens those that need none; a reward opens the next).
        /// Counts the account itself holds are read from it: team level (type 18), guardians owned (type 8, heroes not
        /// counted) and the stage its option names cleared (types 1 and 15, normal and hard: 1 once cleared).
        static JsonObject NormalQuests(Request r)
        {
            Account a = r.Account;
            foreach (int id in a.Quests.Keys.ToList())
            {
                var row = r.Server.Tables["Normal_Achievement"].Row(id);
                int type = Table.Int(row, "achievement_type");
                if (type == 18) a.Quests[id] = a.TeamLevel;
                if (type == 8) a.Quests[id] = a.Guardians.Keys.Count(no => Table.Int(r.Server.Tables["Character"].Row(no), "character_type") != 0);
                if (type == 1 || type == 15) a.Quests[id] = a.StageStars.ContainsKey(Table.Int(row, "achievement_option")) ? 1 : 0;
            }
            return a.QuestJson();
        }

        /// The actions achievements count (AchievementTable.AchievementType), by the request that does them: stage clears (1;
        /// a hard stage's 15), skill levels raised (9), league fights (11), tickets sent to friends (13), draws (16), gold bought (17).
        static readonly Dictionary<string, int> Actions = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            ["/Stage/End"] = 1, ["/Stage/SpecialStep"] = 1, ["/Stage/CleanUp"] = 1, ["/Servant/SPoint"] = 9,
            ["/League/Fight"] = 11, ["/LeagueUp/Fight"] = 11, ["/Friend/SendTicket"] = 13, ["/Box/GoldOne"] = 16, ["/Box/GoldTen"] = 16,
            ["/Box/JewelOne"] = 16, ["/Box/JewelTen"] = 16, ["/Box/TicketOne"] = 16, ["/Charge/AddGold"] = 17,
        };

        /// A request answered with success: the action it did counts toward today's daily achievements of its type and the open
        /// normal ones counted by action (a sweep its runs, skill points their levels); a stage cleared is the one the request
        /// names or the reply's user.stage. The reply's user.quest and user.daily carry the new counts.
        public static void CountAction(Request r, JsonObject reply)
        {
            int type, n = 1;
            Account a = r.Session?.Account;
            if (a == null || !Actions.TryGetValue(r.Path, out type)) return;
            JsonObject user = reply["user"] as JsonObject;
            if (type == 1)
            {
                int stage = r.Has("stage_no") ? r.Int("stage_no") : int.Parse(((JsonObject)user["stage"]).First().Key);
                if (stage >= StageHandlers.HardModeIndex) type = 15;
                n = Math.Max(1, r.Int("count"));
            }
            if (type == 9) n = JsonNode.Parse(r.Str("skills")).AsArray().Sum(p => (int)p["point"]);
            LoginHandlers.ResetDay(a, r.Now);
            foreach (var d in a.Dailys)
                if (Table.Int(r.Server.Tables["Daily_Achievement"].Row(d.Key), "achievement_type") == type) d.Value.Count += n;
            foreach (int id in a.Quests.Keys.ToList())
                if (type != 1 && type != 15 && Table.Int(r.Server.Tables["Normal_Achievement"].Row(id), "achievement_type") == type) a.Quests[id] += n;
            if (user == null) return;
            if (user.ContainsKey("quest")) user["quest"] = NormalQuests(r);
            if (user.ContainsKey("daily")) user["daily"] = a.DailyJson();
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

    /// One of the day's missions (RandomTask row, stage, reward indexes as MissionUI.MissionData.SetReward reads them).
    public class MissionState
    {
        public int No, Stage;
        public bool Clear;
        public List<int> Reward = new List<int>();
    }

    /// An expedition on its way: TreasureHunt row, hours (1, 4, 10), when it is back, the guardians sent.
    public class HuntState
    {
        public int No, Hours, End;
        public List<int> Guardians = new List<int>();
    }
}
