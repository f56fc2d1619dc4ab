using ApiService.Utility;
using Newtonsoft.Json;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Text.Json.Serialization;


namespace ApiService.Models
{
    /// <summary>
    /// Allowed on fields only. FieldID is a byte, so offsets run from 0 to 255.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IdAssociationAttribute : Attribute
    {
        public byte FieldID { get; set; }
        public e_ApiId ApiID { get; set; }

        /// <summary>
        /// byte to offset strings other than the first   ApiID strings or  ApiRESP strings
        /// byte is 0 if not specified
        /// ApiERROR stirngs must be >= 1 to be obistered from the Api
        /// </summary>
        /// <param name="fieldId"> byte to offset strings other than  -1</param>
        public IdAssociationAttribute(byte fieldId, e_ApiId apiId)
        {
            this.FieldID = fieldId;
            this.ApiID = apiId;
        }
        /// <summary>
        /// Same as passing a fieldId of 0.
        /// </summary>
        public IdAssociationAttribute(e_ApiId apiId )
        {
            this.FieldID = 0;
            this.ApiID = apiId;
        }
    }




    /// <summary>
    /// DEFINIZIONE DI UN OGGETTO ERRORE, IMPLEMENTATO SECONDO QUANTO SPECIFICATO DALLE API DI QUESTO API SERVICE
    /// </summary>
    public sealed class FireError
    {

        /// <summary>
        /// CODICE NUMERICO ASSOCIATO ALL'ERRORE
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// MESSAGGIO/DESCRIZIONE DELL'ERRORE
        /// </summary>
        public string message { get; set; }

        public string status { get; set; }


        /// <summary>
        /// DETTAGLI DELL'ERRORE
        /// </summary>
        public List<FireErrorDetail> errors { get; set; }

    }

    /// <summary>
    /// OGGETTO CHE PERMETTE DI DEFINIRE IL DETTAGLIO DI UN ERRORE
    /// </summary>
    public sealed class FireErrorDetail
    {

        /// <summary>
        /// RAPPRESENTA LA CONDIZIONE CHE HA PROVOCATO L'ERRORE
        /// </summary>
        public string message { get; set; }

        public string domain { get; set; }

        public string reason { get; set; }

    }


    /// <summary>
    /// Carries either a BSON-serialised object addressed to user ids, or raw bytes addressed to a
    /// device MAC.
    /// </summary>
    public sealed class IotMessage
    {
        /// <summary>
        /// Deserialisers use this constructor, so AccountLocalIds is an empty list rather than null
        /// when the payload omits it.
        /// </summary>
        public IotMessage()
        {
            AccountLocalIds = new List<string>();  // default setting in case of deserialisation
        }
        /// <summary>
        /// Does not chain to the parameterless constructor, so AccountLocalIds is the caller's own
        /// list, not a copy, and MacAddress stays null.
        /// </summary>
        private IotMessage(e_IotMessageType type, List<string> accountLocalIds, object data)
        {
            this.AccountLocalIds = accountLocalIds;
            Data = new IotMessageData() { Type = type, Message = MITEVEX.Utility.Core.Utility.BsonSerialize(data) };
        }

        /// <summary>
        /// Chains to the parameterless constructor so AccountLocalIds starts empty. The MAC is
        /// stored both on the message and in Data.
        /// </summary>
        private IotMessage(e_IotMessageType type, string macAddress, byte[] data, Action ack) : this()
        {
            this.MacAddress = macAddress;
            Data = new IotMessageData() { Type = type, Mac = macAddress };
            // The bytes are copied, so later changes to the caller's buffer do not reach the
            // message. Null or empty input leaves Data.Message null, not an empty array.
            if (data != null && data.Length > 0)
            {
                Data.Message = new byte[data.Length];
                Array.Copy(data, Data.Message, data.Length);
            }
            Ack = ack;
        }

