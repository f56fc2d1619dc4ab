namespace EllaLio.Core.Data.Analyzer
{
    /// <summary> Definizioni dei tipi di combustibile per la tenuta. </summary>
    public enum TIGHTNESS_COMB_ENUM
    {
        /// <summary>
        /// TIGHTNESS_COMB_MAX (3) counts the fuels. It is not a fuel.
        /// </summary>
        TIGHTNESS_COMB_TOWN_GAS = 0,
        TIGHTNESS_COMB_METHANE,
        TIGHTNESS_COMB_LPG,
        TIGHTNESS_COMB_MAX
	}
}
