/*
 * Drives one J1-family analyzer session. Bootstrap connects, stops the pump, reads system info,
 * configuration, the current fuel, operators and sensors, may run a backup, and then hands off to
 * BootstrapFinished. After that, AnaSnap turns live readings into report data and a simplified
 * data-logger state, and ConfigSet and ConfigMeasListSet write settings back. MemoriesUpload
 * pushes the local customer, site, intervento and sample tree, using the StillExists links that
 * AnaJ1MemoriesExists fills in to choose between update and create. The download methods rebuild
 * that tree locally. Most members read the shared _configExt, the measure and report lists, the
 * operators and FuelsValid. Several members dereference these with ! and so need them filled
 * first.
 */
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Extensions;
using e_AnalyzerSessionPath = EllaLio.Core.Communication.CommunicationEnums.e_AnalyzerSessionPath;
using e_ExitCodes = EllaLio.Core.LibSessionManager.ExitCode;
using EllaLio.Core.J1.V10;
using EllaLio.Core.Report;
using AASW15.Extensions;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Models.J1;
using MITEVEX.J1Comm.Data;
using MITEVEX.J1Comm.Report;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using Google.Protobuf;
using sw.j1grpc;
using static AASW15.Functions.Constants;
using EllaLio.Core.Utils;
using Analysis = sw.j1grpc.Analysis;
using Fuel = sw.j1grpc.Fuel;


namespace AASW15.Services
{
    /// <summary>
    /// Both constructor arguments go straight to AnalyzerService. This class only keeps the state
    /// read back from the analyzer, plus counters that span several calls (snap countdown, upload
    /// and download progress).
    /// </summary>
    public abstract class JAnalyzerService(SessionService sessionService, EllaLio.Core.Communication.LibCommunicationManager? libComm) : AnalyzerService(sessionService, libComm)
    {
        /// <summary>
        /// Version number stamped into every J1Record and J1Sample created here, in AnaSnap,
        /// AnalysisDownloadAll and SampleGetFromSnap.
        /// </summary>
        public const byte VERSION_ANALYSIS_STRCT = 1;

        /// <summary>
        /// One-shot timer armed by Bootstrap. The finally block of Bootstrap disarms it and Dispose
        /// releases it.
        /// </summary>
        private Timer? _bootstrapTimeout;
        /// <summary>
        /// Restarted by each AnaSnap and read by SnapElapsedMs. Dispose sets it to null, after
        /// which SnapElapsedMs falls back to 500.
        /// </summary>
        private Stopwatch? _snapStarted = new();

        /// <summary>
        /// Countdown Timer value seen on the previous snap, kept across AnaSnap calls to detect a
        /// stalled data logger.
        /// </summary>
        private uint _lastCountdown;
        /// <summary>
        /// Number of consecutive running snaps whose countdown equalled _lastCountdown. Reset to 0
        /// on any change or when the logger is idle.
        /// </summary>
        private int _lastCountdownRepeats;

        /// <summary>
        /// Filled from the system info during Bootstrap and later passed to the report manager and
        /// to FillDataFromPairing.
        /// </summary>
        private string? _model = null;
        /// <summary>
        /// Parsed from the system-info serial string. It stays 0 when that string is not a plain
        /// unsigned number.
        /// </summary>
        private uint _serialNumber = 0;

        /// <summary>
        /// Analyzer configuration that country, data-logger, fuel, altitude, humidity and printer
        /// settings are read from. The getters fall back to defaults while it is null. ConfigSet,
        /// AnaScontrinoHeadersSet and the data-logger part of AnaSnap dereference it with !, so
        /// they need it set.
        /// </summary>
        protected ExternalConfig? _configExt = null;

        /// <summary>
        /// Raw operator message kept by AnaOperatorsGet next to its converted list, and cleared
        /// together with it on failure.
        /// </summary>
        protected Operatori? _originalOperators = null;
        /// <summary>
        /// Operator list built by AnaOperatorsGet. Operators and OperatorGet index into its List by
        /// position.
        /// </summary>
        protected J1Operators? _operators = null;
        /// <summary>
        /// Position of the selected operator in _operators.List, not an operator id. ConfigSet
        /// overwrites it with the value from the configuration.
        /// </summary>
        protected byte? _operatorCurrentIndex = null;

        /// <summary>
        /// Created once with the country remembered in preferences at construction time. AnaSnap
        /// uses it to build the printable report data.
        /// </summary>
        protected ReportManager? _ReportManager = new J1ReportManager(PrefProvider.Instance.J1CountryLastRemember);
        /// <summary>
        /// Every available measure with an Enable flag. The "selected" views are filtered from it,
        /// and ConfigMeasListSet reorders it so that enabled entries come first.
        /// </summary>
        protected AnalysisDataElements? _MeasuresListAvailable = null;
        protected AnalysisDataElements? _MeasuresListSelected = null;
        /// <summary>
        /// Every available report entry with an Enable flag. ConfigMeasListSet handles it the same
        /// way as the measure list.
        /// </summary>
        protected AnalysisDataElements? _ReportsListAvailable = null;

        /// <summary>
        /// Built by InfoserviceGet from the analyzer's address lines and returned by Infoservice.
        /// </summary>
        protected InfoService? _infoService = null;

        protected ConfigDateState? _ReminderDate = null;

        /// <summary>
        /// Frame total for the current memory download. AnalysisDownloadAll resets it to null, and
        /// progressDownloadAll latches it from the first frame.
        /// </summary>
        private int? _DownloadTotalFrames = null;

        /// <summary>
        /// Sum of J1ElementsCount over all customers in one MemoriesUpload call. It is the
        /// denominator of the upload percentage.
        /// </summary>
        private int _UploadElementsTotal = 0;
        /// <summary>
        /// Index of the element being uploaded. MemoriesUpload starts it at -1 and increments it
        /// once per customer, site, intervento and sample it visits.
        /// </summary>
        private int _UploadElementCurrent = 0;
        /// <summary>
        /// Frame total for the element being uploaded. It is reset to null before each element so
        /// progressUpload can latch a new one.
        /// </summary>
        private int? _UploadTotalFrames = null;

        /// <summary>
        /// Light customer records filled by AnalysisDownloadAll and exposed through MemorySlots.
        /// </summary>
        protected List<MemorySlotLib> _memorySlots = [];

        /// <summary>
        /// Sensor list exposed to the report manager and to the customer population calls. This
        /// class never adds to it.
        /// </summary>
        public override List<SensorLib> Sensors { get; } = [];

        /// <summary>
        /// Fuels known to the session. FuelUpdateUser adds, replaces or removes entries here, and
        /// FuelsAll and FuelCurrent read the same list.
        /// </summary>
        public override List<FuelLib> FuelsValid { get; } = [];

        /// <summary>
        /// Disposes only once, guarded by _Disposed. On explicit disposal it releases the bootstrap
        /// timer and stops the snap stopwatch before the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_Disposed)
                return;

            if (disposing)
            {
                _bootstrapTimeout?.Dispose();
                _bootstrapTimeout = null;

                _snapStarted?.Stop();
                _snapStarted = null;
            }

            base.Dispose(disposing);
        }

        // VERSIONING INFO -------------------------------------------------------
        public override e_AnalyzerType Family => e_AnalyzerType.J1;
        /// <summary>
        /// Fixed family answers for this service: only J1 is true, and every H2 variant reports
        /// false.
        /// </summary>
        public override bool H20020 => false;
        public override bool H20010 => false;
        public override bool H20021 => false;
        public override bool H2AnyKind => false;
        public override bool J1 => true;

        /// <summary>
        /// The country comes from the configured CountryIndex. A null configuration, missing
        /// country or index 0 gives Unknown, and for example index 3 is cast to J1Country value 3.
        /// </summary>
        public override J1Country J1Country => (_configExt?.CountryId?.CountryIndex ?? 0) > 0 ? (J1Country)_configExt.CountryId.CountryIndex : J1Country.Unknown;
        public override string? Model => _model;
        public override uint? SerialNumber => _serialNumber;

#pragma warning disable CS8509 

        /// <summary>
        /// The raw J1 mode goes through ToUniversalDlModeEnum, and any conversion message is passed
        /// to AS_E with this property's name.
        /// </summary>
        public override e_DataLoggerModesU DataLoggerMode => JDataLoggerMode.ToUniversalDlModeEnum((_) => { AS_E(_, caller: nameof(DataLoggerMode)); });
        /// <summary>
        /// A null configuration or null mode gives Continuous. Raw mode 1 becomes 2, and every
        /// other raw value is cast unchanged, so raw 3 becomes DataloggerMode 3.
        /// </summary>
        protected DataloggerMode JDataLoggerMode => _configExt?.Datalogger.Mode is var mode && mode == null ? DataloggerMode.Continuous : (DataloggerMode)(mode == 1 ? 2 : mode); // MODO CYCLIC (MANUAL)  riposiziona a 2
        /// <summary>
        /// Checks the raw configured modes 0 and 3, not the remapped value from JDataLoggerMode. A
        /// null configuration gives false.
        /// </summary>
        public override bool AnalysisIsDataLogger => _configExt is not null && (_configExt.Datalogger.Mode == 0 || _configExt.Datalogger.Mode == 3);

#pragma warning restore CS8509
        public override UNIT_TIME_ENUM DataLoggerIntervalUnit => UNIT_TIME_ENUM.UNIT_TIME_s;
        /// <summary>
        /// The uint from the configuration is narrowed to ushort, so values above 65535 wrap.
        /// Missing data gives 0.
        /// </summary>
        public override ushort DataLoggerSamples => (ushort)(_configExt?.Datalogger?.Samples ?? 0);
        /// <summary>
        /// The analyzer-side limits for samples and interval are both the fixed value 999, whatever
        /// time unit is asked for.
        /// </summary>
        public override ushort DataLoggerSamplesMax => 999;
        /// <summary>
        /// Interval in seconds, as DataLoggerIntervalUnit states. It is narrowed from uint like
        /// DataLoggerSamples.
        /// </summary>
        public override ushort DataLoggerInterval => (ushort)(_configExt?.Datalogger?.Interval ?? 0);
        public override ushort DataLoggerIntervalMax(EllaLio.Core.Data.Analyzer.UNIT_TIME_ENUM timeEnum) => 999;

