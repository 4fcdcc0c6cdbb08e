// Stand-in for the engine's WWW and WWWForm (HTTP through System.Net.Http.HttpClient, started in the
// constructor: GET, or POST with a form or a byte[] body and headers) and for AssetBundleRequest.
// As the engine does, error is null for a 2xx answer and "<code> <reason>" otherwise (or the
// transport's message), responseHeaders has upper-case names plus STATUS, and a WWW is waited on as
// a CustomYieldInstruction (isDone).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's WWWForm, WWW and AssetBundleRequest: a WWWForm turns its fields into a
    /// URL-encoded body with a matching Content-Type header, and a WWW sends a GET or POST through
    /// one shared HttpClient as soon as it is built. The WWW reports its body, headers and error
    /// only once that task has completed.
    /// </summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;
        byte[] body = new byte[0];
        string failure;
        Dictionary<string, string> headersReceived = new Dictionary<string, string>();
        Texture2D downloadedTexture;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content == null) continue;
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            task = Send(request);
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var h = new Dictionary<string, string> { { "STATUS", "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase } };
                    foreach (var p in response.Headers.Concat(response.Content.Headers))
                        h[p.Key.ToUpperInvariant()] = string.Join(", ", p.Value);
                    headersReceived = h;
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = (e.InnerException ?? e).Message;
            }
            finally { request.Dispose(); }
        }

        public string url { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone ? body : new byte[0]; } }
        public string text { get { return isDone ? Encoding.UTF8.GetString(body).TrimStart('\uFEFF') : ""; } }
        public Dictionary<string, string> responseHeaders { get { return isDone ? headersReceived : new Dictionary<string, string>(); } }

        /// <summary>A texture of the downloaded image's size (read from a PNG or JPEG header); the pixels are not decoded.</summary>
        public Texture2D texture
        {
            get
            {
                if (downloadedTexture != null) return downloadedTexture;
                int w = 8, h = 8;
                byte[] b = bytes;
                if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                {
                    w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                    h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                }
                else if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
                {
                    for (int i = 2; i + 8 < b.Length;)
                    {
                        if (b[i] != 0xFF) break;
                        int marker = b[i + 1], len = (b[i + 2] << 8) | b[i + 3];
                        if (marker >= 0xC0 && marker <= 0xC3) { h = (b[i + 5] << 8) | b[i + 6]; w = (b[i + 7] << 8) | b[i + 8]; break; }
                        i += 2 + len;
                    }
                }
                return downloadedTexture = new Texture2D(w, h) { name = url };
            }
        }

        public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity's WWW, which stops a download that is
        /// still running.
        /// </summary>
        public void Dispose() { }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
