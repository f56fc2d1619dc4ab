namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni dei tags. </summary>
	public enum TAG_ID_ENUM
	{
		/// <summary>
		/// TAG_ID_EMPTY is 0xFF and lies outside the ordinal range 0..2.
		/// </summary>
		TAG_ID_RECORD = 0,			  //!< \brief Campioni
		TAG_ID_SAMPLE,				  //!< \brief Range associato al campione
		TAG_ID_CALCULATION,			  //!< \brief Misure associate al calcolo
		TAG_ID_EMPTY = 0xFF 		  //!< \brief Tag vuoto
	};
}
