// Stand-in for the Unity engine (not rebuilt): UnityWebRequest over a real HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_data;
        public string text { get { return m_data == null ? null : Encoding.UTF8.GetString(m_data); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone { get { return webRequest.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequest> s_inFlight = new List<UnityWebRequest>();

        readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
        byte[] m_body;
        Task m_task;
        CancellationTokenSource m_cts;
        volatile bool m_finished;
        string m_error;
        long m_code;

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>
        /// Every request here starts with a download handler, even one made by the constructor; in
        /// Unity that constructor attaches no handlers, and only helpers such as Get and Put add
        /// one.
        /// </summary>
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }
        public static UnityWebRequest Put(string uri, string bodyData) { return new UnityWebRequest(uri, "PUT") { m_body = Encoding.UTF8.GetBytes(bodyData ?? "") }; }

        public void SetRequestHeader(string name, string value) { m_headers[name] = value; }

        public bool isDone { get { return m_finished; } }
        public bool isError { get { return m_finished && m_error != null && m_code == 0; } }
        public long responseCode { get { return m_finished ? m_code : 0; } }
        public string error { get { return m_finished ? m_error : null; } }

        public AsyncOperation Send() { return SendWebRequest(); }
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second send in this stub starts nothing and just returns another operation, unlike
            // Unity, which throws InvalidOperationException when a request that was already sent
            // is sent again.
            if (m_task == null)
            {
                m_cts = new CancellationTokenSource();
                m_task = Run(m_cts.Token);
                lock (s_inFlight) s_inFlight.Add(this);
            }
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        async Task Run(CancellationToken ct)
        {
            try
            {
                using (var msg = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (m_body != null) msg.Content = new ByteArrayContent(m_body);
                    foreach (var h in m_headers)
                        if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                        {
                            msg.Content.Headers.Remove(h.Key);
                            msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    using (var resp = await s_client.SendAsync(msg, ct).ConfigureAwait(false))
                    {
                        downloadHandler.m_data = await resp.Content.ReadAsByteArrayAsync(ct).ConfigureAwait(false);
                        m_code = (long)resp.StatusCode;
                        if (m_code >= 400) m_error = "HTTP/1.1 " + m_code + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException) { m_code = 0; m_error = "Request aborted"; }
            catch (Exception e) { m_code = 0; m_error = (e.InnerException ?? e).Message; }
            m_finished = true;
        }

        public void Abort()
        {
            if (m_task == null || m_finished) return;
            m_cts.Cancel();
        }

        public void Dispose()
        {
            Abort();
            lock (s_inFlight) s_inFlight.Remove(this);
        }

        // Host.Frame(): while requests are in flight, wait up to one frame of real time for one to finish.
        internal static void WaitForInFlight(float seconds)
        {
            Task[] tasks;
            lock (s_inFlight)
            {
                s_inFlight.RemoveAll(r => r.m_finished);
                tasks = s_inFlight.ConvertAll(r => r.m_task).ToArray();
            }
            if (tasks.Length > 0) Task.WaitAny(tasks, TimeSpan.FromSeconds(seconds));
        }

        internal static void AbortAll()
        {
            UnityWebRequest[] all;
            lock (s_inFlight) { all = s_inFlight.ToArray(); s_inFlight.Clear(); }
            foreach (var r in all) r.Abort();
        }
    }
}
