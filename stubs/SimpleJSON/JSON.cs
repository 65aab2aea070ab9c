// Stand-in for the SimpleJSON library's JSON.Parse (namespace SimpleJSON): reads JSON text into
// JSONClass/JSONArray/JSONData nodes, with System.Text.Json doing the reading. Empty or blank text
// gives null; text that is not JSON throws (a JsonException naming the position).
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            using (JsonDocument document = JsonDocument.Parse(text))
                return Node(document.RootElement);
        }

        // Scalars keep their text: a string its value, a number as written, true/false/null as words.
        private static JSONNode Node(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var node = new JSONClass();
                    foreach (JsonProperty property in element.EnumerateObject())
                        node.Add(property.Name, Node(property.Value));
                    return node;
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                        array.Add(Node(item));
                    return array;
                case JsonValueKind.String:
                    return new JSONData(element.GetString());
                default:
                    return new JSONData(element.GetRawText());
            }
        }
    }
}