        public List<string> AccountLocalIds { get; set; }
        public string MacAddress { get; set; }

        public IotMessageData Data { get; set; }

        /// <summary>
        /// Get-only and never serialised, so it is null after deserialisation and for FactoryMac
        /// messages; only FactoryKey supplies it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Action Ack { get; }


        /// <summary>
        /// Every access is null-conditional, so logging a partly filled message never throws;
        /// missing parts print as empty.
        /// </summary>
        public override string ToString()
        {
            return $"Type: {Data?.Type}, mac: {MacAddress}, uids: {AccountLocalIds?.Count}, msgl: {Data?.Message?.Length}";
        }

        public static IotMessage FactoryMessage(e_IotMessageType type, string userId, object data)
        {//serializza l'oggtto
            return new IotMessage(type, new List<string> { userId }, data);
        }

        public static IotMessage FactoryMessage(e_IotMessageType type, List<string> userIds, object data)
        {//serializza l'oggtto
            return new IotMessage(type, userIds, data);
        }

        public static IotMessage FactoryMac(e_IotMessageType type,  string macAddress, byte[] data)
        {
            return new IotMessage(type, macAddress, data, null);
        }

        /// <summary>
        /// Keeps only the text after the last dot of the routing key, so "a.b.c" gives "c". A key
        /// without a dot is used whole, a key ending in a dot gives an empty MAC, and a null key
        /// throws.
        /// </summary>
        public static IotMessage FactoryKey(e_IotMessageType type, string routingKey, byte[] data, Action ack)
        {
            int lastPoint = routingKey.LastIndexOf('.');
            string macPart = routingKey.Substring(lastPoint + 1);
            return new IotMessage(type, macPart, data, ack);
        }
    }

    public sealed class IotMessageData
    {

        public e_IotMessageType Type { get; set; }
        public string Mac { get; set; }
        public byte[] Message { get; set; }
    }

    public sealed class PhoneInfo
    {
        /// <summary>
        /// TOKEN FCM UNIVOCO ASSOCIATO AL TELEFONO
        /// </summary>
        public string fcmToken { get; set; }

        /// <summary>
        /// STRINGA CHE RAPPRESENTA LA PIATTAFORMA/FAMIGLIA DI DISPOSITIVI
        /// </summary>
        public string platform { get; set; }

        /// <summary>
        /// PRODUTTORE DEL DISPOSITIVO
        /// </summary>
        public string manufacturer { get; set; }

        /// <summary>
        /// MODELLO DEL DISPOSITIVO
        /// </summary>
        public string model { get; set; }

        /// <summary>
        /// STRINGA CORRISPONDENTE ALLA VERSIONE DELL'APP INSTALLATA
        /// </summary>
        public string appVersion { get; set; }

        /// <summary>
        /// STRINGA CONTENENTE SPECIFICHE DI BUILD DELL'APP INSTALLATA
        /// </summary>
        public string appBuild { get; set; }

        /// <summary>
        /// STRINGA CONTENENTE IL LINGUAGGIO IMPOSTATO DAL DISPOSITIVO (DENTRO ENUM SW_Lang)
        /// </summary>
        public MITEVEX.Lang.Core.e_Languages deviceLanguage { get; set; }

        public string result { get; set; }

        /// <summary>
        /// PROPRIETA NON UTILIZZATA LATO CLIENT, DA USARE PER I SUCCESSIVI ACCESSI A FIREBASE DA PARTE DEL DATA II
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public string IdToken { get; internal set; }
    }


    public sealed class Queue
    {
        public string name { get; set; }
        public string vhost { get; set; }
    }

    /// <summary>
    /// Properties bind by name, so these snake_case names must stay equal to the JSON keys they are
    /// read from.
    /// </summary>
    public sealed class RabbitConsumerDetails
    {
        public bool active { get; set; }
        public string activity_status { get; set; }
        public ChannelDetails channel_details { get; set; }
        public Queue queue { get; set; }

