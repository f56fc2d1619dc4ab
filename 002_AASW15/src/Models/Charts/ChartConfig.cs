using MITEVEX.Lang.Core;
using System.Drawing;

namespace AASW15.Models.Charts
{

    /// <summary>
    /// The two Y axes each have their own range object, so changing one leaves the other as it is.
    /// </summary>
    public class ChartConfig
    {
        #region Fields and properties

        /// <summary>
        /// X axis: format for dateTime
        /// </summary>
        public string DateFormatX {  get; set; }

        /// <summary>
        /// Background color of the chart
        /// </summary>
        public Color BackColor { get; set; }

        /// <summary>
        /// Color of the grid
        /// </summary>
        public Color GridColor { get; set; }

        /// <summary>
        /// Y1 axis: range information
        /// </summary>
        public YAxisRangeConfig YAxisConfig;

        /// <summary>
        /// Y2 axis: range information
        /// </summary>
        public YAxisRangeConfig YAxisConfig2;

        /// <summary>
        /// Repeat the string like "90,1;5,3;10" for a line pattern. We don't use enums here, because this is shared by many charts
        /// and different renderers
        /// </summary>
        public string PatternString { get; set; }

        /// <summary>
        /// Coore of the pattern
        /// </summary>
        public Color PatternColor { get; set; }

        #endregion

        #region Constructors

        public ChartConfig()
        {
            // The time is placed above the date on two lines, for example "14:05:09" then
            // "31/01/2024". Both use the current UI culture at the moment the config is built.
            DateFormatX = LanguageManager.Instance.Culture.DateTimeFormat.LongTimePattern + System.Environment.NewLine +
                LanguageManager.Instance.Culture.DateTimeFormat.ShortDatePattern;

            // BackColor, PatternColor and PatternString get no value here, so they start empty:
            // Color.Empty and null.
            GridColor = Color.Gray;
            YAxisConfig = new YAxisRangeConfig();
            YAxisConfig2 = new YAxisRangeConfig();
        }

        #endregion
    }
}
