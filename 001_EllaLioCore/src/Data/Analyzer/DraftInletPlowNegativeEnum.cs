namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Ingresso negativo della pressione di tiraggio (CONFIGURATION_4.Plow_negative). </summary>
	public enum DraftInletPlowNegativeEnum : byte
	{
		P_PLUS = 0,
		P_MINUS
	};
}
