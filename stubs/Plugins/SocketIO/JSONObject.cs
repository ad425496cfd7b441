// Stand-in for the JSONObject class shipped with the "Socket.IO for Unity" asset (global namespace): a small JSON tree; not that asset's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using STJ = System.Text.Json;

/// <summary>A JSON value: object (list + keys, in order), array (list), string (str), number (n, i), bool (b) or null.</summary>
public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public double n;
    public long i;
    public bool useInt;
    public bool b;

    public JSONObject() { }
    public JSONObject(long v) { type = Type.NUMBER; i = v; n = v; useInt = true; }
    public JSONObject(int v) : this((long)v) { }
    /// <summary>Parses JSON text; text that is not JSON gives a NULL object.</summary>
    public JSONObject(string json)
    {
        if (string.IsNullOrWhiteSpace(json)) return;
        try { using (var doc = STJ.JsonDocument.Parse(json)) Fill(this, doc.RootElement); }
        catch (STJ.JsonException) { type = Type.NULL; }
    }

    public static JSONObject nullJO { get { return new JSONObject(); } }
    public static JSONObject Create() { return new JSONObject(); }
    public static JSONObject Create(string json) { return new JSONObject(json); }
    public static JSONObject CreateStringObject(string s) { return new JSONObject { type = Type.STRING, str = s }; }
    public static JSONObject StringObject(string s) { return CreateStringObject(s); }

    public bool IsNull { get { return type == Type.NULL; } }
    public bool IsString { get { return type == Type.STRING; } }
    public bool IsNumber { get { return type == Type.NUMBER; } }
    public bool IsBool { get { return type == Type.BOOL; } }
    public bool IsObject { get { return type == Type.OBJECT; } }
    public bool IsArray { get { return type == Type.ARRAY; } }
    public int Count { get { return list == null ? -1 : list.Count; } }

    /// <summary>Adds a field (turning a NULL object into an OBJECT); an existing key is kept and the new one added after it, as the asset does.</summary>
    public void AddField(string name, JSONObject v)
    {
        // Only a NULL object becomes an OBJECT here. On a STRING, NUMBER, BOOL or ARRAY the call
        // does nothing, and a null value is stored as a NULL entry. The asset's AddField instead
        // turns any other type into an OBJECT, giving an ARRAY's items the keys "0", "1" and so
        // on, and adds nothing when the value is null.
        if (type == Type.NULL) { type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>(); }
        if (type != Type.OBJECT) return;
        keys.Add(name); list.Add(v ?? nullJO);
    }
    public void AddField(string name, string v) { AddField(name, CreateStringObject(v)); }
    public void AddField(string name, int v) { AddField(name, new JSONObject(v)); }

    /// <summary>The field's value, or null when the object has no such field.</summary>
    public JSONObject GetField(string name)
    {
        if (type != Type.OBJECT) return null;
        int k = keys.IndexOf(name);
        return k >= 0 ? list[k] : null;
    }
    public bool HasField(string name) { return type == Type.OBJECT && keys.Contains(name); }
    public JSONObject this[string name] { get { return GetField(name); } }
    public JSONObject this[int index] { get { return list != null && index >= 0 && index < list.Count ? list[index] : null; } }

    static void Fill(JSONObject o, STJ.JsonElement e)
    {
        switch (e.ValueKind)
        {
            case STJ.JsonValueKind.Object:
                o.type = Type.OBJECT; o.list = new List<JSONObject>(); o.keys = new List<string>();
                foreach (var p in e.EnumerateObject()) { var c = new JSONObject(); Fill(c, p.Value); o.keys.Add(p.Name); o.list.Add(c); }
                break;
            case STJ.JsonValueKind.Array:
                o.type = Type.ARRAY; o.list = new List<JSONObject>();
                foreach (var x in e.EnumerateArray()) { var c = new JSONObject(); Fill(c, x); o.list.Add(c); }
                break;
            case STJ.JsonValueKind.String: o.type = Type.STRING; o.str = e.GetString(); break;
            case STJ.JsonValueKind.True: o.type = Type.BOOL; o.b = true; break;
            case STJ.JsonValueKind.False: o.type = Type.BOOL; o.b = false; break;
            case STJ.JsonValueKind.Number:
                o.type = Type.NUMBER; o.n = e.GetDouble();
                long l;
                if (e.TryGetInt64(out l)) { o.i = l; o.useInt = e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0; } else o.i = (long)o.n;
                break;
            default: o.type = Type.NULL; break;
        }
    }

    /// <summary>Compact JSON text (pretty: indented with tabs).</summary>
    public string Print(bool pretty = false) { var sb = new StringBuilder(); Write(sb, pretty, 0); return sb.ToString(); }
    public override string ToString() { return Print(); }

    void Write(StringBuilder sb, bool pretty, int depth)
    {
        switch (type)
        {
            case Type.STRING: Quote(sb, str ?? ""); break;
            case Type.NUMBER:
                if (useInt) sb.Append(i.ToString(CultureInfo.InvariantCulture));
                else if (double.IsNaN(n) || double.IsInfinity(n)) sb.Append("null");
                else sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.BOOL: sb.Append(b ? "true" : "false"); break;
            case Type.OBJECT:
            case Type.ARRAY:
                bool isObj = type == Type.OBJECT;
                sb.Append(isObj ? '{' : '[');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    if (pretty) sb.Append('\n').Append('\t', depth + 1);
                    if (isObj) { Quote(sb, keys[k]); sb.Append(':'); }
                    (list[k] ?? nullJO).Write(sb, pretty, depth + 1);
                }
                if (pretty && list.Count > 0) sb.Append('\n').Append('\t', depth);
                sb.Append(isObj ? '}' : ']');
                break;
            default: sb.Append("null"); break;
        }
    }

    internal static void Quote(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            if (c == '"' || c == '\\') sb.Append('\\').Append(c);
            else if (c == '\n') sb.Append("\\n");
            else if (c == '\r') sb.Append("\\r");
            else if (c == '\t') sb.Append("\\t");
            else if (c < 32) sb.Append("\\u").Append(((int)c).ToString("x4"));
            else sb.Append(c);
        }
        sb.Append('"');
    }
}
