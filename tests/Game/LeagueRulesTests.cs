/*
 * Drives the server's league endpoints in-process and checks the result codes and the account and
 * rank state they leave behind. Ask wraps a fresh session and form fields into a Request.
 * Registered enters guardian 101 at level 20 into the ordinary league. FightLow reads
 * League/Information to build a fight form against a listed opponent. Tests then change account
 * fields, ranks or the clock directly between requests.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Torvaria.GameServer;
using Xunit;

namespace Tests.Game
{
    // The server's league rules the league jobs rest on (LeagueHandlers), asked in-process as the client asks them.
    public class LeagueRulesTests
    {
        static JsonObject Ask(Server _server, Account _a, string _path, params (string, string)[] _form)
        {
            // Each call opens a new session for the account and stamps the request with
            // server.Now.
            var r = new Request { Server = _server, Path = "/" + _path, Now = _server.Now, Session = _server.NewSession(_a) };
            // A repeated key overwrites the earlier value.
            foreach (var (k, v) in _form) r.Form[k] = v;
            return _server.Answer(r);
        }

        static string Result(JsonObject _reply) { return (string)_reply["result"]; }

        static (Server, Account) Registered()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            // Registration happens outside local hour 0, since the closed-hour test shows fights
            // are refused then.
            if (System.DateTimeOffset.FromUnixTimeSeconds(server.Now).ToLocalTime().Hour == 0) server.ClockOffset = 3600;   // out of the closed hour
            var a = server.Accounts.Create("p1", "pw", server.Tables, server.Now);
            a.Guardians[101].Level = 20;
            Assert.Equal(Results.SUCCEED, Result(Ask(server, a, "League/Register", ("guardians", "[101]"))));
            return (server, a);
        }

        static (string, string)[] FightLow(Server _server, Account _a)
        {
            var info = Ask(_server, _a, "League/Information");
            var low = (JsonObject)info["leagues"]["low"];
            string no = "";
            // Only the last key survives, so the opponent is the last entry of "low". An empty
            // list leaves "" and int.Parse throws.
            foreach (var kv in low) no = kv.Key;
            // The rank is read from the league now, so a form built earlier carries a stale rank
            // once ranks move.
            return new[] { ("guardians", "[101]"), ("user_no", no), ("rank", LeagueHandlers.Of(_server, false).Rank(int.Parse(no)).ToString()) };
        }

        [Fact]
        public void AFightIsRefusedWithoutFightsLeftInTheCoolTimeAndAgainstAnOpponentNotShown()
        {
            var (server, a) = Registered();
            var fight = FightLow(server, a);
            // User 1 at rank 1 is not among the opponents League/Information listed.
            Assert.Equal(Results.FAILED, Result(Ask(server, a, "League/Fight", ("guardians", "[101]"), ("user_no", "1"), ("rank", "1"))));   // not shown
            Assert.Equal(Results.SUCCEED, Result(Ask(server, a, "League/Fight", fight)));
            Assert.Equal(Results.FAILED, Result(Ask(server, a, "League/Fight", FightLow(server, a))));     // in the cool time
            // Zeroing LeagueNext lifts the cool time, and raising the count to the maximum leaves
            // no fights.
            a.LeagueNext = 0;
            a.LeagueCount = LeagueHandlers.MaxFights(server.Tables, a, false);
            Assert.Equal(Results.FAILED, Result(Ask(server, a, "League/Fight", FightLow(server, a))));     // no fights left
            // The refused fight did not add to the count.
            Assert.Equal(LeagueHandlers.MaxFights(server.Tables, a, false), a.LeagueCount);
            a.VipLevel = 4;                                                                                 // 7 fights a day
            Assert.Equal(Results.SUCCEED, Result(Ask(server, a, "League/Fight", FightLow(server, a))));
        }

        [Fact]
        public void AFightAgainstARankThatMovedIsRefusedAsRankerChanged()
        {
            var (server, a) = Registered();
            var fight = FightLow(server, a);
            var league = LeagueHandlers.Of(server, false);
            int no = int.Parse(fight[1].Item2);
            // Rank is 1-based and Ranks 0-based, so at is the opponent's slot. Swapping it with
            // at-1 moves the opponent up one place and makes the rank in fight stale. The swap
            // needs a rank of at least 2.
            int at = league.Rank(no) - 1;
            var moved = league.Ranks[at];
            league.Ranks[at] = league.Ranks[at - 1];
            league.Ranks[at - 1] = moved;
            Assert.Equal(LeagueHandlers.RANKER_CHANGED, Result(Ask(server, a, "League/Fight", fight)));
            // The refused fight leaves the count at 0.
            Assert.Equal(0, a.LeagueCount);
        }

        [Fact]
        public void TheLeagueIsClosedInTheHourAfterMidnight()
        {
            var (server, a) = Registered();
            var fight = FightLow(server, a);
            var local = System.DateTimeOffset.FromUnixTimeSeconds(server.Now).ToLocalTime();
            // Adds the seconds up to 00:30 of the next local day. At 14:00 that is 10.5 h, or
            // 37800 s.
            server.ClockOffset += (int)(local.Date.AddDays(1).AddMinutes(30) - local.DateTime).TotalSeconds;
            Assert.Equal(Results.FAILED, Result(Ask(server, a, "League/Fight", fight)));
        }

        [Fact]
        public void ALostFightKeepsTheRanksAndAWonOneSwapsThem()
        {
            var (server, a) = Registered();
            var league = LeagueHandlers.Of(server, false);
            // Level is lowered after registering. The expected outcome is computed, not assumed:
            // the attacker wins when its strength is at least the defender's.
            a.Guardians[101].Level = 1;
            var fight = FightLow(server, a);
            int no = int.Parse(fight[1].Item2), theirs = league.Rank(no), mine = league.Rank(a.UserNo);
            bool win = LeagueHandlers.Strength(league.Find(a.UserNo), new[] { 101 }) >= LeagueHandlers.Strength(league.Find(no), league.Find(no).Team);
            var reply = Ask(server, a, "League/Fight", fight);
            // On a win the attacker takes the opponent's rank. On a loss both keep theirs.
            Assert.Equal(win ? theirs : mine, (int)reply["leagues"]["attacker"]["rank_no"]);
            Assert.Equal(win ? mine : theirs, league.Rank(no));
        }

        [Fact]
        public void TheCountResetCostsTheRefillPriceAndStopsAtTheVipLimitOrWithoutCrystals()
        {
            var (server, a) = Registered();
            a.Jewel = 5;
            // 5 crystals are below the first reset's price of 10.
            Assert.Equal(Results.FAILED, Result(Ask(server, a, "League/New")));             // 10 crystals needed
            a.Jewel = 100;
            Assert.Equal(Results.SUCCEED, Result(Ask(server, a, "League/New")));
            Assert.Equal(90, a.Jewel);
            // The refused reset charges nothing.
            Assert.Equal(Results.FAILED, Result(Ask(server, a, "League/New")));             // VIP 0: one reset a day
            Assert.Equal(90, a.Jewel);
            a.VipLevel = 4;                                                                    // VIP 4: three, the third at 20
            Assert.Equal(Results.SUCCEED, Result(Ask(server, a, "League/New")));
            Assert.Equal(Results.SUCCEED, Result(Ask(server, a, "League/New")));
            Assert.Equal(Results.FAILED, Result(Ask(server, a, "League/New")));
            // 90 - 10 - 20 = 60: the second reset costs 10, the third 20, and the fourth is
            // refused at VIP 4.
            Assert.Equal(90 - 10 - 20, a.Jewel);
        }

        [Fact]
        public void AFriendBattleNeedsAFriendWithALeagueTeamAndGivesItsGuardians()
        {
            var (server, a) = Registered();
            var friend = server.Accounts.Create("p2", "pw", server.Tables, server.Now);
            // The friend check fails because neither account lists the other yet.
            Assert.Equal(Results.NOT_FOUND_USER, Result(Ask(server, a, "Friend/Attack", ("friend_no", friend.UserNo.ToString()))));   // not a friend
            a.Friends.Add(friend.UserNo);
            friend.Friends.Add(a.UserNo);
            // Friends on both sides, but the friend has no LeagueTeam yet.
            Assert.Equal(LeagueHandlers.NOT_JOIN, Result(Ask(server, a, "Friend/Attack", ("friend_no", friend.UserNo.ToString()))));
            friend.Guardians[204] = new Guardian { No = 204, Level = 8, Rare = 2 };
            friend.LeagueTeam = new List<int> { 102, 204 };
            // The set follows LeagueTeam order, so index 1 is guardian 204 with its level of 8.
            var set = (JsonArray)Ask(server, a, "Friend/Attack", ("friend_no", friend.UserNo.ToString()))["guardian_set"];
            Assert.Equal(2, set.Count);
            Assert.Equal(204, (int)set[1]["guardian_no"]);
            Assert.Equal(8, (int)set[1]["level"]);
        }

        [Fact]
        public void TheSuperiorLeagueTakesThreeTeamsWithoutAGuardianTwice()
        {
            var server = new Server(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Datas"));
            var a = server.Accounts.Create("p1", "pw", server.Tables, server.Now);
            // Refused because guardian 101 sits in two teams.
            Assert.Equal(Results.FAILED, Result(Ask(server, a, "LeagueUp/Register", ("teams", "{\"A\":[101],\"B\":[101],\"C\":[103]}"))));
            // Refused because only two teams are given.
            Assert.Equal(Results.FAILED, Result(Ask(server, a, "LeagueUp/Register", ("teams", "{\"A\":[101],\"B\":[102]}"))));
            Assert.Equal(LeagueHandlers.NOT_JOIN, Result(Ask(server, a, "LeagueUp/Information")));
            Assert.Equal(Results.SUCCEED, Result(Ask(server, a, "LeagueUp/Register", ("teams", "{\"A\":[101],\"B\":[102],\"C\":[103]}"))));
            // A new entry is placed right after the robots, at Robots + 1.
            Assert.Equal(LeagueHandlers.Robots + 1, LeagueHandlers.Of(server, true).Rank(a.UserNo));
        }
    }
}
