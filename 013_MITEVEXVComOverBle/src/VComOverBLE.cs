/*
 * Adapts an IBleManager to the IVCom interface. Scan, connect and status calls are forwarded to
 * the manager, and its status and error values are recast to the VCom enums by numeric value.
 * Outgoing commands are split into MTU-sized packets and written one at a time, with pauses
 * between them and retries on failure. Incoming notifications collect in a receive buffer guarded
 * by a static lock and are cut into frames that end with two zero bytes; each complete frame goes
 * to ReceivedData. Two stopwatches, one restarted on any data and one on each complete frame, feed
 * IsPingable and IsAlive against per-layer timeouts.
 */
using MITEVEX.VCom;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using MITEVEX.Utility.Core;
using MITEVEX.BLE.Core;

namespace MITEVEX.VComOverBle
{
    /// <summary>
    /// Class VComOverBLE
    /// </summary>
    public class VComOverBLE : IVCom, IDisposable
    {
        /// <summary>
        /// Static, so every instance shares this one lock, and ClearBuffer and BleDataReceived are
        /// serialized across all instances.
        /// </summary>
        static protected object _RxFrameLocker = new object();
        protected IBleManager _BleManager;
        /// <summary>
        /// Holds the frame being assembled. Each completed frame is handed off and the field is
        /// replaced with an empty array, so between notifications it holds at most one partial
        /// frame.
        /// </summary>
        protected byte[] _RxFrame;
        /// <summary>
        /// Restarted whenever a full frame completes, and in derived classes on other link events;
        /// IsAlive reads it.
        /// </summary>
        protected Stopwatch _KeepAliveTimer;
        /// <summary>
        /// Restarted on every non-empty notification; IsPingable reads it.
        /// </summary>
        protected Stopwatch _PingableTimer;

        /// <summary>
        /// Multiplier for the pause between packets, kept between 1 and 3. The shown code only ever
        /// increments it on write failures, so a raised value persists into later WriteData calls.
        /// </summary>
        byte _WriteDelayFactor = 1;
        /// <summary>
        /// Tries used for the current packet; set to 1 at the start of each WriteData call and
        /// after every successful packet.
        /// </summary>
        byte _WriteAttempts;
        protected bool _Disposed = false;

        public VComOverBLE(IBleManager bleManager)
        {
            _BleManager = bleManager;
            // Assignment replaces any handlers already on the manager; Dispose removes them again.
            _BleManager.StatusChanged = BleStatusChanged;
            _BleManager.ReceivedData = BleDataReceived;
            _RxFrame = new Byte[0];
            _KeepAliveTimer = Stopwatch.StartNew();
            _PingableTimer = Stopwatch.StartNew();
        }

        // Implementazione : Diposable pattern methods
        public void Dispose()
        {
            VCOM_D("[DISPOSE]");
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Guarded by _Disposed, so repeat calls do nothing. Only the disposing path releases
        /// anything; when called from the finalizer it just sets the flag. Afterwards the manager
        /// and timers are null, so members that dereference them directly, such as ScanStart,
        /// WriteData or PrintBleSupported, throw if called.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed) return;

            if (disposing)
            {
                try
                {
                    VCOM_D("[DISPOSING]");

                    if (_BleManager != null)
                    {
                        _BleManager.StatusChanged -= BleStatusChanged;
                        _BleManager.ReceivedData -= BleDataReceived;
                        _BleManager?.DisposeDelegate();
                        _BleManager = null;
                    }

                    Array.Resize(ref _RxFrame, 0);
                    _RxFrame = null;
                    _KeepAliveTimer?.Stop();
                    _KeepAliveTimer = null;
                    _PingableTimer?.Stop();
                    _PingableTimer = null;
                }
                catch (Exception ex)
                {
                    VCOM_E("dispose failed", ex);
                }
            }

            _Disposed = true;
        }

        ~VComOverBLE()
        {
            Dispose(false);
        }
        // Fine Implementazione

        public void DisposeDelegate()
        {
            Dispose();
        }



        public string Version => _BleManager?.Version ?? "";
        public virtual e_VComLayer Layer => e_VComLayer.Bluetooth;
        /// <summary>
        /// Values map by number: the manager status's byte value becomes the VCom status. With no
        /// manager, both Status and Errors read as 0.
        /// </summary>
        public e_VComStatus Status => (e_VComStatus)(byte)(_BleManager?.Status ?? 0);

