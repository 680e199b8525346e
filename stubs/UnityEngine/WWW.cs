// Unity engine stand-in: WWW, real HTTP through HttpClient (which honours http_proxy/HTTP_PROXY and
// no_proxy). The request starts when the object is made; isDone turns true when the answer is in.
// Unless Host.WaitForRequests is false, each frame first waits (up to Host.RequestWaitSeconds of real
// time) for the requests in flight, so a request takes no frame time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly Task _task;
        private byte[] _bytes = new byte[0];
        private string _error;
        private Texture2D _texture;

        public WWW(string url) : this(url, null, null)
        {
        }

        /// <summary>
        /// POST when postData is given (headers go on the request or its content), else GET.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }
            this._task = this.Send(request);
            PlayerLoop.Requests.Add(this);
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return this._task.IsCompleted; }
        }

        /// <summary>
        /// Null on success; "404 Not Found" on an HTTP error; the exception's message when the
        /// request failed.
        /// </summary>
        public string error
        {
            get { return this.isDone ? this._error : null; }
        }

        public byte[] bytes
        {
            get { return this.isDone ? this._bytes : new byte[0]; }
        }

        public string text
        {
            get { return new UTF8Encoding(false).GetString(this.bytes).TrimStart('\uFEFF'); }
        }

        /// <summary>
        /// The answer as an image (8x8 when it is not PNG or JPEG data).
        /// </summary>
        public Texture2D texture
        {
            get
            {
                if (this._texture == null)
                {
                    this._texture = new Texture2D(2, 2);
                    this._texture.LoadImage(this.bytes);
                }
                return this._texture;
            }
        }

        public override bool keepWaiting
        {
            get { return !this.isDone; }
        }

        public void Dispose()
        {
            PlayerLoop.Requests.Remove(this);
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    this._bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        this._error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception exception)
            {
                this._error = exception.InnerException != null ? exception.Message + " (" + exception.InnerException.Message + ")" : exception.Message;
            }
        }

        internal static void WaitForRequests()
        {
            Task[] pending = PlayerLoop.Requests.Where(request => !request.isDone).Select(request => request._task).ToArray();
            if (Host.WaitForRequests && pending.Length > 0)
            {
                Task.WaitAll(pending, TimeSpan.FromSeconds(Host.RequestWaitSeconds));
            }
            PlayerLoop.Requests.RemoveAll(request => request.isDone);
        }
    }
}
