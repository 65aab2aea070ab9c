// Stand-in for MiniJSON, which the game uses in two shapes: the older static class MiniJSON with
// jsonDecode/jsonEncode (Hashtable based; ElneRo.FBAPI, EventManager, GameplayTestManager) and the
// newer MiniJSON.Json with Deserialize/Serialize (Dictionary<string, object> and List<object>).
// Both shapes share one reader (over System.Text.Json) and one writer. Numbers read as long when whole, else double.
// Text that is empty or not JSON reads as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public static class MiniJSON
{
    // Objects come back as Hashtable, arrays as ArrayList.
    public static object jsonDecode(string json)
    {
        return Reader.Parse(json, false);
    }

    public static string jsonEncode(object value)
    {
        return Json.Serialize(value);
    }

    public static class Json
    {
        // Objects come back as Dictionary<string, object>, arrays as List<object>.
        public static object Deserialize(string json)
        {
            return Reader.Parse(json, true);
        }

        public static string Serialize(object value)
        {
            var sb = new StringBuilder();
            Writer.Write(value, sb);
            return sb.ToString();
        }
    }

    // System.Text.Json does the reading; this turns its elements into the shapes callers cast to.
    private static class Reader
    {
        public static object Parse(string json, bool generic)
        {
            if (json == null)
                return null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                    return Value(document.RootElement, generic);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Value(JsonElement element, bool generic)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    IDictionary dict = generic ? (IDictionary)new Dictionary<string, object>() : new Hashtable();
                    foreach (JsonProperty property in element.EnumerateObject())
                        dict[property.Name] = Value(property.Value, generic);
                    return dict;
                case JsonValueKind.Array:
                    var items = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                        items.Add(Value(item, generic));
                    if (generic)
                        return items;
                    return new ArrayList(items);
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out long whole) ? (object)whole : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }

    private static class Writer
    {
        // Dictionaries become objects (keys as text), other collections arrays, numbers plain
        // digits in invariant form; anything else is written as the text of its ToString().
        public static void Write(object value, StringBuilder sb)
        {
            if (value == null)
                sb.Append("null");
            else if (value is string s)
                WriteString(s, sb);
            else if (value is bool b)
                sb.Append(b ? "true" : "false");
            else if (value is char c)
                WriteString(c.ToString(), sb);
            else if (value is IDictionary dict)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in dict)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteString(entry.Key.ToString(), sb);
                    sb.Append(':');
                    Write(entry.Value, sb);
                }
                sb.Append('}');
            }
            else if (value is IEnumerable list)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in list)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(item, sb);
                }
                sb.Append(']');
            }
            else if (value is float f)
                sb.Append(f.ToString("R", CultureInfo.InvariantCulture));
            else if (value is double d)
                sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
            else if (value is sbyte || value is byte || value is short || value is ushort || value is int ||
                     value is uint || value is long || value is ulong || value is decimal)
                sb.Append(((IFormattable) value).ToString(null, CultureInfo.InvariantCulture));
            else
                WriteString(value.ToString(), sb);
        }

        private static void WriteString(string s, StringBuilder sb)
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
                        if (c < ' ')
                            sb.Append("\\u").Append(((int) c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