        /// <summary>
        /// J1 always reports memory position 1.
        /// </summary>
        public override ushort MemoryPositionKx => 1;

        /// <summary>
        /// No separate full list exists for J1, so the complete fuel list is the valid list itself.
        /// </summary>
        public override List<FuelLib> FuelsAll => FuelsValid;

        /// <summary>
        /// Returns the first valid fuel whose Number equals the configured fuel id. It returns null
        /// when there is no configuration or no match.
        /// </summary>
        public override FuelLib FuelCurrent => _configExt is not null ? FuelsValid.Where(f => f.Number == _configExt.Fuel).FirstOrDefault() : null;

        public override List<Operator>? Operators => _operators?.List;
        public override byte? OperatorCurrentIndex => _operatorCurrentIndex;
        /// <summary>
        /// Returns null when the index is null, the list is null, or the index is past the end. The
        /// comparison with a null count is false. With three operators, index 3 gives null and
        /// index 2 gives the last one.
        /// </summary>
        protected Operator? OperatorGet(byte? listIndex) => listIndex.HasValue && listIndex < _operators?.List?.Count ? _operators.List[(int)listIndex] : null;
        /// <summary>
        /// Empty string when no operator is selected or the index is out of range.
        /// AnalysisDownloadSingleRecord stores this value as the operator name.
        /// </summary>
        protected string OperatorCurrentName => OperatorGet(_operatorCurrentIndex)?.Name ?? "";

        /// <summary>
        /// Filters the available list by Enable. After ConfigMeasListSet the enabled entries come
        /// first, so this keeps the order the user selected.
        /// </summary>
        public override IEnumerable<AnalysisDataElement>? J1MeasuresListSelected => _MeasuresListAvailable?.List?.Where(a => a.Enable);
        public override IEnumerable<AnalysisDataElement>? J1MeasuresListAvailable => _MeasuresListAvailable?.List;

        /// <summary>
        /// Report entries use the same Enable scheme as measures. The Selected view is the enabled
        /// subset in list order.
        /// </summary>
        public override IEnumerable<AnalysisDataElement>? J1ReportsListAvailable => _ReportsListAvailable?.List;
        public override IEnumerable<AnalysisDataElement>? J1ReportsListSelected => _ReportsListAvailable?.List?.Where(a => a.Enable);



        public override List<byte>? MeasuresListSelected => throw new NotImplementedException();
        public override List<byte>? MeasuresListAvailable => throw new NotImplementedException();
        public override List<byte>? ReportsListSelected => throw new NotImplementedException();
        public override List<byte>? ReportsListAvailable => throw new NotImplementedException();

        // helpers
        public override byte AltitudeMU => _configExt?.CodensationUnitSelect == 1 ? (byte)0 : (byte)1; // id are different for J1 and O2    
        /// <summary>
        /// Configured altitude, or 0 without a configuration. It is copied into the intervento
        /// built by AnalysisDownloadSingleRecord.
        /// </summary>
        public override float Altitude => _configExt?.Altitude ?? 0;
        public override uint RhAir => _configExt?.RHair ?? 0;

        /// <summary>
        /// Milliseconds since the last AnaSnap restarted the stopwatch. It returns 500 when the
        /// stopwatch is stopped or has been set to null by Dispose.
        /// </summary>
        public override int SnapElapsedMs => _snapStarted?.IsRunning ?? false ? (int)_snapStarted.ElapsedMilliseconds : 500;

        /// <summary>
        /// Set by callers once memory slots have been fetched. This class only initialises it to
        /// false.
        /// </summary>
        public override bool MemorySlotsDownloaded { get; set; } = false;
        public override List<MemorySlotLib> MemorySlots => _memorySlots;

        /// <summary>
        /// Creating PrinterConfig when it is missing changes _configExt, so a later AnaConfigSet
        /// also sends the empty printer block. It returns null only when no configuration is
        /// loaded.
        /// </summary>
        public override Headers? ReportHeaders
        {
            get
            {
                if (_configExt is not null)
                {
                    _configExt.PrinterConfig ??= new(); // make sure it exists if not
                    return new Headers(_configExt.PrinterConfig.Header);
                }
                return null;
            }
        }

        /// <summary>
        /// A printer counts as BLE when the configuration marks it external. Without a
        /// configuration it is false.
        /// </summary>
        public override bool PrinterIsBle => _configExt?.ExternalPrinter ?? false;

        /// <summary>
        /// Returns null until InfoserviceGet has run, despite the non-null return type.
        /// </summary>
        public override InfoService Infoservice => _infoService!;


