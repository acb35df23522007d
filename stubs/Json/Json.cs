// Replacement for the JSON script that the code was written against (served by no registry): Json.Deserialize
// hands on to System.Text.Json and gives Dictionary<string, object>, List<object>, long or double, string, bool or null.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public static class Json
{
    public static object Deserialize(string json)
    {
        using (JsonDocument document = JsonDocument.Parse(json))
            return ToObject(document.RootElement);
    }

    static object ToObject(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object: return element.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
            case JsonValueKind.Array: return element.EnumerateArray().Select(ToObject).ToList();
            case JsonValueKind.String: return element.GetString();
            case JsonValueKind.Number: return element.TryGetInt64(out long number) ? number : element.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }
}
