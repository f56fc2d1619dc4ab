/*
 * Enumerates 32-bit codes for the FL E, W and R cases across P1 to P8, numbered consecutively from
 * 1 to 0x18, with 0 as ERR_FL_NONE.
 */
using System;

namespace EllaLio.Core.J1 {
    [Flags]
    public enum e_FLASH_E_W_R_ERROR: UInt32 {
        ERR_FL_NONE=0x00000000,
        /// <summary>
        /// Values run E for P1–P4 (1–4), W (5–8) and R (9–0x0C), then E, W and R again for P5–P8
        /// (0x0D–0x18).
        /// </summary>
        ERRORE_FL_E_P1=0x00000001,
        ERRORE_FL_E_P2=0x00000002,
        ERRORE_FL_E_P3=0x00000003,
        ERRORE_FL_E_P4=0x00000004,
        ERRORE_FL_W_P1=0x00000005,
        ERRORE_FL_W_P2=0x00000006,
        ERRORE_FL_W_P3=0x00000007,
        ERRORE_FL_W_P4=0x00000008,
        ERRORE_FL_R_P1=0x00000009,
        ERRORE_FL_R_P2=0x0000000A,
        ERRORE_FL_R_P3=0x0000000B,
        ERRORE_FL_R_P4=0x0000000C,
        ERRORE_FL_E_P5=0x0000000D,
        ERRORE_FL_E_P6=0x0000000E,
        ERRORE_FL_E_P7=0x0000000F,
        ERRORE_FL_E_P8=0x00000010,
        ERRORE_FL_W_P5=0x00000011,
        ERRORE_FL_W_P6=0x00000012,
        ERRORE_FL_W_P7=0x00000013,
        ERRORE_FL_W_P8=0x00000014,
        ERRORE_FL_R_P5=0x00000015,
        ERRORE_FL_R_P6=0x00000016,
        ERRORE_FL_R_P7=0x00000017,
        ERRORE_FL_R_P8=0x00000018
    };
}
