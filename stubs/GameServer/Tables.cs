// Stand-in for the game's server: reads the data tables the client ships (001_Assets/Datas/Table_*.txt, UTF-16, tab separated).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Torvaria.GameServer
{
    /// <summary>One data table: rows by id (the first column), values by column name.</summary>
    public class Table
    {
        public readonly string Name;
        public readonly List<string> Columns = new List<string>();
        public readonly List<Dictionary<string, string>> Rows = new List<Dictionary<string, string>>();
        readonly Dictionary<string, Dictionary<string, string>> byId = new Dictionary<string, Dictionary<string, string>>();

        public Table(string name) { Name = name; }

        public Dictionary<string, string> Row(object id)
        {
            Dictionary<string, string> r;
            return byId.TryGetValue(Convert.ToString(id), out r) ? r : null;
        }

        public static string Str(Dictionary<string, string> row, string col)
        {
            string v;
            return row != null && row.TryGetValue(col, out v) ? v : "";
        }

        public static int Int(Dictionary<string, string> row, string col)
        {
            double d;
            return double.TryParse(Str(row, col), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? (int)d : 0;
        }

        /// The file format: a few comment lines, a line "-", the column names, then one row per line.
        public static Table Load(string path)
        {
            var t = new Table(Path.GetFileNameWithoutExtension(path));
            if (!File.Exists(path)) return t;
            string[] lines = File.ReadAllText(path, Encoding.Unicode).Replace("\r", "").Split('\n');
            int i = Array.IndexOf(lines, "-");
            i = i < 0 ? 0 : i + 1;
            if (i >= lines.Length) return t;
            t.Columns.AddRange(lines[i].Split('\t'));
            for (i++; i < lines.Length; i++)
            {
                if (lines[i].Length == 0) continue;
                string[] cells = lines[i].Split('\t');
                var row = new Dictionary<string, string>();
                for (int c = 0; c < t.Columns.Count && c < cells.Length; c++) row[t.Columns[c]] = cells[c];
                t.Rows.Add(row);
                t.byId[cells[0]] = row;
            }
            return t;
        }
    }

    /// <summary>The tables the server reads, loaded once from the data folder.</summary>
    public class Tables
    {
        readonly string folder;
        readonly Dictionary<string, Table> loaded = new Dictionary<string, Table>();

        public Tables(string folder) { this.folder = folder; }

        /// The data folder: TORVARIA_DATAS, else 001_Assets/Datas found upward from the working folder or the program.
        public static string FindFolder()
        {
            string env = Environment.GetEnvironmentVariable("TORVARIA_DATAS");
            if (!string.IsNullOrEmpty(env)) return env;
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "001_Assets", "Datas");
                    if (Directory.Exists(p)) return p;
                }
            }
            return "Datas";
        }

        public Table this[string name]
        {
            get
            {
                lock (loaded)
                {
                    Table t;
                    if (!loaded.TryGetValue(name, out t))
                        loaded[name] = t = Table.Load(Path.Combine(folder, "Table_" + name + ".txt"));
                    return t;
                }
            }
        }
    }
}
