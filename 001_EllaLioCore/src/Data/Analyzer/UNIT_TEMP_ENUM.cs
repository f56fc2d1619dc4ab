namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni delle unita' di misura delle temperature. </summary>
	public enum UNIT_TEMP_ENUM : byte
	{
		/// <summary>
		/// Stored as a byte. UNIT_TEMP_MAX (2) counts the units.
		/// </summary>
		UNIT_TEMP_oC = 0,			// Celsius
		UNIT_TEMP_oF,			// Fahrenheit
		UNIT_TEMP_MAX,
		UNIT_CENTIGRADE_GRADES = UNIT_TEMP_oC,
		UNIT_FAHRENHEIT_GRADES = UNIT_TEMP_oF,
		T_F = UNIT_TEMP_oF
	}
}
