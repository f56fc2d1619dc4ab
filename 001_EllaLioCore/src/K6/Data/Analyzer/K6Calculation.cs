/*
 * Presents one K6 CALCULATION record, built from raw bytes or a given value, as text and as m64
 * values. Every value property wraps its raw field in a new m64 on each read. The string forms
 * return that m64's ToString, and the m64 forms return the object itself. Only TagID and Version
 * can be written. Per-gas referenced values are bounded by the array length and
 * K6AnalyzerData.SENSORS_COUNT. Mass and volume flow always read as absent. ToRawByte and the byte
 * constructor form the round trip that Copy uses.
 */
using System;
using EllaLio.Core.Data.Analyzer;

namespace EllaLio.Core.K6.Data.Analyzer
{
    public class K6Calculation : Calculation
    {
        /// <summary>
        /// Internal, so other code in the same assembly can reach the raw record directly,
        /// bypassing these read-only properties.
        /// </summary>
        internal K6DataStructs.CALCULATION instance;

        public K6Calculation(byte[] rawData)
        {
            // FromRawByte builds the record from the buffer, and ToRawByte writes the same type
            // back for Copy.
            this.instance = this.FromRawByte<K6DataStructs.CALCULATION>(rawData);
        }

        public K6Calculation(ref K6DataStructs. CALCULATION i)
        {
            instance = i;
        }
        
        /// <summary>
        /// TagID and Version are the only members with setters; every calculated value is read-only
        /// here.
        /// </summary>
        public override byte TagID
        {
            get { return instance.tag_id; }
            set { instance.tag_id = value; }
        }

        public override byte Version
        {
            get { return instance.version; }
            set { instance.version = value; }
        }

        public override string GasO2
        {
            // Nothing is cached: each read builds a new m64 from the raw field and formats it, so
            // text output depends wholly on m64.ToString. All the string properties below follow
            // this pattern.
            get { return new m64(instance.gasO2).ToString(); }
        }

        public override string GasNOx
        {
            get { return new m64(instance.gasNOx).ToString(); }
        }

        public override string GasNOxRef0
        {
            get { return new m64(instance.gasNOx_ref0).ToString(); }
        }

        public override string GasNOxRefO2
        {
            get { return new m64(instance.gasNOx_refO2).ToString(); }
        }

        public override string GasCO2
        {
            get { return new m64(instance.gasCO2).ToString(); }
        }

        public override string Lambda
        {
            get { return new m64(instance.lambda).ToString(); }
        }

        public override string ExcAir
        {
            get { return new m64(instance.exc_air).ToString(); }
        }

        public override string DT
        {
            get { return new m64(instance.dT).ToString(); }
        }

        public override string Qs
        {
            get { return new m64(instance.Qs).ToString(); }
        }

        public override string Es
        {
            get { return new m64(instance.Es).ToString(); }
        }

        public override string PAtm
        {
            get { return new m64(instance.Patm).ToString(); }
        }

        public override string MAir
        {
            get { return new m64(instance.m_air).ToString(); }
        }

        public override string MGas
        {
            get { return new m64(instance.m_gas).ToString(); }
        }

        public override string XAir
        {
            get { return new m64(instance.x_air).ToString(); }
        }

        public override string XGas
        {
            get { return new m64(instance.x_gas).ToString(); }
        }

        public override string XRes
        {
            get { return new m64(instance.x_res).ToString(); }
        }

        public override string Tdew
        {
            get { return new m64(instance.Tdew).ToString(); }
        }

        public override string RHGas
        {
            get { return new m64(instance.rh_gas).ToString(); }
        }

        public override string QLat
        {
            get { return new m64(instance.q_lat).ToString(); }
        }

        public override string Qc
        {
            get { return new m64(instance.Qc).ToString(); }
        }

        public override string Ec
        {
            get { return new m64(instance.Ec).ToString(); }
        }

        public override string Et
        {
            get { return new m64(instance.Et).ToString(); }
        }

        public override string QsHHV
        {
            get { return new m64(instance.Qs_HHV).ToString(); }
        }

        public override string QtHHV
        {
            get { return new m64(instance.Qt_HHV).ToString(); }
        }

        public override string EsHHV
        {
            get { return new m64(instance.Es_HHV).ToString(); }
        }

