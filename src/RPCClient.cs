using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BraroNia.RPC
{
    /// <summary>
    /// Posts JSON to the service and reads its JSON answer.
    /// </summary>
    public class RPCClient
    {
        private readonly string _baseUrl;

        private RPCClient(string baseUrl)
        {
            _baseUrl = baseUrl;
        }

        /// <summary>
        /// The client every call is sent with, so that its default headers go with each call.
        /// </summary>
        public HttpClient HttpClient { get; } = new HttpClient();

        /// <summary>
        /// Posts args as JSON to path on the server and returns the body parsed as T. The request
        /// is cancelled once ttl has passed, which ends in TaskCanceledException; a status other
        /// than success throws RPCHttpRequestException with the body.
        /// </summary>
        public async Task<T> CallRpc<T, TArgs>(string path, TArgs args, TimeSpan ttl)
        {
            using var cancellation = new CancellationTokenSource(ttl);
            using var content = new StringContent(JsonConvert.SerializeObject(args), Encoding.UTF8, "application/json");
            using var response = await HttpClient.PostAsync($"{_baseUrl}/{path}", content, cancellation.Token);
            var body = await response.Content.ReadAsStringAsync(cancellation.Token);

            if (!response.IsSuccessStatusCode)
            {
                throw new RPCHttpRequestException(response.StatusCode, body);
            }

            return JsonConvert.DeserializeObject<T>(body);
        }

        public class Builder
        {
            private string _server;
            private bool _https;

            public Builder WithServerOverride(string server)
            {
                _server = server;
                return this;
            }

            public Builder WithHttpsTransport()
            {
                _https = true;
                return this;
            }

            public RPCClient Build()
            {
                return new RPCClient($"{(_https ? "https" : "http")}://{_server}");
            }
        }
    }

    /// <summary>
    /// A call that the server answered with a failing status; Data is the body it sent.
    /// </summary>
    public class RPCHttpRequestException : Exception
    {
        public RPCHttpRequestException(HttpStatusCode statusCode, string data)
            : base($"RPC call failed with status {(int)statusCode}")
        {
            StatusCode = statusCode;
            Data = data;
        }

        public HttpStatusCode StatusCode { get; }
        public new string Data { get; }
    }
}
