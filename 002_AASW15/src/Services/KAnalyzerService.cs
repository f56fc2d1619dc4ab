using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EllaLio.Core;
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.Data.Utils;
using EllaLio.Core.K1.Data.Analyzer;
using EllaLio.Core.Utils;
using EllaLio.Extensions;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using Microsoft.Maui.Controls;
using sw.j1grpc;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using static EllaLio.Core.LibSessionManager;
using Analysis = sw.j1grpc.Analysis;
using Fuel = sw.j1grpc.Fuel;
using Device = AASW15.Models.Device;
using e_AnalysisDataloggerCmd = EllaLio.Core.Communication.CommandConstants.e_AnalysisDataloggerCmd;

namespace AASW15.Services
{
   public sealed class KAnalyzerService: AnalyzerService
   {
      SemaphoreSlim _EndSemaphore;
      private ExitCode _SnapResponseCode;
      private Request _SnapResponseData;
      private AnalyzerConfiguration _configModel;
      private AnalyzerData _ad => AnalyzerDataProvider.AnalyzerData;
      public KAnalyzerService(SessionService sessionService, IVCom vcom)
         : base(sessionService, new LibCommunicationManager(vcom, CommunicationEnums.e_DeviceFamily.H2, 0) )
      {
      }
      #region AnalyzerService
      public override e_AnalyzerType Family => _ad?.Family ?? e_AnalyzerType.UNKNOWN;
      public override bool H20020 => _ad?.H20020 ?? false;
      public override bool H20010 => _ad?.H20010 ?? false;
      public override bool H20021 => _ad?.H20021 ?? false;
      public override bool H2AnyKind => _ad?.H2AnyKind ?? false;
      public override bool J1 => false;
      public override sw.j1grpc.J1Country J1Country => default(sw.j1grpc.J1Country);
      public override string Model => _ad?.Model;
      public override uint? SerialNumber => _ad?.SerialNumber;
      public override e_DataLoggerModesU DataLoggerMode
      {
         get
         {
            DATA_LOGGER_MODE_ENUM? mode = _ad?.DataLoggerMode;
            if (mode == null)
               return default(e_DataLoggerModesU);
            return mode.Value.ToUniversalDlModeEnum(new Action<string>((l) => AS_E(l, null, "DataLoggerMode")));
         }
      }

      public override bool AnalysisIsDataLogger => DataLoggerMode == e_DataLoggerModesU.DATA_LOGGER_UNI10389 || DataLoggerMode == e_DataLoggerModesU.DATA_LOGGER_DATALOGGER || DataLoggerMode == e_DataLoggerModesU.DATA_LOGGER_UNI10389_2;
      public override UNIT_TIME_ENUM DataLoggerIntervalUnit => _ad?.DataLoggerIntervalUnit ?? UNIT_TIME_ENUM.UNIT_TIME_MAX;
      public override ushort DataLoggerIntervalMax(UNIT_TIME_ENUM timeEnum) { if (_ad == null) return ushort.MaxValue; return timeEnum == UNIT_TIME_ENUM.UNIT_TIME_s ? _ad.DataLoggerPeriodMax_s : timeEnum == UNIT_TIME_ENUM.UNIT_TIME_min ? _ad.DataLoggerPeriodMax_m : timeEnum == UNIT_TIME_ENUM.UNIT_TIME_h ? _ad.DataLoggerPeriodMax_h : ushort.MaxValue; }
      public override ushort DataLoggerSamples => _ad?.DataLoggerSamples ?? 0;
      public override ushort DataLoggerSamplesMax => _ad?.DataLoggerSamplesMax ?? ushort.MaxValue;
      public override ushort DataLoggerInterval => _ad?.DataLoggerInterval ?? 0;
      public override ushort MemoryPositionKx => _ad?.MemoryPosition ?? 0;
      public override List<SensorLib> Sensors => _ad?.Sensors ?? new List<SensorLib>();
      public override List<FuelLib> FuelsValid => _ad?.FuelsValidOnly ?? new List<FuelLib>();
      public override List<FuelLib> FuelsAll => _ad?.FuelsAll ?? new List<FuelLib>();
      public override FuelLib FuelCurrent => _ad?.FuelCurrent;
      public override List<Operator> Operators => _ad?.Operators?.List;
      public override byte? OperatorCurrentIndex => _ad?.Configuration4?.Operator ?? 0;

      public override List<byte> MeasuresListSelected => _ad?.Configuration6?.AnalysisList?.ToList() ?? new List<byte>();

      public override List<byte> MeasuresListAvailable => throw new NotSupportedException();

      public override List<byte> ReportsListSelected => _ad?.Configuration6?.ReportList?.ToList() ?? new List<byte>();

      public override List<byte> ReportsListAvailable => throw new NotSupportedException();
      public override byte AltitudeMU => _ad?.AltitudeUnit ?? (byte)0;
      public override float Altitude => _ad?.Configuration4?.Altitude ?? 0;
      public override uint RhAir => _ad?.Configuration4?.RHAir ?? 0;
      public override int SnapElapsedMs => KxSessionManager?.DownloadSnapElapsedMs ?? 500;
      public override bool MemorySlotsDownloaded { get; set; } = false;
      public override  List<MemorySlotLib> MemorySlots => _ad?.MemorySlots;
      public override Headers ReportHeaders => _ad?.Headers;
      public override bool PrinterIsBle => _ad?.BluetoothPrinter ?? false;
      public override InfoService Infoservice => _ad?.InfoService;

      public override IEnumerable<AnalysisDataElement> J1MeasuresListAvailable => throw new NotSupportedException();

      public override IEnumerable<AnalysisDataElement> J1MeasuresListSelected => throw new NotSupportedException();

      public override IEnumerable<AnalysisDataElement> J1ReportsListAvailable => throw new NotSupportedException();

      public override IEnumerable<AnalysisDataElement> J1ReportsListSelected => throw new NotSupportedException();


      public override async Task<bool> AnaStop(CancellationToken cancelToken)
      {
         try
         {
            Request reqStop = Request.NewAsync(CommandConstants.STOP_EXECUTION, "", CommunicationEnums.e_DeviceFamily.H2)
               .SetPrivilege(CommunicationEnums.e_CommandPrivilege.USER, CommunicationEnums.e_DeviceFamily.H2,  MITEVEX.VCom.e_VComLayer.BleBlast);
            bool rres = await this.LibComm.AddRequestAsync(reqStop, cancelToken).ConfigureAwait(false);
            if (!rres)
               throw new System.Exception("Response failure: '" + reqStop?.Error + "': " + reqStop?.FirstResponse.Stringify());

            AS_I("Stop response OK: " + reqStop.FirstResponse.Stringify(), "AnaStop");
            return true;
         }
         catch (Exception ex)
         {
            AS_E("StopRequest: failure", ex, "AnaStop");
            return false;
         }
      }

      #region PrintMenu
      public override async Task<bool> AnaDownloadFuelsAll(CancellationToken cancelToken)
      {
         try
         {
            _EndSemaphore = new SemaphoreSlim(0,1);
            KxSessionManager?.StartDownloadFuels(downloadedFuelsResponse, ProgressChanged);
            await _EndSemaphore.WaitAsync(cancelToken);
            return true;
         }
         catch (Exception ex)
         {
            AS_E("Request: failure", ex, "AnaDownloadFuelsAll");
            return false;
         }
      }

