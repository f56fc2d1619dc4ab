namespace EllaLio.Core.Data.Analyzer
{
    /// <summary> Definizioni dei tipi di impianto per la tenuta. </summary>
    public enum TIGHTNESS_PLANT_ENUM : byte
    {
        /// <summary>
        /// Stored as a byte. TIGHTNESS_PLANT_MAX (3) is the plant count.
        /// </summary>
        TIGHTNESS_PLANT_INT = 0,
        TIGHTNESS_PLANT_EXT,
        TIGHTNESS_PLANT_ATM,
        TIGHTNESS_PLANT_MAX
    }
}
