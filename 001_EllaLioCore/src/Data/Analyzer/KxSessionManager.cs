/*
 * Runs command sessions with an analyzer device through a communication manager. Each public Start
 * method resets Status and stores a callback, then queues a Request whose Action and ActionFail
 * delegates continue the work, so a session is a chain of response handlers that each queue the
 * next request. Every chain ends in StatusChanged or protocolActionFailed, which store Status and
 * notify the callback chosen by the session path; the bootstrap paths instead release a semaphore
 * that StartBootstrap awaits. Scratch buffers, fuel reassembly counters, the record position and
 * the callbacks are per-instance fields, so starting a new session replaces those of one still
 * running. Derived classes supply the version, configuration, serial number, snap, record download
 * and a further extension step.
 */
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Models;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.Report;
using EllaLio.Core.Utils;
using EllaLio.Extensions;
using CsvHelper;
using CsvHelper.Configuration;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using static EllaLio.Core.Communication.CommunicationEnums;
using static EllaLio.Core.LibSessionManager;


namespace EllaLio.Core.Data.Analyzer
{
    /// <summary>
    /// Analyzer session executor for Fast and Slow session 
    /// </summary>
    public abstract class KxSessionManager
    {
        #region VIRTUAL METHODS

        /// <summary>
        /// Abstract first step of the XML, bootstrap and pair-fast sessions; StartSessionXML and
        /// StartBootstrap pass it the path that later handlers read back from Request.SessionPath
        /// to pick their next step.
        /// </summary>
        protected abstract void versionRequest(e_AnalyzerSessionPath sessionPath);

        /// <summary>
        /// Abstract snap download; StartSnap calls it on the Snap path, and CurrentFuelResponse
        /// calls it on the Xml path when _Snap is set.
        /// </summary>
        protected abstract void DownloadSnap(e_AnalyzerSessionPath sessionPath);

        /// <summary>
        /// Abstract handler set as the Action of each record-download request built here: single,
        /// all-records, and the Xml or Fast download from downloadRecordsRequestSDK.
        /// _DownloadRecordsFramesTotal and tmpNode are reset before each of those requests.
        /// </summary>
        protected abstract void downloadRecordsResponse(byte[] rawData, Request callerRequest);

        /// <summary>
        /// Abstract configuration read, queued by PumpOnOffResponse after a pump command is
        /// acknowledged.
        /// </summary>
        protected abstract void configurationRequest(e_AnalyzerSessionPath sessionPath);

        /// <summary>
        /// Abstract handler for the reply to the CONFIG_PAGE_2_REQ command sent by
        /// serialNumberRequest.
        /// </summary>
        protected abstract void serialNumberResponse(byte[] rawData, Request callerRequest);

        /// <summary>
        /// Abstract step queued by operatorsResponse, the last bootstrap step in this class, so it
        /// decides how the Bootstrap path finishes.
        /// </summary>
        protected abstract void PlowExtRequest(e_AnalyzerSessionPath sessionPath);

        #endregion

        #region PROPERTIES
        /// <summary>
        /// Byte total that the SSM helpers add to from their raw arguments; AddRequest sets it back
        /// to zero when it replaces _Bps.
        /// </summary>
        private int _BpsBytesCount;
        /// <summary>
        /// Return bytes per second measured by _Bps
        /// </summary>
        protected string Bps => _Bps?.ElapsedMilliseconds / 1000.0 is double timeInSec && timeInSec > 0 ? $"<{(_BpsBytesCount / timeInSec):F0}" + "bps>" : "";
        /// <summary>
        /// Each Start method sets it to Undefined and StatusChanged sets the final code.
        /// StartBootstrap reads it after the semaphore is released to decide its return value.
        /// </summary>
        public ExitCode Status { get; protected set; }

        /// <summary>
        /// Queue that carries every Request; its Family and Layer are also used to parse frame
        /// headers and to set privileges on info-service uploads.
        /// </summary>
        protected LibCommunicationManager _Comm;
        protected ReportManager _ReportManager;
        /// <summary>
        /// AddRequest replaces it with a new running stopwatch for each queued request, so the rate
        /// in Bps covers only the time since the latest request.
        /// </summary>
        protected Stopwatch _Bps;
        /// <summary>
        /// One-shot callback for the Xml path: StatusChanged invokes it and then sets it to null,
        /// so a later status for the same XML session is not delivered.
        /// </summary>
        protected Action<ExitCode> _StatusChangedXML;

        /// <summary>
        /// Created with count 0 and maximum 1 by StartBootstrap. StatusChanged releases it on the
        /// SerialNumber or Bootstrap path and then nulls it, so later statuses have nothing to
        /// release.
        /// </summary>
        private SemaphoreSlim _SemaphoreBootstrap;
        /// <summary>
        /// Checked at the start of many request and response steps. A default token is not
        /// cancelled, so other sessions run normally until a bootstrap timeout stores an
        /// already-cancelled token; every checking step then returns early until
        /// RefreshCancelTokenBootstrap supplies a new one.
        /// </summary>
        protected CancellationToken _CancelTokenBootstrap;

        /// <summary>
        /// Target path for checkFile; null or whitespace makes the saver run with a null path
        /// instead of writing a named file.
        /// </summary>
        protected string _XmlFilename;
        protected Action<string> _XmlChanged;
        /// <summary>
        /// When true, an Xml session downloads a snap after reading the current fuel, instead of
        /// requesting records.
        /// </summary>
        protected bool _Snap;
        /// <summary>
        /// Record position for the XML session. StartSessionXML rejects values above
        /// MaxRecordNumber, and downloadRecordsRequestSDK fills a null from
        /// AnalyzerData.MemoryPosition or else 0.
        /// </summary>
        protected ushort? _MemoryPosition;
        /// <summary>
        /// Set to null before each record download starts; only the downloadRecordsResponse
        /// implementations work with it.
        /// </summary>
        protected byte[] tmpNode = null;
        /// <summary>
        /// Zeroed before each record-download request; downloadRecordsResponse implementations
        /// maintain it.
        /// </summary>
        protected int _DownloadRecordsFramesTotal;
        /// <summary>
        /// StatusChanged passes it to the all-records callback and resets it to false right after,
        /// so it applies to one download only.
        /// </summary>
        private bool _RegistryOnly;
        /// <summary>
        /// Number of bytes of an unfinished 256-byte fuel block already held in buffer from earlier
        /// frames. Zero means the next block starts in a fresh buffer. Each fuel request resets it.
        /// </summary>
        protected int lastCopiedBytes;


        /// <summary>
        /// Scratch array shared by all response handlers in this class. Sensor, alarms, operators
        /// and info-service replies replace it, while the fuel handlers keep an unfinished block in
        /// it between frames as long as lastCopiedBytes is above zero.
        /// </summary>
        protected byte[] buffer;
        /// <summary>
        /// 1-based counter of the next fuel block. The fixed table numbers fuels from 0 with it,
        /// and the user table numbers them from 32 after the counter restarts at 1.
        /// </summary>
        protected int currFuelRequest;
        /// <summary>
        /// Collects fuels from both the fixed and the user table. They are handed to FuelsAdd and
        /// the list is cleared only when the last user-fuel frame arrives.
        /// </summary>
        protected List<FuelLib> _TemporaryFuels;
        /// <summary>
        /// Remaining-frame count seen on the first frame of a fuel table, used as the progress
        /// denominator. Zero means not yet known, so the next frame's count is captured.
        /// </summary>
        private int _FuelRemainingFrames;
        /// <summary>
        /// Sensor index that sensorRequest sends. sensorResponse increments it until it equals
        /// AnalyzerData.SensorsCount. Nothing here gives it a starting value, so callers must set
        /// it before the first sensorRequest.
        /// </summary>
        protected byte _CurrSensorRequest1Based;
        /// <summary>
        /// Set by StartBootstrap, both record downloads and StartDownloadFuels; steps call it
        /// null-conditionally, so a null updater just skips progress.
        /// </summary>
        protected Action<EllaLio.Core.Utils.e_ProgressType, int, string, string> ProgressUpdater { get; private set; }
        /// <summary>
        /// Created or restarted by StartSnap once DownloadSnap has returned.
        /// </summary>
        private Stopwatch _DownloadSnapStarted = null;
        /// <summary>
        /// Milliseconds since the last StartSnap, or 500 when no snap timer exists or it is not
        /// running.
        /// </summary>
        public int DownloadSnapElapsedMs => _DownloadSnapStarted?.IsRunning != true ? 500 : (int)_DownloadSnapStarted.ElapsedMilliseconds;

