// Stand-in for the game's server: a plain HTTP/1.1 server on 127.0.0.1 that the start program
// and the tests run in-process. This file holds the HTTP layer and the downloadable content.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameServerStandIn;

public partial class GameServer : IDisposable
{
    readonly string stateFolder;
    readonly string contentFolder;
    readonly GameData data;
    readonly object gate = new object();
    readonly Dictionary<string, PlayerState> players = new Dictionary<string, PlayerState>();
    readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
    TcpListener listener;
    Thread acceptThread;
    string baseUrl;

    /// <summary>While set, every API call is answered {"error":"SRV_MAINT",...}.</summary>
    public bool Maintenance { get; set; }

    public GameServer(string stateFolder, string dataFolder, string contentFolder)
    {
        this.stateFolder = stateFolder;
        this.contentFolder = contentFolder;
        data = new GameData(dataFolder);
    }

    /// <summary>Listens on 127.0.0.1 at a free port and returns the base URL.</summary>
    public string Start()
    {
        foreach (PlayerState p in PlayerState.LoadAll(stateFolder)) players[p.PlayerId] = p;
        listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        baseUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
        acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer" };
        acceptThread.Start();
        return baseUrl;
    }

    public void Dispose()
    {
        if (listener != null) listener.Stop();
        listener = null;
    }

    void AcceptLoop()
    {
        TcpListener l = listener;
        while (true)
        {
            TcpClient client;
            try { client = l.AcceptTcpClient(); }
            catch (SocketException) { return; }
            catch (ObjectDisposedException) { return; }
            ThreadPool.QueueUserWorkItem(_ => Serve(client));
        }
    }

