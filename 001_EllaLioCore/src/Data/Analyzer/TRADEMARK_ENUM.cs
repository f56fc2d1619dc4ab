namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizione trademark. </summary>
	public enum TRADEMARK_ENUM : byte
	{
		//!< \brief Galrelia
		TRADEMARK_GALRELIA = 0,
		//!< \brief TalneNix
		TRADEMARK_E_INSTRUMENTS = 1,
		//!< \brief Privelix
		TRADEMARK_PRIVELIX = 2,
		//!< \brief Yellow Jacket
		TRADEMARK_YELLOW_JACKET = 3,
		//!< \brief Nortadex
		TRADEMARK_NORTADEX = 4,
		//!< \brief true for outdated Galrelia
		TRADEMARK_GALRELIA_OLD = 0xFF
	};
}