        /// <summary>
        /// Runs the bootstrap steps in a fixed order. Each failed step throws inside the try, so
        /// the method returns false instead of throwing. BootstrapFinished always runs from the
        /// finally block with the final error and result. Progress messages go from 5 to 90 here,
        /// and BootstrapFinished sends 100 or 0.
        /// </summary>
        public override async Task<bool> Bootstrap(AASW15.Models.Device? analyzer, int timeoutMs, bool pairModeFast, CancellationToken cancelToken)
        {
            bool bootstrapped = false;

            // Default error reported if any step fails. The firmware checks replace it with more
            // specific labels before throwing.
            MessageErrors error = new(this, MessageErrors.e_ErrorStage.BootstrapFailed, MessageErrors.e_ErrorLevel.Error, (int)e_Request.EnumP2pInternalServerError_BootstrapError, null);

            // Measures elapsed time for the ELAPSED prefixes in every message, including those
            // sent from the timer callback.
            Stopwatch delay = new();
            delay.Start();

            try
            {
                // Fires once after timeoutMs on a timer thread and only acts in the SerialNumber,
                // BootStrap or Print stage. If it fires while the steps are still awaiting,
                // BootstrapFinished runs here with success false, and runs again from the finally
                // block later.
                _bootstrapTimeout = new(callback: (obj) =>
                {
                    AS_W($"ELAPSED[{delay?.ElapsedMilliseconds}] Bootstrap timeout {timeoutMs}ms expired", nameof(Bootstrap));
                    if (SessionSrv.Stage == e_SessionStage.SerialNumber || SessionSrv.Stage == e_SessionStage.BootStrap || SessionSrv.Stage == e_SessionStage.Print)
                        BootstrapFinished(error, $"ELAPSED[{delay?.ElapsedMilliseconds}] Stage={SessionSrv.Stage}", pairModeFast, false);
                    else
                        AS_I($"ELAPSED[{delay?.ElapsedMilliseconds}] Stage={SessionSrv.Stage}", nameof(Bootstrap));

                }, state: null, dueTime: timeoutMs, period: Timeout.Infinite);

                AS_I($"ELAPSED[{delay.ElapsedMilliseconds}] Bootstrapping '{analyzer}', timeoutMs={timeoutMs}, pairModeFast={pairModeFast}", nameof(Bootstrap));

                Messenger.Send(new MessageProgress(this, EllaLio.Core.Utils.e_ProgressType.bootstrap, 5, LanguageManager.Instance[(int)e_TraductionIdentificator.MSG_analyzer_awaiting_communication], "JBootstrap"), 0);

                // Connect returns a library error code. Any value other than nlc_err_ok aborts the
                // bootstrap.
                int ret = await Connect(analyzer, timeoutMs, cancelToken);
                if (ret != (int)e_Error.nlc_err_ok)
                    throw new Exception($"Cant connect in {timeoutMs} ms, error={ret}");
                Stage = e_AnaServiceStage.Connected;

                Messenger.Send(new MessageProgress(this, EllaLio.Core.Utils.e_ProgressType.bootstrap, 20, LanguageManager.Instance[(int)e_TraductionIdentificator.MSG_CONNECTED], "JBootstrap"), 0);

                await Task.Delay(200);
                Messenger.Send(new MessageProgress(this, EllaLio.Core.Utils.e_ProgressType.bootstrap, 30, LanguageManager.Instance[(int)e_TraductionIdentificator.MSG_initializing_pump], "JBootstrap"), 0);

                AS_I($"ELAPSED[{delay.ElapsedMilliseconds}] Requiring STOP PUMP COMMAND", nameof(Bootstrap));

                // The pump is commanded off before any other request, and the session's pump flag
                // is updated only after the analyzer accepts it.
                if (!await AnaPump(false, cancelToken))
                    throw new Exception("Cant command pump");
                SessionSrv._PumpOn = false;

                Messenger.Send(new MessageProgress(this, EllaLio.Core.Utils.e_ProgressType.bootstrap, 40, LanguageManager.Instance[(int)e_TraductionIdentificator.MSG_import_version], "JBootstrap"), 0);

                AS_I($"ELAPSED[{delay.ElapsedMilliseconds}] Requiring INFO SERVICE COMMAND", nameof(Bootstrap));

                SdkSysInfo sdkInfo = await AnaVersionSystem(cancelToken);

                // Model and serial are stored before validation, so they stay set even when the
                // checks below fail. For example, a serial of "0012345" parses to 12345 and "A12"
                // gives 0.
                _model = sdkInfo.Model;
                _serialNumber = uint.TryParse(sdkInfo.SerialNumber, out uint sn) ? sn : 0;

                // A null model or firmware string means the system info was unusable, and the
                // bootstrap stops with the default error.
                if (_model is null || sdkInfo?.VersionFw is null)
                    throw new Exception("Cant command info service. Null sys info received");

                // An SDK version above J1_SDK_VER is rejected. The error is swapped to the
                // incompatible-firmware label first, so the finally block reports that label.
                if (sdkInfo.VersionSdk > J1_SDK_VER)
                {
                    error = new(this, MessageErrors.e_ErrorStage.FirmwareIncompatible, MessageErrors.e_ErrorLevel.Error, (int)e_MessageBoxLabel.SemiAutoIncompatibleFw, null);
                    throw new Exception("SysInfoRequest: decode error. Can't start the appropriate KxSessionManager");
                }

                // The firmware string has already been normalised by SkdInfoVersionGet; for
                // example, "v1.2rc3" becomes "1.2.3". A string that Version cannot parse skips
                // this check, and a parsed version below J1_MIN_FW_VER stops the bootstrap.
                if (Version.TryParse(sdkInfo.VersionFw, out var ver_fw) && ver_fw < Version.Parse(J1_MIN_FW_VER))
                {
                    AS_E($"Analyzer fw incompatible for '{analyzer}': layer {LibComm?.Layer}, fw:{sdkInfo.VersionFw}. Minimum required is {J1_MIN_FW_VER}");
                    error = new(this, MessageErrors.e_ErrorStage.FirmwareIncompatible, MessageErrors.e_ErrorLevel.Error, (int)e_MessageBoxLabel.BluetoothIncompatibleFw, null);
                    throw new Exception("SysInfoRequest: decode error. Can't start the appropriate KxSessionManager");
                }

                Messenger.Send(new MessageProgress(this, EllaLio.Core.Utils.e_ProgressType.bootstrap, 50, LanguageManager.Instance[(int)e_TraductionIdentificator.MSG_checking_your_data_configuration], "JBootstrap"), 0);

                AS_I($"ELAPSED[{delay.ElapsedMilliseconds}] Requiring CONFIG GET COMMAND", nameof(Bootstrap));

                // The configuration fetch must come before the fuel, operator and sensor steps.
                // J1Country and the fuel lookups read _configExt, and the preferences below store
                // J1Country.
                if (!await AnaConfigGet(cancelToken))
                    throw new Exception("Cant command cfg");

                Messenger.Send(new MessageProgress(this, EllaLio.Core.Utils.e_ProgressType.bootstrap, 60, LanguageManager.Instance[(int)e_TraductionIdentificator.MSG_bootstrap_waiting_for_responses], "JBootstrap"), 0);
                // Fixed 500 ms pause after the configuration request before the fuel request is
                // sent.
                await Task.Delay(500);

                AS_I($"ELAPSED[{delay.ElapsedMilliseconds}] Requiring FUEL COMMAND", nameof(Bootstrap));

                // Each of the three remaining downloads returns false on failure, which is turned
                // into an exception so the catch and finally handle every failure the same way.
                if (!await AnaDownloadFuelCurrent(cancelToken))
                    throw new Exception("Cant command fuel");

                Messenger.Send(new MessageProgress(this, EllaLio.Core.Utils.e_ProgressType.bootstrap, 75, LanguageManager.Instance[(int)e_TraductionIdentificator.MSG_bootstrap_receiving_analysts_list], "JBootstrap"), 0);

                AS_I($"ELAPSED[{delay.ElapsedMilliseconds}] Requiring OPERATORS COMMAND", nameof(Bootstrap));

                if (!await AnaOperators(cancelToken))
                    throw new Exception("Cant command operators");

                Messenger.Send(new MessageProgress(this, EllaLio.Core.Utils.e_ProgressType.bootstrap, 90, LanguageManager.Instance[(int)e_TraductionIdentificator.BTSECTION_reading_sensors], "JBootstrap"), 0);

                AS_I($"ELAPSED[{delay.ElapsedMilliseconds}] Requiring SENSORS COMMAND", nameof(Bootstrap));

                if (!await AnaSensors(cancelToken))
                    throw new Exception("Cant command sensors");

                // The dealer is chosen by the J1Americas constant, and the country saved to
                // preferences is the one just read from the configuration.
                PrefProvider.Instance.DealerLastSet(e_AnalyzerType.J1, AASW15.Functions.Constants.J1Americas ? DEALER_ENUM.GrinbaldAmericas : DEALER_ENUM.Grinbald);
                PrefProvider.Instance.J1CountryLastRemember = J1Country;


                // The backup runs only in normal pairing mode, over Wi-Fi, with backups enabled.
                // It is skipped when the newest archive is newer than the cutoff. With BackupDays
                // 7 on day 10, the cutoff is day 3: an archive from day 4 skips the backup, one
                // from day 3 does not.
                if (!pairModeFast)
                    if (LibComm is not null && LibComm.Layer == e_VComLayer.WiFi && PrefProvider.Instance.BackupEnabled)
                    {
                        bool exec = true;
                        var cc = await BackupArchiveList(PrefProvider.Instance.BackupFullPath, cancelToken: cancelToken);
                        // If listing the archives fails, exec stays true and a full backup is
                        // attempted anyway.
                        if (cc.Item1 == BackupArchiveErrors.NoError)
                        {
                            // The newest archive by date is chosen and stored on the session even
                            // when a new backup follows.
                            var cs = cc.Item2.OrderByDescending(bi => bi.Date).FirstOrDefault();
                            if (cs is not null)
                            {
                                SessionSrv.LastBackup = cs;
                                AS_I($"Last backup done on {cs.Date}: {cs.ElementsCount} customers: {cs.File}", caller: nameof(Bootstrap));

                                if (cs.Date.Date > DateTime.Now.AddDays(-PrefProvider.Instance.BackupDays).Date)
                                {
                                    AS_I($"Excluding backup already done on {cs.Date} within {PrefProvider.Instance.BackupDays} days", caller: nameof(Bootstrap));
                                    exec = false;
                                }
                            }
                        }

                        if (exec)
                        {
                            // A failed backup only sends a warning message. It does not make the
                            // bootstrap fail.
                            BackupArchiveErrors err = await BackupArchiveFull(PrefProvider.Instance.BackupFullPath, p => Messenger.Send(new MessageProgress(this, EllaLio.Core.Utils.e_ProgressType.bootstrap, p, LanguageManager.Instance[(int)e_TraductionIdentificator.ARCHIVE_BACKUP_scanning], "Backup"), 0), cancelToken);
                            if (err != BackupArchiveErrors.NoError)
                            {
                                var msg = new MessageErrors(this, MessageErrors.e_ErrorStage.BackupFailed, MessageErrors.e_ErrorLevel.Warning, LanguageManager.Instance[(int)e_TraductionIdentificator.MSG_backup_failed] + ": " + (int)err, null);
                                Messenger.Send(msg, 0);
                            }
                        }
                    }

                AS_I(string.Concat("JSessionManager ", (pairModeFast ? "FAST " : ""), "bootstrapped successfully"), nameof(Bootstrap));

                // Hands the model, family, serial and normalised firmware to the paired device
                // record. Only after this does the method count as bootstrapped.
                analyzer.FillDataFromPairing(_model ?? "", Family, false, false, _serialNumber, sdkInfo.VersionFw ?? "", "");

                bootstrapped = true;
            }
            catch (Exception ex)
            {
                // Every step failure ends here. The error to report was chosen before the throw
                // and is passed on by the finally block.
                AS_E($"ELAPSED[{delay.ElapsedMilliseconds}] Bootstrap generic failure", ex, nameof(Bootstrap));
            }
            finally
            {
                if (bootstrapped)
                    AS_I($"ELAPSED[{delay.ElapsedMilliseconds}] Bootstrap successfully ended", nameof(Bootstrap));
                else
                    AS_W($"ELAPSED[{delay.ElapsedMilliseconds}] Bootstrap not ended", nameof(Bootstrap));
                delay.Stop();
                // Disarms the timeout so it cannot fire after the finally block. A callback that
                // is already running is not stopped.
                _bootstrapTimeout?.Change(Timeout.Infinite, Timeout.Infinite);
                BootstrapFinished(error, "Finally", pairModeFast, bootstrapped);
            }

            return bootstrapped;
        }

        /// <summary>
        /// Progress types that MessageProgress supports are sent as MessageProgress, and all others
        /// as MessageProgressMemory. Send failures are caught so progress reporting never breaks
        /// the caller.
        /// </summary>
        protected override void ProgressChanged(e_ProgressType type, int progress, string? message, string? internalDescription)
        {
            try
            {
                if (MessageProgress.IsSupported(type))
                    Messenger.Send((MessageProgress)new(this, type, progress, message, internalDescription), 0);
                else
                    Messenger.Send((MessageProgressMemory)new(this, type, progress, message, internalDescription), 0);
            }
            catch (Exception ex) { AS_E("Generic", ex, nameof(ProgressChanged)); }
        }

        /// <summary>
        /// The snap result goes to SessionSrv.AnalysisResponse through a request with an empty
        /// payload and no path, carried in UserState. A null snap gives GenericError. Because this
        /// method is async void, callers cannot await it.
        /// </summary>
        public override async void AnalysisStart(string caller, CancellationToken cancelToken)
        {
            DataOutput? dataOutput = await AnaSnap(cancelToken);
            var res = dataOutput is not null ? e_ExitCodes.Success : e_ExitCodes.GenericError;
            var req = Request.New(new byte[0], "", e_AnalyzerSessionPath.None);
            req.UserState = dataOutput;
            SessionSrv.AnalysisResponse(res, null, req);
        }

