/*
 * Declares the abstract contract for talking to an analyzer: subclasses supply the state read from
 * the device, the async commands, the J1 record operations and the backups. The concrete part
 * keeps the SessionService and LibCommunicationManager passed to the constructor, looks up the
 * messenger and memories service in the MAUI DependencyService, and stops the communication
 * manager on Dispose. Stage is the shared gate for device access. WaitStage polls until the
 * service reaches a given stage and then claims it by setting another.
 * AnalyzerServiceExecutor.ANATEMPLATE uses this around each request and then restores the stage it
 * found.
 */
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.Utils;
using AASW15.Interfaces;
using AASW15.Models;
using CommunityToolkit.Mvvm.Messaging;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static EllaLio.Core.Communication.CommandConstants;
using e_AnalysisDataloggerCmd = EllaLio.Core.Communication.CommandConstants.e_AnalysisDataloggerCmd;

namespace AASW15.Services
{
    public abstract class AnalyzerService : IDisposable
    {
        public abstract e_AnalyzerType Family { get; }

        #region K TYPES

        /// <summary>
        /// These three flags and H2AnyKind are separate abstract members, so each subclass must
        /// keep H2AnyKind equal to their OR, as its summary states.
        /// </summary>
        public abstract bool H20020 { get; }

        public abstract bool H20010 { get; }

        public abstract bool H20021 { get; }

        /// <summary>
        /// true if H20020 or H20010 or H20021
        /// </summary>
        public abstract bool H2AnyKind { get; }

        public abstract bool J1 { get; }

        public abstract sw.j1grpc.J1Country J1Country { get; }

        /// <summary>
        /// null before CommandInit or after CommandTrigger_ShutDown
        /// </summary>
        public abstract string? Model { get; }

        /// <summary>
        /// null before CommandReadSerialNumber or after CommandTrigger_ShutDown
        /// </summary>
        public abstract uint? SerialNumber { get; }

        /// <summary>
        /// may have uninitialized values before CommandInit
        /// </summary>
        public abstract e_DataLoggerModesU DataLoggerMode { get; }

        public abstract bool AnalysisIsDataLogger { get; }

        /// <summary>
        /// Unit of time based on the current data logger configuration.
        /// </summary>
        public abstract UNIT_TIME_ENUM DataLoggerIntervalUnit { get; }

        /// <summary>
        /// uint16_t
        /// </summary>
        public abstract ushort DataLoggerIntervalMax(UNIT_TIME_ENUM timeEnum);

        /// <summary>
        /// uint16_t
        /// </summary>
        public abstract ushort DataLoggerSamplesMax { get; }

        /// <summary>
        /// uint16_t
        /// </summary>
        public abstract ushort DataLoggerInterval { get; }

        /// <summary>
        /// uint16_t
        /// </summary>
        public abstract ushort DataLoggerSamples { get; }

        /// <summary>
        /// 0:A .. 3:D
        /// </summary>
        public abstract ushort MemoryPositionKx { get; }

        #endregion

        /// <summary>
        /// null before CommandReadSensorList
        /// </summary>
        public abstract List<SensorLib>? Sensors { get; }

        public abstract List<FuelLib>? FuelsValid { get; }

        /// <summary>
        /// FuelByNumber searches this list. Before the fuels are downloaded the list can be null,
        /// and the lookup then depends on how FuelLib.FuelByNumber treats a null list.
        /// </summary>
        public abstract List<FuelLib>? FuelsAll { get; }

        public abstract FuelLib? FuelCurrent { get; }

        /// <summary>
        /// null before CommandReadOperatorList
        /// </summary>
        public abstract List<Operator>? Operators { get; }

        public abstract byte? OperatorCurrentIndex { get; }

        public abstract List<byte>? MeasuresListSelected { get; }

        public abstract List<byte>? MeasuresListAvailable { get; }

        public abstract List<byte>? ReportsListSelected { get; }

        public abstract IEnumerable<sw.j1grpc.AnalysisDataElement>? J1MeasuresListAvailable { get; }

