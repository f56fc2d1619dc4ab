namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Tipi della prova di tenuta dinamica (TIGHTNESS.type). </summary>
	public enum TIGHTNESS_ENUM : byte
	{
		TIGHTNESS_DYN_A2 = 0,
		TIGHTNESS_DYN_A3,
		TIGHTNESS_DYN_A2AND3,
		TIGHTNESS_DYN_B1,
		TIGHTNESS_DYN_B2,
		TIGHTNESS_DYN_B1AND2
	};
}
