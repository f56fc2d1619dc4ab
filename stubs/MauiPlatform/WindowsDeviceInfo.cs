// Stand-in for MAUI's Windows platform layer (Windows App SDK not served here): the device info of
// a Windows desktop.
using System;
using Microsoft.Maui.Devices;

namespace MauiPlatform
{
    public class WindowsDeviceInfo : IDeviceInfo
    {
        public string Model => Environment.MachineName;

        public string Manufacturer => string.Empty;

        public string Name => Environment.MachineName;

        public string VersionString => Version.ToString();

        public Version Version => Environment.OSVersion.Version;

        public DevicePlatform Platform => DevicePlatform.WinUI;

        public DeviceIdiom Idiom => DeviceIdiom.Desktop;

        public DeviceType DeviceType => DeviceType.Physical;
    }
}
