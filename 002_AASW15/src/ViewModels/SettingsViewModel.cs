/*
 * Backs a settings page by loading report, language, print, backup and archive-upload preferences,
 * letting bound properties edit them, and writing them back on save. The constructor fills private
 * fields and the _ReportSettings object from _Prefs and PrefProvider.Instance, then clears
 * IsChanged. Setters edit those copies and call CheckChanges, which sets IsChanged. SaveCommand
 * persists everything and navigates home, and OnDisappearing uses IsChanged to offer that save
 * when the page is left. The archive upload rule is shown as a localized label but stored as an
 * index, and GetArchiveUploadRule and SaveCommand convert between the two.
 */
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using MITEVEX.J1Comm;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MITEVEX.Lang;
using AASW15.Localization;
using static EllaLio.Core.Communication.CommandConstants;

namespace AASW15.ViewModels
{
    public class SettingsViewModel : BaseContentViewModel
    {
        /// <summary>
        /// Used only by BugReportSendCommand, which does nothing when this is null.
        /// </summary>
        readonly IBugReporterService _BugReporter;

        #region MEMBERS
        Language _Language;
        /// <summary>
        /// Current selections, each an entry taken from its option list so that a picker bound to
        /// the list can match it.
        /// </summary>
        EnumTrans<AnalyzerReportType> _ReportFormat;
        EnumTrans<e_PrintTicket> _SelectedPrintMode;
        List<EnumTrans<AnalyzerReportType>> _ReportFormats;
        List<EnumTrans<e_PrintTicket>> _LivePrintModeList;
        /// <summary>
        /// Assigned at field initialization, unlike the other option lists, which the constructor
        /// builds.
        /// </summary>
        List<EnumTrans<AnalyzerReportFileCreationType>> _FileCreationModes = ReportSettings.FileCreationModes;
        List<EnumTrans<CSV_REPORT_TYPE_FORMAT>> _ReportCsvFlows;

        // Backup
        bool _BackupEnabled;
        /// <summary>
        /// Working copies of the PrefProvider backup settings; only SaveCommand writes them back.
        /// </summary>
        int _BackupDays;
        string _BackupPath;

        // Memory Archive Upload
        List<string> _MemoryUploadRules = null;
        /// <summary>
        /// Always one of the strings in _MemoryUploadRules; SaveCommand turns it back into an
        /// index.
        /// </summary>
        string _MemoryUploadRuleSelected = null;
        #endregion
        /// <summary>
        /// A setting edited on the page marks the page changed, so leaving it asks whether to save.
        /// </summary>
        void CheckChanges()
        {
            IsChanged = true;
        }
        public SettingsViewModel(ILoggerFactory logP, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IShellNavigationService navigation, IBugReporterService bugReporter, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService)
        {

            // The option lists are built before the lookups below, because Trova searches these
            // lists for the stored values.
            _ReportFormats = Constants.ReportTypes(Dealer);
            _LivePrintModeList = Constants.LivePrintModes();
            _ReportCsvFlows = Constants.ReportCSVFlows();
            // The format is stored as the enum name, with Excel as the default when nothing is
            // stored.
            _ReportFormat = EnumTrans<AnalyzerReportType>.Trova(ReportFormats, _Prefs.Get<Prefs.APP_REPORT_FORMAT>(AnalyzerReportType.Excel.ToString(), false));
            // The print mode is stored as an int, defaulting to 255 when unset, and is cast to
            // e_PrintTicket before the lookup.
            _SelectedPrintMode = EnumTrans<e_PrintTicket>.Trova(_LivePrintModeList,(e_PrintTicket)  _Prefs.Get<Prefs.APP_LIVE_PRINT_MODE>(255));

            _Language = null;
            // Picks the language whose full ISO code equals the stored override. The loop does not
            // stop at a match, so with duplicate codes the last one wins.
            foreach (Language l in LanguageManager.Instance.Languages)
            {
                if (l.ISOCodeComplete == _Prefs.Get<Prefs.APP_LANGUAGE_OVERRIDE>(""))
                {
                    _Language = l;
                }
            }
            // With no override stored, or none that matches, falls back to the current language
            // ID, or English when there is none.
            if (_Language == null)
            {
                _Language = new Language(LanguageManager.Instance.ID.GetValueOrDefault(e_Languages.English));
            }

            // The report properties below edit this object in place, and SaveCommand persists it
            // field by field.
            _ReportSettings = PrefProvider.Instance.ReportSettings(_UtilInfo);

            _BugReporter = bugReporter;

            _BackupEnabled = PrefProvider.Instance.BackupEnabled;
            _BackupDays = PrefProvider.Instance.BackupDays;
            _BackupPath = PrefProvider.Instance.BackupFullPath;

            // Windows lists three upload rules and other platforms two, so a stored index of 2 is
            // out of range off Windows and gets clamped by GetArchiveUploadRule.
            if (util.RuntimePlatform == e_RuntimePlatform.Windows)
            {
                _MemoryUploadRules = [LanguageManager.Instance[3862], LanguageManager.Instance[3863], LanguageManager.Instance[3864]];

            }
            else
            {

                _MemoryUploadRules = [LanguageManager.Instance[3862], LanguageManager.Instance[3863]];

            }

            // The index is already clamped to the list length, so this lookup stays in range.
            int idx = GetArchiveUploadRule();
            _MemoryUploadRuleSelected = _MemoryUploadRules[idx];

            // Fields were assigned directly, bypassing CheckChanges; this reset makes the page
            // open as unchanged.
            IsChanged = false;
        }

