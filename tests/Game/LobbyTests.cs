/*
 * Drives the Lobby through scripted client runs and checks the text dump of the screens, the run's
 * error log and the server-side account, then calls the server's handlers directly without a
 * client. Each scripted test starts a server with Play.StartServer, seeds the account from
 * Play.Account before the run, passes a script to Play.InLobby and stops the server in a finally
 * block. The in-process tests build a bare Server from the table folder and send form requests
 * through Ask. Time-based rules are reached by setting TicketTime relative to server.Now, or by
 * moving the server clock with ClockOffset.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Torvaria.GameServer;
using Xunit;

namespace Tests.Game
{
    // The Lobby's jobs through the start program (player/lobby-*.txt after player/login.txt), then the rules the
    // server stand-in keeps for them.
    public class LobbyTests
    {
        /// <summary>
        /// Regex.Escape makes the part match literally, so quotes, brackets and dots in a label are
        /// not read as pattern syntax; matches do not overlap, so a part repeated back to back
        /// counts once per occurrence.
        /// </summary>
        static int Count(string _text, string _part) { return Regex.Matches(_text, Regex.Escape(_part)).Count; }

        [Fact]
        public void EnteringTheLobbyShowsTheAccountsValuesAndTheTicketClock()
        {
            var server = Play.StartServer();
            // The finally block stops the server even when an assertion throws partway through the
            // test.
            try
            {
                var a = Play.Account(server);
                a.Gold = 23456;
                a.Jewel = 321;
                a.Ticket = 40;
                a.TicketTime = server.Now - 100;     // the next ticket in 200 s (Cost "ticket": 300 s)
                string screen = Play.InLobby(server, Play.Script("lobby-enter"));
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.DoesNotContain("\n! ", screen);                                      // every command found its object
                Assert.Contains("gold label=\"23,456\"", screen);
                Assert.Contains("cash label=\"321\"", screen);
                Assert.Contains("ticket label=\"40[626262]/[409FFF]61\"", screen);    // TeamLevel 1: max_ticket 61
                // The script reads the clock at least a second after login. With 200 s left the
                // label starts at 03:20, and the pattern only accepts 03:10 to 03:19, so the clock
                // must already have counted down by one to ten seconds.
                Assert.Matches("clockLabel label=\"\\(03\\[BDBDBD\\]:\\[FFFFFF\\]1\\d\\)\"", screen);
                // The lobby's hero model is checked by the name of its instantiated clone in the
                // dump.
                Assert.Contains("Hero_Leon(Clone)", screen);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheMenusOpenTheirScreensAndBackClosesThem()
        {
            var server = Play.StartServer();
            try
            {
                string screen = Play.InLobby(server, Play.Script("lobby-menus"));
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.DoesNotContain("\n! ", screen);                                      // every command found its object
                // Splitting on the panel's name gives the dump text after its first occurrence in
                // parts[1] and after its second in parts[2]. This needs at least two dumps that
                // contain the panel, otherwise indexing parts[2] throws.
                string[] parts = screen.Split("mailUpperObject");
                Assert.Contains("mTitle label=\"우편함\"", parts[1]);                  // opened
                Assert.DoesNotContain("01_Mail(Clone)", parts[2]);                    // closed by the back button
                Assert.Contains("mEmptyLabel label=\"친구가 없습니다.\"", screen);
                Assert.Contains("mBGMLabel label=\"배경음\"", screen);                // the settings tab over the friends
                Assert.Equal(2, Count(screen, "friendUpperObject\n  01_Friend(Clone)"));   // open, open under the settings
                // Carriage returns are removed so that the empty node followed by a blank line
                // matches "\n\n" even in a dump written with CRLF line endings.
                Assert.Contains("friendUpperObject\n\n", screen.Replace("\r", ""));          // then closed by the back key
                // Same split as the mail panel: world[1] is the dump with the map opened and
                // world[2] the dump after it was closed.
                string[] world = screen.Split("worldUpperObject");
                Assert.Contains("mTitle label=\"월드 맵\"", world[1]);                // the bottom menu's world map
                Assert.DoesNotContain("01_Stage(Clone)", world[2]);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheBackKeyAsksToQuitAndQuitEndsTheGame()
        {
            var server = Play.StartServer();
            try
            {
                string screen = Play.InLobby(server, Play.Script("lobby-quit"));
                // The quit prompt appears in two dumps of the run.
                Assert.Equal(2, Count(screen, "mDesc label=\"게임을 종료하시겠습니까?\""));
                Assert.Equal(1, Count(screen, "mPlayerInfo\n"));     // the login's panel only: the game ended before the last dump
                // The quit path is confirmed by the session-end line in the run's error output,
                // not by any screen.
                Assert.Contains("[Igaw] EndSession", Play.Errors);
            }
            finally { server.Stop(); }
        }
    
        [Fact]
        public void TheProfileShowsTheTeamAndAnOwnedGuardiansIconReplacesTheOldOne()
        {
            var server = Play.StartServer();
            try
            {
                string screen = Play.InLobby(server, Play.Script("lobby-profile"));
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.DoesNotContain("\n! ", screen);                                      // every command found its object
                Assert.Contains("mPlayerExp label=\"(0/60)\"", screen);                 // TeamLevel 1: team_exp 60
                Assert.Contains("mGuildName label=\"가입한 길드가 없습니다.\"", screen);
                Assert.Contains("mIcon sprite=Icon_Hero_Kaia", screen);                 // a guardian's icon in the box
                // The last dump ends with the profile icon set to Kaia, so the change is the final
                // state the screen showed.
                Assert.EndsWith("icon sprite=Icon_Hero_Kaia\n\n", screen.Replace("\r", ""));
                // The new icon is also stored on the server's account, which is looked up by its
                // login id.
                Assert.Equal("Icon_Hero_Kaia", server.Accounts.Find("newbie01").Icon);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void CouponsAreCheckedOnTheDeviceAndTheServerAndTheirRewardsComeByMail()
        {
            var server = Play.StartServer();
            try
            {
                string screen = Play.InLobby(server, Play.Script("lobby-coupon"));
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.DoesNotContain("\n! ", screen);                                      // every command found its object
                Assert.Contains("mAccountId label=\"계정: [FFC843]newbie01\"", screen);
                Assert.Contains("label label=\"존재하지 않는 쿠폰입니다.\"", screen);      // Hangul: refused before sending
                Assert.Contains("label label=\"이미 사용한 쿠폰입니다.\"", screen);        // the server's answer
                Assert.Contains("mTitle label=\"Coupon TORVARIA2026\"", screen);
                Assert.Contains("mRewardCount label=\"x30\"", screen);                    // the serial's crystals
                var a = server.Accounts.Find("newbie01");
                // The array comparison is ordered: the first mail carries 5000 gold and the second
                // carries none, since its reward is the serial's crystals.
                Assert.Equal(new[] { 5000, 0 }, a.Mails.Select(m => m.Gold).ToArray());
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void FriendsSendAndTakeTicketsAndDeletesStopAtTheDaysLimit()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.Ticket = 30;
                // Seven accounts, friend01 to friend07, each at TeamLevel equal to its index and
                // befriended on both sides. ToList forces them to be created once, before the run;
                // without it the lazy Select would create accounts again on every enumeration.
                var friends = Enumerable.Range(1, 7).Select(i =>
                {
                    var f = server.Accounts.Create("friend0" + i, "pw", server.Tables, server.Now);
                    f.Nick = "Pal" + i;
                    f.TeamLevel = i;
                    a.Friends.Add(f.UserNo);
                    f.Friends.Add(a.UserNo);
                    return f;
                }).ToList();
                // Gifts maps a gift id to the sender's UserNo, so this seeds one ticket from Pal2
                // (friends[1]) that is waiting to be taken.
                a.Gifts["gift_from_pal2"] = friends[1].UserNo;
                string screen = Play.InLobby(server, Play.Script("lobby-friends"));
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.DoesNotContain("\n! ", screen);                                      // every command found its object
                Assert.Contains("mName label=\"Pal1\"", screen);
                // Pal2 was given TeamLevel 2, so this label shows a friend's level as it comes
                // from the server.
                Assert.Contains("mLv label=\"Lv.2\"", screen);
                Assert.Single(friends[0].Gifts);                                   // one ticket sent, not two
                // The pattern counts log lines for the send path that end right after the path,
                // one for each request that reached the server.
                Assert.Equal(2, Regex.Matches(Play.Errors, "/Friend/SendTicket\n").Count);   // the second tap sends nothing (its button greyed)
                Assert.Single(friends[1].Gifts);                                   // Pal2's ticket taken, one sent back
                // 30 starting tickets plus the one taken from Pal2 give 31.
                Assert.Equal(31, a.Ticket);                                         // Pal2's ticket taken
                Assert.Contains("ticket label=\"31[626262]/[409FFF]61\"", screen);
                // Seven friends minus five deletions leave two; the sixth deletion hits the day's
                // limit.
                Assert.Equal(2, a.Friends.Count);                                   // 5 deleted, the 6th refused
                Assert.Contains("label label=\"오늘은 더 이상", screen);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TooLittleGoldOrCrystalsShowsTheMessageThenTheGoldOrCrystalScreen()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.Gold = 20000;
                a.Jewel = 40;
                string screen = Play.InLobby(server, Play.Script("lobby-nogold"));
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.DoesNotContain("\n! ", screen);                                      // every command found its object
                Assert.Equal(1, Count(screen, "label label=\"골드가 부족합니다.\""));     // 50000 only, not 5000
                Assert.Contains("label label=\"팀 7 편성 가능\"", screen);          // Midas: Table_SystemOpen
                Assert.Contains("label label=\"크리스탈이 부족합니다.\"", screen);
                Assert.Contains("mCrystal label=\"300 크리스탈 보상\"", screen);            // the crystal shop's goods
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheLobbyClockCountsTheTicketDownAndTurnsTheDay()
        {
            var server = Play.StartServer();
            var log = new System.Collections.Concurrent.ConcurrentQueue<string>();
            server.Log = s => log.Enqueue(s);
            try
            {
                // Assuming ClockOffset is added to Now, this lands Now 30 s before the next
                // multiple of 86400. For example, if Now % 86400 is 50000, the offset is 86400 -
                // 30 - 50000 = 36370, giving 86370. The offset is set before the account is
                // seeded, so TicketTime below uses the shifted clock.
                server.ClockOffset = 86400 - 30 - server.Now % 86400;    // the day turns half a minute after the login
                var a = Play.Account(server);
                a.Ticket = 40;
                a.TicketTime = server.Now - 290;     // a ticket back in 10 s, the next 300 s later
                string screen = Play.InLobby(server, Play.Script("lobby-timers"));
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.DoesNotContain("\n! ", screen);                                      // every command found its object
                // The ticket due 10 s into the run raises 40 to 41; the next one is 300 s away,
                // outside the run.
                Assert.Contains("ticket label=\"41[626262]/[409FFF]61\"", screen);
                Assert.Equal(2, log.Count(l => l.StartsWith("/Event/Info")));               // at the login and at the day's turn
                Assert.Equal(2, log.Count(l => l.StartsWith("/Achievement/DailyList")));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheMailboxListsTheAccountsMailsAndEachMailsRewardIsTaken()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                // The seeded mails are 2 h, 1 min and 1 day old, so newest-first order is Event,
                // Welcome, Gift. The gift also carries three of item 3000002 and 5 tickets.
                a.Mails.Add(new MailItem { Id = "m1", Title = "Welcome", Body = "Gold to start with.", Time = server.Now - 7200, Gold = 3000 });
                a.Mails.Add(new MailItem { Id = "m2", Title = "Event", Body = "Crystals for the event.", Time = server.Now - 60, Jewel = 20 });
                var gift = new MailItem { Id = "m3", Title = "Gift", Body = "Potions from the team.", Time = server.Now - 86400, Ticket = 5 };
                gift.Items[3000002] = 3;
                a.Mails.Add(gift);
                // One gacha ticket of kind 1 is listed as its own entry after the mails.
                a.GachaTickets[1] = 1;
                string screen = Play.InLobby(server, Play.Script("lobby-mail"));
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.DoesNotContain("\n! ", screen);                                      // every command found its object
                // Each mail grid dump is split out in order: grids[1] is the first listing,
                // grids[2] the one after Welcome is taken, and grids[3] a later one.
                string[] grids = screen.Split("mMailGrid\n");
                int ev = grids[1].IndexOf("mTitle label=\"Event\""), wel = grids[1].IndexOf("mTitle label=\"Welcome\"");
                // ev must be found and must come before Welcome, which must come before the
                // summon-ticket entry. Event (60 s old) before Welcome (7200 s old) shows newest
                // first.
                Assert.True(ev >= 0 && wel > ev && grids[1].IndexOf("mTitle label=\"소환권\"") > wel);   // newest first, the ticket after
                Assert.Contains("mRewardCount label=\"x3000\"", grids[1]);
                Assert.Contains("mBoby label=\"Gold to start with.\"", screen);          // the second mail opened
                Assert.Contains("_ItemCount label=", screen);                              // the draw's card
                Assert.DoesNotContain("Welcome", grids[2]);                                 // taken: gone
                Assert.Contains("mBoby label=\"Potions from the team.\"", screen);
                Assert.Contains("mBoby label=\"소환권을 사용하시겠습니까?\"", screen);      // the gacha ticket opened
                // Two pieces from the split mean exactly one cell prefab is left in that listing.
                Assert.Equal(2, grids[3].Split("m_CellPrefab").Length);                   // the Event mail left
                // Welcome's 3000 gold is added once; a second taking would raise the total by
                // another 3000.
                Assert.Contains("gold label=\"13,000\"", screen);                        // Welcome's gold, once
                Assert.Contains("ticket label=\"66[626262]", screen);                     // the gift's leaves
                // Welcome and Gift are removed once taken; only the Event mail, whose crystals
                // were not taken, is left.
                Assert.Equal(new[] { "m2" }, a.Mails.Select(m => m.Id).ToArray());
                Assert.Empty(a.GachaTickets);
                // The check uses at least 3 rather than exactly 3, since the account may already
                // hold some of the item.
                Assert.True(a.Items[3000002] >= 3);
                Assert.Contains("mEmptyLabel label=\"받은 우편이 없습니다.\"", screen);     // no notices
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void ChatSendsFiltersAndReceivesChangesChannelAndScrollsAnnouncements()
        {
            var server = Play.StartServer();
            var log = new System.Collections.Concurrent.ConcurrentQueue<string>();
            // another player on the channel answers the player's message, and the server announces a rare guardian
            server.Log = s =>
            {
                // The hook runs for every server log line and records each one before deciding
                // whether to reply.
                log.Enqueue(s);
                // Only a logged chat broadcast triggers the replies, so each message the player
                // sends gets one answer and one announcement.
                if (!s.Contains(" broadcast ")) return;
                // The sender is found as the chat client whose Sid appears in the logged line.
                // Wait blocks the hook until each emit finishes, so the answer is sent before the
                // announcement.
                var me = server.Chat.Clients.First(c => s.Contains(c.Sid));
                server.Chat.Emit(me, "receive", new System.Text.Json.Nodes.JsonObject { ["data"] = "welcome!", ["nick"] = "Mira" }).Wait();
                server.Chat.Emit(me, "receiveAnnounce", new System.Text.Json.Nodes.JsonObject { ["announce"] = "Mira found a 5-star Seren" }).Wait();
            };
            try
            {
                string screen = Play.InLobby(server, Play.Script("lobby-chat"));
                Assert.DoesNotContain("[Exception]", Play.Errors);
                Assert.DoesNotContain("\n! ", screen);                                      // every command found its object
                Assert.Contains("label label=\"사용할 수 없는 단어가 포함되어 있습니다.\"", screen);
                // Exactly one broadcast was logged, so the filtered message was stopped on the
                // device, and the hook sent its replies only once.
                Assert.Single(log, l => l.Contains(" broadcast "));                       // the banned word never left
                Assert.Contains("mMsg label=\"Newbie: hello (everyone)\"", screen);
                Assert.Contains("mMsg label=\"Mira: welcome!\"", screen);
                Assert.Contains("mChannelInput input=\"3\"", screen);
                // The channel change reaches the server as a joinChannel event whose JSON payload
                // carries group 1 and channel 3.
                Assert.Contains(log, l => l.Contains(" joinChannel {\"gid\":1,\"channel\":3}"));
                Assert.Contains("mAnnounceText label=\"Mira found a 5-star Seren\"", screen);
            }
            finally { server.Stop(); }
        }

        // ---- the server's rules, asked in-process ----

        static string Ask(Server _server, Account _a, string _path, params (string key, string value)[] _form)
        {
            // Each call opens a fresh session for the account at the server's current time, copies
            // the form pairs into the request, and returns only the answer's "result" code.
            var r = new Request { Server = _server, Path = _path, Now = _server.Now, Session = _server.NewSession(_a) };
            foreach (var (k, v) in _form) r.Form[k] = v;
            return (string)_server.Answer(r)["result"];
        }

        [Fact]
        public void ACouponIsTakenOnceBeforeItsEndAndOnlyByItsOwnRequest()
        {
            // A bare Server answers requests in-process. It is never started, so there is no
            // finally block to stop it.
            var server = new Server(Tables.FindFolder());
            var a = server.Accounts.Create("coupons", "pw", server.Tables, server.Now);
            Assert.Equal("ERR_FAILED_NOT_FOUND_COUPON", Ask(server, a, "/Event/CouponWord", ("coupon", "A7K2M9Q4X8B3N6P1")));   // a serial
            Assert.Equal("ERR_FAILED_NOT_FOUND_COUPON", Ask(server, a, "/Event/CouponWord", ("coupon", "NOSUCHCODE")));
            Assert.Equal("ERR_FAILED_COUPON_TIME_OUT", Ask(server, a, "/Event/CouponWord", ("coupon", "SPRING2020")));
            // The lower-case word is accepted, and the upper-case word is then refused as already
            // taken, so coupon words are matched regardless of case.
            Assert.Equal("ERR_SUCCEED", Ask(server, a, "/Event/CouponWord", ("coupon", "welcomegift")));
            Assert.Equal("ERR_FAILED_COUPON_ALREADY_REWARD", Ask(server, a, "/Event/CouponWord", ("coupon", "WELCOMEGIFT")));
            Assert.Equal(50, a.Mails.Single().Jewel);
            // The account's crystal count is unchanged by the coupon; the 50 stay attached to the
            // mail.
            Assert.Equal(100, a.Jewel);                       // the crystals wait in the mail
        }

        [Fact]
        public void WithTheFriendsSwitchEachNewAccountIsAFriendOfTheEarlierOnes()
        {
            var server = new Server(Tables.FindFolder());
            // This account is created before the switch is turned on, yet the later accounts are
            // still added to its list.
            var first = server.Accounts.Create("alone", "pw", server.Tables, server.Now);
            server.Accounts.AllFriends = true;                                         // TORVARIA_FRIENDS=1
            var pal = server.Accounts.Create("pal", "pw", server.Tables, server.Now);
            var me = server.Accounts.Create("me", "pw", server.Tables, server.Now);
            // Friends are appended in creation order on both sides, which the ordered array
            // comparisons rely on.
            Assert.Equal(new[] { first.UserNo, pal.UserNo }, me.Friends);
            Assert.Equal(new[] { pal.UserNo, me.UserNo }, first.Friends);
            pal.Nick = "Pal"; pal.TeamLevel = 12;
            // The "/User" answer lists me's friends in the same order as me.Friends, so index 1 is
            // pal, carrying the nick and level set just before.
            var login = (System.Text.Json.Nodes.JsonArray)server.Answer(new Request { Server = server, Path = "/User", Now = server.Now, Session = server.NewSession(me) })["friends"];
            Assert.Equal("Pal", (string)login[1]["nick"]);
            Assert.Equal(12, (int)login[1]["lv"]);
        }

        [Fact]
        public void FriendsTicketsGoOnceADayAndDeletesStopAtTheLimitUntilTomorrow()
        {
            var server = new Server(Tables.FindFolder());
            var a = server.Accounts.Create("me", "pw", server.Tables, server.Now);
            var pals = Enumerable.Range(0, 7).Select(i => server.Accounts.Create("pal" + i, "pw", server.Tables, server.Now)).ToList();
            foreach (var p in pals) { a.Friends.Add(p.UserNo); p.Friends.Add(a.UserNo); }
            string no0 = pals[0].UserNo.ToString();
            Assert.Equal("ERR_SUCCEED", Ask(server, a, "/Friend/SendTicket", ("friend_no", no0)));
            // A second send to the same friend on the same day is refused.
            Assert.Equal("ERR_FAILED_ALREADY_REWARD", Ask(server, a, "/Friend/SendTicket", ("friend_no", no0)));
            // The successful send created exactly one gift on the receiver, and its key is the id
            // used to take it.
            string gift = pals[0].Gifts.Keys.Single();
            int before = pals[0].Ticket;
            Assert.Equal("ERR_SUCCEED", Ask(server, pals[0], "/Friend/ReceiveTicket", ("gift", gift)));
            Assert.Equal("ERR_FAILED_ALREADY_REWARD", Ask(server, pals[0], "/Friend/ReceiveTicket", ("gift", gift)));
            Assert.Equal(before + 1, pals[0].Ticket);
            // Sending to one's own number is refused because that number is not in the friend
            // list.
            Assert.Equal("ERR_FAILED_NOT_FOUND_USER", Ask(server, a, "/Friend/SendTicket", ("friend_no", a.UserNo.ToString())));   // not a friend

            for (int i = 1; i <= 5; i++) Assert.Equal("ERR_SUCCEED", Ask(server, a, "/Friend/Kickout", ("friend_no", pals[i].UserNo.ToString())));
            Assert.Equal("ERR_FAILED", Ask(server, a, "/Friend/Kickout", ("friend_no", pals[6].UserNo.ToString())));   // Cost friend_delete: 5
            // A deletion removes the link on the other side as well.
            Assert.DoesNotContain(a.UserNo, pals[1].Friends);
            // Moving the clock a full day resets both the deletion limit and the ticket sent to
            // pal0.
            server.ClockOffset = 86400;
            Assert.Equal("ERR_SUCCEED", Ask(server, a, "/Friend/Kickout", ("friend_no", pals[6].UserNo.ToString())));
            Assert.Equal("ERR_SUCCEED", Ask(server, a, "/Friend/SendTicket", ("friend_no", no0)));                    // a new day
        }

        [Fact]
        public void TheIconIsTheDefaultOrAnOwnedGuardiansAndTicketsComeBackUpToTheMax()
        {
            var server = new Server(Tables.FindFolder());
            var a = server.Accounts.Create("icons", "pw", server.Tables, server.Now);
            // An icon named after a guardian the account does not own is refused, while "Anaki" is
            // accepted on a fresh account.
            Assert.Equal("ERR_FAILED", Ask(server, a, "/Icon/Change", ("icon", "Icon_Guardian_IronGolem")));   // not summoned
            Assert.Equal("ERR_SUCCEED", Ask(server, a, "/Icon/Change", ("icon", "Anaki")));
            Assert.Equal("Anaki", a.Icon);

            a.Ticket = 58;
            // 650 s is two 300 s cycles plus 50 s, so 58 becomes 60 and TicketTime moves forward
            // by 600 to Now - 50, keeping the 50 s already counted toward the next ticket.
            a.TicketTime = server.Now - 650;                                            // two cycles of 300 s and 50 s
            Assert.Equal(60, (int)LobbyHandlers.Ticket(a, server.Tables, server.Now)["count"]);
            Assert.Equal(server.Now - 50, a.TicketTime);
            // 3000 s is ten cycles, which would reach 70, but the count stops at the level's
            // maximum.
            a.TicketTime = server.Now - 3000;
            Assert.Equal(61, (int)LobbyHandlers.Ticket(a, server.Tables, server.Now)["count"]);    // TeamLevel 1: max_ticket 61
        }

        [Fact]
        public void BackInTheLobbyAfterAStageAFullPartyStandsWithEachMembersInfoAndThePartysPower()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                // Five guardians with their first skills are added, one more than the stand has
                // places for.
                foreach (int no in new[] { 201, 202, 203, 205, 206 }) a.Guardians[no] = new Guardian { No = no }.FirstSkills(server.Tables);
                string screen = Play.InLobby(server, Play.Script("lobby-party")).Replace("\r", "");
                Assert.DoesNotContain("[Exception]", Play.Errors);
                // The backreference requires two consecutive power dumps with the same value.
                // Groups[1] is empty when there is no match, which the next assertion rejects.
                string power = Regex.Match(screen, "\nmPower label=\"(\\d+)\"\n\nmPower label=\"\\1\"").Groups[1].Value;   // the fifth changed nothing
                Assert.NotEqual("", power);
                // back in the Lobby: the hero and four guardians on the stand, each with its info, and the party's power
                string stand = screen.Substring(screen.IndexOf("\nparentCharPos\n"));
                // The expected names follow the slot order, creaturePos0 to creaturePos3.
                string[] members = { "Guardian_MoonPriest", "Guardian_FlameWitch", "Guardian_BladeWolf", "Guardian_RuneWarden" };
                for (int i = 0; i < 4; i++)
                    Assert.Matches("creaturePos" + i + "\n      " + members[i] + "\\(Clone\\)", stand);
                // The fifth guardian does not appear on the four-place stand.
                Assert.DoesNotContain("Guardian_IronGolem", stand);
                Assert.Contains("characterInfos4\n    charName label=\"룬 수호자\"", stand);
                // The party's power on the stand equals the value the party screen settled on.
                Assert.Contains("\npower label=\"" + power + "\"", stand);
            }
            finally { server.Stop(); }
        }
    }
}
