namespace EllaLio.Core.K1
{
    public enum AlarmModeEnum : byte
    {
        OFF = 0,
        MINIMUM = 1,
        MAXIMUM = 2,
    };

    /// <summary>
    /// ANALYSIS_MAX is the count of choices and serves as the bound for validation.
    /// </summary>
    public enum AnalysisEnum : byte
    {
        ANALYSIS_NONE,
        ANALYSIS_ITA,
        ANALYSIS_GER,
        ANALYSIS_FRA,
        ANALYSIS_MAX,
    }

    /// <summary>
    /// Index into the analysis values. The trailing AN_FREE slots hold room for new values without
    /// moving ANALYSIS_INDEX_MAX, which stays at 32. The first members and their comments give
    /// units in kelvin, percent or ppm.
    /// </summary>
    public enum AnalysisIndex : byte
    {
        T_FLUE = 0,                       // Temperatura gas di scarico                   [K]
        T_AIR,                            // Temperatura aria                         [K]
        T_DT,                             // Delta Tf - Ta                            [K]
        CNC_O2_GAS,                       // Concentrazione O2rif                     [%]
        CNC_CO_GAS,                       // Concentrazione CO                        [ppm]
        CNC_CO_GAS_refO2,                 // Concentrazione COrif                     [ppm]
        CNC_NO_GAS,                       // Concentrazione NO                        [ppm]
        CNC_NO_GAS_refO2,                 // Concentrazione NOrif                     [ppm]
        CNC_CO2_T,                        // Concentrazione Ca                        [%]
        LAMBDA,                           // Coefficiente lambda                      []
        EXC_AIR,                          // Coefficiente eccesso aria                [%]
        QS,
        ES,
        EC,
        ET,
        QS_HHV,
        ES_HHV,
        EC_HHV,
        ET_HHV,
        QT_HHV,
        CNC_NOx_GAS,
        CNC_NOx_GAS_refO2,
        POISON_INDEX,
        CNC_CO_GAS_ref0,
        CNC_NO_GAS_ref0,
        CNC_NOx_GAS_ref0,
        AN_FREE_01,
        AN_FREE_02,
        AN_FREE_03,
        AN_FREE_04,
        AN_FREE_05,
        AN_FREE_06,
        /// <summary>
        /// 0xFF lies outside the index range, so it works as a marker for no index.
        /// </summary>
        ANALYSIS_INDEX_MAX,
        ANALYSIS_INDEX_INVALID = 0xFF,
    };

    public enum AnalysisPageEnum : byte
    {                              // Pagine della schermata di analisi combustione     
        ANALYSIS_PAGE_0 = 0,
        ANALYSIS_PAGE_1,
        ANALYSIS_PAGE_2,
        ANALYSIS_PAGE_3,
        ANALYSIS_PAGE_4,
        ANALYSIS_PAGE_5,
        ANALYSIS_PAGE_6,
        ANALYSIS_PAGE_7,
        ANALYSIS_PAGE_8,
        ANALYSIS_PAGE_9,
        ANALYSIS_PAGE_10,
        ANALYSIS_PAGE_11,
        ANALYSIS_PAGE_12,
        ANALYSIS_PAGE_13,
        ANALYSIS_PAGE_14,
        ANALYSIS_PAGE_15,
        ANALYSIS_PAGE_MAX
    }

    public enum AnalysisZoomEnum : byte
    {
        ZOOM_ANALYSIS_8,                // Valori combustione con 8 valori contemporaneamente a schermo
        ZOOM_ANALYSIS_4,                // Valori combustione con 4 valori contemporaneamente a schermo
        ZOOM_ANALYSIS_2,                // Valori combustione con 2 valori contemporaneamente a schermo
        ZOOM_ANALYSIS_MAX
    }

    public enum AutozeroModeEnum : byte
    { // auto zero o manuale 
        AUTOZERO_MANUAL = 0,
        AUTOZERO_AUTO = 1,
    };

