namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Modalità di intervento dell'allarme. </summary>
	public enum ALARM_MODE_ENUM : byte
	{
		ALARM_MODE_NONE = 0,	//!< \brief Disattivato
		ALARM_MODE_DOWN,		//!< \brief Sotto soglia
		ALARM_MODE_UP,			//!< \brief Sopra soglia
		ALARM_MODE_BOTH,		//!< \brief On/off
		/// <summary>
		/// ALARM_MODE_LAST is 4, one past ALARM_MODE_BOTH, so it bounds the range and is not a mode
		/// itself.
		/// </summary>
		ALARM_MODE_LAST,		//!< \brief Numero massimo
		/// <summary>
		/// The aliases below repeat the values 0, 1, 2 and 4, so a switch cannot list an alias
		/// beside its original.
		/// </summary>
		IR_EQUAL_0 = ALARM_MODE_NONE,
		VALUE_MINOR_THAN = ALARM_MODE_DOWN,
		VALUE_MAJOR_THAN = ALARM_MODE_UP,
		IR_UNDEFINED = ALARM_MODE_LAST
	};
}
