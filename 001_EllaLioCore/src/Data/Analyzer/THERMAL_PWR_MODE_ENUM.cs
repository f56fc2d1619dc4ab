namespace EllaLio.Core.Data.Analyzer
{
    /// <summary> Definizioni delle stati della gestione termica. </summary>
    public enum THERMAL_PWR_MODE_ENUM
    {
        /// <summary>
        /// THERMAL_PWR_MODE_MAX (2) counts the modes. It is not a selectable mode.
        /// </summary>
        THERMAL_PWR_MODE_MANUAL = 0,    //!< \brief Gestione parametri manuale
        THERMAL_PWR_MODE_MEASURE,       //!< \brief Gestione parametri dalla misura
        THERMAL_PWR_MODE_MAX,           //!< \brief Numero di tipi max
    };
}
