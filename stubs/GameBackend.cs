// Stand-in for the game's own server (game-backend.example): a small HTTP server on a loopback port, in this process.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

/// <summary>
/// Answers by the request's file name:
/// check.php      -> "unixTime,version,force,clientIP,0,0,1" (time now; version = Version, else the
///                   query's v; force = ForceUpdate; flags: Google block no, interstitial no, custom log yes);
/// PSG3V.php      -> keeps the uploaded file (field "data") under its "webfilename" in Uploads and in
///                   DATA/backend/uploads/; answers "OK";
/// PSG3Restored.php -> keeps (aid, uid) in Restores; answers "OK";
/// psg3datavalidate.php -> keeps (uid, data) in Validations; answers "OK";
/// anything else  -> 404.
/// </summary>
public static class GameBackend
{
    static readonly object gate = new object();
    static HttpListener listener;

    public static readonly ConcurrentDictionary<string, byte[]> Uploads = new ConcurrentDictionary<string, byte[]>();
    public static readonly ConcurrentQueue<KeyValuePair<string, string>> Restores = new ConcurrentQueue<KeyValuePair<string, string>>();
    public static readonly ConcurrentQueue<KeyValuePair<string, string>> Validations = new ConcurrentQueue<KeyValuePair<string, string>>();

    /// <summary>The check's server version (null: the client's) and force-update flag; GAME_BACKEND_VERSION and GAME_BACKEND_FORCE_UPDATE=1 set them.</summary>
    public static string Version = Environment.GetEnvironmentVariable("GAME_BACKEND_VERSION");
    public static bool ForceUpdate = Environment.GetEnvironmentVariable("GAME_BACKEND_FORCE_UPDATE") == "1";

    /// <summary>Base URL ("http://127.0.0.1:PORT"), null until started.</summary>
    public static string Url { get; private set; }

    /// <summary>Starts the server once per process and sets GAME_BACKEND to its URL; returns the URL.</summary>
    public static string StartLocal()
    {
        lock (gate)
        {
            if (listener == null)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port;
                listener = new HttpListener();
                listener.Prefixes.Add(Url + "/");
                listener.Start();
                Task.Run(Loop);
            }
            Environment.SetEnvironmentVariable("GAME_BACKEND", Url);
            return Url;
        }
    }

    static async Task Loop()
    {
        while (true)
        {
            var ctx = await listener.GetContextAsync();
            _ = Task.Run(() => Handle(ctx));
        }
    }

    static void Handle(HttpListenerContext ctx)
    {
        var rq = ctx.Request;
        int status = 200;
        string reply = "OK";
        try
        {
            byte[] body;
            using (var ms = new MemoryStream()) { rq.InputStream.CopyTo(ms); body = ms.ToArray(); }
            var fields = new NameValueCollection();
            var files = new Dictionary<string, byte[]>();
            var type = rq.ContentType ?? "";
            if (type.StartsWith("multipart/form-data")) ReadMultipart(body, type, fields, files);
            else if (body.Length > 0) fields = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));

            switch (Path.GetFileName(rq.Url.AbsolutePath).ToLowerInvariant())
            {
                case "check.php":
                    var v = Version ?? rq.QueryString["v"];
                    reply = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ","
                        + (float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _) ? v : "0")
                        + (ForceUpdate ? ",1," : ",0,") + rq.RemoteEndPoint.Address + ",0,0,1";
                    break;
                case "psg3v.php":
                    var name = Path.GetFileName(fields["webfilename"] ?? "");
                    if (name.Length == 0 || !files.TryGetValue("data", out var data)) { status = 400; reply = "missing webfilename or data"; break; }
                    Uploads[name] = data;
                    var dir = Path.Combine(UnityEngine.Application.persistentDataPath, "backend", "uploads");
                    Directory.CreateDirectory(dir);
                    File.WriteAllBytes(Path.Combine(dir, name), data);
                    break;
                case "psg3restored.php":
                    Restores.Enqueue(new KeyValuePair<string, string>(fields["aid"], fields["uid"]));
                    break;
                case "psg3datavalidate.php":
                    Validations.Enqueue(new KeyValuePair<string, string>(fields["uid"], fields["data"]));
                    break;
                default:
                    status = 404; reply = "Not Found";
                    break;
            }
        }
        catch (Exception e) { status = 500; reply = e.Message; }
        var bytes = Encoding.UTF8.GetBytes(reply);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "text/plain; charset=utf-8";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }

    // multipart/form-data: parts separated by "--boundary", each "headers CRLF CRLF content CRLF".
    static void ReadMultipart(byte[] body, string type, NameValueCollection fields, Dictionary<string, byte[]> files)
    {
        var boundary = type.Substring(type.IndexOf("boundary=", StringComparison.Ordinal) + 9).Trim('"');
        var sep = Encoding.ASCII.GetBytes("--" + boundary);
        int pos = IndexOf(body, sep, 0);
        while (pos >= 0)
        {
            int start = pos + sep.Length;
            int next = IndexOf(body, sep, start);
            if (next < 0) break;
            int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
            if (headEnd < 0 || headEnd > next) break;
            var head = Encoding.UTF8.GetString(body, start, headEnd - start);
            int contentStart = headEnd + 4, contentEnd = next - 2;
            var content = new byte[Math.Max(0, contentEnd - contentStart)];
            Array.Copy(body, contentStart, content, 0, content.Length);
            var fieldName = Attribute(head, "name");
            if (fieldName != null)
            {
                if (Attribute(head, "filename") != null) files[fieldName] = content;
                else fields[fieldName] = Encoding.UTF8.GetString(content);
            }
            pos = next;
        }
    }

    static string Attribute(string head, string key)
    {
        foreach (var part in head.Split(';', '\r', '\n'))
        {
            var p = part.Trim();
            if (p.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase)) return p.Substring(key.Length + 1).Trim('"');
        }
        return null;
    }

    static int IndexOf(byte[] hay, byte[] needle, int from)
    {
        for (int i = from; i <= hay.Length - needle.Length; i++)
        {
            int j = 0;
            while (j < needle.Length && hay[i + j] == needle[j]) j++;
            if (j == needle.Length) return i;
        }
        return -1;
    }
}
