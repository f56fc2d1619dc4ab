/*
 * Key names for FCM notification data payloads, a basic title, body and id, and IoT v1 device
 * fields.
 */
using MITEVEX.Lang;


namespace ApiService.Utility
{
    public static class FcmConstants
    {
        #region basic notification payload

        public const string FcmDataTitle = "title";
        public const string FcmDataBody = "body";

        // was already present as Beagle (Android) constant
        public const string FcmDataId = "fcmId";

        #endregion basic notification payload


        #region IoT v1

        /// <summary>
        /// These three keys carry a device's mac, type and number.
        /// </summary>
        public const string FcmDeviceMac = "dev_mac";
        public const string FcmDeviceType = "dev_type";
        public const string FcmDeviceNumber = "dev_number";

        #endregion IoT v1
    }
}
