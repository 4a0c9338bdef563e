// Stand-in for UnityEngine.Networking: UnityWebRequest (real HTTP for http(s), disk reads for file://) and its download handlers.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly string m_Url;
        readonly string m_Method;
        readonly byte[] m_Body;
        UnityWebRequestAsyncOperation m_Operation;

        internal UnityWebRequest(string url, string method, DownloadHandler downloadHandler, byte[] body)
        {
            m_Url = url;
            m_Method = method;
            m_Body = body;
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), formData.data);
        }

        /// <summary>Seconds; 0 means no timeout.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public bool isDone { get { return m_Operation != null; } }

        /// <summary>
        /// The request runs to its end here, so it takes no frames of game time and a console script gives the same
        /// result on every run; the coroutine that yields the operation goes on in the next frame.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the first operation again, whereas Unity throws an
            // InvalidOperationException when a request that was already sent is sent again.
            if (m_Operation != null) return m_Operation;
            byte[] data = new byte[0];
            if (m_Url != null && m_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = m_Url.Substring("file://".Length);
                if (File.Exists(path)) { data = File.ReadAllBytes(path); responseCode = 200; }
                else Fail("Cannot connect to destination host");
            }
            else
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod(m_Method), m_Url))
                    using (var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource())
                    {
                        if (m_Body != null)
                        {
                            request.Content = new ByteArrayContent(m_Body);
                            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                        }
                        using (HttpResponseMessage response = http.Send(request, cts.Token))
                        {
                            responseCode = (int)response.StatusCode;
                            using (var stream = new MemoryStream())
                            {
                                response.Content.ReadAsStream(cts.Token).CopyTo(stream);
                                data = stream.ToArray();
                            }
                            if (isHttpError) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (OperationCanceledException) { Fail("Request timeout"); }
                catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.NameResolutionError) { Fail("Cannot resolve destination host"); }
                catch (Exception) { Fail("Cannot connect to destination host"); }
            }
            if (downloadHandler != null && !isNetworkError) downloadHandler.Receive(m_Url, data);
            m_Operation = new UnityWebRequestAsyncOperation(this);
            return m_Operation;
        }

        void Fail(string message)
        {
            isNetworkError = true;
            error = message;
            responseCode = 0;
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
            SetDone();
        }

        public UnityWebRequest webRequest { get; private set; }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; private set; } = new byte[0];

        public string text { get { return Encoding.UTF8.GetString(data); } }

        internal virtual void Receive(string url, byte[] bytes) { data = bytes; }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        AudioClip m_AudioClip;

        public DownloadHandlerAudioClip(string url, AudioType audioType) { }

        /// <summary>The sound is not decoded: the clip has the file's name and length 0.</summary>
        public AudioClip audioClip { get { return m_AudioClip; } }

        internal override void Receive(string url, byte[] bytes)
        {
            base.Receive(url, bytes);
            m_AudioClip = new AudioClip { name = Path.GetFileNameWithoutExtension(url) };
        }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            var handler = www.downloadHandler as DownloadHandlerAudioClip;
            return handler == null ? null : handler.audioClip;
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerAudioClip(uri, audioType), null);
        }
    }
}
