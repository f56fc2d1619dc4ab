/*
 * Represents one J1 intervention record: its customer, site and intervention messages, plus the
 * list of analysis samples. Number and Datetime are mapped onto the Intervento message. Client and
 * Burner convert between strings and UTF-8 ByteString fields. Samples are expected to be J1Sample
 * instances, because several methods cast to that type. IsAdEValid looks through the samples for
 * key measures with an OK status. Copy and ToRawByte are not supported.
 */
using EllaLio.Core.J1;
using EllaLio.Core.Report;
using MITEVEX.Utility.Core;
using sw.j1grpc;
using sw.j1grpc.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using EllaLio.Core.Data.Analyzer;
using Google.Protobuf;
using MITEVEX.J1Comm.Extensions;

namespace MITEVEX.J1Comm.Data
{
    public class J1Record : MemorySlotLib
    {
        /// <summary>
        /// Filled by callers through the Samples list, since no method here adds to it.
        /// </summary>
        readonly List<MemorySlotSampleLib> _samples;
        readonly byte _version;

        public Cliente Customer { get; set; }

        public Sito Site { get; set; }

        public Intervento Intervento { get; set; }

        /// <summary>
        /// Returns the label list from whichever sample yields the most matching measures. On a
        /// tie, the earlier sample wins because the comparison is strict. For example, counts 3, 5,
        /// 5 give the second sample's list. Every sample must be a J1Sample, or the cast yields
        /// null.
        /// </summary>
        public List<J1MeasLabel> FilterMeasuresAndMUsReallyPresentOrdered(IEnumerable<AnalysisDataElement> measuresListAvailable)
        {
            List<J1MeasLabel> ret = new List<J1MeasLabel>();

            foreach (MemorySlotSampleLib s in Samples)
            {
                List<J1MeasLabel> a = (s as J1Sample).FilterMeasuresPresentInSampleOrdered(measuresListAvailable);
                if (a.Count > ret.Count) ret = a;
            }
            return ret;
        }

        /// <summary>
        /// Starts with empty messages, so every property getter has a non-null message to read.
        /// </summary>
        private J1Record(byte version)
        {
            Customer = new Cliente();
            Site = new Sito();
            Intervento = new Intervento();
            _samples = new List<MemorySlotSampleLib>();
            _version = version;
        }

        public J1Record(byte version, uint recordNumber, DateTime date, List<FuelLib> fuels, byte altitudeMu) : this(version)
        {
            Intervento.InterventoId = recordNumber;
            // The date is stored in J1 format, and Datetime converts it back on read.
            Intervento.Dataora = date.DateTimeToJ1();
            Fuels = fuels;
            AltitudeMu = altitudeMu;
        }

        public J1Record(byte version, Cliente c, Sito s, Intervento i) : this(version)
        {
            Customer = c;
            Site = s;
            Intervento = i;
        }

        public override uint Number { get => Intervento.InterventoId; set => Intervento.InterventoId = value; }

        public override DateTime Datetime => Intervento.Dataora.DateTimeFromJ1();

        public override List<MemorySlotSampleLib> Samples => _samples;
        public override byte FuelIndex
        {
            // The number of the current fuel, truncated to a byte. It is 0 when no current fuel is
            // set.
            get => (byte)(FuelCurrent?.Number ?? 0);
            // The index always comes from FuelCurrent, so any attempt to set it throws.
            set => throw new Exception("Don't set ID ofr J1 fuel!!!");
        }

        public byte VersionStruct => _version;

        public FuelLib FuelCurrent { get; set; }


        public List<FuelLib> Fuels { get; }

        public byte AltitudeMu { get; set; }

        public override bool Compatible(e_AnalyzerType family, byte recordVersion, byte plantVersion = 0)
        {
            // Matches only J1 records with exactly this structure version. plantVersion is
            // ignored.
            return family == e_AnalyzerType.J1 && recordVersion == _version;
        }

