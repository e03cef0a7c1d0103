// Stands in for the streaming service's API: a small HTTP server on 127.0.0.1 that serves the
// endpoints the app calls (shared/notes/api.md) from data.json, keeping accounts, sessions,
// subscriptions, purchases and logs in memory. This file: listening, requests, replies, test hooks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BeamApi
{
    public sealed partial class Server : IDisposable
    {
        readonly HttpListener listener;
        readonly object gate = new object();
        readonly List<string> requests = new List<string>();
        readonly List<JObject> reports = new List<JObject>(), viewLogs = new List<JObject>(), watchHistory = new List<JObject>();

        public int Port { get; }
        public string HostUrl => "http://127.0.0.1:" + Port;
        public string BaseUrl => HostUrl + "/api/v1";
        /// <summary>A device session not renewed (create_user_session) for this long is free again.</summary>
        public TimeSpan SessionTimeout { get; set; } = TimeSpan.FromMinutes(2);
        public string LastActivationCode { get; private set; }
        public string LastResetCode { get; private set; }

        /// <summary>Starts serving on 127.0.0.1 (port 0 = a free port); dataFile null = the data.json built in.</summary>
        public static Server Start(int port = 0, string dataFile = null)
        {
            var data = JObject.Parse(dataFile != null ? File.ReadAllText(dataFile) : DefaultData());
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try { l.Start(); }
                catch (HttpListenerException) when (port == 0 && attempt < 10) { l.Close(); continue; }
                var server = new Server(l, p, data);
                _ = server.Loop();
                return server;
            }
        }

        Server(HttpListener l, int port, JObject data)
        {
            listener = l;
            Port = port;
            Load(data);
        }

        static string DefaultData()
        {
            using (var s = typeof(Server).Assembly.GetManifestResourceStream("BeamApi.data.json"))
            using (var r = new StreamReader(s))
                return r.ReadToEnd();
        }

        static int FreePort()
        {
            var t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int p = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return p;
        }

        public void Stop()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }

        public void Dispose() => Stop();

        // ---- test hooks ----
        public IReadOnlyList<string> Requests { get { lock (gate) return requests.ToList(); } }
        public IReadOnlyList<JObject> Reports { get { lock (gate) return reports.ToList(); } }
        public IReadOnlyList<JObject> ViewLogs { get { lock (gate) return viewLogs.ToList(); } }
        public IReadOnlyList<JObject> WatchHistory { get { lock (gate) return watchHistory.ToList(); } }

        public bool HasUser(string email) { lock (gate) return Find(email) != null; }

        /// <summary>Lets a device (unique id) hold the account's session now; null frees it.</summary>
        public void SetSessionHolder(string email, string uniqueId)
        {
            lock (gate)
            {
                var a = Find(email) ?? throw new ArgumentException("no user " + email);
                a.SessionId = uniqueId;
                a.SessionSeen = DateTime.Now;
            }
        }

        public string SessionHolder(string email) { lock (gate) return Find(email)?.SessionId; }

        /// <summary>The banner-ads switch /cms/get-emba reports (on: "1").</summary>
        public void SetBannerAds(bool on) { lock (gate) embaStatus = on ? "1" : "0"; }

        /// <summary>Replaces a static page's content (HTML, or JSON text for join-us/update).</summary>
        public void SetStaticPage(string permalink, string content) { lock (gate) pages[permalink] = content; }

        // ---- plumbing ----
        async Task Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            Reply reply;
            try
            {
                var req = new Request(ctx.Request);
                lock (gate)
                {
                    requests.Add(req.Method + " " + req.Raw);
                    reply = Route(req);
                }
            }
            catch (Exception e)
            {
                reply = Json(500, new JObject { ["msg"] = e.Message });
            }
            try
            {
                ctx.Response.StatusCode = reply.Status;
                ctx.Response.ContentType = reply.Type;
                ctx.Response.ContentLength64 = reply.Body.Length;
                ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        sealed class Reply
        {
            public int Status;
            public string Type;
            public byte[] Body;
        }

        Reply Raw(int status, string type, byte[] body) => new Reply { Status = status, Type = type, Body = body };

        Reply Text(int status, string type, string text) => Raw(status, type, Encoding.UTF8.GetBytes(text.Replace("{host}", HostUrl)));

        Reply Json(int status, JToken body) => Text(status, "application/json; charset=utf-8", body.ToString(Formatting.None));

        Reply Msg(int status, string msg) => Json(status, new JObject { ["msg"] = msg });

        /// <summary>One request: path, query and body (JSON whatever the content type, or form fields).</summary>
        sealed class Request
        {
            public readonly string Method, Raw, Path;
            readonly Dictionary<string, string> query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public readonly JObject Body = new JObject();

            public Request(HttpListenerRequest r)
            {
                Method = r.HttpMethod;
                Raw = r.RawUrl;
                int q = Raw.IndexOf('?');
                Path = Uri.UnescapeDataString(q < 0 ? Raw : Raw.Substring(0, q)).TrimEnd('/');
                if (q >= 0)
                    foreach (var kv in Pairs(Raw.Substring(q + 1), false))
                        query[kv.Key] = kv.Value;
                string text;
                using (var sr = new StreamReader(r.InputStream, Encoding.UTF8))
                    text = sr.ReadToEnd().Trim();
                if (text.StartsWith("{"))
                {
                    try { Body = JObject.Parse(text); } catch (JsonException) { }
                }
                else if (text.Contains("="))
                    foreach (var kv in Pairs(text, true))
                        Body[kv.Key] = kv.Value;
            }

            static IEnumerable<KeyValuePair<string, string>> Pairs(string s, bool form)
            {
                foreach (var part in s.Split('&'))
                {
                    if (part.Length == 0) continue;
                    int eq = part.IndexOf('=');
                    string k = eq < 0 ? part : part.Substring(0, eq), v = eq < 0 ? "" : part.Substring(eq + 1);
                    // A query keeps '+' (the app puts raw emails in queries); a form body means a space by it.
                    if (form) { k = k.Replace('+', ' '); v = v.Replace('+', ' '); }
                    yield return new KeyValuePair<string, string>(Uri.UnescapeDataString(k), Uri.UnescapeDataString(v));
                }
            }

            /// <summary>The first of the names (any case) found in the query or the body.</summary>
            public string Get(params string[] names)
            {
                foreach (var n in names)
                {
                    if (query.TryGetValue(n, out var v)) return v;
                    var t = Body.GetValue(n, StringComparison.OrdinalIgnoreCase);
                    if (t != null && t.Type != JTokenType.Null)
                        return t is JValue ? t.ToString() : t.ToString(Formatting.None);
                }
                return null;
            }
        }
    }
}
