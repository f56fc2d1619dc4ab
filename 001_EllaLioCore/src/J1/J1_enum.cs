/*
 * Defines the one-byte sensor model codes, the one-byte sensor technology codes and the two-byte
 * unit codes. Each list ends with a MAX member one past its last real value, and separate members
 * mark codes that are not recognised.
 */
namespace EllaLio.Core.J1
{
    /// <summary>
    /// Real codes run without gaps from 0x00 to 0x36, so MODEL_MAX (0x37) is an exclusive bound.
    /// Codes 0x00 to 0x20 match SensorModel in K1, and an unknown code maps to 0xFF rather than to
    /// MODEL_MAX.
    /// </summary>
    public enum e_MODELf : byte
    {
        MODEL_5FO = 0x00,
        MODEL_A5F = 0x01,
        MODEL_5NF = 0x02,
        MODEL_O2C2 = 0x03,
        MODEL_O2C3 = 0x04,
        MODEL_5SFF = 0x05,
        MODEL_5ND = 0x06,
        MODEL_5F = 0x07,
        MODEL_5MF = 0x08,
        MODEL_NP17 = 0x09,
        MODEL_COCX = 0x0a,
        MODEL_HCO2 = 0x0b,
        MODEL_INP20CO2T = 0x0c,
        MODEL_INP20CO2P = 0x0d,
        MODEL_INP20CO2V = 0x0e,
        MODEL_TGS2611 = 0x0f,
        MODEL_H2SA1 = 0x10,
        MODEL_LUM6511_CO2 = 0x11,
        MODEL_LUM6511_CO = 0x12,
        MODEL_LUM6511_CH4 = 0x13,
        MODEL_NO_AE = 0x14,
        MODEL_LFO2_A4 = 0x15,
        MODEL_4OXLL = 0x16,
        MODEL_O2M_100 = 0x17,
        MODEL_S_4OX = 0x18,
        MODEL_COAX = 0x19,
        MODEL_GS_4NH3_300 = 0x1a,
        MODEL_O2A2NI = 0x1b,
        MODEL_GS_4COF = 0x1c,
        MODEL_GS_4NO = 0x1d,
        MODEL_NE4_NO = 0x1e,
        MODEL_NO_A1 = 0x1f,
        MODEL_4OXV = 0x20,
        MODEL_5SC = 0x21,
        MODEL_MSH_P_HC = 0x22,
        MODEL_INP20CH4V = 0x23,
        MODEL_GS_A5CO = 0x24,
        MODEL_4HYT = 0x25,
        /// <summary>
        /// Any use of this member raises a compile-time warning, but it still holds 0x26, so the
        /// codes after it keep their numbers.
        /// </summary>
        [System.Obsolete]
        MODEL_H2SAE = 0x26,
        MODEL_NT_NH3_PL300 = 0x27,
        MODEL_A5F_PLUS = 0x28,
        MODEL_H23E = 0x29,
        MODEL_WSGSSRH_1XD = 0x2A,
        MODEL_WSGSMH_410D = 0x2B,
        MODEL_SB_42A_00 = 0x2C,
        MODEL_NAP_56A = 0x2D,
        MODEL_WSGSGS_4CO = 0x2E,
        MODEL_WSGSCO_AF = 0x2F,
        MODEL_WSGS2112B20 = 0x30,
        MODEL_AACSE50SS = 0x31,
        MODEL_AACSE67SS = 0x32,
        MODEL_AACSE70SS = 0x33,
        MODEL_WSGSCTL4 = 0x34,
        MODEL_WSGSGS_4NH3 = 0x35,
        MODEL_WSGSGS_4H2S1 = 0x36,

        /* -------------------------------- */
        // Limite
        MODEL_MAX = 0x37,
        // In caso di invio codice ignoto:
        MODEL_INVALID = 0xFF,
    }

    /// <summary>
    /// Here the invalid marker is 0x06, right after TYPE_MAX, not 0xFF as in e_MODELf.
    /// </summary>
    public enum e_TYPEf : byte
    {
        TYPE_EC = 0x00,                 // Electrochemical sensor
        TYPE_PELLISTORE = 0x01,         // Pellistore sensor
        TYPE_SINGLE_BAND = 0x02,        // Single-band IR sensor
        TYPE_DUAL_BAND = 0x03,          // Dual-band IR sensor
        TYPE_SEMICONDUCTOR = 0x04,      // Semiconductor sensor
        TYPE_MAX = 0x05,                // Limite
        TYPE_INVALID = 0x06,            // In caso di invio codice ignoto
    }

    /// <summary>
    /// Each group starts at its own base and ends with an exclusive _MAX. For example, pressure
    /// covers 0x18 to 0x1e and UNIT_PRESS_MAX is 0x1f, so a pressure check is 0x18 &lt;= v &lt;
    /// 0x1f. The values between one group's MAX and the next base are unused.
    /// </summary>
    public enum e_UNIT : ushort
    {
        // TEMPO
        UNIT_TIME_s = 0x0000,
        UNIT_TIME_min = 0x0001,
        UNIT_TIME_h = 0x0002,
        UNIT_TIME_MAX = 0x0003,

        // CONCENTRAZIONE E GAS
        UNIT_GAS_ppm = 0x0008,
        UNIT_GAS_mg_m3 = 0x0009,
        UNIT_GAS_mg_kWh = 0x000a,
        UNIT_GAS_g_GJ = 0x000b,
        UNIT_GAS_g_m3 = 0x000c,
        UNIT_GAS_g_kWh = 0x000d,
        UNIT_GAS_pct = 0x000e,
        UNIT_GAS_ng_J = 0x000f,
        UNIT_GAS_MAX = 0x0010,

        // PRESSIONE
        UNIT_PRESS_hPa = 0x0018,    // Grandezza superata
        UNIT_PRESS_Pa = 0x0019,
        UNIT_PRESS_mbar = 0x001a,
        UNIT_PRESS_mmH2O = 0x001b,
        UNIT_PRESS_mmHg = 0x001c,
        UNIT_PRESS_inH2O = 0x001d,
        UNIT_PRESS_psi = 0x001e,
        UNIT_PRESS_MAX = 0x001f,

        // TEMPERATURA
        UNIT_TEMP_oC = 0x0028,      // Grandezza superata
        UNIT_TEMP_oF = 0x0029,
        UNIT_TEMP_MAX = 0x002A,

        // ALTITUDINE
        UNIT_ALTITUDE_m = 0x0030,
        UNIT_ALTITUDE_ft = 0x0031,
        UNIT_ALTITUDE_MAX = 0x0032,

        // velocit scorimento fumi
        UNIT_VELOCITY_m_s = 0x0033,
        UNIT_VELOCITY_km_h = 0x0034,
        UNIT_VELOCITY_fpm = 0x0035,
        UNIT_VELOCITY_mph = 0x0036,
        UNIT_VELOCITY_MAX = 0x0037,
    };
}
