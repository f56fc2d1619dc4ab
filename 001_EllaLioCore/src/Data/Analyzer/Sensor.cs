/*
 * Wraps one sensor record, a marshaled DataStructs.SENSOR_DATA struct, and turns its fields into
 * display strings, flags and calibration views. The constructors decode raw bytes into the struct,
 * wrap its id part in a SensorID and derive Enabled from the status. ToRawByte, Copy and
 * GetObjectData go back to bytes, so the raw struct is the only state that survives serialization.
 * Most text getters fall back to LangConsts placeholder values when the sensor is disabled or a
 * field holds an out-of-range value. SensorID is a plain get/set facade over the id struct, and
 * SensorLib is the abstract base listing the display members a sensor provides.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Utils;

namespace EllaLio.Core.Data.Analyzer
{
    [Serializable]
    public class Sensor : SensorLib, ISerializable
    {
        #region Attribute

        /// <summary>
        /// Full-scale value per sensor, indexed by the byte value of SENS_NAME_ENUM. Entry i pairs
        /// with entry i of SENSOR_RANGE_UNIT, and both tables hold 50 entries, so they must grow
        /// together.
        /// </summary>
        private static readonly int[] SENSOR_RANGE_MAX = new int[]
        {
            25,
            8000,
            5000,
            25,
            25,
            5000,
            1000,
            20000,
            100000,
            50000,
            8000,
            200000,
            200000,
            0,
            50000,
            500,
            500000,
            500000,
            500000,
            1000,
            500,
            500,
            500,
            50000,
            200000,
            200000,
            5000,
            25,
            25,
            25,
            500000,
            25,
            500,
            2000,
            25,
            1100000,
            5000,
            1100000,
            8000,
            1000,
            500000,
            250000,
            100000,
            1000,
            40000,
            2000,
            25000,
            400000,
            100000,
            100
        };
        /// <summary>
        /// Unit for the SENSOR_RANGE_MAX entry at the same index.
        /// </summary>
        private static readonly string[] SENSOR_RANGE_UNIT = new string[]
        {
        "%",
        "ppm",
        "ppm",
        "%",
        "%",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "%",
        "%",
        "%",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "%",
        "%",
        "ppm",
        "%",
        "%",
        "%",
        "%",
        "%",
        "ppm",
        "ppm",
        "%",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "ppm",
        "%"
        };

        #endregion

        #region Properties

        /// <summary>
        /// Set by the constructors from the status: false only when the sensor is reported absent.
        /// Many getters below return placeholder text while it is false.
        /// </summary>
        public override bool Enabled { get; set; }

        /// <summary>
        /// Reads and writes the calibration table inside the raw struct, so changes made here are
        /// kept by ToRawByte.
        /// </summary>
        public DataStructs.SENSOR_CALIB SensorCalib
        {
            get { return instance.calib_table_x_gas; }
            set { instance.calib_table_x_gas = value; }
        }

        /// <summary>
        /// Views the same calibration bytes through the four-gas layout. The getter serializes
        /// SensorCalib and reinterprets those bytes. The setter serializes the new value, passes
        /// the buffer by ref to CommunicationUtils.CalcCRC with FLEX_CAL_PSW, and stores the result
        /// back as SENSOR_CALIB, so writing here replaces SensorCalib entirely.
        /// </summary>
        public DataStructs.SENSOR_CALIB_tab_4_gas SensorCalib4
        {
            get 
            { 
                var raw = 
                    MITEVEX.Utility.Core.Utility.ToRawByte<DataStructs.SENSOR_CALIB>(SensorCalib, 0, 0);
                return MITEVEX.Utility.Core.Utility.FromRawByte<DataStructs.SENSOR_CALIB_tab_4_gas>(raw); }
            set 
            { 
                var raw = MITEVEX.Utility.Core.Utility.ToRawByte<DataStructs.SENSOR_CALIB_tab_4_gas>(value, 0, 0);
                CommunicationUtils.CalcCRC(CommunicationUtils.FLEX_CAL_PSW, ref raw);
                SensorCalib = MITEVEX.Utility.Core.Utility.FromRawByte<DataStructs.SENSOR_CALIB>(raw);
            }
        }

        public DataStructs.SENSITIVITY Param
        {
            get { return instance.param; }
            set { instance.param = value; }
        }

        /// <summary>
        /// Read-only. Enabled is derived from this value once, at construction.
        /// </summary>
        public SENS_STATUS_ENUM Status
        {
            get { return instance.status; }
        }

        public MEAS_TYPE_ENUM Type
        {
            get { return instance.type; }
            set { instance.type = value; }
        }

        public SENS_OUTPUT_ENUM Output
        {
            get { return instance.output; }
            set { instance.output = value; }
        }

        /// <summary>
        /// A disabled sensor shows NA_VALUE instead of a looked-up name; NameOrDefault turns that
        /// into DEFAULT_VALUE.
        /// </summary>
        public string Name
        {
            get { return (!Enabled) ? LangConsts.NA_VALUE : DataStructsFunctions.GetSensorName(sensorID.SensorName); }
        }

        public override string NameOrDefault
        {
            get { return (Name == LangConsts.NA_VALUE) ? LangConsts.DEFAULT_VALUE : Name; }
        }

        public SENS_NAME_ENUM NameEnum
        {
            get
            {
                return sensorID.SensorName;
            }
        }
        public ushort Crc16
        {
            get
            {
                return sensorID.Crc16;
            }
        }

        /// <summary>
        /// Shows the number only when it lies strictly between 0 and 2147483647. 0, 2147483647 and
        /// anything larger, such as 0xFFFFFFFF, give DEFAULT_VALUE.
        /// </summary>
        public string SerialNumGalrelia
        {
            get { return (!Enabled) ? LangConsts.DEFAULT_VALUE : (sensorID.SernumGalrelia > 0 && sensorID.SernumGalrelia < 2147483647) ? sensorID.SernumGalrelia.ToString() : LangConsts.DEFAULT_VALUE; }
        }

        /// <summary>
        /// Prefers the text decoded from the NdirSernum bytes. If that is empty or whitespace,
        /// falls back to the numeric manufacturer serial with the same exclusive 0 to 2147483647
        /// check as SerialNumGalrelia.
        /// </summary>
        public override string SerialNumManufact
        {
            get
            { 
                if (!Enabled) return LangConsts.DEFAULT_VALUE;
                else
                {
                    var serNumManuf = HexUtils.GetString4Class(sensorID.NdirSernum);
                    if (!string.IsNullOrWhiteSpace(serNumManuf)) return serNumManuf;
                    else
                    {
                        if (sensorID.SernumManufact > 0 && sensorID.SernumManufact < 2147483647) return sensorID.SernumManufact.ToString();
                        else return LangConsts.DEFAULT_VALUE;
                    }
                }
            }
        }

        public uint SerialNumManufUint
        {
            get
            { 
                return sensorID.SernumManufact;
            }
        }

        public byte ManufDay
        {
            get { return sensorID.Day; }
        }

        public byte ManufMonth
        {
            get { return sensorID.Month; }
        }

        public byte ManufYear
        {
            get { return sensorID.Year; }
        }

        /// <summary>
        /// The stored year is an offset from 2000. Invalid combinations such as day 0 or month 13
        /// make DateTime throw, and the result is DEFAULT_VALUE.
        /// </summary>
        public string ManufacturingDate
        {
            get
            {
                try
                {
                    var date = new DateTime(sensorID.Year + 2000, sensorID.Month, sensorID.Day);
                    return date.ToShortDateString();
                }
                catch (Exception)
                {
                }

                return LangConsts.DEFAULT_VALUE;
            }
        }

        /// <summary>
        /// Same rule as ManufacturingDate, but using the calibration table's day, month and year.
        /// </summary>
        public string CalibrationDate
        {
            get
            {
                try
                {
                    var date = new DateTime(SensorCalib.year + 2000, SensorCalib.month, SensorCalib.day);
                    return date.ToShortDateString();
                }
                catch (Exception)
                {
                }

                return LangConsts.DEFAULT_VALUE;
            }
        }

        /// <summary>
        /// Unlike CalibrationDate, an invalid stored date yields DateTime.Now rather than a
        /// placeholder.
        /// </summary>
        public DateTime CalibrationDateTime
        {
            get
            {
                try
                {
                    return new DateTime(SensorCalib.year + 2000, SensorCalib.month, SensorCalib.day);
                }
                catch (Exception)
                {
                    return DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Bitwise complement of the calibration status, cut to one byte: a status with every bit
        /// set reads as 0, and a status of 0 reads as 255.
        /// </summary>
        public byte CalibrationStatusPositive { get { return (byte)~SensorCalib.status; } }

        public ushort Batch
        {
            get
            {
                return sensorID.DateCode;
            }
        }
        /// <summary>
        /// 255 marks an unset revision and gives the short placeholder; HWRevision uses the same
        /// marker with the normal placeholder.
        /// </summary>
        public string Revision
        {
            get { return (sensorID.SensorRevision != 255) ? sensorID.SensorRevision.ToString() : LangConsts.DEFAULT_VALUE_SMALL; }
        }

        public string HWRevision
        {
            get { return (sensorID.HWRevision != 255) ? sensorID.HWRevision.ToString() : LangConsts.DEFAULT_VALUE; }
        }

        /// <summary>
        /// The setter encodes the text into the instance.id.firm array, then points sensorID at
        /// that same array, so the getter and ToRawByte see the same bytes.
        /// </summary>
        public string Firm
        {
            get { return HexUtils.GetString4Class(sensorID.Firm); }
            set
            {
                HexUtils.SetString4Class(value, instance.id.firm);
                sensorID.Firm = instance.id.firm;
            }
        }

        /// <summary>
        /// True only for the five listed sensor names; COAmbientSensorIndexForAde uses it to find
        /// that sensor in a list.
        /// </summary>
        public bool IsCOAmbientForAdE
        {
            get
            {
                bool ret = false;
                switch (sensorID.SensorName)
                {
                    case SENS_NAME_ENUM.SENS_AACSE12:
                    case SENS_NAME_ENUM.SENS_AACSE20:
                    case SENS_NAME_ENUM.SENS_AACSE24:
                    case SENS_NAME_ENUM.SENS_AACSE74:
                    case SENS_NAME_ENUM.SENS_AACSE75:
                        ret = true;
                        break;
                }

                return ret;
            }
        }

        /// <summary>
        /// Builds "0-max unit" from the two range tables, indexed by the name enum's byte value; a
        /// value of 1 gives "0-8000 ppm". A disabled sensor or a Name equal to NA_VALUE gives
        /// DEFAULT_VALUE. A name value past the tables' 50 entries throws inside the try and leaves
        /// an empty string.
        /// </summary>
        public override string Range
        {
            get
            {
                if (!Enabled) return LangConsts.DEFAULT_VALUE;
                string ret = "";
                try
                {
                    ret = (Name == LangConsts.NA_VALUE) ? LangConsts.DEFAULT_VALUE : "0-" + SENSOR_RANGE_MAX[(byte)sensorID.SensorName] + " " + SENSOR_RANGE_UNIT[(byte)sensorID.SensorName];
                }
                catch
                {
                }

                return ret;
            }
        }

        public SENS_GAS_TYPE_ENUM Gas
        {
            get { return sensorID.Gas; }
        }

        /// <summary>
        /// The setter writes both sensorID and instance.id, because the getters read sensorID while
        /// ToRawByte serializes instance; this keeps the two in step.
        /// </summary>
        public SENS_TABLE_TYPE_ENUM TableType
        {
            get { return sensorID.TableType; }
            set { sensorID.TableType = value; instance.id.table_type = value; }
        }

        /// <summary>
        /// A disabled sensor gives DEFAULT_VALUE; otherwise the text comes from the measurement
        /// type and the 1-based slot set by SetPositionVolatile.
        /// </summary>
        public override string GasDescription
        {
            get { return (!Enabled) ? LangConsts.DEFAULT_VALUE : DataStructsFunctions.MeasTypeToString(Type, true, this._Position1Based); }
        }

       
        public override byte PositionVolatile1Based
        {
            get
            {
                return _Position1Based;
            }
        }

        /// <summary>
        /// Optional runtime statistics attached from outside. They are not part of the raw struct,
        /// so Copy and serialization drop them.
        /// </summary>
        public DataStructs.STATISTIC_MEASURE? StatististicsVolatile { get; set; }
        /// <summary>
        /// First accumulated concentration, formatted by NumUtils.Stored in the current language
        /// culture. Empty when no statistics are attached or the value is NaN.
        /// </summary>
        public string PpmAcc
        {
            get
            {
                if (StatististicsVolatile != null && !float.IsNaN(StatististicsVolatile.Value.CncAccumulation[0]))
                {
                    return NumUtils.Stored(StatististicsVolatile.Value.CncAccumulation[0], 1, LanguageManager.Instance.Culture.Name);
                }
                return "";
            }
        }


        /// <summary>
        /// uint.MaxValue in working_sec is treated as no value and gives an empty string, as does a
        /// missing statistics record.
        /// </summary>
        public string SensorLifeSeconds
        {
            get
            {
                if (StatististicsVolatile != null && StatististicsVolatile.Value.working_sec != uint.MaxValue)
                {
                    return StatististicsVolatile.Value.working_sec.ToString();
                }
                return "";
            }
        }
        /// <summary>
        /// Same guard as SensorLifeSeconds, then formatted as a duration by DateTimeUtils.
        /// </summary>
        public string SensorLifeFormatted
        {
            get
            {
                if (StatististicsVolatile != null && StatististicsVolatile.Value.working_sec != uint.MaxValue)
                {
                    return DateTimeUtils.TimeSpanSecondsToString(StatististicsVolatile.Value.working_sec);
                }
                return "";
            }
        }


        /// <summary>
        /// Linearization is offered only for sensors that IR reports as true.
        /// </summary>
        public override bool Linearizable
        {
            get
            {
                if (IR == true) return true;

                return false;
            }
        }
        /// <summary>
        /// True only for the six listed names; every other value, including ones outside the enum,
        /// gives false.
        /// </summary>
        public override bool IR
        {
            get
            {
                switch (NameEnum)
                {
                    case SENS_NAME_ENUM.SENS_TE25_P140: //16:
                    case SENS_NAME_ENUM.SENS_TE25_S140: //17:
                    case SENS_NAME_ENUM.SENS_TE23_M140: //18:
                    
                    case SENS_NAME_ENUM.SENS_AAS10P: //40:
                    case SENS_NAME_ENUM.SENS_AAS10V: //41:
                    case SENS_NAME_ENUM.SENS_AAS3000K25_M: //42:
                        return true;
                    default:
                        return false;
                }
            }
        }
        #endregion

        #region ISerializable

        /// <summary>
        /// Serializes the current struct, including edits made through the setters above; position
        /// and attached statistics are not included.
        /// </summary>
        public override byte[] ToRawByte()
        {
            return base.ToRawByte<DataStructs.SENSOR_DATA>(instance);
        }

        /// <summary>
        /// Copies through a byte round-trip. The copy re-derives Enabled from the status but starts
        /// with position 0 and no attached statistics.
        /// </summary>
        public override SensorLib Copy()
        {
            return new Sensor(ToRawByte());
        }

        /// <summary>
        /// Stores only the raw bytes under "Raw", which the deserialization constructor reads back.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Raw", ToRawByte());
        }
        #endregion

        /// <summary>
        /// Sets the 1-based slot used for display; 0 means unassigned and shows as "S---".
        /// </summary>
        public void SetPositionVolatile(byte position1Based)
        {
            _Position1Based = position1Based;
        }

        #region Attribute
        /// <summary>
        /// Holds the whole sensor record; everything serialized comes from here.
        /// </summary>
        private DataStructs.SENSOR_DATA instance;
        /// <summary>
        /// Wrapper over the id part of instance, built by the constructors from instance.id.
        /// </summary>
        protected SensorID sensorID;
        private byte _Position1Based;
        #endregion

        #region Constructor

        /// <summary>
        /// Decodes rawData into the struct, then wraps its id part. Null or empty data leaves the
        /// struct at default(DataStructs.SENSOR_DATA).
        /// </summary>
        public Sensor(byte[] rawData)
        {
            instance = FromRawByte<DataStructs.SENSOR_DATA>(rawData);
            sensorID = new SensorID(ref instance.id);
            Enabled = (instance.status == SENS_STATUS_ENUM.SENS_ABSENT) ? false : true;
        }

        /// <summary>
        /// Deserialization constructor matching GetObjectData; it runs the same steps as the
        /// byte-array constructor.
        /// </summary>
        public Sensor(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
        {
            byte[] rawData = (byte[])info.GetValue("Raw", typeof(byte[]));
            instance = FromRawByte<DataStructs.SENSOR_DATA>(rawData);
            sensorID = new SensorID(ref instance.id);
            Enabled = (instance.status == SENS_STATUS_ENUM.SENS_ABSENT) ? false : true;
        }
        #endregion

        #region Static

        /// <summary>
        /// Returns the index of the first Sensor in the list whose IsCOAmbientForAdE is true.
        /// Entries that are not Sensor are skipped, and a null list or no match gives
        /// GAS_INVALID_INDEX.
        /// </summary>
        public static byte COAmbientSensorIndexForAde(List<SensorLib> sensors)
        {
            byte ret = Configuration5.GAS_INVALID_INDEX;
            if (sensors != null)
            {
                for (byte i = 0; i < sensors.Count; i++)
                {
                    var sensor = sensors[i] as Sensor;
                    if (sensor != null && sensor.IsCOAmbientForAdE)
                    {
                        ret = i;
                        break;
                    }
                }
            }
            return ret;
        }
        #endregion
    }

    /// <summary>
    /// Get/set facade over a DataStructs.SENSOR_ID. Sensor mirrors its TableType and Firm writes
    /// into its own instance.id.
    /// </summary>
    public class SensorID
    {
        #region Members

        private DataStructs.SENSOR_ID instance;
        #endregion

        #region Constructor

        /// <summary>
        /// Stores the id struct passed in; every property reads and writes this stored field.
        /// </summary>
        public SensorID(ref DataStructs.SENSOR_ID i)
        {
            instance = i;
        }
        #endregion

        #region Properties

        public byte[] Firm
        {
            get { return instance.firm; }
            set
            {
                instance.firm = value;
            }
        }

        public SENS_NAME_ENUM SensorName
        {
            get { return instance.sensor_name; }
            set { instance.sensor_name = value; }
        }

        public byte SensorRevision
        {
            get { return instance.sensor_revision; }
            set { instance.sensor_revision = value; }
        }

        public ushort DateCode
        {
            get { return instance.date_code; }
            set { instance.date_code = value; }
        }

        public byte HWRevision
        {
            get { return instance.hw_revision; }
            set { instance.hw_revision = value; }
        }

        public SENS_TABLE_TYPE_ENUM TableType
        {
            get { return instance.table_type; }
            set { instance.table_type = value; }
        }

        public uint SernumManufact
        {
            get { return instance.serNumManuf; }
            set { instance.serNumManuf = value; }
        }

        public byte Day
        {
            get { return instance.day; }
            set { instance.day = value; }
        }

        public byte Month
        {
            get { return instance.month; }
            set { instance.month = value; }
        }

        public byte Year
        {
            get { return instance.year; }
            set { instance.year = value; }
        }

        public SENS_GAS_TYPE_ENUM Gas
        {
            get { return instance.gas; }
            set { instance.gas = value; }
        }

        public uint AdcSenZero
        {
            get { return instance.AdcSenZero; }
            set { instance.AdcSenZero = value; }
        }

        public uint AdcSenSpan
        {
            get { return instance.AdcSenSpan; }
            set { instance.AdcSenSpan = value; }
        }

        public uint AdcAuxZero
        {
            get { return instance.AdcAuxZero; }
            set { instance.AdcAuxZero = value; }
        }

        public uint AdcAuxSpan
        {
            get { return instance.AdcAuxSpan; }
            set { instance.AdcAuxSpan = value; }
        }

        public byte[] NdirSernum
        {
            get { return instance.ndir_sernum; }
            set { instance.ndir_sernum = value; }
        }

        public byte[] NdirHWRev
        {
            get { return instance.ndir_hw_rev; }
            set { instance.ndir_hw_rev = value; }
        }

        public uint SernumGalrelia
        {
            get { return instance.serNumGalrelia; }
            set { instance.serNumGalrelia = value; }
        }

        public SENS_TABLE_ENUM TableIndex
        {
            get { return instance.table; }
            set { instance.table = value; }
        }

        public byte Version
        {
            get { return instance.version; }
            set { instance.version = value; }
        }
        public ushort Crc16
        {
            get { return instance.crc16; }
            set { instance.crc16 = value; }
        }
        #endregion
    }

    /// <summary>
    /// Abstract base each sensor type implements for display and binding: name text, range, serial
    /// number, position, raw bytes and copy.
    /// </summary>
    public abstract class SensorLib : VComBindable
    {
        #region Virtual
        public abstract bool Enabled { get; set; }
        public abstract byte PositionVolatile1Based { get; }

        /// <summary>
        /// A position of 0 shows "S---"; otherwise "S" plus the number, so 3 gives "S3".
        /// </summary>
        public string PositionVolatile { get { if(PositionVolatile1Based <= 0) { return "S---"; } else { return "S" + PositionVolatile1Based.ToString(); } } }

        public abstract string GasDescription { get; }
        public abstract string NameOrDefault { get; }
        /// <summary>
        /// Lists and bindings that call ToString show the sensor name or the default placeholder.
        /// </summary>
        public override string ToString()
        {
            return NameOrDefault;
        }
        public abstract string Range { get; }

        public abstract string SerialNumManufact { get; }
        public abstract SensorLib Copy();
        #endregion

        public abstract byte[] ToRawByte();
        public abstract bool Linearizable { get; }
        public abstract bool IR { get; }
    }
}
