/*
 * Holds the analyzer-wide data of a K6 unit on top of the K0 analyzer data: configuration blocks,
 * alarms, headers, operators, service info, fuels, sensors and languages. It supports custom
 * binary serialization through a key-based constructor paired with GetObjectData. It answers
 * K6-specific questions such as the sensor count, whether a gas sensor is enabled, and which
 * reports and analyses are listed. Sensor checks combine per-position gas types from
 * Configuration5 with the bit mask in Configuration2.GasPosition. Copy builds a new instance from
 * copies of each block and backs the serialization hash.
 */
using System;
using System.Collections.Generic;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K0.Data.Analyzer;

namespace EllaLio.Core.K6.Data.Analyzer
{
    [Serializable()]
    public class K6AnalyzerData : K0AnalyzerData
    {


        /// <summary>
        /// Upper bound on gas indices, returned by SensorsCount. K6Analysis and K6Calculation also
        /// use it to bound their gas array accessors, so changing it widens or narrows those checks
        /// too.
        /// </summary>
        public static int SENSORS_COUNT = 6;

        public K6AnalyzerData()
            : base()
        {
        }


        /// <summary>
        /// Each key read here that GetObjectData also writes must keep the same name in both
        /// places, or reading fails. Fuels are appended to the existing _Fuels list rather than
        /// replacing it, and SerializationFlavourAddition reads any extra data last.
        /// </summary>
        public K6AnalyzerData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            vComDataVersionT = (K6VComVersionDataT)info.GetValue("K6VComDataVersionT", typeof(K6VComVersionDataT));
            vComVersionSystemT = (VComVersionSystemT)info.GetValue("VComVersionSystemT", typeof(VComVersionSystemT));
            configuration0 = (K6Configuration0)info.GetValue("K6Configuration0", typeof(K6Configuration0));
            configuration2 = (K6Configuration2)info.GetValue("K6Configuration2", typeof(K6Configuration2));
            configuration4 = (K6Configuration4)info.GetValue("K6Configuration4", typeof(K6Configuration4));
            configuration5 = (K6Configuration5)info.GetValue("K6Configuration5", typeof(K6Configuration5));
            configuration6 = (K6Configuration6)info.GetValue("K6Configuration6", typeof(K6Configuration6));
            _Alarms = (Alarms)info.GetValue("Alarms", typeof(Alarms));
            headers = (Headers)info.GetValue("Headers", typeof(Headers));
            operators = (EllaLio.Core.Data.Analyzer.Operators)info.GetValue("Operators", typeof(EllaLio.Core.Data.Analyzer.Operators));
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
            get
            {
                return e_AnalyzerType.K6;
            }
        }

        public override bool BeGreenEdition
        {
            get
            {
                // Returns true only when configuration2 is a K6Configuration2 whose
                // InternalPrinterOff equals 1. A null or different block makes the
                // null-conditional yield null, which does not equal 1, so the result is false.
                return ((configuration2 as K6Configuration2)?.InternalPrinterOff == 1);

            }
        }