        /// <summary>
        /// Builds a one-sample record from the live snap, turns it into report data, and adds the
        /// data-logger state. Any exception, including a missing configuration when the data-logger
        /// properties are set, returns null.
        /// </summary>
        public override async Task<DataOutput?> AnaSnap(CancellationToken cancelToken)
        {
            try
            {
                AS_D($"ANA snapping...", nameof(AnaSnap));

                // Restarting here makes SnapElapsedMs measure time since this snap began.
                _snapStarted?.Restart();

                var snapReply = await AnaJ1Snap(cancelToken);

                if (snapReply is null)
                {
                    AS_W("Got NULL snap elements", nameof(AnaSnap));
                    return null;
                }

                AS_D($"Got snap sample with {snapReply.List?.Count} measures from SNAP. Creating light record from snap", nameof(AnaSnap));

                // A fresh record numbered 1 holds the single snap sample, using the current fuels
                // and altitude unit.
                var j1rec = new J1Record(VERSION_ANALYSIS_STRCT, 1, DateTime.Now, FuelsValid, AltitudeMU);
                var j1sam = SampleGetFromSnap(snapReply);

                j1rec.Samples.Add(j1sam);

                AnalysisPlayStatus playStatus = new() { Complete = true, Timer = 0 };
                // The play status is queried only when a data-logger mode is active. Otherwise it
                // stays complete with timer 0, which maps to Idle below.
                if (this.DataLoggerMode != e_DataLoggerModesU.DATA_LOGGER_MANUAL)
                    playStatus = await AnaJ1SnapStatus(cancelToken);
             
                J1DataOutput dataOutput = new()
                {
                    PrintReportData = new ReportData(LanguageManager.Instance.Culture.Name, j1rec.Datetime, j1rec.Number, e_AnalyzerType.J1, j1rec.IsAdE),
                };

                // The report data is built from the snap record, the selected measures, the
                // sensors and the current fuel, with analysis state OK and no notes.
                dataOutput.PrintReportData = _ReportManager.GetReportData(j1rec, [], _model, _serialNumber.ToString(), Sensors, null, FuelCurrent, AltitudeMU, ANALYSIS_AVAIL_ENUM.OK, false, null, recordNotes: null, notes1based: null, j1MeasListSelected: J1MeasuresListSelected, usingPrintList: false);

                DataOutput.e_DataLoggerSimplifiedState dlState = DataOutput.e_DataLoggerSimplifiedState.Idle;

                // A status that is complete, or has MaxElapsed 0, means the logger is not running
                // and resets the stall counter. Otherwise the logger is running. If the countdown
                // Timer reads the same value on consecutive snaps, _lastCountdownRepeats grows by
                // one each time, and above 3 the state becomes Paused. For example, five snaps
                // all reading Timer=42 give repeats 0,1,2,3,4, so the fifth snap reports Paused.
                if (playStatus.Complete || playStatus.MaxElapsed == 0)
                {
                    dlState = DataOutput.e_DataLoggerSimplifiedState.Idle;
                    _lastCountdownRepeats = 0;
                }
                else
                {
                    dlState = DataOutput.e_DataLoggerSimplifiedState.Running;
                    if (_lastCountdown == playStatus.Timer)
                        _lastCountdownRepeats++;
                    else
                        _lastCountdownRepeats = 0;

                    if (_lastCountdownRepeats > 3)
                        dlState = DataOutput.e_DataLoggerSimplifiedState.Paused;
                }
                // Stored on every snap, idle ones included, so the first running snap is compared
                // against the last idle reading.
                _lastCountdown = playStatus.Timer;

                // A complete run reports the configured sample count as done and a countdown of 0.
                // Otherwise it reports the analyzer's current sample and countdown. Both branches
                // need _configExt.
                dataOutput.SetDataLoggerProps(dlState
                    , playStatus.Complete ? _configExt!.Datalogger.Samples : playStatus.Sample
                    , _configExt!.Datalogger.Samples
                    , playStatus.Complete ? 0 : playStatus.Timer, _configExt!.Datalogger.Interval);

                return dataOutput;
            }
            catch (Exception ex)
            {
                AS_E("AnaSnap generic", ex, nameof(AnaSnap));
                return null;
            }
        }

        /// <summary>
        /// Copies the mode (converted to the J1 enum), fuel, interval and sample count into
        /// _configExt, then sends the whole configuration. The operator index is only stored
        /// locally, and the configuration must already be loaded.
        /// </summary>
        public override Task<bool> ConfigSet(AnalyzerConfiguration config, CancellationToken cancelToken)
        {
            _configExt!.Datalogger.Mode = (uint)config.DataLoggerMode.ToJ1DLModeEnum((_) => { AS_E(_, caller: nameof(ConfigSet)); });
            _configExt.Fuel = config.Fuel.Number;
            _configExt.Datalogger.Interval = (uint)config.DataLoggerUNIInterval;
            _configExt.Datalogger.Samples = (uint)config.DataLoggerSamples;
            _operatorCurrentIndex = config.Operator;
            return AnaConfigSet(cancelToken); // sync
        }

        /// <summary>
        /// Marks the requested measures and reports as enabled and moves them to the front in
        /// request order, keeping the rest after them. For example, with A,B,C,D available and (C)
        /// then (A) requested, the list becomes C,A,B,D with C and A enabled. Unmatched requests
        /// are ignored.
        /// </summary>
        public override Task<bool> ConfigMeasListSet(AnalyzerConfiguration config, CancellationToken cancelToken)
        {
            List<AnalysisDataElement> listSelect = [];

            foreach (var a in _MeasuresListAvailable!.List)
                a.Enable = false;

            foreach (var item in config.AnalysesList)
            {
                // Entries match on both Id and Pos. When several match, only the first is enabled
                // and a warning is sent.
                var possible = _MeasuresListAvailable.List.Where(a => (byte)a.Id == item.Item1 && a.Pos == item.Item2);
                if (possible.Count() > 0)
                {
                    var first = possible.First();
                    if (possible.Count() > 1) // pos should make it unique
                        AS_W($"more than one analysis measure with id #{first.Id}", nameof(ConfigMeasListSet));
                    first.Enable = true;
                    listSelect.Add(first);
                }

            }

            foreach (var a in _MeasuresListAvailable.List) // important add the rest after the selected! otherwise analyzer secure crash! 
                if (a.Enable == false)
                    listSelect.Add(a);

            // The list object is refilled in place, so every view built from
            // _MeasuresListAvailable sees the new order.
            _MeasuresListAvailable.List.Clear();
            _MeasuresListAvailable.List.AddRange(listSelect);

            listSelect = [];

            // Reports get the same reset, select and append sequence as the measures above.
            foreach (var a in _ReportsListAvailable!.List)
                a.Enable = false;

            foreach (var item in config.ReportsList)
            {
                var possible = _ReportsListAvailable.List.Where(a => (byte)a.Id == item.Item1 && a.Pos == item.Item2);
                if (possible.Count() > 0)
                {
                    var first = possible.First();
                    if (possible.Count() > 1)  // pos should make it unique
                        AS_W($"more than one report measure with id #{first.Id}", nameof(ConfigMeasListSet));
                    first.Enable = true;
                    listSelect.Add(first);
                }
            }

            foreach (var a in _ReportsListAvailable.List) // important add the rest after the selected! otherwise analyzer secure crash! 
                if (a.Enable == false)
                    listSelect.Add(a);

            _ReportsListAvailable.List.Clear();
            _ReportsListAvailable.List.AddRange(listSelect);

            // Sends both reordered lists to the analyzer in one call.
            return AnaConfigMeasListSet(cancelToken); // sync
        }

