using System;
using System.Linq;
using Torvaria.GameServer;
using Xunit;

namespace Tests.Game
{
    // Issue 18: the guild's jobs through the start program (player/guild-*.txt after player/login.txt), then the rules the
    // server stand-in keeps for them.
    public class GuildTests
    {
        /// Other players and their guilds: Lions (anyone joins, master Brave), Owls (the master approves, master Calm),
        /// Giants (full: 30 members).
        static (GuildData lions, GuildData owls, GuildData giants) Others(Server _server)
        {
            Account P(string _id, string _nick, int _level)
            {
                var p = _server.Accounts.Create(_id, "x", _server.Tables, _server.Now);
                p.Nick = _nick;
                p.TeamLevel = _level;
                return p;
            }
            var lions = GuildHandlers.Make(_server, P("other01", "Brave", 20), "Lions", "GuildMark_02", "Brave lions");
            var owls = GuildHandlers.Make(_server, P("other02", "Calm", 15), "Owls", "GuildMark_03", "Quiet owls", 1);
            var giants = GuildHandlers.Make(_server, P("other03", "Dune", 12), "Giants", "GuildMark_04", "No room");
            for (int i = 0; i < 29; i++)
            {
                var m = P("giant" + i, "Giant" + i, 5);
                giants.Members.Add(m.UserNo);
                m.GuildNo = giants.No;
            }
            return (lions, owls, giants);
        }

        /// The run's exceptions that come from the guild's code.
        static string[] GuildErrors()
        {
            return Play.Errors.Split("[Exception]").Skip(1)
                .Select(e => string.Join("\n", e.Split('\n').TakeWhile((l, i) => i == 0 || l.StartsWith("   at "))))
                .Where(e => e.Contains("Guild")).ToArray();
        }

        [Fact]
        public void FindBrowsesDetailsAppliesAndJoins()
        {
            var server = Play.StartServer();
            try
            {
                var a = Play.Account(server);
                a.TeamLevel = 10;                                   // CostTotal guild_join
                var (lions, owls, giants) = Others(server);
                string screen = Play.InLobby(server, Play.Script("guild-find"));
                Assert.True(GuildErrors().Length == 0, string.Join("\n", GuildErrors()));
                Assert.Contains("mName label=\"Lions\"", screen);
                Assert.Contains("mMasterName label=\"길드장 : Calm\"", screen);
                Assert.Contains("mMemberCount label=\"길드원:30/30\"", screen);
                Assert.Contains("label label=\"최대 길드원 수\"", screen);         // the full guild refused
                Assert.Contains("mGuildDesc label=\"Quiet owls\"", screen);        // Owls' details, then its effects
                Assert.Contains("mGuildDesc label=\"적용 중인 효과가 없습니다.\"", screen);
                Assert.Contains(a.UserNo, owls.Applicants);
                Assert.Equal(lions.No, a.GuildNo);
                Assert.Contains("mName label=\"길드이름: Lions\"", screen);         // my guild: Lions, with its two members
                Assert.Contains("mName label=\"Newbie\"", screen);
                Assert.Equal(30, giants.Members.Count);
            }
            finally { server.Stop(); }
        }
    }
}
