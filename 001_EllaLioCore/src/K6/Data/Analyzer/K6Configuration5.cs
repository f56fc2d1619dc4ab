/*
 * Wraps a fixed-layout K6 configuration record and exposes its reference-O2, unit and pitot fields
 * as properties. The record is parsed from raw bytes by FromRawByte and turned back into bytes by
 * ToRawByte; the serialization constructor reads it from a single "Raw" byte-array entry.
 * Slot-based methods first read the slot's measurement type with GetTypeGas, normalize it, and
 * then switch to the field for that gas type, so all slots of one gas type share a setting.
 * Reference O2 is stored as a byte holding ten times its value, and getRefO2ForGas and
 * setRefO2ForGas convert it to and from decimal.
 */
using EllaLio.Core.Data.Analyzer;
using System;

namespace EllaLio.Core.K6.Data.Analyzer
{
	[Serializable]
	public class K6Configuration5 : Configuration5, System.Runtime.Serialization.ISerializable
	{
		public static readonly byte GASNOx_INDEX = 6;
		/// <summary>
		/// Every property reads and writes this record directly, and ToRawByte converts it back to
		/// bytes, so its contents are exactly what gets stored or copied.
		/// </summary>
		private K6DataStructs.CONFIGURATION_5 instance;


		/// <summary>
		/// Sizes each array to a fixed length (16 entries for gas types and outputs, then 22, 13
		/// and 139 spare bytes) and zeroes the listed scalars, with degrees C as the temperature
		/// unit.
		/// </summary>
		private K6Configuration5()
		{
			instance.type_gas = new MEAS_TYPE_ENUM[16];
			instance.output_gas = new byte[16];
			instance.refO2_CO = 0;
			instance.refO2_NOx = 0;
			instance.refO2_SO2 = 0;
			instance.refO2_CxHy = 0;
			instance.refO2_H2S = 0;
			instance.refO2_CO2IR = 0;
			instance.refO2_COIR = 0;
			instance.refO2_CH4 = 0;
			instance.refO2_free = new byte[22];
			instance.unit_CO = 0;
			instance.unit_NOx = 0;
			instance.unit_SO2 = 0;
			instance.unit_CxHy = 0;
			instance.unit_H2S = 0;
			instance.unit_CO2IR = 0;
			instance.unit_COIR = 0;
			instance.unit_CH4IR = 0;
			instance.unit_gas_free = new byte[22];
			instance.unit_T = UNIT_TEMP_ENUM.UNIT_TEMP_oC;
			instance.unit_P = 0;
			instance.unit_Pdraft = 0;
			instance.unit_free = new byte[13];
			instance.pitot_K = 0;
			instance.pitot_gas = 0;
			instance.pitot_TcK = 0;
			instance.pitot_unit = 0;
			instance.free_5 = new byte[139];
		}

		/// <summary>
		/// Both Copy and the serialization constructor build the object through this same
		/// byte-parsing step.
		/// </summary>
		public K6Configuration5(byte[] rawData)
		{
			instance = this.FromRawByte<K6DataStructs.CONFIGURATION_5>(rawData);
		}

