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
		TIME_MS,				// millisecondi
		TIME_SEC = UNIT_TIME_s,
		SECONDS = UNIT_TIME_s,
		Second = UNIT_TIME_s,
		UNIT_TIME_SECONDS = UNIT_TIME_s,
		tempoSec = UNIT_TIME_s,
		MINUTES = UNIT_TIME_min,
		Minute = UNIT_TIME_min,
		UNIT_TIME_MINUTES = UNIT_TIME_min,
		HOURS = UNIT_TIME_h,
		Hour = UNIT_TIME_h,
		UNIT_TIME_HOURS = UNIT_TIME_h,
		UNDEFINED = UNIT_TIME_MAX
	};
}
