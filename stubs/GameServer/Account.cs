// Stand-in for the game's server: the in-memory accounts it keeps while it runs (not the game's server code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Torvaria.GameServer
{
    public class Guardian
    {
        public int No;
        public int Exp;
        public int Level = 1;
        public int Rare = 1;
        public int Grade = 1;
        public readonly Dictionary<string, int> Slots = new Dictionary<string, int>();   // p_equips: slot -> item_no
        public readonly Dictionary<string, int> Skills = new Dictionary<string, int>();  // skill_no -> level
        public readonly Dictionary<string, Gear> Gears = new Dictionary<string, Gear>();  // equips: slot A..J -> gear
        public readonly Dictionary<int, int> HeroItems = new Dictionary<int, int>();      // hero slot 7 (necklace) / 8 (ring) -> item_no worn
        public readonly Dictionary<string, int[]> SlotUpgrades = new Dictionary<string, int[]>();   // p_equips slot -> { grade, exp } of its item

        /// The skills of the first rarity: the ultimate and the first skill (Character table).
        public Guardian FirstSkills(Tables t)
        {
            foreach (string s in new[] { "ultimate_skill_id", "skill_id_1" }) Skills[Table.Str(t["Character"].Row(No), s)] = 1;
            return this;
        }

        /// The gear at a slot (A-F normal, G-H superior, I-J hero): level 1 up to 10, grade 0 (superior gear sealed) until raised.
        public Gear GearOf(string slot)
        {
            Gear g;
            if (!Gears.TryGetValue(slot, out g)) Gears[slot] = g = new Gear();
            return g;
        }
    }

    public class Gear
    {
        public int Level = 1;
        public int MaxLevel = 10;
        public int Grade;
        public List<int> Options = new List<int>();
        public List<int> FOptions;       // rerolled options waiting to be kept or taken

        public JsonObject Json()
        {
            var o = new JsonObject { ["level"] = Level, ["maxlevel"] = MaxLevel, ["grade"] = Grade, ["options"] = new JsonArray(Options.Select(x => (JsonNode)x).ToArray()) };
            if (FOptions != null) o["f_options"] = new JsonArray(FOptions.Select(x => (JsonNode)x).ToArray());
            return o;
        }
    }

    public class MailItem
    {
        public string Id;
        public string Sender = "GM";
        public string Title = "";
        public string Body = "";
        public int Time;
        public int Gold, Jewel, Ticket, LCoin, UCoin;
        public readonly Dictionary<int, int> Items = new Dictionary<int, int>();
        public int Gacha;               // gacha tickets (Box.TicketOne)
    }

    public class DailyState
    {
        public int Count;
        public bool Reward;
    }

    /// <summary>One player: login (id, password) and the game data of that player.</summary>
    public class Account
    {
        public int UserNo;
        public string Id;
        public string Password;         // null: guest without password
        public string Uuid = Guid.NewGuid().ToString("N");
        public string Nick;              // as the client sends it (URL-escaped); null until chosen
        public string Icon = "0";
        public int Gold = 10000;
        public int Jewel = 100;
        public int Ticket;               // leaf (stamina)
        public int TeamLevel = Setting.Int("TORVARIA_TEAM_LEVEL", 1);   // a new account's team level: 1 unless the setting gives one (to reach level-locked contents by hand)
        public int TeamExp;
        public int SkillPoint = 10;
        public int SkillPointBuys;       // skill points bought with crystals today
        public int GuildNo;
        public int GCoin, LCoin, UCoin;
        public int LeagueNo, LeagueUpNo;
        public int BanBegin, BanEnd;     // black user between these times
        public int DailyStart;           // start of the day of the daily achievements
        public int VipLevel, VipPoint;   // VIP level (Vip table) and the crystals bought toward it
        public readonly List<int> VipOnce = new List<int>(), VipWeek = new List<int>();   // VIP packages bought (by level): once ever, this week
        public int VipWeekEnd;
        public int AttendMonth, AttendDays, AttendNext;   // attendance: the month's start, days reached, next day's start
        public bool AttendOpen;                            // the day reached is not claimed yet
        public readonly Dictionary<string, ShopState> Shops = new Dictionary<string, ShopState>();   // rotating and point shops by reply key
        public int GoldBuys, TicketBuys, BuyEnd;   // gold (Midas) and leaves bought with crystals today, and the day's end
        public int EShopNo, EShopEnd; public readonly int[] EShopBought = new int[3];   // user.e_shop: the special goods deal (EventShop row), its end, each slot bought
        public int JewelUsed;                                                                // crystals spent (the crystal use event counts them)
        public readonly List<int> JewelUseTaken = new List<int>(), JewelBuyTaken = new List<int>();   // crystal use / buy event tiers taken
        public int StorePaid, JewelBought;   // crystals a store confirmed paid and not yet granted (only a test sets it); crystals bought
        public int GBoxCount, GBoxNext, GBoxEnd, JBoxNext, JBoxBonus;   // gacha: free gold draws left, next free gold draw, their day's end, next free crystal draw, crystal draws toward the bonus
        public readonly Dictionary<int, Guardian> Guardians = new Dictionary<int, Guardian>();
        public readonly Dictionary<int, int> Items = new Dictionary<int, int>();
        public readonly List<MailItem> Mails = new List<MailItem>();
        public readonly Dictionary<int, int> GachaTickets = new Dictionary<int, int>();    // user.gacha: gacha ticket id -> count (each a mail)
        public readonly Dictionary<int, int> Quests = new Dictionary<int, int>();          // normal achievement -> count
        public readonly Dictionary<int, DailyState> Dailys = new Dictionary<int, DailyState>();
        public readonly HashSet<int> QuestRewards = new HashSet<int>();                     // normal achievements rewarded
        public readonly List<MissionState> Missions = new List<MissionState>();              // the day's missions (tobol)
        public int MissionCount, MissionDay;                                                 // missions done that day
        public int EndlessCount, EndlessDay, EndlessFloor, EndlessMax, EndlessPlaying;      // endless dungeon: entries today, floors
        public readonly List<int> EndlessSteps = new List<int>();                            // floors cleared in this climb
        public readonly Dictionary<int, HuntState> Hunts = new Dictionary<int, HuntState>();   // expeditions away
        public readonly Dictionary<int, int> ContentCount = new Dictionary<int, int>(), ContentResets = new Dictionary<int, int>();   // bonus/training entries and resets today
        public int ContentDay;
        public int EventStart, ServerClaim, AccessClaim;                                     // server-open / connection events: first day, last claims
        public readonly List<int> ServerDays = new List<int>(), AccessDays = new List<int>();   // their days claimed
        public int LastClaim(bool server) { return server ? ServerClaim : AccessClaim; }
        public readonly Dictionary<string, int> ContentStages = new Dictionary<string, int>();  // bonus/training entries: uuid -> stage
        public readonly Dictionary<int, int> StageStars = new Dictionary<int, int>();      // stage -> stars
        public readonly Dictionary<int, int> PartyEnter = new Dictionary<int, int>();      // daily_ticket/daily_item/daily_gold entries
        public int TicketTime;                                                               // the ticket clock counts from here
        public readonly HashSet<string> UsedCoupons = new HashSet<string>();
        public readonly List<int> Friends = new List<int>();                                 // friends' user numbers
        public readonly Dictionary<string, int> Gifts = new Dictionary<string, int>();       // tickets from friends: gift id -> sender
        public readonly Dictionary<int, int> TicketSent = new Dictionary<int, int>();        // friend -> day a ticket went to them
        public int Kicks, KickDay;                                                           // friends removed on that day
        public readonly Dictionary<int, int> StageEntries = new Dictionary<int, int>();    // hard stage -> entries today
        public readonly Dictionary<int, int> StageResets = new Dictionary<int, int>();     // hard stage -> entry resets bought today
        public readonly Dictionary<string, BegunStage> BegunStages = new Dictionary<string, BegunStage>();  // uuid -> stage begun, not ended
        public List<int> LeagueTeam;     // league defence team (null: not registered)
        public int LeagueCount, LeagueNext, LeagueBest, LeagueResets;   // league fights today, next fight time, best rank, count resets today
        public int LeagueDay;            // the day (start time) those counts are of
        public Dictionary<string, List<int>> LeagueUpTeams;   // superior league defence teams A/B/C (null: not registered)
        public int LeagueUpCount, LeagueUpNext, LeagueUpBest, LeagueUpResets;
        public readonly Dictionary<string, StageRun> Runs = new Dictionary<string, StageRun>();   // stages begun: uuid -> run
        public int GuildLeave;                                                               // when the player last left a guild
        public int GuildActivity, GuildActivityEnd;                                          // guild activity points until the week's end
        public readonly List<int> GuildActivityRewards = new List<int>();                    // activity rewards taken this week
        public readonly Dictionary<int, int[]> GuildAttend = new Dictionary<int, int[]>();   // week start -> check-in time of each day (Mon..Sun)
        public readonly List<int> GuildMemberAttends = new List<int>();                      // when the members' check-in reward was taken
        public int GuildDungeonCount;                                                        // guild dungeon entries today
        public readonly List<int> WorldBossScores = new List<int>();                         // this week's world boss fights' points
        public int WorldBossCount, WorldBossDay;                                             // world boss fights on that day
        public int WorldBossWeek;                                                            // the week (start) WorldBossScores are of (0: this one)
        public readonly Dictionary<int, int> WorldBossPast = new Dictionary<int, int>();     // earlier weeks' world boss points: week start -> points
        public int WorldBossRewardDay;                                                       // the day the world boss's daily reward was last taken

        public bool IsBanned(int now) { return BanEnd > now && BanBegin <= now; }

        public JsonObject GuardianJson(Guardian g)
        {
            var p = new JsonObject();
            foreach (var s in g.Slots) p[s.Key] = new JsonObject { ["item_no"] = s.Value };
            var sk = new JsonObject();
            foreach (var s in g.Skills) sk[s.Key] = new JsonObject { ["skill_no"] = s.Key, ["level"] = s.Value };
            return new JsonObject
            {
                ["guardian_no"] = g.No, ["exp"] = g.Exp, ["level"] = g.Level, ["rare"] = g.Rare, ["grade"] = g.Grade,
                ["p_equips"] = p, ["equips"] = EquipsJson(g, "ABCDEFGHIJ"), ["skills"] = sk,
            };
        }

        /// equips: slot -> { level, maxlevel, grade, options, f_options } for the slots named
        public static JsonObject EquipsJson(Guardian g, string slots)
        {
            var o = new JsonObject();
            foreach (char c in slots) o[c.ToString()] = g.GearOf(c.ToString()).Json();
            return o;
        }

        public JsonObject GuardiansJson()
        {
            var o = new JsonObject();
            foreach (var g in Guardians.Values.OrderBy(x => x.No)) o[g.No.ToString()] = GuardianJson(g);
            return o;
        }

        /// items: "item_no" -> { item_no, count }
        public JsonObject ItemsJson()
        {
            var o = new JsonObject();
            foreach (var i in Items.OrderBy(x => x.Key)) o[i.Key.ToString()] = new JsonObject { ["item_no"] = i.Key, ["count"] = i.Value };
            return o;
        }

        /// mails: mail_id -> ServerDataScheme.Mail
        public JsonObject MailsJson()
        {
            var o = new JsonObject();
            foreach (var m in Mails)
            {
                var items = new JsonObject();
                foreach (var i in m.Items) items[i.Key.ToString()] = new JsonObject { ["item_no"] = i.Key, ["count"] = i.Value };
                o[m.Id] = new JsonObject
                {
                    ["mail_id"] = m.Id, ["sender_id"] = m.Sender, ["title"] = m.Title, ["body"] = m.Body, ["lastmodified"] = m.Time,
                    ["gold"] = m.Gold, ["jewel"] = m.Jewel, ["ticket"] = m.Ticket, ["l_coin"] = m.LCoin, ["u_coin"] = m.UCoin, ["items"] = items,
                };
            }
            return o;
        }

        /// quest: quest_no -> ServerDataScheme.Normal { quest_no, count }
        public JsonObject QuestJson()
        {
            var o = new JsonObject();
            foreach (var q in Quests.OrderBy(x => x.Key)) o[q.Key.ToString()] = new JsonObject { ["quest_no"] = q.Key.ToString(), ["count"] = q.Value };
            return o;
        }

        /// daily: ServerDataScheme.Dailys { s_time, e_time, dailys: [ { daily_no, count, reward } ] }
        public JsonObject DailyJson()
        {
            var list = new JsonArray();
            foreach (var d in Dailys.OrderBy(x => x.Key))
                list.Add(new JsonObject { ["daily_no"] = d.Key.ToString(), ["count"] = d.Value.Count, ["reward"] = d.Value.Reward });
            return new JsonObject { ["s_time"] = DailyStart, ["e_time"] = DailyStart + 86400, ["dailys"] = list };
        }

        /// chapter: chapter -> { stage: { stage_no: { complete } } } (a chapter is stage / 100)
        public JsonObject ChapterJson()
        {
            var o = new JsonObject();
            foreach (var group in StageStars.GroupBy(s => s.Key / 100).OrderBy(g => g.Key))
            {
                var stages = new JsonObject();
                foreach (var s in group.OrderBy(x => x.Key)) stages[s.Key.ToString()] = new JsonObject { ["complete"] = s.Value };
                o[group.Key.ToString()] = new JsonObject { ["stage"] = stages };
            }
            return o;
        }
    }

    /// <summary>All accounts, by login id and by user number.</summary>
    public class Accounts
    {
        readonly Dictionary<string, Account> byId = new Dictionary<string, Account>();
        readonly Dictionary<int, Account> byNo = new Dictionary<int, Account>();
        int nextNo = 1000001;
        /// Every account made is a friend of those made before it (to have friends by hand: TORVARIA_FRIENDS=1).
        public bool AllFriends = Setting.Get("TORVARIA_FRIENDS", "0") == "1";

        public Account Find(string id) { Account a; lock (this) return id != null && byId.TryGetValue(id, out a) ? a : null; }
        public Account Find(int userNo) { Account a; lock (this) return byNo.TryGetValue(userNo, out a) ? a : null; }
        public IEnumerable<Account> All { get { lock (this) return byNo.Values.ToList(); } }

        public Account Create(string id, string password, Tables tables, int now)
        {
            lock (this)
            {
                var a = new Account { UserNo = nextNo++, Id = id, Password = password, DailyStart = now - now % 86400 };
                // a new player has the heroes (character_type 0) and the leaves of team level 1
                foreach (var row in tables["Character"].Rows)
                    if (Table.Int(row, "character_type") == 0)
                        a.Guardians[Table.Int(row, "id")] = new Guardian { No = Table.Int(row, "id"), Grade = Math.Max(1, Table.Int(row, "grade")) };
                foreach (var g in a.Guardians.Values) g.FirstSkills(tables);
                a.Ticket = Table.Int(tables["TeamLevel"].Row(1), "max_ticket");
                foreach (var row in tables["Daily_Achievement"].Rows)
                    a.Dailys[Table.Int(row, "ID")] = new DailyState();
                foreach (var row in tables["Normal_Achievement"].Rows)
                    if (Table.Int(row, "REQUISITE_ACHIEVE") == 0 && Table.Int(row, "achievement_repeat") == 0) a.Quests[Table.Int(row, "ID")] = 0;
                if (AllFriends)
                    foreach (Account f in byNo.Values) { f.Friends.Add(a.UserNo); a.Friends.Add(f.UserNo); }
                byId[id] = a;
                byNo[a.UserNo] = a;
                return a;
            }
        }

        public bool NickTaken(string nick, Account except)
        {
            lock (this) return byNo.Values.Any(a => a != except && a.Nick == nick);
        }
    }
}
