using EllaLio.Core.Data.Models;

namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni delle unita' di misura della altitudine. </summary>
	public enum UNIT_ALTITUDE_ENUM
	{
		/// <summary>
		/// UNIT_ALTITUDE_MAX (2) counts the units. It is not a unit.
		/// </summary>
		UNIT_ALTITUDE_m = 0,
		UNIT_ALTITUDE_ft,
		UNIT_ALTITUDE_MAX,
	}
}