      public override Task<bool> AnaDownloadFuelCurrent(CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      public override async Task<FuelLib> FuelSet(FuelLib editOrNewFuel, CancellationToken cancelToken)
      {
         try
         {
            //Send fuel main content and wait response
            Request reqSensMain = Request.NewAsync(new UploadOperation(
                  Upload.USER_FUEL,
                  editOrNewFuel.ToRawByte(), 
                  CommandConstants.WRITE_FUELS_FUNCTION,
                  (byte)(editOrNewFuel.Number - 32 + 1),
                  CommandConstants.USER_FUEL,
                  CommunicationEnums.e_CommandPrivilege.USER)
               .GetWriteCommand(), "", CommunicationEnums.e_DeviceFamily.H2);
            bool rres = await LibComm.AddRequestAsync(reqSensMain, cancelToken).ConfigureAwait(false);
            if (rres)
            {
               return editOrNewFuel;
            }
            else
            {
               AS_E("Saving fuel #" + editOrNewFuel.Number + " " + editOrNewFuel.Name + " FAILED", null, "FuelSet");
               return null;
            }
         }
         catch (Exception r)
         {
            AS_E("Request: failure", r, "FuelSet");
            return null;
         }
      }

      public override async Task<(bool, string, string)> AnaPing(CancellationToken cancelToken)
      {
         try
         {
            Request req = Request.NewAsync(CommandConstants.BATTERY_INFO(LibComm.BLE_BLAST_INTERPACKET_SLEEP_TIME_MS), "", CommunicationEnums.e_DeviceFamily.H2).SetPrivilege(CommunicationEnums.e_CommandPrivilege.USER, CommunicationEnums.e_DeviceFamily.H2, MITEVEX.VCom.e_VComLayer.BleBlast);
            req.TimeoutMs = 1000;
            bool rres = await LibComm.AddRequestAsync(req, cancelToken).ConfigureAwait(false);
            if (!rres)
               throw new System.Exception("Response failure: '" + req?.Error + "': " + req?.FirstResponse.Stringify());

            bool isCharging = req.FirstResponse[12] == 1;
            string lvl = "batt";
            if (isCharging)
               lvl += "_charging";
            else if (req.FirstResponse[13] >= 0 && req.FirstResponse[13] <= 5)
               lvl += req.FirstResponse[13];
            return (true, lvl, "");
         }
         catch (Exception exc)
         {
            AS_E("Request: failure", exc, "AnaPing");
            return (false, "", exc.Message);
         }
      }

      public override async Task<bool> AnaPump(bool on, CancellationToken cancelToken)
      {
         try
         {
            Request req = Request.NewAsync(on == true ? CommandConstants.PUMP_ON : CommandConstants.PUMP_OFF, "", CommunicationEnums.e_DeviceFamily.H2).SetPrivilege(CommunicationEnums.e_CommandPrivilege.USER, CommunicationEnums.e_DeviceFamily.H2, MITEVEX.VCom.e_VComLayer.BleBlast);
            bool rres = await LibComm.AddRequestAsync(req, cancelToken).ConfigureAwait(false);
            if (rres)
            {
               AS_I($"Pump on={on} OK", "AnaPump");
               return true;
            }
            else
            {
               AS_E($"Pump on={on} FAILED: " + req.Error, null, "AnaPump");
            }
         }
         catch (Exception exc)
         {
            AS_E("Request: failure", exc, "AnaPump");
         }
         return false;
      }
      #endregion PrintMenu
      #region SnapMenu
      public override async Task<DataOutput> AnaSnap(CancellationToken cancelToken)
      {
         try
         {
            _SnapResponseCode = ExitCode.LibraryFailure;
            _SnapResponseData = null;
            _EndSemaphore = new SemaphoreSlim(0, 1);
            KxSessionManager?.StartSnap(SnapResponse);
            await _EndSemaphore.WaitAsync(cancelToken);
            if (_SnapResponseCode != ExitCode.Success)
               return null;
            else if (_SnapResponseData?.UserState is DataOutput do1)
               return do1;
            throw new System.Exception("Result is wrong type " + _SnapResponseData?.UserState?.GetType());
         }
         catch (Exception exc)
         {
            AS_E("Request: failure", exc, "AnaSnap");
            return null;
         }
      }
      #endregion SnapMenu
      #region AnalysisMenu

      public override async Task<bool> AnaAnalysisToggle(e_AnalysisDataloggerCmd desiredStatus, CancellationToken cancelToken)
      {
         try
         {
            if (desiredStatus == e_AnalysisDataloggerCmd.START_RESUME)
               desiredStatus = e_AnalysisDataloggerCmd.START; //no diff here
            AS_W($"AnToggle " + desiredStatus.ToString(), "AnaAnalysisToggle");
            Request req = Request.NewAsync(CommandConstants.DATA_LOGGER_StartStopPause(desiredStatus), "", CommunicationEnums.e_DeviceFamily.H2).SetPrivilege(CommunicationEnums.e_CommandPrivilege.USER, CommunicationEnums.e_DeviceFamily.H2, MITEVEX.VCom.e_VComLayer.BleBlast);
            bool rres = await LibComm.AddRequestAsync(req, cancelToken).ConfigureAwait(false);
            AS_W($"AnToggle " + desiredStatus.ToString() + " done=" + rres, "AnaAnalysisToggle");
            return rres;
         }
         catch (Exception exc)
         {
            AS_E("Request: failure", exc, "AnaAnalysisToggle");
            return false;
         }
      }
      public override async Task<bool> AnaAutoZeroStart(CancellationToken cancelToken)
      {
         try
         {
            Request req = Request.NewAsync(CommandConstants.AUTOZERO_SET(false), "", CommunicationEnums.e_DeviceFamily.H2).SetPrivilege(CommunicationEnums.e_CommandPrivilege.USER, CommunicationEnums.e_DeviceFamily.H2, MITEVEX.VCom.e_VComLayer.BleBlast);
            bool rres = await LibComm.AddRequestAsync(req, cancelToken).ConfigureAwait(false);
            AS_I("Autozero start done=" + rres, "AnaAutoZeroStart");
            return rres;
         }
         catch (Exception ex)
         {
            AS_E("Autozero Request: failure", ex, "AnaAutoZeroStart");
            return false;
         }
      }
      public override async Task<(bool, byte, byte, byte, byte)> MaintenanceReminderRead(CancellationToken cancelToken)
      {
         AnalyzerData _ad = AnalyzerDataProvider.AnalyzerData;
         if (_ad?.Maintenance != null)
         {
            AS_I("MaintenanceReadRequest already read", "MaintenanceReminderRead");
            return (_ad.Maintenance.Reminder > 0, _ad.Maintenance.Year, _ad.Maintenance.Month, _ad.Maintenance.Day, _ad.Maintenance.Notice);
         }

         Request req = Request.NewAsync(CommandConstants.MAINTENANCE_REQ, "", CommunicationEnums.e_DeviceFamily.H2).SetPrivilege(CommunicationEnums.e_CommandPrivilege.USER, CommunicationEnums.e_DeviceFamily.H2, MITEVEX.VCom.e_VComLayer.BleBlast);
         bool rres = await LibComm.AddRequestAsync(req, cancelToken).ConfigureAwait(false);
         if (!rres)
         {
            AS_E("MaintenanceReadRequest: failure: " + req?.FirstResponse.Stringify(), null, "MaintenanceReminderRead");
            throw new System.Exception("cmd not ok");
         }
         if (!string.IsNullOrEmpty(req.Error))
         {
            AS_E("MaintenanceReadRequest: " + req.Error, null, "MaintenanceReminderRead");
            throw new System.Exception("error not empty");
         }
         AS_I("MaintenanceReadRequest response OK: " + req.FirstResponse.Stringify(), "MaintenanceReminderRead");
         _ad = AnalyzerDataProvider.AnalyzerData;
         if (req.FirstResponse != null && _ad != null)
         {
            byte[] rawHeaders = new byte[256];
            if (req.FirstResponse.Length >= rawHeaders.Length)
               Array.Copy(
                  req.FirstResponse, CommandConstants.HEADER_LENGTH,
                  rawHeaders, 0,
                  rawHeaders.Length);
            _ad.Maintenance = new Maintenance(rawHeaders);
            _ad = AnalyzerDataProvider.AnalyzerData;
            AS_I("MaintenanceReadRequest response OK:  reminder " + _ad.Maintenance.Reminder, "MaintenanceReminderRead");
            return (_ad.Maintenance.Reminder > 0, _ad.Maintenance.Year, _ad.Maintenance.Month, _ad.Maintenance.Day, _ad.Maintenance.Notice);
         }
         throw new System.Exception("first response or analyzer data null");
      }
      public override async Task<bool> MaintenanceReminderWrite(bool enable, byte year, byte month, byte day, byte notice, CancellationToken cancelToken)
      {
         try
         {
            var m = AnalyzerDataProvider.AnalyzerData.Maintenance;
            m.Reminder = (byte)(enable==true ? 1 : 0);
            m.Year = year;
            m.Month = month;
            m.Day = day;
            m.Notice = notice;
            Request req = Request.NewAsync(CommandConstants.MAINTENANCE_WRITE(m.ToRawByte()), "", CommunicationEnums.e_DeviceFamily.H2).SetPrivilege(CommunicationEnums.e_CommandPrivilege.USER, CommunicationEnums.e_DeviceFamily.H2,MITEVEX.VCom.e_VComLayer.BleBlast);
            bool rres = await LibComm.AddRequestAsync(req, cancelToken).ConfigureAwait(false);
            if (!rres)
            {
               AS_E("MaintenanceWriteRequest: failure: " + req?.FirstResponse.Stringify(), null, "MaintenanceReminderWrite");
               return false;
            }
            if (!string.IsNullOrEmpty(req.Error))
            {
               AS_E("MaintenanceWriteRequest: " + req.Error, null, "MaintenanceReminderWrite");
               return false;
            }
            AS_I("MaintenanceWriteRequest response OK: " + req.FirstResponse.Stringify(), "MaintenanceReminderWrite");
            AnalyzerDataProvider.AnalyzerData.Maintenance = m;
            return true;
         }
         catch (Exception e)
         {
            AS_E("MaintenanceWriteRequest", e, "MaintenanceReminderWrite");
            return false;
         }
      }
      public override async Task<(TabCustomer, TabIntervento)> AnalysisDownloadSingleRecord(ushort memorySlotNumber, Dictionary<uint, string> sampleNotes1Based, TabCustomer j1CustomerToAttach, TabSito j1SiteToAttach, CancellationToken cancelToken, bool includeAvg)
      {
         try
         {
            _SnapResponseCode = ExitCode.LibraryFailure;
            _SnapResponseData = null;
            _EndSemaphore = new SemaphoreSlim(0, 1);
            KxSessionManager?.StartDownloadRecordSingle(memorySlotNumber, VComResponse, ProgressChanged, includeAvg);
            await _EndSemaphore.WaitAsync(cancelToken);
            AS_I($"DownloadSingleRecord: #{memorySlotNumber} result={_SnapResponseCode}, userState='{_SnapResponseData?.UserState}'", "AnalysisDownloadSingleRecord");
            if (_SnapResponseCode != ExitCode.Success)
               return (null, null);
            else if (_SnapResponseData?.UserState is Record rec)
            {
               string name = rec.Client;
               if (string.IsNullOrWhiteSpace(name))
                  name = LanguageManager.Instance[262] + " #" + memorySlotNumber;

               TabCustomer mem = await this.MemoriesService.AddNewRecord(
                     Family, 
                     SessionSrv.PairedDevice.Model, SessionSrv.PairedDevice.Serial,
                     "",
                     name, "", 
                     HexUtils.AddressToMemory(rec.ClientAddr1, rec.ClientAddr2, rec.ClientAddr3),
                     rec.ClientTel,
                     "",
                     rec.Burner, HexUtils.AddressToMemory(rec.BurnerAddr1, rec.BurnerAddr2, rec.BurnerAddr3),
                     rec.BurnerTel,
                     "",
                     rec.Operator, "", "", "",
                     null,
                     rec, AnalyzerDataProvider.AnalyzerData, 
                     sampleNotes1Based, Sensors, 
                     DependencyService.Get<IPrefService>().Get<Prefs.APP_REPORT_USE_PRINT_LIST>(false));
               return (mem, null);
            }
            return (null, null);
         }
         catch (Exception exc)
         {
            AS_E("Request: failure", exc, "AnalysisDownloadSingleRecord");
            return (null, null);
         }
      }
      public override async Task<bool> AnaConfigSet(CancellationToken cancelToken)
      {
         try
         {
            AS_I("#>> Updateing analysis configuration4", "AnaConfigSet");
            this._SnapResponseCode = ExitCode.LibraryFailure;
            this._SnapResponseData = null;
            _EndSemaphore = new SemaphoreSlim(0, 1);
            KxSessionManager.StartUpdateConfiguration4(_configModel, VComResponse);
            await _EndSemaphore.WaitAsync(cancelToken);
            if (this._SnapResponseCode != ExitCode.Success)
               return false;
            if (_SnapResponseData?.UserState is Configuration4 c4)
            {
               AS_I("#>> Updateing analysis configuration4: " + c4, "AnaConfigSet");
               this._ad.Configuration4 = c4;
               if (this._configModel.EngineEfficiency != null)
               {

                  var eff = (decimal)this._configModel.EngineEfficiency;
                  AS_I($"#>> Updateing units/efficiency configuration5 to eff {eff}", "AnaConfigSet");
                  this._SnapResponseCode = ExitCode.LibraryFailure;
                  this._SnapResponseData = null;
                  KxSessionManager.StartUpdateConfiguration5(_configModel, VComResponse);
                  await _EndSemaphore.WaitAsync(cancelToken);
                  if (_SnapResponseCode != ExitCode.Success)
                     return false;
                  if (_SnapResponseData?.UserState is Configuration5 c5)
                  {
                     AS_I($"#>> Updated units/efficiency configuration5: {c5}", "AnaConfigSet");
                     this._ad.Configuration5 = c5;
                     return true;
                  }
                  else
                     AS_E($"#>> Updated units/efficiency configuration5 failed: wrong data", null, "AnaConfigSet");
                  return false;
               }
               return true;
            }
            else
               AS_E("#>> Updateing analysis configuration4 failed: wrong data", null, "AnaConfigSet");
            return false;
         }
         catch (Exception exc)
         {
            AS_E("Request: failure", exc, "AnaConfigSet");
            return false;
         }
      }

      public override async Task<bool> AnaConfigMeasListSet(CancellationToken cancelToken)
      {
         try
         {
            AS_I("#>> Updateing analysis configuration6", "AnaConfigMeasListSet");
            this._SnapResponseCode = ExitCode.LibraryFailure;
            this._SnapResponseData = null;
            _EndSemaphore = new SemaphoreSlim(0, 1);
            KxSessionManager.StartUpdateConfiguration6(_configModel, VComResponse);
            await _EndSemaphore.WaitAsync(cancelToken);
            if (this._SnapResponseCode != ExitCode.Success)
               return false;
            if (_SnapResponseData?.UserState is Configuration6 c6)
            {
               AS_I("#>> Updateing analysis configuration6: " + c6, "AnaConfigMeasListSet");
               this._ad.Configuration6 = c6;
               return true;
            }
            else
               AS_E("#>> Updateing analysis configuration4 failed: wrong data", null, "AnaConfigMeasListSet");
            return false;
         }
         catch (Exception exc)
         {
            AS_E("Request: failure", exc, "AnaConfigMeasListSet");
            return false;
         }
      }

      public override async Task<bool> AnaAnalysisSaveManual(CancellationToken cancelToken)
      {
         try
         {
            Request req = Request.NewAsync(CommandConstants.SAVE_SAMPLE(CommunicationEnums.e_CommandPrivilege.USER, 1), "", CommunicationEnums.e_DeviceFamily.H2);
            return await LibComm.AddRequestAsync(req, cancelToken).ConfigureAwait(false);
         }
         catch (Exception exc)
         {
            AS_E("Request: failure", exc, "AnaAnalysisSaveManual");
            return false;
         }
      }

      public override async Task<bool> AnalysisDownloadAll(bool registryOnly, CancellationToken cancelToken, bool printAvg)
      {
         try
         {
            AS_I("Downloading analysis all", "AnalysisDownloadAll");
            KxSessionManager.StartDownloadRecordsAll(registryOnly, SessionSrv.AnalysisMemoriesAllResponse, ProgressChanged, printAvg);
            return await Task.FromResult(true);
         }
         catch (Exception ex)
         {
            AS_E("Request: failure", ex, "AnalysisDownloadAll");
            return false;
         }
      }

      public override Task<bool> AnaJ1MemoriesExists(TabCustomer memoriesToUpload, CancellationToken cancelToken)
      {
         return Task.FromResult(false);
      }

      public override async Task<bool> AnaScontrinoHeadersGet(CancellationToken cancelToken)
      {
         try
         {
            Request req = Request.NewAsync(CommandConstants.SCONTRIONHEADERS_ALL_REQ, "", CommunicationEnums.e_DeviceFamily.H2).SetPrivilege(CommunicationEnums.e_CommandPrivilege.USER, CommunicationEnums.e_DeviceFamily.H2, MITEVEX.VCom.e_VComLayer.BleBlast);
            bool rres = await LibComm.AddRequestAsync(req, cancelToken).ConfigureAwait(false);
            if (!rres)
            {
               AS_E("ScontrinoHeaderRead: failure: " + req?.FirstResponse.Stringify(), null, "AnaScontrinoHeadersGet");
               return false;
            }
            if (!string.IsNullOrEmpty(req.Error))
            {
               AS_E("ScontrinoHeaderRead: " + req.Error, null, "AnaScontrinoHeadersGet");
               return false;
            }
            AS_I("ScontrinoHeaderRead response OK: " + req.FirstResponse.Stringify(), "AnaScontrinoHeadersGet");
            if (req.FirstResponse != null)
            {
               byte[] rawHeaders = new byte[512];
               if (req.FirstResponse.Length >= rawHeaders.Length)
               {
                  Array.Copy(
                     req.FirstResponse, CommandConstants.HEADER_LENGTH,
                     rawHeaders, 0,
                     rawHeaders.Length);
                  _ad.Headers = new Headers(rawHeaders);
                  return true;
               }
            }
            AS_E("ScontrinoHeaderRead failed", null, "AnaScontrinoHeadersGet");
            return false;
         }
         catch (Exception ex)
         {
            AS_E("Request: failure", ex, "AnaScontrinoHeadersGet");
            return false;
         }
      }

      public override async Task<bool> AnaScontrinoHeadersSet(Headers headers, CancellationToken cancelToken)
      {
         try
         { 
            Request req1 = Request.NewAsync(CommandConstants.SCONTRINOHEADERS_WRITE(headers.ToRawByte(), true), "", CommunicationEnums.e_DeviceFamily.H2).SetPrivilege(CommunicationEnums.e_CommandPrivilege.USER, CommunicationEnums.e_DeviceFamily.H2, MITEVEX.VCom.e_VComLayer.BleBlast);
            bool rres = await LibComm.AddRequestAsync(req1, cancelToken).ConfigureAwait(false);
            if (!rres)
            {
               AS_E("ScontrinoHeaderWrite: failure: " + req1?.FirstResponse.Stringify(), null, "AnaScontrinoHeadersSet");
               return false;
            }
            if (!string.IsNullOrEmpty(req1.Error))
            {
               AS_E("ScontrinoHeaderWrite: " + req1.Error, null, "AnaScontrinoHeadersSet");
               return false;
            }
            AS_I("ScontrinoHeaderWrite response1 OK: " + req1.FirstResponse.Stringify(), "AnaScontrinoHeadersSet");
            Request req2 = Request.NewAsync(CommandConstants.SCONTRINOHEADERS_WRITE(headers.ToRawByte(), false), "", CommunicationEnums.e_DeviceFamily.H2).SetPrivilege(CommunicationEnums.e_CommandPrivilege.USER, CommunicationEnums.e_DeviceFamily.H2, MITEVEX.VCom.e_VComLayer.BleBlast);
            rres = await LibComm.AddRequestAsync(req2, cancelToken).ConfigureAwait(false);
            if (!rres)
            {
               AS_E("ScontrinoHeaderWrite: failure2: " + req2?.FirstResponse.Stringify(), null, "AnaScontrinoHeadersSet");
               return false;
            }
            if (!string.IsNullOrEmpty(req2.Error))
            {
               AS_E("ScontrinoHeaderWrite2: " + req2.Error, null, "AnaScontrinoHeadersSet");
               return false;
            }
            AS_I("ScontrinoHeaderWrite response2 OK: " + req2.FirstResponse.Stringify(), "AnaScontrinoHeadersSet");
            if (req1.FirstResponse != null && req2.FirstResponse != null && this._ad != null)
            {
               _ad.Headers = new Headers(headers.ToRawByte());
               return true;
            }
            AS_E("ScontrinoHeaderWrite: can't populate", null, "AnaScontrinoHeadersSet");
            return false;
         }
         catch (Exception e)
         {
            AS_E("Request: failure", e, "AnaScontrinoHeadersSet");
            return false;
         }
      }

      #endregion AnalysisMenu
      #region PrintMenu
      public override async Task<CommandConstants.e_PrintStatus> AnaPrintCurrent(CommandConstants.e_PrintTicket mode, bool newMode, int index, CancellationToken cancelToken)
      {
         try
         {
            Request request = Request.NewAsync(
               CommandConstants.PRINT(
               1,
               (ushort)index,
               ushort.MaxValue,
               mode), "", CommunicationEnums.e_DeviceFamily.H2);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false))
            {
               (bool, byte) res = request.Success(LibComm.Family, LibComm.Layer);
               if (res.Item1 && res.Item2 == CommandConstants.PRINT_FUNCTION)
               {
                  return (CommandConstants.e_PrintStatus)BitConverter.ToUInt16(new byte[] { request.Responses.First()[CommandConstants.PRINT_RESPONSE_STATUS_POSITION], request.Responses.First()[CommandConstants.PRINT_RESPONSE_STATUS_POSITION + 1] }, 0);
               }
            }
         }
         catch (Exception exc)
         {
            AS_E("Request: failure", exc, "AnaPrintCurrent");
         }
         return CommandConstants.e_PrintStatus.PRINT_ERROR;
      }

