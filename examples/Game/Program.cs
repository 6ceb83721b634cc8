using System;
using System.Threading.Tasks;
using CoreKit.Agent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BraroNia.Services.Core.Examples
{
    /// <summary>
    /// Plays a game's part: starts the SDK against the back end at the endpoint given as the first
    /// argument and calls two functions, one of which the back end doesn't have.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var endpoint = args.Length > 0 ? args[0] : "http://127.0.0.1";

            // The native agent: on channel-b, and ready about a second after start.
            AgentHub.Instance.ChannelId = "channel-b";
            _ = Task.Delay(1000).ContinueWith(_ => AgentHub.Instance.Inited = true);

            var config = ConfigManager.From("game-config");
            var core = new BraroNiaServiceCore(endpoint, "en", config);
            await core.EnsureInitialized();
            Console.WriteLine("distro id: " + core.Context.DistroId);

            core.Context.Token = "player-token";
            foreach (var name in new[] { "echo", "missing" })
            {
                var result = await core.Client.CallFunction<JObject, SdkErrorCode>(name, new { level = 3 });
                Console.WriteLine($"{name}: Ok={result.Ok} ErrorCode={result.ErrorCode} Data={result.Data?.ToString(Formatting.None)}");
            }

            Console.WriteLine("missing config gives null: " + (ConfigManager.From("no-such-config") == null));
        }
    }
}
