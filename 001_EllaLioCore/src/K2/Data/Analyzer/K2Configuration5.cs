/*
 * Wraps one fixed-layout analyzer configuration record that travels as raw bytes. The record is
 * parsed from bytes by the public and deserialization constructors, written back by ToRawByte, and
 * Copy goes through that same byte form. Its fields are exposed as typed properties. The
 * per-sensor methods turn a zero-based sensor index into a gas type through type_gas, normalise
 * that type, and then pick the per-gas field for it. Reference O2 values are stored as bytes in
 * tenths and engine efficiency in hundredths, and the decimal accessors do that scaling in both
 * directions.
 */
using EllaLio.Core.Data.Analyzer;
using System;
using System.Runtime.Serialization;

namespace EllaLio.Core.K2.Data.Analyzer
{
    [Serializable]
    public class K2Configuration5 : Configuration5, ISerializable
    {
        /// <summary>
        /// This one field holds all configuration state. Every property reads or writes its
        /// members, and ToRawByte serialises it whole, so a change made through any setter shows up
        /// in the bytes produced afterwards.
        /// </summary>
        private K2DataStructs.CONFIGURATION_5 instance;

        /// <summary>
        /// Builds an empty record by hand, giving the array members the lengths written here (16,
        /// 16, 22, 22, 13 and 137) instead of leaving them null. Members not named below keep their
        /// default of zero. Being private, it can only be called from inside this class.
        /// </summary>
        private K2Configuration5()
        {
            instance.type_gas = new MEAS_TYPE_ENUM[16];
            instance.output_gas = new byte[16];
            instance.refO2_CO = instance.refO2_NOx = instance.refO2_SO2 = instance.refO2_CxHy = 0;
            instance.refO2_H2S = instance.refO2_CO2IR = instance.refO2_COIR = instance.refO2_HCIR = 0;
            instance.refO2_free = new byte[22];
            instance.unit_CO = instance.unit_NOx = instance.unit_SO2 = instance.unit_CxHy = 0;
            instance.unit_H2S = instance.unit_CO2IR = instance.unit_COIR = instance.unit_HCIR = 0;
            instance.unit_gas_free = new byte[22];
            // Temperature unit is the only member set to a named value. The other unit members get
            // the zero value of their enum.
            instance.unit_T = UNIT_TEMP_ENUM.UNIT_TEMP_oC;
            instance.unit_P = instance.unit_Pdraft = 0;
            instance.unit_free = new byte[13];
            instance.pitot_K = 0;
            instance.pitot_gas = instance.pitot_TcK = instance.pitot_unit = 0;
            instance.free_5 = new byte[137];
        }

        public K2Configuration5(byte[] rawData)
        {
            // The whole record comes from FromRawByte. This constructor does no length or content
            // check of its own on rawData.
            instance = FromRawByte<K2DataStructs.CONFIGURATION_5>(rawData);
        }

