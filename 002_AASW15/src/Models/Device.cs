/*
 * Represents an analyzer found over Bluetooth, from its scan name to its paired details. A device
 * starts from a scan name, an empty placeholder or a JSON record, with icons and display name
 * derived from the scan name. Pairing data later adds family, serial, firmware and product code
 * and replaces the icons. Equality and hashing use only the displayed model name.
 */
using System;
using EllaLio.Core.Data.Analyzer;
using System.Text.Json.Serialization;
using AASW15.Functions;

namespace AASW15.Models
{
    public class Device
    {
        private string _Model;
        private e_AnalyzerType _Family;
        private bool _BeGreen;
        private bool _H2;
        private uint _Serial;
        private string _Firmware;
        private string _ProductCode;
        private string _ScanName;
        private string _ScanNameToShow;
        private string _Icon;
        private string _IconCut;
        private string _IconValid;

        public static Device CreateFromScanInfo(string scanName)
        {
            return new Device(scanName);
        }

        public static Device CreateNewEmpty(string emptyMessage)
        {
            return new Device(emptyMessage, true);
        }

        /// <summary>
        /// The first icon lookup also returns the display name taken from the scan name; the
        /// second, with the flag set, gives the valid-state icon.
        /// </summary>
        private Device(string scanName, bool emptyPlaceholder = false)
        {
            EmptyPlaceHolder = emptyPlaceholder;
            _ScanName = scanName;
            string isUsefulName;
            _Icon = Constants.IdentifyModelIconByBLEName(_ScanName, out isUsefulName);
            string dummy;
            _IconValid = Constants.IdentifyModelIconByBLEName(_ScanName, out dummy, true);
            _ScanNameToShow = isUsefulName;
        }

        /// <summary>
        /// Restores a device from JSON using model as display name and connectionId as scan name;
        /// the valid-state icon is derived again from the connection id.
        /// </summary>
        [JsonConstructor]
        public Device(string model, string icon, string iconValid, string connectionId)
        {
            _ScanName = connectionId;
            _ScanNameToShow = model;
            _Icon = icon;
            string dummy;
            _IconValid = Constants.IdentifyModelIconByBLEName(_ScanName, out dummy, true);
            EmptyPlaceHolder = false;
        }

        public bool EmptyPlaceHolder { get; set; }

        /// <summary>
        /// Before pairing _Model is empty, so the name derived from the scan name is shown.
        /// </summary>
        public string Model
        {
            get
            {
                if (String.IsNullOrWhiteSpace(_Model))
                    return _ScanNameToShow;
                return _Model;
            }
        }
        public string ConnectionId => _ScanName;
        public uint Serial => _Serial;
        public string Firmware => _Firmware;
        public string ProductCode => _ProductCode;
        public string Icon => _Icon;
        public string IconCut => _IconCut;
        public string IconValid => _IconValid;
        public string BatteryIcon { get; set; }
        public e_AnalyzerType Family => _Family;

        /// <summary>
        /// The only place that sets family, serial, firmware and product code. It also replaces the
        /// scan-based icons with ones chosen from family and options, and sets the cut icon.
        /// </summary>
        public void FillDataFromPairing(string model, e_AnalyzerType at, bool beGreen, bool h2, uint serial, string firmware, string productCode)
        {
            _Model = model;
            _Family = at;
            _BeGreen = beGreen;
            _H2 = h2;
            _Serial = serial;
            _Firmware = firmware;
            _ProductCode = productCode;
            _Icon = Constants.IdentifyModelIconAfterPairing(_Family, _BeGreen, _H2);
            _IconCut = Constants.GetCutModelIcon(_Icon);

            _IconValid = Constants.IdentifyModelIconAfterPairing(_Family, _BeGreen, _H2, true);
        }

        /// <summary>
        /// Two devices with the same model name are equal even if their connection ids differ.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is Device d)
                return Model.Equals(d.Model);
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Built from the same Model value as Equals, so equal devices hash alike.
            return Model?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return Model + "(" + ConnectionId + ") SN:" + Serial.ToString() + " V:" + Firmware;
        }
    }
}
