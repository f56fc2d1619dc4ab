using MITEVEX.Lang;



namespace ApiService.Utility
{
    public static class GS001MConstants
    {
        public const string CODE = "GS001M";

        // UNUSED SINCE RELAY POWER INTERFACE USED 
        public const byte R1_POWER_OFF = 0;
        public const byte R1_POWER_ON = 1;
        // UNUSED SINCE RELAY POWER INTERFACE USED 
        public const byte R2_POWER_OFF = 0;
        /// <summary>
        /// Relay 2 uses bit 4 (16) and relay 1 uses bit 0, so both on in one byte is 17.
        /// </summary>
        public const byte R2_POWER_ON = 16;

        /// <summary>
        /// Impulse maximum pulse duration = 240 seconds or 4 minutes
        /// Same as C++ code 
        /// </summary>
        public const int IMPULSE_MAX_DURATION_S = 240;
        /// <summary>
        /// Impulse minimium pulse duration = 1 second
        /// Same as C++ code
        /// </summary>
        public const int IMPULSE_MIN_DURATION_S = 1;
    }
}