        public override string EcHHV
        {
            get { return new m64(instance.Ec_HHV).ToString(); }
        }

        public override string EtHHV
        {
            get { return new m64(instance.Et_HHV).ToString(); }
        }

        public override string RhoGas
        {
            get { return new m64(instance.Rho_gas).ToString(); }
        }

        /// <summary>
        /// GasCOAuto_ref0 and GasCOAuto_refO2 do not override the base Calculation, so only a
        /// K6Calculation reference reaches them.
        /// </summary>
        public string GasCOAuto_ref0
        {
            get { return new m64(instance.gasCOAuto_ref0).ToString(); }
        }

        public string GasCOAuto_refO2
        {
            get { return new m64(instance.gasCOAuto_refO2).ToString(); }
        }

        public override string PI
        {
            get { return new m64(instance.PI).ToString(); }
        }

        public override m64 M64DT
        {
            // The m64 forms give callers the value itself instead of formatted text.
            get { return new m64(instance.dT);}
        }

        public override m64 M64GasNOx
        {
            get { return new m64(instance.gasNOx); }
        }

        public override m64 M64GasNOxRef0
        {
            get { return new m64(instance.gasNOx_ref0); }
        }

        public override m64 M64GasNOxRefO2
        {
            get { return new m64(instance.gasNOx_refO2); }
        }

         /// <summary>
         /// Like the GasCOAuto string properties, this and M64GasCOAutoRefO2 exist only on
         /// K6Calculation.
         /// </summary>
         public m64 M64GasCOAutoRef0
        {
            get { return new m64(instance.gasCOAuto_ref0); }
        }   
            
        public m64 M64GasCOAutoRefO2
        {
            get { return new m64(instance.gasCOAuto_refO2); }
        }

        public override m64 M64PI
        {
            get { return new m64(instance.PI); }
        }

        public override m64 GetM64GasRef0(int gasIndex)
        {
            // A hit needs a non-null gas_ref0, an index that is not negative, inside the array and
            // below SENSORS_COUNT (6). Otherwise m64(false) is returned, so index 6 misses even in
            // a longer array.
            m64 res = new m64(false);
            if (instance.gas_ref0 != null)
            {
                if ((gasIndex >= 0) && (gasIndex < instance.gas_ref0.Length) && (gasIndex < K6AnalyzerData.SENSORS_COUNT))
                {
                    res = new m64(instance.gas_ref0[gasIndex]);
                }
            }
            return res;
        }

        public override m64 GetM64GasRefO2(int gasIndex)
        {
            // Same checks and fallback as GetM64GasRef0, applied to gas_refO2.
            m64 res = new m64(false);
            if (instance.gas_refO2 != null)
            {
                if ((gasIndex >= 0) && (gasIndex < instance.gas_refO2.Length) && (gasIndex < K6AnalyzerData.SENSORS_COUNT))
                {
                    res = new m64(instance.gas_refO2[gasIndex]);
                }
            }
            return res;
        }

        /// <summary>
        /// The K6 CALCULATION block holds no mass or volume flow (the sample carries MASS_FLOW_K6),
        /// so both read as absent.
        /// </summary>
        public override m64 GetM64GasMassFlow(int gasIndex)
        {
            // gasIndex is never read, so every index, even a negative one, yields a new m64 whose
            // raw value has status MEAS_ABSENT.
            return new m64(m64.SetM64RAWStatus(new DataStructs.M64RAW(), MEAS_STATUS_ENUM.MEAS_ABSENT));
        }

        public override m64 GetM64GasVolumeFlow(int gasIndex)
        {
            // Like GetM64GasMassFlow, this ignores gasIndex and always returns an absent value.
            return new m64(m64.SetM64RAWStatus(new DataStructs.M64RAW(), MEAS_STATUS_ENUM.MEAS_ABSENT));
        }

        public override byte[] ToRawByte()
        {
            // Serializes the record as it stands, including any TagID or Version change.
            return this.ToRawByte<K6DataStructs.CALCULATION>(instance);
        }

        public override Calculation Copy()
        {
            // The copy is rebuilt from serialized bytes, so it holds what ToRawByte writes rather
            // than this object's record.
            return new K6Calculation(ToRawByte());
        }


    }
}
