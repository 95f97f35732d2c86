// Stand-in for the Unity engine's UnityEngine.Networking: UnityWebRequest and DownloadHandler doing real HTTP through HttpClient.
// Requests for a leaderboard path (/lb/...) on another host are sent to the local LeaderboardService instead;
// requests to the loopback address complete before SendWebRequest returns.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// DownloadHandler only carries the bytes and UTF-8 text that UnityWebRequest writes into it,
    /// and its Dispose does nothing.
    /// </summary>
    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public string text { get; internal set; } = "";
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET";
        static readonly HttpClient http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET);
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        /// <summary>
        /// The request runs on a thread-pool task rather than Unity's main loop, so result, error
        /// and downloadHandler are set from that thread.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            string target = LeaderboardService.Route(url);
            var task = Task.Run(async () =>
            {
                try
                {
                    using var cts = new CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : Timeout.InfiniteTimeSpan);
                    using var msg = new HttpRequestMessage(new HttpMethod(method), target);
                    using var resp = await http.SendAsync(msg, cts.Token);
                    responseCode = (long)resp.StatusCode;
                    downloadHandler.data = await resp.Content.ReadAsByteArrayAsync();
                    downloadHandler.text = System.Text.Encoding.UTF8.GetString(downloadHandler.data);
                    if (!resp.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                    result = resp.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                }
                catch (Exception e)
                {
                    error = e is OperationCanceledException ? "Request timeout" : e.Message;
                    result = Result.ConnectionError;
                }
                op.Finish();
            });
            // Requests to this machine are answered before the call returns, so runs do not depend on thread timing.
            if (Uri.TryCreate(target, UriKind.Absolute, out var u) && u.IsLoopback) task.Wait(TimeSpan.FromSeconds(timeout > 0 ? timeout : 10));
            return op;
        }

        public void Dispose() { }
    }
}
