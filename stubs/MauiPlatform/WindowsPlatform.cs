// Stand-in for MAUI's Windows platform layer (Windows App SDK not served here): installs the file
// system, device info and preferences above through MAUI's own hooks (FileSystem.SetCurrent,
// DeviceInfo.SetCurrent, Preferences.SetDefault), so the program's Preferences / DeviceInfo /
// FileSystem calls work on plain net10.0.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace MauiPlatform
{
    public static class WindowsPlatform
    {
        private static readonly object _Lock = new object();
        private static bool _Installed;

        /// <summary>
        /// Installs once per process; later calls do nothing. Without a folder the app data lives in
        /// the user's local app data, under the program's name.
        /// </summary>
        public static void Install(string appDataDirectory = null)
        {
            lock (_Lock)
            {
                if (_Installed)
                    return;

                string appName = (Assembly.GetEntryAssembly() ?? typeof(WindowsPlatform).Assembly).GetName().Name;
                if (string.IsNullOrEmpty(appDataDirectory))
                    appDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName);

                var fileSystem = new AppFileSystem(appDataDirectory, Path.Combine(Path.GetTempPath(), appName, "Cache"));
                SetHook(typeof(FileSystem), "SetCurrent", fileSystem);
                SetHook(typeof(DeviceInfo), "SetCurrent", new WindowsDeviceInfo());
                SetHook(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(appDataDirectory, "Preferences")));

                _Installed = true;
            }
        }

        private static void SetHook(Type type, string method, object implementation)
        {
            var hook = type.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (hook == null)
                throw new MissingMethodException(type.FullName, method);
            hook.Invoke(null, new[] { implementation });
        }
    }
}
