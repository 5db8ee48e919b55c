// Stand-in for UnityHTTP (namespace HTTP: Request/Response; the app ships a modified fork with timeout and
// userInfo fields, not on NuGet), written from its callers in src/Obnenix/Url/Connection.cs, over HttpClient.
// Send() runs the request on a worker and sets the volatile isDone; Send(callback) also calls back on the main
// thread (through the engine stand-in's EngineHost.Post) as UnityHTTP's response dispatcher does. A transport
// failure or a timeout sets exception; an HTTP error status is a response like any other.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
    public class Request
    {
        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            AllowAutoRedirect = true,
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
        }) { Timeout = Timeout.InfiniteTimeSpan };

        public string method;
        public string url;
        /// <summary>Request headers; Content-* ones go on the body.</summary>
        public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The body (null: none).</summary>
        public byte[] bytes;
        /// <summary>Seconds before the request fails with a TimeoutException; 0 or less: no limit.</summary>
        public int timeout;
        /// <summary>Whatever the caller keeps with the request.</summary>
        public object userInfo;
        public object userInfo0;

        volatile bool m_IsDone;
        volatile Exception m_Exception;
        volatile Response m_Response;

        /// <summary>True once the request has finished, well or not (set by the worker).</summary>
        public bool isDone { get { return m_IsDone; } }
        /// <summary>Why the request failed (null on success).</summary>
        public Exception exception { get { return m_Exception; } set { m_Exception = value; } }
        /// <summary>The answer (null until done, and on failure).</summary>
        public Response response { get { return m_Response; } }

        public Request(string method, string url)
        {
            this.method = method;
            this.url = url;
        }

        public Request(string method, string url, byte[] bytes) : this(method, url)
        {
            this.bytes = bytes;
        }

        /// <summary>Starts the request on a worker thread; watch isDone.</summary>
        public void Send()
        {
            Start(null);
        }

        /// <summary>Starts the request; the callback runs on the main thread once it has finished.</summary>
        public void Send(Action<Request> requestDelegate)
        {
            Start(requestDelegate);
        }

        void Start(Action<Request> callback)
        {
            m_IsDone = false;
            m_Exception = null;
            m_Response = null;
            int generation = EngineHost.Generation;
            Task.Run(async delegate
            {
                try
                {
                    m_Response = await Run().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    m_Exception = e;
                }
                m_IsDone = true;
                if (callback != null)
                    EngineHost.Post(delegate { if (generation == EngineHost.Generation) callback(this); });
            });
        }

        async Task<Response> Run()
        {
            using (CancellationTokenSource cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource())
            using (HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(method) ? "GET" : method.ToUpperInvariant()), url))
            {
                if (bytes != null)
                    msg.Content = new ByteArrayContent(bytes);
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (msg.Headers.TryAddWithoutValidation(h.Key, h.Value))
                        continue;
                    if (msg.Content == null)
                        msg.Content = new ByteArrayContent(new byte[0]);
                    msg.Content.Headers.Remove(h.Key);
                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                try
                {
                    using (HttpResponseMessage res = await s_Client.SendAsync(msg, cts.Token).ConfigureAwait(false))
                    {
                        Response r = new Response();
                        r.status = (int)res.StatusCode;
                        r.message = res.ReasonPhrase ?? string.Empty;
                        r.Bytes = await res.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
                        foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers)
                            r.headers[h.Key] = string.Join(", ", h.Value);
                        foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers)
                            r.headers[h.Key] = string.Join(", ", h.Value);
                        return r;
                    }
                }
                catch (OperationCanceledException) when (cts.IsCancellationRequested)
                {
                    throw new TimeoutException("Request timed out after " + timeout + " s: " + url);
                }
            }
        }
    }

    public class Response
    {
        public int status;
        public string message = string.Empty;
        public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The body.</summary>
        public byte[] Bytes = new byte[0];

    }
}
