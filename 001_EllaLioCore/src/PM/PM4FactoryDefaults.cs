using System.Collections.Generic;
using MITEVEX.Lang;

namespace EllaLio.Core.PM
{
    public class SensorDefaultData //per sensore
    {
        /// <summary>
        /// NaN never equals itself, so test "not used" with float.IsNaN rather than ==.
        /// </summary>
        public float LowAlarmPpm { get; set; } = float.NaN;        //default LEL; valore NaN => non utilizzato
        public float HighAlarmPpm { get; set; } = float.NaN;       //default HIGH LEL; valore NaN => non utilizzato
        public float STELAlarmPpm { get; set; } = float.NaN;       //default STEL; valore NaN => non utilizzato
        public float TWAAlarmPpm { get; set; } = float.NaN;        //default TWA; valore NaN => non utilizzato
        public e_COMB? Comb { get; set; }                  //default COMB; per sensori tossici deve essere null
        public e_MEASURE_UNIT Udm { get; set; } //default UDM

        internal static SensorDefaultData FromJsonTemplate(e_SENSOR_CODE code, e_MEASURE_UNIT mu, DataStructs.senJson templateJson)
        {
            var retVal = new SensorDefaultData();
            var compatibleCode = code.SensorIsComb(); //il cliente non sa dare COMB, ma i tipi comb devono avere _comb_ != null
            // Comb must be assigned before the conversion below, which reads Comb.Value. Swapping
            // these blocks would throw for combustible sensors.
            if (compatibleCode)
            {
                // JSON templates don't contain comb data, so we must use hard-coded default
                // This ensures factory defaults work correctly for combustible sensors
                retVal.Comb = PM4FactoryDefaults.HardCodedComb;
            }
            // TWA and STEL are copied as-is, with no LEL conversion, even for combustible sensors.
            retVal.TWAAlarmPpm = templateJson.DefaultAlarmTWA;
            retVal.STELAlarmPpm = templateJson.DefaultAlarmSTEL;
            if (compatibleCode)
            {
                // Convert LEL defaults to PPM now that comb is available
                retVal.HighAlarmPpm = Configuration.PatchForJsonLelToPpm(code, retVal.Comb.Value, templateJson.DefaultAlarmHigh);
                retVal.LowAlarmPpm = Configuration.PatchForJsonLelToPpm(code, retVal.Comb.Value, templateJson.DefaultAlarmLow);
            }
            else
            {
                retVal.HighAlarmPpm = templateJson.DefaultAlarmHigh;
                retVal.LowAlarmPpm = templateJson.DefaultAlarmLow;
            }

            // The unit comes from the caller, not from the template.
            retVal.Udm = mu;
            return retVal;
        }
    }
    public class PM4FactoryDefaults
    {
        private readonly Dictionary<int, SensorDefaultData> _sensorData = new Dictionary<int, SensorDefaultData>();
        public e_LANGUAGE Lang { get; set; }
        public e_DateFormat DateFormat { get; set; }
        public e_TimeFormat TimeFormat { get; set; }
        public ushort Password { get; set; }
        public bool TempUnitF { get; set; }
        public void AddSensorData(int position, SensorDefaultData data)
        {
            // The indexer replaces any data already stored for this position, so a duplicate
            // position keeps only the last data added.
            _sensorData[position] = data;
        }

        public SensorDefaultData? GetSensorDataForPosition(int position)
        {
            return _sensorData.TryGetValue(position, out var data) ? data : null;
        }
        /// <summary>
        /// Hard-coded default password for PM_FACTORY reset (not shown to user)
        /// </summary>
        public static ushort HardCodedPassword => 1973;
        /// <summary>
        /// Hard-coded default combustible gas for PM_FACTORY reset.
        /// This comb is used when converting LEL defaults from JSON templates to PPM.
        /// </summary>
        public static e_COMB HardCodedComb => e_COMB.TYPE_COMB_METANO;
        /// <summary>
        /// Hard-coded default language for PM_FACTORY reset (not shown to user)
        /// </summary>
        public static e_LANGUAGE HardCodedLang => e_LANGUAGE.LANGUAGE_ENGLISH;
        /// <summary>
        /// Hard-coded default date format for PM_FACTORY reset (not shown to user)
        /// </summary>
        public static e_DateFormat HardCodedDateFormat => e_DateFormat.DateFormat_YYYYMMDD;
        /// <summary>
        /// Hard-coded default time format for PM_FACTORY reset (not shown to user)
        /// </summary>
        public static e_TimeFormat HardCodedTimeFormat => e_TimeFormat.TimeFormat_12h;
        /// <summary>
        /// Hard-coded default temperature unit for PM_FACTORY reset (not shown to user)
        /// </summary>
        public static bool HardCodedTempUnitF => false;
        /// <summary>
        /// Sensor data starts empty. Callers must add each position, or GetSensorDataForPosition
        /// returns null.
        /// </summary>
        internal static PM4FactoryDefaults FromHardCodedDefaultsConfig()
        {
            return new PM4FactoryDefaults
            {
                Lang = HardCodedLang,
                DateFormat = HardCodedDateFormat,
                TimeFormat = HardCodedTimeFormat,
                Password = HardCodedPassword,
                TempUnitF = HardCodedTempUnitF
            };
        }
    }
}
