/*
 * Holds two m64 values, PlowInt and PlowExt, as plain get/set properties with no conversion or
 * checks.
 */
using EllaLio.Core.Communication;

namespace EllaLio.Core.Data.Analyzer
{
    public class Diagnostic
    {
        private m64 plowInt;
        private m64 plowExt;
        public m64 PlowInt { get => plowInt; set => plowInt = value; }
        public m64 PlowExt { get => plowExt; set => plowExt = value; }

        public Diagnostic ()
        {

        }
    }
}
