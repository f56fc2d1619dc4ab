namespace EllaLio.Core.Data.Analyzer
{
    /// <summary> Definizioni dei tipi di volume per la tenuta. </summary>
    public enum TIGHTNESS_VOLUME_TYPE_ENUM
    {
        /// <summary>
        /// UNI7129_MAX is 4 while only 0 and 1 are defined, so it is not a count here.
        /// </summary>
        UNI7129_SET = 0,
        UNI7129_100L = 1,
        UNI7129_MAX = 4
    }
}
