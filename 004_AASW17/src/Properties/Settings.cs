using System.Configuration;

namespace AASW17.Properties
{
    /// <summary>
    /// The program's user settings, kept by .NET's settings store in the user's profile.
    /// UpdateSettings starts true in a new version's store, so Setup carries the previous
    /// version's values over once (Upgrade) and clears it.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UpdateSettings
        {
            get
            {
                return (bool)this[nameof(UpdateSettings)];
            }
            set
            {
                this[nameof(UpdateSettings)] = value;
            }
        }
    }
}
