/*
 * Wraps one K2 analysis record and exposes its fields through the shared Analysis interface. Apart
 * from SmokeToString, each property reads or writes the matching field of the wrapped record
 * directly, with no validation or conversion. Gas readings are reached by index behind a bounds
 * check, and the record can be turned into bytes and back, which Copy uses to produce a duplicate.
 * CopyAuxiliaryMeasures transfers the non-gas measurement groups from another K2 analysis.
 */
using EllaLio.Core.Data.Analyzer;
using static EllaLio.Core.Data.Analyzer.DataStructs;
using MITEVEX.Lang.Core;

namespace EllaLio.Core.K2.Data.Analyzer
{
    public class K2Analysis : Core.Data.Analyzer.Analysis
    {
        /// <summary>
        /// Holds all analysis values; every getter and setter, ToRawByte and Copy work on this
        /// single record.
        /// </summary>
        private K2DataStructs.ANALYSIS instance;

        public K2Analysis()
        {
            this.instance = new K2DataStructs.ANALYSIS();
        }
        /// <summary>
        /// Takes the caller's record as the starting state; the ref parameter is only read here.
        /// </summary>
        public K2Analysis(ref K2DataStructs.ANALYSIS i)
        {
            this.instance = i;
        }
        public K2Analysis(byte[] rawData)
        {
            // Fills the record from a byte image through the base FromRawByte, the same path Copy
            // uses.
            this.instance = this.FromRawByte<K2DataStructs.ANALYSIS>(rawData);
        }

        public override ushort Number
        {
            get { return this.instance.number; }
            set { this.instance.number = value; }
        }

        public override byte Version
        {
            get { return this.instance.version; }
            set { this.instance.version = value; }
        }

        public override DATE Date
        {
            get { return this.instance.date; }
            set { this.instance.date = value; }
        }

        public override DATA_LOGGER_MODE_ENUM Mode
        {
            get { return this.instance.mode; }
            set { this.instance.mode = value; }
        }

        public override byte AnalysisStatus
        {
            get { return this.instance.analysisStatus; }
            set { this.instance.analysisStatus = value; }
        }

        public override M64RAW Tair { get { return this.instance.Tair; } set { this.instance.Tair = value; } }

        public override M64RAW Tflue { get { return this.instance.Tflue; } set { this.instance.Tflue = value; } }

        public override M64RAW Pdraft { get { return this.instance.Pdraft; } set { this.instance.Pdraft = value; } }

        public override M64RAW Pgas { get { return this.instance.Pgas; } set { this.instance.Pgas = value; } }

        public override M64RAW GasCOAuto { get { return this.instance.gasCOAuto; } set { this.instance.gasCOAuto = value; } }

        public M64RAW Taux { get { return this.instance.Taux; } set { this.instance.Taux = value; } }

        public M64RAW Tsen { get { return this.instance.Tsen; } set { this.instance.Tsen = value; } }

        public M64RAW FlowRate { get { return this.instance.flow_rate; } set { this.instance.flow_rate = value; } }

        public M64RAW VPitot { get { return this.instance.Vpitot; } set { this.instance.Vpitot = value; } }

        public M64RAW VBattDBG { get { return this.instance.VbattDBG; } set { this.instance.VbattDBG = value; } }

        public M64RAW CBattDBG { get { return this.instance.CbattDBG; } set { this.instance.CbattDBG = value; } }

        public M64RAW LBattDBG { get { return this.instance.LbattDBG; } set { this.instance.LbattDBG = value; } }

        public override DRAFT Draft { get { return this.instance.draft; } set { this.instance.draft = value; } }

        public override SMOKE Smoke { get { return this.instance.smoke; } set { this.instance.smoke = value; } }

        public override string SmokeToString
        {
            get
            {
                // A smoke average of 0 or 255 is shown as LangConsts.DEFAULT_VALUE instead of a
                // number; any other value is printed with ToString, so smokeAVG 3 shows as "3".
                if ((this.instance.smoke.smokeAVG == 0) || (this.instance.smoke.smokeAVG == 255))
                {
                    return LangConsts.DEFAULT_VALUE;
                }
                return this.instance.smoke.smokeAVG.ToString();
            }
        }

