namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Tipi di dato da caricare nell'analizzatore. </summary>
	public enum Upload
	{
		/// <summary>
		/// Each step's value comes from its position. Adding steps in the middle renumbers every
		/// later one, COMPLETED and SAMPLE_ADD included.
		/// </summary>
		NONE = 0,
		CONFIGURATION,
		ALARMS1,
		ALARMS2,
		HEADERS1,
		HEADERS2,
		OPERATORS1,
		OPERATORS2,
		INFOSERVICE1,
		INFOSERVICE2,
		MAINTENANCE,
		USER_FUELS,

		START_DELETE,
		RECORD_DELETE,
		SAMPLE_DELETE,
		RECORD_DELETE_SAMPLES,

		START_NEW_RECORD,
		RECORD_ADD,

		START_EDIT_RECORD,
		RECORD_EDIT,

		GET_CALCULATION,
		START_RESTORE,
		RECORD_DELETE_RESTORING,

		COMPLETED,			// Stato dopo l'upload operazione completata
		SAMPLE_ADD,			// Stato scrittura campione su device

		// Names other versions of the callers use.
		Alarms1 = ALARMS1,
		Alarms2 = ALARMS2,
		USER_OPERATORS1 = OPERATORS1,
		USER_OPERATORS2 = OPERATORS2,
		USER_FUEL = USER_FUELS,
	}
}
