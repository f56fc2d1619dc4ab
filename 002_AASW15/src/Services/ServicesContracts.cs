/*
 * Declares the contracts shared by the app's services, plus the enums they pass around.
 * IVComService builds and stops an AnalyzerService over a chosen VCom layer. ISessionService
 * exposes the session stage, pairing, login tokens and the analysis, download, configuration,
 * print and maintenance operations, and reaches the same AnalyzerService type through AnaSrv.
 * IShellNavigationService handles route navigation, and IUIService handles toasts, alerts, popups,
 * Bluetooth, store checks and file export. Each enum gives some members a second name that shares
 * the first one's value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using AASW15.Interfaces;
using AASW15.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.ApplicationModel;
using EllaLio.Core.Data.Analyzer;

using AASW15.Models;
using EllaLio.Core.Communication;

using System.Collections.Concurrent;

using EllaLio.Core.Data.Models;

using EllaLio.Core.Data;
using MITEVEX.VCom;

using static EllaLio.Core.Communication.CommandConstants;

using sw.j1grpc.Core;
using e_AnalysisDataloggerCmd = EllaLio.Core.Communication.CommandConstants.e_AnalysisDataloggerCmd;

namespace AASW15.Services
{
    /// <summary>
    /// Istanzia e gestisce il layer di comunicazione
    /// </summary>
    public interface IVComService
    {
        #region Public methods
        void DisposeDelegate(bool unpair = false);
        /// <summary>
        /// The int result is the only outcome the caller receives; this contract has no other
        /// status output.
        /// </summary>
        Task<int> AnalyzerServiceFactory(MITEVEX.VCom.e_VComLayer layer, IVComFactory vcomFactory, SessionService sessionService);
        /// <summary>
        /// Every parameter has a default: no wait after stopping, no dispose and no unpair. A bare
        /// call therefore requests only the stop.
        /// </summary>
        Task AnalyzerServiceStop(int awaitAfterStopTimeMs = 0, bool dispose = false, bool unpair = false);
        #endregion Public methods

        #region Public properties
        IVCom VCom { get; }

        /// <summary>
        /// Legge lo stato della proprieta`
        /// </summary>
        AnalyzerService AnalyzerService { get; }

        #endregion Public properties

        string GetJ1AnalyzerIPFirstOrDefault();
        Task<bool> J1AnalyzerIsConnectedViaGrpc(string ipJ1);
        Task<bool> J1AnalyzerSoftwareUpdate(string ipJ1);
    }

    public enum e_AnaServiceStage
    {
        Connected,
        Writing,
    }

    /// <summary>
    /// Each failure takes its own bit, so codes can be OR-ed together. AnalysisStartWrongStage |
    /// AnalysisStartException gives 3, and Success (0) means no bit is set.
    /// </summary>
    [Flags]
    public enum e_SSReturnCodes : ulong
    {
        Success = 0,
        AnalysisStartWrongStage = 1 << 0,
        AnalysisStartException = 1 << 1,

        // Names the session service uses for the same flags.
        SessionInconsistentState = AnalysisStartWrongStage,
        /// <summary>
        /// Aliases share values with the primary names, so ToString on 1 or 2 may return either
        /// name. Compare these codes by value, not by text.
        /// </summary>
        SessionStartAnalysisError = AnalysisStartException,
    }

    /// <summary>
    /// The primary stages run 0 to 7 in declaration order, from PowerOff to FatalBlockingError. For
    /// example, Pinging is 4, and both Ping and Data below equal 4 too.
    /// </summary>
    public enum e_SessionStage
    {
        PowerOff,
        Idle,
        SerialNumber,
        BootStrap,
        Pinging,
        Snap,
        Print,
        FatalBlockingError,

        // Names of the same stages used by callers written for another version.
        Disconnected = PowerOff,
        Connected = Idle,
        /// <summary>
        /// Connected and PairedReset both equal Idle (1). A switch cannot have separate case labels
        /// for them, because duplicate case values do not compile.
        /// </summary>
        PairedReset = Idle,
        AnalyzerVersion = SerialNumber,
        Ping = Pinging,
        Data = Pinging,
    }


    public interface ISessionService
    {
        #region Public methods

        Task<int> UpdateConnectionLayer(string caller, string deviceName);

        Task<(bool success, bool bootertapped)> Bootstrap(Device analyzer, bool pairModeFast, bool forceBootstrapFromRecap);

        bool Stop(string caller, bool unpaired);

        void Pair();
        void Unpair();
        string IdToken { get; set; }
        string RefreshToken { get; set; }
        bool IsLogged { get; }
        /// <summary>
        /// Unlike Stop and AnalyzerServiceStop, the unpairing flag here defaults to true.
        /// </summary>
        void Logout(bool unpairing = true);
        #endregion Public methods

        #region Public properties
        e_SessionStage Stage { get; }

        int Progress { get; }

        AnalyzerService AnaSrv { get; }

        Device PairedDevice { get; }
        bool IsPaired { get; }
        /// <summary>
        /// Returns the bool result and also hands back a scan name through the out parameter.
        /// </summary>
        public bool IsPairedPrefs(out string scanName);
        #endregion Public properties

        AnalyzerSoftwareUpdate SoftwareUpdate { get; }

        /// <summary>
        /// The ulong result has the same underlying type as e_SSReturnCodes, so it can be cast to
        /// those flags. A value of zero equals Success.
        /// </summary>
        Task<ulong> AnalysisStart(string caller, bool recovering, AnalysisViewModelParameter anParam);
        Task AnalysisStop();
        Task<bool> DeleteChemistRecordAsync(string caller, uint record = 1);
        Task<bool> AnalysisSaveManual();
        Task<bool> AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd ssp);
        /// <summary>
        /// Both items of the returned tuple are nullable, so either one can come back null and
        /// callers must check each.
        /// </summary>
        Task<(TabCustomer? TabCust, TabIntervento? J1TabInterv)> AnalysisDownload1(TabCustomer j1CustomerToAttach, TabSito j1SiteToAttach, Dictionary<uint,string> sampleNotes1Based);
        /// <summary>
        /// Returns void, so no result reaches the caller, unlike AnalysisDownloadChemistBySlotId
        /// below. A null retries value is a distinct case from zero.
        /// </summary>
        void AnalysisDownloadAll(bool registryOnly, int? retries = null);

        Task<bool> AnalysisDownloadChemistBySlotId(int retries, ushort memNum);
        void H2PeriodicToggle(string completePath, string notes);
        Task<bool> UpdateConfiguration(AnalyzerConfiguration config);
        /// <summary>
        /// Unlike the other UpdateConfiguration overloads, this one returns void, so the caller
        /// gets no success flag.
        /// </summary>
        void UpdateConfiguration4(AnalyzerConfigurationH2 configH2);
        Task<bool> UpdateConfigurationMeasList(AnalyzerConfiguration config);
        void DownloadAllFuels(int? retries);
        Task<bool> DownloadAllSensors();
        Task<bool> DownloadInfoService();
        bool PrintSupportedByAna { get; }
        bool PrintCurrentStart(e_PrintTicket ticket, bool newEnabled, int index=1);
        /// <summary>
        /// Only customerId is required. The intervention, sample and sample-list arguments all
        /// default to null.
        /// </summary>
        bool PrintDbStart(uint customerId, uint? j1InterventoId = null, uint ? sampleIdOrNullForAverage=null, List<int?> j1SampleIds=null);

        #region vista Live
        /// <summary>
        /// Memorizzo il riferimento alla LiveViewStacked per eventi di navigazione open/close
        /// </summary>
        void StoreTopStackedViewModel(object viewModel);
        Task<bool> Sleep(bool toSleep);
        bool Sleeping { get; }
        Task<bool> PumpStart(bool userButton);
        Task<bool> PumpStop(bool userButton);
        bool PumpStatus { get; }

        #endregion

        #region csv real time
        bool CsvRealTime { get; }
        string CsvPath { get; }
 
        object LastState { get; set; }
        BackupItem LastBackup { get; set; }
        void CsvRealTimeToggle(string path, string notes);
        #endregion

        Task<bool> UpdateFuel(FuelLib fuelEdited, byte pattern);
        Task<bool> UpdateManuf(EllaLio.Core.K2.Data.Analyzer.K2Configuration0 config0);
        Task<bool> UpdateRetailer(EllaLio.Core.Data.Analyzer.Configuration02 config2, EllaLio.Core.Data.Analyzer.InfoService infoservice);
        Task Reboot();
        Task<bool> UpdateOperators(ObservableCollection<Operator> operators);
        Task<bool> UpdateAlarms(Alarms alarms);
        Task<EllaLio.Core.Data.Analyzer.DataStructs.SENSOR_CORRECTION> SensorLinearizationRead(byte sensorPos1Based);
        Task<bool> MemoriesExistsJ1(TabCustomer customerToUpload);
        bool MemoriesUploadAllowed(bool registryOnly);
        void AutozeroH2ForcedStart();
        
        void AppCenterOneTimeEventTrack();

        #region maintenance reminder
        /// <summary>
        /// The five unnamed items have the same types, in the same order, as
        /// MaintenanceReminderWrite's parameters: bool, UInt16 and three bytes.
        /// </summary>
        Task<(bool, UInt16, byte, byte, byte)> MaintenanceReminderRead();
        Task<bool> MaintenanceReminderWrite(bool enable, UInt16 year, byte month, byte day, byte noticeDayBeforeToExpire);
        #endregion

        #region scontrino
        Task<bool> ScontrinoHeaderRead();
        Task<bool> ScontrinoHeaderWrite(EllaLio.Core.Data.Analyzer.Headers headers);
        #endregion

        float FirmwareVersion { get; }
    }

    public interface IShellNavigationService
    {
        Task NavigateToAsync(string route, IDictionary<string, object> routeParameters = null);
        Task PopAsync();
        Task PopToRootAsync();
    }

    public interface IUIService
    {
        void ToastShow(string message);
        Task ToastShowAsync(string message);
        Task DisplayAlert(string title, string message, string cancel);
        /// <summary>
        /// The overloads differ by result. The three-string form returns a bare Task, the
        /// four-string form a bool, and the popup form an object.
        /// </summary>
        Task<bool> DisplayAlert(string title, string message, string cancel, string accept);
        Task<object> DisplayAlert(IBasePopup popup);
        Task<object> ShowPopup(IBasePopup popup);

        /// <summary>
        /// Returns the MAUI PermissionStatus enum rather than a bool, so callers can tell Denied
        /// from Granted and from other states.
        /// </summary>
        Task<PermissionStatus> CheckBluetooth();

        /// <summary>
        /// Gestione richiesta accensione bluetooti`e snagtura posizione GPS
        /// </summary>
        Task<(bool, bool)> StartBluetooth(IBasePopup noBluetoothWarningPopup, IBasePopup noLocationWarningPopup);
        bool IsInstalledLatestAppVersion();
        /// <summary>
        /// This async check also returns a string alongside the bool, which the synchronous
        /// IsInstalledLatestAppVersion above does not.
        /// </summary>
        Task<(bool, string)> CheckIsInstalledLatestAppVersion();
        Task<bool> OpenAppInStore();
        string FileCacheDirectory();
        bool FileCacheShare(string file);
        Task<bool> FileExport(string file, bool share, bool internalPath);
    }
}