    class Answer
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body;
    }

    void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                client.ReceiveTimeout = 15000;
                NetworkStream stream = client.GetStream();
                Answer answer;
                string method, target;
                Dictionary<string, string> headers;
                byte[] body;
                if (!ReadRequest(stream, out method, out target, out headers, out body))
                    answer = Text(400, "Bad request");
                else
                {
                    try { answer = Route(method.ToUpperInvariant(), target, headers, body); }
                    catch (Exception ex) { answer = Error(500, "SRVERR_UNKNOWN", ex.Message); }
                }
                string head = "HTTP/1.1 " + answer.Status + " " + Reason(answer.Status) + "\r\n"
                    + "Content-Type: " + answer.ContentType + "\r\n"
                    + "Content-Length: " + answer.Body.Length + "\r\n"
                    + "Connection: close\r\n\r\n";
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(answer.Body, 0, answer.Body.Length);
                stream.Flush();
                client.Client.Shutdown(SocketShutdown.Send);
            }
            catch (IOException) { }
            catch (SocketException) { }
        }
    }

    static string Reason(int status)
    {
        switch (status)
        {
            case 200: return "OK";
            case 400: return "Bad Request";
            case 401: return "Unauthorized";
            case 403: return "Forbidden";
            case 404: return "Not Found";
            case 409: return "Conflict";
            case 503: return "Service Unavailable";
            default: return "Error";
        }
    }

    /// <summary>
    /// Reads the request line, the headers (any case) and a body sent with Content-Length or
    /// chunked; a POST without either has an empty body.
    /// </summary>
    static bool ReadRequest(Stream stream, out string method, out string target, out Dictionary<string, string> headers, out byte[] body)
    {
        method = target = null;
        headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        body = new byte[0];
        var buffer = new MemoryStream();
        byte[] chunk = new byte[4096];
        int headEnd = -1;
        while (headEnd < 0)
        {
            int n = stream.Read(chunk, 0, chunk.Length);
            if (n <= 0) return false;
            buffer.Write(chunk, 0, n);
            headEnd = IndexOf(buffer.GetBuffer(), (int)buffer.Length, new byte[] { 13, 10, 13, 10 });
            if (buffer.Length > 1 << 20) return false;
        }
        byte[] all = buffer.ToArray();
        string[] lines = Encoding.ASCII.GetString(all, 0, headEnd).Split(new[] { "\r\n" }, StringSplitOptions.None);
        string[] first = lines[0].Split(' ');
        if (first.Length < 2) return false;
        method = first[0];
        target = first[1];
        for (int i = 1; i < lines.Length; i++)
        {
            int colon = lines[i].IndexOf(':');
            if (colon > 0) headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
        }
        var rest = new MemoryStream();
        rest.Write(all, headEnd + 4, all.Length - headEnd - 4);
        string value;
        if (headers.TryGetValue("content-length", out value))
        {
            int length = int.Parse(value, CultureInfo.InvariantCulture);
            while (rest.Length < length)
            {
                int n = stream.Read(chunk, 0, chunk.Length);
                if (n <= 0) return false;
                rest.Write(chunk, 0, n);
            }
            body = new byte[length];
            Array.Copy(rest.ToArray(), body, length);
        }
        else if (headers.TryGetValue("transfer-encoding", out value) && value.ToLowerInvariant().Contains("chunked"))
        {
            body = ReadChunked(stream, rest);
        }
        return true;
    }

    static byte[] ReadChunked(Stream stream, MemoryStream rest)
    {
        var pending = new List<byte>(rest.ToArray());
        var result = new MemoryStream();
        byte[] chunk = new byte[4096];
        Func<int, bool> fill = need =>
        {
            while (pending.Count < need)
            {
                int n = stream.Read(chunk, 0, chunk.Length);
                if (n <= 0) return false;
                for (int i = 0; i < n; i++) pending.Add(chunk[i]);
            }
            return true;
        };
        while (true)
        {
            int lineEnd;
            while ((lineEnd = IndexOf(pending.ToArray(), pending.Count, new byte[] { 13, 10 })) < 0)
                if (!fill(pending.Count + 1)) return result.ToArray();
            string sizeText = Encoding.ASCII.GetString(pending.ToArray(), 0, lineEnd).Split(';')[0].Trim();
            int size = int.Parse(sizeText, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            pending.RemoveRange(0, lineEnd + 2);
            if (size == 0) return result.ToArray();
            if (!fill(size + 2)) return result.ToArray();
            result.Write(pending.ToArray(), 0, size);
            pending.RemoveRange(0, size + 2);
        }
    }

    static int IndexOf(byte[] data, int length, byte[] pattern)
    {
        for (int i = 0; i + pattern.Length <= length; i++)
        {
            int j = 0;
            while (j < pattern.Length && data[i + j] == pattern[j]) j++;
            if (j == pattern.Length) return i;
        }
        return -1;
    }

    static Answer Ok(object value)
    {
        return new Answer { Body = Encoding.UTF8.GetBytes(Json.Write(value)) };
    }

    static Answer Error(int status, string error, string desc)
    {
        var answer = Ok(new Dictionary<string, object> { { "error", error }, { "desc", desc } });
        answer.Status = status;
        return answer;
    }

    static Answer Text(int status, string text)
    {
        return new Answer { Status = status, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };
    }

    // ---- Downloadable content ----
    // Each item is a folder "<name>.<type>" under the content folder (type "zip" or "unity3d"),
    // with its version in the file "<name>.<type>.version" beside it (1 when absent). The folder's
    // files are packed into a zip when the item is fetched.

    Dictionary<string, object> ContentList()
    {
        var list = new Dictionary<string, object>();
        if (!Directory.Exists(contentFolder)) return list;
        foreach (string dir in Directory.GetDirectories(contentFolder))
        {
            string folderName = Path.GetFileName(dir);
            int dot = folderName.LastIndexOf('.');
            if (dot <= 0) continue;
            string name = folderName.Substring(0, dot);
            string type = folderName.Substring(dot + 1);
            int version = 1;
            string versionFile = dir + ".version";
            if (File.Exists(versionFile)) version = Json.AsInt(File.ReadAllText(versionFile).Trim(), 1);
            list[name] = new Dictionary<string, object>
            {
                { "id", name }, { "name", name }, { "type", type }, { "version", version }, { "baseUrl", baseUrl + "content/" }
            };
        }
        return list;
    }

    Answer ContentFile(string fileName)
    {
        string dir = Path.Combine(contentFolder, fileName);
        if (fileName.Contains("..") || fileName.Contains("/") || fileName.Contains("\\") || !Directory.Exists(dir))
            return Text(404, "Not found");
        var zipped = new MemoryStream();
        using (var zip = new ZipArchive(zipped, ZipArchiveMode.Create, true))
        {
            string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                string entryName = Path.GetRelativePath(dir, file).Replace('\\', '/');
                ZipArchiveEntry entry = zip.CreateEntry(entryName);
                using (Stream target = entry.Open())
                using (Stream source = File.OpenRead(file))
                {
                    source.CopyTo(target);
                }
            }
        }
        return new Answer { ContentType = "application/octet-stream", Body = zipped.ToArray() };
    }
}
