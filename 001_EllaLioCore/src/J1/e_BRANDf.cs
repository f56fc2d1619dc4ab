/*
 * Sensor brand codes 0–12 in one byte, with MAX = 13 as the bound and INVALID = 0xFF outside that
 * range.
 */
namespace EllaLio.Core.J1 {
    public enum e_BRANDf: byte {
        CITY=0,
        ALPHASENSE=1,
        DD_SCIENTIFIC=2,
        NEMOTO=3,
        DYNAMENT=4,
        MEMBRAPOR=5,
        LUMASENS=6,
        FIGARO=7,
        WINSEN=8,
        SENSORIC=9,
        NET=10,
        CUBIC=11,
        FIS=12,
        MAX=13,
        INVALID=0xFF 
    }
}
