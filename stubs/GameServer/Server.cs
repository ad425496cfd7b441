// Stand-in for the game's server: the HTTP server on 127.0.0.1 that answers the client's requests (not the game's server code).
// Requests: POST http://127.0.0.1:PORT/<path>, form fields named as the client's request classes name them
// (Torvaria.Net.Request.Guild.Admin.Menu.Notice -> "/Guild/Admin/Menu/Notice"; lists and structs are JSON text), plus "token".
// Replies: a JSON object with "result" (Define.ServerResult, "ERR_SUCCEED" on success) and the data the client reads,
// encrypted as Torvaria.Net.Response.Decrypt reads it when Encrypt is on (base64 of a 16-byte IV then AES-CBC/PKCS7 with
// the key "abcdefghijklmnop"). The session cookie comes as Set-Cookie; the client sends it back with the token.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Torvaria.GameServer
{
    /// <summary>An error answer: the handler stops and the client gets this result code (plus any extra fields).</summary>
    public class ResultException : Exception
    {
        public readonly string Result;
        public readonly JsonObject Extra;
        public ResultException(string result, JsonObject extra = null) : base(result) { Result = result; Extra = extra; }
    }

    public class Session
    {
        public string Token;
        public Account Account;
        public int Gid;
    }

    /// <summary>One request as a handler sees it.</summary>
    public class Request
    {
        public Server Server;
        public string Path;
        public Dictionary<string, string> Form = new Dictionary<string, string>();
        public Session Session;
        public string SetCookie;        // a new session cookie to send
        public int Now;

        public Account Account
        {
            get
            {
                if (Session == null || Session.Account == null) throw new ResultException(Results.NOT_FOUND_USER);
                return Session.Account;
            }
        }

        public bool Has(string name) { return Form.ContainsKey(name); }
        public string Str(string name) { string v; return Form.TryGetValue(name, out v) ? v : ""; }
        public int Int(string name) { int v; return int.TryParse(Str(name), out v) ? v : 0; }
        public T Json<T>(string name) { string s = Str(name); return string.IsNullOrEmpty(s) ? default(T) : JsonSerializer.Deserialize<T>(s); }
    }

    public static class Results
    {
        public const string SUCCEED = "ERR_SUCCEED";
        public const string FAILED = "ERR_FAILED";
        public const string BLACK_USER = "ERR_FAILED_BLACK_USER";
        public const string SERVER_DOWN = "ERR_FAILED_SERVER_DOWN";
        public const string INVALID_PASSWORD = "ERR_FAILED_INVALID_PASSWORD";
        public const string INVALID_USER_ID = "ERR_FAILED_INVALID_USER_ID";
        public const string NOT_FOUND_USER = "ERR_FAILED_NOT_FOUND_USER";
        public const string NOT_FOUND_SERVER = "ERR_FAILED_NOT_FOUND_SERVER";
        public const string NICK_EXIST = "ERR_FAILED_NICK_EXIST";
    }

    /// <summary>
    /// The server: Start(port, chatPort) listens on 127.0.0.1 (0 = a free port), Stop() ends it. Handlers are registered by
    /// path with On(path, handler); a handler returns the reply's data (or null) and throws ResultException for an error result.
    /// </summary>
    public class Server
    {
        public delegate JsonObject Handler(Request request);

        public int Port { get; private set; }
        public int ChatPort { get { return Chat != null ? Chat.Port : 0; } }
        public bool Encrypt = Setting.Get("TORVARIA_SERVER_ENCRYPT", "1") != "0";
        /// Maintenance: every request answers ERR_FAILED_SERVER_DOWN.
        public volatile bool Down;
        /// Seconds added to the clock (tests move time forward).
        public int ClockOffset;
        public readonly Tables Tables;
        public readonly Accounts Accounts = new Accounts();
        public ChatRelay Chat { get; private set; }
        public Action<string> Log = s => Console.WriteLine(s);
        /// The patch files the launcher downloads (GET /patch/..., /table/...): see PatchFiles.
        public readonly PatchFiles Patch = new PatchFiles();
        /// Plain files computed when asked (GET, not encrypted): path prefix -> (path -> the file's text, or null for 404).
        public readonly Dictionary<string, Func<string, string>> Downloads = new Dictionary<string, Func<string, string>>();

        readonly Dictionary<string, Handler> handlers = new Dictionary<string, Handler>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        HttpListener listener;
        Task loop;

        public Server() : this(Tables.FindFolder()) { }

        public Server(string dataFolder)
        {
            Tables = new Tables(dataFolder);
            LoginHandlers.Register(this);
            SampleHandlers.Register(this);
            EventHandlers.Register(this);
            CheatHandlers.Register(this);
            LobbyHandlers.Register(this);
            GearHandlers.Register(this);
            StageHandlers.Register(this);
            ShopHandlers.Register(this);
            LeagueHandlers.Register(this);
            ContentHandlers.Register(this);
            BattleHandlers.Register(this);
            GuildHandlers.Register(this);
            ServantHandlers.Register(this);
        }

        public int Now { get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ClockOffset; } }

        public void On(string path, Handler handler) { handlers["/" + path.Trim('/')] = handler; }

        public void Start(int port = 0, int chatPort = 0)
        {
            Port = port > 0 ? port : FreePort();
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            loop = Task.Run(Loop);
            Chat = new ChatRelay(this);
            Chat.Start(chatPort > 0 ? chatPort : FreePort());
        }

        public void Stop()
        {
            if (Chat != null) Chat.Stop();
            if (listener != null) { try { listener.Stop(); listener.Close(); } catch (Exception) { } listener = null; }
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        /// <summary>Whether the account has signed in (has a session).</summary>
        public bool HasSession(Account account)
        {
            lock (sessions) return sessions.Values.Any(x => x.Account == account);
        }

        public Session NewSession(Account account)
        {
            var s = new Session { Token = Guid.NewGuid().ToString("N"), Account = account };
            lock (sessions) sessions[s.Token] = s;
            return s;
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

        void Serve(HttpListenerContext ctx)
        {
            try
            {
                if (Patch.TryServe(ctx, Log) || ServeDownload(ctx)) return;
                string body = "";
                if (ctx.Request.HasEntityBody)
                    using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                var req = new Request { Server = this, Path = ctx.Request.Url.AbsolutePath.TrimEnd('/'), Now = Now };
                Parse(ctx.Request.Url.Query.TrimStart('?'), req.Form);
                Parse(body, req.Form);
                req.Session = FindSession(req.Str("token"), ctx.Request.Headers["Cookie"]);

                JsonObject reply = Answer(req);
                string text = reply.ToJsonString(new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
                Log(req.Path + " " + string.Join("&", req.Form.Select(kv => kv.Key + "=" + kv.Value)) + " -> " + (string)reply["result"]);

                byte[] bytes = Encoding.UTF8.GetBytes(Encrypt ? EncryptText(text) : text);
                if (req.SetCookie != null) ctx.Response.Headers["Set-Cookie"] = req.SetCookie;
                ctx.Response.ContentType = Encrypt ? "text/plain; charset=utf-8" : "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception e)
            {
                Log("error: " + e);
                try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { }
            }
        }

        bool ServeDownload(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            var d = Downloads.FirstOrDefault(x => path.StartsWith(x.Key));
            if (d.Value == null) return false;
            string text = d.Value(path);
            Log("GET " + path + " -> " + (text != null ? text.Length + " chars" : "404"));
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
            if (text == null) ctx.Response.StatusCode = 404;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
            return true;
        }

        /// The reply to one request: the handler's data with "result".
        public JsonObject Answer(Request req)
        {
            JsonObject data;
            try
            {
                if (Down) throw new ResultException(Results.SERVER_DOWN);
                if (req.Session != null && req.Session.Account != null && req.Session.Account.IsBanned(req.Now))
                    throw Banned(req.Session.Account);
                Handler h;
                if (!handlers.TryGetValue(req.Path, out h))
                {
                    Log("no handler for " + req.Path);
                    throw new ResultException(Results.FAILED);
                }
                Account spender = req.Session?.Account;
                int jewel = spender?.Jewel ?? 0;
                data = h(req) ?? new JsonObject();
                if (spender != null && spender.Jewel < jewel)
                {
                    spender.JewelUsed += jewel - spender.Jewel;   // crystals spent, whatever bought them: the reply's user.jewel counts them
                    if (data["user"] is JsonObject user && user.ContainsKey("jewel")) user["jewel"] = EventHandlers.JewelJson(spender);
                }
                ContentHandlers.CountAction(req, data);
                data["result"] = Results.SUCCEED;
            }
            catch (ResultException e)
            {
                data = e.Extra ?? new JsonObject();
                data["result"] = e.Result;
            }
            if (!data.ContainsKey("now")) data["now"] = req.Now;
            return data;
        }

        public static ResultException Banned(Account a)
        {
            return new ResultException(Results.BLACK_USER, new JsonObject { ["begin_time"] = a.BanBegin, ["end_time"] = a.BanEnd });
        }

        Session FindSession(string token, string cookie)
        {
            lock (sessions)
            {
                Session s;
                if (!string.IsNullOrEmpty(token) && sessions.TryGetValue(token, out s)) return s;
                foreach (string part in (cookie ?? "").Split(';'))
                {
                    string p = part.Trim();
                    if (p.StartsWith("TSESSION=") && sessions.TryGetValue(p.Substring(9), out s)) return s;
                }
                return null;
            }
        }

        static void Parse(string text, Dictionary<string, string> form)
        {
            if (string.IsNullOrEmpty(text)) return;
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int i = pair.IndexOf('=');
                string k = WebUtility.UrlDecode(i < 0 ? pair : pair.Substring(0, i));
                string v = i < 0 ? "" : WebUtility.UrlDecode(pair.Substring(i + 1));
                form[k] = v;
            }
        }

        static readonly byte[] Key = Encoding.ASCII.GetBytes("abcdefghijklmnop");

        /// As Torvaria.Net.Response.Decrypt reads it: base64(IV[16] + AES-CBC-PKCS7(text)).
        public static string EncryptText(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }

        public static string DecryptText(string text)
        {
            byte[] all = Convert.FromBase64String(text);
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = all.Take(16).ToArray();
                byte[] plain = aes.CreateDecryptor().TransformFinalBlock(all, 16, all.Length - 16);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
