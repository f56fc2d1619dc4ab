namespace MITEVEX.VComSerial
{
  using System;
  using System.IO;
  using System.IO.Ports;
  using System.Reflection;
  using System.Threading;
  using MITEVEX.Utility.Core;

  /// <summary>
  /// Adapter class that correctly initializes an internal class within the SerialPort object.
  /// This class also supplies two ways of freeing resources via the Dispose method.
  /// </summary>
  public class SerialPortIo
  {
    readonly SerialPort _port;
    readonly Stream _internalSerialStream;

    /// <summary>
    /// Creates a new instance of SerialPortIo
    /// </summary>
    /// <param name="portName"></param>
    /// <param name="baudRate"></param>
    /// <param name="parity"></param>
    /// <param name="dataBits"></param>
    /// <param name="stopBits"></param>
    /// <param name="dtr"></param>
    /// <param name="rTimeOut"></param>
    /// <param name="wTimeOut"></param>
    public SerialPortIo(
      string portName, 
      int baudRate, 
      Parity parity, 
      int dataBits, 
      StopBits stopBits, 
      bool dtr, 
      int rTimeOut, 
      int wTimeOut)
    {
      // Opening happens before the try block, so a failed Open propagates with nothing of ours to
      // release.
      SerialPortFixer.Execute(portName);

      var port = new SerialPort(portName, baudRate, parity, dataBits, stopBits) { DtrEnable = dtr, ReadTimeout = rTimeOut, WriteTimeout = wTimeOut };
      port.Open();
      try
      {
        // The base stream is captured first so that, if a later step throws, the catch block still
        // has the stream it needs to shut the port down.
        _internalSerialStream = port.BaseStream;
        _port = port;
        // Drops any bytes left in the driver buffers before this instance starts using the port.
        _port.DiscardInBuffer();
        _port.DiscardOutBuffer();
      }
      catch (Exception ex)
      {
        // The stream is only missing if reading BaseStream itself threw; in that case the private
        // field is read through reflection instead.
        if (_internalSerialStream == null)
        {
          FieldInfo fi = typeof(SerialPort).GetField("internalSerialStream", BindingFlags.NonPublic | BindingFlags.Instance);
          if (fi == null)
          {
            Logger.ES("An exception occured while creating the serial port adaptor, the internal stream reference was not acquired and we were unable to get it using reflection. The serial port may not be accessible any further until the serial port object finalizer has been run", null, ex);
            throw;
          }

          _internalSerialStream = (Stream)fi.GetValue(port);
        }
        
        Logger.ES("An error occurred while constructing the serial port adaptor", null, ex);
        // Both the port and its stream are closed before rethrowing, so a failed construction does
        // not leave the port held open.
        SafeDisconnect(port, _internalSerialStream);

        throw;
      }
      
      // Handlers are attached only after construction succeeds, so a failed instance never raises
      // these events.
      _port.Disposed += this._port_Disposed;
      _port.ErrorReceived += this._port_ErrorReceived;
      _port.PinChanged += this._port_PinChanged;

      Logger.IS("OPENED");

      return;
    }

    private void _port_PinChanged(object sender, SerialPinChangedEventArgs e)
    {
      Logger.E("XXX: PIN " + e.EventType.ToString());
    }

    private void _port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
    {
      Logger.E("XXX: ERR " + e.EventType.ToString());
    }

    private void _port_Disposed(object sender, EventArgs e)
    {
      Logger.E("XXX: DISPOSED!!!");
    }

    #region Properties

    /// <summary>
    /// Provides access to the SerialPort object this class created
    /// </summary>
    public SerialPort Port { get { return _port; } }

    /// <summary>
    /// Determines whether the serial port is open or not
    /// </summary>
    public bool IsOpen
    {
      get { return _port.IsOpen; }
    }

    #endregion

    #region Dispose

    /// <summary>
    /// Closes the serial port and disposes of the object and its resources.
    /// This method suspends finalization of this object at the end of execution.
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true);
    }

    /// <summary>
    /// Closes the serial port and disposes of the object and its resources.
    /// </summary>
    /// <param name="disposing">Indicates whether finalization should be suppressed</param>
    protected void Dispose(bool disposing)
    {
      SafeDisconnect(_port, _internalSerialStream);

      // Finalization is suppressed only on the explicit Dispose path, never when disposing is
      // false.
      if (disposing)
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Safely disposes of the serial port.
    /// </summary>
    /// <param name="port">SerialPort object to dispose</param>
    /// <param name="internalSerialStream">The internal stream object retrieved of the port using reflection</param>
    static void SafeDisconnect(SerialPort port, Stream internalSerialStream)
    {
      // Finalizers of the port and its stream are suppressed so they cannot run again after this
      // shutdown.
      GC.SuppressFinalize(port);
      GC.SuppressFinalize(internalSerialStream);
      // The event loop is stopped before the stream is closed, so closing does not race that loop.
      ShutdownEventLoopHandler(internalSerialStream);

      // The stream and the port each close in their own try block, so a failure in one still lets
      // the other close.
      try
      {
        Logger.D("Disposing internal serial stream");
        internalSerialStream.Close();
      }
      catch(Exception ex)
      {
        Logger.ES("Exception in serial stream shutdown of port " + port.PortName, null, ex);
      }

      try
      {
        Logger.D("Disposing serial port");
        port.Close();
      }
      catch(Exception ex)
      {
        Logger.ES("Exception in port " + port.PortName, null, ex);
      }

      return;
    }

    /// <summary>
    /// Works around .NET bug in SerialPort class.
    /// </summary>
    /// <param name="internalSerialStream"></param>
    static void ShutdownEventLoopHandler(Stream internalSerialStream)
    {
      try
      {
        Logger.D("Working around .NET SerialPort class Dispose bug");
         
        FieldInfo fi = internalSerialStream.GetType().GetField("eventRunner", BindingFlags.NonPublic | BindingFlags.Instance);
        if (fi == null)
        {
          Logger.W("Unable to find EventLoopRunner field. SerialPort workaround failure. Application may crash after disposing SerialPort unless .NET 1.1 unhandled exception policy is enabled from the application's config file.");
          return;
        }

        // Setting endEventLoop alone is not enough, because the loop may be blocked on the
        // comm-event handle; signalling that handle lets it see the flag.
        object eventLoopRunner = fi.GetValue(internalSerialStream);
        Type eventLoopRunnerType = eventLoopRunner.GetType();

        fi = eventLoopRunnerType.GetField("endEventLoop", BindingFlags.NonPublic | BindingFlags.Instance);
        FieldInfo fi2 = eventLoopRunnerType.GetField("eventLoopEndedSignal", BindingFlags.NonPublic | BindingFlags.Instance);
        FieldInfo fi3 = eventLoopRunnerType.GetField("waitCommEventWaitHandle", BindingFlags.NonPublic | BindingFlags.Instance);

        if (fi == null || fi2 == null || fi3 == null)
        {
          Logger.W("Unable to find the EventLoopRunner internal wait handle or loop signal fields. SerialPort workaround failure. Application may crash after disposing SerialPort unless .NET 1.1 unhandled exception policy is enabled from the application's config file.");
          return;
        }

        //Stop the MainLoop 
        Logger.D("Waiting for the SerialPort internal EventLoopRunner thread to finish...");

        WaitHandle eventLoopEnded = (WaitHandle)fi2.GetValue(eventLoopRunner);
        ManualResetEvent waitCommEventWaitHandle = (ManualResetEvent)fi3.GetValue(eventLoopRunner);

        // set endEventLoop to true
        fi.SetValue(eventLoopRunner, true);

        // Let eventRunner Loop See endEventLoop == true by signalling waitCommEventWaitHandle
        // Repeatedly signal and wait, until eventLoopEnded is true 
        do
        {   
          // Signalling repeats in 2000 ms slices until the loop-ended handle is set, with no
          // overall limit on the wait.
          waitCommEventWaitHandle.Set(); 
        }
        while (eventLoopEnded.WaitOne(2000) == false);

        Logger.D("Wait completed. Now it is safe to continue disposal.");
      }
      catch(Exception ex)
      {
        // Any reflection failure is logged and swallowed, so disposal still goes on to close the
        // stream and port.
        Logger.E("SerialPort workaround failure. Application may crash after disposing SerialPort unless .NET 1.1 unhandled exception policy is enabled from the application's config file", ex);
      }      

      return;
    }

    #endregion

  } // class
} // namespace
