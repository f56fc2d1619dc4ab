using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using MITEVEX.Lang;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using EllaLio.Core.Communication.PM;
using EllaLio.Core.Data.Models;

// ReSharper disable once CheckNamespace
namespace EllaLio.Core.Communication
{
    /// <summary>
    ///     You can use this class in asyn or sync communications
    ///     to analyzer and PM. Note: most of the properties become null
    ///     or the whole thing is useless once command with ACK support
    ///     has been sent.
    /// </summary>
    public partial class Request
    {
        private int _WaitAsyncTimeoutMs;
        private int _KeepAliveMs { get; set; }
        public List<byte[]> FramesOriginal { get; private set; }

        /// <summary>
        ///     First frame hexed and ready for logs, use only once sent.
        /// </summary>
        public string FramesOriginalForLog => FramesOriginal?.Count > 0
            ? Utility.Stringify(FramesOriginal?[0], 14)
            : "NULL";

        public List<byte[]> Frames { get; private set; }
        private ushort? LastFrameSent { get; set; }
        public bool ProtocolHasAckSupport { get; private set; }
        public byte[] FrameAck { get; private set; }
        public byte[] FrameAckRaw { get; private set; }
        public List<byte[]> Responses { get; private set; }

        /// <summary>
        ///     Does not wait for any frame to come back, just returns the first one forever
        ///     and it is non-sense if the communication is async.
        /// </summary>
        public byte[] FirstResponse => Responses?.Count > 0 ? Responses[0] : null;

        /// <summary>
        ///     Append this to the command request as suffix to distinguish
        ///     different requests sent to same logger (for logging purposes).
        /// </summary>
        public string CRCAddon { get; set; }

        /// <summary>
        ///     The communicator will reply on this object once the answer is ready (if set so).
        /// </summary>
        public bool IsAsync { get; private set; }

        /// <summary>
        ///     Choose whether session to analyzer is via CSV (protocol_v1) or XML (protocol_v2).
        /// </summary>
        public CommunicationEnums.e_AnalyzerSessionPath SessionPath { get; private set; }

        /// <summary>
        ///     Callback called with the buffer received. If this is set, the Wait() on this
        ///     object is suitable to be used waiting for Done (with out without this). But
        ///     you need to use the Wait if you do not set this callback to receive the response.
        /// </summary>
        public Callback Action { private get; set; }

        /// <summary>
        ///     Callback for failed request, will be called passing together the request and the reason of
        ///     the failure. Like timeout, retries etc.
        /// </summary>
        public CallbackFail ActionFail { private get; set; }

        /// <summary>
        ///     Use this to communicate output status, for ex "100/5000", FirmwareUpdate #4 i.e.
        /// </summary>
        public Action<(int Current, string Data)> ProgressCallback { get; internal set; }

        /// <summary>
        ///     OS Timeout for single transaction in milliseconds between sending last bytes and
        ///     receiving back the last byte from target device.
        /// </summary>
        public int TimeoutMs { get; set; }

        /// <summary>
        ///     How many times try again before failing the request.
        /// </summary>
        public int Retries { get; set; }

        /// <summary>
        ///     Use this to set your own private data and wait for the processor
        ///     of communication to handle them just sent. Since the setter
        ///     and getter of the communicator will be the same, it should
        ///     accept this private data and set it to the request without modifying
        ///     anything.
        /// </summary>
        public object UserState { get; set; }

        /// <summary>
        ///     At the moment of reception of an abort transaction message
        ///     we put an object here.
        /// </summary>
        public object BroadcastMessage { get; set; }

        /// <summary>
        ///     If the caller should receive CRC errors (default false).
        ///     This is to make the decoder pass CRC errors when its type
        ///     is CSV.
        /// </summary>
        public bool CRCErrors { get; private set; }

