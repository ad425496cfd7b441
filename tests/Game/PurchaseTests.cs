/*
 * Creates a server whose log lines go into a queue, then logs in as the guest "buyer" through
 * NetworkProcessor. It then builds a 300-crystal pack slot and sends PurchaseComplete to a
 * GooglePurchaseResponseManager. The test waits for the server to log a /Cheat/AddCash request and
 * checks that the request asked for cash=300 and got ERR_FAILED. The account must keep its 100
 * crystals.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Torvaria;
using Torvaria.Msg;
using Torvaria.Net;
using UnityEngine;
using Xunit;
using R = Torvaria.Net.Request;

namespace Tests.Game
{
    // The store's answer reaching the game (GooglePurchaseResponseManager on "GooglePurchaseManager"), in-process with
    // the server stand-in: the pack's crystals are asked of the server, which grants nothing the store has not paid.
    public class PurchaseTests
    {
        [Fact]
        public void APaidMessageForAPackAsksItsCrystalsAndTheServerRefusesWhatNoStorePaid()
        {
            GameData.Load();
            var server = new Torvaria.GameServer.Server(Path.Combine(Application.dataPath, "Datas"));
            // A concurrent queue lets the test read snapshots with ToArray while the server may
            // still be adding lines.
            var log = new System.Collections.Concurrent.ConcurrentQueue<string>();
            server.Log = log.Enqueue;
            server.Start();
            try
            {
                if (global::Fensanix.App.ABaseApp.Inst == null) new GameObject("App").AddComponent<global::Fensanix.BaseApp>();
                if (References.Inst == null) SceneTable.CreateRoot("References", typeof(References), typeof(SceneManager));
                Config.ServerPath = "http://127.0.0.1:" + server.Port;
                ResultRequestServer login = Send(new R.LoginGuest("buyer", "pw", "ko"));
                Config.token = login.data["token"].ToString();
                Response.SetServerCookie();

                var slot = new GameObject("Pack2").AddComponent<ShopCrystalSlot>();
                slot.purchaseName = "com.torvaria.crystal02";
                // The crystal count is a private field, so reflection sets it; 300 is the amount
                // the AddCash request must carry.
                typeof(ShopCrystalSlot).GetField("mCrystalCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(slot, 300);
                // The component is added by type name onto an object named GooglePurchaseManager,
                // which is where the store's messages go.
                var manager = new GameObject("GooglePurchaseManager").AddComponent("GooglePurchaseResponseManager");
                Assert.NotNull(manager);

                manager.SendMessage("PurchaseComplete", "com.torvaria.crystal02");
                // Pumps frames until an AddCash line shows up in the log or 5000 passes have gone.
                for (int i = 0; i < 5000 && !log.ToArray().Any(l => l.StartsWith("/Cheat/AddCash")); i++) { Engine.Frames(1); Thread.Sleep(1); }
                Assert.Contains(log, l => l.StartsWith("/Cheat/AddCash") && l.Contains("cash=300") && l.EndsWith("ERR_FAILED"));
                // 100 unchanged crystals shows the refused request granted nothing.
                Assert.Equal(100, server.Accounts.Find("buyer").Jewel);
            }
            finally { server.Stop(); }
        }

        /// <summary>
        /// Pumps frames and 1 ms sleeps until the callback sets reply, for at most 5000 passes,
        /// then fails the test if nothing came.
        /// </summary>
        static ResultRequestServer Send(R.BaseData _request)
        {
            ResultRequestServer reply = null;
            NetworkProcessor.Inst.Request(_request, m => reply = m);
            for (int i = 0; i < 5000 && reply == null; i++) { Engine.Frames(1); Thread.Sleep(1); }
            Assert.NotNull(reply);
            return reply;
        }
    }
}
