// Plain stand-in for Unity's UnityWebRequest: real HTTP on one shared HttpClient, never blocking a frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task m_Task;
        public override bool isDone => m_Task.IsCompleted;
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        readonly string m_Url, m_Method;
        byte[] m_Body;
        UnityWebRequestAsyncOperation m_Op;

        UnityWebRequest(string url, string method)
        {
            m_Url = url;
            m_Method = method;
        }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");

        // The body goes as it is, typed by a Content-Type header if one is set.
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, "POST") { m_Body = Encoding.UTF8.GetBytes(postData ?? "") };
            r.m_Headers["Content-Type"] = "application/x-www-form-urlencoded";
            return r;
        }

        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the first operation and sends nothing, whereas Unity throws an
            // InvalidOperationException when a request is sent twice.
            return m_Op ?? (m_Op = new UnityWebRequestAsyncOperation { m_Task = Task.Run(Send) });
        }

        async Task Send()
        {
            try
            {
                using var req = new HttpRequestMessage(new HttpMethod(m_Method), m_Url);
                if (m_Body != null) req.Content = new ByteArrayContent(m_Body);
                foreach (var h in m_Headers)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (req.Content != null) req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                    }
                    else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var resp = await s_Client.SendAsync(req).ConfigureAwait(false);
                downloadHandler.data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if ((int)resp.StatusCode >= 400)
                {
                    isHttpError = true;
                    error = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }

        /// <summary>
        /// Releases nothing in this stub, unlike Unity, whose Dispose frees the request's native
        /// resources and handlers.
        /// </summary>
        public void Dispose() { }
    }
}
