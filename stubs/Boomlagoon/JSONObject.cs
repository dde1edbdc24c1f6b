// Stand-in for Boomlagoon.JSON's JSONObject (the web view's JSON messages), parsing with System.Text.Json.
using System.Globalization;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONObject
    {
        readonly JsonElement root;

        JSONObject(JsonElement root) { this.root = root; }

        // The object in the text, or null when the text is not a JSON object.
        public static JSONObject Parse(string json)
        {
            try
            {
                using (var doc = JsonDocument.Parse(json))
                    return doc.RootElement.ValueKind == JsonValueKind.Object ? new JSONObject(doc.RootElement.Clone()) : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        bool TryGet(string key, out JsonElement value) { return root.TryGetProperty(key, out value); }

        public int GetInt(string key)
        {
            if (!TryGet(key, out var v)) return 0;
            if (v.ValueKind == JsonValueKind.String) return int.Parse(v.GetString(), CultureInfo.InvariantCulture);
            return v.TryGetInt32(out int i) ? i : (int)v.GetDouble();
        }

        public string GetString(string key)
        {
            if (!TryGet(key, out var v) || v.ValueKind == JsonValueKind.Null) return null;
            return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
        }

        public bool GetBoolean(string key)
        {
            return TryGet(key, out var v) && v.ValueKind == JsonValueKind.True;
        }
    }
}
