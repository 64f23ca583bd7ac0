// Stand-in for UnityEngine.Networking: UnityWebRequest over real HTTP (HttpClient) and
// file:// URLs. A setting maps an origin the code names (https://functions.example) to an
// address on this machine. With Application.internetReachability NotReachable, requests fail.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public event Action<AsyncOperation> completed
        {
            add { lock (this) { if (isDone) Engine.context.Post(_ => value(this), null); else handlers += value; } }
            remove { lock (this) handlers -= value; }
        }
        Action<AsyncOperation> handlers;
        internal void Finish()
        {
            lock (this)
            {
                isDone = true;
                var h = handlers;
                if (h != null) Engine.context.Post(_ => h(this), null);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
        internal virtual void Received(byte[] bytes) => data = bytes;
    }
    public class DownloadHandlerBuffer : DownloadHandler { }
    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        internal override void Received(byte[] bytes)
        {
            base.Received(bytes);
            var t = new Texture2D(2, 2);
            if (t.LoadImage(bytes)) texture = t;
        }
        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public class UploadHandler { internal byte[] data; }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public class UnityWebRequest : IDisposable
    {
        // Host side: origins named in the code mapped to addresses on this machine.
        public static readonly Dictionary<string, string> origins = new Dictionary<string, string>();
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public string url;
        public string method = "GET";
        public DownloadHandler downloadHandler;
        public UploadHandler uploadHandler;
        public bool isDone { get; private set; }
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };
        public void SetRequestHeader(string name, string value) => headers[name] = value;
        /// <summary>
        /// The body is empty here, unlike Unity, where Dispose frees the request's native side and
        /// the request cannot be used afterwards.
        /// </summary>
        public void Dispose() { } // nothing native to release here

        /// <summary>
        /// This stub never checks whether the request was already sent, unlike Unity, which throws
        /// when SendWebRequest is called a second time on the same request.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            bool offline = Application.internetReachability == NetworkReachability.NotReachable;
            Task.Run(async () =>
            {
                try
                {
                    var target = url;
                    foreach (var o in origins)
                        if (target.StartsWith(o.Key)) target = o.Value + target.Substring(o.Key.Length);
                    if (target.StartsWith("file://"))
                    {
                        downloadHandler?.Received(File.ReadAllBytes(new Uri(target).LocalPath));
                    }
                    else if (!offline) // offline: the host cannot be resolved, no response
                    {
                        var request = new HttpRequestMessage(new HttpMethod(method), target);
                        if (uploadHandler != null) request.Content = new ByteArrayContent(uploadHandler.data);
                        foreach (var h in headers)
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        var response = await client.SendAsync(request);
                        downloadHandler?.Received(await response.Content.ReadAsByteArrayAsync());
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("UnityWebRequest: " + e.Message);
                }
                isDone = true;
                op.Finish();
            });
            return op;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
    }
}