        /// <summary>
        /// A missing queue or channel prints as empty fields, because each access is
        /// null-conditional.
        /// </summary>
        public override string ToString()
        {
            try
            {
                return $"Rabbit Info{Environment.NewLine}" +
                       $"\tActive: {active}{Environment.NewLine}" +
                       $"\tActivity: {activity_status}{Environment.NewLine}" +
                       $"\tQueue: {queue?.vhost} {queue?.name}{Environment.NewLine}" +
                       $"{Environment.NewLine}" +
                       $"Channel details{Environment.NewLine}" +
                       $"\tName: {channel_details?.name}{Environment.NewLine}" +
                       $"\tNode: {channel_details?.node}{Environment.NewLine}" +
                       $"\tPeer: {channel_details?.peer_host}:{channel_details?.peer_port}{Environment.NewLine}";
            }
            catch
            {
                return "Active:" + active.ToString(); ;
            }
        }
    }

    /// <summary>
    /// RAPPRESENTA L'UTENTE TROVATO NEL DB ESTERNO
    /// </summary>
    public sealed class RabbitUser
    {
        public string name { get; set; }
        public List<string> tags { get; set; }


        /// <summary>
        /// Throws if tags is null. The match is exact and case-sensitive, so "Administrator" does
        /// not count.
        /// </summary>
        public bool IsAdministrator => tags.Contains("administrator");
    }


    /// <summary>
    /// classi di appoggio per mappatura delle strutture in ingresso dai vari dispositivi IOT
    /// </summary>
    public sealed class StatisticDataStructs
    {

        public const int STATISTIC_STRUCT_VERSION = 2;
        /// <summary>
        /// STATISTICS must be exactly this many bytes, and its fields already add up to 1024. A new
        /// field must take its bytes from free or additional_free, or every later offset moves.
        /// </summary>
        public const int STATISTIC_STRUCT_API_LENGTH = 1024;
        public const int STATISTIC_DATALOGGER_MODE_MAX = 8;
        public const int STATISTIC_TIGHTNESS_MODE_MAX = 8;
        /// <summary>
        /// Equals the Size of STATISTIC_MEASURE. Twelve of them take 432 bytes inside STATISTICS.
        /// </summary>
        public const int STATISTIC_MEASURE_LENGTH = 36;
        public const int STATISTIC_MEASURE_MAX = 12; // (numero di misure di analisi)