        public abstract IEnumerable<sw.j1grpc.AnalysisDataElement>? J1MeasuresListSelected { get; }

        public abstract IEnumerable<sw.j1grpc.AnalysisDataElement>? J1ReportsListAvailable { get; }

        public abstract IEnumerable<sw.j1grpc.AnalysisDataElement>? J1ReportsListSelected { get; }

        public abstract List<byte>? ReportsListAvailable { get; }

        /// <summary>
        /// When UnitMeasure failed, will be equal to e_UnitMeasure.Meters
        /// </summary>
        public abstract byte AltitudeMU { get; }

        public abstract float Altitude { get; }

        public abstract uint RhAir { get; }

        public abstract int SnapElapsedMs { get; }

        /// <summary>
        /// This is the only state property with a public setter, so code outside the service can
        /// change it as well as the subclass.
        /// </summary>
        public abstract bool MemorySlotsDownloaded { get; set; }

        public abstract List<MemorySlotLib>? MemorySlots { get; }

        public abstract Headers? ReportHeaders { get; }

        /// <summary>
        /// Tell if is the printer is using Ble
        /// </summary>
        public abstract bool PrinterIsBle { get; }

        public abstract InfoService Infoservice { get; }

        #region ASYNC CALL

        /// <summary>
        /// true: stopped, false: command not sent
        /// </summary>
        public abstract Task<bool> AnaStop(CancellationToken cancelToken);

        /// <summary>
        /// true: downloaded, false: command not sent
        /// </summary>
        public abstract Task<bool> AnaDownloadFuelsAll(CancellationToken cancelToken);

        /// <summary>
        /// true: downloaded, false: command not sent
        /// </summary>
        public abstract Task<bool> AnaDownloadFuelCurrent(CancellationToken cancelToken);

        /// <returns>resulting Fuel, null on error</returns>
        public abstract Task<FuelLib?> FuelSet(FuelLib editOrNewFuel, CancellationToken cancelToken);

        /// <summary>
        /// String: pingable device, empty: device not pingable
        /// </summary>
        public abstract Task<(bool success, string analyzer, string printer)> AnaPing(CancellationToken cancelToken);

        /// <returns>true: sent and ack, false: not sent or not ok</returns>
        public abstract Task<bool> AnaPump(bool on, CancellationToken cancelToken);

        /// <returns>true: sent, false: not sent</returns>
        public abstract Task<bool> AnaConfigGet(CancellationToken cancelToken);

        /// <returns>true: sent, false: not sent</returns>
        public abstract Task<bool> AnaConfigSet(CancellationToken cancelToken);

        /// <returns>true: sent, false: not sent</returns>
        public abstract Task<bool> AnaConfigMeasListSet(CancellationToken cancelToken);

        /// <returns>true: downloaded, false: command not sent</returns>
        public abstract Task<bool> AnaOperators(CancellationToken cancelToken);

        /// <returns>true: downloaded, false: command not sent</returns>
        public abstract Task<bool> AnaSensors(CancellationToken cancelToken);

        public abstract Task<DataOutput?> AnaSnap(CancellationToken cancelToken);

        public abstract Task<bool> AnaClearUnsavedAnalyses(CancellationToken cancelToken);

        public abstract Task<bool> AnaAnalysisToggle(e_AnalysisDataloggerCmd desiredStatus, CancellationToken cancelToken);

        public abstract Task<bool> AnaAutoZeroStart(CancellationToken cancelToken);

        /// <summary>
        /// Return tuple Item2 is Year minus 2000
        /// </summary>
        public abstract Task<(bool success, byte enabled, byte year, byte month, byte day)> MaintenanceReminderRead(CancellationToken cancelToken);

        public abstract Task<bool> MaintenanceReminderWrite(bool enable, byte year, byte month, byte day, byte notice, CancellationToken cancelToken);
        #endregion

