// Stand-in for the game's server: the Lobby's requests - profile icon, coupons, friends' energy tickets - and the ticket
// (energy) clock (not the game's server code). Each reply holds what the client's response code reads (PlayerInfoUI,
// PlayerUI, FriendInfoSlot).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Torvaria.GameServer
{
    public static class LobbyHandlers
    {
        /// The coupons this server hands out: code -> (gold, crystals, tickets, last valid day as unix time; 0 = no end).
        public static readonly Dictionary<string, (int gold, int jewel, int ticket, int end)> Coupons = new Dictionary<string, (int, int, int, int)>
        {
            ["TORVARIA2026"] = (5000, 0, 0, 0),
            ["WELCOMEGIFT"] = (0, 50, 0, 0),
            ["SPRING2020"] = (1000, 0, 0, 1593561600),
            ["A7K2M9Q4X8B3N6P1"] = (0, 30, 10, 0),
        };

        public static void Register(Server s)
        {
            s.On("Icon/Change", IconChange);
            s.On("Event/CouponWord", r => Coupon(r, false));
            s.On("Event/Coupon", r => Coupon(r, true));
            s.On("Friend/SendTicket", SendTicket);
            s.On("Friend/ReceiveTicket", ReceiveTicket);
            s.On("Friend/Kickout", Kickout);
        }

        /// The ticket count and the time its regeneration counts from: a ticket comes back each Cost "ticket" time,
        /// up to the team level's max_ticket.
        public static JsonObject Ticket(Account a, Tables t, int now)
        {
            int max = Table.Int(t["TeamLevel"].Row(a.TeamLevel), "max_ticket");
            int cycle = Math.Max(1, Table.Int(t["CostTotal"].Row(1), "time"));
            if (a.Ticket >= max || a.TicketTime == 0) a.TicketTime = now;
            else
            {
                int gained = (now - a.TicketTime) / cycle;
                a.Ticket = Math.Min(max, a.Ticket + gained);
                a.TicketTime = a.Ticket >= max ? now : a.TicketTime + gained * cycle;
            }
            return new JsonObject { ["count"] = a.Ticket, ["u_time"] = a.TicketTime };
        }

        /// The profile icon: the default one ("Anaki") or the icon of a guardian the player has.
        static JsonObject IconChange(Request r)
        {
            Account a = r.Account;
            string icon = r.Str("icon");
            bool owned = icon == "Anaki" || a.Guardians.Keys.Any(no => Table.Str(r.Server.Tables["Character"].Row(no), "character_icon") == icon);
            if (!owned) throw new ResultException(Results.FAILED);
            a.Icon = icon;
            return new JsonObject { ["user"] = new JsonObject { ["icon"] = icon } };
        }

        /// A coupon: word coupons (up to 15 letters) by CouponWord, serials by Coupon; once per account, until its end;
        /// the reward comes as a mail.
        static JsonObject Coupon(Request r, bool serial)
        {
            Account a = r.Account;
            string code = r.Str("coupon").Trim().ToUpperInvariant();
            (int gold, int jewel, int ticket, int end) c;
            if (!Coupons.TryGetValue(code, out c) || (code.Length > 15) != serial) throw new ResultException("ERR_FAILED_NOT_FOUND_COUPON");
            if (c.end > 0 && r.Now > c.end) throw new ResultException("ERR_FAILED_COUPON_TIME_OUT");
            if (a.UsedCoupons.Contains(code)) throw new ResultException("ERR_FAILED_COUPON_ALREADY_REWARD");
            a.UsedCoupons.Add(code);
            a.Mails.Add(new MailItem
            {
                Id = "coupon" + a.UserNo + "_" + a.UsedCoupons.Count, Title = "Coupon " + code, Body = "The reward of your coupon.",
                Time = r.Now, Gold = c.gold, Jewel = c.jewel, Ticket = c.ticket,
            });
            return new JsonObject { ["mails"] = a.MailsJson() };
        }

        static Account Friend(Request r, Account a)
        {
            int no = r.Int("friend_no");
            Account f = a.Friends.Contains(no) ? r.Server.Accounts.Find(no) : null;
            if (f == null) throw new ResultException(Results.NOT_FOUND_USER);
            return f;
        }

        /// friends: [ { user_no, nick, icon, lv, lastmodified, send (sent today), gift (a ticket from them not yet taken) } ]
        public static JsonArray FriendsJson(Account a, Server s, int now)
        {
            var list = new JsonArray();
            foreach (int no in a.Friends)
            {
                Account f = s.Accounts.Find(no);
                if (f == null) continue;
                int sent;
                string gift = a.Gifts.Where(g => g.Value == no).Select(g => g.Key).FirstOrDefault() ?? "";
                list.Add(new JsonObject
                {
                    ["user_no"] = no, ["nick"] = f.Nick ?? f.Id, ["icon"] = f.Icon, ["lv"] = f.TeamLevel, ["lastmodified"] = now,
                    ["send"] = a.TicketSent.TryGetValue(no, out sent) && sent == a.DailyStart ? 1 : 0, ["gift"] = gift,
                });
            }
            return list;
        }

        /// A ticket for a friend, once a day each: it waits in the friend's gifts.
        static JsonObject SendTicket(Request r)
        {
            Account a = r.Account;
            LoginHandlers.ResetDay(a, r.Now);
            Account f = Friend(r, a);
            int sent;
            if (a.TicketSent.TryGetValue(f.UserNo, out sent) && sent == a.DailyStart) throw new ResultException("ERR_FAILED_ALREADY_REWARD");
            a.TicketSent[f.UserNo] = a.DailyStart;
            lock (f) f.Gifts["gift" + a.UserNo + "_" + r.Now] = a.UserNo;
            return new JsonObject { ["user"] = new JsonObject { ["ticket"] = Ticket(a, r.Server.Tables, r.Now) }, ["friends"] = FriendsJson(a, r.Server, r.Now) };
        }

        /// A friend's ticket taken: one ticket more (above the max too, as gifts are).
        static JsonObject ReceiveTicket(Request r)
        {
            Account a = r.Account;
            string gift = r.Str("gift");
            lock (a)
            {
                if (!a.Gifts.Remove(gift)) throw new ResultException("ERR_FAILED_ALREADY_REWARD");
            }
            JsonObject ticket = Ticket(a, r.Server.Tables, r.Now);
            a.Ticket += 1;
            ticket["count"] = a.Ticket;
            return new JsonObject { ["user"] = new JsonObject { ["ticket"] = ticket, ["gold"] = a.Gold, ["jewel"] = a.Jewel } };
        }

        /// A friend removed (both ways), up to Cost "friend_delete" times a day.
        static JsonObject Kickout(Request r)
        {
            Account a = r.Account;
            LoginHandlers.ResetDay(a, r.Now);
            Account f = Friend(r, a);
            if (a.KickDay != a.DailyStart) { a.KickDay = a.DailyStart; a.Kicks = 0; }
            if (a.Kicks >= Table.Int(r.Server.Tables["CostTotal"].Row(45), "value")) throw new ResultException(Results.FAILED);
            a.Kicks++;
            a.Friends.Remove(f.UserNo);
            f.Friends.Remove(a.UserNo);
            return new JsonObject { ["friends"] = FriendsJson(a, r.Server, r.Now) };
        }
    }
}