        /// <summary>
        /// Walks customers, then sites, then interventi, then samples. At each level it updates the
        /// analyzer record when StillExists carries a non-zero id and creates one otherwise. For
        /// printing, local ids are zeroed and the new analyzer ids are not saved back. It returns
        /// success, the analysis chosen for printing, and the last created customer id.
        /// </summary>
        public override async Task<UploadReturn> MemoriesUpload(IEnumerable<TabCustomer>? memories, uint? sampleOrNullForAverage, uint? bogus, bool uploadForPrinting, bool surnameFirst, uint? j1InterventoId, bool registryOnly, CancellationToken cancelToken)
        {
            AS_I($"Uploading {memories?.Count()} customers. Sample #{sampleOrNullForAverage}. ForPrint={uploadForPrinting}. " +
                $"Intervento={j1InterventoId}. RegistryOnly={registryOnly}", nameof(MemoriesUpload));

            int curClient = 1;
            int errors = 0;
            uint? toPrintSampleId = null;
            uint? toPrintCustomerId = null;


            // Starting at -1 makes the first customer index 0. If the totals add up to 10 and the
            // fourth element is being sent, progressUpload reports 100*3/10 = 30%.
            _UploadElementCurrent = -1;
            _UploadElementsTotal = 0;
            foreach (var cli in memories)
                _UploadElementsTotal += cli.J1ElementsCount;

            foreach (var memClient in memories)
            {
                AS_I($"Uploading client {curClient++:2}/{memories.Count():2}: ID:{memClient.Id}  Name:'{memClient.Name}'", nameof(MemoriesUpload));

                _UploadTotalFrames = null;
                _UploadElementCurrent++;

                // StillExists comes from AnaJ1MemoriesExists. An id that disagrees with the stored
                // J1IdCliente skips the customer and all of its sites.
                if (memClient.StillExists is not null && memClient.StillExists.ClienteId != 0)
                {
                    if (memClient.StillExists.ClienteId != memClient.J1IdCliente)
                    {
                        AS_E($"J1IdCliente assert failed: {memClient.StillExists.ClienteId} != {memClient.J1IdCliente}");
                        continue;
                    }

                    memClient.StillExists = memClient.ToCliente();
                    memClient.StillExists = await AnaJ1ClienteUpdate(memClient.StillExists, cancelToken);

                    AS_I($"Updated client {memClient.StillExists.ClienteId}: '{memClient.StillExists.Ragionesociale}'", nameof(MemoriesUpload));
                }
                else
                {
                    // The customer is filled with device, sensor and fuel data, using the report
                    // list or the measure list depending on the print-measure-list setting.
                    memClient.ToJ1Populate(SessionSrv.PairedDevice?.Model, SessionSrv.PairedDevice?.Serial.ToString(), Sensors, FuelsAll, AltitudeMU, PrefProvider.Instance.ReportSettings(DependencyService.Get<IUtilInfo>()).UsePrintMeasureList ? J1ReportsListSelected : J1MeasuresListSelected);

                    // Zeroing the id when printing makes the analyzer create a separate copy
                    // without touching the stored link.
                    if (uploadForPrinting)
                        memClient.J1IdCliente = 0;

                    memClient.StillExists = memClient.ToCliente();
                    memClient.StillExists = await AnaJ1ClienteCreate(memClient.StillExists, cancelToken);

                    AS_I($"Created client {memClient.StillExists.ClienteId}: '{memClient.StillExists.Ragionesociale}'", nameof(MemoriesUpload));

                    // Only the create path sets the customer id returned for printing, so it stays
                    // null when every customer was updated.
                    toPrintCustomerId = memClient.StillExists.ClienteId;

                    if (!uploadForPrinting)
                    {
                        // The analyzer id is written back and saved so the next upload takes the
                        // update path.
                        memClient.J1IdCliente = memClient.StillExists.ClienteId;
                        await MemoriesService.SaveCustomer(memClient);
                        AS_D($"Updated customer id {memClient.Id} with J1ClienteId:{memClient.J1IdCliente}", nameof(MemoriesUpload));
                    }
                }

                foreach (var memSite in memClient.Sites)
                {
                    _UploadTotalFrames = null;
                    _UploadElementCurrent++;

                    // Sites follow the same rule as customers. A mismatched id skips this site and
                    // its interventi.
                    if (memSite.StillExists is not null && memSite.StillExists.SitoId != 0)
                    {
                        if (memSite.StillExists.SitoId != memSite.J1IdSito)
                        {
                            AS_E($"J1IdSito assert failed: {memSite.StillExists.SitoId} != {memSite.J1IdSito}");
                            continue;
                        }

                        memSite.StillExists = memSite.ToSito(memClient.StillExists.ClienteId);
                        memSite.StillExists = await AnaJ1SitoUpdate(memSite.StillExists, cancelToken);

                        AS_I($"Updated site for client id {memClient.StillExists.ClienteId}: {memSite.StillExists.SitoId}, '{memSite.StillExists.Nomegeneratore}'", nameof(MemoriesUpload));
                    }
                    else
                    {
                        if (uploadForPrinting)
                            memSite.J1IdSito = 0;

                        memSite.StillExists = memSite.ToSito(memClient.StillExists.ClienteId);
                        memSite.StillExists = await AnaJ1SitoCreate(memSite.StillExists, cancelToken);

                        AS_I($"Created site for client id {memClient.StillExists.ClienteId}: {memSite.StillExists.SitoId}, '{memSite.StillExists.Nomegeneratore}'", nameof(MemoriesUpload));

                        if (!uploadForPrinting)
                        {
                            memSite.J1IdSito = memSite.StillExists.SitoId;
                            await MemoriesService.SaveSito(memSite);
                            AS_I($"Updated sito id {memSite.Id} with J1sitoId:{memSite.J1IdSito}", nameof(MemoriesUpload));
                        }
                    }

                    // With registryOnly, only customers and sites are sent. Interventi and samples
                    // are left out.
                    if (registryOnly)
                        AS_D($"upload registry only", nameof(MemoriesUpload));
                    else
                    {
                        foreach (var memInter in memSite.Interventi)
                        {
                            // Compares the local intervento Id, not the analyzer id, to the
                            // requested value.
                            if (j1InterventoId.HasValue && memInter.Id != j1InterventoId)
                                continue;  // upload only required id

                            Analyses? analysis = null;
                            _UploadTotalFrames = null;
                            _UploadElementCurrent++;

                            if (memInter.StillExists is not null && memInter.StillExists.InterventoId != 0)
                            {
                                if (memInter.StillExists.InterventoId != memInter.J1IdIntervento)
                                {
                                    AS_E($"J1IdSito assert failed: {memSite.StillExists.SitoId} != {memSite.J1IdSito}");
                                    continue;
                                }

                                AS_D($"Downloading analyses for intervento for client id {memClient.StillExists.ClienteId}: {memInter.StillExists.InterventoId}");
                                // Existing analyses are fetched first so samples already on the
                                // analyzer are matched below instead of being created twice.
                                analysis = await AnaJ1DownloadAnalisi(memInter.StillExists.InterventoId, null, cancelToken: cancelToken);
                                AS_D($"Downloaded {analysis?.Analyses_?.Count} analyses for intervento for client id {memClient.StillExists.ClienteId}: {memInter.StillExists.InterventoId}");

                                memInter.StillExists = memInter.ToIntervento(memSite.StillExists.SitoId);
                                memInter.StillExists = await AnaJ1InterventoUpdate(memInter.StillExists, cancelToken);

                                AS_D($"Updated intervento for client id {memClient.StillExists.ClienteId}: {memInter.StillExists.InterventoId}, fuel {memInter.StillExists.CombustibileId}", nameof(MemoriesUpload));
                            }
                            else
                            {
                                if (uploadForPrinting)
                                    memInter.J1IdIntervento = 0;

                                // The parent site's analyzer id links the intervento, so the site
                                // must have been created or updated before this point.
                                memInter.StillExists = memInter.ToIntervento(memSite.StillExists.SitoId);


                                AS_D($"Creating inter id {memInter.Id} with J1InterId:{memInter.J1IdIntervento} . Still {memInter.StillExists.InterventoId}", nameof(MemoriesUpload));
                                memInter.StillExists = await AnaJ1InterventoCreate(memInter.StillExists, cancelToken);

                                AS_I($"Created intervento for client id {memClient.StillExists.ClienteId}: {memInter.StillExists.InterventoId}, fuel {memInter.StillExists.CombustibileId}", nameof(MemoriesUpload));

                                if (!uploadForPrinting)
                                {
                                    memInter.J1IdIntervento = memInter.StillExists.InterventoId;
                                    await MemoriesService.SaveIntervento(memInter);
                                    AS_D($"Updated inter id {memInter.Id} with J1InterId:{memInter.J1IdIntervento}", nameof(MemoriesUpload));
                                }
                            }

                            foreach (var memSample in memInter.Samples)
                            {
                                AS_I($"Uploading sample {memSample.Type} #{memSample.Number}, j1id:{memSample.J1IdAnalysis}", nameof(MemoriesUpload));

                                _UploadTotalFrames = null;
                                _UploadElementCurrent++;

                                Analysis? existing;
                                // maybe it was downloaded with intervento, probably not because we chase 2 different id.. but try
                                if ((existing = analysis?.Analyses_?.FirstOrDefault(a => a.Dataora == memSample.Date.DateTimeToJ1() && a.Numero == memSample.Number && a.Tipo == (uint)memSample.J1Type)) is not null)
                                {
                                    AS_W($"Sample {memSample.Type} #{memSample.Number} already present. J1Analysis ID:{existing.AnalysisId}, intervento:{existing.InterventoId}", nameof(MemoriesUpload));
                                    existing.Usernotes = ByteString.CopyFrom(System.Text.Encoding.UTF8.GetBytes(memSample.Notes));
                                    var existing2 = await AnaJ1AnalysisUpdate(existing, cancelToken); // update notes
                                    AS_D($"Updated usernotes for analysis for client id {memClient.StillExists.ClienteId}, inter:{memInter.StillExists.InterventoId}, fuel {memInter.StillExists.CombustibileId}, AnalysisID j1:{existing2?.AnalysisId}, app:{memSample.Id}", nameof(MemoriesUpload));
                                    continue;
                                }

                                // Only a zero-length RawData counts as empty and adds to the error
                                // count. A null RawData does not match and continues to ToSample.
                                if (memSample.RawData?.Length == 0)
                                {
                                    errors++;
                                    AS_E($"Cant recreate sample from empty mem {memClient.Id}, sample {memSample.Id}", null, nameof(MemoriesUpload));
                                    continue;
                                }

                                AS_D($"Recreating J1Analysis from sample {memSample.Type} #{memSample.Number}, intervento:{memInter.StillExists.InterventoId}", nameof(MemoriesUpload));

                                // The intervento id must be set before ToSample so the new
                                // analysis is attached to the right intervento.
                                memSample.J1IdIntervento = memInter.StillExists.InterventoId;
                                Analysis new_analysis = memSample.ToSample();
                                AS_I($"Sending recreated J1Analysis to GRPC for creating db analysis for sample {memSample.Type} #{memSample.Number}, ID:{new_analysis.AnalysisId}, intervento:{new_analysis.InterventoId}", nameof(MemoriesUpload));

                                Analysis created = await AnaJ1AnalysisCreate(new_analysis, cancelToken);

                                if (!uploadForPrinting)
                                {
                                    memSample.J1IdAnalysis = created.AnalysisId;
                                    await MemoriesService.SaveSample(memSample);
                                    AS_D($"Updated sample id {memSample.Id} with J1AnalysisId:{memSample.J1IdAnalysis}, J1InterID:{memSample.J1IdIntervento}", nameof(MemoriesUpload));
                                }

                                AS_D($"Created analysis for client {memClient.StillExists.ClienteId}: intervernto id {memInter.StillExists.InterventoId}: ID={created.AnalysisId} of type {created.Tipo} at {created.Dataora.DateTimeFromJ1()}", nameof(MemoriesUpload));

                                // Without a requested sample, an average sample or a customer with
                                // exactly one sample is chosen, and later matches overwrite
                                // earlier ones. With a requested number, that sample is chosen.
                                // Otherwise the first created sample is kept as a fallback. For
                                // example, with number 2 requested and samples 1,2,3, the result
                                // is the analysis of sample 2.
                                if (!sampleOrNullForAverage.HasValue && (memSample.Type == AnalysisType.J1Avg || memClient.Samples.Count == 1))
                                {
                                    AS_I($"Selecting J1Analysis.Id:{created.AnalysisId} for AVG printing, intervento:{created.InterventoId}", nameof(MemoriesUpload));
                                    toPrintSampleId = created.AnalysisId;
                                }
                                else if (sampleOrNullForAverage.HasValue && memSample.Number == sampleOrNullForAverage)
                                {
                                    AS_I($"Selecting J1Analysis.Id:{created.AnalysisId} for sample #{sampleOrNullForAverage} printing, intervento:{created.InterventoId}", nameof(MemoriesUpload));
                                    toPrintSampleId = created.AnalysisId;
                                }
                                else if (!toPrintSampleId.HasValue)
                                {
                                    AS_W($"Selecting J1Analysis.Id:{created.AnalysisId} for casual printing, intervento:{created.InterventoId}", nameof(MemoriesUpload));
                                    toPrintSampleId = created.AnalysisId;
                                }

                            }
                        }
                    }
                }
            }

            AS_I($"Upload complete with {errors} errors of {memories?.Count()} memory slots");
            // Only empty samples count as errors. Skipped id mismatches do not affect the success
            // flag.
            return new(errors == 0, toPrintSampleId, toPrintCustomerId);
        }

