/*
 * Lists 16-bit command codes. They cluster around 0x0000–0x0007, 0x0059–0x0063 and 0x00DA–0x00E0,
 * with gaps, so a raw value in a gap maps to no named command and Enum.IsDefined returns false for
 * it.
 */
using System;

namespace EllaLio.Core.J1 {
    public enum e_CALIBCMD : UInt16 {
        CMD_NONE=0x0000,
        CMD_CALDATA=0x0001,
        CMD_CALDATAONSITE=0x0002,
        CMD_AUTOZERO=0x0003,
        CMD_OFF=0x0004,
        CMD_DELETE_CAL=0x0005,
        CMD_DELETE_CALONSITE=0x0006,
        CMD_STOP_AUTOZERO=0x0007,
        CMD_POLLUTE_FLASH_PAGE_1=0x0059,
        CMD_BOOTLOADER=0x005A,
        CMD_REBOOT=0x005B,
        CMD_POLLUTE_FLASH_PAGE_5=0x0060,
        CMD_CAL_ZERO_DEL=0x0062,
        CMD_CAL_ZERO=0x0063,
        DEF_5SFF=0x00DA,
        DEF_4OXLL=0x00DB,
        DEF_5SC=0x00DC,
        DEF_5NF=0x00DD,
        DEF_5ND=0x00DE,
        DEF_A5F=0x00DF,
        DEF_A5FP=0x00E0
    };
}
