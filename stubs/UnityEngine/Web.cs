// Stand-in for the Unity engine: WWW, WWWForm, UnityEngine.Networking.UnityWebRequest (Get, texture requests,
// download handlers), over HttpClient for http(s) and the file system for file:// URLs and plain paths.
// The transfer runs on a worker; WWW.isDone is set by the worker (volatile, so a poll on any thread sees it),
// a UnityWebRequest finishes on the main thread at the next frame (EngineHost.Post), as Unity updates it there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>What the stand-in's WWW and UnityWebRequest share: the fetch of a URL.</summary>
    internal static class WebFetch
    {
        internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            AllowAutoRedirect = true,
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
        }) { Timeout = Timeout.InfiniteTimeSpan };

        internal sealed class Result
        {
            public byte[] data;
            public string error;
            public long responseCode;
            public bool networkError;
            public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        internal static bool IsHttp(string url)
        {
            return url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The file a file:// URL (or a plain path) names.</summary>
        internal static string LocalPath(string url)
        {
            string path = url;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring("file://".Length);
                if (path.StartsWith("localhost/", StringComparison.OrdinalIgnoreCase)) path = path.Substring("localhost".Length);
                // file:///C:/x on Windows
                if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
                if (!File.Exists(path))
                {
                    string unescaped = Uri.UnescapeDataString(path);
                    if (File.Exists(unescaped)) path = unescaped;
                }
            }
            return path;
        }

        /// <summary>Fetches the URL (GET, or POST with a body); progress gets the fraction received.</summary>
        internal static async Task<Result> Fetch(string url, string method, byte[] body, IDictionary<string, string> headers, int timeoutSeconds, CancellationToken cancel, Action<float> progress)
        {
            Result r = new Result();
            if (string.IsNullOrEmpty(url))
            {
                r.error = "Cannot resolve destination host";
                r.networkError = true;
                r.data = new byte[0];
                return r;
            }
            if (!IsHttp(url))
            {
                string path = LocalPath(url);
                try
                {
                    r.data = await File.ReadAllBytesAsync(path, cancel).ConfigureAwait(false);
                    r.responseCode = 0;
                }
                catch (OperationCanceledException)
                {
                    r.error = "Request aborted";
                    r.networkError = true;
                    r.data = new byte[0];
                }
                catch (Exception)
                {
                    r.error = "Couldn't open file " + path;
                    r.networkError = true;
                    r.data = new byte[0];
                }
                return r;
            }

            using (CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(cancel))
            {
                if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                try
                {
                    using (HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), url))
                    {
                        if (body != null) msg.Content = new ByteArrayContent(body);
                        if (headers != null)
                            foreach (KeyValuePair<string, string> h in headers)
                            {
                                if (msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                                if (msg.Content == null) msg.Content = new ByteArrayContent(new byte[0]);
                                msg.Content.Headers.Remove(h.Key);
                                msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                        using (HttpResponseMessage res = await Client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, cts.Token).ConfigureAwait(false))
                        {
                            r.responseCode = (long)res.StatusCode;
                            foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers) r.headers[h.Key] = string.Join(", ", h.Value);
                            foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers) r.headers[h.Key] = string.Join(", ", h.Value);
                            long? total = res.Content.Headers.ContentLength;
                            using (Stream s = await res.Content.ReadAsStreamAsync(cts.Token).ConfigureAwait(false))
                            using (MemoryStream ms = new MemoryStream())
                            {
                                byte[] buf = new byte[81920];
                                int n;
                                while ((n = await s.ReadAsync(buf, 0, buf.Length, cts.Token).ConfigureAwait(false)) > 0)
                                {
                                    ms.Write(buf, 0, n);
                                    if (progress != null && total.HasValue && total.Value > 0) progress(Math.Min(0.99f, (float)ms.Length / total.Value));
                                }
                                r.data = ms.ToArray();
                            }
                            if (r.responseCode >= 400)
                                r.error = ((int)r.responseCode) + " " + (res.ReasonPhrase ?? string.Empty);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    r.networkError = true;
                    r.error = cancel.IsCancellationRequested ? "Request aborted" : "Request timeout";
                    r.data = new byte[0];
                }
                catch (Exception e)
                {
                    r.networkError = true;
                    r.error = "Cannot connect to destination host (" + e.GetBaseException().Message + ")";
                    r.data = new byte[0];
                }
            }
            return r;
        }
    }

    /// <summary>
    /// Unity's WWW: fetches a URL (http, https, file://, or a plain file path) on a worker. Yield it in a coroutine or
    /// poll isDone. error is null on success; bytes/text/texture read the downloaded data.
    /// </summary>
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string m_Url;
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        readonly object m_Lock = new object();
        volatile bool m_IsDone;
        volatile float m_Progress;
        int m_Disposed;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public WWW(string url) : this(url, null, null) { }
        /// <summary>POST of a form (urlencoded, or multipart when it holds binary data).</summary>
        public WWW(string url, WWWForm form) : this(url, form == null ? new byte[0] : form.data, form == null ? null : form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            string method = postData == null ? "GET" : "POST";
            Dictionary<string, string> h = headers == null ? null : new Dictionary<string, string>(headers);
            if (postData != null && (h == null || !h.ContainsKey("Content-Type")))
            {
                if (h == null) h = new Dictionary<string, string>();
                h["Content-Type"] = "application/x-www-form-urlencoded";
            }
            CancellationToken token = m_Cancel.Token;
            Task.Run(async delegate
            {
                WebFetch.Result r;
                try { r = await WebFetch.Fetch(url, method, postData, h, 0, token, p => m_Progress = p).ConfigureAwait(false); }
                catch (Exception e) { r = new WebFetch.Result { error = e.Message, data = new byte[0] }; }
                Finish(r.data ?? new byte[0], r.error, r.headers);
            });
        }

        void Finish(byte[] data, string error, Dictionary<string, string> headers)
        {
            lock (m_Lock)
            {
                if (m_IsDone) return;
                m_Bytes = data;
                m_Error = error;
                if (headers != null) m_Headers = headers;
                m_Progress = 1f;
                m_IsDone = true;
            }
        }

        /// <summary>True once the fetch has ended, well or not (set by the worker).</summary>
        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_Progress; } }
        public override bool keepWaiting { get { return !m_IsDone; } }
        /// <summary>Null on success; what went wrong otherwise (an HTTP status of 400 or more counts).</summary>
        public string error { get { lock (m_Lock) return m_Error; } }
        public byte[] bytes { get { lock (m_Lock) return m_Bytes; } }
        public string text
        {
            get
            {
                byte[] b = bytes;
                if (b == null || b.Length == 0) return string.Empty;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        /// <summary>A new texture from the downloaded picture (a small red one when the data is no picture).</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public AudioClip GetAudioClip(bool threeD, bool stream) { return AudioClip.FromFileData(System.IO.Path.GetFileNameWithoutExtension(m_Url ?? string.Empty), bytes); }

        /// <summary>Stops a fetch still running (it ends with an error). Safe to call again and from any thread.</summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref m_Disposed, 1) != 0) return;
            if (!m_IsDone)
            {
                try { m_Cancel.Cancel(); } catch (ObjectDisposedException) { }
                Finish(new byte[0], "Request aborted", null);
            }
        }

    }

    /// <summary>Unity's WWWForm: urlencoded fields, or multipart/form-data once binary data is added.</summary>
    public partial class WWWForm
    {
        readonly List<string> m_Names = new List<string>();
        readonly List<byte[]> m_Values = new List<byte[]>();
        readonly List<string> m_FileNames = new List<string>();
        readonly List<string> m_Types = new List<string>();
        readonly string m_Boundary = "----UnityStandInBoundary" + Guid.NewGuid().ToString("N");
        bool m_Multipart;

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
        public void AddField(string fieldName, string value, Encoding e)
        {
            m_Names.Add(fieldName);
            m_Values.Add(e.GetBytes(value ?? string.Empty));
            m_FileNames.Add(null);
            m_Types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }

        /// <summary>A file part: fileName defaults to "file.dat", mimeType to application/octet-stream.</summary>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_Multipart = true;
            m_Names.Add(fieldName);
            m_Values.Add(contents ?? new byte[0]);
            m_FileNames.Add(fileName ?? "file.dat");
            m_Types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    if (!m_Multipart)
                    {
                        for (int i = 0; i < m_Names.Count; i++)
                        {
                            if (i > 0) ms.WriteByte((byte)'&');
                            Write(ms, WebUtility.UrlEncode(m_Names[i]) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(m_Values[i])));
                        }
                        return ms.ToArray();
                    }
                    for (int i = 0; i < m_Names.Count; i++)
                    {
                        Write(ms, "--" + m_Boundary + "\r\n");
                        if (m_FileNames[i] == null)
                            Write(ms, "Content-Type: " + m_Types[i] + "\r\nContent-disposition: form-data; name=\"" + m_Names[i] + "\"\r\n\r\n");
                        else
                            Write(ms, "Content-Type: " + m_Types[i] + "\r\nContent-disposition: form-data; name=\"" + m_Names[i] + "\"; filename=\"" + m_FileNames[i] + "\"\r\n\r\n");
                        ms.Write(m_Values[i], 0, m_Values[i].Length);
                        Write(ms, "\r\n");
                    }
                    Write(ms, "--" + m_Boundary + "--\r\n");
                    return ms.ToArray();
                }
            }
        }

        static void Write(MemoryStream ms, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            ms.Write(b, 0, b.Length);
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Unity's UnityWebRequest (GET with a download handler). Finishes on the main thread at a frame.</summary>
    public partial class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        UnityWebRequestAsyncOperation m_Op;
        volatile float m_Progress;
        int m_Disposed;

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Seconds before the request is aborted; 0: no limit.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public byte[] uploadData { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, byte[] uploadData)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadData = uploadData;
        }

        /// <summary>Starts the transfer; yield the returned operation (or poll isDone on the main thread).</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its original operation is still running or done");
            m_Op = new UnityWebRequestAsyncOperation(this);
            CancellationToken token = m_Cancel.Token;
            string u = url, m = method ?? kHttpVerbGET;
            byte[] body = uploadData;
            Dictionary<string, string> h = new Dictionary<string, string>(m_Headers);
            int t = timeout, generation = EngineHost.Generation;
            Task.Run(async delegate
            {
                WebFetch.Result r;
                try { r = await WebFetch.Fetch(u, m, body, h, t, token, p => m_Progress = p).ConfigureAwait(false); }
                catch (Exception e) { r = new WebFetch.Result { error = e.Message, networkError = true, data = new byte[0] }; }
                EngineHost.Post(delegate { if (generation == EngineHost.Generation) Complete(r); });
            });
            return m_Op;
        }

        void Complete(WebFetch.Result r)
        {
            if (isDone) return;
            responseCode = r.responseCode;
            isNetworkError = r.networkError;
            isHttpError = !r.networkError && r.responseCode >= 400;
            error = r.error == null ? null : (isHttpError ? "HTTP/1.1 " + r.error : r.error);
            if (downloadHandler != null) downloadHandler.Receive(r.error == null || isHttpError ? r.data : new byte[0]);
            isDone = true;
            m_Op.Finish();
        }

        public void Abort()
        {
            try { m_Cancel.Cancel(); } catch (ObjectDisposedException) { }
        }

        /// <summary>Safe to call again.</summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref m_Disposed, 1) != 0) return;
            Abort();
            if (disposeDownloadHandlerOnDispose && downloadHandler != null) downloadHandler.Dispose();
        }
    }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; private set; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
    }

    public partial class DownloadHandler : IDisposable
    {
        byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public bool isDone { get; private set; }
        internal virtual void Receive(byte[] bytes)
        {
            m_Data = bytes;
            isDone = true;
        }
        public virtual void Dispose() { }
    }

    /// <summary>Keeps the downloaded picture as a Texture2D.</summary>
    public partial class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;
        public DownloadHandlerTexture() { }
        /// <summary>
        /// readable is ignored in this stub; in Unity, false frees the texture's CPU copy after
        /// upload, so its pixels cannot be read back.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null && data != null)
                {
                    m_Texture = new Texture2D(2, 2);
                    m_Texture.LoadImage(data);
                }
                return m_Texture;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www)
        {
            // This stub does not check that the request has finished. Unity throws
            // InvalidOperationException for a request that is not done yet. Here the texture is
            // decoded from whatever data is present, or null comes back before any data has
            // arrived.
            DownloadHandlerTexture h = www.downloadHandler as DownloadHandlerTexture;
            if (h == null) throw new InvalidOperationException("The UnityWebRequest has no DownloadHandlerTexture");
            return h.texture;
        }
    }

    public static partial class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return GetTexture(uri, false); }
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
        }
    }
}
