/*
 * Reads and writes the app's stored preferences through an IPrefService, turning raw integer,
 * string and boolean values into typed settings. PrefProvider is a lazily created singleton, and
 * the service itself is resolved from DependencyService on first use and then kept. Most getters
 * pass a default to Get, so a missing key yields that default, and many also fall back with ??
 * when the service cannot be resolved. ReportSettings gathers more than twenty report preferences
 * into one object, and DealerLast also feeds the default CSV separator.
 */
using EllaLio.Core;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.Report;
using static AASW15.Functions.Prefs;
using static AASW15.Functions.Prefs.APP_ARCHIVE_UPLOAD_RULE;
using AASW15.Interfaces;
using AASW15.Services;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using MITEVEX.Lang;
using MITEVEX.Utility.Core;
using System;
using sw.j1grpc;

namespace AASW15.Functions {
    public sealed class PrefProvider {

        /// <summary>
        /// Created on the first read of Instance and then reused for the life of the process.
        /// </summary>
        private static PrefProvider _Instance;

        private IPrefService _PrefService = null;

        /// <summary>
        /// Resolved once; while DependencyService returns null, each access tries again.
        /// </summary>
        private IPrefService Prefs {
            get {
                if (_PrefService == null)
                    _PrefService = DependencyService.Get<IPrefService>();
                return _PrefService;
            }
        }

        #region [Singleton]

        public static PrefProvider Instance {
            get {
                if (_Instance == null)
                    _Instance = new PrefProvider();
                return _Instance;
            }
        }

        #endregion


        #region [General]

        /// <summary>
        /// Negative stored values mean no dealer, so -1 (the default and what DealerLastSet writes
        /// for null) gives null. The value passes through byte before the enum cast, so 300 would
        /// read as 44.
        /// </summary>
        public DEALER_ENUM? DealerLast {
            get {
                var dealer = Prefs?.Get<APP_LAST_DEALER>(-1);
                if (dealer >= 0)
                    return (DEALER_ENUM)(byte)dealer.Value;

                return null;
            }
        }

        /// <summary>
        /// A null dealer writes -1 only to APP_LAST_DEALER and leaves the remember keys alone, so
        /// DealerLast is cleared while DealerLastRemember keeps the last non-null dealer. The
        /// family is remembered only with a dealer and only when it is not UNKNOWN.
        /// </summary>
        public void DealerLastSet(e_AnalyzerType family, DEALER_ENUM? dealer) {
            int val = -1;
            if (dealer != null) {
                val = (int)dealer;
                Prefs?.Set<APP_LAST_DEALER_REMEMBER>(val);
                if (family != e_AnalyzerType.UNKNOWN)
                    Prefs?.Set<APP_LAST_FAMILY_REMEMBER>((int)family);
            }
            Prefs?.Set<APP_LAST_DEALER>(val);
        }

        /// <summary>
        /// A stored negative value, including the default -1, reads as default(J1Country), the enum
        /// value 0.
        /// </summary>
        public J1Country J1CountryLastRemember { 
            get {
                var country = Prefs?.Get<APP_LAST_J1COUNTRY_REMEMBER>(-1);
                if (country >= 0)
                    return (J1Country)country;
                
                return default(J1Country);
            }
            set {
                // Values of zero or below are ignored, so this setter cannot put the stored
                // country back to 0.
                if ((int)value > 0) {
                    Prefs?.Set<APP_LAST_J1COUNTRY_REMEMBER>((int)value);
                }
            }
        }

        public DEALER_ENUM? DealerLastRemember {
            get {
                var dealer = Prefs?.Get<APP_LAST_DEALER_REMEMBER>(-1);
                if (dealer >= 0)
                    return (DEALER_ENUM)(byte)dealer.Value;

                return null;
            }
        }

        public e_AnalyzerType FamilyLastRemember {
            // Defaults to 0, cast through byte like the dealer values.
            get => (e_AnalyzerType)(byte) Prefs.Get<APP_LAST_FAMILY_REMEMBER>(0);
        }

