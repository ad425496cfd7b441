// Stand-in for the game's chat server: a Socket.IO relay over WebSocket on 127.0.0.1 (not the game's chat server code).
// It speaks the subset written at the top of stubs/Plugins/SocketIO/SocketIOComponent.cs and the events of the client's
// ChattingManager (001_Assets/src/Lobby/Scripts/Logic/ContentsInfo.cs):
//   on open        "0{sid}"; client "40" -> "40{sid}" then event firstConnect
//   connect        {gid, nick}          -> the client is in channel 1 of server group gid: event joinChannel {channel:"1"}
//   joinChannel    {gid, channel}       -> moves it to that channel: event joinChannel {channel:"N"}
//   joinGuildChannel {gid, channel}     -> its guild channel (the guild's name or number)
//   broadcast      {data}               -> event receive {data, nick} to every client on the same group and channel
//   guildBroadcast {data}               -> event guildreceive {data, nick} to every client of the same group and guild channel
//   announce       {data}               -> event receiveAnnounce {announce} to every client of the same group
//   getNotice                           -> event notice {notice} (Notice below)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Torvaria.GameServer
{
    /// <summary>
    /// Relays chat for clients connecting over WebSocket on the loopback address. Each accepted
    /// connection is read on its own task, and each text message is handled by Packet, which sets
    /// the client's group, channel, nick or guild, or emits to others. Emits go to a locked
    /// snapshot of the shared client list. A per-client SendLock lets only one send run on a socket
    /// at a time, and a client is dropped from the list when its loop ends.
    /// </summary>
    public class ChatRelay
    {
        public class Client
        {
            public string Sid;
            public WebSocket Socket;
            public int Gid;
            public string Nick = "";
            public int Channel = 1;
            public string Guild;
            public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
        }

        readonly Server server;
        readonly List<Client> clients = new List<Client>();
        HttpListener listener;

        public int Port { get; private set; }
        /// The notice the "getNotice" event answers.
        public string Notice = "";

        public ChatRelay(Server server) { this.server = server; }

        public List<Client> Clients { get { lock (clients) return clients.ToList(); } }

        public void Start(int port)
        {
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Loop);
        }

        public void Stop()
        {
            foreach (var c in Clients) { try { c.Socket.Abort(); } catch (Exception) { } }
            if (listener != null) { try { listener.Stop(); listener.Close(); } catch (Exception) { } listener = null; }
        }

        async Task Loop()
        {
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { break; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        async Task Serve(HttpListenerContext ctx)
        {
            if (!ctx.Request.IsWebSocketRequest) { ctx.Response.StatusCode = 400; ctx.Response.Close(); return; }
            var c = new Client { Sid = Guid.NewGuid().ToString("N").Substring(0, 20) };
            try
            {
                c.Socket = (await ctx.AcceptWebSocketAsync(null).ConfigureAwait(false)).WebSocket;
                lock (clients) clients.Add(c);
                // The handshake advertises a pingInterval and a pingTimeout, but this stub never
                // sends a ping and never drops a silent client, unlike an Engine.IO server, which
                // closes the connection once a ping goes unanswered.
                await Send(c, "0{\"sid\":\"" + c.Sid + "\",\"upgrades\":[],\"pingInterval\":25000,\"pingTimeout\":20000}");
                var buf = new byte[8192];
                while (c.Socket.State == WebSocketState.Open)
                {
                    var text = new StringBuilder();
                    WebSocketReceiveResult res;
                    var bytes = new List<byte>();
                    do
                    {
                        res = await c.Socket.ReceiveAsync(new ArraySegment<byte>(buf), CancellationToken.None).ConfigureAwait(false);
                        bytes.AddRange(new ArraySegment<byte>(buf, 0, res.Count));
                    } while (!res.EndOfMessage);
                    if (res.MessageType == WebSocketMessageType.Close) break;
                    if (res.MessageType == WebSocketMessageType.Text) await Packet(c, Encoding.UTF8.GetString(bytes.ToArray()));
                }
            }
            catch (Exception) { }
            finally
            {
                lock (clients) clients.Remove(c);
                try { if (c.Socket != null && c.Socket.State == WebSocketState.Open) await c.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); } catch (Exception) { }
            }
        }

        async Task Packet(Client c, string p)
        {
            if (p == "2") { await Send(c, "3"); return; }
            if (p == "40" || p.StartsWith("40{")) { await Send(c, "40{\"sid\":\"" + c.Sid + "\"}"); await Emit(c, "firstConnect", new JsonObject()); return; }
            if (p == "41") { await c.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); return; }
            // Packets other than "42" events, such as binary events (type 5), are ignored here,
            // while a Socket.IO server would decode them.
            if (!p.StartsWith("42")) return;
            int i = 2;
            while (i < p.Length && char.IsDigit(p[i])) i++;   // an ack id is ignored
            JsonArray arr;
            try { arr = JsonNode.Parse(p.Substring(i)) as JsonArray; } catch (Exception) { return; }
            if (arr == null || arr.Count == 0) return;
            string name = (string)arr[0];
            JsonObject data = arr.Count > 1 ? arr[1] as JsonObject : null;
            data = data ?? new JsonObject();
            server.Log("chat " + c.Sid + " " + name + " " + data.ToJsonString());
            switch (name)
            {
                case "connect":
                    c.Gid = Int(data["gid"]);
                    c.Nick = Str(data["nick"]);
                    c.Channel = 1;
                    await Emit(c, "joinChannel", new JsonObject { ["channel"] = c.Channel.ToString() });
                    break;
                case "joinChannel":
                    c.Gid = Int(data["gid"]);
                    c.Channel = Math.Max(1, Int(data["channel"]));
                    await Emit(c, "joinChannel", new JsonObject { ["channel"] = c.Channel.ToString() });
                    break;
                case "joinGuildChannel":
                    c.Gid = Int(data["gid"]);
                    c.Guild = Str(data["channel"]);
                    break;
                case "broadcast":
                    await EmitTo(x => x.Gid == c.Gid && x.Channel == c.Channel, "receive", Str(data["data"]), c.Nick);
                    break;
                case "guildBroadcast":
                    if (!string.IsNullOrEmpty(c.Guild))
                        await EmitTo(x => x.Gid == c.Gid && x.Guild == c.Guild, "guildreceive", Str(data["data"]), c.Nick);
                    break;
                case "announce":
                    foreach (var x in Clients.Where(x => x.Gid == c.Gid))
                        await Emit(x, "receiveAnnounce", new JsonObject { ["announce"] = Str(data["data"]) });
                    break;
                case "getNotice":
                    await Emit(c, "notice", new JsonObject { ["notice"] = Notice ?? "" });
                    break;
            }
        }

        async Task EmitTo(Func<Client, bool> who, string ev, string msg, string nick)
        {
            foreach (var x in Clients.Where(who))
                await Emit(x, ev, new JsonObject { ["data"] = msg, ["nick"] = nick });
        }

        public Task Emit(Client c, string ev, JsonObject data)
        {
            var arr = new JsonArray(JsonValue.Create(ev), data);
            return Send(c, "42" + arr.ToJsonString(new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }

        static async Task Send(Client c, string text)
        {
            byte[] b = Encoding.UTF8.GetBytes(text);
            await c.SendLock.WaitAsync().ConfigureAwait(false);
            try { if (c.Socket.State == WebSocketState.Open) await c.Socket.SendAsync(new ArraySegment<byte>(b), WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false); }
            catch (Exception) { }
            finally { c.SendLock.Release(); }
        }

        static int Int(JsonNode n)
        {
            if (n == null) return 0;
            int v;
            if (n is JsonValue jv && jv.TryGetValue<int>(out v)) return v;
            return int.TryParse(n.ToString(), out v) ? v : 0;
        }

        static string Str(JsonNode n)
        {
            if (n == null) return "";
            string s;
            if (n is JsonValue jv && jv.TryGetValue<string>(out s)) return s;
            return n.ToJsonString();
        }
    }
}
