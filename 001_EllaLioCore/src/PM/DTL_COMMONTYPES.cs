using System;

namespace EllaLio.Core.PM;

/// <summary>
/// Enumerazione della tipologica di combustibile
/// </summary>
public enum e_COMB : byte       // PROTOTYPE
{
    TYPE_COMB_INVALID = 0,      // Tipo di combustibile non definito
    TYPE_COMB_ACETONE = 23,     // Acetone
    TYPE_COMB_ACETILENE = 24,   // Gas Acetilene
    TYPE_COMB_N_BUTANO = 25,    // n-Butano
    TYPE_COMB_CICLOESANO = 26,  // Ciclo-esano
    TYPE_COMB_N_EPTANO = 27,    // n-Eptano
    TYPE_COMB_ETANOLO = 28,     // Etanolo
    TYPE_COMB_BENZINA = 29,     // Benzina
    TYPE_COMB_N_ESANO = 30,     // n-Esano
    TYPE_COMB_IDROGENO = 31,    // Idrogeno
    TYPE_COMB_ISOPR_ALCOL = 32, // Isopropil-Alcol
    TYPE_COMB_METANO = 33,      // Methano
    TYPE_COMB_METANOLO = 34,    // Methanolo
    TYPE_COMB_MEK = 35,         // M.E.K. (Metil-Etil-Chetone)
    TYPE_COMB_N_PENTANO = 36,   // n-Pentano
    TYPE_COMB_PROPANO = 37,     // Propano
    TYPE_COMB_TOLUENE = 38,     // Toluene
    TYPE_COMB_N_OTTANO = 39,    // n-Ottano
    TYPE_COMB_OSSIDO_CARBONIO = 40, // CO
    TYPE_COMB_ETILE_ACETATO = 41,   // Etile Acetato
    TYPE_COMB_XILENE = 42,      // Xilene
    TYPE_COMB_ETERE = 43,       // Etere
    TYPE_COMB_ETILENE = 44,     // Etilene
    TYPE_COMB_ISOBUTANO = 45,   // Isobutano
    TYPE_COMB_NONANO = 46,      // Nonano
    /// <summary>
    /// Kept in the fuel list although it names a sensor type, so code 47 may appear where a fuel is
    /// expected.
    /// </summary>
    TYPE_COMB_METANO5 = 47,     // METHANO5 (Tiphe of sensor, not fuel!)
    TYPE_COMB_R290 = 48,        // R290
    TYPE_COMB_MAX = 100,        // Numero massimo di combustibili selezionabili

}

/// <summary>
/// Tipi di dato da richiedere nelle funzioni ADC Lib.Transport
/// </summary>
public enum e_ADC : byte
{
    ADC_SEN_1 = 0,      //=> Sensor #1
    ADC_SEN_2,          //=> Sensor #2
    ADC_SEN_3,          //=> Sensor #3
    ADC_SEN_4,          //=> Sensor #4
    ADC_SEN_5,          //=> Sensor #5
    ADC_VBAT,           //=> Battery voltage
    ADC_FREE_1,         //=> Ingresso inutilizzato
    ADC_FREE_2,         //=> Ingresso inutilizzato
    ADC_NTC,            //=> Termistore di frontalino
    ADC_HW_CFG,         //=> Identificativo dimensionale analizzatore (valore fisso)

    ADC_MAX,            //=> Numero massimo di tipologie di richiesta

    ADC_INVALID = 0xFF  //=> Tipologia di dato non valida
}

/// <summary>
/// MEASURE CHANGE EVENT constructor
/// </summary>
public enum e_EVENT_MU_CHANGED_TYPE : byte
{
    EVENT_MU_CHANGED_PPM_S1 = 0,    //=> Cambio misura ppm S1
    EVENT_MU_CHANGED_PPM_S2,        //=> Cambio misura ppm S2
    EVENT_MU_CHANGED_PPM_S3,        //=> Cambio misura ppm S3
    EVENT_MU_CHANGED_PPM_S4,        //=> Cambio misura ppm S4
    EVENT_MU_CHANGED_PPM_S5,        //=> Cambio misura ppm S5