		public K6Configuration5(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
		{
			// The entry is expected to be a byte array named "Raw"; it is then parsed exactly as
			// in the byte constructor.
			byte[] tmp_data = (byte[])info.GetValue("Raw", typeof(byte[]));
			instance = this.FromRawByte<K6DataStructs.CONFIGURATION_5>(tmp_data);
		}

		public byte[] OutputGas
		{
			// The getter returns the array object itself, so changing its elements changes the
			// record; the setter does not check the new array's length.
			get => instance.output_gas;
			set => instance.output_gas = value;
		}

		/// <summary>
		/// Each RefO2 property holds the raw stored byte, ten times the decimal value that
		/// getRefO2ForGas returns; for example, 30 is read as 3.0.
		/// </summary>
		public override byte RefO2CO
		{
			get => instance.refO2_CO;
			set => instance.refO2_CO = value;
		}

		public override byte RefO2NOx
		{
			get => instance.refO2_NOx;
			set => instance.refO2_NOx = value;
		}

		public override byte RefO2SO2
		{
			get => instance.refO2_SO2;
			set => instance.refO2_SO2 = value;
		}

		public override byte RefO2CxHy
		{
			get => instance.refO2_CxHy;
			set => instance.refO2_CxHy = value;
		}

		public override byte RefO2H2S
		{
			get => instance.refO2_H2S;
			set => instance.refO2_H2S = value;
		}

		public override byte RefO2CO2IR
		{
			get => instance.refO2_CO2IR;
			set => instance.refO2_CO2IR = value;
		}

		public byte RefO2COIR
		{
			get => instance.refO2_COIR;
			set => instance.refO2_COIR = value;
		}

		public byte RefO2CH4
		{
			get => instance.refO2_CH4;
			set => instance.refO2_CH4 = value;
		}

		public override byte RefO2NH3
		{
			get => instance.refO2_NH3;
			set => instance.refO2_NH3 = value;
		}

		public byte RefO2H2
		{
			get => instance.refO2_H2;
			set => instance.refO2_H2 = value;
		}
		


		/// <summary>
		/// Each unit property holds one field per gas type, shared by every slot whose normalized
		/// type maps to it in GetMUGas and SetMUGas.
		/// </summary>
		public override UNIT_GAS_ENUM UnitCO
		{
			get => instance.unit_CO;
			set => instance.unit_CO = value;
		}

		public override UNIT_GAS_ENUM UnitNOx
		{
			get => instance.unit_NOx;
			set => instance.unit_NOx = value;
		}

		public override UNIT_GAS_ENUM UnitSO2
		{
			get => instance.unit_SO2;
			set => instance.unit_SO2 = value;
		}

		public override UNIT_GAS_ENUM UnitCxHy
		{
			get => instance.unit_CxHy;
			set => instance.unit_CxHy = value;
		}

		public override UNIT_GAS_ENUM UnitH2S
		{
			get => instance.unit_H2S;
			set => instance.unit_H2S = value;
		}

		public override UNIT_GAS_ENUM UnitCO2IR
		{
			get => instance.unit_CO2IR;
			set => instance.unit_CO2IR = value;
		}

		public UNIT_GAS_ENUM UnitCOIR
		{
			get => instance.unit_COIR;
			set => instance.unit_COIR = value;
		}

		public UNIT_GAS_ENUM UnitCH4IR
		{
			get => instance.unit_CH4IR;
			set => instance.unit_CH4IR = value;
		}

		public override UNIT_GAS_ENUM UnitNH3
		{
			get => instance.unit_NH3;
			set => instance.unit_NH3 = value;
		}

		public override UNIT_GAS_ENUM UnitH2
		{
			get => instance.unit_H2;
			set => instance.unit_H2 = value;
		}


		public override UNIT_TEMP_ENUM UnitT
		{
			get => instance.unit_T;
			set => instance.unit_T = value;
		}

		public override UNIT_PRESS_ENUM UnitP
		{
			get => instance.unit_P;
			set => instance.unit_P = value;
		}

		public override UNIT_PRESS_ENUM UnitPDraft
		{
			get => instance.unit_Pdraft;
			set => instance.unit_Pdraft = value;
		}

		public override ushort PitotK
		{
			get => instance.pitot_K;
			set => instance.pitot_K = value;
		}

		public override byte PitotGas
		{
			get => instance.pitot_gas;
			set => instance.pitot_gas = value;
		}

		public override byte PitotTcK
		{
			get => instance.pitot_TcK;
			set => instance.pitot_TcK = value;
		}

		public override byte PitotUnit
		{
			get => instance.pitot_unit;
			set => instance.pitot_unit = value;
		}

		public override decimal RefO2NOxDec
		{
			// Both accessors route through the normalized NO type, the same path GetRefO2 takes
			// for an NO slot, so the decimal value and RefO2NOx stay ten times apart.
			get => getRefO2ForGas(MEAS_TYPE_ENUM.TYPE_NO.GetMeasTypeNormalizedType());
			set => setRefO2ForGas(MEAS_TYPE_ENUM.TYPE_NO.GetMeasTypeNormalizedType(), value);
		}

		public override MEAS_TYPE_ENUM GetTypeGas(int gasIndexZeroBased)
		{
			MEAS_TYPE_ENUM typeGas = MEAS_TYPE_ENUM.TYPE_DUMMY;
			// Gives TYPE_DUMMY when the array is null, when the index is negative, or when it
			// reaches either the array length or SENSORS_COUNT; the smaller of the two limits
			// bounds the usable slots.
			if ((instance.type_gas != null) && (gasIndexZeroBased >= 0) && (gasIndexZeroBased < instance.type_gas.Length) && (gasIndexZeroBased < K6AnalyzerData.SENSORS_COUNT))
				typeGas = instance.type_gas[gasIndexZeroBased];
			return typeGas;
		}

		/// <summary>
		/// Scans every array entry, including any beyond SENSORS_COUNT, and compares exact values
		/// without normalizing the type.
		/// </summary>
		public override bool CheckTypeGas(MEAS_TYPE_ENUM gas)
		{
			bool res = false;
			if (instance.type_gas != null)
				for (int i = 0; i < instance.type_gas.Length; i++)
					if (instance.type_gas[i] == gas)
					{
						res = true;
						break;
					}
			return res;
		}

		public override decimal GetRefO2(int gasIndex)
		{
			decimal refO2 = 0;
			// Only indices from 0 up to SENSORS_COUNT - 1 are looked up. Negative indices and
			// larger ones give 0 without reading the sensor type.
			if ((gasIndex >= 0) && (gasIndex < K6AnalyzerData.SENSORS_COUNT))
				refO2 = getRefO2ForGas(GetTypeGas(gasIndex).GetMeasTypeNormalizedType());
			return refO2;
		}

		public override void SetRefO2(int gasIndex, decimal value)
		{
			// Indices outside the same range are ignored without error.
			if ((gasIndex >= 0) && (gasIndex < K6AnalyzerData.SENSORS_COUNT))
				setRefO2ForGas(GetTypeGas(gasIndex).GetMeasTypeNormalizedType(), value);
		}

		public override UNIT_GAS_ENUM GetMUGas(int gasIndex)
		{
			UNIT_GAS_ENUM unitGas = UNIT_GAS_ENUM.UNIT_ppm;
			// For indices outside 0 to SENSORS_COUNT - 1, and for sensor types with no unit field,
			// the result is ppm.
			if ((gasIndex >= 0) && (gasIndex < K6AnalyzerData.SENSORS_COUNT))
			{
				// The three CO2 IR variants share one unit field, so changing the unit for one of
				// them changes it for all three.
				switch (GetTypeGas(gasIndex).GetMeasTypeNormalizedType())
				{
					case MEAS_TYPE_ENUM.TYPE_CO:
						unitGas = UnitCO;
						break;
					case MEAS_TYPE_ENUM.TYPE_NO:
						unitGas = UnitNOx;
						break;
					case MEAS_TYPE_ENUM.TYPE_SO2:
						unitGas = UnitSO2;
						break;
					case MEAS_TYPE_ENUM.TYPE_CxHy:
						unitGas = UnitCxHy;
						break;
					case MEAS_TYPE_ENUM.TYPE_H2S:
						unitGas = UnitH2S;
						break;
					case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
					case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
					case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
						unitGas = UnitCO2IR;
						break;
					case MEAS_TYPE_ENUM.TYPE_COIR:
						unitGas = UnitCOIR;
						break;
					case MEAS_TYPE_ENUM.TYPE_HCIR:
						unitGas = UnitCH4IR;
						break;
					case MEAS_TYPE_ENUM.TYPE_NH3:
						unitGas = UnitNH3;
						break;
					case MEAS_TYPE_ENUM.TYPE_H2:
						unitGas = UnitH2;
						break;
					default:
						unitGas = UNIT_GAS_ENUM.UNIT_ppm;
						break;
				}
			}
			return unitGas;
		}

		public override void SetMUGas(int gasIndexZeroBased, UNIT_GAS_ENUM uge)
		{
			if ((gasIndexZeroBased >= 0) && (gasIndexZeroBased < K6AnalyzerData.SENSORS_COUNT))
			{
				// The unit is stored per gas type, not per slot, so setting it here also changes
				// GetMUGas for every other slot of the same normalized type; types with no unit
				// field are ignored.
				MEAS_TYPE_ENUM typeGas = GetTypeGas(gasIndexZeroBased).GetMeasTypeNormalizedType();
				switch (typeGas)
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
						UnitCH4IR = uge;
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
			// Copies by round-tripping the record through bytes, the same path serialization uses.
			return new K6Configuration5(this.ToRawByte());
		}

		public override byte[] ToRawByte()
		{
			return this.ToRawByte<K6DataStructs.CONFIGURATION_5>(instance);
		}

		protected override decimal getRefO2ForGas(MEAS_TYPE_ENUM type)
		{
			decimal refO2 = 0;
			switch (type)
			{
				case MEAS_TYPE_ENUM.TYPE_CO:
					// Example: a stored 35 gives 35 / 10.0 = 3.5 as a double, which is then
					// converted to decimal 3.5.
					refO2 = (decimal)(RefO2CO / 10.0);
					break;
				case MEAS_TYPE_ENUM.TYPE_NO:
					refO2 = (decimal)(RefO2NOx / 10.0);
					break;
				case MEAS_TYPE_ENUM.TYPE_SO2:
					refO2 = (decimal)(RefO2SO2 / 10.0);
					break;
				case MEAS_TYPE_ENUM.TYPE_CxHy:
					refO2 = (decimal)(RefO2CxHy / 10.0);
					break;
				case MEAS_TYPE_ENUM.TYPE_H2S:
					refO2 = (decimal)(RefO2H2S / 10.0);
					break;
				// The three CO2 IR variants share one stored byte.
				case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
				case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
				case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
					refO2 = (decimal)(RefO2CO2IR / 10.0);
					break;
				case MEAS_TYPE_ENUM.TYPE_COIR:
					refO2 = (decimal)(RefO2COIR / 10.0);
					break;
				case MEAS_TYPE_ENUM.TYPE_HCIR:
					refO2 = (decimal)(RefO2CH4 / 10.0);
					break;
				case MEAS_TYPE_ENUM.TYPE_NH3:
					refO2 = (decimal)(RefO2NH3 / 10.0);
					break;
				case MEAS_TYPE_ENUM.TYPE_H2:
					refO2 = (decimal)(RefO2H2 / 10.0);
					break;
				default:
					// Types with no reference-O2 field, such as an empty slot's type, read as 0.
					refO2 = 0;
					break;
			}
			return refO2;
		}

		protected override void setRefO2ForGas(MEAS_TYPE_ENUM type, decimal dValue)
		{
			// Converting the decimal to byte truncates toward zero, so 3.25 becomes 32 and reads
			// back as 3.2; a result above 255 or below 0 (for example 25.6 gives 256) throws an
			// OverflowException before any field is written.
			byte value = (byte)(dValue * 10);
			switch (type)
			{
				case MEAS_TYPE_ENUM.TYPE_CO:
					RefO2CO = value;
					break;
				case MEAS_TYPE_ENUM.TYPE_NO:
					RefO2NOx = value;
					break;
				case MEAS_TYPE_ENUM.TYPE_SO2:
					RefO2SO2 = value;
					break;
				case MEAS_TYPE_ENUM.TYPE_CxHy:
					RefO2CxHy = value;
					break;
				case MEAS_TYPE_ENUM.TYPE_H2S:
					RefO2H2S = value;
					break;
				case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
				case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
				case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
					RefO2CO2IR = value;
					break;
				case MEAS_TYPE_ENUM.TYPE_COIR:
					RefO2COIR = value;
					break;
				case MEAS_TYPE_ENUM.TYPE_HCIR:
					RefO2CH4 = value;
					break;
				case MEAS_TYPE_ENUM.TYPE_NH3:
					RefO2NH3 = value;
					break;
				case MEAS_TYPE_ENUM.TYPE_H2:
					RefO2H2 = value;
					break;
				default:
					// Unmatched types leave the record unchanged.
					break;
			}
		}
	}
}
