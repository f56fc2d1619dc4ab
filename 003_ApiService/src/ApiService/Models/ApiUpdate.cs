/*
 * Describes one firmware update for a device: type, variant, MAC address, old and new versions,
 * and its status.
 */
#nullable disable
using ApiService.Utility;
using Newtonsoft.Json;

namespace ApiService.Models
{
    public sealed class ApiUpdate
    {
        public string NewFirmwareVersion { get; set; }

        public string OldFirmwareVersion { get; set; }

        public e_DevId FirmwareDevId { get; set; }

        public string FirmwareVar { get; set; }

        public string MacAddress { get; set; }

        public e_UpdateStatus Status
        {
            get; set;
        }

        /// <summary>
        /// Output starts with ", "; empty versions print as "---", while FirmwareVar prints as it
        /// is. MacAddress and Status are left out.
        /// </summary>
        public override string ToString()
        {
            return
                ", type=" + FirmwareDevId.ToString() +
                ", var=" + FirmwareVar + "" +
                ",New FW Version=" + (string.IsNullOrEmpty(NewFirmwareVersion) ? "---" : NewFirmwareVersion) +
                ",Old FW Version=" + (string.IsNullOrEmpty(OldFirmwareVersion) ? "---" : OldFirmwareVersion);
        }
    }
}
