/*
 * Abstract base for a settings block: subclasses hold the byte image and back the many abstract
 * settings, while this class adds logic shared by all of them. SetDataLogger routes one interval,
 * unit and sample triple into the field set that belongs to the chosen logging mode, and
 * DataLoggerType derives a one-character label from the current mode. Two default helpers map an
 * analysis standard to a starting logger mode and a tightness ID to a type code. Serialization
 * stores only the ToRawByte bytes, under "Raw".
 */
using static EllaLio.Core.Data.Analyzer.DataStructs;
using DataStructsFunctions = EllaLio.Core.Data.Analyzer.DataStructsFunctions;
using System;
using System.Runtime.Serialization;
using System.Linq;

namespace EllaLio.Core.Data.Analyzer;

[Serializable()]
public abstract class Configuration4 : VComBindable, ISerializable
{
    public abstract byte Version { get; set; }
    public abstract byte Combustible { get; set; }
    public abstract byte Operator { get; set; }
    public abstract byte Language { get; set; }
    public abstract byte Brightness { get; set; }
    public abstract byte Clock24h { get; set; }
    public abstract byte DateDmy { get; set; }
    public abstract byte BuzzerCfg { get; set; }
    public abstract byte BluetoothOn { get; set; }
    public abstract byte DilutorMode { get; set; }
    public abstract ushort DilutorThres { get; set; }
    public abstract ushort Record { get; set; }
    public abstract byte RecordAuto { get; set; }
    public abstract byte AutozeroMode { get; set; }
    public abstract ushort AutozeroTimeSec { get; set; }
    public abstract ushort AutozeroPeriod { get; set; }
    public abstract ushort AutocleanTime { get; set; }
    public abstract ushort Altitude { get; set; }
    public abstract byte AltitudeUnit { get; set; }
    public abstract byte RHAir { get; set; }
    public abstract ushort NOxRatio { get; set; }
    public abstract DraftInletPlowNegativeEnum PlowNegative { get; set; }
    public abstract byte ReportType { get; set; }
    public abstract byte ReportNumber { get; set; }
    public abstract byte PrinterType { get; set; }
    public abstract byte PrinterModel { get; set; }
    public abstract DATA_LOGGER_MODE_ENUM DataloggerMode { get; set; }
    public abstract ushort DataloggerPeriodDataLogger { get; set; }
    public abstract ushort DataloggerPeriodUNI10389 { get; set; }
    public abstract ushort DataloggerPeriodBImSchV { get; set; }
    /// <summary>
    /// Period, sample and unit each have an array variant next to the three named-mode fields;
    /// SetDataLogger never writes these arrays.
    /// </summary>
    public abstract ushort[] DataloggerPeriodFree { get; set; }
    public abstract ushort DataloggerSampleDataLogger { get; set; }
    public abstract ushort DataloggerSampleUNI10389 { get; set; }
    public abstract ushort DataloggerSampleBImSchV { get; set; }
    public abstract ushort[] DataloggerSampleFree { get; set; }
    public abstract UNIT_TIME_ENUM DataloggerUnitDataLogger { get; set; }
    public abstract UNIT_TIME_ENUM DataloggerUnitUNI10389 { get; set; }
    public abstract UNIT_TIME_ENUM DataloggerUnitBImSchV { get; set; }
    public abstract byte[] DataloggerUnitFree { get; set; }
    public abstract byte DataloggerAutoMemory { get; set; }
    public abstract byte DataloggerAutoPrint { get; set; }
    public abstract byte VComSlaveAddress { get; set; }
    public abstract ushort ComProtocolVersion { get; set; }
    public abstract ushort TightnessVolume { get; set; }
    public abstract byte TightnessAutoPrint { get; set; }
    public abstract byte TightnessType { get; set; }
    public abstract byte TightnessComb { get; set; }
    public abstract byte TightnessGas { get; set; }
    public abstract byte TightnessStabUNI11137 { get; set; }
    public abstract byte TightnessStabUNI7129 { get; set; }
    public abstract byte TightnessStabTRGI100L { get; set; }
    public abstract byte TightnessStabTRGI100200L { get; set; }
    public abstract byte TightnessStabTRGI200L { get; set; }
    public abstract byte TightnessTestTRGI100L { get; set; }
    public abstract byte TightnessTestTRGI100200L { get; set; }
    public abstract byte TightnessTestTRGI200L { get; set; }
    public abstract byte ThermalPwrMode { get; set; }
    public abstract byte ThermalPwrType { get; set; }
    public abstract ushort ThermalPwrTime { get; set; }
    public abstract byte ReportDateTime { get; set; }

