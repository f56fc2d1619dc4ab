/*
 * Holds one chart sample: PrintMeasure values keyed by string, stamped with local time when
 * constructed; the given dictionary is stored as given, not copied.
 */
using System;
using System.Collections.Generic;
using EllaLio.Core.Data.Models;
using EllaLio.Core.Report;


namespace AASW15.Models.Charts
{
    public class ChartPoint
    {
        public DateTime Date { get; }
        public Dictionary<string, PrintMeasure> Measures { get; }

        public ChartPoint(Dictionary<string, PrintMeasure> measures)
        {
            Date = DateTime.Now;
            Measures = measures;
        }
    }
}
