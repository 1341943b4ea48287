// Stand-in for the Unity engine's WWW and WWWForm: a request finishes at once; files (file:// or a path) are read,
// http(s) to 127.0.0.1 or localhost is sent for real, anything else ends with the error "offline".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
        bool binary;
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", binary ? "multipart/form-data; boundary=\"" + Boundary + "\"" : "application/x-www-form-urlencoded" } }; }
        }
        /// <summary>
        /// The boundary is fixed, unlike Unity's WWWForm, which picks a random one, so here the
        /// same fields always give the same body bytes.
        /// </summary>
        const string Boundary = "wwwform-boundary-0001";
        public void AddField(string fieldName, string value) { fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, "text/plain; charset=utf-8")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            binary = true;
            fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }
        public byte[] data
        {
            get
            {
                if (!binary)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.data)))));
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    W("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"" + (f.fileName != null ? "; filename=\"" + f.fileName + "\"" : "") + "\r\nContent-Type: " + f.mime + "\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    W("\r\n");
                }
                W("--" + Boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        public static readonly List<string> requested = new List<string>();
        public string url { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public float uploadProgress { get { return isDone ? 1f : 0f; } }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public Texture2D texture { get { var t = new Texture2D(1, 1) { name = url }; t.LoadImage(bytes); return t; } }
        /// <summary>
        /// Gives the same readable texture as texture, unlike Unity, where this texture's pixels
        /// can't be read back.
        /// </summary>
        public Texture2D textureNonReadable { get { return texture; } }
        /// <summary>
        /// The clip ignores the downloaded bytes and only takes the url as its name, unlike Unity,
        /// which builds the clip from the data.
        /// </summary>
        public AudioClip GetAudioClip() { return new AudioClip { name = url }; }
        public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(); }
        public override bool keepWaiting { get { return !isDone; } }

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        /// <summary>
        /// The constructor blocks until the request ends, up to the 30-second client timeout, while
        /// Unity's WWW returns at once and downloads in the background.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            lock (requested) requested.Add(url);
            try { Fetch(postData, headers); }
            catch (Exception e) { error = e.Message; }
            isDone = true;
        }

        void Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            Uri uri;
            bool isUri = Uri.TryCreate(url, UriKind.Absolute, out uri);
            if (!isUri || uri.IsFile)
            {
                var path = isUri ? uri.LocalPath : url;
                if (!File.Exists(path)) { error = "Couldn't open file " + path; return; }
                bytes = File.ReadAllBytes(path);
                return;
            }
            if ((uri.Scheme != "http" && uri.Scheme != "https") || !(uri.IsLoopback || uri.Host == "localhost")) { error = "offline"; return; }
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    string ct = headers != null && headers.TryGetValue("Content-Type", out var c) ? c : "application/x-www-form-urlencoded";
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
                }
                if (headers != null) foreach (var h in headers) if (h.Key != "Content-Type") req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                var res = client.Send(req);
                bytes = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                responseHeaders["STATUS"] = "HTTP/1.1 " + (int)res.StatusCode + " " + res.ReasonPhrase;
                foreach (var h in res.Headers.Concat(res.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
            }
        }

        /// <summary>
        /// The body is empty here, while Unity's Dispose aborts the request.
        /// </summary>
        public void Dispose() { }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace("+", " ")); }
    }
}
