namespace ApiService.Utility
{
    /// <summary>
    /// Configuration constants for GG0315 device
    /// </summary>
    public static class GG0315Constants
    {
        /// <summary>
        /// Min proportional output value in embedded devices
        /// </summary>
        public const ushort PROP_OUTPUT_MIN_VALUE = 0;
        /// <summary>
        /// Max proportional output value in embedded devices
        /// </summary>
        public const ushort PROP_OUTPUT_MAX_VALUE = 250; // byte
    }
}
