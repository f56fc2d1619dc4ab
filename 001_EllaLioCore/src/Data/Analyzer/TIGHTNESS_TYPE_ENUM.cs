namespace EllaLio.Core.Data.Analyzer
{
    /// <summary> Definizioni delle normative della prova di tenuta. </summary>
    public enum TIGHTNESS_TYPE_ENUM
    {
        /// <summary>
        /// Codes follow declaration order, 0..6. TIGHTNESS_TYPE_MAX (7) is the count, so insert new
        /// standards only before it.
        /// </summary>
        TIGHTNESS_UNI11137_2019 = 0,
        TIGHTNESS_UNI11137_PRELIMINARY,
        TIGHTNESS_UNI7129,
        TIGHTNESS_TRGI_100L,
        TIGHTNESS_TRGI_100_200L,
        TIGHTNESS_TRGI_200L,
        TIGHTNESS_DTU61_1,
        TIGHTNESS_TYPE_MAX
    }
}