        #region RESPONSE STATE OF COMMANDS
        /// <summary>
        /// Snap callback; StatusChanged passes null for its stats argument.
        /// </summary>
        private Action<ExitCode, H2PeriodicStats, Request> _SnapResponse;
        protected Action<ExitCode, Request> _DownloadRecordSingleResponse;
        protected Action<ExitCode, Request, bool> _DownloadRecordsAllResponse;
        /// <summary>
        /// Shared by the configuration updates and the info-service update, so starting one
        /// replaces the callback of another still in progress. updateConfigurationResponse and
        /// updatedInfoServiceResponse2 call it directly on success.
        /// </summary>
        protected Action<ExitCode, Request> _ConfigurationUpdatedResponse;
        protected Action<ExitCode, Request> _FuelsDownloadedResponse;
        protected Action<ExitCode, Request> _InfoServiceDownloadedResponse;

        /// <summary>
        /// Notified by StatusChanged for both the H2Periodic and H2PeriodicCleanWaiting paths, with
        /// the h2Stats given to StatusChanged or protocolActionFailed.
        /// </summary>
        protected Action<ExitCode, H2PeriodicStats, Request> _H2PeriodicResponse;
		/// <summary>
		/// StatusChanged reports through it with false and 0 as its first two arguments.
		/// </summary>
		protected Action<bool, ushort, ExitCode, Request> _H2DataloggerPCResponse;
		/// <summary>
		/// StatusChanged calls it without a null check on the H2DataLoggerPCAZWaiting path, so it
		/// must be assigned before that path reports.
		/// </summary>
		protected Action<ushort, Int64, ExitCode, Request> _H2DataloggerPCAZWaitingResponse;
		#endregion
		#endregion

		#region PUBLIC METHODS 
		/// <summary>
		/// Start XML session
		/// </summary>
		public void StartSessionXML(Action<ExitCode> statusChanged, ushort? memoryPosition1based, string filePath, Action<string> xmlChanged, bool snap)
        {
            // Session state is stored before the range check, so even an immediate
            // MemoryOutOfRange status reaches the new callback.
            Status = ExitCode.Undefined;
            _StatusChangedXML = statusChanged;
            _Snap = snap;
            _MemoryPosition = memoryPosition1based;
            _XmlFilename = filePath;
            _XmlChanged = xmlChanged;
            // A null position defers the choice to downloadRecordsRequestSDK. Otherwise the
            // position must not exceed MaxRecordNumber: with a maximum of 100, position 101 ends
            // at once with MemoryOutOfRange, and so does a missing AnalyzerData.
            if (AnalyzerDataProvider.AnalyzerData != null && (_MemoryPosition == null || _MemoryPosition <= AnalyzerDataProvider.AnalyzerData.MaxRecordNumber))
                versionRequest(e_AnalyzerSessionPath.Xml);
            else
                StatusChanged(ExitCode.MemoryOutOfRange, null, e_AnalyzerSessionPath.Xml);
        }


        public async Task<bool> StartBootstrap(int timeoutMs, bool pairFastMode, Action<EllaLio.Core.Utils.e_ProgressType, int, string, string> progressUpdater, CancellationToken cancelToken)
        {
            // pairFastMode selects the SerialNumber path. CurrentFuelResponse ends that path with
            // Success, instead of going on to alarms, operators and PlowExtRequest as the
            // Bootstrap path does.
            e_AnalyzerSessionPath sessionPath = pairFastMode ? e_AnalyzerSessionPath.SerialNumber : e_AnalyzerSessionPath.Bootstrap;
            ProgressUpdater = progressUpdater;
            try
            {
                Status = ExitCode.Undefined;
                _CancelTokenBootstrap = cancelToken;
                // A fresh semaphore per bootstrap. StatusChanged releases it when the chain
                // reports on either bootstrap path.
                _SemaphoreBootstrap = new SemaphoreSlim(0, 1);
                versionRequest(sessionPath);
                // WaitAsync returns false on timeout and throws OperationCanceledException if
                // cancelToken fires, so both cases end in the catch below.
                if (!await _SemaphoreBootstrap.WaitAsync(timeoutMs, cancelToken))
                {
                    // Storing an already-cancelled token makes the still-queued steps return early
                    // instead of continuing after the caller has stopped waiting.
                    _CancelTokenBootstrap = new CancellationToken(true);
                    throw new OperationCanceledException("Timeout expired: " + timeoutMs);
                }
                // Status was set by StatusChanged immediately before it released the semaphore.
                return Status == ExitCode.Success;
            }
            catch (OperationCanceledException)
            {
                // Goes through the bootstrap case of StatusChanged: Status becomes
                // OperationCancelled, and the semaphore is released with no awaiter and then
                // nulled.
                StatusChanged(ExitCode.OperationCancelled, null, sessionPath);
                return false;
            }
        }

        public void RefreshCancelTokenBootstrap(CancellationToken token)
        {
            // Needed after a bootstrap timeout. Otherwise the cancelled token left behind makes
            // DownloadFuels, DownloadInfoService and the other checking steps return without
            // queuing anything.
            _CancelTokenBootstrap = token;
        }

        public void StartDownloadRecordSingle(ushort memoryPosition1based, Action<ExitCode, Request> downloadRecord1Response, Action<EllaLio.Core.Utils.e_ProgressType, int, string, string> progressUpdater, bool includeAvg)
        {
            Status = ExitCode.Undefined;
            ProgressUpdater = progressUpdater;
            _DownloadRecordsFramesTotal = 0;
            tmpNode = null;
            _DownloadRecordSingleResponse = downloadRecord1Response;
            // Builds a DOWNLOAD_RECORDS command for the given position on the DownloadSingleRecord
            // path. downloadRecordsResponse continues it, and StatusChanged routes the outcome to
            // downloadRecord1Response. The timeout is the Request default.
            Request cmd = Request.New(CommandConstants.DOWNLOAD_RECORDS(e_CommandPrivilege.OPERATOR, memoryPosition1based, includeAvg), "", e_AnalyzerSessionPath.DownloadSingleRecord);
            cmd.Action = downloadRecordsResponse;
            cmd.ActionFail = protocolActionFailed;
            AddRequest(cmd);
        }

        public void StartDownloadRecordsAll(bool registryOnly, Action<ExitCode, Request, bool> downloadRecordsAllResponse, Action<EllaLio.Core.Utils.e_ProgressType, int, string, string> progressUpdater, bool includeAvg)
        {
            Status = ExitCode.Undefined;
            ProgressUpdater = progressUpdater;
            _DownloadRecordsFramesTotal = 0;
            // Kept until StatusChanged hands it back to the all-records callback.
            _RegistryOnly = registryOnly;
            tmpNode = null;
            _DownloadRecordsAllResponse = downloadRecordsAllResponse;
            // Position 0 on the DownloadAllRecords path. The 30000 ms timeout is set only on this
            // request.
            Request cmd = Request.New(CommandConstants.DOWNLOAD_RECORDS(e_CommandPrivilege.OPERATOR, 0, includeAvg), "", e_AnalyzerSessionPath.DownloadAllRecords);
            cmd.TimeoutMs = 30000;
            cmd.Action = downloadRecordsResponse;
            cmd.ActionFail = protocolActionFailed;
            AddRequest(cmd);
        }

