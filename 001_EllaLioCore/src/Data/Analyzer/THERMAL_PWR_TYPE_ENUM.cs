namespace EllaLio.Core.Data.Analyzer
{
    /// <summary> Definizioni delle stati della gestione termica. </summary>
    public enum THERMAL_PWR_TYPE_ENUM
    {
        /// <summary>
        /// THERMAL_PWR_TYPE_MAX (2) counts the types. It is not a selectable type.
        /// </summary>
        THERMAL_PWR_TYPE_FLOW = 0 ,  //!< \brief Tipo gestione a flusso	
        THERMAL_PWR_TYPE_COUNT,      //!< \brief Tipo gestione a conteggio impulsi
        THERMAL_PWR_TYPE_MAX,        //!< \brief Numero di tipi max
    };
}
