namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni degli allineamenti splashscreen. </summary>
	public enum SPLASHSCREEN_ALIGNMENT
	{
		/// <summary>
		/// The horizontal bits fall under HR_MASK (3) and the vertical bits under VR_MASK (12).
		/// Combine one value from each. LEFT and TOP are both 0, which makes them the default.
		/// </summary>
		GUI_TA_LEFT = 0,
		GUI_TA_RIGHT = 1,
		GUI_TA_CENTER = 2,
		GUI_TA_TOP = 0,
		GUI_TA_BOTTOM = 4,
		GUI_TA_VCENTER = 12,
		HR_MASK = 3,			// Maschera allineamento orizzontale
		VR_MASK = 12			// Maschera allineamento verticale
	};
}
