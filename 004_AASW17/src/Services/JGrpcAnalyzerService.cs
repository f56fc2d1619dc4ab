/*
 * Implements the analyzer operations of one device family over gRPC, sending each request through
 * the DbClient, AnaClient, SdkClient or PrintClient of the VComGrpc instance given to the
 * constructor; most methods wrap their work in AnalyzerServiceExecutor<T>.ANATEMPLATE, passing
 * this service along. Fields inherited from the base class are filled by getter calls and read
 * back by setter calls: AnaConfigGet stores _configExt, _MeasuresListAvailable and
 * _ReportsListAvailable, which AnaConfigSet, AnaConfigMeasListSet and AnaDownloadFuelCurrent later
 * use, so it has to run first. AnaOperatorsSet compares against _originalOperators, which is not
 * assigned in this class. BackupArchiveFull packs the Cliente, Sito and Intervento lists, plus
 * each Intervento's analyses, into one zipped protobuf BackupFull; BackupArchiveRestore recreates
 * them parent first and remaps ids on the way. Connect and Stop start and stop the link on the
 * same VComGrpc.
 */
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using AASW15.Models;
using AASW15.Services;
using AASW17.Interfaces;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using MITEVEX.J1Comm.Data;
using SW.Log.W10;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using sw.j1grpc;
using Analysis = sw.j1grpc.Analysis;
using Fuel = sw.j1grpc.Fuel;
using e_AnalysisDataloggerCmd = EllaLio.Core.Communication.CommandConstants.e_AnalysisDataloggerCmd;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AASW17.Services
{
	/// <summary>
	/// Sealed analyzer service for the J1 family whose base constructor gets a
	/// LibCommunicationManager built on the same VComGrpc object, cast to IVCom, so base-class
	/// communication and the direct gRPC calls in this class share one link.
	/// </summary>
	public sealed class JGrpcAnalyzerService : JAnalyzerService
	{
		/// <summary>
		/// gRPC link used by every override; set once in the constructor, and Dispose only drops
		/// the reference without disposing it, leaving its lifetime to whoever passed it in.
		/// </summary>
		private VComGrpc _VComGrpc;

		public JGrpcAnalyzerService(SessionService sessionService, VComGrpc vcomGrpc)
			: base(sessionService, new EllaLio.Core.Communication.LibCommunicationManager(vcomGrpc as MITEVEX.VCom.IVCom, CommunicationEnums.e_DeviceFamily.J1, 0))

		{
			_VComGrpc = vcomGrpc;
		}

		protected override void Dispose(bool disposing)
		{
			// Once the base reports disposed, a repeated Dispose does nothing more, and the base
			// release is not run twice.
			if (_Disposed) return;
			// Beware: free managed/unmanaged objects here.
			if (disposing && (_VComGrpc != null))
			{
				_VComGrpc = null; // not owned
			}

			// Must be last: resource release in base performed here.		
			base.Dispose(disposing);
		}

		/*************** INIT ***************/

		public override async Task<bool> AnaStop(CancellationToken cancelToken)
		{
			// No device request is made; the call completes at once with true and the token is not
			// observed.
			return await Task.FromResult(true);
		}

		public override Task<bool> AnaDownloadFuelsAll(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				// THE WORK
				{
					try
					{
						// Two-stage download: first the list of fuel elements, then one record
						// request per element, using its Index as FuelId. FuelsValid is cleared
						// only after the list call succeeds, so a failed list call leaves the old
						// fuels in place, while a failure partway through the loop leaves a
						// partial list and returns false. Only RpcException is caught here; any
						// other exception leaves the lambda.
						var fuelsDownloaded = await _VComGrpc.DbClient.FuelDataGetAsync(new Empty(), cancellationToken: cancelToken);

						AS_I($"Loaded {fuelsDownloaded.List.Count} fuel elements");
						FuelsValid.Clear();
						foreach (var fuelEle in fuelsDownloaded.List)
						{
							var fuel = await _VComGrpc.DbClient.FuelGetRecordAsync(new FuelQuery { FuelId = fuelEle.Index });
							AS_D($"Loaded fuel details for {fuelEle.Index}: {fuel.Nome}");
							FuelsValid.Add(new J1Fuel(fuel));
						}
						return true;
					}
					catch (RpcException)
					{
						return false;
					}
				}, this);
		}

		public override Task<bool> AnaDownloadFuelCurrent(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				// THE WORK
				{
					try
					{
						// Clearing comes before the request, so on any failure FuelsValid ends up
						// empty. _configExt comes from AnaConfigGet; if it is still null, reading
						// Fuel throws inside the try and the method returns false.
						FuelsValid.Clear();
						AS_D($"Loading current fuel {_configExt.Fuel}...");
						var fuel = await _VComGrpc.DbClient.FuelGetRecordAsync(new FuelQuery { FuelId = _configExt.Fuel });
						AS_D($"Loaded current fuel {fuel.Nome}:{fuel.FuelId}");
						FuelsValid.Add(new J1Fuel(fuel));
						return true;

					}
					catch (Exception E)
					{
						AS_E("AnaDownloadFuelCurrent.Generic", E);
						return false;
					}
				}, this);
		}

		public override Task<Fuel> AnaJ1FuelCreate(Fuel f, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Fuel>.ANATEMPLATE(async () =>
				// THE WORK
				{
					try
					{
						// Returns the Fuel the server sends back; any exception is turned into a
						// null result.
						return await _VComGrpc.DbClient.FuelCreateAsync(f);
					}
					catch (Exception E)
					{
						AS_E("AnaJ1FuelCreate.Generic", E);
						return null;
					}
				}, this);
		}

		public override Task<Fuel> AnaJ1FuelUpdate(Fuel f, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Fuel>.ANATEMPLATE(async () =>
				// THE WORK
				{
					try
					{
						// Same pattern as create: the server's reply on success, null on any
						// exception.
						return await _VComGrpc.DbClient.FuelUpdateAsync(f);
					}
					catch (Exception E)
					{
						AS_E("AnaJ1FuelUpdate.Generic", E);
						return null;
					}
				}, this);
		}

		public override Task<Fuel> AnaJ1FuelDelete(uint id, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Fuel>.ANATEMPLATE(async () =>
				// THE WORK
				{
					try
					{
						// Only FuelId is set; every other field keeps its protobuf default, so the
						// server has to locate the record by id alone.
						var fuel = new Fuel { FuelId = id };

						return await _VComGrpc.DbClient.FuelDeleteAsync(fuel);
					}
					catch (Exception E)
					{
						AS_E("AnaJ1FuelDelete.Generic", E);
						return null;
					}
				}, this);
		}


		public override Task<(bool, string, string)> AnaPing(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<(bool result, string iconPath, string message)>.ANATEMPLATE(async () =>
				// THE WORK
				{
					// Mode 0 is sent as given. Battery percentage and charging flag from the reply
					// are turned into an icon path by BatteryIconGet; the message part of the
					// tuple is always empty. There is no try/catch here, so a failed request
					// leaves the lambda as an exception.
					var ana = await _VComGrpc.SdkClient.SdkPingGetAsync(new SdkPingRequest { Mode = 0 }, cancellationToken: cancelToken);
					var batteryIconPath = BatteryIconGet(ana.BatteryPercentage, ana.BatteryCharging);
					return (true, batteryIconPath, "");
				}, this);
		}

		public override Task<bool> AnaPump(bool on, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				// THE WORK
				{
					// Returns true only when the state reported back matches the requested one,
					// for example on=true with a reply of Enabled=false gives false.
					var pump = await _VComGrpc.AnaClient.PumpGasSetAsync(new PumpGasState { Enabled = on }, cancellationToken: cancelToken);
					AS_I($"Pump enabled={pump?.Enabled}");
					return (pump.Enabled == on);
				}, this);
		}

		public override Task<bool> AnaConfigGet(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				// THE WORK
				{
					// Three requests run in order; the first failure returns false, but fields
					// already assigned keep their new values. For example, if the measure list
					// request fails, _configExt has already been replaced, while both lists keep
					// their previous contents.
					try
					{
						// external config get
						_configExt = await _VComGrpc.AnaClient.ExternalConfigGetAsync(new Empty(), cancellationToken: cancelToken);
						AS_I($"Config ext={_configExt is not null}");

						// measure list get
						_MeasuresListAvailable = await _VComGrpc.AnaClient.AnalysisMeasureListGetAsync(new Empty());
						AS_I($"Measlist={_MeasuresListAvailable?.List?.Count}");

						// report list get
						_ReportsListAvailable = await _VComGrpc.PrintClient.PrintMeasureListGetAsync(new Empty());
						AS_I($"Reportlist={_ReportsListAvailable?.List?.Count}");
					}
					catch (Exception E)
					{
						AS_E("AnaConfigGet.Request: failure", E);
						return false;
					}

					return true;
				}, this);
		}

		public override Task<bool> AnaOperators(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				// THE WORK
				{
					// The request carries an empty query string; the reply goes to the base
					// class's AnaOperatorsGet, and that method's result is what the caller
					// receives.
					var operators = await _VComGrpc.DbClient.ListOperatoreAsync(new OperatoreQuery { Query = "" });
					bool res = base.AnaOperatorsGet(operators);
					AS_I($"Operators res={res}, count={operators?.Operatori_?.Count}");
					return res;
				}, this);
		}

		public override Task<bool> AnaOperatorsSet(ObservableCollection<Operator> ops, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				// THE WORK
				{
					// Works in three passes over the caller's list: creates entries whose Id is
					// zero or negative, renames existing ones whose name changed, then deletes the
					// database entries no longer in the list. hadError collects failures without
					// stopping the remaining requests, so one failure still lets the other changes
					// go through.
					bool hadError = false;
					for (var i = 0; i < ops.Count; i++)
					{
						var op = ops[i];
						if (op.Id <= 0)
						{
							// Name and Avatar are sent as UTF-8 bytes, with null sent as empty.
							// Ordine takes op.Order when positive, else the 1-based position: the
							// third item (i=2) with Order 0 gets Ordine 3.
							var dbop = new Operatore
							{
								Attivo = true,
								Nome = ByteString.CopyFrom(Encoding.UTF8.GetBytes(op.Name ?? "")),
								Ordine = (op.Order > 0) ? op.Order : (i + 1),
								Avatar = ByteString.CopyFrom(Encoding.UTF8.GetBytes(op.Avatar ?? ""))
							};
							dbop = await _VComGrpc.DbClient.CreateOperatoreAsync(dbop);
							AS_D($"created operator #{dbop?.OperatoreId}, ordine={dbop?.Ordine}");
							if (dbop != null)
							{
								// The server-assigned id and order are written back into the
								// caller's item, so a later call treats it as existing and does
								// not create it again.
								op.Id = dbop.OperatoreId;
								op.Order = dbop.Ordine;
							}
							else hadError = true;
						}
						else
						{
							// Only operators present in _originalOperators whose decoded name
							// differs get an update request; unchanged names cause no call. The
							// matched object is modified in place, so _originalOperators carries
							// the new name afterwards.
							var dbop = _originalOperators?.Operatori_?.FirstOrDefault(dbo => dbo.OperatoreId == op.Id);
							if ((dbop != null) &&
								(Encoding.UTF8.GetString(dbop.Nome.ToByteArray()) != op.Name))
							{
								dbop.Nome = ByteString.CopyFrom(Encoding.UTF8.GetBytes(op.Name ?? ""));
								var updatedOperator = await _VComGrpc.DbClient.UpdateOperatoreAsync(dbop);
								AS_D($"updated operator #{updatedOperator?.OperatoreId}, ordine={updatedOperator?.Ordine}");
								if (updatedOperator == null) hadError = true;
							}
						}
					}
					// delete the operators present in the DB but missing in the local list
					var missingOperators = _originalOperators?.Operatori_?.Where((dbop) => !ops.Any(o => o.Id == dbop.OperatoreId));
					// missingOperators is a lazy query, so Count() and the foreach each re-run it
					// against ops; ops is not changed in between, so they see the same set.
					// Operators created above are not in _originalOperators and cannot be deleted
					// here.
					if (missingOperators?.Count() > 0)
					{
						foreach (var op in missingOperators)
						{
							var deletedOp = await _VComGrpc.DbClient.DeleteOperatoreAsync(op);
							if (deletedOp == null)
							{
								AS_E($"failed deleting operator #{op?.OperatoreId}/{missingOperators.Count()}");
								hadError = true;
							}
							else AS_D($"deleted operator #{deletedOp?.OperatoreId}/{missingOperators.Count()}, ordine={deletedOp?.Ordine}");
						}
					}
					return (!hadError);
				}, this);
		}

		public override Task<bool> AnaSensors(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				// THE WORK
				{
					// The method returns from inside the outer loop, so only the first message of
					// the sensor stream is used. For each sensor id in it, a second stream is
					// opened and only its first details message is kept. A stream that ends with
					// no messages, or a first message whose List is null, gives false, and in that
					// case Sensors is left untouched.
					using var streaming = _VComGrpc.AnaClient.DiagnosticSensorsGet(new DiaSensorMode { Mode = true });
					while (await streaming.ResponseStream.MoveNext(cancelToken))
					{
						DiaSensorElements Response = streaming.ResponseStream.Current;
						if (Response?.List is null) break;
						// Clear the index list
						Sensors.Clear();
						foreach (var sensor in Response.List)
						{
							using (var detailsHeader = _VComGrpc.AnaClient.DiagnosticSensorIdDetailsGet(new UInt32Value { Value = sensor.Id }))
							{
								while (await detailsHeader.ResponseStream.MoveNext(cancelToken))
								{
									DiaSensorDetails D = detailsHeader.ResponseStream.Current;
									if (D?.List is null) break;
									Sensors.Add(new J1Sensor(sensor.Id, D));
									break;
								}
							}
						}
						AS_I($"Sensors res={true}");
						return true;
					}
					AS_I($"Sensors res={false}");
					return false;
				}, this);
		}

		public override async Task<AnalysisDataElements> AnaJ1Snap(CancellationToken cancelToken)
		{

			AS_I("Getting snap sample...");
			// Not wrapped in ANATEMPLATE: any exception from the request reaches the caller
			// directly.
			var snapSample = await _VComGrpc.AnaClient.AnalysisSelectedMeasureListGetByAppAsync(new Empty());

			AS_I($"Got snap sample with {snapSample?.List?.Count} measures from SNAP");

			return snapSample;
		}

		public override async Task<AnalysisPlayStatus> AnaJ1SnapStatus(CancellationToken cancelToken)
		{

			// Also called directly, without the ANATEMPLATE wrapper, so failures propagate to the
			// caller.
			return await _VComGrpc.AnaClient.AnalysisPlayStatusGetNoSideEffectsAsync(new Empty());
		}

		public override Task<bool> AnaClearUnsavedAnalyses(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				// THE WORK
				{
					// Returns true once the call completes; the reply is not examined.
					await _VComGrpc.AnaClient.AnalysisDeleteAllAsync(new Empty());
					AS_I("Analysis delete all OK");

					return true;
				}, this);
		}

		public override Task<bool> AnaAnalysisToggle(e_AnalysisDataloggerCmd desiredStatus, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				// THE WORK
				{
					// Each command maps to exactly one request; a value outside the four cases
					// sends nothing yet still returns true. Unlike the other wrappers here, false
					// is passed as the third ANATEMPLATE argument.
					switch (desiredStatus)
					{
						case e_AnalysisDataloggerCmd.Idle:
							{
								await _VComGrpc.AnaClient.AnalysisStopSetAsync(new Empty());
								break;
							}
						case e_AnalysisDataloggerCmd.Run:
							{
								await _VComGrpc.AnaClient.AnalysisPlaySetAsync(new Empty());
								break;
							}
						case e_AnalysisDataloggerCmd.Pause:
							{
								await _VComGrpc.AnaClient.AnalysisPauseSetAsync(new Empty());
								break;
							}
						case e_AnalysisDataloggerCmd.Reset:
							{
								await _VComGrpc.AnaClient.AnalysisPauseResetSetAsync(new Empty());
								break;
							}
					}
					AS_I("Analysis toggle OK");

					return true;
				}, this, false);
		}

		public override Task<bool> AnaJ1AnalysisDone(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				// THE WORK
				{
					// Returns true once the call completes; failures surface only as exceptions.
					await _VComGrpc.AnaClient.AnalysisDoneExitAsync(new Empty());
					AS_I("Analysis SNAPSHOT DONE OK");
					return true;
				}, this);
		}

		public override Task<bool> AnaAutoZeroStart(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(async () =>
				// THE WORK
				{
					try
					{
						// Any exception is caught and reported as false, so callers get a plain
						// result.
						await _VComGrpc.AnaClient.DiluitionCalibAutozeroAsync(new Empty());
						AS_D("Autozero start: OK");
						return true;
					}
					catch (Exception e)
					{
						AS_E("Autozero start: failure", e);
						return false;
					}
				}, this);
		}

		public override Task<(bool, byte, byte, byte, byte)> MaintenanceReminderRead(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<(bool result, byte year, byte month, byte day, byte notice)>.ANATEMPLATE(async () =>
				// THE WORK
				{
					// A date cached by a successful MaintenanceReminderWrite takes precedence over
					// asking the device. Both paths return false as the first element and 0 as
					// notice. Each part is cast to byte, so a value above 255 keeps only its low 8
					// bits, for example 300 becomes 44.
					if (_ReminderDate is not null)
					{
						AS_I("MaintenanceReadRequest already read");
						return (false, (byte)_ReminderDate.Year, (byte)_ReminderDate.Month, (byte)_ReminderDate.Day, 0);
					}
					var reminder = await _VComGrpc.AnaClient.InfoReminderGetAsync(new Empty());

					return (false, (byte)reminder.Year, (byte)reminder.Month, (byte)reminder.Day, 0);
				}, this);
		}		

		public override Task<bool> MaintenanceReminderWrite(bool enable, byte year, byte month, byte day, byte notice, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					try
					{
						// Only year, month and day are sent; enable and notice do not reach the
						// request. The date is cached for MaintenanceReminderRead only when the
						// reply is non-null, and a null reply or an exception gives false.
						var date = new ConfigDateState
						{
							Year = year,
							Month = month,
							Day = day,
						};
						if (await _VComGrpc.AnaClient.InfoReminderSetAsync(date) is not null)
						{
							_ReminderDate = date;
							AS_I($"Reminder write ok: {date}");
							return true;
						}
					}
					catch (Exception exception)
					{
						AS_E("Reminder write: failure", exception);
					}
					return false;
				}, this);
		}

		public override Task<Clienti> AnaJ1DownloadClientiLight(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Clienti>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					// The reply is returned unchanged, with an empty query string in the request.
					return await _VComGrpc.DbClient.ListClienteAsync(new ClienteQuery { Query = "" });
				}, this);
		}

		public override Task<Siti> AnaJ1DownloadSiti(uint clienteId, Action<int> progressDelegate, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Siti>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					// Lists the Sito entries filtered by the given ClienteId; the reply is
					// returned as is.
					return await _VComGrpc.DbClient.ListSitoAsync(new SitoQuery { ClienteId = clienteId });
				}, this);
		}

		public override Task<Interventi> AnaJ1DownloadInterventi(uint sitoId, Action<int> progressDelegate, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Interventi>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					// test
					return await _VComGrpc.DbClient.ListInterventoAsync(new InterventoQuery { SitoId = sitoId });
				}, this);
		}

		public override Task<Analyses> AnaJ1DownloadAnalisi(uint interventoId, Action<int> progressDelegate, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Analyses>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					// analysis
					var analyses = await _VComGrpc.DbClient.ListAnalysisAsync(new AnalysisQuery { InterventoId = interventoId });					
					// The null-conditional count keeps a reply without Analyses_ from throwing at
					// this point.
					AS_D($"Loaded {analyses.Analyses_?.Count} from interventoId={interventoId}");
					return analyses;
				}, this);
		}

		// CONFIGURATION

		public override Task<bool> AnaConfigSet(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					// Sends _configExt as it is held now, including any edits made since
					// AnaConfigGet. Then the operator at OperatorCurrentIndex is marked current in
					// the database; when OperatorGet yields null, a warning is written instead and
					// the method still returns true.
					await _VComGrpc.AnaClient.ExternalConfigSetAsync(_configExt);
					AS_I("set external config OK");
					var onlyOp = OperatorGet(OperatorCurrentIndex);
					if (onlyOp is not null)
					{
						// set current operator in the DB
						var current = await _VComGrpc.DbClient.OperatorCurrentSetAsync(new OperatorElementState { OperatorId = onlyOp.Id, OperatorName = onlyOp.Name, OperatorSelected = true });
						AS_D($"set operator #{current?.List?.FirstOrDefault(o => o.OperatorSelected)}");
					}
					else AS_W($"out of range operator, index={OperatorCurrentIndex} but count={_operators?.List?.Count}");

					return true;
				}, this);
		}
		public override Task<bool> AnaConfigMeasListSet(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					// send the wanted measures list, started as copy of the available, then the user disabled some of them					
					var result = await _VComGrpc.AnaClient.AnalysisMeasureListSetAsync(_MeasuresListAvailable);
					// The measure list is sent before the report list, both as fetched by
					// AnaConfigGet and possibly edited since; true is returned whatever the
					// replies contain.
					AS_D($"Measures list set, #{result?.List?.Count}/#{_MeasuresListAvailable?.List?.Count}");

					await _VComGrpc.PrintClient.PrintMeasureListSetAsync(_ReportsListAvailable);
					return true;
				}, this);
		}

		public override Task<bool> AnaAnalysisSaveManual(CancellationToken cancelToken)
		{
			// A manual save is carried out as a Run command through AnaAnalysisToggle.
			return AnaAnalysisToggle(e_AnalysisDataloggerCmd.Run, cancelToken);
		}

		public override Task<CommandConstants.e_PrintStatus> AnaPrintCurrent(CommandConstants.e_PrintTicket mode, bool newMode, int index, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<CommandConstants.e_PrintStatus>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					// retVal stays Executing when a stream ends without a status of 0 or 1,
					// becomes Unknown as soon as one arrives (that stream is then abandoned), and
					// becomes Error for an unlisted mode. An exception is caught and the value
					// reached so far is returned.
					var retVal = CommandConstants.e_PrintStatus.Executing;
					try
					{
						// With newMode false, a first print stream runs before the mode-specific
						// one; the mode-specific stream still runs even if this first stream has
						// set Unknown.
						if (!newMode)
						{
							using var streaming = _VComGrpc.PrintClient.PrintMeasureList(new Empty(), cancellationToken: cancelToken);
							while (await streaming.ResponseStream.MoveNext(cancelToken))
							{
								var response = streaming.ResponseStream.Current;
								AS_I($"Print current analysis, status={response?.Status}");
								if (response?.Status is 0 /*Executing*/ or 1 /* Executing LOGO*/)
								{
									retVal = CommandConstants.e_PrintStatus.Unknown; // re-send
									break;
								}
							}
						}
						if (mode == CommandConstants.e_PrintTicket.PRINT_BY_DOMPDF) // FULL
						{
							using var streaming = _VComGrpc.PrintClient.PrintMeasureListAfterPopup(new PrintPopupState { PrintPopupMode = 1 }, cancellationToken: cancelToken);
							while (await streaming.ResponseStream.MoveNext(cancelToken))
							{
								var response = streaming.ResponseStream.Current;
								AS_I($"Print current analysis, status={response?.Status}");
								if (response?.Status is 0 /*Executing*/ or 1 /* Executing LOGO*/)
								{
									retVal = CommandConstants.e_PrintStatus.Unknown; // re-send
									break;
								}
							}
						}
						else if (mode == CommandConstants.e_PrintTicket.PRINT_BY_REPORTLAB) // Simple(False)
						{
							PrintPopupState data = null;
							// The popup mode for this branch depends on AnalysisIsDataLogger; the
							// other branches use fixed values.
							if (AnalysisIsDataLogger)
							{
								data = new PrintPopupState { PrintPopupMode = 4 };
							}
							else
							{
								data = new PrintPopupState { PrintPopupMode = 2 };
							}
							using var streaming = _VComGrpc.PrintClient.PrintMeasureListAfterPopup(data, cancellationToken: cancelToken);
							while (await streaming.ResponseStream.MoveNext(cancelToken))
							{
								var response = streaming.ResponseStream.Current;
								AS_I($"Print current analysis, status={response?.Status}");
								if (response?.Status is 0 /*Executing*/ or 1 /* Executing LOGO*/)
								{
									retVal = CommandConstants.e_PrintStatus.Unknown; // re-send
									break;
								}
							}
						}
						else if (mode == CommandConstants.e_PrintTicket.PRINT_BY_OTHER) // Extended(True)
						{
							using var streaming = _VComGrpc.PrintClient.PrintMeasureListAfterPopup(new PrintPopupState { PrintPopupMode = 3 }, cancellationToken: cancelToken);
							while (await streaming.ResponseStream.MoveNext(cancelToken))
							{
								var response = streaming.ResponseStream.Current;
								AS_I($"Print current analysis, status={response?.Status}");
								if (response?.Status is 0 /*Executing*/ or 1 /* Executing LOGO*/)
								{
									retVal = CommandConstants.e_PrintStatus.Unknown; // re-send
									break;
								}
							}
						}
						else
						{
							// ERROR
							retVal = CommandConstants.e_PrintStatus.Error;
						}
					}
					catch (Exception e)
					{
						AS_E($"AnaPrintCurrent failed for mode={mode}", e);
					}

					return retVal;
				}, this);
		}

		public override Task<CommandConstants.e_PrintStatus> AnaPrintDb(uint j1DbAnalysisId, uint? bogus, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<CommandConstants.e_PrintStatus>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					// Same status rules as AnaPrintCurrent: Executing unless a streamed status of
					// 0 or 1 switches it to Unknown; exceptions keep the current value.
					var retVal = CommandConstants.e_PrintStatus.Executing;
					try
					{
						AS_I($"AnaPrintDb analysis id={j1DbAnalysisId}");
						using var streaming = _VComGrpc.PrintClient.ArchiveMeasurePrint(new PrintArchiveElement { AnalysisId = j1DbAnalysisId }, cancellationToken: cancelToken);
						while (await streaming.ResponseStream.MoveNext(cancelToken))
						{
							var response = streaming.ResponseStream.Current;
							AS_I($"Print archived analysis, status={response?.Status}");
							if (response?.Status is 0 /*Executing*/ or 1 /* Executing LOGO*/)
							{
								retVal = CommandConstants.e_PrintStatus.Unknown; // re-send
								break;
							}
						}
					}
					catch (Exception e)
					{
						AS_E($"AnaPrintDb failed for id={j1DbAnalysisId}", e);
					}

					return retVal;
				}, this);
		}

		public override async Task<bool> AnaJ1PrintDbDeleteAfter(uint clienteId, CancellationToken cancelToken)
		{
			// An id of 0 makes no request and returns false. Otherwise true is returned once the
			// delete completes, whatever the reply holds; only an exception gives false. Not
			// wrapped in ANATEMPLATE.
			if (clienteId > 0)
			{
				try
				{
					AS_I($"AnaJ1PrintDbDeleteAfter deleting ClienteId={clienteId}");
					var res = await _VComGrpc.DbClient.DeleteClienteAsync( new Cliente { ClienteId = clienteId } );				
					AS_I($"AnaJ1PrintDbDeleteAfter deleted ClienteId={res?.ClienteId}");
					return true;
				}
				catch (Exception E)
				{
					AS_E($"AnaJ1PrintDbDeleteAfter failed deleting ClienteId={clienteId}", E);
				}
			}
			return false;
		}

		public override Task<Cliente> AnaJ1ClienteGet(uint id, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Cliente>.ANATEMPLATE(
				// THE WORK
				async () =>
				{										
					// The request is a Cliente with only ClienteId set; the Sito and Intervento
					// getters below follow the same pattern with their own id field.
					return await _VComGrpc.DbClient.GetClienteAsync(new Cliente { ClienteId= id });
				}, this);
		}
		public override Task<Cliente> AnaJ1ClienteCreate(Cliente c, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Cliente>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					// The Cliente is passed through unchanged and the server's reply is returned;
					// update, Sito, Intervento and Analysis create and update below do the same.
					return await _VComGrpc.DbClient.CreateClienteAsync(c);
				}, this);
		}

		public override Task<Cliente> AnaJ1ClienteUpdate(Cliente c, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Cliente>.ANATEMPLATE(
				// THE WORK
				async () =>
				{					
					return await _VComGrpc.DbClient.UpdateClienteAsync(c);
				}, this);
		}

		public override Task<Sito> AnaJ1SitoGet(uint id, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Sito>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					return await _VComGrpc.DbClient.GetSitoAsync(new Sito { SitoId = id });
				}, this);
		}
		public override Task<Sito> AnaJ1SitoCreate(Sito c, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Sito>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					return await _VComGrpc.DbClient.CreateSitoAsync(c);
				}, this);
		}

		public override Task<Sito> AnaJ1SitoUpdate(Sito c, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Sito>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					return await _VComGrpc.DbClient.UpdateSitoAsync(c);
				}, this);
		}

		public override Task<Intervento> AnaJ1InterventoGet(uint id, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Intervento>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					return await _VComGrpc.DbClient.GetInterventoAsync(new Intervento { InterventoId = id });
				}, this);
		}
		public override Task<Intervento> AnaJ1InterventoCreate(Intervento c, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Intervento>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					return await _VComGrpc.DbClient.CreateInterventoAsync(c);
				}, this);
		}

		public override Task<Intervento> AnaJ1InterventoUpdate(Intervento c, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Intervento>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					return await _VComGrpc.DbClient.UpdateInterventoAsync(c);
				}, this);
		}

		public override Task<Analysis> AnaJ1AnalysisCreate(Analysis c, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Analysis>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					return await _VComGrpc.DbClient.CreateAnalysisAsync(c);
				}, this);
		}

		public override Task<Analysis> AnaJ1AnalysisUpdate(Analysis c, CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<Analysis>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					return await _VComGrpc.DbClient.UpdateAnalysisAsync(c);
				}, this);
		}



		public override Task<SdkSysInfo> AnaVersionSystem(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<SdkSysInfo>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					// The model reply is turned into an SdkSysInfo by the base class's
					// SkdInfoVersionGet.
					var model = await _VComGrpc.AnaClient.InfoServiceModelGetAsync(new Empty());
					return SkdInfoVersionGet(model);
				}, this);
		}

		public override Task<bool> AnaInfoservice(CancellationToken cancelToken)
		{
			return AnalyzerServiceExecutor<bool>.ANATEMPLATE(
				// THE WORK
				async () =>
				{
					// The reply goes to the base class's InfoserviceGet; true is returned even
					// when it is null, since only an exception prevents it.
					var info = await _VComGrpc.AnaClient.InfoServiceAddressGetAsync(new Empty());
					base.InfoserviceGet(info);
					AS_I($"Info service res={info != null}");
					return true;
				}, this);
		}

		public override async Task<AnalyzerService.BackupArchiveErrors> BackupArchiveFull(string backupFolder, Action<int> progressDelegate, CancellationToken cancelToken)
		{
			AS_I($"Starting full archive backup to '{backupFolder}'");
			try
			{
				// A null, empty or nonexistent folder stops before any request and returns
				// WrongFolder.
				if (string.IsNullOrEmpty(backupFolder) || (!Directory.Exists(backupFolder)))
				{
					AS_E($"Full archive backup wrong folder:'{backupFolder}'");
					return AnalyzerService.BackupArchiveErrors.WrongFolder;
				}
				int percentage = 0;
				var sw = Stopwatch.StartNew();
				// Progress is reported as 0, 5, 10 and 15 after the three list downloads, then
				// rises toward 95 over the Intervento loop.
				progressDelegate?.Invoke(percentage);
				// download clientes list
				var clientes = await _VComGrpc.DbClient.ListClienteAsync(new ClienteQuery { Query = "" }, null, null, cancelToken);
				AS_I($"Got {clientes.Clienti_.Count} customers in {sw.ElapsedMilliseconds}ms");
				percentage = 5;
				progressDelegate?.Invoke(percentage);
				// Each cancellation check throws TaskCanceledException, which the first catch
				// below turns into Cancelled.
				if (cancelToken.IsCancellationRequested) throw new TaskCanceledException();
				foreach (var c in clientes.Clienti_)
				{
					AS_D($"Cliente id:{c.ClienteId} nome:{c.Ragionesociale}");
				}
				// zipped output file
				var fileName = MITEVEX.Utility.Core.Utility.SafeFileName($"{Family}_{SerialNumber}_{DateTime.Now:yyyyMMdd_HHmmss}_{clientes.Clienti_.Count}.zip");
				fileName = Path.Combine(backupFolder, fileName);
				AS_I($"Starting full archive backup to '{fileName}'");
				// download sites list
				sw.Restart();
				var siti = await _VComGrpc.DbClient.ListSitoAsync(new SitoQuery { Query = "" }, null, null, cancelToken);
				AS_I($"Got {siti.Siti_.Count} siti in {sw.ElapsedMilliseconds}ms");
				percentage = 10;
				progressDelegate?.Invoke(percentage);
				if (cancelToken.IsCancellationRequested) throw new TaskCanceledException();
				foreach (var s in siti.Siti_)
				{
					AS_D($"Sito id:{s.SitoId} nome:{s.Nomegeneratore}");
				}
				// download tests list
				sw.Restart();
				var tests = await _VComGrpc.DbClient.ListInterventoAsync(new InterventoQuery { Query = "" }, null, null, cancelToken);
				AS_I($"Got {tests.Interventi_.Count} test in {sw.ElapsedMilliseconds}ms");
				percentage = 15;
				progressDelegate?.Invoke(percentage);
				if (cancelToken.IsCancellationRequested) throw new TaskCanceledException();
				foreach (var i in tests.Interventi_)
				{
					AS_D($"Intervento id:{i.InterventoId} nome:{i.Dataora.DateTimeFromJ1()}");
				}
				// loop for download analyses
				int previousPercentage = percentage;
				// maxDelta is 100 - 15 - 5 = 80. With 3 Intervento entries, progress goes 15 +
				// 1*80/3 = 41, then 68, then 95 under integer division; with none, the loop and
				// its division are skipped.
				int maxDelta = 100 - previousPercentage - 5;
				int interventiCounter = 0;
				foreach (var itest in tests.Interventi_)
				{
					if (cancelToken.IsCancellationRequested) throw new TaskCanceledException();
					interventiCounter++;
					sw.Restart();
					var analysesForTest = await _VComGrpc.DbClient.ListAnalysisAsync(new AnalysisQuery { InterventoId = itest.InterventoId }, null, null, cancelToken);
					// The analyses are attached to their Intervento's AnalysesForBackup, so they
					// are serialized inside BackupFull without a separate list.
					itest.AnalysesForBackup = analysesForTest;
					AS_I($"Got {analysesForTest.Analyses_.Count} analyses in {sw.ElapsedMilliseconds}ms");
					percentage = previousPercentage + ((interventiCounter * maxDelta) / tests.Interventi_.Count);
					progressDelegate?.Invoke(percentage);
					foreach (var a in analysesForTest.Analyses_)
					{
						AS_D($"Analyses for inter={itest.InterventoId} '{itest.Note}':{analysesForTest.Analyses_.Count}");
					}
				}
				if (cancelToken.IsCancellationRequested) throw new TaskCanceledException();
				// Clienti, Siti and Interventi go into a single protobuf message, which
				// LogZipper.Zip writes to the .zip path built above.
				var backupBytes = (new BackupFull { Clienti = clientes, Siti = siti, Interventi = tests }).ToByteArray();
				// write backup file as zip
				LogZipper.Zip(backupBytes, fileName);
				AS_I($"Wrote {backupBytes.Length} bytes into {fileName}");
				return AnalyzerService.BackupArchiveErrors.Ok;
			}
			catch (TaskCanceledException ocean)
			{
				AS_E("Cancelled", ocean);
				return AnalyzerService.BackupArchiveErrors.Cancelled;
			}
			catch (Exception exception)
			{
				AS_E("Generic", exception);
			}
			return AnalyzerService.BackupArchiveErrors.UnexpectedFailure;
		}

		public override Task<(AnalyzerService.BackupArchiveErrors, List<BackupItem>)> BackupArchiveList(string backupFolder, CancellationToken cancelToken)
		{
			List<BackupItem> retVal = new List<BackupItem>();
			try
			{
				// A null or missing folder makes GetFiles throw, which yields UnexpectedFailure
				// together with an empty list.
				var allBackups = Directory.GetFiles(backupFolder, "*.zip").Select(f => new BackupItem(f));
				AS_I($"Found {allBackups.Count()} backups in '{backupFolder}'");
				// Only files that FilterValids accepts for this Family and SerialNumber are kept,
				// with a null serial compared as empty; the result is ordered newest first by
				// Date.
				retVal.AddRange(BackupItem.FilterValids(Family, SerialNumber?.ToString() ?? string.Empty, allBackups).OrderByDescending(b => b.Date));
				AS_I($"Found {retVal.Count} valid backups in '{backupFolder}'");
				// The work runs synchronously and returns an already completed task.
				return Task.FromResult((AnalyzerService.BackupArchiveErrors.Ok, retVal));
			}
			catch (Exception exception)
			{
				AS_E("Generic", exception);
			}
			return Task.FromResult((AnalyzerService.BackupArchiveErrors.UnexpectedFailure, retVal));
		}

		public override async Task<AnalyzerService.BackupArchiveErrors> BackupArchiveRestore(string backupFullPath, Action<int> progressDelegate, CancellationToken cancelToken)
		{
			// loop and just execute ANA commands
			try
			{
				var percentage = 0;
				var sw = Stopwatch.StartNew();
				progressDelegate?.Invoke(percentage);
				AS_I($"Backup recovery: from {backupFullPath}");
				// The archive is unzipped and the first file found in the folder is parsed as
				// BackupFull; a backup therefore has to hold that file alone.
				var unzippedFolder = LogZipper.UnZip(backupFullPath);
				var zippedBackupMetaDataBytes = File.ReadAllBytes(Directory.GetFiles(unzippedFolder)[0]);
				// parse file bytes
				var backupFull = BackupFull.Parser.ParseFrom(zippedBackupMetaDataBytes);
				// elements to be restored
				var totalElements = backupFull.Clienti.Clienti_.Count + backupFull.Siti.Siti_.Count + backupFull.Interventi.Interventi_.Count;
				foreach (var intervento in backupFull.Interventi.Interventi_)
				{
					foreach (var analysis in intervento.AnalysesForBackup.Analyses_)
					{
						totalElements += 1;
					}
				}
				AS_I($"Backup recovery: {totalElements} elements in {sw.ElapsedMilliseconds}ms. STARTING");
				if (cancelToken.IsCancellationRequested) throw new TaskCanceledException();
				// The lookup is built from the original ClienteId values before any Cliente is
				// recreated. Each new ClienteId is then written into that Cliente's Sito objects,
				// which is why Clienti are restored before Siti.
				var sitiByCliente = backupFull.Siti.Siti_.ToLookup(s => s.ClienteId);
				foreach (var c in backupFull.Clienti.Clienti_.OrderBy(c => c.ClienteId))
				{
					if (cancelToken.IsCancellationRequested) throw new TaskCanceledException();
					// This only adds one; percentage counts completed steps and is scaled when
					// reported.
					percentage = ++percentage;
					progressDelegate?.Invoke((percentage * 100) / totalElements);
					AS_D($"Backup recovery Cliente id:{c.ClienteId} nome:{c.Ragionesociale}");
					var clienteCreated = await _VComGrpc.DbClient.CreateClienteAsync(c);
					AS_D($"Restored Cliente id:{c.ClienteId} nome:{c.Ragionesociale} to id:{clienteCreated.ClienteId} nome:{clienteCreated.Ragionesociale}");
					foreach (var s in sitiByCliente[c.ClienteId])
					{
						s.ClienteId = clienteCreated.ClienteId;
					}
				}
				AS_I($"Backup recovery: {backupFull.Clienti.Clienti_.Count} customers recovered in {sw.ElapsedMilliseconds}ms");
				sw.Restart();
				// Built from the original SitoId values, so each Intervento can be moved to its
				// recreated Sito before Intervento entries are created.
				var interventiBySito = backupFull.Interventi.Interventi_.ToLookup(i => i.SitoId);
				foreach (var s in backupFull.Siti.Siti_.OrderBy(s => s.SitoId))
				{
					if (cancelToken.IsCancellationRequested) throw new TaskCanceledException();
					percentage = ++percentage;
					progressDelegate?.Invoke((percentage * 100) / totalElements);
					var sitoCreated = await _VComGrpc.DbClient.CreateSitoAsync(s);
					foreach (var i in interventiBySito[s.SitoId])
					{
						i.SitoId = sitoCreated.SitoId;
					}
				}
				AS_I($"Backup recovery: {backupFull.Siti.Siti_.Count} siti recovered in {sw.ElapsedMilliseconds}ms");
				sw.Restart();
				int totalAnalyses = 0;
				// Items are created in ascending order of original id, each Intervento before its
				// analyses; every analysis gets the InterventoId returned by the server.
				// totalAnalyses counts Intervento entries and analyses together.
				foreach (var i in backupFull.Interventi.Interventi_.OrderBy(i => i.InterventoId))
				{
					if (cancelToken.IsCancellationRequested) throw new TaskCanceledException();
					percentage = ++percentage;
					progressDelegate?.Invoke((percentage * 100) / totalElements);

					totalAnalyses = ++totalAnalyses;
					var interventoCreated = await _VComGrpc.DbClient.CreateInterventoAsync(i);
					foreach (var a in i.AnalysesForBackup.Analyses_.OrderBy(a => a.AnalysisId))
					{
						if (cancelToken.IsCancellationRequested) throw new TaskCanceledException();
						percentage = ++percentage;
						progressDelegate?.Invoke((percentage * 100) / totalElements);

						totalAnalyses = ++totalAnalyses;
						a.InterventoId = interventoCreated.InterventoId;
						await _VComGrpc.DbClient.CreateAnalysisAsync(a);
					}
				}
				AS_I($"Backup recovery: {totalAnalyses} tests/analyses recovered in {sw.ElapsedMilliseconds}ms");
				AS_I($"Backup recovery: {backupFull.Clienti.Clienti_.Count} customers. COMPLETED");

				return AnalyzerService.BackupArchiveErrors.Ok;
			}
			catch (TaskCanceledException opex)
			{
				// Cancellation is reported as Cancelled; the next catch maps any other failure to
				// Unexpected, including one partway through a restore.
				AS_E($"Backup recovery: cancelled from {backupFullPath}", opex);
				return AnalyzerService.BackupArchiveErrors.Cancelled;
			}
			catch (Exception exception)
			{
				AS_E($"Backup recovery: error from {backupFullPath}", exception);
				return AnalyzerService.BackupArchiveErrors.Unexpected;
			}
		}

		public override async Task<int> Connect(Device analyzer, int timeoutMs, CancellationToken cancelToken)
		{
			try
			{
				// The connection id, a scan timeout derived from the link's Layer, and timeoutMs
				// (passed twice) go to ConnectStart, which runs synchronously; its result is
				// returned as is, and an exception returns 515 instead.
				var res = _VComGrpc.ConnectStart(analyzer.ConnectionId, LayerUtility.ScanTimeoutMS(_VComGrpc.Layer), timeoutMs, timeoutMs);
				return await Task.FromResult(res);
			}
			catch (Exception exception)
			{
				AS_E("ble connect error", exception);
				return 515;
			}
		}

		public override void Stop(string caller)
		{
			try
			{
				AS_I($"{caller} is stopping");
				// Stopping with no link set does nothing, and exceptions are caught so Stop never
				// throws to its caller.
				_VComGrpc?.ConnectStop();
			}
			catch (Exception E)
			{
				AS_E("Generic", E);
			}
		}
	}
}
