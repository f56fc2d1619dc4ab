/*
 * Declares settable calibration fields, including a 16-bit status word, an int array and a 16-bit
 * CRC, for subclasses to back with storage.
 */
namespace EllaLio.Core.Data.Analyzer;

public abstract class Calibration
{
    public abstract byte Pattern { get; set; }
    public abstract byte Version { get; set; }
    public abstract ushort Status { get; set; }

    public abstract int DilutorPwmTon { get; set; }
    public abstract int FlowRateSpan { get; set; }
    public abstract int[] PdiffInt { get; set; }
    public abstract ushort Crc16 { get; set; }

}