    /// <summary>
    /// Returns only the first character of the translated text: one label for manual and
    /// attestation modes, another for every other mode; an empty translation would make
    /// ElementAt(0) throw.
    /// </summary>
    public string DataLoggerType
    {
        get
        {
            string result = "";

            // Manual or National
            if ((byte)DataloggerMode == (byte)DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MANUAL || DataloggerMode == DATA_LOGGER_MODE_ENUM.DATA_LOGGER_ATESTATION)
                result = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("0456")!.ElementAt(0).ToString();
            // Normative
            else
                result = MITEVEX.Lang.Core.LanguageManager.Instance.GetTranslation("0457")!.ElementAt(0).ToString();

            return result;
        }
    }

    /// <summary>
    /// Only the French analysis standard starts in attestation mode; every other value, including
    /// ones without a case, starts in manual mode.
    /// </summary>
    public DATA_LOGGER_MODE_ENUM GetDefaultDataloggerMode(ANALYSIS_AVAIL_ENUM analysis_std_available)
    {
        switch (analysis_std_available)
        {
            case ANALYSIS_AVAIL_ENUM.ANALYSIS_AVAIL_FRA:
                return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_ATESTATION;
            default:
                return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MANUAL;
        }
    }


    /// <summary>
    /// Maps tightness IDs 1, 2 and 3 to type codes 0, 3 and 6; any other ID, including 0, yields 0,
    /// the same as ID 1.
    /// </summary>
    public byte GetDefaultTightnessType(int tightnessID)
    {
        byte result = 0;

        switch (tightnessID)
        {
            case 1:
                result = 0;
                break;
            case 2:
                result = 3;
                break;
            case 3:
                result = 6;
                break;
            default: break;
        }
        return result;
    }

    /// <summary>
    /// The same bytes are what GetObjectData stores, so their layout defines the serialized form.
    /// </summary>
    public abstract byte[] ToRawByte();
    public abstract Configuration4 Copy();

    /// <inheritdoc />
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt) => info.AddValue("Raw", this.ToRawByte());

    /// <summary>
    /// These three getters are the read side of SetDataLogger; which mode's fields they return is
    /// left to the subclass.
    /// </summary>
    public abstract ushort GetDataLoggerInterval();

    public abstract UNIT_TIME_ENUM GetDataLoggerUnit();

    public abstract ushort GetDataLoggerSamples();

    /// <summary>
    /// Each mode keeps its own period, unit and sample fields, so switching mode leaves the other
    /// modes' stored values in place. Manual stores only the mode and ignores the other three
    /// arguments. DATALOGGER and PERIODIC share one field set, so setting either overwrites what
    /// the other saved. A mode with no case, such as ATESTATION, changes nothing, not even
    /// DataloggerMode.
    /// </summary>
    public virtual void SetDataLogger(DATA_LOGGER_MODE_ENUM dataLoggerMode, ushort interval, UNIT_TIME_ENUM timeUnit, ushort samplesCount)
    {
        switch (dataLoggerMode)
        {
            case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MANUAL:
                {
                    DataloggerMode = dataLoggerMode;
                    break;
                }
            case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389:
                {
                    DataloggerMode = dataLoggerMode;
                    DataloggerPeriodUNI10389 = interval;
                    DataloggerUnitUNI10389 = (UNIT_TIME_ENUM)timeUnit;
                    DataloggerSampleUNI10389 = samplesCount;
                    break;
                }
            case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV:
                {
                    DataloggerMode = dataLoggerMode;
                    DataloggerPeriodBImSchV = interval;
                    DataloggerUnitBImSchV = (UNIT_TIME_ENUM)timeUnit;
                    DataloggerSampleBImSchV = samplesCount;
                    break;
                }
            case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER:
            case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_PERIODIC:
                {
                    DataloggerMode = dataLoggerMode;
                    DataloggerPeriodDataLogger = interval;
                    DataloggerUnitDataLogger = (UNIT_TIME_ENUM)timeUnit;
                    DataloggerSampleDataLogger = samplesCount;
                    break;
                }
            default:
                break;
        }
    }

}
