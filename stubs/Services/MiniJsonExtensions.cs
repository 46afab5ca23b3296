// Stand-in for MiniJSON's MiniJsonExtensions (not MiniJSON's code): hands on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>
/// Objects come back as Dictionary&lt;string,object&gt;, arrays as List&lt;object&gt;, whole numbers as
/// int (long when too big), other numbers as double, true/false as bool, null as null.
/// </summary>
public static class MiniJsonExtensions {
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>Null when the text is not a JSON object.</summary>
    public static Dictionary<string, object> dictionaryFromJson(this string json) {
        if (json == null) {
            return null;
        }
        try {
            using (JsonDocument doc = JsonDocument.Parse(json)) {
                return Read(doc.RootElement) as Dictionary<string, object>;
            }
        } catch (JsonException) {
            return null;
        }
    }

    /// <summary>Strings, numbers, bools, null, any list and dictionaries, nested.</summary>
    public static string toJson(this Dictionary<string, object> obj) {
        return JsonSerializer.Serialize(obj, options);
    }

    static object Read(JsonElement e) {
        switch (e.ValueKind) {
            case JsonValueKind.Object:
                Dictionary<string, object> d = new Dictionary<string, object>();
                foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Read(p.Value);
                return d;
            case JsonValueKind.Array:
                List<object> l = new List<object>();
                foreach (JsonElement i in e.EnumerateArray()) l.Add(Read(i));
                return l;
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
                int n;
                long big;
                if (e.TryGetInt32(out n)) return n;
                if (e.TryGetInt64(out big)) return big;
                return e.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}
