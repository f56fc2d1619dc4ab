/*
 * Holds the state of one K0-family analyzer on top of the shared AnalyzerData base: typed
 * configuration blocks, alarms, headers, operators, service info and fuels. The
 * UpdateConfiguration methods replace each stored block by rebuilding it from raw bytes, and Copy
 * builds a new instance one block at a time. Runtime serialization goes through GetObjectData and
 * the matching constructor, which use the same key names and then hand off to
 * SerializationFlavourAddition. Alarm lists, sensor-enable checks and report lists are worked out
 * from the stored blocks on each call, so the blocks they read must be assigned before they are
 * used.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;
using EllaLio.Core.Data.Analyzer;
using System.Linq;

namespace EllaLio.Core.K0.Data.Analyzer
{
    [Serializable()]
    public partial class K0AnalyzerData : AnalyzerData, ISerializable
    {
        /// <summary>
        /// Sensor slot count for the family. K0Calculation also uses it as the exclusive upper
        /// bound of its per-gas index checks, so changing it changes which indexes those checks
        /// accept.
        /// </summary>
        public static int SENSORS_COUNT = 4;

        #region Constructor

        /// <summary>
        /// Parameterless form, also used by Copy, which fills the fields afterwards.
        /// </summary>
        public K0AnalyzerData()
        : base(1)
        {
        }

        /// <summary>
        /// Deserialization constructor. Each key read here must have been stored under exactly the
        /// same name, because GetValue throws SerializationException for a name that is absent.
        /// </summary>
        public K0AnalyzerData(SerializationInfo info, StreamingContext ctxt)
        : base(1)
        {
            vComDataVersionT = (K0VComVersionDataT)info.GetValue("K0VComDataVersionT", typeof(K0VComVersionDataT));
            vComVersionSystemT = (VComVersionSystemT)info.GetValue("VComVersionSystemT", typeof(VComVersionSystemT));

            configuration0 = (K0Configuration0)info.GetValue("K0Configuration0", typeof(K0Configuration0));
            configuration2 = (K0Configuration2)info.GetValue("K0Configuration2", typeof(K0Configuration2));
            configuration4 = (K0Configuration4)info.GetValue("K0Configuration4", typeof(K0Configuration4));
            configuration5 = (K0Configuration5)info.GetValue("K0Configuration5", typeof(K0Configuration5));
            configuration6 = (K0Configuration6)info.GetValue("K0Configuration6", typeof(K0Configuration6));
            _Alarms = (Alarms)info.GetValue("Alarms", typeof(Alarms));
            headers = (Headers)info.GetValue("Headers", typeof(Headers));
            operators = (Operators)info.GetValue("Operators", typeof(Operators));
            infoService = (InfoService)info.GetValue("InfoService", typeof(InfoService));
            // Deserialized fuels are appended to the existing _Fuels list rather than replacing
            // it.
            _Fuels.AddRange((List<Fuel>)info.GetValue("Fuels", typeof(List<Fuel>)));

            SerializationFlavourAddition(info);
        }

        #endregion Constructor

        public override int SensorsCount => SENSORS_COUNT;

        public override e_AnalyzerType Family => e_AnalyzerType.K0;

        /// <summary>
        /// True only when configuration2 is a K0Configuration2 whose InternalPrinterOff equals 1. A
        /// null block, or a block of another type, gives false through the null-conditional.
        /// </summary>
        public override bool BeGreenEdition { get => (configuration2 as K0Configuration2)?.InternalPrinterOff == 1; }

        public override List<Alarm> AlarmsToList
        {
            // Builds a fresh list on every read and wraps each entry of _Alarms.Number in a
            // K0Alarm with a 1-based position. For numbers {5, 0, 9} the result is K0Alarm(1,5),
            // K0Alarm(2,0), K0Alarm(3,9). Throws if _Alarms is null.
            get
            {
                List<Alarm> list = new List<Alarm>();
                Alarm temp;

                int i = 1;
                foreach (var item in _Alarms.Number)
                {
                    temp = new K0Alarm(i, item);
                    list.Add(temp);
                    i++;
                }

                return list;
            }
        }

        public override int MaxRecordNumber => K0Record.MAX_RECORD_NUMBER;

        /// <summary>
        /// Upper limits for the data logger period in seconds, minutes and hours, and for the
        /// logger sample count.
        /// </summary>
        public override ushort DataLoggerPeriodMax_s => 1000;
        
        public override ushort DataLoggerPeriodMax_m => 1000;
        
        public override ushort DataLoggerPeriodMax_h => 100;
        
        public override ushort DataLoggerSamplesMax => 1000;


        #region Serializable

        /// <summary>
        /// Clears the family blocks on top of the base reset; until they are assigned again,
        /// ReportListGet will throw.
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
        /// Writes the keys that the deserialization constructor reads back. Renaming a key here
        /// without changing the constructor to match makes stored data unreadable.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("K0VComDataVersionT", vComDataVersionT);
            info.AddValue("VComVersionSystemT", vComVersionSystemT);

            info.AddValue("K0Configuration0", configuration0);
            info.AddValue("K0Configuration2", configuration2);
            info.AddValue("K0Configuration4", configuration4);
            info.AddValue("K0Configuration5", configuration5);
            info.AddValue("K0Configuration6", configuration6);
            info.AddValue("Alarms", _Alarms);
            info.AddValue("Headers", headers);
            info.AddValue("Operators", operators);
            info.AddValue("InfoService", infoService);

            SerializationFlavourAddition(info, ctxt);
        }

        #endregion Serializable

        #region Partial methods
        #region GetSerializationHash

        /// <summary>
        /// Clears Configuration1, Configuration3, Configuration7, Calibration, Maintenance and RTC
        /// on a copy rather than on this instance, so calling it leaves the stored data unchanged.
        /// The result is GetHashCode of that trimmed copy.
        /// </summary>
        public override int GetSerializationHash()
        {
            K0AnalyzerData temp = Copy();

            temp.Configuration1 = null;
            temp.Configuration3 = null;
            temp.Configuration7 = null;
            temp.Calibration = null;
            temp.Maintenance = null;
            temp.RTC = null;

            return temp.GetHashCode();
        }
        #endregion GetSerializationHash

        #region DeepDopy

        /// <summary>
        /// A null configuration block, alarms, headers, operators, infoService or maintenance stays
        /// null in the copy. Fuels, sensors and languages get new lists but hold the same element
        /// references.
        /// </summary>
        public K0AnalyzerData Copy()
        {
            K0AnalyzerData newData = new K0AnalyzerData();

            newData.configuration0 = configuration0?.Copy();
            newData.configuration1 = configuration1?.Copy();
            newData.configuration2 = configuration2?.Copy();
            newData.configuration3 = configuration3?.Copy();
            newData.configuration4 = configuration4?.Copy();
            newData.configuration5 = configuration5?.Copy();
            newData.configuration6 = configuration6?.Copy();
            newData.configuration7 = configuration7?.Copy();
            newData._Alarms = _Alarms?.Copy();
            newData.headers = headers?.Copy();
            newData.operators = operators?.Copy();
            newData.infoService = infoService?.Copy();
            newData.maintenance = maintenance?.Copy();

            newData._Fuels.AddRange(_Fuels);

            newData.sensors = new List<SensorLib>();
            newData.sensors.AddRange(Sensors.ToArray());

            newData.languages = new List<AnalyzerLanguage>();
            newData.languages.AddRange(Languages.ToArray());

            return newData;
        }
        #endregion DeepDopy

        /// <summary>
        /// For GAS1 to GAS4, returns true only when that slot's type in configuration5 is not
        /// TYPE_DUMMY and its bit is set in Configuration2.GasPosition: GAS1 uses 1, GAS2 uses 2,
        /// GAS3 uses 4 and GAS4 uses 8. With GasPosition 5 (binary 0101) and no dummy types, GAS1
        /// and GAS3 are enabled. A null configuration5 or any other id gives false, and excludeO2
        /// is not read here.
        /// </summary>
        public override bool SensorEnabled(int id, bool excludeO2 = false)
        {
            bool retVal = false;

            if (configuration5 != null)
            {
                if(id == K0Configuration5.GAS1_INDEX && ((configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY) && ((Configuration2.GasPosition & (1)) != 0)))
                    retVal = true;
                else if (id == K0Configuration5.GAS2_INDEX && ((configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY) && ((Configuration2.GasPosition & (2)) != 0)))
                    retVal = true;
                else if (id == K0Configuration5.GAS3_INDEX && ((configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY) && ((Configuration2.GasPosition & (4)) != 0)))
                    retVal = true;
                else if (id == K0Configuration5.GAS4_INDEX && ((configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY) && ((Configuration2.GasPosition & (8)) != 0)))
                    retVal = true;
                else if(id == K0Configuration5.GASNOx_INDEX)
                {
                    // NOx counts as enabled when checkNO succeeds for any of the four gas slots,
                    // each paired with its own position bit.
                    if (checkNO(K0Configuration5.GAS1_INDEX, 1) || checkNO(K0Configuration5.GAS2_INDEX, 2)
                        || checkNO(K0Configuration5.GAS3_INDEX, 4) || checkNO(K0Configuration5.GAS4_INDEX, 8))
                            retVal = true;
                }
                
            }

            return retVal;
        }
        #region Configuration Update

        /// <summary>
        /// Each update accepts only the matching K0 type; a null or differently typed block is
        /// ignored and the current one stays. Rebuilding from ToRawByte stores a new object built
        /// from the argument's bytes, not the argument itself.
        /// </summary>
        public override void UpdateConfiguration0(Configuration02 newConf)
        {
            if ((newConf != null) && (newConf is K0Configuration0))
            {
                configuration0 = new K0Configuration0(newConf.ToRawByte());
            }
        }

        public override void UpdateConfiguration2(Configuration02 newConf)
        {
            if ((newConf != null) && (newConf is K0Configuration2))
            {
                configuration2 = new K0Configuration2(newConf.ToRawByte());
            }
        }

        public override void UpdateConfiguration4(Configuration4 newConf)
        {
            if ((newConf != null) && (newConf is K0Configuration4))
            {
                configuration4 = new K0Configuration4(newConf.ToRawByte());
            }
        }

        public override void UpdateConfiguration5(Configuration5 newConf)
        {
            if ((newConf != null) && (newConf is K0Configuration5))
            {
                configuration5 = new K0Configuration5(newConf.ToRawByte());
            }
        }

        public override void UpdateConfiguration6(Configuration6 newConf)
        {
            if ((newConf != null) && (newConf is K0Configuration6))
            {
                configuration6 = new K0Configuration6(newConf.ToRawByte());
            }
        }
        #endregion Configuration Update

        /// <summary>
        /// Delegates to Record.FromEmpty with the K0 family and 0.
        /// </summary>
        public override MemorySlotLib FromEmpty()
        {
            return Record.FromEmpty(e_AnalyzerType.K0, 0);
        }

        /// <summary>
        /// Copies configuration6.ReportList entry by entry, keeping its length and order; when
        /// pitot is false, each entry equal to 30 becomes 255. For example, {12, 30, 7} becomes
        /// {12, 255, 7} without pitot and stays unchanged with it. Throws if configuration6 is
        /// null.
        /// </summary>
        public override byte[] ReportListGet(bool pitot)
        {
            var temp = new List<byte>();
            foreach (var item in configuration6.ReportList)
            {
                if(item == 30 && !pitot)
                {
                    //reset -- no pitot analysis
                    temp.Add(255);
                    continue;
                }

                temp.Add(item);
            }

            return temp.ToArray();
        }
        #endregion Partial methods

        #region Convenience

        /// <summary>
        /// Both lists come from configuration6, so after Reset they throw until that block is
        /// assigned again.
        /// </summary>
        public override byte[] AnalysesListAll => configuration6.AnalysisList;

        /// <summary>
        /// Derives the report entries from the full analysis list through
        /// K0DataStructsFunctions.Analysis2Reports.
        /// </summary>
        public override byte[] ReportsListAll => K0DataStructsFunctions.Analysis2Reports(AnalysesListAll).ToArray().ToArray();
        #endregion Convenience
    }
}
