/*
 * Parses tab-separated text tables into in-memory lookups and keeps them in a list of tables
 * addressed by index. LoadTable reads a type row, a default-value row and a label row, then turns
 * each data row into a TableData keyed by the row's ID or by a generated number. It converts each
 * cell by its column's declared type and fills blanks from defaults. AssignTable makes the
 * following loads merge into an existing table instead of appending a new one, until
 * ReleaseAssignedTable is called. Subclasses can watch each cell through OnSetValue and must
 * supply OnVerify, and curParsingRow and curParsingCol feed the error messages.
 */
using System;
using System.Collections;
using System.IO;
using System.Globalization;
using UnityEngine;

namespace Fensanix
{
    public abstract class ABDR : MonoBehaviour, IVerifiable
    {
        #region >> Fields
        /// <summary>
        /// One parsed row, mapping each column label to its converted value: an int, a string, a
        /// float, an ArrayList of ints, or null for an int_a cell that took a null default. The
        /// typed getters unbox directly, so asking for the wrong type throws InvalidCastException.
        /// </summary>
        public class TableData
        {
            private Hashtable table = new Hashtable();

            public Hashtable Table { get { return table; } }

            /// <summary>
            /// An absent label passes a false condition with the quoted key to Util.CheckCondition;
            /// a stored value that is not a string comes back as null.
            /// </summary>
            public string GetValue(string _key)
            {
                Util.CheckCondition(table.Contains(_key), "'" + _key + "'");
                return table[_key] as string;
            }
            public int GetValueInt(string _key)
            {
                Util.CheckCondition(table.Contains(_key), "'" + _key + "'");
                return (int)table[_key];
            }
            public float GetValueSingle(string _key)
            {
                Util.CheckCondition(table.Contains(_key), "'" + _key + "'");
                return (float)table[_key];
            }
            /// <summary>
            /// An absent label gives null from the Hashtable indexer, as does an int_a cell that
            /// stored a null default.
            /// </summary>
            public ArrayList GetValueArray(string _key)
            {
                return (ArrayList)table[_key];
            }
        }

        /// <summary>
        /// Type names expected in the type row. Any other non-empty name makes GetDefaultValues
        /// throw when defaults are used, and LoadTable stores nothing for such a column.
        /// </summary>
        private static readonly string intTypeName = "int";
        private static readonly string strTypeName = "str";
        private static readonly string singleTypeName = "single";
        private static readonly string intArrayTypeName = "int_a";

        /// <summary>
        /// Separates the cells of a row; an int_a cell splits its own items on the space in
        /// seperatorArray.
        /// </summary>
        private char seperator = '\t';
        private static readonly char seperatorArray = ' ';

        /// <summary>
        /// Each entry is a Hashtable from ID to TableData, and its position is the table index used
        /// by GetTable, GetData and AssignTable.
        /// </summary>
        protected ArrayList repository = new ArrayList();
        /// <summary>
        /// At -1, LoadTable appends a new table; any other value names the repository entry that
        /// receives the rows.
        /// </summary>
        protected int assignedTableIndex = -1;

        /// <summary>
        /// 라벨이 있는 행
        /// </summary>
        public int keyRow;
        /// <summary>
        /// ID가 있는 컬럼
        /// </summary>
        private int idCol;
        private const int dataTypeRow = 0;
        private const int defaultValueRow = 1;

        /// <summary>
        /// Static, so numbers generated for tables loaded with _noID keep counting across every
        /// load and every ABDR instance; the first generated ID is 1.
        /// </summary>
        private static int customID = 0;

        //debug
        protected int curParsingRow, curParsingCol;
        #endregion

        #region >> Properties
        protected char Seperator { get { return seperator; } set { seperator = value; } }
        /// <summary>
        /// ID가 있는 컬럼
        /// </summary>
        protected int IDCol { get { return idCol; } set { idCol = value; } }
        protected int DataTypeRow { get { return 0; } }
        protected int DefaultValueRow { get { return 1; } }
        #endregion