        public K2Configuration5(SerializationInfo info, StreamingContext ctxt)
        {
            // The serialized form is the raw record bytes stored under the name "Raw", parsed
            // exactly as the byte-array constructor does. If that entry is absent, GetValue throws
            // SerializationException.
            byte[] a = (byte[]) info.GetValue("Raw", typeof (byte[]));
            instance = FromRawByte<K2DataStructs.CONFIGURATION_5>(a);
        }
        public byte[] OutputGas
        {
            get
            {
                // Returns the array held in the record, not a copy, so writing to its elements
                // changes this configuration. The setter likewise stores the caller's array
                // reference.
                return instance.output_gas;
            }
            set
            {
                instance.output_gas = value;
            }
        }
        /// <summary>
        /// The reference O2 byte properties hold the stored value in tenths, for example 35 for
        /// 3.5. getRefO2ForGas and setRefO2ForGas do the scaling.
        /// </summary>
        public override byte RefO2CO
        {
            get
            {
                return instance.refO2_CO;
            }
            set
            {
                instance.refO2_CO = value;
            }
        }
        public override byte RefO2NOx
        {
            get
            {
                return instance.refO2_NOx;
            }
            set
            {
                instance.refO2_NOx = value;
            }
        }
        public override byte RefO2SO2
        {
            get
            {
                return instance.refO2_SO2;
            }
            set
            {
                instance.refO2_SO2 = value;
            }
        }
        public override byte RefO2CxHy
        {
            get
            {
                return instance.refO2_CxHy;
            }
            set
            {
                instance.refO2_CxHy = value;
            }
        }
        public override byte RefO2H2S
        {
            get
            {
                return instance.refO2_H2S;
            }
            set
            {
                instance.refO2_H2S = value;
            }
        }
        public override byte RefO2CO2IR
        {
            get
            {
                return instance.refO2_CO2IR;
            }
            set
            {
                instance.refO2_CO2IR = value;
            }
        }
        /// <summary>
        /// RefO2COIR, RefO2HCIR and RefO2H2 are not overrides, so through the base type they are
        /// reached only via the per-sensor methods.
        /// </summary>
        public byte RefO2COIR
        {
            get
            {
                return instance.refO2_COIR;
            }
            set
            {
                instance.refO2_COIR = value;
            }
        }
        public byte RefO2HCIR
        {
            get
            {
                return instance.refO2_HCIR;
            }
            set
            {
                instance.refO2_HCIR = value;
            }
        }
        public override byte RefO2NH3
        {
            get
            {
                return instance.refO2_NH3;
            }
            set
            {
                instance.refO2_NH3 = value;
            }
        }
        public byte RefO2H2
        {
            get
            {
                return instance.refO2_H2;
            }
            set
            {
                instance.refO2_H2 = value;
            }
        }
        /// <summary>
        /// Unit properties pass the stored enum through unchanged. GetMUGas and SetMUGas choose
        /// among them by gas type.
        /// </summary>
        public override UNIT_GAS_ENUM UnitCO
        {
            get
            {
                return instance.unit_CO;
            }
            set
            {
                instance.unit_CO = value;
            }
        }
        public override UNIT_GAS_ENUM UnitNOx
        {
            get
            {
                return instance.unit_NOx;
            }
            set
            {
                instance.unit_NOx = value;
            }
        }
        public override UNIT_GAS_ENUM UnitSO2
        {
            get
            {
                return instance.unit_SO2;
            }
            set
            {
                instance.unit_SO2 = value;
            }
        }
        public override UNIT_GAS_ENUM UnitCxHy
        {
            get
            {
                return instance.unit_CxHy;
            }
            set
            {
                instance.unit_CxHy = value;
            }
        }
        public override UNIT_GAS_ENUM UnitH2S
        {
            get
            {
                return instance.unit_H2S;
            }
            set
            {
                instance.unit_H2S = value;
            }
        }
        public override UNIT_GAS_ENUM UnitCO2IR
        {
            get
            {
                return instance.unit_CO2IR;
            }
            set
            {
                instance.unit_CO2IR = value;
            }
        }
        public UNIT_GAS_ENUM UnitCOIR
        {
            get
            {
                return instance.unit_COIR;
            }
            set
            {
                instance.unit_COIR = value;
            }
        }
        public UNIT_GAS_ENUM UnitHCIR
        {
            get
            {
                return instance.unit_HCIR;
            }
            set
            {
                instance.unit_HCIR = value;
            }
        }
        public override UNIT_GAS_ENUM UnitNH3
        {
            get
            {
                return instance.unit_NH3;
            }
            set
            {
                instance.unit_NH3 = value;
            }
        }
        public override UNIT_GAS_ENUM UnitH2
        {
            get
            {
                return instance.unit_H2;
            }
            set
            {
                instance.unit_H2 = value;
            }
        }
        public override UNIT_TEMP_ENUM UnitT
        {
            get
            {
                return instance.unit_T;
            }
            set
            {
                instance.unit_T = value;
            }
        }
        public override UNIT_PRESS_ENUM UnitP
        {
            get
            {
                return instance.unit_P;
            }
            set
            {
                instance.unit_P = value;
            }
        }
        public override UNIT_PRESS_ENUM UnitPDraft
        {
            get
            {
                return instance.unit_Pdraft;
            }
            set
            {
                instance.unit_Pdraft = value;
            }
        }
        /// <summary>
        /// Pitot values pass through with no scaling, unlike the reference O2 and efficiency
        /// values.
        /// </summary>
        public override UInt16 PitotK
        {
            get
            {
                return instance.pitot_K;
            }
            set
            {
                instance.pitot_K = value;
            }
        }
        public override byte PitotGas
        {
            get
            {
                return instance.pitot_gas;
            }
            set
            {
                instance.pitot_gas = value;
            }
        }
        public override byte PitotTcK
        {
            get
            {
                return instance.pitot_TcK;
            }
            set
            {
                instance.pitot_TcK = value;
            }
        }
        public override byte PitotUnit
        {
            get
            {
                return instance.pitot_unit;
            }
            set
            {
                instance.pitot_unit = value;
            }
        }
        public override decimal RefO2NOxDec
        {
            get
            {
                // Normalises TYPE_NO and lets getRefO2ForGas pick the field for the result. The
                // TYPE_NO case there reads RefO2NOx, giving, for example, 4.5 for a stored 45.
                return getRefO2ForGas(MEAS_TYPE_ENUM.TYPE_NO.GetMeasTypeNormalizedType());
            }
            set
            {
                setRefO2ForGas(MEAS_TYPE_ENUM.TYPE_NO.GetMeasTypeNormalizedType(), value);
            }
        }
        public override decimal EngineEfficiency
        {
            get
            {
                // Stored in hundredths: a byte of 85 reads as 0.85, so the readable range is 0 to
                // 2.55.
                return (decimal)instance.EngineEfficiency / 100;
            }
            set
            {
                // The decimal-to-byte cast drops the fraction toward zero, so 0.855 becomes 85.5
                // and stores 85. Any value that scales outside 0 to 255, such as 3 (300) or -0.1
                // (-10), makes the cast throw OverflowException.
                instance.EngineEfficiency = (byte)(value * 100);
            }
        }
        public override MEAS_TYPE_ENUM GetTypeGas(int gasIndexZeroBased)
        {
            MEAS_TYPE_ENUM result = MEAS_TYPE_ENUM.TYPE_DUMMY;
            // Both bounds are checked because the array length comes from the parsed record while
            // SENSORS_COUNT is a separate limit. An index failing either check, or a null array,
            // yields TYPE_DUMMY.
            if (instance.type_gas != null &&  gasIndexZeroBased >= 0 && gasIndexZeroBased < instance.type_gas.Length && gasIndexZeroBased < K2AnalyzerData.SENSORS_COUNT)
            {
                result = instance.type_gas[gasIndexZeroBased];
            }

            return result;
        }