        public void StartSnap(Action<ExitCode, H2PeriodicStats, Request> snapResponse)
        {
            Status = ExitCode.Undefined;
            _SnapResponse = snapResponse;
            // DownloadSnap runs before the timer starts, so DownloadSnapElapsedMs does not include
            // the time DownloadSnap takes to return.
            DownloadSnap(e_AnalyzerSessionPath.Snap);
			if (_DownloadSnapStarted == null)
                _DownloadSnapStarted = Stopwatch.StartNew();
            else
                _DownloadSnapStarted.Restart();
        }

        public void StartUpdateInfoService(InfoService infoservice, Action<ExitCode, Request> infoserviceUpdatedResponse, string addon)
        {
            Status = ExitCode.Undefined;
            _ConfigurationUpdatedResponse = infoserviceUpdatedResponse;
            // Reports on the UpdateConfig path through the shared configuration callback.
            UpdateInfoService(infoservice, addon);
        }

        public void StartUpdateConfiguration4(AnalyzerConfiguration config, Action<ExitCode, Request> configUpdatedResponse)
        {
            Status = ExitCode.Undefined;
            _ConfigurationUpdatedResponse = configUpdatedResponse;
            // Each overload replaces the shared configuration callback and sends one configuration
            // block, built from a copy of the cached block with the given settings applied.
            UpdateConfiguration4(config);
        }
        public void StartUpdateConfiguration5(AnalyzerConfiguration config, Action<ExitCode, Request> configUpdatedResponse)
        {
            Status = ExitCode.Undefined;
            _ConfigurationUpdatedResponse = configUpdatedResponse;
            UpdateConfiguration5(config);
        }
        public void StartUpdateConfiguration4(AnalyzerConfigurationH2 configH2, Action<ExitCode, Request> configUpdatedResponse)
        {
            Status = ExitCode.Undefined;
            _ConfigurationUpdatedResponse = configUpdatedResponse;
            UpdateConfiguration4(configH2);
        }

        public void StartUpdateConfiguration6(AnalyzerConfiguration config, Action<ExitCode, Request> configUpdatedResponse)
        {
            Status = ExitCode.Undefined;
            _ConfigurationUpdatedResponse = configUpdatedResponse;
            UpdateConfiguration6(config);
        }

        public void StartUpdateConfiguration6(AnalyzerConfigurationH2 configH2, Action<ExitCode, Request> configUpdatedResponse)
        {
            Status = ExitCode.Undefined;
            _ConfigurationUpdatedResponse = configUpdatedResponse;
            UpdateConfiguration6(configH2);
        }

        public void StartDownloadFuels(Action<ExitCode, Request> fuelsDownloadedResponse, Action<EllaLio.Core.Utils.e_ProgressType, int, string, string> progressUpdater)
        {
            Status = ExitCode.Undefined;
            _FuelsDownloadedResponse = fuelsDownloadedResponse;
            ProgressUpdater = progressUpdater;
            // Reads the fixed fuel table first on the Fuels path; userFuelsResponse calls the
            // callback directly once the user table is complete.
            DownloadFuels(e_AnalyzerSessionPath.Fuels);
        }

        public void StartDownloadInfoService(Action<ExitCode, Request> infoServiceDownloadedResponse)
        {
            Status = ExitCode.Undefined;
            _InfoServiceDownloadedResponse = infoServiceDownloadedResponse;
            // The reply is parsed by infoserviceResponse, which reports through StatusChanged on
            // the InfoService path.
            DownloadInfoService();
        }

        protected void sensorRequest(e_AnalyzerSessionPath sessionPath)
        {
            // Each reply queues the next request, so sensors are read one at a time and in index
            // order.
            Request cmd = Request.New(CommandConstants.SENSOR_REQ, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, e_VComLayer.VComDirect);
            cmd.Set(CommandConstants.SENSOR_NUMBER_INDEX, _CurrSensorRequest1Based, e_DeviceFamily.Analyzer);
            cmd.Action = sensorResponse;
            cmd.ActionFail = protocolActionFailed;
            AddRequest(cmd);
        }

        protected void sensorResponse(byte[] rawData, Request callerRequest)
        {
            // If rawData or AnalyzerData is null, the method returns without reporting a status or
            // queuing a request.
            if (rawData != null && AnalyzerDataProvider.AnalyzerData != null)
            {
                // New 204-byte buffer per reply. If the frame is shorter than the header plus 204
                // bytes nothing is copied, and the Sensor is built from the zero-filled array.
                buffer = new byte[204];
                if (rawData.Length >= CommandConstants.HEADER_LENGTH + buffer.Length)
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
                Sensor newSens = new Sensor(buffer);
                SSM($"Adding sensor {newSens.Type} - SNmanuf:{newSens.SerialNumManufact} SNseitr:{newSens.SerialNumGalrelia}{newSens.Gas}");
                AnalyzerDataProvider.AnalyzerData.Sensors.Add(newSens);
                // The last sensor ends the session with Success. With SensorsCount 3, for example,
                // the replies for sensors 1 and 2 queue the next request and the reply for sensor
                // 3 reports Success.
                if (_CurrSensorRequest1Based == AnalyzerDataProvider.AnalyzerData.SensorsCount)
                {
                    StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
                    return;
                }
                _CurrSensorRequest1Based++;
                sensorRequest(callerRequest.SessionPath);
            }
        }

        /// <summary>
        /// Completion helper for downloadRecordsResponse implementations; it reports Success on the
        /// request's own path.
        /// </summary>
        protected void downloadSingleRecordCompleted(Request callerRequest)
        {
            StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
        }

        /// <summary>
        /// Same completion as the single-record helper, reporting Success on the caller's path.
        /// </summary>
        protected void downloadAllRecordsForMobileCompleted(Request callerRequest)
        {
            StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
        }

        protected virtual void serialNumberRequest(e_AnalyzerSessionPath sessionPath)
        {
            // Returns without queuing when the bootstrap token is cancelled. Progress 70 is
            // reported only on the SerialNumber path.
            if (_CancelTokenBootstrap.IsCancellationRequested)
                return;
            if (sessionPath == e_AnalyzerSessionPath.SerialNumber)
                ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 70, LanguageManager.Instance[3115], LanguageManager.Instance[3115]);

            Request cmd = Request.New(CommandConstants.CONFIG_PAGE_2_REQ, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, e_VComLayer.VComDirect);
            cmd.Action = serialNumberResponse;
            cmd.ActionFail = protocolActionFailed;
            AddRequest(cmd);
        }

        protected void downloadRecordsRequestSDK(e_AnalyzerSessionPath sessionPath)
        {
            // Prepares a record download for the Xml and Fast paths. The position comes from the
            // value already in _MemoryPosition, then AnalyzerData.MemoryPosition, then 0.
            // AnalyzerData is dereferenced without a null check; on the Xml path StartSessionXML
            // has already checked it.
            _DownloadRecordsFramesTotal = 0;
            tmpNode = null;
            if (_MemoryPosition == null)
            {
                if (AnalyzerDataProvider.AnalyzerData.MemoryPosition != null)
                {
                    _MemoryPosition = AnalyzerDataProvider.AnalyzerData.MemoryPosition;
                }
            }
            if (_MemoryPosition == null)
            {
                _MemoryPosition = 0;
            }
            Request cmd = Request.New(CommandConstants.DOWNLOAD_RECORDS(e_CommandPrivilege.OPERATOR, _MemoryPosition.Value, false), "", sessionPath);
            cmd.Action = downloadRecordsResponse;
            cmd.ActionFail = protocolActionFailed;
            AddRequest(cmd);
        }

