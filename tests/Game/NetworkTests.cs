/*
 * Sends requests through the game's NetworkProcessor inside the test process to one local game
 * server. That server is shared by all tests through a static field and started by the first
 * constructor. Each constructor clears Down, creates the App and References roots if they are
 * missing, points Config.ServerPath at the server and calls Response.StartShowErrorMsg. This
 * undoes any test's changes to Down or the path before the next test runs. Send and Wait pump
 * engine frames until a reply or a condition arrives, for at most 5000 passes with a 1 ms sleep
 * each.
 */
using System.IO;
using System.Threading;
using Torvaria;
using Torvaria.Msg;
using Torvaria.Net;
using UnityEngine;
using Xunit;
using R = Torvaria.Net.Request;

namespace Tests.Game
{
    // Requests through NetworkProcessor as the game sends them, answered by the server stand-in on this machine.
    public class NetworkTests
    {
        /// <summary>
        /// Static, so all tests of the class share one server and its accounts; it is not stopped
        /// here.
        /// </summary>
        static Torvaria.GameServer.Server server;

        public NetworkTests()
        {
            GameData.Load();
            if (server == null)
            {
                server = new Torvaria.GameServer.Server(Path.Combine(Application.dataPath, "Datas")) { Log = s => { } };
                server.Start();
            }
            // Cleared every time because the error test sets it and would otherwise leave every
            // later request failing.
            server.Down = false;
            if (global::Fensanix.App.ABaseApp.Inst == null) new GameObject("App").AddComponent<global::Fensanix.BaseApp>();
            // Both roots are created only when missing, because they are singletons that outlive a
            // single test.
            if (References.Inst == null) SceneTable.CreateRoot("References", typeof(References), typeof(SceneManager));   // as the scene holds it
            // Set again each time because the no-answer test points it at port 1.
            Config.ServerPath = "http://127.0.0.1:" + server.Port;
            Response.StartShowErrorMsg();
        }

        /// <summary>
        /// The callback only runs while frames are pumped, so the loop steps one frame and sleeps 1
        /// ms until the reply lands. It gives up after 5000 passes, and the assertion then fails
        /// the test instead of letting it hang.
        /// </summary>
        static ResultRequestServer Send(R.BaseData _request)
        {
            ResultRequestServer reply = null;
            NetworkProcessor.Inst.Request(_request, m => reply = m);
            for (int i = 0; i < 5000 && reply == null; i++) { Engine.Frames(1); Thread.Sleep(1); }
            Assert.NotNull(reply);
            return reply;
        }

        /// <summary>
        /// The system message label's text, where the error paths put their message.
        /// </summary>
        static string Shown { get { return References.Inst.sysMsgUI.label.text; } }

        [Fact]
        public void ReplyReachesTheCallbackWithTheAccountsValues()
        {
            ResultRequestServer login = Send(new R.LoginGuest("net-tester", "pw", "ko"));
            Assert.True(Response.CheckErrorMsg(login.error, login.result));
            // The token from the login and the cookie must both be set before User, whose request
            // goes out under that session.
            Config.token = login.data["token"].ToString();
            Response.SetServerCookie();

            // Changed on the server after the login, so 4321 in the reply proves the value came
            // from the server's account.
            server.Accounts.Find("net-tester").Gold = 4321;
            ResultRequestServer user = Send(new R.User());
            Assert.Equal("ERR_SUCCEED", user.result);
            Assert.Contains("4321", user.data["user"]["gold"].ToJson());
        }

        [Fact]
        public void ErrorResultsTakeCheckErrorMsgsPaths()
        {
            // The first call creates net-pw with the password "right", so the second call is a
            // real wrong-password case.
            Send(new R.LoginGuest("net-pw", "right", "ko"));
            ResultRequestServer wrong = Send(new R.LoginGuest("net-pw", "wrong", "ko"));
            Assert.Equal(Define.ServerResult.ERR_FAILED_INVALID_PASSWORD, wrong.result);
            Assert.False(Response.CheckErrorMsg(wrong.error, wrong.result));

            // Every request now gets the server-down result; the next constructor clears the flag.
            server.Down = true;
            ResultRequestServer down = Send(new R.User());
            Assert.False(Response.CheckErrorMsg(down.error, down.result));
            Assert.Equal(StringTable.Get("$$ERR_FAILED_SERVER_DOWN"), Shown);
        }

        [Fact]
        public void AServerThatDoesNotAnswerTakesTheNetworkErrorPath()
        {
            // Nothing listens on port 1, so the request fails before any result comes back and
            // reply.error is set.
            Config.ServerPath = "http://127.0.0.1:1";
            ResultRequestServer reply = Send(new R.User());
            Assert.NotNull(reply.error);
            Assert.False(Response.CheckErrorMsg(reply.error, reply.result));
            Assert.Equal(StringTable.Get("$$ERR_NETWORK"), Shown);
        }

        [Fact]
        public void TheChatConnectsToTheRelayJoinsAChannelAndGetsTheNotice()
        {
            References._GamerData = new GamerData { userId = "chatter" };
            References.serverGUID = 1;
            // The notice is set before the chat connects, so the client receives it right after
            // joining.
            server.Chat.Notice = "점검 안내";
            Config.chatPort = server.ChatPort;
            ChattingManager.initInstance("127.0.0.1");
            try
            {
                ChattingManager chat = ChattingManager.getInstance();
                // Connected alone is not enough; the wait also needs the notice to be non-empty,
                // which shows the relay's first message was handled.
                Assert.True(Wait(() => chat.getConnected() && References._GamerData.notice != ""));
                Assert.Equal("점검 안내", References._GamerData.notice);
                // The wait below passes only once channelNum reads 3.
                chat.ChangeChannel(1, 3);
                Assert.True(Wait(() => chat.channelNum == 3));
            }
            finally { ChattingManager.close(); }
        }

        /// <summary>
        /// Returns the condition checked once more after the loop, so it is true exactly when the
        /// condition held within the 5000 passes.
        /// </summary>
        static bool Wait(System.Func<bool> _done)
        {
            for (int i = 0; i < 5000 && !_done(); i++) { Engine.Frames(1); Thread.Sleep(1); }
            return _done();
        }
    }
}
