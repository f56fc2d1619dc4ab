using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MITEVEX.Lang;
using ApiService.Utility;
using MITEVEX.Utility.Core;
using System.Diagnostics.CodeAnalysis;

namespace ApiService.Models;

/// <summary>
/// Holds the payload lengths and the Pack = 1 structs that map raw device bytes field by field.
/// Declaration order is the byte order, so fields must not be reordered or retyped.
/// </summary>
public sealed class DataStructs
{
    #region Defines

    /// <summary>
    /// Each length must equal the field total of its struct. As a StructLayout Size it pads a
    /// shorter struct but cannot shrink a longer one.
    /// </summary>
    public const short THERMO_MEASURES_LENGTH = 12;
    public const short THERMO_PARAMETERS_LENGTH = 400;

    public const short SWITCH_MAIN_PARAMETERS_LENGTH = 18;
    public const short SWITCH_RELE_PARAMETERS_LENGTH = 94;

    public const short GG_GATEWAY_PARAMETERS_LENGTH = 30;
    public const short GG_DTD_MEASURES_LENGTH = 16;
    public const short GG_DTD_PARAMETERS_LENGTH = 374;

    public const short BEAGLE_PARAMETERS_LENGTH = 34;

    public const short GFW01XZ_MEASURES_LENGTH = 16;
    public const short GFW01XZ_PARAMETERS_LENGTH = 3072;
    #endregion

    public static byte GetFieldId(e_DevId devId, string fieldName)
    {
        return fieldName.GetFieldId(devId);
    }

    public static e_ApiId GetApiId(e_DevId devId, string fieldName)
    {
        return fieldName.GetApiId(devId, true);
    }

    /// <summary>
    /// 6 header bytes plus three 2-byte words make 12. With Pack = 1 there is no padding between
    /// fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = THERMO_MEASURES_LENGTH)]
    public struct ThermoMeasures
    {
        public byte DeviceID;            //80                                   | -                ummutabile     |                    \|\
        public byte DeviceNumber;        //Numero Progressivo del termostato    | -                ummutabile     |                    \|\
        public uint Timestamp;           //Timestamp della misura               | -                pregio         |

        [IdAssociation(e_ApiId.SetPointCurrent)]
        public short SetpointCurrent;    //Setpoint Attuale (Temporary Manual)  | measuresUpdateMs immutabile     | __read^_1.2.3__    \|\ _card_1.2.4__ \|\ _calms_1.2.4__

        [IdAssociation(e_ApiId.Temperature)] 
        public short TempEnv;            //Temperatura Ambiente                 | measuresUpdateMs immutabile     | __read._1.2.9__    \|\ _card_1.2.5__ \|\ _calms_1.2.5__ \|\ _calExtM_1.2.3__ \|\ _calNest_1.2.1__ \|\ _calExtS_1.2.3__

        //                              hex     bits           
        [IdAssociation(e_ApiId.Flags)]
        public ushort Flags;             //0x8000 -xxxxxxxxxxxxxxx  Segnale Errore Remote Rele 2 /                                    || lo uso anche per la... GF001 (temperatura)! __read^_1.2.5, 1.2.9__
                                         //0x4000 -xxxxxxxxxxxxxxx  Segnale Errore Remote Rele 1 /                                    || lo uso anche per la... GF001 (temperatura)! __read^_1.2.5, 1.2.9__
                                         //0x2000 - xxxxxxxxxxxxxx  Segnale On/Off Remote Rele 2 / Water Low                          || lo uso anche per la... GF001 (temperatura)! __read^_1.2.5, 1.2.9__
                                         //0x1000 - xxxxxxxxxxxxxx  Segnale On/Off Remote Rele 1 /                                    || lo uso anche per la... GF001 (temperatura)! __read^_1.2.5, 1.2.9__
                                         //0x0002 -------xxxxxxxxx  - Proporzionale caldaia (4-20mA)      __read^_2.0__
                                         //0x0001 -------xxxxxxxxx  Segnale di Caldaia Attiva / GF077 pump __read^_1.2.5, 1.2.9__ \|\ _card_1.2.4 GF007, GF077 pump, TW-TA-TI __ \|\ calms GF077 

        public bool BoilerIsOn => (Flags & 1) == 1;

        public bool RemoteRele1IsOn => (Flags & 4096) == 4096;

        public bool RemoteRele2IsOn => (Flags & 8192) == 8192;

        /// <summary>
        /// Error means bit 0x4000 is absent while relay 1 reports on. With the relay off this is
        /// always false, whatever 0x4000 holds.
        /// </summary>
        public bool RemoteRele1IsError => (RemoteRele1IsOn && (Flags & 16384) == 0);

        /// <summary>
        /// Error means bit 0x8000 is absent while relay 2 reports on. With the relay off this is
        /// always false.
        /// </summary>
        public bool RemoteRele2IsError => (RemoteRele2IsOn && (Flags & 32768) == 0);

        public short RSSIDebug
        {
            get
            {
                // Bits 1 to 7 of Flags are taken as a 7-bit value from 0 to 127. Bit 0, the boiler
                // signal, is masked out and never moves the reading.
                byte minusOneDbmRounded = (byte)((Flags & 0xFE) >> 1);                  // mask our log bits and convert to RSSI
                // Forcing bit 7 puts the byte in the range 0x80..0xFF, so the 16-bit value built
                // below is always negative.
                minusOneDbmRounded |= 0x80;

                // On a little-endian host the 0xFF byte becomes the high byte, so the result is
                // 0xFF80..0xFFFF, which is -128..-1. Example: a Flags low byte of 0x14 gives 0x0A,
                // then 0x8A, then -118.
                return BitConverter.ToInt16(new[] { minusOneDbmRounded, (byte)0xFF }, 0);
            }
        }

        public static ThermoMeasures FromRawByte(byte[] raw) => MITEVEX.Utility.Core.Utility.FromRawByte<ThermoMeasures>(raw);
    }

    /// <summary>
    /// The fields fill exactly 400 bytes: 6 header, 4 timezone, 3 mode words, 8 setpoints, two
    /// 168-byte schedules, Boost, ViewParams, 16 param bytes, five 2-byte words and the command id.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = THERMO_PARAMETERS_LENGTH)]
    public struct ThermoParameters
    {
        public byte DeviceID;                                  /* 80 */
        public byte DeviceNumber;                               /* Numero Progressivo del termostato */
        public uint Timestamp;                                  /* Timestamp del salvataggio, può servire all'utente per capire qual'è il minimo da scaricare */

        /************ 
         * From 00   *
        ************/
        [IdAssociation(1, e_ApiId.Timezone)]
        public int TimeZoneOffset;                              /* From Gw Timezone offset (in second) */

        [IdAssociation(2, e_ApiId.OnOff)]
        public ushort OnOff;                                    /* Spento caldaia, funzionamento caldo, o funzionamento freddo 
                                                                 *      0x00 = spento caldaia, 0x01 = funzionamento caldo, 0x02 funzionamento freddo
                                                                 */

        [IdAssociation(3, e_ApiId.Functioning)]
        public ushort Functioning;                              /* Stabilisce la modalità di funzionamento scelta dall'utente in parte dall'utente, 
                                                                 * sotto è riportata la rappresentazione binaria con f o 0 
                                                                 *      byte BIT    acceso / spento         Funzionamento       non varia 
                                                                 *      0000 0000       spento caldaia      caldo               non varia
                                                                 *      0000 0001       acceso caldaia      caldo               non varia
                                                                 *      0000 0010       acceso caldaia      freddo              non varia
                                                                 *      
                                                                 * Dalla versione 03.03 il bit rappresenta la modalità:
                                                                 *      ModeOn/Off         --->   0x10
                                                                 *      Auto/Man           --->   0x01                             
                                                                 *      Man                --->   0x02                
                                                                 *      I/E                --->   0x08                 
                                                                 *      Inverno/Estate     --->   0x04
                                                                 */
        
        [IdAssociation(4, e_ApiId.SummerWinter)]
        public ushort SummerWinter;                             /* Termostato estati: 0 = Spento, 1 = Estate, 2 = Protezione, 3 = Inverno */

        [IdAssociation(5, e_ApiId.SetpointWarmDefrost)]
        public short SetpointWarmDefrost;                       /* ==È quella impostata in Produzione, viene usata solo se il termostato va in protezione ghiaccio (0.0°C) */

        [IdAssociation(6, e_ApiId.SetpointManual)]
        public short SetpointManual;                            /* Setpoint Fisso in Manuale (viene scelto tra Comfort ed Economy) */

        [IdAssociation(7, e_ApiId.SetpointWarmComfort)]
        public short SetpointWarmComfort;                       /* Setpoint Comfort riscaldamento */

        [IdAssociation(8, e_ApiId.SetpointWarmEconomy)]
        public short SetpointWarmRedux;                         /* Setpoint Comfort ridotto (economico) riscaldamento */

        [IdAssociation(9, e_ApiId.SetpointWarmMiddle)]
        public short SetpointWarmMiddle;                        /* ???Setpoint media tra economy e comfort??? (viene calcolato) */

        [IdAssociation(10, e_ApiId.SetpointCoolComfort)]
        public short SetpointCoolComfort;                       /* Setpoint Comfort raffreddamento */

        [IdAssociation(11, e_ApiId.SetpointCoolEconomy)]
        public short SetpointCoolRedux;                         /* Setpoint Comfort ridotto (economico) raffreddamento */

        [IdAssociation(12, e_ApiId.SetpointCoolMiddle)]
        public short SetpointCoolMiddle;                        /* ???Setpoint media tra economy e comfort??? (viene calcolato) */


