/*
 * Lists the K6 measurement and report identifiers as int enums numbered implicitly from zero. The
 * two lists agree through Draft (31) and diverge at 32, where the analysis list has PI and the
 * report list has Smoke. Both reuse K2 member names with different values, so identifiers from the
 * two namespaces are not interchangeable.
 */
namespace EllaLio.Core.K6.Data.Analyzer;

public enum ANALYSIS_LIST_ENUM
{
    ANALYSIS_LIST_EMPTY = 0,
    ANALYSIS_LIST_GasO2,
    ANALYSIS_LIST_GasCO2,
    ANALYSIS_LIST_Lambda,
    ANALYSIS_LIST_ExcAir,

    ANALYSIS_LIST_Tflue,
    ANALYSIS_LIST_Tair,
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

    /// <summary>
    /// The six gas slots run from 17 to 22, against Gas1 at 21 in K2, which also lists Taux to
    /// Those. NOx follows at 23.
    /// </summary>
    ANALYSIS_LIST_NOx,

    /// <summary>
    /// Each RefO2 member sits 7 above its plain counterpart: Gas1 17 to 24, NOx 23 to 30.
    /// </summary>
    ANALYSIS_LIST_Gas1RefO2,
    ANALYSIS_LIST_Gas2RefO2,
    ANALYSIS_LIST_Gas3RefO2,
    ANALYSIS_LIST_Gas4RefO2,
    ANALYSIS_LIST_Gas5RefO2,
    ANALYSIS_LIST_Gas6RefO2,

    ANALYSIS_LIST_NOxRefO2,

    ANALYSIS_LIST_Draft,        //Canna Fumaria

    ANALYSIS_LIST_PI,           //Pressione Atmosferica
    ANALYSIS_LIST_COAUTO,
    ANALYSIS_LIST_COAUTORefO2,
    ANALYSIS_LIST_P,             //Press mbar

    ANALYSIS_LIST_NOx_ppm,      //Parametro gia ppm - NOx
    ANALYSIS_LIST_NOxRefO2_ppm, //NOxRefO2

    /// <summary>
    /// CO_EXT is 38 and has no K2 counterpart; it moves the ppm block to start at 39.
    /// </summary>
    ANALYSIS_LIST_CO_EXT,

    //  GASES-PPM
    ANALYSIS_LIST_Gas1_ppm,
    ANALYSIS_LIST_Gas2_ppm,
    ANALYSIS_LIST_Gas3_ppm,
    ANALYSIS_LIST_Gas4_ppm,
    ANALYSIS_LIST_Gas5_ppm,
    ANALYSIS_LIST_Gas6_ppm,

    //  GASES Ref. O2
    ANALYSIS_LIST_Gas1RefO2_ppm,
    ANALYSIS_LIST_Gas2RefO2_ppm,
    ANALYSIS_LIST_Gas3RefO2_ppm,
    ANALYSIS_LIST_Gas4RefO2_ppm,
    ANALYSIS_LIST_Gas5RefO2_ppm,
    ANALYSIS_LIST_Gas6RefO2_ppm,

    /// <summary>
    /// ANALYSIS_LIST_MAX is 51, one past Gas6RefO2_ppm (50).
    /// </summary>
    ANALYSIS_LIST_MAX,
    ANALYSIS_LIST_DUMMY = 0xFF,

};


public enum REPORT_LIST_ENUM
{
    REPORT_LIST_Empty,
    REPORT_LIST_GasO2,
    REPORT_LIST_GasCO2,
    REPORT_LIST_Lambda,
    REPORT_LIST_ExcAir,
    REPORT_LIST_Tflue,
    REPORT_LIST_Tair,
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
    REPORT_LIST_NOx,

    REPORT_LIST_Gas1RefO2,
    REPORT_LIST_Gas2RefO2,
    REPORT_LIST_Gas3RefO2,
    REPORT_LIST_Gas4RefO2,
    REPORT_LIST_Gas5RefO2,
    REPORT_LIST_Gas6RefO2,

    REPORT_LIST_NOxRefO2,
    REPORT_LIST_Draft,
    /// <summary>
    /// Smoke takes 32, where the analysis list has PI. From here on the report list numbers its
    /// items independently, ending at REPORT_LIST_MAX (58).
    /// </summary>
    REPORT_LIST_Smoke,

    REPORT_LIST_COmax,           //Option     -slow
    REPORT_LIST_Tflow,         //  -slow
    REPORT_LIST_Pgas,           // - 24/09/03
    REPORT_LIST_Pitot,          // - 24/09/03

    REPORT_LIST_ThermalPower,  //Option     -map
    REPORT_LIST_I_ion,          // - 24/09/03

    /// <summary>
    /// PI is 39 here, against 32 in the analysis list.
    /// </summary>
    REPORT_LIST_PI,            //Pressione Atmosferica

    REPORT_LIST_COAUTO,
    REPORT_LIST_COAUTORefO2,
    REPORT_LIST_P,             //Press mbar

    REPORT_LIST_NOx_ppm,       //Parametro gia ppm - NOx
    REPORT_LIST_NOxRefO2_ppm,  // NOxRefO2

    REPORT_LIST_CO_EXT,

    //  GASES-PPM
    REPORT_LIST_Gas1_ppm,
    REPORT_LIST_Gas2_ppm,
    REPORT_LIST_Gas3_ppm,
    REPORT_LIST_Gas4_ppm,
    REPORT_LIST_Gas5_ppm,
    REPORT_LIST_Gas6_ppm,

    //  GASES Ref. O2
    REPORT_LIST_Gas1RefO2_ppm,
    REPORT_LIST_Gas2RefO2_ppm,
    REPORT_LIST_Gas3RefO2_ppm,
    REPORT_LIST_Gas4RefO2_ppm,
    REPORT_LIST_Gas5RefO2_ppm,
    REPORT_LIST_Gas6RefO2_ppm,

    REPORT_LIST_MAX,

    REPORT_LIST_DUMMY = 0xFF
};
