/*
 * Supplies the device identifier that SdkContext uses as its unique id. GetUUID returns the fixed
 * default value, so both DeviceId and GetUniqueId always fall through to a hash of Unity's
 * deviceUniqueIdentifier.
 */
using UnityEngine;

namespace BraroNia.Services.Core
{
    public class NativeAdapter
    {
        private const string DEFAULTUUID = "default_device_id";
        static string _deviceId;

        public string DeviceId
        {
            get
            {
                string deviceId = GetUUID();
                if (deviceId == DEFAULTUUID)
                {
                    deviceId = GetDeviceUniqueIdentifier();
                }

                return deviceId;
            }
        }

        public static string GetUniqueId()
        {
            string deviceId = GetUUID();
            if (deviceId == DEFAULTUUID)
            {
                deviceId = GetDeviceUniqueIdentifier();
            }

            return deviceId;
        }

        public bool IsNetworkReachability => Application.internetReachability != NetworkReachability.NotReachable;

        static string GetDeviceUniqueIdentifier()
        {
            // The hash is computed once and cached in a static field shared by all instances. It
            // is two MD5 rounds over the UTF-8 identifier, Base64 encoded with the last two
            // characters trimmed, giving 22 characters.
            if (string.IsNullOrEmpty(_deviceId))
            {
                _deviceId = BraroNia.Services.Core.MD5.GetBase64HashFromString(SystemInfo.deviceUniqueIdentifier, 2, 2);
            }

            return _deviceId;
        }

        static string GetUUID()
        {
            return DEFAULTUUID;
        }

        public static string GetAndroidID()
        {
            return DEFAULTUUID;
        }

        public static string GetIOS_UUID()
        {
            return DEFAULTUUID;
        }
    }
}
