// Stand-in for the game's API server and its file servers: HTTP on 127.0.0.1 (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Server
{
    /// <summary>
    /// One listener serves every host the game names. The engine stand-in rewrites
    /// "https://host/path" to BaseUrl + "host/path", so the first path segment is the original host.
    /// A POST whose last segment ends in "API" is an API call; a GET is a file.
    /// </summary>
    public partial class GameServer
    {
        HttpListener listener;
        readonly object gate = new object();
        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public int Port { get; private set; }
        public string BaseUrl { get; private set; }
        /// <summary>Every API answers status 99999 while set.</summary>
        public bool Maintenance { get; set; }
        /// <summary>The store's answer for a real-money purchase; unpaid unless a test sets it.</summary>
        public bool StorePaid { get; set; }
        /// <summary>Each request, as "METHOD host/path", for a run to print.</summary>
        public event Action<string> Requested;

        public void Start()
        {
            LoadState();
            for (int attempt = 0; ; attempt++)
            {
                // A free port from the system; another process may take it before the listener does, so try again.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                BaseUrl = "http://127.0.0.1:" + Port + "/";
                listener = new HttpListener();
                listener.Prefixes.Add(BaseUrl);
                try { listener.Start(); break; }
                catch (HttpListenerException) { if (attempt == 4) throw; }
            }
            Task.Run(Loop);
        }

        public void Stop()
        {
            var l = listener;
            listener = null;
            if (l != null) l.Close();
        }

        async Task Loop()
        {
            while (listener != null)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            int code = 200;
            byte[] body;
            string type = "application/octet-stream";
            try
            {
                var segs = new List<string>(ctx.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries));
                // A URL rewritten twice carries this server's own host first.
                while (segs.Count > 0 && segs[0].StartsWith("127.0.0.1")) segs.RemoveAt(0);
                string host = segs.Count > 0 ? Uri.UnescapeDataString(segs[0]) : "";
                string path = segs.Count > 1 ? Uri.UnescapeDataString(string.Join("/", segs.GetRange(1, segs.Count - 1))) : "";
                string last = segs.Count > 0 ? Uri.UnescapeDataString(segs[segs.Count - 1]) : "";
                Requested?.Invoke(ctx.Request.HttpMethod + " " + host + "/" + path);
                if (ctx.Request.HttpMethod == "POST" && last.EndsWith("API"))
                {
                    Dictionary<string, string> form;
                    using (var ms = new MemoryStream())
                    {
                        ctx.Request.InputStream.CopyTo(ms);
                        form = ParseForm(ctx.Request.ContentType, ms.ToArray());
                    }
                    JsonObject reply;
                    lock (gate) { reply = CallApi(last, form); SaveState(); }
                    body = Encoding.UTF8.GetBytes(reply.ToJsonString(JsonOut));
                    type = "application/json; charset=utf-8";
                }
                else
                {
                    lock (gate) body = GetFile(host, path, last, out type);
                    if (body == null) { code = 404; body = Encoding.UTF8.GetBytes("not found"); type = "text/plain"; }
                }
            }
            catch (Exception e)
            {
                code = 500;
                body = Encoding.UTF8.GetBytes(e.ToString());
                type = "text/plain";
            }
            try
            {
                ctx.Response.StatusCode = code;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        /// <summary>WWWForm bodies: url-encoded, or multipart when the engine sends it so.</summary>
        static Dictionary<string, string> ParseForm(string contentType, byte[] data)
        {
            var form = new Dictionary<string, string>();
            contentType = contentType ?? "";
            if (contentType.StartsWith("multipart/form-data"))
            {
                string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"');
                foreach (var part in Encoding.UTF8.GetString(data).Split(boundary))
                {
                    int head = part.IndexOf("\r\n\r\n");
                    int n = part.IndexOf("name=\"");
                    if (head < 0 || n < 0) continue;
                    string name = part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6);
                    string value = part.Substring(head + 4);
                    if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
                    form[name] = value;
                }
                return form;
            }
            foreach (var pair in Encoding.UTF8.GetString(data).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                string v = eq < 0 ? "" : pair.Substring(eq + 1);
                form[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
            }
            return form;
        }
    }
}
