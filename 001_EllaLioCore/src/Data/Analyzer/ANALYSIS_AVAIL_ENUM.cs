namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni delle normative disponibili per l'analisi (high nibble of StdType). </summary>
	public enum ANALYSIS_AVAIL_ENUM : byte
	{
		ANALYSIS_NOT_AVAILABLE = 0,
		ANALYSIS_STD01_AVAIL = 1,
		ANALYSIS_AVAIL_GER = 2,
		ANALYSIS_AVAIL_FRA = 3,
		ANALYSIS_STD_LOW = ANALYSIS_NOT_AVAILABLE,
		None = ANALYSIS_NOT_AVAILABLE,
		ANALYSIS_AVAIL_ITA = ANALYSIS_STD01_AVAIL,
		OK = ANALYSIS_STD01_AVAIL
	}
}
