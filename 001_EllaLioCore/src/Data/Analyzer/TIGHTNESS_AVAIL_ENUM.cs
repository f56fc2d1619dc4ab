namespace EllaLio.Core.Data.Analyzer
{
    /// <summary> Definizioni delle normative disponibili per la tenuta. </summary>
	public enum TIGHTNESS_AVAIL_ENUM
	{
        /// <summary>
        /// The values top out at 15, which fits in four bits. The codes between 4 and 14 are
        /// unused.
        /// </summary>
        TIGHTNESS_NOT_AVAILABLE = 0,
        TIGHTNESS_AVAIL_ITA = 1,
        TIGHTNESS_AVAIL_GER = 2,
        TIGHTNESS_AVAIL_FRA = 3,
        TIGHTNESS_AVAIL_MAX = 15
	}
}
