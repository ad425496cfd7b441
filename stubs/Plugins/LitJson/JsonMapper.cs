// Stand-in for LitJson's JsonMapper/JsonReader/JsonException: parsing by System.Text.Json, mapping by reflection as LitJson documents it; not LitJson's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using STJ = System.Text.Json;

namespace LitJson
{
    public class JsonException : ApplicationException
    {
        /// <summary>
        /// Only holds the whole text, read at construction, so a TextReader is consumed to its end
        /// at once. LitJson's JsonReader instead reads token by token through Read, Token and
        /// Value, which this stub does not offer.
        /// </summary>
        public JsonException(string message) : base(message) { }
        public JsonException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>A source of JSON text for JsonMapper.ToObject.</summary>
    public class JsonReader
    {
        internal readonly string Text;
        public JsonReader(string json) { Text = json; }
        public JsonReader(TextReader reader) { Text = reader.ReadToEnd(); }
    }

    /// <summary>JSON text to JsonData or to the caller's types by public fields and properties, and objects back to JSON.</summary>
    public static class JsonMapper
    {
        public static JsonData ToObject(string json) { return JsonText.Parse(json); }
        public static JsonData ToObject(JsonReader reader) { return JsonText.Parse(reader.Text); }
        public static JsonData ToObject(TextReader reader) { return JsonText.Parse(reader.ReadToEnd()); }
        public static T ToObject<T>(string json) { return (T)Map(JsonText.Parse(json), typeof(T), 0); }
        public static T ToObject<T>(JsonReader reader) { return ToObject<T>(reader.Text); }
        public static T ToObject<T>(TextReader reader) { return ToObject<T>(reader.ReadToEnd()); }
        public static object ToObject(string json, Type type) { return Map(JsonText.Parse(json), type, 0); }

        public static string ToJson(object obj) { var sb = new StringBuilder(); JsonText.Write(sb, obj, 0); return sb.ToString(); }

        // ---- JsonData -> CLR ----
        sealed class Member { public Type Type; public Action<object, object> Set; }
        static readonly Dictionary<Type, Dictionary<string, Member>> s_Members = new Dictionary<Type, Dictionary<string, Member>>();

        static Dictionary<string, Member> MembersOf(Type t)
        {
            lock (s_Members)
            {
                Dictionary<string, Member> m;
                if (s_Members.TryGetValue(t, out m)) return m;
                m = new Dictionary<string, Member>();
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    if (p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && !m.ContainsKey(p.Name))
                    { PropertyInfo pi = p; m[p.Name] = new Member { Type = p.PropertyType, Set = (o, v) => pi.SetValue(o, v, null) }; }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (!m.ContainsKey(f.Name)) { FieldInfo fi = f; m[f.Name] = new Member { Type = f.FieldType, Set = fi.SetValue }; }
                s_Members[t] = m;
                return m;
            }
        }

        static Type GenericArg(Type t, Type openInterface, int index)
        {
            if (t.IsGenericType && t.GetGenericTypeDefinition() == openInterface) return t.GetGenericArguments()[index];
            foreach (Type i in t.GetInterfaces())
                if (i.IsGenericType && i.GetGenericTypeDefinition() == openInterface) return i.GetGenericArguments()[index];
            return typeof(object);
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (Exception e) { throw new JsonException("Can't create an instance of type " + t, e); }
        }

