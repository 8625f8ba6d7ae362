// Stand-in for UnityEngine.Networking: UnityWebRequest posting through .NET's HttpClient. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler { internal byte[] data; }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }
    public class DownloadHandler { public string text { get; internal set; } }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequest
    {
        /// <summary>
        /// Requests give up after ten seconds here, while Unity's UnityWebRequest has no timeout
        /// unless timeout is set.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly string url, method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public AsyncOperation Send() { return SendWebRequest(); }
        public AsyncOperation SendWebRequest()
        {
            var op = new AsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    var req = new HttpRequestMessage(new HttpMethod(method), url);
                    if (uploadHandler != null) req.Content = new ByteArrayContent(uploadHandler.data);
                    foreach (var h in headers)
                        if (h.Key == "Content-Type") { if (req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    HttpResponseMessage res = await client.SendAsync(req);
                    string body = await res.Content.ReadAsStringAsync();
                    // error stays null for any HTTP status here, even 404 or 500, whereas Unity
                    // sets error for such answers.
                    EngineHost.post(() => { responseCode = (long)res.StatusCode; if (downloadHandler != null) downloadHandler.text = body; op.isDone = true; });
                }
                catch (Exception e)
                {
                    EngineHost.post(() => { error = e.Message; op.isDone = true; });
                }
            });
            return op;
        }
    }
}
