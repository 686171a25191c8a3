// Stand-in for UnityEngine's engine services: Debug (to the console), Application (persistentDataPath from the
// environment variable PERSISTENT_DATA_PATH), Screen, PlayerPrefs (kept in memory and in a file beside the data),
// SystemInfo, Input (no touches), GUI (no buttons pressed), and AnimationCurve, which evaluates for real.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    public enum SystemLanguage { English }

    public static class Application
    {
        /// <summary>Where the game keeps its downloads and saves: the environment variable PERSISTENT_DATA_PATH, else a
        /// folder under the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "model-racing-cars");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string unityVersion { get { return "4.6.0"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        /// <summary>Nothing quits, no page opens and no scene loads here (scenes are not written).</summary>
        public static void Quit() { }
        public static void OpenURL(string url) { }
        public static void LoadLevel(string name) { }
    }

    public static class Screen
    {
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
        public static float dpi { get { return 160f; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    /// <summary>PlayerPrefs, kept in a file playerprefs.txt in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath)) { int i = line.IndexOf('='); if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1)); }
                return values;
            }
        }
        public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values) lines.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value));
            File.WriteAllLines(FilePath, lines);
        }
    }

    public enum KeyCode { Escape = 27 }
    public struct Touch { public Vector2 position; }
    public static class Input
    {
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index"); }
        public static Vector3 mousePosition { get; }
        public static Vector3 acceleration { get; }
        public static bool GetKeyDown(KeyCode key) { return false; }
    }

    /// <summary>Immediate-mode GUI: nothing is drawn and no button is pressed.</summary>
    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
    }

    /// <summary>AnimationCurve: keys sorted by time, evaluated by linear interpolation and clamped at the ends.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> keyList = new List<Keyframe>();
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { foreach (Keyframe k in keys) AddKey(k); }
        public Keyframe[] keys { get { return keyList.ToArray(); } set { keyList = new List<Keyframe>(); foreach (Keyframe k in value) AddKey(k); } }
        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < keyList.Count && keyList[i].time < key.time) i++;
            if (i < keyList.Count && keyList[i].time == key.time) return -1;
            keyList.Insert(i, key);
            return i;
        }
        public float Evaluate(float time)
        {
            if (keyList.Count == 0) return 0f;
            if (time <= keyList[0].time) return keyList[0].value;
            if (time >= keyList[keyList.Count - 1].time) return keyList[keyList.Count - 1].value;
            for (int i = 1; i < keyList.Count; i++)
                if (time <= keyList[i].time)
                {
                    Keyframe a = keyList[i - 1], b = keyList[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            return keyList[keyList.Count - 1].value;
        }
    }
}
