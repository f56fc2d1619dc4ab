namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni del taglio associato al sensore. </summary>
	public enum SENS_NAME_ENUM : byte
	{
		/// <summary>
		/// The value is the cut index, 0..49, and SENS_NAME_MAX (50) is the count. The trailing
		/// comments list a class and a number, and these are not checked against MEAS_TYPE_ENUM
		/// here.
		/// </summary>
		SENS_AACSE11 = 0,	// -> classified O2      \0     
		SENS_AACSE12 = 1,	// -> classified SO2     \18    
		SENS_AACSE10 = 2,	// -> classified CO      \2     
		SENS_AACSE15 = 3,	// -> classified NO      \19    
		SENS_AACSExx = 4,	// -> classified NO2     \21    
		SENS_AACSE13 = 5,	// -> classified CO      \12    
		SENS_AACSE14 = 6,	// -> classified NO      \19    
		SENS_AACSE18 = 7,	// -> classified CO      \40    
		SENS_AACSE17 = 8,	// -> classified NO2     \21    
		SENS_AACSE23 = 9,	// -> classified CO      \41    
		SENS_AACSE20 = 10,	// -> classified O2      \0     
		SENS_AACSE34 = 11,	// -> classified O2      \0     
		SENS_AACSE21 = 12,	// -> classified CO      \42    
		SENS_AACSE30 = 13,	// -> classified O2      \0     
		SENS_AACSE19 = 14,	// -> classified CO      \43    
		SENS_AACSE35 = 15,	// -> classified O2      \0     
		/// <summary>
		/// Entries ending _1, _2 and _3 are channels of one multi-gas sensor. Each channel takes
		/// its own index.
		/// </summary>
		SENS_AACSE38_1 = 16,// -> classified CO      \16/36 
		SENS_AACSE38_2 = 17,// -> classified NO      \19/36 
		SENS_AACSE38_3 = 18,// -> classified O2      \0/36  
		SENS_AACSE24 = 19,	// -> classified CO      \44    
		SENS_AACSE25 = 20,	// -> classified CxHy    \29    
		SENS_AACSE26 = 21,	// -> classified CO2IR   \30    
		SENS_AACSE28 = 22,	// -> classified CO      \46    
		SENS_AACSE39 = 23,	// -> classified CO      \47    
		SENS_AACSE40 = 24,	// -> classified O2      \0     
		SENS_AACSE41 = 25,	// -> classified CO      \48    
		SENS_AACSE42 = 26,	// -> classified CO      \46    
		SENS_AACSE43 = 27,	// -> classified O2      \0     
		SENS_AACSE44 = 28,	// -> classified NO      \49    
		SENS_AACSE45 = 29,	// -> classified O2      \0     
		SENS_AACSE47 = 30,	// -> classified CO      \52    
		SENS_AACSE48 = 31,	// -> classified O2      \0     
		SENS_AACSE56 = 32,	// -> classified CO2IR   \40    
		/// <summary>
		/// SENS_AACSE57 keeps code 33 even though it is marked obsolete. Removing the member would
		/// leave a gap in the numbering.
		/// </summary>
		[System.Obsolete("Sostituito da AACSE79 DUAL")]
		SENS_AACSE57 = 33,	// -> classified H2S     \50    
		SENS_AACSE68 = 34,	// -> classified CO2IR   \42    
		SENS_AACSE71 = 35,	// -> classified CO      COX presence  e.g.: CO_LOW
		SENS_AACSE72 = 36,	// -> classified NO      NOX percentage
		SENS_AACSE73 = 37,	// -> classified NO2     
		SENS_AACSE74 = 38,	// -> classified CxHy    CXHY absence
		SENS_AACSE75 = 39,	// -> classified O2      \0     
		SENS_AACSE76_1 = 40,// -> classified CO      \16/74 
		SENS_AACSE76_2 = 41,// -> classified NO      \19/74 
		SENS_AACSE76_3 = 42,// -> classified O2      \0/74 
		SENS_AACSE77 = 43,	// -> classified SO2     \18    
		SENS_AACSE78 = 44,	// -> classified CO2IR   
		SENS_AACSE79 = 45,	// -> classified O2      \0     
		SENS_AACSE80_1 = 46,// -> classified CO      \16/75 
		SENS_AACSE80_2 = 47,// -> classified CO      \19/75 
		SENS_AACSE80_3 = 48,// -> classified O2      \0/75
		/// <summary>
		/// SENS_NAME_MAX is set explicitly. Adding a cut means raising this value as well.
		/// </summary>
		SENS_AACSE81R  = 49,// -> classified CO      reverse COX
		SENS_NAME_MAX  = 50,
		SENS_TE25_P140 = SENS_AACSE38_1,
		SENS_TE25_S140 = SENS_AACSE38_2,
		SENS_TE23_M140 = SENS_AACSE38_3,
		SENS_AAS10P = SENS_AACSE76_1,
		SENS_AAS10V = SENS_AACSE76_2,
		SENS_AAS3000K25_M = SENS_AACSE76_3,
	}
}