        /// <summary>
        ///     Reset this before sending the request and then wait on this
        ///     semaphore once sent. Also continuously
        ///     check request finished and cancelation status, ping analyzer
        ///     and cancel request if requested.
        /// </summary>
        private SemaphoreSlim EndSemaphore { get; set; }

        /// <summary>
        ///     The error reported if any.
        /// </summary>
        private Exception Errors { get; set; }

        public string Error => Errors?.ToString();

        /// <summary>
        ///     Access CommandId even when Frames are null.
        /// </summary>
        public byte CmdId { get; }

        public Request() : this((byte[])null, "", CommunicationEnums.e_DeviceFamily.Analyzer) { }
        public Request(byte[] command, string addon = "", CommunicationEnums.e_DeviceFamily family = CommunicationEnums.e_DeviceFamily.Analyzer)
            : this(command == null ? null : new List<byte[]>() { command }, addon, family) { }
        public byte[] Command
        {
            get
            {
                // Reading Command with no frames returns null instead of throwing.
                if (FramesOriginal.Count > 0)
                {
                    return FramesOriginal[0];
                }
                return null;
            }
            set
            {
                // Setting Command throws away every frame already present and keeps only the new
                // one; the message only logs, it does not stop the overwrite.
                if (FramesOriginal.Count > 0) Console.Error.WriteLine("NO OVERRIDE FOR COMMAND RETRO");
                FramesOriginal = new List<byte[]>();
                FramesOriginal.Add(value);
            }
        }
        public Request(List<byte[]> frames = null, string addon = "", CommunicationEnums.e_DeviceFamily family = CommunicationEnums.e_DeviceFamily.Analyzer)
        {
            // A null list becomes empty so Count checks below never throw; the list passed in is
            // kept, not copied, so later edits by the caller show up here.
            FramesOriginal = frames ?? [];
            Frames = null;
            LastFrameSent = null;
            // Only the PM family uses per-part acknowledgements; analyzer requests never wait for
            // an ack.
            ProtocolHasAckSupport = family == CommunicationEnums.e_DeviceFamily.PM;
            FrameAck = null;
            Responses = null;
            CRCAddon = addon;
            IsAsync = false;
            TimeoutMs = 0;
            Retries = 0;
            CRCErrors = false;
            EndSemaphore = null;
            Errors = null;
            CmdId = 0x00;
            // CmdId keeps the first byte of the first frame, so it stays readable after Frames is
            // cleared or replaced; with no frames or an empty first frame it stays 0x00.
            if (FramesOriginal?.Count > 0 && FramesOriginal[0].Length > 0)
            {
                CmdId = FramesOriginal[0][0];
            }
        }

        public static Request New(byte[] cmd, string addon = "", CommunicationEnums.e_AnalyzerSessionPath sessionPath = CommunicationEnums.e_AnalyzerSessionPath.Xml)
        {
            var frames = cmd == null ? null : new List<byte[]>() { cmd };

            return New(frames, addon, sessionPath);
        }

        public static Request New(List<byte[]> frames, string addon = "", CommunicationEnums.e_AnalyzerSessionPath sessionPath = CommunicationEnums.e_AnalyzerSessionPath.Xml)
        {
            var ret = new Request(frames, addon)
            {
                SessionPath = sessionPath
            };

            return ret;
        }

        public static Request NewAsync(byte[] cmd, string addon = "", CommunicationEnums.e_DeviceFamily family = CommunicationEnums.e_DeviceFamily.Analyzer)
        {
            var frames = cmd == null ? null : new List<byte[]>() { cmd };

            return NewAsync(frames, addon, family);
        }

        public static Request NewAsync(List<byte[]> frames, string addon = "", CommunicationEnums.e_DeviceFamily family = CommunicationEnums.e_DeviceFamily.Analyzer)
        {
            // Only async requests get a Responses list and a semaphore; without them Done cannot
            // collect data and WaitAsync returns false at once.
            var ret = new Request(frames, addon, family)
            {
                IsAsync = true,
                Responses = [],
                EndSemaphore = new SemaphoreSlim(0, 1)
            };

            return ret;
        }

