using EllaLio.Core.Data.Models;

namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizione stati dei sensori. </summary>
	public enum SENS_STATUS_ENUM : byte
	{
		/// <summary>
		/// SENS_OK is 0, so a zero byte reads as OK. SENS_ERR_MAX (7) is the count of statuses, not
		/// a status.
		/// </summary>
		SENS_OK = 0,			// Sensore OK
		SENS_ABSENT,			// Sensore assente
		SENS_ERR_DATA_ID,		// Errore Id dati storage sensore
		SENS_UNKNOWN,			// Sensore fuori scala
		SENS_ERR_POS,			// Posizione non corretta
		SENS_ERR_DATA_CAL,		// Dati di calibrazione errati
		SENS_ERR_NO_CAL,		// Dati di calibrazione assenti
		SENS_ERR_MAX		// Numero errori
	};

}