        public override List<Alarm> AlarmsToList
        {
            get
            {
                // Positions are 1-based and follow the order of _Alarms.Number, so three entries
                // become K6Alarm objects at positions 1, 2 and 3.
                List<Alarm> res = new List<Alarm>();
                Alarm a;
                int position = 1;
                foreach (var element in _Alarms.Number)
                {
                    a = new K6Alarm(position, element);
                    res.Add(a);
                    position++;
                }
                return res;
            }
        }
        public override int MaxRecordNumber => K6Record.MAX_RECORD_NUMBER;

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            // Writes the version data, configuration blocks 0, 2, 4, 5 and 6, alarms, headers,
            // operators and service info. Blocks 1, 3 and 7 are not written, and
            // SerializationFlavourAddition appends its data last.
            info.AddValue("K6VComDataVersionT", vComDataVersionT);
            info.AddValue("VComVersionSystemT", vComVersionSystemT);
            info.AddValue("K6Configuration0", configuration0);
            info.AddValue("K6Configuration2", configuration2);
            info.AddValue("K6Configuration4", configuration4);
            info.AddValue("K6Configuration5", configuration5);
            info.AddValue("K6Configuration6", configuration6);
            info.AddValue("Alarms", _Alarms);
            info.AddValue("Headers", headers);
            info.AddValue("Operators", operators);
            info.AddValue("InfoService", infoService);
            SerializationFlavourAddition(info, ctxt);
        }

        public override int GetSerializationHash()
        {
            // Clears Configuration1, 3 and 7, Calibration, Maintenance and RTC on a throwaway copy
            // before hashing, so this object keeps those blocks while the hash is taken without
            // them.
            K6AnalyzerData tmpK6sd;
            tmpK6sd = this.Copy();
            tmpK6sd.Configuration1 = null;
            tmpK6sd.Configuration3 = null;
            tmpK6sd.Configuration7 = null;
            tmpK6sd.Calibration = null;
            tmpK6sd.Maintenance = null;
            tmpK6sd.RTC = null;
            return tmpK6sd.GetHashCode();
        }

        /// <summary>
        /// Each configuration block is copied through its own Copy; a null block stays null in the
        /// copy.
        /// </summary>
        public K6AnalyzerData Copy()
        {
            K6AnalyzerData res;

            // Version data, calibration and RTC are not assigned in this initializer.
            res = new K6AnalyzerData()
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

            // The fuel, sensor and language lists are new lists, but their items are added as they
            // are, without calling Copy on each one.
            res._Fuels.AddRange(this._Fuels);
            res.sensors = new List<SensorLib>();
            res.sensors.AddRange(Sensors.ToArray());
            res.languages = new List<AnalyzerLanguage>();
            res.languages.AddRange(Languages.ToArray());
            return res;
        }      

        public override bool SensorEnabled(int id, bool excludeO2 = false)
        {
            bool res = false;

            // When Configuration5 is null, or the id matches none of the indices below, the result
            // stays false.
            if (Configuration5 != null)
            {
                if (id == Configuration5.GAS1_INDEX)
                {
                    // Each gas position N pairs with bit N-1 of GasPosition. GAS1 uses 0x01, GAS2
                    // uses 0x02, and so on up to GAS6 with 0x20. For example, GasPosition 0x05
                    // sets the bits for positions 1 and 3, and those sensors are enabled when
                    // their type is not TYPE_DUMMY.
                    if ((Configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                        ((Configuration2.GasPosition & 0x00000001) != 0))
                    {
                        res = true;
                    }
                }
                else if (id == Configuration5.GAS2_INDEX)
                {
                    if ((Configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                        ((Configuration2.GasPosition & 0x00000002) != 0))
                    {
                        res = true;
                    }
                }
                else if (id == Configuration5.GAS3_INDEX)
                {
                    if ((Configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                        ((Configuration2.GasPosition & 0x00000004) != 0))
                    {
                        res = true;
                    }
                }
                else if (id == Configuration5.GAS4_INDEX)
                {
                    if ((Configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                        ((Configuration2.GasPosition & 0x00000008) != 0))
                    {
                        res = true;
                    }
                }
                else if (id == Configuration5.GAS5_INDEX)
                {
                    if ((Configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                        ((Configuration2.GasPosition & 0x00000010) != 0))
                    {
                        res = true;
                    }
                }
                else if (id == Configuration5.GAS6_INDEX)
                {
                    if ((Configuration5.GetTypeGas(id) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                        ((Configuration2.GasPosition & 0x00000020) != 0))
                    {
                        res = true;
                    }
                }
                else if (id == K6Configuration5.GASNOx_INDEX)
                {
                    // The NOx entry has no own position: it counts as enabled when checkNO
                    // succeeds for any of the six positions with that position's bit.
                    if ((checkNO(Configuration5.GAS1_INDEX, 0x00000001)) ||
                        (checkNO(Configuration5.GAS2_INDEX, 0x00000002)) ||
                        (checkNO(Configuration5.GAS3_INDEX, 0x00000004)) ||
                        (checkNO(Configuration5.GAS4_INDEX, 0x00000008)) ||
                        (checkNO(Configuration5.GAS5_INDEX, 0x00000010)) ||
                        (checkNO(Configuration5.GAS6_INDEX, 0x00000020))
                        )
                    {
                        res = true;
                    }
                }
            }
            return res;
        }

        public override MemorySlotLib FromEmpty()
        {
            // Asks Record for an empty memory slot of the K6 family with the argument 0.
            return Record.FromEmpty(e_AnalyzerType.K6, 0);
        }

        public override byte[] ReportListGet(bool pitot)
        {
            // Returns a copy of configuration6.ReportList of the same length. When pitot is false,
            // each 36 is replaced by 255. For example, [12, 36, 40] becomes [12, 255, 40], and
            // with pitot true it comes back unchanged.
            List<byte> res = new List<byte>();
            foreach (byte element in configuration6.ReportList)
            {
                if ((element == 36) && (!pitot))
                {
                    res.Add(255);
                }
                else
                {
                    res.Add(element);
                }
            }
            return res.ToArray();
        }

      public override byte[] AnalysesListAll => this.configuration6.AnalysisList;

    /// <summary>
    /// Derived from AnalysesListAll through K6DataStructsFunctions.Analysis2Reports, so it follows
    /// configuration6's analysis list.
    /// </summary>
    public override byte[] ReportsListAll => K6DataStructsFunctions.Analysis2Reports(this.AnalysesListAll);
  }
}