        /// <summary>
        /// Modifes the frames by setting privilege to all
        /// frames that could be in the this request.
        /// </summary>
        public static Request PmNewAsync(List<byte[]> frames, (CommunicationEnums.e_CommandPrivilege Privilege, string Key)? privilege)
        {
            // With no privilege given, every frame gets OPERATOR and an empty key, and the key
            // becomes the log suffix.
            var priv = privilege ?? (CommunicationEnums.e_CommandPrivilege.OPERATOR, "");

            foreach (byte[] frame in frames)
            {
                // Frames are changed in place, so the caller's arrays carry the new flag byte
                // afterwards.
                frame.PmSetFlag(privilege: priv.Privilege);
            }

            return NewAsync(frames, priv.Key, CommunicationEnums.e_DeviceFamily.PM);
        }

        /// <summary>
        ///     On receive of a chunk of response, reset the wait with range of _WaitAsyncTimeoutMs.
        ///     If the client wants.
        /// </summary>
        public void KeepAlive()
        {
            D($"Keepalive {_KeepAliveMs}={_WaitAsyncTimeoutMs}");
            // Starts the countdown again from the full timeout given to WaitAsync, so a long reply
            // that keeps arriving in parts does not time out partway.
            _KeepAliveMs = _WaitAsyncTimeoutMs;
        }

        public int KeepAliveGet => _KeepAliveMs;

        private void I(string log, [System.Runtime.CompilerServices.CallerMemberName] string caller = "I")
        {
            Logger.IS($"Request.{caller}{this}: {log} | {FramesOriginalForLog}", null);
        }

        private void D(string log, [System.Runtime.CompilerServices.CallerMemberName] string caller = "I")
        {
            Logger.DS($"Request.{caller}{this}: {log} | {FramesOriginalForLog}", null);
        }

        /// <summary>
        /// Wait for the request done with such timeout or
        /// cancel token.
        /// </summary>
        /// <param name="timeoutMs">Max timeout to finish, meanwhile check
        /// the cancel token, and its keep alive</param>
        /// <param name="cancelToken">Cancel the wait</param>
        /// <returns>True if done, false if timeout or cancellation</returns>
        /// 
        public async Task<bool> WaitAsync(int timeoutMs, CancellationToken cancelToken)
        {
            D($"Start waiting, timeout={timeoutMs}");

            // Stored so that KeepAlive, called from another thread, can restart the countdown to
            // this same value.
            _WaitAsyncTimeoutMs = timeoutMs;
            _KeepAliveMs = timeoutMs;
            var start = Stopwatch.StartNew();
            var ret = false;

            const int TICK_MS = 1000;

            // The wait is split into one-second ticks so cancellation and KeepAlive are seen
            // between ticks; a 2500 ms timeout gives ticks at 2500, 1500 and 500 left, about 3 s
            // in all.
            while (_KeepAliveMs > 0 && !cancelToken.IsCancellationRequested && EndSemaphore != null)
            {
                // A cancelled token makes this await throw OperationCanceledException instead of
                // returning false.
                ret = await EndSemaphore.WaitAsync(TICK_MS, cancelToken).ConfigureAwait(false);

                D($"Still waiting={_KeepAliveMs}/elapsed={start.ElapsedMilliseconds}ms. Done={ret}");

                if (ret)
                {
                    break;
                }

                // Only this loop reads and counts down the value; KeepAlive can write it from
                // another thread at the same time, with no lock.
                _KeepAliveMs -= TICK_MS;
            }

            D($"Waiting is over. Done:{ret}. Cancelled:{cancelToken.IsCancellationRequested}");

            return ret;
        }