        #region >> Methods
        protected int GetNumDatas(int _tableIndex)
        {
            return (repository[_tableIndex] as Hashtable).Count;
        }
        protected Hashtable GetTable(int _index)
        {
            return repository[_index] as Hashtable;
        }
        protected TableData GetData(int _tableIndex, object _id)
        {
            return GetTable(_tableIndex)[_id] as TableData;
        }

        /// <summary>
        /// An empty string gives 0. Any other text goes to Convert.ToInt32, which throws
        /// FormatException for non-numbers and OverflowException for out-of-range values.
        /// </summary>
        protected int ToInt32(string _str)
        {
            //https://msdn.microsoft.com/en-us/library/td55k436(v=vs.110).aspx
            if (_str == "")
                return 0;
            return Convert.ToInt32(_str);
        }

        /// <summary>
        /// 다음 행으로 넘어감.
        /// </summary>
        /// <param name="_reader"></param>
        /// <param name="_skipCount"></param>
        protected void SkipRow(StringReader _reader, int _skipCount)
        {
            // The do-while reads at least one line even when _skipCount is zero or negative. Each
            // read advances curParsingRow and must not reach the end of input.
            int skipCount = _skipCount;
            do
            {
                string header = _reader.ReadLine();
                ++curParsingRow;
                Util.CheckCondition(header != null);
            }
            while (--skipCount > 0);
        }
        /// <summary>
        /// 다음 행으로 넘어가 전부 반환함.
        /// </summary>
        /// <param name="_reader"></param>
        /// <returns></returns>
        protected string[] GetStrArray(StringReader _reader)
        {
            // Assumes the line exists: at end of input ReadLine gives null and Split then throws.
            string header = _reader.ReadLine();
            ++curParsingRow;
            return header.Split(seperator);
        }

        /// <summary>
        /// An empty cell takes the column's default. That path is only reached with defaults on,
        /// because otherwise LoadTable's checkNull rejects empty cells first. The message reports
        /// the 1-based line and column.
        /// </summary>
        private void SetIntValue(Hashtable _table, string _key, string _value, ArrayList _defaultValues, int _index)
        {
            if (_value == "")
                _table.Add(_key, (int)_defaultValues[_index]);
            else
            {
                int n;
                if (!int.TryParse(_value, out n))
                    throw new Exception("Invalid Type Casting: " + _key + ", " + _value + " (" + curParsingRow + "," + curParsingCol + ")");
                _table.Add(_key, n);
            }
        }
        private void SetStrValue(Hashtable _table, string _key, string _value, ArrayList _defaultValues, int _index)
        {
            if (_value == "")
                _table.Add(_key, (string)_defaultValues[_index]);
            else
                _table.Add(_key, _value);
        }
        /// <summary>
        /// Parses with the invariant culture, so '.' is the decimal point whatever the device
        /// locale, and thousands separators are accepted: '1,234.5' gives 1234.5.
        /// </summary>
        private void SetSingleValue(Hashtable _table, string _key, string _value, ArrayList _defaultValues, int _index)
        {
            if (_value == "")
                _table.Add(_key, (float)_defaultValues[_index]);
            else
            {
                float n;
                if (!float.TryParse(_value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out n))
                    throw new Exception("Invalid Type Casting: (" + curParsingRow + "," + curParsingCol + ")");
                _table.Add(_key, n);
            }
        }

        /// <summary>
        /// A filled cell such as '3 10 7' becomes an ArrayList holding 3, 10 and 7. Two spaces in a
        /// row produce an empty item that fails int.TryParse and throws. An empty cell stores the
        /// default as is, which may be null.
        /// </summary>
        private void SetIntArrayValue(Hashtable _table, string _key, string _value, ArrayList _defaultValues, int _index)
        {
            if (_value == "")
                _table.Add(_key, _defaultValues[_index]);
            else
            {
                ArrayList list = new ArrayList();
                string[] sep = _value.Split(seperatorArray);
                foreach (string s in sep)
                {
                    int n;
                    if (!int.TryParse(s, out n))
                        throw new Exception("Failed - int.TryParse(), Source: " + s + " of '" + _value + "'," + "(" + _key + ")");
                    list.Add(n);
                }
                _table.Add(_key, list);
            }
        }