        protected virtual void UpdateInfoService(InfoService infoService, string addon)
        {
            // The info service is written in two 256-byte halves, both at MANUF privilege with the
            // manager's Family and Layer. Bytes 0–255 go here as INFOSERVICE1, and bytes 256–511
            // follow from updatedInfoServiceResponse1. UserState carries the InfoService so the
            // second half can be cut from it.
            Request update1 = Request.New(new UploadOperation(Upload.INFOSERVICE1, CommunicationUtils.SubArray<byte>(infoService.ToRawByte(), 0, 256), CommandConstants.WRITE_CONFIGURATION_FUNCTION, 1, CommandConstants.WRITE_INFOSERVICE_CODE).GetWriteCommand(), addon, e_AnalyzerSessionPath.UpdateConfig).SetPrivilege(e_CommandPrivilege.MANUF, _Comm.Family, _Comm.Layer);
            update1.Action = updatedInfoServiceResponse1;
            update1.ActionFail = protocolActionFailed;
            update1.UserState = infoService;
            AddRequest(update1);
        }

        protected void updatedInfoServiceResponse1(byte[] data, Request request)
        {
            // A reply counts as an acknowledgement only when its second byte equals
            // WRITE_CONFIGURATION_FUNCTION. Anything else, or a UserState that is not an
            // InfoService, fails the UpdateConfig path with "Wrong data".
            if (data != null && data.Length > 1 && data[1] == CommandConstants.WRITE_CONFIGURATION_FUNCTION)
            {
                InfoService infoservice = request.UserState as InfoService;
                if (infoservice != null)
                {
                    // request.CRCAddon carries forward the addon given with the first half.
                    Request update2 = Request.New(new UploadOperation(Upload.INFOSERVICE2, CommunicationUtils.SubArray<byte>(infoservice.ToRawByte(), 256, 256), CommandConstants.WRITE_CONFIGURATION_FUNCTION, 2, CommandConstants.WRITE_INFOSERVICE_CODE).GetWriteCommand(), request.CRCAddon, e_AnalyzerSessionPath.UpdateConfig).SetPrivilege(e_CommandPrivilege.MANUF, _Comm.Family, _Comm.Layer);
                    update2.Action = updatedInfoServiceResponse2;
                    update2.ActionFail = protocolActionFailed;
                    update2.UserState = infoservice;
                    AddRequest(update2);
                    return;
                }
            }
            protocolActionFailed("Wrong data", request);
        }

        protected void updatedInfoServiceResponse2(byte[] data, Request request)
        {
            if (data != null && data.Length > 1 && data[1] == CommandConstants.WRITE_CONFIGURATION_FUNCTION)
            {
                // Success goes straight to the callback rather than through StatusChanged, so
                // Status keeps the Undefined value set by the Start method.
                _ConfigurationUpdatedResponse?.Invoke(ExitCode.Success, request);
            }
            else
            {
                protocolActionFailed("Wrong data", request);
            }
        }

        protected virtual void UpdateConfiguration4(AnalyzerConfiguration config)
        {
            // Works on a copy of the cached Configuration4, so AnalyzerData is not changed here;
            // the modified copy travels in UserState.
            Configuration4 conf4 = AnalyzerDataProvider.AnalyzerData.Configuration4.Copy();
            conf4.Combustible = (byte)config.Fuel.Number;
            // A null operator is written as 0.
            conf4.Operator = config.Operator ?? 0;
            conf4.Record = config.MemorySlotNumber;
            // Errors from converting the data-logger mode are logged through SSM_ERR.
            conf4.SetDataLogger(config.DataLoggerMode.ToChemistDLModeEnum((l) => { SSM_ERR(l);  }), config.DataLoggerUNIInterval, config.DataLoggerTimeUnit, config.DataLoggerSamples);
            // The periodic and schedule fields exist only on K2Configuration4. Any other
            // Configuration4 is sent with only the fields above changed.
            if (conf4 is K2Configuration4 conf4_2)
            {
                conf4_2.DataloggerNumberCycles = config.PeriodicCycleSamples;
                conf4_2.DataloggerPeriodCycles = config.PeriodicCycleInterval;
                conf4_2.DataloggerUnitCycles = config.PeriodicCycleTimeUnit;
                conf4_2.DataloggerNumberRepeat = config.PeriodicRepeats;
                // Minutes become seconds, so 5 becomes 300. Above 1092 minutes the product exceeds
                // 65535, and in the default unchecked context the cast wraps: 1093 becomes 44.
                conf4_2.DataloggerAutozeroTime = (ushort)(config.PeriodicAutoZeroMin * 60);
                conf4_2.DataloggerAutocleanTime = (ushort)(config.PeriodicCleanMin * 60);
                DataStructs.DATE startDate = default;
                // A start date is written only when scheduling is on and the time lies strictly
                // between DateTime.MinValue and MaxValue. Years are stored as offsets from 2000
                // (2031 becomes 31), and seconds are always 0.
                if (config.PeriodicScheduledTime > DateTime.MinValue && config.PeriodicScheduledTime < DateTime.MaxValue && config.PeriodicScheduled)
                {
                    startDate.yer = (byte)(config.PeriodicScheduledTime.Year - 2000);
                    startDate.mth = (byte)config.PeriodicScheduledTime.Month;
                    startDate.day = (byte)config.PeriodicScheduledTime.Day;
                    startDate.hrs = (byte)config.PeriodicScheduledTime.Hour;
                    startDate.min = (byte)config.PeriodicScheduledTime.Minute;
                    startDate.sec = 0;
                }
                else
                {
                    // Without a valid schedule, every date field, seconds included, is set to 255.
                    startDate.yer = 255;
                    startDate.mth = 255;
                    startDate.day = 255;
                    startDate.hrs = 255;
                    startDate.min = 255;
                    startDate.sec = 255;
                }
                conf4_2.DataloggerStart = startDate;
            }

            // Configuration4 is written with 5 as the final argument; Configuration5 uses 6 and
            // Configuration6 uses 7.
            Request update = Request.New(CommandConstants.K026WriteConfiguration(e_CommandPrivilege.OPERATOR, conf4.ToRawByte(), 5), "", e_AnalyzerSessionPath.UpdateConfig);
            update.Action = updateConfigurationResponse;
            update.ActionFail = protocolActionFailed;
            update.UserState = conf4;
            AddRequest(update);
        }
        protected virtual void UpdateConfiguration4(AnalyzerConfigurationH2 configH2)
        {
            // Only K2Configuration4 fields are changed here; any other type is sent back as an
            // unchanged copy of the cached block.
            Configuration4 conf4 = AnalyzerDataProvider.AnalyzerData.Configuration4.Copy();
            if (conf4 is K2Configuration4 conf4_2)
            {
                conf4_2.GasLineSwitchMode = configH2.ProbeSwitchMode;
                conf4_2.GasLineSwitchTimeMin = configH2.ProbeSwitchTimeMin;
                conf4_2.PeltierOn = configH2.PeltierOn;
                conf4_2.HeatedProbeOn = configH2.HeatedProbeOn;
                conf4_2.HeatedProbeT = configH2.HeatedProbeT;
                conf4_2.AutozeroAuto = configH2.AutoAutozeroOn;
                conf4_2.AutozeroAutoCycleMin = configH2.AutoAutozeroCycleMin;
                conf4_2.ModbusSpeed = configH2.ModbusSpeed;
                conf4_2.ModbusAddress = configH2.ModbusAddress;
                conf4_2.ModbusDelay = configH2.ModbusDelay;
                conf4_2.ModbusParity = configH2.ModbusParity;
                conf4_2.AutoZeroAfterStandBy = configH2.AutoZeroAfterStandBy;
                conf4_2.InputStandByH2 = configH2.InpuStandBy;
                conf4_2.AlarmsDuringStandBy = configH2.AlarmsDuringStandBy;
                conf4_2.DilutionPumpForO2Autozero = configH2.AutozeroO2WithDilutor;
                conf4_2.AutozeroAtStartup = configH2.AutozeroAtStartup;
                conf4_2.AutozeroInstant = configH2.AutozeroInstant;
            }

            Request update = Request.New(CommandConstants.K026WriteConfiguration(e_CommandPrivilege.OPERATOR, conf4.ToRawByte(), 5), "", e_AnalyzerSessionPath.UpdateConfig);
            update.Action = updateConfigurationResponse;
            update.ActionFail = protocolActionFailed;
            update.UserState = conf4;
            AddRequest(update);
        }
        protected virtual void UpdateConfiguration5(AnalyzerConfiguration config)
        {
            Configuration5 conf5 = AnalyzerDataProvider.AnalyzerData.Configuration5.Copy();
            if (conf5 is K2Configuration5 conf5_2)
            {
                // EngineEfficiency changes only when a value is given and the block is a
                // K2Configuration5; otherwise the unchanged copy is written.
                if (config.EngineEfficiency != null)
                    conf5_2.EngineEfficiency = (decimal)config.EngineEfficiency;
            }

            Request update = Request.New(CommandConstants.K026WriteConfiguration(e_CommandPrivilege.OPERATOR, conf5.ToRawByte(), 6), "", e_AnalyzerSessionPath.UpdateConfig);
            update.Action = updateConfigurationResponse;
            update.ActionFail = protocolActionFailed;
            update.UserState = conf5;
            AddRequest(update);
        }

