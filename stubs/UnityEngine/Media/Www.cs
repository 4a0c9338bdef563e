// Stands in for UnityEngine's WWW (real HTTP GET and local file reads) and WWWForm (url-encoded form fields).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public WWWForm() { }

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        /// <summary>The fields in the order added, as application/x-www-form-urlencoded UTF-8.</summary>
        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        public Dictionary<string, string> headers =>
            new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient http = new HttpClient();

        private readonly Task<Result> request;

        private sealed class Result
        {
            public byte[] bytes = new byte[0];
            public string error;
        }

        public string url { get; }

        /// <summary>http(s) URLs are fetched with a GET; file:// URLs and plain paths are read from disk.</summary>
        public WWW(string url)
        {
            this.url = url;
            if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                                url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
            {
                request = Get(url);
                Engine.TrackIO(request);
            }
            else
                request = Task.FromResult(ReadFile(url));
        }

        private static async Task<Result> Get(string url)
        {
            Result r = new Result();
            try
            {
                using (HttpResponseMessage resp = await http.GetAsync(url).ConfigureAwait(false))
                {
                    r.bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode) r.error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                r.bytes = new byte[0];
                r.error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
            return r;
        }

        private static Result ReadFile(string url)
        {
            Result r = new Result();
            string path = url ?? "";
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                Uri uri;
                path = Uri.TryCreate(path, UriKind.Absolute, out uri) ? uri.LocalPath : path.Substring(7);
            }
            try
            {
                r.bytes = File.ReadAllBytes(path);
            }
            catch (Exception)
            {
                r.error = "Couldn't open file " + path;
            }
            return r;
        }

        public override bool keepWaiting => !request.IsCompleted;

        public bool isDone => request.IsCompleted;

        /// <summary>Null on success. Reading a result before isDone waits for it.</summary>
        public string error => request.Result.error;

        public byte[] bytes => request.Result.bytes;

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        /// <summary>A new texture of the image's size (pixels not decoded); 8x8 when the data is no PNG/JPEG.</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(8, 8, TextureFormat.RGBA32, false);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        /// <summary>
        /// Empty in this stub: an HTTP request still in progress is not cancelled and runs to its
        /// end, whereas Unity's Dispose aborts the download.
        /// </summary>
        public void Dispose() { }
    }
}
