/*
 * Declares fixed-size, byte-packed structs and length constants that describe binary records, so
 * they can be converted to and from raw byte buffers with System.Runtime.InteropServices
 * marshalling. Larger records are built from smaller ones: EEPCONFIGURATION chains sixteen
 * configuration blocks, MEMORY combines CONDITIONS, three ANALYSIS records and extra EEREP values,
 * and TIMEDATE pairs TIME with DATE. DATE and TIMEDATE also convert to and from System.DateTime.
 * The only shared state is the static read-only label character map.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using EllaLio.Core.Data;
using EllaLio.Core.Data.Analyzer;

// ReSharper disable InconsistentNaming

namespace EllaLio.Core.K1;

/// <summary>
/// Serves only as a container for nested record types and constants; it has no instance state, so
/// nothing needs to be created or called in any order.
/// </summary>
public class K1DataStructs
{
    /// <summary>
    /// Three, the same count as the ANALYSIS entries held in MEMORY.analysis.
    /// </summary>
    public const int K1_SENSORS_COUNT = 3;
    /// <summary>
    /// Byte lengths of packed records. Where a matching struct appears below, its Size attribute
    /// carries the same number: CONDITIONS 24, VERSIONDATA 139, EEPCALSENCALIB 42, COMBUSTIBLE 128
    /// and EEREP 8.
    /// </summary>
    public const int STRUCT_K1_EEP_LENGTH = 8;
    public const int STRUCT_K1_SNAP_RESPONSE_LENGTH = 56;
    public const int STRUCT_K1_EEPCALSENCALIB_LENGTH = 42;
    public const int STRUCT_K1_VERSION_DATA_LENGTH = 139;
    public const int STRUCT_K1_CONDITIONS_LENGTH = 24;
    /// <summary>
    /// 266 = TIMEDATE (10) + 32 EEREP measures × 8 bytes.
    /// </summary>
    public const int STRUCT_K1_ANALYSIS_LENGTH = 266;
    /// <summary>
    /// 1080 = CONDITIONS 24 + 3 × ANALYSIS 266 (798) + 17 × EEREP 8 (136) + 122 free bytes.
    /// </summary>
    public const int STRUCT_K1_MEMORY_LENGTH = 1080;
    public const int STRUCT_K1_COMBUSTIBLE_LENGTH = 128;
    public const int STRUCT_K1_DATAOUTPUT_LENGTH = 392;
    /// <summary>
    /// The label map below has 32 entries, so each five-bit value 0..31 picks one character, e.g.
    /// 27 → 'R' (10 is 'A', plus 17).
    /// </summary>
    public const int K1_LABEL_ENCODED_CHARACTERS_COUNT = 26;

    // 0 -> '0' / 1 -> '1' / ... / 10 -> 'A' / 11 -> 'B' / ... / 31 -> 'V'
    public static readonly List<char> K1_LABEL_MAP = new List<char>
    {
        '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
        'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J',
        'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T',
        'U', 'V',
    };

    //EEPCFG
    public const int STRUCT_K1_EEPCONFIGURATION_LENGTH_4 = 4604;
    /// <summary>
    /// EEPCONFIGURATION uses this 256-byte block twice, as manuf and as dealr.
    /// </summary>
    public const int STRUCT_K1_EEPCFGMANUF0_LENGTH = 256;
    public const int STRUCT_K1_EEPCFGCOMBUSER_LENGTH = 128;

    //EEREP
    public const int STRUCT_K1_EEREP_LENGTH = 8;

    public const int INFOSERVICE_STRING_LEN = 48;
    public const int PRINTER_STRING_LEN = 48;
    /// <summary>
    /// COMBUSTIBLE.name is 49 bytes, one more than this length.
    /// </summary>
    public const int COMBUSTIBLE_STRING_LEN = 48;
    /// <summary>
    /// EEPCFGMANUF0.model and slogan, and the model and slogan arrays in VERSIONDATA, are 21 bytes,
    /// one more than this maximum.
    /// </summary>
    public const int MODEL_LEN_MAX = 20;

    /// <summary>
    /// EEPCFGPRINTER.btPrinter_mac is 13 bytes, one more than this length.
    /// </summary>
    public const int BT_ASCII_MAC_LENGTH = 12;

    /// <summary>
    /// Pack = 1 puts the fields at offsets 0, 1, 2, 3 and 5, so the two ushorts sit unaligned and
    /// the total is exactly 7 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 7)]
    public struct DATE
    {
        public byte dayMonth;
        public byte dayWeek;
        public byte month;
        public ushort dayYear;
        public ushort year;

        /// <summary>
        /// Builds a date-only DateTime from year, month and dayMonth; dayWeek and dayYear are not
        /// read.
        /// </summary>
        public DateTime ToDateTime()
        {
            // Fallback result: if the stored fields do not form a valid date, the constructor
            // below throws, the exception is swallowed, and the caller gets the current local date
            // and time rather than an error.
            DateTime dt = DateTime.Now;
            try
            {
                // E.g. year 2023, month 2, dayMonth 30 throws ArgumentOutOfRangeException, so the
                // method returns DateTime.Now.
                dt = new DateTime(this.year, this.month, this.dayMonth);
            }
            catch
            {
            }

            return dt;
        }
    }

    /// <summary>
    /// TIME comes first and takes 3 bytes, then DATE takes 7, which gives the 10-byte size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 10)]
    public struct TIMEDATE
    {
        public TIME time;
        public DATE date;

        public DateTime ToDateTime()
        {
            DateTime dt = DateTime.Now;
            try
            {
                // Every invalid part, such as hrs 24 or month 0, makes the constructor throw, and
                // the result falls back to DateTime.Now.
                dt = new DateTime(this.date.year, this.date.month, this.date.dayMonth, this.time.hrs, this.time.min,
                    this.time.sec);
            }
            catch
            {
            }

            return dt;
        }


        /// <summary>
        /// Copies only year, month, day, hour, minute and second; date.dayWeek and date.dayYear
        /// stay 0 and milliseconds are dropped.
        /// </summary>
        public static TIMEDATE FromDateTime(DateTime datetime)
        {
            var team = new TIMEDATE();
            team.date.year = (ushort)datetime.Year;
            team.date.month = (byte)datetime.Month;
            team.date.dayMonth = (byte)datetime.Day;
            team.time.hrs = (byte)datetime.Hour;
            team.time.min = (byte)datetime.Minute;
            team.time.sec = (byte)datetime.Second;
            return team;
        }
    }

    
    /// <summary>
    /// Declared sizes add up exactly: 256+256+64+256+512+64+64+128+512+32+16+64+256+32+32+512 =
    /// 3056 bytes of blocks, plus 1548 free bytes, gives 4604, matching
    /// STRUCT_K1_EEPCONFIGURATION_LENGTH_4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 4604)]
    public struct EEPCONFIGURATION //(Size = 4604)
    {
        public EEPCFGMANUF0 manuf;
        public EEPCFGMANUF0 dealr;
        public EEPCFGINSTRUMENT instrumentDef;
        public EEPCFGANALYSIS analysisDef;
        public EEPCFGPRINTER printerUser;
        public EEPCFGTIGHTNESS tightness;
        public EEPCFGMEMORY memory;
        public EEPMAINTENANCE maintenance;
        public EEPCFGINFOSERVICE infoService;
        public EEPCFGPITOT pitot;
        public EEPCFGBURNERPWR burnerPwr;
        public EEPCFGINSTRUMENT instrumentUser;
        public EEPCFGANALYSIS analysisUser;
        public EEPCFGALARM alarmUser;
        public EEPCFGALARM alarmDef;
        public EEPCFGPRINTER printerDef;
        /// <summary>
        /// Fills the 1548 bytes that are left so the record reaches its full 4604-byte length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1548)]
        public byte[] free;

        /// <summary>
        /// Sets every block to its default value and sizes free to its marshalled length. The
        /// nested blocks are created with default values, so their own array fields stay null until
        /// they are filled.
        /// </summary>
        public EEPCONFIGURATION(bool bugfix)
        {
            this.manuf = new EEPCFGMANUF0();
            this.dealr = new EEPCFGMANUF0();
            this.instrumentDef = new EEPCFGINSTRUMENT();
            this.analysisDef = new EEPCFGANALYSIS();
            this.printerUser = new EEPCFGPRINTER();
            this.tightness = new EEPCFGTIGHTNESS();
            this.memory = new EEPCFGMEMORY();
            this.maintenance = new EEPMAINTENANCE();
            this.infoService = new EEPCFGINFOSERVICE();
            this.pitot = new EEPCFGPITOT();
            this.burnerPwr = new EEPCFGBURNERPWR();
            this.instrumentUser = new EEPCFGINSTRUMENT();
            this.analysisUser = new EEPCFGANALYSIS();
            this.alarmUser = new EEPCFGALARM();
            this.alarmDef = new EEPCFGALARM();
            this.printerDef = new EEPCFGPRINTER();
            this.free = new byte[1548];
        }
    }

    /// <summary>
    /// Holds the time, altitude, air humidity, fuel and datalogger mode; the trailing 7 free bytes
    /// pad the record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 24)]
    public struct CONDITIONS
    {
        public TIMEDATE timeDate;
        /// <summary>
        /// A one-element ByValArray of float marshals to the same 4 bytes as a plain float. It is
        /// private, so code reads and writes it through Altitude.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        private float[] altitude;

        public byte RHair;

        public CombustibleEnum combustible;
        public DataloggerMode datalogger_mode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public byte[] free;

        /// <summary>
        /// Exposes the stored float altitude as an int.
        /// </summary>
        public int Altitude
        {
            get
            {
                // Also covers the null array in a default CONDITIONS, which yields 0.
                if (this.altitude is { Length: > 0 })
                {
                    // The cast truncates toward zero, e.g. 152.7 becomes 152 and -3.9 becomes -3.
                    return (int)this.altitude[0];
                }

                return 0;
            }
            set
            {
                // Allocates a fresh one-element array when the field is null or has the wrong
                // length, so the write below never goes out of range.
                if (this.altitude?.Length != 1)
                {
                    this.altitude = new float[1];
                }

                this.altitude[0] = value;
            }
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 266)]
    public struct ANALYSIS
    {
        public TIMEDATE timeDate;

        /// <summary>
        /// 32 slots of 8 bytes each make up 256 of the record's 266 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public EEREP[] measures;
    }

    /// <summary>
    /// Describes a fuel with its name, id, phase and ten float coefficients, each stored as a
    /// one-element array that marshals to 4 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 128)]
    public struct COMBUSTIBLE
    {
        /// <summary>
        /// 49 bytes, COMBUSTIBLE_STRING_LEN plus one.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
        public byte[] name;

        public CombustibleEnum number;
        public COMB_PHASE_ENUM phase;


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] A1;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] A2;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] B;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] CO2t;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] LHV;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] HHV;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] m_air;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] m_H2O;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] Vgas_dry;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] rho;

        /// <summary>
        /// As in the EEPCFG blocks, status, version and initialized bytes and a free pad come
        /// before the crc16 field, which is declared last.
        /// </summary>
        public byte status;
        public byte version;
        public ushort translation;
        public byte initialized;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public byte[] free;
        public ushort crc16;
    };


    /// <summary>
    /// Embedded as EEPCFGMANUF0.cfgBrand. VERSIONDATA repeats its dealer, trademark, analysis and
    /// tightness fields in the same order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 16)]
    public struct EEPBRAND
    {
        public DEALER_ENUM dealer;
        public TRADEMARK_ENUM trademark;
        public AnalysisEnum analysisType;
        public TightnessCountryEnum tightnessType;
        public CombustibleTypeEnum combType;
        public byte effHHV; //0-lhv, 1-hhv
        public byte status; //ok/nok
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public byte[] free;
    }


    /// <summary>
    /// Holds a serial number, four float parameters, sensor code and model, then the
    /// status/version/initialized/free/crc trailer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 42)]
    public struct EEPCALSENCALIB //(Size = 42)
    {
        public uint sn;
        public float parA;
        public float parB;
        public float parC;
        public float parD;
        public SensorCode code;
        public SensorModel model;

        public byte status; //OK NOK
        public byte version;
        public byte initialized;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public byte[] free;

        public ushort crc;
    }

    /// <summary>
    /// EEPCONFIGURATION carries two copies, alarmUser and alarmDef.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 32)]
    public struct EEPCFGALARM //(Size = 32)
    {
        public MeasureType type;
        public AlarmModeEnum mode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] value;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] valueO2;

        public byte status;
        public byte version;
        public byte initialized;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] free;
        public ushort crc16;
    }

    /// <summary>
    /// EEPCONFIGURATION carries two copies, analysisDef and analysisUser, each 256 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 256)]
    public struct EEPCFGANALYSIS //(Size = 256)
    {
        public byte rSet; //(riservatezza)
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public float[] refO2;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] NOx_ratio;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] altitude;

        public ushort cleanTime;
        public ushort autozeroTime;
        public ushort autozeroPeriod;
        public AutozeroModeEnum autozero_mode;
        public AnalysisZoomEnum analysis_zoom;
        public AnalysisPageEnum analysis_page;
        public CombustibleEnum combustible;
        public byte RHair;

        /// <summary>
        /// 32 entries, the same count as ANALYSIS.measures and EEPCFGPRINTER.reportList.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public MeasureType[] analysis_list;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public MeasUnitType[] unit;

        public byte TairSource;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] Tair;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] TcompUni10845;

        public byte status;

        public byte version;

        public byte initialized;

        public DraftInletEnum draftInlet;

        public byte CO_protection;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] CO_protection_limit;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 104)]
        public byte[] free;
        public ushort crc16;
    }


    /// <summary>
    /// The smallest block in EEPCONFIGURATION, at 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 16)]
    public struct EEPCFGBURNERPWR //(Size = 16)
    {
        public byte rSet;
        public ushort thermal_pwr_time;
        public ThermalPwrModeEnum thermal_pwr_mode;
        public ThermalPwrTypeEnum thermal_pwr_type;

        public byte status;
        public byte version;
        public byte initialized;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] free_1;
        public ushort crc16;
    }

    /// <summary>
    /// 294 + 5 + 3 + 208 + 2 = 512 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 512)]
    public struct EEPCFGINFOSERVICE //(Size = 512)
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 294)]
        public byte[] str;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] fakeFwVersion;

        public byte status;
        public byte version;
        public byte initialized;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 208)]
        public byte[] free;
        public ushort crc16;
    }

    /// <summary>
    /// EEPCONFIGURATION carries two copies, instrumentDef and instrumentUser.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 64)]
    public struct EEPCFGINSTRUMENT //(Size = 64)
    {
        public BtStatus btOn; //Bt ON/OFF
        public BtDetectEnum btDetect;
        public BuzzerEnum buzzer;

        public Language language;
        public byte brightness; //brightness (0-100%)
        public byte contrast; //contrast (0-100%)
        public byte status;

        public byte version;
        public ClockEnum clockFormat;
        public DateEnum dateFormat;
        public byte initialized;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 51)]
        public byte[] free;
        public ushort crc16;
    }

    /// <summary>
    /// The same layout serves both the manuf and the dealr block of EEPCONFIGURATION.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 256)]
    public struct EEPCFGMANUF0 //(Size = 256)
    {
        public uint snInstrument;


        public PRODUCT_FAMILY_ENUM snFamily;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] freeFamily;

        /// <summary>
        /// Eight ushorts, 16 bytes in all.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ushort[] password;

        /// <summary>
        /// 21 bytes, MODEL_LEN_MAX plus one.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] model;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] slogan;

        //brand dependent parameters
        public EEPBRAND cfgBrand;

        public EEPENABLECFG CfgEnable;

        public byte status;
        public byte version;
        public byte initialized;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 137)]
        public byte[] free;
        public ushort crc16;
    }

    /// <summary>
    /// Holds the datalogger mode, eight ushort periods and a memory count, followed by the shared
    /// trailer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 64)]
    public struct EEPCFGMEMORY //(Size = 64)
    {
        public byte rSet;
        public DataloggerMode datalogger_mode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ushort[] datalogger_period;

        public byte memory_num;
        public byte status;
        public byte version;
        public byte initialized;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public byte[] free;
        public ushort crc16;
    }

    /// <summary>
    /// Holds the Pitot factor as a one-element float array, plus the gas and thermocouple
    /// selections.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 32)]
    public struct EEPCFGPITOT //(Size = 32)
    {
        public byte rSet;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] pitot_K;
        public PitotGasEnum pitot_gas;
        public PitotTckEnum pitot_TcK;

        public byte status;
        public byte version;
        public byte initialized;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] free_1;
        public ushort crc16;
    }

    /// <summary>
    /// EEPCONFIGURATION carries two copies, printerUser and printerDef, each 512 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 512)]
    public struct EEPCFGPRINTER //(Size = 512)
    {
        public byte rSet;

        //consts
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 294)]
        public byte[] header;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public MeasureType[] reportList;

        public ReportTypeEnum reportType;
        public PrinterTypeEnum printerType;
        public PrinterModelEnum printerModel;
        public ReportDateTimeEnum reportDatetime;
        public uint printerNumRows;
        public ushort reportNumber; //n prossimo rapp
        public byte qrCodeSelectable;

        /// <summary>
        /// 13 bytes, one more than BT_ASCII_MAC_LENGTH.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
        public byte[] btPrinter_mac;

        public byte status;
        public byte version;
        public byte initialized;
        public IrSpeedEnum printerSpeed;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 155)]
        public byte[] Free;

        public ushort crc16;
    }

    /// <summary>
    /// Holds the tightness test setup: set volume, eight stabilization bytes, eight test ushorts,
    /// then type, gas, diameter and pressure fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 64)]
    public struct EEPCFGTIGHTNESS //(Size = 64)
    {
        public byte rSet;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] VolSet;

        //consts
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] tightnessStab;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ushort[] tightnessTest;

        public TightnessTypeEnum tightnessType;
        public TightnessCombEnum tightnessComb;
        public TightnessGasEnum tightnessGas;
        public Uni11137Type testType;
        public byte volumeType;
        public byte materialType;
        public byte stDiameter;
        public byte coDiameter;
        public byte peDiameter;
        public byte status;
        public byte version;
        public byte initialized;
        /// <summary>
        /// Marshalling lays out private fields in declared order just like public ones, so these
        /// two keep their place in the 64-byte record.
        /// </summary>
        private TightnessInstal iInstal;
        private TightnessSpecie iSpecie;
        public float pService;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public byte[] Free;
        public ushort crc16;
    }

    /// <summary>
    /// Embedded as EEPCFGMANUF0.CfgEnable; its ushort and uint masks are read as raw bits.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 32)]
    public struct EEPENABLECFG //(Size = 32)
    {
        //enable sensor used at pos 1,2,3
        public ushort enSensorPos;
        public ushort enComm;
        public ushort enHw;
        public EEpEnableMeas enMeas;
        public EEpEnablePrint enPrint;
        public EEpEnableMenu enMenu;
        public byte status;

        //Debug cfg
        public uint enDebug;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
        public byte[] free;
    }

    /// <summary>
    /// logoDimX and logoDimY come before a 64 × 32 = 2048-byte bitmap. This record is not part of
    /// EEPCONFIGURATION.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 2304)]
    public struct EEPLOGO //(Size = 2304)
    {
        public byte logoDimX;
        public byte logoDimY;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64 * 32)]
        public byte[] logo;
        public uint snFamily;
        public EEPLOGOTEXT text;
        public DEALER_ENUM dealer;
        public LogoModeEnum mode;
        public byte status;
        public byte version;
        public byte initialized;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 217)]
        public byte[] free;
        public ushort crc16;
    }

    /// <summary>
    /// Embedded as EEPLOGO.text; the 21-byte str matches the model and slogan length.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 26)]
    public struct EEPLOGOTEXT //(Size = 26)
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] str;

        public LogoFont font;

        public uint pos;
    }

    /// <summary>
    /// Carries three DATE values (date, calib_expire, calib_expire_remind), each 7 bytes, along
    /// with work-time counters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 128)]
    public struct EEPMAINTENANCE //(Size = 128)
    {
        public byte rSet;
        public IDNZIVCODE ziv_code;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] memoryStatus;
        public uint work_time;
        public uint work_time_partial;
        public ushort wdt_form;
        public ushort wdt_cmd;
        public byte notice;
        public byte wdt_state;
        public DATE date;
        public byte status;

        public byte version;
        public byte initialized;
        public DATE calib_expire;
        public DATE calib_expire_remind;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 46)]
        public byte[] free;
        public ushort crc16;
    }

    /// <summary>
    /// 4 + 1 + 1 + 1 + 1 = 8 bytes, matching STRUCT_K1_EEREP_LENGTH.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 8)]
    public struct EEREP
    {
        public float value;
        public byte decimalDigits;
        public byte status;
        public byte type; //MeasurementType

        /// <summary>
        /// A private pad byte that is still marshalled, so the record stays at 8 bytes.
        /// </summary>
        private byte free;
    }


    /// <summary>
    /// Unlike the other records, this one has no StructLayout attribute, so marshalling uses
    /// default sequential layout and default packing instead of Pack = 1.
    /// </summary>
    public struct EEpDataStats
    {
        public uint working_secs; //work time
        public uint charge_cycles; //number of  cycles

        public uint charging_secs; //Time spent charging
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] analysisNum;

        public uint draftNum; //storico output analisi
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] tightnessNum;

        public uint working_days;

        public DATE last_powerup;


        /// <summary>
        /// Twelve Measure entries, each with min, max and average statistics.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public Measure[] measures;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 49)]
        public byte[] free;

        public byte version;
        public byte initialized;
        public ushort crc16;
    }


    /// <summary>
    /// 3 + 7 + 5 + 4 + 3 + 3 = 25 bytes, all raw byte arrays.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 25)]
    public struct IDNZIVCODE //(Size = 25)
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] idn_manuf;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public byte[] idn_prod_code;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] idn_sernum;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] idn_test_center;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] idn_calib_month;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] idn_calib_year;
    }


    /// <summary>
    /// One stored record: its conditions, three ANALYSIS blocks and 17 auxiliary EEREP values; see
    /// STRUCT_K1_MEMORY_LENGTH for the byte total.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 1080)]
    public struct MEMORY //(Size = 1080)
    {
        public CONDITIONS conditions;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ANALYSIS[] analysis;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public EEREP[] analysisAux;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 122)]
        public byte[] free;
    }

    /// <summary>
    /// Holds min, max and average as one-element float arrays, each marshalled as 4 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 36)]
    public struct Measure //(Size = 36)
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] min;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] max;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] avg;

        public uint working;
        public MeasureType measType;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public float[] IsAzFail;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public byte[] free;
    }

    /// <summary>
    /// The fields run seconds, minutes, hours in ascending order, which is the reverse of the usual
    /// reading order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 3)]
    public struct TIME
    {
        public byte sec;
        public byte min;
        public byte hrs;
    }


    /// <summary>
    /// Holds a manufacturer set and a dealer set of identity fields in the same order as
    /// EEPCFGMANUF0 (without password) followed by EEPBRAND's first four fields, then single bytes
    /// for the logo, the sensors and each configuration block.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 139)]
    public struct VERSIONDATA //(Size = 139)
    {
        public ushort vcomProtocol;
        public uint manufSnInstrument;
        public PRODUCT_FAMILY_ENUM manufSnFamily;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] freeManufFamily;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] manufModel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] manufSlogan;
        public DEALER_ENUM manufDealer;
        public TRADEMARK_ENUM manufTrademark;
        public AnalysisEnum manufAnalysis;
        public TightnessCountryEnum manufTightness;
        public uint dealerSerialNumber;
        public PRODUCT_FAMILY_ENUM dealerSnFamily;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] freeDealerFamily;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] dealerModel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] dealerSlogan;
        public DEALER_ENUM dealerDealer;
        public TRADEMARK_ENUM dealerTrademark;
        public AnalysisEnum dealerAnalysis;
        public TightnessCountryEnum dealerTightness;

        public byte logoVersion;
        public byte calibSenId;

        public byte calibSenCalOnSite;
        public byte calibSenCalib;

        /// <summary>
        /// One byte per configuration block, named and ordered like the blocks of EEPCONFIGURATION,
        /// with a single byte for alarms.
        /// </summary>
        public byte cfgManuf;
        public byte cfgDealer;
        public byte cfgInstrument;
        public byte cfgAnalysis;
        public byte cfgPrinter;
        public byte cfgTightness;
        public byte cfgMemory;
        public byte cfgMaintenance;
        public byte cfgInfoService;
        public byte cfgPitot;
        public byte cfgBurnerPwr;
        public byte cfgAlarm;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
        public byte[] free;
    }
};
