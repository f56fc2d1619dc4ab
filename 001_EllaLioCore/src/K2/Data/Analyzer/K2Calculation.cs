/*
 * Wraps one K2 CALCULATION record decoded from raw bytes and exposes its fields to the shared
 * Calculation base, either as m64 values or as the text of those values. Every property reads the
 * single instance field, and the TagID and Version setters write back into it, so ToRawByte and
 * Copy reflect those edits. The per-gas getters index parallel arrays in the record and return an
 * m64 built with false whenever the index is out of range.
 */
using static EllaLio.Core.K2.Data.Analyzer.K2DataStructs;
using EllaLio.Core.Data.Analyzer;
using static EllaLio.Core.Data.Analyzer.DataStructs;
using System;

namespace EllaLio.Core.K2.Data.Analyzer
{
    public class K2Calculation : Core.Data.Analyzer.Calculation
    {
        /// <summary>
        /// The decoded record. It is the only state in the class, and ToRawByte encodes it back to
        /// bytes.
        /// </summary>
        internal K2DataStructs.CALCULATION instance;

        public K2Calculation(byte[] rawData)
        {
            instance = this.FromRawByte<K2DataStructs.CALCULATION>(rawData);
        }

        public K2Calculation(ref K2DataStructs.CALCULATION i)
        {
            instance = i;
        }

        /// <summary>
        /// The setters change the record in place, so the next ToRawByte call carries the new tag
        /// or version.
        /// </summary>
        public override Byte TagID { get { return instance.tag_id; } set { instance.tag_id = value; } }
        public override Byte Version { get { return instance.version; } set { instance.version = value; } }
        /// <summary>
        /// Each string property builds a new m64 from the raw field on every read and returns its
        /// ToString text; nothing is cached.
        /// </summary>
        public override String GasO2 { get { return new m64(instance.gasO2).ToString(); } }
        public override String GasNOx { get { return new m64(instance.gasNOx).ToString(); } }
        public override String GasNOxRef0 { get { return new m64(instance.gasNOx_ref0).ToString(); } }
        public override String GasNOxRefO2 { get { return new m64(instance.gasNOx_refO2).ToString(); } }
        public override String GasCO2 { get { return new m64(instance.gasCO2).ToString(); } }
        public override String Lambda { get { return new m64(instance.lambda).ToString(); } }
        public override String ExcAir { get { return new m64(instance.exc_air).ToString(); } }
        public override String DT { get { return new m64(instance.dT).ToString(); } }
        public override String Qs { get { return new m64(instance.Qs).ToString(); } }
        public override String Es { get { return new m64(instance.Es).ToString(); } }
        public override String PAtm { get { return new m64(instance.Patm).ToString(); } }
        public override String MAir { get { return new m64(instance.m_air).ToString(); } }
        public override String MGas { get { return new m64(instance.m_gas).ToString(); } }
        public override String XAir { get { return new m64(instance.x_air).ToString(); } }
        public override String XGas { get { return new m64(instance.x_gas).ToString(); } }
        public override String XRes { get { return new m64(instance.x_res).ToString(); } }
        public override String Tdew { get { return new m64(instance.Tdew).ToString(); } }
        public override String RHGas { get { return new m64(instance.rh_gas).ToString(); } }
        public override String QLat { get { return new m64(instance.q_lat).ToString(); } }
        public override String Qc { get { return new m64(instance.Qc).ToString(); } }
        public override String Ec { get { return new m64(instance.Ec).ToString(); } }
        public override String Et { get { return new m64(instance.Et).ToString(); } }
        public override String QsHHV { get { return new m64(instance.Qs_HHV).ToString(); } }
        public override String QtHHV { get { return new m64(instance.Qt_HHV).ToString(); } }
        public override String EsHHV { get { return new m64(instance.Es_HHV).ToString(); } }
        public override String EcHHV { get { return new m64(instance.Ec_HHV).ToString(); } }
        public override String EtHHV { get { return new m64(instance.Et_HHV).ToString(); } }
        public override String RhoGas { get { return new m64(instance.Rho_gas).ToString(); } }
        public String GasCOAuto_ref0 { get { return new m64(instance.gasCOAuto_ref0).ToString(); } }
        public String GasCOAuto_refO2 { get { return new m64(instance.gasCOAuto_refO2).ToString(); } }
        public override String PI { get { return new m64(instance.PI).ToString(); } }

