/*
 * Stores one customer memory slot in the SQLite table MemorySlot, holding customer, operator and
 * boiler details together with the analyzer data needed to rebuild reports. The analyzer objects
 * Record, Config5, Fuels and Sensors are not columns themselves; they are persisted through the
 * RawData, RawDataConfig5, RawDataFuels and RawDataSensors byte properties, whose setters decode
 * according to Family, so Family must already hold its final value when those setters run. Reports
 * come from PrintGenerationChemist for non-J1 slots (from the obsolete JSON, a QR sample or the
 * stored record) and from PrintGenerationJ1, which rebuilds a J1Record from site, intervention and
 * sample rows. ToKRecordForUpload goes the other way, turning a non-J1 slot back into a record for
 * an analyzer's memory. Progress and ProgressVisible raise PropertyChanged so a bound view can
 * show upload or download progress.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using EllaLio.Core.K0.Data.Analyzer;
using EllaLio.Core.K0.Report;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.K1.Report;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K2.Report;
using EllaLio.Core.K6.Data.Analyzer;
using EllaLio.Core.K6.Report;
using EllaLio.Core.Report;
using AASW15.Functions;
using AASW15.Models.J1;
using Google.Protobuf;
using Microsoft.AppCenter.Analytics;
using SQLite;
using MITEVEX.J1Comm.Data;
using MITEVEX.J1Comm.Report;
using sw.j1grpc;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using Newtonsoft.Json;


using Record = EllaLio.Core.Data.Analyzer.Record;
using Fuel = EllaLio.Core.Data.Analyzer.Fuel;

namespace AASW15.Models
{
    /// <summary>
    /// The class is stored under the table name MemorySlot, not TabCustomer, so queries and
    /// migrations must use that name.
    /// </summary>
    [Table("MemorySlot")]
    public class TabCustomer : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until the row is inserted, when SQLite assigns the auto-increment value;
        /// FriendlyName and ToFileName print it for unnamed J1 customers.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public uint? Id { get; set; }

        /// <summary>
        /// Left at 0 by the property initializer but set to the current schema constant by every
        /// constructor; PrintGenerationChemist treats any value below 3 as a row that only has the
        /// obsolete JSON report.
        /// </summary>
        public int VersionDB { get; set; } = 0;

        public DateTime Date { get; set; }

        /// <summary>
        /// Chooses how every Raw* setter decodes bytes and which report path is used; UNKNOWN is
        /// handled as a non-J1 (chemist) slot.
        /// </summary>
        public e_AnalyzerType Family { get; set; }

        [MaxLength(48)]
        public string AnalyserModel { get; set; }

        [MaxLength(48)]
        public string AnalyserSN { get; set; }

        [MaxLength(48)]
        public string Operator { get; set; }

        [MaxLength(146)]
        public string OperatorAddress { get; set; }

        [MaxLength(48)]
        public string OperatorPhone { get; set; }

        [MaxLength(48)]
        public string OperatorEmail { get; set; }

        /// <remarks>
        /// <see cref="AnalysisDiaData.name"/>.
        /// </remarks>
        [MaxLength(48)]
        public string Name { get; set; }

        /// <summary>
        /// Display value only, excluded from both the table and JSON; an empty or whitespace Name
        /// shows as "---".
        /// </summary>
        [Ignore, JsonIgnore] public string NameUI => string.IsNullOrWhiteSpace(Name) ? "---" : Name;

        /// <remarks>
        /// <see cref="Name"/>.<br/>
        /// <see cref="AnalysisDiaData.surname"/>.
        /// </remarks>
        [MaxLength(40)]
        public string Contact { get; set; }
        /// <summary>
        /// Same placeholder rule as NameUI, applied to Contact, which FriendlyName appends in
        /// parentheses for J1 customers.
        /// </summary>
        [Ignore, JsonIgnore] public string ContactUI => string.IsNullOrWhiteSpace(Contact) ? "---" : Contact;

        /// <summary>
        /// <see cref="AnalysisDiaData.cap"/>.
        /// </summary>
        [MaxLength(12)]
        public string Zip { get; set; }

        /// <summary>
        /// <see cref="Surname"/>.<br/>
        /// <see cref="AnalysisDiaData.city"/>.
        /// </summary>
        [MaxLength(40)]
        public string City { get; set; }

        /// <summary>
        /// <see cref="AnalysisDiaData.province"/>.
        /// </summary>
        [MaxLength(40)]
        public string StateProvince { get; set; }

        /// <summary>
        /// <see cref="AnalysisDiaData.country"/>.
        /// </summary>
        [MaxLength(40)]
        public string Country { get; set; }

        /// <summary>
        /// <see cref="AnalysisDiaData.surname"/>.
        /// </summary>
        [MaxLength(48)]
        public string Surname { get; set; }
        /// <summary>
        /// For J1 slots the surname is hidden entirely (empty string), otherwise a blank surname is
        /// shown as "---".
        /// </summary>
        [Ignore, JsonIgnore] public string SurnameUI => Family == e_AnalyzerType.J1 ? "" : string.IsNullOrWhiteSpace(Surname) ? "---" : Surname;

        /// <remarks>
        /// If it is a J1, split into <see cref="AnalysisDiaData.address"/> (24 chars) and <see cref="AnalysisDiaData.address2"/> (24 chars)
        /// </remarks>
        [MaxLength(146)]
        public string Address { get; set; }

        /// <summary>
        /// If it is not a J1, "padded" as the J2 Note
        /// </summary>
        [Ignore, JsonIgnore] public string AddressPadded => Family == e_AnalyzerType.J1 ? Address : Utility.RowPad(Address, 3);

        /// <summary>
        /// <see cref="AnalysisDiaData.tel"/>.
        /// </summary>
        [MaxLength(48)]
        public string Phone { get; set; }

        /// <summary>
        /// <see cref="AnalysisDiaData.Email"/>.
        /// </summary>
        [MaxLength(48)]
        public string Email { get; set; }

        /// <summary>
        /// <see cref="AnalysisDiaData.site"/>.
        /// </summary>
        [MaxLength(48)]
        public string SiteName { get; set; }

        /// <summary>
        /// <see cref="AnalysisDiaData.boiler"/>.
        /// </summary>
        [MaxLength(48)]
        public string Boiler { get; set; }
        /// <summary>
        /// J1 slots never show the boiler name; for other families a null or blank Boiler is passed
        /// through as is, without the "---" placeholder.
        /// </summary>
        [Ignore, JsonIgnore] public string BoilerUI => Family == e_AnalyzerType.J1 ? "" : Boiler;

        /// <summary>
        /// If it is a J1, split into <see cref="AnalysisDiaData.boilerAddress"/> (24 chars) and <see cref="AnalysisDiaData.boilerAddress2"/> (24 chars)
        /// </summary>
        [MaxLength(146)]
        public string BoilerAddress { get; set; }

        /// <summary>
        /// <see cref="AnalysisDiaData.boilerTel"/>.
        /// </summary>
        [MaxLength(48)]
        public string BoilerPhone { get; set; }

        /// <remarks>
        /// <see cref="SW.J1Comm.Report.J1ReportManager"/>
        /// </remarks>
        public byte[] PhotoRaw { get; set; }

        /// <remarks>
        /// Field unused with the J1 protocol
        /// </remarks>
        [MaxLength(146)]
        public string ImportBatch { get; set; }

        /// <remarks>
        /// <see cref="AnalysisDiaData.note"/>.
        /// </remarks>
        [MaxLength(128)]
        public string Notes { get; set; }
        /// <summary>
        /// A blank note shows localized text 277 followed by ": ---"; a non-blank note is shown
        /// trimmed.
        /// </summary>
        [Ignore, JsonIgnore] public string NotesUI => string.IsNullOrWhiteSpace(Notes) ? $"{LanguageManager.Instance[277]}: {"---"}" : Notes.Trim();
        /// <summary>
        /// Joins the note lines with spaces for single-line output; a null Notes gives null, and
        /// only Environment.NewLine sequences are replaced.
        /// </summary>
        [Ignore, JsonIgnore] public string NotesComplete => Notes?.Replace(Environment.NewLine, " ");
        /// <summary>
        /// Not for UI or MEMORY
        /// </summary>
        [Ignore, JsonIgnore] public string LabelName => LangConsts.Name;
        /// <summary>
        /// Not for UI or MEMORY
        /// </summary>
        [Ignore, JsonIgnore] public string LabelSurname => LangConsts.Surname;

        /// <summary>
        /// Copies the customer data into the record
        /// </summary>
        /// <param name="rec"></param>
        /// <param name="surnameFirst"></param>
        /// <returns><c>True</c> if the data are correct for the analyzer; <br/><c>False</c> otherwise</returns>
        internal bool CopyMetadataTo(Record rec, bool surnameFirst)
        {
            // A null record gets nothing copied and the caller receives false.
            if (rec == null)
                return false;

            // The operator and client name are copied first; MapNameSurname combines Name and
            // Surname in the order given by surnameFirst.
            rec.Operator = Operator;
            rec.Client = HexUtils.MapNameSurname(surnameFirst, Name, Surname, out var evaluatedData);

            // SplitAddress returns at least three parts, which go into the three client address
            // fields in order.
            var addressParts = HexUtils.SplitAddress(Address, out var addressOk);
            rec.ClientAddr1 = addressParts[0];
            rec.ClientAddr2 = addressParts[1];
            rec.ClientAddr3 = addressParts[2];
            rec.ClientTel = Phone;
            rec.Burner = Boiler;
            // The boiler address is split the same way into the three burner address fields.
            var boilerAddressParts = HexUtils.SplitAddress(BoilerAddress, out var boilerAddressOk);
            rec.BurnerAddr1 = boilerAddressParts[0];
            rec.BurnerAddr2 = boilerAddressParts[1];
            rec.BurnerAddr3 = boilerAddressParts[2];
            rec.BurnerTel = BoilerPhone;

            return !boilerAddressOk;
        }

        /// <summary>
        /// Generation of a KRecord from the current sample
        /// </summary>
        /// <param name="destRecordNumber"></param>
        /// <param name="anaFamily"></param>
        /// <param name="recordVersion"></param>
        /// <param name="plantVersion"></param>
        /// <param name="fuelCurrentIndex"></param>
        /// <param name="surnameFirst"></param>
        /// <param name="checkCompatibility"><c>True</c>, to return <c>null</c> if the record is not compatible with the analyzer; <br/><c>False</c> to recreate an empty record and be sure to synchronize</param>
        /// <returns></returns>
        public MemorySlotLib ToKRecordForUpload(ushort destRecordNumber, e_AnalyzerType anaFamily, byte recordVersion, byte plantVersion, byte fuelCurrentIndex, bool surnameFirst, bool checkCompatibility)
        {
            // Resolves which family the record will be built for: a slot with UNKNOWN family takes
            // the connected analyzer's family.
            e_AnalyzerType family;
            switch (Family)
            {
                case e_AnalyzerType.UNKNOWN: family = anaFamily;    break;
                // A J1 slot never produces a K record, whatever the target analyzer.
                case e_AnalyzerType.J1:      return null; // A single sample in a J1 must not be transformed in a MEMORY record
                default:                     family = Family;       break;
            }

            // Needed because an UNKNOWN slot may have taken J1 from anaFamily above.
            if (family == e_AnalyzerType.J1)
                return null;

            // Works on what Record.Copy returns, so the fuel index, number and samples set below
            // do not go through the Record property; a null Record gives a null rec.
            var rec = Record?.Copy() as Record;
            // A null rec makes the whole condition true: rec?.Compatible is null, its negation is
            // null, and ?? true turns it into true, so a missing record is handled like an
            // incompatible one.
            if (!rec?.Compatible(anaFamily, recordVersion, plantVersion) ?? true)
            {
                // With checkCompatibility set, an incompatible slot is skipped by returning null
                // instead of being replaced.
                if (checkCompatibility)
                    return null;

                // Builds a blank record for the target family; any family other than K0, K2 or K6
                // (for example K1) throws NotImplementedException.
                switch (anaFamily)
                {
                    case e_AnalyzerType.K0: rec = Record.FromEmpty(anaFamily); break;
                    case e_AnalyzerType.K2: rec = Record.FromEmpty(anaFamily); break;
                    case e_AnalyzerType.K6: rec = Record.FromEmpty(anaFamily); break;
                    default: throw new NotImplementedException($"{anaFamily} MEMORY upload");
                }

                // A blank record has no customer data, so the slot's metadata is copied in; a
                // compatible copy keeps the metadata it already had.
                CopyMetadataTo(rec, surnameFirst);
            }

            // The fuel index and destination memory position always come from the caller,
            // overriding what the stored record held.
            rec.FuelIndex = fuelCurrentIndex;
            rec.Number = destRecordNumber;

            // Each stored sample is added as its own copy; a sample whose SampleLib is null or
            // whose copy is not a Sample is left out.
            foreach (var sample in Samples)
                if (sample.SampleLib?.Copy() is Sample sa)
                    rec.Samples.Add(sa);

            return rec;
        }

        /// <summary>
        /// Fills the analyzer data of a J1 customer
        /// </summary>
        /// <param name="analyzerModel"></param>
        /// <param name="analyzerSerialNum"></param>
        /// <param name="sensors"></param>
        /// <param name="fuels"></param>
        /// <param name="altitudeMU"></param>
        /// <param name="analysesList"></param>
        public void ToJ1Populate(string analyzerModel, string analyzerSerialNum, List<SensorLib> sensors, List<FuelLib> fuels, byte altitudeMU, IEnumerable<AnalysisDataElement> analysesList)
        {
            // Fills a J1 slot after construction; fuels and sensors are appended to the existing
            // lists, so a second call adds them again, while the analysis element list is replaced
            // each time.
            AnalyserModel = analyzerModel;
            AnalyserSN = analyzerSerialNum;
            Fuels.AddRange(fuels);
            AltitudeUnit = altitudeMU;
            _J1AnalysisElementList = new();
            _J1AnalysisElementList.List.AddRange(analysesList);
            Sensors.AddRange(sensors);
        }

        /// <remarks>
        /// These are the MEMORY values<br/>
        /// To get the J1 values, either read a J1 or use <see cref="RawData"/> in conjunction with <see cref="PrintGenerationChemist"/>.
        /// </remarks>
        public byte[] RawData
        {
            // Serializes the decoded Record back to bytes; returns null when there is no Record,
            // for example for J1 or UNKNOWN slots.
            get => Record?.ToRawByte();
            set
            {
                // The byte layout depends on Family, so Family must be set before this setter runs
                // or the bytes are decoded for the wrong family or dropped.
                switch (Family)
                {
                    case e_AnalyzerType.K0:
                        Record = new K0Record(value);
                        break;

                    case e_AnalyzerType.K2:
                        Record = new K2Record(value);
                        break;

                    case e_AnalyzerType.K6:
                        Record = new K6Record(value);
                        break;

                    // K1 bytes are rejected with an exception instead of being decoded.
                    case e_AnalyzerType.K1:
                        throw new NotImplementedException("K1 not operated");

                    case e_AnalyzerType.UNKNOWN:
                    case e_AnalyzerType.J1:
                    default:
                        // J1, UNKNOWN and any other family keep no memory record, so assigning
                        // bytes here clears Record.
                        Record = null;
                        break;
                }
            }
        }

        /// <remarks>
        /// These are the MEMORY values<br/>
        /// To get the J1 values, either read a J1 or use <see cref="RawDataConfig5"/> in conjunction with <see cref="PrintGenerationChemist"/>.
        /// </remarks>
        public byte[] RawDataConfig5
        {
            // Null when no configuration was decoded, which is the case for every family other
            // than K0, K2 and K6.
            get => Config5?.ToRawByte();
            set
            {
                // As with RawData, the decoder is chosen by Family, so Family has to be assigned
                // first.
                switch (Family)
                {
                    case e_AnalyzerType.K0:
                        Config5 = new K0Configuration5(value);
                        break;
                    case e_AnalyzerType.K2:
                        Config5 = new K2Configuration5(value);
                        break;
                    case e_AnalyzerType.K6:
                        Config5 = new K6Configuration5(value);
                        break;
                    default:
                        Config5 = null;
                        break;
                }
            }
        }

        /// <remarks>
        /// These are the MEMORY values<br/>
        /// To get the J1 values, either read a J1 or use <see cref="RawDataFuels"/> in conjunction with <see cref="PrintGenerationChemist"/>.
        /// </remarks>
        public byte[] RawDataFuels
        {
            get
            {
                // An empty or null fuel list is stored as null, which the setter turns back into
                // an empty list.
                if (Fuels?.Count > 0)
                {
                    if (Family == e_AnalyzerType.J1)
                    {
                        // J1 fuels are stored as a protobuf Fuels message built from each fuel's
                        // gRPC form, so every entry must be a J1Fuel.
                        var j1fuels = new Fuels();
                        j1fuels.List.AddRange(Fuels.Select(f => (f as J1Fuel).GrpcFuel));
                        return j1fuels.ToByteArray();
                    }
                    else
                    {
                        // Non-J1 fuels are packed as fixed 256-byte blocks; for example three
                        // fuels give 768 bytes, with fuel i at offset i * 256.
                        var array = new byte[Fuels.Count * 256];
                        for (var i = 0; i < Fuels.Count; i++)
                            Array.Copy(Fuels[i].ToRawByte(), 0, array, i * 256, 256);

                        return array;
                    }
                }
                else
                    return null;
            }
            // Always starts from a new empty list, so a null or empty value leaves Fuels empty
            // rather than null.
            set
            {
                Fuels = new List<FuelLib>();
                if (Family == e_AnalyzerType.J1)
                {
                    if (value?.Length > 0)
                    {
                        // J1 bytes are parsed as a protobuf Fuels message and each entry is
                        // wrapped in a J1Fuel.
                        var j1fuels = sw.j1grpc.Fuels.Parser.ParseFrom(value);
                        Fuels.AddRange(j1fuels.List.Select(jf => new J1Fuel(jf)));
                    }
                }
                else
                {
                    // Integer division drops any trailing partial block: 600 bytes give two fuels
                    // and the last 88 bytes are ignored.
                    var cycles = value == null ? (int?)null : value.Length / 256;
                    if (cycles.HasValue)
                        for (var i = 0; i < cycles; i++)
                        {
                            var rawByte = new byte[256];
                            Array.Copy(value, i * 256, rawByte, 0, 256);
                            Fuels.Add(new Fuel(rawByte));
                        }
                }
            }
        }

        /// <summary>
        /// Obsolete, print must be recreated from <see cref="Samples"/>
        /// </summary>
        [Ignore]
        public ReportData PrintReportDataObsolete { get; private set; }

        /// <summary>
        /// Obsolete, print must be recreated from <see cref="Samples"/>
        /// </summary>
        public string ReportDataJson
        {
            // Only rows read from the obsolete JSON column have report data to serialize;
            // otherwise the column stays null.
            get
            {
                if (PrintReportDataObsolete == null)
                    return null;

                // The volatile alarms are saved before SerializationInit and handed back to
                // SerializationPost after serializing, so the in-memory report keeps them once the
                // JSON has been produced.
                var alarms = PrintReportDataObsolete.AlarmsVolatile;
                PrintReportDataObsolete.SerializationInit();
                var json = Utility.SerializeObject(PrintReportDataObsolete, false);
                PrintReportDataObsolete.SerializationPost(alarms);

                return json;
            }
            // A null column value leaves the current report data unchanged.
            set
            {
                if (value != null)
                    PrintReportDataObsolete = Utility.DeserializeObject<ReportData>(value);
            }
        }

        /// <remarks>
        /// These are the MEMORY values<br/>
        /// To get the J1 values, either read a J1 or use <see cref="RawDataSensors"/> in conjunction with <see cref="PrintGenerationChemist"/>.
        /// </remarks>
        public byte[] RawDataSensors
        {
            get
            {
                // As with fuels, an empty or null list is stored as null.
                if (Sensors?.Count > 0)
                {
                    if (Family == e_AnalyzerType.J1)
                    {
                        // Each J1 sensor's raw bytes are parsed as a DiaSensorElements message and
                        // collected into one SwSensors message.
                        var j1sensors = new SwSensors();

                        foreach (var sen in Sensors)
                            j1sensors.List.Add(DiaSensorElements.Parser.ParseFrom(sen.ToRawByte()));

                        return j1sensors.ToByteArray();
                    }
                    else
                    {
                        // Non-J1 sensors are packed as fixed 204-byte blocks; two sensors give 408
                        // bytes, the second starting at offset 204.
                        var array = new byte[Sensors.Count * 204];
                        for (var i = 0; i < Sensors.Count; i++)
                            Array.Copy(Sensors[i].ToRawByte(), 0, array, i * 204, 204);

                        return array;
                    }
                }
                else
                    return null;
            }
            // Always starts from a new empty list, so null input leaves Sensors empty.
            set
            {
                Sensors = new List<SensorLib>();
                if (Family == e_AnalyzerType.J1)
                {
                    if (value?.Length > 0)
                    {
                        // Any exception while parsing or wrapping is caught, so Sensors keeps
                        // whatever entries were added before it.
                        try
                        {
                            var j1sensors = SwSensors.Parser.ParseFrom(value);
                            foreach (var jsen in j1sensors.List)
                                Sensors.Add(new J1Sensor(jsen.ToByteArray()));
                        }
                        catch (Exception) { }
                    }
                }
                else
                {
                    // Integer division as for fuels: 500 bytes give two sensors and the remaining
                    // 92 bytes are ignored.
                    var cycles = value == null ? (int?)null : value.Length / 204;
                    if (cycles.HasValue)
                        for (var i = 0; i < cycles; i++)
                        {
                            var rawByte = new byte[204];
                            Array.Copy(value, i * 204, rawByte, 0, 204);
                            Sensors.Add(new Sensor(rawByte));
                        }
                }
            }
        }

        /// <remarks>
        /// <see cref="EllaLio.Core.Data.Analyzer.AnalyzerData.Configuration4.AltitudeUnit"/>
        /// </remarks>
        public byte AltitudeUnit { get; set; }

        /// <summary>
        /// If <c>0</c>, then the <see cref="RawData"/> are from a chemist<br/>
        /// Could be used in <see cref="Models.UI.MemorySlotUI"/> to differentiate the report generation
        /// </summary>
        public byte VersionRecord { get; set; }

        /// <summary>
        /// If <c>0</c>, then the <see cref="RawData"/> are from a chemist<br/>
        /// Could be used in <see cref="Models.UI.MemorySlotUI"/> to differentiate the report generation
        /// </summary>
        public byte VersionPlant { get; set; }

        /// <remarks>
        /// <see cref="EllaLio.Core.Data.Analyzer.AnalyzerData.Configuration6.AnalysisList"/><br/>
        /// <see cref="EllaLio.Core.Data.Analyzer.AnalyzerData.Configuration6.ReportList"/>
        /// </remarks>
        public byte[] AnalysesList { get; set; }
        /// <summary>
        /// Records whether AnalysesList was taken from the report list (true) or the analysis list
        /// (false); it is passed on to the report managers.
        /// </summary>
        public bool UsePrintMeasureList { get; set; }

        /// <summary>
        /// <see cref="EllaLio.Core.Data.Analyzer.AnalyzerData.Configuration2.Analysis"/>
        /// </summary>
        public ANALYSIS_AVAIL_ENUM AnalysesAvailable { get; set; }

        /// <summary>
        /// Identifier of the J1 customer; RecreateJ1FromDatabase passes it to the site so the
        /// rebuilt site points at this customer.
        /// </summary>
        public uint J1IdCliente { get; set; }
        /// <summary>
        /// Protobuf list of J1 analysis elements, persisted only through J1AnalysisElementListRaw
        /// and handed to the report managers as its List.
        /// </summary>
        private AnalysisDataElements _J1AnalysisElementList;
        /// <summary>
        /// The getter returns null when no list is set; the setter ignores null, so loading a null
        /// column keeps any list already present.
        /// </summary>
        public byte[] J1AnalysisElementListRaw { get => _J1AnalysisElementList?.ToByteArray(); set { if (value != null) _J1AnalysisElementList = AnalysisDataElements.Parser.ParseFrom(value); } }

        /// <summary>
        /// Sensors and fuels for report generation
        /// </summary>
        [Ignore, JsonIgnore] public bool ChemistFamily => Family != e_AnalyzerType.J1;
        /// <summary>
        /// Decoded memory record; set only through RawData or the full constructor.
        /// </summary>
        [Ignore, JsonIgnore] public Record Record { get; private set; }
        [Ignore, JsonIgnore] public Configuration5 Config5 { get; private set; }
        [Ignore, JsonIgnore] public List<FuelLib> Fuels { get; private set; }
        [Ignore, JsonIgnore] public List<SensorLib> Sensors { get; private set; }
        /// <summary>
        /// Sample rows attached by the caller; they are not columns of this table, and HasQrSample,
        /// IsAde and the report methods read them.
        /// </summary>
        [Ignore, JsonIgnore] public List<TabSample> Samples { get; set; }
        [Ignore, JsonIgnore] public List<TabSito> Sites { get; set; }

        /// <summary>
        /// Backing fields for the two notifying properties below.
        /// </summary>
        bool _ProgressVisible;
        int _Progress;
        [Ignore, JsonIgnore]
        public bool ProgressVisible
        {
            // Raises PropertyChanged only when the value actually changes.
            get => _ProgressVisible;
            set
            {
                if (_ProgressVisible != value)
                {
                    _ProgressVisible = value;
                    PropertyChanged?.Invoke(this, new(nameof(ProgressVisible)));
                }
            }
        }
        /// <summary>
        /// Accepts only 0 to 100; for example 40 is stored and shows progress, 100 is stored and
        /// hides it, and 150 is not stored but still hides progress.
        /// </summary>
        [Ignore, JsonIgnore]
        public int Progress
        {
            get => _Progress;
            set
            {
                // Setting the value it already holds does nothing, including no change to
                // ProgressVisible.
                if (_Progress != value)
                {
                    if (value >= 0 && value <= 100)
                    {
                        _Progress = value;
                        PropertyChanged?.Invoke(this, new(nameof(Progress)));
                        ProgressVisible = value < 100;
                    }
                    else
                        ProgressVisible = false;
                }
            }
        }

        /// <summary>
        /// Formatted with the current language's culture name and a space between date and time.
        /// </summary>
        [Ignore, JsonIgnore] public string DateFormatted => Date.ToDateTimeString(LanguageManager.Instance.Culture.Name, " ");
        /// <summary>
        /// Uses the stored preference for surname-first order and adds the contact for J1 slots.
        /// </summary>
        [Ignore, JsonIgnore]
        public string NameSurname => SurnameName(Functions.PrefProvider.Instance.SurnameFirst);
        private string SurnameName(bool surnameFirst)
            => FriendlyName(addContactForJ1: true, surnameFirstForChemist: surnameFirst);
        /// <summary>
        /// Search for a sample with a QR element
        /// </summary>
        [Ignore, JsonIgnore] public bool HasQrSample => Samples?.Where(s => s.IsQrSample)?.FirstOrDefault() != null;

        public TabCustomer()
        {
            // The default constructor stamps the current time and schema version and creates empty
            // lists, so a new slot never has null collections.
            Date = DateTime.Now;
            VersionDB = Constants.VERSION_DB_SCHEMA;

            Samples = new();
            Sites = new();
            Fuels = new();
            Sensors = new();
            ProgressVisible = false;
        }
        /// <summary>
        /// Then modify some fields to use this object as a J1 "customer"
        /// </summary>
        /// <param name="date"></param>
        public TabCustomer(DateTime date) : this() => Date = date;

        /// <summary>
        /// The date comes from the record's timestamp when a record is given, otherwise the current
        /// time.
        /// </summary>
        public TabCustomer(e_AnalyzerType family, string model, string serialNum, string site, string name, string surname, string address, string phone, string email, string burner, string burnerAddress, string burnerPhone, string notes, string operatorName, string operatorAddress, string operatorPhone, string operatorEmail, byte[] analysisPhoto, Record record, AnalyzerData aData, List<SensorLib> sensors, bool usingPrintList) : this(record?.Datetime ?? DateTime.Now)
        {
            Record = record;
            Family = family;
            AnalyserModel = model;
            AnalyserSN = serialNum;
            SiteName = site;
            Name = name;
            Surname = surname;
            Address = address;
            Phone = phone;
            Email = email;
            Boiler = burner;
            BoilerAddress = burnerAddress;
            BoilerPhone = burnerPhone;
            Notes = notes;
            Operator = operatorName;
            OperatorAddress = operatorAddress;
            OperatorPhone = operatorPhone;
            OperatorEmail = operatorEmail;
            PhotoRaw = analysisPhoto;

            // A record overrides operatorName with its own operator and supplies the record and
            // plant versions.
            if (record != null)
            {
                Operator = record.Operator;
                VersionRecord = record.Version;
                VersionPlant = record.VersionPlant;
            }
            // Analyzer configuration, fuels and sensors are copied only for K0, K2 and K6; for
            // other families aData is not used and the lists stay empty.
            if (aData != null)
                switch (family)
                {
                    case e_AnalyzerType.K0:
                    case e_AnalyzerType.K2:
                    case e_AnalyzerType.K6:
                        // Each fuel and sensor is copied before storing, so later changes to
                        // aData's lists do not show up in this slot.
                        Fuels = new List<FuelLib>();
                        foreach (var f in aData.FuelsAll)
                            Fuels.Add(f.Copy() as Fuel);
                        Config5 = aData.Configuration5.Copy();
                        AltitudeUnit = aData.Configuration4.AltitudeUnit;
                        UsePrintMeasureList = usingPrintList;
                        // usingPrintList picks the report list over the analysis list from the
                        // sixth configuration.
                        AnalysesList = usingPrintList ? aData.Configuration6.ReportList : aData.Configuration6.AnalysisList;
                        Sensors = new List<SensorLib>();
                        foreach (var s in sensors)
                            Sensors.Add(s.Copy());
                        AnalysesAvailable = aData.Configuration2.Analysis;
                        break;
                }
        }
        /// <summary>
        /// Empty <see cref="Date"/> and limited fields to use this object as a J1 not connected "customer"
        /// </summary>
        /// <param name="site"></param>
        /// <param name="name"></param>
        /// <param name="surname"></param>
        /// <param name="address"></param>
        /// <param name="phone"></param>
        /// <param name="email"></param>
        /// <param name="burner"></param>
        /// <param name="burnerAddress"></param>
        /// <param name="burnerPhone"></param>
        /// <param name="notes"></param>
        /// <param name="operatorName"></param>
        /// <param name="operatorAddress"></param>
        /// <param name="operatorPhone"></param>
        /// <param name="operatorEmail"></param>
        public TabCustomer(string site, string name, string surname, string address, string phone, string email, string burner, string burnerAddress, string burnerPhone, string notes, string operatorName, string operatorAddress, string operatorPhone, string operatorEmail) : this(DateTime.Now)
        {
            // The family is set to UNKNOWN (a Chemist slot), so ChemistFamily is true, Record stays
            // null and Fuels and Sensors stay empty.
            Family = e_AnalyzerType.UNKNOWN;
            SiteName = site;
            Name = name;
            Surname = surname;
            Address = address;
            Phone = phone;
            Email = email;
            Boiler = burner;
            BoilerAddress = burnerAddress;
            BoilerPhone = burnerPhone;
            Notes = notes;
            Operator = operatorName;
            OperatorAddress = operatorAddress;
            OperatorPhone = operatorPhone;
            OperatorEmail = operatorEmail;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Any exception raised while setting Progress, including from PropertyChanged handlers, is
        /// caught so progress reporting never stops the caller.
        /// </summary>
        public void ProgressUpdate(int progress)
        {
            try
            {
                Progress = progress;
            }
            catch { }
        }

        /// <summary>
        /// Generate a list of <see cref="ReportData"/> from either the obsolete JSON format, from the QR sample (surrogate) or from the MEMORY record
        /// </summary>
        /// <param name="rm"></param>
        /// <param name="printElements">J1 not used</param>
        public List<ReportData> PrintGenerationChemist(ReportManager rm, List<byte> printElements = null)
        {
            // Older rows only carry the obsolete JSON report, which is returned as the single
            // entry, and may be null.
            if (VersionDB < 3)
                return new() { PrintReportDataObsolete };

            List<ReportData> ret = new();

            // A QR sample takes priority over the stored record; when rm is not a QrReportManager
            // nothing is added and the list comes back empty.
            if (HasQrSample)
            {
                if (rm is QrReportManager qrm)
                {
                    // Only the first QR sample is used for the report.
                    var qrSample = Samples.Where(s => s.IsQrSample).FirstOrDefault();
                    var report = qrm.GetReportData(SiteName, Name, Surname, Address, Phone, Email, Boiler, BoilerAddress, BoilerPhone, Operator, OperatorAddress, OperatorPhone, OperatorEmail, qrSample.QrRaw);
                    ret.Add(report);
                }
            }
            else if (Record != null && Fuels != null && Sensors != null && Config5 != null)
            {
                // Without average samples, all samples go into one copy of the record and give one
                // report; with average samples, each sample gets its own fresh copy and its own
                // report.
                List<Record> records = new();
                var clonedRecord = Record.Copy() as Record;
                foreach (var sam in Samples)
                {
                    if (IsAde)
                    {
                        // Stops at the first average sample; for example samples S1, S2 and then
                        // an average give two records with one sample each.
                        if (Record.IsAverage(sam.Type))
                            break;
                        clonedRecord = Record.Copy() as Record;
                    }
                    var s = sam.SampleLib.Copy() as Sample;
                    clonedRecord.Samples.Add(s);
                    if (IsAde)
                        records.Add(clonedRecord);
                }
                if (!IsAde)
                    records.Add(clonedRecord);

                // The fuel is looked up by the last clone's fuel index; when it is not found only
                // a warning is logged and the report is still generated.
                if (!FuelLib.FuelByNumber(clonedRecord.FuelIndex, Fuels, out var fuelCurrent))
                    Logger.W($"MemorySlot.PrintGeneration Record #{clonedRecord?.Number} has no fuel for index {clonedRecord?.FuelIndex}", nameof(PrintGenerationChemist));

                foreach (var rec in records)
                {
                    // Sample notes are keyed by sample number; a null rm makes every entry in the
                    // result null.
                    var report = rm?.GetReportData(rec, AnalysesList, AnalyserModel, AnalyserSN, Sensors, Config5, fuelCurrent, AltitudeUnit, AnalysesAvailable, false, null, Notes, GetSampleNote1Based(Samples), _J1AnalysisElementList?.List, UsePrintMeasureList);
                    ret.Add(report);
                }
            }

            return ret;
        }

        /// <summary>
        /// Generate a J1 report
        /// </summary>
        /// <param name="site"></param>
        /// <param name="interSelected"></param>
        /// <param name="samples"></param>
        public List<ReportData> PrintGenerationJ1(TabSito site, TabIntervento interSelected, List<TabSample> samples, IEnumerable<AnalysisDataElement> printElements = null)
        {
            // The country remembered in preferences selects the J1 report settings, and the fuel
            // comes from the intervention's stored raw data.
            var rm = new J1ReportManager(PrefProvider.Instance.J1CountryLastRemember);
            var fuelCurrent = new J1Fuel(interSelected.FuelRaw);
            var j1full = RecreateJ1FromDatabase(this, site, interSelected, fuelCurrent, samples);

            // No configuration or slot notes are passed for J1; per-sample notes come from the
            // given sample rows.
            var report = rm?.GetReportData(j1full, AnalysesList, AnalyserModel, AnalyserSN, Sensors, null, fuelCurrent, AltitudeUnit, AnalysesAvailable, false, null, null, GetSampleNote1Based(samples), _J1AnalysisElementList?.List, false);

            return new() { report };
        }

        #region J1

        private static J1Record RecreateJ1FromDatabase(TabCustomer customer, TabSito site, TabIntervento interSelected, FuelLib fuelCurrent, List<TabSample> samples)
        {
            // Builds a J1Record from this customer, the site linked through J1IdCliente and the
            // intervention linked through the site's J1IdSito.
            var j1full = new J1Record((byte)1, customer.ToCliente(), site.ToSito(customer.J1IdCliente), interSelected.ToIntervento(site.J1IdSito));
            // Sample rows without raw data are left out of the rebuilt record.
            foreach (var samDB in samples)
                if (samDB.RawData != null)
                {
                    var j1sam = new J1Sample(samDB.Number, samDB.J1IdAnalysis, samDB.Date, samDB.VersionSample, samDB.J1Type, samDB.RawData, samDB.J1Report);
                    j1full.Samples.Add(j1sam);
                }

            return j1full;
        }

        #endregion J1

        /// <summary>
        /// Obsolete
        /// </summary>
        public bool IsAde => Samples.Any(s => s.Type == AnalysisType.ANALYSIS_TYPE_AVERAGE);

        /// <summary>
        /// For sharing intentions
        /// </summary>
        public string ShareTitle => $"{Surname?.Trim()}{(string.IsNullOrWhiteSpace(Surname) ? "" : " ")}{Name?.Trim()}{(string.IsNullOrWhiteSpace(Name) ? "" : " ")}({Date.ToDateString(LanguageManager.Instance.Culture.Name)})";

        /// <summary>
        /// Google Drive backup
        /// </summary>
        [Ignore] public Cliente StillExists { get; internal set; }

        /// <summary>
        /// Report generation through count of the samples without the tipsheets
        /// </summary>
        [Ignore]
        public int J1SamplesCount
        {
            // Counts every sample under every intervention of every site; the tipsheet exclusion
            // in the summary is not applied in this loop.
            get
            {
                var count = 0;
                foreach (var sit in Sites)
                    foreach (var inter in sit.Interventi)
                        foreach (var sample in inter.Samples)
                            count++;
                return count;
            }
        }

        /// <summary>
        /// Google Drive backup
        /// </summary>
        [Ignore]
        public int J1ElementsCount
        {
            get
            {
                // Adds one per site, one per intervention and one per sample; for example two
                // sites each with one intervention of three samples give 2 + 2 + 6 = 10.
                var count = 0;
                foreach (var sit in Sites)
                {
                    count++; // Site
                    foreach (var inter in sit.Interventi)
                    {
                        count++; // Intervention
                        foreach (var sample in inter.Samples)
                            count++; // Sample
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// For localization purpose
        /// </summary>
        /// <returns></returns>
        public override string ToString() => LanguageManager.Instance[180];

        /// <summary>
        /// Surname and name
        /// </summary>
        /// <param name="addContactForJ1"></param>
        /// <param name="surnameFirstForChemist"></param>
        /// <returns></returns>
        public string FriendlyName(bool addContactForJ1 = true, bool surnameFirstForChemist = false)
        {
            // Non-J1 slots join trimmed name and surname in the chosen order and trim the result,
            // so when both are empty the result is empty.
            string ret;
            if (ChemistFamily)
            {
                var name = Name?.Trim() ?? "";
                var surname = Surname?.Trim() ?? "";

                if (surnameFirstForChemist)
                    ret = $"{surname} {name}";
                else
                    ret = $"{name} {surname}";
                ret = ret.Trim();
            }
            else
            {
                // J1 slots use the name alone, falling back to localized text 262 followed by " #"
                // and the Id, then optionally the contact in parentheses.
                ret = Name?.Trim() ?? "";
                if (string.IsNullOrWhiteSpace(ret))
                    ret += $"{LanguageManager.Instance[262]} #{Id}";
                if (addContactForJ1 && !string.IsNullOrWhiteSpace(Contact))
                    ret += $" ({Contact.Trim()})";
            }

            return ret;
        }

        /// <summary>
        /// For sharing intentions
        /// </summary>
        /// <param name="sitoForJ1"></param>
        /// <param name="interventoForJ1"></param>
        /// <returns></returns>
        public string ToFileName(TabSito sitoForJ1 = null, TabIntervento interventoForJ1 = null)
        {
            // Builds name_surname for non-J1 slots, with localized text 229 standing in for a
            // blank name and the surname part dropped when blank.
            string ret = "";
            if (ChemistFamily)
            {
                ret = Name?.Trim() ?? "";
                if (string.IsNullOrWhiteSpace(ret))
                    ret += LanguageManager.Instance[229];
                var surname = Surname?.Trim() ?? "";
                if (!string.IsNullOrWhiteSpace(surname))
                    ret = $"{ret}_{surname}";
            }
            else
            {
                // J1 file names use the name or localized text 262 plus the Id, then the site tag
                // and the intervention's sharing date when present.
                ret += Name?.Trim() ?? "";
                if (string.IsNullOrWhiteSpace(ret))
                    ret += $"{LanguageManager.Instance[262]}{Id.ToString()}";
                if (!string.IsNullOrWhiteSpace(sitoForJ1?.Tag))
                    ret += $"_{sitoForJ1.Tag}";
                if (!string.IsNullOrWhiteSpace(interventoForJ1?.DateFormattedForSharing))
                    ret += $"_{interventoForJ1.DateFormattedForSharing}";
            }
            // The "_QR" suffix is added for any family that has a QR sample, before the name is
            // made file-safe.
            if (HasQrSample)
                ret += "_QR";

            return Utility.SafeFileName(ret);
        }

        /// <summary>
        /// Collects notes only for sample-type rows numbered above 0; a later row with the same
        /// number overwrites the earlier note, and null or empty input gives an empty dictionary.
        /// </summary>
        static Dictionary<uint, string> GetSampleNote1Based(List<TabSample> samples)
        {
            Dictionary<uint, string> dict = new();

            if (samples?.Count > 0)
                foreach (var sam in samples)
                    if (Record.IsSample(sam.Type) && sam.Number > 0)
                        dict[sam.Number] = sam.Notes;

            return dict;
        }
    }
}
