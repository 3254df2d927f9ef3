// Stands in for the device library (Ralnomex.Devices): a plain stand-in that tells the platform.
using System;

namespace Ralnomex.Devices
{
    public class Device
    {
        public enum PlatformEnum
        {
            Desktop,
            Mobile
        }

        public PlatformEnum Platform => OperatingSystem.IsAndroid() || OperatingSystem.IsIOS() ? PlatformEnum.Mobile : PlatformEnum.Desktop;
    }
}
