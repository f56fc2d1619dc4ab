/*
 * Wraps one K0 CALCULATION record and exposes its computed values through the Calculation base.
 * The record sits in the instance field, filled either by decoding a raw byte array or from a
 * record passed in, and TagID and Version write straight into it. Each read builds a new m64 from
 * the matching raw field and returns it either as is or formatted with ToString, while the per-gas
 * getters pick a field by zero-based slot. ToRawByte and Copy go back through the byte form, so a
 * copy is decoded from the same bytes.
 */
using System;
using System.ComponentModel.Design;
using EllaLio.Core.Data.Analyzer;

namespace EllaLio.Core.K0.Data.Analyzer
{
    public class K0Calculation : Calculation
    {
        /// <summary>
        /// Record read by every accessor. Values are built from it on each read and not cached, so
        /// a change to a field shows on the next read.
        /// </summary>
        internal K0DataStructs.CALCULATION instance;

        public K0Calculation(byte[] rawData)
        {
            instance = FromRawByte<K0DataStructs.CALCULATION>(rawData);
        }

        public K0Calculation(ref K0DataStructs.CALCULATION i)
        {
            instance = i;
        }

        public override byte TagID 
        { 
            get => instance.tag_id;
            set => instance.tag_id = value;
        }

        public override byte Version 
        {
            get => instance.version;
            set => instance.version = value;
        }

        /// <summary>
        /// Each string property is the m64 ToString of its raw field. The M64 properties further
        /// down return the m64 itself for callers that need the value object rather than text.
        /// </summary>
        public override string GasO2 => new m64(instance.gasO2).ToString();

        public override string GasNOx => new m64(instance.gasNOx).ToString();

        public override string GasNOxRef0 => new m64(instance.gasNOx_ref0).ToString();

        public override string GasNOxRefO2 => new m64(instance.gasNOx_refO2).ToString();

        public override string GasCO2 => new m64(instance.gasCO2).ToString();

        public override string Lambda => new m64(instance.lambda).ToString();

        public override string ExcAir => new m64(instance.exc_air).ToString();

        public override string DT => new m64(instance.dT).ToString();

        public override string Qs => new m64(instance.Qs).ToString();

        public override string Es => new m64(instance.Es).ToString();

        public override string PAtm => new m64(instance.Patm).ToString();

        public override string MAir => new m64(instance.m_air).ToString();

        public override string MGas => new m64(instance.m_gas).ToString();

        public override string XAir => new m64(instance.x_air).ToString();

        public override string XGas => new m64(instance.x_gas).ToString();

        public override string XRes => new m64(instance.x_res).ToString();

        public override string Tdew => new m64(instance.Tdew).ToString();

        public override string RHGas => new m64(instance.rh_gas).ToString();

        public override string QLat => new m64(instance.q_lat).ToString();

        public override string Qc => new m64(instance.Qc).ToString();

        public override string Ec => new m64(instance.Ec).ToString();

        public override string Et => new m64(instance.Et).ToString();

        public override string QsHHV => new m64(instance.Qs_HHV).ToString();

        public override string QtHHV => new m64(instance.Qt_HHV).ToString();

        public override string EsHHV => new m64(instance.Es_HHV).ToString();

        public override string EcHHV => new m64(instance.Ec_HHV).ToString();

        public override string EtHHV => new m64(instance.Et_HHV).ToString();

        public override string RhoGas => new m64(instance.Rho_gas).ToString();

        /// <summary>
        /// The CO auto reference values are K0 additions, not overrides, so they can be reached
        /// only through a K0Calculation reference.
        /// </summary>
        public string GasCOAuto_ref0 => new m64(instance.gasCOAuto_ref0).ToString();

        public string GasCOAuto_refO2 => new m64(instance.gasCOAuto_refO2).ToString();

        public override string PI => new m64(instance.PI).ToString();


        public override m64 M64DT => new m64(instance.dT);

        public override m64 M64GasNOx => new m64(instance.gasNOx);

        public override m64 M64GasNOxRef0 => new m64(instance.gasNOx_ref0);

        public override m64 M64GasNOxRefO2 => new m64(instance.gasNOx_refO2);

        public m64 M64GasCOAutoRef0 => new m64(instance.gasCOAuto_ref0);

        public m64 M64GasCOAutoRefO2 => new m64(instance.gasCOAuto_refO2);

        public override m64 M64PI => new m64(instance.PI);




        /// <summary>
        /// Maps slot 0 to 3 onto gas1_ref0 through gas4_ref0; for example, 2 returns gas3_ref0. An
        /// index below 0, or not below K0AnalyzerData.SENSORS_COUNT, returns the value from new
        /// m64(false) unchanged.
        /// </summary>
        public override m64 GetM64GasRef0(int gasIndexZeroBased)
        {
            m64 val = new m64(false);
            if (gasIndexZeroBased >= 0 && gasIndexZeroBased < K0AnalyzerData.SENSORS_COUNT)
            {
                switch (gasIndexZeroBased)
                {
                    case 0:
                        val = new m64(instance.gas1_ref0);
                        break;
                    case 1:
                        val = new m64(instance.gas2_ref0);
                        break;
                    case 2:
                        val = new m64(instance.gas3_ref0);
                        break;
                    case 3:
                        val = new m64(instance.gas4_ref0);
                        break;
                    default:
                        break;
                }
            }
            return val;
        }

        /// <summary>
        /// Same slot mapping as GetM64GasRef0, but over the gasN_refO2 fields. Index 0 gives
        /// gas1_refO2, while 5 fails the range check and returns new m64(false).
        /// </summary>
        public override m64 GetM64GasRefO2(int gasIndexZeroBased)
        {
            m64 val = new m64(false);
            if (gasIndexZeroBased >= 0 && gasIndexZeroBased < K0AnalyzerData.SENSORS_COUNT)
            {
                switch (gasIndexZeroBased)
                {
                    case 0:
                        val = new m64(instance.gas1_refO2);
                        break;
                    case 1:
                        val = new m64(instance.gas2_refO2);
                        break;
                    case 2:
                        val = new m64(instance.gas3_refO2);
                        break;
                    case 3:
                        val = new m64(instance.gas4_refO2);
                        break;
                    default:
                        break;
                }
            }
            return val;
        }

        /// <summary>
        /// The K0 CALCULATION block holds no mass or volume flow, so both read as absent.
        /// </summary>
        public override m64 GetM64GasMassFlow(int gasIndexZeroBased)
        {
            return new m64(m64.SetM64RAWStatus(new DataStructs.M64RAW(), MEAS_STATUS_ENUM.MEAS_ABSENT));
        }

        /// <summary>
        /// Ignores the index, like the mass-flow getter, and returns a fresh absent value on each
        /// call.
        /// </summary>
        public override m64 GetM64GasVolumeFlow(int gasIndexZeroBased)
        {
            return new m64(m64.SetM64RAWStatus(new DataStructs.M64RAW(), MEAS_STATUS_ENUM.MEAS_ABSENT));
        }

        public override byte[] ToRawByte()
        {
            return ToRawByte(instance);
        }

        /// <summary>
        /// Round-trips through ToRawByte and the byte-array constructor, giving a new wrapper whose
        /// own record is decoded from those bytes.
        /// </summary>
        public override Calculation Copy()
        {
            return new K0Calculation(ToRawByte());
        }
    }
}
