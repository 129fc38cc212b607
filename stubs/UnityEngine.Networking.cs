// Stand-in for Unity's web request modules (UnityEngine.Networking.UnityWebRequest and the old UnityEngine.WWW):
// real HTTP through HttpClient on a background task; the returned operation becomes done when the answer is in.
// UnityWebRequest.InFlight (not Unity API) counts requests still running, so a host stepping frames faster than
// real time can wait for them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] data;
        internal string contentType = "application/octet-stream";
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        internal void Done() { Complete(); }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        static int inFlight;
        public static int InFlight => Volatile.Read(ref inFlight);

        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly CancellationTokenSource abort = new CancellationTokenSource();

        public string url { get; set; }
        public string method { get; set; }
        public bool chunkedTransfer { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            string form = string.Join("&", formFields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
            return new UnityWebRequest(uri, "POST")
            {
                uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(form)) { contentType = "application/x-www-form-urlencoded" },
                downloadHandler = new DownloadHandlerBuffer()
            };
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return new UnityWebRequest(uri, "PUT")
            {
                uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyData)),
                downloadHandler = new DownloadHandlerBuffer()
            };
        }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }
        public string GetRequestHeader(string name) { return headers.TryGetValue(name, out string v) ? v : null; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Interlocked.Increment(ref inFlight);
            Task.Run(async () =>
            {
                try { await Send(); }
                catch (Exception e) { isNetworkError = true; error = e.Message; }
                Thread.MemoryBarrier();
                op.Done();
                Interlocked.Decrement(ref inFlight);
            });
            return op;
        }

        async Task Send()
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
            {
                request.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", GetRequestHeader("Content-Type") ?? uploadHandler.contentType);
            }
            foreach (var h in headers)
                if (!h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            using (HttpResponseMessage response = await client.SendAsync(request, abort.Token))
            {
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                if (downloadHandler != null) downloadHandler.data = body;
                responseCode = (long)response.StatusCode;
                if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
        }

        public void Dispose() { abort.Cancel(); }
    }
}

namespace UnityEngine
{
    // The old download class: a real GET; yielded until the answer is in. Images are not decoded: texture is blank.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequestAsyncOperation op;
        readonly string url;
        Texture2D blank;
        public WWW(string url) { this.url = url; op = Networking.UnityWebRequest.Get(url).SendWebRequest(); }
        public override bool keepWaiting => !op.isDone;
        public Texture2D texture => blank ?? (blank = new Texture2D { name = url });
        public string error => op.webRequest.error;
        public void Dispose() { op.webRequest.Dispose(); }
    }
}
