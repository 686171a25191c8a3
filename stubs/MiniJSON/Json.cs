// Stand-in for MiniJSON (a single-file JSON reader and writer, not served as a package): parsing and writing are
// handed on to System.Text.Json, and the values come back as MiniJSON's callers expect them:
// Dictionary<string,object>, List<object>, long, double, string, bool, null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Parses a JSON text; null when it is not valid JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
                    return Convert(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
                    return d;
                case JsonValueKind.Array:
                    List<object> l = new List<object>();
                    foreach (JsonElement x in e.EnumerateArray()) l.Add(Convert(x));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long n;
                    if (e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out n)) return n;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        /// <summary>Writes a value (dictionaries, lists, strings, numbers, booleans, enums, null) as JSON text.</summary>
        public static string Serialize(object obj)
        {
            MemoryStream m = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(m, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w, obj);
            return Encoding.UTF8.GetString(m.ToArray());
        }

        static void Write(Utf8JsonWriter w, object v)
        {
            if (v == null) { w.WriteNullValue(); return; }
            if (v is string) { w.WriteStringValue((string)v); return; }
            if (v is bool) { w.WriteBooleanValue((bool)v); return; }
            if (v is char) { w.WriteStringValue(v.ToString()); return; }
            if (v is Enum) { w.WriteNumberValue(System.Convert.ToInt64(v)); return; }
            if (v is IDictionary)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry kv in (IDictionary)v) { w.WritePropertyName(kv.Key.ToString()); Write(w, kv.Value); }
                w.WriteEndObject();
                return;
            }
            if (v is IEnumerable)
            {
                w.WriteStartArray();
                foreach (object x in (IEnumerable)v) Write(w, x);
                w.WriteEndArray();
                return;
            }
            if (v is float || v is double || v is decimal)
            {
                double d = System.Convert.ToDouble(v, CultureInfo.InvariantCulture);
                w.WriteRawValue(d.ToString("R", CultureInfo.InvariantCulture));
                return;
            }
            if (v is IConvertible) { try { w.WriteNumberValue(System.Convert.ToInt64(v, CultureInfo.InvariantCulture)); return; } catch (Exception) { } }
            w.WriteStringValue(v.ToString());
        }
    }
}
