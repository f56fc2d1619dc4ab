/*
 * Holds one analyzer configuration block. It is parsed from a raw byte array into a
 * K0DataStructs.CONFIGURATION_5 value and turned back into bytes by ToRawByte, and construction,
 * deserialization and Copy all go through that byte form. Every property reads or writes a field
 * of the single held value, so edits appear in the next ToRawByte result. Per-slot queries read
 * the gas type stored for slots 0 to 3, normalize it with
 * DataStructsFunctions.GetMeasTypeNormalizedType, and then pick the oxygen reference or unit
 * field, which is kept per gas type rather than per slot. Oxygen references are stored as bytes
 * scaled by ten and become decimals only inside getRefO2ForGas and setRefO2ForGas.
 */
using System;
using System.Runtime.Serialization;

namespace EllaLio.Core.K0.Data.Analyzer
{
    /// <summary>
    /// Description of K0Configuration5.
    /// </summary>
    [Serializable]
    public class K0Configuration5 : Core.Data.Analyzer.Configuration5, ISerializable
    {
        public static readonly byte GASNOx_INDEX = 4;

        /// <summary>
        /// The parsed configuration block, and the only instance field declared here. Every
        /// property and per-gas helper works on it, and ToRawByte serializes it back to bytes.
        /// </summary>
        private K0DataStructs.CONFIGURATION_5 instance;
        /// <summary>
        /// ctor
        /// </summary>
        public K0Configuration5(byte[] rawData)
        {
            // Parses rawData into the block through FromRawByte. What happens with a short or null
            // array depends on that helper.
            instance = FromRawByte<K0DataStructs.CONFIGURATION_5>(rawData);
        }

        /// <summary>
        /// Deserialization constructor. It rebuilds the block from the byte array stored under the
        /// key "Raw" through the same FromRawByte parse as the public constructor. A missing "Raw"
        /// entry makes GetValue throw SerializationException.
        /// </summary>
        protected K0Configuration5(SerializationInfo info, StreamingContext ctxt)
        {
            byte[] val = (byte[])info.GetValue("Raw", typeof(byte[]));
            instance = FromRawByte<K0DataStructs.CONFIGURATION_5>(val);
        }

        /// <summary>
        /// The four output-gas bytes pass straight through to their fields with no range check.
        /// Unlike most members here, they declare no override of a base member.
        /// </summary>
        public byte OutputGas1
        {
            get { return instance.output_gas1; }
            set { instance.output_gas1 = value; }
        }

        public byte OutputGas2
        {
            get { return instance.output_gas2; }
            set { instance.output_gas2 = value; }
        }

        public byte OutputGas3
        {
            get { return instance.output_gas3; }
            set { instance.output_gas3 = value; }
        }

        public byte OutputGas4
        {
            get { return instance.output_gas4; }
            set { instance.output_gas4 = value; }
        }

        /// <summary>
        /// Raw CO oxygen reference, scaled by ten, so a stored 80 means 8.0. This property exposes
        /// the byte unchanged, while getRefO2ForGas and setRefO2ForGas do the decimal conversion.
        /// </summary>
        public override byte RefO2CO
        {
            get { return instance.refO2_CO; }
            set { instance.refO2_CO = value; }
        }

        public override byte RefO2NOx
        {
            get { return instance.refO2_NOx; }
            set { instance.refO2_NOx = value; }
        }

        public override byte RefO2SO2
        {
            get { return instance.refO2_SO2; }
            set { instance.refO2_SO2 = value; }
        }

        public override byte RefO2CxHy
        {
            get { return instance.refO2_CxHy; }
            set { instance.refO2_CxHy = value; }
        }

        public override byte RefO2H2S
        {
            get { return instance.refO2_H2S; }
            set { instance.refO2_H2S = value; }
        }

        public override byte RefO2CO2IR
        {
            get { return instance.refO2_CO2IR; }
            set { instance.refO2_CO2IR = value; }
        }

        public override byte RefO2NH3
        {
            get { return instance.refO2_NH3; }
            set { instance.refO2_NH3 = value; }
        }

