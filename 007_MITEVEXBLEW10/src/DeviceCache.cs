using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;

namespace MITEVEX.BLE.W10
{
    /// <summary>
    /// Wraps one discovered device with its service, characteristic results and credit count. Name
    /// and Id read null once Dispose has cleared the info.
    /// </summary>
    public class DeviceCache             // object to cache counters and lists.
    {
        // copy of actual object
        protected DeviceInformation _DeviceInfo;

        public DeviceCache(DeviceInformation deviceInfo)
        {
            _DeviceInfo = deviceInfo;
        }

        // named pass through to copy of object
        public string Name => _DeviceInfo?.Name;
        public string Id => _DeviceInfo?.Id;

        public GattDeviceService IOService { get; set; }

        public GattCharacteristicsResult ChDtx { get; set; }     // D - Data           C - Credit
        public GattCharacteristicsResult ChDrx { get; set; }     // R - Receive        M - Manage
        public GattCharacteristicsResult ChMtx { get; set; }     // x - Transmit       x - tX          
        public GattCharacteristicsResult ChCtx { get; set; }
        public GattCharacteristicsResult ChMrx { get; set; }     // C - Characteristic result
        public GattCharacteristicsResult ChCrx { get; set; }     // r - receive (notifications)

        // my new properties
        public DeviceInformation Info => _DeviceInfo;

        /// <summary>
        /// Byte range, so it holds 0 to 255 credits.
        /// </summary>
        public byte CreditsForSend { get; set; }

        // handle "dispose" requests.
        public virtual string Dispose()
        {
            // The status is read first because the session is disposed below.
            string s = "||| Session=" + IOService?.Session?.SessionStatus + " |||";
            _DeviceInfo = null;
            // The session goes before the service that owns it. Every step is null-conditional, so
            // a second call only returns "||| Session= |||".
            IOService?.Session?.Dispose();
            IOService?.Dispose();
            IOService = null;
            ChDtx = null;
            ChDrx = null;
            ChMtx = null;
            ChCtx = null;
            ChMrx = null;
            ChCrx = null;
            return s;
        }
    }
}
