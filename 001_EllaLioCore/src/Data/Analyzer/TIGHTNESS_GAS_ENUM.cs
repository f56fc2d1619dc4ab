namespace EllaLio.Core.Data.Analyzer
{
    /// <summary> Definizioni dei tipi di gas utilizzato. </summary>
    public enum TIGHTNESS_GAS_ENUM
    {
        /// <summary>
        /// TIGHTNESS_GAS_MAX (4) counts the gases. It is not a gas.
        /// </summary>
        TIGHTNESS_GAS_AIR = 0,
        TIGHTNESS_GAS_COMB,
        TIGHTNESS_GAS_CO2,
        TIGHTNESS_GAS_N2,
        TIGHTNESS_GAS_MAX
	}
}
