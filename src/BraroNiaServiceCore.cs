/*
 * Builds the SDK request context from the game config, then the agent adaptor, then the RPC HTTP
 * client, which copies the context into its headers when it is built. EnsureInitialized waits for
 * the agent hub. For a blend distro, it then swaps the distro id for the one mapped to the agent's
 * channel.
 */
using System.Threading.Tasks;
using BraroNia.RPC;
using BraroNia.Services;
using CoreKit.Agent;
using CoreKit.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UniRx;
using UnityEngine;

namespace BraroNia.Services.Core
{
    public class BraroNiaServiceCore
    {
        public SdkContext Context { get; set; }
        public BraroNiaSdkHttpClient Client { get; set; }

        public AgentAdaptor AgentAdaptor { get; set; }
        private string Endpoint { get; set; }
        private GameConfig GameConfig { get; set; }

        public BraroNiaServiceCore(string endpoint, string language, GameConfig config)
        {
            Endpoint = endpoint;

            Context = SdkContext.From(config.Distro.Id, language, config.Version);

            AgentAdaptor = new AgentAdaptor();
            GameConfig = config;

            BootstrapHttpClient();
        }

        public async Task EnsureInitialized()
        {
            await AgentAdaptor.EnsureInitialized();

            // Both GameConfig and Context are updated. The Context setter also rewrites the
            // x-distro-id header on the client that is already prepared, so later requests carry
            // the sub-distro id. An unmapped channel id leaves the original distro id in place.
            if (GameConfig.Distro.IsBlendDistro())
            {
                var channelId = AgentAdaptor.AgentHub.callGetChannelId();
                if (GameConfig.Distro.SubDistroInfos.TryGetValue(channelId, out var subDistroInfo))
                {
                    GameConfig.Distro.Id = subDistroInfo.Id;
                    Context.DistroId = subDistroInfo.Id;
                }
            }
        }

        /// <summary>
        /// Replaces the client with one built from the current Context. Later context setters then
        /// write header changes only to this newest client.
        /// </summary>
        public BraroNiaServiceCore BootstrapHttpClient()
        {
            Client = new(Endpoint, Context);
            return this;
        }
    }
}
