/*
 * Runs one session with a paired analyzer: bootstrapping the link, pairing, keeping the link
 * alive, running the analysis loop, printing, and writing settings, files and statistics. A single
 * Stage value is the shared state machine, and every change to it is broadcast over the messenger.
 * Bootstrap must run first, because it replaces the cancellation token source that almost every
 * later call reads and it starts the recap monitor that reconnects on failure. From Pinging,
 * AnalysisStart moves the session to Snap, and each analysis reply comes back through
 * AnalysisResponse, which schedules the next snap. Printing moves the session to Print, and
 * PingStart is called when printing ends. AnalysisStop also calls PingStart unless the session was
 * stopped.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.K0.Data.Analyzer;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K6.Data.Analyzer;
using EllaLio.Core.Report;
using AASW15.Functions;
using AASW15.Models;
using AASW15.ViewModels;
using ApiService;
using ApiService.Utility;
using CommunityToolkit.Mvvm.Messaging;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using MITEVEX.VComOverBle;
using sw.j1grpc.Core;
using EllaLio.Resources;
using e_SessionError = AASW15.Services.e_SSReturnCodes;
using MITEVEX.J1Comm.Report;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using e_DeviceFamily = EllaLio.Core.Communication.CommunicationEnums.e_DeviceFamily;
using e_CommandPrivilege = EllaLio.Core.Communication.CommunicationEnums.e_CommandPrivilege;
using ExitCode = EllaLio.Core.LibSessionManager.ExitCode;
using e_AnalysisDataloggerCmd = EllaLio.Core.Communication.CommandConstants.e_AnalysisDataloggerCmd;

namespace AASW15.Services
{
    /// <summary>
    /// Sealed service that holds the stage machine, the paired device and the per-session
    /// cancellation token that the rest of the application reads through ISessionService.
    /// </summary>
    public sealed class SessionService : ISessionService {
        /// <summary>
        /// Set to the analysis parameter when an analysis starts. AnalysisStop clears it, and so
        /// does Stop unless the session is sleeping. PingStart checks it to decide whether to ask
        /// for analysis recovery.
        /// </summary>
        public object? LastState { get; set; }
        public BackupItem? LastBackup { get; set; }
        /// <summary>
        /// Static counter that the constructor increments. Each instance copies the new value into
        /// instid, so log lines from different instances can be told apart.
        /// </summary>
        public static int INSTID = 0;
        /// <summary>
        /// These four values are passed in pairs to Utility.Log by GetAddon and GetAddonD to build
        /// the CRC addon for non-J1 requests.
        /// </summary>
        private static readonly ulong _Timeout = 0UL;
        private static readonly ulong _TimeoutD = 0UL;
        private static readonly ulong _SleepTime = 0UL;
        private static readonly ulong _SleepTimeD = 0UL;

        /// <summary>
        /// This instance's number, taken from INSTID in the constructor and written into every
        /// SESS_* log line.
        /// </summary>
        int instid;

        ////////////////////////////////////////////////////////////////
        // Services 
        ////////////////////////////////////////////////////////////////
        readonly IMessenger _Messenger;
        readonly IMemoriesService _Memories;
        readonly IPrefService _Prefs;
        readonly Interfaces.IUtilInfo _IUtilInfo;
        readonly Interfaces.IUIDialog _Dialog;
        readonly IVComService _VComService;
        readonly Interfaces.IVComFactory _IVComFactory;

        ////////////////////////////////////////////////////////////////
        // Private vars 
        ////////////////////////////////////////////////////////////////
        private e_SessionStage _StageRO;
        /// <summary>
        /// Updated by the MessageProgress subscription registered in the constructor and reset to 0
        /// by Stop.
        /// </summary>
        private int _Progress;
        /// <summary>
        /// Replaced by a new source on every Bootstrap call and cancelled by Stop. Almost every
        /// analyzer call passes its Token, and the recap and reconnect loops stop once it reports
        /// cancellation.
        /// </summary>
        private CancellationTokenSource? _CancelTokenSource;
        /// <summary>
        /// Counts recap attempts since the last successful one. RecapMonitor resets it on success
        /// and locks the session in FatalBlockingError when it reaches 50.
        /// </summary>
        private int _CircuitBreaker;
        /// <summary>
        /// True while RecapMonitor is looping. Bootstrap starts no second monitor while it is set.
        /// Stop and AfterPrintWaitReconnect clear it so the running monitor exits at its next
        /// check.
        /// </summary>
        private bool _Recaping;
        private Task? _RecapTask;
        private Task? _PrintTask;
        private Task? _PingTask;
        /// <summary>
        /// Device given to a fast-pair Bootstrap. Pair reads it to save the scan name and announce
        /// the new pairing.
        /// </summary>
        private Device? _PairingDevice;
        /// <summary>
        /// Device of a normal Bootstrap. IsPaired and PairedDevice are derived from it, and the
        /// recap, resume and print-reconnect paths bootstrap it again.
        /// </summary>
        private Device? _Analyzer;
        /// <summary>
        /// Changes only after the analyzer confirms a pump command in PumpOnOff. A failed command
        /// or a skipped special case leaves it as it was.
        /// </summary>
        internal bool _PumpOn; //pump on/off
        /// <summary>
        /// Last view model stored by StoreTopStackedViewModel. The iOS sleep and resume calls and
        /// the session-expired path in DataStats use it when it is a BaseContentViewModel.
        /// </summary>
        private object? _TopViewModelInstance;
        /// <summary>
        /// Retry budget for DownloadAllFuels. A call with a count sets it, and each failed download
        /// decrements it.
        /// </summary>
        private int _FuelsRetry;
        /// <summary>
        /// Report settings reloaded from preferences by the analysis and download calls. They are
        /// read later for CSV end dates, the average-sample flag and the H2 autozero-skip flag.
        /// </summary>
        private ReportSettings? _ReportSettingsLast;
        /// <summary>
        /// Kept between UpdateConfiguration4 and its success callback, which passes it on to
        /// UpdateConfiguration6.
        /// </summary>
        AnalyzerConfigurationH2 _ConfigH2;
        /// <summary>
        /// Last H2 periodic step written to the CSV. AnalysisResponse compares against it so that
        /// each step transition is enqueued only once.
        /// </summary>
        K2LibSessionManager.H2Steps _H2PeriodicLastStatus;
        /// <summary>
        /// Autozero attempts left in the H2 dataloggerPC start. It is set to 3 before each start
        /// and decremented in H2DataloggerPCAutozeroing on each failed autozero.
        /// </summary>
        private int _H2DataLoggerPCAutozeroFailsRetry;
        /// <summary>
        /// Set by AutozeroH2ForcedStart. It stops the autozero from being skipped, marks the next
        /// CSV row, and is consumed once by SleepAndReSnap.
        /// </summary>
        bool _H2DataloggerPCAutozeroForceRequest;

        /// <summary>
        /// Makes AppCenterOneTimeEventTrack send its event only once per instance.
        /// </summary>
        bool _AppCenterOneTimeEvent;
        /// <summary>
        /// CSV report writer kept across analyses. AnalysisStart reuses it when its family matches
        /// the analyzer and replaces it otherwise.
        /// </summary>
        RealTimeReportManager? _RealtimeReportManager;
        (bool success, string batteryLevelIcon, string err) _LastPingResult;
        AnalyzerSoftwareUpdate? _SoftwareUpdate;
        /// <summary>
        /// Retry budget for the all-records download, read and decremented by
        /// AnalysisMemoriesAllResponse.
        /// </summary>
        int _DownloadRetry = 0;


        /// <summary>
        /// Stores the injected services, creates the software-update helper and subscribes to
        /// progress messages. Any exception is logged rather than thrown, so a failure here can
        /// leave later fields unset.
        /// </summary>
        public SessionService(IMessenger messenger, IMemoriesService memoriesService, IPrefService prefs, Interfaces.IUtilInfo iutil, Interfaces.IUIDialog uiDialog, IVComService vcomService, Interfaces.IVComFactory vcomFactory) {
            try {
                instid = ++INSTID;
                SESS_I("CTOR");
                _StageRO = e_SessionStage.Idle;
                _PumpOn = false;
                _Messenger = messenger;
                _Memories = memoriesService;
                _Prefs = prefs;
                _IUtilInfo = iutil;
                _Dialog = uiDialog;
                _VComService = vcomService;
                _IVComFactory = vcomFactory;
                _AppCenterOneTimeEvent = false;
                // The helper receives four delegates: a log sink, a publisher for its own state, a
                // probe that returns the first J1 IP with a live gRPC check, and an action that
                // starts the update on an IP.
                _SoftwareUpdate = new AnalyzerSoftwareUpdate(
                    l => SESS_I("SWU " + l), 
                    (AnalyzerSoftwareUpdate m) => messenger.Send(new MessageSoftwareUpdate(m)), async () => {
                        try {
                            var ip = _VComService.GetJ1AnalyzerIPFirstOrDefault();
                            bool isActualConnection = false;
                            // Without an IP, the probe returns the empty value with
                            // isActualConnection false and makes no gRPC call.
                            if (!string.IsNullOrWhiteSpace(ip))
                                isActualConnection = await _VComService.J1AnalyzerIsConnectedViaGrpc(ip).ConfigureAwait(false);
                            return (ip, isActualConnection);
                        }
                        catch (Exception e) {
                            SESS_E("SWU ", e);
                            // On a probe failure the helper gets (null, false), the same answer it
                            // gets when no analyzer is reachable.
                            return (null, false);
                        }
                    }, async (ip) => {
                        try {
                            return await vcomService.J1AnalyzerSoftwareUpdate(ip).ConfigureAwait(false);
                        }
                        catch (Exception e) {
                            SESS_E("SWU ", e);
                            return false;
                        }
                    });

                // Registers on token 0, so only MessageProgress messages sent on that channel
                // update _Progress.
                _Messenger.Register<SessionService, MessageProgress, int>(this, 0, (r, msg) => _Progress = msg.Progress);
            }
            catch (Exception e) {
                SESS_E("cstr error", e);
            }
        }

        //NB: not reliable for memory unload. Surround by ifs
        ~SessionService() {
            // The finalizer runs on the finalizer thread whenever the garbage collector chooses,
            // so the unsubscription timing cannot be relied on.
            SESS_W("Destroying..." + SingletonMain?.ToString());
            SingletonMain?.UnsubscribeMessengers(false);
        }
        /// <summary>
        /// The setter is internal, so only this assembly moves the state machine. Setting the same
        /// value does nothing and sends nothing.
        /// </summary>
        public e_SessionStage Stage {
            get {
                return _StageRO;
            }
            internal set {
                if (_StageRO != value) {
                    var oldStage = _StageRO;
                    _StageRO = value;
                    SESS_D("new stage=" + value.ToString());
                    // The message carries the new Stage, the paired device and the previous stage.
                    // It is sent once on the AnalysisViewModel channel and once on the default
                    // channel.
                    MessageSessionStageChanged msg = new(this, Stage, PairedDevice, oldStage);
                    _Messenger.Send(msg, Constants.MessengerChannel(nameof(AnalysisViewModel)));
                    _Messenger.Send(msg);
                }
            }
        }
        public float FirmwareVersion { get; private set; }


        public int Progress {
            get {
                return _Progress;
            }
        }
        /// <summary>
        /// Null until AnalyzerServiceFactory has run, which UpdateConnectionLayer does on each
        /// Bootstrap.
        /// </summary>
        public AnalyzerService? AnaSrv {
            get {
                return _VComService.AnalyzerService;
            }
        }
        public MainDetailViewModel SingletonMain { get; set; }

        /// <summary>
        /// Detects the layer from the device name and rebuilds the analyzer service through the
        /// VCom service. The factory's integer result is logged and returned unchanged.
        /// </summary>
        public async Task<int> UpdateConnectionLayer(string caller, string deviceName) {
            SESS_I($"{caller} is changing connection type for device '{deviceName}'");
            var res = 0;
            var layer = MITEVEX.VCom.LayerUtility.Detect(deviceName);
            res = await _VComService.AnalyzerServiceFactory(layer, _IVComFactory, this).ConfigureAwait(false);
            SESS_I($"{caller} changing AnaSrv.VCom.Layer to {_VComService?.VCom?.Layer}, result={res}");
            return res;
        }

        public string? WarningMsg { get; set; }

        public Device? PairedDevice {
            get {
                return _Analyzer;
            }
        }
        public bool IsPaired {
            get {
                return _Analyzer != null;
            }
        }
        /// <summary>
        /// True when a scan name was saved by Pair. An empty saved value, as written by Unpair,
        /// means not paired.
        /// </summary>
        public bool IsPairedPrefs(out string scanName) {
            scanName = _Prefs.Get<Prefs.PAIRED_DEVICE_SCAN_NAME>("", true);
            return !string.IsNullOrEmpty(scanName);
        }
        public AnalyzerSoftwareUpdate? SoftwareUpdate { get {
                return _SoftwareUpdate;
                } }

        /// <summary>
        /// Returns success false only for a null analyzer, a bootstrap already under way, or an
        /// exception. Otherwise success is true and bootertapped reports whether the analyzer
        /// service actually bootstrapped.
        /// </summary>
        public async Task<(bool success, bool bootertapped)> Bootstrap(Device analyzer, bool pairModeFast, bool forceBootstrapFromRecap) {
            try {
                if (analyzer == null) {
                    SESS_W($"Bootstrap invalid analyzer, pairModeFast={pairModeFast}");
                    return (false, false);
                }
                // && binds tighter than ||, so SerialNumber always blocks, while BootStrap blocks
                // only when the call is not forced. For example, a recap call with
                // forceBootstrapFromRecap true gets through while Stage is BootStrap.
                if (Stage == e_SessionStage.SerialNumber || Stage == e_SessionStage.BootStrap && !forceBootstrapFromRecap) {
                    SESS_W($"Bootstrap ongoing... stage={Stage}");
                    return (false, false);
                }
                // Every later call on this session uses this new source. Stop cancels it, and so
                // do the loops that watch it.
                _CancelTokenSource = new();
                // Both devices are cleared, so only one of them is set after a call: the pairing
                // device on fast pair, the analyzer otherwise.
                _PairingDevice = null;
                _Analyzer = null;

                // Fast pair only identifies the device (stage SerialNumber) and starts no recap
                // monitor.
                if (pairModeFast) {
                    _PairingDevice = analyzer;
                    Stage = e_SessionStage.SerialNumber;
                }
                else {
                    _Analyzer = analyzer;
                    // A bootstrap run from the print reconnect loop keeps Stage at Print, because
                    // that loop runs only while Stage stays Print.
                    if (Stage != e_SessionStage.Print)
                        Stage = e_SessionStage.BootStrap;
                    // At most one recap monitor runs. A recap-driven bootstrap never starts
                    // another one.
                    if (!_Recaping && !forceBootstrapFromRecap) {
                        _RecapTask = Task.Run(async () => {
                            await RecapMonitor(BootstrapTimeoutMs(pairModeFast, analyzer.ConnectionId)).ConfigureAwait(false);
                        });
                    }
                }

                await UpdateConnectionLayer(nameof(Bootstrap), analyzer.ConnectionId).ConfigureAwait(false);
                bool bootertapped = false;

                if (AnaSrv != null) {
                    // Cleared so that MemoriesUploadAllowed downloads the memory slots again after
                    // each new connection.
                    AnaSrv.MemorySlotsDownloaded = false;
                    bootertapped = await AnaSrv.Bootstrap(analyzer, BootstrapTimeoutMs(pairModeFast, analyzer.ConnectionId), pairModeFast, _CancelTokenSource.Token).ConfigureAwait(false);
                }
                // When the bootstrap fails, the stage falls back to PowerOff if the link reports
                // Disconnected and to Idle otherwise. An ongoing print keeps Print.
                if (!bootertapped) {
                    if (Stage != e_SessionStage.Print)
                        Stage = _VComService?.VCom?.Status == e_VComStatus.Disconnected ? e_SessionStage.PowerOff : e_SessionStage.Idle;
                    SESS_W($"Bootstrap failed... stage={Stage}");
                }
                return (true, bootertapped);
            }
            catch (Exception ex) {
                SESS_E("Generic. Probably analyzer service is null after stopped bootstrap...", ex);
                return (false, false);
            }
        }

        /// <summary>
        /// Cancels the session token, ends the recap loop, stops the analyzer service and drops the
        /// stage to Idle, or to PowerOff when the link is disconnected. Returns false only when an
        /// exception occurs.
        /// </summary>
        public bool Stop(string caller, bool unpair = false) {
            try {
                _CancelTokenSource?.Cancel();
                _Recaping = false;
                _Progress = 0;
                // While sleeping, LastState is kept so that the analysis can be recovered after
                // resume.
                if (!Sleeping)
                    LastState = null;
                e_SessionStage newstage = e_SessionStage.Idle;
                if (_VComService?.VCom?.Status == e_VComStatus.Disconnected)
                    newstage = e_SessionStage.PowerOff;
                SESS_I("stop by " + caller + " to " + newstage);
                // unpair is passed for both flags of AnalyzerServiceStop.
                _VComService?.AnalyzerServiceStop(0, unpair, unpair);
                Stage = newstage;
                SESS_I("stop, stage=" + Stage.ToString());
                return true;
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return false;
            }
        }
        /// <summary>
        /// Relies on _PairingDevice from a fast-pair Bootstrap. If it is null, the ConnectionId
        /// access throws and the catch only logs the error.
        /// </summary>
        public void Pair() {
            try {
                SESS_I("Pairing with " +  _PairingDevice?.ToString());
                AppCenterUtils.TrackEvent("Pairing", new Dictionary<string, string>() { { "Model",  _PairingDevice?.Model } });
                // The scan name saved here is what IsPairedPrefs reads back.
                _Prefs.Set<Prefs.PAIRED_DEVICE_SCAN_NAME>(_PairingDevice.ConnectionId);
                _Messenger.Send(new MessageDevicePairedChanged(this, _PairingDevice));
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
        }
        /// <summary>
        /// Clears the saved scan name, the last dealer for the device family, the remembered J1
        /// country and the dataloggerPC preference, then announces that no device is paired.
        /// </summary>
        public void Unpair() {
            try {
                // With no analyzer, UNKNOWN is used for logging and for clearing the dealer.
                var devFamil = _Analyzer?.Family ?? e_AnalyzerType.UNKNOWN;
                SESS_I($"Unpairing from {_Analyzer} of family {devFamil}");
                if (_Analyzer != null)
                    AppCenterUtils.TrackEvent("Unpairing", new Dictionary<string, string>() { { "Model", _Analyzer?.Model }, { "Family", devFamil.ToString() } });
                _Prefs.Set<Prefs.PAIRED_DEVICE_SCAN_NAME>("");
                PrefProvider.Instance.DealerLastSet(devFamil, null);
                PrefProvider.Instance.J1CountryLastRemember = default(sw.j1grpc.J1Country);
                _Prefs.Set<Prefs.APP_DATALOGGER_PC>(false);
                _Analyzer = null;
                _Messenger.Send(new MessageDevicePairedChanged(this, null));
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
        }

        //===============================================================================
        // Login
        //===============================================================================
        public string IdToken {
            // Tokens live in preferences, so the login survives restarts. IsLogged needs both
            // tokens to be non-empty.
            get {
                return _Prefs.Get<Prefs.API_LOGIN_TOKEN_ACC>("", true);
            }
            set {
                _Prefs.Set<Prefs.API_LOGIN_TOKEN_ACC>(value);
            }
        }
        public string RefreshToken {
            get {
                return _Prefs.Get<Prefs.API_LOGIN_TOKEN_REF>("", true);
            }
            set {
                _Prefs.Set<Prefs.API_LOGIN_TOKEN_REF>(value);
            }
        }

        public bool IsLogged {
            get {
                return !string.IsNullOrEmpty(IdToken)
                    && !string.IsNullOrEmpty(RefreshToken);

            }
        }
        /// <summary>
        /// Clears both tokens before stopping, so IsLogged is already false while Stop runs and the
        /// logon message is sent last.
        /// </summary>
        public void Logout(bool unpairing) {
            IdToken = "";
            RefreshToken = "";
            Stop(nameof(Logout), unpairing);
            _Messenger.Send(new MessageUserLogonChanged(this));
        }

        /// <summary>
        /// Does nothing when the user is not logged in. Otherwise it moves to Pinging and starts
        /// the ping loop without awaiting it.
        /// </summary>
        internal void PingStart(string caller) {
            if (!IsLogged) {
                SESS_I("When not logged pinging can't start by " + caller);
                return;
            }
            SESS_I($"Start pinging stage by {caller}. LastStateNull={LastState == null}");
            Stage = e_SessionStage.Pinging;
            // The task keeps pinging while Stage stays Pinging and pings succeed. Any change of
            // stage ends it.
            _PingTask = PingRequest();
            // The ping loop is already running here. The recover message leaves it to the listener
            // to restart the interrupted analysis.
            if (LastState is AnalysisViewModelParameter) {
                SESS_W("Skip ping by " + caller + ". Going analysis recovering");
                _Messenger.Send(new MessageAnalysisRecover(this));
            }
        }

        //===============================================================================
        // Analysis
        //===============================================================================

        public async Task<ulong> AnalysisStart(string caller, bool recovering, AnalysisViewModelParameter anParam) {
            // Assigned before the stage check, so a refused start still leaves this parameter in
            // LastState.
            LastState = anParam;
            try {
                SESS_I("Analysis Starting by " + caller + (recovering ? ". [RECOVERING]" : ""));
                // Starts only from Pinging or Print. Any other stage returns the
                // SessionInconsistentState code and changes nothing else.
                if (Stage != e_SessionStage.Pinging && Stage != e_SessionStage.Print) {
                    SESS_E($"Can't start analysis in stage={Stage}. Error 0x{(ulong)e_SessionError.SessionInconsistentState:X16}");
                    return (ulong)e_SessionError.SessionInconsistentState;
                }
                // Leaving Pinging ends PingRequest's loop at its next check.
                Stage = e_SessionStage.Snap;

                // The pump start is awaited, but its result does not stop the analysis from
                // starting.
                await PumpStart(false);
                if (PrefProvider.Instance.DataLoggerPc) {
                    // Report start ========================================
                    _ReportSettingsLast = PrefProvider.Instance.ReportSettings(_IUtilInfo);
                    // In H2 periodic mode, the samples per file and the separator come from the
                    // stored periodic configuration and override the report settings.
                    var isH2periodic = PrefProvider.Instance.H2Periodic(AnaSrv.H2AnyKind);
                    if (isH2periodic) {
                        var cfgH= H2PeriodicCalculator.Load(_Prefs.Get<Prefs.APP_H2_PERIODIC>("", true), null);
                        _ReportSettingsLast.SamplesPerFile = cfgH.CSVSamplesPerFile;
                        _ReportSettingsLast.ReportDataSeparator = cfgH.CSVSeparator;
                    }
                    // A manager of the same family only gets the new settings. Otherwise the old
                    // one is disposed and a J1 or factory-made manager replaces it.
                    if (_RealtimeReportManager?.Family == AnaSrv.Family) {
                        SESS_I($"Updating realtime report params:");
                        _RealtimeReportManager.Update(_ReportSettingsLast, 100, AnaSrv.FuelsValid);
                    }
                    else {
                        _RealtimeReportManager?.Dispose();
                        if (AnaSrv.Family == e_AnalyzerType.J1) {
                            _RealtimeReportManager = new J1RealTimeReportManager(PrefProvider.Instance.J1CountryLastRemember, _ReportSettingsLast, 100);
                        } else {
                            _RealtimeReportManager = RealTimeReportManager.Factory(
                                   AnaSrv.Family, PrefProvider.Instance.DealerLastRemember, _ReportSettingsLast, 100, isH2periodic);

                        }
                    }
                    // Non-periodic H2 dataloggerPC returns 0 without starting the analysis.
                    // H2DataloggerPCStarted, the autozero callback or AZStopResponse starts it
                    // later.
                    if (AnaSrv.H2AnyKind && !isH2periodic) {
                        SESS_I("H2 dataloggerPC starting init proc");
                        // H2 dataloggerpc
                        _H2DataLoggerPCAutozeroFailsRetry = 3;
                        ((K2LibSessionManager)AnaSrv.KxSessionManager).StartH2DataloggerPC(!_H2DataloggerPCAutozeroForceRequest && _ReportSettingsLast.H2AutoZeroSkip, H2DataloggerPCStarted, StopCsv);
                        return 0;
                    }
                }
                // A fresh J1 analysis first clears pending unsaved analyses and marks the previous
                // one done. A recovery keeps them.
                if (AnaSrv.J1 && !recovering) {
                    SESS_I("J1 clear pending interventoID=0 on J1 before starting new analysis");
                    bool r = await AnaSrv.AnaClearUnsavedAnalyses(_CancelTokenSource.Token);
                    SESS_I($"J1 cleared={r} pending interventoID=0 on J1");
                    r = await AnaSrv.AnaJ1AnalysisDone(_CancelTokenSource.Token);
                    SESS_I($"J1 analysis doned={r} on J1");
                }

                SESS_I($"Starting analysis Mode={AnaSrv.DataLoggerMode}");
                // Only issues the start and returns 0. Errors thrown while issuing it are caught
                // below and return SessionStartAnalysisError.
                AnaSrv.AnalysisStart("SESS.Analys start", _CancelTokenSource.Token);
                return 0;
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return (ulong)e_SessionError.SessionStartAnalysisError;
            }
        }

        /// <summary>
        /// Passed to the H2 dataloggerPC start so that the session manager can stop the CSV writer.
        /// </summary>
        private void StopCsv() {
            _RealtimeReportManager?.StopCsv();
        }

        /// <summary>
        /// Callback of StartH2DataloggerPC. On success it either starts the analysis at once, when
        /// autozero is skipped, or begins the autozero waiting chain. Any failure only shows a
        /// CANT_READ message.
        /// </summary>
        private void H2DataloggerPCStarted(bool skipAz, ushort autozeroTimeSec, ExitCode exitCode, Request? callerRequest) {
            try {
                if (exitCode == ExitCode.Success) {
                    if (skipAz) {
                        SESS_I($"H2DataloggerPCStarted, skipping AZ, starting analysis H2 dataloggerPC");
                        AnaSrv.AnalysisStart("SESS.H2DLPCAZSkip", _CancelTokenSource.Token);
                    }
                    else {
                        // Send again autozero request and wait
                        SESS_I("Starting snap-waiting autozero sec: " + autozeroTimeSec);
                        ((K2LibSessionManager)AnaSrv.KxSessionManager)?.StartH2DataloggerPCAutoZeroWaiting(H2DataloggerPCAutozeroing);
                    }
                }
                else {
                    SESS_E("Starting analysis H2 dataloggerPC return " + exitCode.ToString());
                    _Messenger.Send(new MessageErrors(this, MessageErrors.e_ErrorStage.SessionService, MessageErrors.e_ErrorLevel.Info, LanguageManager.Instance[ID.CANT_READ]));
                }
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                _Messenger.Send(new MessageErrors(this, MessageErrors.e_ErrorStage.SessionService, MessageErrors.e_ErrorLevel.Info, LanguageManager.Instance[ID.CANT_READ], ex));
            }
        }
        /// <summary>
        /// Re-registered as its own callback on every pass until the elapsed time reaches the
        /// autozero length. It then starts the analysis, retries the H2 start, or sends a
        /// stop-autozero request.
        /// </summary>
        private void H2DataloggerPCAutozeroing(ushort autozeroTimeSec, long azElapsed, ExitCode exitCode, Request? request) {
            try {
                if (exitCode == ExitCode.Success) {
                    // The stage is checked before and after a 500 ms blocking sleep, so an
                    // analysis stopped during the wait ends the chain quietly.
                    if (Stage == e_SessionStage.Snap) {
                        System.Threading.Thread.Sleep(500);
                        if (Stage == e_SessionStage.Snap) {
                            var dataOutput = request?.UserState as DataOutput;
                            // For example, with autozeroTimeSec 30, azElapsed 12 reports progress
                            // and waits again, while azElapsed 30 checks whether the device
                            // reported the autozero done.
                            if (azElapsed >= autozeroTimeSec) {
                                if (dataOutput != null && dataOutput.DataLoggerAutoZeroDone) {
                                    var az = dataOutput.DataLoggerAutoZeroDone;
                                    SESS_I("Az Done: " + az);
                                    SESS_I("Starting analysis H2 dataloggerPC");
                                    AnaSrv.AnalysisStart("SESS.H2Autozero", _CancelTokenSource.Token);
                                }
                                else {
                                    SESS_I("AZ failed on retry #" + _H2DataLoggerPCAutozeroFailsRetry);
                                    // The counter starts at 3. The first failure leaves 2 and
                                    // restarts, the second leaves 1 and restarts, and the third
                                    // reaches 0 and sends the stop request.
                                    if (--_H2DataLoggerPCAutozeroFailsRetry <= 0) {
                                        _Messenger.Send(new MessageAutoZeroing(this, true));
                                        SESS_I("Stil failing. Stopping AZ on retry #" + _H2DataLoggerPCAutozeroFailsRetry);
                                        // The stop request is an AUTOZERO_SET write with Admin
                                        // privilege. Its success callback starts the analysis even
                                        // though the autozero never completed.
                                        var stopAz = new Request(
                                                        CommandConstants.AUTOZERO_SET(true),
                                                        "", e_DeviceFamily.SmartSensor)
                                                        .SetPrivilege(e_CommandPrivilege.Admin, e_DeviceFamily.SmartSensor, MITEVEX.VCom.e_VComLayer.USBOverSerial);
                                        stopAz.Action = AZStopResponse;
                                        stopAz.ActionFail = AZStopResponseFail;
                                        AnaSrv.LibComm.AddRequest(stopAz);
                                    }
                                    else {
                                        _Messenger.Send(new MessageAutoZeroing(this, true));
                                        SESS_I("Retrying AZ on retry #" + _H2DataLoggerPCAutozeroFailsRetry);
                                        // The restart happens only if dataloggerPC is still on and
                                        // the analyzer is H2 but not in periodic mode, the same
                                        // conditions AnalysisStart used.
                                        if (PrefProvider.Instance.DataLoggerPc) {
                                            bool isH2periodic = PrefProvider.Instance.H2Periodic(AnaSrv.H2AnyKind);
                                            if (AnaSrv.H2AnyKind && !isH2periodic) {
                                                SESS_I("H2 dataloggerPC re-starting init proc");
                                                ((K2LibSessionManager)AnaSrv.KxSessionManager).StartH2DataloggerPC(
                                                                                        !_H2DataloggerPCAutozeroForceRequest && _ReportSettingsLast.H2AutoZeroSkip,
                                                                                        H2DataloggerPCStarted, StopCsv);
                                            }
                                        }
                                    }
                                }
                            }
                            else {
                                SESS_I("Continuing snap-waiting autozero sec: " + azElapsed + "/" + autozeroTimeSec);
                                _Messenger.Send(new MessageAutoZeroing(this, dataOutput, azElapsed));
                                ((K2LibSessionManager)AnaSrv.KxSessionManager)?.StartH2DataloggerPCAutoZeroWaiting(H2DataloggerPCAutozeroing);
                            }
                        }
                    }
                }
                else {
                    SESS_E("snap-AZ-waiting H2 dataloggerPC return " + exitCode.ToString());
                    _Messenger.Send(new MessageErrors(this, MessageErrors.e_ErrorStage.SessionService, MessageErrors.e_ErrorLevel.Info, LanguageManager.Instance[ID.CANT_READ]));
                }
            }
            catch (Exception ex) {
                SESS_E("snap-AZ-waiting H2 generic", ex);
                _Messenger.Send(new MessageErrors(this, MessageErrors.e_ErrorStage.SessionService, MessageErrors.e_ErrorLevel.Info, LanguageManager.Instance[ID.CANT_READ]));
            }
        }
        /// <summary>
        /// Failure callback of the stop-autozero request. It only logs and shows CANT_READ, so no
        /// analysis starts.
        /// </summary>
        private void AZStopResponseFail(string reason, Request request, Exception? ex, H2PeriodicStats? h2Stats) {  // the fail of AZ STOP
            SESS_E("snap-AZ-waiting H2 generic", ex);
            _Messenger.Send(new MessageErrors(this, MessageErrors.e_ErrorStage.SessionService, MessageErrors.e_ErrorLevel.Info, LanguageManager.Instance[ID.CANT_READ]));
        }
        /// <summary>
        /// Success callback of the stop-autozero request. The analysis is started here after
        /// autozero attempts ran out.
        /// </summary>
        private void AZStopResponse(byte[] data, Request request) {
            try {
                SESS_I("Starting analysis H2 dataloggerPC");
                AnaSrv.AnalysisStart("SESS.H2AZStop", _CancelTokenSource.Token);
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
        }

        /// <summary>
        /// Ends CSV writing and whichever H2 loop applies, then switches the pump off. Pinging
        /// resumes unless the session token was cancelled.
        /// </summary>
        public async Task AnalysisStop() {
            try {
                    SESS_I("Stopping analysis");
                    // Cleared first, so a later PingStart sends no recovery request.
                    LastState = null;
                    if (_RealtimeReportManager?.CsvWriting == true) {
                        _RealtimeReportManager.StopCsv();
                    }
                    // Periodic mode stops the periodic loop. Other H2 analyzers stop the
                    // dataloggerPC mode.
                    if (PrefProvider.Instance.H2Periodic(AnaSrv.H2AnyKind)) {
                        SESS_I("Stopping H2 periodic analysis");
                        (AnaSrv.KxSessionManager as K2LibSessionManager)?.StopH2Periodic();
                    }
                    else if (AnaSrv.H2AnyKind) {
                        SESS_I("Stopping H2 dataloggerPC analysis");
                        (AnaSrv.KxSessionManager as K2LibSessionManager)?.StopH2DataloggerPC();
                    }
                    if (AnaSrv.J1) {
                        SESS_D("J1: Calling Done on analysis");
                    }
                    // userButton is false, so PumpOnOff may ignore this switch-off when
                    // PUMP_ALWAYS_ON holds.
                    await PumpStop(false);
            }
            catch (Exception ex) {
                SESS_E("Can't stop analysis", ex);
            }
            finally {
                // Runs even when an exception was caught. A cancelled token means Stop has already
                // run, so pinging is not restarted.
                if (_CancelTokenSource?.IsCancellationRequested == false)
                    PingStart("analysisStop");
            }
        }

        /// <summary>
        /// Returns the analyzer's answer to the manual save. An exception is logged and returns
        /// false.
        /// </summary>
        public async Task<bool> AnalysisSaveManual() {
            try {
                if (!(await AnaSrv.AnaAnalysisSaveManual(_CancelTokenSource.Token))) {
                    SESS_E("Save manual failed");
                    return false;
                }
                else {
                    SESS_I("SaveCurrentSample response OK");
                    return true;
                }
            }
            catch (Exception e) {
                SESS_E("Generic", e);
                return false;
            }
        }
        /// <summary>
        /// Sends the start, pause or stop datalogger command and returns whether the analyzer
        /// accepted it.
        /// </summary>
        public async Task<bool> AnalysisSaveAutomaticStartPauseStop(e_AnalysisDataloggerCmd ssp) {
            try {
                SESS_I("AUTOMATIC:" + ssp);
                if (!(await AnaSrv.AnaAnalysisToggle(ssp, _CancelTokenSource.Token))) {
                    SESS_E("Failed Start/stop/pause command");
                    return false;
                }
                else {
                    SESS_I("AnalysisSaveAutomatic response OK");
                    return true;
                }
            }
            catch (Exception e) {
                SESS_E("Generic", e);
                return false;
            }
        }
        /// <summary>
        /// Downloads record 1 and attaches the given J1 customer, site and 1-based sample notes.
        /// The catch only sees exceptions thrown while the task is created. A task that faults
        /// later passes its exception to whoever awaits it.
        /// </summary>
        public Task<(TabCustomer? TabCust, TabIntervento? J1TabInterv)> AnalysisDownload1(TabCustomer j1CustomerToAttach, TabSito j1SiteToAttach, Dictionary<uint,string> sampleNotes1Based) {
            try {
                _ReportSettingsLast = PrefProvider.Instance.ReportSettings(_IUtilInfo);
                // When no report settings are loaded, average samples are exported.
                return AnaSrv.AnalysisDownloadSingleRecord(1, sampleNotes1Based, j1CustomerToAttach, j1SiteToAttach, _CancelTokenSource.Token, _ReportSettingsLast?.ReportExportAvgSample ?? true);
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return Task.FromResult((default(TabCustomer?), default(TabIntervento?)));
            }
        }
        /// <summary>
        /// Starts the download of all memory slots. The reply arrives in
        /// AnalysisMemoriesAllResponse, which reads the retry budget stored here.
        /// </summary>
        public void AnalysisDownloadAll(bool registryOnly, int? retries = null) {
            try {
                _ReportSettingsLast = PrefProvider.Instance.ReportSettings(_IUtilInfo);
                SESS_I($"#>> Start download ALL recs attempts #{retries}/{_DownloadRetry}. Anag-only:{registryOnly}");
                _ReportSettingsLast = PrefProvider.Instance.ReportSettings(_IUtilInfo);
                // A null count sets the budget to 0, and this is how the response handler's own
                // repeat call reaches this method.
                if (retries != null)
                    _DownloadRetry = retries.Value;
                else
                    _DownloadRetry = 0;
                AnaSrv.AnalysisDownloadAll(registryOnly, _CancelTokenSource.Token, _ReportSettingsLast?.ReportExportAvgSample ?? true);
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
        }
        /// <summary>
        /// Tries up to retries times until a customer record comes back. The outcome is both
        /// returned and sent as MessageDownloadedChemistBySlot.
        /// </summary>
        public async Task<bool> AnalysisDownloadChemistBySlotId(int retries,  ushort memNum) {
            try {
                TabCustomer? rec = null;
                _ReportSettingsLast = PrefProvider.Instance.ReportSettings(_IUtilInfo);

                // The post-decrement means retries 3 gives attempts logged as 2, 1 and 0. After
                // three failures the error log shows -1.
                while (rec == null && retries-- > 0) {
                    SESS_I($"Start download analysis#{memNum} attempts #{retries}");
                    rec = (await AnaSrv.AnalysisDownloadSingleRecord(
                        memNum, null, null, null, _CancelTokenSource.Token,
                        _ReportSettingsLast?.ReportExportAvgSample ?? true)
                    ).customer;
                    SESS_I($"Received slot={rec}");
                }
                if (rec == null) {
                    SESS_E($"Error download analysis#{memNum} attempts #{retries}");
                    _Messenger.Send(new MessageDownloadedChemistBySlot(this, null, false));
                    return false;
                }
                _Messenger.Send(new MessageDownloadedChemistBySlot(this, rec, true));
                return true;
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return false;
            }
        }

        /// <summary>
        /// Writes the configuration and sends Reseted on success or Error on failure, so listeners
        /// reload or report.
        /// </summary>
        public async Task<bool> UpdateConfiguration(AnalyzerConfiguration config) {
            try {
                SESS_I("#>> Updateing analysis configuration");
                bool res = false;
                res = await AnaSrv.ConfigSet(config, _CancelTokenSource.Token);
                _Messenger.Send(new MessagePrefsChanged(this, res ? MessagePrefsChanged.e_PrefStatus.Reseted : MessagePrefsChanged.e_PrefStatus.Error, "SS.UpdateCfg4"));
                return res;
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return false;
            }
        }
        /// <summary>
        /// Begins a chain: the H2 configuration 4 write runs first, and its success callback starts
        /// the configuration 6 write with the same object.
        /// </summary>
        public void UpdateConfiguration4(AnalyzerConfigurationH2 configH2) {
            try {
                _ConfigH2 = configH2;
                SESS_I("#>> Updateing configuration 4 for H2");
                AnaSrv.KxSessionManager.StartUpdateConfiguration4(configH2, UpdateConfigurationResponse4H2);
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
        }
        /// <summary>
        /// Writes the measurement list and publishes a prefs status the same way
        /// UpdateConfiguration does.
        /// </summary>
        public async Task<bool> UpdateConfigurationMeasList(AnalyzerConfiguration config) {
            try {
                SESS_I("#>> Updateing configuration 6");
                bool res = await AnaSrv.ConfigMeasListSet(config, _CancelTokenSource.Token);
                _Messenger.Send(new MessagePrefsChanged(this, res ? MessagePrefsChanged.e_PrefStatus.Reseted : MessagePrefsChanged.e_PrefStatus.Error, "SS.UpdateCfg6"));
                return res;
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return false;
            }
        }
        /// <summary>
        /// Also called from the configuration 4 callback. Its own callback publishes the final
        /// status.
        /// </summary>
        public void UpdateConfiguration6(AnalyzerConfigurationH2 configH2) {
            try {
                SESS_I("#>> Updateing configuration 6 for H2");
                AnaSrv.KxSessionManager.StartUpdateConfiguration6(configH2, UpdateConfigurationResponse6H2);
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
        }
        /// <summary>
        /// async void, so callers cannot await it or see its result. All outcomes are reported
        /// through messages and logs, and exceptions are caught here.
        /// </summary>
        public async void DownloadAllFuels(int? retries) {
            try {
                SESS_I($"All fuels. Attempts #{_FuelsRetry}/{retries}");
                // A null count keeps the current budget, which lets the retry call below continue
                // counting down.
                if (retries != null)
                    _FuelsRetry = retries.Value;
                _Messenger.Send(new MessageProgress(this, EllaLio.Core.Utils.e_ProgressType.ProcessWithPercentage, 100, LanguageManager.Instance[ID.ENABLED], "AllFuels"));
                bool success = await AnaSrv.AnaDownloadFuelsAll(_CancelTokenSource.Token);

                if (!success) {
                    // With retries 3, failures leave 2 and then 1, each followed by another
                    // attempt. The third failure leaves 0, so three downloads are made in all.
                    if (--_FuelsRetry > 0) {
                        SESS_W("Trying again for COBS workaround: #" + _FuelsRetry);
                        DownloadAllFuels(null);
                        return;
                    }
                }

                // On Windows a successful fuel download goes on to the infoservice download and
                // then to pinging. Other platforms only publish FuelsLoaded or Error.
                if (_IUtilInfo.RuntimePlatform == Interfaces.e_RuntimePlatform.Windows) {
                    SESS_I($"{AnaSrv?.FuelsValid.Count} fuels downloaded for Windows. Asking infoservice...");
                    if (success) {
                        _Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.FuelsLoaded, "SS.DownloadAllFuels"));
                        if (await DownloadInfoService()) {
                            SESS_I("Infoservice downloaded OK, starting pinging....");
                            PingStart("Windows.InfoService");
                        }
                        else {
                            SESS_E("Infoservice download failed, waiting for recap");
                        }
                    }
                    else {
                        SESS_E("Fuel download failed. Waiting for recap");
                    }
                }
                else
                    _Messenger.Send(new MessagePrefsChanged(this, success ? MessagePrefsChanged.e_PrefStatus.FuelsLoaded : MessagePrefsChanged.e_PrefStatus.Error, "FuelsDownloaded"));
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
        }
        /// <summary>
        /// Downloads the sensor list and returns the analyzer's result.
        /// </summary>
        public async Task<bool> DownloadAllSensors() {
            try {
                bool res = await AnaSrv.AnaSensors(_CancelTokenSource.Token);
                SESS_I("Downloading sensors, result=" + res);
                return res;
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return false;
            }
        }
        /// <summary>
        /// Writes the fuel to the analyzer and then stores the analyzer's returned copy as a user
        /// fuel. A null return from FuelSet skips the store and gives false.
        /// </summary>
        public async Task<bool> UpdateFuel(FuelLib fuelEdited, byte pattern) {
            try {
                SESS_I("Saving fuel #" +fuelEdited.Number +" " + fuelEdited.Name);
                bool saved = false;
                var retFuel = await AnaSrv.FuelSet(fuelEdited, _CancelTokenSource.Token);
                if (retFuel != null) {
                    // A pattern argument of 255 is copied onto the returned fuel. Any other
                    // argument leaves the pattern the analyzer returned.
                    if (pattern == 255) {
                        retFuel.Pattern = 255;
                    }
                    SESS_I($"Saved fuel #{retFuel.Number} {retFuel.Name} {retFuel.Pattern}" );
                    saved = await AnaSrv.FuelUpdateUser(retFuel);
                }
                if (saved) {
                    SESS_I("Saved fuel #" + fuelEdited.Number + " " + fuelEdited.Name);
                    _Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.FuelUpdated, "SS.UpdateFuel"));
                }
                else {
                    SESS_E("Saving fuel #" + fuelEdited.Number + " " + fuelEdited.Name + " FAILED");
                }
                return saved;
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return false;
            }
        }

        /// <summary>
        /// After a successful write the operators are read back, and the result of that read is
        /// returned.
        /// </summary>
        public async Task<bool> UpdateOperators(ObservableCollection<Operator> ops) {
            try {
                SESS_I($"Saving operators");
                bool saved = await AnaSrv.AnaOperatorsSet(ops, _CancelTokenSource.Token);
                if (saved) {
                    saved = await AnaSrv.AnaOperators(_CancelTokenSource.Token);
                }
                return saved;
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return false;
            }
        }
        /// <summary>
        /// Writes the alarm table in two parts, bytes 0–255 as part 1 and bytes 256–511 as part 2.
        /// Part 2 is sent only after part 1 succeeds, and the local copy is updated only after
        /// both.
        /// </summary>
        public async Task<bool> UpdateAlarms(Alarms alarms) {
            try {
                SESS_I("Saving alarms");
                var request = Request.NewAsync(new EllaLio.Core.Data.Analyzer.UploadOperation(
                                                                EllaLio.Core.Data.Analyzer.Upload.Alarms1,
                                                                alarms.ToRawByte().SubArray(0, 256),
                                                                CommandConstants.WRITE_CONFIGURATION_FUNCTION,
                                                                1,
                                                                CommandConstants.WRITE_ALARMS_CODE,
                                                                e_CommandPrivilege.Admin).GetWriteCommand(), "",
                                                e_DeviceFamily.SmartSensor);
                var res = await AnaSrv.LibComm.AddRequestAsync(request, _CancelTokenSource.Token);
                if (res) {
                    SESS_I("Saved alarms 1/2");
                    request = Request.NewAsync(new EllaLio.Core.Data.Analyzer.UploadOperation(
                                                                    EllaLio.Core.Data.Analyzer.Upload.Alarms2,
                                                                    alarms.ToRawByte().SubArray(256, 256),
                                                                    CommandConstants.WRITE_CONFIGURATION_FUNCTION,
                                                                    2,
                                                                    CommandConstants.WRITE_ALARMS_CODE,
                                                                    e_CommandPrivilege.Admin).GetWriteCommand(), "",
                                                    e_DeviceFamily.SmartSensor);
                    res = await AnaSrv.LibComm.AddRequestAsync(request, _CancelTokenSource.Token);
                    if (res) {
                        SESS_I("Saved alarms 2/2");
                        // Once both writes succeed, the method returns true and sends
                        // AlarmsUpdated whatever this local update returns.
                        res = await AnaSrv.UpdateAlarms(alarms.ToRawByte());
                        SESS_I("Saved alarms = " + res);
                        _Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.AlarmsUpdated, "SS.UpdateAlarms"));
                        return true;
                    }
                }
                SESS_E($"Saving alarm FAILED");
                return res;
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return false;
            }
        }
        /// <summary>
        /// Returns the analyzer service's infoservice task directly. DownloadAllFuels awaits it on
        /// Windows before starting to ping.
        /// </summary>
        public Task<bool> DownloadInfoService() {
            try {
                SESS_I("#>> Infoservice");
                return AnaSrv.AnaInfoservice(_CancelTokenSource.Token);
            }
            catch (Exception e) {
                SESS_E("Generic", e);
                return Task.FromResult(false);
            }
        }
        /// <summary>
        /// Writes configuration 0 as part 1 with Operator privilege and the GetAddon CRC addon. The
        /// cached AnalyzerData copy is replaced only after the analyzer accepts it.
        /// </summary>
        public async Task<bool> UpdateManuf(K2Configuration0 config0) {
            try {
                SESS_I($"Saving MANUF config 0");
                _Messenger.Send(new MessageSettingsSaving(this, "SS.SaveMAnuf"));
                var request = Request.NewAsync(CommandConstants.K026WriteConfiguration(e_CommandPrivilege.Operator, config0.ToRawByte(), 1), "",
                                                e_DeviceFamily.SmartSensor);
                request.CRCAddon = GetAddon();
                var res = await AnaSrv.LibComm.AddRequestAsync(request, _CancelTokenSource.Token);
                if (res) {
                    AnalyzerDataProvider.AnalyzerData.Configuration0 = config0;
                }
                else {
                    SESS_E($"Saving config0 FAILED");
                    _Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Error, "SS.SaveManuf.Fail"));
                }
                return res;
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return false;
            }
        }
        /// <summary>
        /// Writes configuration 2 as part 3 with Dealer privilege and the GetAddonD addon. The
        /// optional infoservice update follows only on success and uses GetAddon instead.
        /// </summary>
        public async Task<bool> UpdateRetailer(Configuration02 config2, InfoService? infoservice) {
            try {
                SESS_I($"Saving RETAILER config 2");
                _Messenger.Send(new MessageSettingsSaving(this, "SS.SaveRetailer"));
                var request = Request.NewAsync(CommandConstants.K026WriteConfiguration(e_CommandPrivilege.Dealer, config2.ToRawByte(), 3), "",
                                                e_DeviceFamily.SmartSensor);
                request.CRCAddon = GetAddonD();
                var res = await AnaSrv.LibComm.AddRequestAsync(request, _CancelTokenSource.Token);
                if (res) {
                    AnalyzerDataProvider.AnalyzerData.Configuration2 = config2;
                    if (infoservice != null) {
                        SESS_I($"Saving RETAILER infoservice");
                        AnaSrv.KxSessionManager.StartUpdateInfoService(infoservice, UpdateInfoServiceResponse, GetAddon());
                    }
                }
                else {
                    SESS_E($"Saving config2 FAILED");
                    _Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Error, "SS.SaveRetailer.Fail"));
                }
                return res;
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return false;
            }
        }
        /// <summary>
        /// A confirmed reboot unpairs, because the analyzer goes away. A failed one leaves the
        /// pairing and sends an Error status.
        /// </summary>
        public async Task Reboot() {
            try {
                SESS_I($"Rebooting");
                _Messenger.Send(new MessageSettingsSaving(this, "SS.Rebooting"));
                var request = Request.NewAsync(CommandConstants.REBOOT, "",
                                                e_DeviceFamily.SmartSensor);
                var res = await AnaSrv.LibComm.AddRequestAsync(request, _CancelTokenSource.Token);
                if (res)
                    Unpair();
                else {
                    SESS_E($"Reboot FAILED");
                    _Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Error, "SS.Reboot.Fail"));
                }
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
        }
        /// <summary>
        /// Reads 129 bytes at offset 0 for the sensor and decodes the first response into the
        /// struct. Unlike most methods here, failures throw to the caller instead of returning a
        /// flag.
        /// </summary>
        public async Task<DataStructs.SENSOR_CORRECTION> SensorLinearizationRead(byte sensorPos1Based) {
            SESS_I($"Reading sensor correction for #{sensorPos1Based}");
            var request = Request.NewAsync(CommandConstants.PRODUCTION_K2_FLEX_READ(sensorPos1Based, 0, 129), "",
                                                e_DeviceFamily.SmartSensor);
            request.CRCAddon = GetAddonD();
            var res = await AnaSrv.LibComm.AddRequestAsync(request, _CancelTokenSource.Token);
            if (res) {
                return MITEVEX.Utility.Core.Utility.FromRawByte<DataStructs.SENSOR_CORRECTION>(request.Responses[0]);
            }
            else {
                SESS_E($"Reading sensor correction for #{sensorPos1Based} FAILED");
                throw new Exception("READ error");
            }
        }
        public async Task<bool> SensorLinearizationWrite(byte sensorPos1Based, DataStructs.SENSOR_CORRECTION seneCorr ) {
            try {
                var raw = MITEVEX.Utility.Core.Utility.ToRawByte(seneCorr);
                SESS_I($"Writing sensor correction of {raw.Length} bytes for sensor #{sensorPos1Based}");
                // The correction block must serialize to exactly 129 bytes, the same size the read
                // uses. Any other length throws and is reported as false.
                if (raw.Length != 129)
                    throw new Exception();

                var request = Request.NewAsync(CommandConstants.PRODUCTION_K2_FLEX_WRITE(sensorPos1Based, 0, raw), "",
                                                e_DeviceFamily.SmartSensor);
                request.CRCAddon = GetAddonD();
                var res = await AnaSrv.LibComm.AddRequestAsync(request, _CancelTokenSource.Token);
                if (!res) {
                    SESS_E($"Writing sensor correction for #{sensorPos1Based} FAILED");
                }
                return res;
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return false;
            }
        }

        //===============================================================================
        // Printing stuffs
        //===============================================================================
        private async Task<bool> AfterPrintWaitReconnect(uint? memoryIdOrNull, uint? j1InterventoId, uint? sampleId) {
            // Shows printing progress from 40 to 99, then stops and bootstraps the analyzer until
            // it reconnects, the token is cancelled or Stage leaves Print. Returns whether it
            // reconnected.
            try {
                SESS_W($"Wait print mode for memId={memoryIdOrNull}, interID={j1InterventoId}, sampleId={sampleId}");
                // Ends the recap monitor, so it does not reconnect at the same time as this loop.
                _Recaping = false;

                // The progress bar runs from 40 to 99 while the printer works: 60 steps of 250 ms,
                // 15 s in all, for J1, and 60 steps of 1 s, 60 s in all, for others.
                for (int i = 40; i < 100; i++) {
                    if (AnaSrv?.Family == e_AnalyzerType.J1)
                        await Task.Delay(250);    // it is too fast, the progress appears not existent
                    else
                        await Task.Delay(1000);
                    SESS_D($"Waiting after print {i}% for memId={memoryIdOrNull}, interID={j1InterventoId}, sampleId={sampleId}");
                    _Messenger.Send(new MessageProgressPrinting(this, i, memoryIdOrNull, j1InterventoId, sampleId));

                }
                bool connected = false;
                // Bootstrap keeps Stage at Print while it retries, so only a successful reconnect,
                // Stop or a later stage change ends this loop.
                while ((_CancelTokenSource?.IsCancellationRequested == false) && Stage == e_SessionStage.Print) {
                    AnaSrv?.Stop(nameof(AfterPrintWaitReconnect));
                    await Task.Delay(500);
                    var success = await Bootstrap(_Analyzer, false, false).ConfigureAwait(false);
                    if (success.success && success.bootertapped) {
                        SESS_I("Reconnected ok");
                        connected = true;
                        break;
                    }
                    else {
                        SESS_W("Reconnection retry...");
                        // Waiting with the token means a Stop during the pause throws. The catch
                        // then logs it and returns false.
                        await Task.Delay(1000, _CancelTokenSource.Token);
                    }
                }
                return connected;

            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return false;
            }
        }
        /// <summary>
        /// Progress only: 60 steps of 200 ms, 12 s in all, while the analyzer prints from its own
        /// link without reconnecting.
        /// </summary>
        private async Task AfterPrintWaitElaborationByChemist(uint? memoryIdOrNull, uint? j1InterventoId, uint? sampleId) {
            try {
                SESS_W($"Wait Chemist print mode for memId={memoryIdOrNull}, interID={j1InterventoId}, sampleId={sampleId}");

                for (int i = 40; i < 100; i++) {
                    await Task.Delay(200);
                    _Messenger.Send(new MessageProgressPrinting(this, i, memoryIdOrNull, j1InterventoId, sampleId));

                }
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
        }
        public bool PrintSupportedByAna => AnaSrv?.PrintingSupported ?? false;
        /// <summary>
        /// Returns true as soon as the print task is started. The printing result reaches the user
        /// only through translation and progress messages.
        /// </summary>
        public bool PrintCurrentStart(CommandConstants.e_PrintTicket ticket, bool printNewSupported, int index = 1) {
            if (Stage == e_SessionStage.Print) {// Should never happen
                _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.GIA_IN_STAMPA]));
                return false;
            }
            // Printing the current analysis is allowed while pinging or during an analysis.
            if (Stage != e_SessionStage.Pinging && Stage != e_SessionStage.Snap) {
                _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.JDE3000_NOT_CONNECTED]));
                return false;
            }

            SESS_I("PRINTCURRENT. BT=" + AnaSrv?.PrinterIsBle);
            _Messenger.Send(new MessageProgressPrinting(this, 1));
            // Moving to Print ends the ping loop. The finally block calls PingStart to restart
            // pinging afterwards.
            Stage = e_SessionStage.Print;
            _PrintTask = Task.Run(async () => {
                try {
                    _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.PRINTING_START]));

                    _Messenger.Send(new MessageProgressPrinting(this, 25));
                    CommandConstants.e_PrintStatus printStatus = await AnaSrv.AnaPrintCurrent(ticket, printNewSupported, index, _CancelTokenSource.Token).ConfigureAwait(false);
                    _Messenger.Send(new MessageProgressPrinting(this, 41));
                    SESS_I("Response OK, printstatus=" + printStatus.ToString());
                    bool res = true;

                    // A reconnect wait is needed only when the analyzer prints over BLE while this
                    // app talks to it over some other layer. The status is then treated as
                    // Started.
                    if (AnaSrv.PrinterIsBle && AnaSrv.LibComm.Layer != e_VComLayer.Bluetooth && AnaSrv.LibComm.Layer != e_VComLayer.USBOverSerial) {
                        res = await AfterPrintWaitReconnect(null, null, null).ConfigureAwait(false);
                        printStatus = CommandConstants.e_PrintStatus.Started;
                    }
                    if (res) {
                        if (printStatus == CommandConstants.e_PrintStatus.NotFound) {
                            _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.GIA_IN_STAMPA]));
                            return false;
                        }
                        else if (printStatus == CommandConstants.e_PrintStatus.NoData) {
                            _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.PRINTING_ERROR_GENERIC]));
                            return false;
                        }
                        if (!AnaSrv.PrinterIsBle)
                            SESS_I("Analyzer not paired to bluetooth printer");
                        else
                            SESS_I("Print completed");
                        return true;
                    }
                    else {
                        SESS_E("Can't print");
                        _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.PRINTING_ERROR_GENERIC]));
                        return false;
                    }
                }
                catch (Exception e) {
                    SESS_E("Error printing current analysis", e);
                    _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.PRINTING_ERROR_GENERIC]));
                    return false;
                }
                finally {
                    // Runs on every outcome, so pinging restarts and the progress bar reaches 100
                    // even after errors.
                    PingStart("afterPrint");
                    _Messenger.Send(new MessageProgressPrinting(this, 100));
                }
            });
            return true;
        }
        /// <summary>
        /// Prints a stored memory by uploading it to the analyzer and asking it to print. Allowed
        /// only while pinging, and returns true once the print task is started.
        /// </summary>
        public bool PrintDbStart(uint customerId, uint? j1InterventoId = null, uint? sampleNumberOrNullForAverage = null, List<int?> j1SampleIds = null) {
            if (Stage == e_SessionStage.Print) { // Should never happen
                _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.GIA_IN_STAMPA]));
                return false;
            }
            if (Stage != e_SessionStage.Pinging) {
                _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.JDE3000_NOT_CONNECTED]));
                return false;
            }

            SESS_I($"DB PRINT. BT={AnaSrv?.PrinterIsBle} app-db-customerID={customerId}, app-db-interID={j1InterventoId}, sampleNum={sampleNumberOrNullForAverage}, j1samples={j1SampleIds?.Count}");
            _Messenger.Send(new MessageProgressPrinting(this, 1, customerId, j1InterventoId, sampleNumberOrNullForAverage));
            Stage = e_SessionStage.Print;
            _PrintTask = Task.Run(async () => {
                try {
                    SESS_I($"Loading memory={customerId}. J1={j1InterventoId.HasValue}...");
                    uint ana_db_custoId;
                    // The memory is loaded with its samples from the local store before anything
                    // is sent to the analyzer.
                    var ana_db_CustoMemory = await _Memories.GetMemoryAndSamples(customerId).ConfigureAwait(false);
                    SESS_I($"Got memory={customerId} with {ana_db_CustoMemory?.Samples?.Count} samples. Family={ana_db_CustoMemory?.Family}");
                    // A memory of UNKNOWN family cannot be printed. If it holds a QR sample, the
                    // message also says QR codes are not supported.
                    if (ana_db_CustoMemory.Family == e_AnalyzerType.UNKNOWN) {
                        SESS_E($"Can't print family={ana_db_CustoMemory?.Family}");
                        var srtMsg = LanguageManager.Instance[ID.IMPOSSIBILE_STAMPARE] ;
                        if (ana_db_CustoMemory.HasQrSample)
                            srtMsg += ": " + LanguageManager.Instance[ID.QRCODE] +" "+ LanguageManager.Instance[ID.NOT_SUPPORTED];
                        _Messenger.Send(new MessageTranslation(this, srtMsg));
                        return false;
                    }
                    // J1 records count J1 samples. The other families need at least one
                    // ordinary sample.
                    if (ana_db_CustoMemory.Family != e_AnalyzerType.J1) {
                        if (!(ana_db_CustoMemory?.Samples?.Count > 0)) {
                            SESS_E($"Can't print. Samples: {ana_db_CustoMemory?.Samples?.Count}");
                            _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.IMPOSSIBILE_STAMPARE]));
                            return false;
                        }
                    }
                    else if (!(ana_db_CustoMemory?.J1SamplesCount > 0)) {
                        SESS_E($"Can't print. Samples: {ana_db_CustoMemory?.J1SamplesCount}");
                        _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.IMPOSSIBILE_STAMPARE]));
                        return false;
                    }
                    _Messenger.Send(new MessageProgressPrinting(this, 10, customerId, j1InterventoId, sampleNumberOrNullForAverage));

                    // For other families, record 1 on the analyzer is cleared first so the
                    // uploaded memory can take its place. A failed delete aborts the print.
                    if (!AnaSrv.J1) { // J1 case don't delete anything, except for the first case that is surely added among existing ones    
                        if (!(await DeleteChemistRecordAsync("PrintStart")
                            .ConfigureAwait(false))) {
                            _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.ERROR_DELETE_ALL_RESULTS]));
                            return false;
                        }
                        _Messenger.Send(new MessageProgressPrinting(this, 15, customerId, j1InterventoId, sampleNumberOrNullForAverage));
                    }
                    //
                    // Upload MEMORY to the analyzer. This give back the ID_SLOT
                    // for the next analysis request
                    var uploaded = await AnaSrv.MemoriesUpload(new List<TabCustomer> { ana_db_CustoMemory }, sampleNumberOrNullForAverage, null, true, _Prefs.Get<Prefs.APP_SURNAME_FIRST>(true), j1InterventoId, false, _CancelTokenSource.Token).ConfigureAwait(false);
                    SESS_I($"Uploaded={uploaded.Success}. ToPrint={uploaded.ToPrint}, J1ClienteIdToDelete={uploaded.J1CustomerTabIdToDeleteAfterPrint}");
                    // A failed upload or a missing print id stops here with ERROR_UPLOAD.
                    if (!uploaded.Success || uploaded.ToPrint == null) {
                        SESS_E("Upload failed");
                        _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.ERROR_UPLOAD]));
                        return false;
                    }
                    else {
                        _Messenger.Send(new MessageProgressPrinting(this, 25, customerId, j1InterventoId, sampleNumberOrNullForAverage));
                        ana_db_custoId = uploaded.ToPrint.Value;

                        // This change the report behavior, an average sample now, is included among analyzed samples.
                        if (sampleNumberOrNullForAverage == null) {
                            bool doPrintAnalysis = true;
                            //Input j1SampleIds uploaded = {2:0, 0:2}; if J2:2 means J1 Average (weight) from 2 samples
                            if (j1InterventoId != null && j1SampleIds?.Count == 1) {
                                doPrintAnalysis = false;
                                _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.PRINTING_START]));
                            }
                            if (doPrintAnalysis)
                                _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.STAMPA_AVGDAMEMORIA]));
                        }
                        else {
                            _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.PRINTING_START] + " " + sampleNumberOrNullForAverage));
                        }

                        var printStatus = await AnaSrv.AnaPrintDb(ana_db_custoId, sampleNumberOrNullForAverage, _CancelTokenSource.Token).ConfigureAwait(false);

                        _Messenger.Send(new MessageProgressPrinting(this, 41, customerId, j1InterventoId, sampleNumberOrNullForAverage));
                        SESS_I("Response OK, printstatus=" + printStatus.ToString());
                        bool reconnected = true;
                        // As in PrintCurrentStart, a BLE printer on a different layer needs the
                        // reconnect loop. Otherwise only the 12 s progress wait runs.
                        if (AnaSrv.PrinterIsBle && AnaSrv.LibComm.Layer != e_VComLayer.Bluetooth && AnaSrv.LibComm.Layer != e_VComLayer.USBOverSerial) {
                            reconnected = await AfterPrintWaitReconnect(customerId, j1InterventoId, sampleNumberOrNullForAverage).ConfigureAwait(false);
                            printStatus = CommandConstants.e_PrintStatus.Started;
                        }
                        else {
                            await AfterPrintWaitElaborationByChemist(customerId, j1InterventoId, sampleNumberOrNullForAverage).ConfigureAwait(false);
                        }
                        if (reconnected) {
                            SESS_I("Response OK");
                            // Deletes the J1 customer created for this print only after a
                            // successful print or reconnect.
                            var clienteId = uploaded.J1CustomerTabIdToDeleteAfterPrint?? null;
                            if (clienteId != null) {
                                SESS_I($"Deleting ClienteId={clienteId}");
                                var deleted = await AnaSrv.AnaJ1PrintDbDeleteAfter(clienteId.Value, _CancelTokenSource.Token).ConfigureAwait(false);
                                SESS_I($"Deleted ClienteId={clienteId}: {deleted}");
                            }

                            if (printStatus == CommandConstants.e_PrintStatus.NotFound) {
                                _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.GIA_IN_STAMPA]));
                                return false;
                            }
                            else if (printStatus == CommandConstants.e_PrintStatus.NoData) {
                                _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.PRINTING_ERROR_GENERIC]));
                                return false;
                            }
                            if (!AnaSrv.PrinterIsBle)
                                SESS_I("Analyzer not paired to bluetooth printer");
                            else
                                SESS_I("Print completed");
                            return true;
                        }
                        else {
                            SESS_E("Can't print");
                            _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.PRINTING_ERROR_GENERIC]));
                            return false;
                        }
                    }
                }
                catch (Exception e) {
                    SESS_E("Error printing from archive", e);
                    _Messenger.Send(new MessageTranslation(this, LanguageManager.Instance[ID.PRINTING_ERROR_GENERIC]));
                    return false;
                }
                finally {
                    _Messenger.Send(new MessageProgressPrinting(this, 100, customerId, j1InterventoId, sampleNumberOrNullForAverage));
                    PingStart("afterPrint");
                }
            });
            return true;
        }

        //===============================================================================
        // ViewModel access from session
        //===============================================================================
        public async Task<bool> DeleteChemistRecordAsync(string caller, uint record = 1) {
            // J1 analyzers and whitelisted K1 dealers skip the delete and report success, so
            // PrintDbStart goes ahead.
            if (AnaSrv?.J1 ?? false) { // Not for all J1, it's not needed at all
                SESS_W("DeleteRecord1 ignored for J1");
                return true;
            }
            if (EllaLio.Core.LibConstants.K1WhiteList(PrefProvider.Instance.DealerLast, _Analyzer?.Family == e_AnalyzerType.K1)) {
                SESS_W("DeleteRecord1 ignored " + PrefProvider.Instance.DealerLast.ToString());
                return true;
            }

            bool res = false;
            try {
                SESS_I($"Deleting all samples for record #{record} by {caller}");
                var request = Request.NewAsync(
                                        CommandConstants.DELETE_RECORDS(e_CommandPrivilege.Admin, (ushort)record),
                                        "", e_DeviceFamily.SmartSensor);
                // Gives the delete 8 s before it times out.
                request.TimeoutMs = 8000;
                var r = await AnaSrv.LibComm.AddRequestAsync(request, _CancelTokenSource.Token);
                var success = request.Success(AnaSrv.LibComm.Family, AnaSrv.LibComm.Layer);
                SESS_W($"deleted({r})={success.Response}");
                // A response code of 35 or 163 is counted as success even when the request itself
                // reported failure.
                if (success.Response == 35 || success.Response == 163)
                    r = true;

                request = null;
                return r;
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
            // Reached only after an exception, so it returns false.
            return res;
        }
        /// <summary>
        /// Stores the view model that the iOS sleep and resume calls and DataStats use later.
        /// </summary>
        public void StoreTopStackedViewModel(object viewModel) {
            try {
                _TopViewModelInstance = viewModel;
            }
            catch (Exception e) {
                SESS_E("storing view model error", e);
            }
        }
        /// <summary>
        /// Sleeping is set before Stop, so Stop keeps LastState. On resume, no known analyzer
        /// counts as success, and otherwise the bootstrap's success flag is returned.
        /// </summary>
        public async Task<bool> Sleep(bool toSleep) {
            SESS_W($"Sleeping {Sleeping}-->{toSleep}");
            Sleeping = toSleep;
            if (toSleep) { //sleep
                SESS_W("Sleeping...");
                SleepSessionIos();
                return Stop(nameof(Sleep));
            }
            else {
                SESS_W("Resuming...");
                ResumeSessionIos();
                return _Analyzer == null || (await Bootstrap(_Analyzer, false, false)).success;

            }
        }
        /// <summary>
        /// Only on iOS, and only when the stored view model is a BaseContentViewModel, its
        /// disappear hook runs before the session stops.
        /// </summary>
        private void SleepSessionIos() {
            try {
                if (_IUtilInfo.RuntimePlatform == Interfaces.e_RuntimePlatform.iOS)
                    if (_TopViewModelInstance is BaseContentViewModel vm) {
                        SESS_D("sleepping iOS view model");
                        vm.OnDisappeared();
                    }
            }
            catch (Exception e) {
                SESS_E("sleepping device", e);
            }
        }

        /// <summary>
        /// The mirror of SleepSessionIos: on iOS the stored view model gets its appearing and
        /// appeared hooks before the bootstrap.
        /// </summary>
        private void ResumeSessionIos() {
            try {
                if (_IUtilInfo.RuntimePlatform == Interfaces.e_RuntimePlatform.iOS)
                    if (_TopViewModelInstance is BaseContentViewModel vm) {
                        SESS_D("resuming iOS view model");
                        vm.OnAppearing();
                        vm.OnAppeared();
                    }
            }
            catch (Exception e) {
                SESS_E("resuming device", e);
            }
        }
        public Task<bool> PumpStart(bool userButton) {
            return PumpOnOff(true, userButton);
        }
        public Task<bool> PumpStop(bool userButton) {
            return PumpOnOff(false, userButton);
        }
        public bool PumpStatus => _PumpOn;
        /// <summary>
        /// Returns true without a command in either special case below. Otherwise it returns the
        /// analyzer's answer.
        /// </summary>
        private async Task<bool> PumpOnOff(bool desiredStatus, bool userButton) {
            try {
                SESS_I($"Pump current status={_PumpOn}. Commanding pump to {desiredStatus}. UserButton={userButton}");

                // 20240326 Special case to let K-J2300 UX show a good green & working led
                // Unfortunately not optimal, because subsequent PUMP ON will not change pump status
                if (EllaLio.Core.LibConstants.K1WhiteList(PrefProvider.Instance.DealerLast, _Analyzer?.Family == e_AnalyzerType.K1)) {
                    SESS_W($"Pump current status untouched=" + _PumpOn + " dealer=" + PrefProvider.Instance.DealerLast.ToString());
                    return true;
                }

                // 20240502 Special case to let K-J2300 UX show a good working led. From 1.13, the pump on/off by device seems deprecated
                // Unfortunately not optimal, because for the next analysis we have to switch off the pump to so switch on the pump, that
                // will not change pump status
                if (!desiredStatus && !userButton && Constants.PUMP_ALWAYS_ON()) {
                    SESS_W($"Pump auto switch off ignored. Pump status=" + _PumpOn + ". Dealer=" + PrefProvider.Instance.DealerLast.ToString());
                    return true;
                }

                // Whether it succeeds or fails, MessagePumpResponse carries the status now held,
                // so the UI stays in line with _PumpOn.
                bool res = await AnaSrv.AnaPump(desiredStatus, _CancelTokenSource.Token);
                if (res) {
                    _PumpOn = desiredStatus;
                    SESS_I("Pump response OK: status=" + _PumpOn);
                    _Messenger.Send(new MessagePumpResponse(this, _PumpOn));
                }
                else {
                    SESS_E("Pump failed. Keeping status "+_PumpOn);
                    _Messenger.Send(new MessagePumpResponse(this, _PumpOn));
                }
                return res;
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return false;
            }
        }
        /// <summary>
        /// The analyzer stores the year as an offset from 2000. A returned 25 becomes 2025. An
        /// exception gives all zeros with a false flag.
        /// </summary>
        public async Task<(bool, ushort, byte, byte, byte)> MaintenanceReminderRead() {
            try {
                var ret = await AnaSrv.MaintenanceReminderRead(_CancelTokenSource.Token);
                return (ret.Item1, (ushort)(2000 + ret.Item2), ret.Item3, ret.Item4, ret.Item5);
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return (false, 0, 0, 0, 0);
            }
        }
        /// <summary>
        /// The reverse of the read: 2025 is sent as 25.
        /// </summary>
        public Task<bool> MaintenanceReminderWrite(bool enable, ushort year, byte month, byte day, byte noticeDayBeforeToExpire) {
            try {
                return AnaSrv.MaintenanceReminderWrite(enable, (byte)(year - 2000), month, day, noticeDayBeforeToExpire, _CancelTokenSource.Token);
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return Task.FromResult(false);

            }
        }
        /// <summary>
        /// Loads the ticket headers into the analyzer service and returns whether that worked.
        /// </summary>
        public Task<bool> ScontrinoHeaderRead() {
            try {
                return AnaSrv.AnaScontrinoHeadersGet(_CancelTokenSource.Token);
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
                return Task.FromResult(false);
            }
        }
        public async Task<bool> ScontrinoHeaderWrite(Headers headers) {
            try {
                return await AnaSrv.AnaScontrinoHeadersSet(headers, _CancelTokenSource.Token);
            }
            catch (Exception ex) {
                SESS_E("ScontrinoWrite", ex);
            }
            return false;
        }
        /// <summary>
        /// True only while a report manager exists and is writing.
        /// </summary>
        public bool CsvRealTime => _RealtimeReportManager?.CsvWriting == true;
        public string? CsvPath => _RealtimeReportManager?.CsvReportPath;
        /// <summary>
        /// Set by Sleep. It decides whether Stop keeps LastState.
        /// </summary>
        public bool Sleeping {
            get; private set;
        }
        /// <summary>
        /// Stops CSV writing if it is running. Otherwise it starts writing to path. Without a
        /// manager, or when the start fails, the thrown exception is only logged.
        /// </summary>
        public void CsvRealTimeToggle(string path, string notes) {
            try {
                if (_RealtimeReportManager?.CsvWriting == true) {
                    _RealtimeReportManager.StopCsv();
                }
                else {
                    if (_RealtimeReportManager?.StartCSVWriting(csvFullPath: path, notes) != true) {
                        throw new Exception("CSV failed");
                    }
                }
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
        }
        /// <summary>
        /// Stopping ends both the CSV and the periodic loop. Starting only opens the CSV, and
        /// AnalysisResponse starts the periodic loop on the next reply once CsvRealTime is true.
        /// </summary>
        public void H2PeriodicToggle(string completePath, string notes) {
            try {
                if (_RealtimeReportManager?.CsvWriting == true) {
                    SESS_W("CSV running. Stopping");
                    _RealtimeReportManager?.StopCsv();
                    (AnaSrv.KxSessionManager as K2LibSessionManager)?.StopH2Periodic();
                }
                else {
                    SESS_I($"H2 periodic CSV '{completePath}'. Signal also for h2 perodic to start");
                    if (_RealtimeReportManager?.StartCSVWriting(csvFullPath: completePath, notes) != true) {
                        throw new Exception("CSV failed");
                    }
                }
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
        }


        /// <summary>
        /// Asks the J1 analyzer whether the customer already exists there. Errors count as false.
        /// </summary>
        public async Task<bool> MemoriesExistsJ1(TabCustomer customerToUpload) {
            try {
                return await AnaSrv.AnaJ1MemoriesExists(customerToUpload, _CancelTokenSource.Token);
            }
            catch (Exception e) {
                SESS_E("Generic", e);
                return false;
            }
        }
        /// <summary>
        /// J1 always allows uploads. Other families need the slots downloaded first, so the first
        /// call starts a download with one retry and returns false until the download has arrived.
        /// </summary>
        public bool MemoriesUploadAllowed(bool registryOnly) {
            if (AnaSrv != null) {
                if (AnaSrv.J1)
                    return true;

                if (!AnaSrv.MemorySlotsDownloaded) {
                    AnalysisDownloadAll(registryOnly, 1);
                    return false;
                }
                else {
                    return AnaSrv.MemorySlotsDownloaded;
                }
            }
            return false;
        }
        /// <summary>
        /// Sets the flag read by AnalysisStart, AnalysisResponse and SleepAndReSnap.
        /// </summary>
        public void AutozeroH2ForcedStart() {
            _H2DataloggerPCAutozeroForceRequest = true;
        }

        /// <summary>
        /// To identidy the availability of GooglePlay
        /// </summary>
        public void AppCenterOneTimeEventTrack() {
            // The Google Play services status is tracked once per instance.
            if (!_AppCenterOneTimeEvent) {
                AppCenterUtils.TrackEvent("GooglePlayServices", new Dictionary<string, string>() { { "Status", _Dialog.GetGooglePlayServicesStatus().ToString() } });
                _AppCenterOneTimeEvent = true;
            }
        }

        /// <summary>
        /// Should be called by ViewModels Async(), where the MainApplication doesn't exist
        /// </summary>
        /// <param name="stage"></param>
        /// <returns></returns>
        public static string TranslateGlobalSession(e_SessionStage stage) {
            // Maps each stage to a text that shows whether the analyzer is connected. Print counts
            // as not connected, and any unlisted stage returns its enum name.
            switch (stage) {
                case e_SessionStage.PowerOff:
                case e_SessionStage.Idle:
                case e_SessionStage.SerialNumber:
                case e_SessionStage.BootStrap:
                case e_SessionStage.Print:
                    return LanguageManager.Instance[ID.JDE3000_NOT_CONNECTED];
                case e_SessionStage.Pinging:
                case e_SessionStage.Snap:
                    return LanguageManager.Instance[ID.ANALYSERCONNECTED];
                case e_SessionStage.FatalBlockingError:
                    return LanguageManager.Instance[ID.ERROR];
                default:
                    return stage.ToString();
            }
        }

        /// <summary>
        /// Every 4 s, checks whether the link looks broken and, if so, stops the service and
        /// bootstraps again. It ends when _Recaping is cleared, the token is cancelled, or the
        /// stage becomes FatalBlockingError.
        /// </summary>
        internal async Task RecapMonitor(int startSleepMs) {
            try {
                SESS_I("Starting RECAP MONITOR in " + startSleepMs + "ms. Stage=" + Stage + ". CancellationRequested=" + _CancelTokenSource?.IsCancellationRequested);
                _Recaping = true;
                _CircuitBreaker = 0;
                // Blocks the pool thread for 5 s before the first check.
                Thread.Sleep(5000);
                while (_Recaping && _CancelTokenSource?.IsCancellationRequested == false && Stage != e_SessionStage.FatalBlockingError) {
                    await Task.Delay(4000, _CancelTokenSource.Token);
                    if (!_Recaping || !(_CancelTokenSource?.IsCancellationRequested == false))
                        break;
                    if (AnaSrv != null)
                        if (_VComService.VCom == null || AnaSrv.IsAlive || Stage == e_SessionStage.BootStrap || Stage == e_SessionStage.Print) {
                            continue;
                        }
                        else {
                            SESS_W($"Incoherent state: stage={Stage}, VCom={_VComService.VCom?.Status}. Alive={AnaSrv?.IsAlive}. Recap...");
                        }
                    _CircuitBreaker++;
                    // After 50 recap attempts without a success, the stage locks at
                    // FatalBlockingError and the loop condition then ends the monitor.
                    if (_CircuitBreaker >= 50) {
                        SESS_E("Recap[" + _CircuitBreaker + "] attempts overflow. Locking in fatal error stage");
                        Stage = e_SessionStage.FatalBlockingError;
                        continue;
                    }
                    SESS_E("Recap[" + _CircuitBreaker + "] from stage " + Stage);
                    AnaSrv?.Stop("ReconnectAfterRecap");
                    // Wait for OS to stop the ble stack
                    await Task.Delay(500);
                    // The force flag lets Bootstrap run while Stage is BootStrap and stops it from
                    // starting a second monitor.
                    var success = await Bootstrap(_Analyzer, false, true).ConfigureAwait(false);
                    if (success is { success: true, bootertapped: true }) {
                        SESS_I("Recap[" + _CircuitBreaker + "] SUCCESS");
                        _CircuitBreaker = 0;
                    }
                    else {
                        SESS_W("Recap[" + _CircuitBreaker + "] FAILED");
                    }
                }
                SESS_I("Exiting RECAP MONITOR. Stage=" + Stage + ". CancellationRequested=" + _CancelTokenSource?.IsCancellationRequested + " RecapStop="+ _Recaping.ToString());
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
            finally {
                _Recaping = false;
            }
        }
        /// <summary>
        /// Strips the header, decodes the version block, parses the firmware version, then chooses
        /// the analyzer data and session manager by product-code prefix. Returns null when the
        /// firmware is too old, the model is unknown, or an error occurs.
        /// </summary>
        internal EllaLio.Core.Data.Analyzer.KxSessionManager? DecodeSysInfo(byte[] rawData, out int error) {
            VComVersionSystemT? vvs = null;
            EllaLio.Core.Data.Analyzer.KxSessionManager? kxSessionManager = null;
            // GENERIC stays the error unless the specific Windows case below sets another.
            error = ID.GENERIC;
            try {
                if (rawData == null) {
                    SESS_E("Null response");
                    return null;
                }
                // Input shorter than the header gives a negative length and throws. The catch then
                // clears the data and returns null.
                byte[] versSys = new byte[rawData.Length - CommandConstants.HEADER_LENGTH];
                System.Array.Copy(rawData, CommandConstants.HEADER_LENGTH, versSys, 0, versSys.Length);
                vvs = new VComVersionSystemT(versSys);
                Logger.I("VersionSystem: " + ObjectDumper.Dump(vvs, true, true, 3, 1));

                FirmwareVersion = ParseFirmwareVersion(vvs.FirmwareS);

                if (vvs.ProductCodeS.StartsWith(K0VComVersionDataT.PRODUCT_CODE)) {
                    if (FirmwareVersionCompatible(e_AnalyzerType.K0, FirmwareVersion)) {
                        AnalyzerDataProvider.AnalyzerData = new K0AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = vvs;
                        kxSessionManager = new K0LibSessionManager(AnaSrv.LibComm);
                    }
                }
                else if (vvs.ProductCodeS.StartsWith(K2VComVersionDataT.PRODUCT_CODE) // K-J2300-S3 / K-J2300-ME
                         || vvs.ProductCodeS.StartsWith(K2VComVersionDataT.PRODUCT_CODE_LORVATOR)) { // K-J2300-S3 / K-J2300-ME
                    if (FirmwareVersionCompatible(e_AnalyzerType.K2, FirmwareVersion)) {
                        AnalyzerDataProvider.AnalyzerData = new K2AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = vvs;
                        kxSessionManager = new K2LibSessionManager(AnaSrv.LibComm);
                    }
                }
                else if (vvs.ProductCodeS.StartsWith(K6VComVersionDataT.PRODUCT_CODE)) { // K-J2400
                    if (FirmwareVersionCompatible(e_AnalyzerType.K6, FirmwareVersion)) {
                        AnalyzerDataProvider.AnalyzerData = new K6AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = vvs;
                        kxSessionManager = new K6LibSessionManager(AnaSrv.LibComm);
                    }
                }
                else if (vvs.ProductCodeS.StartsWith(K1VComVersionDataT.PRODUCT_CODE)) { // K-J2300
                    // This family is refused on Windows with NO_K1WSP, before its firmware is
                    // checked.
                    if (_IUtilInfo.RuntimePlatform == Interfaces.e_RuntimePlatform.Windows) {
                        error = ID.NO_K1WSP;
                        SESS_E("No windows support for K1");
                        return null;
                    }

                    if (FirmwareVersionCompatible(e_AnalyzerType.K1, FirmwareVersion)) {
                        AnalyzerDataProvider.AnalyzerData = new K1AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = vvs;
                        kxSessionManager = new K1LibSessionManager(AnaSrv.LibComm);
                    }
                }
                else {
                    // Unknown product codes throw, so the catch clears
                    // AnalyzerDataProvider.AnalyzerData.
                    throw new InvalidOperationException($"Unsupported model {vvs.ProductCodeS}. Firmware version: {FirmwareVersion:F2}.");
                }
            }
            catch (Exception ex) {
                SESS_E("Decode.Generic", ex);
                AnalyzerDataProvider.AnalyzerData = null;
                kxSessionManager = null;
            }
            return kxSessionManager;
        }

        private static float ParseFirmwareVersion(string firmwareS) {
            // A comma is replaced by a dot and the text is parsed with the invariant culture, so
            // the result does not depend on the device culture. An unparsable version gives 0, and
            // every compatibility check rejects 0.
            if (float.TryParse(firmwareS.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float res))
                return res;
            Logger.E($"PFV.Parsing error on firmware version '{firmwareS}'");
            return 0f;
        }
        private bool FirmwareVersionCompatible(e_AnalyzerType family, float fwv) {
            // All thresholds are strict: firmware exactly at the listed version, for example 1.28
            // for K0, is rejected.
            switch (family) {
                case e_AnalyzerType.K0: //R1251
                    var sn501 = fwv > 1.28f;
                    SESS_I($"Firmware V{fwv:F2} compatible={sn501} for {family}");
                    return sn501;
                case e_AnalyzerType.K2:  //R1470
                    var k2 = fwv > (float)1.09;
                    SESS_I($"Firmware V{fwv:F2} compatible={k2} for {family}");
                    return k2;
                case e_AnalyzerType.K6://Infinity R1844
                    var kj2400 = fwv > (float)2.14;
                    SESS_I($"Firmware V{fwv:F2} compatible={kj2400} for {family}");
                    return kj2400;
                case e_AnalyzerType.K1:// K1 R1478
                    var kj2300 = fwv > (float)1.13;
                    SESS_I($"Firmware V{fwv:F2} compatible={kj2300} for {family}");
                    return kj2300;
                default:
                    SESS_E($"Firmware compatibility check skipped for family {family}, fwv:{fwv:F2}");
                    return false;
            }
        }
        /// <summary>
        /// J1 requests carry no CRC addon.
        /// </summary>
        private string GetAddon() => AnaSrv?.Family == e_AnalyzerType.J1 ? "" : Utility.Log(_Timeout, _SleepTime);
        /// <summary>
        /// Same rule as GetAddon, built from the second pair of values. It is used for the retailer
        /// configuration, sensor correction and delete-free writes above.
        /// </summary>
        private string GetAddonD() => AnaSrv?.Family == e_AnalyzerType.J1 ? "" : Utility.Log(_TimeoutD, _SleepTimeD);

        /// <summary>
        /// Uploads analyzer statistics at most once per calendar day and only with a network
        /// connection. The day is recorded only after the server answers OK.
        /// </summary>
        internal async Task<bool> DataStats() {
            try {
                if (!_Dialog.CheckNetworkConnection()) {
                    SESS_W("Data stats... impossible without internet connection");
                    return false;
                }
                // An unreadable or missing date leaves DateTime.MinValue, which never equals
                // today, so an upload is attempted.
                DateTime.TryParseExact(_Prefs.Get<Prefs.API_LAST_UPLOAD>("", true), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var lastUploadDate);
                SESS_I("Data stats... last=" + lastUploadDate.ToString("yyyyMMdd") + " toupload=" + (lastUploadDate.Date != DateTime.Now.Date));
                if (lastUploadDate.Date == DateTime.Now.Date) {
                    return true;
                }
                var addonLog = "";
                // Only the K1 family sends a CRC addon with the statistics request.
                if (AnaSrv.Family == e_AnalyzerType.K1)
                    addonLog = GetAddon();
                var (success, data) = await AnaSrv.AnaDataStats(addonLog, _CancelTokenSource.Token);
                if (!success || string.IsNullOrEmpty(data))
                    return false;
                try {
                    var r = await Manager.Instance.UploadStatsAsyncV2(new ApiService.Models.ApiStatistics() { raw = data }, IdToken, RefreshToken);
                    // Any result other than "OK" counts as failure and is handled by the general
                    // catch below.
                    if (r?.result != "OK")
                        throw new Exception($"Stats upload response:'{r?.result}'");
                    _Prefs.Set<Prefs.API_LAST_UPLOAD>(DateTime.Now.Date.ToString("yyyyMMdd"));
                    // A new IdToken returned by the server replaces the stored one. The refresh
                    // token is unchanged.
                    if (!string.IsNullOrEmpty(r?.IdToken))
                        IdToken = r.IdToken;
                    SESS_I("Stats uploaded " + r.result + " " + _Prefs.Get<Prefs.API_LAST_UPLOAD>("", true));
                    return true;
                }
                catch (SessionException ex) {
                    // An expired session logs the user out through the top view model, if one of
                    // the right type is stored.
                    SESS_E("session error", ex);
                    if (_TopViewModelInstance is BaseContentViewModel vm)
                        await vm.LogoutToRefreshSession(ex.Message, false);
                }
                catch (ApiException ex) {
                    SESS_E("API error", ex);
                }
                catch (Exception ex) {
                    SESS_E("API stats error", ex);
                }
            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
            return false;
        }

        /// <summary>
        /// The first pass always pings. Later passes ping only when the service reports it can be
        /// pinged. The loop runs every 1.5 s while Stage is Pinging and the last ping succeeded.
        /// </summary>
        private async Task<bool> PingRequest() {
            try {
                bool started = false;
                while ((!started || _LastPingResult.success) && Stage == e_SessionStage.Pinging) {
                    if (!started || (AnaSrv?.IsPingable ?? false)) {
                        started = true;
                        SESS_D($"pinging");
                        _LastPingResult = await AnaSrv.AnaPing(_CancelTokenSource.Token).ConfigureAwait(false);
                        SESS_I($"Ping result success={_LastPingResult.success}, battlevelicon={_LastPingResult.batteryLevelIcon}, errors={_LastPingResult.err}");
                    }
                    // A battery icon change is broadcast as a stage message whose old and new
                    // stage are the same, on the analysis channel, the main channel and the
                    // default channel.
                    if (_LastPingResult.success && _Analyzer != null && _Analyzer.BatteryIcon != _LastPingResult.batteryLevelIcon) {
                        _Analyzer.BatteryIcon = _LastPingResult.batteryLevelIcon;
                        PairedDevice.BatteryIcon = _LastPingResult.batteryLevelIcon;
                        SESS_D("Battery change "+  _Analyzer?.BatteryIcon);
                        MessageSessionStageChanged msg = new MessageSessionStageChanged(this, Stage, PairedDevice, Stage);
                        _Messenger.Send(msg, Constants.MessengerChannel(nameof(AnalysisViewModel)));
                        _Messenger.Send(msg, Constants.MessengerChannel(nameof(MainDetailViewModel)));
                        _Messenger.Send(msg);
                    }
                    await Task.Delay(1500);
                }
                if (!_LastPingResult.success)
                    SESS_E("Pinging error=" + _LastPingResult.err);
                return _LastPingResult.success;
            }
            catch (Exception ex) {
                SESS_E($"Error ping, last={_LastPingResult}", ex);
                return false;
            }
        }
        /// <summary>
        /// Reply handler for AnalysisDownloadAll. A failure with budget left repeats the download.
        /// Otherwise it publishes the result, and on success it marks the slots downloaded.
        /// </summary>
        public void AnalysisMemoriesAllResponse(ExitCode exitCode, Request request, bool registryOnly) {
            SESS_I("Received slots count=" + AnaSrv?.MemorySlots?.Count + " status=" + exitCode);
            // The budget is decremented before it is tested. A budget of 1 therefore gives no
            // repeat.
            if (exitCode != ExitCode.Success && --_DownloadRetry > 0) {
                SESS_W("Trying again for COBS workaround: #" + _DownloadRetry);
                AnalysisDownloadAll(registryOnly);
                return;
            }

            if (exitCode != ExitCode.Success) {
                SESS_E("Error=" + exitCode);
                _Messenger.Send(new MessageRecordsDownloaded(this, false, false, registryOnly, null));
            }
            else if (AnaSrv?.MemorySlots != null) {
                AnaSrv.MemorySlotsDownloaded = true;
                SESS_I("Got slots count=" + AnaSrv.MemorySlots.Count);
                _Messenger.Send(new MessageRecordsDownloaded(this, false, AnaSrv.MemorySlotsDownloaded, registryOnly, AnaSrv.MemorySlots));
            }
            else
                SESS_E("Null memory slots");
        }
        /// <summary>
        /// Handles each analysis reply. It applies the CSV end date, forwards the data to the view
        /// and the CSV, and schedules the next snap or starts the H2 periodic loop. It is also the
        /// callback that loop calls.
        /// </summary>
        internal void AnalysisResponse(ExitCode exitCode, H2PeriodicStats h2Stats, Request request) {
            try {
                SESS_D("SNAP RESPONSE ");
                bool autoStop = false;
                var isH2periodic = PrefProvider.Instance.H2Periodic(AnaSrv?.H2AnyKind ?? false);
                H2PeriodicCalculator? cfgH = null;
                var csvScheduleString = "";
                if (!isH2periodic) {
                    try {
                        // Outside periodic mode, a reply that arrives after the report end date
                        // stops CSV writing and tells the user where the file is.
                        if (_ReportSettingsLast?.EndDate is DateTime endt) {
                            // auto stop since is terminated the time for autostop if programmed
                            if (CsvRealTime && DateTime.Now > endt) {
                                _RealtimeReportManager?.StopCsv();
                                autoStop = true;
                                SESS_W("Auto stop for CSV on " + endt);
                                _Messenger.Send(new MessageErrors(this, MessageErrors.e_ErrorStage.SessionService, MessageErrors.e_ErrorLevel.Info,
                                    LanguageManager.Instance[ID.EXPORTED_CSV_OK] + ":" + Environment.NewLine +
                                                    _RealtimeReportManager?.CsvReportPath + Environment.NewLine +
                                    LanguageManager.Instance[ID.AUTOMATICALLY_STOPPED] + ": " + endt));
                            }
                        }
                    }
                    catch (Exception e) {
                        SESS_E("CSV autostop", e);
                    }
                }
                if (isH2periodic) {
                    cfgH = H2PeriodicCalculator.Load(_Prefs.Get<Prefs.APP_H2_PERIODIC>("", true), null);
                    // While a future periodic start date is pending and CSV is on, the view gets a
                    // countdown in minutes. Otherwise the text stays empty.
                    if (cfgH.StartDateEnabled && cfgH.StartDate > DateTime.Now && CsvRealTime) {
                        csvScheduleString = LanguageManager.Instance[ID.JM2_START]+": " +
                            MITEVEX.Lang.DateTimeUtils.TimeSpanMinutesToString((cfgH.StartDate.Value - DateTime.Now).TotalMinutes);
                    }
                    else
                        csvScheduleString = "";
                }

                if (exitCode == ExitCode.Success) {
                    if (request?.UserState is DataOutput) {
                        DataOutput? ao = request?.UserState as DataOutput;
                        _Messenger.Send(new MessageSnapResponse(this, ao, autoStop, h2Stats, csvScheduleString));
                        // Only a change of periodic step writes the step name to the CSV. Repeated
                        // replies in the same step write nothing here.
                        if (isH2periodic && h2Stats != null && _H2PeriodicLastStatus != h2Stats.CurrentStep) { // send only one time on the transition
                            _H2PeriodicLastStatus = h2Stats.CurrentStep;
                            _RealtimeReportManager.EnqueueRealtimeResponse(ao, _H2PeriodicLastStatus.ToString() ?? "");
                        }
                        // file save with h2Stats.SaveToCSV==true (only for K1)
                        if (!isH2periodic || (h2Stats?.SaveToCSV == true && (h2Stats != null && h2Stats.CurrentStep == K2LibSessionManager.H2Steps.L2 || h2Stats != null && h2Stats.CurrentStep == K2LibSessionManager.H2Steps.L2_1))) {
                            // While a forced autozero is pending, the row is marked with the
                            // AUTOZERO_REQUESTED text.
                            if (_H2DataloggerPCAutozeroForceRequest && AnaSrv.H2AnyKind && !isH2periodic) {
                                SESS_I("H2 dataloggerPC FORCE AUTOZERO request: signalling to CSV");
                                _RealtimeReportManager?.EnqueueRealtimeResponse(ao, LanguageManager.Instance[ID.AUTOZERO_REQUESTED]);
                            }
                            else
                                _RealtimeReportManager?.EnqueueRealtimeResponse(ao, null);
                        }
                    }
                }
                // Nothing is rescheduled once the stage has left Snap, so stopping or printing
                // ends the loop.
                if (Stage == e_SessionStage.Snap) {
                    // In periodic mode, a running loop produces its own replies, so no re-snap is
                    // scheduled here.
                    if (!isH2periodic || (AnaSrv.KxSessionManager as K2LibSessionManager)?.H2PeriodicRunning == false) {
                        if (isH2periodic && CsvRealTime) {// already preloaded, because true only when running
                            if ((AnaSrv.KxSessionManager as K2LibSessionManager)?.H2PeriodicRunning != true) {
                                // NOT STARTING H2 Periodic loop before the scheduled start date
                                if (!(cfgH.StartDateEnabled && !(cfgH.StartDate < DateTime.Now))) {
                                    SESS_I("Starting H2 periodic. H2 loop managed by K2SessMng to " + _RealtimeReportManager?.CsvReportPath);
                                    (AnaSrv.KxSessionManager as K2LibSessionManager)?.StartH2Periodic(
                                        AnalysisResponse,//Send again MessageSnapResponse to the view
                                        cfgH.AutoZeroMinutes,
                                        cfgH.InputMode,
                                        cfgH.FrequencySec,
                                        cfgH.L1TestLengthMinutes,
                                        cfgH.L1L2Clean ? cfgH.CleanMinutes : (ushort)0,
                                        cfgH.L2TestLengthMinutes,
                                        cfgH.CleanMinutes,
                                        cfgH.PauseMinutes,
                                        cfgH.Cycles,
                                        _RealtimeReportManager.CsvReportPath);
                                    // The periodic loop now calls back into this method, so no
                                    // re-snap is queued.
                                    return;
                                }
                            }
                        }
                        Task.Run(() => {
                            // Sleep to match frequency of analysis with threshold intervals
                            int sleep = 500 - AnaSrv.SnapElapsedMs;

                            SleepAndReSnap(sleep, isH2periodic);
                        });

                    }
                }

            }
            catch (Exception ex) {
                SESS_E("Generic", ex);
            }
        }
        /// <summary>
        /// Waits the remaining interval, then starts the next snap if the session is still in Snap.
        /// A pending forced autozero takes the place of the snap once.
        /// </summary>
        private void SleepAndReSnap(int sleep, bool h2Periodic) {
            SESS_D("SleepingAndReSnap " + sleep);
            if (sleep > 0) {
                System.Threading.Thread.Sleep(sleep);
            }
            if (Stage == e_SessionStage.Snap) {
                // Snap without a paired analyzer is inconsistent, so the stage is reset to Idle
                // instead of snapping.
                if (!IsPaired) {
                    SESS_E("Inconsistent stage");
                    Stage = e_SessionStage.Idle;
                    return;
                }
                // The force flag is cleared before the restart, so the autozero runs once with
                // skipping turned off.
                if (_H2DataloggerPCAutozeroForceRequest && AnaSrv.H2AnyKind && !h2Periodic) {
                    _H2DataloggerPCAutozeroForceRequest = false;
                    SESS_I("H2 dataloggerPC FORCE AUTOZERO request: starting");
                    _H2DataLoggerPCAutozeroFailsRetry = 3;
                    ((K2LibSessionManager)AnaSrv.KxSessionManager).StartH2DataloggerPC(false, H2DataloggerPCStarted, StopCsv);
                    return;
                }
                AnaSrv.AnalysisStart("SESS.SnapResponse", _CancelTokenSource.Token);
            }

        }
        /// <summary>
        /// Callback of the infoservice update: on success the returned infoservice replaces the
        /// cached one, and the outcome is published.
        /// </summary>
        private void UpdateInfoServiceResponse(ExitCode exitCode, Request request) {
            if (exitCode == ExitCode.Success)
                AnalyzerDataProvider.AnalyzerData.InfoService = request.UserState as InfoService;
            _Messenger.Send(new MessagePrefsChanged(this, exitCode == ExitCode.Success ? MessagePrefsChanged.e_PrefStatus.Reseted : MessagePrefsChanged.e_PrefStatus.Error, "SS.UpdateInfoService"));
        }
        /// <summary>
        /// On success the configuration 6 write follows. Only a failure is published here, so a
        /// success is announced by the configuration 6 callback.
        /// </summary>
        private void UpdateConfigurationResponse4H2(ExitCode exitCode, Request request) {
            if (exitCode == ExitCode.Success) {
                AnalyzerDataProvider.AnalyzerData.Configuration4 = request.UserState as Configuration4;
                UpdateConfiguration6(_ConfigH2);
            }
            else
                _Messenger.Send(new MessagePrefsChanged(this, exitCode == ExitCode.Success ? MessagePrefsChanged.e_PrefStatus.Reseted : MessagePrefsChanged.e_PrefStatus.Error, "SS.UpdateCfg4"));
        }
        /// <summary>
        /// Last step of the H2 configuration chain. It caches configuration 6 on success and
        /// publishes the outcome.
        /// </summary>
        private void UpdateConfigurationResponse6H2(ExitCode exitCode, Request request) {
            if (exitCode == ExitCode.Success)
                AnalyzerDataProvider.AnalyzerData.Configuration6 = request.UserState as Configuration6;
            _Messenger.Send(new MessagePrefsChanged(this, exitCode == ExitCode.Success ? MessagePrefsChanged.e_PrefStatus.Reseted : MessagePrefsChanged.e_PrefStatus.Error, "SS.UpdateCfg6"));
        }

        /// <summary>
        /// The layer's connect timeout plus 3000 ms for fast pairing or 5000 ms otherwise. For
        /// example, a 10000 ms layer timeout gives 13000 or 15000 ms.
        /// </summary>
        private int BootstrapTimeoutMs(bool pairModeFast, string deviceName) {
            return MITEVEX.VCom.LayerUtility.ConnectTimeoutMS(MITEVEX.VCom.LayerUtility.Detect(deviceName)) + (pairModeFast ? 3000 : 5000);
        }

        private bool AnalyzerIsNotUpdating() {
            // Only J1 analyzers run software updates, so every other family always counts as
            // not updating.
            if (AnaSrv?.Family != e_AnalyzerType.J1)
                return true;
            // For J1, any update status other than Idle, Completed or Failed counts as updating.
            return _SoftwareUpdate?.Status == e_SwUpdateStatus.Idle
                || _SoftwareUpdate?.Status == e_SwUpdateStatus.Completed
                || _SoftwareUpdate?.Status == e_SwUpdateStatus.Failed;
        }

        /// <summary>
        /// The log helpers prefix each message with the calling member, the instance number and the
        /// current stage, so the state machine can be followed in the logs.
        /// </summary>
        private void SESS_D(string message, [CallerMemberName] string caller = "") {
            Logger.D($"{caller}[{instid}][{Stage}]: {message}");
        }
        private void SESS_I(string message, [CallerMemberName] string caller = "") {
            Logger.I($"{caller}[{instid}][{Stage}]: {message}");
        }
        private void SESS_W(string message, [CallerMemberName] string caller = "") {
            Logger.W($"{caller}[{instid}][{Stage}]: {message}");
        }
        private void SESS_E(string message, Exception? ex = null, [CallerMemberName] string caller = "") {
            Logger.E($"{caller}[{instid}][{Stage}]: {message}", ex);
        }
    }
}