        public e_VComErrors Errors => (e_VComErrors)(byte)(_BleManager?.Errors ?? 0);

        public Action<e_VComStatus> StatusChanged
        {
            get;
            set;
        }


        public bool IsOpen => Status == e_VComStatus.Connected;
        /// <summary>
        /// True while a complete frame or other keep-alive event arrived within the layer's connect
        /// timeout; false after disposal, once the timer is null.
        /// </summary>
        public bool IsAlive => _KeepAliveTimer != null && _KeepAliveTimer.ElapsedMilliseconds < LayerUtility.ConnectTimeoutMS(Layer);
        /// <summary>
        /// True when the link is still alive but nothing at all has arrived for longer than the
        /// layer's ping timeout.
        /// </summary>
        public bool IsPingable => IsAlive && _PingableTimer.ElapsedMilliseconds > LayerUtility.PingTimeoutMS(Layer);

        public Action<string> DeviceFound
        {
            // The callback is stored on the manager itself. After disposal the getter returns null
            // and the setter is ignored.
            get => _BleManager?.DeviceFound;
            set
            {
                if (_BleManager != null) _BleManager.DeviceFound = value;
            }
        }
        public string CurrentDevice => _BleManager?.CurrentDevice ?? "";


        /// <summary>
        /// Scansione dispositivi BLE tramite adapter
        /// </summary>
        /// <param name="timeoutMs">Timeout scansione</param>
        /// <returns></returns>
        public int ScanStart(int timeoutMs)
        {
            return _BleManager.ScanStart(timeoutMs);
        }


        public void ScanStop()
        {
            _BleManager.ScanStop();
        }


        /// <summary>
        /// Avvia scansione + connessione BLE
        /// </summary>
        /// <param name="deviceName">Nome dispositivo target</param>
        /// <param name="scanTimeoutMs">Timeout scansione in ms</param>
        /// <param name="connectTimeoutMs">Timeout connessione in ms</param>
        /// <returns>Ritorna :  0 = processo di connessione avviato , 1 = dispositivo  non trovato entro timeout, 2 = errore Adapter non avviato,  3 = Device già in connessione</returns>
        public virtual int ConnectStart(string deviceName, int scanTimeoutMs, int connectTimeoutMs, int serialPortRWTimeoutMs = 0)
        {
            return _BleManager.ConnectStart(deviceName, scanTimeoutMs, connectTimeoutMs);
        }


        public virtual void ConnectStop()
        {
            _BleManager.ConnectStop();
        }


