namespace ApiService.Extensions
{
    public static class MacAddressExtensions
    {
        /// <summary>
        /// Converts the current mac address format to a format compatible with database (no ':')
        /// </summary>
        /// <param name="macAddress">The macAddress</param>
        /// <returns>The converted mac address</returns>
        public static string ToMacAddressDbFormat(this string macAddress)
        {
            // Null or empty input is returned unchanged. "AA:BB:CC:DD:EE:FF" becomes
            // "aabbccddeeff"; hyphens are not removed.
            if (!string.IsNullOrEmpty(macAddress))
            {
                return macAddress.ToLowerInvariant().Replace(":", string.Empty).Trim();
            }

            return macAddress;
        }
    }
}