        /// <summary>
        /// The M64 variants return the m64 value itself, without formatting it as text.
        /// </summary>
        public override m64 M64DT { get { return new m64(instance.dT); } }
        public override m64 M64GasNOx { get { return new m64(instance.gasNOx); } }
        public override m64 M64GasNOxRef0 { get { return new m64(instance.gasNOx_ref0); } }
        public override m64 M64GasNOxRefO2 { get { return new m64(instance.gasNOx_refO2); } }
        public m64 M64GasCOAutoRef0 { get { return new m64(instance.gasCOAuto_ref0); } }
        public m64 M64GasCOAutoRefO2 { get { return new m64(instance.gasCOAuto_refO2); } }
        public override m64 M64PI { get { return new m64(instance.PI); } }
        /// <summary>
        /// Reads the record's CarbonContent field.
        /// </summary>
        public m64 M64CarbonTenor { get { return new m64(instance.CarbonContent); } }

        public override byte[] ToRawByte()
        {
            return this.ToRawByte<K2DataStructs.CALCULATION>(instance);
        }

        /// <summary>
        /// Copies by encoding this record to bytes and decoding them through the byte constructor,
        /// so the result is built from the serialized layout and not from this object.
        /// </summary>
        public override Core.Data.Analyzer.Calculation Copy()
        {
            return new K2Calculation(ToRawByte());
        }

        /// <summary>
        /// The index must be at least 0, below the array length and below SENSORS_COUNT. With 12
        /// sensors, gasIndex 12 returns the default m64(false) even if gas_ref0 holds more entries,
        /// and a null array gives the same default.
        /// </summary>
        public override m64 GetM64GasRef0(int gasIndex)
        {
            m64 value = new m64(false);
            if (instance.gas_ref0 != null && gasIndex >= 0 && gasIndex < instance.gas_ref0.Length && gasIndex < K2AnalyzerData.SENSORS_COUNT)
            {
                value = new m64(instance.gas_ref0[gasIndex]);
            }
            return value;
        }

        public override m64 GetM64GasRefO2(int gasIndex)
        {
            m64 value = new m64(false);
            if (instance.gas_refO2 != null && gasIndex >= 0 && gasIndex < instance.gas_refO2.Length && gasIndex < K2AnalyzerData.SENSORS_COUNT)
            {
                value = new m64(instance.gas_refO2[gasIndex]);
            }
            return value;
        }

        /// <summary>
        /// Uses the same bounds rule as GetM64GasRef0, applied to mass_flow.
        /// </summary>
        public override m64 GetM64GasMassFlow(int gasIndex)
        {
            m64 value = new m64(false);
            if (instance.mass_flow != null && gasIndex >= 0 && gasIndex < instance.mass_flow.Length && gasIndex < K2AnalyzerData.SENSORS_COUNT)
            {
                value = new m64(instance.mass_flow[gasIndex]);
            }
            return value;
        }

        /// <summary>
        /// Uses the same bounds rule as GetM64GasRef0, applied to volume_flow.
        /// </summary>
        public override m64 GetM64GasVolumeFlow(int gasIndex)
        {
            m64 value = new m64(false);
            if (instance.volume_flow != null && gasIndex >= 0 && gasIndex < instance.volume_flow.Length && gasIndex < K2AnalyzerData.SENSORS_COUNT)
            {
                value = new m64(instance.volume_flow[gasIndex]);
            }
            return value;
        }
    }
}
