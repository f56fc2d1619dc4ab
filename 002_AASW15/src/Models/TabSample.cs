using System;
using System.Collections.Generic;
using System.Linq;
using MITEVEX.Lang.Core;
using System.ComponentModel;
using System.Threading.Tasks;
using MigraDocCore.DocumentObjectModel;
using Microsoft.Maui.Controls.Shapes;
using MITEVEX.Lang;
using SQLite;
using Newtonsoft.Json;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K0.Data.Analyzer;
using EllaLio.Core.K6.Data.Analyzer;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.Report;
using AASW15.Functions;
using sw.j1grpc;
using MITEVEX.J1Comm.Data;
using EllaLio.Core.Utils;

namespace AASW15.Models
{
    /// <summary>
    /// Database row for one analyzer sample. The sample bytes are decoded into SampleLib according
    /// to Family. Families without a decoder keep the bytes raw in _RawData and _RawDatacalc, and
    /// the getters rebuild the bytes from whichever form is present.
    /// </summary>
    [Table("MemorySlotSample")]
    public class TabSample : INotifyPropertyChanged
    {
        /// <summary>
        /// To attach to a print MeasureCollection instance.
        /// It is used to avoid to load the whole collection inside the DB app.
        /// It MUST be recreated always from the current AnalysisReport sample inside the app.
        /// </summary>
        [JsonProperty]
        List<PrintMeasure> _VolatilePrintMeasures;

        /// <summary>
        /// The family of analyzer from which the sample is extracted.<br/>
        /// It is mandatory for proper settings.<br/>
        /// Note: When setting a different type it will also update the raw data to the correct type.
        /// </summary>
        EllaLio.Core.Data.Analyzer.e_AnalyzerType _Family;

        /// <summary>
        /// It is an optimization to avoid to load inside the app the whole sample, not needed always (e.g. when loading all samples from a k0 memory dump)
        /// Every time a new sample is set (by the analyzer or by loading it from DB) a Family must be setted before the real data.
        /// </summary>
        byte[]? _RawData;

        /// <summary>
        /// It is an optimization to avoid to load inside the app the whole calculation, not needed always (e.g. when loading all samples from a k0 memory dump)
        /// Every time a new calculation is set (by the analyzer or by loading it from DB) a Family must be setted before the real data.
        /// </summary>
        byte[]? _RawDatacalc;

        /// <summary>
        /// Progress per il caricamento/trasferimento campione da app a sonda
        /// </summary>
        int _Progress;


        /// <summary>
        /// Visibilita della barra di progressione per il caricamento/trasferimento campione da app a sonda
        /// </summary>
        bool _ProgressVisible;

        /// <summary>
        /// Record Id, a progressive number related to database
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }

        /// <summary>
        /// Version of the <see cref="EllaLio.Core.Data.Analyzer.SampleLib.MemSlotStruct">MemSlotStruct</see> record
        /// </summary>
        public int VersionDB { get; set; }

        /// <summary>
        /// Memory Id
        /// </summary>
        [Indexed]
        public uint? MemoryId { get; set; }


        /// <summary>
        /// End to end Primary key to Intervento Id for ADE4
        /// </summary>
        public uint? InterventoId { get; set; }

        /// <summary>
        /// Number of sample got from the Analyzer
        /// </summary>
        public UInt32 Number { get; set; }

        /// <summary>
        /// This property is specifically used to show in UI the number
        /// and has an app-specific logic. The original field Number contains the
        /// true number of sample. It is GUARANTEED that the order of samples is respected.
        /// </summary>
        public string NumberForUI
        {
            // Built from Number and Type. For non-J1 families Type comes from SampleLib, so the
            // label depends on Family and RawData having been set.
            get
            {
                return EllaLio.Core.Utils.Globalization.AuxiliaryMeasureTitle(Number, Type);
            }
        }

