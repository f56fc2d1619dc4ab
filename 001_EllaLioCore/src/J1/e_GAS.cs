/*
 * Numbers the J1 gas list from AIR = 0 to Gas_Vapours = 51, independently of the EVO gas enums;
 * R32, for example, is 14 here.
 */
using System;

namespace EllaLio.Core.J1 {
    public enum e_GAS: UInt16 {
        AIR = 0, 
        O2, 
        CO, 
        NO, 
        SO2, 
        NO2, 
        CxHy, 
        CO2IR, 
        H2S, 
        NH3, 
        H2, 
        CH4, 
        CO2, 
        R134a, 
        R32, 
        R410A, 
        R22, 
        R502, 
        R290, 
        R404A, 
        R407A, 
        R407C, 
        R407F, 
        R422,
        R422D, 
        R427A, 
        R434A, 
        R448A, 
        R449A, 
        R450A, 
        R452A, 
        R452B, 
        R454A, 
        R454B, 
        R454C, 
        R455A, 
        R507A, 
        R513A, 
        R514A, 
        R600, 
        R717, 
        R744, 
        R1234yf, 
        R1234ze, 
        CL2, 
        HCL, 
        HCN, 
        C2H6, 
        C3H8, 
        C4H10, 
        LPG, 
        Gas_Vapours, 
        GAS_MAX_AUTHORIZED, 
        /// <summary>
        /// GAS_MAX aliases GAS_MAX_AUTHORIZED at 52, so GAS_UNKNOWN is 53; with two names on one
        /// value, ToString may return either name.
        /// </summary>
        GAS_MAX = GAS_MAX_AUTHORIZED, 
        GAS_UNKNOWN
    };
}
