// Stand-in for the game's server: the command line that starts it (not the game's server code).
// Usage: GameServer [httpPort] [chatPort]   (defaults: TORVARIA_SERVER_PORT or 18080, TORVARIA_CHAT_PORT or 4567)
// TORVARIA_SERVER_DOWN=1 starts it in maintenance; TORVARIA_SERVER_BAN=id,id starts it with those ids banned for a day.
using System;
using System.Threading;

namespace Torvaria.GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : Setting.Int("TORVARIA_SERVER_PORT", 18080);
            int chatPort = args.Length > 1 ? int.Parse(args[1]) : Setting.Int("TORVARIA_CHAT_PORT", 4567);

            var server = new Server();
            server.Down = Setting.Get("TORVARIA_SERVER_DOWN", "0") == "1";
            foreach (string id in Setting.Get("TORVARIA_SERVER_BAN", "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                Account a = server.Accounts.Create(id, null, server.Tables, server.Now);
                a.BanBegin = server.Now;
                a.BanEnd = server.Now + 86400;
            }
            server.Start(port, chatPort);
            Console.WriteLine("Torvaria game server stand-in: http://127.0.0.1:{0}/  chat ws://127.0.0.1:{1}/socket.io/  (encrypt={2})",
                server.Port, server.ChatPort, server.Encrypt);

            var quit = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
            quit.Wait();
            server.Stop();
            return 0;
        }
    }

    public static class Setting
    {
        public static string Get(string name, string def)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? def : v;
        }

        public static int Int(string name, int def)
        {
            int v;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out v) ? v : def;
        }
    }
}
