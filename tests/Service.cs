using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace BraroNia.Services.Core.Tests
{
    /// <summary>
    /// The back-end service for the tests: an HttpListener on 127.0.0.1 port 80 that records the
    /// last request and answers it with Status and Answer after Delay.
    /// </summary>
    public class Service : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private int _requests;

        public Service()
        {
            _listener.Prefixes.Add("http://127.0.0.1:80/");
            _listener.Start();
            Task.Run(Serve);
        }

        public int Status { get; set; }
        public string Answer { get; set; }
        public TimeSpan Delay { get; set; }
        public int Requests => _requests;
        public string Path { get; private set; }
        public string Body { get; private set; }
        public NameValueCollection Headers { get; private set; }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                try
                {
                    _ = Respond(await _listener.GetContextAsync());
                }
                catch (HttpListenerException)
                {
                    return;
                }
            }
        }

        private async Task Respond(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                Body = await reader.ReadToEndAsync();
            }

            Path = context.Request.Url.AbsolutePath;
            Headers = context.Request.Headers;
            Interlocked.Increment(ref _requests);
            await Task.Delay(Delay);
            try
            {
                context.Response.StatusCode = Status;
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(Answer));
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client gave up waiting.
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    /// <summary>
    /// Tests that share the service, AgentHub.Instance or Application.internetReachability run
    /// here, one at a time.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<Service>
    {
    }
}