        public override Task<bool> UpdateAlarms(byte[] rawAlarmsKx) => throw new NotImplementedException();
        /// <summary>
        /// Headers are read from the configuration already held, so there is nothing to request and
        /// the call reports success.
        /// </summary>
        public override Task<bool> AnaScontrinoHeadersGet(CancellationToken cancelToken) => Task.FromResult(true);
        /// <summary>
        /// The header is written into the loaded printer configuration and the whole configuration
        /// is sent. Both the configuration and PrinterConfig must already exist.
        /// </summary>
        public override Task<bool> AnaScontrinoHeadersSet(Headers headers, CancellationToken cancelToken)
        {
            _configExt!.PrinterConfig!.Header = headers.FullHeader;
            return AnaConfigSet(cancelToken);
        }

        /// <summary>
        /// Fetches only the light customer list. Each customer becomes a J1Record with no samples
        /// in _memorySlots, and the session is told the download succeeded.
        /// </summary>
        public override async Task<bool> AnalysisDownloadAll(bool registryOnly, CancellationToken cancelToken, bool printAvg)
        {
            _DownloadTotalFrames = null;
            Messenger.Send((MessageProgressMemory)new(this, e_ProgressType.list, 1, LanguageManager.Instance[(int)EllaLio.Core.J1.V10.e_TraductionIdentificator.MSG_reading_wait], nameof(AnalysisDownloadAll)), 0);

            // Clearing first makes each call replace the slots instead of appending to them.
            _memorySlots.Clear();

            Clienti clients = await AnaJ1DownloadClientiLight(cancelToken);

            AS_I($"Grpc downloaded {clients.Clienti_.Count} customers", nameof(AnalysisDownloadAll));

            foreach (var clientLight in clients.Clienti_)
            {
                AS_D($"Creating light record from cliente. cliente.Id={clientLight.ClienteId}, nome={clientLight.Ragionesociale}", nameof(AnalysisDownloadAll));

                var j1rec = new J1Record(VERSION_ANALYSIS_STRCT, 1, DateTime.Now, FuelsValid, AltitudeMU);
                j1rec.Customer = clientLight;
                _memorySlots.Add(j1rec);
            }

            SessionSrv.AnalysisMemoriesAllResponse(e_ExitCodes.Success, null, registryOnly);

            return true;
        }

        /// <summary>
        /// Fills StillExists for a customer, its sites and its interventi so MemoriesUpload can
        /// choose update or create. Only customers last uploaded to the currently paired serial and
        /// with a positive analyzer id are checked. Other customers keep their current links, and
        /// the method always returns true.
        /// </summary>
        public override async Task<bool> AnaJ1MemoriesExists(TabCustomer customerToUpload, CancellationToken cancelToken)
        {
            // exclude customers that have never been uploaded to analyzer
            if (customerToUpload.AnalyserSN == SessionSrv.PairedDevice.Serial.ToString() && customerToUpload.J1IdCliente > 0)
            {
                Cliente? client = null;

                try
                {
                    AS_D($"Checking existing client {customerToUpload.J1IdCliente}: '{customerToUpload.Name}'", nameof(AnaJ1MemoriesExists));
                    client = await AnaJ1ClienteGet(customerToUpload.J1IdCliente, cancelToken);
                    AS_I($"Downloaded existing client {client?.ClienteId}: '{client?.Ragionesociale}'", nameof(AnaJ1MemoriesExists));
                }
                catch (Grpc.Core.RpcException ex)
                {
                    AS_W($"Existing not found cliente.Id:{customerToUpload.J1IdCliente}. Error:{ex.StatusCode}. Ex:{ex.Message}", nameof(AnaJ1MemoriesExists));
                }

                customerToUpload.StillExists = client;

                // Sites and interventi without an analyzer id are not checked and keep whatever
                // StillExists they already had.
                foreach (var sito in customerToUpload.Sites)
                    if (sito.J1IdSito > 0)
                    {
                        Sito? site = null;
                        try
                        {
                            AS_D($"Checking existing site {sito.J1IdSito} for client id {customerToUpload.J1IdCliente}", nameof(AnaJ1MemoriesExists));
                            site = await AnaJ1SitoGet(sito.J1IdSito, cancelToken);
                            AS_I($"Downloaded exisiting site {site?.SitoId} for client id {customerToUpload.J1IdCliente}", nameof(AnaJ1MemoriesExists));
                        }
                        catch (Grpc.Core.RpcException ex)
                        {
                            AS_E($"Existing not found site.Id:{sito.J1IdSito}. Error:{ex.StatusCode}. Ex:{ex.Message}");
                        }

                        sito.StillExists = site;

                        foreach (var intervento in sito.Interventi)
                            if (intervento.J1IdIntervento > 0)
                            {
                                Intervento? inter = null;
                                try
                                {
                                    AS_D($"Checking existing inter {intervento.J1IdIntervento} for client id {customerToUpload.J1IdCliente}", nameof(AnaJ1MemoriesExists));
                                    inter = await AnaJ1InterventoGet(intervento.J1IdIntervento, cancelToken);
                                    AS_I($"Existing downloaded intervento {inter?.InterventoId} for client id {customerToUpload.J1IdCliente}, fuel {inter?.CombustibileId}", caller: nameof(AnaJ1MemoriesExists));
                                }
                                catch (Grpc.Core.RpcException ex)
                                {
                                    AS_E($"Grpc not found intervento.Id:{intervento?.J1IdIntervento}. Error:{ex.StatusCode}. Ex:{ex.Message}");
                                }

                                intervento.StillExists = inter;
                            }
                    }
            }
            return true;
        }

        /// <summary>
        /// For each light customer, downloads the sites, then each site's interventi, then each
        /// intervento's analyses, and builds the matching local tree. Progress splits each customer
        /// into three phases: sites, interventi and analyses.
        /// </summary>
        public override async Task<List<TabCustomer>> AnaJ1DownloadClientiFull(List<Cliente> clientiLight, CancellationToken cancelToken)
        {
            List<TabCustomer> customers = [];

            // Starts at the current time and only moves forward. It is not reset per customer, so
            // a later customer receives at least the latest date seen for earlier customers.
            DateTime lastDateOfMemories = DateTime.Now;
            Intervento? firstIntervento = null;

            int step0based = -1;
            // Maps a phase step and its progress to an overall percentage, clamped to 0..100. With
            // 2 customers (total 6), step 4 gives 100*4/6 = 66. A progress of 50 adds 50/6 = 8,
            // giving 74. Any progress below the total adds 1.
            void progressDelegate(int prog, int step0based, int total, string? desc)
            {
                if (total > 0)
                {
                    int wholeParts = 100 * step0based / total;
                    int subPars = prog / total;
                    if (subPars == 0)
                        subPars = 1;
                    int val = wholeParts + subPars;
                    if (val <= 0)
                        val = 0;
                    if (val > 100)
                        val = 100;
                    Messenger.Send((MessageProgressMemory)new(this, e_ProgressType.load, val, desc, desc), 0);
                }
            }

            foreach (var clienteLight in clientiLight)
            {
                // The lambdas capture this variable, so they read the current customer index when
                // they are called.
                step0based++;

                // download client
                var siti = await AnaJ1DownloadSiti(clienteLight.ClienteId, (prog) => progressDelegate(prog, step0based * 3, clientiLight.Count * 3, Functions.Extension.JStringGet(clienteLight?.Ragionesociale)), cancelToken);
                AS_I($"Grpc downloaded {siti.Siti_.Count} siti for client[{clienteLight.ClienteId}]:'{clienteLight.Ragionesociale}'", nameof(AnaJ1DownloadClientiFull));

                List<TabSito> tabSiti = [];

                foreach (var sito in siti.Siti_)
                {
                    var interventi = await AnaJ1DownloadInterventi(sito.SitoId, (prog) => progressDelegate(prog, step0based * 3 + 1, clientiLight.Count * 3, Functions.Extension.JStringGet(clienteLight?.Ragionesociale)), cancelToken);
                    AS_I($"Grpc downloaded {interventi.Interventi_.Count} interventi for site {sito.ClienteId} of client[{clienteLight.ClienteId}]:'{clienteLight.Ragionesociale}'", nameof(AnaJ1DownloadClientiFull));

                    var tabSito = sito.ToTabSito();
                    tabSiti.Add(tabSito);

                    foreach (var intervento in interventi.Interventi_)
                    {
                        firstIntervento ??= intervento;

                        var tabIntervento = intervento.ToTabIntervento(AltitudeMU);
                        tabSito.Interventi.Add(tabIntervento);
                        AS_I($"Grpc downloading full intervento id:{intervento.InterventoId} over {interventi.Interventi_.Count} Id:{intervento.InterventoId} Mode:{intervento.Modalita} Operator:{intervento.Nomeoperatore}...", nameof(AnaJ1DownloadClientiFull));

                        var analysis = await AnaJ1DownloadAnalisi(intervento.InterventoId, (prog) => progressDelegate(prog, step0based * 3 + 2, clientiLight.Count * 3, Functions.Extension.JStringGet(clienteLight?.Ragionesociale)), cancelToken);

                        AS_I($"Grpc downloaded {analysis.Analyses_.Count} analyses for intervento {intervento.InterventoId} of site {sito.SitoId} of client[{clienteLight.ClienteId}]:'{clienteLight.Ragionesociale}'", nameof(AnaJ1DownloadClientiFull));

                        foreach (var ana in analysis.Analyses_)
                        {
                            var tabAnalysis = ana.ToTabSample();
                            tabIntervento.Samples.Add(tabAnalysis);
                            // Tracks the newest analysis date, which is passed to ToTabCustomer
                            // below.
                            if (ana.Dataora.DateTimeFromJ1() > lastDateOfMemories)
                                lastDateOfMemories = ana.Dataora.DateTimeFromJ1();
                        }
                    }
                }

                // The customer is built after its sites so it receives the final newest date. The
                // sites are attached afterwards.
                var tabCustomer = clienteLight.ToTabCustomer(lastDateOfMemories,
                        SessionSrv.PairedDevice?.Model,
                        SessionSrv.PairedDevice?.Serial.ToString(),
                        Sensors, FuelsAll, AltitudeMU,
                        PrefProvider.Instance.ReportSettings(DependencyService.Get<IUtilInfo>()).UsePrintMeasureList ? this.J1ReportsListSelected : this.J1MeasuresListSelected);

                foreach (var tSi in tabSiti)
                    tabCustomer.Sites.Add(tSi);

                customers.Add(tabCustomer);
            }

            return customers;
        }

