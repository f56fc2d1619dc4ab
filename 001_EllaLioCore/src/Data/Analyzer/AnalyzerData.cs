/*
 * Abstract base for everything read from a connected analyzer: version data, configuration blocks,
 * alarms, headers, operators, service info, maintenance, fuels, sensors, languages, memory slots,
 * diagnostics and statistics. Derived family classes supply the family, alarm list, limits,
 * serialization and the updates for configurations 0, 2, 4, 5 and 6. The Update methods here
 * replace other blocks with new objects rebuilt from raw bytes. Many flags and data-logger values
 * are derived from Configuration4 and Configuration5, with fixed fallbacks when those are null.
 * AnalyzerDataProvider holds one shared static instance, and AnalyzerLanguage maps a language id
 * to its display name.
 */
using System.Collections.Generic;
using System;
using MITEVEX.Lang.Core;
using System.Linq;
using System.Runtime.Serialization;
using EllaLio.Core.K0.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K6.Data.Analyzer;

namespace EllaLio.Core.Data.Analyzer
{
    

    public abstract class AnalyzerData
    {
        protected IVersionData                          vComDataVersionT;
        protected VComVersionSystemT                    vComVersionSystemT;
        protected Configuration02                       configuration0;
        protected Configuration1                        configuration1;
        protected Configuration02?                      configuration2;
        protected Configuration3?                       configuration3;
        protected Configuration4?                       configuration4;
        protected Configuration5?                       configuration5;
        protected Configuration6?                       configuration6;
        protected Configuration7?                       configuration7;
        protected Alarms                                _Alarms;
        protected Headers                               headers;
        protected OperatorsLib                          operators;
        protected InfoService                           infoService;
        protected Maintenance                           maintenance;
        protected List<FuelLib>                         _Fuels;
        protected Calibration                           calibration;
        protected List<SensorLib>                       sensors;
        protected List<AnalyzerLanguage>                languages;
        protected RTC                                   rtc;

        private List<MemorySlotLib> _MemorySlotsRO;
        protected Diagnostic diagnostic;

        /// <summary>
        /// Looks up the statistics entry whose serial number equals the sensor's manufacturer
        /// serial and returns the first match. With no sensors, no statistics, no match or any
        /// exception (a null sensor included), it returns false and a default value.
        /// </summary>
        public bool SensorStatistics(Sensor sensor, out DataStructs.STATISTIC_MEASURE measStat)
        {
            try
            {
                if (Sensors?.Count > 0 && Statistics?.Measures?.Length > 0)
                {
                    foreach (var measure in Statistics.Measures)
                    {
                        if (measure.SerialNumber == sensor.SerialNumManufUint)
                        {
                            measStat = measure;
                            return true;
                        }
                    }
                }
            }
            catch { }
            measStat = default;
            return false;
        }

        public abstract int SensorsCount { get; }

        public abstract e_AnalyzerType Family { get; }

        public abstract List<Alarm> AlarmsToList { get; }

        public abstract int MaxRecordNumber { get; }

