// Stand-in for the J1 analyzer's memory (a device): what it tells of itself (model, serial number,
// firmware, header state), its configuration, measure and report lists, fuels, operators, sensors
// and service address, the pump, the last reboot asked of it, and its archive of customers, sites,
// tests and analyses, each a table that gives a new record the next id.
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using sw.j1grpc;

namespace J1Analyzer
{
    public sealed class J1AnalyzerState
    {
        public J1AnalyzerState(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        public string Model { get; set; } = "J1";
        public string SerialNumber { get; set; }
        public string FwVersion { get; set; } = "v3.2";
        public bool PumpOn { get; set; }

        /// <summary>Battery, charging, autozero running (diluter) and the other states of its header.</summary>
        public HeaderState Header { get; set; } = new HeaderState();

        /// <summary>The last reboot asked of it (update: into the firmware update); none yet while null.</summary>
        public RebootRequest Reboot { get; set; }

        public ExternalConfig Config { get; set; } = new ExternalConfig { Fuel = 1, Datalogger = new DataloggerConfig { Mode = 1, Samples = 3, Interval = 60 } };

        public AnalysisDataElements Measures { get; set; } = new AnalysisDataElements
        {
            List = {
                new AnalysisDataElement { Id = MeasureType.O2, Pos = 0, Enable = true, DisplayPos = 0 },
                new AnalysisDataElement { Id = MeasureType.ConcCo, Pos = 1, Enable = true, DisplayPos = 1 },
            }
        };

        public AnalysisDataElements Reports { get; set; } = new AnalysisDataElements
        {
            List = { new AnalysisDataElement { Id = MeasureType.O2, Pos = 0, Enable = true, DisplayPos = 0 } }
        };

        public List<Fuel> Fuels { get; } = new List<Fuel> { new Fuel { FuelId = 1, Nome = "Natural gas", Fisso = 1 } };

        public List<Operatore> Operators { get; } = new List<Operatore>
        {
            new Operatore { OperatoreId = 1, Attivo = true, Nome = ByteString.CopyFromUtf8("Operator"), Ordine = 1, Selezionato = true }
        };

        /// <summary>The sensors, each with its details.</summary>
        public List<(DiaSensorElement Sensor, DiaSensorDetails Details)> Sensors { get; } = new List<(DiaSensorElement, DiaSensorDetails)>();

        public AddressDetails InfoService { get; set; } = new AddressDetails();

        public Table<Cliente> Clienti { get; } = new Table<Cliente>((c, id) => c.ClienteId = id);
        public Table<Sito> Siti { get; } = new Table<Sito>((s, id) => s.SitoId = id);
        public Table<Intervento> Interventi { get; } = new Table<Intervento>((i, id) => i.InterventoId = id);
        public Table<Analysis> Analyses { get; } = new Table<Analysis>((a, id) => a.AnalysisId = id);

        /// <summary>The archive emptied; the tables' ids go on counting.</summary>
        public void ClearArchive()
        {
            Analyses.Clear();
            Interventi.Clear();
            Siti.Clear();
            Clienti.Clear();
        }
    }

    /// <summary>A table of the analyzer's archive: records kept as copies, a new one takes the next id.</summary>
    public sealed class Table<T> where T : IMessage<T>, IDeepCloneable<T>
    {
        readonly object _Lock = new object();
        readonly List<T> _Rows = new List<T>();
        readonly Action<T, uint> _SetId;
        uint _LastId;

        public Table(Action<T, uint> setId)
        {
            _SetId = setId;
        }

        /// <summary>Stores a copy of the record under a new id (the id it came with is not kept) and gives it back.</summary>
        public T Create(T row)
        {
            lock (_Lock)
            {
                T stored = row.Clone();
                _SetId(stored, ++_LastId);
                _Rows.Add(stored);
                return stored.Clone();
            }
        }

        public List<T> Where(Func<T, bool> match)
        {
            lock (_Lock)
                return _Rows.Where(match).Select(r => r.Clone()).ToList();
        }

        public List<T> All() => Where(r => true);

        public void Clear()
        {
            lock (_Lock)
                _Rows.Clear();
        }
    }
}
