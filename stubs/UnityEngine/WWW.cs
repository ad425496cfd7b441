// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm doing real HTTP (System.Net.Http) on a background task; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A web request started by the constructor on a background task (GET, or POST when there is post data or a form).
    /// isDone turns true when it completes, so `yield return www` waits for it. error is null on success and holds a
    /// message on failure or on an HTTP error status ("404 Not Found"); text/bytes hold the body either way.
    /// responseHeaders has upper-case names plus "STATUS" (e.g. "HTTP/1.1 200 OK"). file:// URLs are read from disk.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true }) { Timeout = TimeSpan.FromSeconds(60) };

        static int s_Pending;
        /// <summary>Requests started and not yet completed (the start program waits on them as a device waits on its network).</summary>
        public static int Pending { get { return Volatile.Read(ref s_Pending); } }
        static int s_Answered;
        /// <summary>Requests completed so far (one completed during a frame may be handled only in the next).</summary>
        public static int Answered { get { return Volatile.Read(ref s_Answered); } }

        readonly string m_Url;
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        Texture2D m_Texture;
        AssetBundle m_Bundle;

        public WWW(string url) : this(url, null, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, object unused)
        {
            m_Url = url ?? "";
            var hdrs = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();
            Interlocked.Increment(ref s_Pending);
            Task.Run(() => Run(postData, hdrs));
        }

        async Task Run(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(m_Url, UriKind.Absolute, out uri)) { m_Error = "<url> malformed"; return; }
                if (uri.IsFile) { m_Bytes = File.ReadAllBytes(uri.LocalPath); return; }
                if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) { m_Error = "Unsupported URL"; return; }

                var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                foreach (var h in headers)
                {
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                    {
                        req.Content.Headers.Remove(h.Key);
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                if (req.Content != null && req.Content.Headers.ContentType == null)
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");

                using (HttpResponseMessage resp = await s_Client.SendAsync(req, m_Cancel.Token).ConfigureAwait(false))
                {
                    var hd = new Dictionary<string, string>();
                    hd["STATUS"] = "HTTP/" + resp.Version.Major + "." + resp.Version.Minor + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    foreach (var h in resp.Headers.Concat(resp.Content.Headers)) hd[h.Key.ToUpperInvariant()] = h.Value.LastOrDefault() ?? "";
                    m_Headers = hd;
                    m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (OperationCanceledException) { m_Error = m_Cancel.IsCancellationRequested ? "Request aborted" : "Request timeout"; }
            catch (HttpRequestException e) { m_Error = "Cannot connect to destination host" + (e.InnerException != null ? " (" + e.InnerException.Message + ")" : ""); }
            catch (Exception e) { m_Error = e.Message; }
            finally { m_Done = true; Interlocked.Increment(ref s_Answered); Interlocked.Decrement(ref s_Pending); }
        }

        public override bool keepWaiting { get { return !m_Done; } }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Unity's progress rises step by step during the download. This stub reports 0 until the
        /// request completes and then jumps to 1, so nothing in between is ever shown.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public string url { get { return m_Url; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(); } }
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        /// <summary>The body as an image (a blank placeholder texture when it is not a PNG the stand-in can read).</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null) { m_Texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(m_Url) }; m_Texture.LoadImage(bytes); }
                return m_Texture;
            }
        }
        /// <summary>The body as an asset bundle; its main asset is a TextAsset holding the downloaded bytes.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && m_Done && m_Error == null)
                {
                    m_Bundle = AssetBundle.LoadFromMemory(m_Bytes);
                    m_Bundle.m_Main = new TextAsset(Path.GetFileNameWithoutExtension(m_Url.Split('?')[0]), m_Bytes);
                }
                return m_Bundle;
            }
        }

        public void Dispose() { if (!m_Done) m_Cancel.Cancel(); }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s == "") return "";
            var sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.!*'()".IndexOf(c) >= 0) sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(((int)b).ToString("x2"));
            }
            return sb.ToString();
        }
        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.IndexOf('%') < 0 && s.IndexOf('+') < 0) return s;
            return e.GetString(WebUtility.UrlDecodeToBytes(Encoding.ASCII.GetBytes(s), 0, Encoding.ASCII.GetByteCount(s)));
        }
    }

    /// <summary>Form fields for a POST: url-encoded, or multipart/form-data once binary data is added.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> m_Fields = new List<KeyValuePair<string, byte[]>>();
        readonly List<string> m_FileNames = new List<string>(), m_Types = new List<string>();
        readonly string m_Boundary = "torvaria" + Guid.NewGuid().ToString("N").Substring(0, 24);
        bool m_Multipart;

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
        /// <summary>
        /// The part's type always names utf-8, whatever encoding e is. Unity puts the name of the
        /// given encoding into the charset.
        /// </summary>
        public void AddField(string fieldName, string value, Encoding e) { Add(fieldName, e.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\""); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Multipart = true;
            Add(fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
        }
        void Add(string name, byte[] value, string fileName, string type) { m_Fields.Add(new KeyValuePair<string, byte[]>(name, value)); m_FileNames.Add(fileName); m_Types.Add(type); }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string> { { "Content-Type", m_Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded" } };
            }
        }

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                Action<string> w = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
                if (!m_Multipart)
                {
                    for (int i = 0; i < m_Fields.Count; i++)
                    {
                        if (i > 0) w("&");
                        w(WWW.EscapeURL(m_Fields[i].Key) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(m_Fields[i].Value)));
                    }
                    return ms.ToArray();
                }
                for (int i = 0; i < m_Fields.Count; i++)
                {
                    w("--" + m_Boundary + "\r\nContent-Type: " + m_Types[i] + "\r\nContent-disposition: form-data; name=\"" + m_Fields[i].Key + "\"");
                    if (m_FileNames[i] != null) w("; filename=\"" + m_FileNames[i] + "\"");
                    w("\r\n\r\n");
                    ms.Write(m_Fields[i].Value, 0, m_Fields[i].Value.Length);
                    w("\r\n");
                }
                w("--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