        protected virtual void UpdateConfiguration6(AnalyzerConfiguration config)
        {
            Configuration6 conf6 = AnalyzerDataProvider.AnalyzerData.Configuration6.Copy();
            // Only Item1 of each tuple is sent; AnalysesList and ReportsList must not be null,
            // since Select is called on them directly.
            conf6.AnalysisList = config.AnalysesList.Select(i => i.Item1).ToArray();
            conf6.ReportList = config.ReportsList.Select(i => i.Item1).ToArray();

            Request update = Request.New(CommandConstants.K026WriteConfiguration(e_CommandPrivilege.OPERATOR, conf6.ToRawByte(), 7), "", e_AnalyzerSessionPath.UpdateConfig);
            update.Action = updateConfigurationResponse;
            update.ActionFail = protocolActionFailed;
            update.UserState = conf6;
            AddRequest(update);
        }

        protected virtual void UpdateConfiguration6(AnalyzerConfigurationH2 configH2)
        {
            Configuration6 conf6 = AnalyzerDataProvider.AnalyzerData.Configuration6.Copy();
            if (conf6 is K2Configuration6 conf6_2)
            {
                // Eight outputs are split over two four-element arrays: outputs 1–4 go to
                // Out_4_20mA and outputs 5–8 to Out_4_20mA_list2, each at indices 0–3. A non-K2
                // block is sent unchanged.
                conf6_2.Out_4_20mA[0] = configH2.Out_4_20mA_1;
                conf6_2.Out_4_20mA[1] = configH2.Out_4_20mA_2;
                conf6_2.Out_4_20mA[2] = configH2.Out_4_20mA_3;
                conf6_2.Out_4_20mA[3] = configH2.Out_4_20mA_4;
                conf6_2.Out_4_20mA_list2[0] = configH2.Out_4_20mA_5;
                conf6_2.Out_4_20mA_list2[1] = configH2.Out_4_20mA_6;
                conf6_2.Out_4_20mA_list2[2] = configH2.Out_4_20mA_7;
                conf6_2.Out_4_20mA_list2[3] = configH2.Out_4_20mA_8;
            }
            Request update = Request.New(CommandConstants.K026WriteConfiguration(e_CommandPrivilege.OPERATOR, conf6.ToRawByte(), 7), "", e_AnalyzerSessionPath.UpdateConfig);
            update.Action = updateConfigurationResponse;
            update.ActionFail = protocolActionFailed;
            update.UserState = conf6;
            AddRequest(update);
        }

        protected void updateConfigurationResponse(byte[] data, Request request)
        {
            // Acknowledgement check shared by every configuration write: the reply's second byte
            // must equal WRITE_CONFIGURATION_FUNCTION. Success calls the callback directly and
            // leaves Status unchanged.
            if (data != null && data.Length > 1 && data[1] == CommandConstants.WRITE_CONFIGURATION_FUNCTION)
            {
                _ConfigurationUpdatedResponse?.Invoke(ExitCode.Success, request);
            }
            else
            {
                protocolActionFailed("Wrong data", request);
            }
        }

        protected virtual void DownloadFuels(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            // First of two fuel requests: the fixed table (false) is read here, and
            // userFuelsRequest then reads the user table (true). The reassembly state is reset so
            // no unfinished block from an earlier download carries over.
            Request cmd = Request.New(CommandConstants.FUEL_REQ(e_CommandPrivilege.OPERATOR, false, 0), "", sessionPath);
            cmd.Action = fixedFuelsResponse;
            cmd.ActionFail = protocolActionFailed;
            lastCopiedBytes = 0;
            currFuelRequest = 1;
            _TemporaryFuels = new List<FuelLib>();
            _FuelRemainingFrames = 0;
            AddRequest(cmd);
        }

