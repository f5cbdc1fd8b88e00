// Part of the plain Unity stand-in: WWW, by HttpClient. The request starts at construction and runs
// in the background; the main thread polls isDone (a coroutine yields the WWW until then).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        // Cookies are not kept by the client: callers send their own Cookie header, as on mobile.
        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseCookies = false });

        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Dictionary<string, string> m_Headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        /// <summary>A POST when postData is given, else a GET.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Task.Run(() => Fetch(url, postData, headers));
        }

        async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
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
                        else
                            request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using (var response = await s_Client.SendAsync(request, m_Cancel.Token))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync();
                    var received = new Dictionary<string, string>();
                    foreach (var h in response.Headers)
                        received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers)
                        received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    m_Headers = received;
                    if (!response.IsSuccessStatusCode)
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException) when (m_Cancel.IsCancellationRequested)
            {
                m_Error = "Request aborted";
            }
            catch (Exception e)
            {
                m_Error = e.InnerException?.Message ?? e.Message;
            }
            m_Done = true;
        }

        public bool isDone { get { return m_Done; } }
        public override bool keepWaiting { get { return !m_Done; } }

        /// <summary>Null on success; set for a failure or a reply that is not 2xx.</summary>
        public string error { get { return m_Done ? m_Error : null; } }

        public byte[] bytes { get { return Wait() ? m_Bytes : new byte[0]; } }
        public string text { get { return Wait() ? Encoding.UTF8.GetString(m_Bytes) : ""; } }

        /// <summary>Header names upper-case, as Unity reports them (e.g. SET-COOKIE).</summary>
        public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(); } }

        bool Wait()
        {
            if (!m_Done)
                Debug.LogError("You are trying to load data from a www stream which has not completed the download yet.\nYou need to yield the download or wait until isDone returns true.");
            return m_Done;
        }

        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

        /// <summary>Aborts the request if it is still running.</summary>
        public void Dispose()
        {
            if (!m_Done)
                m_Cancel.Cancel();
        }
    }
}
