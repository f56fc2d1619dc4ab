/*
 * Implements the analyzer service over a BLE link by turning every device operation into a
 * request-response exchange through LibComm. Each method builds a header naming a remote command
 * and may append a protobuf-serialized message as payload. It then queues the request with
 * AddRequestAsync, checks it with RequestFail where it needs a usable reply, and parses the
 * response payload back into a protobuf message. Failures are thrown and caught inside most
 * methods, so callers usually see false, null or an error status instead of an exception. Several
 * calls depend on state filled earlier: AnaConfigGet loads _configExt and the two measure lists
 * that other methods read, and the list downloads share the progress fields with progressStep.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using MITEVEX.J1Comm;
using MITEVEX.J1Comm.Data;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using sw.j1grpc;
using EllaLio.Core.Communication;
using EllaLio.Core.Communication.J1;
using EllaLio.Core.Data.Analyzer;
using AASW15.Interfaces;
using AASW15.Models;
using Analysis = sw.j1grpc.Analysis;
using Fuel = sw.j1grpc.Fuel;
using e_AnalysisDataloggerCmd = EllaLio.Core.Communication.CommandConstants.e_AnalysisDataloggerCmd;

namespace AASW15.Services;

/// <summary>
/// AnalyzerService for BLE connections.
/// </summary>
public sealed class JBleAnalyzerService(SessionService sessionService, IVCom vcom): JAnalyzerService(sessionService, new LibCommunicationManager(vcom, CommunicationEnums.e_DeviceFamily.J1Ble, 0))
{
    #region backup service overrides
    /// <summary>
    /// Archive backup, listing and restore are not offered over this connection; each returns
    /// FunctionNotAvailable at once without contacting the device.
    /// </summary>
    public override Task<BackupArchiveErrors> BackupArchiveFull(string backupFolder, Action<int> progressDelegate, CancellationToken cancelToken)
    {
        return Task.FromResult(BackupArchiveErrors.FunctionNotAvailable);
    }
    public override Task<(BackupArchiveErrors errors, List<BackupItem>? list)> BackupArchiveList(string backupFolder, CancellationToken cancelToken)
    {
        // The list is returned empty rather than null, so callers can enumerate it even alongside
        // this failure code.
        return Task.FromResult((BackupArchiveErrors.FunctionNotAvailable, new List<BackupItem>()));
    }
    public override Task<BackupArchiveErrors> BackupArchiveRestore(string backupFullPath, Action<int> progressDelegate, CancellationToken cancelToken)
    {
        return Task.FromResult(BackupArchiveErrors.FunctionNotAvailable);
    }
    #endregion

    #region download FULL/LEAN overrides
    #region new
    /// <summary>
    /// download all fuels configured in analyzer; specialization for BLE connections
    /// </summary>
    public override async Task<bool> AnaDownloadFuelsAll(CancellationToken cancelToken)
    {
        // Works in two phases: one request fetches the index list of configured fuels, then one
        // request per index fetches the full record. A failed list request aborts the whole
        // download and returns false. A failed single-fuel request is only logged and skipped, so
        // FuelsValid may end up holding fewer fuels than the list announced.
        try
        {
            //## step1: request fuels list
            FuelElements? er;
            // The list request carries only the command header and no payload.
            var requests = J1CommandsExtensions.J1BuildHeader("FuelDataGetAsync");
            var request = Request.NewAsync(requests, "", LibComm.Family);
            // AddRequestAsync returning false covers delivery failure; RequestFail additionally
            // rejects a null request or one whose Success check for this family and layer is not
            // true. Either case throws into the catch below.
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"Response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            // J1GetPayload extracts the payload from the collected response; the protobuf parser
            // throws on malformed data, which also lands in the catch.
            er = FuelElements.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_I("Fuels response OK. FuelElements=" + er?.List?.Count);
            // The cache is cleared only after the list has arrived, so a failed list request
            // leaves the previous FuelsValid content untouched.
            FuelsValid.Clear();
            foreach (var el in er?.List ?? [])
            {
                // Waits 200 ms before each per-fuel request. The delay does not take cancelToken,
                // so cancellation is only noticed at the next AddRequestAsync.
                await Task.Delay(200);
                //## step2: request single fuel data
                requests = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("FuelGetRecordAsync"), new FuelQuery() { FuelId = el.Index }.ToByteArray());
                // The query message carries the index taken from the list entry as FuelId; it is
                // serialized and appended after the header.
                var request1 = Request.NewAsync(requests, "", LibComm.Family);
                if (await LibComm.AddRequestAsync(request1, cancelToken).ConfigureAwait(false) == false || RequestFail(request1))
                {
                    // Logged as a warning only; fuels already added stay in FuelsValid and the
                    // loop moves to the next index.
                    AS_W($"Fuel failure, index{el.Index}");
                    continue;
                }
                var fuel = global::sw.j1grpc.Fuel.Parser.ParseFrom(request1.Responses.J1GetPayload());
                // Each record is wrapped in a J1Fuel before being cached.
                FuelsValid.Add(new J1Fuel(fuel));
                AS_I("Fuel response OK. FuelId=" + fuel?.FuelId);
            }
            // Reaching this point means the list parsed, since parse errors throw; an empty list
            // still returns true, with FuelsValid left empty.
            return er != null;
        }
        catch (Exception ex)
        {
            // Any thrown failure, including parse errors, ends in false; FuelsValid then holds
            // whatever was added before the failure.
            AS_E($"GetFuelsAllRequest: failure", ex);
            return false;
        }
    }

    /// <summary>
    /// download current fuel configured in analyzer; specialization for BLE connections
    /// </summary>
    public override async Task<bool> AnaDownloadFuelCurrent(CancellationToken cancelToken)
    {
        // Fetches only the fuel selected in the external configuration, so AnaConfigGet must have
        // loaded _configExt first. If it is null, the dereference below throws and the method
        // returns false.
        try
        {
            // Cleared before the request, so any failure leaves FuelsValid empty rather than
            // holding older fuels.
            FuelsValid.Clear();
            //## step2: request current fuel data
            AS_D($"Loading current fuel {_configExt?.Fuel}...");
            // Reuses the single-record command from AnaDownloadFuelsAll, with the configured fuel
            // id as FuelId.
            var requests = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("FuelGetRecordAsync"), new FuelQuery() { FuelId = _configExt!.Fuel }.ToByteArray());
            var request1 = Request.NewAsync(requests, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request1, cancelToken).ConfigureAwait(false) == false || RequestFail(request1))
            {
                throw new Exception($"Response failure: '{request1?.Error}': #responses={request1?.Responses?.Count}");
            }
            var fuel = global::sw.j1grpc.Fuel.Parser.ParseFrom(request1.Responses.J1GetPayload());
            AS_D($"Loaded current fuel {fuel?.Nome}:{fuel?.FuelId}");
            FuelsValid.Add(new J1Fuel(fuel));
            // After a successful parse the cache holds exactly one fuel.
            return fuel != null;
        }
        catch (Exception ex)
        {
            AS_E($"GetFuelCurrentRequest: failure", ex);
            return false;
        }
    }
    #endregion
    #endregion

    #region generic fields
    /// <summary>
    /// Total frame count of the running multi-frame download. It is null until progressStep sees
    /// the first frame and derives the total from that frame's remaining-frame count.
    /// </summary>
    private int? _ProgressTotalFrames;
    /// <summary>
    /// Progress callback of the running list download. The download methods set it and progressStep
    /// invokes it; it is cleared when such a download fails.
    /// </summary>
    private Action<int>? _ProgressDelegate;
    #endregion

    #region device generic commands
    /// <summary>
    /// stop uds device
    /// </summary>
    public override async Task<bool> AnaStop(CancellationToken cancelToken)
    {
        // No stop command is sent on this connection; the call completes at once with true.
        return await Task.FromResult(true);
    }
    /// <summary>
    /// ping uds device and return computed battery icon in UTF8
    /// </summary>
    public override async Task<(bool success, string analyzer, string printer)> AnaPing(CancellationToken cancelToken)
    {
        // Sends a ping and converts the reported battery percentage and charging flag into the
        // icon string returned in the analyzer slot. On success the printer string is empty.
        try
        {
            //get request data
            var requests = J1CommandsExtensions.J1BuildHeader("SDKPingGet");
            var request = Request.NewAsync(requests, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"Response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            var dec = SdkPingState.Parser.ParseFrom(request.Responses.J1GetPayload());
            // BatteryIconGet combines percentage and charging state into the displayed icon.
            var j1curr = BatteryIconGet(dec.BatteryPercentage, dec.BatteryCharging);
            // request cannot be null here because RequestFail would already have thrown, so
            // success is true whenever this line is reached.
            return ((request != null), j1curr, "");
        }
        catch (Exception ex)
        {
            AS_E("PingRequest: failure", ex);
            // A failed ping reports success false, an empty battery icon and "No response" in the
            // printer slot.
            return (false, "", "No response");
        }
    }
    /// <summary>
    /// turn on/off the air-pump.
    /// </summary>
    public override async Task<bool> AnaPump(bool on, CancellationToken cancelToken)
    {
        // Sends the desired pump state and reads back the state the device reports. The method is
        // true only when the echoed Enabled equals the requested value, so a device that keeps its
        // old state yields false even though the exchange succeeded.
        try
        {
            var m = new PumpGasState() { Enabled = on };
            byte[] bytes = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("PumpGasSet"), m.ToByteArray());
            var request = Request.NewAsync(bytes, "", LibComm.Family);
            // Logs the message's protobuf text form before sending.
            AS_I("Sending pump state=" + m);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"Response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            PumpGasState dec = PumpGasState.Parser.ParseFrom(request?.Responses.J1GetPayload());
            AS_I("Pump response OK. PumpState=" + dec);
            return dec != null && dec.Enabled == on;
        }
        catch (Exception ex)
        {
            AS_E($"PumpRequest: failure", ex);
            return false;
        }
    }
    #endregion

    #region config get/set commands
    /// <summary>
    /// Get the full configuration + other things needed from uds device.
    /// </summary>
    public override async Task<bool> AnaConfigGet(CancellationToken cancelToken)
    {
        // Three requests run in order: external configuration, then the measure list, then the
        // print list, with a 200 ms pause before the second and third. A failed step throws, so
        // later steps are skipped. Fields already assigned by earlier steps keep their new values.
        try
        {
            //## step1: request config get
            var requests = J1CommandsExtensions.J1BuildHeader("ExternalConfigGetAsync");
            var request = Request.NewAsync(requests, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"Response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            // _configExt is the configuration that AnaConfigSet sends back and that
            // AnaDownloadFuelCurrent and AnaJ1SnapStatus read.
            _configExt = ExternalConfig.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_I($"Get external config OK: {_configExt != null}.");
            //## also request measures list and other needed stuff
            await Task.Delay(200);
            requests = J1CommandsExtensions.J1BuildHeader("AnalysisMeasureListGetAsync");
            request = Request.NewAsync(requests, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"Response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            // Stored so AnaConfigMeasListSet can write it back to the device.
            _MeasuresListAvailable = AnalysisDataElements.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_I($"Get analysis measure list OK: len={_MeasuresListAvailable?.List?.Count}");
            //## also request reports list and other needed stuff
            await Task.Delay(200);
            requests = J1CommandsExtensions.J1BuildHeader("PrintMeasureListGetAsync");
            request = Request.NewAsync(requests, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"Response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            // Both lists use the same AnalysisDataElements message type; this one holds the
            // entries for printing.
            _ReportsListAvailable = AnalysisDataElements.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_I($"Get print measure list OK: len={_ReportsListAvailable?.List?.Count}");
            // ParseFrom does not return null, so this is true whenever all three steps succeed.
            return _configExt != null;
        }
        catch (Exception ex)
        {
            AS_E($"GetConfigRequest: failure", ex);
            return false;
        }
    }
    /// <summary>
    /// Set the full configuration to the uds device.
    /// </summary>
    public override async Task<bool> AnaConfigSet(CancellationToken cancelToken)
    {
        // Sends _configExt to the device and then, on the Windows runtime platform only, also
        // sends the currently selected operator. The configuration step checks only the
        // AddRequestAsync result, not RequestFail. A failure while setting the operator is logged
        // in its own catch and does not change the true result.
        try
        {
            // Requires a prior AnaConfigGet; a null _configExt throws here, and the method returns
            // false.
            var requests = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("ExternalConfigSetAsync"), _configExt!.ToByteArray());
            var request = Request.NewAsync(requests, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false)
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            AS_I("set external config OK");
            // Operator selection is sent only on Windows; on other platforms the method returns
            // right after the configuration write.
            if (RuntimePlatform == e_RuntimePlatform.Windows)
            {
                //## now set the currently selected operator
                var op = OperatorGet(OperatorCurrentIndex);
                // OperatorGet yields null for an index outside the known operators. That case is
                // logged as a warning below and nothing is sent.
                if (op is not null)
                {
                    try
                    {
                        // The operator's id and name are sent with OperatorSelected set to true to
                        // mark it as current.
                        OperatorElementState opCurr = new OperatorElementState() { OperatorId = op.Id, OperatorName = op.Name, OperatorSelected = true };
                        requests = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("OperatorCurrentSet"), opCurr?.ToByteArray());
                        request = Request.NewAsync(requests, "", LibComm.Family);
                        if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false)
                            throw new Exception($"Set operator response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
                        // The reply is a list of operators; the log picks out the one the device
                        // reports as selected.
                        OperatorElementsState dec = OperatorElementsState.Parser.ParseFrom(request.Responses.J1GetPayload());
                        AS_D($"set operator #{dec?.List?.FirstOrDefault(o => o.OperatorSelected)}");
                    }
                    catch (Exception ex)
                    {
                        // Caught locally so an operator failure never turns the configuration
                        // write into a failure.
                        AS_E($"impossible to set operator #{op.Id} name={op.Name} via bluetooth", ex);
                    }
                }
                else
                {
                    // The warning records both the index and the operator count, showing why no
                    // operator was found.
                    AS_W($"out of range operator, index={OperatorCurrentIndex} but count={_operators?.List?.Count}");
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            AS_E($"SetConfigRequest: failure", ex);
            return false;
        }
    }
    /// <summary>
    /// Writes back the measure list and then the print list cached by AnaConfigGet, with a 200 ms
    /// pause in between. If the first write fails, the second is never sent. If either cached list
    /// is null, the dereference throws and false is returned.
    /// </summary>
    public override async Task<bool> AnaConfigMeasListSet(CancellationToken cancelToken)
    {
        try
        {
            //## step1: set measurements to be executed
            var requests = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("AnalysisMeasureListSetAsync"), _MeasuresListAvailable!.ToByteArray());
            var request = Request.NewAsync(requests, "", LibComm.Family);
            // These writes check only the AddRequestAsync result; RequestFail is not applied and
            // no reply is parsed.
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false)
                throw new Exception($"AnaConfigMeasListSet.meas response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            AS_I("AnaConfigMeasListSet.meas config OK");
            //## step2: set reports to be printed.
            await Task.Delay(200);
            requests = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("PrintMeasureListSetAsync"), _ReportsListAvailable!.ToByteArray());
            request = Request.NewAsync(requests, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false)
                throw new Exception($"AnaConfigMeasListSet.print response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            AS_I("AnaConfigMeasListSet.print config OK");
            return true;
        }
        catch (Exception ex)
        {
            AS_E($"AnaConfigMeasListSet: failure", ex);
            return false;
        }
    }
    #endregion

    #region operators
    /// <summary>
    /// get all the user-configured Operators in uds device.
    /// </summary>
    public override async Task<bool> AnaOperators(CancellationToken cancelToken)
    {
        // Requests the full operator list with an empty query string. It hands the decoded
        // Operatori to AnaOperatorsGet, whose result becomes the return value.
        try
        {
            //make request for operators
            var op = new OperatoreQuery() { Query = "" };
            byte[] raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("ListOperatoreAsync"), op!.ToByteArray());
            Request req = Request.NewAsync(raw, "", LibComm.Family);
            // RequestFail guards the parse, so a request without a usable response throws before
            // decoding.
            if (await LibComm.AddRequestAsync(req, cancelToken).ConfigureAwait(false) == false || RequestFail(req))
                throw new Exception($"External response failure: '{req?.Error}': #responses={req?.Responses?.Count}");
            //decode response
            Operatori operatori = Operatori.Parser.ParseFrom(req.Responses.J1GetPayload());
            var ok = AnaOperatorsGet(operatori);
            AS_I($"Operators get response OK: {ok}. OperatorsLen=" + operatori?.Operatori_?.Count);
            return ok;
        }
        catch (Exception ex)
        {
            AS_E($"OperatorsGetRequest: failure", ex);
            return false;
        }
    }
    /// <summary>
    /// set list of all the user-configured Operators in uds device.
    /// </summary>
    public override async Task<bool> AnaOperatorsSet(ObservableCollection<Operator> ops, CancellationToken cancelToken)
    {
        // Brings the device's operators in line with ops in two passes. First, entries with an Id
        // of zero or less are created, and existing entries whose name differs from the cached
        // original are renamed. Then every original operator whose id no longer appears in ops is
        // deleted. A failed request throws and aborts all remaining work with false; errors only
        // collects per-item problems that do not stop the loops.
        try
        {
            bool errors = false;
            //## step1: create/update ops
            for (int i = 0; i < ops.Count; i++)
            {
                var newop = ops[i];
                // Id values of zero or less mark operators not yet known to the device.
                if (newop.Id <= 0)
                {
                    //new op: step1.1 create op
                    Operatore protoop = new Operatore()
                    {
                        Attivo = true,
                        Nome = ByteString.CopyFrom(System.Text.Encoding.UTF8.GetBytes(newop.Name ?? "")),
                        Ordine = newop.Order > 0 ? newop.Order : i + 1,
                        Avatar = ByteString.CopyFrom(System.Text.Encoding.UTF8.GetBytes(newop.Avatar ?? "")),
                    };
                    // Name and avatar are sent as UTF-8 bytes, with null treated as empty. Order
                    // falls back to the list position plus one when it is not positive; for
                    // example, the third entry (i = 2) with Order 0 is sent with Ordine 3.
                    byte[] raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("CreateOperatoreAsync"), protoop.ToByteArray());
                    Request req = Request.NewAsync(raw, "", LibComm.Family);
                    if (await LibComm.AddRequestAsync(req, cancelToken).ConfigureAwait(false) == false || RequestFail(req))
                        throw new Exception($"External response failure: '{req?.Error}': #responses={req?.Responses?.Count}");
                    // The operator returned by the device replaces the local protobuf object and
                    // carries the assigned OperatoreId and Ordine.
                    protoop = Operatore.Parser.ParseFrom(req.Responses.J1GetPayload());
                    AS_D($"created operator #{protoop?.OperatoreId}, ordine={protoop?.Ordine}");
                    if (protoop is not null)
                    {
                        // The device-assigned id and order are written back into the caller's
                        // Operator, so a later call treats it as existing and updates it instead
                        // of creating it again.
                        newop.Id = protoop.OperatoreId;
                        newop.Order = protoop.Ordine;
                    }
                    else
                    {
                        errors = true;
                    }
                }
                else
                {
                    //old op: update the name if it changed
                    var oldop = _originalOperators?.Operatori_?.Where(o => o.OperatoreId == newop.Id).FirstOrDefault();
                    // Compares the cached original name, decoded from UTF-8, with the edited name.
                    // Only a changed name triggers an update, and an id missing from the cache is
                    // skipped.
                    if (oldop is not null && System.Text.Encoding.UTF8.GetString(oldop.Nome.ToByteArray()) != newop.Name)
                    {
                        //step 2.2: update op
                        oldop.Nome = ByteString.CopyFrom(System.Text.Encoding.UTF8.GetBytes(newop.Name ?? ""));
                        // The cached original entry has just received the new name and is sent
                        // whole, so its other fields go out unchanged. That cached entry keeps the
                        // new name even if this request fails.
                        byte[] raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("UpdateOperatoreAsync"), oldop.ToByteArray());
                        Request req = Request.NewAsync(raw, "", LibComm.Family);
                        if (await LibComm.AddRequestAsync(req, cancelToken).ConfigureAwait(false) == false || RequestFail(req))
                            throw new Exception($"External response failure: '{req?.Error}': #responses={req?.Responses?.Count}");
                        oldop = Operatore.Parser.ParseFrom(req.Responses.J1GetPayload());
                        AS_D($"updated operator #{oldop?.OperatoreId}, ordine={oldop?.Ordine}");
                        if (oldop is null)
                        {
                            errors = true;
                        }
                    }
                }
            }
            //## step2: delete
            var deletelist = _originalOperators?.Operatori_?.Where(dbop => ops.Any(o => o.Id == dbop.OperatoreId) == false);
            // deletelist is a deferred LINQ query over the cached originals that keeps those whose
            // id matches no entry in ops. Count() and the loop each run it again against ops as it
            // stands after the first pass.
            if (deletelist?.Count() > 0)
            {
                foreach (var delop in deletelist)
                {
                    // The 200 ms wait comes before each delete request and does not observe
                    // cancelToken.
                    await Task.Delay(200);
                    // The whole cached original entry is sent as the delete payload.
                    byte[] raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("DeleteOperatoreAsync"), delop.ToByteArray());
                    Request req = Request.NewAsync(raw, "", LibComm.Family);
                    if (await LibComm.AddRequestAsync(req, cancelToken).ConfigureAwait(false) == false || RequestFail(req))
                        throw new Exception($"External response failure: '{req?.Error}': #responses={req?.Responses?.Count}");
                    Operatore deleted = Operatore.Parser.ParseFrom(req.Responses.J1GetPayload());
                    if (deleted is null)
                    {
                        // deletelist.Count() runs the query again just for this log message.
                        AS_E($"failed deleting operator #{delop?.OperatoreId}/{deletelist.Count()}");
                        errors = true;
                        continue;
                    }
                    AS_D($"deleted operator #{deleted?.OperatoreId}/{deletelist.Count()}, ordine={deleted?.Ordine}");
                }
            }
            // True only when no item set errors; thrown failures never reach this line.
            return !errors;
        }
        catch (Exception ex)
        {
            AS_E($"OperatorsSetRequest: failure", ex);
            return false;
        }
    }
    #endregion

    #region analysis control commands
    /// <summary>
    /// get the diagnostic sensors together with their details
    /// </summary>
    public override async Task<bool> AnaSensors(CancellationToken cancelToken)
    {
        // Requests the sensor list with Mode set to true, then fetches the details for each sensor
        // id one at a time. A failed detail request, or a reply without a detail list, just leaves
        // that sensor out; only a failed list request throws. Sensors is replaced only when the
        // list arrives, and the return value says whether it did.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("DiagnosticSensorsGet"), new DiaSensorMode() { Mode = true }?.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            DiaSensorElements dec = DiaSensorElements.Parser.ParseFrom(request.Responses.J1GetPayload());
            if (dec?.List is not null)
            {
                Sensors.Clear();
                foreach (var el in dec.List)
                {
                    await Task.Delay(200);
                    // Each sensor's id is sent wrapped in the UInt32Value well-known type.
                    raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("DiagnosticSensorIdDetailsGet"), new UInt32Value() { Value = el.Id }?.ToByteArray());
                    request = Request.NewAsync(raw, "", LibComm.Family);
                    // Success is tested inline here instead of throwing, so a failed detail
                    // request simply moves on to the next sensor.
                    if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) is true && RequestFail(request) == false)
                    {
                        var det = DiaSensorDetails.Parser.ParseFrom(request.Responses.J1GetPayload());
                        if (det?.List is not null)
                        {
                            // J1Sensor pairs the id from the list with the fetched details.
                            Sensors.Add(new J1Sensor(el.Id, det));
                        }
                    }
                }
            }
            AS_I($"Sensors response OK: {dec?.List is not null}. SensorsLen=" + dec?.List?.Count);
            return dec?.List is not null;
        }
        catch (Exception ex)
        {
            AS_E($"SensorsRequest: failure", ex);
            return false;
        }
    }
    /// <summary>
    /// get the measures selected for the current analysis
    /// </summary>
    public override async Task<AnalysisDataElements?> AnaJ1Snap(CancellationToken cancelToken)
    {
        // Fetches the measures selected for the current analysis and returns the decoded list
        // directly, or null on any failure; nothing is cached.
        try
        {
            var raw = J1CommandsExtensions.J1BuildHeader("AnalysisSelectedMeasureListGetByApp");
            var request = Request.NewAsync(raw, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            return AnalysisDataElements.Parser.ParseFrom(request.Responses.J1GetPayload());
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1Snap: failure", ex);
            return null;
        }
    }
    /// <summary>
    /// The Analysis Datalogger periodic-tick request
    /// </summary>
    public override async Task<AnalysisPlayStatus?> AnaJ1SnapStatus(CancellationToken cancelToken)
    {
        // Returns the decoded play status, or null on failure. The log line below dereferences
        // _configExt, so without a prior AnaConfigGet it throws, and the method returns null even
        // though the device answered.
        try
        {
            //request play status
            var raw = J1CommandsExtensions.J1BuildHeader("AnalysisPlayStatusGetNoSideEffect");
            var request = Request.NewAsync(raw, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            var dec = AnalysisPlayStatus.Parser.ParseFrom(request.Responses.J1GetPayload());
            // Logs the datalogger mode, the completion flag, the current sample against the
            // configured sample count, and the elapsed values.
            AS_I($"DLmode:{_configExt!.Datalogger.Mode} DLcomplete={dec.Complete} sample_cur:{dec.Sample}/{_configExt.Datalogger.Samples} max:{dec.MaxElapsed} {dec.Timer}s");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1SnapStatus: failure", ex);
            return null;
        }
    }
    /// <summary>
    /// Delete all the unsaved analyses.
    /// </summary>
    public override async Task<bool> AnaClearUnsavedAnalyses(CancellationToken cancelToken)
    {
        // Sends a header-only delete-all command. Success depends only on AddRequestAsync; there
        // is no RequestFail check and no payload is parsed.
        try
        {
            var raw = J1CommandsExtensions.J1BuildHeader("AnalysisDeleteAll");
            var request = Request.NewAsync(raw, "", LibComm.Family);
            var ok = await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false);
            if (ok == false)
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            AS_I("AnaClearUnsavedAnalyses response OK");
            return ok;
        }
        catch (Exception ex)
        {
            AS_E($"AnaClearUnsavedAnalyses: failure", ex);
            return false;
        }
    }
    /// <summary>
    /// control analysis[DL] play/pause/stop/reset; return true if cmd is accepted
    /// </summary>
    public override async Task<bool> AnaAnalysisToggle(e_AnalysisDataloggerCmd desiredStatus, CancellationToken cancelToken)
    {
        // Maps each supported datalogger command to its device command name. Any other enum value
        // throws before anything is sent, so the method returns false. Only the delivery result
        // decides success; the reply is not parsed.
        try
        {
            byte[] raw;
            switch (desiredStatus)
            {
                case e_AnalysisDataloggerCmd.STOP:
                    raw = J1CommandsExtensions.J1BuildHeader("AnalysisStopSetAsync");
                    break;
                case e_AnalysisDataloggerCmd.PLAY:
                    raw = J1CommandsExtensions.J1BuildHeader("AnalysisPlaySet");
                    break;
                case e_AnalysisDataloggerCmd.PAUSE:
                    raw = J1CommandsExtensions.J1BuildHeader("AnalysisPauseSetAsync");
                    break;
                case e_AnalysisDataloggerCmd.PAUSE_RESET:
                    raw = J1CommandsExtensions.J1BuildHeader("AnalysisPauseResetSetAsync");
                    break;
                default:
                    // Thrown inside the try, so an unsupported command ends as a logged false
                    // result, not as an exception.
                    throw new Exception($"Desired {desiredStatus} not implemented");
            }
            //request data to analyzer
            var request = Request.NewAsync(raw, "", LibComm.Family);
            var ok = await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false);
            if (ok == false)
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            AS_I("AnalysisToggle response OK. AnalysisToggleCmd=" + desiredStatus.ToString());
            return ok;
        }
        catch (Exception ex)
        {
            AS_E($"AnalysisToggleRequest: failure", ex);
            return false;
        }
    }
    /// <summary>
    /// Start the analyzer autozero.
    /// </summary>
    public override async Task<bool> AnaAutoZeroStart(CancellationToken cancelToken)
    {
        // Starts autozero with a header-only command and reports only whether the request was
        // delivered; the completion of the autozero is not tracked here.
        try
        {
            var raw = J1CommandsExtensions.J1BuildHeader("AnalysisAutozeroStart");
            var request = Request.NewAsync(raw, "", LibComm.Family);
            var ok = await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false);
            if (ok == false)
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            AS_I("Autozero start response OK");
            return ok;
        }
        catch (Exception ex)
        {
            AS_E("Autozero start: failure", ex);
            return false;
        }
    }
    /// <summary>
    /// used to notify the analyzer that the current analysis is done/closed in db, so it may do whatever it needs. (e.g. consume credits) and provide a new empty analysis
    /// </summary>
    public override async Task<bool> AnaJ1AnalysisDone(CancellationToken cancelToken)
    {
        // True once the request is delivered; the reply is neither checked with RequestFail nor
        // parsed.
        try
        {
            var requests = J1CommandsExtensions.J1BuildHeader("AnalysisDone");
            var request = Request.NewAsync(requests, "", LibComm.Family);
            var ok = await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false);
            if (!ok)
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            AS_I("Analysis done response OK");
            return ok;
        }
        catch (Exception ex)
        {
            AS_E("Analysis done: failure", ex);
            return false;
        }
    }
    #endregion

    #region analysis display/print commands
    /// <summary>
    /// Print the current analysis from the snapshot memory slot #01. Mode USER or SOFTWARE.
    /// </summary>
    public override async Task<CommandConstants.e_PrintStatus> AnaPrintCurrent(CommandConstants.e_PrintTicket mode, bool newMode, int index, CancellationToken cancelToken)
    {
        // result starts as inprogress and becomes idle when a print reply reports status 0 or 1.
        // Other status values leave it unchanged, and any exception or an unknown mode sets error.
        var result = CommandConstants.e_PrintStatus.inprogress;
        try
        {
            // With newMode, a plain print request goes out first and its status can already set
            // idle. The mode branch below can keep that value: with newMode true, a first status
            // of 1 and a SOFTWARE reply of status 5, the method still returns idle. An unknown
            // mode replaces it with error.
            if (newMode)
            {
                var request1 = Request.NewAsync(J1CommandsExtensions.J1BuildHeader("PrintMeasureList"), "", LibComm.Family);
                if (await LibComm.AddRequestAsync(request1, cancelToken).ConfigureAwait(false) == false || RequestFail(request1))
                    throw new Exception($"Response failure: '{request1?.Error}': #responses={request1?.Responses?.Count}");
                PrintStatus ps1 = PrintStatus.Parser.ParseFrom(request1.Responses.J1GetPayload());
                AS_I("Print current analysis, status=" + ps1?.Status);
                // Status 0 and status 1 are both treated as idle; every other value keeps the
                // current result.
                if (ps1?.Status == 0 || ps1?.Status == 1)
                    result = CommandConstants.e_PrintStatus.idle;
            }
            // USER, SERVICE and SOFTWARE all send the same after-popup command and differ only in
            // PrintPopupMode: 1 for USER, 3 for SOFTWARE, and for SERVICE 4 while
            // AnalysisIsDataLogger is true, else 2.
            if (mode == CommandConstants.e_PrintTicket.USER)
            {
                //i.e. user popup: allow user interaction and then you have status final
                var request = Request.NewAsync(J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("PrintMeasureListAfterPopup"), new PrintPopupState() { PrintPopupMode = 1 }.ToByteArray()), "", LibComm.Family);
                if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                    throw new Exception($"Response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
                PrintStatus ps = PrintStatus.Parser.ParseFrom(request.Responses.J1GetPayload());
                AS_I("Print current analysis, status=" + ps?.Status);
                if (ps?.Status == 0 || ps?.Status == 1)
                    result = CommandConstants.e_PrintStatus.idle;
            }
            else if (mode == CommandConstants.e_PrintTicket.SERVICE)
            {
                // The SERVICE mode value depends on AnalysisIsDataLogger at the moment of the
                // call.
                var request = Request.NewAsync(J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("PrintMeasureListAfterPopup"), new PrintPopupState() { PrintPopupMode = AnalysisIsDataLogger ? 4u : 2u }.ToByteArray()), "", LibComm.Family);
                if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                    throw new Exception($"Response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
                PrintStatus pst = PrintStatus.Parser.ParseFrom(request.Responses.J1GetPayload());
                AS_I("Print current analysis, status=" + pst?.Status);
                if (pst?.Status == 0 || pst?.Status == 1)
                    result = CommandConstants.e_PrintStatus.idle;
            }
            else if (mode == CommandConstants.e_PrintTicket.SOFTWARE)
            {
                //i.e. software print
                var request = Request.NewAsync(J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("PrintMeasureListAfterPopup"), new PrintPopupState() { PrintPopupMode = 3u }.ToByteArray()), "", LibComm.Family);
                if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                    throw new Exception($"Response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
                PrintStatus ps = PrintStatus.Parser.ParseFrom(request.Responses.J1GetPayload());
                AS_I("Print current analysis, status=" + ps?.Status);
                if (ps?.Status == 0 || ps?.Status == 1)
                    result = CommandConstants.e_PrintStatus.idle;
            }
            else
                result = CommandConstants.e_PrintStatus.error;
        }
        catch (Exception ex)
        {
            AS_E($"AnaPrintCurrent failed for mode={mode}", ex);
            result = CommandConstants.e_PrintStatus.error;
        }
        // Every path ends here, so callers always get a status rather than an exception.
        return result;
    }
    /// <summary>
    /// Print the analysis corresponding to the selected memory slot using the optionally passed sample index.
    /// </summary>
    public override async Task<CommandConstants.e_PrintStatus> AnaPrintDb(uint memorySlotId, uint? sampleOrNullForAverage, CancellationToken cancelToken)
    {
        // Asks the device to print the archived analysis identified by memorySlotId. A reply
        // status of 0 or 1 maps to idle, any other status leaves inprogress, and any failure gives
        // error.
        var result = CommandConstants.e_PrintStatus.inprogress;
        try
        {
            AS_I($"AnaPrintDb analysis id={memorySlotId}");
            // Only AnalysisId is set in the print message.
            var request = Request.NewAsync(J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("ArchiveMeasurePrint"), new PrintArchiveElement() { AnalysisId = memorySlotId }.ToByteArray()), "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"Response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            //decode and return
            PrintStatus ps = PrintStatus.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_I("Print archived analysis, status=" + ps?.Status);
            if (ps?.Status == 0 || ps?.Status == 1)
                result = CommandConstants.e_PrintStatus.idle;
        }
        catch (Exception ex)
        {
            AS_E($"AnaPrintDb failed for id={memorySlotId}, sample={sampleOrNullForAverage}", ex);
            result = CommandConstants.e_PrintStatus.error;
        }
        return result;
    }
    #endregion

    #region analysis backup upload/display first print command
    /// <summary>
    /// Delete the analysis db client with id after printing.
    /// </summary>
    public override async Task<bool> AnaJ1PrintDbDeleteAfter(uint clienteId, CancellationToken cancelToken)
    {
        // A clienteId of zero sends nothing and returns false. Otherwise the client record is
        // deleted by id, and true is returned once the reply parses.
        if (clienteId > 0)
        {
            try
            {
                AS_I($"AnaJ1PrintDbDeleteAfter deleting ClienteId={clienteId}");
                // The delete message carries only the client id.
                Request request1 = Request.NewAsync(J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("DeleteClienteAsync"), new Cliente() { ClienteId = clienteId }.ToByteArray()), "", LibComm.Family);
                if (await LibComm.AddRequestAsync(request1, cancelToken).ConfigureAwait(false) == false || RequestFail(request1))
                    throw new Exception($"Response failure: '{request1?.Error}': #responses={request1?.Responses?.Count}");
                Cliente cliente = Cliente.Parser.ParseFrom(request1.Responses.J1GetPayload());
                AS_I($"AnaJ1PrintDbDeleteAfter deleted ClienteId={cliente?.ClienteId}");
                return true;
            }
            catch (Exception ex)
            {
                AS_E($"AnaJ1PrintDbDeleteAfter failed deleting ClienteId={clienteId}", ex);
                return false;
            }
        }
        return false;
    }
    #endregion

    #region db list commands
    /// <summary>
    /// get the list of the analysis db clients
    /// </summary>
    public override async Task<Clienti?> AnaJ1DownloadClientiLight(CancellationToken cancelToken)
    {
        // Lists all clients with an empty query and returns the decoded Clienti, or null on
        // failure.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("ListClienteAsync"), new ClienteQuery() { Query = "" }.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            // Action receives the raw data of incoming frames, as progressStep's use of it shows.
            // Here progressDownloadAll is attached instead of progressStep.
            request.Action = progressDownloadAll;
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Clienti dec = Clienti.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_I($"AnaJ1DownloadClienti: Clienti list response OK: {dec != null}. ClientiLen={dec?.Clienti_?.Count}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1DownloadClienti: failure", ex);
            return null;
        }
    }
    /// <summary>
    /// get the analysis db sites list associated with parent clienteId
    /// </summary>
    public override async Task<Siti?> AnaJ1DownloadSiti(uint clienteId, Action<int> progressDelegate, CancellationToken cancelToken)
    {
        // Lists the sites of one client. The download reports progress through progressStep and
        // the given delegate, or returns null on failure.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("ListSitoAsync"), new SitoQuery() { ClienteId = clienteId }.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            // progressStep turns the frames of this reply into percentages and forwards them to
            // progressDelegate.
            request.Action = progressStep;
            // Resetting the total before the request makes progressStep derive it afresh from the
            // first frame of this reply. After success both fields stay set until the next
            // download replaces them.
            _ProgressTotalFrames = null;
            _ProgressDelegate = progressDelegate;
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Siti dec = Siti.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_I($"AnaJ1DownloadSiti: Siti list response OK: {dec?.Siti_?.Count} sites");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1DownloadSiti: failure", ex);
            // Clearing both fields stops progressStep from reporting for this failed download.
            _ProgressTotalFrames = null;
            _ProgressDelegate = null;
            return null;
        }
    }
    /// <summary>
    /// get the analysis db interventi list associated with parent sitoId
    /// </summary>
    public override async Task<Interventi?> AnaJ1DownloadInterventi(uint sitoId, Action<int> progressDelegate, CancellationToken cancelToken)
    {
        // Lists the interventions of one site with the same progress wiring and reset rules as
        // AnaJ1DownloadSiti.
        try
        {
            AS_I($"Downloading INTERVENTI for site id {sitoId}");
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("ListInterventoAsync"), new InterventoQuery() { SitoId = sitoId }.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            request.Action = progressStep;
            _ProgressTotalFrames = null;
            _ProgressDelegate = progressDelegate;
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Interventi dec = Interventi.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_I($"AnaJ1DownloadInterventi: Interventi list response OK: {dec != null}. InterventiLen={dec?.Interventi_?.Count}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1DownloadInterventi: failure", ex);
            _ProgressTotalFrames = null;
            _ProgressDelegate = null;
            return null;
        }
    }
    #endregion

    #region bom/cad get/set commands
    /// <summary>
    /// get the analysis db client with id
    /// </summary>
    public override async Task<Cliente?> AnaJ1ClienteGet(uint id, CancellationToken cancelToken)
    {
        // Fetches one client by sending a Cliente message that carries only the id; the full
        // record comes back in the reply.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("GetClienteAsync"), new Cliente() { ClienteId = id }.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Cliente dec = Cliente.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_I($"Get client {dec.ClienteId}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1ClienteGetRequest: failure", ex);
            return null;
        }
    }
    /// <summary>
    /// update db entry and return it
    /// </summary>
    public override async Task<Cliente?> AnaJ1ClienteUpdate(Cliente c, CancellationToken cancelToken)
    {
        // Sends the whole client record and returns the record decoded from the reply, with
        // progressUpload attached as the request's frame callback.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("UpdateCliente"), c.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            request.Action = progressUpload;
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Cliente dec = Cliente.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_D($"Updated client {dec.ClienteId}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1ClienteUpdateRequest: failure", ex);
            return null;
        }
    }
    /// <summary>
    /// create db entry and return it
    /// </summary>
    public override async Task<Cliente?> AnaJ1ClienteCreate(Cliente c, CancellationToken cancelToken)
    {
        // Creates a client from c and returns the record from the reply, whose ClienteId is the id
        // later get and update calls use.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("CreateCliente"), c.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            request.Action = progressUpload;
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Cliente dec = Cliente.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_D($"Created client {dec.ClienteId}: {dec.Ragionesociale}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1ClienteCreateRequest: failure", ex);
            return null;
        }
    }
    /// <summary>
    /// get the analysis db site with id
    /// </summary>
    public override async Task<Sito?> AnaJ1SitoGet(uint id, CancellationToken cancelToken)
    {
        // Fetches one site by sending a Sito that carries only SitoId; null on any failure.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("GetSitoAsync"), new Sito() { SitoId = id }.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Sito dec = Sito.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_D($"Get sito {dec.SitoId}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1SitoGetRequest: failure", ex);
            return null;
        }
    }
    /// <summary>
    /// update db entry and return it
    /// </summary>
    public override async Task<Sito?> AnaJ1SitoUpdate(Sito s, CancellationToken cancelToken)
    {
        // Sends the full site record with progressUpload attached and returns the record decoded
        // from the reply.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("UpdateSito"), s.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            request.Action = progressUpload;
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Sito dec = Sito.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_D($"Updated sito {dec.SitoId}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1SitoUpdateRequest: failure", ex);
            return null;
        }
    }
    /// <summary>
    /// create db entry and return it
    /// </summary>
    public override async Task<Sito?> AnaJ1SitoCreate(Sito s, CancellationToken cancelToken)
    {
        // Creates a site from s; the returned record carries the SitoId reported by the device.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("CreateSito"), s.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            request.Action = progressUpload;
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Sito dec = Sito.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_D($"Created sito {dec.SitoId}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1SitoCreateRequest: failure", ex);
            return null;
        }
    }
    /// <summary>
    /// get the analysis db intervento with id
    /// </summary>
    public override async Task<Intervento?> AnaJ1InterventoGet(uint id, CancellationToken cancelToken)
    {
        // Fetches one intervention by sending an Intervento that carries only InterventoId.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("GetInterventoAsync"), new Intervento() { InterventoId = id }.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Intervento dec = Intervento.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_D($"Get intervento {dec.InterventoId}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1InterventoGetRequest: failure", ex);
            return null;
        }
    }
    /// <summary>
    /// update db entry and return it
    /// </summary>
    public override async Task<Intervento?> AnaJ1InterventoUpdate(Intervento i, CancellationToken cancelToken)
    {
        // Sends the full intervention record with progressUpload attached and returns the reply's
        // record, or null on failure.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("UpdateInterventoAsync"), i.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            request.Action = progressUpload;
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Intervento dec = Intervento.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_D($"Updated intervento {dec.InterventoId}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1InterventoUpdateRequest: failure", ex);
            return null;
        }
    }
    /// <summary>
    /// create db entry and return it
    /// </summary>
    public override async Task<Intervento?> AnaJ1InterventoCreate(Intervento i, CancellationToken cancelToken)
    {
        // Creates an intervention from i; the returned record carries the InterventoId reported by
        // the device.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("CreateIntervento"), i.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            request.Action = progressUpload;
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Intervento dec = Intervento.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_D($"Created intervento {dec.InterventoId}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1InterventoCreateRequest: failure", ex);
            return null;
        }
    }
    #endregion

    #region analysis db commands
    /// <summary>
    /// get the analyses db list associated with parent interventionId
    /// </summary>
    public override async Task<Analyses?> AnaJ1DownloadAnalisi(uint interventoId, Action<int> progressDelegate, CancellationToken cancelToken)
    {
        // Lists the analyses of one intervention with progress reporting, resetting the shared
        // progress fields the same way AnaJ1DownloadSiti does.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("ListAnalysis"), new AnalysisQuery() { InterventoId = interventoId }.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            request.Action = progressStep;
            // The 6000 ms timeout applies to this listing request only.
            request.TimeoutMs = 6000;
            _ProgressTotalFrames = null;
            _ProgressDelegate = progressDelegate;
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Analyses dec = Analyses.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_D($"Loaded {dec.Analyses_?.Count} from interventoId={interventoId}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1AnalysesGetRequest: failure", ex);
            _ProgressTotalFrames = null;
            _ProgressDelegate = null;
            return null;
        }
    }

    /// <summary>
    /// Turns the remaining-frame count of each incoming frame into a percentage. The first frame
    /// fixes the total as remaining plus one, counting itself; later frames compute 100 * (total -
    /// remaining) / total with integer division. For example, 4 remaining on the first frame gives
    /// a total of 5 and 20 %, 2 remaining later gives 60 %, and 0 gives 100 %. Exceptions are
    /// swallowed, so progress reporting never interrupts the transfer.
    /// </summary>
    private void progressStep(byte[] rawData, Request request)
    {
        try
        {
            // Nothing is reported for empty frames or when no download has set a delegate.
            if (rawData != null && rawData.Length > 0 && _ProgressDelegate is not null)
            {
                // GetRemainingFrames reads the remaining-frame count for the BLE family and the
                // current layer from the frame's raw bytes.
                int remframes = rawData.GetRemainingFrames(CommunicationEnums.e_DeviceFamily.J1Ble, LibComm.Layer);
                // Only the first frame sets the total; it stays fixed until a download method
                // resets it to null.
                _ProgressTotalFrames = _ProgressTotalFrames ?? (remframes + 1);
                int totframes = _ProgressTotalFrames ?? 1;
                int proc = -1;
                // If the first frame reports -1 remaining, the total becomes 0, and -1 is reported
                // instead of dividing by zero.
                if (totframes > 0)
                    proc = 100 * (totframes - remframes) / totframes;
                AS_E($"Prog[{remframes}/{totframes}] {proc}%.");
                _ProgressDelegate?.Invoke(proc);
            }
        }
        catch { }
    }

    /// <summary>
    /// update the analysis db entry and return it
    /// </summary>
    public override async Task<Analysis?> AnaJ1AnalysisUpdate(Analysis a, CancellationToken cancelToken)
    {
        // Sends the full analysis and returns the record decoded from the reply; no progress
        // callback is attached, unlike AnaJ1AnalysisCreate.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("UpdateAnalysis"), a.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Analysis dec = Analysis.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_D($"Updated analysis {dec.AnalysisId}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1AnalysisUpdateRequest: failure", ex);
            return null;
        }
    }

    /// <summary>
    /// Create analysis db entry and return it
    /// </summary>
    public override async Task<Analysis?> AnaJ1AnalysisCreate(Analysis a, CancellationToken cancelToken)
    {
        // Creates an analysis from a and returns the record from the reply, whose AnalysisId
        // identifies it on the device.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("CreateAnalysis"), a.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            // The 19000 ms timeout for creation is longer than the 6000 ms that
            // AnaJ1DownloadAnalisi sets.
            request.TimeoutMs = 19_000;
            request.Action = progressUpload;
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Analysis dec = Analysis.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_D($"Created analysis {dec.AnalysisId}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1AnalysisCreateRequest: failure", ex);
            return null;
        }
    }
    #endregion

    #region fuels db commands
    /// <summary>
    /// create db entry and return it
    /// </summary>
    public override async Task<Fuel?> AnaJ1FuelCreate(Fuel f, CancellationToken cancelToken)
    {
        // Creates a fuel record on the device from f and returns the reply's record, or null on
        // failure. FuelsValid is not touched; AnaDownloadFuelsAll fills it again.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("FuelCreateAsync"), f.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Fuel dec = Fuel.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_D($"Created fuel {dec.FuelId}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1FuelCreateRequest: failure", ex);
            return null;
        }
    }
    /// <summary>
    /// update db entry and return it
    /// </summary>
    public override async Task<Fuel?> AnaJ1FuelUpdate(Fuel f, CancellationToken cancelToken)
    {
        // Uses the same exchange as creation, with the update command; the cached FuelsValid is
        // left as it is.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("FuelUpdateAsync"), f.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Fuel dec = Fuel.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_D($"Updated fuel {dec.FuelId}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1FuelUpdateRequest: failure", ex);
            return null;
        }
    }
    /// <summary>
    /// delete db entry and return it
    /// </summary>
    public override async Task<Fuel?> AnaJ1FuelDelete(uint id, CancellationToken cancelToken)
    {
        // Deletes by sending a Fuel that carries only the id; the fuel record decoded from the
        // reply is returned.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("FuelDeleteAsync"), new Fuel() { FuelId = id }.ToByteArray());
            var request = Request.NewAsync(raw, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Fuel dec = Fuel.Parser.ParseFrom(request.Responses.J1GetPayload());
            AS_D($"Deleted fuel {dec.FuelId}");
            return dec;
        }
        catch (Exception ex)
        {
            AS_E($"AnaJ1FuelDeleteRequest: failure", ex);
            return null;
        }
    }
    #endregion

    #region versions/info stuff
    /// <summary>
    /// get all versions et all.
    /// </summary>
    public override async Task<SdkSysInfo?> AnaVersionSystem(CancellationToken cancelToken)
    {
        // Reads the model details and converts them with SkdInfoVersionGet into the returned
        // SdkSysInfo; null on failure.
        try
        {
            AS_D($"AnaInfoServiceRequest: 0x1E");
            //get request data
            var raw = J1CommandsExtensions.J1BuildHeader("InfoServiceModelGetAsync");
            var request = Request.NewAsync(raw, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            // The raw payload is kept in a variable so it can be logged before parsing.
            var tout = request.Responses.J1GetPayload();
            AS_D("AnaInfoServiceRequest: 0x1E. Get " + Utility.Stringify(tout, 14));
            ModelDetails dec = ModelDetails.Parser.ParseFrom(tout);
            return SkdInfoVersionGet(dec);
        }
        catch (Exception ex)
        {
            AS_E($"AnaInfoServiceRequest: failure", ex);
            return null;
        }
    }

    /// <summary>
    /// Request infos from server: local, remote\vpn, version, modem.
    /// </summary>
    public override async Task<bool> AnaInfoservice(CancellationToken cancelToken)
    {
        // Reads the address details and passes them to InfoserviceGet; the return value only
        // reflects a successful parse.
        try
        {
            //get request data
            var raw = J1CommandsExtensions.J1BuildHeader("InfoServiceAddressGetAsync");
            var request = Request.NewAsync(raw, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            AddressDetails dec = AddressDetails.Parser.ParseFrom(request.Responses.J1GetPayload());
            InfoserviceGet(dec);
            return dec != null;
        }
        catch (Exception ex)
        {
            AS_E($"AnaInfoservice: failure", ex);
            return false;
        }
    }
    #endregion

    #region maintenance commands
    /// <summary>
    /// Get the reminder date for the call centre scheduled maintenance
    /// </summary>
    public override async Task<(bool success, byte enabled, byte year, byte month, byte day)> MaintenanceReminderRead(CancellationToken cancelToken)
    {
        // A date cached by a successful MaintenanceReminderWrite is returned without contacting
        // the device. This method has no try/catch, so a failed request throws to the caller
        // instead of returning a tuple.
        if (_ReminderDate is not null)
        {
            AS_I("MaintenanceReadRequest already read");
            return (false, (byte)_ReminderDate.Year, (byte)_ReminderDate.Month, (byte)_ReminderDate.Day, (byte)0);
        }
        //get request data
        var requests = J1CommandsExtensions.J1BuildHeader("InfoReminderGetAsync");
        var request = Request.NewAsync(requests, "", LibComm.Family);
        if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
            throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
        // The reply is decoded as a Data message, and its year, month and day are narrowed to byte
        // for the tuple.
        Data dec = Data.Parser.ParseFrom(request.Responses.J1GetPayload());
        return (false, (byte)dec.Year, (byte)dec.Month, (byte)dec.Day, 0);
    }
    /// <summary>
    /// Sends only year, month and day in a ConfigDateState; the other parameters do not enter the
    /// request.
    /// </summary>
    public override async Task<bool> MaintenanceReminderWrite(bool enable, byte year, byte month, byte day, byte notice, CancellationToken cancelToken)
    {
        try
        {
            ConfigDateState date = new ConfigDateState() { Year = year, Month = month, Day = day };
            byte[] requests = J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader("InfoReminderSetAsync"), date.ToByteArray());
            var request = Request.NewAsync(requests, "", LibComm.Family);
            if (await LibComm.AddRequestAsync(request, cancelToken).ConfigureAwait(false) == false || RequestFail(request))
                throw new Exception($"External response failure: '{request?.Error}': #responses={request?.Responses?.Count}");
            Data dec = Data.Parser.ParseFrom(request.Responses.J1GetPayload());
            // After a parsed reply the sent date is cached in _ReminderDate, which makes later
            // MaintenanceReminderRead calls answer locally.
            if (dec is not null)
            {
                _ReminderDate = date;
                AS_I($"Reminder write ok: {date}");
                return true;
            }
            return false;
        }
        catch (Exception ex)
        {
            AS_E($"Reminder write: failure", ex);
            return false;
        }
    }
    #endregion

    #region unclassified
    /// <summary>
    /// A manual save is carried out by sending the PLAY datalogger command, so its result is
    /// whatever AnaAnalysisToggle returns.
    /// </summary>
    public override async Task<bool> AnaAnalysisSaveManual(CancellationToken cancelToken)
    {
        return await AnaAnalysisToggle(e_AnalysisDataloggerCmd.PLAY, cancelToken);
    }
    /// <summary>
    /// Connect to the remote ble device
    /// </summary>
    public override async Task<int> Connect(Device analyzer, int timeoutMs, CancellationToken cancelToken)
    {
        try
        {
            // Connects using the device's ConnectionId and the layer's scan timeout, passes
            // timeoutMs for both timeout arguments along with fixed further arguments, and returns
            // the resulting int unchanged.
            return await LibComm.Connect(analyzer.ConnectionId!, LayerUtility.ScanTimeoutMS(LibComm.Layer), timeoutMs, timeoutMs, 3, 3000, cancelToken, false);
        }
        catch (Exception ex)
        {
            AS_E($"ble connect error", ex);
            // Exceptions are not rethrown; the fixed code 514 is returned instead.
            return 514;
        }
    }
    /// <summary>
    /// close comm channel
    /// </summary>
    public override void Stop(string caller)
    {
        // Errors are only logged, so Stop never throws to its caller.
        try
        {
            AS_I($"{caller} is stopping, vcomstatus={LibComm?.Status}");
            // The null-conditional calls turn Stop into a no-op when LibComm is null.
            LibComm?.Stop(true);
        }
        catch (Exception ex)
        {
            AS_E($"Generic", ex);
        }
    }
    #endregion

    #region helpers
    /// <summary>
    /// If mandatory fields failure or not yet connected:fail
    /// </summary>
    private bool RequestFail(Request request)
    {
        // True when request is null or when Success for the current family and layer does not
        // report true in its first item; callers throw whenever this is true. A null request gives
        // null != true, which counts as a failure.
        return request?.Success(LibComm.Family, LibComm.Layer).Item1 != true;
    }
    #endregion
}