        /// <summary>
        /// Downloads the analyses of intervento 0 and wraps them in a new local intervento that
        /// uses the current operator, fuel, mode, altitude and humidity. It is attached to the
        /// given customer and site, or to a new pair named after the analyzer. Everything is saved
        /// locally, and (null, null) is returned when the download gives nothing.
        /// </summary>
        public override async Task<(TabCustomer?, TabIntervento?)> AnalysisDownloadSingleRecord(ushort bogus, Dictionary<uint, string>? sampleNotes1Based, TabCustomer? j1CustomerToAttach, TabSito? j1SiteToAttach, CancellationToken cancelToken, bool includeAvg)
        {
            AS_I("Start download InterventoId#0 ", nameof(AnalysisDownloadSingleRecord));

            var analyses = await AnaJ1DownloadAnalisi(0, null, cancelToken: cancelToken);

            AS_I($"Received InterventoId#0 with {analyses?.Analyses_?.Count} analyses", nameof(AnalysisDownloadSingleRecord));

            if (analyses is null)
            {
                AS_E($"Error InterventoId#0", null, nameof(AnalysisDownloadSingleRecord));
                return (null, null);
            }

            // Holds the AnalysisId of the first analysis, not an intervento id. With no analyses
            // it is null, and the generated names end in "#".
            uint? existingInterventoId = analyses?.Analyses_?.FirstOrDefault()?.AnalysisId;

            Intervento fakeInter = new()
            {
                InterventoId = 0,
                SitoId = 0,
                Dataora = DateTime.Now.DateTimeToJ1(),
                Nomeoperatore = ByteString.CopyFrom(System.Text.Encoding.UTF8.GetBytes(OperatorCurrentName)),
                CombustibileId = FuelCurrent.Number,
                CombustibileStruct = ByteString.CopyFrom(FuelCurrent.ToRawByte()),
                Modalita = (int)JDataLoggerMode,
                Altitude = Altitude,
                Rhair = (int)RhAir
            };

            var tabInter = fakeInter.ToTabIntervento(AltitudeMU);

            TabCustomer tabCustomer;
            TabSito tabSito;

            // A new customer and site are created unless both targets are given. Passing only one
            // of them still creates a new pair.
            if (j1CustomerToAttach is null || j1SiteToAttach is null)
            {
                var clienteLight = new Cliente();
                clienteLight.Ragionesociale = ByteString.CopyFrom(System.Text.Encoding.UTF8.GetBytes(LanguageManager.Instance[(int)EllaLio.Core.J1.V10.e_TraductionIdentificator.PAGE_analyser] + " #" + existingInterventoId));

                tabCustomer = clienteLight.ToTabCustomer(DateTime.Now, SessionSrv.PairedDevice?.Model, SessionSrv.PairedDevice?.Serial.ToString(), Sensors, FuelsAll, AltitudeMU,
                                    PrefProvider.Instance.ReportSettings(DependencyService.Get<IUtilInfo>()).UsePrintMeasureList ? this.J1ReportsListSelected : this.J1MeasuresListSelected);

                var sito = new Sito();
                sito.Nomegeneratore = ByteString.CopyFrom(System.Text.Encoding.UTF8.GetBytes(LanguageManager.Instance[(int)EllaLio.Core.J1.V10.e_TraductionIdentificator.MSG_managment_single_analysis] + " #" + existingInterventoId));

                tabSito = sito.ToTabSito();
                tabSito.Interventi.Add(tabInter);
                tabCustomer.Sites.Add(tabSito);
            }
            else
            {
                tabCustomer = j1CustomerToAttach;

                tabCustomer.ToJ1Populate(SessionSrv.PairedDevice?.Model, SessionSrv.PairedDevice?.Serial.ToString(), Sensors, FuelsAll, AltitudeMU, PrefProvider.Instance.ReportSettings(DependencyService.Get<IUtilInfo>()).UsePrintMeasureList ? this.J1ReportsListSelected : this.J1MeasuresListSelected);
                tabSito = j1SiteToAttach;
                tabSito.Interventi.Add(tabInter);
            }

            // The save order matters. Each child is linked to its parent's Id, which is only set
            // once the parent has been saved.
            await MemoriesService.SaveCustomer(tabCustomer);

            {
                tabSito.Customer = tabCustomer.Id!.Value;
                await MemoriesService.SaveSito(tabSito);

                tabInter.Site = tabSito.Id!.Value;
                await MemoriesService.SaveIntervento(tabInter);
            }

            foreach (var ana in analyses?.Analyses_!)
            {
                var tabAnalysis = ana.ToTabSample();

                // The sample belongs to the newly saved intervento and to no memory slot.
                tabAnalysis.MemoryId = null;
                tabAnalysis.InterventoId = tabInter.Id;

                string? notes = null;
                // Notes are looked up by the sample's 1-based Number. Samples with no entry keep
                // the notes from ToTabSample.
                if (sampleNotes1Based?.TryGetValue(tabAnalysis.Number, out notes) == true)
                    tabAnalysis.Notes = notes!;

                tabInter.Samples.Add(tabAnalysis);

                await MemoriesService.SaveSample(tabAnalysis);
            }

            return (tabCustomer, tabInter);
        }

        /// <summary>
        /// An empty name with pattern 255 deletes the fuel, a positive Number updates it, and
        /// anything else creates it. A FuelLib that is not a J1Fuel leaves fuel null, the next line
        /// throws, and the catch returns null.
        /// </summary>
        public override async Task<FuelLib?> FuelSet(FuelLib editOrNewOrDelFuel, CancellationToken cancelToken)
        {
            try
            {
                J1Fuel? fuel = editOrNewOrDelFuel as J1Fuel;

                Fuel? response;
                if (fuel.Name == "" && fuel.Pattern == 255)
                    response = await AnaJ1FuelDelete(fuel.GrpcFuel.FuelId, cancelToken);
                else if (fuel.Number > 0)
                    response = await AnaJ1FuelUpdate(fuel.GrpcFuel, cancelToken);
                else
                    response = await AnaJ1FuelCreate(fuel.GrpcFuel, cancelToken);

                AS_I("fuelset: " + response, nameof(FuelSet));
                return new J1Fuel(response);
            }
            catch (Exception ex) { AS_E("AnaFuelSet.Generic", ex, nameof(FuelSet)); }
            return null;
        }

        /// <summary>
        /// Data statistics are not produced for J1. The call always completes with false and no
        /// text.
        /// </summary>
        public override Task<(bool, string?)> AnaDataStats(string crcAddon, CancellationToken cancelToken)
        {
            return Task.FromResult<(bool, string?)>((false, null));
        }

#pragma warning restore CS8509

        /// <summary>
        /// Charging gives "batt_charging". Otherwise the percentage picks one of six levels with
        /// 6*p/101: 100 gives 5, 50 gives 2, 16 gives 0 and 17 gives 1. Values above 100 give
        /// "batt0".
        /// </summary>
        protected string BatteryIconGet(uint battPercentage, bool charging)
        {
            string iconBase = "batt";

            if (charging)
                iconBase += "_charging";
            else
            if (battPercentage >= 0 && battPercentage <= 100)
                iconBase += ((int)((6 * battPercentage) / 101)).ToString();
            else
            {
                AS_E($"Battery percentage not valid: {battPercentage}%", null, nameof(BatteryIconGet));
                iconBase += "0";
            }
            return iconBase;
        }

        /// <summary>
        /// Converts the operator message into J1Operators and marks the selected one. If several
        /// are flagged as selected, the last one wins. A null message or null list clears both
        /// stored copies and the index, and returns false.
        /// </summary>
        protected bool AnaOperatorsGet(Operatori operators)
        {
            if (operators is not null && operators.Operatori_?.Count >= 0)
            {
                var j1Ops = new J1Operators();
                _operatorCurrentIndex = null;
                for (int i = 0; i < operators.Operatori_.Count; i++)
                {
                    var op = operators.Operatori_[i];
                    j1Ops.Add(op.OperatoreId, System.Text.Encoding.UTF8.GetString(op.Nome.ToByteArray()), System.Text.Encoding.UTF8.GetString(op.Avatar.ToByteArray()), op.Ordine);
                    // The position is cast to byte, so it only identifies the operator for lists
                    // of up to 256 entries.
                    if (op.Selezionato)
                        _operatorCurrentIndex = (byte)i;
                }
                _operators = j1Ops;
                _originalOperators = operators;
                return true;
            }
            else
                AS_W("Operators empty list", nameof(AnaOperatorsGet));

            _operatorCurrentIndex = null;

            _operators?.List?.Clear();
            _originalOperators = null;
            return false;
        }

