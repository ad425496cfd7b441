using System;
using System.Diagnostics;
using System.IO;
using Torvaria.GameServer;
using Xunit;

namespace Tests.Game
{
    // The start program as the README runs it: a server stand-in on free ports and the player with a typed script on its
    // standard input. Job scripts sit in player/ and start after player/login.txt (a new player's way to the Lobby).
    static class Play
    {
        /// What the last run wrote to stderr (the engine logs [Exception] lines there).
        public static string Errors = "";

        public static Server StartServer()
        {
            // Its log is discarded.
            var server = new Server(Path.Combine(AppContext.BaseDirectory, "Datas")) { Log = s => { } };
            server.Start();
            return server;
        }

        /// A copy of the shipped data (--data): the tables and resources the start program reads (in _data, or a new folder).
        public static string DataCopy(string _data = null)
        {
            // Files are copied without overwrite, so if the _data folder already holds any of
            // them, File.Copy throws.
            string data = _data ?? Directory.CreateTempSubdirectory("torvaria-data").FullName;
            foreach (string dir in new[] { "Datas", "Resources" })
                foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, dir), "*", SearchOption.AllDirectories))
                {
                    // The relative path keeps Datas/ and Resources/ and their subfolders in the
                    // copy.
                    string to = Path.Combine(data, Path.GetRelativePath(AppContext.BaseDirectory, f));
                    Directory.CreateDirectory(Path.GetDirectoryName(to));
                    File.Copy(f, to);
                }
            return data;
        }

        /// A copy of the shipped data (--data) with one replacement in a table (a stage's time limit shorter than its fight).
        public static string DataWith(string _table, string _from, string _to)
        {
            string data = DataCopy();
            string table = Path.Combine(data, "Datas", "Table_" + _table + ".txt");
            // The table is written back as UTF-16. Replace changes every match, and silently
            // changes nothing if _from isn't there.
            File.WriteAllText(table, File.ReadAllText(table).Replace(_from, _to), System.Text.Encoding.Unicode);
            return data;
        }

        /// A script of player/ (NAME, or NAME.txt).
        public static string Script(string _name)
        {
            if (!_name.EndsWith(".txt")) _name += ".txt";
            // Walks up from the build folder looking for player/. The first folder found on the
            // way up wins.
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "player", _name))) return File.ReadAllText(Path.Combine(d.FullName, "player", _name));
            throw new FileNotFoundException("player/" + _name);
        }

        /// The account login.txt signs in with, made before the run so a test can give it values of its own.
        public static Account Account(Server _server)
        {
            return _server.Accounts.Create("newbie01", "pass1234", _server.Tables, _server.Now);
        }

        /// login.txt, then the job's script: what the player printed.
        public static string InLobby(Server _server, string _script)
        {
            return Run(_server, Script("login") + "\n" + _script);
        }

        /// Runs the start program with the script on its standard input, a new save folder unless one is given.
        public static string Run(Server _server, string _script, string _save = null, string _data = null, string _args = "")
        {
            string save = _save ?? Directory.CreateTempSubdirectory("torvaria-save").FullName;
            // _args is appended as it is, so it needs its own leading space.
            string args = "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" --save \"" + save + "\"" + (_data == null ? "" : " --data \"" + _data + "\"") + _args;
            var start = new ProcessStartInfo("dotnet", args)
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
            };
            start.Environment["TORVARIA_SERVER_PORT"] = _server.Port.ToString();
            start.Environment["TORVARIA_CHAT_PORT"] = _server.ChatPort.ToString();
            try
            {
                using (Process player = Process.Start(start))
                {
                    // stderr is read at the same time as stdout, so a player that fills the stderr
                    // pipe can't block the run.
                    var errors = player.StandardError.ReadToEndAsync();
                    player.StandardInput.Write(_script);
                    // Closing stdin ends the script: the player sees the end of its input.
                    player.StandardInput.Close();
                    string screen = player.StandardOutput.ReadToEnd();
                    // Waits two minutes (120000 ms). A player still running after that fails the
                    // test.
                    Assert.True(player.WaitForExit(120000));
                    Errors = errors.Result;
                    return screen;
                }
            }
            finally { if (_save == null) Directory.Delete(save, true); }
        }
    }
}