        /// <summary>
        /// Null when configuration 2 is absent.
        /// </summary>
        public virtual string Model { get => Configuration2?.Model; }
        public virtual bool BeGreenEdition { get => false; }
        /// <summary>
        /// Each flag compares the family root of the version data; with no version data the lifted
        /// comparison is false.
        /// </summary>
        public bool H20020 { get => VComVersionDataT?.FamilyRoot == PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20020; }
        public bool H20010 { get => VComVersionDataT?.FamilyRoot == PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20010; }
        public bool H20021 { get => VComVersionDataT?.FamilyRoot == PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20021; }
        public bool H2AnyKind { get => H20020 || H20010 || H20021; }
        public IVersionData VComVersionDataT { get => vComDataVersionT; set => vComDataVersionT = value; }
        public VComVersionSystemT VComVersionSystemT { get => vComVersionSystemT; set => vComVersionSystemT = value; }
        public Configuration02 Configuration0 { get => configuration0; set => configuration0 = value; }
        public Configuration1 Configuration1 { get => configuration1; set => configuration1 = value; }
        public Configuration02? Configuration2 { get => configuration2; set => configuration2 = value; }
        /// <summary>
        /// Null when configuration 2 is not the K2 subtype; the K2 accessors for configurations 4
        /// and 6 work the same way.
        /// </summary>
        public K2Configuration2? Configuration2K2 { get => Configuration2 as K2Configuration2; }
        public Configuration3? Configuration3 { get => configuration3; set => configuration3 = value; }
        public Configuration4? Configuration4 { get => configuration4; set => configuration4 = value; }
        public K2Configuration4? Configuration4K2 { get => Configuration4 as K2Configuration4; }
        public Configuration5? Configuration5 { get => configuration5; set => configuration5 = value; }
        public Configuration6? Configuration6 { get => configuration6; set => configuration6 = value; }
        public K2Configuration6? Configuration6K2 { get => Configuration6 as K2Configuration6; }
        public Configuration7? Configuration7 { get => configuration7; set => configuration7 = value; }
        public Alarms Alarms { get => _Alarms; }
        public Headers Headers { get => headers; set => headers = value; }
        public OperatorsLib Operators { get => operators; set => operators = value; }
        public InfoService InfoService { get => infoService; set => infoService = value; }

        public Maintenance Maintenance { get => maintenance; set => maintenance = value; }

        public void FuelUpdateUser(FuelLib userFuel)
        {
            // Replaces the entry at the index equal to the fuel's number, so the list must already
            // hold that position; it never adds.
            _Fuels[(byte)userFuel.Number] = userFuel;
        }

        public virtual FuelLib FuelFromEmpty(Byte number)
        {
            return Fuel.FromEmpty(number);
        }

        public FuelLib FuelByNumber(Byte number0based)
        {
            FuelLib.FuelByNumber(number0based, _Fuels, out FuelLib fuel);
            return fuel; 
        }

        /// <summary>
        /// Null without configuration 4; otherwise the fuel whose number matches the selected
        /// combustible.
        /// </summary>
        public virtual FuelLib? FuelCurrent { get => Configuration4 == null ? null : FuelByNumber(Configuration4.Combustible); }

        public void FuelsAdd(List<FuelLib> fuelsTemp) 
        {
            _Fuels = new List<FuelLib>();
            foreach (var fuel in fuelsTemp)
            {
                // The list was emptied before the loop, so this lookup runs against the fuels
                // added so far, and a fuel is added only when none is found for its number.
                var fuelExisting = FuelByNumber((byte)fuel.Number);
                if (fuelExisting == null)
                {
                    _Fuels.Add(fuel); 
                }
            } 
        }

        public void FuelsAddCurrent(FuelLib fuel)
        {
            // Drops every other fuel, leaving only the given one.
            _Fuels = new List<FuelLib>();
            _Fuels.Add(fuel);
        }

        public List<FuelLib>? FuelsAll { get => _Fuels?.Where(f=>f!=null)?.ToList(); }
        /// <summary>
        /// exclude empty names.
        /// </summary>
        public List<FuelLib>? FuelsValidOnly { get => _Fuels?.Where(f => !string.IsNullOrEmpty(f.Name))?.ToList(); }
        /// <summary>
        /// User fuels are those numbered 32 or higher; serialization writes only this set unless
        /// the full flavour is requested.
        /// </summary>
        public List<FuelLib>? FuelsUserOnly { get => _Fuels?.Where(f => f.Number >= 32u)?.ToList(); }
        public Calibration Calibration { get => calibration; set => calibration = value; }
        /// <summary>
        /// Created lazily, so the getter never returns null; assigning null makes the next read
        /// start a new empty list, and the same holds for languages, memory slots and diagnostics.
        /// </summary>
        public List<SensorLib> Sensors { get => sensors ?? (sensors = new List<SensorLib>()); set => sensors = value; }
        public List<AnalyzerLanguage> Languages { get => languages ?? (languages = new List<AnalyzerLanguage>()); set => languages = value; }
        public RTC RTC { get => rtc; set => rtc = value; }
        public List<MemorySlotLib> MemorySlots { get => _MemorySlotsRO ?? (_MemorySlotsRO = new List<MemorySlotLib>()); }
        public Diagnostic? Diagnostic { get => diagnostic ?? (diagnostic = new Diagnostic()); set => diagnostic = value; }

