using EllaLio.Core.Data.Models;

namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizione tipi di relè. </summary>
	public enum RELAY_ENUM : byte
	{
		/// <summary>
		/// RELAY_NONE (4) is a value of its own, and RELAY_MAX (5) counts every member before it,
		/// RELAY_NONE included.
		/// </summary>
		RELAY_1 = 0,	//!< \brief Relay 1
		RELAY_2,		//!< \brief Relay 2
		RELAY_3,		//!< \brief Relay 3
		RELAY_4,		//!< \brief Relay 4
		RELAY_NONE,		//!< \brief Nessun Relay
		RELAY_MAX		//!< \brief Numero massimo
	};
}
