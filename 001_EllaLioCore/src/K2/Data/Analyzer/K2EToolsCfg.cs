/*
 * Defines the K2 measurement identifiers, the report item identifiers, and the enums for
 * serial-bus and gas-line settings. Most members take implicit sequential values, so a member's
 * number depends on everything declared above it, and inserting one renumbers all later members.
 * ANALYSIS_LIST_ENUM and REPORT_LIST_ENUM share names and values up to Draft (47) and then
 * diverge, so an index from one list cannot be reused in the other past that point. Several enums
 * also declare alias members that reuse an existing value instead of adding a new one.
 */
using System;

namespace EllaLio.Core.K2.Data.Analyzer;

/// <summary>
/// Stored as a byte, so every value must stay within 0 to 255. ANALYSIS_LIST_MAX currently reaches
/// 106 and DUMMY sits at 255.
/// </summary>
public enum ANALYSIS_LIST_ENUM : byte
{
    ANALYSIS_LIST_EMPTY = 0,
    ANALYSIS_LIST_GasO2,
    ANALYSIS_LIST_GasCO2,
    ANALYSIS_LIST_Lambda,
    ANALYSIS_LIST_ExcAir,

    ANALYSIS_LIST_Tflue,
    ANALYSIS_LIST_Tair,
    ANALYSIS_LIST_Taux,
    ANALYSIS_LIST_Tpeltier,
    ANALYSIS_LIST_Thead,
    ANALYSIS_LIST_Those,
    ANALYSIS_LIST_dT,

    ANALYSIS_LIST_Qs,           //Efficienza Sensibile
    ANALYSIS_LIST_Es,
    ANALYSIS_LIST_Ec,
    ANALYSIS_LIST_Et,           //Calori torale LHV

    ANALYSIS_LIST_Qs_HHV,       //Efficienza Sensibile
    ANALYSIS_LIST_Qt_HHV,       //Efficienza torale
    ANALYSIS_LIST_Es_HHV,
    ANALYSIS_LIST_Ec_HHV,
    ANALYSIS_LIST_Et_HHV,       //Calori totale HHV

    //  GASES
    ANALYSIS_LIST_Gas1,
    ANALYSIS_LIST_Gas2,
    ANALYSIS_LIST_Gas3,
    ANALYSIS_LIST_Gas4,
    ANALYSIS_LIST_Gas5,
    ANALYSIS_LIST_Gas6,
    ANALYSIS_LIST_Gas7,
    ANALYSIS_LIST_Gas8,
    ANALYSIS_LIST_Gas9,
    /// <summary>
    /// Gas1 to Gas9 take 21 to 29, and the three NDIR channels follow as 30 to 32. These twelve
    /// slots are listed in the same order as the names in the K2 SENS_GAS_ENUM.
    /// </summary>
    ANALYSIS_LIST_NDIR_CO2,
    ANALYSIS_LIST_NDIR_CO,
    ANALYSIS_LIST_NDIR_HC,

    ANALYSIS_LIST_NOx,

    /// <summary>
    /// Each RefO2 member sits exactly 13 above its plain counterpart: Gas1 is 21 and Gas1RefO2 is
    /// 34, NOx is 33 and NOxRefO2 is 46. That spacing holds only while both blocks keep the same
    /// length.
    /// </summary>
    ANALYSIS_LIST_Gas1RefO2,
    ANALYSIS_LIST_Gas2RefO2,
    ANALYSIS_LIST_Gas3RefO2,
    ANALYSIS_LIST_Gas4RefO2,
    ANALYSIS_LIST_Gas5RefO2,
    ANALYSIS_LIST_Gas6RefO2,
    ANALYSIS_LIST_Gas7RefO2,
    ANALYSIS_LIST_Gas8RefO2,
    ANALYSIS_LIST_Gas9RefO2,
    ANALYSIS_LIST_NDIR_CO2RefO2,
    ANALYSIS_LIST_NDIR_CORefO2,
    ANALYSIS_LIST_NDIR_HCRefO2,

    ANALYSIS_LIST_NOxRefO2,

    ANALYSIS_LIST_Draft,        //Canna Fumaria

    ANALYSIS_LIST_Tsen,         //Temp.sensore

    ANALYSIS_LIST_COAUTO,
    ANALYSIS_LIST_COAUTORefO2,