    /// <summary>
    /// Index into the auxiliary values. The unused AUX_FREE slots keep AUXILIARY_INDEX_MAX fixed at
    /// 17.
    /// </summary>
    public enum AuxiliaryIndex : byte
    {
        T_MEAS_FLUE = 0,                      // Temperatura gas di scarico                   [C]
        T_MEAS_AIR,                           // Temperatura aria                             [C]
        T_MEAS_DT,                            // Delta Tf - Ta                                [K]
        P_MEAS_DRAFT,                         // Assoluta canna fumaria                       [Pa]
        P_MEAS_DRAFT_RIF,                     // Riferimento                                  [Pa]
        T_MEAS_DRAFT,                         // Piezometrica canna fumaria                   [Pa]
        P_MEAS_PRESSURE,                      // Assoluta ambiente                            [Pa]
        CNC_CO_MAX,                           // Massimo CO misurato   
        AUX_FREE_01,
        AUX_FREE_02,
        AUX_FREE_03,
        AUX_FREE_04,
        AUX_FREE_05,
        AUX_FREE_06,
        AUX_FREE_07,
        AUX_FREE_08,
        AUX_FREE_09,
        AUXILIARY_INDEX_MAX,
        AUXILIARY_INDEX_INVALID = 0xFF,
    };

    /// <summary>
    /// BT_NO_INIT is 0xFF, not the next number, so a value that has not been set apart from its
    /// default can be told from a real result.
    /// </summary>
    public enum BtDetectEnum : byte
    {
        BT_NOT_FOUND = 0,               // Non trovato modulo  
        BT_FOUND = 1,                   // Trovato modulo
        BT_NO_INIT = 0xFF               // Non mi sono definito se ho trovato o meno il bluetooth
    }

    public enum BtStatus : byte
    {
        BT_OFF = 0,                     // Spento
        BT_ON,                          // Acceso
        NO_INIT = 0xFF                  // Non ancora deciso lo state
    }

    public enum BuzzerEnum : byte
    {
        BUZZER_DISABLE,
        BUZZER_ERROR,
        BUZZER_KEY,
        BUZZER_MAX
    };

    public enum ClockEnum : byte
    { // Orologio 12h/24h
        CLOCK_24H = 0,
        CLOCK_12H
    }

    /// <summary>
    /// The standard fuels take 0 to 16. COMB_USER_0 reuses the value of COMB_STANDARD_MAX (17), so
    /// user fuels follow on without a gap and the range 17 to 24 belongs to them. Adding a standard
    /// fuel moves every user fuel code.
    /// </summary>
    public enum CombustibleEnum : byte
    {
        // Gas per UNI EN 15502-1:2015
        COMB_STANDARD_0,
        COMB_STANDARD_1,
        COMB_STANDARD_2,
        COMB_STANDARD_3,
        COMB_STANDARD_4,
        COMB_STANDARD_5,
        COMB_STANDARD_6,
        COMB_STANDARD_7,
        COMB_STANDARD_8,
        COMB_STANDARD_9,
        COMB_STANDARD_10,
        COMB_STANDARD_11,
        COMB_STANDARD_12,
        COMB_STANDARD_13,
        COMB_STANDARD_14,
        COMB_STANDARD_15,
        COMB_STANDARD_16,
        COMB_STANDARD_MAX,
        // Gas definibili
        COMB_USER_0 = COMB_STANDARD_MAX,
        COMB_USER_1,
        COMB_USER_2,
        COMB_USER_3,
        COMB_USER_4,
        COMB_USER_5,
        COMB_USER_6,
        COMB_USER_7,
        COMB_USER_MAX,
        // Valore dummy
        COMB_DUMMY = 0xFF,
    };

    public enum CombustibleTypeEnum : byte
    {
        COMBUSTIBLE_TYPE_EU,
        COMBUSTIBLE_TYPE_USA,
        COMBUSTIBLE_TYPE_MAX
    }

    /// <summary>
    /// The FREE modes are slots held in reserve for further logging modes, keeping
    /// DATALOGGER_MODE_MAX fixed.
    /// </summary>
    public enum DataloggerMode : byte
    {
        DATALOGGER_MODE_MANUAL = 0,     // Registrazione manuale
        DATALOGGER_MODE_AUTO,           // Registrazione automatica
        DATALOGGER_MODE_UNI10389,       // Registrazione in base UNI10839 (ogni minuto con avviso ultimo minuto se successivo ad iniziomisura)
        DATALOGGER_MODE_FREE0,          // Registrazione UNI, ci possono volere al massimo 4 modalit di logging
        DATALOGGER_MODE_FREE1,          // Registrazione UNI, ci possono volere al massimo 4 modalit di logging
        DATALOGGER_MODE_FREE2,          // Registrazione UNI, ci possono volere al massimo 4 modalit di logging
        DATALOGGER_MODE_FREE3,          // Registrazione UNI, ci possono volere al massimo 4 modalit di logging
        DATALOGGER_MODE_FREE4,          // Registrazione UNI, ci possono volere al massimo 4 modalit di logging
        DATALOGGER_MODE_MAX
    }

