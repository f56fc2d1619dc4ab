namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni delle unita' di misura del tempo. </summary>
	public enum UNIT_TIME_ENUM : byte
	{
		/// <summary>
		/// Stored as a byte. UNIT_TIME_MAX (3) counts the units.
		/// </summary>
		UNIT_TIME_s = 0,			// secondi
		UNIT_TIME_min,			// minuti
		UNIT_TIME_h,				// ore
		UNIT_TIME_MAX,
		TIME_US = UNIT_TIME_MAX + 1,	// microsecondi
		TIME_MS				// millisecondi
	};
}
