/*
 * Lists the tightness test standards as values 0 to 6, with TIGHTNESS_TYPE_MAX (7) as their count,
 * followed by alias names that reuse those same values.
 */
namespace EllaLio.Core.Data.Analyzer
{
    /// <summary> Definizioni delle normative della prova di tenuta. </summary>
    public enum TIGHTNESS_TYPE_ENUM
    {
        TIGHTNESS_UNI11137_2019 = 0,
        TIGHTNESS_UNI11137_PRELIMINARY,
        TIGHTNESS_UNI7129,
        TIGHTNESS_TRGI_100L,
        TIGHTNESS_TRGI_100_200L,
        TIGHTNESS_TRGI_200L,
        TIGHTNESS_DTU61_1,
        TIGHTNESS_TYPE_MAX,
        /// <summary>
        /// Each alias compares equal to its target; for example TIGHTNESS_TRGI_2 and
        /// TIGHTNESS_TRGI_100_200L are both 4.
        /// </summary>
        TIGHTNESS_UNI_11137_L1 = TIGHTNESS_UNI11137_2019,
        TIGHTNESS_UNI_11137_L2_LN = TIGHTNESS_UNI11137_PRELIMINARY,
        TIGHTNESS_UNI_7129 = TIGHTNESS_UNI7129,
        TIGHTNESS_TRGI_1 = TIGHTNESS_TRGI_100L,
        TIGHTNESS_TRGI_2 = TIGHTNESS_TRGI_100_200L,
        TIGHTNESS_TRGI_3 = TIGHTNESS_TRGI_200L,
        TIGHTNESS_DTU_61_1_P3 = TIGHTNESS_DTU61_1
    }
}