        /// <summary>
        /// 7 × 4 × 6 = 168 bytes. Changing SizeConst moves every later field and breaks the
        /// 400-byte total.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7 * 4 * 6)]
        [IdAssociation(13, e_ApiId.ScheduleSummer)]
        public byte[] ScheduleWeekSummer;                       /* Schedule del funzionamento estivo */

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7 * 4 * 6)]
        [IdAssociation(14, e_ApiId.ScheduleWinter)]
        public byte[] ScheduleWeekWinter;                       /* Schedule del funzionamento invernale */

        [IdAssociation(15, e_ApiId.Boost)]   
        public ushort BoostCountdownMinutes;                    /* Durata del Boost espressa in minuti */

        [IdAssociation(16, e_ApiId.ViewParams)] 
        public ushort ViewParams;                               /* BIT 0-1 Primo giorno della settimana MSB 0x00 0x01 0x02 LSB
                                                                 * 
                                                                 * dal 09/02/21 aggiunta funzione anticondensa 
                                                                 *      DecriptionShort:Parametri Thermoostato 
                                                                 *      UpdNote:Aggiunta funzione anticondensa Data Version: 02.02.19 -> 02.03.19
                                                                 *              aggiunta configurazione anticondensa
                                                                 *              Anticondensa Press. Secondary DevId :04,16..76
                                                                 *      Impact:Msg,Card,CAny
                                                                 *      File:Settings_device_pc_slave.xml __read._1.2.15__ 
                                                                 *======================================================
                                                                 *      DecriptionShort:Parametri Thermoostato
                                                                 *      UpdNote:Imposta il flag per la visualizzazione y/n del pulsante anticondensa e per abilitazione della visualizzazione
                                                                 *      Data Version: 02.04.15 -> 02.04.16
                                                                 *      Impact:Msg,Card,CAny
                                                                 *      File:Settings_device_pc_slave.xml
                                                                 */

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4 * 4)]
        [IdAssociation(17, e_ApiId.ThermoParams)]
        public byte[] ThermostatParams;                     /* unsigned long int: Parametri di funzionamento (v. flags.h) */

        [IdAssociation(18, e_ApiId.Esp32FwUpdate)]
        public ushort FwEsp32Version;                           /* Versione del firmware del chip esp32 in caso di aggiornamento firmware*/

        [IdAssociation(19, e_ApiId.Language)]
        public ushort Language;                                 /* Lingua Impostata sul Display */

        /* DecriptionShort:Crypto Commissioning - Versione Firewmare del chip PIC del termostato
         * UpdNote:         Data Version: 02.04.23 -> 02.04.24
         *                  Aggiunto il campo Versione del Firmware del Pic del termostato alla richiesta dei Parametri.
         *                  Nella nuova CCMEK 5332 vengono usati 2 byte di uno dei campi riservati per alloggiare il codice HEX a 16 bit della versione del Firmware:
         *                  Byte superiore: codice Hobby/Release
         *                  Byte inferiore: Edizione, Major, Minor
         *                  Questo campo servirà solo in fase di commissioning per il genere commerciale, oltre ad essere utile in futuro qualora dovessimo aggiornare il firmware del PIC, per capire qual'è attualmente quello caricato sul termostato.
         *                  Attualmente comunque la versione del pic viene comunicata solo in fase di programmazione.
         * Impact:          Msg
         * File:            Settings_device_pc_slave.xml __read._1.2.22__ 
         */
        [IdAssociation(20, e_ApiId.ThermoFwUpdate)]
        public ushort FwThermVersion;                           /* Versione del firmware del termostato */

        /* DecriptionShort: Versione Firewmare del chip esp32 del termostato
         * UpdNote: Data Version: 02.04.21 -> 02.04.22
         *      Aggiunto il campo Versione del Firmware del Esp32 del termostato alla richiesta dei Parametri.
         *      Nella nuova CCMEK 5332 viene aggiunto il codice HEX della versione del Firmware del chip esp32.
         *      In modalità collaudo finale di produzione, il campo 'DiagnosticCommands' in input deve essere valorizzato con un valore da 0 a 245 per impostare il primo anno. Il campo DiagnosticCommands rappresenta lo stato della diagnostica, viene valorizzato inizialmente con 0 in automatico quando si effettua il reset.
         * Impact: Msg
         * File: Settings_device_pc_slave.xml __read._1.2.22__ __write._2.2.3_ 
         */
        [IdAssociation(21, e_ApiId.DiagnosticCommand)]
        public ushort DiagnosticCommand;                        /* Share con il primo campo dell'apiId __read.52__ */

        [IdAssociation(e_ApiId.ProtocolVerion)]
        public ushort Version;                                  /* Versione della struttura (separate io 2h dalla v3, 
                                                                 * inserita per mantenimento compatibilità al cambiamento dell’FWT e FWSL 
                                                                 * con l’inserimento dell’apiId SET e GET ScheduleSummer e ScheduleWinter
                                                                 * Dalla versione 03.01 aggiunta la condivisione per la lingua */

        /* DecriptionShort: Ultimo campo comando dalla parte di termostato /gateway (ex SpareByte[i])
         * UpdNote:         Data Version: 03.06.10 -> 03.06.11
         *                  Modificato il campo PakLastLCmd della struttura StructWifiPhase1 (/9) da 1 byte a 2 Byte, 
         *                  nella parte più significativa di questo che è abitualmente a zero e mai usata viene ora 
         *                  messo l’ultimo LCmd ricevuto dalla parte termostato/gateway.
         *                  Aggiunto e inizializzato alla ricezione EDLastLCmd a 0 nella struttura EspNowDataStructUp (/10).
         *                  Inserito set/get LastCmdId in in payloadPhase1 per scambiare l’ultimo comando gestito da parte 
         *                  della parte cloud all’interno del messaggio MsgES2G da e verso ESP32.
         *                  Il LastCmdId tra ESP32 termostato/gateway è già settato e funzionante sul campo GET[1].
         * Impact:          Msg
         * File:            Settings_device_pc_slave.xml __read._1.2.22__ __write._2.2.3_ __calms.1.1.24__ 
         */
        [IdAssociation(22, e_ApiId.LastCommandId)]
        public ushort LastCommandIdParam;                   /* LastReportedCommand, ripete il nlc di questo set corrente, 
                                                             * 0 in caso di set non riuscito per piu di un tentativo, 
                                                             * o ovviamente di set di parametri senza il cambio di timestamp */

        #region Bool Extrinsic Value Getters

        public bool DeviceIsOn => (byte)OnOff == 1;

        /// <summary>
        /// Needs winter mode plus either DeviceID 3, which needs no Functioning bit, or bit 0x04 of
        /// Functioning.
        /// </summary>
        public bool DefrostModeEnabled => SummerWinterMode == e_SummerWinterMode.Winter && 
                                         (DeviceID == 3 || ((Functioning & 0x04) == 0x04)); 

        public bool ScheduleIsOn => (Functioning & 0x01) == 0x01;

        /// <summary>
        /// Bit 0x02 set means permanent; anything else, including a running schedule, reads as
        /// temporary.
        /// </summary>
        public e_ThermostatManualMode ManualMode => ((Functioning & 0x02) == 0x02) ? e_ThermostatManualMode.ManualPermanent :
                                                                          e_ThermostatManualMode.ManualTemporary;
        /// <summary>
        /// Only the low byte of SummerWinter is cast to the enum.
        /// </summary>
        public e_SummerWinterMode SummerWinterMode => (e_SummerWinterMode)(byte)SummerWinter;

        /// <summary>
        /// Functioning bit 0x80 selects Fahrenheit and bit 0x0100 selects the 24-hour clock; both
        /// are clear by default.
        /// </summary>
        public e_TemperatureUnit TemperatureUnit => ((Functioning & 0x80) == 0x80) ? e_TemperatureUnit.Fahrenheit : e_TemperatureUnit.Celsius;
        public e_TimeFormat TimeFormat => ((Functioning & 0x0100) == 0x0100) ? e_TimeFormat.Hour24 : e_TimeFormat.Hour12;

        /// <summary>
        /// The low three bits of ViewParams, 0..7.
        /// </summary>
        public e_DayOfWeek WeekFirstDay => (e_DayOfWeek)((byte)(ViewParams & 0x7));

        /// <summary>
        /// False only for DeviceID 8 and 9.
        /// </summary>
        public bool LanguageIsSelectable => DeviceID != 8 && DeviceID != 9; // GIT or beagle
        #endregion

        #region Byte Extrinsic Value Getters/Setters

        /// <summary>
        /// The command id lives in the low byte of LastCommandIdParam. The setter replaces only
        /// that byte and keeps the high byte. Example: 0x1205 set to 0x7A becomes 0x127A.
        /// </summary>
        public byte LastCommandId
        {
            get => (byte)(LastCommandIdParam & 0xFF);
            set => LastCommandIdParam = (ushort)((LastCommandIdParam & 0xFF00) | value);
        }
        #endregion

        #region List Extrinsic Value Getters
        /// <summary>
        /// A fixed single entry 1, so ThermostatsNumber is always 1.
        /// </summary>
        public List<byte> GWActiveThermostats => new List<byte> { 1 };

        public int ThermostatsNumber => GWActiveThermostats.Count;
        #endregion

        #region String Extrinsic Value Getters
        public string CryptoCapabilities
        {
            get
            {
                // Both conditions must hold: DeviceID 8 and FwEsp32Version above 80. Otherwise the
                // result is empty.
                if (FwEsp32Version <= 80 || DeviceID != 8) return string.Empty;
                // Only the low byte of FwThermVersion is taken as the feature set.
                return ((e_CryptoFeatures)(byte)FwThermVersion).SecurityFeaturesShort();
            }
        }
        #endregion

        #region DateTime Extrinsic Value Getters
        public DateTime? ProductionDateGIW
        {
            get
            {
                // Only DeviceID 3 carries a production date here; every other device returns null
                // before any decoding.
                if (DeviceID != 3) return null;     // so only for gfd03

                //year offset from 2000
                var year = (DiagnosticCommand & 127) + 2000;              //year
                var month = (DiagnosticCommand & 1920) >> 7;              //month
                var day = (DiagnosticCommand & 63488) >> 11;              //day
                if (month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month)) return null;
                return new DateTime(year, month, day);
            }
        }
        #endregion


        public static ThermoParameters FromRawByte(byte[] raw) => MITEVEX.Utility.Core.Utility.FromRawByte<ThermoParameters>(raw);
    }

    /// <summary>
    /// With a one-byte e_DevId the fields total 18 bytes: 6 header, 4 timezone, 4 DeviceParams, 2
    /// firmware and 2 command id.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = SWITCH_MAIN_PARAMETERS_LENGTH)]
    public struct SwitchMainParameters
    {
        public e_DevId DeviceID;        //         | 0x29/+41         ummutabile     
        public byte DeviceNumber;       //         |Numero Progressivo del termostato | ummutabile     |
        public uint Timestamp;          //read._2.5.2__|Timestamp della misura             | pregio         |

        [IdAssociation(1, e_ApiId.SW_Timezone)]
        public int TimeZoneOffset;      //         |Offset del timezone del Gateway   |unchanged|



        // From 0x01
        // Unchanged

        // From 0x02
        [IdAssociation(2, e_ApiId.SW_DeviceParams)]
        public uint DeviceParams;       // read._2.5.6__|Bits of general parameters order: 0xLLLLLLLLHHHHHHHH

        // From 0x03

        [IdAssociation(3, e_ApiId.SW_Esp32FwVer)]
        public ushort FwEsp32Version;    // read._2.5.4__|Versione del firmware del chip esp32 in caso di aggiornamento firmware nel codice std 5019	05.xx

        // From 0x04

        [IdAssociation(4, e_ApiId.SW_LastCommandId)]
        public ushort LastCommandIdParam;    // read._2.5.4__|LastReportedCommand, ripete il nlc di questo set corrente, se errore, 0xFF se eseguito mentre in attesa di seconda fase


        #region Byte Extrinsic Value Getters/Setters

        /// <summary>
        /// Same rule as the other structs: only the low byte is read or replaced, and the high byte
        /// is preserved.
        /// </summary>
        public byte LastCommandId
        {
            get => (byte)(LastCommandIdParam & 0xFF);
            set => LastCommandIdParam = (ushort)((LastCommandIdParam & 0xFF00) | value);
        }
        #endregion

        #region List Extrinsic Value Getters
        /// <summary>
        /// Always relays 1 and 2, independent of the payload, so RelesNumber is always 2.
        /// </summary>
        public List<byte> GSActiveReles => new List<byte> { 1, 2 };

        public int RelesNumber => GSActiveReles.Count;
        #endregion

        public static SwitchMainParameters FromRawByte(byte[] raw) => MITEVEX.Utility.Core.Utility.FromRawByte<SwitchMainParameters>(raw);
    }

    /// <summary>
    /// With a one-byte e_DevId the fields total exactly 94 bytes: 6 header, 84 schedule, 2 Status
    /// and 2 Parameters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = SWITCH_RELE_PARAMETERS_LENGTH)]
    public struct SwitchReleParameters
    {
        public e_DevId DeviceID;        //            |0xA1/+161
        public byte DeviceNumber;       //            |Numero Progressivo del termostato |
        public uint Timestamp;          // read._2.5.3__ |Timestamp della misura

        /// <summary>
        /// 84 bytes = 7 × 12. Changing the length shifts Status and Parameters and breaks the
        /// 94-byte total.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 84)]
        [IdAssociation(1, e_ApiId.SW_Schedule)]
        public byte[] ScheduleRaw;
        // oraProgramma[7][12*4]    // Schedule programmi a 12 orari anziche a 6

        [IdAssociation(2, e_ApiId.SW_Status)]
        public ushort Status;
        // byte statoRele[1]        //

        #region Bool Extrinsic Value Getters/Setters and methods
        public bool ReleIsOn => (Status & 0x01) == 0x01;
        /// <summary>
        /// Each setter replaces Status with the value returned by ApiUtility; the high byte holds
        /// the impulse duration.
        /// </summary>
        public void SetReleOn() => Status = ApiUtility.FactorySwitchStatusToOn(Status);
        public void SetReleOff() => Status = ApiUtility.FactorySwitchStatusToOff(Status);

        public bool ScheduleIsOn => (Status & 0x02) == 0x02;
        public void SetScheduleOn() => Status = ApiUtility.FactorySwitchScheduleToOn(Status);
        public void SetScheduleOff() => Status = ApiUtility.FactorySwitchScheduleToOff(Status);

        public bool ImpulsiveIsOn => (Status & 0x04) == 0x04;
        public void SetImpulsiveOn() => Status = ApiUtility.FactorySwitchImpulseToOn(Status);
        public void SetImpulsiveOff() => Status = ApiUtility.FactorySwitchImpulseToOff(Status);
        #endregion

        #region Byte Extrinsic Value Getters/Setters

        /// <summary>
        /// On a little-endian host byte [1] of GetBytes is the high byte, so the duration is Status
        /// &gt;&gt; 8 and the flag bits 0-2 stay in the low byte. Example: Status 0x0503 gives 5,
        /// with the relay and schedule bits set.
        /// </summary>
        public byte ImpulseDuration
        {
            get => BitConverter.GetBytes(Status)[1];
        }

        /// <summary>
        /// Only the high byte is replaced, so the relay, schedule and impulse bits in the low byte
        /// survive. Example: Status 0x0007 with 10 becomes 0x0A07.
        /// </summary>
        public void SetImpulseDuration(byte impulseDurationSeconds)
        {
            var arraySwap = BitConverter.GetBytes(Status);

            arraySwap[1] = impulseDurationSeconds;
            Status = BitConverter.ToUInt16(arraySwap, 0);
        }
        #endregion

        #region ByteArray Extrinsic Value Getters
        /// <summary>
        /// The bytes come out in host order, which puts the low flag byte first on a little-endian
        /// host.
        /// </summary>
        public byte[] StatusForControl => BitConverter.GetBytes(Status);
        #endregion

        #region ByteList Extrinsic Value Getters/Setters
        /// <summary>
        /// In a default-constructed struct ScheduleRaw is null. The getter then stores an 84-byte
        /// zero array, so later reads on the same instance return that one array. Because this is a
        /// struct, the stored array lives only in the copy the getter ran on.
        /// </summary>
        public byte[] Schedule
        {
            get
            {
                ScheduleRaw ??= new byte[84];

                return ScheduleRaw;
            }
            set => ScheduleRaw = value;
        }
        #endregion

        /**********************************
         * Parameters LSB from bit 0 to bit 10  |11-15  | MSB 
         * Bits  | -----------------------------| free  | 0x00--00
         *       |Data di partenza della schedu\|\     	0 = Domenica
         *       |la oraria  0x0000 - 0x0006    \|\     	2 = Lunedì
         *       |   								\|\	        4 = Martedì
         *       |i valori intermedi non inclusi\|\      	6 = Mercoledì
         *       |in questo range sono riservati\|\		1 = Giovedì
         *       |								\|\		3 = Venerdì
         *       |								\|\		5 = Sabato
         *       -------------------------------------------------------
         *       | Ora 24/12 h (bit 7)			\|\ TimeFormat = 1
         *       |（0x05--0080）				\|\ TimeFromat = 0
         *       -------------------------------------------------------
         */
        public e_DayOfWeek WeekFirstDay => (e_DayOfWeek)((byte)(Parameters & 0x7));


        /// <summary>
        /// Parameters bit 0x80 set means 24-hour time.
        /// </summary>
        public e_TimeFormat TimeFormat => ((Parameters & 0x80) != 0x80) ? e_TimeFormat.Hour12 : e_TimeFormat.Hour24;

        /// <summary>
        /// Parameters is the last field in the layout, at bytes 92-93 with a one-byte e_DevId, even
        /// though properties are declared above it. Properties take no space in the layout.
        /// </summary>
        [IdAssociation(3, e_ApiId.SW_DeviceParams)]
        public ushort Parameters;
        // statoRele[2]          //   Parameters  2 bytes 		

        public static SwitchReleParameters FromRawByte(byte[] raw) => MITEVEX.Utility.Core.Utility.FromRawByte<SwitchReleParameters>(raw);
    }

    /// <summary>
    /// With a one-byte e_DevId the fields total 30 bytes: 6 header, 4 timezone, four 2-byte
    /// versions, 8 for ActiveDTDs, then Version and the command id.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = GG_GATEWAY_PARAMETERS_LENGTH)]
    public struct GGGatewayParameters
    {
        public e_DevId DeviceID;        // 0xE0  ummutabile     
        public byte DeviceNumber;       //Numero Progressivo del termostato | ummutabile     |
        public uint Timestamp;          //Timestamp della misura             | pregio         |

        [IdAssociation(1,e_ApiId.GG_GTimezone)]
        public int TimeZoneOffset;      //Offset del timezone del Gateway   |unchanged|

        // From 0x01
        // Unchanged

        // From 0x02
        [IdAssociation(2, e_ApiId.GG_G_Esp32_FwVer)]
        public ushort FwEsp32Version;    //Versione del firmware del chip esp32 in caso di aggiornamento firmware nel codice std 2484	02.xx

        // From 0x03
        [IdAssociation(3, e_ApiId.GG_G_GG_FwVer)]
        public ushort FwGGVersion;       //Versione del firmware del chip PIC del gateway

        // From 0x04
        [IdAssociation(4, e_ApiId.GG_G_DTD_FwVer)]
        public ushort FwDTDVersion;      //Versione sottosezione firmware DTD nel codice std 02.xx

        // From 0x05
        [IdAssociation(5, e_ApiId.GG_G_DRR_FwVer)]
        public ushort FwDRRVersion;      //Versione sottosezione firmware DRR nel codice std 02.xx

        // From 0x06
        [IdAssociation(e_ApiId.GG_GActiveDTDs)]
        public ulong ActiveDTDs;

        [IdAssociation(e_ApiId.GG_GVersionStruct)]
        public ushort Version;           //unchanged

        // From 0x07
        [IdAssociation(6, e_ApiId.GG_GLastCommandId)]
        public ushort LastCommandIdParam;    // LastReportedCommand, ripete il nlc di questo set corrente, se errore, 0xFF se non in attesa di terza fase

        #region Byte Extrinsic Value Getters/Setters

        /// <summary>
        /// Only the low byte of LastCommandIdParam is read or replaced; the high byte is kept as it
        /// is.
        /// </summary>
        public byte LastCommandId
        {
            get => (byte)(LastCommandIdParam & 0xFF);
            set => LastCommandIdParam = (ushort)((LastCommandIdParam & 0xFF00) | value);
        }
        #endregion

        #region List Extrinsic Value Getters
        /// <summary>
        /// Bits 0..49 of ActiveDTDs map to thermostat numbers 1..50, listed in ascending order;
        /// bits 50..63 are never read. Example: ActiveDTDs 0b1011 gives {1, 2, 4}.
        /// </summary>
        public List<byte> GGActiveThermostats
        {
            get
            {
                var retVal = new List<byte>();
                for (var i = 0; i < 50; i++)
                {
                    // The 1uL literal keeps the shift 64-bit. With an int 1 the shift count would
                    // be masked to 5 bits and the mask would wrap after bit 31.
                    var mask = 1uL << i;
                    if ((ActiveDTDs & mask) == mask)
                        retVal.Add((byte)(i + 1));
                }
                return retVal;
            }
        }

        /// <summary>
        /// Rebuilds the whole list on every call. It returns 0 when ActiveDTDs is 0.
        /// </summary>
        public int ThermostatsNumber => GGActiveThermostats.Count;
        #endregion

        public static GGGatewayParameters FromRawByte(byte[] raw) => MITEVEX.Utility.Core.Utility.FromRawByte<GGGatewayParameters>(raw);
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = GG_DTD_MEASURES_LENGTH)]
    public struct GGDTDMeasures
    {
        public byte DeviceID;            // devId  ummutabile 
        public byte DeviceNumber;        // Numero Progressivo devId  ummutabile 
        public uint Timestamp;           // Timestamp della misura   pregio

        [IdAssociation(e_ApiId.GG_SetPointCurrent)]
        public short SetpointCurrent;    // unchanged   //Setpoint Attuale (Temporary Manual)  | measuresUpdateMs immutabile

        [IdAssociation(e_ApiId.GG_Temperature)]
        public short TempEnv;            //unchanged     [-300-700]Temperatura Ambiente (limiti in °C*10) measuresUpdateMs immutabile     


        //                     hex     bits           
        [IdAssociation(e_ApiId.GG_Flags)]
        public ushort Flags;             // Flags Unchanged

        [IdAssociation(e_ApiId.GG_RSSI_LQI)]
        public short RSSIodLQI;          // changed RSSI/LQI

        [IdAssociation(e_ApiId.GG_OutProporzionale)]
        public ushort OutProporzionale;  //Valore 0-1023, altrimenti invalido, per indicare proporzionale

        /// <summary>
        /// Flags bits: 0 boiler, 2 temperature error, 3 low battery, 4 proportional output. No
        /// other bits are read.
        /// </summary>
        public bool BoilerIsOn => (Flags & 0x1) == 1;
        public bool TemperatureError => (Flags & 0x4) == 4;
        public bool ProportionalOutput => (Flags & 0x10) == 0x10;
        public bool LowBattery => (Flags & 0x8) == 0x8;

        public static GGDTDMeasures FromRawByte(byte[] raw) => MITEVEX.Utility.Core.Utility.FromRawByte<GGDTDMeasures>(raw);
    }

    /// <summary>
    /// The fields total 374 bytes: 6 header, 3 mode words, 7 setpoints, two 168-byte schedules,
    /// Boost, TxInterval, 4-byte params, firmware and command id. Winter comes before summer here,
    /// the reverse of ThermoParameters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = GG_DTD_PARAMETERS_LENGTH)]
    public struct GGDTDParameters
    {
        // GID/DID
        public byte DeviceID;               //  ummutabile 
        public byte DeviceNumber;           //Numero Progressivo del termostato | ummutabile     |
        public uint Timestamp;              //Timestamp del salvataggio, può servire all'utente per capire qual'è il minimo da scaricare */ 
        
        // From 0x01
        [IdAssociation(1, e_ApiId.GG_OnOff)]
        public ushort OnOff;                //Spento caldaia, funzionamento caldo, o funzionamento freddo 
                                            //     0x00 = spento caldaia, 0x01 = funzionamento caldo, 0x02 funzionamento freddo */

        // From 0x02
        [IdAssociation(2, e_ApiId.GG_Functioning)]
        public ushort Functioning;          //Stabilisce la modalità di funzionamento scelta dall'utente in parte dall'utente, 
                                            //      byte BIT    acceso / spento         Funzionamento
                                            //      0000 0000       spento caldaia      caldo
                                            //      0000 0001       acceso caldaia      caldo
                                            //      0000 0010       acceso caldaia      freddo
                                            //     Dalla verisione 03.03 - 03.06.08 il bit rappresenta la modalità:
                                            //          ModeOn/Off         --->   0x10
                                            //          Hot/Cold           --->   0x08
                                            //          Auto/Man           --->   0x01
                                            //          Man                --->   0x02
                                            //          I/E                --->   0x04
                                            //       Dalla versione 03.06.09 
                                            //           ModeOn/Off         --->  0x10
                                            //           Hot/Cold           --->  0x08
                                            //           Auto/Man           --->  0x01
                                            //           FisssoComfort      --->  0x02
                                            //           FissoRedux         --->  0x04

        // From 0x03
        [IdAssociation(3, e_ApiId.GG_SummerWinter)]
        public ushort SummerWinter;       // Stabilisce la modalità di funzionamento scelta dall'utente Termostato estati: 0 = Spento, 1 = Estate, 2 = Protezione, 3 = Inverno


        #region Setpoints

        // From 0x04
        [IdAssociation(4, e_ApiId.GG_SetpointWarmDefrost)]
        public short SetpointWarmDefrost;   //  Setpoint  scongelamento,  è quella  impostata  in  Produzione,  viene usata  solo  se  il  termostato  va  in protezione ghiaccio (0.0°C) */

        // From 0x05
        [IdAssociation(5, e_ApiId.GG_SetpointWarmComfort)]
        public short SetpointWarmComfort;  // Setpoint Comfort riscaldamento */

        // From 0x06
        [IdAssociation(6, e_ApiId.GG_SetpointWarmEconomy)]
        public short SetpointWarmRedux;    // Setpoint Comfort ridotto (economico) riscaldamento */

        // From 0x07
        [IdAssociation(7, e_ApiId.GG_SetpointWarmManual)] 
        public short SetpointWarmManual;   // Setpoint Fisso in Manuale riscaldamento (viene scelto tra Comfort, Economy e anche MiddleWarm) */

        // From 0x08
        [IdAssociation(8, e_ApiId.GG_SetpointCoolComfort)]
        public short SetpointCoolComfort;  // Setpoint Comfort raffreddamento */

        // From 0x09
        [IdAssociation(9, e_ApiId.GG_SetpointCoolEconomy)]
        public short SetpointCoolRedux;    // Setpoint Comfort ridotto (economico) raffreddamento */

        // From 0x0A
        [IdAssociation(10, e_ApiId.GG_SetpointCoolManual)]
        public short SetpointCoolManual;   // Setpoint Fisso in Manuale raffreddamento (viene scelto tra Comfort ed Economy) */
        #endregion

        #region Schedule
        // From 0x0B (remove/add 2 for pack compatibility)
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7 * 4 * 6)]
        [IdAssociation(11, e_ApiId.GG_ScheduleWinter)]
        public byte[] ScheduleWeekWinter;   // Schedule del funzionamento invernale */

        // From 0x0C
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7 * 4 * 6)]
        [IdAssociation(12, e_ApiId.GG_ScheduleSummer)]
        public byte[] ScheduleWeekSummer;   // Schedule del funzionamento estivo */
        #endregion

        // From 0x0D
        [IdAssociation(13, e_ApiId.GG_Boost)]
        public ushort BoostCountdownMinutes;    // Countdown/Durata  del  Boost, espressa in secondi da SR5183 e SL3119 05.14. VERSIONI SR PRECEDENTI IN MINUTI Come si può evincere, una volta lanciato il Boost decorre  un  countdown  pari  a  30  minuti*,  durato  il  quale  (oppure chiudendo  il  dispositivo  prima  del  tempo)  il  Boost  viene  annullato  e  il termostato riprende la logica di regolazione precedente.

        // From 0x0E
        [IdAssociation(14, e_ApiId.GG_TxInterval)]
        public ushort TxInterval;               // Tempo   di  invio   sicuro  da   parte   del  gateway  Poiché  queste  informazioni  potrebbero  anche  essere  critiche,  è  stato 
                                                //      implementato  un  meccanismo  di  ritrasmissione  automatica, mediante  il  quale  le  informazioni  vengono  ritrasmesse ogni TxInterval secondi finché non sia pervenuta risposta di avvenuta ricezione.

        // From 0x0F
        [IdAssociation(15, e_ApiId.GG_Params)]
        public uint ThermostatParams;           // Parametri di funzionamento del termostato descritto anche nel documento di, tra cui gestisce le seguenti impostazioni, il bit 4 viene ora usato per il manualPermanent in getTermParameters: (iRetu |= (EeIp.ThermostatManualPermanent ? GG_PARAMS_SETPERM_MASK : 0)) // (uint) v. flags.h * 

        //From __read.53, .56__
        [IdAssociation(e_ApiId.GG_FwVer)]
        public ushort FwThermVersion;           //Versione del firmware del termostato, dalla versione 03.07.06 di ESP32 viene restituita quella del PIC in GG64, nella success machine è ESP32 FW Version (ex SpareByte[i])
                                                //DecriptionShort:SpareByte[i] su EspNowDataStructDw
                                                //UpdNote:Verisone 03.02.01
                                                //Aggiunto il byte GG_SpareByte in input nella richiesta messaggio MsgGG2G (/10)
                                                //Da parte del gateway quindi subito prima di inviare questo messaggio caricare qualcosa in questo byte.
                                                //Questo permette di comunicare al termostato la versione del FW del gateway su cui avviene la connesione cloud per il binding.
                                                //Impact:Msg
                                                //File:Settings_device_pc_slave.xml __read._1.2.56__ __read._1.2.57__
        // From 0x10 
        [IdAssociation(16, e_ApiId.GG_LastCommandId)]
        public ushort LastCommandIdParam;               // LastReportedCommand, ripete il nlc di questo set corrente, se errore, 0xFF se non in attesa di seconda fase

        #region Bool Extrinsic Value Getters
        /// <summary>
        /// Only the low byte of OnOff equal to 1 means on; the high byte carries the schedule flag
        /// read below. Example: 0x0101 is on with schedule, and 0x0001 is on without it.
        /// </summary>
        public bool DeviceIsOn => ((OnOff & 0xFF) == 1); //0x00FF

        /// <summary>
        /// Needs winter mode and a Functioning low nibble of exactly 3; any other nibble never
        /// enables defrost.
        /// </summary>
        public bool DefrostModeEnabled => SummerWinterMode == e_SummerWinterMode.Winter && (Functioning & 0xF) == 3;

        /// <summary>
        /// Only a high byte of exactly 1 counts; any other high-byte value makes this false.
        /// </summary>
        public bool ScheduleIsOn => (OnOff & 0xFF00) == 0x100;

        /// <summary>
        /// The low nibble of Functioning is compared as a whole value: 6 is permanent manual and 7
        /// is temporary manual.
        /// </summary>
        public bool ManualPermIsOn => ((Functioning & 0xF) == 0x06);

        public bool ManualTempIsOn => ((Functioning & 0xF) == 0x07);
        #endregion

        #region Extrinsic Value Getters
        /// <summary>
        /// When the nibble is neither 6 nor 7, the preference bit 0x20 of ThermostatParams decides.
        /// </summary>
        public e_ThermostatManualMode ManualMode => ManualPermIsOn ? e_ThermostatManualMode.ManualPermanent :
                                                   ManualTempIsOn ? e_ThermostatManualMode.ManualTemporary :
                                                   ManualModePreference; //(e.g. when ScheduleIsOn)

        /// <summary>
        /// Only the low byte of SummerWinter is cast; the high byte is ignored.
        /// </summary>
        public e_SummerWinterMode SummerWinterMode => (e_SummerWinterMode)(byte)SummerWinter;

        /// <summary>
        /// ThermostatParams bits: 0-2 first weekday (0..7), 3 Fahrenheit, 4 24-hour clock, 5
        /// permanent-manual preference.
        /// </summary>
        public e_DayOfWeek WeekFirstDay => (e_DayOfWeek)((byte)(ThermostatParams & 0x7));

        public e_TemperatureUnit TemperatureUnit => ((ThermostatParams & 0x8) == 0x8) ? e_TemperatureUnit.Fahrenheit : e_TemperatureUnit.Celsius;
        
        public e_TimeFormat TimeFormat => ((ThermostatParams & 0x10) == 0x10) ? e_TimeFormat.Hour24 : e_TimeFormat.Hour12;

        public e_ThermostatManualMode ManualModePreference => ((ThermostatParams & 0x20) == 0x20) ? e_ThermostatManualMode.ManualPermanent : e_ThermostatManualMode.ManualTemporary;
        #endregion

        #region Byte Extrinsic Value Getters/Setters

        /// <summary>
        /// Only the low byte of LastCommandIdParam is read or replaced; the high byte is kept as it
        /// is.
        /// </summary>
        public byte LastCommandId
        {
            get => (byte)(LastCommandIdParam & 0xFF);
            set => LastCommandIdParam = (ushort)((LastCommandIdParam & 0xFF00) | value);
        }
        #endregion

        public static GGDTDParameters FromRawByte(byte[] raw) => MITEVEX.Utility.Core.Utility.FromRawByte<GGDTDParameters>(raw);
    }

    /// <summary>
    /// The fields total 34 bytes: 6 header, 4 timezone, four status bytes, two 6-byte addresses and
    /// four 2-byte words.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = BEAGLE_PARAMETERS_LENGTH)]
    public struct BeagleParameters
    {
        public byte DeviceID;  //0xA2   ummutabile     
        public byte DeviceNumber; //Numero Progressivo del termostato | ummutabile     |
        public uint Timestamp;   //Timestamp della misura             | pregio         |

        //From __read._2.5.5__
        [IdAssociation(1, e_ApiId.Beagle_Timezone)]
        public int TimeZoneOffset;      //Offset del timezone del Gateway   |unchanged|

        [IdAssociation(2, e_ApiId.Beagle_Status)]
        public byte BeagleStatus;        /* bit 0: Rele1Active  If 1 Beagle is Active (On) else is Off */

        [IdAssociation(e_ApiId.Beagle_Alarm)]
        public byte BeagleAlarm;         /* bit 0: Rele Alarm State */

        [IdAssociation(3, e_ApiId.Beagle_ReleActive)]
        public byte ReleActive;          /* Bit Active and discovering GS DevId 10 11 20 21 */

        [IdAssociation(4, e_ApiId.Beagle_ReleStatus)]
        public byte ReleStatus;          /* Bit Rele Status */

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        [IdAssociation(e_ApiId.Beagle_Gs1MacAdd)]
        public byte[] Gs1MacAddress;    /* Gs1 Remote Control MacAddress */

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        [IdAssociation(e_ApiId.Beagle_Gs2MacAdd)]
        public byte[] Gs2MacAddress;    /* Gs2 Remote Control MacAddress */

        [IdAssociation(e_ApiId.Beagle_Temperature)]
        public short BeagleTemperature;  /* Temperature from GD13 SL0440/SR2286 SR4010SR4065 05.01.11 */

        [IdAssociation(e_ApiId.Beagle_Humidity)]
        public short BeagleHumidity;     /* Humidity from GD13 SL0440/SR2286 SR4010SR4065 FW:05.01.11 */

        [IdAssociation(e_ApiId.Beagle_Esp32FwVer)]
        public ushort FwEsp32Version;    /* Versione del firmware del chip esp32 in caso di aggiornamento firmware nel codice std 5046	05.xx */

        [IdAssociation(5, e_ApiId.Beagle_LastCommandId)]
        public ushort LastCommandIdParam;    /* LastReportedCommand, ripete il nlc di questo set corrente, se errore, 0xFF se eseguito mentre in attesa di seconda fase */


        #region Bool Extrinsic Value Getters
        /// <summary>
        /// Reads as on when bit 0 of BeagleStatus is clear, and as off when it is set.
        /// </summary>
        public bool ReleIsOn => (BeagleStatus & 0x01) == 0;

        public bool AlarmIsOn => (BeagleAlarm & 0x01) == 1;
        /// <summary>
        /// Bit 1 of BeagleAlarm is the error flag; bit 0 above is the alarm.
        /// </summary>
        public bool AnyError => (BeagleAlarm & 0x02) == 2;

        /// <summary>
        /// Bits 0 and 1 of ReleActive stand for the first and second GS relay.
        /// </summary>
        public bool GsRele1AreActive => (ReleActive & 0x01) == 1;
        public bool GsRele2AreActive => (ReleActive & 0x02) == 2;

        /// <summary>
        /// ReleStatus bits: 0 discovering, 1 and 2 errors for GS1 and GS2, 3 and 4 enables for GS1
        /// and GS2.
        /// </summary>
        public bool GsDiscovering => (ReleStatus & 0x01) == 1;
        public bool Gs1Error => (ReleStatus & 0x02) == 2;
        public bool Gs2Error => (ReleStatus & 0x04) == 4;
        public bool Gs1Enable => (ReleStatus & 0x08) == 8;
        public bool Gs2Enable => (ReleStatus & 0x10) == 16;
        #endregion

        #region Byte Extrinsic Value Getters/Setters
        /// <summary>
        /// Only the low byte of LastCommandIdParam is read or replaced; the high byte is kept as it
        /// is.
        /// </summary>
        public byte LastCommandId
        {
            get => (byte)(LastCommandIdParam & 0xFF);
            set => LastCommandIdParam = (ushort)((LastCommandIdParam & 0xFF00) | value);
        }
        #endregion

        #region List Extrinsic Value Getters
        /// <summary>
        /// A fixed single entry 1, independent of the payload, so DevicesNumber is always 1.
        /// </summary>
        public List<byte> BeagleActiveDevices => new List<byte> { 1 };
        public int DevicesNumber => BeagleActiveDevices.Count;
        #endregion

        public static BeagleParameters FromRawByte(byte[] raw) => MITEVEX.Utility.Core.Utility.FromRawByte<BeagleParameters>(raw);
    }

    /// <summary>
    /// The fields before OutputsAlarmsState take 14 bytes, leaving 2 of the 16-byte size for it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = GFW01XZ_MEASURES_LENGTH)]
    public struct GFWMeasures //Version 02
    {
        public byte DeviceID;            /* 130 GFWDismisureDataStruct*/
        public byte DeviceNumber;        /* Numero Progressivo del termostato */
        public uint Timestamp;           /* Timestamp della misura, quando fatta dal gateway che ha ricevuto una misura in broadcast */

        [IdAssociation(e_ApiId.GFW_Meas_Version)]
        public byte Version;        /* Versione della struttura dati (0x80 plus), solo se Serial_Rele è a 1 o Serial_Dtd è a 1, altrimenti sempre 0x00  */

        [IdAssociation(e_ApiId.GFW_Meas_RSSI)]
        public byte RSSI;           /* RSSI da 0 a 255, il valore più alto sommato a 128, non attendibile se non c'è stata ricezione almeno una volta di una misura GFWDismisureDataStruct */

        [IdAssociation(e_ApiId.GFW_Meas_SetPointCurr)]
        public short SetpointCurrent;    /* In decimi di grado centigradi: valore impostato mediante io le linee  */

        [IdAssociation(e_ApiId.GFW_Meas_Temperature)]
        public short TempEnv;            /* In decimi di grado centigradi*/

        [IdAssociation(e_ApiId.GFW_Meas_TWater)]
        public short T_Wat;             /* In decimi di grado centigradi */


        [IdAssociation(e_ApiId.GFW_Meas_OutputState)]
        public e_GFWOutputsAlarmsState OutputsAlarmsState;//<Bandierine uscite e stati allarmi 

        public static GFWMeasures FromRawByte(byte[] raw) => MITEVEX.Utility.Core.Utility.FromRawByte<GFWMeasures>(raw);

        public short RSSIDebug
        {
            get
            {
                // With Version 0 the whole RSSI byte is the reading and only bit 7 is forced.
                // Example: 0x30 becomes 0xB0, which is -80.
                if (Version == 0x00)
                {
                    var minusOneDbmRounded = (byte)(RSSI | 0x80);
                    return BitConverter.ToInt16(new[] { minusOneDbmRounded, (byte)0xFF }, 0);
                }

                // Versioned payloads carry the reading in bits 1-7, as in ThermoMeasures. Example:
                // 0x30 becomes 0x18, then 0x98, which is -104.
                byte _rssi = (byte)((RSSI & 0xFE) >> 1);                  // mask our log bits and convert to RSSI
                _rssi |= 0x80;
                // The result lies in -128..-1 on a little-endian host.
                return BitConverter.ToInt16(new[] { _rssi, (byte)0xFF }, 0);
            }
        }

        /// <summary>
        /// Either the cooling or the heating valve bit counts as on.
        /// </summary>
        public bool ValveIsOn => (OutputsAlarmsState & e_GFWOutputsAlarmsState.valvola_C) == e_GFWOutputsAlarmsState.valvola_C || (OutputsAlarmsState & e_GFWOutputsAlarmsState.valvola_H) == e_GFWOutputsAlarmsState.valvola_H;
        public bool ResistenceIsOn => (OutputsAlarmsState & e_GFWOutputsAlarmsState.resistenza) == e_GFWOutputsAlarmsState.resistenza;
        public bool FanIsOn => (OutputsAlarmsState & e_GFWOutputsAlarmsState.ventilatore) == e_GFWOutputsAlarmsState.ventilatore;

        /// <summary>
        /// Either the cooling or the heating valve alarm bit counts.
        /// </summary>
        public bool AlarmValve => (OutputsAlarmsState & e_GFWOutputsAlarmsState.alm_valvola_C) == e_GFWOutputsAlarmsState.alm_valvola_C || (OutputsAlarmsState & e_GFWOutputsAlarmsState.alm_valvola_H) == e_GFWOutputsAlarmsState.alm_valvola_H;
        public bool AlarmResistence => (OutputsAlarmsState & e_GFWOutputsAlarmsState.alm_resistenza) == e_GFWOutputsAlarmsState.alm_resistenza;
        public bool AlarmFan => (OutputsAlarmsState & e_GFWOutputsAlarmsState.alm_ventilatore) == e_GFWOutputsAlarmsState.alm_ventilatore;
        public bool AlarmWater => (OutputsAlarmsState & e_GFWOutputsAlarmsState.Tw_insuf) == e_GFWOutputsAlarmsState.Tw_insuf;
        public bool AlarmFilter => (OutputsAlarmsState & e_GFWOutputsAlarmsState.filtro) == e_GFWOutputsAlarmsState.filtro;
        /// <summary>
        /// True when any one of the five alarm groups is set.
        /// </summary>
        public bool AnyAlarm => (AlarmValve || AlarmResistence || AlarmFan || AlarmWater || AlarmFilter);
    }

    /// <summary>
    /// Size fixes the struct at 3072 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = GFW01XZ_PARAMETERS_LENGTH)]
    public struct GFWParameters //Version 02
    {
        public byte DeviceID;            /* 128 GF001zH */
        public byte DeviceNumber;        /* Numero Progressivo */
        public uint Timestamp;           /* Timestamp del salvataggio, può servire all'utente per capire qual'è il minimo da scaricare */

        [IdAssociation(1, e_ApiId.GFW_Par_Timezone)]
        public int TimeZoneOffset;       /* From Gw Timezone offset (in second) */

        [IdAssociation(e_ApiId.GFW_Par_Version)]
        public byte Version;         /* Versione della struttura(separate io 2h dalla v3, inserita per mantenimento compatibilità al cambiamento dell’FWT e FWSL con l’inserimento dell’apiId SET e GET ScheduleSummer e ScheduleWinter 
                                      Dalla versione 03.01 aggiunta la condivisione per la lingua sulle precedenti "ActiveLanguageServer" */
                                        /* Versione della struttura dati (0x80 plus)  */

        [IdAssociation(e_ApiId.GFW_Par_RSSI)]
        public byte RSSI;            /* Radio Status Indicator, vale 0 se nella pagina delle configurazioni il rele non comunica  */

        [IdAssociation(4, e_ApiId.GFW_Par_FwEsp32Version)]
        public ushort FwEsp32Version;/* 130 Firmware Version Chip esp32 */


        [IdAssociation(5, e_ApiId.GFW_Par_IdCliente)]
        public e_BleDealer IdCliente;                /* 130 Codice cliente  */

        /// <summary>
        /// This is a full ushort with no low-byte accessor, unlike the LastCommandIdParam fields of
        /// the other structs.
        /// </summary>
        [IdAssociation(75, e_ApiId.GFW_Par_LastCommandId)]
        public ushort LastCommandId;     /* 130 LastCommandId LastReportedCommand, ripete il nlc di questo set corrente, se errore, 0xFF se eseguito mentre in attesa di seconda fase ///2024-05-28 con il nuovo nlc di 2 byte questo parametro era sfasato di conseguenza è stato messo in ultima posizione (141) */

        /// <summary>
        /// The Reserved blocks are part of the byte layout and hold later fields at their offsets.
        /// Removing or resizing one moves every field after it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] Reserved1;

        [IdAssociation(e_ApiId.GFW_Par_SetpointCurrent)]
        public short SetpointCurrent;    /* 130 In decimi di grado centigradi: valore impostato mediante io le linee */

        [IdAssociation(e_ApiId.GFW_Par_FanSetActual)]
        public ushort FanSetActual;      /* 130 Ventilazione Attuale 0x1000=<X<=0xFFE */

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Reserved2;

        [IdAssociation(e_ApiId.GFW_Par_TWater)]
        public short TWater;            /* 130 Temperatura  Acqua in decimi di grado centigradi */

        [IdAssociation(e_ApiId.GFW_Par_TWaterStatus)]
        public e_GFWStateTempT TWaterStatus;      /* 130 Stato della temperatura */


        [IdAssociation(e_ApiId.GFW_Par_TAmb)]
        public short TAmb;             /* 130 Temperatura Ambiente in decimi di grado centigradi */

        [IdAssociation(e_ApiId.GFW_Par_TAmbStatus)]
        public e_GFWStateTempT TAmbStatus;       /* 130 Stato della temperatura */


        [IdAssociation(e_ApiId.GFW_Par_TInt)]
        public short Tint;              /* 130 Temperatura  Interna (canalizzata) in decimi di grado centigradi */

        [IdAssociation(e_ApiId.GFW_Par_TIntStatus)]
        public e_GFWStateTempT TintStatus;        /* 130 Stato della temperatura */


        [IdAssociation(e_ApiId.GFW_Par_TExt)]
        public short TExt;             /* 130 Temperatura  Esterna (nelle macchine gemelli è la temperatura dell’acqua aggiunta) in decimi di grado centigradi */

        [IdAssociation(e_ApiId.GFW_Par_TExtStatus)]
        public e_GFWStateTempT TExtStatus;       /* 130 Stato della temperatura */


        [IdAssociation(e_ApiId.GFW_Par_TSpare1)]
        public short TSpare1;           /* 130 se  il  relativo  parametro  di  configurazione  AT1  è diverso da zero, é presente un sensore di temperatura sull’interfaccia di comunicazione, che va impostata nei parametri dell’IR, è usata per gestire la valvola e/o la velocità in caso di regolazione automaticain decimi di grado centigradi */

        [IdAssociation(e_ApiId.GFW_Par_TSpare1Status)]
        public e_GFWStateTempT TSpare1Status;    /* 130 Stato della temperatura */


        [IdAssociation(e_ApiId.GFW_Par_TSpare2)]
        public short TSpare2;           /* 130 se  il  relativo  parametro  di  configurazione  AT2  è diverso da zero, é presente un sensore di temperatura sull’interfaccia di comunicazione, che va impostata nei parametri dell’IR, è usata per gestire la valvola e/o la velocità in caso di regolazione automatica in decimi di grado centigradi */

        [IdAssociation(e_ApiId.GFW_Par_TSpare2Status)]
        public e_GFWStateTempT TSpare2Status;    /* 130 Stato della temperatura */




        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Reserved3;




        [IdAssociation(e_ApiId.GFW_Par_InputStatus)]
        public e_GFWStateDigInput InputStatus;    /* 130 Stato dell’ingressoo digitale ausiliario opzionale */


        [IdAssociation(e_ApiId.GFW_Par_RelaysStatus)]
        public e_GFWRelaysData RelaysStatus;         /* 131 Stato dei rele’uscite meno significative */


        [IdAssociation(e_ApiId.GFW_Par_FanSpeedActualAC)]
        public ushort FanSpeedActualAC;  /* 131 Velocita’ ventilatore attualmente (v. 53) come uscita per ventilatore a tensione variabile 0-100% in [1/1024] */

        [IdAssociation(e_ApiId.GFW_Par_ValveState)]
        public ushort ValveState;        /* 131 Posizone attuale della valvola, nel caso stia cambiando non si può ottenere un valore attendibile, usare il valore della regolazione regolazione  0x0000=<X<=0x03FFda valvola chiusa ad aperta a pompa fredda 0x0C00=<X<=0x0FFF con pompa calda solo se un secondo relé non di tipogenerale  e non luce o analogica output è impostato per la stagione calda  attualmente (v. 44) quando l’uscita di regolazione è la valvola di tipo tutto/niente o a due stadi. In un ulteriore sottofascia: 0xA800=<X<=0xAFFE corrisponde a 42,00%-67,49% aperta, 0xB000=<X<=0xB3FE: 67,50%-77,99% considerata aperta, 0xB400=<X<=0xB7FE: 78,00%-87,49% considerata aperta, 0xB800=<X<=0xBBFE: 87,50%-97,99% considerata aperta, 0xC000=<X<=0xFF9E: 98,00%-100% considerata aperta)  */

        [IdAssociation(e_ApiId.GFW_Par_ElHeaterState)]
        public ushort ElHeaterState;     /* 131 Posizone attuale della resistenza elettrica, se 0 spenta altrimenti accesa */

        [IdAssociation(e_ApiId.GFW_Par_AnalogOutCool)]
        public ushort AnalogOutCool;     /* 131 valore uscita analogica Freddo in 1/1024 di uno in caso  di usata la funzionalità AT2 in una macchina gemella, è lo stato dell’acqua calda (Nelle macchine gemelline invece di passare un valore di una uscita analogica aggiuntiva si passa un valore: 0=acqua fredda, 1023=acqua calda variabile. Per gestire la regolazione è opportuno un modulo GF002Mx per fan-coil a quattro tubi). */

        [IdAssociation(e_ApiId.GFW_Par_AnalogOutHeat)]
        public ushort AnalogOutHeat;     /* 131 valore uscita analogica Caldo in 1/1024 di uno quando uno o due gemelli sono disponibili e non sono analogici */

        // The fan output follows the heat output, as its API id (6027) follows 6026; it takes the
        // first two bytes of the reserved area, so every other field keeps its offset.
        [IdAssociation(e_ApiId.GFW_Par_AnalogOutFan)]
        public ushort AnalogOutFan;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved4;




        [IdAssociation(e_ApiId.GFW_Par_OutputsAlarms)]
        public e_GFWOutputsAlarmsState OutputsAlarms; /* 131 Bandierine uscite e stati allarmi */

        [IdAssociation(e_ApiId.GFW_Par_FanSpeedIcon)]
        public ushort FanSpeedIcon;      /* 131 Velocita’ ventilatore attualmente visualizzata */

        [IdAssociation(e_ApiId.GFW_Par_OutputIcons)]
        public e_GFWIconOutput OutputIcons;      /* 132 Icone stato uscite */

        [IdAssociation(e_ApiId.GFW_Par_AlarmIcons)]
        public e_GFWIconAlarm AlarmIcons;        /* 132 Icone stato allarmi */




        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Reserved5;




        [IdAssociation(e_ApiId.GFW_Par_ModeTimeprog)]
        public e_GFWFasce ModeTimeprog;          /* 132 Fascia del timeprog: 0=Comfort, 1=Economy, >=2=Off, 3=Spento */

        [IdAssociation(e_ApiId.GFW_Par_ModeActual)]
        public e_GFWFasce ModeActual;            /* 132 Fascia utilizzata: 0=Comfort, 1=Economy, >=2=Off, 3=Spento */

        [IdAssociation(e_ApiId.GFW_Par_HCActual)]
        public e_GFWHCMode HCActual;                   /* 132 Modo di funzionamento attuale estate/inverno: 1=estate antigelo, 2=estate attivo, 3=inverno raffrescamento, 4=inverno antigelo, 5=inverno antigelo +esercizio,6=inverno attivo,7=inverno attivo esercizio, >7=off, dalla vers. 03.04.00 il antigelo estivo per le versioni di estate senza spento ed attivo è 7 e l’antigelo invernale con esercizio diventa del addirittura caldo!!!! (se i valori sono effettivamente usati deve essere segnalato ed implementato su fwesp gfw77) */


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Reserved6;




        [IdAssociation(e_ApiId.GFW_Par_RegulationFlags)]
        public e_GFWIRFlag RegulationFlags;      /* 132 Stato della regolazione */

        [IdAssociation(e_ApiId.GFW_Par_ValveRegType)]
        public ushort ValveRegType;      /* 133 Tipo di regolazione Valvola: 0=nessuna, 1=uscita  di  questo  modulo  gestisce  valvola  on/off,  1/2+1/2=on/off  185,  PWM=186,  0-10 V=198,  0-10 V=200 2=attuatore  proporzionale/PWM  e proporzionale in sotto-banda ±Banda/20 (min Banda/40) solo se impostato dall’app (attualmente (v. 44) quando l’uscita di regolazione non è un relè, ossia quando la valvola è un’uscita a potenza variabile) */

        [IdAssociation(e_ApiId.GFW_Par_FanRegType)]
        public ushort FanRegType;        /* 133 Tipo di regolazione Ventilatore: 0=nessuna, 1=uscita  di  questo  modulo  gestisce  ventilatore  on/off ,1-2-3 = On/Off  3 velocità  o potenza variabile con ,Switching delay=187,PWM=188, 0-10 V=197,0-10V=199, 2=attuatore  proporzionale/PWM  e proporzionale in  sotto-banda ±Banda/20 (min Banda/40) solo se impostato dall’app (i valori 2-3 non vanno usati, in particolare l’uscita analogica al momento (v. 44) è soggetta a vincoli di tempo)  */




        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public byte[] Reserved7;




        [IdAssociation(e_ApiId.GFW_Par_Uptime)]
        public uint Uptime;              /* 134 uptime attuale in secondi 0xXXFFFFFF<X<=0xFFFFFFFD */





        [IdAssociation(e_ApiId.GFW_Par_WifiStatus)]
        public ushort WifiStatus;        /* 134 Informazioni stato - bit: 0: Wi_Fi Websocket connected, 1: 1 Cloud  Connection  attempt,  2: Got  Random  Address,  3: Wifi Scan Progress,  4: Inactivity  Wi_Fi_Off PowerDown, è parzialmente copia di quello di wifi station tramite io, perchè verificabile anche in modo standard */



        [IdAssociation(e_ApiId.GFW_Par_BluetoothStatus)]
        public ushort BluetoothStatus;   /* 134 Informazioni stato - bit: 0: bt_active, 1: bt_ok,  Lo stato bit 0 di Bluetooth viene aggiornato solo ad ogni wake up ed evento connessione o disconnessione, quindi lo si può verificare su un flag da sposare anche tramite standard wifi giù in questo codice disponibile nel ble scan parameters */

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] Reserved8;





        [IdAssociation(40, e_ApiId.GFW_Par_ModeTime)]
        public ushort ModeTime;          /* 135 Durata dell'override in CONFIF_COMMAND */

        [IdAssociation(77, e_ApiId.GFW_Par_DiagnosticCommands)]
        public ushort DiagnosticCommands;        /* 135 Comandi di diagnostca */

        [IdAssociation(79, e_ApiId.GFW_Par_SetConfigPar)]
        public uint SetConfigPar;                /* 135 Parametri temporanei durante il commmissioning */





        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public byte[] Reserved9;





        [IdAssociation(41, e_ApiId.GFW_Par_HCMaster)]
        public e_GFWHCMode HCMaster;                   /* 136 Modo di funzionamento associabile al master estate/inverno: 0: HEATING WINTER, QUALUNQUE ALTRO VALORE: HEATING SUMMER*/



        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] Reserved10;





        [IdAssociation(42, e_ApiId.GFW_Par_ModeOnOff)]
        public e_GFWOnOff ModeOnOff;             /*  136 1 Accensione, 0 spento */

        [IdAssociation(43, e_ApiId.GFW_Par_ModeManAuto)]
        public ushort ModeManAuto;                         /* 136 Funzionamento da timeprog */

        [IdAssociation(44, e_ApiId.GFW_Par_ModeManual)]
        public e_GFWFasce ModeManual;                    /* 136 Fascia di regolazione con funzionamento da comando 2 comfort 1 economy */


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public byte[] Reserved11;




        [IdAssociation(45, e_ApiId.GFW_Par_SpGlobalComfortH)]
        public short SpGlobalComfortH;     /* 137 Setpoint globali  Max riscaldamento  in decimi di grado centigradi nel ; caso  in  cui  il  microrelè  agisca  come  master  è  trasferito  ai  relé gemellini */

        [IdAssociation(46, e_ApiId.GFW_Par_SpGlobalEconomyH)]
        public short SpGlobalEconomyH;     /* 137 Min riscaldamento */

        [IdAssociation(47, e_ApiId.GFW_Par_SpGlobalComfortC)]
        public short SpGlobalComfortC;      /* 137 Min raffrescamento */

        [IdAssociation(48, e_ApiId.GFW_Par_SpGlobalEconomyC)]
        public short SpGlobalEconomyC;      /* 137 Max raffrescamento */





        [IdAssociation(49, e_ApiId.GFW_Par_SpUserComfortH)]
        public short SpUserComfortH;       /* 138 Setpoint Comfort/Auto riscaldamento  (via App sovrascrive\) */

        [IdAssociation(50, e_ApiId.GFW_Par_SpUserEconomyH)]
        public short SpUserEconomyH;       /* 138 Setpoint Comfort/Auto riscaldamento ridotto */

        [IdAssociation(51, e_ApiId.GFW_Par_SpUserComfortC)]
        public short SpUserComfortC;       /* 138 Setpoint Comfort/Auto raffrescamento */

        [IdAssociation(52, e_ApiId.GFW_Par_SpUserEconomyC)]
        public short SpUserEconomyC;       /* 138in decimi di grado centigradi : Utente Economy Setpoint Fisso Economy / auto riscaldamento ridotto */





        [IdAssociation(53, e_ApiId.GFW_Par_SpDeltaComfortH)]
        public short SpDeltaComfortH;     /* 139 Delta Comfort in decimi di grado centigradi: solo se impostato nella regolazione (dall’app)exnow Delta Setpoint comforthot/auto comfort warm/auto riscaldamento */

        [IdAssociation(54, e_ApiId.GFW_Par_SpDeltaEconomyH)]
        public short SpDeltaEconomyH;      /* 139 Delta Eco Delta Setpoint economyhot/auto economy warm/auto riscaldamento ridotto */

        [IdAssociation(55, e_ApiId.GFW_Par_SpDeltaComfortC)]
        public short SpDeltaComfortC;      /* 139 Setpoint Comfort in manuale raffrescamento */

        [IdAssociation(56, e_ApiId.GFW_Par_SpDeltaEconomyC)]
        public short SpDeltaEconomyC;      /* 139 Setpoint economy in manuale raffrescamento */


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public byte[] Reserved12;




        [IdAssociation(57, e_ApiId.GFW_Par_FanSetGlobalComfortH)]
        public ushort FanSetGlobalComfortH;        /* 140 Ventilatore Max Comfort */

        [IdAssociation(58, e_ApiId.GFW_Par_FanSetGlobalEconomyH)]
        public ushort FanSetGlobalEconomyH;        /* 140 Ventilatore Max Economy */

        [IdAssociation(59, e_ApiId.GFW_Par_FanSetGlobalComfortC)]
        public ushort FanSetGlobalComfortC;        /* 140 Ventilatore Min(l'accensione non avviene al 100%, ma prima si accende al valore massimo di accensione circa 50% e poi dopo qualche secondo si abbassa a quello minimo impostato, se inferiore) */

        [IdAssociation(60, e_ApiId.GFW_Par_FanSetGlobalEconomyC)]
        public ushort FanSetGlobalEconomyC;        /* 140 Ventilatore Min Economy 0=Off, 0x1000=<X<=0x2800 se < 2800, X=0x1000 */





        [IdAssociation(61, e_ApiId.GFW_Par_FanSetUserComfortH)]
        public ushort FanSetUserComfortH;       /* 141 Ventilatore Manuale comfort */

        [IdAssociation(62, e_ApiId.GFW_Par_FanSetUserEconomyH)]
        public ushort FanSetUserEconomyH;       /* 141 Ventilatore Manuale economy 0x0000=OFF,0x1000=<X<=0xFFE */

        [IdAssociation(63, e_ApiId.GFW_Par_FanSetUserComfortC)]
        public ushort FanSetUserComfortC;

        [IdAssociation(64, e_ApiId.GFW_Par_FanSetUserEconomyC)]
        public ushort FanSetUserEconomyC;       /* 0x0000=OFF, 0x1000=<X<=0xFFE*/

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public byte[] Reserved13;




        [IdAssociation(65, e_ApiId.GFW_Par_DisplayMode)]
        public ushort DisplayMode;               /* 142 Modalità di visualizzazione Boost: v. 56 */

        [IdAssociation(66, e_ApiId.GFW_Par_KeyLock)]
        public ushort KeyLock;                   /* 142 Stato Keylock */





        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Reserved14;




        [IdAssociation(67, e_ApiId.GFW_Par_ParameterShow)]
        public ushort ParameterShow;             /* 143 Visualizzazione aggiuntiva di uno fra 33-55 (mandatorio lo stesso) */






        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
        public byte[] Reserved15;




        [IdAssociation(68, e_ApiId.GFW_Par_Time12_24h)]
        public ushort Time12_24h;                /* 144 w Orologio 12/24h */

        [IdAssociation(78, e_ApiId.GFW_Par_First_Day_of_Week)]
        public ushort FirstDayOfWeek;                    /* 144 First day of the week, 0x00 = Sun, 0x01 = Mon, ecc. */





        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] Reserved16;




        //***************
        //Set solo locale
        //


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7 * 4 * 6)]
        [IdAssociation(69, e_ApiId.GFW_Par_TimeprogH)]
        public byte[] TimeprogH;
        // oraProgramma[7][4*6]    // Timeprog(  sostituire  con  SL4186  -  Timeprog  riscaldamento,  una  e  una  sola  matrice  a seconda del parametro di Antigelo): primo giorno settimana=header. Quando viene letta l’antigelo sostituisce il TimeprogH. Quando c’è un riscaldamento estivo, quello con l’antigelo settato, sostituisce TimeprogC. Per evitare il riscaldamento avere l’antigelo invernale disabilitato.


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Reserved17;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7 * 4 * 6)]
        [IdAssociation(70, e_ApiId.GFW_Par_TimeprogC)]
        public byte[] TimeprogC;// oraProgramma[7][4*6]    // Timeprog  Raffreddamento,  riempire  come  nel timeprogh

        //Se TimeprogC non va in antigelo e TimeprogH ha l'antigelo estivo, è possibile impostare l'antigelo estivo copiando il TimeprogH nel TimeprogC
        //OPPURE il termostato passa in antigelo estivo se e solo se 
        //RegulationFlags & fzneu_config &&  HCMaster == HC_HEATING_SUMMER && ModeOnOff == ON && ModeTimeprog < COMFORT && ModeManAuto == TIMEPROG && !(RegulationFlags & fAlcm)

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 272)]
        public byte[] Reserved18;




        //parametri di regolazione

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        [IdAssociation(71, e_ApiId.GFW_Par_ParameterU)]
        public byte[] ParameterU; //Serie Dati Configurazioni Utente, TW Template: 0001 SL2936 02.02.04 File: Settings_device_pc_slave.xml

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        [IdAssociation(72, e_ApiId.GFW_Par_ParameterP)]
        public byte[] ParameterP; //Serie Dati Configurazioni Parametri Impostati tramite Codici, ovviamente è universale e meramente informativo su richiesta

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        [IdAssociation(73, e_ApiId.GFW_Par_ParameterC)]
        public byte[] ParameterC;//Serie Dati Configurazioni Impianto, TW Template: Settings_device_pc_slave.xml

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        [IdAssociation(74, e_ApiId.GFW_Par_ParameterM)]
        public byte[] ParameterM;        

        #region Other Extrinsic Value Getters
        public short RSSIDebug
        {
            get
            {
                // Version 0 uses the whole RSSI byte; any other version uses bits 1-7, as in
                // GFWMeasures.
                if (Version == 0x00)
                {
                    var minusOneDbmRounded = (byte)(RSSI | 0x80);
                    return BitConverter.ToInt16(new[] { minusOneDbmRounded, (byte)0xFF }, 0);
                }

                var _rssi = (byte)((RSSI & 0xFE) >> 1);                  // mask our log bits and convert to RSSI
                _rssi |= 0x80;
                return BitConverter.ToInt16(new[] { _rssi, (byte)0xFF }, 0);
            }
        }

        public static GFWParameters FromRawByte(byte[] raw) => MITEVEX.Utility.Core.Utility.FromRawByte<GFWParameters>(raw);

        /// <summary>
        /// A fixed single entry 1, independent of the payload.
        /// </summary>
        public List<byte> GWActiveThermostats => new List<byte> { 1 };

        public bool DeviceIsOn => ModeOnOff == e_GFWOnOff.On;

        /// <summary>
        /// Only the low byte of FirstDayOfWeek is cast to the enum.
        /// </summary>
        public e_DayOfWeek WeekFirstDay => (e_DayOfWeek)((byte)FirstDayOfWeek);

        /// <summary>
        /// Proportional when either the fan or the valve regulation type is exactly 2.
        /// </summary>
        public bool IsProportionalReg => FanRegType == 2 || ValveRegType == 2;

        /// <summary>
        /// The U, P, C and M offsets are 1024 apart (0, 1024, 2048, 3072), while each Parameter
        /// array holds 512 bytes.
        /// </summary>
        public static ushort OffsetU = 0;
        public static ushort OffsetP = 512 * 2;
        public static ushort OffsetC = 512 * 2 * 2;
        public static ushort OffsetM = 512 * 2 * 3;
        /// <summary>
        /// Static initialisers run in declaration order, so OffsetU must stay declared above this
        /// line. OffsetChronoEnabled is a compile-time const and may follow it. The result is 0 + 7
        /// = 7.
        /// </summary>
        public static ushort GlobalOffsetChronoEnabled = (ushort)(OffsetU + OffsetChronoEnabled);
        const ushort OffsetChronoEnabled = 7;
        /// <summary>
        /// Only 1 gives 24-hour time; 0 and any other value give 12-hour.
        /// </summary>
        public e_TimeFormat TimeFormat => Time12_24h == 1 ? e_TimeFormat.Hour24 : e_TimeFormat.Hour12;

        /// <summary>
        /// True only for HCMaster HeatingWinter, the same value that forces winter mode below.
        /// </summary>
        public bool IsAntifreezeEnabled => this.HCMaster == e_GFWHCMode.HeatingWinter;

        /// <summary>
        /// Only ModeManAuto 1 means the timeprog is running; 0 and any other value do not.
        /// </summary>
        public bool ScheduleIsOn => this.ModeManAuto == 1;

        /// <summary>
        /// ModeTime 0xFFFF (ushort.MaxValue) means permanent manual; every other value, 0 included,
        /// means temporary.
        /// </summary>
        public e_ThermostatManualMode ManualMode => ModeTime != ushort.MaxValue ?
                                                e_ThermostatManualMode.ManualTemporary : e_ThermostatManualMode.ManualPermanent;

        /// <summary>
        /// Only Economy maps to Economy; Comfort, Off and any other band read as Comfort.
        /// </summary>
        public e_ManualSubmode ManualSubmode => ModeManual == e_GFWFasce.Economy ?
                                               e_ManualSubmode.Economy : e_ManualSubmode.Comfort;

        /// <summary>
        /// These three values are fixed for this device and never read from the payload.
        /// </summary>
        public bool LanguageIsSelectable => false;
        public e_DeviceLanguage Language => e_DeviceLanguage.English;
        public e_TemperatureUnit TemperatureUnit => e_TemperatureUnit.Celsius;
        /// <summary>
        /// Any of six icon bits counts as valve on: flame or snow, each either plain or in its
        /// interdetto or allarme variant. This reads OutputIcons, whereas GFWMeasures reads
        /// OutputsAlarmsState.
        /// </summary>
        public bool ValveIsOn => ((this.OutputIcons & e_GFWIconOutput.fiamma) == e_GFWIconOutput.fiamma ||
                                  (this.OutputIcons & e_GFWIconOutput.neve) == e_GFWIconOutput.neve ||
                                  (this.OutputIcons & e_GFWIconOutput.fiamma_interdetto) == e_GFWIconOutput.fiamma_interdetto ||
                                  (this.OutputIcons & e_GFWIconOutput.fiamma_allarme) == e_GFWIconOutput.fiamma_allarme ||
                                  (this.OutputIcons & e_GFWIconOutput.neve_interdetto) == e_GFWIconOutput.neve_interdetto ||
                                  (this.OutputIcons & e_GFWIconOutput.neve_allarme) == e_GFWIconOutput.neve_allarme);
        public bool ResistenceIsOn => (this.OutputsAlarms & e_GFWOutputsAlarmsState.resistenza) == e_GFWOutputsAlarmsState.resistenza;
        public bool FanIsOn => (this.OutputsAlarms & e_GFWOutputsAlarmsState.ventilatore) == e_GFWOutputsAlarmsState.ventilatore;
        /// <summary>
        /// True only for the exact value 1 at byte 20 (entry 10). A null ParameterU, as in a
        /// default-constructed struct, reads as off.
        /// </summary>
        public bool WifiPeriodicScanOn => ParameterU != null && BitConverter.ToInt16(ParameterU, 20) == 1;
        /// <summary>
        /// ParameterU is read as 16-bit words, with entry n at byte 2n, so entry 7 is bytes 14-15.
        /// The other fixed offsets follow the same rule: byte 20 is entry 10 and byte 68 is entry
        /// 34.
        /// </summary>
        public ushort ChronoProgramRawValue => ParameterU == null ? (ushort)0 : BitConverter.ToUInt16(ParameterU, OffsetChronoEnabled * 2);
        /// <summary>
        /// Reads the same word as ChronoProgramRawValue, but signed; only 1 counts as enabled.
        /// </summary>
        public bool ChronoProgramEnabled => ParameterU != null && BitConverter.ToInt16(ParameterU, OffsetChronoEnabled * 2) == 1;
        /// <summary>
        /// Entry 85 (byte 170) of ParameterP; 0 when the array is null.
        /// </summary>
        public short AntifreezeTemp => ParameterP == null ? (short)0 : BitConverter.ToInt16(ParameterP, 170);
        /// <summary>
        /// The byte cast keeps only the low byte of the word, so 0x0102 becomes 2. A null
        /// ParameterU gives 1.
        /// </summary>
        public e_GFWSetpMode Comfort_Setp_Modif => (e_GFWSetpMode)(byte)(ParameterU == null ? 1 : BitConverter.ToUInt16(ParameterU, 60));
        public e_GFWSetpMode Economy_Setp_Modif => (e_GFWSetpMode)(byte)(ParameterU == null ? 1 : BitConverter.ToUInt16(ParameterU, 62));
        /// <summary>
        /// Entry 34 (byte 68); defaults to 30 when ParameterU is null.
        /// </summary>
        public ushort Delta_Setp_Band => ParameterU == null ? (ushort)30 : BitConverter.ToUInt16(ParameterU, 68);
        /// <summary>
        /// Entry 35 (byte 70), low byte only; 0 when ParameterU is null.
        /// </summary>
        public e_GFWFanSetpMode Fan_Setp_Modif => (e_GFWFanSetpMode)(byte)(ParameterU == null ? 0 : BitConverter.ToUInt16(ParameterU, 70));

        #region propertie from ParameterU riscaldamento e raffrescamento
        /// <summary>
        /// A nonzero word at byte 116 gives cooling its own mode flags. A null ParameterU counts as
        /// separate.
        /// </summary>
        public readonly bool TempModesUseSeparateHeatCool => ParameterU == null ? true : BitConverter.ToUInt16(ParameterU, 116) != 0;
        /// <summary>
        /// The heating chrono flags are at bytes 80, 82 and 84 and the manual flags at 96, 98 and
        /// 100. Any nonzero word enables the mode, and a null ParameterU enables every mode.
        /// </summary>
        public readonly bool HeatComfortModeChronoEnabled => ParameterU == null ? true : BitConverter.ToUInt16(ParameterU, 80) != 0;
        public readonly bool HeatEconomyModeChronoEnabled => ParameterU == null ? true : BitConverter.ToUInt16(ParameterU, 82) != 0;
        public readonly bool HeatOffModeChronoEnabled => ParameterU == null ? true : BitConverter.ToUInt16(ParameterU, 84) != 0;
        public readonly bool HeatComfortModeManualEnabled => ParameterU == null ? true : BitConverter.ToUInt16(ParameterU, 96) != 0;
        public readonly bool HeatEconomyModeManualEnabled => ParameterU == null ? true : BitConverter.ToUInt16(ParameterU, 98) != 0;
        public readonly bool HeatOffModeManualEnabled => ParameterU == null ? true : BitConverter.ToUInt16(ParameterU, 100) != 0;
        /// <summary>
        /// When heating and cooling are separate, the cooling flags sit 40 bytes above the heating
        /// ones (120 against 80). Otherwise the heating words at 80, 82 and 84 are reused. A null
        /// ParameterU gives true.
        /// </summary>
        public readonly bool CoolComfortModeChronoEnabled => ParameterU == null ? true : BitConverter.ToUInt16(ParameterU, (TempModesUseSeparateHeatCool ? 120 : 80)) != 0;
        public readonly bool CoolEconomyModeChronoEnabled => ParameterU == null ? true : BitConverter.ToUInt16(ParameterU, (TempModesUseSeparateHeatCool ? 122 : 82)) != 0;
        public readonly bool CoolOffModeChronoEnabled => ParameterU == null ? true : BitConverter.ToUInt16(ParameterU, (TempModesUseSeparateHeatCool ? 124 : 84)) != 0;

        public readonly bool CoolComfortModeManualEnabled => ParameterU == null ? true : BitConverter.ToUInt16(ParameterU, (TempModesUseSeparateHeatCool ? 136 : 96)) != 0;
        public readonly bool CoolEconomyModeManualEnabled => ParameterU == null ? true : BitConverter.ToUInt16(ParameterU, (TempModesUseSeparateHeatCool ? 138 : 98)) != 0;
        public readonly bool CoolOffModeManualEnabled => ParameterU == null ? true : BitConverter.ToUInt16(ParameterU, (TempModesUseSeparateHeatCool ? 140 : 100)) != 0;

        
        /// <summary>
        /// The switch binds tighter than ?:, so it applies only to the word read at byte 112. 0 is
        /// Comfort, 1 is Economy and any other value is Off; a null ParameterU is Off as well.
        /// </summary>
        public readonly e_GFWFasce HeatDefaultManualMode => ParameterU == null ? e_GFWFasce.Off : BitConverter.ToUInt16(ParameterU, 112) switch
        {
            0 => e_GFWFasce.Comfort,
            1 => e_GFWFasce.Economy,
            _ => e_GFWFasce.Off
        };
        /// <summary>
        /// The cooling default is always read at byte 152, whatever TempModesUseSeparateHeatCool
        /// says. It uses the same 0, 1, other mapping as heating.
        /// </summary>
        public readonly e_GFWFasce CoolDefaultManualMode => ParameterU == null ? e_GFWFasce.Off : BitConverter.ToUInt16(ParameterU, 152) switch
        {
            0 => e_GFWFasce.Comfort,
            1 => e_GFWFasce.Economy,
            _ => e_GFWFasce.Off
        };
        
        #endregion

        /// <summary>
        /// Entries 82, 80 and 81 (bytes 164, 160 and 162); each is 0 when ParameterU is null.
        /// </summary>
        public ushort Max_Fan_Speed_Eco => ParameterU == null ? (ushort)0 : BitConverter.ToUInt16(ParameterU, 164);
        public e_GFWFanLimit Fan_Limit_Heat => new e_GFWFanLimit(ParameterU == null ? (ushort)0 : BitConverter.ToUInt16(ParameterU, 160));
        public e_GFWFanLimit Fan_Limit_Cool => new e_GFWFanLimit(ParameterU == null ? (ushort)0 : BitConverter.ToUInt16(ParameterU, 162));
        /// <summary>
        /// The limits are read at bytes 40, 42, 48 and 50. A null ParameterU falls back to 100,
        /// 300, 150 and 300.
        /// </summary>
        public ushort TempLimitHeatMin => ParameterU == null ? (ushort)100 : BitConverter.ToUInt16(ParameterU, 40);
        public ushort TempLimitHeatMax => ParameterU == null ? (ushort)300 : BitConverter.ToUInt16(ParameterU, 42);
        public ushort TempLimitCoolMin => ParameterU == null ? (ushort)150 : BitConverter.ToUInt16(ParameterU, 48);
        public ushort TempLimitCoolMax => ParameterU == null ? (ushort)300 : BitConverter.ToUInt16(ParameterU, 50);
        public bool NeutralZoneActive => this.RegulationFlags.HasFlag(e_GFWIRFlag.fzneu_config);
        /// <summary>
        /// Summer only when the neutral-zone flag is clear and HCMaster is not HeatingWinter; every
        /// other combination reads as winter.
        /// </summary>
        public e_SummerWinterMode SummerWinterMode => (this.NeutralZoneActive == false) && (this.HCMaster != e_GFWHCMode.HeatingWinter) ? e_SummerWinterMode.Summer : e_SummerWinterMode.Winter;


    }
    #endregion
}