        /// <summary>
        /// Nothing awaits an async void method, so errors from the prompt or the save are caught
        /// and logged here.
        /// </summary>
        public override async void OnDisappearing()
        {
            try
            {
                if (IsChanged)
                {
                    // The result is true when the first button is chosen, which runs SaveCommand.
                    var response = await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3243], LanguageManager.Instance[47], LanguageManager.Instance[LangID.CANCEL], false));
                    if (response)
                    {
                        // On this path base.OnDisappearing is not called; SaveCommand does its own
                        // navigation.
                        SaveCommand.Execute(null);
                    }
                    else
                    {
                        base.OnDisappearing();
                    }
                }
                else
                {
                    base.OnDisappearing();
                }
            }
            catch (Exception e)
            {
                SETTINGS_E("Save error",e);
            }
        }
        public bool BugReportVisible => Constants.BugReportEnabled;
        public bool QrAndDataloggerMode => Constants.QrAndDataloggerMode;
        public List<Language> Languages => LanguageManager.Instance.Languages;
        public Language Language
        {
            get { return _Language; }
            set
            {
                // SetProperty returns false for an equal value, so reselecting the same language
                // does not mark the page changed.
                if (SetProperty(ref _Language, value))
                {
                    CheckChanges();
                }
            }
        }
        public List<EnumTrans<AnalyzerReportType>> ReportFormats => _ReportFormats;

        public List<EnumTrans<e_PrintTicket>> LivePrintModeList => _LivePrintModeList;
        public EnumTrans<AnalyzerReportType> ReportFormat
        {
            get { return _ReportFormat; }
            set
            {
                if (SetProperty(ref _ReportFormat, value))
                {
                    CheckChanges();
                }
                // These are raised even when the value is unchanged, so the visibility flags
                // always re-evaluate.
                OnPropertyChanged(nameof(ReportBannerVisible));
                OnPropertyChanged(nameof(CsvSeparatorVisible));
            }
        }

        public EnumTrans<e_PrintTicket> SelectedPrintMode
        {
            get { return _SelectedPrintMode; }
            set
            {
                if (SetProperty(ref _SelectedPrintMode, value))
                {
                    CheckChanges();
                }
            }
        }

        /// <summary>
        /// The banner option applies only to Excel reports and is hidden in QR and datalogger mode.
        /// </summary>
        public bool ReportBannerVisible => ReportFormat?.Enum == AnalyzerReportType.Excel && !QrAndDataloggerMode;
        /// <summary>
        /// Shown only for CSV; a null format hides both this field and the banner option.
        /// </summary>
        public bool CsvSeparatorVisible => ReportFormat?.Enum == AnalyzerReportType.CSV;
       
        /// <summary>
        /// Edits _ReportSettings in place and, unlike Language, marks the page changed on every
        /// assignment, even one that repeats the same path.
        /// </summary>
        public string ReportBannerFile
        {
            get => _ReportSettings.BannerFilePath;
            set
            {
                _ReportSettings.BannerFilePath = value;
                CheckChanges();
                OnPropertyChanged(nameof(ReportBannerFile));
                // The two derived properties depend on the path, so they are refreshed as well.
                OnPropertyChanged(nameof(ReportBannerFileIsDefault));
                OnPropertyChanged(nameof(ReportBannerFileName));
            }
        }

        /// <summary>
        /// An empty path and the platform default path both count as default.
        /// </summary>
        public bool ReportBannerFileIsDefault => string.IsNullOrEmpty(ReportBannerFile) ||
            ReportBannerFile == Prefs.APP_REPORT_BANNER_PATH.PlatformDefault(_UtilInfo);

        /// <summary>
        /// For example, a custom path ending in logo.png shows "logo.png", while the default shows
        /// "---".
        /// </summary>
        public string ReportBannerFileName => ReportBannerFileIsDefault ? "---" : Path.GetFileName(ReportBannerFile);

        public int CSVSamplesPerFile
        {
            get => _ReportSettings.SamplesPerFile;
            set
            {
                _ReportSettings.SamplesPerFile = value;
                CheckChanges();
                OnPropertyChanged(nameof(CSVSamplesPerFile));
            }
        }
        public string CSVSeparator
        {
            get => _ReportSettings.ReportDataSeparator;
            set
            {
                _ReportSettings.ReportDataSeparator = value;
                CheckChanges();
                OnPropertyChanged(nameof(CSVSeparator));
            }
        }

        public int CSVTickTime
        {
            get => _ReportSettings.TickTimeSeconds;
            set
            {
                _ReportSettings.TickTimeSeconds = value;
                CheckChanges();
                OnPropertyChanged(nameof(CSVTickTime));
            }
        }
        /// <summary>
        /// The setter also raises CSVStartDateEnabled, because that flag is derived from whether a
        /// date is set.
        /// </summary>
        public DateTime? CSVStartDate
        {
            get => _ReportSettings.StartDate;
            set
            {
                _ReportSettings.StartDate = value;
                CheckChanges();
                OnPropertyChanged(nameof(CSVStartDate));
                OnPropertyChanged(nameof(CSVStartDateEnabled));
            }
        }
        /// <summary>
        /// Turning this on seeds the start date with the current time, and turning it off clears
        /// it. The CSVStartDate setter has already marked the change.
        /// </summary>
        public bool CSVStartDateEnabled
        {
            get => CSVStartDate.HasValue;
            set
            {
                if (value == true)
                {
                    CSVStartDate = DateTime.Now;
                }
                else
                {
                    CSVStartDate = null;
                }
                CheckChanges();
                OnPropertyChanged(nameof(CSVStartDate));
            }
        }

        public DateTime? CSVEndDate
        {
            get => _ReportSettings.EndDate;
            set
            {
                _ReportSettings.EndDate = value;
                CheckChanges();
                OnPropertyChanged(nameof(CSVEndDate));
                OnPropertyChanged(nameof(CSVEndDateEnabled));
            }
        }
        /// <summary>
        /// Turning this on sets the end one hour after now; at 10:00 it becomes 11:00, giving a
        /// one-hour window if the start was also just enabled.
        /// </summary>
        public bool CSVEndDateEnabled
        {
            get => CSVEndDate.HasValue;
            set
            {
                if (value == true)
                {
                    CSVEndDate = DateTime.Now.AddHours(1);
                }
                else
                {
                    CSVEndDate = null;
                }
                CheckChanges();
                OnPropertyChanged(nameof(CSVEndDate));
            }
        }

        public bool CSVH2SkipAutozero
        {
            get => _ReportSettings.H2AutoZeroSkip;
            set
            {
                _ReportSettings.H2AutoZeroSkip = value;
                CheckChanges();
                OnPropertyChanged(nameof(CSVH2SkipAutozero));
            }
        }
        public bool ReportUsePrintList
        {
            get => _ReportSettings.UsePrintMeasureList;
            set
            {
                _ReportSettings.UsePrintMeasureList = value;
                CheckChanges();
                OnPropertyChanged(nameof(ReportUsePrintList));
            }
        }

        /// <summary>
        /// False whenever H2AnyKind is false, without querying PrefProvider.
        /// </summary>
        public bool H2Periodic => H2AnyKind && PrefProvider.Instance.H2Periodic(H2AnyKind);
        /// <summary>
        /// A constant 48 that does not depend on any setting.
        /// </summary>
        public int MaxLengthCompany => 48;
        public bool PrintCompanyData
        {
            get => _ReportSettings.PrintCompanyData;
            set
            {
                _ReportSettings.PrintCompanyData = value;
                CheckChanges();
                OnPropertyChanged(nameof(PrintCompanyData));
            }
        }
        public string Company
        {
            get => _ReportSettings.Company;
            set
            {
                _ReportSettings.Company = value;
                CheckChanges();
                OnPropertyChanged(nameof(Company));
            }
        }
        public string CompanyPhone
        {
            get => _ReportSettings.CompanyPhone;
            set
            {
                _ReportSettings.CompanyPhone = value;
                CheckChanges();
                OnPropertyChanged(nameof(CompanyPhone));
            }
        }

        public string CompanyAddress1
        {
            get => _ReportSettings.CompanyAddress1;
            set
            {
                _ReportSettings.CompanyAddress1 = value;
                CheckChanges();
                OnPropertyChanged(nameof(CompanyAddress1));
            }
        }
        public string CompanyAddress2
        {
            get => _ReportSettings.CompanyAddress2;
            set
            {
                _ReportSettings.CompanyAddress2 = value;
                CheckChanges();
                OnPropertyChanged(nameof(CompanyAddress2));
            }
        }
        public string CompanyAddress3
        {
            get => _ReportSettings.CompanyAddress3;
            set
            {
                _ReportSettings.CompanyAddress3 = value;
                CheckChanges();
                OnPropertyChanged(nameof(CompanyAddress3));
            }
        }

        public List<EnumTrans<AnalyzerReportFileCreationType>> FileCreationModes => _FileCreationModes;

        /// <summary>
        /// Has no backing field. Reads translate _ReportSettings.FileSplitStrategy through Trova,
        /// and writes store only the enum.
        /// </summary>
        public EnumTrans<AnalyzerReportFileCreationType> FileCreationMode
        {
            get => EnumTrans<AnalyzerReportFileCreationType>.Trova(FileCreationModes, _ReportSettings.FileSplitStrategy);
            set
            {
                _ReportSettings.FileSplitStrategy = value.Enum;
                CheckChanges();
                OnPropertyChanged(nameof(FileCreationMode));
            }
        }

        public bool AddTimestamp
        {
            get => _ReportSettings.ReportAnalyzerTimestamp;
            set
            {
                _ReportSettings.ReportAnalyzerTimestamp = value;
                CheckChanges();
                OnPropertyChanged(nameof(AddTimestamp));
            }
        }

        public bool ExportAnalyzerData
        {
            get => _ReportSettings.ReportAnalyzerExportAnalyzerData;
            set
            {
                _ReportSettings.ReportAnalyzerExportAnalyzerData = value;
                CheckChanges();
                OnPropertyChanged(nameof(ExportAnalyzerData));
            }
        }
        public bool ExportPlantData
        {
            get => _ReportSettings.ReportAnalyzerExportPlantData;
            set
            {
                _ReportSettings.ReportAnalyzerExportPlantData = value;
                CheckChanges();
                OnPropertyChanged(nameof(ExportPlantData));
            }
        }

        public bool ExportSamples
        {
            get => _ReportSettings.ReportAnalyzerExportSamples;
            set
            {
                _ReportSettings.ReportAnalyzerExportSamples = value;
                CheckChanges();
                OnPropertyChanged(nameof(ExportSamples));
            }
        }
        public bool ExportPlantMeasures
        {
            get => _ReportSettings.ReportAnalyzerExportPlantMeasures;
            set
            {
                _ReportSettings.ReportAnalyzerExportPlantMeasures = value;
                CheckChanges();
                OnPropertyChanged(nameof(ExportPlantMeasures));
            }
        }

        /// <summary>
        /// Joins two localized strings with a single space.
        /// </summary>
        public string LabelExportAvgSample => LanguageManager.Instance[30] + " " + LanguageManager.Instance[1302];

        public bool ExportAvgSample
        {
            get => _ReportSettings.ReportExportAvgSample;
            set
            {
                _ReportSettings.ReportExportAvgSample = value;
                CheckChanges();
                OnPropertyChanged(nameof(ExportAvgSample));
            }
        }

        public List<EnumTrans<CSV_REPORT_TYPE_FORMAT>> ReportCsvFlows => _ReportCsvFlows;

        /// <summary>
        /// Works like FileCreationMode: the list entry is found on each read from the enum stored
        /// in _ReportSettings.
        /// </summary>
        public EnumTrans<CSV_REPORT_TYPE_FORMAT> ReportCsvFlow
        {
            get => EnumTrans<CSV_REPORT_TYPE_FORMAT>.Trova(ReportCsvFlows, _ReportSettings.CsvReportFlow);
            set
            {
                _ReportSettings.CsvReportFlow = value.Enum;
                CheckChanges();
                OnPropertyChanged(nameof(ReportCsvFlow));
            }
        }

        /// <summary>
        /// Backup values stay in fields, not in PrefProvider, until SaveCommand copies them.
        /// </summary>
        public bool BackupEnabled
        {
            get => _BackupEnabled;
            set
            {
                _BackupEnabled = value;
                CheckChanges();
                OnPropertyChanged(nameof(BackupEnabled));
            }
        }

        public int BackupDays
        {
            get => _BackupDays;
            set
            {
                _BackupDays = value;
                CheckChanges();
                OnPropertyChanged(nameof(BackupDays));
            }
        }

        public string BackupPath
        {
            get => _BackupPath;
            set
            {
                _BackupPath = value;
                CheckChanges();
                OnPropertyChanged(nameof(BackupPath));
            }
        }

        public List<string> MemoryUploadRules => _MemoryUploadRules;

        /// <summary>
        /// The constructor always assigns an entry from the list, so this is non-null after
        /// construction.
        /// </summary>
        public string MemoryUploadRuleSelected
        {
            get => _MemoryUploadRuleSelected!;
            set
            {
                _MemoryUploadRuleSelected = value;
                CheckChanges();
                OnPropertyChanged(nameof(MemoryUploadRuleSelected));
            }
        }
        #region  COMMANDS
        /// <summary>
        /// Each read of the property creates a new Command. The body writes every report pref, then
        /// the backup and upload settings, then navigates home; Busy is cleared in finally on every
        /// path, including the early return.
        /// </summary>
        public ICommand SaveCommand => new Command( () =>
        {
            try
            {
                Busy = true;

                // A null format is saved as Excel, the same default the constructor uses.
                if (_ReportFormat != null)
                {
                    _Prefs.Set<Prefs.APP_REPORT_FORMAT>(_ReportFormat.Enum.ToString());
                }
                else
                {
                    _Prefs.Set<Prefs.APP_REPORT_FORMAT>(AnalyzerReportType.Excel.ToString());
                }

                // The override is written only when the chosen language's code differs from the
                // current language's (or English when there is none), so keeping the current
                // language leaves the stored override as it was.
                if (_Language.ISOCodeComplete != new Language(LanguageManager.Instance.ID.GetValueOrDefault(e_Languages.English)).ISOCodeComplete)
                {
                    if (DeviceInfo.Platform != DevicePlatform.Android || DeviceInfo.Platform != DevicePlatform.iOS)
                    {
                        _Prefs.Set<Prefs.APP_LANGUAGE_OVERRIDE>(_Language == null ? "" : _Language.ISOCodeComplete);
                    }
                }
                _Prefs.Set<Prefs.APP_REPORT_BANNER_PATH>(_ReportSettings.BannerFilePath);
                _Prefs.Set<Prefs.APP_REPORT_CSV_SAMPLES_PER_FILE>(_ReportSettings.SamplesPerFile);
                _Prefs.Set<Prefs.APP_REPORT_CSV_TICKTIME>(_ReportSettings.TickTimeSeconds);
                _Prefs.Set<Prefs.APP_REPORT_CSV_SEPARATOR>(_ReportSettings.ReportDataSeparator);
                // Dates are converted to ticks with DatetimeToTicks, and a cleared (null) date is
                // passed to it as is.
                _Prefs.Set<Prefs.APP_REPORT_CSV_STARTDATE>(DataStructsFunctions.DatetimeToTicks(_ReportSettings.StartDate));
                _Prefs.Set<Prefs.APP_REPORT_CSV_STOPDATE>(DataStructsFunctions.DatetimeToTicks(_ReportSettings.EndDate));

                _Prefs.Set<Prefs.APP_REPORT_COMPANY_ENABLED>(_ReportSettings.PrintCompanyData);
                _Prefs.Set<Prefs.APP_REPORT_COMPANY>(_ReportSettings.Company);
                _Prefs.Set<Prefs.APP_REPORT_COMPANY_ADDRESS1>(_ReportSettings.CompanyAddress1);
                _Prefs.Set<Prefs.APP_REPORT_COMPANY_ADDRESS2>(_ReportSettings.CompanyAddress2);
                _Prefs.Set<Prefs.APP_REPORT_COMPANY_ADDRESS3>(_ReportSettings.CompanyAddress3);
                _Prefs.Set<Prefs.APP_REPORT_COMPANY_PHONE>(_ReportSettings.CompanyPhone);
                _Prefs.Set<Prefs.APP_REPORT_SPLIT_STRATEGY>((int)_ReportSettings.FileSplitStrategy);
                _Prefs.Set<Prefs.APP_REPORT_FILENAME_ADD_TIMESTAMP>(_ReportSettings.ReportAnalyzerTimestamp);
                // These flags are nullable in _ReportSettings, and the cast extracts the bool that
                // the pref stores.
                _Prefs.Set<Prefs.APP_REPORT_EXPORT_ANALYZER_DATA>((bool)_ReportSettings.ReportAnalyzerExportAnalyzerData!);
                _Prefs.Set<Prefs.APP_REPORT_EXPORT_PLANT_DATA>(_ReportSettings.ReportAnalyzerExportPlantData);
                _Prefs.Set<Prefs.APP_REPORT_EXPORT_SAMPLES>((bool)_ReportSettings.ReportAnalyzerExportSamples!);
                _Prefs.Set<Prefs.APP_REPORT_EXPORT_PLANT_MEASURES>((bool)_ReportSettings.ReportAnalyzerExportPlantMeasures!);
                _Prefs.Set<Prefs.APP_REPORT_EXPORT_AVG_SAMPLE>((bool)_ReportSettings.ReportExportAvgSample!);
                _Prefs.Set<Prefs.APP_REPORT_CSV_FLOW>((int)_ReportSettings.CsvReportFlow);
                _Prefs.Set<Prefs.APP_REPORT_H2_SKIP_AZ>((bool)_ReportSettings.H2AutoZeroSkip!);
                _Prefs.Set<Prefs.APP_REPORT_USE_PRINT_LIST>((bool)_ReportSettings.UsePrintMeasureList!);
                // A null print mode is saved as 255, the value the constructor reads back as its
                // default.
                _Prefs.Set<Prefs.APP_LIVE_PRINT_MODE>((int)(SelectedPrintMode?.Enum ?? (e_PrintTicket)255));

                // The backup settings are written before the path check below, so they are stored
                // even when that check stops the save.
                PrefProvider.Instance.BackupEnabled = _BackupEnabled;
                PrefProvider.Instance.BackupDays = _BackupDays;
                PrefProvider.Instance.BackupFullPath = _BackupPath;

                // If backup is enabled with a blank path, a warning is shown and the save returns
                // before the upload rule is saved, IsChanged is cleared or navigation happens; the
                // page stays open and still counts as changed.
                if(_BackupEnabled && string.IsNullOrWhiteSpace(_BackupPath))
                {
                    _Dialog.PromptDisplayOnMainThread(AlertMessage.WarningNotice(LanguageManager.Instance[2842] ));
                    return;
                }
                // Maps the selected label back to its position, e.g. the second entry gives 1, and
                // an unknown label gives 0. The position is cast straight to the enum, so list
                // order has to follow the enum order.
                int idx = _MemoryUploadRules.FindIndex(r => r == _MemoryUploadRuleSelected);
                if(idx < 0)
                {
                    idx = 0;
                }
                PrefProvider.Instance.ArchiveUploadRule = (Prefs.APP_ARCHIVE_UPLOAD_RULE.e_ArchiveUploadRule)idx;

                // Cleared before navigating, so that a later OnDisappearing does not prompt to
                // save again.
                IsChanged = false;
                try
                {
                    // If going home through the dialog service throws, falls back to shell
                    // navigation to the SummaryMenuViewModel route; that call is not awaited.
                    _Dialog.GoToHomePage(BaseContentViewModel._SessionService!,_shellNavigationService);
                }
                catch (Exception)
                {
                    _shellNavigationService.NavigateToAsync("//"+ nameof(SummaryMenuViewModel), null!);
                }
            }
            catch (Exception e)
            {
                SETTINGS_E("SaveCmd err",e);
            }
            finally
            {
                Busy = false;
            }
        });

        /// <summary>
        /// Goes through the ReportBannerFile setter, so the page is marked changed and the default
        /// and name flags refresh.
        /// </summary>
        public ICommand ReportBannerResetCommand => new Command(() =>
        {
            ReportBannerFile = Prefs.APP_REPORT_BANNER_PATH.PlatformDefault(_UtilInfo);
        });

        /// <summary>
        /// The bool parameter is forwarded to ReportBug as sendByEmail. Nothing is sent while Busy
        /// is set or when no reporter was injected, and Busy is reset in finally even after the
        /// early return.
        /// </summary>
        public ICommand BugReportSendCommand => new Command<bool>(async (sendByEmail) =>
        {
            bool sent=false;
            try
            {
                // Tracked before the reporter and Busy checks, so every invocation is counted,
                // including ignored ones.
                AppCenterUtils.TrackEvent("BugReport");

                if (_BugReporter != null)
                {
                    if (!Busy)
                    {
                        try
                        {
                            SETTINGS_I("Bug report sending...");

                            Busy = true;
                            sent = await _BugReporter.ReportBug("", sendByEmail);

                            SETTINGS_I("Bug report sent=" + sent.ToString());
                            return;
                        }
                        catch (Exception e)
                        {
                            SETTINGS_E("Bug report error",e);
                        }
                        finally
                        {
                            Busy = false;
                        }
                    }
                }
                
            }
            catch (Exception e)
            {
                SETTINGS_E("Generic", e);
            }
        });
        #endregion

        /// <summary>
        /// Reads the stored rule as a byte index. A value past the end of the list, such as 2 on a
        /// platform with two rules, becomes 0.
        /// </summary>
        int GetArchiveUploadRule()
        {
            int idx = (byte)PrefProvider.Instance.ArchiveUploadRule;
            if(idx >= _MemoryUploadRules.Count)
            {
                idx = 0;
            }
            return idx;
        }

        /// <summary>
        /// CallerMemberName supplies the calling member's name; a call inside the
        /// BugReportSendCommand lambda logs "BugReportSendCommand: Bug report sending...".
        /// </summary>
        void SETTINGS_I(string message, [CallerMemberName] string caller = "SETTINGS_I")
        {
            Logger.I(caller + ": " + message, "SETTINGS_I");
        }

        /// <summary>
        /// Joins caller and message with "." and passes the exception on; a failure in
        /// OnDisappearing logs "OnDisappearing.Save error".
        /// </summary>
        void SETTINGS_E(string message, Exception? ex = null, [CallerMemberName] string caller = "SETTINGS_E")
        {
            Logger.E(caller + "." + message, ex, "SETTINGS_E");
        }
    }
}