    ANALYSIS_LIST_FlowRate,          //Flow rate
    ANALYSIS_LIST_PI,            //Pitot Press h20
    ANALYSIS_LIST_P,             //Press mbar
    /// <summary>
    /// ProcInf and Pamb repeat the values of PI (52) and P (53). Because Pamb equals the last
    /// implicit value, NOx_ppm still continues at 54. An alias placed here that pointed further
    /// back would restart the count from that earlier value and collide with existing members.
    /// </summary>
    ANALYSIS_LIST_ProcInf = ANALYSIS_LIST_PI,
    ANALYSIS_LIST_Pamb = ANALYSIS_LIST_P,

    ANALYSIS_LIST_NOx_ppm,      //Parametro gia ppm - NOx
    ANALYSIS_LIST_NOxRefO2_ppm, //NOxRefO2

    ANALYSIS_LIST_VPitot,

    //  GASES-PPM
    ANALYSIS_LIST_Gas1_ppm,
    ANALYSIS_LIST_Gas2_ppm,
    ANALYSIS_LIST_Gas3_ppm,
    ANALYSIS_LIST_Gas4_ppm,
    ANALYSIS_LIST_Gas5_ppm,
    ANALYSIS_LIST_Gas6_ppm,
    ANALYSIS_LIST_Gas7_ppm,
    ANALYSIS_LIST_Gas8_ppm,
    ANALYSIS_LIST_Gas9_ppm,
    /// <summary>
    /// The ppm block has no NDIR_CO2 entry, so NDIR_CO_ppm (66) directly follows Gas9_ppm (65). The
    /// block holds 11 members rather than 12.
    /// </summary>
    ANALYSIS_LIST_NDIR_CO_ppm,
    ANALYSIS_LIST_NDIR_HC_ppm,

    //  GASES Ref. O2
    ANALYSIS_LIST_Gas1RefO2_ppm,
    ANALYSIS_LIST_Gas2RefO2_ppm,
    ANALYSIS_LIST_Gas3RefO2_ppm,
    ANALYSIS_LIST_Gas4RefO2_ppm,
    ANALYSIS_LIST_Gas5RefO2_ppm,
    ANALYSIS_LIST_Gas6RefO2_ppm,
    ANALYSIS_LIST_Gas7RefO2_ppm,
    ANALYSIS_LIST_Gas8RefO2_ppm,
    ANALYSIS_LIST_Gas9RefO2_ppm,
    /// <summary>
    /// The RefO2 ppm members run from 68 to 78, each 11 above its matching ppm member.
    /// </summary>
    ANALYSIS_LIST_NDIR_CORefO2_ppm,
    ANALYSIS_LIST_NDIR_HCRefO2_ppm,

    /// <summary>
    /// These three still occupy 79 to 81, so removing them would renumber every flow member below
    /// them.
    /// </summary>
    ANALYSIS_LIST_CarbonContent,        /* NOT USABLE: test condensing boiler "  (correction done without this parameter)" */
    ANALYSIS_LIST_NDIR_CO2_1,            /* NOT USABLE: test condensing boiler "CO2 (1) ##.##" */
    ANALYSIS_LIST_NDIR_CO2_2,            /* NOT USABLE: test condensing boiler "CO2 (2) ##.##" */

    /// <summary>
    /// Mass flow runs from Gas1MassFlow (82) to Gas12MassFlow (93), and volume flow from 94 to 105.
    /// Each block has twelve members, one per gas slot above.
    /// </summary>
    ANALYSIS_LIST_Gas1MassFlow,
    ANALYSIS_LIST_Gas2MassFlow,
    ANALYSIS_LIST_Gas3MassFlow,
    ANALYSIS_LIST_Gas4MassFlow,
    ANALYSIS_LIST_Gas5MassFlow,
    ANALYSIS_LIST_Gas6MassFlow,
    ANALYSIS_LIST_Gas7MassFlow,
    ANALYSIS_LIST_Gas8MassFlow,
    ANALYSIS_LIST_Gas9MassFlow,
    ANALYSIS_LIST_Gas10MassFlow,
    ANALYSIS_LIST_Gas11MassFlow,
    ANALYSIS_LIST_Gas12MassFlow,
    ANALYSIS_LIST_Gas1VolumeFlow,
    ANALYSIS_LIST_Gas2VolumeFlow,
    ANALYSIS_LIST_Gas3VolumeFlow,
    ANALYSIS_LIST_Gas4VolumeFlow,
    ANALYSIS_LIST_Gas5VolumeFlow,
    ANALYSIS_LIST_Gas6VolumeFlow,
    ANALYSIS_LIST_Gas7VolumeFlow,
    ANALYSIS_LIST_Gas8VolumeFlow,
    ANALYSIS_LIST_Gas9VolumeFlow,
    ANALYSIS_LIST_Gas10VolumeFlow,
    ANALYSIS_LIST_Gas11VolumeFlow,
    ANALYSIS_LIST_Gas12VolumeFlow,

