/*
 * Defines a settings record that is marshaled field by field, in declaration order and with no
 * padding, to and from a fixed raw byte layout.
 */
using System.Runtime.InteropServices;

namespace EllaLio.Core.EVO
{
    /// <summary>
    /// Pack = 1 places the ushort fields and serialNumber right after the preceding fields,
    /// unaligned. Size makes the marshaled record at least 0x30 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi, Size = 0x30)]
    public struct POFD02_PROD
    {
        public byte version;
        public e_EvoUdm udmT;
        public e_EvoUdm udmP;
        public e_EvoUdm udmVacuum;
        public e_EvoUdm udmWeight;
        public e_EvoGas refrigerantId;
        public e_EvoRefrMode mode;
        public e_RecPeriod recInterval;
        public byte brightness;
        public e_RecPeriod auto_off;
        public e_RecPeriod auto_energy_save;
        public e_EvoLanguages language;
        public e_EvoPofd02Settings settings;
        public byte tighness_acceptable_leak_percentage;
        public e_RecPeriod tighness_test_duration;
        public ushort vacuum_target_value;
        public ushort vacuum_test_alarm_threshold;
        public e_RecPeriod vacuum_target_time;
        public e_RecPeriod vacuum_test_duration;
        /// <summary>
        /// The marshaler copies exactly 10 raw bytes here, not a managed string.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] nameASCII;
        public uint serialNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
        public byte[] free_13bytes;
    }

}