        public void Done(byte[] data, bool last)
        {
            // Every part is kept in order of arrival, so PmGetPayload can join them later.
            Responses?.Add(data);
            // A later good part clears an error set earlier by GenericException.
            Errors = null;
            Action?.Invoke(data, this);

            // The semaphore is released only for the last part, so earlier parts never end the
            // wait.
            if (EndSemaphore != null & last)
                EndSemaphore.Release();
        }

        public void Fail(string errorDescription)
        {
            // Partial data is dropped so a failed request never looks like a partial success.
            Responses?.Clear();
            Errors = new Exception(errorDescription);
            ActionFail?.Invoke(errorDescription, this);
            // A failure also ends the wait; callers must look at Error, because WaitAsync returns
            // true here as well.
            EndSemaphore?.Release();
        }

        internal void GenericException(Exception ex)
        {
            if (ex != null)
                Errors = ex;
        }
        public byte[] GetNextFrameOriginal()
        {
            // The frame after the last acknowledged one; before any ack this is index 0.
            var next = NextFrameIndex();

            if (FramesOriginal != null && next < FramesOriginal.Count)
            {
                return FramesOriginal[next];
            }

            return null;
        }
        /// <summary>
        /// Frames need to be set once we know exactly how many in the ISO buffer.
        /// </summary>
        public bool SetFrames(List<byte[]> cobsFrames)
        {
            // The count must match the original frames one to one, because both lists are indexed
            // with the same frame counter.
            Frames = cobsFrames ?? [];

            return FramesOriginal.Count == Frames.Count;
        }

        public byte[] GetNextFrame()
        {
            var next = NextFrameIndex();

            if (Frames != null && next < Frames.Count)
            {
                return Frames[next];
            }

            return null;
        }

        /// <summary>
        /// Once went back the last part of this request,
        /// use it to report we are still waiting for an ack
        /// because do not report <see cref="Done"/> method yet.
        /// </summary>
        /// <returns></returns>
        public bool WaitingAck()
        {
            if (ProtocolHasAckSupport)
            {
                // Still waiting while frames remain after the last acked one; with no ack yet,
                // index 0 is used, so a single-frame request never waits.
                return (LastFrameSent ?? 0) < Frames.Count - 1;
            }

            return false;
        }

        /// <summary>
        /// Interpretation of the frame ack up to the family and layer
        /// caller. This is just a storage.
        /// </summary>
        /// <param name="cobsAck">Frame ack encoded</param>
        /// <param name="rawAck">Frame ack raw</param>
        public void SetFrameAck(byte[] cobsAck, byte[] rawAck)
        {
            FrameAck = cobsAck;
            FrameAckRaw = rawAck;
        }

        /// <summary>
        /// In case of device busy, better to reset the flag
        /// such that do not handle the ack again if sent later.
        /// </summary>
        public void ResetFrameAck()
        {
            // An empty array instead of null marks that there is no ack to handle.
            FrameAck = [];
        }

        /// <summary>
        /// Get a handshake on the last sent frame ids. Since the semaphore
        /// has a concurrency of 1, this handshake should be perfect.
        /// </summary>
        public void Ack(ushort acked)
        {
            var sent = NextFrameIndex();

            // Part numbers count down to 0 on the last frame, so the ack for frame index sent must
            // carry Frames.Count - 1 - sent; with 3 frames, frame 0 is acked with 2.
            if (sent + acked == Frames.Count - 1)
            {
                FrameSentIndexIncrease();
                return;
            }

            // A wrong ack only logs and leaves the counter unchanged, so the same frame stays the
            // next one.
            Logger.W($"LIB CMD | acked wrong frame, sent={sent}/acked={acked}");
        }

        /// <summary>
        /// Only the first frame of an analyzer request is changed; an index past its end is skipped
        /// without an error.
        /// </summary>
        public Request Set(int index, byte value, CommunicationEnums.e_DeviceFamily family = CommunicationEnums.e_DeviceFamily.Analyzer)
        {
            if (family == CommunicationEnums.e_DeviceFamily.Analyzer)
            {
                if (FramesOriginal.Count > 0 && FramesOriginal[0].Length > index)
                {
                    FramesOriginal[0][index] = value;
                }
            }

            return this;
        }