    /// <summary>
    /// ANALYSIS_LIST_MAX is 106, one past the last flow member, and equals the number of sequential
    /// identifiers (0 to 105). DUMMY and the aliases below it lie outside that range.
    /// </summary>
    ANALYSIS_LIST_MAX,

    /// <summary>
    /// DUMMY is set explicitly to 255, the top of the byte range.
    /// </summary>
    ANALYSIS_LIST_DUMMY = 0xFF,

    /// <summary>
    /// CO2 and CoAuto are extra names for GasCO2 (2) and COAUTO (49) and add no new values.
    /// Enum.ToString on 2 or 49 may return either of the names that share that value.
    /// </summary>
    CO2 = ANALYSIS_LIST_GasCO2,
    CoAuto = ANALYSIS_LIST_COAUTO,
};



/// <summary>
/// Unlike ANALYSIS_LIST_ENUM, this list uses the default int type, though its DUMMY value is the
/// same 255.
/// </summary>
public enum REPORT_LIST_ENUM
{
    REPORT_LIST_EMPTY,
    REPORT_LIST_GasO2,
    REPORT_LIST_GasCO2,
    REPORT_LIST_Lambda,
    REPORT_LIST_ExcAir,
    REPORT_LIST_Tflue,
    REPORT_LIST_Tair,
    REPORT_LIST_Taux,
    REPORT_LIST_Tpeltier,
    REPORT_LIST_Thead,
    REPORT_LIST_Those,
    REPORT_LIST_dT,
    REPORT_LIST_Qs,
    REPORT_LIST_Es,
    REPORT_LIST_Ec,
    REPORT_LIST_Et,
    REPORT_LIST_Qs_HHV,
    REPORT_LIST_Qt_HHV,
    REPORT_LIST_Es_HHV,
    REPORT_LIST_Ec_HHV,
    REPORT_LIST_Et_HHV,
    REPORT_LIST_Gas1,
    REPORT_LIST_Gas2,
    REPORT_LIST_Gas3,
    REPORT_LIST_Gas4,
    REPORT_LIST_Gas5,
    REPORT_LIST_Gas6,
    REPORT_LIST_Gas7,
    REPORT_LIST_Gas8,
    REPORT_LIST_Gas9,
    REPORT_LIST_NDIR_CO2,
    REPORT_LIST_NDIR_CO,
    REPORT_LIST_NDIR_HC,
    REPORT_LIST_NOx,

    REPORT_LIST_Gas1RefO2,
    REPORT_LIST_Gas2RefO2,
    REPORT_LIST_Gas3RefO2,
    REPORT_LIST_Gas4RefO2,
    REPORT_LIST_Gas5RefO2,
    REPORT_LIST_Gas6RefO2,
    REPORT_LIST_Gas7RefO2,
    REPORT_LIST_Gas8RefO2,
    REPORT_LIST_Gas9RefO2,
    REPORT_LIST_NDIR_CO2RefO2,
    REPORT_LIST_NDIR_CORefO2,
    REPORT_LIST_NDIR_HCRefO2,

    REPORT_LIST_NOxRefO2,

    REPORT_LIST_Draft,
    /// <summary>
    /// Smoke takes 48, where the analysis list has Tsen. From here on the two lists number
    /// differently, and this list carries items such as COmax, Pgas and ThermalPower that have no
    /// analysis counterpart.
    /// </summary>
    REPORT_LIST_Smoke,

    REPORT_LIST_COmax,          //Option     -slow
    REPORT_LIST_Tflow,          //  -slow
    REPORT_LIST_Pgas,            // - 24/09/03
    REPORT_LIST_Pitot,           // - 24/09/03

