/*
 * Extends the measure-type translation entry with a position, so repeated measures of one type
 * stay distinct.
 */
using MITEVEX.Lang;
using sw.j1grpc;

namespace MITEVEX.J1Comm.Data
{
    public class J1EnumTrans : EnumTrans<MeasureType>
    {
        public short Pos { get; set; }
    }
}