        #region BACKUP
        /// <summary>
        /// Values are numbered in sequence rather than as single bits. So GeneralException |
        /// CancelledByUser equals GeneralRestoreException (3), and WrongPath, implicitly 5, equals
        /// FunctionNotAvailable | GeneralException. Compare results with == rather than HasFlag.
        /// </summary>
        [Flags]
        public enum BackupArchiveErrors
        {
            None = 0,
            GeneralException = 1,
            CancelledByUser = 2,
            GeneralRestoreException = 3,
            FunctionNotAvailable = 4,
            WrongPath,

            // Names the J1 services use.
            NoError = None,
            /// <summary>
            /// Each alias shares the value of the member it names, so comparing with Ok, NoError or
            /// None is the same test. Turning such a value into text may show any of its names.
            /// </summary>
            Ok = None,
            Cancelled = CancelledByUser,
            UnexpectedFailure = GeneralException,
            Unexpected = GeneralException,
            WrongFolder = WrongPath,
        }

        /// <summary>
        /// the final result is an archive that contains: Firmware, Storage and DB
        /// </summary>
        /// <param name="backupFolder">can be null to use current directory</param>
        public abstract Task<BackupArchiveErrors> BackupArchiveFull(string backupFolder, Action<int> progressDelegate, CancellationToken cancelToken);

        /// <param name="backupFolder">can be null to use current directory</param>
        public abstract Task<(BackupArchiveErrors errors, List<BackupItem>? list)> BackupArchiveList(string backupFolder, CancellationToken cancelToken);

        /// <param name="backupFullPath">there is no default so will always fails</param>
        public abstract Task<BackupArchiveErrors> BackupArchiveRestore(string backupFullPath, Action<int> progressDelegate, CancellationToken cancelToken);
        #endregion

        #region J1
        public abstract Task<sw.j1grpc.Clienti?> AnaJ1DownloadClientiLight(CancellationToken cancelToken);

        public abstract Task<List<TabCustomer>?> AnaJ1DownloadClientiFull(List<sw.j1grpc.Cliente> clientiLight, CancellationToken cancelToken);

