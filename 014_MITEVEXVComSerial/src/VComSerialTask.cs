/*
 * Serial-port IVCom transport that queues outgoing commands and uses one background loop to both
 * write them and read incoming bytes. ConnectStart drops any previous port, waits for an old loop
 * to finish, builds a new 115200-baud 8N1 port, starts the loop and then opens the port. The loop
 * keeps running while _SerialPort is non-null, so ConnectStop and a failed Open end it by nulling
 * that field. Each chunk of received data restarts the keep-alive stopwatch, which IsAlive and
 * IsPingable compare with the layer's timeouts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;

namespace MITEVEX.VComSerial;

[Obsolete("Experimental")]
public class VComSerialTask : IVCom
{
    SerialPort? _SerialPort = null;
    private const Parity PARITY = Parity.None;
    private int BAUD = 115200;
    private int DATA_BIT = 8;
    private const StopBits STOP_BITS = StopBits.One;
    /// <summary>
    /// Pause between loop iterations, on top of any waiting done inside the write step.
    /// </summary>
    readonly int SERIAL_PORT_SEND_RECEIVE_POLL_MS = 10;
    private e_VComStatus _StatusRO = e_VComStatus.Closed;
    /// <summary>
    /// Filled by WriteData on caller threads and drained by the background loop; the concurrent
    /// queue lets both sides work without a lock.
    /// </summary>
    readonly ConcurrentQueue<byte[]> _Commands;
    Task? _TaskSendRcv;
    /// <summary>
    /// Started in the constructor, so IsAlive reports true from creation until the connect timeout
    /// passes without received data.
    /// </summary>
    Stopwatch _KeepAliveTimer;

    public VComSerialTask() : base()
    {
        CurrentDevice = "";
        _Commands = new ConcurrentQueue<byte[]>();
        _KeepAliveTimer = Stopwatch.StartNew();
    }

    /// <summary>
    /// Lists port names without duplicates by removing a trailing non-digit character, so "COM3x"
    /// becomes "COM3" and merges with a plain "COM3" entry.
    /// </summary>
    public static string[] GetSerialPorts()
    {
        List<string> SerialPorts = new List<string>();
        string[] serialPorts = SerialPort.GetPortNames();
        string prt;

        if (serialPorts.Length > 0)
        {
            foreach (string portName in serialPorts)
            {
                prt = char.IsNumber(portName[portName.Length - 1]) ? portName : portName.Remove(portName.Length - 1);
                if (!SerialPorts.Contains(prt)) SerialPorts.Add(prt);
            }
        }

        return [.. SerialPorts];
    }

    public void DisposeDelegate()
    {
    }

    #region GENERIC
    public string Version => "V2.0.Serial";
    public e_VComLayer Layer => e_VComLayer.Serial;
    public e_VComStatus Status
    {
        get
        {
            return _StatusRO;
        }
        set
        {
            // Raises StatusChanged only on a real change, so setting the same status twice fires
            // the event once.
            if (_StatusRO != value)
            {
                _StatusRO = value;
                StatusChanged?.Invoke(_StatusRO);
            }
        }
    }
    public Action<e_VComStatus>? StatusChanged { get; set; }
    public Action<byte[]>? ReceivedData { get; set; }
    #endregion

    #region CONNECTION
    public bool IsOpen
    {
        get
        {
            if (_SerialPort == null) return false;
            return _SerialPort.IsOpen;
        }
    }

    public bool IsAlive
    {
        get
        {
            if (_KeepAliveTimer == null) return false;
            // True while the time since the last received data, or since construction, is under
            // the layer's connect timeout.
            return _KeepAliveTimer.ElapsedMilliseconds < LayerUtility.ConnectTimeoutMS(Layer);
        }
    }

    public bool IsPingable
    {
        get
        {
            // Pingable only inside a window: still alive, but silent for longer than the layer's
            // ping timeout.
            return IsAlive && _KeepAliveTimer.ElapsedMilliseconds > LayerUtility.PingTimeoutMS(Layer);
        }
    }

    public string PortName
    {
        get
        {
            if (_SerialPort == null) return "";
            return _SerialPort.PortName;
        }
    }

    public Action<string?>? DeviceFound { get; set; }

    /// <summary>
    /// Runs synchronously using the same name trimming as GetSerialPorts, and raises DeviceFound
    /// once per distinct name. Status goes to Scanning, then back to Closed before 0 is returned.
    /// </summary>
    public int ScanStart(int timeoutMs)
    {
        Status = e_VComStatus.Scanning;

        List<string> SerialPorts = new List<string>();
        string[] serialPorts = SerialPort.GetPortNames();
        string portName;

        if (serialPorts.Length > 0)
        {
            foreach (string prt in serialPorts)
            {
                portName = char.IsNumber(prt[prt.Length - 1]) ? prt : prt.Remove(prt.Length - 1);
                if (!SerialPorts.Contains(portName))
                {
                    SerialPorts.Add(portName);
                    DeviceFound?.Invoke(portName);
                }
            }
        }

        Status = e_VComStatus.Closed;

        return 0; //0 OK
    }

    public void ScanStop()
    {
        Status = e_VComStatus.Closed;
    }

    public string? CurrentDevice { get; private set; }
    public e_VComErrors Errors => e_VComErrors.NONE;
    public bool PrintBleSupported => true;

    public int ConnectStart(string portName, int bogusScanTimeoutMs, int bogusConnectTimeoutMs, int serialRWTimeoutMs)
    {
        Status = e_VComStatus.Connecting;

        CurrentDevice = portName; //We keep this here because it's used for logs etc.
        // The field is cleared before the old port is disposed, so a running loop sees null and
        // leaves its while condition.
        SerialPort? previousPort = _SerialPort;
        _SerialPort = null;
        previousPort?.Dispose();

        // A previous loop may still be running; waiting for it lets it see the null port and
        // exit before a new port is assigned.
        if (_TaskSendRcv != null)
        {
            E(true, "ConnectStart. Already running, wait to close...");
            // Blocks the caller until the old loop's finally clears _TaskSendRcv, so two loops
            // never share the new port.
            _TaskSendRcv?.Wait();
        }

        _SerialPort = new SerialPort(portName, BAUD, PARITY, DATA_BIT, STOP_BITS);
        _SerialPort.ReadTimeout = serialRWTimeoutMs; //From Android sample
        _SerialPort.WriteTimeout = serialRWTimeoutMs;
        _SerialPort.DtrEnable = true; //from Android Sample
        _SerialPort.RtsEnable = true; //from Android Sample

        // The loop starts before Open. Until the port is open, the IsOpen checks make each
        // iteration skip reading.
        _TaskSendRcv = Task.Run(TaskSendAndReceive);

        _SerialPort.ErrorReceived += _SerialPort_ErrorReceived;
        _SerialPort.PinChanged += _SerialPort_PinChanged;
        try
        {
            _SerialPort.Open();
        }
        catch
        {
            // On a failed Open, nulling the field stops the loop already started. The port is then
            // disposed, status becomes Error and the exception goes back to the caller.
            SerialPort failedPort = _SerialPort;
            _SerialPort = null;
            failedPort.Dispose();
            Status = e_VComStatus.Error;
            throw;
        }

        Status = e_VComStatus.Connected;

        // Returns 0 when the port reports open and 1 otherwise.
        return IsOpen ? 0: 1;
    }

    /// <summary>
    /// With a thread that writes and reads commands from ConcurrentQueue,
    /// we abandon async/await because the Serial.Open() and .ReadFileAsync() also block the stream,
    /// delegating it to another thread and blocking the queue until the Future is done.
    /// Therefore begin()... not working
    /// with thread we can have 100msec timeout and clear commands queue if not satisfied.
    /// </summary>
    [SuppressMessage("Style", "IDE0010:Add missing cases", Justification = "<Pending>")]
    private void TaskSendAndReceive()
    {
        try
        {
            // The only exit condition. Another thread ends the loop by setting _SerialPort to
            // null.
            while (_SerialPort != null)
            {
                try
                {
                    if (!_Commands.IsEmpty) //RELIABILITY - writing to empty serial causes timeout (10sec!)
                    {
                        // At most one command is sent per iteration, so a burst of WriteData calls
                        // is spread over several polling cycles.
                        if (!_Commands.TryDequeue(out byte[]? cmd)) E(false, "TaskSendRcv: Can't dequeue message");
                        else
                        {
                            D(false, $"BytesToWrite[{_SerialPort?.BytesToWrite}]");

                            WriteInternal(cmd);

                            // Polls every 2 ms until the driver's output buffer is empty, then
                            // pauses 11 ms before reading.
                            while (_SerialPort?.BytesToWrite > 0) //WriteFile is actually Write = WriteFileAsync.GetResult which Awaits serialWrite Complete.
                            {
                                Thread.Sleep(2);
                                D(false, $"BytesToSleep[{_SerialPort?.BytesToWrite}]. SerialWriteTimeoutMS={_SerialPort?.WriteTimeout}]. SerialReadTimeoutMS={_SerialPort?.ReadTimeout}");
                            }

                            Thread.Sleep(11);

                            D(false, $"BytesToWrote[{_SerialPort?.BytesToWrite}]. SerialWriteTimeoutMS={_SerialPort?.WriteTimeout}]. SerialReadTimeoutMS={_SerialPort?.ReadTimeout}");
                        }
                    }

                    // A snapshot of the bytes available now. For example, 5 pending bytes give a
                    // 5-byte buffer and a single Read of 5.
                    int? bytesToRead = IsOpen ? _SerialPort?.BytesToRead : 0;
                    if (IsOpen) if (bytesToRead > 0)
                        {
                            D(true, $"Serial.DataRCV: going to read {bytesToRead} bytes...");
                            byte[] responseRaw = new byte[bytesToRead.Value];
                            int? Read = _SerialPort?.Read(responseRaw, 0, responseRaw.Length);
                            D(true, $"Serial.DataRCV[{Read}/{_SerialPort?.BytesToRead}]", responseRaw);
                            // Any successful read counts as a sign of life for IsAlive and
                            // IsPingable.
                            _KeepAliveTimer.Restart();
                            // The callback runs on the loop thread. A slow handler delays the next
                            // write and read.
                            ReceivedData?.Invoke(responseRaw);
                            D(true, "Serial.DataRCV.Done");
                        }
                }
                catch (Exception e) { E(true, "TaskSendRcv.Inner", null, e); }

                // The sleep is skipped once the port is nulled, so the loop exits without the
                // extra 10 ms.
                if (_SerialPort != null) Thread.Sleep(SERIAL_PORT_SEND_RECEIVE_POLL_MS);
            }
        }
        catch (Exception e) //Doesnt reach, exceptions internally
        {
            E(true, "FATAL EXCEPTION", null, e); Status = e_VComStatus.Error; //Gets the lost TaskWrite(Exception)
        }
        finally
        {
            // Clearing the handle tells the next ConnectStart that there is no loop to wait for.
            _TaskSendRcv = null;
            D(true, "TaskSendRcv: Bye bye");
        }
    }

    /// <summary>
    /// Only queues the command. The reported count is the command length, not bytes actually
    /// written, and the write happens later on the loop thread.
    /// </summary>
    public Task<int> WriteData(byte[] cmd)
    {
        _Commands.Enqueue(cmd);
        return Task.FromResult(cmd.Length);
    }

    /// <summary>
    /// Status always ends as Closed through the finally, even when closing throws.
    /// </summary>
    public void ConnectStop()
    {
        try
        {
            D(true, "tryCloseSerialPort()");

            // Pending commands are discarded and logged rather than sent.
            while (!_Commands.IsEmpty)
            {
                if (!_Commands.TryDequeue(out byte[]? res))
                {
                    E(true, "Disconnect: Can't dequeue commands");
                    Thread.Sleep(10);
                    continue;
                }
                D(true, "Disconnect: Dequeued command", res);
            }

            if (_SerialPort != null)
            {
                D(true, "tryCloseSerialPort(): open = " + IsOpen);

                // Close and Dispose run only for an open port. A port that never opened is still
                // nulled after the 200 ms pause.
                if (_SerialPort.IsOpen)
                {
                    D(true, "Closing port " + PortName);
                    _SerialPort.Close();
                    D(true, "Closed port " + PortName);

                    _SerialPort.Dispose();
                    D(true, "Disposed port " + PortName);
                }

                Thread.Sleep(200);
                // Nulling the field is what makes the background loop stop.
                _SerialPort = null;
            }
        }
        catch (IOException e) { E(true, "TryCloseSerialPort.IOEX ", null, e); }
        catch (Exception e) { E(true, "TryCloseSerialPort.generic", null, e); }
        finally { Status = e_VComStatus.Closed; }
    }

    /// <summary>
    /// Drops unread input, logging how many bytes were waiting, if any.
    /// </summary>
    public void ClearBuffer()
    {
        int? byteRead = _SerialPort?.BytesToRead;
        if (byteRead > 0) E(true, "Buffer cleaning: " + byteRead);
        _SerialPort?.DiscardInBuffer();
    }

    /// <summary>
    /// The driver's error and pin-change events are only logged and do not change Status.
    /// </summary>
    private void _SerialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
    {
        E(true, "SerialPortError: " + e.EventType);
    }

    private void _SerialPort_PinChanged(object sender, SerialPinChangedEventArgs e)
    {
        E(true, "SerialPortPin: " + e.EventType);
    }

    /// <summary>
    /// Blocks for up to WriteTimeout. Exceptions are logged with elapsed time and rethrown into the
    /// loop's inner catch, so that command is dropped and polling continues.
    /// </summary>
    private void WriteInternal(byte[] cmd)
    {
        Stopwatch sw = Stopwatch.StartNew();
        try
        {
            _SerialPort!.Write(cmd, 0, cmd.Length);
        }
        catch (System.IO.IOException ex)
        {
            E(false, $"_SerialPortTask.WriteTimeout {_SerialPort?.WriteTimeout}ms expired after {(int)sw.ElapsedMilliseconds}ms. {ex.Message}", cmd);
            throw;
        }
        catch (Exception ex)
        {
            E(false, $"_SerialPortTask.Write generic after {(int)sw.ElapsedMilliseconds}ms", cmd, ex);
            throw;
        }
    }
    #endregion

    private void I(bool read, string message, byte[]? raw = null)
    {
        Logger.DS($"{PortName.PadRight(7)}LIB.{(read ? "Read " : "Write")}{message}", raw, null, "VCS");
    }

    private void D(bool read, string message, byte[]? raw = null)
    {
        Logger.DS($"{PortName.PadRight(7)}LIB.{(read ? "Read " : "Write")}{message}", raw, null, "VCS");
    }

    private void E(bool read, string message, byte[]? raw = null, Exception? ex = null)
    {
        Logger.ES($"{PortName.PadRight(7)}LIB.{(read ? "Read " : "Write")}{message}", raw, ex, "VCS");
    }
}
