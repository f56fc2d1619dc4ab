namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni delle unita' di misura delle pressioni. </summary>
	public enum UNIT_PRESS_ENUM : byte
	{
		/// <summary>
		/// Stored as a byte. UNIT_PRESS_MAX (7) counts the units. hPa and mbar have separate codes
		/// even though they are equal in size.
		/// </summary>
		UNIT_hPa = 0,			// 100 Pascal
		UNIT_Pa,				// 1 Pascal
		UNIT_mbar,				// 100 Pascal
		UNIT_mmH2O,				// 1 metri di colonna d'acqua
		UNIT_mmHg,				// 1 millimetro di mercurio
		UNIT_inH2O,				// 1 inch di colonna d'acqua
		UNIT_psi,				// 1 pound force per square inch
		UNIT_PRESS_MAX
	};
}