        /// <summary>
        /// Date-Time of sample got from the Analyzer
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Date formatted as string without year (LANG based)
        /// </summary>
        [Ignore, JsonIgnore]
        public string DateFormatted
        {
            get
            {
                // Uses the language manager culture on each read. No change event is raised when
                // the culture changes.
                return MITEVEX.Lang.DateTimeUtils.ToDateTimeString(Date, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name, " ");
            }
        }

        /// <summary>
        /// Date formatted as string without year (LANG based)
        /// </summary>
        [Ignore, JsonIgnore]
        public string DateOnlyFormatted
        {
            get
            {
                return MITEVEX.Lang.DateTimeUtils.ToDateString(Date, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name);
            }
        }

        /// <summary>
        /// The family of analyzer from which the sample is extracted.<br/>
        /// It is mandatory for proper settings.<br/>
        /// Note: When setting a different type it will also update the raw data to the correct type.
        /// </summary>
        public e_AnalyzerType Family
        {
            get => _Family;
            // Property setters can run in any order, for example when the row is filled from the
            // database. Bytes assigned before Family were stored undecoded in the raw fields.
            set
            {
                _Family = value;
                if (RawData is not null && SampleLib is null)
                {
                    // This self-assignment is not a no-op: it runs the RawData setter again, so
                    // the stored bytes are decoded for the new family.
                    RawData = RawData;
                }
                // Runs after the sample branch because the RawDataCalc setter writes into
                // SampleLib.Calculation. It is skipped while SampleLib is null and when a
                // calculation is already decoded.
                if (RawDataCalc is not null && SampleLib is not null && SampleLib.Calculation is null)
                {
                    RawDataCalc = RawDataCalc;
                }
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so changes made by one caller are seen by
        /// later callers.
        /// </summary>
        public List<PrintMeasure> VolatilePrintMeasures() => _VolatilePrintMeasures;

        /// <summary>
        /// Shortcut property that extracts the intact Sample object (not optimized - complete) 
        /// This property is not intended to be persistent except for single sample saving AFTER setting an analyzer Type
        /// For any other use there is <see cref="AASW15.Models.TabDashboard.SetSampleByte(byte[], sw.j1grpc.AnalysisType)">TabDashboard.SetSampleByte()</see> and <see cref="AASW15.Models.TabDashboard.SetCalculationByte(byte[])">SetCalculationByte()</see>
        /// </summary>
        [Ignore, JsonIgnore]
        public Sample SampleLib { get; private set; }

        /// <summary>
        /// Converts the sample array of bytes received from the analyzer in an instance of Sample object.<br/>
        /// </summary>
        public byte[] RawData
        {
            get
            {
                // Once decoded, the bytes are rebuilt from SampleLib, so changes made to that
                // object appear here and _RawData is not read. The cast assumes the decoded sample
                // is a MemorySlotSampleLib.
                if (SampleLib is not null)
                {
                    return ((MemorySlotSampleLib)SampleLib).ToRawByte(); // For sample set earlier as Sample object
                }
                else
                {
                    return _RawData; // For sample loaded from db and before converted with previous setter method
                }
            }
            set
            {
                // For K0, K2 and K6 only SampleLib is set, and _RawData keeps its previous
                // content. Any other family, including an unset one, clears SampleLib and keeps
                // the bytes as given.
                switch (Family)
                {
                    case EllaLio.Core.Data.Analyzer.e_AnalyzerType.K0:
                        SampleLib = new K0Sample(value);
                        break;
                    case EllaLio.Core.Data.Analyzer.e_AnalyzerType.K2:
                        SampleLib = new K2Sample(value);
                        break;
                    case EllaLio.Core.Data.Analyzer.e_AnalyzerType.K6:
                        SampleLib = new K6Sample(value);
                        break;
                    default:
                        SampleLib = null;
                        _RawData = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Converts the calculation array of bytes received from the analyzer in an instance of Calculation object.
        /// </summary>
        public byte[] RawDataCalc
        {
            get
            {
                if (SampleLib?.Calculation is not null)
                {
                    return SampleLib.Calculation.ToRawByte(); // For sample set earlier as Sample object
                }
                else
                {
                    return _RawDatacalc; // For sample loaded from db and before converted with previous setter method
                }
            }
            set
            {
                // For K0, K2 and K6 this writes into SampleLib, so RawData must be assigned first.
                // While SampleLib is null these branches throw NullReferenceException.
                switch (Family)
                {
                    case EllaLio.Core.Data.Analyzer.e_AnalyzerType.K0:
                        SampleLib.Calculation = new K0Calculation(value);
                        break;
                    case EllaLio.Core.Data.Analyzer.e_AnalyzerType.K2:
                        SampleLib.Calculation = new K2Calculation(value);
                        break;
                    case EllaLio.Core.Data.Analyzer.e_AnalyzerType.K6:
                        SampleLib.Calculation = new K6Calculation(value);
                        break;
                    default:
                        // Families without a decoder drop any decoded calculation, so the getter
                        // falls back to the raw bytes stored here.
                        if (SampleLib is not null)
                            SampleLib.Calculation = null;
                        _RawDatacalc = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Version of the <see cref="EllaLio.Core.Data.Analyzer.SampleLib.MemSlotStruct">MemSlotStruct</see> record
        /// </summary>
        public byte VersionSample { get; set; }

        /// <summary>
        /// Version of the <see cref="EllaLio.Core.Data.Analyzer.SampleLib.MemSlotStruct">MemSlotStruct</see> record
        /// </summary>
        public byte VersionCalculation { get; set; }

        /// <summary>
        /// Indicates whether the sample contains a QR string or a traditional K-memory string
        /// </summary>
        public bool IsQrSample { get; set; }

        /// <summary>
        /// Actual QR code if <see cref="IsQrSample"/> is true
        /// </summary>
        public string QrRaw { get; set; }

        /// <summary>
        /// Operator notes
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// J1 analysis type written at analysis time.
        /// </summary>
        public sw.j1grpc.AnalysisType J1Type { get; set; }

        /// <summary>
        /// Raw string report (for backups)
        /// </summary>
        public string J1Report { get; set; }

        /// <summary>
        /// Parallel table AASW15 <see cref="AASW15.Models.TabAnalysis"/>
        /// <c>Primary key</c> (SQLite.PrimaryKey and SQLite.AutoIncrement)<br/>
        /// </summary>
        public uint J1IdAnalysis { get; set; }

        /// <summary>
        /// Parallel table AASW15 <see cref="AASW15.Models.TabIntervento"/>
        /// <c>Primary key</c> (SQLite.PrimaryKey and SQLite.AutoIncrement)<br/>
        /// </summary>
        public uint J1IdIntervento { get; set; }

        /// <summary>
        /// J1 samples are not decoded, so their type is the stored J1Type. Other families read the
        /// type from SampleLib and yield null while it is null.
        /// </summary>
        public sw.j1grpc.AnalysisType? Type
        {
            get
            {
                if (_Family == EllaLio.Core.Data.Analyzer.e_AnalyzerType.J1)
                    return J1Type;

                return ((MemorySlotSampleLib)SampleLib)?.Type;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TabSample()
        {
            // SQLite-net also calls this constructor when reading rows and then assigns the stored
            // columns, so this value only survives for newly created samples.
            VersionDB = Functions.Constants.VERSION_DB_SCHEMA;
            _VolatilePrintMeasures = new List<PrintMeasure>();
            VersionCalculation = VersionSample = 0;
            Notes = string.Empty;
        }

        /// <summary>
        /// Constructor from memory dump
        /// </summary>
        /// <param name="sample">A sample slot converted from memory</param>
        public TabSample(TabCustomer parent, MemorySlotSampleLib sample, UInt32 number, DateTime date, byte[] sampleRaw, byte sampleVersion, byte[] calculationRaw, byte? calculationVersion, string notes): this()
        {
            // Family goes first so RawData decodes at once. RawData comes before RawDataCalc
            // because the calculation setter needs SampleLib.
            Family = parent.Family;
            MemoryId = parent.Id;
            Number = number;
            Date = date;
            RawData = sampleRaw;
            VersionSample = sampleVersion;
            RawDataCalc = calculationRaw;
            // A null version leaves the 0 set by the parameterless constructor.
            if (calculationVersion.HasValue) VersionCalculation = (byte)calculationVersion;
            IsQrSample = false;
            QrRaw = null;
            Notes = notes;
            // J1 fields are filled only for J1 samples. Type reads J1Type for the J1 family, so it
            // has to be set here.
            if (sample is J1Sample j)
            {
                J1Type = ((MemorySlotSampleLib)j).Type;
                J1IdAnalysis = j.IdTabAnalysis;
                J1Report = j.J1ReportStringone;
            }
        }

        /// <summary>
        /// Constructor from QR code
        /// </summary>
        /// <param name="number"></param>
        /// <param name="date"></param>
        /// <param name="qrRaw"></param>
        /// <param name="sampleVersion"></param>
        /// <param name="notes"></param>
        public TabSample(TabCustomer parent, UInt32 number, DateTime date, string qrRaw, byte sampleVersion, string notes): this()
        {
            // No raw bytes are assigned, so SampleLib stays null and Type is null unless Family is
            // J1.
            Family = parent.Family;
            MemoryId = parent.Id;
            Number = number;
            Date = date;
            IsQrSample = true;
            QrRaw = qrRaw;
            VersionSample = sampleVersion;
            Notes = notes;
        }

        /// <summary>
        /// Initializes the _VolatilePrintMeasures with actual file extracted inside the app
        /// This means is not acorded to what is written in this->RawData. We save the whole MeasureCollection only
        /// of tailoring, caustic or average samples (for all other case only sample and no calculation)
        /// </summary>
        /// <param name="meas"></param>
        public void SetVolatileMeasures(List<PrintMeasure> meas)
        {
            // Replaces the list by reference without copying it. A null argument makes
            // VolatilePrintMeasures return null.
            _VolatilePrintMeasures = meas;
        }

        #region Progress bar

        /// <summary>
        /// Progress per il caricamento/trasferimento campione da app a sonda
        /// </summary>
        [Ignore, JsonIgnore]
        public int Progress
        {
            get
            {
                return _Progress;
            }
            // Repeating the current value does nothing. Values 0 to 99 show the bar and 100 hides
            // it. Values outside 0..100 hide the bar and leave the stored value unchanged, so 40
            // then 150 keeps 40 with the bar hidden.
            private set
            {
                if (_Progress != value)
                {
                    if ((value >= 0) && (value <= 100))
                    {
                        _Progress = value;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Progress"));

                        // Show only if progress is less than %100
                        this.ProgressVisible = (value < 100) ? true : false;
                    }
                    else
                    {
                        this.ProgressVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Visibilita della barra di progressione per il caricamento/trasferimento campione da app a sonda
        /// </summary>
        [Ignore, JsonIgnore]
        public bool ProgressVisible
        {
            get
            {
                return _ProgressVisible;
            }
            set
            {
                if (_ProgressVisible != value)
                {
                    _ProgressVisible = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProgressVisible"));
                }
            }
        }

        /// <summary>
        /// Public way to report progress, since the setter is private. Exceptions thrown by
        /// PropertyChanged handlers are swallowed here so they never reach the caller.
        /// </summary>
        public void ProgressUpdate(int progress)
        {
            try
            {
                this.Progress = progress;
            }
            catch (Exception)
            {

            }
        }

        #endregion

        /// <summary>
        /// Raised only for Progress and ProgressVisible. Other properties change without
        /// notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
