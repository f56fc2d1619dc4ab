// Stand-in for the J1 analyzer's gRPC services (a device): the Analyzer, Printer and DB calls that
// the J1 session's pairing (JAnalyzerService.Bootstrap and what the session runs after it), the
// backups (JGrpcAnalyzerService BackupArchiveFull / BackupArchiveRestore), the measure lists and
// ticket header screen (J1 MeasuresListViewModel) and the firmware update (VComGrpc GrpcPingTest,
// RunSoftwareUpdate) make, answered from J1AnalyzerState. Every other call answers Unimplemented
// (the generated bases' default).
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using sw.j1grpc;

namespace J1Analyzer
{
    public sealed class J1AnalyzerService(J1AnalyzerState state) : Analyzer.AnalyzerBase
    {
        public override Task<PumpGasState> PumpGasSet(PumpGasState request, ServerCallContext context)
        {
            state.PumpOn = request.Enabled;
            return Task.FromResult(new PumpGasState { Enabled = state.PumpOn });
        }

        public override Task<ModelDetails> InfoServiceModelGet(Empty request, ServerCallContext context) => Task.FromResult(new ModelDetails
        {
            List = {
                new ModelDetail { TipoSystemInfo = (uint)TipoSystemInfo.Model, Value = state.Model },
                new ModelDetail { TipoSystemInfo = (uint)TipoSystemInfo.Serial, Value = state.SerialNumber },
                new ModelDetail { TipoSystemInfo = (uint)TipoSystemInfo.FwVersion, Value = state.FwVersion },
            }
        });

        public override Task<AddressDetails> InfoServiceAddressGet(Empty request, ServerCallContext context) => Task.FromResult(state.InfoService.Clone());

        public override Task<ExternalConfig> ExternalConfigGet(Empty request, ServerCallContext context) => Task.FromResult(state.Config.Clone());

        public override Task<AnalysisDataElements> AnalysisMeasureListGet(Empty request, ServerCallContext context) => Task.FromResult(state.Measures.Clone());

        public override Task<Empty> ExternalConfigSet(ExternalConfig request, ServerCallContext context)
        {
            state.Config = request.Clone();
            return Task.FromResult(new Empty());
        }

        public override Task<AnalysisDataElements> AnalysisMeasureListSet(AnalysisDataElements request, ServerCallContext context)
        {
            state.Measures = request.Clone();
            return Task.FromResult(state.Measures.Clone());
        }

        /// <summary>The header state, once.</summary>
        public override Task HeaderStateGet(Empty request, IServerStreamWriter<HeaderState> responseStream, ServerCallContext context) => responseStream.WriteAsync(state.Header.Clone());

        public override Task<Empty> RebootSet(RebootRequest request, ServerCallContext context)
        {
            state.Reboot = request.Clone();
            return Task.FromResult(new Empty());
        }

        /// <summary>The sensors' list, once.</summary>
        public override async Task DiagnosticSensorsGet(DiaSensorMode request, IServerStreamWriter<DiaSensorElements> responseStream, ServerCallContext context)
        {
            var list = new DiaSensorElements();
            list.List.AddRange(state.Sensors.Select(s => s.Sensor.Clone()));
            await responseStream.WriteAsync(list);
        }

        /// <summary>The sensor's details, once; none for an id the analyzer has no sensor at.</summary>
        public override async Task DiagnosticSensorIdDetailsGet(UInt32Value request, IServerStreamWriter<DiaSensorDetails> responseStream, ServerCallContext context)
        {
            foreach (var s in state.Sensors.Where(s => s.Sensor.Id == request.Value))
                await responseStream.WriteAsync(s.Details.Clone());
        }
    }

    public sealed class J1PrinterService(J1AnalyzerState state) : Printer.PrinterBase
    {
        public override Task<AnalysisDataElements> PrintMeasureListGet(Empty request, ServerCallContext context) => Task.FromResult(state.Reports.Clone());

        public override Task<Empty> PrintMeasureListSet(AnalysisDataElements request, ServerCallContext context)
        {
            state.Reports = request.Clone();
            return Task.FromResult(new Empty());
        }
    }

    public sealed class J1DbService(J1AnalyzerState state) : DB.DBBase
    {
        public override Task<FuelElements> FuelDataGet(Empty request, ServerCallContext context)
        {
            var list = new FuelElements();
            list.List.AddRange(state.Fuels.Select(f => new FuelElement { Index = f.FuelId }));
            return Task.FromResult(list);
        }

        public override Task<Fuel> FuelGetRecord(FuelQuery request, ServerCallContext context) =>
            Task.FromResult(state.Fuels.FirstOrDefault(f => f.FuelId == request.FuelId)?.Clone() ?? throw new RpcException(new Status(StatusCode.NotFound, $"no fuel {request.FuelId}")));

        public override Task<Operatori> ListOperatore(OperatoreQuery request, ServerCallContext context)
        {
            var list = new Operatori();
            list.Operatori_.AddRange(state.Operators.Select(o => o.Clone()));
            return Task.FromResult(list);
        }

        /// <summary>The operator chosen becomes the selected one; gives every operator's state.</summary>
        public override Task<OperatorElementsState> OperatorCurrentSet(OperatorElementState request, ServerCallContext context)
        {
            var list = new OperatorElementsState();
            foreach (var o in state.Operators)
            {
                o.Selezionato = o.OperatoreId == request.OperatorId;
                list.List.Add(new OperatorElementState { OperatorId = o.OperatoreId, OperatorName = o.Nome.ToStringUtf8(), OperatorSelected = o.Selezionato });
            }
            return Task.FromResult(list);
        }

        public override Task<Clienti> ListCliente(ClienteQuery request, ServerCallContext context)
        {
            var list = new Clienti();
            list.Clienti_.AddRange(state.Clienti.All());
            return Task.FromResult(list);
        }

        /// <summary>The customer's sites; every site for customer 0.</summary>
        public override Task<Siti> ListSito(SitoQuery request, ServerCallContext context)
        {
            var list = new Siti();
            list.Siti_.AddRange(state.Siti.Where(s => request.ClienteId == 0 || s.ClienteId == request.ClienteId));
            return Task.FromResult(list);
        }

        /// <summary>The site's tests; every test for site 0.</summary>
        public override Task<Interventi> ListIntervento(InterventoQuery request, ServerCallContext context)
        {
            var list = new Interventi();
            list.Interventi_.AddRange(state.Interventi.Where(i => request.SitoId == 0 || i.SitoId == request.SitoId));
            return Task.FromResult(list);
        }

        /// <summary>The test's analyses (test 0: the analyses not yet saved in a test).</summary>
        public override Task<Analyses> ListAnalysis(AnalysisQuery request, ServerCallContext context)
        {
            var list = new Analyses();
            list.Analyses_.AddRange(state.Analyses.Where(a => a.InterventoId == request.InterventoId));
            return Task.FromResult(list);
        }

        public override Task<Cliente> CreateCliente(Cliente request, ServerCallContext context) => Task.FromResult(state.Clienti.Create(request));

        public override Task<Sito> CreateSito(Sito request, ServerCallContext context) => Task.FromResult(state.Siti.Create(request));

        /// <summary>The test is stored without the analyses a backup file carries in it.</summary>
        public override Task<Intervento> CreateIntervento(Intervento request, ServerCallContext context)
        {
            var test = request.Clone();
            test.AnalysesForBackup = null;
            return Task.FromResult(state.Interventi.Create(test));
        }

        public override Task<Analysis> CreateAnalysis(Analysis request, ServerCallContext context) => Task.FromResult(state.Analyses.Create(request));
    }
}
