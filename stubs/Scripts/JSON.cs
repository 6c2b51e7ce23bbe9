// Stand-in for the outside JSON parser script the game was compiled with (the static JSON class that
// Translator calls). Parsing is handed on to System.Text.Json; objects decode to Hashtable, arrays to
// ArrayList, strings to string, numbers to double, booleans and null as such. When the text is not
// JSON, the position of the error and a snippet of the text around it are kept for the caller.
using System.Collections;
using System.Text;
using System.Text.Json;

public static class JSON
{
    static int lastErrorIndex = -1;
    static string lastDecode = "";

    public static object JsonDecode(string json)
    {
        lastDecode = json ?? "";
        lastErrorIndex = -1;
        if (json == null) return null;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return Convert(doc.RootElement);
            }
        }
        catch (JsonException e)
        {
            lastErrorIndex = ErrorIndex(json, e);
            return null;
        }
    }

    // System.Text.Json reports the line and the byte on that line; turn them into a character index.
    static int ErrorIndex(string json, JsonException e)
    {
        long line = e.LineNumber ?? 0, bytes = e.BytePositionInLine ?? 0;
        int index = 0;
        for (long l = 0; l < line && index < json.Length; index++)
            if (json[index] == '\n') l++;
        int lineStart = index;
        while (index < json.Length && Encoding.UTF8.GetByteCount(json.Substring(lineStart, index - lineStart)) < bytes) index++;
        return System.Math.Min(index, json.Length);
    }

    static object Convert(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Convert(p.Value);
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item));
                return list;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }

    public static bool LastDecodeSuccessful()
    {
        return lastErrorIndex == -1;
    }

    public static int GetLastErrorIndex()
    {
        return lastErrorIndex;
    }

    public static string GetLastErrorSnippet()
    {
        if (lastErrorIndex == -1) return "";
        int start = System.Math.Max(0, lastErrorIndex - 5);
        int end = System.Math.Min(lastDecode.Length, lastErrorIndex + 15);
        return lastDecode.Substring(start, end - start);
    }
}