        public Request SetInt(int index, int value, CommunicationEnums.e_DeviceFamily family = CommunicationEnums.e_DeviceFamily.Analyzer)
        {
            if (family == CommunicationEnums.e_DeviceFamily.Analyzer)
            {
                if (FramesOriginal.Count > 0 && FramesOriginal[0].Length > index + 1)
                {
                    // Only the two low bytes of the int are written, in BitConverter byte order
                    // (little-endian on common platforms); higher bytes are dropped.
                    var bb = BitConverter.GetBytes(value);
                    FramesOriginal[0][index] = bb[0];
                    FramesOriginal[0][index + 1] = bb[1];
                }
            }

            return this;
        }


        public Request SetPrivilege(CommunicationEnums.e_CommandPrivilege privilege, CommunicationEnums.e_DeviceFamily family = CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer layer = e_VComLayer.COBS)
        {
            for (var i = 0; i < FramesOriginal.Count; i++)
            {
                FramesOriginal[i].SetPrivilege(privilege, family, layer);
            }

            return this;
        }

        public void SetCRCErrors()
        {
            CRCErrors = true;
        }

        public void ResetCRCErrors()
        {
            CRCErrors = false;
        }

        /// <summary>
        /// Extract the response from a buffer sent, since it may be the case the buffer
        /// contains the header also. Zero if not found. Basing decision on the last frame
        /// sent.
        /// </summary>
        /// <param name="commandIdIndex">Should be >= 1 always</param>
        public byte ResponseFunctionCode(int commandIdIndex)
        {
            // Only the last response is read; commandIdIndex must be inside that response, since
            // only a length over 1 is checked.
            if (Responses is {Count: > 0} && Responses[^1].Length > 1)
            {
                return Responses[^1][commandIdIndex];
            }

            return 0;
        }

        public (bool, byte Response) Success(CommunicationEnums.e_DeviceFamily family, e_VComLayer layer)
        {
            var lastFrame = LastFrameSent ?? 0;

            var index = CommunicationUtils.ProtocolCommandIdIndex(family, layer);

            var responseFunctionCode = ResponseFunctionCode(index);

            // Success needs no error and the reply's function code at the family/layer index to
            // equal the byte at that index in the last acked original frame.
            var result = string.IsNullOrEmpty(Error) &&
                              lastFrame < FramesOriginal.Count &&
                              index < FramesOriginal[lastFrame].Length &&
                              responseFunctionCode == FramesOriginal[lastFrame][index];

            return (result, responseFunctionCode);
        }

        private void FrameSentIndexIncrease()
        {
            // The counter wraps to 0 after 65535.
            LastFrameSent = !LastFrameSent.HasValue ? (ushort)0 : (ushort)(LastFrameSent.Value + 1);
            Logger.I($"LIB CMD | sent frame {LastFrameSent + 1}/{Frames.Count}");

            if (LastFrameSent >= Frames.Count)
            {
                Logger.W($"LIB CMD | something wrong with frame sent index, last={LastFrameSent}");
            }
        }

        private ushort NextFrameIndex()
        {
            var ret = !LastFrameSent.HasValue ?
                    0 :
                    LastFrameSent.Value + 1;

            return (ushort)ret;
        }

        public override string ToString()
        {
            return $"[{CmdId}|Async:{IsAsync}|Frames:{Frames?.Count}|Timeout:{TimeoutMs}|Retries:{Retries}|KeepAlive:{_KeepAliveMs}]";
        }

        public delegate void Callback(byte[] data, Request request);

        public delegate void CallbackFail(string reason, Request request, Exception ex = null, H2PeriodicStats h2Stats = null);
    }

}
