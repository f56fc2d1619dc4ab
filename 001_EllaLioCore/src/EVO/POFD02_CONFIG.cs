using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO;

/// <summary>
/// Size fixes the record at 48 bytes. The offset notes assume no padding, so every e_ enum used
/// here must be one byte wide.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 48)]
public struct POFD02_CONFIG
{
    public byte version; // 0 (offset 0 dim 1)

    public e_EvoUdm udmT; // 1 (offset 1 dim 1)
    public e_EvoUdm udmP; // 2 (offset 2 dim 1)
    public e_EvoUdm udmVacuum; // 3 (offset 3 dim 1)
    public e_EvoUdm udmWeight; // 4 (offset 4 dim 1)

    public e_EvoGas refrigerantId; // 5 (offset 5 dim 1)
    public e_EvoRefrMode mode; // 6 (offset 6 dim 1)
    public e_RecPeriod recInterval; // 7 (offset 7 dim 1)
    public byte brightness; // 8 (offset 8 dim 1)

    public e_RecPeriod auto_shut_down;  // 9 (offset 9  dim 1)
    public e_RecPeriod lcd_energy_save; // 10 (offset 10 dim 1)
    public e_EvoLanguages language; // 11 (offset 11 dim 1)
    public e_EvoPofd02Settings settings; // 12 (offset 12 dim 1)

    public byte tighness_acceptable_leak_percentage; // 13 (offset 13 dim 1) [tenth of percentage]
    public e_RecPeriod tighness_test_duration; // 14 (offset 14 dim 1) [one byte]

    /// <summary>
    /// The two-byte values begin at odd offsets 15 and 17. Pack = 1 keeps them there.
    /// </summary>
    public ushort vacuum_target_value; // 15..16 (offset 15 dim 2) [torr]
    public ushort vacuum_test_alarm_threshold; // 17..18 (offset 17 dim 2) [torr]

    public e_RecPeriod vacuum_target_time; // 19 (offset 19 dim 1) [seconds]
    public e_RecPeriod vacuum_test_duration; // 20 (offset 20 dim 1) [seconds]

    /// <summary>
    /// ByValArray arrays must hold exactly SizeConst elements when marshalled. A null or shorter
    /// array will not fill the 10 bytes.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public byte[] snASCIIReadOnly; // 21..30 (offset 21 dim 10)
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public byte[] nameASCII; // 31..40 (offset 31 dim 10)

    /// <summary>
    /// serialNumber starts at offset 41, unaligned. Bytes 46..47 are left free to make up 48.
    /// </summary>
    public uint serialNumber; // 41..44 (offset 41 dim 4)
    public byte fwv; // 45 (offset 45 dim 1)

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public byte[] free_2byte; // 46..47 (offset 46 dim 2) 
}
