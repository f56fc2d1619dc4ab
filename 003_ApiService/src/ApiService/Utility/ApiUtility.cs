using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using MITEVEX.Lang.Core;

namespace ApiService.Utility
{
    /// <summary>
    /// Helpers for the requests and the models: query building, the account key, the public
    /// address, device MACs and the switch status bits.
    /// </summary>
    public static class ApiUtility
    {
        /// <summary>
        /// Appends one "name=value" pair to the builder's query (with '&amp;' after an existing
        /// one) and returns the same builder.
        /// </summary>
        public static UriBuilder BuildQuery(UriBuilder builder, string query)
        {
            string current = builder.Query;
            if (current.StartsWith("?"))
                current = current.Substring(1);

            builder.Query = string.IsNullOrEmpty(current) ? query : current + "&" + query;
            return builder;
        }

        /// <summary>
        /// The message of an API error in the smart app's texts: the error's own text, the generic
        /// error text (4216) where there is none.
        /// </summary>
        public static string ApiExceptionMessageToAASW18(e_ApiExceptionType type)
        {
            if (type == e_ApiExceptionType.Unknown || type == e_ApiExceptionType.CommunicationError)
                return LanguageManager.Instance[4216];

            return LanguageManager.Instance[(int)type];
        }

        /// <summary>
        /// The key an account is registered with: SHA-256 (upper-case hex) of the account's email,
        /// password, name and the audience it is made for.
        /// </summary>
        public static string GenerateAccountKey(string email, string password, string name, string audience)
        {
            string source = $"{email}|{password}|{name}|{audience ?? ""}";
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(source));
            return Convert.ToHexString(hash);
        }

        /// <summary>
        /// Asks the service for this machine's public address: (address, null), or (null, the
        /// error) when it can't be had.
        /// </summary>
        public static async Task<(string, string?)> GeneratePublicIp()
        {
            try
            {
                var ip = await Manager.Instance.GetDevicePublicIP();
                return (ip?.ip, null);
            }
            catch (Exception ex)
            {
                return (null, ex.Message);
            }
        }

        /// <summary>
        /// The MAC followed by one byte, as two hex digits: the device id in the high nibble and the
        /// device number in the low one. E.g. "AABBCCDDEEFF", DTD_THERMO (2), 3 gives "AABBCCDDEEFF23".
        /// </summary>
        public static string GetGMAC(string mac, byte devId, byte devNum)
        {
            return mac + ((byte)((devId << 4) | (devNum & 0x0F))).ToString("X2");
        }

        public static string GetGMAC(string mac, e_DevId devId, byte devNum)
        {
            return GetGMAC(mac, (byte)devId, devNum);
        }

        /// <summary>
        /// The group name given to a device whose group has none.
        /// </summary>
        public static string GetHomeIncompleteName()
        {
            return "Home";
        }

        #region Switch status (bit 0 relay, bit 1 schedule, bit 2 impulse; high byte the duration)
        const ushort SWITCH_RELE = 0x01;
        const ushort SWITCH_SCHEDULE = 0x02;
        const ushort SWITCH_IMPULSE = 0x04;

        public static ushort FactorySwitchStatusToOn(ushort status) => (ushort)(status | SWITCH_RELE);
        public static ushort FactorySwitchStatusToOff(ushort status) => (ushort)(status & ~SWITCH_RELE);
        public static ushort FactorySwitchScheduleToOn(ushort status) => (ushort)(status | SWITCH_SCHEDULE);
        public static ushort FactorySwitchScheduleToOff(ushort status) => (ushort)(status & ~SWITCH_SCHEDULE);
        public static ushort FactorySwitchImpulseToOn(ushort status) => (ushort)(status | SWITCH_IMPULSE);
        public static ushort FactorySwitchImpulseToOff(ushort status) => (ushort)(status & ~SWITCH_IMPULSE);
        #endregion
    }
}
