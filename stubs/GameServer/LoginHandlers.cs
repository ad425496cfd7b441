// Stand-in for the game's server: the requests of the login flow (not the game's server code).
// Each reply holds what the client's response handler reads (LoginGuestUI, LoginSelectUI, ServerSelectUI, NickNameUI,
// LobbyClock, WorldBossUI); the other jobs' handlers are added with Server.On(path, handler).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace Torvaria.GameServer
{
    public static class LoginHandlers
    {
        public static void Register(Server s)
        {
            s.On("LoginGuest", r => Login(r, r.Str("id"), r.Str("password"), true));
            s.On("LoginGuestNoPass", r => Login(r, r.Str("id"), null, false));
            s.On("GuestLogin", r => Login(r, r.Str("id"), null, false));
            // sign-in services refuse (no Google account can be checked here)
            s.On("LoginGoogle", r => { throw new ResultException(Results.INVALID_USER_ID); });
            s.On("Server/Info", ServerInfo);
            s.On("Server/Select", ServerSelect);
            s.On("UserData/Join", Join);
            s.On("UserData/Nick", Nick);
            s.On("User", User);
            s.On("Event/Info", EventInfo);
            s.On("Achievement/DailyList", DailyList);
            s.On("Mail/Load", r => new JsonObject { ["mails"] = r.Account.MailsJson() });
        }

        /// Guest login: an unknown id makes a new account (with the password given); a known one must match its password.
        static JsonObject Login(Request r, string id, string password, bool checkPassword)
        {
            if (string.IsNullOrEmpty(id)) throw new ResultException(Results.INVALID_USER_ID);
            Account a = r.Server.Accounts.Find(id);
            if (a == null)
                a = r.Server.Accounts.Create(id, string.IsNullOrEmpty(password) ? null : password, r.Server.Tables, r.Now);
            else if (checkPassword && a.Password != null && a.Password != password)
                throw new ResultException(Results.INVALID_PASSWORD);
            if (a.IsBanned(r.Now)) throw Server.Banned(a);

            Session s = r.Server.NewSession(a);
            r.Session = s;
            r.SetCookie = "TSESSION=" + s.Token + "; Path=/";
            return new JsonObject { ["user_no"] = a.UserNo, ["token"] = s.Token };
        }

        /// The server groups, each "GID:n|name:..|status:ON|flow:..|isNew:0|chatting:HOST|sort:n" (ServerData reads it).
        static JsonObject ServerInfo(Request r)
        {
            var groups = new JsonArray();
            foreach (var row in r.Server.Tables["ServerNameStringTable"].Rows)
            {
                int gid = Table.Int(row, "key");
                if (gid <= 0) continue;
                groups.Add(string.Format("GID:{0}|name:{1}|status:ON|flow:{2}|isNew:0|chatting:127.0.0.1|sort:{0}",
                    gid, Table.Str(row, "text_en"), gid == 1 ? "HOT" : "NEW"));
            }
            return new JsonObject { ["ServerGroups"] = groups };
        }

        /// The game server of a group: this server (addr, port - channel, channel 1), and the player's uuid.
        static JsonObject ServerSelect(Request r)
        {
            int gid = r.Int("gid");
            if (r.Server.Tables["ServerNameStringTable"].Row(gid) == null) throw new ResultException(Results.NOT_FOUND_SERVER);
            Account a = r.Account;
            r.Session.Gid = gid;
            const int channel = 1;
            return new JsonObject
            {
                [gid.ToString()] = new JsonObject { ["addr"] = "127.0.0.1", ["port"] = (r.Server.Port - channel).ToString(), ["channel"] = channel.ToString() },
                ["user"] = new JsonObject { ["uuid"] = a.Uuid },
            };
        }

        /// Joining the game server: "first" is true until the player has a nick name.
        static JsonObject Join(Request r)
        {
            // the client drops the login cookie before joining (Response.SetCookie) and joins with its id: the game
            // server takes an account that has signed in (a session made by a login) and gives the join its own session
            if (r.Session == null || r.Session.Account == null)
            {
                Account byId = r.Server.Accounts.Find(r.Str("id"));
                if (byId == null || !r.Server.HasSession(byId)) throw new ResultException(Results.NOT_FOUND_USER);
                r.Session = r.Server.NewSession(byId);
            }
            Account a = r.Account;
            r.SetCookie = "TSESSION=" + r.Session.Token + "; Path=/";
            return new JsonObject { ["first"] = a.Nick == null };
        }

        static JsonObject Nick(Request r)
        {
            Account a = r.Account;
            string nick = r.Str("nick");
            if (nick.Length == 0) throw new ResultException(Results.INVALID_USER_ID);
            if (r.Server.Accounts.NickTaken(nick, a)) throw new ResultException(Results.NICK_EXIST);
            a.Nick = nick;
            return new JsonObject { ["user"] = new JsonObject { ["nick"] = nick } };
        }

        static JsonObject EnterTime(Account a, int kind) { return ShopHandlers.EnterTime(a, kind); }

        /// Everything the client loads when it enters the game (ServerSelectUI.OnResponseUserInfo and the GamerData setters).
        public static JsonObject User(Request r)
        {
            Account a = r.Account;
            ResetDay(a, r.Now);
            ShopHandlers.FreeDay(r, a);
            LeagueHandlers.NewDay(a, r.Now);
            var user = new JsonObject
            {
                ["user_no"] = a.UserNo, ["user_id"] = a.Id, ["uuid"] = a.Uuid, ["nick"] = a.Nick ?? "", ["icon"] = a.Icon,
                ["gold"] = a.Gold, ["jewel"] = EventHandlers.JewelJson(a), ["ticket"] = LobbyHandlers.Ticket(a, r.Server.Tables, r.Now), ["level"] = a.TeamLevel, ["exp"] = a.TeamExp,
                ["guild_no"] = a.GuildNo, ["g_coin"] = a.GCoin,
                ["guild_leave"] = a.GuildLeave,
                ["league_no"] = a.LeagueNo, ["l_coin"] = a.LCoin, ["leagueup_no"] = a.LeagueUpNo, ["u_coin"] = a.UCoin,
                ["daily_ticket"] = EnterTime(a, 0), ["daily_item"] = EnterTime(a, 1), ["daily_gold"] = EnterTime(a, 2),
                ["jewel_use_reward"] = EventHandlers.Taken(a.JewelUseTaken, EventHandlers.UseEventNo), ["jewel_buy_reward"] = EventHandlers.Taken(a.JewelBuyTaken, EventHandlers.BuyEventNo),
                ["event_n_server"] = ContentHandlers.AttendJson(r, a, true), ["event_n_serial"] = ContentHandlers.AttendJson(r, a, false),
                ["hunt"] = ContentHandlers.HuntJson(a), ["quest"] = a.QuestJson(), ["daily"] = a.DailyJson(), ["chapter"] = a.ChapterJson(),
                ["gbox"] = new JsonObject { ["count"] = 0, ["n_time"] = r.Now, ["e_time"] = r.Now },
                ["jbox"] = new JsonObject { ["count"] = 0, ["e_time"] = r.Now },
                ["spoint"] = new JsonObject { ["count"] = a.SkillPoint, ["u_time"] = r.Now },
                ["league"] = new JsonObject { ["count"] = a.LeagueCount, ["n_time"] = a.LeagueNext, ["e_time"] = a.DailyStart + 86400, ["t_rank"] = a.LeagueBest },
                ["leagueup"] = new JsonObject { ["count"] = a.LeagueUpCount, ["n_time"] = a.LeagueUpNext, ["e_time"] = a.DailyStart + 86400, ["t_rank"] = a.LeagueUpBest },
                ["free_shop"] = new JsonObject { ["g_count"] = a.GBoxCount, ["g_time"] = a.GBoxNext, ["c_count"] = a.JBoxNext <= r.Now ? 1 : 0, ["c_time"] = a.JBoxNext, ["e_time"] = r.Now - r.Now % 3600 + 3600 },
                ["chat"] = new JsonObject { ["count"] = 0, ["e_time"] = a.DailyStart + 86400 },
                ["contents"] = new JsonObject(), ["stage_count"] = StageHandlers.StageCountJson(a), ["gacha"] = ShopHandlers.GachaJson(a),
                ["package"] = new JsonObject(), ["refresh"] = new JsonObject { ["league"] = a.LeagueResets, ["leagueup"] = a.LeagueUpResets },   // count resets today
                ["vip"] = ShopHandlers.VipJson(a, r.Now),
                ["attend"] = ShopHandlers.AttendJson(r, a),
                ["e_shop"] = EventHandlers.EShop(r, a),
            };
            return new JsonObject
            {
                ["user"] = user, ["guardians"] = a.GuardiansJson(), ["items"] = a.ItemsJson(), ["mails"] = a.MailsJson(),
                ["friends"] = LobbyHandlers.FriendsJson(a, r.Server, r.Now),
                ["guilds"] = GuildHandlers.LoginJson(r.Server, a, r.Now),
            };
        }

        /// Hot-time and timed events now running: none are scheduled on this server.
        static JsonObject EventInfo(Request r)
        {
            r.Account.GetType();
            return EventHandlers.Events(r, ContentHandlers.AttendEvents(r, new JsonObject { ["events"] = new JsonObject() }));
        }

        static JsonObject DailyList(Request r)
        {
            Account a = r.Account;
            ResetDay(a, r.Now);
            return new JsonObject { ["user"] = new JsonObject { ["daily"] = a.DailyJson(), ["quest"] = a.QuestJson(), ["level"] = a.TeamLevel } };
        }

        /// A new day: the daily achievements start again.
        public static void ResetDay(Account a, int now)
        {
            if (now < a.DailyStart + 86400) return;
            a.DailyStart = now - now % 86400;
            foreach (var d in a.Dailys.Values) { d.Count = 0; d.Reward = false; }
            a.PartyEnter.Clear();
            a.StageEntries.Clear();
            a.StageResets.Clear();
        }
    }
}
