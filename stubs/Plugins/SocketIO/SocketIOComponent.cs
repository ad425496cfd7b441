// Stand-in for the "Socket.IO for Unity" asset's SocketIOComponent/SocketIOEvent: a Socket.IO-style client over ClientWebSocket; not that asset's code.
//
// Wire protocol (what the chat relay on 127.0.0.1 must speak; a subset of Engine.IO 4 / Socket.IO 5, default namespace only):
//   transport  one WebSocket to the component's url as given (the game uses ws://HOST:4567/socket.io/?EIO=4&transport=websocket);
//              every packet is one UTF-8 text frame; binary frames are ignored.
//   server -> client  "0{\"sid\":\"..\",...}"  engine open (JSON optional; sid is read from it)  => client sends "40"
//   server -> client  "40" or "40{...}"        namespace connected => "connect" event; the client starts sending its buffered emits
//   client -> server  "42[\"name\"]" or "42[\"name\",DATA]"   an Emit (DATA is JSONObject text, compact, UTF-8 unescaped)
//   server -> client  "42[\"name\",DATA]"      an event for the On("name") handlers (an ack id "42<digits>[..]" is accepted and ignored)
//   server -> client  "2"                      ping => client answers "3" (a "3" from the server is ignored)
//   server -> client  "41"                     namespace disconnect => "disconnect" event, client closes the socket => "close" event
//   server -> client  "44{...}"                connect error => "error" event with that data
//   server -> client  "1"                      engine close => client closes the socket => "close" event
//   client -> server  "41" then a WebSocket close, when the game calls Close() (no events are raised for a Close() by the game)
// Local events: "open" when the WebSocket opens; "error" (data: a string JSONObject with the message) when connecting or reading fails,
// then "close"; "close" when the server ends the connection. Events are queued by the socket's background task and dispatched
// to the On() handlers on the main thread by Update(), i.e. during the engine's frames. Nothing throws into the game.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name;
        public JSONObject data;
        public SocketIOEvent(string name) : this(name, null) { }
        public SocketIOEvent(string name, JSONObject data) { this.name = name; this.data = data; }
        public override string ToString() { return string.Format("[SocketIOEvent: name={0}, data={1}]", name, data); }
    }

    public class SocketIOComponent : MonoBehaviour
    {
        public string url = "ws://127.0.0.1:4567/socket.io/?EIO=4&transport=websocket";
        public bool autoConnect = true;
        public float connectTimeout = 5f;

        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        Session session;

        public bool IsConnected { get { return session != null && session.connected; } }
        public string sid { get { return session == null ? null : session.sid; } }

        void Start() { if (autoConnect && session == null) Connect(); }
        void Update()
        {
            Session s = session;
            SocketIOEvent ev;
            while (s != null && session == s && s.events.TryDequeue(out ev)) Dispatch(ev);
        }
        void OnDestroy() { Close(); }
        void OnApplicationQuit() { Close(); }

        /// <summary>Sets the url and connects.</summary>
        public void ConnectStart(string url) { this.url = url; Connect(); }

        public void Connect()
        {
            // A session that has ended is replaced only when the game calls Connect() again. This
            // stub never reconnects on its own, unlike the asset's component, which keeps trying
            // to connect again while it is meant to be connected.
            if (session != null && !session.ended) return;
            session = new Session();
            Session s = session;
            TimeSpan timeout = TimeSpan.FromSeconds(connectTimeout > 0 ? connectTimeout : 5);
            string target = url;
            Task.Run(() => s.Run(target, timeout));
        }

        /// <summary>Tells the server "41", closes the socket and drops any undispatched event.</summary>
        public void Close()
        {
            Session s = session;
            session = null;
            if (s != null) s.Stop();
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            List<Action<SocketIOEvent>> l;
            if (!handlers.TryGetValue(ev, out l)) handlers[ev] = l = new List<Action<SocketIOEvent>>();
            l.Add(callback);
        }

        public void Off(string ev, Action<SocketIOEvent> callback)
        {
            List<Action<SocketIOEvent>> l;
            if (handlers.TryGetValue(ev, out l)) l.Remove(callback);
        }

        public void Emit(string ev) { Emit(ev, null); }

        /// <summary>Sends 42["ev",data]; buffered until the namespace is connected, dropped when there is no connection.</summary>
        public void Emit(string ev, JSONObject data)
        {
            var sb = new StringBuilder("42[");
            JSONObject.Quote(sb, ev);
            if (data != null) sb.Append(',').Append(data.Print());
            sb.Append(']');
            if (session == null || !session.outgoing.Writer.TryWrite(sb.ToString()))
                Debug.LogWarning("[SocketIO] Emit '" + ev + "' dropped: not connected");
        }

        void Dispatch(SocketIOEvent ev)
        {
            List<Action<SocketIOEvent>> l;
            if (!handlers.TryGetValue(ev.name, out l)) return;
            foreach (Action<SocketIOEvent> h in l.ToArray())
            {
                try { h(ev); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>One connection: the socket, its receive loop (background task), outgoing packets and received events.</summary>
        sealed class Session
        {
            internal readonly ConcurrentQueue<SocketIOEvent> events = new ConcurrentQueue<SocketIOEvent>();
            internal readonly Channel<string> outgoing = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });
            internal volatile bool connected, ended;
            internal volatile string sid;
            readonly ClientWebSocket ws = new ClientWebSocket();
            readonly CancellationTokenSource cts = new CancellationTokenSource();
            readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
            volatile Task sender;

            internal async Task Run(string url, TimeSpan timeout)
            {
                CancellationToken ct = cts.Token;
                try
                {
                    using (var t = CancellationTokenSource.CreateLinkedTokenSource(ct))
                    {
                        t.CancelAfter(timeout);
                        try { await ws.ConnectAsync(new Uri(url), t.Token); }
                        catch (OperationCanceledException) when (!ct.IsCancellationRequested) { throw new TimeoutException("connecting to " + url + " timed out"); }
                    }
                    events.Enqueue(new SocketIOEvent("open"));
                    var buf = new byte[8192];
                    var msg = new MemoryStream();
                    while (!ct.IsCancellationRequested)
                    {
                        WebSocketReceiveResult r = await ws.ReceiveAsync(new ArraySegment<byte>(buf), ct);
                        if (r.MessageType == WebSocketMessageType.Close) break;
                        msg.Write(buf, 0, r.Count);
                        if (!r.EndOfMessage) continue;
                        string text = Encoding.UTF8.GetString(msg.GetBuffer(), 0, (int)msg.Length);
                        msg.SetLength(0);
                        if (r.MessageType == WebSocketMessageType.Text && !await Handle(text, ct)) break;
                    }
                }
                catch (Exception e) when (!ct.IsCancellationRequested)
                {
                    events.Enqueue(new SocketIOEvent("error", JSONObject.CreateStringObject(e.Message)));
                }
                catch (Exception) { }
                finally
                {
                    connected = false;
                    ended = true;
                    outgoing.Writer.TryComplete();
                    if (!ct.IsCancellationRequested)
                    {
                        events.Enqueue(new SocketIOEvent("close"));
                        try
                        {
                            if (ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseReceived)
                                await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(1));
                        }
                        catch (Exception) { }
                    }
                    ws.Dispose();
                }
            }

            /// <summary>Handles one packet; false ends the connection.</summary>
            async Task<bool> Handle(string p, CancellationToken ct)
            {
                if (p.Length == 0) return true;
                switch (p[0])
                {
                    case '0':
                        var open = new JSONObject(p.Substring(1));
                        JSONObject id = open.GetField("sid");
                        if (id != null) sid = id.str;
                        await Send("40", ct);
                        return true;
                    case '1': return false;
                    case '2': await Send("3", ct); return true;
                    case '4': break;
                    default: return true;
                }
                if (p.Length < 2) return true;
                string body = p.Substring(2);
                if (body.StartsWith("/")) { int comma = body.IndexOf(','); body = comma < 0 ? "" : body.Substring(comma + 1); }
                switch (p[1])
                {
                    case '0':
                        connected = true;
                        events.Enqueue(new SocketIOEvent("connect"));
                        if (sender == null) sender = Task.Run(() => SendLoop(ct));
                        return true;
                    case '1':
                        connected = false;
                        events.Enqueue(new SocketIOEvent("disconnect"));
                        return false;
                    case '2':
                        int k = 0;
                        while (k < body.Length && char.IsDigit(body[k])) k++;
                        var arr = new JSONObject(body.Substring(k));
                        if (arr.IsArray && arr.Count > 0 && arr[0].IsString) events.Enqueue(new SocketIOEvent(arr[0].str, arr[1]));
                        return true;
                    case '4':
                        events.Enqueue(new SocketIOEvent("error", body.Length > 0 ? new JSONObject(body) : null));
                        return true;
                    default: return true;
                }
            }

            async Task SendLoop(CancellationToken ct)
            {
                try
                {
                    while (await outgoing.Reader.WaitToReadAsync(ct))
                    {
                        string m;
                        while (outgoing.Reader.TryRead(out m)) await Send(m, ct);
                    }
                }
                catch (Exception) { }
            }

            async Task Send(string text, CancellationToken ct)
            {
                await sendLock.WaitAsync(ct);
                try { await ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, ct); }
                finally { sendLock.Release(); }
            }

            /// <summary>Close() by the game: the emits already made are sent, then "41" and a WebSocket close (at most ~1 s), then the background tasks stop.</summary>
            internal void Stop()
            {
                connected = false;
                outgoing.Writer.TryComplete();
                try
                {
                    if (ws.State == WebSocketState.Open)
                    {
                        Task.Run(async () =>
                        {
                            if (sender != null) await sender;
                            await Send("41", CancellationToken.None);
                            await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        }).Wait(TimeSpan.FromSeconds(1));
                    }
                }
                catch (Exception) { }
                cts.Cancel();
            }
        }
    }
}
