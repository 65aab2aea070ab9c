// Stand-in for the SimpleJSON library's node types (namespace SimpleJSON): JSONNode, JSONClass
// (object), JSONArray and JSONData (string, number, true/false, null), with the reads
// ElneRo.ApiGenerator makes. A key that is absent gives a node that reads as empty: Value "", the
// numbers 0, false, and null from AsArray/AsObject.
using System.Collections.Generic;
using System.Globalization;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        // The node returned for a key an object does not have (and for any key of a non-object).
        internal static readonly JSONNode Missing = new JSONData(string.Empty);

        public virtual JSONNode this[string key]
        {
            get { return Missing; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual string Value
        {
            get { return string.Empty; }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        public int AsInt
        {
            get
            {
                long l;
                if (long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l) &&
                    l >= int.MinValue && l <= int.MaxValue)
                    return (int) l;
                return (int) AsDouble;
            }
        }

        public long AsLong
        {
            get
            {
                long l;
                if (long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                    return l;
                return (long) AsDouble;
            }
        }

        public float AsFloat
        {
            get { return (float) AsDouble; }
        }

        // Text that is not a number reads as 0, as does a NaN or an infinity.
        public double AsDouble
        {
            get
            {
                double d;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) &&
                    !double.IsNaN(d) && !double.IsInfinity(d))
                    return d;
                return 0;
            }
        }

        // "true"/"false" in any case; a number is true when it is not 0.
        public bool AsBool
        {
            get
            {
                bool b;
                if (bool.TryParse(Value, out b))
                    return b;
                return AsDouble != 0;
            }
        }
    }

    public class JSONClass : JSONNode
    {
        // Keys in the order they were read or added.
        public Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                return key != null && m_Dict.TryGetValue(key, out node) && node != null ? node : Missing;
            }
        }

        public override int Count
        {
            get { return m_Dict.Count; }
        }

        // A repeated key keeps the last value.
        public void Add(string key, JSONNode item)
        {
            m_Dict[key] = item;
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> m_List = new List<JSONNode>();

        public JSONNode this[int index]
        {
            get { return index >= 0 && index < m_List.Count ? m_List[index] : Missing; }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        internal void Add(JSONNode item)
        {
            m_List.Add(item);
        }
    }

    // A leaf. Value is the text as written: a string's content, a number's digits, "true"/"false",
    // and "null" for the null literal (the same text ApiGenerator writes in place of a null).
    public class JSONData : JSONNode
    {
        private readonly string m_Data;

        internal JSONData(string data)
        {
            m_Data = data;
        }

        public override string Value
        {
            get { return m_Data; }
        }
    }
}
