/*
 * Only 1 (PIN32) and 2 (PIN48) are named, so a zeroed field matches neither.
 */
namespace EllaLio.Core.J1 {
    public enum e_HwRev: byte { PIN32=0x01, PIN48=0x02 };
}