        private ArrayList GetDefaultNoneValues(string[] _types)
        {
            ArrayList list = new ArrayList();
            for (int i = 0; i < _types.Length; ++i)
            {
                if (_types[i] == "")
                    break;

                if (_types[i] == intTypeName)
                    list.Add(0);
                else if (_types[i] == strTypeName)
                    list.Add("");
                else if (_types[i] == singleTypeName)
                    list.Add(0f);
                else if (_types[i] == intArrayTypeName)
                    list.Add(null);
                else throw new Exception("" + i + "(Lenght:" + _types.Length + "): '" + _types[i] + "'");
            }
            return list;
        }
        /// <summary>
        /// Builds one default per column from the default-value row and stops at the first empty
        /// type name, so indices match columns only up to that point. It returns null when defaults
        /// are off, and LoadTable pairs that with checkNull so the Set methods never read it.
        /// Malformed defaults throw from int.Parse or float.Parse.
        /// </summary>
        private ArrayList GetDefaultValues(string[] _types, string[] _defaultValues, bool _useDefaultValue)
        {
            if (!_useDefaultValue)
                return null;

            ArrayList list = new ArrayList();
            for (int i = 0; i < _types.Length; ++i)
            {
                if (_types[i] == "")
                    break;

                if (_types[i] == intTypeName)
                {
                    if (_defaultValues[i] == "")
                        list.Add(0);
                    else
                        list.Add(int.Parse(_defaultValues[i]));
                }
                else if (_types[i] == strTypeName)
                {
                    if (_defaultValues[i] == "")
                        list.Add("");
                    else
                        list.Add(_defaultValues[i]);
                }
                else if (_types[i] == singleTypeName)
                {
                    if (_defaultValues[i] == "")
                        list.Add(0f);
                    else
                        list.Add((float.Parse(_defaultValues[i], CultureInfo.InvariantCulture)));
                }
                else if (_types[i] == intArrayTypeName)
                {
                    if (_defaultValues[i] == "")
                        list.Add(null);
                    else
                    {
                        ArrayList intArray = new ArrayList();
                        foreach (string s in _defaultValues[i].Split(seperatorArray))
                            intArray.Add(int.Parse(s));
                        list.Add(intArray);
                    }
                }
                else throw new Exception("Type: " + _types[i] + ", Value: " + _defaultValues[i]);
            }
            return list;
        }

        /// <summary>
        /// The ID column must be typed int or str; any other type throws. LoadTable skips rows with
        /// an empty ID cell before calling this, so ToInt32's empty-to-zero rule does not apply to
        /// IDs here.
        /// </summary>
        private object ParseID(string[] _types, string[] _fields)
        {
            if (_types[idCol] == intTypeName)
                return ToInt32(_fields[idCol]);
            else if (_types[idCol] == strTypeName)
                return _fields[idCol];
            throw new Exception();
        }

        /// <summary>
        /// Hook called with the column label and the raw cell text before conversion, including for
        /// the ID cell; the base does nothing.
        /// </summary>
        protected virtual void OnSetValue(string _key, string _value)
        {

        }

