namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Stato della misura (6 bits, flags bits 18-23 of M64RAW). </summary>
	public enum MEAS_STATUS_ENUM : byte
	{
		/// <summary>
		/// Values run from 0 to 8 and must stay below 64 to fit the 6-bit status field.
		/// </summary>
		MEAS_OK = 0,		//!< \brief Misura valida
		MEAS_ABSENT,		//!< \brief Misura assente
		MEAS_ERR_SENS,		//!< \brief Errore sensore
		MEAS_ERR_CALC,		//!< \brief Errore di calcolo
		MEAS_LIM_INF,		//!< \brief Sotto il limite inferiore
		MEAS_LIM_SUP,		//!< \brief Sopra il limite superiore
		MEAS_NO_MEAS,		//!< \brief Nessuna misura
		MEAS_AZ_RUN,		//!< \brief Autozero in corso
		MEAS_AZ_ERR		//!< \brief Errore autozero
	};
}