        public override AMBIENT_GAS AmbientGas { get { return this.instance.ambient_gas; } set { this.instance.ambient_gas = value; } }

        public override TEMPERATURE Temperature { get { return this.instance.temperature; } set { this.instance.temperature = value; } }

        public override PRESSURE Pressure { get { return this.instance.pressure; } set { this.instance.pressure = value; } }

        public override IONIZATION Ionization { get { return this.instance.ionization; } set { this.instance.ionization = value; } }

        public override PITOT Pitot { get { return this.instance.pitot; } set { this.instance.pitot = value; } }

        public K2DataStructs.HEATED_PROBE HeatedProbe { get { return this.instance.heated_probe; } set { this.instance.heated_probe = value; } }

        public override TIGHTNESS Tightness { get { return this.instance.tightness; } set { this.instance.tightness = value; } }

        public override THERMAL_POWER ThermalPower { get { return this.instance.thermal_power; } set { this.instance.thermal_power = value; } }

        /// <summary>
        /// Returns the raw reading at gasIndex only when the array exists and the index is
        /// non-negative, below the array length and below K2AnalyzerData.SENSORS_COUNT. Otherwise
        /// it returns a default M64RAW, so an index of -1 or SENSORS_COUNT never throws.
        /// </summary>
        public override M64RAW GetGasValue(int gasIndex)
        {
            M64RAW gas = new M64RAW();
            if ((this.instance.gas != null) && (gasIndex >= 0) && (gasIndex < this.instance.gas.Length) && (gasIndex < (K2AnalyzerData.SENSORS_COUNT)))
            {
                gas = this.instance.gas[gasIndex];
            }

            return gas;
        }

        /// <summary>
        /// Applies the same range test as GetGasValue; a write outside it, or when the array is
        /// null, is dropped without any error.
        /// </summary>
        public override void SetGasValue(int gasIndex, M64RAW value)
        {
            if ((this.instance.gas != null) && (gasIndex >= 0) && (gasIndex < this.instance.gas.Length) && (gasIndex < (K2AnalyzerData.SENSORS_COUNT)))
            {
                this.instance.gas[gasIndex] = value;
            }
        }

        /// <summary>
        /// Uses the same range test again but wraps the reading in an m64; an index outside the
        /// range yields new m64(false).
        /// </summary>
        public override m64 GetM64Gas(int gasIndex)
        {
            m64 gas = new m64(false);
            if ((this.instance.gas != null) && (gasIndex >= 0) && (gasIndex < this.instance.gas.Length) && (gasIndex < (K2AnalyzerData.SENSORS_COUNT)))
            {
                gas = new m64(this.instance.gas[gasIndex]);
            }

            return gas;
        }

        public override byte[] ToRawByte()
        {
            return this.ToRawByte<K2DataStructs.ANALYSIS>(this.instance);
        }

        /// <summary>
        /// Builds the duplicate by serializing this record and parsing the bytes into a new
        /// K2Analysis, so the copy holds exactly what the byte form carries.
        /// </summary>
        public override Core.Data.Analyzer.Analysis Copy()
        {
            return new K2Analysis(this.ToRawByte());
        }

        /// <summary>
        /// Only a K2Analysis source is used; null or any other Analysis subtype leaves this object
        /// untouched. The ten grouped blocks from Draft to HeatedProbe are copied, while number,
        /// version, date, mode, status, single raw readings such as Tair, and the gas array keep
        /// their current values.
        /// </summary>
        public override void CopyAuxiliaryMeasures(Core.Data.Analyzer.Analysis analysis)
        {
            if (analysis != null)
            {
                if (analysis is K2Analysis)
                {
                    K2Analysis an = (K2Analysis)analysis;

                    this.Draft = an.Draft;
                    this.Smoke = an.Smoke;
                    this.AmbientGas = an.AmbientGas;
                    this.Temperature = an.Temperature;
                    this.Pressure = an.Pressure;
                    this.Ionization = an.Ionization;
                    this.Pitot = an.Pitot;
                    this.Tightness = an.Tightness;
                    this.ThermalPower = an.ThermalPower;
                    this.HeatedProbe = an.HeatedProbe;
                }
            }
        }
    }
}