    public enum DateEnum : byte
    {  // Formato data EU/USA
        DATE_EU = 0,
        DATE_USA,
    };
    public enum DraftInletEnum : byte
    {
        PMINUS = 0,         // monitoraggio tiraggio nella pressione negativa
        PPLUS,              // monitoraggio tiraggio nella pressione positiva
        INLET_NOT_VALID = 0xFF,
    };

    // Proprietticompilazione
    public enum EEpEnableDebugflags : byte
    {
        AZ_5s,                   //abilitazione autozeraggio a 5s da POR
        TURN_ON_USB,             //Debug di frendly_machine, forza cambio da VBUS
        PASSWORD_SKIP,           //Salta lo step di controllo della password
        SHOW_DEBUG,              //Visualizza informazioni extra
        bEnaDebugCalPressCompTemp,   // Abilitazione calibrazione compensazione alle temperature della pressione
    }

    // Abilitazione Misure
    [System.Flags]
    public enum EEpEnableMeas : uint
    {
        tightness = 0x00000001,
        draftUnused = 0x00000002, // USATO IN US
        blackSmoke = 0x00000004,
        COambient = 0x00000008,
        Taux = 0x00000010,
        pressure = 0x00000020,
        speed = 0x00000040,
        thermalPwr = 0x00000080,
        draftUNI10845 = 0x00000100,
        /// <summary>
        /// 0x101 is made of the tightness bit and the draftUNI10845 bit, not a bit of its own.
        /// Testing it with HasFlag is true only when both of those bits are set.
        /// </summary>
        free = 0x00000101,
    }

    // Abilitazione Men
    [System.Flags]
    public enum EEpEnableMenu : uint
    {
        bEnaMenuCalGasEnable = 0x00000001,
        bEnaMenuCalVerifyEnable = 0x00000002,
        bEnaMenuCalOnSiteEnable = 0x00000004,
        bEnaMenuReminderEnable = 0x00000008,
        bEnaMenuMemory = 0x00000010,
        bEnaMenu10389 = 0x00000020,
    }

    //Abilitazione Print
    [System.Flags]
    public enum EEpEnablePrint : ushort
    {
        bEnaPrintStdTightness = 0x0001,
        bEnaPrintStdDraft = 0x0002,
        bEnaPrintStdAnalysis = 0x0004,
        bEnaPrintStdNotes = 0x0008,
        bEnaPrintAnalysisList = 0x0010,
        bEnaPrintAnalysisMatrix = 0x0020,
        bEnaPrintGraphics = 0x0040,
        bEnaPrintBluetooth = 0x0080,
        bEnaPrintNONUSARE = 0x0100,
        bEnaPrintQrCode = 0x0200,
        bEnaPrintIr = 0x0400,
        /// <summary>
        /// 0x401 is bEnaPrintIr combined with bEnaPrintStdTightness, so it does not stand for a
        /// separate print option.
        /// </summary>
        bEnafree = 0x0401,
    }

    public enum HWVersions : byte
    {
        PRESS_SENS_MPX2010 = 0x01,
    };

    // Segnalatori compatibilit velocit IR
    public enum IrSpeedEnum : byte
    {
        SPEED_SLOW = 0x00,              // Velocit bassa di stampa
        SPEED_FAST = 0x01,              // Velocit veloce di stampa
        SPEED_MAX = 0x02,               // Valore limite
        NOT_VALID = 0xff,               // Valore non valido
    };

    public enum Language : byte
    {
        ITALIAN,
        ENGLISH,
        RUSSIAN,
        SPANISH,
        FRENCH,
        CROATIAN,
        DEUTSCH,
        POLSKI,
        SLOVAK,
        MAX
    };

    public enum LogoFont : byte
    {                              // Fonts disponibili logo
        FONT_BOOT_REGULAR24 = 0,
        FONT_BOOT_BOLD32
    };

    public enum LogoModeEnum : byte
    {
        LOGO_MODE_OFF = 0,
        LOGO_MODE_LOGO = 1,
        LOGO_MODE_TEXT = 2
    };

