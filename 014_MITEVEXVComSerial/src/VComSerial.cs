namespace MITEVEX.VComSerial
{
  using System.IO.Ports;
  using System.IO;
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Threading;
  using System.Threading.Tasks;
  using MITEVEX.VCom;
  using MITEVEX.Utility.Core;

  public class VComSerial : IVCom
  {
    #region Members tools

    SerialPort _SerialPort = null!;

    readonly object _PortLocker = new();

    //Constates
    int BAUD = 115200;
    int DATA_BIT = 8;
    StopBits STOP_BITS = StopBits.One;
    System.IO.Ports.Parity PARITY = System.IO.Ports.Parity.None;

    #endregion

    #region Public interface

    public VComSerial()
    {
      _StatusRO = e_VComStatus.Idle;

      _RxFrame = [];

      CurrentDevice = "";
      _KeepAliveTimer = Stopwatch.StartNew();
      _RTS = _DTR = true;
    }

    public VComSerial(bool dtr, bool rts) : this()
    {
      _DTR = dtr;
      _RTS = rts;
    }
    #endregion

    #region Scan serial ports available
    public static string[] GetSerialPorts()
    {
      List<string> ports = new();
      string[] sPorts = SerialPort.GetPortNames();
      string s = "";

      if (sPorts.Length != 0)
      {
        foreach (string devName in sPorts)
        {
          // A name whose last character is not a digit loses that character, so "COM3" and "COM3a"
          // both list as "COM3" and appear only once.
          s = Char.IsNumber(devName[devName.Length - 1]) ? devName : devName.Remove(devName.Length - 1);
          if (!ports.Contains(s))
          {
            ports.Add(s);
          }
        }
      }
      // When no ports exist, the result is an empty array.
      return ports.ToArray();
    }

    #endregion

    #region IVCom Members

    public void DisposeDelegate()
    {
    }

    public string Version
    {
      get
      {
        return "V2.0.Serial";
      }
    }

    public e_VComLayer Layer { get { return e_VComLayer.Serial; } }

    e_VComStatus _StatusRO;
    public e_VComStatus Status
    {
      get
      {
        return _StatusRO;
      }
      set
      {
        // StatusChanged fires only on a real change, so setting the same status again raises
        // nothing.
        if (_StatusRO != value)
        {
          _StatusRO = value;
          StatusChanged?.Invoke(_StatusRO);
        }
      }
    }

    /// <summary>
    /// This callback provides the detailed information about current device state
    /// </summary>
    public Action<e_VComStatus> StatusChanged
    {
      get;
      set;
    }

    /// <summary>
    /// This callback provides the detailed information about current device state
    /// </summary>
    public Action<byte[]> ReceivedData
    {
      get;
      set;
    }


    /// <summary>
    /// Indicates if the port open
    /// </summary>
    public bool IsOpen
    {
      get
      {
        return _SerialPort != null && _SerialPort.IsOpen;
      }
    }

    Stopwatch _KeepAliveTimer;

    /// <summary>
    /// Indicates whether last activity within the layer's connect timeout
    /// </summary>
    public bool IsAlive
    {
      get
      {
        // The stopwatch starts in the constructor and restarts on every received chunk, so the
        // port counts as alive until the layer's connect timeout passes with no input.
        return _KeepAliveTimer != null && _KeepAliveTimer.ElapsedMilliseconds < LayerUtility.ConnectTimeoutMS(Layer);
      }
    }

    public bool IsPingable
    {
      get
      {
        // This is true only in the window where the port is still alive but has been quiet for
        // longer than the ping timeout.
        return IsAlive &&
                _KeepAliveTimer.ElapsedMilliseconds > LayerUtility.PingTimeoutMS(Layer);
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

    public Action<string> DeviceFound { get; set; } = null!;

    //Decode
    byte[] _RxFrame = null!;
    bool _Decode;
    readonly object _DecodeLocker = new();
    Task? _DecodeTask;
    readonly object _RxLocker = new();
    private bool _DTR;
    private bool _RTS;

    public int ScanStart(int timeoutMs)
    {
      Status = e_VComStatus.Scanning; //set here

      List<string> ports = [];
      string[] sPorts = SerialPort.GetPortNames();
      string s = "";

      if (sPorts.Length != 0)
      {
        foreach (string devName in sPorts)
        {
          s = Char.IsNumber(devName[devName.Length - 1]) ? devName : devName.Remove(devName.Length - 1);
          if (!ports.Contains(s))
          {
            ports.Add(s);
            // DeviceFound is raised once for each distinct trimmed name, and synchronously within
            // this call.
            DeviceFound?.Invoke(s);
          }
        }
      }
      
      Status = e_VComStatus.Idle;
      return 0;
    }

    public void ScanStop()
    {
      Status = e_VComStatus.Idle;
    }

    public string CurrentDevice { get; private set; }//As ID

    public e_VComErrors Errors { get { return e_VComErrors.SUCCESS; } }

    public bool PrintBleSupported { get { return true; } }

    public int ConnectStart(string portName, int bogusScanTimeoutMs, int bogusConnectTimeoutMs, int serialPortRWTimeoutMs)
    {
      Status = e_VComStatus.Connecting;

      CurrentDevice = portName;
      //create class
      if (!Utility.SafeLocker(_PortLocker, 3000, () =>
      {
        _SerialPort = new System.IO.Ports.SerialPort(portName, BAUD, PARITY, DATA_BIT, STOP_BITS) { DtrEnable = _DTR, RtsEnable = _RTS, ReadTimeout = serialPortRWTimeoutMs, WriteTimeout = serialPortRWTimeoutMs };

        I(true, $"Connecting port {PortName}@{BAUD}", null);

        lock (_DecodeLocker)
        {
          _Decode = true;
          // The decoder task is started before Open, so it is already waiting when the first
          // DataReceived event queues data.
          if (_DecodeTask == null)
            _DecodeTask = Task.Run(ProcessDataQueue);
        }

        // Finalization of the port and its stream stays suppressed while the port is connected;
        // ConnectStop re-registers both before closing.
        GC.SuppressFinalize(_SerialPort);

        _SerialPort.Open();
        _SerialPort.DataReceived += new SerialDataReceivedEventHandler(_SerialPort_DataReceived);

        //Workaround for .NET StreamFx Service bug (PC000112)
        GC.SuppressFinalize(_SerialPort.BaseStream);

      }))
      {
        E(true, "Connect lock failed");
        Status = e_VComStatus.Error;
        return (int)e_VComReturns.TIMEOUT;
      }

      // Status becomes Connected whenever the lock was taken; only the return value reflects
      // whether the port actually opened.
      Status = e_VComStatus.Connected;

      return IsOpen ? 0 : (int)e_VComReturns.ERROR;
    }

    private readonly ConcurrentQueue<byte[]> _dataQueue = new();

    private readonly AutoResetEvent _dataAvailableEvent = new(false);

    public Task<int> WriteData(byte[] cmd)
    {
      Stopwatch sw = Stopwatch.StartNew();

      // Writes wait up to 30 s for the lock, while connect, clear and disconnect wait 3 s.
      if (!Utility.SafeLocker(_PortLocker, 30000, () =>
        {
          try
          {
            _SerialPort.Write(cmd, 0, cmd.Length);
          }
          catch (IOException e1)
          {
            E(false, $"_SerialPort.WriteTimeout {_SerialPort?.WriteTimeout}ms expired after {sw.ElapsedMilliseconds}ms. {e1.Message}", cmd);
            // Errors are logged with the command bytes and then rethrown to the caller.
            throw;
          }
          catch (System.Exception ex)
          {
            E(false, $"_SerialPort.Write generic after {sw.ElapsedMilliseconds}ms", cmd, ex);
            throw;
          }
        }))
      {
        throw new System.Exception("Write lock failed");
      }
      // The write is done synchronously; the task is already complete and carries the byte count.
      return Task.FromResult(cmd.Length);
    }

    public void ClearBuffer()
    {
      if (!Utility.SafeLocker(_PortLocker, 3000, () =>
      {
        // p stays null unless the port is open and has pending bytes, and null > 0 is false, so
        // nothing is discarded.
        int? p = null;
        if (_SerialPort?.IsOpen ?? false)
        {
          if (_SerialPort?.BytesToRead > 0)
            p = _SerialPort.BytesToRead;
        }
        if (p > 0)
        {
          E(true, "Buffer cleaning: " + p);
          _SerialPort.DiscardInBuffer();
        }

        //Buffer has cleared, reset stack
        lock (_RxLocker)
        {
          Array.Resize(ref _RxFrame, 0);
        }
      }))
      {
        E(true, "Buffer cleaning lock failed");
      }
    }

    public void ConnectStop()
    {
      try
      {
        D(true, "tryCloseSerialPort()");

        // Clearing the flag and then signalling wakes the decoder, so it can observe _Decode ==
        // false and exit.
        _Decode = false;
        _dataAvailableEvent.Set();

        if (!Utility.SafeLocker(_PortLocker, 3000, () =>
        {
          if (_SerialPort != null)
          {
            D(true, "tryCloseSerialPort(): open = " + IsOpen);

            lock (_SerialPort)
            {
              if (_SerialPort.IsOpen)
              {
                D(true, "Closing port " + this.PortName);
                GC.ReRegisterForFinalize(_SerialPort.BaseStream);
                _SerialPort.Close();

                D(true, "Closed port " + this.PortName);
                _SerialPort.Dispose();
                D(true, "Disposed port " + this.PortName);
                GC.ReRegisterForFinalize(_SerialPort);
              }
            }

            //Workaround for race condition in SerialPort.Dispose (PC000112)
            System.Threading.Thread.Sleep(200);
            // Nulling the port makes IsOpen report false and PortName return "".
            _SerialPort = null!;
          }
        }))
        {
          throw new Exception("Disconnect lock failed");
        }
      }
      catch (IOException ex)
      {
        E(true, "TryCloseSerialPort.IOEX ", null, ex);
      }
      catch (Exception ex)
      {
        E(true, "TryCloseSerialPort.generic", null, ex);
      }
      finally
      {
        // The status always ends as Idle, even when the lock or the close fails.
        Status = e_VComStatus.Idle;
      }
    }

    #endregion

    private void _SerialPort_DataReceived_BAD(object sender, SerialDataReceivedEventArgs e)
    {
      /*
      There are two known cases where DataReceived won't stop whether there's data to be read or not and trying to open or close the port later on
      - USB 2 serial on Mac with a device that sends data. BytesToRead=0!!! (This issue may also be in other platforms)
      - USB 2 serial when the cable is physically disconnected 
      */
      E(true, $"DATARECEIVED:{e.EventType} IsOpen:{this.IsOpen} BytesToRead:{_SerialPort?.BytesToRead}");
      System.Threading.Thread.Sleep(1000); //Might help with the high CPU usage, but probably does not happen anymore with the current threading architecture
    }


    private void _SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
      D(true, $"Serial.DataRCV[{e.EventType}][Open={IsOpen}][{_SerialPort?.BytesToRead} bytes]");

      if (!IsOpen) return;

      try
      {
        int count;
        do
        {
          //this number may increase after posting data read event
          count = _SerialPort.BytesToRead;
          if (count > 0)
          {
            byte[] data = new byte[count];
            // Each chunk is queued as its own array, and the keep-alive timer restarts only when
            // bytes were available.
            int dataRead = _SerialPort.Read(data, 0, count);
            D(true, $"Serial.DataRCV[{dataRead}/{count} bytes read]", data);
            _KeepAliveTimer.Restart();
            _dataQueue.Enqueue(data);
            _dataAvailableEvent.Set();
          }
        } while (count > 0);
      }
      catch (IOException ex)
      {
        E(true, "Error reading from serial port", null, ex);
      }
      catch (Exception ex)
      {
        E(true, "Unexpected error in DataReceived handler", null, ex);
      }
    }

    private void ProcessDataQueue()
    {
      while (DecodeRunning())
      {
        // Because this is an AutoResetEvent, one signal may cover several queued chunks, which is
        // why the inner loop drains the queue completely.
        _dataAvailableEvent.WaitOne(); //Wait for signal, no cpu spin
        while (true)
        {
          if (!_dataQueue.TryDequeue(out byte[] data)) break;
          {
            try
            {
              List<byte[]> frames = [];
              lock (_RxLocker)
              {
                int length = _RxFrame.Length; //Bugfix quad received buffers client is blocking waiting for zeroes
                Array.Resize(ref _RxFrame, length + data.Length);
                Array.Copy(data, 0, _RxFrame, length, data.Length);

                //Bugfix quad received buffers client is blocking waiting for zeroes
                // A frame ends at the first two zero bytes in the accumulated buffer; the scan
                // starts again on the bytes after them, which stay pending until they end a frame.
                // For example, chunks [5,0] and then [0] give [5,0,0]; a chunk [1,0,0,2] delivers
                // [1,0,0] and keeps [2] pending.
                for (int end = 1; end < _RxFrame.Length; end++)
                {
                  if (_RxFrame[end - 1] == 0 && _RxFrame[end] == 0)
                  {
                    // Slicing copies, so an array handed to ReceivedData is not changed afterwards.
                    frames.Add(_RxFrame[..(end + 1)]);
                    _RxFrame = _RxFrame[(end + 1)..];
                    end = 0;
                  }
                }
                if (frames.Count == 0)
                {
                  //Serial usually requires multiple Datareceived to complete a packet
                  //as that sometimes delivers several packets at once, on iteration to finish a packet, can loop until the loop indexer reaches full length
                  //digest some packets, then try to finish another packet and clear the receiving buffer(residual)
                  D(true, "COBS EOF not found");
                }
              }
              foreach (byte[] frame in frames)
                ReceivedData?.Invoke(frame);
            }
            catch (System.Exception ex1)
            {
              E(true, "Error processing data from queue", data, ex1);
            }
          }
        }
      }
    }

    private bool DecodeRunning()
    {
      lock (_DecodeLocker)
      {
        if (!_Decode) _DecodeTask = null;
        return _Decode;
      }
    }

    void I(bool read, string message, byte[]? raw = null)
    {
      // The port name is padded to 7 characters so log columns line up; the flag selects the "Read
      // " or "Write" label.
      Logger.DS(PortName.PadRight(7) + "LIB." + (read ? "Read " : "Write") + message, raw);
    }

    void D(bool read, string message, byte[]? raw = null)
    {
      Logger.DS(PortName.PadRight(7) + "LIB." + (read ? "Read " : "Write") + message, raw);
    }

    void E(bool read, string message, byte[]? raw = null, System.Exception? ex = null)
    {
      Logger.ES(PortName.PadRight(7) + "LIB." + (read ? "Read " : "Write") + message, raw, ex);
    }
  }
}