        /// <summary>
        /// Pack = 1 removes alignment padding, so each field starts right after the previous one.
        /// For example, measures starts at offset 91, crc16 at 574, additional_sn at 1019 and
        /// additional_family at the last byte, 1023.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = StatisticDataStructs.STATISTIC_STRUCT_API_LENGTH)]
        public struct STATISTICS
        {
            public uint working_secs;
            public uint charge_cycles;
            public uint charging_secs;
            /// <summary>
            /// ByValArray fields are inlined at their SizeConst length. In a default-constructed
            /// struct these arrays are null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)StatisticDataStructs.STATISTIC_DATALOGGER_MODE_MAX )]
            public uint[] analysisNum;
            public uint draftNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)StatisticDataStructs.STATISTIC_TIGHTNESS_MODE_MAX )]
            public uint[] tightnessNum;
            public uint working_days;    // l'orario (h:m:s) è salvato in RAM nella variabile "upTime" (struct ST_TIME)
            public byte day;                 // data dell'ultimo progressivo spegnimento (DD)
            public byte month;               //                      "                   (MM)
            /// <summary>
            /// Two-digit year; LastPowerup adds 2000 to it.
            /// </summary>
            public byte year;                //                      "                   (YY)
            public uint freeDate;            // data liberata per padding struttura
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)StatisticDataStructs.STATISTIC_MEASURE_MAX)]
            public StatisticDataStructs.STATISTIC_MEASURE[] measures;
            public ushort H2_PeristalticPumpError;

            /// <summary>
            /// indica il numero di reboot per errore software
            /// si legge io DigAnalysis e si azzera contestualmente alla lettura
            /// </summary>
            public byte cntHotReboot;
            /// <summary>
            /// Spare bytes that keep version, crc16 and everything after them at fixed offsets.
            /// Shrink it by exactly the size of any field added before version.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 46)]
            public byte[] free;

            /// <summary>
            /// byte di versione della struttura, utile per una facilitare eventuali cambi futuri di struttura
            /// </summary>
            public byte version;

            /// <summary>
            /// byte indicante se la struttura è stata già inizializzata almeno una volta
            /// verrà utilizzata nell'applicazione delle azioni sopra indicate
            /// </summary>
            public byte initialized;

            /// <summary>
            /// crc della struttura
            /// </summary>
            public ushort crc16;

            /// <summary>
            /// buffer di appoggio per aggiungere al dato della memoria anche dati aggiuntivi
            /// questa memoria viene aggiunta per mantenere la totale compatibilità con il vecchio modo di comunicare in seriale
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 438)]
            public byte[] additional_free;

            /// <summary>
            /// versione del firmware
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] additional_fw_version;

            /// <summary>
            /// seriale del dispositivo
            /// </summary>
            public int additional_sn;

            /// <summary>
            /// famiglia del dispositivo
            /// </summary>
            public e_StatsDeviceModel additional_family;

            /// <summary>
            /// Builds the date from day, month and year, so 15, 3, 24 gives 15 March 2024. An
            /// invalid combination, such as the zeros of an uninitialised record or 31 April, is
            /// caught and yields DateTime.MinValue, never an exception.
            /// </summary>
            public DateTime LastPowerup
            {
                get
                {
                    DateTime lastPowerup = DateTime.MinValue;
                    try
                    {
                        lastPowerup = new DateTime(2000 + year, month, day);
                    }
                    catch
                    {
                        // at the moment no logging is implemented
                    }
                    return lastPowerup;
                }
            }

            /// <summary>
            /// mac del dispositivo calcolato dalle statistiche
            /// </summary>
            public string GMac => $"{additional_family}.{additional_sn}";

            /// <summary>
            /// GMac writes the family by its enum name, so K9 with serial 1234 gives "K9.1234"; a
            /// family byte outside the enum prints as its number. GMacV3 puts the name of
            /// e_DevId.GasAnalyzer and a dot before that text. Renaming an enum member changes both
            /// strings.
            /// </summary>
            public string GMacV3 => $"{ApiService.Utility.e_DevId.GasAnalyzer}.{GMac}";
        }


        /// <summary>
        /// Matches STATISTIC_MEASURE_LENGTH. With Pack = 1 the fields fill 29 bytes and free pads
        /// the rest, so an added field must come out of free.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 36)]
        public struct STATISTIC_MEASURE
        {
            public float min;
            public float max;             // Atmosfere [Atm]
            public float avg;             // Psi, Pascal, Bar, Atmosfere
            public uint working_sec;
            public byte measType;         // 0 (struct not initialized)
            public float IsAzFail;           // Se misura è stata interrotta per azzeramenti
            public uint SerialNumber;     // Seriale della ciambella per azzeramenti


            /// <summary>
            /// contatore della CNC (in mbar)
            /// </summary>
            public float CncAccumulation;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] free;     //36-29=7
        }

        /// <summary>
        /// Takes one byte, the last of STATISTICS. The numeric values are read from the device
        /// record, so existing members must keep their numbers.
        /// </summary>
        public enum e_StatsDeviceModel :byte
        {
            UNKNOWN = 0x00,
            K8 = 0x01,
            K9 = 0x02,
            K0 = 0x03,
            K2 = 0x04,
            K6 = 0x05,
            K1 = 0x06,
            PM4 = 0x07
        }

    }
}
