namespace EllaLio.Core.K0.Data.Analyzer
{
    /// <summary>
    /// Alarm kinds by index. ALARM_TYPE_MAX equals the number of kinds (16), so it can size a
    /// per-alarm array. A new alarm goes just before it.
    /// </summary>
    public enum ALARM_TYPE_ENUM
    {
        /* Allarmi da K2 */
        ALARM_EMPTY = 0, /* Valore vuoto */
        ALARM_O2 = 1,/* O2  gas no dil */
        ALARM_CO = 2,/* CO  gas no dil */
        ALARM_NO = 3,/* NO  gas no dil */
        ALARM_NO2 = 4,/* NO2 gas no dil */
        ALARM_SO2 = 5,/* SO2 gas no dil */
        ALARM_CxHy = 6,/* HC  gas no dil */
        ALARM_H2S = 7,/* H2S gas no dil */
        ALARM_CO2IR = 8,/* CO2 gas no dil */

        ALARM_PdiffInt = 9,/* Pressione differenziale INT diluizione */
        ALARM_PlowInt = 10,/* Pressione bassa INT diluizione */

        ALARM_PlowExt = 11,/* Pressione bassa ext diluizione */

        ALARM_T1 = 12,/* T1 sonda di temperatura all interno - T_out ADC1 */
        ALARM_T2 = 13,   // T2 temperatura supporto gas
        ALARM_NH3 = 14,   // Allarme NH3 gas no dil
        ALARM_H2 = 15,   // Allarme H2 gas no dil

        ALARM_TYPE_MAX,
        ALARM_UNDEF = ALARM_TYPE_MAX
    }

    /// <summary>
    /// Fields available to the analysis view. The numeric order is relied on through
    /// ANALYSIS_LIST_MAX, so new fields go just before it.
    /// </summary>
    public enum ANALYSIS_LIST_ENUM
    {
        ANALYSIS_LIST_Empty = 0,
        ANALYSIS_LIST_GasO2, 					//   Accessibile
        ANALYSIS_LIST_GasCO2,					//   Accessibile
        ANALYSIS_LIST_Lambda,					//   Accessibile
        ANALYSIS_LIST_ExcAir,					//   Accessibile
        ANALYSIS_LIST_Tflue,					//   Accessibile
        ANALYSIS_LIST_Tair,						//   Accessibile
        ANALYSIS_LIST_dT,						//   Accessibile
        ANALYSIS_LIST_Qs,						//   Accessibile 
        ANALYSIS_LIST_Es,						//   Accessibile
        ANALYSIS_LIST_Ec,						//   Accessibile
        ANALYSIS_LIST_Et,						//   Accessibile
        ANALYSIS_LIST_Qs_HHV,
        ANALYSIS_LIST_Qt_HHV,
        ANALYSIS_LIST_Es_HHV,
        ANALYSIS_LIST_Ec_HHV,
        ANALYSIS_LIST_Et_HHV,
        ANALYSIS_LIST_Gas2,
        ANALYSIS_LIST_Gas3,
        ANALYSIS_LIST_Gas4,
        ANALYSIS_LIST_NOx,
        ANALYSIS_LIST_Gas2RefO2,
        ANALYSIS_LIST_Gas3RefO2,
        ANALYSIS_LIST_Gas4RefO2,
        ANALYSIS_LIST_NOxRefO2,
        ANALYSIS_LIST_Draft,					// v2.4.2       rho_aria variabile in funzione del draft     
        ANALYSIS_LIST_PI,						// v2.4.2       calcolato da NOx
        ANALYSIS_LIST_COAUTO,
        ANALYSIS_LIST_COAUTORefO2,
        ANALYSIS_LIST_P,                        // Speed [m/s]
        ANALYSIS_LIST_NOx_ppm,
        ANALYSIS_LIST_NOxRefO2_ppm,
        ANALYSIS_LIST_CO_EXT,                   // Concentrazione CO (rawdata) ext della cella
        ANALYSIS_LIST_Gas2_ppm,
        ANALYSIS_LIST_Gas3_ppm,
        ANALYSIS_LIST_Gas4_ppm,
        ANALYSIS_LIST_Gas2RefO2_ppm,
        ANALYSIS_LIST_Gas3RefO2_ppm,
        ANALYSIS_LIST_Gas4RefO2_ppm,

