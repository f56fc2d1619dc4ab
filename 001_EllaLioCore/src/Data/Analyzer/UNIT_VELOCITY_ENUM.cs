namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni delle unita' di misura delle velocita'. </summary>
	public enum UNIT_VELOCITY_ENUM
	{
		/// <summary>
		/// UNIT_VELOCITY_MAX (4) counts the units. It is not a unit.
		/// </summary>
		UNIT_VELOCITY_m_s = 0,
		UNIT_VELOCITY_km_h,
		UNIT_VELOCITY_fpm,
		UNIT_VELOCITY_mph,
		UNIT_VELOCITY_MAX
	}
}