        /// <summary>
        /// Invia dati al dispositivo connesso
        /// </summary>
        /// <param name="command">Dati da inviare</param>
        /// <returns>Ritorna i byte effettivamente inviati</returns>
        public virtual async Task<int> WriteData(byte[] command)
        {
            _WriteAttempts = 1;

            int mtu = _BleManager.MTU;
            // Packet count is the ceiling of length over MTU: 50 bytes with MTU 20 gives 2 full
            // packets plus 1 partial, so 3.
            int packtsCount = command.Length / mtu + (command.Length % mtu > 0 ? 1 : 0);
            string log = $"Write:MTU:{mtu},pks:{packtsCount}";
            int sleepMs = 50;

            // A manager version string containing "W10" raises the base pause to 200 ms; the pause
            // is then multiplied by _WriteDelayFactor.
            if (Version.Contains("W10"))
                sleepMs = 200;

            // How far the last packet's start is pulled back after the remainder was split in two.
            int negativeOffsetForStartInLastPacket = 0;
            for (int i = 0; i < packtsCount; i++)
            {
                int start = i * mtu;
                start -= negativeOffsetForStartInLastPacket;
                int packtLen = Math.Min(mtu, command.Length - start);
                // When between one and two MTUs remain, they go as two halves instead of a full
                // packet plus a tiny one. Trace with MTU 20 and 50 bytes: packet 0 covers bytes 0
                // to 19. At start 20, 30 bytes remain, so packet 1 is 15 bytes and the offset
                // becomes 5. Packet 2 then starts at 40-5=35 and takes the last 15 bytes.
                if (command.Length - start < mtu * 2 && command.Length - start > mtu)
                {
                    //  se questo packet è l'ultimo e sparerebbe la sua dimensione in altri 2 packet, si ridimensiona a 2 packet di dimensione divisa per 2
                    packtLen = (command.Length - start) / 2;
                    negativeOffsetForStartInLastPacket = mtu - packtLen;
                }
                byte[] packt = new Byte[packtLen];
                Array.Copy(command, start, packt, 0, packtLen);

                // Invio del pacchetto
                int wr = await _BleManager.WriteData(packt, 500);
                log += $"|[{i}]@{start}x{packtLen}={wr}";
                Array.Resize(ref packt, 0);
                packt = null;

                // A zero result counts as failure. Each packet gets up to three writes; each
                // failure raises the delay factor (up to 3), and i-- repeats the same index. If
                // start equals i*mtu, this packet was not the shifted last packet, so the offset
                // is cleared and a failed split is recomputed from scratch. A failed shifted
                // packet keeps its offset and start.
                if (wr == 0)
                {
                    if (_WriteAttempts < 3)
                    {
                        _WriteAttempts++;
                        if (_WriteDelayFactor < 3)
                            _WriteDelayFactor++;
                        VCOM_W($"error writing packet[{i}]: retry={_WriteAttempts} delay={_WriteDelayFactor}");
                        if (start == i * mtu)
                            negativeOffsetForStartInLastPacket = 0;
                        i--;
                    }
                    else
                    {
                        VCOM_W($"error writing packet[{i}]: {log}");
                        // Gives up after the third failed write of one packet; earlier packets
                        // have already been sent.
                        return 0;
                    }
                }
                else
                    _WriteAttempts = 1;

                if (i < packtsCount - 1) //  Non aspettare dopo l'ultimo pacchetto
                {
                    // The pause grows with failures: a 50 ms base with factor 3 gives 150 ms.
                    // Thread.Sleep blocks the current thread, not just this task.
                    int slpMs = sleepMs * _WriteDelayFactor;
                    log += $"<Slpz:{slpMs}>";
                    System.Threading.Thread.Sleep(slpMs);
                }
            }

            if (packtsCount > 1)
                VCOM_DS(log);
            // Success returns the full command length, not the byte counts the manager reported.
            return command.Length;
        }

        public Action<byte[]> ReceivedData { get; set; }



        /// <summary>
        /// True only when the Print bit is set in the manager's feature flags.
        /// </summary>
        public bool PrintBleSupported => (_BleManager.Features & e_BleFeatureSupport.Print) == e_BleFeatureSupport.Print;

        /// <summary>
        /// Cancella il buffer di ricezione
        /// </summary>
        public void ClearBuffer()
        {
            // Waits at most 100 ms for the shared lock. When SafeLock reports failure, only a
            // warning is logged.
            if (!SafeLock(_RxFrameLocker, 100, () =>
            {
                Array.Resize(ref _RxFrame, 0);
            }))
                VCOM_W("buffer cleaning lock failed");
        }



        /// <summary>
        /// Forwards manager status changes to the VCom subscriber, if any, by numeric value.
        /// </summary>
        protected void BleStatusChanged(e_BLEStatus bleStatus)
        {
            StatusChanged?.Invoke((e_VComStatus)(byte)bleStatus);
        }