    EVENT_MU_CHANGED_PVOL_S1,       //=> Cambio misura %vol S1
    EVENT_MU_CHANGED_PVOL_S2,       //=> Cambio misura %vol S2
    EVENT_MU_CHANGED_PVOL_S3,       //=> Cambio misura %vol S3
    EVENT_MU_CHANGED_PVOL_S4,       //=> Cambio misura %vol S4
    EVENT_MU_CHANGED_PVOL_S5,       //=> Cambio misura %vol S5

    EVENT_MU_CHANGED_PLEL_S1,       //=> Cambio misura %lel S1
    EVENT_MU_CHANGED_PLEL_S2,       //=> Cambio misura %lel S2
    EVENT_MU_CHANGED_PLEL_S3,       //=> Cambio misura %lel S3
    EVENT_MU_CHANGED_PLEL_S4,       //=> Cambio misura %lel S4
    EVENT_MU_CHANGED_PLEL_S5,       //=> Cambio misura %lel S5

    EVENT_MU_CHANGED_MGM3_S1,       //=> Cambio misura mg/m3 S1
    EVENT_MU_CHANGED_MGM3_S2,       //=> Cambio misura mg/m3 S2
    EVENT_MU_CHANGED_MGM3_S3,       //=> Cambio misura mg/m3 S3
    EVENT_MU_CHANGED_MGM3_S4,       //=> Cambio misura mg/m3 S4
    EVENT_MU_CHANGED_MGM3_S5,       //=> Cambio misura mg/m3 S5

    EVENT_MU_CHANGED_MAX
}

/// <summary>
/// ALARM CHANGED EVENT constructor
/// </summary>
public enum e_EVENT_ALARM_CHANGED_TYPE : byte
{
    EVENT_ALARM_CHANGED_LOW_S1 = 0, //=> Cambio allarme LOW S1
    EVENT_ALARM_CHANGED_LOW_S2,     //=> Cambio allarme LOW S2
    EVENT_ALARM_CHANGED_LOW_S3,     //=> Cambio allarme LOW S3
    EVENT_ALARM_CHANGED_LOW_S4,     //=> Cambio allarme LOW S4
    EVENT_ALARM_CHANGED_LOW_S5,     //=> Cambio allarme LOW S5

    EVENT_ALARM_CHANGED_HIGH_S1,    //=> Cambio allarme HIGH S1
    EVENT_ALARM_CHANGED_HIGH_S2,    //=> Cambio allarme HIGH S2
    EVENT_ALARM_CHANGED_HIGH_S3,    //=> Cambio allarme HIGH S3
    EVENT_ALARM_CHANGED_HIGH_S4,    //=> Cambio allarme HIGH S4
    EVENT_ALARM_CHANGED_HIGH_S5,    //=> Cambio allarme HIGH S5

    EVENT_ALARM_CHANGED_STEL_S1,    //=> Cambio allarme STEL S1
    EVENT_ALARM_CHANGED_STEL_S2,    //=> Cambio allarme STEL S2
    EVENT_ALARM_CHANGED_STEL_S3,    //=> Cambio allarme STEL S3
    EVENT_ALARM_CHANGED_STEL_S4,    //=> Cambio allarme STEL S4
    EVENT_ALARM_CHANGED_STEL_S5,    //=> Cambio allarme STEL S5

    EVENT_ALARM_CHANGED_TWA_S1,     //=> Cambio allarme TWA S1
    EVENT_ALARM_CHANGED_TWA_S2,     //=> Cambio allarme TWA S2
    EVENT_ALARM_CHANGED_TWA_S3,     //=> Cambio allarme TWA S3
    EVENT_ALARM_CHANGED_TWA_S4,     //=> Cambio allarme TWA S4
    EVENT_ALARM_CHANGED_TWA_S5,     //=> Cambio allarme TWA S5

    EVENT_ALARM_CHANGED_MAX
}

/// <summary>
/// Constructing of an EVENT INFO for PM
/// </summary>
public enum e_EVENT_TYPE : byte
{
    EVENT_TYPE_NULL = 0,    //=> Nullo
    EVENT_TYPE_MEASURE,     //=> Measure Unit Changed
    EVENT_TYPE_ALARM,       //=> Alarm Changed
    EVENT_TYPE_ERROR,       //=> Generic Error Detected !
    EVENT_TYPE_NOTIFY,      //=> Generic Notify

