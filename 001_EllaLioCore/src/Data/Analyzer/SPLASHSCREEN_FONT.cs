namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Definizioni dei fonts splashscreen. </summary>
	public enum SPLASHSCREEN_FONT
	{
		/// <summary>
		/// Font codes start at 1. A value of 0 matches no font.
		/// </summary>
		FONT_BOOT_REGULAR24 = 1,
		FONT_BOOT_BOLD32
	};
}