        /// <summary>
        /// Not an override, unlike the other reference bytes. Code typed as Configuration5 reaches
        /// it through GetRefO2 and SetRefO2 for a slot whose type normalizes to TYPE_H2.
        /// </summary>
        public byte RefO2H2
        {
            get { return instance.refO2_H2; }
            set { instance.refO2_H2 = value; }
        }

        /// <summary>
        /// Units are stored per gas rather than per slot. GetMUGas and SetMUGas reach these
        /// properties by the slot's normalized type.
        /// </summary>
        public override Core.Data.Analyzer.UNIT_GAS_ENUM UnitCO
        {
            get { return instance.unit_CO; }
            set { instance.unit_CO = value; }
        }

        public override Core.Data.Analyzer.UNIT_GAS_ENUM UnitNOx
        {
            get { return instance.unit_NOx; }
            set { instance.unit_NOx = value; }
        }

        public override Core.Data.Analyzer.UNIT_GAS_ENUM UnitSO2
        {
            get { return instance.unit_SO2; }
            set { instance.unit_SO2 = value; }
        }

        public override Core.Data.Analyzer.UNIT_GAS_ENUM UnitCxHy
        {
            get { return instance.unit_CxHy; }
            set { instance.unit_CxHy = value; }
        }

        public override Core.Data.Analyzer.UNIT_GAS_ENUM UnitH2S
        {
            get { return instance.unit_H2S; }
            set { instance.unit_H2S = value; }
        }

        public override Core.Data.Analyzer.UNIT_GAS_ENUM UnitCO2IR
        {
            get { return instance.unit_CO2IR; }
            set { instance.unit_CO2IR = value; }
        }

        public override Core.Data.Analyzer.UNIT_GAS_ENUM UnitNH3
        {
            get { return instance.unit_NH3; }
            set { instance.unit_NH3 = value; }
        }

        public override Core.Data.Analyzer.UNIT_GAS_ENUM UnitH2
        {
            get { return instance.unit_H2; }
            set { instance.unit_H2 = value; }
        }

        public override Core.Data.Analyzer.UNIT_TEMP_ENUM UnitT
        {
            get { return instance.unit_T; }
            set { instance.unit_T = value; }
        }

        public override Core.Data.Analyzer.UNIT_PRESS_ENUM UnitP
        {
            get { return instance.unit_P; }
            set { instance.unit_P = value; }
        }

        public override Core.Data.Analyzer.UNIT_PRESS_ENUM UnitPDraft
        {
            get { return instance.unit_Pdraft; }
            set { instance.unit_Pdraft = value; }
        }

        public override UInt16 PitotK
        {
            get { return instance.pitot_K; }
            set { instance.pitot_K = value; }
        }

        public override byte PitotGas
        {
            get { return instance.pitot_gas; }
            set { instance.pitot_gas = value; }
        }

        public override byte PitotTcK
        {
            get { return instance.pitot_TcK; }
            set { instance.pitot_TcK = value; }
        }

        public override byte PitotUnit
        {
            get { return instance.pitot_unit; }
            set { instance.pitot_unit = value; }
        }

        /// <summary>
        /// Decimal view of the NOx reference, found through the normalized form of TYPE_NO.
        /// getRefO2ForGas maps that only when it normalizes to TYPE_NO itself. Otherwise the getter
        /// returns 0 and the setter writes nothing.
        /// </summary>
        public override decimal RefO2NOxDec
        {
            get { return getRefO2ForGas(Core.Data.Analyzer.DataStructsFunctions.GetMeasTypeNormalizedType(Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO)); }
            set { setRefO2ForGas(Core.Data.Analyzer.DataStructsFunctions.GetMeasTypeNormalizedType(Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO), value); }
        }