        ANALYSIS_LIST_MAX,

        /// <summary>
        /// Kept well above ANALYSIS_LIST_MAX, so it stays outside any range check against the
        /// limit.
        /// </summary>
        ANALYSIS_LIST_DUMMY = 0xFF
    }

    /// <summary>
    /// Report fields, printed in their numeric order in the XML and printed reports. Inserting a
    /// member changes both the print order and the numbers of every later member.
    /// </summary>
    public enum REPORT_LIST_ENUM
    {
        REPORT_LIST_Empty = 0,
        REPORT_LIST_GasO2, 					//   Accessibile
        REPORT_LIST_GasCO2,					//   Accessibile
        REPORT_LIST_Lambda,					//   Accessibile
        REPORT_LIST_ExcAir,					//   Accessibile
        REPORT_LIST_Tflue,					//   Accessibile
        REPORT_LIST_Tair,						//   Accessibile
        REPORT_LIST_dT,						//   Accessibile
        REPORT_LIST_Qs,						//   Accessibile 
        REPORT_LIST_Es,						//   Accessibile
        REPORT_LIST_Ec,						//   Accessibile
        REPORT_LIST_Et,						//   Accessibile
        REPORT_LIST_Qs_HHV,
        REPORT_LIST_Qt_HHV,
        REPORT_LIST_Es_HHV,
        REPORT_LIST_Ec_HHV,
        REPORT_LIST_Et_HHV,
        REPORT_LIST_Gas2,
        REPORT_LIST_Gas3,
        REPORT_LIST_Gas4,
        REPORT_LIST_NOx,
        REPORT_LIST_Gas2RefO2,
        REPORT_LIST_Gas3RefO2,
        REPORT_LIST_Gas4RefO2,
        REPORT_LIST_NOxRefO2,
        REPORT_LIST_Draft,					// v2.4.2       rho_aria variabile in funzione del draft     
        /// <summary>
        /// The report list has entries that the analysis list lacks (Smoke, COmax, Tflow, Pgas and
        /// others). Members with the same name therefore carry different numbers in the two enums
        /// and cannot be cast from one to the other.
        /// </summary>
        REPORT_LIST_Smoke,					//  Smoke solo per fumometro fusi CO_max
        REPORT_LIST_COmax,					//  CO_max solo per fumometro
        REPORT_LIST_Tflow,                  // Temperatura a valle della sensoristica fumi
        REPORT_LIST_Pgas,                   // Accessibile
        REPORT_LIST_Pitot,                  // Accessibile
        REPORT_LIST_ThermalPower,           // Accessibile 
        REPORT_LIST_I_ion,                  // Accessibile 
        REPORT_LIST_PI,						// v2.4.2       calcolato da NOx
        REPORT_LIST_COAUTO,
        REPORT_LIST_COAUTORefO2,
        REPORT_LIST_P,                      // Speed [m/s]
        REPORT_LIST_NOx_ppm,
        REPORT_LIST_NOxRefO2_ppm,
        REPORT_LIST_CO_EXT,                 // Concentrazione CO (rawdata) ext della cella
        REPORT_LIST_Gas2_ppm,
        REPORT_LIST_Gas3_ppm,
        REPORT_LIST_Gas4_ppm,
        REPORT_LIST_Gas2RefO2_ppm,
        REPORT_LIST_Gas3RefO2_ppm,
        REPORT_LIST_Gas4RefO2_ppm,
        REPORT_LIST_Ventilation,            // Accessibile
        /// <summary>
        /// Reset handling uses this as the limit, so new fields must go before it.
        /// </summary>
        REPORT_LIST_MAX,					    // Limiti per gestione reset

        REPORT_LIST_DUMMY = 0xFF
    } // Contiene l'ordine di stampa nel report XML e PRINT
}
