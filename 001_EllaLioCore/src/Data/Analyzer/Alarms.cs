/*
 * Wraps the DataStructs.ALARM block of an analyzer. The pattern, version, per-alarm records, relay
 * array and CRC16 are read and written directly on the decoded structure, and ToRawByte turns it
 * back into bytes. Copying and serialization both go through those raw bytes, which are stored
 * under the single name Raw. Static helpers build the option lists for alarm editing: measures and
 * units are chosen by analyzer family, and modes and relays come from fixed translated entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using EllaLio.Core.K0.Data.Analyzer;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;

namespace EllaLio.Core.Data.Analyzer
{
    [Serializable()]
    public class Alarms : VComBindable, ISerializable
    {
        /// <summary>
        /// Decoded alarm block; every property reads or writes it directly.
        /// </summary>
        private DataStructs.ALARM instance; 

        private Alarms()
        {
            // Allocates ten relay slots; the public constructors call this first and then assign
            // instance from the decoded bytes.
            this.Relays = new RELAY_ENUM[10];
        }

        public Alarms(Byte[] rawData) : this()
        {
            instance = FromRawByte<DataStructs.ALARM>(rawData);
        }

        // Deserialization constructor. 
        public Alarms(SerializationInfo info, StreamingContext ctxt) : this()
        { 
            // Get the set of serialized data. 
            Byte[] rawData = (Byte[])info.GetValue("Raw", typeof(Byte[]));
            // Reading Raw back and decoding it mirrors GetObjectData, which writes only that
            // entry.
            instance = FromRawByte<DataStructs.ALARM>(rawData);
        }

        public byte Pattern { get => instance.pattern; set => instance.pattern = value; }
        public byte Version { get => instance.version; set => instance.version = value; }
        public DataStructs.SINGLE_ALARM[] Number { get => instance.number; }
        public void NumberSet(List<Alarm> alarms)
        {
            // Rebuilds the record array from the given alarms in order, replacing the previous
            // one. The relay of entry i goes into slot i of the existing relay array, which must
            // already hold at least alarms.Count entries because it is not resized.
            instance.number = new DataStructs.SINGLE_ALARM[alarms.Count];
            for (int i = 0; i < alarms.Count; i++)
            {
                var alarm = alarms[i];
                instance.number[i] = alarm.ToSingleAlarm(out RELAY_ENUM relay);
                instance.relay[i] = relay;
            }
        }
        public RELAY_ENUM[] Relays { get => instance.relay; set => instance.relay = value; }
        public UInt16 CRC16 { get => instance.crc16; set => instance.crc16 = value; }

        public Alarms Copy()
        {
            // Makes a round trip through the raw bytes, giving a new object that does not share
            // the decoded structure with this one.
            return new Alarms(ToRawByte());
        }

        public byte[] ToRawByte()
        {
            return ToRawByte<DataStructs.ALARM>(instance);
        }

        // Serialization function. 
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        { 
            // You can use any custom name for your name-value pair. But make sure you
            // read the values with the same name. For ex:- If you write EmpId as "EmployeeId"
            // then you should read the same with "EmployeeId" 
            info.AddValue("Raw", ToRawByte());
        } 

        /// <summary>
        /// Return MEAS to show in table view.
        /// </summary>
        /// <returns></returns>
        public static List<EnumTrans<byte>> Measures(AnalyzerData aData)
        {
            // A null aData gives a null family and falls to the default branch, which throws.
            switch (aData?.Family)
            {
                case e_AnalyzerType.K0:
                    return K0Alarm.LoadAlarmMeasures(aData);
                case e_AnalyzerType.K2:
                    return K2.Data.Analyzer.K2Alarm.LoadAlarmMeasures(aData);
                case e_AnalyzerType.K6:
                    return K6.Data.Analyzer.K6Alarm.LoadAlarmMeasures(aData);
                default:
                    throw new NotImplementedException("Unsupported family=" + aData?.Family);
            }
        }

        public static List<EnumTrans<ALARM_MODE_ENUM>> Modes(bool onOffKind)
        {
            List<EnumTrans<ALARM_MODE_ENUM>> toRet = new List<EnumTrans<ALARM_MODE_ENUM>>();
            toRet.Add(new EnumTrans<ALARM_MODE_ENUM> { Enum = ALARM_MODE_ENUM.ALARM_MODE_NONE, Trans = LanguageManager.Instance[617] });
            // On/off alarms get only the none and both entries; other alarms also get down and up,
            // placed between those two.
            if (!onOffKind)
            {
                toRet.Add(new EnumTrans<ALARM_MODE_ENUM> { Enum = ALARM_MODE_ENUM.ALARM_MODE_DOWN, Trans = LanguageManager.Instance[618] });
                toRet.Add(new EnumTrans<ALARM_MODE_ENUM> { Enum = ALARM_MODE_ENUM.ALARM_MODE_UP, Trans = LanguageManager.Instance[619] });
            }
            toRet.Add(new EnumTrans<ALARM_MODE_ENUM> { Enum = ALARM_MODE_ENUM.ALARM_MODE_BOTH, Trans = LanguageManager.Instance[455] });
            return toRet;
        }

        /// <summary>
        /// Returns the units for the given alarm type, chosen by family as in Measures; unsupported
        /// or null data throws.
        /// </summary>
        public static List<EnumTrans<Byte>> Mus(AnalyzerData aData, Byte alarmTypeEnum)
        {
            switch (aData?.Family)
            {
                case e_AnalyzerType.K0:
                    return K0DataStructsFunctions.GetMUsByAlarm(alarmTypeEnum);
                case e_AnalyzerType.K2:
                    return K2.Data.Analyzer.K2DataStructsFunctions.GetMUsByAlarm(alarmTypeEnum);
                case e_AnalyzerType.K6:
                    return K6.Data.Analyzer.K6DataStructsFunctions.GetMUsByAlarm(alarmTypeEnum);
                default:
                    throw new NotImplementedException("Unsupported family=" + aData?.Family);
            }
        }

        public static List<EnumTrans<RELAY_ENUM>> RelaysCombo
        {
            get
            {
                // Builds a new list on every read, with relays 1 to 4 labelled by the translated
                // text plus the number and the no-relay entry last.
                return new List<EnumTrans<RELAY_ENUM>>
                {
                    new EnumTrans<RELAY_ENUM> { Enum = RELAY_ENUM.RELAY_1, Trans = LanguageManager.Instance[3264]+" 1" }
                    ,new EnumTrans<RELAY_ENUM> { Enum = RELAY_ENUM.RELAY_2, Trans = LanguageManager.Instance[3264]+" 2" }
                    ,new EnumTrans<RELAY_ENUM> { Enum = RELAY_ENUM.RELAY_3, Trans = LanguageManager.Instance[3264]+" 3" }
                    ,new EnumTrans<RELAY_ENUM> { Enum = RELAY_ENUM.RELAY_4, Trans = LanguageManager.Instance[3264]+" 4" }
                    ,new EnumTrans<RELAY_ENUM> { Enum = RELAY_ENUM.RELAY_NONE, Trans = LanguageManager.Instance[454] }
                };
            }
        }
    }
}
