namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni delle tabelle sensori. </summary>
	public enum SENS_TABLE_ENUM : byte
	{
		/// <summary>
		/// SENS_TABLE_MAX (9) is the number of tables, so valid indexes run 0..8.
		/// </summary>
		SENS_TABLE_0 = 0,		// Tabella 0
		SENS_TABLE_1,			// Tabella 1
		SENS_TABLE_2,			// Tabella 2
		SENS_TABLE_3,			// Tabella 3
		SENS_TABLE_4,			// Tabella 4
		SENS_TABLE_5,			// Tabella 5
		SENS_TABLE_6,			// Tabella 6
		SENS_TABLE_7,			// Tabella 7
		SENS_TABLE_8,			// Tabella 8
		SENS_TABLE_MAX			// Numero tabelle
	};

	/// <summary>
	/// The names say 1, 2 and 4 gases, but the codes are 0, 1 and 2. Do not read the code as the
	/// gas count.
	/// </summary>
	public enum SENS_TABLE_TYPE_ENUM : byte
	{
		SENS_TABLE_1_GAS = 0,		// Tabella con 1 gas
		SENS_TABLE_2_GAS,			// Tabella con 2 gas
		SENS_TABLE_4_GAS,			// Tabella con 4 gas
		SENS_TABLE_TYPE_MAX			// Numero tabelle
	};

}