    EVENT_TYPE_MAX,

    EVENT_TYPE_INVALID = 0xFF
}

/// <summary>
/// Stato di taratura del dispositivo
/// </summary>
public enum e_CalibStatus : byte
{
    CALIB_STATUS_OK = 0,    //=> Stato OK
    CALIB_STATUS_NOK,       //=> Stato NOK

    CALIB_STATUS_INVALID = 0xFF
}

/// <summary>
/// Attiva o disattiva le opzioni di allarme
/// </summary>
[Flags]
public enum e_ALARMENABLE : byte
{
    Min = 0x01,    //=> Attiva allarme attuale
    Max = 0x02,    //=> Attiva allarme massimo misurato
    Stel = 0x04,   //=> Attiva media stel
    TWA = 0x08,    //=> Attiva media twa
}

/// <summary>
/// Model: K1 IR-C Instruments serial family (Firmware since v3.0.16), Host Communication Protocol, Messages Z-HCP->D-HCP
/// </summary>
public enum e_MEASURE : byte
{
    MEASURE_0 = 0,  //=> Index ASPIRATA 0
    MEASURE_1,      //=> Index ASPIRATA 1
    MEASURE_2,      //=> Index ASPIRATA 2
    MEASURE_3,      //=> Index ASPIRATA 3
    MEASURE_4,      //=> Index ASPIRATA 4

    MEASURE_MAX
}

/// <summary>
/// Model: K1 IR-C Instruments serial family (Firmware since v3.0.16), Host Communication Protocol, Messages Z-HCP->D-HCP
/// </summary>
public enum e_CNC : byte
{
    CNC_0 = 0,  //=> Index interfaccia 0
    CNC_1,      //=> Index interfaccia 1

    CNC_MAX
}

/// <summary>
/// Selezione della lingua
/// </summary>
public enum e_LANGUAGE : byte
{
    LANGUAGE_ITALIAN = 0,   //=> Italian
    LANGUAGE_ENGLISH,       //=> English
    LANGUAGE_FRENCH,        //=> French
    LANGUAGE_SPANISH,       //=> Spanish
    LANGUAGE_GERMAN,        //=> German
    LANGUAGE_RUSSIAN,       //=> Russian
    LANGUAGE_PORTUGUESE,    //=> Portuguese

    LANGUAGE_MAX,           //=> Numero massimo di lingue

    LANGUAGE_INVALID = 0xFF //=> Lingua non valida
}

/// <summary>
/// Settings of the instrument
/// </summary>
[Flags]
public enum e_INSTRUMENT_SETTINGS : uint
{
    LCD_FLIP = 0x00000001,           //=> Flip del display
    ANALYSIS_REVERSE_OBSOLETE = 0x00000002,  //=> Funzionamento aspirato
    ALARM_TOGGLE = 0x00000004,       //=> Toggle al verificarsi di un allarme
    TEMPERATURE_UNIT_F = 0x00000008, //=> Unita temperature = F

    //  DATALOGGER =======================
    DATALOGGER_ENABLE = 0x00000010,  //=> Funzionalita datalogger
    SHOW_EOL = 0x00000020,           //=> Dichiarazione di invio end of life di un sensore
    FREE = 0xFFFFFFC0,               //=> Settings free
    /// <summary>
    /// All bits set, so testing INVALID with HasFlag also matches any combination, and must be
    /// compared by equality instead.
    /// </summary>
    INVALID = 0xFFFFFFFF             //=> Settings invalidi
}

/// <summary>
/// Battery level
/// </summary>
public enum e_BATTERY_LEVEL : byte
{
    BATTERY_LEVEL_0 = 0,    //=> Battery level 0
    BATTERY_LEVEL_1 = 1,    //=> Battery level 1
    BATTERY_LEVEL_2 = 2,    //=> Battery level 2
    BATTERY_LEVEL_3 = 3,    //=> Battery level 3
    BATTERY_LEVEL_4 = 4,    //=> Battery level 4
    /// <summary>
    /// Levels 0 to 4 are valid; MAX is 5, one past the top level.
    /// </summary>
    BATTERY_LEVEL_MAX = 5,

    BATTERY_LEVEL_INVALID = 0xFF
}