        public ReportSettings ReportSettings( IUtilInfo uinfo ) {
            // The banner default depends on the platform, and a stored value that is null or
            // whitespace falls back to it.
            var banner = Constants.BannerPdf;
            if (uinfo.RuntimePlatform == e_RuntimePlatform.Windows)
                banner = LibConstants.BannerPdfPath;
            var bannerPdfSetting = Prefs?.Get<APP_REPORT_BANNER_PATH>(banner, true) ?? banner;
            if(string.IsNullOrWhiteSpace(bannerPdfSetting))
                bannerPdfSetting = banner;
            
            return new ReportSettings(
                bannerFilePath : bannerPdfSetting,
                samplesPerFile : Prefs?.Get<APP_REPORT_CSV_SAMPLES_PER_FILE>(500) ?? 500,
                tickTimeS : Prefs?.Get<APP_REPORT_CSV_TICKTIME>(1) ?? 1,
                separator : Prefs?.Get<APP_REPORT_CSV_SEPARATOR>(Constants.CSV_SEPARATOR_DEFAULT(DealerLast), false),
                startDate : DataStructsFunctions.DatetimeFromTicks(Prefs?.Get<APP_REPORT_CSV_STARTDATE>(0L) ?? 0L),
                endDate : DataStructsFunctions.DatetimeFromTicks(Prefs?.Get<APP_REPORT_CSV_STOPDATE>(0L) ?? 0L),
                printCompanyData : Prefs?.Get<APP_REPORT_COMPANY_ENABLED>(true) ?? true,
                company : Prefs?.Get<APP_REPORT_COMPANY>("", true) ?? string.Empty,
                companyAdd1 : Prefs?.Get<APP_REPORT_COMPANY_ADDRESS1>("", true) ?? string.Empty,
                companyAdd2 : Prefs?.Get<APP_REPORT_COMPANY_ADDRESS2>("", true) ?? string.Empty,
                companyAdd3 : Prefs?.Get<APP_REPORT_COMPANY_ADDRESS3>("", true) ?? string.Empty,
                companyPhone : Prefs?.Get<APP_REPORT_COMPANY_PHONE>("", true) ?? string.Empty,
                splitStrategy : (AnalyzerReportFileCreationType?)Prefs?.Get<APP_REPORT_SPLIT_STRATEGY>(1) ?? AnalyzerReportFileCreationType.ONE_FILE_FOR_PLANT_DATA,
                addTimestamp : Prefs?.Get<APP_REPORT_FILENAME_ADD_TIMESTAMP>(true) ?? true,
                reportAnalyzerExportAnalyzerData : Prefs?.Get<APP_REPORT_EXPORT_ANALYZER_DATA>(true) ?? true,
                reportAnalyzerExportPlantData : Prefs?.Get<APP_REPORT_EXPORT_PLANT_DATA>(true) ?? true,
                reportAnalyzerExportSamples : Prefs?.Get<APP_REPORT_EXPORT_SAMPLES>(true) ?? true,
                reportAnalyzerExportPlantMeasures : Prefs?.Get<APP_REPORT_EXPORT_PLANT_MEASURES>(true) ?? true,
                reportExportAvgSample : Prefs?.Get<APP_REPORT_EXPORT_AVG_SAMPLE>(true) ?? true,
                csvFlowDirection : (CSV_REPORT_TYPE_FORMAT?)Prefs?.Get<APP_REPORT_CSV_FLOW>(0) ?? CSV_REPORT_TYPE_FORMAT.OFF,
                h2AutoZeroSkip : Prefs?.Get<APP_REPORT_H2_SKIP_AZ>(false) ?? false,
                usePrintMeasureList : Prefs?.Get<APP_REPORT_USE_PRINT_LIST>(false) ?? false
            );
        }

        #endregion


        #region [Data Logger]

        public bool DataLoggerPc {
            get => Prefs.Get<APP_DATALOGGER_PC>(false);
        }

        /// <summary>
        /// Returns true only when h2 is set and the stored mode index, default 0, points to a list
        /// entry whose Enum is DATA_LOGGER_PERIODIC. For example, a stored 2 with modes[2] periodic
        /// gives true. An index outside the list matches nothing and gives false, and any exception
        /// is logged and also gives false.
        /// </summary>
        public bool H2Periodic(bool h2) {
            try {
                if (h2) {
                    var modes = Constants.DataLoggerModesForH2();
                    for (int i = 0; i < modes.Count; i++) {
                        if (i == Prefs.Get<APP_H2_DATALOGGER_MODE>(0))
                            if (modes[i].Enum == e_DataLoggerModesU.DATA_LOGGER_PERIODIC)
                                return true;
                    }
                }
            }
            catch(Exception ex) {
                Logger.E( ex, "PrefProvider.H2Periodic. H2={H2}", h2 );
            }
            return false;
        }

        #endregion


        #region [CSV Report]

        public int GeneralCSVSamplesPerFile { 
            // Default of 500 samples when nothing is stored.
            get => Prefs.Get<APP_REPORT_CSV_SAMPLES_PER_FILE>(500);
        }

        public string GeneralCSVSeparator {
            get => Prefs.Get<APP_REPORT_CSV_SEPARATOR>(Constants.CSV_SEPARATOR_DEFAULT(DealerLast), false);
        }

        #endregion


        #region [Backups]

        public string Username {
            get => Prefs.Get<API_LOGIN_EMAIL>("", true);
        }

        public bool SurnameFirst {
            get => Prefs.Get<APP_SURNAME_FIRST>(true);
        }

        public string BackupFullPath {
            get => Prefs?.Get<APP_BACKUP_FULL_PATH>("", true);
            set => Prefs?.Set<APP_BACKUP_FULL_PATH>(value);
        }

        public bool BackupEnabled {
            get => Prefs.Get<APP_BACKUP_FULL_ENABLED>(false);
            set => Prefs?.Set<APP_BACKUP_FULL_ENABLED>(value);
        }

        public int BackupDays {
            // Defaults to 180 when no period is stored.
            get => Prefs.Get<APP_BACKUP_FULL_PERIOD>(180);
            set => Prefs?.Set<APP_BACKUP_FULL_PERIOD>(value);
        }
        #endregion


        #region [App Archive Upload Rules]

        /// <summary>
        /// Stored as the int of the value's byte, so reads and writes round-trip through byte; the
        /// default 0 gives the enum's zero value.
        /// </summary>
        public e_ArchiveUploadRule ArchiveUploadRule {
            get => (e_ArchiveUploadRule)(byte)Prefs.Get<APP_ARCHIVE_UPLOAD_RULE>(0);
            set => Prefs?.Set<APP_ARCHIVE_UPLOAD_RULE>((int)(byte)value);
        }

        #endregion
    }
}