        /// <summary>
        /// Together with the next two downloads this walks the J1 hierarchy by id: a cliente id
        /// yields its sites, a sito id its interventions, and an intervento id its analyses. Each
        /// of the three reports progress through the delegate.
        /// </summary>
        public abstract Task<sw.j1grpc.Siti?> AnaJ1DownloadSiti(uint clienteId, Action<int> progressDelegate, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Interventi?> AnaJ1DownloadInterventi(uint sitoId, Action<int> progressDelegate, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Analyses?> AnaJ1DownloadAnalisi(uint interventoId, Action<int> progressDelegate, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.AnalysisDataElements?> AnaJ1Snap(CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.AnalysisPlayStatus?> AnaJ1SnapStatus(CancellationToken cancelToken);

        public abstract Task<bool> AnaAnalysisSaveManual(CancellationToken cancelToken);

        public abstract Task<bool> AnaJ1AnalysisDone(CancellationToken cancelToken);

        /// <summary>
        /// The token is not the last parameter here: printAvg follows it, so positional callers
        /// pass the flag after the token.
        /// </summary>
        public abstract Task<bool> AnalysisDownloadAll(bool registryOnly, CancellationToken cancelToken, bool printAvg);

        public abstract Task<bool> AnaJ1MemoriesExists(TabCustomer? customerToUpload, CancellationToken cancelToken);

        public abstract Task<bool> AnaScontrinoHeadersGet(CancellationToken cancelToken);

        public abstract Task<bool> AnaScontrinoHeadersSet(Headers? headers, CancellationToken cancelToken);

        public abstract Task<bool> AnaOperatorsSet(ObservableCollection<Operator>? ops, CancellationToken cancelToken);

        public abstract Task<e_PrintStatus> AnaPrintCurrent(e_PrintTicket mode, bool newMode, int index, CancellationToken cancelToken);

        public abstract Task<e_PrintStatus> AnaPrintDb(uint memorySlotIdOrJ1AnalysisId, uint? sampleNumOrNullForAVG, CancellationToken cancelToken);

        /// <summary>
        /// The Get, Update and Create calls for each J1 record type return a nullable record, so
        /// callers check for null before using the result.
        /// </summary>
        public abstract Task<sw.j1grpc.Cliente?> AnaJ1ClienteGet(uint id, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Cliente?> AnaJ1ClienteUpdate(sw.j1grpc.Cliente c, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Cliente?> AnaJ1ClienteCreate(sw.j1grpc.Cliente c, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Sito?> AnaJ1SitoGet(uint id, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Sito?> AnaJ1SitoUpdate(sw.j1grpc.Sito s, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Sito?> AnaJ1SitoCreate(sw.j1grpc.Sito s, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Intervento?> AnaJ1InterventoGet(uint id, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Intervento?> AnaJ1InterventoUpdate(sw.j1grpc.Intervento i, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Intervento?> AnaJ1InterventoCreate(sw.j1grpc.Intervento i, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Analysis?> AnaJ1AnalysisCreate(sw.j1grpc.Analysis a, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Analysis?> AnaJ1AnalysisUpdate(sw.j1grpc.Analysis a, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Fuel?> AnaJ1FuelCreate(sw.j1grpc.Fuel f, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Fuel?> AnaJ1FuelUpdate(sw.j1grpc.Fuel f, CancellationToken cancelToken);

        public abstract Task<sw.j1grpc.Fuel?> AnaJ1FuelDelete(uint id, CancellationToken cancelToken);

        public abstract Task<bool> AnaJ1PrintDbDeleteAfter(uint clienteId, CancellationToken cancelToken);

        /// <returns>sdk version (not analyzer version) or null on failure</returns>
        public abstract Task<sw.j1grpc.SdkSysInfo?> AnaVersionSystem(CancellationToken cancelToken);

        public abstract Task<bool> AnaInfoservice(CancellationToken cancelToken);

        /// <summary>
        /// Build all kind of statistic info, not to be printed out. May take long time
        /// </summary>
        public abstract Task<(bool success, string infoString)> AnaDataStats(string crcAddon, CancellationToken cancelToken);

        #endregion ASYNC CALL

        #region MESSENGER
        /// <summary>
        /// The property is expression-bodied, so DependencyService.Get runs on every access instead
        /// of being cached in a field.
        /// </summary>
        private IMessenger _Messenger => Microsoft.Maui.Controls.DependencyService.Get<IMessenger>();
        protected IMessenger Messenger => _Messenger;
        #endregion


        #region MEMORIE SERVICE

        /// <summary>
        /// The memories service is looked up the same way as the messenger, once per access through
        /// MemoriesService.
        /// </summary>
        private IMemoriesService _MemoriesService => Microsoft.Maui.Controls.DependencyService.Get<IMemoriesService>();
        protected IMemoriesService MemoriesService => _MemoriesService;

        #endregion
        /// <summary>
        /// The property is get-only, so it is set once in the constructor. It stays null when the
        /// lookup yields no IUtilInfo, because of the ?. there.
        /// </summary>
        private e_RuntimePlatform? _RuntimePlatform { get; }
        protected e_RuntimePlatform? RuntimePlatform => _RuntimePlatform;

        // -----------------------------------------

        private SessionService? _SessionSrv = null;

        /// <summary>
        /// The constructor sets this field and Dispose clears it. Once it is null, IsAlive and
        /// IsPingable report false and LibComm returns null to internal callers.
        /// </summary>
        private LibCommunicationManager? _LibComm = null;
        internal LibCommunicationManager? LibComm => _LibComm;

        /// <summary>
        /// Subclasses supply both services. SessionSrv later reads the stored session with the
        /// null-forgiving operator, so it relies on a non-null argument here. The platform lookup
        /// runs once here, not per access.
        /// </summary>
        protected AnalyzerService(SessionService sessionService, LibCommunicationManager libComm)
        {
            _SessionSrv = sessionService;
            _LibComm = libComm;
            _RuntimePlatform = Microsoft.Maui.Controls.DependencyService.Get<IUtilInfo>()?.RuntimePlatform;
            // CallerMemberName gives a constructor the name .ctor, so this logs ".ctor: [CTOR]"
            // through Logger.I.
            AS_I("[CTOR]");
        }

        // ################################################################
        // Attributi protetti di stato
        protected bool _Disposed = false;

        // ----------------------------------------------------------------
        public void Dispose()
        {
            AS_D($"[DISPOSE]");
            Dispose(true);
            // The managed cleanup has already run, so the finalizer is taken off the queue and
            // Dispose(false) does not run later.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only a call with disposing true stops the communication manager. The finalizer path
        /// passes false and just marks the object disposed, because other managed objects may
        /// already have been finalized by then.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // previene la doppia dispose
            if (_Disposed)
                return;

            if (disposing)
            {
                try
                {
                    AS_D($"[DISPOSING]");
                    // DISPOSE CORRECTLY H2 COMM
                    if (_LibComm != null)
                    {
                        _LibComm.Stop(true);
                        // Clearing the field lets IsAlive and IsPingable fall back to false from
                        // now on.
                        _LibComm = null;
                    }
                }
                catch (Exception ex)
                {
                    // The error is only logged, so _Disposed is still set below and a later
                    // Dispose does not retry the stop.
                    AS_E("dispose failed", ex);
                }
            }

            _Disposed = true;
        }

        // destructor
        ~AnalyzerService()
        {
            // Reached only if Dispose() was never called, because that call suppresses
            // finalization.
            Dispose(false);
        }
        // ################################################################

        // ----------------------------------------------------------------
        // diagnostic messages

        protected void AS_D(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "AS_D")
            => Logger.D(caller + ": " + message);

        /// <summary>
        /// Each helper prefixes the message with the calling member's name, which the compiler
        /// fills in, so a call from WaitStage logs as "WaitStage: ...". Passing caller explicitly
        /// replaces that name.
        /// </summary>
        protected void AS_I(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "AS_I")
            => Logger.I(caller + ": " + message);

        protected void AS_W(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "AS_W")
            => Logger.W(caller + ": " + message);

        /// <summary>
        /// The exception, if any, is handed to Logger.E together with the prefixed text.
        /// </summary>
        protected void AS_E(string message, Exception? ex = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "AS_E")
            => Logger.E(caller + ": " + message, ex);
        // ----------------------------------------------------------------

        protected SessionService SessionSrv => _SessionSrv!;

        /// <summary>
        /// Neither this class nor its constructor assigns this property; it is set from elsewhere
        /// in the assembly.
        /// </summary>
        internal KxSessionManager KxSessionManager { get; set; }

        /// <summary>
        /// This is virtual so a subclass can report liveness its own way. The base returns false
        /// once LibComm is null, as after Dispose.
        /// </summary>
        public virtual bool IsAlive => LibComm?.IsAlive ?? false;

        public virtual bool IsPingable => LibComm?.IsPingable ?? false;

        /// <summary>
        /// Every request shares this value: WaitStage reads and claims it, and ANATEMPLATE puts the
        /// found value back when its request ends. The public setter lets any caller move it
        /// outside that cycle.
        /// </summary>
        public e_AnaServiceStage Stage { get; set; }

        #region BLE

        /// <summary>
        /// Turns the out-parameter helper into a return value by searching FuelsAll for fuel number
        /// n.
        /// </summary>
        public FuelLib? FuelByNumber(uint n)
        {
            FuelLib.FuelByNumber(n, FuelsAll, out FuelLib? fuel);
            return fuel;
        }

        /// <summary>
        /// No printer or Printer Ble supported
        /// </summary>
        internal bool PrintingSupported => (LibComm?.PrintBleSupported ?? false) || PrinterIsBle == false;

        /// <summary>
        /// Polls Stage every 10 ms until it equals stageToReach, then sets it to stageToSet and
        /// returns the stage it found, which is stageToReach. ANATEMPLATE uses this to go from
        /// Connected to Writing and later restores the returned value.
        /// </summary>
        internal async Task<e_AnaServiceStage> WaitStage(e_AnaServiceStage stageToReach, e_AnaServiceStage stageToSet, int timeoutMs = 5000)
        {
            int sleepTime = 10;
            // Turns the time budget into a number of polls: the default 5000 ms gives 5000 / 10 =
            // 500 checks. Integer division drops any remainder, so 5005 ms also gives 500.
            int timeout = timeoutMs / sleepTime;
            // The post-decrement runs on every check, including the one that finds the stage: a
            // match on the first check leaves timeout at 499.
            while (timeout-- > 0 && Stage != stageToReach)
                await Task.Delay(sleepTime).ConfigureAwait(false);

            // A timeout is reported by throwing, and on this path Stage is left as it was.
            if (timeout <= 0)
                throw new Exception($"Can't reach state {stageToReach} in {timeoutMs}ms. Set to {stageToSet}");

            // Read before the change so the caller can restore exactly this value after its work.
            var curStage = Stage;
            Stage = stageToSet;
            return curStage;

        }

        #endregion

        // -------------------------------------------------

        #region CONNECT/INIT
        public class UploadReturn
        {
            public bool Success { get; set; }

            /// <summary>
            /// Memory slot,J1AnaId
            /// </summary>
            public uint? ToPrint { get; set; }

            /// <summary>
            /// When using J1 and uploading an analysis from selected memory slot, 
            /// indicates the jobId to remove after printing
            /// </summary>
            public uint? J1CustomerTabIdToDeleteAfterPrint { get; set; }

            /// <summary>
            /// The three arguments are stored unchanged, so either id may be null.
            /// </summary>
            public UploadReturn(bool success, uint? idToPrint, uint? j1CustomerTabToDeleteAfterPrint)
            {
                Success = success;
                ToPrint = idToPrint;
                J1CustomerTabIdToDeleteAfterPrint = j1CustomerTabToDeleteAfterPrint;
            }
        }

        public abstract Task<int> Connect(Device analyzer, int timeoutMs, CancellationToken cancelToken);

        /// <summary>
        /// No review lists or fuels
        /// </summary>
        public abstract Task<bool> Bootstrap(Device analyzer, int timeoutMs, bool pairModeFast, CancellationToken cancelToken);

        public abstract void Stop(string caller);

        protected abstract void ProgressChanged(e_ProgressType type, int progress, string message, string description);

        public abstract void AnalysisStart(string caller, CancellationToken cancelToken);

        public abstract Task<UploadReturn> MemoriesUpload(IEnumerable<TabCustomer> memories,
                                                          uint? sampleOrNullForAverage,
                                                          uint? chemistUploadPositionOrNullForFirstFree,
                                                          bool uploadForPrinting,
                                                          bool surnameFirst,
                                                          uint? j1InterventoId,
                                                          bool registryOnly,
                                                          CancellationToken cancelToken);
        #endregion

        #region REQU/RESP

        /// <summary>
        /// use when one parameter has changed. Will not sent duplicated parameters.
        /// </summary>
        public abstract Task<bool> ConfigSet(AnalyzerConfiguration config, CancellationToken cancelToken);

        /// <summary>
        /// use when one parameter has changed. Will not sent duplicated parameters.
        /// </summary>
        public abstract Task<bool> ConfigMeasListSet(AnalyzerConfiguration config, CancellationToken cancelToken);

        public abstract Task<bool> FuelUpdateUser(FuelLib userFuel);
        #endregion

        /// <summary>
        /// As in AnalysisDownloadAll, includeAvg comes after the token, so positional callers put
        /// it last.
        /// </summary>
        public abstract Task<(TabCustomer customer, TabIntervento? j1Intervento)> AnalysisDownloadSingleRecord(
            ushort memorySlotNumber,
            Dictionary<uint, string> sampleNotes1Based,
            TabCustomer? j1CustomerToAttach,
            TabSito? j1SiteToAttach,
            CancellationToken cancelToken,
            bool includeAvg);

        public abstract Task<bool> UpdateAlarms(byte[] rawAlarmsKx);
    }
}