        public override bool CheckTypeGas(MEAS_TYPE_ENUM gas)
        {
            bool result = false;
            if (instance.type_gas != null)
            {
                // Scans every entry of type_gas, including any entries at or beyond SENSORS_COUNT
                // that GetTypeGas would refuse to return. An empty or null array gives false.
                for (int i = 0; i < instance.type_gas.Length; i++)
                {
                    if (instance.type_gas[i] == gas)
                    {
                        result = true;
                        break;
                    }
                }
            }
  
            return result;
        }
        public override decimal GetRefO2(int gasIndex)
        {
            decimal result = 0;
            // The index is zero-based, matching GetTypeGas; indexes outside the sensor range
            // read 0.
            if (gasIndex >= 0 && gasIndex < K2AnalyzerData.SENSORS_COUNT)
            {
                // A sensor whose type falls outside every case of getRefO2ForGas, such as the
                // TYPE_DUMMY returned for a refused index, also reads 0 here.
                result = getRefO2ForGas(GetTypeGas(gasIndex).GetMeasTypeNormalizedType());
            }
            return result;
        }

        public override void SetRefO2(int gasIndex, decimal value)
        {
            // Same bounds as GetRefO2: negative indexes and indexes at or beyond SENSORS_COUNT are
            // ignored silently.
            if (gasIndex >= 0 && gasIndex < K2AnalyzerData.SENSORS_COUNT)
            {
                setRefO2ForGas(GetTypeGas(gasIndex).GetMeasTypeNormalizedType(), value);
            }

        }

        public override UNIT_GAS_ENUM GetMUGas(int gasIndex)
        {
            UNIT_GAS_ENUM result = UNIT_GAS_ENUM.UNIT_ppm;
            // Indexes outside the sensor range report ppm.
            if (gasIndex >= 0 && gasIndex < K2AnalyzerData.SENSORS_COUNT)
            {
                // Several sensor types share one unit field: CxHy and CH4IR_PEL both use UnitCxHy,
                // and the three CO2 IR types all use UnitCO2IR. Two sensors whose normalised types
                // fall in one group therefore always report the same unit.
                switch (GetTypeGas(gasIndex).GetMeasTypeNormalizedType())
                {
                    case MEAS_TYPE_ENUM.TYPE_CO:
                        result = UnitCO;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NO:
                        result = UnitNOx;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_SO2:
                        result = UnitSO2;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CxHy:
                    case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                        result = UnitCxHy;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2S:
                        result = UnitH2S;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                        result = UnitCO2IR;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_COIR:
                        result = UnitCOIR;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_HCIR:
                        result = UnitHCIR;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NH3:
                        result = UnitNH3;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2:
                        result = UnitH2;
                        break;
                    default:
                        result = UNIT_GAS_ENUM.UNIT_ppm;
                        break;
                }
            }
            return result;
        }

