// Stand-in for MiniJSON, which the game uses in two shapes: the older static class MiniJSON with
// jsonDecode/jsonEncode (Hashtable based; ElneRo.FBAPI, EventManager, GameplayTestManager) and the
// newer MiniJSON.Json with Deserialize/Serialize (Dictionary<string, object> and List<object>).
// Both shapes share one small reader and one writer. Numbers read as long when whole, else double.
// Text that is empty or not JSON reads as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public static class MiniJSON
{
    // Objects come back as Hashtable. An array whose items are all strings comes back as string[]
    // (callers cast permission and recipient lists to string[]), any other array as ArrayList.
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

    private sealed class Reader
    {
        private readonly string text;
        private readonly bool generic;
        private int pos;

        private Reader(string text, bool generic)
        {
            this.text = text;
            this.generic = generic;
        }

        public static object Parse(string json, bool generic)
        {
            if (json == null)
                return null;
            var reader = new Reader(json, generic);
            object result;
            if (!reader.TryValue(out result))
                return null;
            reader.SkipSpace();
            return reader.pos == json.Length ? result : null;
        }

        private void SkipSpace()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                pos++;
        }

        private bool Next(char c)
        {
            SkipSpace();
            if (pos < text.Length && text[pos] == c)
            {
                pos++;
                return true;
            }
            return false;
        }

        private bool Word(string word)
        {
            if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0)
                return false;
            pos += word.Length;
            return true;
        }

        private bool TryValue(out object value)
        {
            value = null;
            SkipSpace();
            if (pos >= text.Length)
                return false;
            char c = text[pos];
            if (c == '{') return TryObject(out value);
            if (c == '[') return TryArray(out value);
            if (c == '"')
            {
                string s;
                bool ok = TryString(out s);
                value = s;
                return ok;
            }
            if (c == '-' || (c >= '0' && c <= '9')) return TryNumber(out value);
            if (Word("true")) { value = true; return true; }
            if (Word("false")) { value = false; return true; }
            if (Word("null")) return true;
            return false;
        }

        private bool TryObject(out object value)
        {
            value = null;
            pos++; // '{'
            var dict = generic ? (IDictionary) new Dictionary<string, object>() : new Hashtable();
            if (!Next('}'))
            {
                do
                {
                    SkipSpace();
                    string key;
                    object item;
                    if (pos >= text.Length || text[pos] != '"' || !TryString(out key) || !Next(':') || !TryValue(out item))
                        return false;
                    dict[key] = item;
                } while (Next(','));
                if (!Next('}'))
                    return false;
            }
            value = dict;
            return true;
        }

        private bool TryArray(out object value)
        {
            value = null;
            pos++; // '['
            var list = new List<object>();
            if (!Next(']'))
            {
                do
                {
                    object item;
                    if (!TryValue(out item))
                        return false;
                    list.Add(item);
                } while (Next(','));
                if (!Next(']'))
                    return false;
            }
            if (generic)
                value = list;
            else if (list.TrueForAll(item => item is string))
                value = list.ConvertAll(item => (string) item).ToArray();
            else
                value = new ArrayList(list);
            return true;
        }

        private bool TryNumber(out object value)
        {
            value = null;
            int start = pos;
            if (text[pos] == '-')
                pos++;
            while (pos < text.Length && "0123456789+-.eE".IndexOf(text[pos]) >= 0)
                pos++;
            string number = text.Substring(start, pos - start);
            long l;
            double d;
            if (long.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                value = l;
            else if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                value = d;
            else
                return false;
            return true;
        }

        private bool TryString(out string value)
        {
            value = null;
            pos++; // opening quote
            var sb = new StringBuilder();
            while (pos < text.Length)
            {
                char c = text[pos++];
                if (c == '"')
                {
                    value = sb.ToString();
                    return true;
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= text.Length)
                    return false;
                char e = text[pos++];
                switch (e)
                {
                    case '"': sb.Append('"'); break;
                    case '\\': sb.Append('\\'); break;
                    case '/': sb.Append('/'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > text.Length ||
                            !int.TryParse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            return false;
                        sb.Append((char) code);
                        pos += 4;
                        break;
                    default:
                        return false;
                }
            }
            return false;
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