    REPORT_LIST_ThermalPower,   //Option     -map
    REPORT_LIST_I_ion,           // - 24/09/03

    /// <summary>
    /// Tsen is 55 here, against 48 in the analysis list.
    /// </summary>
    REPORT_LIST_Tsen,           // - 28/12/04

    REPORT_LIST_COAUTO,
    REPORT_LIST_COAUTORefO2,

    REPORT_LIST_FlowRate,          //Flow rate
    REPORT_LIST_PI,            //Pitot Press H20 mm
    REPORT_LIST_P,             //Press mbar

    REPORT_LIST_NOx_ppm,       //Parametro gia ppm - NOx
    REPORT_LIST_NOxRefO2_ppm,  // NOxRefO2

    //  GASES-PPM
    REPORT_LIST_Gas1_ppm,
    REPORT_LIST_Gas2_ppm,
    REPORT_LIST_Gas3_ppm,
    REPORT_LIST_Gas4_ppm,
    REPORT_LIST_Gas5_ppm,
    REPORT_LIST_Gas6_ppm,
    REPORT_LIST_Gas7_ppm,
    REPORT_LIST_Gas8_ppm,
    REPORT_LIST_Gas9_ppm,
    /// <summary>
    /// As in the analysis list, NDIR_CO2 has no ppm entry; the ppm block spans 63 to 73.
    /// </summary>
    REPORT_LIST_NDIR_CO_ppm,
    REPORT_LIST_NDIR_HC_ppm,

    //  GASES Ref. O2
    REPORT_LIST_Gas1RefO2_ppm,
    REPORT_LIST_Gas2RefO2_ppm,
    REPORT_LIST_Gas3RefO2_ppm,
    REPORT_LIST_Gas4RefO2_ppm,
    REPORT_LIST_Gas5RefO2_ppm,
    REPORT_LIST_Gas6RefO2_ppm,
    REPORT_LIST_Gas7RefO2_ppm,
    REPORT_LIST_Gas8RefO2_ppm,
    REPORT_LIST_Gas9RefO2_ppm,
    REPORT_LIST_NDIR_CORefO2_ppm,
    REPORT_LIST_NDIR_HCRefO2_ppm,

    REPORT_LIST_Carbon_Content,         /* not usable on report test pooints: test condensing boiler "CARBON CONTENT(6.62)" */
    REPORT_LIST_NDIR_CO2_1,              /* not usable on report test pooints: test condensing boiler "CO2 (1)(##.##)%" */
    REPORT_LIST_NDIR_CO2_2,              /* not usable on report test pooints: test condensing boiler "CO2 (2)(#.##)%" */


    /// <summary>
    /// Flow items run from 88 to 99 for mass and 100 to 111 for volume. Their last three slots are
    /// named after the NDIR channels, where the analysis list uses Gas10 to Gas12.
    /// </summary>
    REPORT_LIST_MassFlow_Gas1,
    REPORT_LIST_MassFlow_Gas2,
    REPORT_LIST_MassFlow_Gas3,
    REPORT_LIST_MassFlow_Gas4,
    REPORT_LIST_MassFlow_Gas5,
    REPORT_LIST_MassFlow_Gas6,
    REPORT_LIST_MassFlow_Gas7,
    REPORT_LIST_MassFlow_Gas8,
    REPORT_LIST_MassFlow_Gas9,
    REPORT_LIST_MassFlow_NDIR_CO2,
    REPORT_LIST_MassFlow_NDIR_CO,
    REPORT_LIST_MassFlow_NDIR_HC,

    REPORT_LIST_VolumeFlow_Gas1,
    REPORT_LIST_VolumeFlow_Gas2,
    REPORT_LIST_VolumeFlow_Gas3,
    REPORT_LIST_VolumeFlow_Gas4,
    REPORT_LIST_VolumeFlow_Gas5,
    REPORT_LIST_VolumeFlow_Gas6,
    REPORT_LIST_VolumeFlow_Gas7,
    REPORT_LIST_VolumeFlow_Gas8,
    REPORT_LIST_VolumeFlow_Gas9,
    REPORT_LIST_VolumeFlow_NDIR_CO2,
    REPORT_LIST_VolumeFlow_NDIR_CO,
    REPORT_LIST_VolumeFlow_NDIR_HC,

