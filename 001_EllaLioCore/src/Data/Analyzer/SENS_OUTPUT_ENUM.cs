namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni dei tipi di output del sensore. </summary>
	public enum SENS_OUTPUT_ENUM : byte
	{
		/// <summary>
		/// Stored as a byte. The codes are 0 for current, 1 for voltage and 2 for concentration
		/// output.
		/// </summary>
		SENS_OUTPUT_I = 0,		// Sensore in corrente
		SENS_OUTPUT_V,			// Sensore in tensione
		SENS_OUTPUT_CNC,		// Sensore a concentrazione
	};

}