        internal static object Map(JsonData d, Type t, int depth)
        {
            if (depth > 100) throw new JsonException("Max allowed object depth reached while trying to import into type " + t);
            Type under = Nullable.GetUnderlyingType(t);
            // A JSON null mapped into a non-nullable value type gives that type's default here, so
            // ToObject<int>("null") returns 0. LitJson throws JsonException when null is assigned
            // to such a type.
            if (d == null) return t.IsValueType && under == null ? Activator.CreateInstance(t) : null;
            if (under != null) t = under;
            if (t == typeof(JsonData)) return d;
            if (d.IsArray)
            {
                if (t.IsArray)
                {
                    Type et = t.GetElementType();
                    Array a = Array.CreateInstance(et, d.Count);
                    for (int i = 0; i < a.Length; i++) a.SetValue(Map(d[i], et, depth + 1), i);
                    return a;
                }
                if (typeof(IList).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    Type et = GenericArg(t, typeof(IList<>), 0);
                    IList l = (IList)New(t);
                    foreach (JsonData e in d.Items) l.Add(Map(e, et, depth + 1));
                    return l;
                }
                if (t == typeof(object)) return d;
                throw new JsonException("Type " + t + " can't act as an array");
            }
            if (d.IsObject)
            {
                if (typeof(IDictionary).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    Type kt = GenericArg(t, typeof(IDictionary<,>), 0), vt = GenericArg(t, typeof(IDictionary<,>), 1);
                    IDictionary dict = (IDictionary)New(t);
                    foreach (var p in d.Pairs()) dict[Key(p.Key, kt)] = Map(p.Value, vt, depth + 1);
                    return dict;
                }
                if (t == typeof(object)) return d;
                if (t.IsPrimitive || t == typeof(string) || t.IsArray || t.IsEnum || t.IsInterface || t.IsAbstract)
                    throw new JsonException("Type " + t + " can't act as an object");
                object inst = New(t);
                Dictionary<string, Member> members = MembersOf(t);
                foreach (var p in d.Pairs())
                {
                    Member m;
                    if (!members.TryGetValue(p.Key, out m)) continue;   // LitJson skips JSON keys the type doesn't have
                    m.Set(inst, Map(p.Value, m.Type, depth + 1));
                }
                return inst;
            }
            return Scalar(d.Scalar, t);
        }

        static object Key(string k, Type kt)
        {
            if (kt == typeof(string) || kt == typeof(object)) return k;
            if (kt.IsEnum) return Enum.Parse(kt, k, true);
            try { return Convert.ChangeType(k, kt, CultureInfo.InvariantCulture); }
            catch (Exception e) { throw new JsonException("Can't use key '" + k + "' as type " + kt, e); }
        }

        static object Scalar(object v, Type t)
        {
            if (v == null) throw new JsonException("Uninitialized JsonData can't be imported into " + t);
            if (t.IsInstanceOfType(v)) return v;
            try
            {
                if (t.IsEnum) return v is string s ? Enum.Parse(t, s, true) : Enum.ToObject(t, v);
                if (t == typeof(string)) return Convert.ToString(v, CultureInfo.InvariantCulture);
                if (t == typeof(char) && v is string c && c.Length == 1) return c[0];
                if (t == typeof(DateTime) && v is string dt) return DateTime.Parse(dt, CultureInfo.InvariantCulture);
                if (v is bool && t != typeof(bool)) throw new InvalidCastException();
                // Convert.ChangeType accepts more pairs than LitJson's importers do. Here a JSON
                // double or a numeric string goes into an int: 1.5 becomes 2 and "5" becomes 5.
                // LitJson throws JsonException for both.
                if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (!(e is JsonException))
            {
                throw new JsonException("Can't assign value '" + v + "' (type " + v.GetType() + ") to type " + t, e);
            }
            throw new JsonException("Can't assign value '" + v + "' (type " + v.GetType() + ") to type " + t);
        }
    }

    /// <summary>Reading (System.Text.Json) and writing JSON text the way LitJson prints it.</summary>
    internal static class JsonText
    {
        /// <summary>
        /// System.Text.Json rejects single-quoted strings, so such text raises JsonException here.
        /// LitJson's reader accepts them by default.
        /// </summary>
        static readonly STJ.JsonDocumentOptions s_Options = new STJ.JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = STJ.JsonCommentHandling.Skip, MaxDepth = 512 };

        /// <summary>Numbers: int when they fit, else long, else double (any '.', 'e' or 'E' makes a double). Null or blank text gives null.</summary>
        internal static JsonData Parse(string json)
        {
            if (json == null) throw new ArgumentNullException("json");
            json = json.Trim().TrimStart('\uFEFF');
            if (json.Length == 0) return null;
            try { using (var doc = STJ.JsonDocument.Parse(json, s_Options)) return From(doc.RootElement); }
            catch (STJ.JsonException e) { throw new JsonException("Invalid JSON text: " + e.Message, e); }
        }

