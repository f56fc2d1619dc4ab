namespace EllaLio.Core.Data.Analyzer
{
    /// <summary> Definizioni dei risultati della prova di tenuta. </summary>
    public enum TIGHTNESS_RESULT_ENUM
    {
        /// <summary>
        /// TIGHTNESS_ERROR is 0, so a value left at its default reads as an error. RESULT_MAX (7)
        /// counts the results.
        /// </summary>
        TIGHTNESS_ERROR = 0,
        TIGHTNESS_LOSS,
        TIGHTNESS_TIGHT,
        TIGHTNESS_COMPLIANT,
        TIGHTNESS_COMPLIANT_30_DD,
        TIGHTNESS_NOT_COMPLIANT,
        TIGHTNESS_OPERATOR,
        TIGHTNESS_RESULT_MAX
    }
}