        private void fixedFuelsResponse(byte[] rawData, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            if (rawData != null)
            {
                SSM("FUEL", rawData);
                // Fixed-table progress runs from 0 to 50 as 50 − 50/total × remaining. If the
                // first frame shows 4 remaining, frames showing 4, 2 and 0 give 0, 25 and 50. If
                // the first frame already shows 0, the total stays 0 and no progress is reported.
                int curRemainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                if (_FuelRemainingFrames == 0)
                    _FuelRemainingFrames = curRemainingFrames;
                if (_FuelRemainingFrames > 0)
                    ProgressUpdater?.Invoke(e_ProgressType.Fuels, (int)(50 - 50.0 / _FuelRemainingFrames * curRemainingFrames), LanguageManager.Instance[42], LanguageManager.Instance[42]);

                int index = CommandConstants.HEADER_LENGTH;
                int dataLength = 0;
                // The remaining-frame count chooses the handling: 0 is the last frame, 1 to 15 are
                // intermediate frames, and any other value fails the request.
                switch (curRemainingFrames)
                {
                    case 0:
                        {
                            dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                            index = CommandConstants.HEADER_LENGTH;
                            // Rejects a length below 0 or longer than the frame after its header
                            // before any copying.
                            if (!IsDataLengthInFrame(rawData, dataLength))
                            {
                                protocolActionFailed("Wrong data length", callerRequest);
                                break;
                            }
                            // Fuels are 256-byte blocks that can span frames, and each pass
                            // completes one block. If lastCopiedBytes bytes were carried over,
                            // only the rest comes from this frame. Example: 44 bytes carried and
                            // 250 here gives 294 ≥ 256, so 212 bytes finish the block and 38
                            // remain, too few for another.
                            while (dataLength + lastCopiedBytes >= 256)
                            {
                                if (lastCopiedBytes == 0)
                                    buffer = new byte[256];
                                Array.Copy(rawData, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                                dataLength -= (buffer.Length - lastCopiedBytes);
                                lastCopiedBytes = 0;
                                // The remaining dataLength bytes are taken to end at the end of
                                // rawData, so the next copy starts that many bytes before the end.
                                index = rawData.Length - dataLength;
                                Fuel fuel = new Fuel(buffer);
                                // Fixed-table fuels are numbered from 0: the first block gets 0
                                // and the second gets 1.
                                fuel.Number = (byte)(currFuelRequest - 1);
                                _TemporaryFuels.Add(fuel);
                                currFuelRequest++;
                                if (!string.IsNullOrWhiteSpace(fuel.Name))
                                    DumpToDatabaseFormat(fuel);
                                SSM(population);
                            }
                            // On the last fixed frame, a remainder shorter than 256 bytes does not
                            // become a fuel. The counter restarts at 1 and the user table is
                            // requested on the same session path.
                            currFuelRequest = 1;
                            userFuelsRequest(callerRequest.SessionPath);
                            break;
                        }
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                        {
                            index = CommandConstants.HEADER_LENGTH;
                            dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                            if (!IsDataLengthInFrame(rawData, dataLength))
                            {
                                protocolActionFailed("Wrong data length", callerRequest);
                                break;
                            }
                            while (dataLength + lastCopiedBytes >= 256)
                            {
                                if (lastCopiedBytes == 0)
                                    buffer = new byte[256];
                                Array.Copy(rawData, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                                dataLength -= (buffer.Length - lastCopiedBytes);
                                lastCopiedBytes = 0;
                                index = rawData.Length - dataLength;
                                Fuel fuel = new Fuel(buffer);
                                fuel.Number = (byte)(currFuelRequest - 1);
                                _TemporaryFuels.Add(fuel);
                                currFuelRequest++;
                                if (!string.IsNullOrWhiteSpace(fuel.Name))
                                    DumpToDatabaseFormat(fuel);
                            }
                            // This is not the last frame, so the tail shorter than 256 bytes is
                            // appended to any bytes already carried in buffer. lastCopiedBytes
                            // tells the next frame where to resume filling it.
                            if (lastCopiedBytes == 0)
                                buffer = new byte[256];
                            // Example: 300 data bytes with nothing carried. The loop takes one
                            // 256-byte block and leaves 44. A new buffer is made, lastCopiedBytes
                            // becomes 44, and those 44 bytes land in buffer[0..43] for the next
                            // frame.
                            lastCopiedBytes += dataLength;
                            Array.Copy(rawData, rawData.Length - dataLength, buffer, lastCopiedBytes - dataLength, dataLength);
                            break;
                        }
                    default:
                        protocolActionFailed("Wrong remaining frames", callerRequest);
                        break;
                }
            }
            else
                protocolActionFailed("NUll response", callerRequest);
        }
        private void DumpToDatabaseFormat(Fuel comb)
        {
        }
        private void userFuelsRequest(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            Request cmd = Request.New(CommandConstants.FUEL_REQ(e_CommandPrivilege.OPERATOR, true, 0), "", sessionPath);
            cmd.Action = userFuelsResponse;
            cmd.ActionFail = protocolActionFailed;
            lastCopiedBytes = 0;
            // Blocks the calling thread for 1000 ms before queuing. lastCopiedBytes and the frame
            // total are reset, but _TemporaryFuels still holds the fixed fuels.
            Thread.Sleep(1000);
            SSM_W("UserFuels", cmd.GetNextFrame());
            _FuelRemainingFrames = 0;
            AddRequest(cmd);
        }

        private void userFuelsResponse(byte[] rawData, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            if (rawData != null)
            {
                SSM("XFUEL", rawData);
                int curRemainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                if (_FuelRemainingFrames == 0)
                    _FuelRemainingFrames = curRemainingFrames;
                // User-table progress runs from 50 to 100, using the same formula offset by 50.
                if (_FuelRemainingFrames > 0)
                    ProgressUpdater?.Invoke(e_ProgressType.Fuels, (int)(100 - 50.0 / _FuelRemainingFrames * curRemainingFrames), LanguageManager.Instance[42], LanguageManager.Instance[42]);

                int index = CommandConstants.HEADER_LENGTH;
                int dataLength = 0;
                switch (curRemainingFrames)
                {
                    case 0:
                        {
                            dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                            index = CommandConstants.HEADER_LENGTH;
                            if (!IsDataLengthInFrame(rawData, dataLength))
                            {
                                protocolActionFailed("Wrong data length", callerRequest);
                                break;
                            }
                            while (dataLength + lastCopiedBytes >= 256)
                            {
                                if (lastCopiedBytes == 0)
                                    buffer = new byte[256];
                                Array.Copy(rawData, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                                dataLength -= (buffer.Length - lastCopiedBytes);
                                lastCopiedBytes = 0;
                                index = rawData.Length - dataLength;
                                Fuel fuel = new Fuel(buffer);
                                // User fuels are numbered from 32: currFuelRequest restarted at 1,
                                // so the first user block gets 32 and the second 33.
                                fuel.Number = (byte)(currFuelRequest + 32 - 1);
                                _TemporaryFuels.Add(fuel);
                                currFuelRequest++;
                                if (!string.IsNullOrWhiteSpace(fuel.Name))
                                    DumpToDatabaseFormat(fuel);
                                SSM(population);
                            }
                            // Fuels from both tables are added together only here, after the last
                            // user frame. If a step fails earlier they stay in _TemporaryFuels
                            // until the next DownloadFuels replaces the list.
                            AnalyzerDataProvider.AnalyzerData.FuelsAdd(_TemporaryFuels);
                            _TemporaryFuels.Clear();
                            // The next step depends on the path. Fast continues to the record
                            // download, SerialNumber and Bootstrap report Success, and Fuels calls
                            // its callback directly without changing Status. Any other path fails.
                            switch (callerRequest.SessionPath)
                            {
                                case e_AnalyzerSessionPath.Fast:
                                    downloadRecordsRequestSDK(callerRequest.SessionPath);
                                    break;
                                case e_AnalyzerSessionPath.SerialNumber:
                                    StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
                                    break;
                                case e_AnalyzerSessionPath.Bootstrap:
                                    StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
                                    break;
                                case e_AnalyzerSessionPath.Fuels:
                                    _FuelsDownloadedResponse(ExitCode.Success, callerRequest);
                                    break;
                                default:
                                    protocolActionFailed("Unsupported mode=" + callerRequest.SessionPath.ToString(), callerRequest);
                                    break;
                            }
                            break;
                        }
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                        {
                            index = CommandConstants.HEADER_LENGTH;
                            dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                            if (!IsDataLengthInFrame(rawData, dataLength))
                            {
                                protocolActionFailed("Wrong data length", callerRequest);
                                break;
                            }
                            while (dataLength + lastCopiedBytes >= 256)
                            {
                                if (lastCopiedBytes == 0)
                                    buffer = new byte[256];
                                Array.Copy(rawData, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                                dataLength -= (buffer.Length - lastCopiedBytes);
                                lastCopiedBytes = 0;
                                index = rawData.Length - dataLength;
                                Fuel fuel = new Fuel(buffer);
                                fuel.Number = (byte)(currFuelRequest + 32 - 1);
                                _TemporaryFuels.Add(fuel);
                                currFuelRequest++;
                                if (!string.IsNullOrWhiteSpace(fuel.Name))
                                    DumpToDatabaseFormat(fuel);
                            }
                            if (lastCopiedBytes == 0)
                                buffer = new byte[256];
                            lastCopiedBytes += dataLength;
                            Array.Copy(rawData, rawData.Length - dataLength, buffer, lastCopiedBytes - dataLength, dataLength);
                            break;
                        }
                    default:
                        protocolActionFailed("Wrong remaining frames", callerRequest);
                        break;
                }
            }
            else
                protocolActionFailed("Null response", callerRequest);
        }
        protected virtual void CurrentFuelRequest(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            // Combustible is stored 0-based and sent 1-based; above 32 the user table is asked for
            // with 32 subtracted. For example, Combustible 4 asks the fixed table for 5, and
            // Combustible 34 gives 35, so the user table is asked for 3.
            byte combustible = (byte)(AnalyzerDataProvider.AnalyzerData.Configuration4.Combustible + 1);
            Request cmd = Request.New(CommandConstants.FUEL_REQ(0, combustible > 32, combustible > 32 ? (byte)(combustible - 32) : combustible), "", sessionPath);
            cmd.Action = CurrentFuelResponse;
            cmd.ActionFail = protocolActionFailed;
            lastCopiedBytes = 0;
            AddRequest(cmd);
        }
        protected virtual void CurrentFuelResponse(byte[] rawData, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            if (rawData != null)
            {
                // Progress 80 is reported for every non-null reply, whatever the path.
                ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 80, LanguageManager.Instance[3115], LanguageManager.Instance[3115]);
                SSM("CFUEL", rawData);
                ushort curRemainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);

                int index = CommandConstants.HEADER_LENGTH;
                int dataLength = 0;
                // Only a single-frame reply (0 remaining) is accepted; any other count fails the
                // request.
                switch (curRemainingFrames)
                {
                    case 0:
                        {
                            dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                            index = CommandConstants.HEADER_LENGTH;
                            if (!IsDataLengthInFrame(rawData, dataLength))
                            {
                                protocolActionFailed("Wrong data length", callerRequest);
                                break;
                            }
                            // lastCopiedBytes was zeroed by the request, so a fuel is stored only
                            // if this one frame carries at least 256 data bytes. It gets the
                            // configured Combustible number.
                            while (dataLength + lastCopiedBytes >= 256)
                            {
                                if (lastCopiedBytes == 0)
                                    buffer = new byte[256];
                                Array.Copy(rawData, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                                dataLength -= (buffer.Length - lastCopiedBytes);
                                lastCopiedBytes = 0;
                                index = rawData.Length - dataLength;
                                Fuel fuel = new Fuel(buffer);
                                fuel.Number = AnalyzerDataProvider.AnalyzerData.Configuration4.Combustible;
                                AnalyzerDataProvider.AnalyzerData.FuelsAddCurrent(fuel);
                            }
                            // The next step depends on the path. Xml goes to the snap or the
                            // record download according to _Snap, SerialNumber ends with Success,
                            // and Bootstrap goes on to alarms.
                            switch (callerRequest.SessionPath)
                            {
                                case e_AnalyzerSessionPath.Xml:
                                    if (_Snap)
                                        DownloadSnap(callerRequest.SessionPath);
                                    else
                                        downloadRecordsRequestSDK(callerRequest.SessionPath);
                                    break;
                                case e_AnalyzerSessionPath.SerialNumber:
                                    StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
                                    break;
                                case e_AnalyzerSessionPath.Bootstrap:
                                    alarmsRequest(callerRequest.SessionPath);
                                    break;
                                default:
                                    protocolActionFailed("Unsupported mode=" + callerRequest.SessionPath.ToString(), callerRequest);
                                    break;
                            }
                            break;
                        }
                    default:
                        protocolActionFailed("Wrong remaining frames", callerRequest);
                        break;
                }
            }
            else
                protocolActionFailed("Null response", callerRequest);

        }

        protected virtual void DownloadInfoService()
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            // Always uses the InfoService path, so the outcome goes to
            // _InfoServiceDownloadedResponse.
            Request cmd = Request.New(CommandConstants.INFOSERVICE_ALL_REQ(e_CommandPrivilege.OPERATOR), "", e_AnalyzerSessionPath.InfoService);
            cmd.Action = infoserviceResponse;
            cmd.ActionFail = protocolActionFailed;
            AddRequest(cmd);
        }

        protected void infoserviceResponse(byte[] rawData, Request callerRequest)
        {
            if (rawData != null && AnalyzerDataProvider.AnalyzerData != null)
            {
                // 512-byte block; a shorter frame leaves it zero-filled. When rawData or
                // AnalyzerData is null, nothing is reported.
                buffer = new byte[512];
                if (rawData.Length >= CommandConstants.HEADER_LENGTH + buffer.Length)
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
                AnalyzerDataProvider.AnalyzerData.InfoService = new InfoService(buffer);
                StatusChanged(ExitCode.Success, callerRequest, e_AnalyzerSessionPath.InfoService);
            }
        }

        protected void remoteLockRequest(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            // Starts the chain remote lock → pump off → configuration request. Each step runs only
            // on a non-null reply and while the bootstrap token is not cancelled.
            Request cmd = Request.New(CommandConstants.REMOTE_LOCK, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, e_VComLayer.VComDirect);
            cmd.Action = remoteLockResponse;
            cmd.ActionFail = protocolActionFailed;
            AddRequest(cmd);
        }

        private void remoteLockResponse(byte[] rawData, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            if (rawData != null)
            {
                PumpOffRequest(callerRequest.SessionPath);
            }
            else
                protocolActionFailed("Null response", callerRequest);
        }

        protected void PumpOffRequest(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            Request cmd = Request.New(CommandConstants.PUMP_OFF, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, e_VComLayer.VComDirect);
            cmd.Action = PumpOnOffResponse;
            cmd.ActionFail = protocolActionFailed;
            AddRequest(cmd);
        }

        protected void PumpOnRequest(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            // Shares PumpOnOffResponse with pump off, so both commands lead to the configuration
            // request.
            Request cmd = Request.New(CommandConstants.PUMP_ON, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, e_VComLayer.VComDirect);
            cmd.Action = PumpOnOffResponse;
            cmd.ActionFail = protocolActionFailed;
            AddRequest(cmd);
        }

        private void PumpOnOffResponse(byte[] rawData, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            if (rawData != null)
            {
                // Waits 500 ms on the calling thread after the pump command is acknowledged, then
                // asks for the configuration.
                Thread.Sleep(500);
                configurationRequest(callerRequest.SessionPath);
            }
            else
                protocolActionFailed("Null response", callerRequest);
        }

        private void alarmsRequest(e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            Request cmd = Request.New(CommandConstants.ALARMS_ALL_REQ, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, e_VComLayer.VComDirect);
            cmd.Action = alarmsResponse;
            cmd.ActionFail = protocolActionFailed;
            AddRequest(cmd);
        }

        private void alarmsResponse(byte[] rawData, Request callerRequest)
        {
            // Progress 85 is reported before the reply is checked, even for a null reply.
            ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 85, LanguageManager.Instance[43], LanguageManager.Instance[43]);
            if (rawData != null && AnalyzerDataProvider.AnalyzerData != null)
            {
                buffer = new byte[512];
                if (rawData.Length >= CommandConstants.HEADER_LENGTH + buffer.Length)
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
                // Alarms are taken from a 512-byte block; when rawData or AnalyzerData is null,
                // the chain stops without a status.
                AnalyzerDataProvider.AnalyzerData.UpdateAlarms(buffer);
                operatorsRequest(callerRequest.SessionPath);
            }
        }

        private void operatorsRequest(e_AnalyzerSessionPath sessionPath)
        {
            // Unlike the alarms request, this step does not check the bootstrap token before
            // queuing.
            Request cmd = Request.New(CommandConstants.OPERATORS_ALL_REQ, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, e_VComLayer.VComDirect);
            cmd.Action = operatorsResponse;
            cmd.ActionFail = protocolActionFailed;
            AddRequest(cmd);
        }

        private void operatorsResponse(byte[] rawData, Request callerRequest)
        {
            if (rawData != null && AnalyzerDataProvider.AnalyzerData != null)
            {
                buffer = new byte[512];
                if (rawData.Length >= CommandConstants.HEADER_LENGTH + buffer.Length)
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
                // Operators are parsed from a 512-byte block, then PlowExtRequest continues the
                // bootstrap chain.
                AnalyzerDataProvider.AnalyzerData.Operators = new Operators(buffer);
                PlowExtRequest(callerRequest.SessionPath);
            }
        }
        #endregion

        #region PROTECTED METHODS
        /// <summary>
        /// Add command to the communication manager to send. Consider use of this instead.
        /// </summary>
        protected void AddRequest(Request cmd, bool avoidDuplicates = false)
        {
            // Each queued request restarts the rate measurement, so Bps in later log lines counts
            // only the bytes logged since this request.
            _Bps = Stopwatch.StartNew();
            _BpsBytesCount = 0;
            _Comm.AddRequest(cmd, avoidDuplicates);
        }

        /// <summary>
        /// Sets the status and notifies the callback of the session.
        /// </summary>
        /// <param name="exitCode"></param>
        protected void StatusChanged(ExitCode exitCode, Request request, e_AnalyzerSessionPath sessionPath, Exception ex = null, H2PeriodicStats h2Stats = null)
        {
            // Status is stored before any callback runs, so callbacks and StartBootstrap see the
            // new value.
            Status = exitCode;
            // The exception is attached to the request through GenericException. request may be
            // null, as on the early MemoryOutOfRange path of StartSessionXML.
            request?.GenericException(ex);
            switch (sessionPath)
            {
                case e_AnalyzerSessionPath.Xml:
                    _StatusChangedXML?.Invoke(exitCode);
                    _StatusChangedXML = null;
                    break;
                case e_AnalyzerSessionPath.SerialNumber:
                case e_AnalyzerSessionPath.Bootstrap:
                    // Releasing hands control back to StartBootstrap; nulling stops a second
                    // status on the same bootstrap from releasing again.
                    _SemaphoreBootstrap?.Release();
                    _SemaphoreBootstrap = null;
                    break;
                case e_AnalyzerSessionPath.DownloadSingleRecord:
                    _DownloadRecordSingleResponse?.Invoke(exitCode, request);
                    break;
                case e_AnalyzerSessionPath.DownloadAllRecords:
                    _DownloadRecordsAllResponse?.Invoke(exitCode, request, _RegistryOnly);
                    _RegistryOnly = false;
                    break;
                case e_AnalyzerSessionPath.Snap:
                    _SnapResponse?.Invoke(exitCode, null, request);
                    break;
                case e_AnalyzerSessionPath.UpdateConfig:
                    _ConfigurationUpdatedResponse?.Invoke(exitCode, request);
                    break;
                case e_AnalyzerSessionPath.Fuels:
                    _FuelsDownloadedResponse?.Invoke(exitCode, request);
                    break;
                case e_AnalyzerSessionPath.InfoService:
                    _InfoServiceDownloadedResponse?.Invoke(exitCode, request);
                    break;
                case e_AnalyzerSessionPath.H2PeriodicCleanWaiting:
                case e_AnalyzerSessionPath.H2Periodic:
                    _H2PeriodicResponse?.Invoke(exitCode, h2Stats, request);
                    break;
                case e_AnalyzerSessionPath.H2DataLoggerPC:
                    _H2DataloggerPCResponse?.Invoke(false, 0, exitCode, request);
					break;
                case e_AnalyzerSessionPath.H2DataLoggerPCAZWaiting:
					_H2DataloggerPCAZWaitingResponse(0, 0, exitCode, request);
					break;
                // A status for any path without a case here, such as Fast, throws
                // NotImplementedException instead of notifying a callback.
                default:
                    throw new NotImplementedException("Session mode=" + sessionPath.ToString());
            }
        }

        protected void checkFile(Func<string, string> saver, Request callerRequest)
        {
            // Without a filename, saver(null) produces the content for _XmlChanged and the result
            // is Success, or ErrorOnExportingFile when there is no saver. Exceptions from
            // saver(null) are not caught and propagate to the caller.
            if (string.IsNullOrWhiteSpace(_XmlFilename))
            {
                if (saver != null)
                {
                    _XmlChanged?.Invoke(saver(null));
                    StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);

                }
                else
                    StatusChanged(ExitCode.ErrorOnExportingFile, callerRequest, callerRequest.SessionPath);
            }
            else if (File.Exists(_XmlFilename))
                StatusChanged(ExitCode.FileAlreadyExists, callerRequest, callerRequest.SessionPath);
            else if (saver != null)
                try
                {
                    // Only this named-file branch catches saver exceptions; they are reported as
                    // ErrorOnSavingFile with the exception attached.
                    _XmlChanged?.Invoke(saver(_XmlFilename));
                    StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);

                }
                catch (Exception ex)
                {
                    StatusChanged(ExitCode.ErrorOnSavingFile, callerRequest, callerRequest.SessionPath, ex);
                }
                else
                    StatusChanged(ExitCode.ErrorOnExportingFile, callerRequest, callerRequest.SessionPath);
        }

        protected void protocolActionFailed(string reason, Request request, Exception ex = null, H2PeriodicStats h2Stats = null)
        {
            // Only the H2 periodic paths also log the reason through E, where ex may be null.
            if (request?.SessionPath == e_AnalyzerSessionPath.H2Periodic || request?.SessionPath == e_AnalyzerSessionPath.H2PeriodicCleanWaiting)
            {
                E(ex, "ProtocolFailed '{Reason}'", reason);
            }
			// The reason is wrapped in a new Exception and reported as ProtocolFailure on the
			// request's path. A null request is reported on the Xml path.
			StatusChanged(ExitCode.ProtocolFailure, request, request == null ? e_AnalyzerSessionPath.Xml : request.SessionPath, new Exception(reason), h2Stats);
		}

        protected void protocolActionFailedWithStatus(ExitCode exitcode, string reason, Request request)
        {
            // Like protocolActionFailed but with the caller's exit code; request must not be null,
            // since its SessionPath is read directly.
            StatusChanged(exitcode, request, request.SessionPath, new Exception(reason));
        }


        protected void SSM(string message, byte[] raw = null, [CallerMemberName] string caller = "SSM")
        {
            // The three SSM helpers add raw's length to the byte counter, then prefix the message
            // with the calling member's name and the current Bps text.
            if (raw != null)
                _BpsBytesCount += raw.Length;
            Logger.DS(caller + Bps + ":***" + message, raw, 14);
        }
        protected void SSM_ERR(string message, byte[] raw = null, Exception ex = null, [CallerMemberName] string caller = "SSM_ERR")
        {
            if (raw != null)
                _BpsBytesCount += raw.Length;
            Logger.ES(caller + Bps + ":***" + message, raw, ex);
        }
        protected void SSM_W(string message, byte[] raw = null, [CallerMemberName] string caller = "SSM_W")
        {
            if (raw != null)
                _BpsBytesCount += raw.Length;
            Logger.WS(caller + Bps + ":***" + message, raw, 14);
        }
        protected void V(string template, params object[] props)
        {
            // V and E prefix the template with "SSM.H2:" and pass props through unchanged.
            Logger.V("SSM.H2:" + template, props);
        }
        protected void E(Exception ex, string template, params object[] props)
        {
            Logger.E(ex, "SSM.H2:" + template, props);
        }

        private string population = "";

        private static bool IsDataLengthInFrame(byte[] rawData, int dataLength)
        {
            // Accepts lengths from 0 up to the bytes after the header, so a negative or oversized
            // length read from a frame is rejected before Array.Copy uses it.
            return dataLength >= 0 && dataLength <= rawData.Length - CommandConstants.HEADER_LENGTH;
        }
        /// <summary>
        /// Delegates to the utility Stringify, passing the optional cut through.
        /// </summary>
        protected string Stringify(byte[] raw, int? cut = null) => MITEVEX.Utility.Core.Utility.Stringify(raw, cut);

        #endregion

    }
}