        public virtual ushort? MemoryPosition { get => Configuration4?.Record; }
        /// <summary>
        /// Without configuration 4, mode and unit fall back to the MAX enum values, and interval
        /// and samples fall back to 1.
        /// </summary>
        public virtual DATA_LOGGER_MODE_ENUM DataLoggerMode { get => Configuration4 == null ? DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MODE_MAX : (DATA_LOGGER_MODE_ENUM)Configuration4.DataloggerMode; }
        public virtual ushort DataLoggerInterval { get => Configuration4 == null ? (ushort)1 : Configuration4.GetDataLoggerInterval(); }
        public virtual UNIT_TIME_ENUM DataLoggerIntervalUnit { get => Configuration4 == null ? UNIT_TIME_ENUM.UNIT_TIME_MAX : Configuration4.GetDataLoggerUnit(); }
        public virtual ushort DataLoggerSamples { get => Configuration4 == null ? (ushort)1 : (ushort)Configuration4.GetDataLoggerSamples(); }
        public abstract ushort DataLoggerPeriodMax_s { get; }
        public abstract ushort DataLoggerPeriodMax_m { get; }
        public abstract ushort DataLoggerPeriodMax_h { get; }
        public abstract ushort DataLoggerSamplesMax { get; }
        /// <summary>
        /// True only when configuration 4 exists and its printer type is 1.
        /// </summary>
        public virtual bool BluetoothPrinter { get => Configuration4?.PrinterType == 1; }
        public virtual Byte AltitudeUnit { get => Configuration4.AltitudeUnit; }
        public virtual String AltitudeUnitS { get => DataStructsFunctions.AltitudeUnitS(AltitudeUnit); }

        /// <summary>
        /// Non sempre il mandatorio vale mandatoryAll.
        /// </summary>
        /// <param name="mandatory"></param>
        public AnalyzerData(Int32 mandatory)
        {
            // Starts with an empty fuel list so fuel lookups and adds work before any data is
            // loaded.
            _Fuels = new List<FuelLib>();
        }

        public virtual void Reset()
        {
            // Clears version data, configurations 1, 3 and 7, alarms, headers, operators, service
            // info, calibration, sensors and languages, and empties the fuel and slot lists in
            // place. Configurations 0, 2, 4, 5 and 6, maintenance, rtc, diagnostics and statistics
            // keep their values.
            vComDataVersionT        = default;           
            vComVersionSystemT      = default;
            configuration1          = default;
            configuration3          = default;
            configuration7          = default;
            _Alarms                 = default;
            headers                 = default;
            operators               = default;
            infoService             = default;
            _Fuels?.Clear(); 
            calibration             = default;
            sensors?.Clear();           
            sensors                 = default;
            languages?.Clear();         
            languages               = default;
            // MemorySlots creates the list when it is absent, so this call always clears a list.
            MemorySlots?.Clear();
        }

        #region Statistics
        /// <summary>
        /// Null when configuration 2 is absent.
        /// </summary>
        public virtual UInt32? SerialNumber { get => Configuration2?.Sernum; }
        public abstract bool SensorEnabled(int id, bool excludeO2 = false);
        #endregion

        public abstract void GetObjectData(SerializationInfo info, StreamingContext ctxt);

        public abstract int GetSerializationHash();

        public bool SensorGasMultiple(byte gasIndex0based)
        {
            return DataStructsFunctions.SensorGasMultiple(gasIndex0based, Sensors, Configuration5);
        }

