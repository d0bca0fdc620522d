// Stand-in for the engine's web requests (WWW, WWWForm): real HTTP through System.Net.Http; the game backend's host maps to GAME_BACKEND.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Form fields to post: url-encoded, or multipart when it holds binary data.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
            => files.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));

        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var m = new MultipartFormDataContent();
            foreach (var f in fields) m.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
            foreach (var f in files)
            {
                var c = new ByteArrayContent(f.data);
                c.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.mime);
                m.Add(c, f.name, f.file);
            }
            return m;
        }
    }

    /// <summary>
    /// A GET (or a POST with a form) started at construction. `yield return www` waits for it; the
    /// transfer takes no game time (the wait blocks until the reply or the timeout). URLs whose host
    /// ends with "game-backend.example" go to the environment variable GAME_BACKEND (scheme, host
    /// and port replaced), and fail when it is unset.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        public const string BackendHost = "game-backend.example";
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        readonly Task task;
        string err;
        byte[] data;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            task = Task.Run(() => Send(url, form));
        }

        public bool isDone => task.IsCompleted;
        public override bool keepWaiting { get { Finish(); return false; } }
        public string error { get { Finish(); return err; } }
        public byte[] bytes { get { Finish(); return data ?? new byte[0]; } }
        public string text { get { Finish(); return data == null ? "" : Encoding.UTF8.GetString(data); } }

        void Finish() { try { task.Wait(); } catch (AggregateException) { } }

        /// <summary>The URL actually requested, or null with the error when it can't go out.</summary>
        internal static string Route(string url, out string error)
        {
            error = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out var u) || (u.Scheme != "http" && u.Scheme != "https"))
            {
                error = "Malformed URL";
                return null;
            }
            if (!u.Host.EndsWith(BackendHost, StringComparison.OrdinalIgnoreCase)) return url;
            var backend = Environment.GetEnvironmentVariable("GAME_BACKEND");
            if (string.IsNullOrEmpty(backend))
            {
                error = "Cannot resolve destination host";
                return null;
            }
            return backend.TrimEnd('/') + u.PathAndQuery;
        }

        async Task Send(string url, WWWForm form)
        {
            var target = Route(url, out err);
            if (target == null) return;
            try
            {
                using var response = form == null
                    ? await client.GetAsync(target)
                    : await client.PostAsync(target, form.Content());
                data = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) err = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                err = e is TaskCanceledException ? "Request timeout" : e.Message;
                data = null;
            }
        }
    }
}
