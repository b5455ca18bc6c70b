// Stand-in for Unity's UnityWebRequest (UnityEngine.Networking): real HTTP through HttpClient on a background
// task, completed on the frame loop. UNITY_STUB_HOST_MAP ("host=127.0.0.1:port;...") sends named hosts here.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();
        private static readonly List<UnityWebRequestAsyncOperation> Pending = new List<UnityWebRequestAsyncOperation>();

        static UnityWebRequest()
        {
            Frames.OnEarlyUpdate += () =>
            {
                foreach (var op in Pending.ToArray())
                {
                    if (!op.task.IsCompleted) continue;
                    Pending.Remove(op);
                    op.webRequest.downloadHandler.text = op.task.Result;
                    op.Complete();
                }
            };
            Frames.OnReset += Pending.Clear;
        }

        private readonly string _method;
        private readonly string _body;

        public string url { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        private UnityWebRequest(string url, string method, string body)
        {
            this.url = url;
            _method = method;
            _body = body;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", null);

        public static UnityWebRequest PostWwwForm(string uri, string form) => new UnityWebRequest(uri, "POST", form ?? "");

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var message = new HttpRequestMessage(new HttpMethod(_method), MapHost(url));
            if (_body != null) message.Content = new StringContent(_body, Encoding.UTF8, "application/x-www-form-urlencoded");
            var op = new UnityWebRequestAsyncOperation(this, Task.Run(async () =>
            {
                try
                {
                    using var response = await Client.SendAsync(message);
                    return await response.Content.ReadAsStringAsync();
                }
                catch (Exception)
                {
                    // On any exception the text is simply empty. Unity reports a failed request
                    // through the request's result and error, which this stub does not have.
                    return "";
                }
            }));
            Pending.Add(op);
            return op;
        }

        private static Uri MapHost(string url)
        {
            var builder = new UriBuilder(url);
            foreach (var entry in (Environment.GetEnvironmentVariable("UNITY_STUB_HOST_MAP") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split('=', 2);
                if (parts.Length < 2 || !string.Equals(parts[0].Trim(), builder.Host, StringComparison.OrdinalIgnoreCase)) continue;
                var target = parts[1].Trim().Split(':');
                builder.Scheme = "http";
                builder.Host = target[0];
                builder.Port = target.Length > 1 ? int.Parse(target[1]) : 80;
                break;
            }
            return builder.Uri;
        }

        /// <summary>
        /// Dispose does nothing here. In Unity it releases the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public class DownloadHandler
    {
        /// <summary>The response body once the request is done; empty when no response came.</summary>
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal readonly Task<string> task;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request, Task<string> task)
        {
            webRequest = request;
            this.task = task;
        }

        public UnityWebRequest webRequest { get; }
    }
}
