namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni delle unita' di misura dei contaminanti. </summary>
	public enum UNIT_GAS_ENUM : byte
	{
		/// <summary>
		/// Stored as a byte, with codes 0..8 in declaration order. UNIT_GAS_MAX (9) is the count,
		/// so a new unit goes just before it.
		/// </summary>
		UNIT_ppm = 0,			// parti per milione
		UNIT_mg_Nm3,			// miligrammi su metro cubo normalizzato
		UNIT_mg_kWh,			// miligrammi su chilowatt
		UNIT_g_GJ,				// grammi su giga joule
		UNIT_g_Nm3,				// grammi su metro cubo normalizzato
		UNIT_g_kWh,				// grammi su chilowatt
		UNIT_pct,				// percentuale
		UNIT_GAS_ng_J,			// nanogrammi su joule
		UNIT_g_bhp_hr,			// grammi su cavalli vapore all'ora
		UNIT_GAS_MAX
	};
}
