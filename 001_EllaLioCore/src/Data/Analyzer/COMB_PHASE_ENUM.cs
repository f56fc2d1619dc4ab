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
		ERROR = 0xFF
	};
}
