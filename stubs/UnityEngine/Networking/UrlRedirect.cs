// Stand-in for the transport under UnityEngine's WWW: real HTTP to the stand-in server, file:// from the disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>Sends every named host to the stand-in server (Settings.ServerUrl), the host kept as the first path segment.</summary>
    public static class UrlRedirect
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });
        static readonly List<HttpCall> running = new List<HttpCall>();

        static UrlRedirect() { EngineLoop.Updated += () => { foreach (HttpCall c in running.ToArray()) _ = c.isDone; }; }

        /// <summary>http(s) URL of another host -> ServerUrl + "/" + host + path and query; loopback and other schemes
        /// are kept; null when a server is needed and ServerUrl is empty.</summary>
        public static string Rewrite(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https") || uri.IsLoopback) return url;
            if (string.IsNullOrEmpty(Settings.ServerUrl)) return null;
            return Settings.ServerUrl.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery;
        }

        /// <summary>Starts a request. file:// URLs and plain paths read the disk at once; HTTP runs on the thread pool,
        /// and the call is done from the first frame after the one that started it (EngineLoop waits for it).</summary>
        public static HttpCall Start(string method, string url, byte[] body, IDictionary<string, string> headers)
        {
            var call = new HttpCall(method, url);
            bool http = url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
            if (!http)
            {
                string path = url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url ?? "";
                if (File.Exists(path)) call.reply = new HttpCall.Reply { status = 200, bytes = File.ReadAllBytes(path) };
                else call.reply = new HttpCall.Reply { error = "Couldn't open file " + path };
                call.Complete();
                return call;
            }
            string target = Rewrite(url);
            call.task = target == null ? Task.FromResult(new HttpCall.Reply { error = "no server" }) : Task.Run(() => Send(method, target, body, headers));
            lock (EngineLoop.Pending) EngineLoop.Pending.Add(call.task);
            running.Add(call);
            return call;
        }

        static async Task<HttpCall.Reply> Send(string method, string target, byte[] body, IDictionary<string, string> headers)
        {
            var reply = new HttpCall.Reply();
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), target);
                if (body != null) request.Content = new ByteArrayContent(body);
                if (headers != null)
                    foreach (var h in headers)
                        if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    reply.bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    reply.status = (int)response.StatusCode;
                    reply.headers["STATUS"] = "HTTP/" + response.Version + " " + reply.status + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers.Concat(response.Content.Headers)) reply.headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    if (!response.IsSuccessStatusCode) reply.error = reply.status + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { reply.error = (e.InnerException ?? e).Message; }
            return reply;
        }

        internal static void Finished(HttpCall call)
        {
            running.Remove(call);
            HttpCall.Reply r = call.reply;
            Debug.Log("[http] " + call.method + " " + call.url + " -> " + (r.status > 0 ? r.status + " (" + r.bytes.Length + " bytes)" : "error: " + r.error));
        }
    }

    /// <summary>One request: url, method, and once isDone the status, bytes, error and response headers.</summary>
    public sealed class HttpCall
    {
        internal sealed class Reply
        {
            public int status;
            public byte[] bytes = new byte[0];
            public string error;
            public Dictionary<string, string> headers = new Dictionary<string, string>();
        }

        public readonly string method, url;
        internal Task<Reply> task;
        internal Reply reply = new Reply();
        readonly int startFrame = Time.frameCount;
        bool done;

        internal HttpCall(string method, string url) { this.method = method; this.url = url; }

        internal void Complete() { done = true; }

        public bool isDone
        {
            get
            {
                if (!done && task != null && task.IsCompleted && Time.frameCount > startFrame)
                {
                    reply = task.Result;
                    done = true;
                    UrlRedirect.Finished(this);
                }
                return done;
            }
        }
        /// <summary>HTTP status (200 for a file read, 0 for a transport failure).</summary>
        public int status { get { return isDone ? reply.status : 0; } }
        public byte[] bytes { get { return isDone ? reply.bytes : new byte[0]; } }
        public string error { get { return isDone ? reply.error : null; } }
        public Dictionary<string, string> responseHeaders { get { return isDone ? reply.headers : new Dictionary<string, string>(); } }
    }
}