    public enum MeasUnitConfig : byte
    {
        O2 = 0,
        CO = 1,
        NO = 2,
        SO2 = 3,
        NO2 = 4,
        CxHy = 5,
        CO2T = 6,
        CO2IR = 7,
        H2S = 8,
        NH3 = 9,
        T = 10,
        P = 11,
        Pdraft = 12,
        Altitude = 13,
        Speed = 14,
        Free0 = 15,
        MAX = 16
    };

    /// <summary>
    /// Each unit group has a Min and a Max, and each Max equals the next group's Min. The range
    /// test is therefore Min &lt;= x &lt; Max. For example, PressMax = AltitudeMin = 17 = m, so 17
    /// counts as altitude and not as pressure.
    /// </summary>
    public enum MeasUnitType : byte
    {
        Default = 0,

        Min = 1,
        /// <summary>
        /// Min, GasMin and ppm all equal 1. Default (0) lies outside every group.
        /// </summary>
        GasMin = Min,
        ppm = GasMin,
        mg_m3 = 2,
        mg_kWh = 3,
        g_GJ = 4,
        g_m3 = 5,
        g_kWh = 6,
        pct = 7,

        TempMin = 8,
        oC = TempMin,
        oF = 9,
        /// <summary>
        /// Implicitly 10, so it equals PressMin and hPa.
        /// </summary>
        TempMax,

        PressMin = 10,
        hPa = PressMin,
        Pa = 11,
        mbar = 12,
        mmH2O = 13,
        mmHg = 14,
        inH2O = 15,
        psi = 16,
        PressMax = 17,

        AltitudeMin = 17,
        m = AltitudeMin,
        ft = 18,
        AltitudeMax = 19,

        SpeedMin = 19,
        m_s = SpeedMin,
        km_h = 20,
        fpm = 21,
        mph = 22,
        SpeedMax = 23,

        VoltageMin = 23,
        mV = VoltageMin,
        uV = 24,
        VoltageMax = 25,

        CurrentMin = 25,
        uA = CurrentMin,
        CurrentMax = 26,

        /// <summary>
        /// OtherMin is 26, which is also CurrentMax. No member is named for 26 except these limits,
        /// so the "other" units actually start at kg_m3 = 27.
        /// </summary>
        OtherMin = 26,
        kg_m3 = 27,
        kg_kg = 28,
        kJ_kg = 29,
        dimensionless = 30,
        ng_J = 31,
        OtherMax = 32,

        /// <summary>
        /// Max and OtherMax are both 32.
        /// </summary>
        Max = 32
    };

