// Stand-in for UnityEngine's assets and loading: Resources (files under Resources/ beside the program, copied there
// from src/Resources by the build), TextAsset, AssetBundle (the stand-in format: a zip of named assets), WWW
// (file:// read from disk, http:// fetched for real), and the art types, which are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() { data = new byte[0]; }
        internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    /// <summary>Makes an asset of the requested type from a named file's bytes.</summary>
    internal static class AssetReader
    {
        internal static Object Make(string name, string fileName, byte[] data, Type type)
        {
            if (type == null || type == typeof(Object) || type == typeof(TextAsset))
            {
                // Only an untyped request parses a prefab, .asset or PNG, so asked for as Object
                // they come back as TextAsset, where Unity gives the asset itself.
                if (fileName.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase) && type == null) return Prefab.Read(name, data);
                if (fileName.EndsWith(".asset", StringComparison.OrdinalIgnoreCase) && type == null) return Prefab.ReadAsset(name, data);
                if (fileName.EndsWith(".png", StringComparison.OrdinalIgnoreCase) && type == null) { Texture2D t = new Texture2D(2, 2); t.LoadImage(data); t.name = name; return t; }
                return new TextAsset(name, data);
            }
            if (type == typeof(GameObject)) return fileName.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase) ? Prefab.Read(name, data) : null;
            if (type == typeof(Texture2D) || type == typeof(Texture)) { Texture2D t = new Texture2D(2, 2); t.LoadImage(data); t.name = name; return t; }
            if (type == typeof(Sprite)) { Texture2D t = new Texture2D(2, 2); t.LoadImage(data); return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f)).Named(name); }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Prefab.ReadObject(type, name, data);
            return null;
        }
    }

    public static class Resources
    {
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
        static string FindFile(string path)
        {
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir)) if (Path.GetFileNameWithoutExtension(f) == stem) return f;
            return null;
        }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = FindFile(path);
            if (file == null) return null;
            return AssetReader.Make(Path.GetFileNameWithoutExtension(file), file, File.ReadAllBytes(file), systemTypeInstance);
        }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    /// <summary>The stand-in bundle: a zip whose entries are the named assets (the file name without its extension).
    /// An entry named mainAsset.* is the bundle's mainAsset.</summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, KeyValuePair<string, byte[]>> entries = new Dictionary<string, KeyValuePair<string, byte[]>>();
        AssetBundle() { }
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
        {
            try
            {
                AssetBundle b = new AssetBundle();
                using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        using (Stream s = e.Open()) { MemoryStream m = new MemoryStream(); s.CopyTo(m); b.entries[Path.GetFileNameWithoutExtension(e.Name)] = new KeyValuePair<string, byte[]>(e.Name, m.ToArray()); }
                    }
                return b;
            }
            catch (InvalidDataException) { return null; }
        }
        public Object mainAsset { get { return Load("mainAsset"); } }
        public Object Load(string name) { return Load(name, null); }
        public Object Load(string name, Type type)
        {
            KeyValuePair<string, byte[]> e;
            return entries.TryGetValue(name, out e) ? AssetReader.Make(name, e.Key, e.Value, type) : null;
        }
        public void Unload(bool unloadAllLoadedObjects) { entries.Clear(); }
    }

    /// <summary>WWW: file:// URLs are read at once; http(s):// URLs are fetched for real in the background.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;
        byte[] data;
        string err;
        public string url { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring(7));
                if (File.Exists(path)) data = File.ReadAllBytes(path); else err = "Couldn't open file " + path;
                return;
            }
            task = Fetch(postData, headers);
        }
        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null) foreach (KeyValuePair<string, string> h in headers) if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage res = await client.SendAsync(req).ConfigureAwait(false))
                {
                    byte[] body = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Dictionary<string, string> rh = new Dictionary<string, string> { { "STATUS", "HTTP/1.1 " + (int)res.StatusCode + " " + res.ReasonPhrase } };
                    // Content headers such as Content-Type are not copied here, while Unity's
                    // responseHeaders include them.
                    foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    responseHeaders = rh;
                    if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
                    data = body;
                }
            }
            catch (Exception e) { err = e.Message; }
        }
        public bool isDone { get { return task == null || task.IsCompleted; } }
        /// <summary>
        /// This jumps from 0 to 1, whereas Unity's progress rises as the download proceeds.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? err : null; } }
        public byte[] bytes { get { return isDone ? data ?? new byte[0] : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public AssetBundle assetBundle { get { return isDone && data != null ? AssetBundle.CreateFromMemoryImmediate(data) : null; } }
        /// <summary>
        /// This neither stops a running fetch nor frees the data, unlike Unity's Dispose.
        /// </summary>
        public void Dispose() { }
    }
}
