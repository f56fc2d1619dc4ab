using System.Drawing;

namespace AASW15.Models.Charts
{
    /// <summary>
    /// Y axis settings for one chart. Minimum, Maximum and Interval are decimals so tick steps such
    /// as 0.1 add up without float drift. The minor grid color is fixed and cannot be set.
    /// </summary>
    public class YAxisRangeConfig
    {
        // Intervallo delle tacche Y
        public decimal Interval { get; set; }

        // Limiti inferiore del grafico
        public decimal Minimum { get; set; }

        // Limite superiore del grafico
        public decimal Maximum { get; set; }

        // Abilitazione griglia secondaria
        public bool MinorGridEnabled { get; set; }

        // Intervallo della griglia secondaria
        public decimal MinorGridInterval { get; set; }

        // Colore della griglia secondaria
        public Color MinorGridColor => Color.LightGray;
    }
}
