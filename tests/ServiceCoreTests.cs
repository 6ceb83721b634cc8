using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using CoreKit.Agent;
using CoreKit.Config;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace BraroNia.Services.Core.Tests
{
    /// <summary>
    /// Joining the service collection shares one Service and runs these tests one at a time,
    /// because they also change AgentHub.Instance and Application.internetReachability.
    /// </summary>
    [Collection("service")]
    public class ServiceCoreTests
    {
        private readonly Service _service;

        /// <summary>
        /// xUnit builds a new instance for each test, so this reset clears whatever Status, Answer
        /// or Delay an earlier test left on the shared Service.
        /// </summary>
        public ServiceCoreTests(Service service)
        {
            _service = service;
            _service.Status = 200;
            _service.Answer = "{\"answer\": 42}";
            _service.Delay = TimeSpan.Zero;
        }

        /// <summary>
        /// Sends args {a = 1}, which reach the server as the body {"a":1} on /functions/echo.
        /// </summary>
        private static Task<HttpResult<JObject, SdkErrorCode>> Call(BraroNiaServiceCore core)
        {
            return core.Client.CallFunction<JObject, SdkErrorCode>("echo", new { a = 1 });
        }

        [Fact]
        public async Task CallsAFunctionWithTheContextHeaders()
        {
            var config = ConfigManager.From("game-config");
            var core = new BraroNiaServiceCore("http://127.0.0.1", "en", config);

            var result = await Call(core);

            Assert.True(result.Ok);
            Assert.Equal(42, (int)result.Data["answer"]);
            Assert.Equal("/functions/echo", _service.Path);
            Assert.Equal("{\"a\":1}", _service.Body);
            // This core never ran EnsureInitialized, and it is expected to send blend, the id that
            // the unknown-channel case below also ends with.
            Assert.Equal("blend", _service.Headers["x-distro-id"]);
            Assert.Equal(NativeAdapter.GetUniqueId(), _service.Headers["x-unique-id"]);
            Assert.Equal(core.Context.Locale, _service.Headers["x-locale"]);
            Assert.Equal("1.2.3", _service.Headers["x-game-version"]);
            Assert.Equal("en", _service.Headers["x-game-lang"]);
            Assert.Null(_service.Headers["Authorization"]);

            core.Context.Token = "t";
            await Call(core);
            Assert.Equal("Bearer t", _service.Headers["Authorization"]);

            // An empty token is expected to send no Authorization header, just as no token did.
            core.Context.Token = "";
            await Call(core);
            Assert.Null(_service.Headers["Authorization"]);
        }

        /// <summary>
        /// A known channel id should switch to its sub-distro's id, while an unknown one keeps
        /// blend; the choice must show in the config itself, the context and the header.
        /// </summary>
        [Theory]
        [InlineData("channel-b", "sub-b")]
        [InlineData("unknown", "blend")]
        public async Task EnsureInitializedWaitsForTheHubThenPicksTheSubDistro(string channelId, string distroId)
        {
            var config = ConfigManager.From("game-config");
            var core = new BraroNiaServiceCore("http://127.0.0.1", "en", config);
            AgentHub.Instance.Inited = false;
            AgentHub.Instance.ChannelId = channelId;
            _ = Task.Delay(1000).ContinueWith(_ => AgentHub.Instance.Inited = true);

            var stopwatch = Stopwatch.StartNew();
            await core.EnsureInitialized();

            // The hub becomes ready a second after start, so a 900 ms floor proves
            // EnsureInitialized waited for it, and the bound above limits the wait.
            Assert.InRange(stopwatch.ElapsedMilliseconds, 900, 5000);
            Assert.Equal(distroId, config.Distro.Id);
            Assert.Equal(distroId, core.Context.DistroId);
            await Call(core);
            Assert.Equal(distroId, _service.Headers["x-distro-id"]);
        }

        /// <summary>
        /// Each case writes its own file, which Resources.Load reads as Resources/{name}.json
        /// beside the test binary; Password gives PasswordAuthGrantType, while Other or no type
        /// gives NativeAuthGrantType.
        /// </summary>
        [Theory]
        [InlineData("password", "{\"type\": \"Password\"}", typeof(PasswordAuthGrantType))]
        [InlineData("other", "{\"type\": \"Other\"}", typeof(NativeAuthGrantType))]
        [InlineData("untyped", "{}", typeof(NativeAuthGrantType))]
        public void ConfigManagerPicksTheGrantTypeByItsType(string name, string grantType, Type expected)
        {
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Resources", name + ".json"),
                "{\"distro\": {\"id\": \"d\"}, \"grantType\": " + grantType + "}");

            Assert.IsType(expected, ConfigManager.From(name).GrantType);
            Assert.Null(ConfigManager.From("no-such-config"));
        }

        /// <summary>
        /// For 503 the status alone is expected to decide the code, whatever the body names; 400
        /// uses the body's errorCode, and an empty 500 body falls back to UnknownError.
        /// </summary>
        [Theory]
        [InlineData(503, "{\"ok\": false, \"errorCode\": \"NetworkIssue\"}", SdkErrorCode.ServiceUnavailable)]
        [InlineData(400, "{\"ok\": false, \"errorCode\": \"NetworkTimeout\", \"message\": \"m\"}", SdkErrorCode.NetworkTimeout)]
        [InlineData(500, "", SdkErrorCode.UnknownError)]
        public async Task FailingStatusesMapToErrorCodes(int status, string answer, SdkErrorCode expected)
        {
            _service.Status = status;
            _service.Answer = answer;

            var result = await Call(new BraroNiaServiceCore("http://127.0.0.1", "en", ConfigManager.From("game-config")));

            Assert.False(result.Ok);
            Assert.Equal(expected, result.ErrorCode);
        }

        [Fact]
        public async Task TransportFailuresMapToErrorCodes()
        {
            var config = ConfigManager.From("game-config");
            var client = new BraroNiaServiceCore("http://127.0.0.1", "en", config).Client;

            _service.Delay = TimeSpan.FromSeconds(1);
            // A 200 ms limit against a one-second delay must end as NetworkTimeout; the Service's
            // late write then fails inside its own catch.
            var slow = await client.Post<JObject, SdkErrorCode>("/functions/echo", null, TimeSpan.FromMilliseconds(200));
            Assert.Equal((false, SdkErrorCode.NetworkTimeout), (slow.Ok, slow.ErrorCode));

            var requests = _service.Requests;
            // Offline reachability must fail the call as NetworkIssue with no request sent, which
            // the unchanged count proves; the finally restores reachability for later tests.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                var offline = await client.CallFunction<JObject, SdkErrorCode>("echo", null);
                Assert.Equal((false, SdkErrorCode.NetworkIssue), (offline.Ok, offline.ErrorCode));
                Assert.Equal(requests, _service.Requests);
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }

            // Nothing listens on 443.
            var refused = await new BraroNiaServiceCore("https://127.0.0.1", "en", config).Client
                .CallFunction<JObject, SdkErrorCode>("echo", null);
            // A refused connection is expected as UnknownError, not as a network code.
            Assert.Equal((false, SdkErrorCode.UnknownError), (refused.Ok, refused.ErrorCode));
        }
    }
}
