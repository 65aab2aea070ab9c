// Stand-in for the SimpleJSON library's JSON.Parse (namespace SimpleJSON): reads JSON text into
// JSONClass/JSONArray/JSONData nodes. Empty or blank text gives null; text that is not JSON throws
// a FormatException naming the position.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
                return null;

            var reader = new Reader(text);
            JSONNode root = reader.ReadValue();
            reader.SkipSpace();
            if (!reader.AtEnd)
                throw reader.Error("unexpected text after the value");
            return root;
        }

        private sealed class Reader
        {
            private readonly string text;
            private int pos;

            public Reader(string text)
            {
                this.text = text;
            }

            public bool AtEnd
            {
                get { return pos >= text.Length; }
            }

            public FormatException Error(string what)
            {
                return new FormatException("JSON parse error at " + pos + ": " + what);
            }

            public void SkipSpace()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                    pos++;
            }

            public JSONNode ReadValue()
            {
                SkipSpace();
                if (AtEnd)
                    throw Error("unexpected end of text");

                char c = text[pos];
                if (c == '{') return ReadObject();
                if (c == '[') return ReadArray();
                if (c == '"') return new JSONData(ReadString());
                if (c == '-' || (c >= '0' && c <= '9')) return new JSONData(ReadNumber());
                if (ReadWord("true")) return new JSONData("true");
                if (ReadWord("false")) return new JSONData("false");
                if (ReadWord("null")) return new JSONData("null");
                throw Error("unexpected character '" + c + "'");
            }

            private bool ReadWord(string word)
            {
                if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0)
                    return false;
                pos += word.Length;
                return true;
            }

            private void Expect(char c)
            {
                SkipSpace();
                if (AtEnd || text[pos] != c)
                    throw Error("expected '" + c + "'");
                pos++;
            }

            private bool Next(char c)
            {
                SkipSpace();
                if (!AtEnd && text[pos] == c)
                {
                    pos++;
                    return true;
                }
                return false;
            }

            private JSONClass ReadObject()
            {
                var node = new JSONClass();
                Expect('{');
                if (Next('}'))
                    return node;
                do
                {
                    SkipSpace();
                    if (AtEnd || text[pos] != '"')
                        throw Error("expected a key in quotes");
                    string key = ReadString();
                    Expect(':');
                    node.Add(key, ReadValue());
                } while (Next(','));
                Expect('}');
                return node;
            }

            private JSONArray ReadArray()
            {
                var node = new JSONArray();
                Expect('[');
                if (Next(']'))
                    return node;
                do
                {
                    node.Add(ReadValue());
                } while (Next(','));
                Expect(']');
                return node;
            }

            private string ReadNumber()
            {
                int start = pos;
                if (text[pos] == '-')
                    pos++;
                while (pos < text.Length && "0123456789+-.eE".IndexOf(text[pos]) >= 0)
                    pos++;
                string number = text.Substring(start, pos - start);
                double check;
                if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out check))
                    throw Error("bad number '" + number + "'");
                return number;
            }

            private string ReadString()
            {
                pos++; // opening quote
                var sb = new StringBuilder();
                while (true)
                {
                    if (AtEnd)
                        throw Error("unterminated string");
                    char c = text[pos++];
                    if (c == '"')
                        return sb.ToString();
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    if (AtEnd)
                        throw Error("unterminated string");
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
                                throw Error("bad \\u escape");
                            sb.Append((char) code);
                            pos += 4;
                            break;
                        default:
                            throw Error("bad escape '\\" + e + "'");
                    }
                }
            }
        }
    }
}
