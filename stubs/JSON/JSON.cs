// Stand-in for the classic JSON class (JsonEncode/JsonDecode): objects as Hashtable, arrays as ArrayList, whole numbers that fit decoded as int (the game unboxes them with (int)), other numbers as double.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSON
{
    internal static JToken Parse(string json)
    {
        if (json == null) return null;
        try
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
            {
                var token = JToken.ReadFrom(reader);
                while (reader.Read()) if (reader.TokenType != JsonToken.Comment) return null;
                return token;
            }
        }
        catch (JsonException) { return null; }
    }

    // Returns null when the text is not JSON.
    public static object JsonDecode(string json) { return ToValue(Parse(json)); }

    static object ToValue(JToken t)
    {
        if (t == null) return null;
        switch (t.Type)
        {
            case JTokenType.Object:
                var table = new Hashtable();
                foreach (var p in (JObject)t) table[p.Key] = ToValue(p.Value);
                return table;
            case JTokenType.Array:
                var list = new ArrayList();
                foreach (var item in (JArray)t) list.Add(ToValue(item));
                return list;
            case JTokenType.Integer:
                var whole = Convert.ToInt64(((JValue)t).Value, CultureInfo.InvariantCulture);
                if (whole >= int.MinValue && whole <= int.MaxValue) return (int)whole;
                return Convert.ToDouble(whole);
            case JTokenType.Float: return Convert.ToDouble(((JValue)t).Value, CultureInfo.InvariantCulture);
            case JTokenType.Boolean: return (bool)t;
            case JTokenType.Null: return null;
            default: return ((JValue)t).Value?.ToString();
        }
    }

    public static string JsonEncode(object json)
    {
        var sb = new StringBuilder();
        Encode(json, sb);
        return sb.ToString();
    }

    static void Encode(object v, StringBuilder sb)
    {
        if (v == null) { sb.Append("null"); return; }
        if (v is string || v is char) { EncodeString(v.ToString(), sb); return; }
        if (v is bool b) { sb.Append(b ? "true" : "false"); return; }
        if (v is IDictionary dict)
        {
            sb.Append('{');
            bool first = true;
            foreach (DictionaryEntry e in dict)
            {
                if (!first) sb.Append(',');
                first = false;
                EncodeString(e.Key.ToString(), sb);
                sb.Append(':');
                Encode(e.Value, sb);
            }
            sb.Append('}');
            return;
        }
        if (v is IEnumerable items)
        {
            sb.Append('[');
            bool first = true;
            foreach (var item in items) { if (!first) sb.Append(','); first = false; Encode(item, sb); }
            sb.Append(']');
            return;
        }
        if (v is float || v is double || v is decimal) { sb.Append(Convert.ToDouble(v).ToString("R", CultureInfo.InvariantCulture)); return; }
        if (v is IConvertible && v.GetType().IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
        EncodeString(v.ToString(), sb);
    }

    static void EncodeString(string s, StringBuilder sb)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if (c < 32 || c > 126) sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }
}
