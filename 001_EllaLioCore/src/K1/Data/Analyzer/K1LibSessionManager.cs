/*
 * Runs a K1 analyzer session over request/response callbacks, in which each request method queues
 * a command and its response handler either chains the next request or reports an exit code.
 * Bootstrap and serial-number paths go from the version request to configuration and then fuels,
 * or to the serial-number read. Fuels then lead to a snapshot, a record download or success.
 * Multi-frame responses are rebuilt in the inherited buffer and lastCopiedBytes fields, so each
 * request method resets them before queueing its command. Frames are parsed with the family and
 * layer of the communication manager given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MITEVEX.VCom;
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.K1.Report;
using EllaLio.Core.Utils;
using MITEVEX.Lang.Core;
using static EllaLio.Core.LibSessionManager;

namespace EllaLio.Core.K1.Data.Analyzer
{
  public class K1LibSessionManager : KxSessionManager
  {
    #region properties
    /// <summary>
    /// Resolved on every access, and null when the provider holds analyzer data of another type;
    /// versionResponse checks for that before storing version data.
    /// </summary>
    private K1AnalyzerData _AData { get { return AnalyzerDataProvider.AnalyzerData as K1AnalyzerData; } }
    #endregion

    #region Constructors
    /// <summary>
    /// Default constructor
    /// </summary>
    public K1LibSessionManager(LibCommunicationManager comm) : base()
    {
      // Its Family and Layer are passed to every GetDataLength and GetRemainingFrames call below,
      // so frame headers are decoded by them.
      _Comm = comm;
      Status = ExitCode.Undefined;
    }
    #endregion

    #region Bootstrap session
    /// <summary>
    /// Request analyzer version
    /// </summary>
    /// <param name="sessionPath">Event triggering request (bootstrap or version check by user)</param>
    protected override void versionRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
    {
      Request request = null;

      try
      {
        // A cancelled bootstrap ends the chain silently here, with no status change; each later
        // bootstrap step repeats this check.
        if (_CancelTokenBootstrap.IsCancellationRequested == true)
          return;

        // Progress is reported only on the serial-number path, at 50 here and at 70 in
        // serialNumberRequest.
        if (sessionPath == CommunicationEnums.e_AnalyzerSessionPath.SerialNumber && ProgressUpdater != null)
          ProgressUpdater(e_ProgressType.Bootstrap, 50, LanguageManager.Instance[3115], LanguageManager.Instance[3115]);

        request = Request.New(CommandConstants.VERSION, "", sessionPath)
                         .SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.Hid);

        request.Action = versionResponse;
        request.ActionFail = protocolActionFailed;

        // Any exception while building or queueing is routed to protocolActionFailed with whatever
        // request existed, which may still be null.
        AddRequest(request, false);
      }
      catch (Exception ex)
      {
        protocolActionFailed("Version>: " + ex.Message, request);
      }
    }

    /// <summary>
    /// Analyzer version response handler checks version structures sizes and continues the session for the dealer
    /// </summary>
    private void versionResponse(byte[] rawData, Request callerRequest)
    {
      try
      {
        if (_CancelTokenBootstrap.IsCancellationRequested == true)
          return;

        if (rawData != null && _AData != null)
        {
          // At least 139 payload bytes are required; a shorter reply is reported as
          // DataStructsVersionError rather than as a protocol failure.
          if (rawData.GetDataLength(_Comm.Family, _Comm.Layer) >= 139)
          {
            byte[] versionData = new byte[139];
            // Payload bytes start after the fixed header, so the 139 bytes are taken from
            // HEADER_LENGTH onward, not from index 0.
            Array.Copy(rawData, CommandConstants.HEADER_LENGTH, versionData, 0, 139);
            IVersionData versionDataT = new K1VComVersionDataT(versionData);
            switch (versionDataT.Validation)
            {
              case e_VersionDataValidation.NO_ERROR:
                // Version data and the dealer-keyed report manager are stored before branching, so
                // later steps such as snapResponse can use _AData.VComVersionDataT.Dealer and
                // _ReportManager.
                _AData.VComVersionDataT = versionDataT;
                _ReportManager = new K1ReportManager(_AData.VComVersionDataT.Dealer);
                switch (callerRequest.SessionPath)
                {
                  case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                    remoteLockRequest(callerRequest.SessionPath);
                    break;
                  case CommunicationEnums.e_AnalyzerSessionPath.Bootstrap:
                    // The bootstrap and serial-number paths go on only when the dealer passes
                    // K1WhiteList; otherwise they end with UnknownError_K1serial_143 naming the
                    // dealer value.
                    if (LibConstants.K1WhiteList(versionDataT.Dealer, true) == true)
                      configurationRequest(callerRequest.SessionPath);
                    else
                      protocolActionFailedWithStatus(ExitCode.UnknownError_K1serial_143, $"Unsupported model={versionDataT.Dealer}", callerRequest);
                    break;
                  case CommunicationEnums.e_AnalyzerSessionPath.SerialNumber:
                    if (LibConstants.K1WhiteList(versionDataT.Dealer, true) == true)
                      serialNumberRequest(callerRequest.SessionPath);
                    else
                      protocolActionFailedWithStatus(ExitCode.UnknownError_K1serial_143, $"Unsupported model={versionDataT.Dealer}", callerRequest);
                    break;
                  default:
                    protocolActionFailed("Unsupported mode=" + callerRequest.SessionPath.ToString(), callerRequest);
                    break;
                }
                break;
              // Each validation failure maps to its own ExitCode, with DATA and ERROR sharing
              // DataStructsError and any unlisted value falling to GenericError.
              case e_VersionDataValidation.DATA:
              case e_VersionDataValidation.ERROR:
                StatusChanged(ExitCode.DataStructsError, callerRequest, callerRequest.SessionPath);
                break;
              case e_VersionDataValidation.PROTOCOL_VERSION:
                StatusChanged(ExitCode.ProtocolVersionError, callerRequest, callerRequest.SessionPath);
                break;
              case e_VersionDataValidation.VERSION:
                StatusChanged(ExitCode.DataStructsVersionError, callerRequest, callerRequest.SessionPath);
                break;
              case e_VersionDataValidation.MANUFACTURER:
                StatusChanged(ExitCode.DataStructsManufacturerMismatch, callerRequest, callerRequest.SessionPath);
                break;
              case e_VersionDataValidation.DEALER:
                StatusChanged(ExitCode.DataStructsDealerMismatch, callerRequest, callerRequest.SessionPath);
                break;
              default:
                StatusChanged(ExitCode.GenericError, callerRequest, callerRequest.SessionPath);
                break;
            }
          }
          else
          {
            StatusChanged(ExitCode.DataStructsVersionError, callerRequest, callerRequest.SessionPath);
          }
        }
        else
        {
          protocolActionFailed("Version response: Null response", callerRequest);
        }
      }
      catch (Exception ex)
      {
        protocolActionFailed("Version<: " + ex.Message, callerRequest);
      }
    }

    /// <summary>
    /// Request analyzer serial number
    /// </summary>
    protected override void serialNumberRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
    {
      Request request = null;

      try
      {
        if (_CancelTokenBootstrap.IsCancellationRequested == true)
          return;

        if (sessionPath == CommunicationEnums.e_AnalyzerSessionPath.SerialNumber && ProgressUpdater != null)
          ProgressUpdater(e_ProgressType.Bootstrap, 70, LanguageManager.Instance[3115], LanguageManager.Instance[3115]);

        // Reads with OPERATOR privilege and true as the second argument, whereas
        // configurationRequest uses the default privilege and null.
        request = Request.New(CommandConstants.K1_CONFIG_READ_SN(CommunicationEnums.e_CommandPrivilege.OPERATOR, true), "", sessionPath);

        request.Action = serialNumberResponse;
        request.ActionFail = protocolActionFailed;

        // Clears reassembly state left by a previous multi-frame exchange.
        lastCopiedBytes = 0;
        buffer = null;

        AddRequest(request, false);
      }
      catch (Exception ex)
      {
        protocolActionFailed("SNRequest>: " + ex.Message, request);
      }
    }

    /// <summary>
    /// SN response handler
    /// </summary>
    protected override void serialNumberResponse(byte[] rawData, Request callerRequest)
    {
      try
      {
        if (_CancelTokenBootstrap.IsCancellationRequested == true)
          return;

        if (rawData != null)
        {
          try
          {
            // The serial number is four bytes at raw frame offset 14, read in the machine's byte
            // order by BitConverter; a frame shorter than 18 bytes throws and is reported through
            // the inner catch.
            uint serialNumber = BitConverter.ToUInt32(rawData, 14);
            //Set SN                      
            SSM($"SN={serialNumber}", rawData);
            // A zero-filled 4604-byte configuration is built just to carry the serial number;
            // Instance is read, changed and assigned back before the result is passed to
            // K1UpdateConfiguration.
            EEpConfiguration newConfig = new EEpConfiguration(new byte[4604]);
            var instance = newConfig.Instance;
            instance.dealr.snInstrument = serialNumber;
            newConfig.Instance = instance;
            ((K1AnalyzerData)AnalyzerDataProvider.AnalyzerData).K1UpdateConfiguration(newConfig);
            // Success here ends the serial-number path, so no configuration or fuel request
            // follows.
            StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
          }
          catch (Exception ex)
          {
            protocolActionFailed("SN: " + ex.Message, callerRequest);
          }
        }
        else
        {
          protocolActionFailed("SN: Null response", callerRequest);
        }
      }
      catch (Exception ex)
      {
        protocolActionFailed("SN<: " + ex.Message, callerRequest);
      }
    }

    /// <summary>
    /// Request analyzer configuration
    /// </summary>
    protected override void configurationRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
    {
      Request request = null;

      try
      {
        if (_CancelTokenBootstrap.IsCancellationRequested == true)
          return;

        request = Request.New(CommandConstants.K1_CONFIG_READ_SN(default(CommunicationEnums.e_CommandPrivilege), null), "", sessionPath);
        request.Action = configurationResponse;
        request.ActionFail = protocolActionFailed;

        // The 4604-byte buffer itself is created lazily by the first non-final frame in
        // configurationResponse.
        lastCopiedBytes = 0;
        buffer = null;

        AddRequest(request, false);
      }
      catch (Exception ex)
      {
        protocolActionFailed("Config>: " + ex.Message, request);
      }
    }

    /// <summary>
    /// Configuration response handler
    /// </summary>
    private void configurationResponse(byte[] rawData, Request callerRequest)
    {
      try
      {
        if (_CancelTokenBootstrap.IsCancellationRequested == true)
          return;

        if (rawData != null)
        {
          SSM("CONFIG", rawData);
          int remainingFrames = -1;
          try
          {
            // The remaining-frame count tells apart the frames still arriving from the final one,
            // which has a count of 0.
            remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
            int dataStartIndex = CommandConstants.HEADER_LENGTH;
            int dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
            if (remainingFrames == 0)
            {
              // The final frame appends its data at lastCopiedBytes, so the buffer then holds the
              // whole configuration in frame order.
              Array.Copy(rawData, dataStartIndex, buffer, lastCopiedBytes, dataLength);
              _AData.K1UpdateConfiguration(new EEpConfiguration(buffer));
              // Reassembly state is cleared before chaining to fuels, because
              // fixedCombustiblesRequest reuses buffer and lastCopiedBytes.
              Array.Resize(ref buffer, 0);
              lastCopiedBytes = 0;
              buffer = null;
              fixedCombustiblesRequest(callerRequest.SessionPath);
            }
            else
            {
              // The first frame of a multi-frame reply allocates the buffer; later frames append
              // at the running offset, e.g. frames of 60 and 60 bytes land at offsets 0 and 60.
              if (buffer == null)
              {
                lastCopiedBytes = 0;
                buffer = new byte[4604];
              }
              Array.Copy(rawData, dataStartIndex, buffer, lastCopiedBytes, dataLength);
              lastCopiedBytes += dataLength;
            }
          }
          catch (Exception ex)
          {
            // A failure on the final frame, or before the frame count was read (still -1),
            // restarts the configuration request from scratch; a failure on an intermediate frame
            // ends the session.
            if (remainingFrames <= 0)
              configurationRequest(callerRequest.SessionPath);
            else
              protocolActionFailed("Config: " + ex.Message, callerRequest);
          }
        }
        else
        {
          protocolActionFailed("Config: Null response", callerRequest);
        }
      }
      catch (Exception ex)
      {
        protocolActionFailed("Config<: " + ex.Message, callerRequest);
      }
    }
    #endregion

    #region Fuels
    /// <summary>
    /// Starts the fuel download that follows a successful configuration read; fuel records are 128
    /// bytes each and may span frame boundaries.
    /// </summary>
    private void fixedCombustiblesRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
    {
      Request request = null;

      try
      {
        if (_CancelTokenBootstrap.IsCancellationRequested == true)
          return;

        request = Request.New(CommandConstants.FUEL_REQ(CommunicationEnums.e_CommandPrivilege.OPERATOR, false, 0), "", sessionPath);
        // Writes 2 into the payload-length field of the request at PAYLOAD_LENGTH_INDEX.
        request.Set(CommandConstants.PAYLOAD_LENGTH_INDEX, 2, CommunicationEnums.e_DeviceFamily.Analyzer);
        request.Action = fixedCombustiblesResponse;
        request.ActionFail = protocolActionFailed;

        lastCopiedBytes = 0;
        // currFuelRequest counts from 1 and is raised once per complete record parsed in
        // fixedCombustiblesResponse.
        currFuelRequest = 1;
        _TemporaryFuels = new List<FuelLib>();

        AddRequest(request, false);
      }
      catch (Exception ex)
      {
        protocolActionFailed("Fuel>: " + ex.Message, request);
      }
    }

    /// <summary>
    /// Cuts frame payloads into 128-byte fuel records, carrying a partial record across frames in
    /// buffer with its filled size in lastCopiedBytes; records collect in _TemporaryFuels and are
    /// committed on the final frame.
    /// </summary>
    private void fixedCombustiblesResponse(byte[] rawData, Request callerRequest)
    {
      try
      {
        if (_CancelTokenBootstrap.IsCancellationRequested == true)
          return;

        if (rawData != null)
        {
          ushort remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
          int dataStart = CommandConstants.HEADER_LENGTH;
          int length = 0;

          if (remainingFrames == 0)
          {
            length = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
            dataStart = CommandConstants.HEADER_LENGTH;

            // Loops while the carried bytes plus this frame's data make at least one full record.
            // Example: 72 carried plus 100 new gives 172, so 56 bytes complete the record and 44
            // remain.
            while (length + lastCopiedBytes >= 128)
            {
              // With nothing carried, each record starts in a fresh 128-byte array; with bytes
              // carried, the copy fills the rest of the existing one.
              if (lastCopiedBytes == 0)
                buffer = new byte[128];

              Array.Copy(rawData, dataStart, buffer, lastCopiedBytes, (buffer.Length - lastCopiedBytes));
              length -= (buffer.Length - lastCopiedBytes);

              lastCopiedBytes = 0;
              // The next record is taken as starting length bytes before the end of the raw frame.
              dataStart = rawData.Length - length;

              K1Combustible fuel = new K1Combustible(buffer);
              _TemporaryFuels.Add(fuel);
              currFuelRequest++;
            }
            // All records parsed in this download are committed together on the final frame, then
            // the temporary list is cleared for reuse.
            _AData.FuelsAdd(_TemporaryFuels);
            _TemporaryFuels.Clear();

            // The session path decides what follows the fuels: a snapshot or record download on
            // Snap, depending on _Snap, and success for Xml and DownloadSingleRecord.
            switch (callerRequest.SessionPath)
            {
              case CommunicationEnums.e_AnalyzerSessionPath.Snap:
                if (_Snap == true)
                  DownloadSnap(callerRequest.SessionPath);
                else
                  downloadRecordsRequestSDK(callerRequest.SessionPath);
                break;
              case CommunicationEnums.e_AnalyzerSessionPath.Xml:
              case CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord:
                StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
                break;
              default:
                protocolActionFailed("Unsupported mode=" + callerRequest.SessionPath.ToString(), callerRequest);
                break;
            }
          }
          else
          {
            // Intermediate frames parse their full records the same way and then keep the leftover
            // bytes for the next frame.
            dataStart = CommandConstants.HEADER_LENGTH;
            length = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
            while (length + lastCopiedBytes >= 128)
            {
              if (lastCopiedBytes == 0)
                buffer = new byte[128];

              Array.Copy(rawData, dataStart, buffer, lastCopiedBytes, (buffer.Length - lastCopiedBytes));
              length -= (buffer.Length - lastCopiedBytes);

              lastCopiedBytes = 0;
              dataStart = rawData.Length - length;

              K1Combustible fuel = new K1Combustible(buffer);
              _TemporaryFuels.Add(fuel);
              currFuelRequest++;
            }

            // The partial record left at the end of this frame is appended to any bytes already
            // carried in buffer. lastCopiedBytes then says how much of the next record is already
            // filled, and the copy at 357 resumes from that offset.
            if (lastCopiedBytes == 0)
              buffer = new byte[128];
            lastCopiedBytes += length;
            Array.Copy(rawData, rawData.Length - length, buffer, lastCopiedBytes - length, length);
          }
        }
        else
        {
          protocolActionFailed("Fuel: Null response", callerRequest);
        }
      }
      catch (Exception ex)
      {
        protocolActionFailed("Fuel<: " + ex.Message, callerRequest);
      }
    }
    #endregion

    #region Fuels helpers
    /// <summary>
    /// K1 sessions do not use these overrides; calling them throws NotSupportedException.
    /// </summary>
    protected override void CurrentFuelRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
    {
      throw new NotSupportedException();
    }

    protected override void CurrentFuelResponse(byte[] rawData, Request callerRequest)
    {
      throw new NotSupportedException();
    }
    #endregion

    #region Memory download
    /// <summary>
    /// Each stored record arrives as six frames, so the remaining-frame count divided by 6 gives
    /// records left and its remainder gives the frame's place within a record.
    /// </summary>
    protected override void downloadRecordsResponse(byte[] rawData, Request callerRequest)
    {
      try
      {
        if (rawData != null)
        {
          int remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);

          // While the total is 0 the frame is treated as the first of a download: slots are
          // cleared, except for a single-record download, and the record total is set from the
          // count.
          if (_DownloadRecordsFramesTotal == 0)
          {
            if (callerRequest.SessionPath != CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
              AnalyzerDataProvider.AnalyzerData.MemorySlots.Clear();

            _DownloadRecordsFramesTotal = remainingFrames / 6;
          }
          // Progress is the share of records done. Example: a first count of 17 gives a total of
          // 2; at count 11 progress is 100*(2-1)/2 = 50, and at 0 it is 100.
          if (_DownloadRecordsFramesTotal > 0 && ProgressUpdater != null)
            ProgressUpdater(e_ProgressType.MemoriesDownloadAll, 100 * (_DownloadRecordsFramesTotal - remainingFrames / 6) / _DownloadRecordsFramesTotal, LanguageManager.Instance[252], LanguageManager.Instance[252]);

          // The final frame is still stored through createNode before the completion handler runs,
          // so the last record is complete when exported or returned.
          if (remainingFrames == 0)
          {
            createNode(remainingFrames, rawData, callerRequest);
            if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
              downloadSingleRecordCompleted(callerRequest);
            else
              sdkAnalysesDownloadCompleted(_AData.MemorySlots.Count, callerRequest);
          }
          else
          {
            createNode(remainingFrames, rawData, callerRequest);
          }
        }
        else
        {
          protocolActionFailed("Memory: Null response", callerRequest);
        }
      }
      catch (Exception ex)
      {
        protocolActionFailed("Memory<: " + ex.Message, callerRequest);
      }
    }

    private void sdkAnalysesDownloadCompleted(int recordsFound, Request callerRequest)
    {
      try
      {
        // An empty download reports NoAnalysisFound rather than exporting an empty file.
        if (recordsFound <= 0)
        {
          StatusChanged(ExitCode.NoAnalysisFound, callerRequest, callerRequest.SessionPath);
        }
        else
        {
          // All memory slots are exported to XML and the result is passed to checkFile; any
          // exception becomes ErrorOnExportingFile with the exception attached.
          var ff = K1SdkConsoleXmlSaver.ExportRecordToXML(AnalyzerDataProvider.AnalyzerData, AnalyzerDataProvider.AnalyzerData.MemorySlots);

          checkFile(ff, callerRequest);
        }
      }
      catch (Exception ex)
      {
        StatusChanged(ExitCode.ErrorOnExportingFile, callerRequest, callerRequest.SessionPath, ex);
      }
    }

    private void createNode(int remainingFrames, byte[] rawData, Request callerRequest)
    {
      try
      {
        // Frame roles by remainder: 5 conditions, which opens a new record, then 4 CO, 3 O2, 2
        // GPR, 1 auxiliary measures and 0 averages; e.g. count 17 is 5 and count 12 is 0.
        int position = remainingFrames % 6;

        // Only the payload after the header is passed to the K1Memory setters.
        byte[] array = new byte[rawData.Length - CommandConstants.HEADER_LENGTH];
        Array.Copy(rawData, CommandConstants.HEADER_LENGTH, array, 0, array.Length);

        K1Memory memory = null;
        // A single-record download keeps its record on the request's UserState, so later frames of
        // that request find it there instead of in MemorySlots.
        if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
          memory = callerRequest.UserState as K1Memory;
        else
          memory = _AData.MemorySlots.LastOrDefault() as K1Memory;

        switch (position)
        {
          case 5://Conditions
            if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
            {
              memory = new K1Memory(1);
              callerRequest.UserState = memory;
            }
            else
            {
              // Slot numbers run from 1 in download order, taken from the slot count before the
              // add.
              memory = new K1Memory((ushort)(_AData.MemorySlots.Count + 1));
              _AData.MemorySlots.Add(memory);
            }
            memory.SetConditions(array);
            break;
          case 4://CO
            memory.SetAnalysis(0, array);
            break;
          case 3://O2
            memory.SetAnalysis(1, array);
            break;
          case 2://GPR
            memory.SetAnalysis(2, array);
            break;
          case 1://TCO, SO2, D1, ST
            memory.SetAuxMeasures(array);
            break;
          case 0://Avg
            memory?.SetAnalysisAvg(array);
            break;
          default:
            throw new Exception($"Download analyses: unexpected packet order: {position}");
        }
      }
      catch (Exception ex)
      {
        protocolActionFailed("CreateNode: " + ex.Message, callerRequest);
      }
    }
    #endregion

    #region Snap
    protected override void DownloadSnap(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
    {
      Request request = null;

      try
      {
        request = Request.New(CommandConstants.SNAP_K1, "", sessionPath)
                         .SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.Hid);

        request.Action = snapResponse;
        request.ActionFail = protocolActionFailed;

        // A snapshot is rebuilt into a fresh 392-byte buffer, so K1DataOutput always gets that
        // size.
        buffer = new byte[392];
        lastCopiedBytes = 0;

        AddRequest(request, true);
      }
      catch (Exception ex)
      {
        protocolActionFailed("Snap>: " + ex.Message, request);
      }
    }

    /// <summary>
    /// Appends intermediate frames into the 392-byte buffer and, on the final frame, tops the
    /// buffer up and turns it into an XML export or a report-ready output, depending on the session
    /// path.
    /// </summary>
    private void snapResponse(byte[] rawData, Request callerRequest)
    {
      try
      {
        if (rawData != null)
        {
          ushort remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
          int dataStart = CommandConstants.HEADER_LENGTH;
          int length = 0;

          if (remainingFrames == 0)
          {
            length = rawData.GetDataLength(_Comm.Family, _Comm.Layer);

            // The final frame copies only the bytes still missing from the 392-byte buffer, so any
            // further payload in that frame is not used.
            if (rawData.Length >= buffer.Length - lastCopiedBytes)
            {
              Array.Copy(rawData, dataStart, buffer, lastCopiedBytes, (buffer.Length - lastCopiedBytes));
              K1DataOutput output = new K1DataOutput(buffer);
              switch (callerRequest.SessionPath)
              {
                case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                  var ff = K1SdkConsoleXmlSaver.ExportSampleToXML(_AData.VComVersionDataT.Dealer, output);

                  checkFile(ff, callerRequest);

                  break;
                case CommunicationEnums.e_AnalyzerSessionPath.Snap:
                  // On the Snap path the snapshot becomes a memory slot stamped with the current
                  // local time, so the report manager can build print data for it.
                  MemorySlotLib memory = _ReportManager.ConvertSnapToMemory(output, DateTime.Now, null, AnalyzerDataProvider.AnalyzerData);
                  ANALYSIS_AVAIL_ENUM analysisAvailability = ANALYSIS_AVAIL_ENUM.ANALYSIS_NOT_AVAILABLE;
                  // Analysis availability is ITA only when the bEnaMenu10389 bit is set in the
                  // configured menu-enable mask; otherwise it stays NOT_AVAILABLE.
                  if ((_AData.K1Configuration.Instance.manuf.CfgEnable.enMenu & EEpEnableMenu.bEnaMenu10389) != 0)
                    analysisAvailability = ANALYSIS_AVAIL_ENUM.ANALYSIS_AVAIL_ITA;

                  output.PrintReportData = _ReportManager.GetReportData(memory,
                                                        AnalyzerDataProvider.AnalyzerData.AnalysesListAll,
                                                        AnalyzerDataProvider.AnalyzerData.Model,
                                                        AnalyzerDataProvider.AnalyzerData.SerialNumber.ToString(),
                                                        AnalyzerDataProvider.AnalyzerData.Sensors,
                                                        AnalyzerDataProvider.AnalyzerData.Configuration5,
                                                        AnalyzerDataProvider.AnalyzerData.FuelCurrent,
                                                        AnalyzerDataProvider.AnalyzerData.AltitudeUnit,
                                                        analysisAvailability,
                                                        false,
                                                        _AData, null, null, null, false);
                  // The output, now with print data, goes back to the caller through UserState
                  // alongside the Success status.
                  callerRequest.UserState = output;
                  StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
                  break;
                default:
                  break;
              }
            }
            else
            {
              protocolActionFailed("Insufficent length", callerRequest);
            }

            // The offset is reset after every final frame, even when the length check failed or
            // the path matched no case.
            lastCopiedBytes = 0;
          }
          else
          {
            length = rawData.GetDataLength(_Comm.Family, _Comm.Layer);

            Array.Copy(rawData, dataStart, buffer, lastCopiedBytes, length);
            lastCopiedBytes += length;
          }
        }
        else
        {
          protocolActionFailed("SNAP: Null response", callerRequest);
        }
      }
      catch (Exception ex)
      {
        protocolActionFailed("Snap<: " + ex.Message, callerRequest);
      }
    }
    #endregion

    #region Update configuration
    protected override void UpdateConfiguration4(AnalyzerConfiguration config)
    {
      Request request = Request.New(new byte[0] { }, "", CommunicationEnums.e_AnalyzerSessionPath.UpdateConfig);
      request.Action = updateConfigurationResponse;
      request.ActionFail = protocolActionFailed;
      request.UserState = new K1DataStructs.EEPCONFIGURATION();
      throw new NotSupportedException("K1 CONFIGURATIO4!");
    }

    protected override void UpdateConfiguration6(AnalyzerConfiguration config)
    {
      throw new NotSupportedException("K1 CONFIGURATIO6!");
    }
    #endregion

    #region Download fuels
    protected override void DownloadFuels(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
    {
      // On the Fuels path, success is reported through the callback with no data and no request is
      // sent; any other path fails with a null request.
      if (sessionPath == CommunicationEnums.e_AnalyzerSessionPath.Fuels)
      {
        _FuelsDownloadedResponse.Invoke(ExitCode.Success, null);
      }
      else
        protocolActionFailed("Unsupported mode=" + sessionPath.ToString(), null);
    }
    #endregion

    #region Infoservice and Plowext
    /// <summary>
    /// These InfoService and PlowExt operations are not available for K1 and throw
    /// NotSupportedException when called.
    /// </summary>
    protected override void DownloadInfoService()
    {
      throw new NotSupportedException();
    }

    protected override void UpdateInfoService(InfoService infoService, string addon)
    {
      throw new NotSupportedException();
    }

    protected override void PlowExtRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
    {
      throw new NotSupportedException();
    }
    #endregion Infoservice
  }
}
