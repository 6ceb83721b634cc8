// Stand-in for CoreKit: the bridge to the phone's native agent SDK (a device, not rebuilt) and the
// game config model that Newtonsoft.Json fills from the game config JSON.
using System.Collections.Generic;

namespace CoreKit.Agent
{
    /// <summary>
    /// Whoever plays the device (the example, a test) sets Inited and ChannelId.
    /// </summary>
    public class AgentHub
    {
        public static AgentHub Instance { get; } = new AgentHub();

        public bool Inited { get; set; }
        public string ChannelId { get; set; }

        public string callGetChannelId()
        {
            return ChannelId;
        }
    }
}

namespace CoreKit.Config
{
    public class GameConfig
    {
        public DistroConfig Distro { get; set; }
        public string Version { get; set; }
        public IGrantType GrantType { get; set; }
    }

    public class DistroConfig
    {
        public string Id { get; set; }

        /// <summary>
        /// Keyed by the native channel id.
        /// </summary>
        public Dictionary<string, SubDistroInfo> SubDistroInfos { get; set; } = new();

        public bool IsBlendDistro()
        {
            return SubDistroInfos.Count > 0;
        }
    }

    public class SubDistroInfo
    {
        public string Id { get; set; }
    }

    public interface IGrantType
    {
    }

    public class PasswordAuthGrantType : IGrantType
    {
    }

    public class NativeAuthGrantType : IGrantType
    {
    }
}
