/*
 * Wraps an RPC client configured from an endpoint URL and turns each outcome of a call into an
 * HttpResult, so callers branch on Ok and ErrorCode instead of catching exceptions. Post checks
 * reachability and calls the RPC with a time limit. It maps offline, 503, cancellation, server
 * error bodies and other exceptions to SDK error codes. CallFunction and the two-argument Post
 * only fill in the path and a 15-second default.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using BraroNia.RPC;
using UnityEngine;

namespace BraroNia.Services.Core
{
    public struct HttpError<T> where T : Enum
    {
        public T errorCode { get; set; }
        public string message { get; set; }
        public bool ok { get; set; }
    }

    public struct HttpResult<T, E>
        where T : new() where E : Enum
    {
        public bool Ok { get; set; }
        public E ErrorCode { get; set; }
        public T Data { get; set; }
    }

    public class BraroNiaSdkHttpClient
    {
        public BraroNiaSdkHttpClient(string endpoint, SdkContext ctx)
        {
            // Only the host of the endpoint reaches the builder, and HTTPS transport is chosen
            // when the scheme is "https". The SDK context then adds its headers to the built
            // client's HttpClient and keeps that client, so later context changes update those
            // headers.
            var endpointUri = new Uri(endpoint);
            var secure = endpointUri.Scheme == "https";

            var builder = new RPCClient.Builder()
                .WithServerOverride(endpointUri.Host);

            if (secure) builder.WithHttpsTransport();

            Client = builder.Build();
            ctx.PrepareHttpClient(Client.HttpClient);
        }

        public RPCClient Client { get; set; }

        public HttpError<T>? HandleWebException<T>(RPCHttpRequestException e) where T : Enum
        {
            try
            {
                // The server error body in e.Data is read as JSON with errorCode, message and ok.
                // If it cannot be parsed, a fallback carrying UnknownError is returned instead.
                return Newtonsoft.Json.JsonConvert.DeserializeObject<HttpError<T>>(e.Data);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return new HttpError<T> { ok = false, message = "unexpected error", errorCode = (T)(object)SdkErrorCode.UnknownError };
            }
        }

        public async Task<HttpResult<T, E>> Post<T, E>(string path, object args, TimeSpan ttl)
            where T : new()
            where E : Enum
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return new HttpResult<T, E>
                {
                    Ok = false,
                    ErrorCode = (E)(object)SdkErrorCode.NetworkIssue,
                };
            try
            {
                // The first character of the path is dropped, so "/functions/login" is sent as
                // "functions/login". Paths therefore need a leading character to lose, as the
                // slash built by CallFunction provides.
                var resp = await Client.CallRpc<T, object>(path.Substring(1), args, ttl);

                return new HttpResult<T, E>
                {
                    Ok = true,
                    Data = resp,
                };
            }
            catch (RPCHttpRequestException httpException)
            {
                // A 503 returns before the body is parsed. Other HTTP failures take their error
                // code from the server's JSON error body.
                if (httpException != null && httpException.StatusCode == HttpStatusCode.ServiceUnavailable)
                    return new HttpResult<T, E>
                    {
                        Ok = false,
                        ErrorCode = (E)(object)SdkErrorCode.ServiceUnavailable,
                    };

                var errOption = HandleWebException<E>(httpException);

                if (!errOption.HasValue)
                    return new HttpResult<T, E> { Ok = false };

                var errRes = errOption.Value;
                return new HttpResult<T, E>
                {
                    Ok = false,
                    ErrorCode = errRes.errorCode,
                };
            }
            catch (TaskCanceledException)
            {
                // Cancellation of the call task is reported as NetworkTimeout.
                return new HttpResult<T, E>
                {
                    Ok = false,
                    ErrorCode = (E)(object)SdkErrorCode.NetworkTimeout,
                };
            }
            catch (Exception e)
            {
                Debug.LogError("SdkClient.Post(): " + e);
                return new HttpResult<T, E>
                {
                    Ok = false,
                    ErrorCode = (E)(object)SdkErrorCode.UnknownError,
                };
            }
        }

        public Task<HttpResult<T, E>> Post<T, E>(string path, object args)
            where T : new()
            where E : Enum
            => Post<T, E>(path, args, TimeSpan.FromSeconds(15));

        public Task<HttpResult<T, E>> CallFunction<T, E>(string name, object args)
            where T : new()
            where E : Enum
            => Post<T, E>($"/functions/{name}", args);

        /// <summary>
        /// Within this class the name HttpError resolves to this nested struct, so
        /// HandleWebException returns it rather than the namespace-level one. Both have the same
        /// three properties.
        /// </summary>
        public struct HttpError<T> where T : Enum
        {
            public T errorCode { get; set; }
            public string message { get; set; }
            public bool ok { get; set; }
        }
    }
}
