namespace EllaLio.Core.Data.Analyzer
{
    /// <summary>
    /// Stored as a byte. NONE (0) means there is nothing to show, so a default value hides any
    /// result.
    /// </summary>
    public enum VENTILATION_STATUS_RESULT_ENUM : byte
    {
        //!< \brief Nulla de mostrar - flag de estado
        VENTILATION_STATUS_RESULT_NONE = 0,
        //!< \brief Mensaje para el resultado positivo
        VENTILATION_STATUS_RESULT_OK,
        //!< \brief Mensaje para el resultado negativo
        VENTILATION_STATUS_RESULT_ERROR,
        //!< \brief Mensaje para el resultado con anomalias
        VENTILATION_STATUS_RESULT_ANOMALIE,
    };
}
