namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni dei tipi di gas per il tubo di Pitot. </summary>
	public enum PITOT_GAS_ENUM
	{
		/// <summary>
		/// PITOT_GAS_MAX is the count of gas types (2), not a valid gas.
		/// </summary>
		PITOT_GAS_AIR = 0,		// Aria
		PITOT_GAS_SMOKE,		// Fumi
		PITOT_GAS_MAX
	}
}
