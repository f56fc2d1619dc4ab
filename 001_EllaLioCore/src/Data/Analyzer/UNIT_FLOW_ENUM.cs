namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni delle unita' di misura delle portata. </summary>
	public enum UNIT_FLOW_ENUM : byte
	{
		/// <summary>
		/// There is only one flow unit. UNIT_TIME_MAX here means 1 and has nothing to do with the
		/// member of the same name in UNIT_TIME_ENUM.
		/// </summary>
		UNIT_TIME_lmin = 0,		// lt su minuto
		UNIT_TIME_MAX
	};
}
