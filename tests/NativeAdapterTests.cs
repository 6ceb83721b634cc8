/*
 * Checks that NativeAdapter's DeviceId and static GetUniqueId both equal
 * MD5.GetBase64HashFromString(deviceUniqueIdentifier, 2, 2).
 */
using UnityEngine;
using Xunit;

namespace BraroNia.Services.Core.Tests
{
    public class NativeAdapterTests
    {
        [Fact]
        public void DeviceIdIsTheTwiceHashedDeviceIdentifier()
        {
            var expected = MD5.GetBase64HashFromString(SystemInfo.deviceUniqueIdentifier, 2, 2);
            Assert.Equal(expected, new NativeAdapter().DeviceId);
            Assert.Equal(expected, NativeAdapter.GetUniqueId());
        }
    }
}