        public override void SetMUGas(int gasIndexZeroBased, UNIT_GAS_ENUM uge)
        {
            // Indexes outside the sensor range, and an unknown gas type, change nothing.
            if (gasIndexZeroBased >= 0 && gasIndexZeroBased < K2AnalyzerData.SENSORS_COUNT)
            {
                // Because unit fields are shared by gas group, setting the unit for one sensor
                // also changes what GetMUGas reports for every other sensor whose normalised type
                // maps to the same field.
                MEAS_TYPE_ENUM type = GetTypeGas(gasIndexZeroBased).GetMeasTypeNormalizedType();
                switch (type)
                {
                    case MEAS_TYPE_ENUM.TYPE_CO:
                        UnitCO = uge;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NO:
                        UnitNOx = uge;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_SO2:
                        UnitSO2 = uge;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CxHy:
                    case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                        UnitCxHy = uge;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2S:
                        UnitH2S = uge;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                        UnitCO2IR = uge;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_COIR:
                        UnitCOIR = uge;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_HCIR:
                        UnitHCIR = uge;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NH3:
                        UnitNH3 = uge;
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2:
                        UnitH2 = uge;
                        break;
                    default:
                        break;   
                }
            }
        }

        public override Configuration5 Copy()
        {
            // The copy is built by serialising this record with ToRawByte and parsing those bytes
            // in the byte-array constructor. Whatever the record holds survives only as far as
            // that byte round trip carries it.
            return new K2Configuration5(ToRawByte());
           
        }
        public static readonly byte GASNOx_INDEX = 11 + 1;

        public override byte[] ToRawByte()
        {
            // Hands the whole current record to the base serialiser. The deserialization
            // constructor and Copy both read this byte form back.
            return ToRawByte(instance);
        }

        /// <summary>
        /// Converts the stored tenths to a decimal percentage value: 35 becomes 3.5, and the
        /// largest readable value is 25.5. Grouped types share one field, as in GetMUGas, and a
        /// type with no case reads 0.
        /// </summary>
        protected override decimal getRefO2ForGas(MEAS_TYPE_ENUM type)
        {
            decimal result = 0;
            switch (type)
            {
                case MEAS_TYPE_ENUM.TYPE_CO:
                    result = (decimal)RefO2CO / 10;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO:
                    result = (decimal)RefO2NOx / 10;
                    break;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                    result = (decimal)RefO2SO2 / 10;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                    result = (decimal)RefO2CxHy / 10;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    result = (decimal)RefO2H2S / 10;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    result = (decimal)RefO2CO2IR / 10;
                    break;
                case MEAS_TYPE_ENUM.TYPE_COIR:
                    result = (decimal)RefO2COIR / 10;
                    break;
                case MEAS_TYPE_ENUM.TYPE_HCIR:
                    result = (decimal)RefO2HCIR / 10;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                    result = (decimal)RefO2NH3 / 10;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2:
                    result = (decimal)RefO2H2 / 10;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }

        protected override void setRefO2ForGas(MEAS_TYPE_ENUM type, decimal dValue)
        {
            // Scaling happens before the type is checked, so the cast runs even for a type that
            // matches no case below. The fraction is dropped toward zero (3.57 gives 35.7 and
            // stores 35). Values that scale outside 0 to 255, such as 26 (260) or -1 (-10), make
            // the cast throw OverflowException before anything is written.
            byte bValue = (byte)(dValue * 10);
            switch (type)
            {
                case MEAS_TYPE_ENUM.TYPE_CO:
                    RefO2CO = bValue;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO:
                    RefO2NOx = bValue;
                    break;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                    RefO2SO2 = bValue;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                    RefO2CxHy = bValue;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    RefO2H2S = bValue;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    RefO2CO2IR = bValue;
                    break;
                case MEAS_TYPE_ENUM.TYPE_COIR:
                    RefO2COIR = bValue;
                    break;
                case MEAS_TYPE_ENUM.TYPE_HCIR:
                    RefO2HCIR = bValue;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                    RefO2NH3 = bValue;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2:
                    RefO2H2 = bValue;
                    break;
                // An unmatched type changes nothing, so SetRefO2 on a sensor reported as
                // TYPE_DUMMY leaves every reference O2 field as it was.
                default:
                    break;
            }
        }
    }
}