        protected void SerializationFlavourAddition(SerializationInfo info, StreamingContext ctxt)
        {
            // The flavour is the streaming context's string, or empty when the context is not a
            // string.
            var flavour = "";
            if (ctxt.Context != null && ctxt.Context is string)
            {
                flavour = ctxt.Context.ToString();
            }

            // Full serialization writes every fuel and the sensor list; any other flavour writes
            // only user fuels under the same Fuels name, and no sensors.
            if (flavour == "FULL_SERIALIZATION")
            {
                info.AddValue("Fuels", _Fuels);
                info.AddValue("Sensors", sensors);
            }
            else
            {
                info.AddValue("Fuels", FuelsUserOnly);
            }
        }

        protected void SerializationFlavourAddition(SerializationInfo info)
        {
            // Entries are scanned rather than read by name because GetValue throws when a name is
            // missing, as it is in streams written without the full flavour; only Sensors is
            // restored here.
            var enumerator = info.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var serializationEntry = enumerator.Current;

                if (serializationEntry.Name == "Sensors")
                    sensors = serializationEntry.Value as List<SensorLib>;
            }
        }

        public MemorySlotLib GetRecord(int number1based)
        {
            // Numbers below 1 return null at once; otherwise the first slot with that number is
            // returned, or null if none matches.
            if (number1based > 0)
            {
                
                foreach (var memSlot in MemorySlots)
                {
                    if (memSlot.Number == number1based)
                    {
                        return memSlot;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Tenori multipli.
        /// </summary>
        public bool COHasMultipleSensors
        {
            get
            {
                bool coTenorsMore = false;
                // Reads the sensors field, not the lazy property, so with no sensor list loaded
                // the answer is false.
                if (sensors != null && configuration5 != null)
                {
                    // Counts how many of five CO types are configured; for example, TYPE_CO plus
                    // TYPE_CO_LOW gives 2, which is enough for true.
                    int tenorCount = (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO) ? 1 : 0) +
                                   (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO_LOW) ? 1 : 0) +
                                   (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO_20000) ? 1 : 0) +
                                   (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO_100000) ? 1 : 0) +
                                   (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_COIR) ? 1 : 0);
                    if (tenorCount >= 2)
                    {
                        coTenorsMore = true;
                    }
                }

                return coTenorsMore;
            }
        }
        
        /// <summary>
        /// Basato su configuration 05.
        /// </summary>
        public bool COTenorAvailable
        {
            get
            {
                if (configuration5 == null)
                {
                    return false;
                }
                // Three types are checked and the count must reach 3, so the result is true only
                // when COIR, CO2IR_LUM and HCIR are all configured.
                Int32 coTenorsMore = 0;
                if (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_COIR))
                {
                    coTenorsMore++;
                }
                if (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO2IR_LUM))
                {
                    coTenorsMore++;
                }
                if (Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_HCIR))
                {
                    coTenorsMore++;
                }

                return coTenorsMore >= 3;
            }
        }

        /// <summary>
        /// Basato su configurazione 5.
        /// </summary>
        public bool CO2Installed
        {
            get 
            {
                if (configuration5 == null)
                {
                    return false;
                }
                // True as soon as any of the three CO2 infrared types is configured.
                if(Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO2IR_20))
                {
                    return true;
                }
                if(Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO2IR_50))
                {
                    return true;
                }
                if(Configuration5.CheckTypeGas(MEAS_TYPE_ENUM.TYPE_CO2IR_LUM))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Update.
        /// </summary>
        public void UpdateConfiguration1(Configuration1 newConf)
        {
            // A null argument leaves the stored block unchanged; otherwise a new Configuration1 is
            // built from the argument's raw bytes, so the caller's object is not kept.
            if (newConf != null)
            {
                if (newConf != null)
                    configuration1 = new Configuration1(newConf.ToRawByte());
            }
        }

        public abstract void UpdateConfiguration0(Configuration02 newConf);
        public abstract void UpdateConfiguration2(Configuration02 newConf);

        /// <summary>
        /// Update.
        /// </summary>
        public void UpdateConfiguration3(Configuration3 newConf)
        {
            if (newConf != null)
            {
                // Uses the same rebuild from raw bytes as UpdateConfiguration1.
                if (newConf != null)
                    configuration3 = new Configuration3(newConf.ToRawByte());
            }
        }

        public abstract void UpdateConfiguration4(Configuration4 newConf);
        public abstract void UpdateConfiguration5(Configuration5 newConf);
        public abstract void UpdateConfiguration6(Configuration6 newConf);

        /// <summary>
        /// Update.
        /// </summary>
        public void UpdateAlarms(Byte[] alarm)
        {
            if (alarm != null)
            {
                // The bytes are decoded into a new Alarms; null keeps the current one.
                _Alarms = new Alarms(alarm);
            }
        }

        /// <summary>
        /// Update.
        /// </summary>
        public void UpdateHeaders(Headers newConf)
        {
            // Headers, operators and service info follow the same pattern: null is ignored,
            // otherwise a new object is built from the argument's bytes.
            if (newConf != null)
            {
                headers                 = new Headers(newConf.ToRawByte());
            }
        }

        /// <summary>
        /// Update.
        /// </summary>
        public void UpdateOperators(Operators newConf)
        {
            if (newConf != null)
            {
                // The stored OperatorsLib becomes a new Operators built from those bytes.
                operators = new Operators(newConf.ToRawByte());
            }
        }

        /// <summary>
        /// Update.
        /// </summary>
        public void UpdateInfoservices(InfoService newConf)
        {
            if (newConf != null)
            {
                infoService = new InfoService(newConf.ToRawByte());
            }
        }

        public Statistics? Statistics { get; set; }
        public abstract MemorySlotLib FromEmpty();
        protected bool checkNO(int gasIndex, UInt16 offset)
        {
            // True when the gas type byte at gasIndex lies in 19 to 22 or 25 to 28 and
            // configuration 2's GasPosition mask shares a bit with offset; both configurations
            // must be present.
            return ((byte)configuration5.GetTypeGas(gasIndex) >= 19 && (byte)configuration5.GetTypeGas(gasIndex) <= 22 || (byte)configuration5.GetTypeGas(gasIndex) >= 25 && (byte)configuration5.GetTypeGas(gasIndex) <= 28) && (Configuration2.GasPosition & offset) != 0;
        }

        public abstract byte[] ReportListGet(bool pitot);
        public abstract byte[] AnalysesListAll { get; }
        public abstract byte[] ReportsListAll { get; }

        /// <summary>
        /// The base answer is false for every measure; families may override it.
        /// </summary>
        public virtual bool AlarmIsOfKindOnOff(byte measure) { return false; }
    }

    public static class AnalyzerDataProvider
    {
        /// <summary>
        /// Single shared instance; assigning it replaces it for every reader.
        /// </summary>
        static AnalyzerData instance;
        public static AnalyzerData AnalyzerData { get => instance; set => instance = value; }
    }

    public class AnalyzerLanguage
    {
        /// <summary>
        /// Position in this array is the language id: id 0 gives Italiano and id 1 gives English.
        /// </summary>
        private static readonly string[] LANGUAGES = {
            "Italiano",
            "English",
            "Français",
            "Español",
            "Deutsch",
            "Российско",
            "Brasileiro",
            "Romana",
            "Slovenskému",
            "Norske",
            "Português",
            "Chinese",
            "Català",
            "Galego",
            "Cestina",
            "Polski",
            "Dutch"
        };

        private Byte id;
        private String  name;

        public Byte     ID      { 
            get => id; 
            set 
            { 
                id = value; 
                // A byte is never negative, so only the upper bound matters: ids 0 to 16 pick a
                // name, and 17 or more give LangConsts.DEFAULT_VALUE.
                if (id >= 0 && id < LANGUAGES.Count())
                {
                    name = LANGUAGES[id];
                }
                else
                {
                    name = LangConsts.DEFAULT_VALUE;
                }
            }
        }

        /// <summary>
        /// Set only through ID, so it stays null until ID is assigned.
        /// </summary>
        public String   Name    { get => name; }

        public AnalyzerLanguage(){}
    }
}