        /// <summary>
        /// Rebuilds frames ending in two consecutive zero bytes from notifications of any size,
        /// under the shared lock with a 100 ms wait. ReceivedData is invoked inside the lock with
        /// the buffer array itself. The Array.Resize that follows puts a new empty array in the
        /// field, so the subscriber's array is not changed afterwards.
        /// </summary>
        protected virtual void BleDataReceived(byte[] data)
        {
            if (!SafeLock(_RxFrameLocker, 100, () =>
            {
                if (data != null && data.Length > 0)
                {
                    int dataLen = data.Length;
                    _PingableTimer.Restart();
                    VCOM_D("received data.len=" + dataLen + ", rxBuffer.len=" + _RxFrame.Length);
                    // A one-byte notification is appended, and the frame closes if the buffer now
                    // ends in 0,0.
                    if (dataLen == 1)
                    {
                        int rxCurrentLen = _RxFrame.Length;
                        Array.Resize(ref _RxFrame, rxCurrentLen + 1);
                        Array.Copy(data, 0, _RxFrame, rxCurrentLen, 1);
                        rxCurrentLen = _RxFrame.Length;
                        if (rxCurrentLen >= 2 && _RxFrame[rxCurrentLen - 2] == 0 && _RxFrame[rxCurrentLen - 1] == 0)
                        {
                            ReceivedData?.Invoke(_RxFrame);
                            Array.Resize(ref _RxFrame, 0);
                            _KeepAliveTimer.Restart();
                        }
                    }
                    else
                    {
                        //  1 notify può contenere più dati, fino a 2 frame compreso l'ultimo incompleto
                        int lastFrameEndStart = -1;
                        // A buffered trailing zero followed by a leading zero here completes a frame.
                        if (_RxFrame.Length > 0 && _RxFrame[_RxFrame.Length - 1] == 0 && data[0] == 0)
                        {
                            int rxCurrentLen = _RxFrame.Length;
                            Array.Resize(ref _RxFrame, rxCurrentLen + 1);
                            _RxFrame[rxCurrentLen] = 0;
                            // Marks data[0] as consumed, so the loop skips a pair starting at
                            // index 0 and later copies begin at index 1.
                            lastFrameEndStart = 0;
                            ReceivedData?.Invoke(_RxFrame);
                            Array.Resize(ref _RxFrame, 0);
                            _KeepAliveTimer.Restart();
                        }
                        // Scans each adjacent pair. lastFrameEndStart is the index of the last
                        // consumed byte (-1 when none), so copies start one past it. Trace
                        // [5,0,0,7,8]: at i=1 the pair 0,0 appends [5,0,0] to any buffered bytes,
                        // emits the frame and sets lastFrameEndStart=2. At i=3, the penultimate
                        // index, the tail [7,8] is buffered for the next notification.
                        for (int i = 0; i < dataLen - 1; i++)
                        {
                            if (!(i == 0 && lastFrameEndStart == 0) && data[i] == 0 && data[i + 1] == 0)
                            {
                                int rxCurrentLen = _RxFrame.Length;
                                int subPacketLen = i + 2 - (lastFrameEndStart + 1);
                                Array.Resize(ref _RxFrame, rxCurrentLen + subPacketLen);
                                Array.Copy(data, lastFrameEndStart + 1, _RxFrame, rxCurrentLen, subPacketLen);
                                lastFrameEndStart = i + 1;
                                ReceivedData?.Invoke(_RxFrame);
                                Array.Resize(ref _RxFrame, 0);
                                _KeepAliveTimer.Restart();
                            }
                            else if ((i + 2) == dataLen) //  Penultimo dato
                            {
                                // Reached only at the last pair when it is not a terminator. The
                                // unconsumed tail, including a lone trailing zero, stays in the
                                // buffer so the next notification can complete the frame.
                                int rxCurrentLen = _RxFrame.Length;
                                int subPacketLen = dataLen - (lastFrameEndStart + 1);
                                Array.Resize(ref _RxFrame, rxCurrentLen + subPacketLen);
                                Array.Copy(data, lastFrameEndStart + 1, _RxFrame, rxCurrentLen, subPacketLen);
                            }
                        }
                    }
                }
                else
                {
                    // Null or empty notifications also discard any partial frame.
                    VCOM_W("received wrong data, data.len=" + data?.Length + ", rxBuffer.len=" + _RxFrame.Length);
                    Array.Resize(ref _RxFrame, 0);
                }
            }))
                VCOM_W("data received lock failed");
        }


        /// <summary>
        /// Delegates to the utility lock helper; callers test its bool result to log lock failures.
        /// </summary>
        protected bool SafeLock(object locker, int timeoutMs, Action action)
        {
            return MITEVEX.Utility.Core.Utility.SafeLocker(locker, timeoutMs, action);
        }


        /// <summary>
        /// Each log helper prefixes the calling member's name, which CallerMemberName supplies, and
        /// passes the message and any packet to Logger.
        /// </summary>
        protected virtual void VCOM_DS(string message, byte[] pack = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "VCOM_OBLE_DS")
        {
            Logger.DS($"{caller}: {message}", pack);
        }
        protected virtual void VCOM_D(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "VCOM_OBLE_D")
        {
            Logger.D($"{caller}: {message}");
        }
        protected virtual void VCOM_E(string message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "VCOM_OBLE_E")
        {
            Logger.E($"{caller}.{message}", ex );
        }
        protected virtual void VCOM_W(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "VCOM_OBLE_W")
        {
            Logger.W($"{caller}.{message}");
        }
    }
}
