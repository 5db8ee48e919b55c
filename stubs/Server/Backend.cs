// Stand-in for the app's backend and file server, not the real one. It listens on 127.0.0.1 only and answers
// the app's commands (POST, form field `input` = Msg JSON) and file reads (GET /page/app/readFile/...) from
// the data folder it is given. Designs and photos the app sends are kept in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace WeldadexServer
{
    /// <summary>The HTTP side: one listener thread, each request handled on the thread pool.</summary>
    public sealed class Backend : IDisposable
    {
        public const string FilePrefix = "/page/app/readFile/read/blockid/2/filename/";
        static readonly JsonSerializerOptions Out = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly HttpListener listener = new HttpListener();
        readonly Thread thread;
        readonly Store store;
        readonly string filesDir;

        /// <summary>The port listened on (a free one is picked when 0 is given).</summary>
        public int Port { get; }
        /// <summary>http://127.0.0.1:port/ : where the commands go; files are under Url + FilePrefix.</summary>
        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }
        /// <summary>Set to see one line per request (the program prints them).</summary>
        public Action<string> Log;

        public Backend(int port, string dataDir)
        {
            if (dataDir == null || !Directory.Exists(dataDir)) throw new DirectoryNotFoundException("no data folder: " + dataDir);
            store = new Store(dataDir);
            filesDir = Path.Combine(dataDir, "files");
            Port = port > 0 ? port : FreePort();
            listener.Prefixes.Add(Url);
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "WeldadexServer" };
            thread.Start();
        }

        /// <summary>stubs/Server/data, found by walking up from the build output or the current folder.</summary>
        public static string FindDataDir()
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string c = Path.Combine(d.FullName, "stubs", "Server", "data");
                    if (Directory.Exists(c)) return c;
                    if (File.Exists(Path.Combine(d.FullName, "Server.csproj")) && Directory.Exists(Path.Combine(d.FullName, "data")))
                        return Path.Combine(d.FullName, "data");
                }
            }
            return null;
        }

        /// <summary>A loopback port nothing listens on (at the time of asking).</summary>
        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
            thread.Join(2000);
        }

        void Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; } // stopped
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            HttpListenerResponse res = ctx.Response;
            string line = req.HttpMethod + " " + req.Url.AbsolutePath;
            try
            {
                if (req.HttpMethod == "POST")
                {
                    byte[] body = ReadAll(req.InputStream);
                    JsonObject reply = Command(req.ContentType, body);
                    line += " " + reply["cmd"] + "." + reply["subcmd"] + " -> " + reply["err"];
                    Send(res, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(reply.ToJsonString(Out)));
                }
                else if (req.HttpMethod == "GET" || req.HttpMethod == "HEAD")
                {
                    byte[] data = ReadFile(req.Url.AbsolutePath, out string name);
                    line += data == null ? " -> 404" : " -> 200";
                    if (data == null) Send(res, 404, "text/plain", Encoding.UTF8.GetBytes("not found: " + req.Url.AbsolutePath));
                    else Send(res, 200, ContentType(name), req.HttpMethod == "HEAD" ? new byte[0] : data);
                }
                else Send(res, 405, "text/plain", Encoding.UTF8.GetBytes("GET or POST"));
            }
            catch (Exception e)
            {
                line += " -> failed: " + e.Message;
                try { Send(res, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
            }
            finally
            {
                try { res.Close(); } catch (Exception) { }
                Log?.Invoke(line);
            }
        }

        static void Send(HttpListenerResponse res, int status, string type, byte[] data)
        {
            res.StatusCode = status;
            res.ContentType = type;
            res.ContentLength64 = data.Length;
            res.OutputStream.Write(data, 0, data.Length);
        }

        static byte[] ReadAll(Stream s)
        {
            MemoryStream m = new MemoryStream();
            s.CopyTo(m);
            return m.ToArray();
        }

        // ---- commands

        /// <summary>Reads the Msg from the body (form field `input`, urlencoded as the SDK sends it or multipart
        /// as WWWForm sends it, with an optional `file` part) and runs it.</summary>
        JsonObject Command(string contentType, byte[] body)
        {
            string input = null;
            byte[] file = null;
            Match bm = Regex.Match(contentType ?? "", "multipart/form-data.*boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            if (bm.Success)
            {
                Dictionary<string, byte[]> parts = Multipart(body, bm.Groups[1].Value);
                if (parts.TryGetValue("input", out byte[] ib)) input = Encoding.UTF8.GetString(ib);
                parts.TryGetValue("file", out file);
            }
            else
            {
                // a urlencoded form: fields split at '&', names and values url-decoded (an encrypted input comes
                // out as its <para> XML)
                foreach (string field in Encoding.UTF8.GetString(body).Split('&'))
                {
                    int i = field.IndexOf('=');
                    if (i >= 0 && WebUtility.UrlDecode(field.Substring(0, i)) == "input") input = WebUtility.UrlDecode(field.Substring(i + 1));
                }
            }
            if (string.IsNullOrWhiteSpace(input)) return Store.Error(null, 400, "no form field input");
            if (input.TrimStart().StartsWith("<para>")) return Store.Error(null, 400, "encrypted input is not supported by this stand-in (it has no private key)");
            JsonObject msg;
            try { msg = JsonNode.Parse(input, null, new JsonDocumentOptions { AllowTrailingCommas = true }) as JsonObject; }
            catch (JsonException e) { return Store.Error(null, 400, "input is not JSON: " + e.Message); }
            if (msg == null) return Store.Error(null, 400, "input is not a JSON object");
            return store.Run(msg, file);
        }

        /// <summary>multipart/form-data parts by field name (bytes kept as they are).</summary>
        static Dictionary<string, byte[]> Multipart(byte[] body, string boundary)
        {
            Dictionary<string, byte[]> parts = new Dictionary<string, byte[]>();
            string text = Encoding.Latin1.GetString(body); // one char per byte, so indexes are byte offsets
            string delim = "--" + boundary;
            int pos = text.IndexOf(delim, StringComparison.Ordinal);
            while (pos >= 0)
            {
                int start = pos + delim.Length;
                if (string.CompareOrdinal(text, start, "--", 0, 2) == 0) break;
                int head = text.IndexOf("\r\n\r\n", start, StringComparison.Ordinal);
                if (head < 0) break;
                int next = text.IndexOf("\r\n" + delim, head + 4, StringComparison.Ordinal);
                if (next < 0) break;
                Match m = Regex.Match(text.Substring(start, head - start), "(?<![a-z])name=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                if (m.Success) parts[m.Groups[1].Value] = body[(head + 4)..next];
                pos = next + 2;
            }
            return parts;
        }

        // ---- files

        /// <summary>/page/app/readFile/read/blockid/2/filename/&lt;name&gt;[/size/&lt;n&gt;][/token/&lt;t&gt;]: an uploaded photo
        /// or data/files/&lt;name&gt;; null when there is no such file. The size is not applied.</summary>
        byte[] ReadFile(string path, out string name)
        {
            name = null;
            if (!path.StartsWith(FilePrefix, StringComparison.Ordinal)) return null;
            string[] seg = path.Substring(FilePrefix.Length).Split('/');
            name = WebUtility.UrlDecode(seg[0]);
            for (int i = 1; i < seg.Length; i += 2)
                if ((seg[i] != "size" && seg[i] != "token") || i + 1 >= seg.Length) return null;
            if (name.Length == 0 || name.Contains("..") || name.Contains("/") || name.Contains("\\")) return null;
            byte[] up = store.Upload(name);
            if (up != null) return up;
            string f = Path.Combine(filesDir, name);
            return File.Exists(f) ? File.ReadAllBytes(f) : null;
        }

        static string ContentType(string name)
        {
            switch (Path.GetExtension(name).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".obj": case ".txt": return "text/plain; charset=utf-8";
                case ".json": return "application/json; charset=utf-8";
                case ".zip": return "application/zip";
                default: return "application/octet-stream";
            }
        }
    }
}
