/*
 * Byte device-type ids 0 to 10, each EnumMember string being its decimal value. MAX_DEVID follows
 * at 11 as the count. Beagle is a second name for 6 declared after it, so it leaves the count
 * unchanged.
 */
using System.Runtime.Serialization;

namespace ApiService.Utility
{
    public enum e_DevId : byte
    {
        [EnumMember(Value = "0")] Tbd0,
        [EnumMember(Value = "1")] GG0315_CONTROLLER,
        [EnumMember(Value = "2")] DTD_THERMO,
        [EnumMember(Value = "3")] GIW01MR_CHRONO,
        [EnumMember(Value = "4")] GS001M_SWITCH,
        [EnumMember(Value = "5")] GS001M_RELE,
        [EnumMember(Value = "6")] GDMBX1R_BEAGLE,
        [EnumMember(Value = "7")] GasAnalyzer,
        [EnumMember(Value = "8")] GCW03MR_CHRONO,
        [EnumMember(Value = "9")] GFW01XZ,
        [EnumMember(Value = "10")] PersonalMonitors,

        MAX_DEVID, // keep last

        /// <summary>The name newer callers use for GDMBX1R_BEAGLE.</summary>
        Beagle = GDMBX1R_BEAGLE,
    };
}