        public override MemorySlotLib Copy()
        {
            throw new NotSupportedException();
        }

        public override byte[] ToRawByte()
        {
            return null;
        }

        public override MemorySlotSampleLib GetSampleByType(AnalysisType analysisType)
        {
            // Returns the first sample of the requested type, or null if there is none.
            return Samples.FirstOrDefault(s => (s as J1Sample).Type == analysisType);
        }

        public override bool IsAdEValid(uint sampleNumberNotUsedForJ1)
        {
            bool isDraftValid = false, isExcessValid = false, isCombValid = false;
            // The foreach casts each sample to J1Sample, so any other sample type throws.
            foreach (J1Sample sample in Samples)
            {
                switch (sample.Type)
                {
                    case AnalysisType.EfflueGas:
                        // Only AnalysisStrct payloads are checked. Any other payload leaves the
                        // flag false.
                        if (sample.Strct is AnalysisStrct strct)
                        {
                            foreach (MeasureStrct m in strct.Measures)
                            {
                                if (m.Type == MeasureType.Draft && m.Status.IsOk())
                                {
                                    isDraftValid = true;
                                    break;
                                }
                            }
                        }
                        break;

                    case AnalysisType.AmbientCo:
                        if (sample.Strct is AnalysisStrct strct2)
                        {
                            foreach (MeasureStrct m in strct2.Measures)
                            {
                                if (m.Type == MeasureType.Ampcoext
                                    && m.Status.IsOk())
                                {
                                    isExcessValid = true;
                                    break;
                                }
                            }
                        }
                        break;

                    case AnalysisType.Combution:
                        if (sample.Strct is AnalysisStrct strct3)
                        {
                            // Combustion is valid when O2 and K49 exist and are OK. Speed (N) is
                            // optional, but it must be OK if present.
                            MeasureStrct o2 = strct3.Measures.FirstOrDefault(m => m.Type == MeasureType.O2), speed = strct3.Measures.FirstOrDefault(m => m.Type == MeasureType.N), copco2 = strct3.Measures.FirstOrDefault(m => m.Type == MeasureType.K49);
                            isCombValid = o2 != null && o2.Status.IsOk() && copco2 != null && copco2.Status.IsOk() && (speed == null || speed.Status.IsOk());
                        }

                        break;
                }
            }
            MITEVEX.Utility.Core.Logger.I($"J1Record.IsAdeValid: Samples: {this.Samples?.Count}. Comb:{isCombValid}, COAmb:{isExcessValid}, Draft:{isDraftValid}", "IsAdEValid");

            bool ret;
            // With more than two samples, all three checks must pass. Otherwise one is enough. For
            // example, two samples with only combustion valid give true, while three samples with
            // draft invalid give false.
            if (this.Samples.Count > 2)
            {
                ret = isCombValid && isExcessValid && isDraftValid;
            }
            else
            {
                ret = isCombValid || isExcessValid || isDraftValid;
            }

            return ret;
        }

        public override string Client
        {
            // The raw bytes are decoded as UTF-8. Invalid sequences become replacement characters.
            get { return System.Text.Encoding.UTF8.GetString(Customer.Ragionesociale.ToByteArray()); }
            set { Customer.Ragionesociale = ByteString.CopyFrom(System.Text.Encoding.UTF8.GetBytes(value)); }
        }

        /// <summary>
        /// Only the Address field is read here, not the full line built by ToAddress.
        /// </summary>
        public override string ClientAddress => System.Text.Encoding.UTF8.GetString(Customer.Address.ToByteArray());

        public override string Burner
        {
            get
            {
                return System.Text.Encoding.UTF8.GetString(Site.Nomegeneratore.ToByteArray());
            }
            set
            {
                Site.Nomegeneratore = ByteString.CopyFrom(System.Text.Encoding.UTF8.GetBytes(value));
            }
        }
    }
}
