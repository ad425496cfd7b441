/*
 * Indexes tab-separated table files on disk without keeping their rows in memory. Loading records,
 * for each row ID, the byte offset and length of its line, plus a map from label to column built
 * from the header row. Later reads seek into the still-open FileStream, decode the bytes as UTF-16
 * and pass the split fields to the handle's CreateData, caching the result per handle while
 * UseCache is set. An AHandle owns one FileStream and is the key into every lookup. The single
 * component instance registers itself in Awake and the static helpers go through it, so it must
 * exist before tables are loaded or queried.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Fensanix
{
    /// <summary>
    /// new generated data reposistory(gdr)
    /// 읽기 전용입니다.
    /// </summary>
    public abstract class ANewGDR : MonoBehaviour
    {
        /// <summary>
        /// Set once in Awake; a second instance fails Util.CheckCondition.
        /// </summary>
        private static ANewGDR instNewGDR;

        /// <summary>
        /// 맨 앞줄부터 해당 row까지 건너뜀.
        /// </summary>
        public int startRow = 5;

        /// <summary>
        /// Decides how ReadBody turns a line into its ID. LoadTable or LoadTableNoID sets it right
        /// before reading, so it only holds for the load in progress.
        /// </summary>
        private delegate string GenerateIDMethod(string _line, int[] _param);
        private GenerateIDMethod GenIDMethod;

        /// <summary>
        /// keys maps each FileStream to its map from label to column; datas maps it to a Hashtable
        /// from ID to a pair of byte offset and byte length.
        /// </summary>
        private Hashtable keys = new Hashtable();
        private Hashtable datas = new Hashtable();

        private int noIDCount;
        /// <summary>
        /// For each handle, a Hashtable from ID to the AData built on first access; it is only
        /// filled while UseCache is true.
        /// </summary>
        private Hashtable cachedDatas = new Hashtable();

        protected abstract string GetFullPath(string _relativePath);

        static ANewGDR()
        {
        }

        /// <summary>
        /// Closes the stream of each handle that has an entry in the cache.
        /// </summary>
        private void OnDestroy()
        {
            foreach (DictionaryEntry e in cachedDatas)
            {
                FileStream fs = (e.Key as AHandle).FS;
                if (fs != null)
                    fs.Close();
            }
        }

        #region >> Cache
        public static bool UseCache { get; set; }

        public static void ClearCache()
        {
            instNewGDR.cachedDatas.Clear();
        }
        #endregion

        #region >> Data
        /// <summary>
        /// Returns null for an unknown ID. The stored length excludes the line break, so the
        /// decoded text is exactly the row, which is then split on tabs.
        /// </summary>
        private AData NewData(AHandle _h, string _id)
        {
            object[] poss = (datas[_h.FS] as Hashtable)[_id] as object[];
            if (poss == null)
                return null;

            int x = (int)poss[0];
            int y = (int)poss[1];
            byte[] bytes = new byte[y];
            _h.FS.Seek(x, SeekOrigin.Begin);
            _h.FS.Read(bytes, 0, y);

            return _h.CreateData(Encoding.Unicode.GetString(bytes).Split('\t'));
        }
        public AData GetData(AHandle _h, int _id)
        {
            return GetData(_h, _id.ToString());
        }
        /// <summary>
        /// With caching on, a missing ID is not cached, so each lookup of it seeks again through
        /// NewData and returns null.
        /// </summary>
        public AData GetData(AHandle _h, string _id)
        {
            if (UseCache == false)
                return NewData(_h, _id);

            Hashtable vv = cachedDatas[_h] as Hashtable;
            if (vv == null)
                cachedDatas.Add(_h, vv = new Hashtable());

            AData v = vv[_id] as AData;
            if (v == null)
            {
                v = NewData(_h, _id);
                if (v == null)
                    return null;
                vv.Add(_id, v);
            }

            return v;
        }
        public Hashtable GetTable(AHandle _h)
        {
            return datas[_h.FS] as Hashtable;
        }
        public static ANewGDR Inst { get { return instNewGDR; } }
        public static Dictionary<string, int> GetColumn(AHandle _h)
        {
            return instNewGDR.keys[_h.FS] as Dictionary<string, int>;
        }
        #endregion

        #region >> Methods
        /// <summary>
        /// !!주의!! table들을 먼저 로드후 사용
        /// </summary>
        private void Awake()
        {
            Util.CheckCondition(instNewGDR == null);
            instNewGDR = this;
        }

        /// <summary>
        /// 스트리밍 파일, 키, 데이터 값 초기화
        /// </summary>
        /// <param name="_h"></param>
        /// <param name="_path"></param>
        /// <param name="_sr"></param>
        /// <param name="_di"></param>
        /// <param name="_fields"></param>
        private void NewFile(AHandle _h, string _path, ref StreamReader _sr, ref Hashtable _di, ref Dictionary<string, int> _fields)
        {
            // The stream opens read-only, lets others read and write the file, and stays open
            // because NewData seeks into it later. The handle's OnSet receives the column map
            // while it is still empty; ReadHead fills that same dictionary afterwards.
            FileStream fs = new FileStream(GetFullPath(_path),
                FileMode.Open,
                FileAccess.Read,
                FileShare.ReadWrite);

            _sr = new StreamReader(fs);
            _di = new Hashtable();
            datas.Add(fs, _di);
            _fields = new Dictionary<string, int>();
            keys.Add(fs, _fields);
            _h.Set(fs, _fields);
        }

        /// <summary>
        /// 파일 테이블 양식 읽기, 읽기 시작 pos 반환
        /// </summary>
        /// <param name="_sr"></param>   
        /// <param name="_fields"></param>
        /// <returns></returns>
        private int ReadHead(StreamReader _sr, Dictionary<string, int> _fields)
        {
            // Byte offsets assume two bytes per character and four per line break, matching the
            // Encoding.Unicode decoding in NewData, and start at 2 before the first line. Example
            // with startRow 5: four skipped lines of 10 characters give 2 + 4 * 24 = 98, and a
            // 20-character label line returns 98 + 44 = 142, the offset of the first data row.
            int pos = 2;
            string temp = "";

            int i = startRow - 1;
            while (i-- > 0)
            {
                temp = _sr.ReadLine();
                pos += temp.Length * 2 + 4;
            }

            temp = _sr.ReadLine();
            string[] keys = temp.Split('\t');
            for (int i2 = 0; i2 < keys.Length; i2++)
            {
                // Empty labels are skipped but still use up a column index, so positions match the
                // split fields; a repeated label makes Dictionary.Add throw.
                if (keys[i2] == "")
                    continue;
                _fields.Add(keys[i2], i2);
            }

            return pos + (temp.Length * 2 + 4);
        }
        /// <summary>
        /// Gives '1', '2' and so on, because LoadTableNoID resets noIDCount. It never returns an
        /// empty string, so every remaining line is indexed.
        /// </summary>
        private string GenNoID(string _line, int[] _unused)
        {
            return (++noIDCount).ToString();
        }
        /// <summary>
        /// The default ID is the text before the first tab, or the whole line when it has no tab;
        /// an empty first cell ends ReadBody.
        /// </summary>
        private string GenerateID(string _line, int[] _unused)
        {
            int tab = _line.IndexOf("\t");
            return tab < 0 ? _line : _line.Substring(0, tab);
        }
        /// <summary>
        /// _param[0] is the first ID column and _param[1] the number of columns joined with '.'.
        /// Example: the line 'x\t3\t4\tname' with {1, 2} gives '3.4'. A line that is too short or
        /// an empty first ID cell returns an empty string, which stops ReadBody.
        /// </summary>
        private string GenerateIDs(string _line, int[] _param)
        {
            string[] bytes = _line.Split('\t');
            if (bytes.Length <= _param[0])
                return "";

            //컬럼_번호
            int colPos = _param[0];
            string ids = bytes[colPos];
            if (ids == "")
                return "";

            //컬럼_총개수
            int prevmax = colPos + _param[1];

            ++colPos;
            for (; colPos < prevmax; ++colPos)
                ids += "." + bytes[colPos];

            return ids;
        }
        /// <summary>
        /// Builds the same dotted form as GenerateIDs so callers can look up multi-column IDs, e.g.
        /// GenID(3, 4) gives '3.4'; it needs at least one element.
        /// </summary>
        public static string GenID(params int[] _ids)
        {
            string id = _ids[0].ToString();
            for (int i = 1; i < _ids.Length; ++i)
                id += "." + _ids[i];
            return id;
        }
        public static string GenID(params string[] _ids)
        {
            string id = _ids[0];
            for (int i = 1; i < _ids.Length; ++i)
                id += "." + _ids[i];
            return id;
        }
        /// <summary>
        /// 테이블 데이터 byte 위치 + 길이 읽기
        /// </summary>
        /// <param name="_pos"></param>
        /// <param name="_sr"></param>    
        /// <param name="_di"></param>
        /// <param name="_paramID"></param>
        private void ReadBody(int _pos, StreamReader _sr, Hashtable _di, int[] _paramID)
        {
            // Reads until the end of the file or the first line whose ID is empty. Each line
            // records its start offset and byte length, and the next offset adds four for the line
            // break. A repeated ID makes Hashtable.Add throw.
            int pos = _pos;
            while (!_sr.EndOfStream)
            {
                string tt = _sr.ReadLine();
                string id = GenIDMethod(tt, _paramID);
                if (id == "")
                    break;

                int length = tt.Length * 2;
                _di.Add(id, new object[] { pos, length });
                pos += length + 4;
            }
        }

        /// <summary>
        /// gdr 파일 읽기
        /// </summary>
        /// <param name="_sr"></param>
        /// <param name="_di"></param>
        /// <param name="_fields"></param>
        /// <param name="_paramID"></param>
        private void ReadData(StreamReader _sr, Hashtable _di, Dictionary<string, int> _fields, int[] _paramID)
        {
            int pos = ReadHead(_sr, _fields);
            ReadBody(pos, _sr, _di, _paramID);
        }

        /// <summary>
        /// 테이블 데이터를 읽어옴.
        /// </summary>
        /// <param name="_handle"></param>
        /// <param name="_path"></param>
        public void LoadTable(AHandle _handle, string _path)
        {
            // Null parameters select GenerateID, which uses the first cell as the ID.
            LoadTable(_handle, _path, (int[])null);
        }
        /// <summary>
        /// 사람이 만들 ID
        /// </summary>
        /// <param name="_handle"></param>
        /// <param name="_path"></param>
        /// <param name="_count"></param>
        public void LoadTable(AHandle _handle, string _path, int _count)
        {
            // Joins the first _count columns into a dotted ID; with _count 2, cells 3 and 4 give
            // '3.4'.
            LoadTable(_handle, _path, new[] { 0, _count });
        }
        public void LoadTable(AHandle _handle, string _path, params int[] _paramID)
        {
            StreamReader sr = null;
            Hashtable di = null;
            Dictionary<string, int> fields = null;
            NewFile(_handle, _path, ref sr, ref di, ref fields);

            if (_paramID != null)
                GenIDMethod = GenerateIDs;
            else
                GenIDMethod = GenerateID;

            ReadData(sr, di, fields, _paramID);
        }

        /// <summary>
        /// 시스템에서 할당하는 커스톰 불가능한 ID
        /// </summary>
        /// <param name="_handle"></param>
        /// <param name="_path"></param>   
        public void LoadTableNoID(AHandle _handle, string _path)
        {
            // Row IDs are '1', '2' and so on in file order, so rows are fetched by position.
            StreamReader sr = null;
            Hashtable di = null;
            Dictionary<string, int> fields = null;
            NewFile(_handle, _path, ref sr, ref di, ref fields);
            noIDCount = 0;
            GenIDMethod = GenNoID;
            ReadData(sr, di, fields, null);
        }
        #endregion

        #region >> Functions
        /// <summary>
        /// The handle must have been loaded; otherwise its datas entry is null and the call throws.
        /// </summary>
        public static bool Contains(AHandle _h, string _id)
        {
            return (instNewGDR.datas[_h.FS] as Hashtable).Contains(_id);
        }
        #endregion

        #region >> Sub Classes
        /// <summary>
        /// Ties one loaded file to its lookups. NewFile calls Set once with the stream and the
        /// column map. Subclasses implement OnSet to keep column positions and CreateData to wrap a
        /// row's fields. GetData goes through the singleton, so caching applies to it.
        /// </summary>
        public abstract class AHandle
        {
            private FileStream fs;
            public FileStream FS { get { return fs; } }

            public void Set(FileStream _fs, Dictionary<string, int> _column)
            {
                fs = _fs;
                OnSet(_column);
            }
            public AData GetData(string _id)
            {
                return Inst.GetData(this, _id);
            }
            public AData GetData(int _id)
            {
                return Inst.GetData(this, _id);
            }

            public abstract void OnSet(Dictionary<string, int> _column);
            public abstract AData CreateData(string[] _fields);
        }
        /// <summary>
        /// Holds one row's raw fields, and subclasses map labels to indices in GetColumn. The
        /// numeric getters treat an empty cell as 0 and otherwise use int.Parse or
        /// invariant-culture float.Parse, which throw on malformed text.
        /// </summary>
        public abstract class AData
        {
            public readonly string[] fields;
            public AData(string[] _f)
            {
                fields = _f;
            }

            protected abstract int GetColumn(string _key);

            public string GetValue(int _index) { return fields[_index]; }
            public int GetValueInt(int _index)
            {
                string str = GetValue(_index);
                if (str == "")
                    return 0;
                return int.Parse(str);
            }
            public float GetValueSingle(int _index)
            {
                string str = GetValue(_index);
                if (str == "")
                    return 0f;
                return float.Parse(str, CultureInfo.InvariantCulture);
            }
            public string GetValue(string _key)
            {
                return fields[GetColumn(_key)];
            }
            public int GetValueInt(string _key)
            {
                string str = GetValue(_key);
                if (str == "")
                    return 0;
                return int.Parse(str);
            }
            public float GetValueSingle(string _key)
            {
                string str = GetValue(_key);
                if (str == "")
                    return 0f;
                return float.Parse(str, CultureInfo.InvariantCulture);
            }
        }
        #endregion
    }
}
