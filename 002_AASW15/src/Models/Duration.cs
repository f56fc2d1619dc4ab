using System;
using EllaLio.Core.Data.Analyzer;

namespace AASW15.Models
{
    /// <summary>
    /// A time amount together with its unit; conversions to other units go through DurationConv.
    /// </summary>
    public class Duration
    {
        public Duration()
        {
        }

        public Int32 DurationAdimensional { get; set; }
        public UNIT_TIME_ENUM MU { get; set; }

        public int DurationSeconds => DurationConv(UNIT_TIME_ENUM.UNIT_TIME_s);
        public int DurationMinutes => DurationConv(UNIT_TIME_ENUM.UNIT_TIME_min);
        public int DurationHours => DurationConv(UNIT_TIME_ENUM.UNIT_TIME_h);

        /// <summary>
        /// Result is always between 1 and 65535; zero or negative values become 1, so callers may
        /// divide by it.
        /// </summary>
        public UInt16 DurationConv(UNIT_TIME_ENUM mu)
        {
            int c = DataStructsFunctions.UnitConv_Time(DurationAdimensional, MU, mu);
            if (c > UInt16.MaxValue) // PUÒ rappresentare massimo 18 ore ca secondi, meno ca minuti e ore
                c = UInt16.MaxValue;
            if (c <= 0)
                c = 1;
            return (UInt16)c;
        }

        /// <summary>
        /// The same time in the largest unit that holds it exactly: seconds become minutes and
        /// minutes hours while the amount is a whole multiple of 60 (7200 s gives 2 h, 90 s stays
        /// 90 s).
        /// </summary>
        public void DurationEscalation(out ushort value, out UNIT_TIME_ENUM mu)
        {
            int amount = DurationAdimensional;
            mu = MU;
            while (amount > 0 && amount % 60 == 0 && (mu == UNIT_TIME_ENUM.UNIT_TIME_s || mu == UNIT_TIME_ENUM.UNIT_TIME_min))
            {
                amount /= 60;
                mu = mu == UNIT_TIME_ENUM.UNIT_TIME_s ? UNIT_TIME_ENUM.UNIT_TIME_min : UNIT_TIME_ENUM.UNIT_TIME_h;
            }
            value = (ushort)Math.Min(amount, UInt16.MaxValue);
        }

        public override string ToString()
        {
            return DurationAdimensional.ToString() + MU.ToString().Replace("UNIT_TIME_", "") + "(" + DurationSeconds.ToString() + "s, "
                                                        + DurationMinutes.ToString() + "m, "
                                                        + DurationHours.ToString() + "h)";
        }
    }
}
