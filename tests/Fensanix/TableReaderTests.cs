/*
 * Writes small table files and strings in the layouts the two table readers parse, then checks
 * rows by id, typed values, defaults and errors. The ANewGDR tests go through one shared reader
 * and a Handle that keeps the column map passed to OnSet, so each Data row can look columns up by
 * name. The ABDR tests use a subclass that sets the key row to 3 and exposes the protected load
 * and lookup methods. One test switches the current culture to check that decimal parsing does not
 * depend on it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Fensanix;
using UnityEngine;
using Xunit;

namespace Tests.Fensanix
{
    // ANewGDR and ABDR reading table files laid out as their readers parse them.
    public class TableReaderTests
    {
        /// <summary>
        /// Receives the key row's name-to-index map through OnSet and gives every row it creates
        /// that same map.
        /// </summary>
        class Handle : ANewGDR.AHandle
        {
            Dictionary<string, int> column;
            public override void OnSet(Dictionary<string, int> _column) { column = _column; }
            public override ANewGDR.AData CreateData(string[] _fields) { return new Data(_fields, column); }
        }

        class Data : ANewGDR.AData
        {
            readonly Dictionary<string, int> column;
            public Data(string[] _f, Dictionary<string, int> _c) : base(_f) { column = _c; }
            protected override int GetColumn(string _key) { return column[_key]; }
        }

        // The game's own reader: "TestTables/x" is Application.dataPath/TestTables/x.txt.
        static readonly string Dir = Path.Combine(Application.dataPath, "TestTables");

        /// <summary>
        /// Creates the singleton reader on first use and keeps its GameObject across scene loads.
        /// Every access also creates the table folder, so files can be written before the reader
        /// opens them.
        /// </summary>
        static ANewGDR Gdr0
        {
            get
            {
                if (ANewGDR.Inst == null)
                {
                    GameObject go = new GameObject("GDR");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    Torvaria.NewGDR.CheckSingleton(go);
                }
                Directory.CreateDirectory(Dir);
                return ANewGDR.Inst;
            }
        }

        // UTF-16 with BOM and CRLF; four rows before the key row (startRow 5).
        static string WriteGdr(string _name, params string[] _rows)
        {
            // The key row is the fifth line, with columns id, name, atk and rate at indexes 0 to
            // 3.
            var lines = new List<string> { "desc", "type", "comment", "etc", "id\tname\tatk\trate" };
            lines.AddRange(_rows);
            // Encoding.Unicode writes UTF-16 little-endian with a byte-order mark. The returned
            // path has no extension, which is the form LoadTable is given.
            File.WriteAllText(Path.Combine(Dir, _name + ".txt"), string.Join("\r\n", lines) + "\r\n", Encoding.Unicode);
            return "TestTables/" + _name;
        }

        [Fact]
        public void NewGdrLoadsRowsByIdWithTypedValues()
        {
            var h = new Handle();
            // Row 102 has empty atk and rate cells, which read as 0. The all-empty row stops
            // loading, so row 103 after it is never read.
            Gdr0.LoadTable(h, WriteGdr("hero", "101\tKnight\t45\t1.5", "102\tArcher\t\t", "\t\t\t", "103\tAfterBlank\t1\t1"));

            ANewGDR.AData knight = h.GetData(101);
            Assert.Equal("Knight", knight.GetValue("name"));
            Assert.Equal(45, knight.GetValueInt("atk"));
            Assert.Equal(1.5f, knight.GetValueSingle("rate"));
            Assert.Equal("Archer", h.GetData("102").GetValue(1));
            Assert.Equal(0, h.GetData(102).GetValueInt("atk"));
            Assert.Equal(0f, h.GetData(102).GetValueSingle(3));
            Assert.Null(h.GetData(999));
            Assert.True(ANewGDR.Contains(h, "102"));
            // a row with an empty id ends the table
            Assert.False(ANewGDR.Contains(h, "103"));
            Assert.Equal(3, ANewGDR.GetColumn(h)["rate"]);
        }

        [Fact]
        public void NewGdrJoinsKeyColumnsIntoGenIdAndNumbersNoIdTables()
        {
            var h = new Handle();
            // The 2 makes the first two columns the key, joined with a dot into ids "1.2" and
            // "1.3", so a lookup by "1" alone finds nothing.
            Gdr0.LoadTable(h, WriteGdr("level", "1\t2\t30\t0.5", "1\t3\t40\t0.7"), 2);
            Assert.Equal(40, h.GetData(ANewGDR.GenID(new[] { 1, 3 })).GetValueInt("atk"));
            Assert.Equal("1.2", ANewGDR.GenID(new[] { "1", "2" }));
            Assert.Null(h.GetData("1"));

            var n = new Handle();
            // With no id column, rows are numbered from 1 in file order. Both rows starting with 7
            // are kept, and the second is number 2.
            Gdr0.LoadTableNoID(n, WriteGdr("noid", "7\ta\t1\t1", "7\tb\t2\t2"));
            Assert.Equal("b", n.GetData(2).GetValue("name"));
        }

        [Fact]
        public void NewGdrCacheHandsBackTheSameRow()
        {
            var h = new Handle();
            Gdr0.LoadTable(h, WriteGdr("cache", "5\tX\t1\t1"));
            // With the cache on, two lookups give the same object. The cache is switched off in
            // finally so other tests are unaffected, and after that each lookup builds a new row.
            ANewGDR.UseCache = true;
            try { Assert.Same(h.GetData(5), h.GetData(5)); }
            finally { ANewGDR.UseCache = false; }
            Assert.NotSame(h.GetData(5), h.GetData(5));
        }

        [Fact]
        public void NewGdrMissingFileThrows()
        {
            Assert.ThrowsAny<IOException>(() => Gdr0.LoadTable(new Handle(), "TestTables/absent"));
        }

        class Bdr : ABDR
        {
            /// <summary>
            /// keyRow 3 matches BdrHead: a type row, a default row and a comment line come before
            /// the column names.
            /// </summary>
            public int Load(string _data, bool _useDefault) { keyRow = 3; return LoadTable(_data, _useDefault); }
            public TableData Get(int _table, object _id) { return GetData(_table, _id); }
            public int Count(int _table) { return GetNumDatas(_table); }
            public override void OnVerify() { }
        }

        /// <summary>
        /// The header rows are the column types (int_a being a space-separated int list), one
        /// default per column, a comment line, and then the names.
        /// </summary>
        const string BdrHead = "int\tstr\tsingle\tint_a\n7\tnone\t0.5\t1 2\ncomment\nid\tname\trate\tlist\n";

        static Bdr NewBdr() { return new GameObject("BDR").AddComponent<Bdr>(); }

        [Fact]
        public void BdrParsesTypedColumnsAndDefaults()
        {
            Bdr b = NewBdr();
            // Sword fills every cell; the all-empty row is skipped; row 2 gives only its id and
            // takes every default.
            int t = b.Load(BdrHead + "1\tSword\t2.5\t3 4 5\n\t\t\t\n2\t\t\t\n", true);

            ABDR.TableData sword = b.Get(t, 1);
            Assert.Equal("Sword", sword.GetValue("name"));
            Assert.Equal(2.5f, sword.GetValueSingle("rate"));
            Assert.Equal(new object[] { 3, 4, 5 }, sword.GetValueArray("list").ToArray());
            Assert.Equal(1, sword.GetValueInt("id"));
            // empty cells take the default row; a row with no id is skipped
            ABDR.TableData two = b.Get(t, 2);
            Assert.Equal("none", two.GetValue("name"));
            Assert.Equal(0.5f, two.GetValueSingle("rate"));
            Assert.Equal(new object[] { 1, 2 }, two.GetValueArray("list").ToArray());
            Assert.Equal(2, b.Count(t));
            Assert.Null(b.Get(t, 3));
        }

        [Fact]
        public void DecimalsReadTheSameOnACommaDecimalDevice()
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, but 1.5 and 2.5 written with a dot must still
            // parse the same.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var h = new Handle();
                Gdr0.LoadTable(h, WriteGdr("comma", "101\tKnight\t45\t1.5"));
                Assert.Equal(1.5f, h.GetData(101).GetValueSingle("rate"));

                Bdr b = NewBdr();
                int t = b.Load(BdrHead + "1\tSword\t2.5\t3\n2\t\t\t\n", true);
                Assert.Equal(2.5f, b.Get(t, 1).GetValueSingle("rate"));
                Assert.Equal(0.5f, b.Get(t, 2).GetValueSingle("rate"));
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void BdrRejectsBadCells()
        {
            Bdr b = NewBdr();
            // Each of these is rejected: "x" in a single column, an empty cell with defaults off,
            // a row one cell short, and a lookup of a column name not in the header.
            Assert.Throws<Exception>(() => b.Load(BdrHead + "1\tA\tx\t1\n", true));
            Assert.Throws<Exception>(() => b.Load(BdrHead + "1\t\t1\t1\n", false));
            Assert.Throws<Exception>(() => b.Load(BdrHead + "1\tA\t1\n", true));
            int t = b.Load(BdrHead + "1\tA\t1\t1\n", true);
            Assert.Throws<Exception>(() => b.Get(t, 1).GetValue("missing"));
        }
    }
}
