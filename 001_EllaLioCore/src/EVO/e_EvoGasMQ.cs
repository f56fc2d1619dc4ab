/*
 * Defines the second refrigerant numbering named by the EvoGasMQ attributes on e_EvoGas, plus the
 * EVO device identifiers and the packed EVO status bits.
 */
using System;
using static EllaLio.Core.EVO.e_EvoGas;
using static EllaLio.Core.EVO.e_EvoGasMQ;

namespace EllaLio.Core.EVO
{
    /// <summary>
    /// Numbered by position from R12 = 0 to R744 = 99 with no NONE member, so a default or zeroed
    /// field reads as R12. Values differ from e_EvoGas: R32 is 13 here and 4 there.
    /// </summary>
    public enum e_EvoGasMQ : byte
    {
        R12=0,
        R1234yf,
        R1234ze,
        R123,
        R125,
        R134a,
        R143A,
        R152a,
        R22,
        R227ea,
        R23,
        R245fa,
        R290,
        R32,
        R401A,
        R401B,
        R401C,
        R402A,
        R402B,
        R403A,
        R403B,
        R404A,
        R405A,
        R406A,
        R407A,
        R407B,
        R407C,
        R407D,
        R407E,
        R407F,
        R407H,
        R408A,
        R409A,
        R409B,
        R410A,
        R410B,
        R411A,
        R411B,
        R412A,
        R413A,
        R414A,
        R414B,
        R415A,
        R415B,
        R416A,
        R417A,
        R417C,
        R418A,
        R419A,
        R420A,
        R421A,
        R421B,
        R422A,
        R422B,
        R422C,
        R422D,
        R423A,
        R424A,
        R425A,
        R426A,
        R427A,
        R428A,
        R429A,
        R430A,
        R431A,
        R432A,
        R433A,
        R434A,
        R435A,
        R436A,
        R436B,
        R437A,
        R438A,
        R441A,
        R442A,
        R443A,
        R444A,
        R448A,
        R449A,
        R450A,
        R452A,
        R453A,
        R454B,
        R458A,
        R500,
        R501,
        R502,
        R503,
        R504,
        R507A,
        R508A,
        R508B,
        R509A,
        R510A,
        R512A,
        R513A,
        R600,
        R600a,
        R718,
        R744
    }

        /// <summary>
        /// e_EvoManufId and e_BleManufDevId have identical names and values, so a cast between them
        /// keeps the device, though as distinct types the cast is required. EVO_DEVICE_COUNT is 4.
        /// </summary>
        public enum e_EvoManufId : byte
        {
            EVO_DEVICE_NONE = 0x00,
            EVO_DEVICE_POVG02 = 0x01,
            EVO_DEVICE_SBT001 = 0x02,
            EVO_DEVICE_POFD02 = 0x03,
            EVO_DEVICE_COUNT
        }

        public enum e_BleManufDevId : byte
        {
            EVO_DEVICE_NONE = 0x00,
            EVO_DEVICE_POVG02 = 0x01,
            EVO_DEVICE_SBT001 = 0x02,
            EVO_DEVICE_POFD02 = 0x03,
            EVO_DEVICE_COUNT
        }
    /// <summary>
    /// Each status is one bit, so several can be set at once; for example, recording while
    /// vacuuming is e_Recording | e_Vacuuming = 3. e_Recording sits on bit 0, as
    /// e_ProbeStatus.e_Recording does.
    /// </summary>
    [Flags]
        public enum e_EvoStatus: byte
        {
            e_Recording         = 1 << 0,
            e_Vacuuming         = 1 << 1,
            e_Weighting         = 1 << 2,
            e_Tightness         = 1 << 3,
            e_Pt                = 1 << 4,
            e_Compensating      = 1 << 5,
            e_CompensatingFreezed = 1 << 6
        }
}
