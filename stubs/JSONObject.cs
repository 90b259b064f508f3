// Stand-in for the third-party JSONObject class: the members the game calls, the parsing handed to
// System.Text.Json. str gives a number's text too, as the ranking replies carry numbers the game reads
// with .str.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
    public string str;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();

    public JSONObject(string text) : this(JsonDocument.Parse(text).RootElement) { }

    JSONObject(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
            case JsonValueKind.Array:
                foreach (JsonElement item in e.EnumerateArray()) list.Add(new JSONObject(item));
                break;
            case JsonValueKind.String:
                str = e.GetString();
                break;
            default:
                str = e.GetRawText();
                break;
        }
    }

    public JSONObject this[int index] => list[index];

    /// <summary>The field's value; null when the object has no such field.</summary>
    public JSONObject GetField(string name)
    {
        int i = keys.IndexOf(name);
        return i < 0 ? null : list[i];
    }
}