      public override async Task<CommandConstants.e_PrintStatus> AnaPrintDb(uint memorySlotId, uint? sampleOrNullForAverage, CancellationToken cancelToken)
      {
         try
         {
            ushort sampNr = 1; ushort sampMax = ushort.MaxValue; CommandConstants.e_PrintTicket reportType = CommandConstants.e_PrintTicket.PRT_RCV;
            if (sampleOrNullForAverage != null)
            {
               sampNr = (ushort)sampleOrNullForAverage.Value;
               sampMax = 1;
               reportType = CommandConstants.e_PrintTicket.PRT_RCV_SAMPLE;
            }
               Request request = Request.NewAsync(
               CommandConstants.PRINT((ushort)memorySlotId, sampNr ,sampMax,
               reportType), "", CommunicationEnums.e_DeviceFamily.H2);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false))
            {
               (bool, byte) res = request.Success(LibComm.Family, LibComm.Layer);
               if (res.Item1 && res.Item2 == CommandConstants.PRINT_FUNCTION)
               {
                  return (CommandConstants.e_PrintStatus)BitConverter.ToUInt16(new byte[] { request.Responses.First()[CommandConstants.PRINT_RESPONSE_STATUS_POSITION], request.Responses.First()[CommandConstants.PRINT_RESPONSE_STATUS_POSITION + 1] }, 0);
               }
            }
         }
         catch (Exception exc)
         {
            AS_E("Request: failure", exc, "AnaPrintDb");
         }
         return CommandConstants.e_PrintStatus.PRINT_ERROR;
      }

      public override Task<bool> AnaJ1PrintDbDeleteAfter(uint clienteId, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      #endregion PrintMenu

      public override Task<SdkSysInfo> AnaVersionSystem(CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      public override async Task<bool> AnaInfoservice(CancellationToken cancelToken)
      {
         try
         {
            AS_I("#>> Reading infoservice...", "AnaInfoservice");
            this._SnapResponseCode = ExitCode.LibraryFailure;
            this._SnapResponseData = null;
            _EndSemaphore = new SemaphoreSlim(0, 1);
            KxSessionManager?.StartDownloadInfoService(VComResponse);
            await _EndSemaphore.WaitAsync(cancelToken);
            if (this._SnapResponseCode != ExitCode.Success)
               return false;
            return true;
         }
         catch (Exception exc)
         {
            AS_E("Request: failure", exc, "AnaInfoservice");
            return false;
         }
      }

      public override async Task<(bool, string)> AnaDataStats(string addoncrc, CancellationToken cancelToken)
      {
         try
         {
            CommunicationEnums.e_CommandPrivilege priv = Family == e_AnalyzerType.K2 ? CommunicationEnums.e_CommandPrivilege.SUPERVISOR : CommunicationEnums.e_CommandPrivilege.USER;
            Request req = Request.NewAsync(CommandConstants.DATA_STATS, addoncrc, CommunicationEnums.e_DeviceFamily.H2).SetPrivilege(priv, CommunicationEnums.e_DeviceFamily.H2, MITEVEX.VCom.e_VComLayer.BleBlast);
            bool rres = await LibComm.AddRequestAsync(req, cancelToken);
            if (!rres)
            {
               AS_E("StatsRequest: master timeout", null, "AnaDataStats");
               return (false, null);
            }

            if (!string.IsNullOrEmpty(req.Error))
            {
               AS_E("StatsRequest: " + req.Error, null, "AnaDataStats");
               return (false, null);
            }
            if (req.Responses?.Count == 0)
            {
               AS_E("Stats response ERR: Zero or null response", null, "AnaDataStats");
               return (false, null);
            }
            AS_I("Stats response OK: Response#" + req.Responses?.Count, "AnaDataStats");


            byte[] statBody = new byte[1024];
            int statBodyIndex = 0;
            foreach (var fres in req.Responses)
            {
               UInt16 count = fres.GetDataLength(LibComm.Family, LibComm.Layer);
               if (statBodyIndex + count >= statBody.Length)
                  throw new Exception("TODO sistemare array con dimensione non sufficiente");
               Array.Copy(fres, CommandConstants.HEADER_LENGTH, statBody, statBodyIndex, count);
               statBodyIndex += count;
            }
            AnalyzerDataProvider.AnalyzerData.Statistics = new Statistics(statBody);

            // Firmware from index 1014, serial number from index 1019, family in the last byte
            byte[] fw = AnalyzerDataProvider.AnalyzerData.VComVersionSystemT.Firmware.version;
            Array.Copy(fw, 0, statBody, 1014, fw.Length);
            var sn = AnalyzerDataProvider.AnalyzerData.SerialNumber;
            byte[] snB = sn != null ? BitConverter.GetBytes(sn.Value) : new byte[4];
            Array.Copy(snB, 0, statBody, 1019, snB.Length);
            byte familyHeader = (byte)AnalyzerDataProvider.AnalyzerData.Family;
            statBody[statBody.Length - 1] = familyHeader;

            string raw = Convert.ToBase64String(statBody);
            AS_I("Stats ready for API", "AnaDataStats");
            return (true, raw);
         }
         catch (Exception exc)
         {
            AS_E("Request: failure", exc, "AnaDataStats");
            return (false, null);
         }
      }

      public override async Task<AnalyzerService.BackupArchiveErrors> BackupArchiveFull(string backupFolder, Action<int> progressDelegate, CancellationToken cancelToken)
      {
         return await Task.FromResult(BackupArchiveErrors.FunctionNotAvailable);
      }

      public override async Task<(AnalyzerService.BackupArchiveErrors, List<BackupItem>)> BackupArchiveList(string backupFolder, CancellationToken cancelToken)
      {
         return await Task.FromResult((BackupArchiveErrors.FunctionNotAvailable, new List<BackupItem>()));
      }

      public override async Task<AnalyzerService.BackupArchiveErrors> BackupArchiveRestore(string backupFullPath, Action<int> progressDelegate, CancellationToken cancelToken)
      {
         return await Task.FromResult(BackupArchiveErrors.FunctionNotAvailable);
      }

      public override async Task<int> Connect(Device analyzer, int timeoutMs, CancellationToken cancelToken)
      {
         try
         {
            return await LibComm.Connect(analyzer.ConnectionId, LayerUtility.ScanTimeoutMS(LibComm.Layer), timeoutMs, timeoutMs, 3, 3000, cancelToken, false);
         }
         catch (Exception ex)
         {
            AS_E("k connect error", ex, "Connect");
            return 513;
         }
      }

      public override async Task<bool> Bootstrap(Device analyzer, int timeoutMs, bool pairModeFast, CancellationToken cancelToken)
      {
         KxSessionManager = null;
         MessageErrors messageErrors = new MessageErrors(this, MessageErrors.e_ErrorStage.BootstrapFailed, MessageErrors.e_ErrorLevel.Error, 61);
         bool bres = false;
         try
         {

            AS_I("Bootstrapping...'" + analyzer + "' fastMode=" + pairModeFast, "Bootstrap");
            this.Messenger.Send(new MessageProgress(this, e_ProgressType.CONNECTING, 5, LanguageManager.Instance[3115], "KBootstrap"), 0);

            var connres = await Connect(analyzer, timeoutMs, cancelToken);
            if (connres != 0)
               throw new System.Exception("Cant connect, error=" + connres);

            this.Messenger.Send(new MessageProgress(this, e_ProgressType.CONNECTING, 20, LanguageManager.Instance[3116], "KBootstrap"), 0);
            await Task.Delay(500);

            this.AS_I("Connected successfully to '" + analyzer + "': requiring STOP PREVIOUS COMMAND", "Bootstrap");
            bool res = await AnaStop(cancelToken);
            if (!res)
               throw new System.Exception("Cant command stop");

            this.Messenger.Send(new MessageProgress(this, e_ProgressType.CONNECTING, 25, LanguageManager.Instance[120], "KBootstrap"), 0);
            //Send sysinfo request
            Request reqSysInfo = Request.NewAsync(CommandConstants.SYS_INFO, "", CommunicationEnums.e_DeviceFamily.H2).SetPrivilege(CommunicationEnums.e_CommandPrivilege.USER, CommunicationEnums.e_DeviceFamily.H2, MITEVEX.VCom.e_VComLayer.BleBlast);
            bool rres = await LibComm.AddRequestAsync(reqSysInfo, cancelToken).ConfigureAwait(false);
            if (!rres)
            {
               throw new System.Exception("SysInfoRequest: failure: " + reqSysInfo?.FirstResponse.Stringify());
            }

            if (!string.IsNullOrEmpty(reqSysInfo.Error))
            {
               throw new System.Exception("SysInfoRequest: " + reqSysInfo.Error);
            }
            AS_I("SysInfo response OK: " + reqSysInfo.FirstResponse.Stringify(null), "Bootstrap");

            KxSessionManager = SessionSrv.DecodeSysInfo(reqSysInfo.FirstResponse, out int microsoftError);

            if (KxSessionManager == null)
            {
               messageErrors = new MessageErrors(this, MessageErrors.e_ErrorStage.FirmwareIncompatible, MessageErrors.e_ErrorLevel.Error, microsoftError);
               throw new System.Exception("SysInfoRequest: decode error. Can't start the appropriate KxSessionManager");
            }
            AS_I("SysInfo decode OK", "Bootstrap");
            reqSysInfo = null;
            Messenger.Send(new MessageProgress(this, e_ProgressType.CONNECTING, 30, LanguageManager.Instance[4168], "KBootstrap"), 0);

            #region LOCK
            //Force lock always
#if DEBUG
            bool lockBypass = false;
#else
            bool lockBypass = false;
#endif

            if (LibConstants.K1WhiteList(PrefProvider.Instance.DealerLast, this.KxSessionManager is K1LibSessionManager))
            {
               AS_W("Lock screen ignore: " + PrefProvider.Instance.DealerLast, "Bootstrap");
            }
            else if(lockBypass)
            {
               AS_E("NO LOCK!!!!!!!!!!! Avoiding lock screen", null, "Bootstrap");
            }
            else
            {
               //Send lock request
               reqSysInfo = Request.NewAsync(CommandConstants.REMOTE_LOCK, "", CommunicationEnums.e_DeviceFamily.H2).SetPrivilege(CommunicationEnums.e_CommandPrivilege.USER, CommunicationEnums.e_DeviceFamily.H2, MITEVEX.VCom.e_VComLayer.BleBlast);
               rres = await LibComm.AddRequestAsync(reqSysInfo, cancelToken).ConfigureAwait(false);
               if (!rres)
               {
                  throw new System.Exception("Lock: failure: " + reqSysInfo?.FirstResponse.Stringify());
               }

               if (!string.IsNullOrEmpty(reqSysInfo.Error))
               {
                  throw new System.Exception("Lock: " + reqSysInfo.Error);
               }
               AS_I("Lock response OK: " + reqSysInfo.FirstResponse.Stringify(), "Bootstrap");
               reqSysInfo = null;
            }
            #endregion LOCK
            Messenger.Send(new MessageProgress(this, e_ProgressType.CONNECTING, 40, LanguageManager.Instance[4168], "KBootstrap"), 0);
            //Launches bootstrap
            res = await KxSessionManager.StartBootstrap(timeoutMs,
               pairModeFast, ProgressChanged, cancelToken);
            if (!res)
            {
               AS_E("KxSessionManager " + (pairModeFast ? "FAST " : "") + "bootstrap failed. Status=" + KxSessionManager?.Status, null, "Bootstrap");
               //test if is firmware not supported
               if (KxSessionManager != null)
               {
                  switch (KxSessionManager.Status)
                  {
                     case ExitCode.NotSupported:
                     case ExitCode.WrongDeviceForSession:
                     case ExitCode.NotExpectedData:
                     case ExitCode.WrongDataLength:
                        messageErrors = new MessageErrors(this, MessageErrors.e_ErrorStage.DeviceNotCompatible, MessageErrors.e_ErrorLevel.Error, 
                           LanguageManager.Instance[3244] + " (" + LanguageManager.Instance[664] +" "+ (int)KxSessionManager.Status + ")"
                           );
                        break;
                     case ExitCode.DeviceInMaintenance:
                        messageErrors = new MessageErrors(this, MessageErrors.e_ErrorStage.DeviceNotCompatible, MessageErrors.e_ErrorLevel.Error, 
                           LanguageManager.Instance[3199] + " (" + LanguageManager.Instance[664] + " " + (int)KxSessionManager.Status + ")"
                           );
                        break;
                  }
               }
               throw new System.Exception("Kx startbootstrap failed, timeoutms=" + timeoutMs);
            }

            if (RuntimePlatform.GetValueOrDefault() != e_RuntimePlatform.Windows && (H2AnyKind))
            {
               messageErrors = new MessageErrors(this, MessageErrors.e_ErrorStage.DeviceNotCompatible, MessageErrors.e_ErrorLevel.Error, LanguageManager.Instance[3244]);
               throw new System.Exception("Mobile H2 not supported");
            }
            SessionSrv._PumpOn = false;
            PrefProvider.Instance.DealerLastSet(Family, _ad?.VComVersionDataT?.Dealer);
            AS_I($"KxSessionManager {(pairModeFast ? "FAST " : "")} bootstrapped successfully. Dealer={PrefProvider.Instance.DealerLast} H20020={H20020}, H20010={H20010}, H20021={H20021}", "Bootstrap");
            analyzer.FillDataFromPairing(
               _ad.Model, _ad.Family,
               _ad.BeGreenEdition, H2AnyKind,
               _ad.SerialNumber ?? 0,
               _ad.VComVersionSystemT?.FirmwareS, _ad.VComVersionSystemT?.ProductCodeS);

            bres = true;
            return true;
         }
         catch (Exception ex)
         {
            this.AS_E("Generic", ex, "Bootstrap");
            return false;
         }
         finally
         {
            if (!bres)
            {
               if (SessionSrv.Stage != e_SessionStage.Print)
               {
                  this.Messenger.Send(new MessageProgress(this, e_ProgressType.CONNECTING, 0, "", "KBootstrap"), 0);
                  //fault bonded
                  if (LibComm.Errors == e_VComErrors.ANDROID_BOND_NONE)
                  {
                     AS_E("Bond device error for " + analyzer, null, "Bootstrap");
                     this.Messenger.Send(new MessageErrors(this, MessageErrors.e_ErrorStage.BluetoothPairedAndroid, MessageErrors.e_ErrorLevel.Error, string.Format(LanguageManager.Instance[3198], analyzer?.Model)), 0);
                  }
                  else if (LibComm.Errors == e_VComErrors.MISSING_CHARACTERISTIC_ERROR) //Bonded but wrong characteristic authorization
                  {
                     AS_E("Missing characteristic error for " + analyzer, null, "Bootstrap");
                     this.Messenger.Send(new MessageErrors(this, MessageErrors.e_ErrorStage.BluetoothMissingCharacteristic, MessageErrors.e_ErrorLevel.Error, LanguageManager.Instance[3233]), 0);
                  }
                  else
                  {
                     if (SessionSrv.Stage == default(e_SessionStage))
                        messageErrors = new MessageErrors(this, MessageErrors.e_ErrorStage.BootstrapFailed, MessageErrors.e_ErrorLevel.Error, 3173);

                     if (messageErrors != null)
                        this.Messenger.Send(messageErrors, 0);
                  }
                  this.Stop("BootstrapSerialNumberFailed");
                  if (LibComm.Status == MITEVEX.VCom.e_VComStatus.DISCONNECTED)
                     SessionSrv.Stage = e_SessionStage.PowerOff;
                  else
                     SessionSrv.Stage = e_SessionStage.Idle;
               }
            }
            else
            {
               if (pairModeFast)
               {
                  Messenger.Send(new MessageProgress(this, e_ProgressType.CONNECTING, 100, "", "KBootstrap"), 0);
                  SessionSrv.Stage = e_SessionStage.Idle;
               }
               else
               {
                  Messenger.Send(new MessageProgress(this, e_ProgressType.CONNECTING, 90, "", "KBootstrap"), 0);

                  bool statsUploadRes = await SessionSrv.DataStats();
                  AS_I("stats uploaded result=" + statsUploadRes, "Bootstrap");
                  Messenger.Send(new MessageProgress(this, e_ProgressType.CONNECTING, 100, "", "KBootstrap"), 0);

                  if (this.RuntimePlatform.GetValueOrDefault() != e_RuntimePlatform.Windows)
                  {
                     SessionSrv.PingStart("bootstrap");
                     Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.Saved, "SS.Bootstrap"), 0);
                  }
                  else
                  {
                     this.AS_I("Windows: loading fuel", "Bootstrap");
                     SessionSrv.DownloadAllFuels(4);
                  }
               }
            }
            this.AS_I("Bootstrap procedure finally end", "Bootstrap");
         }
      }
      #endregion

      public override void Stop(string caller)
      {
         try
         {
            AS_I($"{caller} is stopping, vcomstatus={LibComm?.Status}", "Stop");
            AnalyzerDataProvider.AnalyzerData = null;
            LibComm?.Stop(true);
         }
         catch (Exception ex)
         {
            AS_E("Generic", ex, "Stop");
         }
      }
      #region Private
      protected override void ProgressChanged(e_ProgressType type, int progress, string message, string internalDescription)
      {
         try
         {
            //Map progress to 0/50 for connecting and 50/100 for retrieving
            if (type != default(e_ProgressType))
            {
               if (RuntimePlatform.GetValueOrDefault() == e_RuntimePlatform.Windows) //2steps because we only have 100% and we need 50%
               {
                  if (type == e_ProgressType.CONNECTING)
                  {
                     if (this.Family != e_AnalyzerType.K2)
                        progress = progress / 2;
                  }
                  else if (type == e_ProgressType.RETRIEVING_DATA)
                  {
                     progress = 50 + (progress / 2);
                  }
               }
            }

            if (MessageProgress.IsSupported(type))
               Messenger.Send(new MessageProgress(this, type, progress, message, internalDescription), 0);
            else
               Messenger.Send(new MessageProgressMemory(this, type, progress, message, internalDescription), 0);
         }
         catch (Exception ex)
         {
            AS_E("Generic", ex, "ProgressChanged");
         }
      }
      void downloadedFuelsResponse(ExitCode arg1, Request arg2)
      {
         _EndSemaphore.Release();
      }
      void SnapResponse(ExitCode arg1, H2PeriodicStats arg2, Request arg3)
      {
         _SnapResponseCode = arg1;
         _SnapResponseData = arg3;
         _EndSemaphore.Release();
      }
      void VComResponse(ExitCode arg1, Request arg2)
      {
         _SnapResponseCode = arg1;
         _SnapResponseData = arg2;
         _EndSemaphore.Release();
      }

      public override void AnalysisStart(string caller, CancellationToken cancelToken)
      {
         AS_I("Starting analysis by " + caller, "AnalysisStart");
         KxSessionManager?.StartSnap(SessionSrv.AnalysisResponse);
         AS_I("Analysis started by " + caller, "AnalysisStart");

      }
      public override async Task<AnalyzerService.UploadReturn> MemoriesUpload(IEnumerable<TabCustomer> memories, uint? sampleOrNullForsadfAverage, uint? chemistUploadPositionOrNullForFirstFree, bool uploadForPrinting, bool surnameFirst, uint? j1InterventoId, bool registryOnly, CancellationToken cancelToken)
      {

         short errors = 0;
         short step = 0;
         uint startRecordNumber1Based = 1;
         int timeout = 1000;
         int retries = 5;

         try
         {
            if (!uploadForPrinting)
            {
               if (chemistUploadPositionOrNullForFirstFree == null)
               {
                  if (!MemorySlotsDownloaded || _ad.MemorySlots == null)
                  {
                     errors++;
                     AS_E("impossible to know where to upload the memory, downloaded=" + MemorySlotsDownloaded, null, "MemoriesUpload");
                  }
               }
            }
            if (errors == 0)
            {
               //Count total records.plus samples@memory
               int percentTotal = 0;
               int stepsTotal = memories.Count() * 2; //each memory 2 steps
               foreach (var mem in memories)
                  stepsTotal += mem.Samples.Count(s => s.Type.GetValueOrDefault() != sw.j1grpc.AnalysisType.Average) * 2;

               AS_I("Uploading " + memories?.Count() + " memories. Adding to ADP list of " + _ad.MemorySlots?.Count, "MemoriesUpload");

               foreach (TabCustomer memory in memories)
               {
                  bool res2;

                  //Take position 
                  if (!uploadForPrinting)
                  {
                     if (chemistUploadPositionOrNullForFirstFree == null)
                     {
                        //Increment startRecordNumber1Based and get first free position from there
                        startRecordNumber1Based++;
                        startRecordNumber1Based = GetNextFreeRecordNumber(startRecordNumber1Based, _ad.MemorySlots);
                     }
                     else
                     {
                        startRecordNumber1Based = chemistUploadPositionOrNullForFirstFree.Value;
                     }
                  }

                  AS_I($"Uploading memory to @{startRecordNumber1Based}", "MemoriesUpload");

                  //Serialize and upload
                  MemorySlotLib memRecordLib = memory.ToKRecordForUpload(
                     (ushort)startRecordNumber1Based,
                     Family, 
                     _ad.VComVersionDataT.RecordVersion, 
                     _ad.VComVersionDataT.PlantVersion, 
                     (byte)(FuelCurrent?.Number ?? 0),
                     surnameFirst,
                     true);
                  if (memRecordLib == null)
                  {
                     errors++;
                     AS_E($"Cant recreate record from mem {memRecordLib}", null, "MemoriesUpload");
                     return new AnalyzerService.UploadReturn(false, 0, 0);
                  }
                  Record rec = memRecordLib as Record;
                  AS_I("Uploading record#" + rec.Number + " 1/2 | Mem=" + memRecordLib,"MemoriesUpload");

                  var req1 = Request.NewAsync(CommandConstants.WRITE_RECORD(CommunicationEnums.e_CommandPrivilege.USER, 
                     (ushort)rec.Number,
                     0, //pagIndex
                     rec.ToRawByte()), "", CommunicationEnums.e_DeviceFamily.H2);
                  req1.TimeoutMs = timeout;
                  req1.Retries = retries;
                  res2 = await LibComm.AddRequestAsync(req1, cancelToken).ConfigureAwait(false); 
                  if (res2)
                  {
                     step++; //1 for each record/part
                     percentTotal = (100 * step) / stepsTotal;
                     ProgressChanged(e_ProgressType.RETRIEVING_ADP, percentTotal, memRecordLib.ToString(), memRecordLib.ToString());

                     AS_I($"[{step}/{stepsTotal}]Uploading record#" + rec.Number + " 2/2 | Mem=" + memRecordLib, "MemoriesUpload");
                     var req2 = Request.NewAsync(CommandConstants.WRITE_RECORD(CommunicationEnums.e_CommandPrivilege.USER,
                        (ushort)rec.Number,
                        1, //pagIndex
                        rec.ToRawByte()), "", CommunicationEnums.e_DeviceFamily.H2);
                     req2.TimeoutMs = timeout;
                     req2.Retries = retries;
                     res2 = await LibComm.AddRequestAsync(req2, cancelToken).ConfigureAwait(false);
                     ProgressChanged(e_ProgressType.RETRIEVING_ADP, 100 * step / (memories.Count() * 2), memRecordLib.ToString(),memRecordLib.ToString());

                     if (res2)
                     {
                        step++; //1 for each record/part
                        percentTotal = (100 * step) / stepsTotal;
                        ProgressChanged(e_ProgressType.RETRIEVING_ADP, percentTotal, memRecordLib.ToString(), memRecordLib.ToString());

                        if (!registryOnly)
                        {
                           //Write samples
                           foreach (var sample in rec.Samples)
                           {
                              if (sample.Number != 65535)
                              {
                                 step++; //steps
                                 percentTotal = (100 * step) / stepsTotal;
                                 ProgressChanged(e_ProgressType.RETRIEVING_ADP, percentTotal, memRecordLib.ToString(), memRecordLib.ToString());

                                 AS_I($"[{step}/{stepsTotal}]Writing sample #" + sample.Number + " 1/2 of " + rec.Number, "MemoriesUpload");
                                 var req1Samp = Request.NewAsync(CommandConstants.WRITE_SAMPLE(CommunicationEnums.e_CommandPrivilege.USER,
                                 (ushort)rec.Number,
                                 0, //pag
                                 sample.ToRawByte()), "", CommunicationEnums.e_DeviceFamily.H2);
                                 req1Samp.TimeoutMs = timeout;
                                 req1Samp.Retries = retries;
                                 res2 = await LibComm.AddRequestAsync(req1Samp, cancelToken).ConfigureAwait(false);
                                 if (res2)
                                 {
                                    step++; //steps
                                    percentTotal = (100 * step) / stepsTotal;
                                    ProgressChanged(e_ProgressType.RETRIEVING_ADP, percentTotal, memRecordLib.ToString(), memRecordLib.ToString());

                                    AS_I($"[{step}/{stepsTotal}]Writing sample #" + sample.Number + " 3/2 of " + rec.Number, "MemoriesUpload");
                                    var req2Samp = Request.NewAsync(CommandConstants.WRITE_SAMPLE(CommunicationEnums.e_CommandPrivilege.USER,
                                    (ushort)rec.Number,
                                    1, //pag
                                    sample.ToRawByte()), "", CommunicationEnums.e_DeviceFamily.H2);
                                    req2Samp.TimeoutMs = timeout;
                                    req2Samp.Retries = retries;
                                    res2 = await LibComm.AddRequestAsync(req2Samp, cancelToken).ConfigureAwait(false);
                                 }
                                 if (!res2)
                                 {
                                    //stop on first fail
                                    break;
                                 }
                              }
                           }
                        }
                        else AS_D("upload registry only", "MemoriesUpload");

                     //Update ADP
                     if (res2 && _ad.MemorySlots != null)
                        {
                           AS_I("Uploaded record#" + rec.Number + " | Mem=" + memRecordLib, "MemoriesUpload");
                           int i = _ad.MemorySlots.Count;
                           for (int n = 0; n < _ad.MemorySlots.Count; n++)
                           {
                              if (_ad.MemorySlots[n].Number > rec.Number)
                              {
                                 i = n;
                                 break;
                              }
                           }
                           AS_D("Uploaded record#" + rec.Number + ", inserting @" + i + " over " + _ad.MemorySlots.Count + " totals", "MemoriesUpload");
                           _ad.MemorySlots.Insert(i, rec);
                        }
                     }
                  }
                  if (!res2)
                  {
                     errors++;
                     AS_E("Wrote error uploading record#" + rec.Number + " | Mem=" + memRecordLib, null, "MemoriesUpload");
                  }
               }
            }
         }
         catch (Exception ex)
         {
            AS_E("Error uploading", ex, "MemoriesUpload");
            throw;
         }
         finally
         {
            ProgressChanged(EllaLio.Core.Utils.e_ProgressType.RETRIEVING_ADP, 100, null, null);
         }
         return new AnalyzerService.UploadReturn(errors == 0, startRecordNumber1Based, null);

      }

      public override Task<bool> ConfigSet(AnalyzerConfiguration config, CancellationToken cancelToken)
      {
         _configModel = config;
         return AnaConfigSet(cancelToken);
      }
      public override Task<bool> ConfigMeasListSet(AnalyzerConfiguration config, CancellationToken cancelToken)
      {
         _configModel = config;
         return AnaConfigMeasListSet(cancelToken);
      }

      public override Task<bool> FuelUpdateUser(FuelLib userFuel)
      {
         _ad?.FuelUpdateUser(userFuel);
         return Task.FromResult(true);
      }

      public override Task<bool> UpdateAlarms(byte[] rawAlarmsKx)
      {
         _ad.UpdateAlarms(rawAlarmsKx);
         return Task.FromResult(true);
      }

      private uint GetNextFreeRecordNumber(uint startRecordNumber1based, List<MemorySlotLib> adp)
      {
         AS_D("Searching free slot number starting@" + startRecordNumber1based + " from " + adp?.Count + " existing memories", "GetNextFreeRecordNumber");
         for (int i = 0; i < adp.Count; i++)
         {
            AS_D("START@" + startRecordNumber1based + ". ADP[" + i + "].Number=" + adp[i].Number + " > " + startRecordNumber1based, "GetNextFreeRecordNumber");
            if (adp[i].Number > startRecordNumber1based)
            {
               AS_D("START@" + startRecordNumber1based + " foud hole[" + i + "] @" + startRecordNumber1based, "GetNextFreeRecordNumber");
               break;
            }
            if (adp[i].Number < startRecordNumber1based)
               AS_D("START@" + startRecordNumber1based + " > ADP[" + i + "]=" + adp[i].Number, "GetNextFreeRecordNumber");
            else
               startRecordNumber1based++;
         }
         AS_I("UPLOADING@" + startRecordNumber1based, "GetNextFreeRecordNumber");
         return startRecordNumber1based;
      }
      #endregion

      #region ConfigView
      public override Task<bool> AnaConfigGet(CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      public override Task<bool> AnaOperators(CancellationToken cancelToken)
      {
         return Task.FromResult<bool>(true);
      }

      public override async Task<bool> AnaOperatorsSet(System.Collections.ObjectModel.ObservableCollection<Operator> ops, CancellationToken cancelToken)
      {
         // The rows of a copy take the names of the screen's list, in its order; rows past its end are emptied.
         // The screen's own operators keep their names; the copy becomes the session's once written.
         EllaLio.Core.Data.Analyzer.Operators written = (EllaLio.Core.Data.Analyzer.Operators)_ad.Operators.Copy();
         List<string> names = ops.Select(o => o.Name).ToList();
         for (int i = 0; i < written.List.Count; i++)
            written.List[i].Name = i < names.Count ? names[i] : "";
         byte[] raw = written.ToRawByte();
         //2 steps
         Request req = Request.NewAsync(
            new UploadOperation(
               Upload.USER_OPERATORS1,
               raw.SubArray(0, 256),
               CommandConstants.WRITE_CONFIGURATION_FUNCTION,
               (byte)1,
               CommandConstants.WRITE_OPERATORS_CODE, CommunicationEnums.e_CommandPrivilege.USER)
            .GetWriteCommand(),
            "", CommunicationEnums.e_DeviceFamily.H2);
         bool res = await LibComm.AddRequestAsync(req, cancelToken).ConfigureAwait(false);
         if (res)
         {
            AS_I("Saved operators 1/2", "AnaOperatorsSet");
            req = Request.NewAsync(
               new UploadOperation(
                  Upload.USER_OPERATORS2,
                  raw.SubArray(256, 256),
                  CommandConstants.WRITE_CONFIGURATION_FUNCTION,
                  (byte)2,
                  CommandConstants.WRITE_OPERATORS_CODE, CommunicationEnums.e_CommandPrivilege.USER)
               .GetWriteCommand(),
               "", CommunicationEnums.e_DeviceFamily.H2);
            res = await LibComm.AddRequestAsync(req, cancelToken).ConfigureAwait(false);
            if (res)
            {
               AS_I("Saved operators 2/2", "AnaOperatorsSet");
               _ad.Operators = written;
               Messenger.Send(new MessagePrefsChanged(this, MessagePrefsChanged.e_PrefStatus.OperatorsUpdated, "SS.UpdateOperators"), 0);
               return true;

            }
         }
         AS_E("Saving operator FAILED", null, "AnaOperatorsSet");
         return res;
      }

      public override Task<bool> AnaSensors(CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }


      #endregion

      #region J1_starts_here
      public override Task<Cliente> AnaJ1ClienteGet(uint id, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      public override Task<Cliente> AnaJ1ClienteUpdate(Cliente c, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      public override Task<Cliente> AnaJ1ClienteCreate(Cliente c, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      public override Task<Sito> AnaJ1SitoGet(uint id, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      public override Task<Sito> AnaJ1SitoUpdate(Sito c, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      public override Task<Sito> AnaJ1SitoCreate(Sito c, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      public override Task<Intervento> AnaJ1InterventoGet(uint id, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }
      public override Task<Intervento> AnaJ1InterventoUpdate(Intervento c, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      public override Task<Intervento> AnaJ1InterventoCreate(Intervento c, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }
      public override Task<Analysis> AnaJ1AnalysisCreate(Analysis c, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }
      public override Task<Analysis> AnaJ1AnalysisUpdate(Analysis a, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }
      public override Task<Clienti> AnaJ1DownloadClientiLight(CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }
      public override Task<Siti> AnaJ1DownloadSiti(uint clienteId, Action<int> progressDelegate, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }
      public override Task<List<TabCustomer>> AnaJ1DownloadClientiFull(List<Cliente> clientiLight, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }
      public override Task<Interventi> AnaJ1DownloadInterventi(uint sitoId, Action<int> progressDelegate, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      public override Task<Analyses> AnaJ1DownloadAnalisi(uint interventoId, Action<int> progressDelegate, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }
      public override Task<Fuel> AnaJ1FuelCreate(Fuel f, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }
      public override Task<Fuel> AnaJ1FuelUpdate(Fuel f, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }
      public override Task<Fuel> AnaJ1FuelDelete(uint id, CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      public override Task<AnalysisDataElements> AnaJ1Snap(CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }
      public override Task<AnalysisPlayStatus> AnaJ1SnapStatus(CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      public override Task<bool> AnaClearUnsavedAnalyses(CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }

      public override Task<bool> AnaJ1AnalysisDone(CancellationToken cancelToken)
      {
         throw new NotSupportedException();
      }
      #endregion

   }
}
