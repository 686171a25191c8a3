// Stand-in for the game's server: reads the game data the server computes its answers from
// (the plain folders gameData.unity3d/ and stageData.unity3d/), and the JSON helpers it uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace GameServerStandIn
{
    /// <summary>
    /// JSON in the plain shapes the client's MiniJSON uses: Dictionary&lt;string,object&gt;,
    /// List&lt;object&gt;, long, double, string, bool and null.
    /// </summary>
    public static class Json
    {
        public static object Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text.TrimStart('\uFEFF')))
                {
                    return ToPlain(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ToPlain(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToPlain(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(ToPlain(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Write(object value)
        {
            return JsonSerializer.Serialize(value);
        }

        // Values read back from a saved state arrive as JsonElement; they are turned into the plain shapes.
        public static Dictionary<string, object> AsDict(object o)
        {
            if (o is JsonElement) o = ToPlain((JsonElement)o);
            return o as Dictionary<string, object>;
        }

        public static List<object> AsList(object o)
        {
            if (o is JsonElement) o = ToPlain((JsonElement)o);
            return o as List<object>;
        }

        public static object Get(Dictionary<string, object> d, string key)
        {
            object v;
            return d != null && d.TryGetValue(key, out v) ? v : null;
        }

        public static string AsString(object o)
        {
            if (o == null) return null;
            return Convert.ToString(o, CultureInfo.InvariantCulture);
        }

        public static int AsInt(object o, int fallback = 0)
        {
            if (o == null) return fallback;
            if (o is bool) return (bool)o ? 1 : 0;
            double d;
            if (double.TryParse(Convert.ToString(o, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (int)Math.Round(d);
            return fallback;
        }

        public static double AsDouble(object o, double fallback = 0)
        {
            double d;
            if (o != null && double.TryParse(Convert.ToString(o, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
            return fallback;
        }

        public static bool AsBool(object o)
        {
            if (o is bool) return (bool)o;
            string s = AsString(o);
            return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The game's data tables, read from the same text files the client loads from its bundles.
    /// A file is read again when it changes on disk.
    /// </summary>
    public class GameData
    {
        readonly string folder;
        readonly Dictionary<string, KeyValuePair<DateTime, object>> cache = new Dictionary<string, KeyValuePair<DateTime, object>>();

        public GameData(string dataFolder)
        {
            folder = dataFolder;
        }

        object Load(string bundle, string name)
        {
            string path = Path.Combine(folder, bundle, name + ".txt");
            if (!File.Exists(path)) path = Path.Combine(folder, bundle, name + ".json");
            if (!File.Exists(path)) return null;
            DateTime stamp = File.GetLastWriteTimeUtc(path);
            string key = bundle + "/" + name;
            KeyValuePair<DateTime, object> hit;
            if (cache.TryGetValue(key, out hit) && hit.Key == stamp) return hit.Value;
            object value = Json.Parse(File.ReadAllText(path, Encoding.UTF8));
            cache[key] = new KeyValuePair<DateTime, object>(stamp, value);
            return value;
        }

        public Dictionary<string, object> Game(string name)
        {
            return Json.AsDict(Load("gameData.unity3d", name)) ?? new Dictionary<string, object>();
        }

        public Dictionary<string, object> Stage(string name)
        {
            return Json.AsDict(Load("stageData.unity3d", name)) ?? new Dictionary<string, object>();
        }

        public Dictionary<string, object> Section(Dictionary<string, object> table, string key)
        {
            return Json.AsDict(Json.Get(table, key)) ?? new Dictionary<string, object>();
        }

        /// <summary>The definition of a part by its id, from PartsData (grouped by part type).</summary>
        public Dictionary<string, object> Part(string partId)
        {
            if (partId == null) return null;
            foreach (var type in Game("PartsData"))
            {
                var parts = Json.AsDict(type.Value);
                if (parts != null && parts.ContainsKey(partId)) return Json.AsDict(parts[partId]);
            }
            return null;
        }

        /// <summary>The part type (PartsData group name) a part id belongs to.</summary>
        public string PartType(string partId)
        {
            foreach (var type in Game("PartsData"))
            {
                var parts = Json.AsDict(type.Value);
                if (parts != null && parts.ContainsKey(partId)) return type.Key;
            }
            return null;
        }

        /// <summary>A story or activity stage by its stage_id (the entries are keyed by any id).</summary>
        public Dictionary<string, object> StoryStage(string stageId)
        {
            return FindStage(Stage("ActData"), stageId);
        }

        public Dictionary<string, object> EventStage(string stageId)
        {
            return FindStage(Stage("EventData"), stageId);
        }

        static Dictionary<string, object> FindStage(Dictionary<string, object> table, string stageId)
        {
            if (stageId == null) return null;
            if (table.ContainsKey(stageId)) return Json.AsDict(table[stageId]);
            foreach (var entry in table)
            {
                var stage = Json.AsDict(entry.Value);
                if (stage != null && Json.AsString(Json.Get(stage, "stage_id")) == stageId) return stage;
            }
            return null;
        }

        public Dictionary<string, object> PvpStage(string stageId)
        {
            var stages = Section(Stage("PvpData"), "stages");
            return stageId != null && stages.ContainsKey(stageId) ? Json.AsDict(stages[stageId]) : null;
        }
    }
}
