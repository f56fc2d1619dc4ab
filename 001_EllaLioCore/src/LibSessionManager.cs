/*
 * Drives one export of analyzer memory over a serial link, either to an XML file path or to a
 * string callback, and returns the result as an integer exit code. An export method parses the
 * memory choice and connects. It then starts a chain: a stop request sent from a background
 * thread, a system information request sent when the stop reply arrives, and a model-specific
 * session chosen from the reported product code. The callbacks and the session report progress by
 * writing the shared _Status field, which the export method polls until it leaves Undefined. The
 * same background thread acts as a watchdog and sets a timeout status if no stop reply arrives
 * within CONNECTION_TIMEOUT. Every export ends by stopping the link and clearing the per-export
 * fields and the shared analyzer data.
 */
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K0.Data.Analyzer;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using EllaLio.Core.K6.Data.Analyzer;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using static EllaLio.Core.Communication.CommandConstants;
using static EllaLio.Core.Communication.CommunicationEnums;

namespace EllaLio.Core {
    /// <summary>
    /// One instance keeps one communication manager for its whole life. The fields below carry the
    /// current export's settings to response callbacks that run outside the export method, so two
    /// overlapping exports on the same instance would overwrite each other's settings.
    /// </summary>
    public class LibSessionManager {
        #region Fields

        public static readonly int NODE_SIZE = 1024;
        /// <summary>
        /// Milliseconds the watchdog thread waits after queuing the stop request before it may
        /// declare COMPortTimeout.
        /// </summary>
        private static readonly int CONNECTION_TIMEOUT = 7500;

        private readonly LibCommunicationManager _Comm;
        /// <summary>
        /// Result of the current export, where Undefined means still running. It is written by the
        /// export methods, the status callbacks and the watchdog thread, and read by the export
        /// methods' polling loops.
        /// </summary>
        private ExitCode _Status;
        
        /// <summary>
        /// Destination path handed to the model session, or empty for a callback export.
        /// </summary>
        private string _FilenameXml;
        /// <summary>
        /// Set only by ExportMemory and cleared when it ends, so during ExportFile it is null and
        /// XmlChanged only logs.
        /// </summary>
        private Action<string> _FileXml;
        /// <summary>
        /// True when the caller passed "R". It is handed to the model session along with the memory
        /// index.
        /// </summary>
        private bool _Snap;
        /// <summary>
        /// Stays null when no index was given or the text was not a non-negative integer, and the
        /// model session receives that null as is.
        /// </summary>
        private ushort? _MemoryIndex1based;
        /// <summary>
        /// True from the moment a stop request is queued until a non-null stop reply arrives, and
        /// set true again when an export ends. The watchdog reports a timeout only while it is
        /// still true.
        /// </summary>
        private bool _Reset;
        /// <summary>
        /// Counts stop requests so a connection check only reports on the export that started it.
        /// </summary>
        private int _StopGeneration;
        /// <summary>
        /// Payload of the latest system information reply, with the protocol header removed.
        /// </summary>
        private byte[] buffer;

