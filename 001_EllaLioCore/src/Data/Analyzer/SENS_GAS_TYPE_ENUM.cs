namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni dei tipi di gas dei sensori. </summary>
	public enum SENS_GAS_TYPE_ENUM : byte
	{
		/// <summary> Ossigeno. </summary>
		SENS_GAS_O2 = 0,
		/// <summary> Monossido di carbonio. </summary>
		SENS_GAS_CO,
		/// <summary> Ossido di azoto. </summary>
		SENS_GAS_NO,
		/// <summary> Anidride solforosa. </summary>
		SENS_GAS_SO2,
		/// <summary> Biossido di azoto. </summary>
		SENS_GAS_NO2,
		/// <summary> Idrocarburi incombusti. </summary>
		SENS_GAS_CxHy,
		/// <summary> CO2 infrarosso. </summary>
		SENS_GAS_CO2IR,
		/// <summary> Acido solfidrico. </summary>
		SENS_GAS_H2S,
		/// <summary> Ammoniaca. </summary>
		SENS_GAS_NH3,
		/// <summary> Idrogeno. </summary>
		SENS_GAS_H2,
		/// <summary> Monossido di carbonio con interferenza H2. </summary>
		SENS_GAS_CO_H2,
		/// <summary> Max nome. </summary>
		SENS_GAS_TYPE_MAX
	}
}
