/*
 * Wraps one K6 ANALYSIS record, held in a single field. Each property reads or writes one field of
 * that record. The record can start from its default value, from a given value, or from raw bytes
 * through FromRawByte. ToRawByte turns the record back into bytes, and Copy feeds those bytes into
 * the byte constructor, so the two conversions must stay inverse. Gas readings live in an indexed
 * array that the accessors bound by its length and by K6AnalyzerData.SENSORS_COUNT.
 * CopyAuxiliaryMeasures moves only the auxiliary measurement blocks from another K6 analysis.
 */
using System;
using EllaLio.Core.Data.Analyzer;
using MITEVEX.Lang.Core;

namespace EllaLio.Core.K6.Data.Analyzer
{
    public class K6Analysis : Analysis
    {
        /// <summary>
        /// Every property below works on this one record, so a setter changes what ToRawByte and
        /// Copy produce afterwards.
        /// </summary>
        private K6DataStructs.ANALYSIS instance;

        public K6Analysis()
        {
            instance = default(K6DataStructs.ANALYSIS);
        }
        public K6Analysis(ref K6DataStructs.ANALYSIS i) 
        {
            this.instance = i;
        }
        public K6Analysis(byte[] rawData)
        {
            // FromRawByte builds the record from the buffer, and ToRawByte writes the same type
            // back; Copy relies on this round trip.
            this.instance = this.FromRawByte<K6DataStructs.ANALYSIS>(rawData);
        }

        public override UInt16 Number
        {
            get { return instance.number; }
            set { instance.number = value; }
        }

        public override byte Version
        {
            get { return instance.version; }
            set { instance.version = value; }
        }

        public override DataStructs.DATE Date
        {
            get { return instance.date; }
            set { instance.date = value; }
        }

        public override DATA_LOGGER_MODE_ENUM Mode
        {
            get { return instance.mode; }
            set { instance.mode = value; }
        }

        public override byte AnalysisStatus
        {
            get { return instance.analysisStatus; }
            set { instance.analysisStatus = value; }
        }

        public override DataStructs.M64RAW Tair
        {
            get { return instance.Tair; }
            set { instance.Tair = value; }
        }

        public override DataStructs.M64RAW Tflue
        {
            get { return instance.Tflue; }
            set { instance.Tflue = value; }
        }

        public override DataStructs.M64RAW Pdraft
        {
            get { return instance.Pdraft; }
            set { instance.Pdraft = value; }
        }

        public override DataStructs.M64RAW Pgas
        {
            get { return instance.Pgas; }
            set { instance.Pgas = value; }
        }

        public override DataStructs.M64RAW GasCOAuto
        {
            get { return instance.gasCOAuto; }
            set { instance.gasCOAuto = value; }
        }

              /// <summary>
              /// This property does not override the base Analysis, so only a K6Analysis reference
              /// reaches it, and CopyAuxiliaryMeasures does not carry it over.
              /// </summary>
              public DataStructs.M64RAW GasCOExt
        {
            get { return instance.gasCOExt; }
            set { instance.gasCOExt = value; }
        }

               /// <summary>
               /// Like GasCOExt, this exists only on K6Analysis and maps to the record's Taux
               /// field.
               /// </summary>
               public DataStructs.M64RAW TAux
        {
            get { return instance.Taux; }
            set { instance.Taux = value; }
        }
   
        public override DataStructs.DRAFT Draft
        {
            get { return instance.draft; }
            set { instance.draft = value; }
        }

        public override DataStructs.SMOKE Smoke
        {
            get { return instance.smoke; }
            set { instance.smoke = value; }
        }

        /// <summary>
        /// Read-only text form of smokeAVG: both 0 and 255 give LangConsts.DEFAULT_VALUE instead of
        /// a number. For example, smokeAVG 4 gives "4" and 255 gives the placeholder.
        /// </summary>
        public override string SmokeToString
        {
            get
            {
                if (instance.smoke.smokeAVG == 0 || instance.smoke.smokeAVG == 255)
                {
                    return LangConsts.DEFAULT_VALUE;
                }
                else
                {
                    return instance.smoke.smokeAVG.ToString();
                }
            }
        }

