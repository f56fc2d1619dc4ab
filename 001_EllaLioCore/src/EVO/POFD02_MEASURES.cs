using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO;

/// <summary>
/// Record of 48 bytes with no padding. The enum fields at offsets 23, 24, 27 and 30..34 must each
/// be one byte wide.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 48)]
public struct POFD02_MEASURES
{
    public byte version; // 0 (offset 0 dim 1)

    /// <summary>
    /// Pressures are ints starting at odd offsets 1 and 5. Temperatures are in tenths of a degree
    /// C, so 215 means 21.5 °C.
    /// </summary>
    public int p_left_mbar; // 1..4 (offset 1 dim 4)
    public int p_right_mbar; // 5..8 (offset 5 dim 4)

    public short tAmb_C_tenth; // 9..10 (offset  9 dim 2)
    public short sat_left_C_tenth; // 11..12 (offset 11 dim 2)
    public short sat_right_C_tenth; // 13..14 (offset 13 dim 2)
    public short t_left_C_tenth; // 15..16 (offset 15 dim 2)
    public short t_right_C_tenth; // 17..18 (offset 17 dim 2)
    public short s_left_C_tenth; // 19..20 (offset 19 dim 2)
    public short s_right_C_tenth; // 21..22 (offset 21 dim 2)

    public e_EvoGas refrigerantId; // 23 (offset 23 dim 1)
    public e_EvoRefrMode mode; // 24 (offset 24 dim 1)
    /// <summary>
    /// weight_dag begins at 28, right after the one-byte state at 27. A wider e_EvoStatus would
    /// shift every later offset.
    /// </summary>
    public ushort vaacum; // 25..26 (offset 25 dim 2)
    public e_EvoStatus state; // 27 (offset 27 dim 1)
    public ushort weight_dag; // 28..29 (offset 28 dim 2)

    public e_EvoUdm udmT; // 30 (offset 30 dim 1)
    public e_EvoUdm udmP; // 31 (offset 31 dim 1)
    public e_EvoUdm udmVacuum; // 32 (offset 32 dim 1)
    public e_EvoUdm udmWeight; // 33 (offset 33 dim 1)

    public e_RecPeriod recInterval; // 34 (offset 34 dim 1)

    public byte batteryPct; // 35 (offset 35 dim 1)
    public byte storageBusyPct; // 36 (offset 36 dim 1 , percentage, 0..255)

    /// <summary>
    /// This takes 5 bytes of status. Together with free (6), it takes the record from 37 to 48
    /// bytes.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public byte[] measStatuses; // 37..41 (offset 37 dim 5)

    // Optional extension
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
    public byte[] free; // 42..47 (offset 42, dim 6)
}