    /// <summary>
    /// REPORT_LIST_MAX is 112.
    /// </summary>
    REPORT_LIST_MAX,

    REPORT_LIST_DUMMY = 0xFF
};



/// <summary>
/// Byte-sized: FAMILY_FREE is 0 and FAMILY_GENERIC is last at 8.
/// </summary>
public enum MODBUS_FAMILY_ENUM : byte
{
    FAMILY_FREE,
    FAMILY_GAS,
    FAMILY_SOLAR,
    FAMILY_CLIMATIC,
    FAMILY_RADIO,
    FAMILY_THERMOSTAT,
    FAMILY_INSTRUMENT,
    FAMILY_ANALIZER
    ,FAMILY_GENERIC
};
/// <summary>
/// Members are indices 0 to 5, not rates. MODBUS_BAUD_9600 is 3, so a value has to be mapped before
/// it can serve as a numeric baud rate, and MAX (6) is the first index past the valid ones.
/// </summary>
public enum MODBUS_BAUD_ENUM : byte
{
    MODBUS_BAUD_1200,
    MODBUS_BAUD_2400,
    MODBUS_BAUD_4800,
    MODBUS_BAUD_9600,
    MODBUS_BAUD_19200,
    MODBUS_BAUD_38400,
    MODBUS_BAUD_MAX
};
/// <summary>
/// Values follow the declaration order, so MARK is 0 and NONE is 3.
/// </summary>
public enum MODBUS_PARITY_ENUM : byte
{
    MODBUS_PARITY_MARK,
    MODBUS_PARITY_EVEN,
    MODBUS_PARITY_ODD,
    MODBUS_PARITY_NONE
};
[Obsolete("UNUSED")]
public enum MODBUS_BIT_ENUM : byte
{
    MODBUS_7BIT,
    MODBUS_8BIT
};
[Obsolete("UNUSED")]
public enum MODBUS_MODE_ENUM : byte
{
    MODBUS_MODE_ASCII,
    MODBUS_MODE_RTU
};

/// <summary>
/// The first five values are fixed explicitly at 0 to 4, and GAS_LINE_MAX follows at 5. Every name
/// after MAX is an alias of one of those five.
/// </summary>
public enum GAS_LINE_ENUM : byte
{
    GAS_LINE_OFF          = 0x00,
    GAS_LINE_L1           = 0x01,
    GAS_LINE_L2           = 0x02,
    GAS_LINE_AUTO         = 0x03,	/* ONLY TO ASK REPORT THE AUTO LINE FIX */
    GAS_LINE_DATALOGGER   = 0x04, /*seleziona line 1 e 2 in ciclo */
    GAS_LINE_MAX,
    MODE_NONE = GAS_LINE_OFF,
    MODE_PROBE_1 = GAS_LINE_L1,
    MODE_PROBE_2 = GAS_LINE_L2,
    /// <summary>
    /// The aliases for 3 and 4 differ across groups. MODE_PROBE_3, LINE_ALL, ESBU2 and Switch all
    /// mean 3, while L3, LINE_1_2, Both and GAS_LINE_T mean 4. Two aliases of one value cannot both
    /// be case labels in the same switch.
    /// </summary>
    MODE_PROBE_3 = GAS_LINE_AUTO,
    MODE_PROBE_4 = GAS_LINE_DATALOGGER,
    LINE_1 = GAS_LINE_L1,
    LINE_2 = GAS_LINE_L2,
    LINE_ALL = GAS_LINE_AUTO,
    LINE_1_2 = GAS_LINE_DATALOGGER,
    L1 = GAS_LINE_L1,
    L2 = GAS_LINE_L2,
    L3 = GAS_LINE_DATALOGGER,
    Line1 = GAS_LINE_L1,
    Line2 = GAS_LINE_L2,
    Both = GAS_LINE_DATALOGGER,
    GAS_LINE_T = GAS_LINE_DATALOGGER,
    ESBU2 = GAS_LINE_AUTO,
    Switch = GAS_LINE_AUTO
};

/// <summary>
/// LIMIT_MANUAL is 0 and LIMIT_AUTO is 1.
/// </summary>
public enum LIMIT_SEL_ENUM : byte
{
    LIMIT_MANUAL,
    LIMIT_AUTO
};
