namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizione dealer (byte "dealer" of CONFIGURATION_TYPE). </summary>
	public enum DEALER_ENUM : byte
	{
		/// <summary>
		/// The values are the bytes the analyzers store. 14 is the Americas subsidiary and 16 the
		/// China distributor, as MITEVEX.Lang.Core.Dealer has them; 13 is the other product line's
		/// dealer (McDealerEnum). Values 13 and 16 are therefore left to those.
		/// </summary>
		DEALER_GALRELIA = 0,
		DEALER_KIP = 1,
		DEALER_SE_A = 2,
		DEALER_SE_B = 3,
		DEALER_SE_C = 4,
		DEALER_SE_D = 5,
		SE_IT = 6,
		SE_EN = 7,
		SE_FR = 8,
		SE_BR = 9,
		SE_RU = 10,
		SE_AR = 11,
		SE_SF = 12,
		DEALER_GALRELIA_AMERICAS = 14,
		SEAC = 15,
		SEBR = 17,
		SECA = 18,
		SEKZ = 19,
		EK = 20,
		III = 21,
		SW = 22,
		CYNOTRO_PX = 23,
		DRAVIRIA = 24,
		EVTENIX = 25,
		EINS_FRANCE = 26,
		SSI_FRANCE = 27,
		SSI_US = 28,
		TALNENIX = 29,
		JOHN_WELVELIA = 30,
		NORNERO_PLAIN = 31,
		Es380 = 32,

		// Names the J1 callers use for the maker and its Americas subsidiary.
		Grinbald = DEALER_GALRELIA,
		GrinbaldAmericas = DEALER_GALRELIA_AMERICAS
	};
}