        /// <summary>
        /// Returns the raw, unnormalized type stored in a slot; for example, index 2 returns
        /// type_gas3. A negative index, an index at or above SENSORS_COUNT, or any index above 3
        /// that passes the bounds check falls through to TYPE_DUMMY.
        /// </summary>
        public override Core.Data.Analyzer.MEAS_TYPE_ENUM GetTypeGas(int gasIndexZeroBased)
        {
            Core.Data.Analyzer.MEAS_TYPE_ENUM ret = Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY;
            if ((gasIndexZeroBased >= 0) && (gasIndexZeroBased < K0AnalyzerData.SENSORS_COUNT))
            {
                switch (gasIndexZeroBased)
                {
                    case 0:
                        ret = instance.type_gas1;
                        break;
                    case 1:
                        ret = instance.type_gas2;
                        break;
                    case 2:
                        ret = instance.type_gas3;
                        break;
                    case 3:
                        ret = instance.type_gas4;
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Compares the argument with the four stored types exactly as stored, without
        /// normalization. The result is true only when some slot holds that very enum value, and
        /// several matching slots still give true.
        /// </summary>
        public override bool CheckTypeGas(Core.Data.Analyzer.MEAS_TYPE_ENUM gas)
        {
            bool ret = false;
            if ((instance.type_gas1 == gas)
                || (instance.type_gas2 == gas)
                || (instance.type_gas3 == gas)
                || (instance.type_gas4 == gas)
                )
            {
                ret = true;
            }

            return ret;
        }

        public override decimal GetRefO2(int gasIndex)
        {
            decimal ret = 0;
            // The index is zero-based, matching GetTypeGas; indexes outside the sensor range
            // yield 0.
            if ((gasIndex >= 0) && (gasIndex < K0AnalyzerData.SENSORS_COUNT))
            {
                // If the slot's normalized type has no case in getRefO2ForGas, the result is 0,
                // the same as for an out-of-range index. A return of 0 therefore cannot tell a gas
                // with no reference field apart from a stored zero.
                Core.Data.Analyzer.MEAS_TYPE_ENUM tmpType = GetTypeGas(gasIndex);
                ret = getRefO2ForGas(Core.Data.Analyzer.DataStructsFunctions.GetMeasTypeNormalizedType(tmpType));
            }

            return ret;
        }

        public override void SetRefO2(int gasIndex, decimal value)
        {
            // Uses the same bounds as GetRefO2, so an out-of-range write is silently ignored. The
            // value goes to the byte of the slot's normalized gas type, not to the slot, so two
            // slots holding the same gas share one reference.
            if ((gasIndex >= 0) && (gasIndex < K0AnalyzerData.SENSORS_COUNT))
            {
                Core.Data.Analyzer.MEAS_TYPE_ENUM tmpType = GetTypeGas(gasIndex);
                setRefO2ForGas(Core.Data.Analyzer.DataStructsFunctions.GetMeasTypeNormalizedType(tmpType), value);
            }
        }


        public override Core.Data.Analyzer.UNIT_GAS_ENUM GetMUGas(int gasIndexZeroBased)
        {
            Core.Data.Analyzer.UNIT_GAS_ENUM ret = Core.Data.Analyzer.UNIT_GAS_ENUM.UNIT_ppm;
            // Indexes outside the sensor range fall back to ppm, as do types with no
            // unit field.
            if ((gasIndexZeroBased >= 0) && (gasIndexZeroBased < K0AnalyzerData.SENSORS_COUNT))
            {
                Core.Data.Analyzer.MEAS_TYPE_ENUM tmpType = GetTypeGas(gasIndexZeroBased);
                // TYPE_CO2IR_20 and TYPE_CO2IR_50 both read UnitCO2IR, so both CO2 infrared ranges
                // report one shared unit.
                switch (Core.Data.Analyzer.DataStructsFunctions.GetMeasTypeNormalizedType(tmpType))
                {
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO:     ret = UnitCO; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO:     ret = UnitNOx; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_SO2:    ret = UnitSO2; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CxHy:   ret = UnitCxHy; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2S_LOW:    ret = UnitH2S; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO2IR_20:   ret = UnitCO2IR; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO2IR_50:   ret = UnitCO2IR; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NH3:        ret = UnitNH3; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2:         ret = UnitH2; break;
                    default:                                                ret = Core.Data.Analyzer.UNIT_GAS_ENUM.UNIT_ppm; break;
                }
            }

            return ret;
        }

        public override void SetMUGas(int gasIndexZeroBased, Core.Data.Analyzer.UNIT_GAS_ENUM index)
        {
            // Writes are dropped for out-of-range indexes and for types without a unit
            // field. The unit belongs to the normalized gas type, so changing it affects every
            // slot measuring that gas.
            if ((gasIndexZeroBased >= 0) && (gasIndexZeroBased < K0AnalyzerData.SENSORS_COUNT))
            {
                Core.Data.Analyzer.MEAS_TYPE_ENUM tmpType = GetTypeGas(gasIndexZeroBased);
                switch (Core.Data.Analyzer.DataStructsFunctions.GetMeasTypeNormalizedType(tmpType))
                {
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO: UnitCO = index; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO: UnitNOx = index; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_SO2: UnitSO2 = index; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CxHy: UnitCxHy = index; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2S_LOW: UnitH2S = index; break;
                    // Setting the unit for either CO2 infrared range also changes the unit
                    // reported for a slot holding the other range.
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO2IR_20: UnitCO2IR = index; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO2IR_50: UnitCO2IR = index; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NH3: UnitNH3 = index; break;
                    case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2: UnitH2 = index; break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Makes the copy by a round trip: the block is serialized with ToRawByte and parsed again
        /// by the public constructor. The copy gets its own parsed block built from a fresh byte
        /// array instead of sharing the held one.
        /// </summary>
        public override Core.Data.Analyzer.Configuration5 Copy()
        {
            return new K0Configuration5(ToRawByte());
        }

        /// <summary>
        /// Serializes the current block, with every change made through the setters, into the raw
        /// layout that both constructors parse.
        /// </summary>
        public override byte[] ToRawByte()
        {
            return ToRawByte<K0DataStructs.CONFIGURATION_5>(instance);
        }



        /// <summary>
        /// Callers in this class always pass a type that has already been normalized. The stored
        /// byte is divided by 10.0 in double arithmetic and then converted to decimal, so a stored
        /// 209 gives 20.9. Results run from 0 to 25.5, and types with no case give 0.
        /// </summary>
        protected override decimal getRefO2ForGas(Core.Data.Analyzer.MEAS_TYPE_ENUM type)
        {
            decimal ret = 0;
            switch (type)
            {
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO:
                    ret = (decimal)(RefO2CO / 10.0);
                    break;
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO:
                    ret = (decimal)(RefO2NOx / 10.0);
                    break;
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_SO2:
                    ret = (decimal)(RefO2SO2 / 10.0);
                    break;
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CxHy:
                    ret = (decimal)(RefO2CxHy / 10.0);
                    break;
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                    ret = (decimal)(RefO2H2S / 10.0);
                    break;
                // Both CO2 infrared ranges share the single RefO2CO2IR byte, so a reference set
                // through either one shows up for the other.
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    ret = (decimal)(RefO2CO2IR / 10.0);
                    break;
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NH3:
                    ret = (decimal)(RefO2NH3 / 10.0);
                    break;
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2:
                    ret = (decimal)(RefO2H2 / 10.0);
                    break;
                default:
                    ret = 0;
                    break;
            }
            return ret;
        }

        protected override void setRefO2ForGas(Core.Data.Analyzer.MEAS_TYPE_ENUM type, decimal dValue)
        {
            // Scaling happens before the switch, so it also runs for types that are then ignored.
            // The decimal-to-byte cast truncates toward zero, so 20.95 becomes 209 and reads back
            // as 20.9. It throws OverflowException when the scaled value falls outside 0 to 255;
            // for example, 30 gives 300 and -1 gives -10.
            byte val = (byte)(dValue * 10);
            switch (type)
            {
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO:
                    RefO2CO = val;
                    break;
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NO:
                    RefO2NOx = val;
                    break;
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_SO2:
                    RefO2SO2 = val;
                    break;
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CxHy:
                    RefO2CxHy = val;
                    break;
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                    RefO2H2S = val;
                    break;
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    RefO2CO2IR = val;
                    break;
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_NH3:
                    RefO2NH3 = val;
                    break;
                case Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_H2:
                    RefO2H2 = val;
                    break;
                // Types without a reference byte are dropped without any error, which matches the
                // 0 that getRefO2ForGas returns for them.
                default:
                    break;
            }
        }
    }
}
