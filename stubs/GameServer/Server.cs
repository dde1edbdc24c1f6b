// Stand-in for the game's server: answers each API path from <dataFolder><path>.json (or <path>/<name>=<value>.json for a query value) as a MessagePack map; a path ending in .json (a download) gets that file as it is.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using MessagePack;

namespace GameServer
{
    public class ReceivedRequest
    {
        public string Path;
        public string Query;
        public byte[] Body;
    }

    public class Server
    {
        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

        readonly List<ReceivedRequest> requests = new List<ReceivedRequest>();
        HttpListener listener;
        string dataFolder;

        public int Port { get; private set; }
        public string Url => "http://127.0.0.1:" + Port;

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public List<ReceivedRequest> Requests
        {
            get { lock (requests) return new List<ReceivedRequest>(requests); }
        }

        public void Start(int port, string dataFolder)
        {
            Port = port;
            this.dataFolder = Path.GetFullPath(dataFolder);
            listener = new HttpListener();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "GameServer" }.Start();
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Close();
            listener = null;
        }

        void Loop()
        {
            var l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { return; }
                try { Answer(ctx); }
                catch (Exception) { ctx.Response.Abort(); }
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var body = new MemoryStream();
            req.InputStream.CopyTo(body);
            string path = req.Url.AbsolutePath;
            lock (requests)
                requests.Add(new ReceivedRequest { Path = path, Query = req.Url.Query.TrimStart('?'), Body = body.ToArray() });

            byte[] bytes;
            string type = "application/x-msgpack";
            string ext = Path.GetExtension(path).ToLowerInvariant();
            // Image and asset-bundle paths are never looked up in the data folder. Every image
            // gets the same fixed PNG bytes and every bundle an empty body, so no real image or
            // bundle content reaches the game.
            if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
            {
                bytes = BlankPng;
                type = "image/png";
            }
            else if (ext == ".unity3d" || ext == ".assetbundle")
            {
                bytes = new byte[0];
                type = "application/octet-stream";
            }
            else if (ext == ".json")
            {
                string file = Path.Combine(dataFolder, path.TrimStart('/'));
                bytes = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
                type = "application/json";
                if (!File.Exists(file))
                    ctx.Response.StatusCode = 404;
            }
            else
            {
                string api = "/" + path.Trim('/');
                string dir = Path.Combine(dataFolder, api.TrimStart('/'));
                string file = dir + ".json";
                // the answer kept for one of the query's values, if any: <path>/<name>=<value>.json, or for a later value too <path>/<name>=<value>/<name2>=<value2>.json
                foreach (string pair in req.Url.Query.TrimStart('?').Split('&'))
                {
                    string own = Path.Combine(dir, Uri.UnescapeDataString(pair));
                    if (pair.Length > 0 && File.Exists(own + ".json")) { file = own + ".json"; if (!Directory.Exists(own)) break; dir = own; }
                }
                bytes = File.Exists(file) ? ToMsgPack(File.ReadAllText(file)) : NotFound(api);
            }
            var res = ctx.Response;
            res.ContentType = type;
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
            res.Close();
        }

        static byte[] NotFound(string api)
        {
            return ToMsgPack(JsonSerializer.Serialize(new Dictionary<string, object>
            {
                ["header"] = new Dictionary<string, object> { ["status"] = 404, ["errorMessage"] = "unknown api " + api }
            }));
        }

        static byte[] ToMsgPack(string json)
        {
            var buffer = new ArrayBufferWriter<byte>();
            var writer = new MessagePackWriter(buffer);
            using (var doc = JsonDocument.Parse(json))
                Write(ref writer, doc.RootElement);
            writer.Flush();
            return buffer.WrittenSpan.ToArray();
        }

        static void Write(ref MessagePackWriter w, JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    int n = 0;
                    foreach (var _ in e.EnumerateObject()) n++;
                    w.WriteMapHeader(n);
                    foreach (var p in e.EnumerateObject())
                    {
                        w.Write(p.Name);
                        Write(ref w, p.Value);
                    }
                    break;
                case JsonValueKind.Array:
                    w.WriteArrayHeader(e.GetArrayLength());
                    foreach (var item in e.EnumerateArray()) Write(ref w, item);
                    break;
                case JsonValueKind.Number:
                    if (e.TryGetInt64(out long l)) w.Write(l);
                    else w.Write(e.GetDouble());
                    break;
                case JsonValueKind.String: w.Write(e.GetString()); break;
                case JsonValueKind.True: w.Write(true); break;
                case JsonValueKind.False: w.Write(false); break;
                default: w.WriteNil(); break;
            }
        }
    }
}
