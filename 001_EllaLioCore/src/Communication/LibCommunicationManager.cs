/*
 * Queues outgoing requests and runs two background loops over one VCom link. The send loop writes
 * the head request, or a pending ack, and handles reply timeouts and retries. The decode loop
 * splits received chunks into frames, optionally COBS-decodes them, checks their CRC and hands
 * payloads back to the current request. Connect opens the link by waiting on a semaphore that the
 * status callback releases, resets the queue, frame buffer and counters, and then starts both
 * loops. The loops coordinate through _CommandCurrent, _WriteTimestamp, _CurrWriteAttempt and
 * _Decoding, and both stop when Stop raises the shared bThreadUpStopped flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MITEVEX.Utility.Core;
using CommunicationEnums = EllaLio.Core.Communication.CommunicationEnums;

namespace EllaLio.Core.Communication
{
    public class LibCommunicationManager
    {
        /// <summary>
        /// Link used for scanning, connecting and writing; the constructor binds its ReceivedData
        /// and StatusChanged callbacks to this instance, so incoming chunks and status changes
        /// arrive through the private handlers below.
        /// </summary>
        private MITEVEX.VCom.IVCom _VCom;
        private CommunicationEnums.e_DeviceFamily _DeviceFamily;
        /// <summary>
        /// Set by the decode loop while it splits and handles frames, and cleared in its finally
        /// block each pass; while it is true the send loop writes neither an ack nor a command.
        /// </summary>
        private bool _Decoding = false;
        /// <summary>
        /// Connection-wide reply timeout, set by Connect; AddRequestAt gives it to requests whose
        /// TimeoutMs is zero, and it is restored into _WriteReplyTimeout after every finished
        /// request or frame.
        /// </summary>
        private int _WriteReplyTimeoutDefaultMs;
        /// <summary>
        /// Effective timeout for the write in flight: the send loop compares it with
        /// _WriteTimestamp's elapsed time, and it is taken from each dequeued command with a
        /// positive TimeoutMs.
        /// </summary>
        private int _WriteReplyTimeout;
        /// <summary>
        /// When true, the LIB debug logger returns at once; the other log levels are unaffected.
        /// </summary>
        private bool _Xamarin;
        /// <summary>
        /// Connection-wide retry count, given to requests whose Retries is zero and restored after
        /// each finished request or frame.
        /// </summary>
        private int _WriteRetriesDefault;
        /// <summary>
        /// Retry limit for the request in flight; a timeout fails the request once
        /// _CurrWriteAttempt reaches this value.
        /// </summary>
        private int _WriteRetries;
        /// <summary>
        /// Stop flag shared by both loops: each loop sets it to false on entry and runs while it
        /// stays false; Stop and Connect's exception handlers set it to true.
        /// </summary>
        private bool bThreadUpStopped = false;
        /// <summary>
        /// Started at each write and null when no write awaits a reply; the send loop only dequeues
        /// or writes while it is null, and the decode loop restarts it whenever data arrives, so
        /// the timeout measures silence since the last chunk.
        /// </summary>
        private Stopwatch _WriteTimestamp = null;
        /// <summary>
        /// Pending requests with the next one at index 0; it is null before Connect and after Stop,
        /// and AddRequestAt drops requests while it is null.
        /// </summary>
        private List<Request> _CommandsQueue = null;
        /// <summary>
        /// Static, so this lock object is shared by every instance of the class, not only this
        /// connection.
        /// </summary>
        private static readonly object _CmdQueueLocker = new object();
        /// <summary>
        /// The single request written and awaiting a reply; it is set by the send loop when it
        /// dequeues and cleared by FinalizeCurrentRequest, Stop or Connect.
        /// </summary>
        private Request _CommandCurrent = null;
        private static readonly object _CmdCurrentLocker = new object();
        /// <summary>
        /// Raw chunks delivered by ReceivedData, waiting for the decode loop, which copies and
        /// clears them under _FramesLocker.
        /// </summary>
        private List<byte[]> _Frames = null;
        private static object _FramesLocker = new object();
        /// <summary>
        /// Writes made for the current request or frame; each write or ack write adds one, and the
        /// decode path and SlowDownFrameRate set it to _WriteRetries so the next timeout fails the
        /// request.
        /// </summary>
        private int _CurrWriteAttempt = 0;
        /// <summary>
        /// Pause between decode passes, looked up per family and layer in the constructor.
        /// </summary>
        private int _DecodeSleepTimeMs;
        /// <summary>
        /// Pause after each write and between send-loop passes.
        /// </summary>
        private int _WriteSleepTimeMs;
        /// <summary>
        /// Extra delay before every command write, retries included; zero or less skips it.
        /// </summary>
        private int _SendCommandDelayMs;

        /// <summary>
        /// Inter-packet sleep sent to the device by SlowDownFrameRate, which steps it from 30 to
        /// 200 and then to 400.
        /// </summary>
        public ushort BLE_BLAST_INTERPACKET_SLEEP_TIME_MS { get; private set; } = 30;

        public LibCommunicationManager(MITEVEX.VCom.IVCom vcomService, CommunicationEnums.e_DeviceFamily deviceFamily, int intraCommandSendDelayMs)
        {
            // Binding these callbacks here means data and status events reach this instance from
            // construction on, even before Connect creates the frame buffer.
            _VCom = vcomService;
            _VCom.ReceivedData = ReceivedData;
            _VCom.StatusChanged = VComStatusChanged;

            _DeviceFamily = deviceFamily;

            // Family and Layer read _DeviceFamily and _VCom, so both must be assigned before these
            // lookups run.
            _DecodeSleepTimeMs = CommunicationUtils.ProtocolDecodeSleepTime(Family, Layer);
            _WriteSleepTimeMs = CommunicationUtils.ProtocolWriteSleepTime(Family, Layer);
            _SendCommandDelayMs = intraCommandSendDelayMs;
        }

        /*Logging*/
        [Obsolete]
        public Action<byte[]> DataSentForLogging { private get; set; }

        [Obsolete]
        public Action<byte[]> DataReceivedForLogging { private get; set; }

        /// <summary>
        /// These members yield false or null when no VCom is present, while Layer, Status, IsOpen
        /// and CurrentDevice read _VCom directly.
        /// </summary>
        public bool IsAlive => _VCom?.IsAlive ?? false;
        public bool IsPingable => _VCom?.IsPingable ?? false;

        public MITEVEX.VCom.e_VComLayer Layer => _VCom.Layer;
        public CommunicationEnums.e_DeviceFamily Family => _DeviceFamily;

        public MITEVEX.VCom.e_VComStatus Status => _VCom.Status;
        public MITEVEX.VCom.e_VComErrors? Errors => _VCom?.Errors;

        public bool PrintBleSupported => _VCom?.PrintBleSupported ?? false;

        public bool IsOpen => _VCom.IsOpen;
        public string CurrentDevice => _VCom.CurrentDevice;

        /*Methods*/
        public int GetPorts(int timeoutMs, Action<string> deviceFound)
        {
            // Each device found during the scan goes to deviceFound through the VCom callback; the
            // return value is ScanStart's code as given.
            _VCom.DeviceFound = deviceFound;
            return _VCom.ScanStart(timeoutMs);
        }

        /// <summary>
        /// /////////////////////////////////////////////////////////////////////////////////
        /// COMMUNICATION
        /// /////////////////////////////////////////////////////////////////////////////////
        /// </summary>
        // CONNECT
        private LibSessionManager _LSM;
        /// <summary>
        /// Created with count 0 and maximum 1 for one connect attempt and released by
        /// VComStatusChanged; it is null outside an attempt because Connect's finally block clears
        /// it.
        /// </summary>
        private SemaphoreSlim _ConnectSemaphore;
        /// <summary>
        /// Returns 0 once both loops have started. A nonzero ConnectStart code is passed through,
        /// 256 means the semaphore wait timed out, 259 means the link was not Open after the wait,
        /// 258 means the token was cancelled, and 257 means any other exception.
        /// </summary>
        public async Task<int> Connect(string portName, int scanTimeoutMs, int connectTimeoutMs, int serialPortRWTiemoutMs, int vcomCommansdWriteRetriesDefault, int vcomCommandsWriteReplayDefaultTimeoutMs, CancellationToken cancellationToken, bool xamarin, LibSessionManager lsm = null)
        {
            try
            {
                LIB_I(true, $"Connecting '{portName}'/'{_VCom.CurrentDevice}' VCom={_VCom.Status.ToString()}. ConnectMs={connectTimeoutMs} WriteRetriesDefault={vcomCommansdWriteRetriesDefault} WriteMs={vcomCommandsWriteReplayDefaultTimeoutMs} Xamarin={xamarin} LSM={lsm}");

                // Drops any leftover requests without Fail callbacks and clears received frames
                // before the new defaults are stored.
                ResetQueue("CONNECT", false);
                _WriteRetriesDefault = vcomCommansdWriteRetriesDefault;
                _WriteReplyTimeoutDefaultMs = vcomCommandsWriteReplayDefaultTimeoutMs;
                _Xamarin = xamarin;
                _LSM = lsm;

                /*Some layers simulate connection, so looking for hard connection*/
                if ((_ConnectSemaphore == null && _VCom.Status != MITEVEX.VCom.e_VComStatus.Connecting && _VCom.Status != MITEVEX.VCom.e_VComStatus.Open) || _VCom.CurrentDevice != portName)
                {
                    // The semaphore must exist before ConnectStart, so that a status change raised
                    // during ConnectStart can already release it.
                    _ConnectSemaphore = new SemaphoreSlim(0, 1);
                    int ret = _VCom.ConnectStart(portName, scanTimeoutMs, connectTimeoutMs, serialPortRWTiemoutMs);
                    if (ret != 0)
                    {
                        LIB_ERR(true, $"Vcom.ConnectStart:{ret}");
                        return ret;
                    }

                    /*Comm might take a long time to connect*/
                    int masterTimeoutMs = connectTimeoutMs + 1000;
                    if (!await _ConnectSemaphore.WaitAsync(masterTimeoutMs, cancellationToken))
                    {
                        LIB_ERR(true, $"Vcom.Connection master, timeout={masterTimeoutMs}");
                        return 256;
                    }
                    else
                    {
                        // Any status other than Connecting releases the semaphore, including
                        // failures, so the status has to be checked again here.
                        if (_VCom.Status != MITEVEX.VCom.e_VComStatus.Open)
                        {
                            LIB_ERR(true, $"Vcom.Connection master, status={_VCom.Status.ToString()}");
                            return 259;
                        }
                    }
                }
                else
                {
                    LIB_ERR(true, $"Vcom.Connecion doesn't start at master, status={_VCom.Status.ToString()}");
                }

                // Ends loops from an earlier connection but keeps the link; Stop also nulls the
                // queue and frames, which is why they are recreated right after.
                Stop(false); /*Just in case restarting after clearing queue*/

                _CommandsQueue = new List<Request>();
                _CommandCurrent = null;
                _Frames = new List<byte[]>();
                _WriteTimestamp = null;
                _WriteReplyTimeout = vcomCommandsWriteReplayDefaultTimeoutMs;
                _WriteRetries = vcomCommansdWriteRetriesDefault;
                _CurrWriteAttempt = 0;

                // Discards bytes the link buffered before the loops start.
                _VCom.ClearBuffer();

                // Each loop resets bThreadUpStopped to false on entry, after Stop above has raised
                // it.
                _TaskDecodeData = Task.Run(() => TaskDecodeData());
                _TaskSendCommands = Task.Run(() => TaskSendCommands());
                return 0;
            }
            catch (OperationCanceledException)/*Cancelled*/
            {
                // Raising the stop flag makes any loop that is still running exit on its next
                // check.
                bThreadUpStopped = true;
                LIB_ERR(true, "Operation cancelled");
                return 258;
            }
            catch (Exception e)/*Generic*/
            {
                bThreadUpStopped = true;
                LIB_ERR(true, "Generic", null, e);
                return 257;
            }
            finally
            {
                // With the semaphore cleared, later status changes take the logging branch of
                // VComStatusChanged instead of releasing.
                _ConnectSemaphore = null;
            }
        }
        Task _TaskSendCommands;
        Task _TaskDecodeData;

        // DISCONNECT
        public void Stop(bool disconnectVcom = true)
        {
            // Waits up to 500 ms for each loop, optionally closes the link, then drops the current
            // request, queue and frames; queued requests are discarded without Fail callbacks, and
            // later AddRequest calls are dropped until Connect runs again.
            LIB_I(true, $"Stop. StopVcom={disconnectVcom}");
            bThreadUpStopped = true;
            if (_TaskSendCommands != null)
            {
                try
                {
                    // If a loop does not finish within 500 ms, only a log is written and its task
                    // reference is still dropped.
                    if (!_TaskSendCommands.Wait(500))
                        LIB_ERR(true, $"Can't stop TaskReceiveData task");
                }
                catch (Exception e)
                {
                    LIB_ERR(true, "TaskSendCommands.generic", null, e);
                }
                _TaskSendCommands = null;
            }

            if (_TaskDecodeData != null)
            {
                try
                {
                    if (!_TaskDecodeData.Wait(500))
                        LIB_ERR(true, $"Can't stop TaskDecodeData task");
                }
                catch (Exception e)
                {
                    LIB_ERR(true, "TaskDecodeData.generic", null, e);
                }
                _TaskDecodeData = null;
            }

            if (disconnectVcom)
            {
                _VCom.ConnectStop();
            }

            _CommandCurrent = null;
            _CommandsQueue = null;
            _Frames = null;
            _CurrWriteAttempt = 0;
            // Forces a full garbage collection after the buffers are released.
            System.GC.Collect();
            LIB_I(true, $"Stopped");
        }

        /// <summary>
        /// Accepts only requests with IsAsync set, queues them at the given position, then awaits
        /// completion; returns true only when the wait completes and Success reports true for this
        /// family and layer.
        /// </summary>
        public async Task<bool> AddRequestAsync(Request cmd, CancellationToken cancellationToken, bool avoidDuplicates = false, int? position = null)
        {
            try
            {
                if (!cmd.IsAsync)
                {
                    LIB_ERR(false, $"Invalid synch request");
                    return false;
                }

                // If AddRequestAt drops the request because its frame is empty or the queue is
                // null, no loop here completes it, so the wait below ends by timeout or
                // cancellation.
                AddRequestAt(cmd, avoidDuplicates, position);

                // Computed after AddRequestAt has filled in default timeout and retries; for
                // example, Retries 2 and TimeoutMs 1000 give a 3000 ms wait.
                int timeout = (cmd.Retries + 1) * cmd.TimeoutMs;

                // Only cancellation is caught here; the exception AddRequestAt throws when it
                // can't take the queue lock reaches the caller.
                bool completed = await cmd.WaitAsync(timeout, cancellationToken).ConfigureAwait(false);
                if (!completed)
                    LIB_ERR(false, $"Async timeout expired: {timeout}=({cmd.Retries}+1)*{cmd.TimeoutMs}");

                return completed && cmd.Success(Family, Layer).Item1;
            }
            catch (OperationCanceledException e)/*Cancelled*/
            {
                LIB_ERR(false, "Operation cancelled", null, e);
                return false;
            }
        }

        /// <summary>
        /// Queues at the end without waiting; the outcome is reported only through the request
        /// itself.
        /// </summary>
        public void AddRequest(Request cmd, bool avoidDuplicates = false)
        {
            AddRequestAt(cmd, avoidDuplicates);
        }

        private void AddRequestAt(Request cmd, bool avoidDuplicates = false, int? position = null)
        {
            // A request whose first original frame is empty is logged and ignored.
            if (cmd.GetNextFrameOriginal().Length == 0)
            {
                LIB_ERR(false, "Avoiding null command");
                return;
            }

            // The queue is null before Connect and after Stop, so requests made then are dropped.
            if (_CommandsQueue == null)
            {
                LIB_ERR(false, "Avoiding late command");
                return;
            }

            LIB_I(false, $"Queueing@{position}[Cmd.Timeout={cmd.TimeoutMs}|Cmd.Retries={cmd.Retries}]>>", cmd.GetNextFrameOriginal());

            // When the family and layer use COBS, the CRC-appended frames are COBS-encoded and set
            // on the request; otherwise the request keeps FramesOriginal as its frames.
            List<byte[]> frames = CommunicationUtils.AppendCRC(cmd.FramesOriginal, cmd.CRCAddon, Family, Layer);
            if (CommunicationUtils.HasCOBSEncoding(Family, Layer))
                cmd.SetFrames(CommunicationUtils.EncodeCOBS(frames));
            else
                cmd.SetFrames(cmd.FramesOriginal);

            frames.Clear();
            frames = null;

            // Zero means use the connection default, so both values are filled in here, before the
            // request is queued.
            if (cmd.TimeoutMs == 0)
            {
                cmd.TimeoutMs = _WriteReplyTimeoutDefaultMs;
                LIB_I(false, $"Queueing@${position}.Defaulting timeout[Cmd.Timeout=${cmd.TimeoutMs}|Cmd.Retries=${cmd.Retries}]>>", cmd.GetNextFrame());
            }

            if (cmd.Retries == 0)
            {
                cmd.Retries = _WriteRetriesDefault;
                LIB_I(false, $"Queueing@${position}.Defaulting retries[Cmd.Timeout=${cmd.TimeoutMs}|Cmd.Retries=${cmd.Retries}]>>", cmd.GetNextFrame());
            }

            bool alreadyIn = false;
            // Lock failure within 500 ms throws; the duplicate scan compares next frames starting
            // from index 1, so the entry at index 0 is never compared.
            if (avoidDuplicates && !SafeLock(_CmdQueueLocker, 500,
                                            () =>
                                            {
                                                if (_CommandsQueue == null)
                                                {
                                                    LIB_W(false, $"Null command queue");
                                                    return;
                                                }
                                                for (int i = 1; i < _CommandsQueue.Count; i++)
                                                {
                                                    if (_CommandsQueue[i].GetNextFrame().SequenceEqual(cmd.GetNextFrame()))
                                                    {
                                                        LIB_W(false, "Command already present", _CommandsQueue[i].GetNextFrame());
                                                        alreadyIn = true;
                                                        return;
                                                    }
                                                }
                                            }))
            {
                throw new Exception("Can't safe commands queue");
            }

            // The duplicate check and the insert take the lock separately.
            if (!alreadyIn)
            if (!SafeLock(_CmdQueueLocker, 500,
                                            () =>
                                            {
                                                if (_CommandsQueue == null)
                                                {
                                                    LIB_W(false, $"Null command queue");
                                                    return;
                                                }
                                                // A null position or one at or past the end appends;
                                                // otherwise the request is inserted there. For
                                                // example, with 3 queued, position 1 makes it second
                                                // and position 5 appends it.
                                                if ((position == null) || (position != null && position >= _CommandsQueue.Count))
                                                {
                                                    _CommandsQueue.Add(cmd);
                                                }
                                                else
                                                {
                                                    LIB_W(false, $"Hijacking commands queue inserting @{position}/{_CommandsQueue.Count}");
                                                    _CommandsQueue.Insert(position.Value, cmd);
                                                }
                                                LIB_I(false, $"Queued >>", cmd.GetNextFrame());
                                            }))
            {
                throw new Exception("Can't safe commands queue");
            }
            cmd = null;
        }

        /*Utilty*/
        public void ResetQueue(string caller, bool throwFailCallback)
        {
            // Empties the queue, optionally calling Fail on each request, then drops received
            // frames, clears the link buffer and restores default timeout and retries.
            // _CommandCurrent is kept, and since _WriteTimestamp becomes null the send loop writes
            // that request again on its next pass.
            try
            {
                if (!SafeLock(_CmdQueueLocker, 500,
                                               () =>
                                               {
                                                   if (_CommandsQueue == null)
                                                   {
                                                       LIB_W(true, $"Null command queue");
                                                       return;
                                                   }
                                                   // Removing from index 0 one entry at a time makes
                                                   // each Fail callback run in queue order.
                                                   while (_CommandsQueue.Count > 0)
                                                   {
                                                       Request cmd = _CommandsQueue[0];
                                                       if (throwFailCallback)
                                                       {
                                                           LIB_ERR(true, $"ThrowBack");
                                                           cmd?.Fail($"ResetQueue by {caller}");
                                                       }

                                                       _CommandsQueue.RemoveAt(0);
                                                   }
                                               }))
                {
                    throw new Exception("Can't safe commands queue");
                }
            }
            catch (Exception ex)
            {
                // A lock failure or a throwing Fail callback only gets logged here, so the steps
                // below still run.
                LIB_ERR(false, $"ResetQueue[{caller}].generic", null, ex);
            }

            // A second pass that also runs when the first one threw, leaving the queue empty
            // either way.
            SafeLock(_CmdQueueLocker, 500,
                                          () =>
                                          {
                                              if (_CommandsQueue == null)
                                              {
                                                  LIB_W(true, $"Null command queue");
                                                  return;
                                              }
                                              if (_CommandsQueue.Count > 0)
                                              {
                                                  _CommandsQueue.Clear();
                                                  LIB_W(false, "Cleared commands queue");
                                              }
                                          });

            // Drops chunks that were received but not yet decoded, so old replies don't reach the
            // next request.
            SafeLock(_FramesLocker, 100,
                                         () => { _Frames?.Clear(); });

            _VCom.ClearBuffer();
            _WriteTimestamp = null;
            _WriteReplyTimeout = _WriteReplyTimeoutDefaultMs;
            _WriteRetries = _WriteRetriesDefault;

            LIB_I(true, $"Commands queue cleared successfully by {caller}");
        }

        /*Utilty*/
        private string CommandsQueue()
        {
            // Gives the queue state for log prefixes; for example, 3 queued and a write awaiting
            // reply gives "Q:3|W:Y".
            return "" +
                   $"Q:{_CommandsQueue?.Count.ToString()}" + "|" +
                   $"W:{(_WriteTimestamp != null ? "Y" : "N")}";
        }
        private string CurrentDev()
        {
            // Both BLE layers pad the device name to 22 characters and the other layers to 6,
            // giving a fixed width in log tags.
            if (_VCom.Layer == MITEVEX.VCom.e_VComLayer.Ble || _VCom.Layer == MITEVEX.VCom.e_VComLayer.BlePrinter)
            {
                return CurrentDevice.PadRight(22);
            }
            else
            {
                return CurrentDevice.PadRight(6);
            }
        }

        private void LIB_I(bool read, string message, byte[] raw = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "LIB")
        {
            // Each log line starts with status, layer, direction, queue state, attempt/retries and
            // timeout, for example "[Open      ]<Ble>Write[Q:0|W:N|R:1/3|T:2000]:message".
            Logger.IS($"[{Status.ToString().PadRight(10)}]" +
                      $"<{Layer.ToString()}>" +
                      $"{(read ? "Read " : "Write")}" +
                      $"[{CommandsQueue()}" + "|" +
                      $"R:{_CurrWriteAttempt}/{_WriteRetries}" + "|" +
                      $"T:{_WriteReplyTimeout}]" +
                      $":{message}", raw, 14, $"LIB.{CurrentDev()} {caller}");
        }

        private void LIB(bool read, string message, byte[] raw = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "LIB")
        {
            // Debug-level messages are skipped entirely when the Xamarin flag was passed to
            // Connect.
            if (_Xamarin)
                return;

            Logger.DS($"[{Status.ToString().PadRight(10)}]" +
                      $"<{Layer.ToString()}>" +
                      $"{(read ? "Read " : "Write")}" +
                      $"[{CommandsQueue()}" + "|" +
                      $"R:{_CurrWriteAttempt}/{_WriteRetries}" + "|" +
                      $"T:{_WriteReplyTimeout}]" +
                      $".:{message}", raw, 14, $"LIB.{CurrentDev()} {caller}"); /*Just debug messages*/

        }

        private void LIB_W(bool read, string message, byte[] raw = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "LIB")
        {
            Logger.WS($"[{Status.ToString().PadRight(10)}]" +
                      $"<{Layer.ToString()}>" +
                      $"{(read ? "Read " : "Write")}" +
                      $"[{CommandsQueue()}" + "|" +
                      $"R:{_CurrWriteAttempt}/{_WriteRetries}" + "|" +
                      $"T:{_WriteReplyTimeout}]" +
                      $":{message}", raw, 14, $"LIB.{CurrentDev()} {caller}");
        }

        private void LIB_ERR(bool read, string message, byte[] raw = null, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "LIB")
        {
            // Same prefix as the other loggers, but the exception is passed on instead of a level
            // number.
            Logger.ES($"[{Status.ToString().PadRight(10)}]" +
                     $"<{Layer.ToString()}>" +
                     $"{(read ? "Read " : "Write")}" +
                     $"[{CommandsQueue()}" + "|" +
                     $"R:{_CurrWriteAttempt}/{_WriteRetries}" + "|" +
                     $"T:{_WriteReplyTimeout}]" +
                     $":{message}", raw, ex, $"LIB.{CurrentDev()} {caller}");
        }

        private bool SafeLock(object locker, int timeoutMs, Action action)
        {
            // A false result tells the callers that the action was not run because the lock was
            // not taken within timeoutMs.
            return MITEVEX.Utility.Core.Utility.SafeLocker(locker, timeoutMs, action);
        }

        /// <summary>
        /// /////////////////////////////////////////////////////////////////////////////////
        /// Receiving data
        /// /////////////////////////////////////////////////////////////////////////////////
        /// </summary>

        /*Add readed frame to receive buffer*/
        private void ReceivedData(byte[] readframe)
        {
            // Called by the VCom for each received chunk: stores it for the decode loop under a 10
            // ms lock and keeps the current request alive. Chunks arriving while _Frames is null,
            // before Connect or after Stop, are logged and dropped.
            try
            {
                LIB(true, $"DataRCV[bufs#{_Frames?.Count}] Elapsed={_WriteTimestamp?.ElapsedMilliseconds.ToString("F0")}ms", readframe);

                if (_Frames == null)
                {
                    LIB_W(true, $"Discarding garbage data", readframe);
                }
                else if (!SafeLock(_FramesLocker, 10,
                             () =>
                             {
                                 _Frames.Add(readframe);
                             }))
                {
                    LIB_ERR(true, $"Buffer receive lock expired! Retrying endlessly...");
                    // On lock failure the method calls itself with the same chunk, and there is no
                    // limit on these calls.
                    ReceivedData(readframe);
                    return;
                }
                // Runs for dropped chunks as well, since this call sits outside the branches
                // above.
                _CommandCurrent?.KeepAlive();
            }
            catch (Exception e)/*Crap*/
            {
                LIB_ERR(true, "TRD.Generic", null, e);
            }
        }

        private void VComStatusChanged(MITEVEX.VCom.e_VComStatus vcomStatus)
        {
            try
            {
                // Releases Connect's semaphore on the first status other than Connecting; without
                // a pending attempt, only reaching Open gets logged.
                LIB_I(true, $"VCom.StatusChanged:{vcomStatus} {((_ConnectSemaphore != null) ? "with" : "without")} semaphore");
                if ((_ConnectSemaphore != null) && (vcomStatus != MITEVEX.VCom.e_VComStatus.Connecting))
                {
                    // The semaphore's maximum is 1, so a second release before Connect's wait
                    // takes the first one throws SemaphoreFullException, which the catch below
                    // logs.
                    _ConnectSemaphore.Release();
                }
                else
                {
                    if (vcomStatus == MITEVEX.VCom.e_VComStatus.Open)
                    {
                        LIB_W(true, $"VCom.ConnectSemaphore is null");
                    }
                }
            }
            catch (Exception e)/*Crap*/
            {
                LIB_ERR(true, $"VCom.ConnectSemaphore error", null, e);
            }
        }

        /// <summary>
        /// /////////////////////////////////////////////////////////////////////////////////
        /// Send data 
        /// /////////////////////////////////////////////////////////////////////////////////
        /// </summary>

        /*Write raw buffer port*/

        private void TaskSendCommands()
        {
            // Runs until Stop raises the flag. Each pass keeps the head request alive, takes a new
            // request when none is current and no write is pending, writes an ack or the next
            // frame, and then applies the reply timeout and retry count.
            bThreadUpStopped = false;

            while (!bThreadUpStopped)
            {
                try
                {
                    /*Heartbeat with queues*/
                    if (_CommandsQueue?.Count > 0)
                    {
                        try
                        {
                            _CommandsQueue[0]?.KeepAlive();
                        }
                        catch (Exception e)
                        {
                            LIB_ERR(false, "Keepalive - command queue empty?", new byte[0], e);
                        }
                    }

                    /*Dequeue new command*/
                    if (_CommandCurrent == null)
                    {
                        // A new request is taken only when nothing awaits a reply, so a finished
                        // request's timestamp must be cleared before the next one starts.
                        if (_CommandsQueue?.Count > 0 && _WriteTimestamp == null)
                        {
                            SafeLock(_CmdQueueLocker, 500,
                                     () =>
                                     {
                                         if (_CommandsQueue == null)
                                         {
                                             LIB_W(false, $"Null command queue");
                                             return;
                                         }
                                         if (_CommandsQueue.Count == 0)
                                         {
                                             LIB_W(false, $"Empty command queue");
                                             return;
                                         }
                                         
                                         _CommandCurrent = _CommandsQueue[0];
                                         _CommandsQueue.RemoveAt(0);

                                         // AddRequestAt has already replaced zero values with
                                         // defaults, so these normally take the request's own
                                         // values.
                                         if (_CommandCurrent.TimeoutMs > 0)
                                             _WriteReplyTimeout = _CommandCurrent.TimeoutMs;

                                         if (_CommandCurrent.Retries > 0)
                                             _WriteRetries = _CommandCurrent.Retries;

                                         LIB_I(false, $"Dequeued[Cmd.Timeout=${_CommandCurrent?.TimeoutMs}|Cmd.Retries=${_CommandCurrent?.Retries}]", _CommandCurrent.GetNextFrame());
                                     });
                        }
                    }

                    // Start write request
                    if (_CommandCurrent != null)
                    {
                        if (_WriteTimestamp == null)
                        {
                            // Writing is postponed while the decode loop is handling frames; the
                            // timestamp stays null, so the check repeats on the next pass.
                            if (_Decoding)
                            {
                                LIB_W(false, $"Waiting buffer decoding...");
                            }
                            else if (_CommandCurrent?.FrameAck?.Length > 0)
                            {
                                _CurrWriteAttempt++;
                                // sending
                                _WriteTimestamp = Stopwatch.StartNew();
                                // A closed link still counts the attempt and leaves the timer
                                // running, so the timeout and retry path below handles it.
                                if (IsOpen)
                                {
                                    LIB_I(false, $"Write ack COBS", _CommandCurrent.FrameAck);
                                    LIB_I(false, $"Write ack raw ", _CommandCurrent.FrameAckRaw);
                                    // Blocks this loop's thread until the async write finishes, so
                                    // writes never overlap.
                                    _VCom.WriteData(_CommandCurrent.FrameAck).ConfigureAwait(false).GetAwaiter().GetResult();
                                    DataSentForLogging?.Invoke(_CommandCurrent.FrameAckRaw);
                                    Thread.Sleep(_WriteSleepTimeMs);
                                }
                                else
                                {
                                    LIB_ERR(false, $"Write ack. CLOSED!", _CommandCurrent.FrameAck);
                                }
                            }
                            else
                            {
                                // try writing new command
                                _CurrWriteAttempt++;
                                // sending
                                _WriteTimestamp = Stopwatch.StartNew();
                                if (IsOpen)
                                {
                                    // The intra-command delay applies before every command write,
                                    // retries included, but not before ack writes.
                                    if (_SendCommandDelayMs > 0)
                                        Thread.Sleep(_SendCommandDelayMs);

                                    LIB_I(false, $"Write with {_SendCommandDelayMs}ms dealy", _CommandCurrent.GetNextFrame());
                                    _VCom.WriteData(_CommandCurrent.GetNextFrame()).ConfigureAwait(false).GetAwaiter().GetResult();
                                    DataSentForLogging?.Invoke(_CommandCurrent.Command);
                                    Thread.Sleep(_WriteSleepTimeMs);
                                }
                                else
                                {
                                    LIB_ERR(false, $"Write. CLOSED!", _CommandCurrent.GetNextFrame());
                                }
                            }
                        }
                    }

                    // Watch out the global timeout expiration
                    if (_WriteTimestamp != null)
                    {
                        // Example with timeout 2000 and retries 3: attempt 1 stays silent past
                        // 2000 ms, 1 < 3 clears the timestamp and the command is written again;
                        // after attempt 3 times out, the request is failed and finalized.
                        int ms = (int)_WriteTimestamp.ElapsedMilliseconds;
                        if (ms > _WriteReplyTimeout)
                        {
                            LIB_ERR(false, $"Command timeout expired {ms}/{_WriteReplyTimeout}", _CommandCurrent?.GetNextFrameOriginal());
                            // Clears the CRC-error mark before the next attempt, so a clean reply
                            // to the retry is accepted.
                            _CommandCurrent?.ResetCRCErrors();
                            if (_CurrWriteAttempt >= _WriteRetries)
                            {
                                LIB_ERR(true, $"Timeout:{ms}ms/{_WriteReplyTimeout}ms. Retry #{_CurrWriteAttempt}/{_WriteRetries}", _CommandCurrent?.GetNextFrame());
                                _CommandCurrent?.Fail($"Timeout:{ms}ms/{_WriteReplyTimeout}ms. Retry #{_CurrWriteAttempt}/{_WriteRetries}");
                                LIB_ERR(true, $"Failed", _CommandCurrent?.GetNextFrameOriginal());
                                // time to forget this command
                                FinalizeCurrentRequest();
                            }
                            else
                            {
                                // we restart waiting timer for another chance to get the proper response
                                _WriteTimestamp = null;
                            }
                        }
                    }
                }
                catch (Exception e)/*Crap*/
                {
                    // An exception reports a COM port error to the session manager, if one was
                    // given, but the loop keeps running.
                    LIB_ERR(true, "Send.Generic", null, e);
                    if (_LSM != null)
                        _LSM.ChangeStatus(LibSessionManager.ExitCode.COMPortConnectionError);
                }
                Thread.Sleep(_WriteSleepTimeMs);
            }
            LIB_W(true, $"Bye bye");
        }

        /// <summary>
		/// /////////////////////////////////////////////////////////////////////////////////
		/// Decoding data
		/// /////////////////////////////////////////////////////////////////////////////////
		/// </summary>

        /*Thread COBS Decode*/
        private void TaskDecodeData()
        {
            // uBuffer lives across passes, so bytes that don't yet form a full frame are kept for
            // the next chunks.
            bThreadUpStopped = false;
            byte[] uBuffer = new byte[0];
            while (!bThreadUpStopped)
            {
                try
                {
                    if (_Frames?.Count > 0)
                    {
                        /*Decouple*/
                        byte[][] tmp = new byte[0][];
                        // Copying and clearing under the lock keeps ReceivedData's 10 ms lock wait
                        // short; on failure the pass repeats at once, without the sleep.
                        if (!SafeLock(_FramesLocker, 100,
                                      () =>
                                      {
                                          tmp = _Frames.ToArray();
                                          _Frames.Clear();
                                      }))
                        {
                            LIB_ERR(true, $"Buffer decode lock expired! Retrying later...");
                            continue; /*Don't even sleeping*/
                        }

                        /*First data received*/
                        _WriteTimestamp?.Restart(); // Immediatelly re-timeout next data receiving;

                        /*Frames missing will be handled by Assemblers*/
                        CommunicationUtils.GetLinearBuffer(ref uBuffer, tmp);
                        while (uBuffer?.Length > 0 && !bThreadUpStopped)
                        {
                            _Decoding = true;
                            /*Splitting frames*/
                            byte[] enc = CommunicationUtils.RemoveFirstFrame(ref uBuffer);
                            // At most two bytes can't hold the two-byte CRC plus data, so the rest
                            // of uBuffer is left for later passes.
                            if (enc == null || enc.Length <= 2)
                            {
                                break;/*Waiting appending more*/
                            }
                             
                            byte[] dec = new byte [] { };
                            if (CommunicationUtils.HasCOBSEncoding(Family,Layer))
                            {
                                try
                                {
                                    // On a decode failure dec stays empty, so the length check
                                    // below logs "Short decoded" and the pass stops; the current
                                    // request is marked with CRC errors and, where supported, the
                                    // frame rate is lowered.
                                    dec = CommunicationUtils.DecodeCOBS(enc);
                                }
                                catch (Exception e)
                                {
                                    LIB_ERR(true, $"Decode.Decobs", enc, e);
                                    if (CommunicationUtils.SupportsSlowDownFrameRate(Family, Layer))
                                    {
                                        SlowDownFrameRate();
                                    }
                                    if (_CommandCurrent != null)
                                    {
                                        _CommandCurrent?.SetCRCErrors();
                                    }
                                    else
                                    {
                                        LIB_W(true, $"Can't set CRC errors, current command disappeared");
                                    }
                                    
                                }
                                LIB_I(true, $"<<", dec);
                            }
                            else
                            {
                                dec = new byte[enc.Length];
                                Array.Copy(enc, 0, dec, 0, enc.Length);
                            }

                            if(dec.Length > 2)
                            {
                                /*CRC 16-bit little endian*/
                                UInt16 crc = 0;
                                try
                                {
                                    // BitConverter uses host byte order; on a little-endian host,
                                    // closing bytes 0x34 0x12 give 0x1234.
                                    crc = BitConverter.ToUInt16(dec, (dec.Length - 2));
                                }
                                catch (Exception e)
                                {
                                    LIB_ERR(true, $"Can't convert to CRC", dec, e);
                                }

                                // The payload is the decoded frame without its two CRC bytes; this
                                // is what CheckCRC and the request's Done see.
                                byte[] payload = new byte[dec.Length - 2];
                                Array.Copy(dec, 0, payload, 0, dec.Length - 2);
                                
                                // The current request's CRC addon is passed along, or null when no
                                // request is current.
                                if (CommunicationUtils.CheckCRC(payload, _CommandCurrent?.CRCAddon, crc, Family, Layer))
                                {
                                    if(payload.GetPayloadLength(Family, Layer) == null)
                                    {
                                        LIB_W(true, $"Corrupted data, not valid payload length");
                                    }

                                    DataReceivedForLogging?.Invoke(payload);

                                    // Zero remaining frames marks the last frame of a reply.
                                    ushort frames = payload.GetRemainingFrames(Family, Layer);
                                    bool bLastFrame = (frames == 0);

                                    if (_CommandCurrent == null)
                                    {
                                        LIB_W(true, $"Can't response, current command disappeared. {(bLastFrame ? "Last frame" : $"Remains frames #{frames}")}");
                                    }
                                    else if (_CommandCurrent?.CRCErrors == true)
                                    {
                                        LIB_ERR(true, $"Got CRC errors. Avoid callbacking corrupted packet. Failing now. {(bLastFrame ? "Last frame" : $"Remains frames #{frames}")}", payload);
                                        // Setting the attempt count to the limit makes the next
                                        // timeout fail the request instead of retrying, and the
                                        // corrupted payload never reaches Done.
                                        _CurrWriteAttempt = _WriteRetries;
                                    }
                                    else
                                    {
                                        // A pending ack is settled with the remaining-frame count
                                        // first, so the check below can hand this payload to Done
                                        // in the same pass.
                                        if (_CommandCurrent?.WaitingAck() == true)
                                        {
                                            _CommandCurrent?.Ack(frames);
                                            LIB_I(true, $"Acked pkg {frames}");
                                        }
                                        
                                        if (_CommandCurrent?.WaitingAck() == false)
                                        {
                                            if (_CommandCurrent?.ProtocolHasAckSupport == true)
                                            {
                                                if (!bLastFrame)
                                                {
                                                    // For a non-last frame the ack is built and stored;
                                                    // the send loop writes it once FinalizeCurrentFrame
                                                    // below clears the timestamp.
                                                    _CommandCurrent?.SetFrameAck(payload.BuildCOBSACK
                                                       (_CommandCurrent?.CRCAddon,
                                                        Family, Layer, out byte[] ackRaw), ackRaw);
                                                }
                                                else
                                                {
                                                    _CommandCurrent?.ResetFrameAck();
                                                }
                                            }

                                            LIB(true, $"Doning (Cmd={_CommandCurrent != null}) {(bLastFrame ? "Last frame" : $"Remains frames #{frames}")}", payload);
                                            _CommandCurrent?.Done(payload, bLastFrame);
                                            LIB_I(true, $"Doned. {(bLastFrame ? "Last frame" : $"Remains frames #{frames}")}");
                                        }
                                    }

                                    // Both sides are evaluated; with no current request, the
                                    // null-conditional comparison is false, so nothing is
                                    // finalized.
                                    if (_CommandCurrent?.WaitingAck() == false & bLastFrame)
                                    {
                                        if (_CommandCurrent?.CRCErrors == true)
                                        {
                                            LIB_ERR(true, $"Waiting CRC errors to trigger timeout. Last frame", payload);
                                        }
                                        else
                                        {
                                            // The last frame was accepted, so the request is
                                            // dropped and the send loop can take the next one.
                                            FinalizeCurrentRequest();
                                        }
                                    }
                                    else if (_CommandCurrent?.ProtocolHasAckSupport == true)
                                    {
                                        if (_CommandCurrent?.CRCErrors == true)
                                        {
                                            LIB_ERR(true, $"Waiting CRC errors to trigger timeout. Remains frames #{frames}", payload);
                                        }
                                        else
                                        {
                                            LIB(true, $"Expecting {frames} frames more, acking {_CommandCurrent?.WaitingAck()}");
                                            // Resets the counters and timer but keeps the request,
                                            // so the send loop writes the stored ack and waits for
                                            // the next frame.
                                            FinalizeCurrentFrame();
                                        }
                                    }
                                }
                                else
                                {
                                    // A CRC mismatch only marks the request; it is then failed or
                                    // retried by the send loop's timeout, which clears the mark
                                    // first.
                                    _CommandCurrent?.SetCRCErrors();
                                    LIB_ERR(true, $"Decode.CRC. Current command='{_CommandCurrent?.ToString()}'", enc);
                                }

                                Array.Resize(ref enc, 0);
                                enc = null;

                                Array.Resize(ref dec, 0);
                                dec = null;

                                Array.Resize(ref payload, 0);
                                payload = null;
                            }
                            else
                            {
                                LIB_W(true, $"Short decoded", dec);
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)/*Crap*/
                {
                    LIB_ERR(true, "Decode.generic", null, e);
                }
                finally
                {
                    // Runs after every pass, including passes that stopped early, so the send loop
                    // is never held back by a stale flag.
                    _Decoding = false;
                }
                Thread.Sleep(_DecodeSleepTimeMs);
            }
            LIB_W(true, $"Bye bye");
        }

        /// <summary>
		/// /////////////////////////////////////////////////////////////////////////////////
		/// Response utility
		/// /////////////////////////////////////////////////////////////////////////////////
		/// </summary>

        /// <summary>
        /// Finalize request and reset inner params
        /// </summary>
        private void FinalizeCurrentRequest()
        {
            // Clears the current request and pending write and restores the default timeout and
            // retries; the send loop then dequeues the next request. This lock is separate from
            // the queue lock.
            if (!SafeLock(_CmdCurrentLocker, 500,
                          () =>
                          {
                              _CurrWriteAttempt = 0;
                              _WriteTimestamp = null;
                              _CommandCurrent = null;
                              _WriteReplyTimeout = _WriteReplyTimeoutDefaultMs;
                              _WriteRetries = _WriteRetriesDefault;
                              LIB_I(true, $"Finalized request");
                          }))
            {
                LIB_ERR(true, "Can't safe request finalization");
            }
        }

        /// <summary>
        /// Finalize current frame and restart for next frame
        /// </summary>
        private void FinalizeCurrentFrame()
        {
            // Keeps the current request but clears the timer and attempt count, so each frame of a
            // multi-frame reply gets its own timeout and retries.
            if (!SafeLock(_CmdCurrentLocker, 500,
                          () =>
                          {
                              _CurrWriteAttempt = 0;
                              _WriteTimestamp = null;
                              _WriteReplyTimeout = _WriteReplyTimeoutDefaultMs;
                              _WriteRetries = _WriteRetriesDefault;
                              LIB_I(true, $"Finalized frame");
                          }))
            {
                LIB_ERR(true, "Can't safe frame finalization");
            }
        }


        private void SlowDownFrameRate()
        {
            // Steps the sleep from 30 to 200 to 400 ms; at 400 or any other value nothing changes
            // and no request is sent.
            LIB_ERR(true, "Current BLE sleep time=" + BLE_BLAST_INTERPACKET_SLEEP_TIME_MS);
            bool needToUpdate = false;
            if (BLE_BLAST_INTERPACKET_SLEEP_TIME_MS == 30)
            {
                BLE_BLAST_INTERPACKET_SLEEP_TIME_MS = 200;
                needToUpdate = true;
            }
            else if (BLE_BLAST_INTERPACKET_SLEEP_TIME_MS == 200)
            {
                BLE_BLAST_INTERPACKET_SLEEP_TIME_MS = 400;
                needToUpdate = true;
            }
            //Sending command with timeout of 1000 right after the current one and continue decoding
            if (needToUpdate)
            {
                LIB_W(true, "Decode.Decobs. Setting BLE sleep time=" + BLE_BLAST_INTERPACKET_SLEEP_TIME_MS);
                // The request carries the new sleep value and gets a fixed 1000 ms timeout, which
                // AddRequestAt keeps because it is not zero.
                Request req = Request.New(CommandConstants.BATTERY_INFO(BLE_BLAST_INTERPACKET_SLEEP_TIME_MS), "", CommunicationEnums.e_AnalyzerSessionPath.Xml);
                req.TimeoutMs = 1000;

                // Position 1 puts it behind the next queued request: a queue [A, B] becomes [A,
                // req, B], and with one or no queued entries it is appended.
                AddRequestAt(req, false, 1);

                LIB_W(false, "Enqueued ", req.GetNextFrameOriginal());

                // Setting attempts to the limit makes the current request fail on its next timeout
                // instead of retrying at the old rate.
                _CurrWriteAttempt = _WriteRetries; //to force fail the current pkg so we can receive repsonse with the new interpacket sleep time
            }
        }
    }
}
