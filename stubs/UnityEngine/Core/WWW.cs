// Stand-in for UnityEngine (Unity 4 engine): WWW and WWWForm, real HTTP on a background task that the frame loop observes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWW : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler { UseCookies = false, UseProxy = false });
        static readonly List<WWW> s_pending = new List<WWW>();

        readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        readonly Task m_task;
        bool m_done;
        byte[] m_bytes = new byte[0];
        string m_error;
        Texture2D m_texture;
        AssetBundle m_bundle;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            m_task = Task.Run(() => Fetch(postData, headers));
            lock (s_pending) s_pending.Add(this);
        }

        public string url { get; }
        public bool isDone => m_done;
        public byte[] bytes => m_done ? m_bytes : new byte[0];
        public string text => m_done ? Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF') : "";
        public string error => m_done ? m_error : null;

        public Texture2D texture
        {
            get
            {
                // The texture is built once and then reused, unlike Unity, where each read of
                // texture allocates a new Texture2D.
                if (m_texture != null || !m_done) return m_texture;
                m_texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                m_texture.LoadImage(m_bytes);
                return m_texture;
            }
        }

        public AssetBundle assetBundle => m_bundle ?? (m_done && m_error == null ? m_bundle = BlankBundle() : null);

        // The downloaded bundle is a blank placeholder: its main asset is a blank prefab named after the file.
        AssetBundle BlankBundle()
        {
            Engine.s_assetDepth++;
            try { return new AssetBundle { mainAsset = new GameObject(System.IO.Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath)) }; }
            finally { Engine.s_assetDepth--; }
        }

        public void Dispose() => m_cancel.Cancel();

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://")) { m_bytes = await File.ReadAllBytesAsync(new Uri(url).LocalPath, m_cancel.Token); return; }
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (request.Content != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                        else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                            request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using var response = await s_client.SendAsync(request, m_cancel.Token);
                m_bytes = await response.Content.ReadAsByteArrayAsync(m_cancel.Token);
                if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                m_error = e is OperationCanceledException ? "Aborted" : e.Message;
            }
        }

        /// <summary>Called at the start of each frame: requests whose task has finished become isDone.</summary>
        internal static void PollAll()
        {
            lock (s_pending)
                s_pending.RemoveAll(w => w.m_done = w.m_task.IsCompleted);
        }

        internal static bool WaitAll(int millisecondsTimeout)
        {
            Task[] tasks;
            lock (s_pending) tasks = s_pending.ConvertAll(w => w.m_task).ToArray();
            return Task.WaitAll(tasks, millisecondsTimeout);
        }

        internal static void Reset()
        {
            lock (s_pending)
            {
                foreach (var w in s_pending) w.m_cancel.Cancel();
                s_pending.Clear();
            }
        }
    }

    public partial class WWWForm
    {
        // The game only hands its forms to FB.API, whose stand-in sends nothing: the fields are not kept.
        public void AddField(string fieldName, string value) { }

        /// <summary>
        /// Binary data is dropped too, unlike Unity, where adding it turns the form into a
        /// multipart body.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) { }
    }
}
