using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EllaLio.Core.Data.Analyzer;
using SQLite;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;
using EllaLio.Core.Data.Models;
using EllaLio.Core.Utils;
using MITEVEX.J1Comm.Data;
using sw.j1grpc;

namespace AASW15.Models
{
    /// <summary>
    /// Database row for one service visit, with column names mapped through Column attributes.
    /// SQLite-net ignores Samples and the UI text properties; they are filled or derived in memory.
    /// </summary>
    [Table("intervento")]
    public class TabIntervento : INotifyPropertyChanged
    {
        /// <summary>
        /// Id Intervento
        /// Primary key (SQLite attributes)
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public uint? Id { get; set; }


        /// <summary>
        /// Referencia a tabella Sedi [J1DBModel.SiteInformation.Id]
        /// </summary>
        [Column("sito")]
        public uint Site { get; set; }

        /// <summary>
        /// Data e ora intervento
        /// </summary>
        [Column("dataora")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Date formatted as string without year (LANG based)
        /// </summary>
        [Ignore, JsonIgnore]
        public string DateFormatted
        {
            // Uses the language manager culture on each read. No change event is raised when the
            // culture changes.
            get
            {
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

        [Ignore, JsonIgnore]
        public string DateFormattedForSharing
        {
            get
            {
                // Joins date and time with "_" and strips "/" and ":", so the text carries no path
                // or time separators and suits file names.
                return MITEVEX.Lang.DateTimeUtils.ToDateTimeString(Date, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name, "_").Replace("/", "").Replace(":", "");
            }
        }

        /// <summary>
        /// Nome operatore
        /// </summary>
        [Column("nomeoperatore"), MaxLength(40)]
        public string Operator { get; set; }

        /// <summary>
        /// A null, empty or whitespace-only operator yields "", so the UI shows no lone dash.
        /// </summary>
        [Ignore, JsonIgnore]
        public string OperatorUI => !string.IsNullOrWhiteSpace(Operator) ? "- " + Operator : "";

        /// <summary>
        /// Tipo di combustibile
        /// </summary>
        [Column("combustibile")]
        public byte[] FuelRaw { get; set; }

        /// <summary>
        /// Combustibile in uso per l'intervento
        /// </summary>
        public string FuelName()
        {
            try
            {
                // Null or empty bytes give "", while bytes that fail to decode give "---". This
                // keeps a missing fuel distinguishable from an unreadable one.
                if (FuelRaw is not null && FuelRaw.Length > 0)
                    return ((FuelLib)new J1Fuel(FuelRaw)).Name;
                else
                    return "";
            }
            catch (Exception e)
            {
                return "---";
            }
        }


        /// <summary>
        /// Analisi eseguite con ABG
        /// </summary>
        [Column("modalita")]
        public DataloggerMode DataloggerMode { get; set; }


        /// <summary>
        /// Altitudine dove è stato eseguito il controllo
        /// </summary>
        [Column("altitude")]
        public double Altitude { get; set; }


        /// <summary>
        /// Unità di misura dell'altitudine
        /// </summary>
        [Column("altitudemu")]
        public int AltitudeMU { get; set; }

        /// <summary>
        /// Interface property
        /// </summary>
        [Ignore]
        public string InterAltitude => DataStructsFunctions.UnitConv_Altitude((float)Altitude, (byte)(AltitudeMU)).ToString() + " " + DataStructsFunctions.AltitudeUnitS((byte)(AltitudeMU)).ToString();




        /// <summary>
        /// Umidità aria (SET: 0=50%,1=65%,2=80%)
        /// </summary>
        [Column("rhair")]
        public int RhAir { get; set; }

        /// <summary>
        /// Note 
        /// </summary>
        [Column("note"), MaxLength(40)]
        public string Notes { get; set; }

        /// <summary>
        /// Intervento PK (caricamento da sonda/PC simulatore)
        /// </summary>
        public uint J1IdIntervento { get; set; }



        /// <summary>
        /// Samples for intervent
        /// </summary>
        [Ignore]
        public List<TabSample> Samples { get; set; }


        /// <summary>
        /// Number of samples (it includes also the averages)
        /// </summary>
        [Ignore, JsonIgnore]
        public int SamplesCount { get { return Samples.Count; } }


        /// <summary>
        /// Number of samples without counting the averages
        /// </summary>
        [Ignore, JsonIgnore]
        public int SamplesCountWithoutAvg { get { return Samples.Where(s => !EllaLio.Core.Data.Analyzer.Record.IsAverage(s.Type)).Count(); } }

        /// <summary>
        /// Samples count in UI adorned of a "dash"
        /// </summary>
        [Ignore, JsonIgnore]
        public string SamplesCountUI { get { return "- " + SamplesCount.ToString() + " " + LanguageManager.Instance[257]; } }

        /// <summary>
        /// Samples count in UI adorned of a "dash" not counting averages
        /// </summary>
        [Ignore, JsonIgnore]
        public string SamplesCountWithoutAvgUI { get { return "- " + SamplesCountWithoutAvg.ToString() + " " + LanguageManager.Instance[257]; } }

        /// <summary>
        /// In batch data it signals whether this intervent has new samples or operator data since it was first displayed at start-up of batch data
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsChanged { get; set; }

        /// <summary>
        /// In batch data it signals whether this intervent has been deleted from DB
        /// </summary>
        [Ignore, JsonIgnore]
        public sw.j1grpc.Intervento StillExists { get; internal set; }

        /// <summary>
        /// Instance of a fake intervention only for the "Add New intervento" functionality
        /// </summary>
        [Ignore, JsonIgnore]
        public bool FakeForAddNew { get; internal set; }

        /// <summary>
        /// dataoro for UI
        /// </summary>
        [Ignore, JsonIgnore]
        public string TagUI { get { return !FakeForAddNew ? DateFormatted : string.Format(LanguageManager.Instance[3718], LanguageManager.Instance[3710]); } }

        /// <summary>
        /// sw count for UI
        /// </summary>
        [Ignore, JsonIgnore]
        public string SWTagUI { get { return !FakeForAddNew ? SamplesCount.ToString() : string.Format(LanguageManager.Instance[3718], LanguageManager.Instance[3710]); } }

        /// <summary>
        /// sw count without avgs for UI
        /// </summary>
        [Ignore, JsonIgnore]
        public string SWTagWithoutAvgUI { get { return !FakeForAddNew ? SamplesCountWithoutAvg.ToString() : string.Format(LanguageManager.Instance[3718], LanguageManager.Instance[3710]); } }




        #region Progress bar

        /// <summary>
        /// Progress per il caricamento/trasferimento campione da app a sonda
        /// </summary>
        int _Progress;

        /// <summary>
        /// Unlike TabSample, this setter is public, but the same rules apply. Repeated values do
        /// nothing, 0 to 99 show the bar, 100 hides it, and out-of-range values hide it and leave
        /// the stored value unchanged.
        /// </summary>
        [Ignore, JsonIgnore]
        public int Progress
        {
            get
            {
                return _Progress;
            }
            set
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
        bool _ProgressVisible;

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
        /// Handler exceptions are swallowed so they never reach the caller reporting progress.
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


        /// <summary>
        /// Samples starts as an empty list, so the counts and IsAde work before any samples are
        /// loaded.
        /// </summary>
        public TabIntervento()
        {
            Samples = new List<TabSample>();
        }

        /// <summary>
        /// Is this an ADE intervento?
        /// </summary>
        public bool IsAde => Samples.Any(_ => _.Type == AnalysisType.Ade);

        /// <summary>
        /// Returns the same localized label for every visit and carries none of its data.
        /// </summary>
        public override string ToString()
        {
            return LanguageManager.Instance[180]; // Generic Intervento
        }
    }
}
