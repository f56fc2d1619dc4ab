namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizione dealer (byte "dealer" of CONFIGURATION_TYPE). </summary>
	public enum DEALER_ENUM : byte
	{
		DEALER_GALRELIA = 0,
		DEALER_GALRELIA_AMERICAS,
		DEALER_KIP,
		DEALER_SE_A,
		DEALER_SE_B,
		DEALER_SE_C,
		DEALER_SE_D,
		SE_IT,
		SE_EN,
		SE_FR,
		SE_BR,
		SE_RU,
		SE_AR,
		SE_SF,
		SEAC,
		SEBR,
		SECA,
		SEKZ,
		EK,
		III,
		SW,
		CYNOTRO_PX,
		DRAVIRIA,
		EVTENIX,
		EINS_FRANCE,
		SSI_FRANCE,
		SSI_US,
		TALNENIX,
		JOHN_WELVELIA,
		NORNERO_PLAIN,
		Es380,
		Grinbald,
		GrinbaldAmericas
	};
}