    /// <summary>
    /// Members are numbered implicitly. Inserting or reordering them shifts every later value,
    /// including MAX, which is the count.
    /// </summary>
    public enum MeasureType : byte
    {
        DUMMY = 0,
        // Letture acquisizione relativa
        V_IN,                // ingresso
        V_BAT,               // batteria
        V_RTC,               // orologio
        V_ADC_EXT_MOD_SELECTION, // ADC esterno
        // Letture acquisizione assoluta
        V_TFLUE,             // temperatura scarico
        V_PRESS_H,           // pressione differenziale
        V_O2_GAS,            // sensore  gas ossigeno elettrochimico
        V_CO_SEN,            // sensore  CO principale
        V_CO_AUX,            // sensore  CO ausiliario
        V_NOx,               // sensore  NO principale
        // PT100 Sensors
        V_RTD_SPAN,          // Lettura ramo PT100 per Span raziometrico
        V_RTD_ZERO,          // Lettura ramo PT100 per offset raziometrico
        V_RTD_GND,           // Lettura Gnd per offset PT100
        // Letture acquisizione in corrente
        I_O2_GAS,            // sensore  gas ossigeno elettrochimico
        I_CO_SEN,            // sensore  CO principale
        I_CO_AUX,            // sensore  CO ausiliario
        I_NOx,               // sensore  NO principale
        // elaborazioni temperature
        T_ADC,               // temperatura equivalente ADC1
        T_INSTR,             // temperatura interna all'analizzatore
        T_FLUE,              // temperatura gas di scarico
        T_AIR,               // temperatura aria
        T_DT,                // Delta Tf - Ta
        T_MEAS_FLUE,         // Temperatura gas di scarico                    [ C]
        T_MEAS_AIR,          // Temperatura aria                              [ C]
        T_MEAS_DT,           // Delta Tf - Ta                                 [ K]
        // autozero quote
        T_AZ,                // Temperatura al momento dell'autozero
        // calcolo concentrazioni e analisi combustione
        CNC_O2_GAS,          // concentrazione O2rif                          [ % ]
        CNC_CO_GAS,          // concentrazione CO                             [ppm]
        CNC_CO_GAS_ref0,     // concentrazione CO0% riferimento 0% CO2        [ppm]
        CNC_CO_GAS_refO2,    // concentrazione COrif                          [ppm]
        CNC_MEAS_CO_GAS,     // concentrazione CO misurato                    [ppm]
        CNC_CO_MAX,          // Massimo CO misurato
        CNC_NO_GAS,          // concentrazione NO                             [ppm]
        CNC_NO_GAS_ref0,     // concentrazione NO0% riferimento 0% CO2        [ppm]
        CNC_NO_GAS_refO2,    // concentrazione NOrif                          [ppm]
        CNC_CO2_T,           // concentrazione CO2t                           [ % ]
        LAMBDA,              // coefficiente lambda                           [ - ]
        EXC_AIR,             // coefficiente eccesso aria                     [ % ]
        QS,
        ES,
        // pressione e portata combustione
        M_AIR,
        M_FLUE,
        // Tiraggio --> Draft
        V_ZERO_PRESS,         // Valore letto ADC per offset pressione nella resistenza termica
        V_ZERO_PRESS_01Pa,    // Valore letto ADC tradotto in Pa  per  offset pressione nella resistenza termica          
        T_ZERO_01Pa,          // Temperatura a cui  stato letto ADC dell'offset pressione  ( Classe_ZERO)        
        T_INSTR_PCOMP,        // Temperatura interna all' analizzatore compensata per la temperatura della pressione 
        P_MEAS_DRAFT,         // Pressione assoluta                            [ Pa ]
        P_MEAS_DRAFT_RIF,     // Pressione riferimento                         [ Pa ]
        T_MEAS_DRAFT,         // Pressione piezometrica                        [ Pa ]
        P_MEAS_PRESSURE,      // Pressione assoluta della sonda                [ Pa ]
        P_ATM,
        X_AIR,               // rapporto umidit specifica dell'aria
        X_FLUE,              // rapporto umidit specifica dei fumi
        T_DEW,               // Temperatura di rugiada
        // perdite al camino
        X_RES,               // flusso di calore residuo
        Q_LAT,               // flusso di calore latente
        Q_LAT_COND,          // flusso di calore latente disponibile alla condensazione
        // rendimenti
        EC,                  // rendimento combustione lordo
        ET,                  // rendimento termico dell'apparecchio                           [ % ]
        QS_HHV,              // Qs HHV                                                        [kJ/m3]
        ES_HHV,
        EC_HHV,              // rendimento combustione lordo HHV
        ET_HHV,              // rendimento termico dell'apparecchio internazionale            [ % ]
        QT_HHV,              // v2.4.2
        CNC_NOx_GAS,         // concentrazione NOx                            [ppm]
        CNC_NOx_GAS_ref0,    // concentrazione NOx0% riferimento 0% CO2       [ppm]
        CNC_NOx_GAS_refO2,   // concentrazione NOxref                         [ppm]
        RHO_FLUE,            // Densit dei fumi                              [kg/m3]
        POISON_INDEX,        // Indice di avvelenamento da CO                 [N/D]
        ALTITUDE,            // Altitudine
        V_PRESS_H_01Pa,      // Pressione Hz in 01Pa (mPa)

        MAX
    } // MeasureType

    public enum OperatorEnum : byte
    {
        OPERATOR_0 = 0,  // Tecnico 0
        OPERATOR_1,      // Tecnico 1
        OPERATOR_2,      // Tecnico 2
        OPERATOR_3,      // Tecnico 3
        OPERATOR_MAX,
    };

    public enum PasswordEnum : byte
    {
        PASSWORD_CALIB_STD,
        PASSWORD_CALIB_GAS,
        PASSWORD_CALIB_ONSITE,
        PASSWORD_CALIB_VERIFY,
        PASSWORD_REMINDER,
        PASSWORD_FREE_1,
        PASSWORD_FREE_2,
        PASSWORD_FREE_3,
        PASSWORD_MAX,
    }

    // Parametri per Pitot
    public enum PitotGasEnum : byte
    {
        PITOT_GAS_AIR = 0,
        PITOT_GAS_SMOKE,
        PITOT_GAS_MAX,
    };