        public void AssignTable(int _index)
        {
            assignedTableIndex = _index;
        }
        public void ReleaseAssignedTable()
        {
            assignedTableIndex = -1;
        }
        protected int LoadTable(string _data)
        {
            return LoadTable(_data, false, false);
        }
        protected int LoadTable(string _data, bool _useDefaultValue)
        {
            return LoadTable(_data, _useDefaultValue, false);
        }
        /// <summary>
        /// Expects the type row, then the default row, then keyRow - 3 skipped rows (at least one),
        /// then the label row, with data after that. With keyRow 5, lines three and four are
        /// skipped and the labels are on line five. Returns repository.Count - 1, which is the new
        /// table's index when no table was assigned.
        /// </summary>
        protected int LoadTable(string _data, bool _useDefaultValue, bool _noID)
        {
            curParsingRow = 0;
            StringReader str = new StringReader(_data);

            string[] datatypeHeader = GetStrArray(str);
            string[] defaultValueHeader = GetStrArray(str);
            SkipRow(str, keyRow - 3);
            string[] keyHeader = GetStrArray(str);

            Hashtable table = null;
            if (assignedTableIndex == -1)
            {
                table = new Hashtable();
                repository.Add(table);
            }
            else
            {
                table = repository[assignedTableIndex] as Hashtable;
            }
            ArrayList defaultValues = GetDefaultValues(datatypeHeader, defaultValueHeader, _useDefaultValue);

            // Without defaults, every non-ID cell up to the first empty label must be non-empty.
            // With defaults, this check does nothing and blank cells take the default.
            Util.BaseDelegateString checkNull = (arg) => { };
            if (!_useDefaultValue)
                checkNull = (arg) =>
                {
                    Util.CheckCondition(arg != "", "Cell is a null!");
                };


            string temp;
            while (true)
            {
                temp = str.ReadLine();
                ++curParsingRow;
                if (temp == null)
                    break;
                string[] bytes = temp.Split(seperator);

                // Every data line must split into exactly as many cells as the label row.
                Util.CheckCondition(keyHeader.Length == bytes.Length, "Invalid line> " + temp);

                //해당 라인에 ID가 비어있는 경우는 공백으로 취급함.
                if (bytes[idCol] == "")
                    continue;

                object fixedID = null;
                object variantID = null;

                // With _noID the table key is a fresh number from customID, while the parsed ID
                // cell is still stored under its label. Otherwise the parsed ID is both the key
                // and the stored value. Example: with customID at 7 and a str ID cell 'abc', the
                // key is 8 and the stored value is 'abc'.
                if (_noID)
                {
                    fixedID = ++customID;
                    OnSetValue(keyHeader[idCol], bytes[idCol]);
                    variantID = ParseID(datatypeHeader, bytes);
                }
                else
                {
                    OnSetValue(keyHeader[idCol], bytes[idCol]);
                    fixedID = variantID = ParseID(datatypeHeader, bytes);
                }

                TableData td = new TableData();
                // Hashtable.Add throws ArgumentException on a repeated key, including an ID
                // already present in an assigned table.
                table.Add(fixedID, td);

                td.Table.Add(keyHeader[idCol], variantID);

                for (int i = 0; i < keyHeader.Length; i++)
                {
                    if (i == idCol)
                        continue;

                    // Columns stop at the first empty label; later columns are ignored even if
                    // they hold data.
                    if (keyHeader[i] == "")
                        break;

                    Util.CheckCondition(datatypeHeader[i] != "", "Data type not Found!");

                    OnSetValue(keyHeader[i], bytes[i]);

                    checkNull(bytes[i]);

                    // Set before conversion, so a failing cell is reported with its 1-based
                    // column.
                    curParsingCol = i + 1;
                    if (datatypeHeader[i] == intTypeName)
                        SetIntValue(td.Table, keyHeader[i], bytes[i], defaultValues, i);
                    else if (datatypeHeader[i] == strTypeName)
                        SetStrValue(td.Table, keyHeader[i], bytes[i], defaultValues, i);
                    else if (datatypeHeader[i] == singleTypeName)
                        SetSingleValue(td.Table, keyHeader[i], bytes[i], defaultValues, i);
                    else if (datatypeHeader[i] == intArrayTypeName)
                        SetIntArrayValue(td.Table, keyHeader[i], bytes[i], defaultValues, i);
                }
            }
            str.Close();

            return repository.Count - 1;
        }

        /// <summary>
        /// Asserts that no string value in the table starts with a space. Empty strings and
        /// non-string values such as numbers, arrays and null are skipped. The error text names the
        /// row key and the column label.
        /// </summary>
        public void CheckSpaceBar(int _indexTable)
        {
            foreach (DictionaryEntry line in repository[_indexTable] as Hashtable)
            {
                foreach (DictionaryEntry ckey in (line.Value as TableData).Table)
                {
                    if (ckey.Value != null && ckey.Value.GetType() == typeof(string))
                    {
                        string str = ckey.Value as string;
                        if (str == "")
                            continue;
                        Util.CheckCondition(str[0] != ' ', "Error - CheckSpaceBar(), (" + line.Key + "," + ckey.Key + ")");
                    }
                }
            }
        }
        #endregion

        #region >> Functions
        public abstract void OnVerify();
        #endregion
    }
}
