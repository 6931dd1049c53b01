// Stand-in for the NHttp library, which NuGet does not serve: a small HTTP server over the
// framework's HttpListener, with only the members that the add-in calls.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace NHttp
{
    public class HttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public IPEndPoint EndPoint { get; set; }

        public event EventHandler<HttpRequestEventArgs> RequestReceived;

        public void Start()
        {
            _listener.Prefixes.Add("http://" + EndPoint + "/");
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            _listener.Stop();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                try
                {
                    RequestReceived?.Invoke(this, new HttpRequestEventArgs(context));
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }
    }

    public class HttpRequestEventArgs : EventArgs
    {
        internal HttpRequestEventArgs(HttpListenerContext context)
        {
            Request = new HttpRequest(context.Request);
            Response = new HttpResponse(context.Response);
        }

        public HttpRequest Request { get; }

        public HttpResponse Response { get; }
    }

    public class HttpRequest
    {
        internal HttpRequest(HttpListenerRequest request)
        {
            Url = request.Url;
        }

        /// <summary>The request's path, without its query.</summary>
        public string Path => Url.AbsolutePath;

        public Uri Url { get; }
    }

    public class HttpResponse
    {
        internal HttpResponse(HttpListenerResponse response)
        {
            OutputStream = response.OutputStream;
        }

        public Stream OutputStream { get; }
    }
}