    // Parametri per Pitot
    public enum PitotTckEnum : byte
    {
        PITOT_TcK_PITOT = 0,
        PITOT_TcK_PROBE,
        PITOT_TcK_MAX,
    };

    // Segnalatori selezione stampante utilizzata
    public enum PrinterModelEnum : byte
    {
        PRINTER_MODEL_UNDEFINED = 0,  // Non trovato modulo  
        PRINTER_MODEL_EXTECH = 1,     // Ditta EXTECH
        PRINTER_MODEL_SPP_R200 = 2,   // Ditta SPP_R200
        PRINTER_MODEL_MPT_II = 3,     // Ditta Zyxel MPT_II
        PRINTER_MODEL_MAX = 4,        // Fine lista
    };

    // Segnalatori impostati su stampante utilizzata
    public enum PrinterTypeEnum : byte
    {
        PRINTER_NONE = 0,             // Senza stampante
        PRINTER_BLUETOOTH = 1,        // Stampante Bluetooth
        PRINTER_IR = 2,               // Stampante ad Infrarossi
        PRINTER_MAX = 3,              // Limite
    };

    // Segnalatori intestazione Prove
    internal enum ReceiptHeaderEnum : byte
    {
        ROW_0 = 0,  // Integrit delle installazioni
        ROW_1 = 1,                  // Analisi combustione
        ROW_2 = 2,                 // Tiraggio correttamente
        ROW_3 = 3,     // Prova di tiraggio
        ROW_4 = 4,        // Prova di tenuta
        ROW_5 = 5,           // Altro
        ROW_MAX = 6,
    };

    // Selezione data e ora su stampate
    public enum ReportDateTimeEnum : byte
    {                    
        REPORT_DATETIME_AUTO = 0,        // Riferimento a /K0/Date/File memorizzato a Timestamp
        REPORT_DATETIME_MANUAL,          // Riferimento a /K0/Date/Start impostato da utente in CalcOps
        REPORT_DATETIME_MAX
    };

    // Tipologia stampa
    public enum ReportTypeEnum : byte
    {                    
        REPORT_PARTIAL = 0,     // Report semplice con prime gas
        REPORT_FULL,            // Report completo migliorato in composizione con nuova printer
        REPORT_TOTAL,           // Totali
        REPORT_MAX
    };

    // Segnalatori campi di libera scrittura riga informazioni stampa operatore
    public enum RowInfoServiceEnum : byte
    {
        N_0 = 0,
        N_1,
        N_2,
        N_3,
        N_4,
        N_5,
        N_MAX
    };

    /// <summary>
    /// CODE_INVALID is 0xFF, set apart from the contiguous codes that end at CODE_MAX.
    /// </summary>
    public enum SensorCode : byte
    {
        AACSE50 = 0,        // internal code
        AACSE54 = 1,        // internal code
        AACSE58 = 2,        // internal code
        AACSE60 = 3,        // internal code
        AACSE64 = 4,        // internal code
        AACSE67 = 5,        // internal code
        AACSE70 = 6,        // internal code
        CODE_MAX = 7,
        CODE_INVALID = 0xFF,
    };

    /// <summary>
    /// FREE1 to FREE7 keep GAS_MAX at 16.
    /// </summary>
    public enum SensorGas : byte
    {
        O2 = 0,         // Presenza Ossigeno
        CO = 1,         // Presenza Monossido di carbonio
        NO = 2,         // Presenza Monossido di azoto
        SO2 = 3,         // Presenza Anidride solforosa
        NO2 = 4,         // Presenza Biossido di azoto
        CxHy = 5,         // Presenza Idrocarburi
        CO2IR = 6,         // Presenza Anidride carbonica
        H2S = 7,
        NH3 = 8,
        FREE1 = 9,   // NOT USED K1      
        FREE2 = 10,   // NOT USED K1
        FREE3 = 11,   // NOT USED K1
        FREE4 = 12,   // NOT USED K1
        FREE5 = 13,   // NOT USED K1
        FREE6 = 14,   // NOT USED K1
        FREE7 = 15,   // NOT USED K1
        GAS_MAX,
    };

