namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Fase del combustibile. </summary>
	public enum COMB_PHASE_ENUM : byte
	{
		SOLID = 0,
		LIQUID,
		GAS,
		MAX_PHASE,
		BOIS = SOLID,
		FIOUL = LIQUID,
		GAZ = GAS,
		/// <summary>
		/// No phase (no fuel): out of the SOLID..GAS range, so readers skip it like any value from MAX_PHASE up.
		/// </summary>
		ANY = MAX_PHASE,
		ERROR = 0xFF
	};
}