        public override DataStructs.AMBIENT_GAS AmbientGas
        {
            get { return instance.ambient_gas; }
            set { instance.ambient_gas = value; }
        }

        public override DataStructs.TEMPERATURE Temperature
        {
            get { return instance.temperature; }
            set { instance.temperature = value; }
        }

        public override DataStructs.PRESSURE Pressure
        {
            get { return instance.pressure; }
            set { instance.pressure = value; }
        }

        public override DataStructs.IONIZATION Ionization
        {
            get { return instance.ionization; }
            set { instance.ionization = value; }
        }

        public override DataStructs.PITOT Pitot
        {
            get { return instance.pitot; }
            set { instance.pitot = value; }
        }

        public override DataStructs.TIGHTNESS Tightness
        {
            get { return instance.tightness; }
            set { instance.tightness = value; }
        }

        public override DataStructs.THERMAL_POWER ThermalPower
        {
            get { return instance.thermal_power; }
            set { instance.thermal_power = value; }
        }

        /// <summary>
        /// An index must not be negative, must lie inside the gas array and must be below
        /// SENSORS_COUNT (6). With an 8-entry array, index 6 still fails. Any failed check, or a
        /// null array, returns a fresh M64RAW instead of an entry.
        /// </summary>
        public override DataStructs.M64RAW GetGasValue(int gasIndex)
        {
            DataStructs.M64RAW res = new DataStructs.M64RAW();
            if (instance.gas != null)
            {
                if ((gasIndex >= 0) && (gasIndex < instance.gas.Length) && (gasIndex<K6AnalyzerData.SENSORS_COUNT))
                {
                    res = instance.gas[gasIndex];
                }
            }
            return res;
        }

        /// <summary>
        /// A null array or an index failing the same three checks as GetGasValue makes this a
        /// silent no-op, and the caller gets no signal that nothing was written.
        /// </summary>
        public override void SetGasValue(int gasIndex, DataStructs.M64RAW value)
        {
           if (instance.gas != null)
            {
                if ((gasIndex >= 0) && (gasIndex < instance.gas.Length) && (gasIndex < K6AnalyzerData.SENSORS_COUNT))
                {
                      instance.gas[gasIndex] = value;
                }
            }
        }

        /// <summary>
        /// Uses the same bounds as GetGasValue. A miss returns m64(false), and a hit wraps the
        /// stored raw entry in a new m64.
        /// </summary>
        public override m64 GetM64Gas(int gasIndex)
        {
            m64 res = new m64(false);
            if (instance.gas != null)
            {
                if ((gasIndex >= 0) && (gasIndex < instance.gas.Length) && (gasIndex < K6AnalyzerData.SENSORS_COUNT))
                {
                    res = new m64(instance.gas[gasIndex]);
                }
            }
            return res;
        }

        public override byte[] ToRawByte()
        {
            // Serializes the whole record, including edits made earlier through the setters.
            return this.ToRawByte<K6DataStructs.ANALYSIS>(instance);
        }

        public override Analysis Copy()
        {
            // The copy is built from serialized bytes rather than from this object's record, so it
            // carries exactly what ToRawByte writes.
            return new K6Analysis(ToRawByte());
        }

        /// <summary>
        /// Only a K6Analysis source is used; null or any other Analysis subtype leaves this object
        /// unchanged. Nine blocks are copied through the setters, Draft through ThermalPower.
        /// Number, date, mode, status, the gas array and the single readings such as Tair, Tflue,
        /// Pdraft, Pgas, GasCOAuto, GasCOExt and TAux keep their current values.
        /// </summary>
        public override void CopyAuxiliaryMeasures(Analysis analysis)
        {
            if (analysis != null)
            {
                if (analysis is K6Analysis)
                {
                    K6Analysis kAnalysis = (K6Analysis)analysis;
                    Draft = kAnalysis.Draft;
                    Smoke = kAnalysis.Smoke;
                    AmbientGas = kAnalysis.AmbientGas;
                    Temperature = kAnalysis.Temperature;
                    Pressure = kAnalysis.Pressure;
                    Ionization = kAnalysis.Ionization;
                    Pitot = kAnalysis.Pitot;
                    Tightness = kAnalysis.Tightness;
                    ThermalPower = kAnalysis.ThermalPower;
                }
            }
        }

    }
}