        static JsonData From(STJ.JsonElement e)
        {
            switch (e.ValueKind)
            {
                case STJ.JsonValueKind.Object:
                    var o = new JsonData(); o.SetJsonType(JsonType.Object);
                    foreach (var p in e.EnumerateObject()) o[p.Name] = From(p.Value);
                    return o;
                case STJ.JsonValueKind.Array:
                    var a = new JsonData(); a.SetJsonType(JsonType.Array);
                    foreach (var x in e.EnumerateArray()) a.Items.Add(From(x));
                    return a;
                case STJ.JsonValueKind.String: return new JsonData(e.GetString());
                case STJ.JsonValueKind.True: return new JsonData(true);
                case STJ.JsonValueKind.False: return new JsonData(false);
                case STJ.JsonValueKind.Number:
                    string raw = e.GetRawText();
                    int i; long l;
                    if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
                    {
                        if (e.TryGetInt32(out i)) return new JsonData(i);
                        if (e.TryGetInt64(out l)) return new JsonData(l);
                    }
                    return new JsonData(double.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture));
                default: return null;
            }
        }

        internal static void Write(StringBuilder sb, object v, int depth)
        {
            if (depth > 100) throw new JsonException("Max allowed object depth reached while trying to export from type " + v.GetType());
            if (v == null) { sb.Append("null"); return; }
            JsonData d = v as JsonData;
            if (d != null)
            {
                if (d.IsObject)
                {
                    sb.Append('{'); bool first = true;
                    foreach (var p in d.Pairs()) { if (!first) sb.Append(','); first = false; WriteString(sb, p.Key); sb.Append(':'); Write(sb, p.Value, depth + 1); }
                    sb.Append('}');
                }
                else if (d.IsArray)
                {
                    sb.Append('[');
                    for (int i = 0; i < d.Items.Count; i++) { if (i > 0) sb.Append(','); Write(sb, d.Items[i], depth + 1); }
                    sb.Append(']');
                }
                else if (d.GetJsonType() == JsonType.None) sb.Append("null");
                else Write(sb, d.Scalar, depth + 1);
                return;
            }
            if (v is string s) { WriteString(sb, s); return; }
            if (v is char c) { WriteString(sb, c.ToString()); return; }
            if (v is bool b) { sb.Append(b ? "true" : "false"); return; }
            if (v is double dbl) { WriteDouble(sb, dbl); return; }
            if (v is float f) { WriteDouble(sb, double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)); return; }
            if (v is decimal m) { sb.Append(m.ToString(CultureInfo.InvariantCulture)); return; }
            if (v is Enum) { sb.Append(Convert.ToString(Convert.ChangeType(v, Enum.GetUnderlyingType(v.GetType())), CultureInfo.InvariantCulture)); return; }
            if (v.GetType().IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (v is DateTime dt) { WriteString(sb, dt.ToString("o", CultureInfo.InvariantCulture)); return; }
            if (v is IDictionary dict)
            {
                sb.Append('{'); bool first = true;
                foreach (DictionaryEntry e in dict) { if (!first) sb.Append(','); first = false; WriteString(sb, Convert.ToString(e.Key, CultureInfo.InvariantCulture)); sb.Append(':'); Write(sb, e.Value, depth + 1); }
                sb.Append('}');
                return;
            }
            if (v is IList list)
            {
                sb.Append('[');
                for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); Write(sb, list[i], depth + 1); }
                sb.Append(']');
                return;
            }
            // any other object: its public readable properties, then its public fields
            sb.Append('{'); bool firstMember = true;
            Type t = v.GetType();
            foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || p.GetGetMethod() == null || p.GetIndexParameters().Length > 0) continue;
                if (!firstMember) sb.Append(','); firstMember = false;
                WriteString(sb, p.Name); sb.Append(':'); Write(sb, p.GetValue(v, null), depth + 1);
            }
            foreach (FieldInfo fi in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!firstMember) sb.Append(','); firstMember = false;
                WriteString(sb, fi.Name); sb.Append(':'); Write(sb, fi.GetValue(v), depth + 1);
            }
            sb.Append('}');
        }

        /// <summary>As LitJson: shortest round-trip form, ".0" added to whole numbers.</summary>
        static void WriteDouble(StringBuilder sb, double d)
        {
            string s = d.ToString("R", CultureInfo.InvariantCulture);
            sb.Append(s);
            if (s.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0) sb.Append(".0");
        }

        /// <summary>As LitJson: printable ASCII as is, the usual escapes, everything else as \uXXXX.</summary>
        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char ch in s)
            {
                switch (ch)
                {
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    default:
                        if (ch >= 32 && ch <= 126) sb.Append(ch);
                        else sb.Append("\\u").Append(((int)ch).ToString("X4"));
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
