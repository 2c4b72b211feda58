// Stand-in for UnityEngine's WWW and WWWForm (requests go through Networking.UrlRedirect).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpCall call;
        AssetBundle bundle;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            call = UrlRedirect.Start(postData == null ? "GET" : "POST", url, postData, headers);
        }
        /// <summary>No bundle cache here: the version is ignored and the file is fetched.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public override bool keepWaiting { get { return !call.isDone; } }
        public bool isDone { get { return call.isDone; } }
        /// <summary>
        /// This jumps straight from 0 to 1 when the call finishes, unlike Unity, which reports
        /// fractional download progress.
        /// </summary>
        public float progress { get { return call.isDone ? 1f : 0f; } }
        public string url { get { return call.url; } }
        public string error { get { return call.error; } }
        public byte[] bytes { get { return call.bytes; } }
        public int bytesDownloaded { get { return call.bytes.Length; } }
        public Dictionary<string, string> responseHeaders { get { return call.responseHeaders; } }
        public string text
        {
            get
            {
                byte[] b = call.bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        /// <summary>The downloaded bytes as a bundle named after the URL's last segment; null on error or no data.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && call.isDone && string.IsNullOrEmpty(call.error) && call.bytes.Length > 0)
                    bundle = AssetBundle.FromBytes(call.bytes, call.url.Split('?')[0].TrimEnd('/').Split('/').Last());
                return bundle;
            }
        }
        /// <summary>
        /// This is empty in the stub. Unity's Dispose aborts a running request and frees its
        /// resources.
        /// </summary>
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
        /// <summary>The fields, url-encoded as UTF-8.</summary>
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
        }
    }
}