        /// <summary>
        /// Callers receive these values as plain ints in declaration order: Success is 0,
        /// COMPortTimeout is 4 and Undefined is 15. Inserting a member before the end therefore
        /// changes the codes callers see.
        /// </summary>
        public enum ExitCode : int {
            Success = 0,                    // exit OK
            COMPortInvalid,                 // wrong communicaton port (i.e. COM *)
            COMPortError,                   // general port opening error (e.g. permission denied)
            COMPortConnectionError,         // communication port opened but the device is not connecting (e.g. wrong port or other apps uses the same port)
            COMPortTimeout,                 // communication timeout
            ProtocolVersionError,           // communication protocol missmatch. VSW at least v1.25
            DataStructsVersionError,        // data structures too old or message caption cut
            DataStructsError,               // data structures messed up (measure saved, could be handled/fixed by VStudio or sw spec)
            BadFormattedMemory,             // given memory index seems bad formatted (i.e. is too big and overflow int limits)
            MemoryOutOfRange,               // given memory index beyond analyzer available memory
            NoAnalysisFound,                // given memory index found but empty
            FileAlreadyExists,              // if destination XML file already exists
            ErrorOnSavingFile,              // destination XML file exists but writing error is got (e.g. permission denied, invalid filename, drive unplugged or out od space)
            ErrorOnExportingFile,           // if destination XML file exists and successfully saved but an IOException occurs
            GenericError,                   // any other exception not previously handled
            Undefined,                        // not set yet
            DataStructsManufacturerMismatch,
            DataStructsDealerMismatch,
            ProtocolFailure,
            OperationCancelled,
            LibraryFailure,
            NotSupported,
            WrongDeviceForSession,
            NotExpectedData,
            WrongDataLength,
            DeviceInMaintenance,
            UnknownError_K1serial_143
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Every export on this instance goes through this one communication manager. The status
        /// starts as Undefined until an export sets it.
        /// </summary>
        public LibSessionManager( IVCom vcom ) {
            _Comm = new LibCommunicationManager( vcom, e_DeviceFamily.Analyzer, 0 );
            _Status = ExitCode.Undefined;
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// Returns one of the ExitCode values as an int. An empty port name returns COMPortInvalid
        /// at once. Otherwise the method connects, starts the stop request chain and blocks,
        /// checking every 50 ms, until a callback or the watchdog changes _Status. Unlike
        /// ExportMemory, this wait has no time limit of its own.
        /// </summary>
        public async Task<int> ExportFile( string comPort, string memoryIndex1based, string filenamewXml ) {

            _Status = ExitCode.Undefined;
            try {
                List<Language> supportedLanguages = new List<Language>()
                {
                    new Language(e_Languages.el_GR),    // 0
                    new Language(e_Languages.en_US)     // 1
                };

                // The first listed language, el_GR, is made the current one, and the list and
                // manager are set up again on every export.
                LanguageManager.Instance.Init( supportedLanguages[ 0 ].ISOCodeComplete, supportedLanguages );

                // The finally block still runs on this early return, so the link is stopped even
                // though it was never opened.
                if( string.IsNullOrEmpty( comPort ) ) {
                    _Status = ExitCode.COMPortInvalid;
                    return (int)_Status;
                }

                _Snap = false;
                _FilenameXml = filenamewXml;
                // "R" selects a snapshot; any other value is parsed as a memory index.
                if( memoryIndex1based == "R" ) {
                    _Snap = true;
                }
                else {
                    // Text that is empty, not an integer or negative leaves _MemoryIndex1based
                    // null, because the previous export cleared it. For example, "3" gives index 3
                    // and "-1" gives null.
                    if( !string.IsNullOrEmpty( memoryIndex1based ) && int.TryParse( memoryIndex1based, out int x ) && ( x >= 0 ) ) {
                        _MemoryIndex1based = (ushort)x;
                    }
                }

                // The returned value is not used here; IsOpen alone decides whether the export
                // continues.
                await _Comm.Connect( comPort, 3000, 3000, 1000, 3, 15000, CancellationToken.None, false, this );

                if( !_Comm.IsOpen ) {
                    _Status = ExitCode.COMPortConnectionError;
                    return (int)_Status;
                }

                // The chain started here runs on another thread and on the manager's callbacks, so
                // this method learns the outcome only through _Status.
                stopPreviousCommandRequest();
                while( _Status == ExitCode.Undefined ) {
                    Thread.Sleep( 50 );
                }

                // The finally block runs before the caller sees this code but does not change
                // _Status.
                return (int)_Status;
            }
            catch( FormatException ) {
                _Status = ExitCode.BadFormattedMemory;
            }
            catch( UnauthorizedAccessException ) {
                _Status = ExitCode.COMPortError;
            }
            catch( IOException ) {
                _Status = ExitCode.COMPortConnectionError;
            }
            catch( Exception ) {
                _Status = ExitCode.GenericError;
            }
            finally {
                // Runs on every exit path, including the early returns. It stops the link, clears
                // the per-export settings, raises _Reset again and resets whatever analyzer data
                // sysInfoResponse installed.
                _Comm.Stop( true );
                _Snap = false;
                _FilenameXml = "";
                _MemoryIndex1based = null;
                _Reset = true;
                if( AnalyzerDataProvider.AnalyzerData != null ) {
                    AnalyzerDataProvider.AnalyzerData.Reset();
                }
            }

            // Reached only after one of the catch blocks has set the status.
            return (int)_Status;
        }

        #endregion


        /// <summary>
        /// Exports analyzer memory for use by higher-level applications.
        /// Unlike `ExportFile`, it outputs to a callback.
        /// </summary>
        /// <param name="comPort">COM port name of analyzer connection</param>
        /// <param name="memory">(optional) memory index of analysis, "R" for snapshot, by default is latest</param>
        /// <param name="fileXml">callback receiving the exported XML</param>
        /// <param name="timeoutMs">connection and export timeout in milliseconds</param>
        /// <returns>Task containing exit code with result of the export operation</returns>
        public async Task<int> ExportMemory( string comPort, string memory, Action<string> fileXml, int timeoutMs ) {

            _Status = ExitCode.Undefined;
            try {
                List<Language> supportedLanguages = new List<Language>()
                {
                    new Language(e_Languages.el_GR),    // 0
                    new Language(e_Languages.en_US)     // 1
                };

                LanguageManager.Instance.Init( supportedLanguages[ 0 ].ISOCodeComplete, supportedLanguages );

                _Snap = false;
                if( memory == "R" ) {
                    _Snap = true;
                }
                else {
                    // Same parsing as ExportFile: "R" means a snapshot, and a non-negative integer
                    // becomes the index.
                    if( !string.IsNullOrEmpty( memory ) && int.TryParse( memory, out int x ) && ( x >= 0 ) ) {
                        _MemoryIndex1based = (ushort)x;
                    }
                }

                // No file name is passed to the model session on this path; the XML reaches the
                // caller only through fileXml.
                _FilenameXml = "";
                _FileXml = fileXml;
                LSM( "connection start", nameof( ExportMemory ) );
                // The stopwatch starts before connecting, so connection time counts against
                // timeoutMs. With timeoutMs 10000 and a 3000 ms connect, polling gets about 7000
                // ms more.
                Stopwatch start = Stopwatch.StartNew();
                // timeoutMs is passed as both of the first two connection arguments.
                int ret = await _Comm.Connect( comPort, timeoutMs, timeoutMs, 1000, 3, 10000, CancellationToken.None, false, this );
                LSM( "connection end, ret=" + ret, nameof( ExportMemory ) );
                if( !_Comm.IsOpen ) {
                    LSM_ERR( "no connection", null, nameof( ExportMemory ) );
                    _Status = ExitCode.COMPortConnectionError;
                    return (int)_Status;
                }

                LSM( "export init", nameof( ExportMemory ) );
                stopPreviousCommandRequest(); // initialize analyzer data provider
                // If time runs out first, the loop exits with _Status still Undefined and the
                // method returns 15.
                while( _Status == ExitCode.Undefined && start.ElapsedMilliseconds < timeoutMs ) {
                    Thread.Sleep( 200 );
                }

                LSM( "export end", nameof( ExportMemory ) );

                return (int)_Status;
            }
            catch( FormatException ) {
                _Status = ExitCode.BadFormattedMemory;
            }
            catch( UnauthorizedAccessException ) {
                _Status = ExitCode.COMPortError;
            }
            catch( IOException ) {
                _Status = ExitCode.COMPortConnectionError;
            }
            catch( Exception ) {
                _Status = ExitCode.GenericError;
            }
            finally {
                // Also drops the callback, so XmlChanged calls arriving after this point only log.
                _Comm.Stop( true );
                _MemoryIndex1based = null;
                _Snap = false;
                _FilenameXml = "";
                _FileXml = null;
                _Reset = true;
                if( AnalyzerDataProvider.AnalyzerData != null ) {
                    AnalyzerDataProvider.AnalyzerData.Reset();
                }
            }

            return (int)_Status;
        }

        /// <summary>
        /// Public counterpart of StatusChanged. Setting any value other than Undefined ends the
        /// export wait loops.
        /// </summary>
        public void ChangeStatus( ExitCode newStatus ) {
            LSM( "status=" + newStatus.ToString(), nameof( ChangeStatus ) );
            _Status = newStatus;
        }

        /// <summary>
        /// Serves as the failure callback of every request sent here and as the fallback of the
        /// callbacks' catch blocks. Whatever the reason, the export ends with ProtocolFailure.
        /// </summary>
        public void ProtocolActionFailed( string reason, Request callerRequest = null, Exception ex = null, Data.Models.H2PeriodicStats h2stats = null ) {
            ChangeStatus( ExitCode.ProtocolFailure );
        }

        #region Private Methods
        /// <summary>
        /// Stops any previous reading command.
        /// Preconditions: port is opened (_Comm.IsOpen == true)
        /// </summary>
        private void stopPreviousCommandRequest() {
            try {
                LSM( "stop request", nameof( stopPreviousCommandRequest ) );
                // _Reset is raised and the generation advanced before the thread starts. The new
                // watchdog therefore reads the updated generation, and any older watchdog still
                // sleeping sees a mismatch and stays silent.
                _Reset = true;
                Interlocked.Increment( ref _StopGeneration );
                // The watchdog sleeps for CONNECTION_TIMEOUT, so it runs on its own thread and the
                // caller is not blocked.
                new Thread( () => {
                    checkConnection();
                } ).Start();
            }
            catch( Exception x ) {
                LSM_ERR( "stop request error", x, nameof( stopPreviousCommandRequest ) );
                ProtocolActionFailed( "Stop>: " + x.Message );
            }
        }

        private void checkConnection() {
            // Captured once, before the sleep, so that a later stop request can retire this check.
            int generation = Volatile.Read( ref _StopGeneration );
            try {
                // If the link does not use this protocol, no stop request is sent and this check
                // never sets a timeout.
                if( !CommunicationUtils.VComProtocol( _Comm.Family, _Comm.Layer ) ) {
                    return;
                }
                LSM( "check connection", nameof( checkConnection ) );
                Request req = Request.New( CommandConstants.STOP_EXECUTION, "", e_AnalyzerSessionPath.Xml )
                    .SetPrivilege( e_CommandPrivilege.OPERATOR, _Comm.Family, _Comm.Layer );
                // A reply continues the chain in stopPreviousCommandResponse; a failure ends the
                // export with ProtocolFailure.
                req.Action = new Request.Callback( stopPreviousCommandResponse );
                req.ActionFail = new Request.CallbackFail( ProtocolActionFailed );
                _Comm.AddRequest( req, false );

                // For example, if a stop reply with data arrives after 2 s, _Reset is false at 7.5
                // s and nothing happens. If no such reply has come, _Status becomes
                // COMPortTimeout.
                Thread.Sleep( CONNECTION_TIMEOUT );
                if( _Reset && generation == Volatile.Read( ref _StopGeneration ) ) {
                    _Status = ExitCode.COMPortTimeout;
                }
            }
            catch( Exception x ) {
                LSM_ERR( "check connection error", x, nameof( checkConnection ) );
                ProtocolActionFailed( "Check connection: " + x.Message );
            }
        }
        private void stopPreviousCommandResponse( byte[] rawData, object userState ) {
            try {
                LSM( "stop response", nameof( stopPreviousCommandResponse ) );
                // Only a non-null reply clears _Reset and moves on to the system information
                // request; a null reply ends with ProtocolFailure.
                if( rawData != null ) {
                    _Reset = false;
                    sysInfoRequest();
                }
                else {
                    ProtocolActionFailed( "Null response" );
                }
            }
            catch( Exception x ) {
                LSM_ERR( "stop response error", x, nameof( stopPreviousCommandResponse ) );
                ProtocolActionFailed( "Stop<: " + x.Message );
            }
        }

        /// <summary>
        /// Sends request for getting system information from the analyzer.
        /// Preconditions: stopPreviousCommandRequest()
        /// </summary>

        private void sysInfoRequest() {
            try {
                if( !CommunicationUtils.VComProtocol( _Comm.Family, _Comm.Layer ) ) {
                    return;
                }
                LSM( "info request", nameof( sysInfoRequest ) );
                Request req = Request.New( CommandConstants.SYS_INFO, "", e_AnalyzerSessionPath.Xml )
                    .SetPrivilege( e_CommandPrivilege.OPERATOR, _Comm.Family, _Comm.Layer );
                req.Action = new Request.Callback( sysInfoResponse );
                req.ActionFail = new Request.CallbackFail( ProtocolActionFailed );
                _Comm.AddRequest( req, false );
            }
            catch( Exception x ) {
                LSM_ERR( "info request error", x, nameof( sysInfoRequest ) );
                ProtocolActionFailed( "Sys>: " + x.Message );
            }
        }

        /// <summary>
        /// Process system information response and initialize analyzer data package.
        /// </summary>
        /// <param name="rawData">Data structure received from analyzer</param>
        private void sysInfoResponse( byte[] rawData, object userState ) {
            try {
                if( rawData != null ) {
                    LSM( "info response", nameof( sysInfoResponse ) );

                    // Strips the protocol header; if HEADER_LENGTH were 10, a 100-byte reply would
                    // leave 90 bytes. A reply shorter than the header gives a negative size, which
                    // throws and ends in ProtocolFailure through the catch below.
                    int size = rawData.Length - CommandConstants.HEADER_LENGTH;
                    buffer = new byte[ size ];
                    Array.Copy( rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length );
                    VComVersionSystemT systeminfo = new VComVersionSystemT( buffer );
                    // Product codes are checked by prefix in this order, and the first match wins.
                    // Each branch replaces the shared AnalyzerData with that model's type, then
                    // starts the model's XML session with this class's callbacks and the stored
                    // export settings.
                    if( systeminfo.ProductCodeS.StartsWith( K0VComVersionDataT.PRODUCT_CODE ) ) {
                        AnalyzerDataProvider.AnalyzerData = new K0AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = systeminfo;

                        K0LibSessionManager session = new K0LibSessionManager( _Comm );
                        session.StartSessionXML( StatusChanged, _MemoryIndex1based, _FilenameXml, XmlChanged, _Snap );
                    }
                    else if( systeminfo.ProductCodeS.StartsWith( K2VComVersionDataT.PRODUCT_CODE ) ||
                            systeminfo.ProductCodeS.StartsWith( K2VComVersionDataT.PRODUCT_CODE_LORVATOR ) ) {
                        AnalyzerDataProvider.AnalyzerData = new K2AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = systeminfo;

                        K2LibSessionManager session = new K2LibSessionManager( _Comm );
                        session.StartSessionXML( StatusChanged, _MemoryIndex1based, _FilenameXml, XmlChanged, _Snap );
                    }
                    else if( systeminfo.ProductCodeS.StartsWith( K6VComVersionDataT.PRODUCT_CODE ) ) {
                        AnalyzerDataProvider.AnalyzerData = new K6AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = systeminfo;

                        K6LibSessionManager session = new K6LibSessionManager( _Comm );
                        session.StartSessionXML( StatusChanged, _MemoryIndex1based, _FilenameXml, XmlChanged, _Snap );
                    }
                    else if( systeminfo.ProductCodeS.StartsWith( K1VComVersionDataT.PRODUCT_CODE ) ) {
                        AnalyzerDataProvider.AnalyzerData = new K1AnalyzerData();
                        AnalyzerDataProvider.AnalyzerData.VComVersionSystemT = systeminfo;

                        K1LibSessionManager session = new K1LibSessionManager( _Comm );
                        session.StartSessionXML( StatusChanged, _MemoryIndex1based, _FilenameXml, XmlChanged, _Snap );
                    }
                    else {
                        // An unrecognised product code ends the export with ProtocolFailure.
                        ProtocolActionFailed( "Unsupported model " + systeminfo.ProductCodeS );
                    }
                }
                else {
                    ProtocolActionFailed( "Null response" );
                }
                return;
            }
            catch( Exception x ) {
                LSM_ERR( "info response error", x, nameof( sysInfoResponse ) );
                ProtocolActionFailed( "Sys<: " + x.Message );
            }
        }

        /// <summary>
        /// Status callback given to the model sessions; any value other than Undefined ends the
        /// export's wait loop.
        /// </summary>
        private void StatusChanged( ExitCode newStatus ) {
            LSM( "status:" + newStatus.ToString(), nameof( StatusChanged ) );
            _Status = newStatus;
        }
        /// <summary>
        /// Logs the full XML text, then forwards it to the ExportMemory callback if one is set.
        /// </summary>
        private void XmlChanged( string xml ) {
            LSM( "xml:" + xml, nameof( XmlChanged ) );
            _FileXml?.Invoke( xml );
        }

        #endregion Aux


        #region Diag
        /// <summary>
        /// Logs at debug level as the caller name, a space, then the message. Callers here pass
        /// their own method name explicitly, giving for example "ExportMemory export init".
        /// </summary>
        void LSM( string message, [CallerMemberName] string caller = "LSM|" ) {
            Logger.D( caller + " " + message, nameof( LSM ) );
        }
        /// <summary>
        /// Same format as LSM, at error level, with the optional exception attached.
        /// </summary>
        void LSM_ERR( string message, Exception ex = null, [CallerMemberName] string caller = "LSM_ERR|" ) {
            Logger.E( caller + " " + message, ex, nameof( LSM_ERR ) );
        }
        #endregion
    }
}
