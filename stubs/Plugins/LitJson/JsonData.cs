// Stand-in for LitJson's JsonData/JsonType: a JSON value tree with LitJson's documented behaviour; not LitJson's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
    public enum JsonType { None, Object, Array, String, Int, Long, Double, Boolean }

    /// <summary>A JSON value: object (keys kept in insertion order), array or scalar. Untyped until first used.</summary>
    public class JsonData : IList, IDictionary, IEquatable<JsonData>
    {
        JsonType type;
        string vString; int vInt; long vLong; double vDouble; bool vBool;
        List<JsonData> array;
        Dictionary<string, JsonData> obj;
        List<string> order;

        public JsonData() { }
        public JsonData(bool v) { type = JsonType.Boolean; vBool = v; }
        public JsonData(int v) { type = JsonType.Int; vInt = v; }
        public JsonData(long v) { type = JsonType.Long; vLong = v; }
        public JsonData(double v) { type = JsonType.Double; vDouble = v; }
        public JsonData(string v) { type = JsonType.String; vString = v; }
        public JsonData(object v)
        {
            if (v is bool b) { type = JsonType.Boolean; vBool = b; }
            else if (v is int i) { type = JsonType.Int; vInt = i; }
            else if (v is long l) { type = JsonType.Long; vLong = l; }
            else if (v is double d) { type = JsonType.Double; vDouble = d; }
            else if (v is string s) { type = JsonType.String; vString = s; }
            else throw new ArgumentException("Unable to wrap the given object with JsonData");
        }

        public bool IsArray { get { return type == JsonType.Array; } }
        public bool IsObject { get { return type == JsonType.Object; } }
        public bool IsString { get { return type == JsonType.String; } }
        public bool IsInt { get { return type == JsonType.Int; } }
        public bool IsLong { get { return type == JsonType.Long; } }
        public bool IsDouble { get { return type == JsonType.Double; } }
        public bool IsBoolean { get { return type == JsonType.Boolean; } }
        public JsonType GetJsonType() { return type; }

        public void SetJsonType(JsonType t)
        {
            if (type == t) return;
            type = t; array = null; obj = null; order = null;
            vString = null; vInt = 0; vLong = 0; vDouble = 0; vBool = false;
            if (t == JsonType.Array) array = new List<JsonData>();
            else if (t == JsonType.Object) { obj = new Dictionary<string, JsonData>(); order = new List<string>(); }
            else if (t == JsonType.String) vString = "";
        }

        Dictionary<string, JsonData> EnsureDictionary()
        {
            if (type == JsonType.Object) return obj;
            if (type != JsonType.None) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
            SetJsonType(JsonType.Object);
            return obj;
        }
        List<JsonData> EnsureList()
        {
            if (type == JsonType.Array) return array;
            if (type != JsonType.None) throw new InvalidOperationException("Instance of JsonData is not a list");
            SetJsonType(JsonType.Array);
            return array;
        }
        void EnsureCollection()
        {
            if (type == JsonType.Array || type == JsonType.Object) return;
            throw new InvalidOperationException(type == JsonType.None ? "The JsonData instance has to be initialized first" : "Instance of JsonData is not a collection");
        }
        static JsonData Wrap(object v) { return v == null ? null : v as JsonData ?? new JsonData(v); }

        // ---- object ----
        public ICollection<string> Keys { get { EnsureDictionary(); return order.AsReadOnly(); } }
        public bool ContainsKey(string key) { return EnsureDictionary().ContainsKey(key); }

        /// <summary>Missing key throws KeyNotFoundException, as LitJson does.</summary>
        public JsonData this[string key]
        {
            get { return EnsureDictionary()[key]; }
            set { var d = EnsureDictionary(); if (!d.ContainsKey(key)) order.Add(key); d[key] = value; }
        }

        // ---- array (an object is also indexed by position) ----
        public JsonData this[int index]
        {
            get { EnsureCollection(); return type == JsonType.Array ? array[index] : obj[order[index]]; }
            set
            {
                EnsureCollection();
                if (type == JsonType.Array) array[index] = value; else obj[order[index]] = value;
            }
        }
        public int Add(object value) { var l = EnsureList(); l.Add(Wrap(value)); return l.Count - 1; }
        public void Clear() { if (type == JsonType.Array) array.Clear(); else if (type == JsonType.Object) { obj.Clear(); order.Clear(); } }
        public int Count { get { EnsureCollection(); return type == JsonType.Array ? array.Count : obj.Count; } }

        // ---- conversions ----
        public static implicit operator JsonData(bool v) { return new JsonData(v); }
        public static implicit operator JsonData(int v) { return new JsonData(v); }
        public static implicit operator JsonData(long v) { return new JsonData(v); }
        public static implicit operator JsonData(double v) { return new JsonData(v); }
        public static implicit operator JsonData(string v) { return new JsonData(v); }

        public static explicit operator bool(JsonData d)
        {
            if (d.type != JsonType.Boolean) throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
            return d.vBool;
        }
        public static explicit operator int(JsonData d)
        {
            if (d.type != JsonType.Int) throw new InvalidCastException("Instance of JsonData doesn't hold an int");
            return d.vInt;
        }
        public static explicit operator long(JsonData d)
        {
            if (d.type == JsonType.Long) return d.vLong;
            if (d.type == JsonType.Int) return d.vInt;
            throw new InvalidCastException("Instance of JsonData doesn't hold a long");
        }
        public static explicit operator double(JsonData d)
        {
            if (d.type == JsonType.Double) return d.vDouble;
            if (d.type == JsonType.Int) return d.vInt;
            if (d.type == JsonType.Long) return d.vLong;
            throw new InvalidCastException("Instance of JsonData doesn't hold a double");
        }
        public static explicit operator string(JsonData d)
        {
            // A null JsonData gives null in this stub, whereas LitJson reads the type of the
            // instance first, so casting null to string throws a NullReferenceException there.
            if (d == null) return null;
            if (d.type != JsonType.String) throw new InvalidCastException("Instance of JsonData doesn't hold a string");
            return d.vString;
        }

        /// <summary>The scalar value as a CLR object (bool/int/long/double/string), null for containers.</summary>
        internal object Scalar
        {
            get
            {
                switch (type)
                {
                    case JsonType.Boolean: return vBool;
                    case JsonType.Int: return vInt;
                    case JsonType.Long: return vLong;
                    case JsonType.Double: return vDouble;
                    case JsonType.String: return vString;
                    default: return null;
                }
            }
        }
        internal IEnumerable<KeyValuePair<string, JsonData>> Pairs()
        {
            foreach (string k in order) yield return new KeyValuePair<string, JsonData>(k, obj[k]);
        }
        internal List<JsonData> Items { get { return array; } }

        // ---- text ----
        public string ToJson() { var sb = new StringBuilder(); JsonText.Write(sb, this, 0); return sb.ToString(); }

        /// <summary>Scalars print their value as .NET does (True/False for booleans); containers print "JsonData object"/"JsonData array".</summary>
        public override string ToString()
        {
            switch (type)
            {
                case JsonType.Array: return "JsonData array";
                case JsonType.Object: return "JsonData object";
                case JsonType.Boolean: return vBool.ToString();
                case JsonType.Int: return vInt.ToString();
                case JsonType.Long: return vLong.ToString();
                case JsonType.Double: return vDouble.ToString();
                case JsonType.String: return vString;
                default: return "Uninitialized JsonData";
            }
        }

        // ---- equality: scalars by value, containers by identity ----
        public bool Equals(JsonData x)
        {
            if (x == null || x.type != type) return false;
            switch (type)
            {
                case JsonType.None: return true;
                case JsonType.Object: return obj == x.obj;
                case JsonType.Array: return array == x.array;
                case JsonType.String: return vString == x.vString;
                case JsonType.Int: return vInt == x.vInt;
                case JsonType.Long: return vLong == x.vLong;
                case JsonType.Double: return vDouble == x.vDouble;
                default: return vBool == x.vBool;
            }
        }
        public override bool Equals(object o) { return o is JsonData d ? Equals(d) : false; }
        public override int GetHashCode()
        {
            object s = Scalar;
            if (s != null) return s.GetHashCode();
            return type == JsonType.Array ? array.GetHashCode() : type == JsonType.Object ? obj.GetHashCode() : 0;
        }

        // ---- enumeration: array items, or KeyValuePair<string, JsonData> of an object in key order ----
        public IEnumerator GetEnumerator()
        {
            EnsureCollection();
            return type == JsonType.Array ? (IEnumerator)array.GetEnumerator() : Pairs().GetEnumerator();
        }
        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            var d = EnsureDictionary();
            var list = new List<DictionaryEntry>();
            foreach (string k in order) list.Add(new DictionaryEntry(k, d[k]));
            return new Entries(list);
        }
        sealed class Entries : IDictionaryEnumerator
        {
            readonly List<DictionaryEntry> list; int pos = -1;
            public Entries(List<DictionaryEntry> l) { list = l; }
            public DictionaryEntry Entry { get { return list[pos]; } }
            public object Key { get { return Entry.Key; } }
            public object Value { get { return Entry.Value; } }
            public object Current { get { return Entry; } }
            public bool MoveNext() { return ++pos < list.Count; }
            public void Reset() { pos = -1; }
        }

        // ---- IDictionary / IList / ICollection ----
        ICollection IDictionary.Keys { get { EnsureDictionary(); return order.ToArray(); } }
        ICollection IDictionary.Values { get { var d = EnsureDictionary(); var v = new List<JsonData>(); foreach (string k in order) v.Add(d[k]); return v; } }
        object IDictionary.this[object key] { get { return this[(string)key]; } set { this[(string)key] = Wrap(value); } }
        void IDictionary.Add(object key, object value) { var d = EnsureDictionary(); d.Add((string)key, Wrap(value)); order.Add((string)key); }
        bool IDictionary.Contains(object key) { return key is string s && EnsureDictionary().ContainsKey(s); }
        void IDictionary.Remove(object key) { if (key is string s && EnsureDictionary().Remove(s)) order.Remove(s); }
        bool IDictionary.IsFixedSize { get { return false; } }
        bool IDictionary.IsReadOnly { get { return false; } }
        object IList.this[int index] { get { return this[index]; } set { this[index] = Wrap(value); } }
        bool IList.Contains(object value) { return EnsureList().Contains(Wrap(value)); }
        int IList.IndexOf(object value) { return EnsureList().IndexOf(Wrap(value)); }
        void IList.Insert(int index, object value) { EnsureList().Insert(index, Wrap(value)); }
        void IList.Remove(object value) { EnsureList().Remove(Wrap(value)); }
        void IList.RemoveAt(int index) { EnsureCollection(); if (type == JsonType.Array) array.RemoveAt(index); else { obj.Remove(order[index]); order.RemoveAt(index); } }
        bool IList.IsFixedSize { get { return false; } }
        bool IList.IsReadOnly { get { return false; } }
        void ICollection.CopyTo(Array a, int index)
        {
            EnsureCollection();
            if (type == JsonType.Array) ((ICollection)array).CopyTo(a, index);
            else foreach (var p in Pairs()) a.SetValue(new DictionaryEntry(p.Key, p.Value), index++);
        }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return this; } }
    }
}