    /// <summary>
    /// This list stops at 0x20, while e_MODELf goes on to 0x36. Both have a member named MODEL_MAX
    /// but with different values (0x21 and 0x37), so they are not interchangeable beyond 0x20.
    /// </summary>
    public enum SensorModel : byte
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
        /* -------------------------------- */
        // Limite
        MODEL_MAX = 0x21,
    }

    /// <summary>
    /// The groups follow one another with no explicit values: sensor state, then measure, ADC,
    /// calibration and autozero. Inserting a member renumbers everything after it.
    /// </summary>
    public enum Status : byte
    {
        SENS_ABSENT,
        SENS_OK,
        SENS_UNKNOWN,
        SENS_WRONG_POS,
        MEAS_ABSENT,
        MEAS_OK,
        MEAS_OK_LOW,
        MEAS_OK_HIGH,
        MEAS_ERR,
        MEAS_LIM_INF,
        MEAS_LIM_SUP,
        MEAS_AZ_RUN,
        MEAS_AZ_ERR,
        ADC_LIM_INF,
        ADC_LIM_SUP,
        CAL_ABSENT,
        CAL_OK,
        CAL_ERR_ADC,
        CAL_ERR_CRC_ID,
        CAL_ERR_CRC_CAL_ONSITE,
        CAL_ERR_CRC_CAL,
        CAL_ERR_CRC_CAL_NONE,
        CAL_TCOMP_ABSENT,
        AZ_ERR,
        AZ_OUTRANGE,
        AZ_INVALID,
    };

    public enum ThermalPwrModeEnum : byte
    { // v2.4.2
        THERMAL_PWR_MODE_MANUAL = 0,    // Modalit manuale
        THERMAL_PWR_MODE_MEASURE,       // Modalit da Pitot
        THERMAL_PWR_MODE_MAX,           // Limiti
    };

    public enum ThermalPwrTypeEnum : byte
    {
        THERMAL_PWR_TYPE_FLOW = 0,        // Conteggio flusso portata fumi
        THERMAL_PWR_TYPE_COUNT,           // Conteggi aria
        THERMAL_PWR_TYPE_MAX              // Limiti
    }

    public enum TightnessCombEnum : byte
    {
        COMB_NAT_GAS = 0,
        COMB_LPG = 1,
    };

    /// <summary>
    /// Only TIGHTNESS_ITA is free of the Obsolete mark. Selecting any other member raises a
    /// compiler warning, and TIGHTNESS_NONE is still 0.
    /// </summary>
    public enum TightnessCountryEnum : byte
    {       /* Paese normativo applicato per la prova di tenuta */
        [System.Obsolete("Tightness non-UNI: Non implementata")]
        TIGHTNESS_NONE,             // Seleziona nessuna normativa specifica.
        TIGHTNESS_ITA,              // Seleziona normativa UNI-UNI7129 italiana
        [System.Obsolete("Tightness GER: Non implementata")]
        TIGHTNESS_GER,              // Seleziona normativa DIN germania
        [System.Obsolete("Tightness FRA: Non implementata")]
        TIGHTNESS_FRA,              // Seleziona normativa NF francese
        TIGHTNESS_COUNTRY_MAX,      // Limite paesi
    };

    public enum TightnessGasEnum : byte
    {
        GAS_AIR = 0,
        GAS_COMB = 1,
    };

    public enum TightnessInstal : byte
    {
        INDOOR = 0,
        OUTDOOR = 1,
    };

    public enum TightnessSpecie : byte
    {
        HOME_7th = 0,
        INDUSTRIAL_6th = 1,
    };

    /// <summary>
    /// TYPE_FREE0 to TYPE_FREE2 keep TYPE_MAX at 8.
    /// </summary>
    public enum TightnessTypeEnum : byte
    {           /* Tipologia di prova di tenuta */
        TYPE_TRGI_100L = 0,         // Selezione TRGI 100L       
        TYPE_TRGI_100_200L,         // Selezione TRGI 100-200L
        TYPE_TRGI_200L,             // Selezione TRGI 200L
        TYPE_UNI_11137,             // Selezione UNI 11137
        TYPE_UNI_7129,              // Selezione UNI 7129
        TYPE_FREE0,                 // Selezione UNI freekonfig 0
        TYPE_FREE1,                 // Selezione UNI freekonfig 1
        TYPE_FREE2,                 // Selezione UNI freekonfig 2
        TYPE_MAX,               // Limite
    };

    public enum Uni11137Type : byte
    {
        AIR_GAS_ERR = 0,
        NATURAL_GAS_ERR = 1,
        GPL_GAS_ERR = 2,
        /// <summary>
        /// 0xFF serves as the default value outside the error codes 0 to 2.
        /// </summary>
        TYPE_DEF = 0xFF,
    }
}
