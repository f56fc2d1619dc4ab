using MITEVEX.Lang.Core;
using System;

namespace EllaLio.Core.Data.Analyzer
{
    /// <summary>
    /// Base for one stored analysis record; each family maps these members onto its own record
    /// layout.
    /// </summary>
    public abstract class Analysis : VComBindable
    {
        /// <summary>
        /// Numero record.
        /// </summary>
        public abstract UInt16 Number { get; set; }

        /// <summary>
        /// Versione.
        /// </summary>
        public abstract Byte Version { get; set; }

        /// <summary>
        /// Data.
        /// </summary>
        public abstract DataStructs.DATE Date { get; set; }

        /// <summary>
        /// Modalità analisi, DATA_LOGGER_MODE_ENUM.
        /// </summary>
        public abstract DATA_LOGGER_MODE_ENUM Mode { get; set; }

        /// <summary>
        /// Stato analisi,: 0 = OK, 1 = in Corso, 2 = interrotta, 3 = Statica,4 = adEquilibrio. ANALYSIS_STATUS_ENUM.
        /// </summary> 
        public abstract Byte AnalysisStatus { get; set; }

        /// <summary>
        /// Status 0 means OK; 255 is also accepted as valid for the equilibrium result.
        /// </summary>
        public bool IsAdEValid { get { return AnalysisStatus == 0 || AnalysisStatus == 255; } }

        /// <summary>
        /// Per storici del periodo: Temperatura aria.
        /// </summary>
        public abstract DataStructs.M64RAW Tair { get; set; }
        /// <summary>
        /// Per storici del periodo: Temperatura fumi.
        /// </summary>
        public abstract DataStructs.M64RAW Tflue { get; set; }
        /// <summary>
        /// Per storici del periodo: Pressione al Draft.
        /// </summary>
        public abstract DataStructs.M64RAW Pdraft     { get; set; }
        /// <summary>
        /// Per storici del periodo: Pressione dei Gas.
        /// </summary>
        public abstract DataStructs.M64RAW Pgas       { get; set; }
        /// <summary>
        /// Per storici del periodo: CO autozero.
        /// </summary>
        public abstract DataStructs.M64RAW GasCOAuto { get; set; }

        /// <summary>
        /// Dati della Pe al momento della visualizzazione.
        /// </summary>
        public abstract DataStructs.DRAFT           Draft { get; set; }
        /// <summary>
        /// Dati del test Fumosita.
        /// </summary>
        public abstract DataStructs.SMOKE           Smoke { get; set; }
        public abstract String                      SmokeToString { get; }
        /// <summary>
        /// Dati per display modelli 3 e 4. Gas valuato da analizzatore tenendo in conto di zero e span per WSC e NO.
        /// </summary>
        public abstract DataStructs.AMBIENT_GAS     AmbientGas { get; set; }
        /// <summary>
        /// Dati temperatura per display modelli 3 e 4.
        /// Il valore sensore temperatura ambiente è già evaluato dall’analizzatore in AMBIENT_GAS.
        /// </summary>
        public abstract DataStructs.TEMPERATURE     Temperature { get; set; }
        /// <summary>
        /// Dati pressione per display modelli 3 e 4. Il valore sensore temperatura atmosferica è già evaluato dall’analizzatore in AMBIENT_GAS.
        /// </summary>
        public abstract DataStructs.PRESSURE        Pressure { get; set; }
        /// <summary>
        /// Dati ionizzazione per calcolo fattore di conversione B275 e B278.
        /// </summary>
        public abstract DataStructs.IONIZATION      Ionization { get; set; }

        public abstract DataStructs.PITOT           Pitot { get; set; }
        /// <summary>
        /// Dati misura tenuta circuito.
        /// </summary>
        public abstract DataStructs.TIGHTNESS       Tightness { get; set; }
        /// <summary>
        /// Dati potenza celle ambiente.
        /// </summary>
        public abstract DataStructs.THERMAL_POWER   ThermalPower { get; set; }

        /// <summary>
        /// Gas values are addressed by index into the family's gas table; the valid range depends
        /// on the family.
        /// </summary>
        public abstract DataStructs.M64RAW GetGasValue(Int32 gasIndex);
        public abstract void SetGasValue(Int32 gasIndex, DataStructs.M64RAW value);

        public abstract m64 GetM64Gas(Int32 gasIndex);

        /// <summary>
        /// Raw byte form of the record as the device stores it.
        /// </summary>
        public abstract byte[] ToRawByte();
        /// <summary>
        /// Returns an independent copy of the record.
        /// </summary>
        public abstract  Analysis Copy();

        /// <summary>
        /// Copies the auxiliary measures from another analysis into this one.
        /// </summary>
        public abstract void CopyAuxiliaryMeasures(Analysis analysis);
    }

}
