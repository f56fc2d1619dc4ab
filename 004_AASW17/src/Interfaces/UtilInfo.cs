/*
 * Describes the Windows runtime: no navigation bar, a fixed platform value, and a version string
 * built from the executing assembly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection;
using MITEVEX.Lang.Core;

using MITEVEX.Utility.Core;

using AASW15.Interfaces;


namespace AASW17.Interfaces
{
    public class UtilInfo : IUtilInfo
    {
        public int NavigationBarHeight => 0;

        public e_RuntimePlatform RuntimePlatform => e_RuntimePlatform.WINDOWS;
        public string RuntimePlatformVersion => "---";

        public string GetBuildNumber()
        {
            Version? v = Assembly.GetExecutingAssembly().GetName().Version;
            return v!.Major.ToString() + "." + v.Minor.ToString() + "." + v.Build.ToString();
        }

        public string GetVersionNumber()
        {
            return GetBuildNumber();
        }

        public bool Windows7TLSBug
        {
            get
            {
                Logger.I("W10.utilInfo: " + Environment.OSVersion.Version?.ToString());

                // Logs the OS version on every read and is true only for major versions below 10.
                return Environment.OSVersion.Version!.Major < 10;
            }
        }

    }
}
