/*
 * Holds the configuration, alarm, header, operator, fuel and service data read from a K2 analyzer,
 * and answers the family-specific questions the shared AnalyzerData base asks. Configuration
 * blocks are stored as separate objects: the Update methods replace them, Reset clears them, and
 * Copy and GetSerializationHash clone them. SensorEnabled combines two of these blocks:
 * configuration5 gives each slot's gas type and Configuration2.GasPosition gives a bitmask of
 * fitted positions. For binary serialization, GetObjectData and the deserializing constructor
 * store each block under the same string key, so renaming a key on one side breaks reading data
 * saved earlier.
 */
using static EllaLio.Core.K2.Data.Analyzer.K2DataStructs;
using EllaLio.Core.Data.Analyzer;
using static EllaLio.Core.Data.Analyzer.DataStructs;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EllaLio.Core.K2.Data.Analyzer
{
    [Serializable]
    public class K2AnalyzerData : Core.Data.Analyzer.AnalyzerData, ISerializable
    {
        public K2AnalyzerData() : base(1)
        {
        }

        /// <summary>
        /// Sensor slot count for the K2. SensorsCount returns it, and K2Calculation uses it as an
        /// upper bound on per-gas indexes, so a change here affects both.
        /// </summary>
        public static int SENSORS_COUNT = 12;

        /// <summary>
        /// Rebuilds the object from serialized data by key. After base(1), each block is assigned
        /// from its key, fuels are appended to the existing list, and SerializationFlavourAddition
        /// restores the extra state kept by the base.
        /// </summary>
        public K2AnalyzerData(SerializationInfo info, StreamingContext ctxt) : base(1)
        {
            vComDataVersionT = (K2VComVersionDataT)info.GetValue("K2VComDataVersionT", typeof(K2VComVersionDataT));
            vComVersionSystemT = (VComVersionSystemT)info.GetValue("VComVersionSystemT", typeof(VComVersionSystemT));
            configuration0 = (K2Configuration0)info.GetValue("K2Configuration0", typeof(K2Configuration0));
            configuration2 = (K2Configuration2)info.GetValue("K2Configuration2", typeof(K2Configuration2));
            configuration4 = (K2Configuration4)info.GetValue("K2Configuration4", typeof(K2Configuration4));
            configuration5 = (K2Configuration5)info.GetValue("K2Configuration5", typeof(K2Configuration5));
            configuration6 = (K2Configuration6)info.GetValue("K2Configuration6", typeof(K2Configuration6));
            _Alarms = (Alarms)info.GetValue("Alarms", typeof(Alarms));
            headers = (Headers)info.GetValue("Headers", typeof(Headers));
            operators = (Operators)info.GetValue("Operators", typeof(Operators));
            infoService = (InfoService)info.GetValue("InfoService", typeof(InfoService));
            _Fuels.AddRange((List<Fuel>)info.GetValue("Fuels", typeof(List<Fuel>)));
            SerializationFlavourAddition(info);
        }

        public override int SensorsCount
        {
            get
            {
                return SENSORS_COUNT;
            }
        }

        public override e_AnalyzerType Family
        {
            get { return e_AnalyzerType.K2; }
        }

        /// <summary>
        /// Builds a new list on each read. Alarms are numbered from 1 in the order of
        /// _Alarms.Number, and each one takes the relay at the same position; the third entry, for
        /// example, becomes alarm 3 with Relays[2]. Relays must therefore hold an entry for every
        /// position in Number.
        /// </summary>
        public override List<Alarm> AlarmsToList
        {
            get
            {
                List<Alarm> alarms = new List<Alarm>();
                Alarm alarm;
                int temp;
                temp = 1;
                foreach (SINGLE_ALARM a in _Alarms.Number)
                {
                    alarm = new K2Alarm(temp, a, _Alarms.Relays[temp - 1]);
                    alarms.Add(alarm);
                    temp = temp + 1;
                }
                return alarms;
            }
        }

        /// <summary>
        /// The byte is cast straight to ALARM_TYPE_ENUM. Only the smoke, combustion and error
        /// on/off kinds give true, and every other value, including one with no enum member, gives
        /// false.
        /// </summary>
        public override Boolean AlarmIsOfKindOnOff(byte measure)
        {
            ALARM_TYPE_ENUM en = (ALARM_TYPE_ENUM)measure;

            if (en == ALARM_TYPE_ENUM.ALARM_TYPE_ONOFF_SMOKE || en
                == ALARM_TYPE_ENUM.ALARM_TYPE_ONOFF_COMBUSTION || en
                == ALARM_TYPE_ENUM.ALARM_TYPE_ONOFF_ERROR)
            {
                return true;
            }

            return false;
        }

        public override int MaxRecordNumber { get { return K2Record.MAX_RECORD_NUMBER; } }

        /// <summary>
        /// Fixed data-logger limits for this family. They do not depend on any configuration block.
        /// </summary>
        public override ushort DataLoggerPeriodMax_s { get { return 1000; } }
        public override ushort DataLoggerPeriodMax_m { get { return 1000; } }
        public override ushort DataLoggerPeriodMax_h { get { return 100; } }
        public override ushort DataLoggerSamplesMax { get { return 16000; } }

        /// <summary>
        /// After the base reset, clears the configuration blocks and maintenance held for the K2,
        /// so the Update methods or deserialization must fill them again before SensorEnabled or
        /// ReportListGet can give useful results.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            configuration0 = null;
            configuration2 = null;
            configuration4 = null;
            configuration5 = null;
            configuration6 = null;
            maintenance = null;
        }

        /// <summary>
        /// Writes each block under the same key the deserializing constructor reads, and then lets
        /// SerializationFlavourAddition add the base's own entries.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("K2VComDataVersionT", vComDataVersionT);
            info.AddValue("VComVersionSystemT", vComVersionSystemT);
            info.AddValue("K2Configuration0", configuration0);
            info.AddValue("K2Configuration2", configuration2);
            info.AddValue("K2Configuration4", configuration4);
            info.AddValue("K2Configuration5", configuration5);
            info.AddValue("K2Configuration6", configuration6);
            info.AddValue("Alarms", _Alarms);
            info.AddValue("Headers", headers);
            info.AddValue("Operators", operators);
            info.AddValue("InfoService", infoService);
            SerializationFlavourAddition(info, ctxt);
        }

        /// <summary>
        /// Hashes a copy in which Configuration1, Configuration3, Configuration7, Calibration,
        /// Maintenance and RTC are set to null, so changes to those parts do not change the result.
        /// The blocks are cleared on the copy, which leaves this object's own blocks as they are.
        /// </summary>
        public override Int32 GetSerializationHash()
        {
            K2AnalyzerData tmp = Copy();
            tmp.Configuration1 = null;
            tmp.Configuration3 = null;
            tmp.Configuration7 = null;
            tmp.Calibration = null;
            tmp.Maintenance = null;
            tmp.RTC = null;
            return tmp.GetHashCode();
        }

        /// <summary>
        /// Copies each configuration block and record through its own Copy, and leaves a block null
        /// where this object holds null. Fuels are added by reference, while sensors and languages go into
        /// new lists that hold the same items.
        /// </summary>
        public K2AnalyzerData Copy()
        {
            // The object initializer sets these fields after the parameterless constructor has run
            // base(1), so the copy starts with the same base setup as a fresh instance.
            K2AnalyzerData copy = new K2AnalyzerData()
            {
                configuration0 = configuration0?.Copy(),
                configuration1 = configuration1?.Copy(),
                configuration2 = configuration2?.Copy(),
                configuration3 = configuration3?.Copy(),
                configuration4 = configuration4?.Copy(),
                configuration5 = configuration5?.Copy(),
                configuration6 = configuration6?.Copy(),
                configuration7 = configuration7?.Copy(),
                _Alarms = _Alarms?.Copy(),
                headers = headers?.Copy(),
                operators = operators?.Copy(),
                infoService = infoService?.Copy(),
                maintenance = maintenance?.Copy()
            };
            copy._Fuels.AddRange(_Fuels);
            copy.sensors = new List<SensorLib>();
            copy.sensors.AddRange(Sensors.ToArray());
            copy.languages = new List<AnalyzerLanguage>();
            copy.languages.AddRange(Languages.ToArray());
            return copy;
        }

        /// <summary>
        /// Without configuration5 no slot is considered enabled. Each gas index maps to one bit of
        /// GasPosition, from bit 0 for GAS1 through bit 8 for GAS9, and the NDIR CO2, CO and HC
        /// slots map to bits 9 to 11. A slot is enabled when its bit is set and its type is not
        /// TYPE_DUMMY. For example, GasPosition 0b101 enables GAS1 and GAS3 but not GAS2.
        /// </summary>
        public override bool SensorEnabled(int id, bool excludeO2 = false)
        {
            if (base.configuration5 == null) return false;
            bool enabled = false;
            MEAS_TYPE_ENUM type = configuration5.GetTypeGas(id);
            if (id == Configuration5.GAS1_INDEX && type != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 0b0001) > 0)
            {
                // An O2 sensor counts only when excludeO2 is false. If GAS1 is O2 and excludeO2 is
                // true, the result stays false.
                if (type != MEAS_TYPE_ENUM.TYPE_O2 || (type == MEAS_TYPE_ENUM.TYPE_O2 && excludeO2 == false))
                {
                    enabled = true;
                }
            }
            else if (id == Configuration5.GAS2_INDEX && type != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 0b0010) > 0)
            {
                if ((type != MEAS_TYPE_ENUM.TYPE_O2 || (type == MEAS_TYPE_ENUM.TYPE_O2 && !excludeO2)))
                {
                    enabled = true;
                }
            }
            else if (id == Configuration5.GAS3_INDEX && type != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 0b0100) > 0)
            {
                if (type != MEAS_TYPE_ENUM.TYPE_O2 || (type == MEAS_TYPE_ENUM.TYPE_O2 && !excludeO2))
                {
                    enabled = true;
                }
            }
            else if (id == Configuration5.GAS4_INDEX && type != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 0b00001000) > 0)
            {
                if (type != MEAS_TYPE_ENUM.TYPE_O2 || (type == MEAS_TYPE_ENUM.TYPE_O2 && !excludeO2))
                {
                    enabled = true;
                }
            }
            else if (id == Configuration5.GAS5_INDEX && type != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 0b00010000) > 0)
            {
                if (type != MEAS_TYPE_ENUM.TYPE_O2 || (type == MEAS_TYPE_ENUM.TYPE_O2 && !excludeO2))
                {
                    enabled = true;
                }
            }
            else if (id == Configuration5.GAS6_INDEX && type != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 0b00100000) > 0)
            {
                if (type != MEAS_TYPE_ENUM.TYPE_O2 || (type == MEAS_TYPE_ENUM.TYPE_O2 && !excludeO2))
                {
                    enabled = true;
                }
            }
            else if (id == Configuration5.GAS7_INDEX && type != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 0b0100_0000) > 0)
            {
                if (type != MEAS_TYPE_ENUM.TYPE_O2 || (type == MEAS_TYPE_ENUM.TYPE_O2 && !excludeO2))
                {
                    enabled = true;
                }
            }
            else if (id == Configuration5.GAS8_INDEX && type != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 0b1000_0000) > 0)
            {
                if (type != MEAS_TYPE_ENUM.TYPE_O2 || (type == MEAS_TYPE_ENUM.TYPE_O2 && !excludeO2))
                {
                    enabled = true;
                }
            }
            else if (id == Configuration5.GAS9_INDEX && type != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 0b0001_0000_0000) > 0)
            {
                if (type != MEAS_TYPE_ENUM.TYPE_O2 || (type == MEAS_TYPE_ENUM.TYPE_O2 && !excludeO2))
                {
                    enabled = true;
                }
            }
            else if (id == Configuration5.NDIR_CO2IR_INDEX && type != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 0b0010_0000_0000) > 0)
            {
                enabled = true;
            }
            else if (id == Configuration5.NDIR_COIR_INDEX && type != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 0b0100_0000_0000) > 0)
            {
                enabled = true;
            }
            else if (id == Configuration5.NDIR_HCIR_INDEX && type != MEAS_TYPE_ENUM.TYPE_DUMMY && (Configuration2.GasPosition & 0b1000_0000_0000) > 0)
            {
                enabled = true;
            }
            else if (id == K2Configuration5.GASNOx_INDEX)
            {
                if
                (
                    checkNO(Configuration5.GAS1_INDEX, 0b0000_0001) ||
                    checkNO(Configuration5.GAS2_INDEX, 0b0000_0010) ||
                    checkNO(Configuration5.GAS3_INDEX, 0b0000_0100) ||
                    checkNO(Configuration5.GAS4_INDEX, 0b0000_1000) ||
                    checkNO(Configuration5.GAS5_INDEX, 0b0001_0000) ||
                    checkNO(Configuration5.GAS6_INDEX, 0b0010_0000) ||
                    checkNO(Configuration5.GAS7_INDEX, 0b0100_0000) ||
                    checkNO(Configuration5.GAS8_INDEX, 0b1000_0000) ||
                    checkNO(Configuration5.GAS9_INDEX, 0b0000_0001_0000_0000) ||
                    checkNO(Configuration5.NDIR_CO2IR_INDEX, 0b0000_0010_0000_0000) ||
                    checkNO(Configuration5.NDIR_COIR_INDEX, 0b0000_0100_0000_0000) ||
                    checkNO(Configuration5.NDIR_HCIR_INDEX, 0b0000_1000_0000_0000)
                )
                {
                    enabled = true;
                }
            }
            return enabled;
        }

        /// <summary>
        /// Accepts only the K2 subtype. It stores a new block built from the argument's raw bytes,
        /// not the argument itself, so a null argument or one from another family leaves the
        /// current block unchanged.
        /// </summary>
        public override void UpdateConfiguration0(Configuration02 newConf)
        {
            if (newConf != null && newConf is K2Configuration0) configuration0 = new K2Configuration0(newConf.ToRawByte());
        }

        public override void UpdateConfiguration2(Configuration02 newConf)
        {
            if (newConf != null && newConf is K2Configuration2) configuration2 = new K2Configuration2(newConf.ToRawByte());
        }

        public override void UpdateConfiguration4(Configuration4 newConf)
        {
            if (newConf != null && newConf is K2Configuration4) configuration4 = new K2Configuration4(newConf.ToRawByte());
        }

        public override void UpdateConfiguration5(Configuration5 newConf)
        {
            if (newConf != null && newConf is K2Configuration5) configuration5 = new K2Configuration5(newConf.ToRawByte());
        }

        public override void UpdateConfiguration6(Configuration6 newConf)
        {
            if (newConf != null && newConf is K2Configuration6) configuration6 = new K2Configuration6(newConf.ToRawByte());
        }

        public override MemorySlotLib FromEmpty()
        {
            return Record.FromEmpty(e_AnalyzerType.K2, 0);
        }

        /// <summary>
        /// Copies configuration6.ReportList item by item, so the output has the same length. When
        /// pitot is false, each entry equal to 52 becomes 0xFF; for example [3, 52, 7] becomes [3,
        /// 0xFF, 7]. Requires configuration6 to be set.
        /// </summary>
        public override byte[] ReportListGet(Boolean pitot)
        {
            List<byte> list = new List<byte>();

            foreach (byte item in configuration6.ReportList)
            {
                if (item == 52 && pitot == false)
                {
                    list.Add((byte)0xFF);
                }
                else
                {
                    list.Add(item);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Returns configuration6's array itself, so writes to it change the stored configuration.
        /// </summary>
        public override byte[] AnalysesListAll => configuration6.AnalysisList;

        /// <summary>
        /// Derived from AnalysesListAll on each read through Analysis2Reports, so it follows any
        /// change to the analysis list.
        /// </summary>
        public override byte[] ReportsListAll => K2DataStructsFunctions.Analysis2Reports(AnalysesListAll);
    }
}