        /// <summary>
        /// Builds SdkSysInfo from typed key/value details. Numeric fields are set only when their
        /// text parses as uint. Unknown types are ignored, and a repeated type overwrites the
        /// earlier value.
        /// </summary>
        protected SdkSysInfo SkdInfoVersionGet(ModelDetails details)
        {
            SdkSysInfo info = new();

            foreach (var detail in details.List)
            {
                switch ((TipoSystemInfo)detail.TipoSystemInfo)
                {
                    case TipoSystemInfo.Model:
                        info.Model = detail.Value ?? ""; AS_I("SdkInfo Model=" + info.Model, nameof(SkdInfoVersionGet));
                        break;
                    case TipoSystemInfo.Seriale:
                        info.SerialNumber = detail.Value ?? ""; AS_I("SdkInfo S/N=" + info.SerialNumber, nameof(SkdInfoVersionGet));
                        break;
                    case TipoSystemInfo.FwVersion:
                        // Strips leading 'v' and turns "rc" into a dot so Version can parse it.
                        // For example, "v2.1rc4" becomes "2.1.4".
                        info.VersionFw = detail.Value?.TrimStart('v').Replace("rc", ".") ?? ""; AS_I("SdkInfo FW=" + info.VersionFw, nameof(SkdInfoVersionGet));
                        break;
                    case TipoSystemInfo.DbVersion:
                        if (uint.TryParse(detail.Value ?? "", out var db))
                        {
                            info.VersionDb = db;
                            AS_I($"SdkInfo version db={info.VersionDb}", nameof(SkdInfoVersionGet));
                        }
                        break;
                    case TipoSystemInfo.HwRevLcd:
                        if (uint.TryParse(detail.Value ?? "", out var lcd))
                        {
                            info.HwRevisionLcd = lcd;
                            AS_I($"SdkInfo version LCD={info.HwRevisionLcd}", nameof(SkdInfoVersionGet));
                        }
                        break;
                    case TipoSystemInfo.HwRevBatt:
                        if (uint.TryParse(detail.Value ?? "", out var batt))
                        {
                            info.HwRevisionBattery = batt;
                            AS_I($"SdkInfo version batt={info.HwRevisionBattery}", nameof(SkdInfoVersionGet));
                        }
                        break;
                    case TipoSystemInfo.InternalCfgVersion:
                        if (uint.TryParse(detail.Value ?? "", out var intCfg))
                        {
                            info.VersionInternalCfg = intCfg;
                            AS_I($"SdkInfo version intCfg={info.VersionInternalCfg}", nameof(SkdInfoVersionGet));
                        }
                        break;
                    case TipoSystemInfo.CountryCfgVersion:
                        if (uint.TryParse(detail.Value ?? "", out var coun))
                        {
                            info.VersionCountry = coun;
                            AS_I($"SdkInfo version country={info.VersionCountry}", nameof(SkdInfoVersionGet));
                        }
                        break;
                    case TipoSystemInfo.ExternalCfgVersion:
                        if (uint.TryParse(detail.Value ?? "", out var extCfg))
                        {
                            info.VersionExternalCfg = extCfg;
                            AS_I($"SdkInfo version extCfg={info.VersionExternalCfg}", nameof(SkdInfoVersionGet));
                        }
                        break;
                    case TipoSystemInfo.SdkVersion:
                        if (uint.TryParse(detail.Value ?? "", out var sdk))
                        {
                            info.VersionSdk = sdk;
                            AS_I($"SdkInfo version sdk={info.VersionSdk}", nameof(SkdInfoVersionGet));
                        }
                        break;
                    default:
                        break;
                }
            }

            return info;
        }


        /// <summary>
        /// Wraps a copy of the snap's measure list in sample number 1 of type Auto, dated now.
        /// </summary>
        protected J1Sample SampleGetFromSnap(AnalysisDataElements analysis)
        {
            return new J1Sample(VERSION_ANALYSIS_STRCT, 0, DateTime.Now, 1, AnalysisType.Auto, [.. analysis.List]);
        }

        /// <summary>
        /// Lines up to and including the first empty or "\r\n" line are skipped. The next six
        /// become Row0 to Row5, and any further lines are ignored. For example, "X", "", "a", "b"
        /// gives Row0 = "a" and Row1 = "b". Without a separator, every row stays unset.
        /// </summary>
        protected void InfoserviceGet(AddressDetails infos)
        {
            _infoService = new InfoService();
            int curIndex = 0;
            bool service_type_test = true;

            foreach (var info in infos.List)
            {
                if (service_type_test)
                {
                    if (string.IsNullOrEmpty(info.Line) || info.Line == "\r\n") // '\r\n' append for old calculators
                        service_type_test = false;
                    continue;
                }

                switch (curIndex++)
                {
                    case 0:
                        _infoService.Row0 = info.Line;
                        break;
                    case 1:
                        _infoService.Row1 = info.Line;
                        break;
                    case 2:
                        _infoService.Row2 = info.Line;
                        break;
                    case 3:
                        _infoService.Row3 = info.Line;
                        break;
                    case 4:
                        _infoService.Row4 = info.Line;
                        break;
                    case 5:
                        _infoService.Row5 = info.Line;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// An unknown fuel number is added, even when its pattern is 255. A known number with
        /// pattern 255 is removed, and any other known number is replaced at the same position. It
        /// always reports success.
        /// </summary>
        public override Task<bool> FuelUpdateUser(EllaLio.Core.Data.Analyzer.FuelLib userFuel)
        {
            var fuel = FuelsValid.Where(f => f.Number == userFuel.Number).FirstOrDefault();
            if (fuel is null)
            {
                AS_I($"adding new fuel {userFuel.Number}", nameof(FuelUpdateUser));
                FuelsValid.Add(userFuel);
            }
            else if (userFuel.Pattern == 255)
            {
                AS_I($"removing fuel {fuel.Number}", nameof(FuelUpdateUser));
                FuelsValid.Remove(fuel);
            }
            else
            {
                AS_I($"replacing fuel {fuel.Number}", nameof(FuelUpdateUser));
                FuelsValid[FuelsValid.IndexOf(fuel)] = userFuel;
            }

            return Task.FromResult(true);
        }

        //Memory download
        protected void progressDownloadAll(byte[] rawData, EllaLio.Core.Communication.Request? callerRequest)
        {
            // The first frame fixes the total as remaining + 1, until AnalysisDownloadAll resets
            // it. If the first frame reports 9 remaining, the total is 10: that frame shows 10%
            // and the one with 0 remaining shows 100%. Any exception is swallowed.
            try
            {
                if (rawData != null && rawData.Length != 0)
                {
                    int remaining = rawData.GetRemainingFrames(EllaLio.Core.Communication.CommunicationEnums.e_DeviceFamily.J1, this.LibComm!.Layer);
                    int totalfromlib = _DownloadTotalFrames ??= remaining + 1;
                    int percentage = -1;
                    if (totalfromlib > 0)
                        percentage = 100 * (totalfromlib - remaining) / totalfromlib;

                    AS_D($"Prog[{remaining}/{totalfromlib}] {percentage}%", nameof(progressDownloadAll));
                    if (percentage >= 0)
                        Messenger.Send((MessageProgressMemory)new(this, e_ProgressType.list, percentage), 0);
                }
            }
            catch { }
        }

        protected void progressUpload(byte[] rawData, Request? request)
        {
            // Item progress uses the same first-frame latch, with _UploadTotalFrames reset by
            // MemoriesUpload before each element. The message sent carries the overall element
            // percentage, and nothing is sent while the element total is 0. Exceptions are
            // swallowed.
            try
            {
                if (rawData != null && rawData.Length != 0)
                {
                    int remaining = rawData.GetRemainingFrames(EllaLio.Core.Communication.CommunicationEnums.e_DeviceFamily.J1, this.LibComm!.Layer);
                    int totalfromlib = _UploadTotalFrames ??= remaining + 1;
                    int itemPercentage = -1;
                    if (totalfromlib > 0)
                        itemPercentage = 100 * (totalfromlib - remaining) / totalfromlib;

                    if (_UploadElementsTotal > 0)
                    {
                        int totalPercentage = 100 * _UploadElementCurrent / _UploadElementsTotal;
                        AS_E($"Progress [{remaining}/{totalfromlib}] {itemPercentage}%. Total={totalPercentage}%");

                        if (totalPercentage >= 0)
                            Messenger.Send((MessageProgressMemory)new(this, e_ProgressType.upload, totalPercentage), 0);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Reports the bootstrap result to the UI and the session. It can run from the timeout
        /// callback as well as from the finally block of Bootstrap. Its own exceptions are caught
        /// and passed to AS_E.
        /// </summary>
        private void BootstrapFinished(MessageErrors? error, string? caller, bool pairModeFast, bool successfull)
        {
            try
            {
                AS_I($"{caller}");

                if (!successfull)
                {
                    Messenger.Send((MessageProgress)new(this, e_ProgressType.bootstrap, 0, "", "JBootstrap failed"), 0);

                    // Failures in the Print stage only reset the progress bar. Outside it, the
                    // service is stopped and an error is sent.
                    if (SessionSrv.Stage != e_SessionStage.Print)
                    {
                        Stop("BootstrapSerialNumberFailed");

                        // A closed link is treated as the analyzer being off. This replaces any
                        // error passed in and moves the session to PowerOff. When the link is open
                        // and an error was given, the stage is left unchanged.
                        if (LibComm.Status == e_VComStatus.Closed)
                        {
                            SessionSrv.Stage = e_SessionStage.PowerOff;
                            error = new(this, MessageErrors.e_ErrorStage.BootstrapFailed, MessageErrors.e_ErrorLevel.Error, (int)e_MessageBoxLabel.AnalyzerTurnedOff, null);
                        }
                        else if (error is null)
                        {
                            SessionSrv.Stage = e_SessionStage.Idle;
                            error = new(this, MessageErrors.e_ErrorStage.BootstrapFailed, MessageErrors.e_ErrorLevel.Error, (int)e_TraductionIdentificator.MSG_BT_PAIR_notreceivedparisresp, null);
                        }

                        Messenger.Send(error, 0);
                    }
                }
                else
                {
                    Messenger.Send((MessageProgress)new(this, e_ProgressType.bootstrap, 100, "", "JBootstrap"), 0);

                    // Fast pairing goes straight to Idle. A normal bootstrap loads fuels on
                    // Windows with 4 retries; other platforms start pinging instead and announce
                    // saved preferences.
                    if (pairModeFast)
                        SessionSrv.Stage = e_SessionStage.Idle;
                    else
                    {
                        if (RuntimePlatform == e_RuntimePlatform.Windows) // no ping rush for windows
                        {
                            AS_I("Windows: loading fuel");
                            SessionSrv.DownloadAllFuels(retries: 4);
                        }
                        else
                        {
                            SessionSrv.PingStart("bootstrap");
                            Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "SS.Bootstrap"), 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AS_E($"Bootstrap genric failure, caller={caller}, pairModeFast={pairModeFast}, successfull={successfull}", ex, nameof(BootstrapFinished));
            }
        }


    }
}
