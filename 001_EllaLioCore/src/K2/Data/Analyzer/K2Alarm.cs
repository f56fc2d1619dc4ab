/*
 * Presents one analyzer alarm for display and editing, and builds the list of alarm types a user
 * can pick. The base alarm supplies type, mode, thres, Resol and Unit. The overrides here turn
 * those raw values into a translated type name, a translated mode, a scaled threshold and a unit
 * label, using translation keys computed from the raw bytes. The relay setting is stored in this
 * class and sets the shared IsChanged flag when it changes. LoadAlarmMeasures reads the global
 * AnalyzerDataProvider configuration rather than an alarm instance, so it can run before any alarm
 * exists.
 */
using EllaLio.Core.Data.Analyzer;
using static EllaLio.Core.Data.Analyzer.DataStructs;
using EllaLio.Core.Report;
using static MITEVEX.Lang.Core.LanguageManager;
using System;
using MITEVEX.Lang;
using System.Collections.Generic;

namespace EllaLio.Core.K2.Data.Analyzer
{
    public class K2Alarm : EllaLio.Core.Data.Analyzer.Alarm
    {
        /// <summary>
        /// Backing store for VolatileRelay; in this class it is assigned only through that
        /// property's setter, so every change goes past the IsChanged check.
        /// </summary>
        private RELAY_ENUM _Relay;

        public override string TypeS
        {
            // The translation key is 2200 plus the raw type byte, so type 5 looks up entry 2205;
            // LoadAlarmMeasures uses the same offset, so list labels and alarm names match.
            get { return Instance[2200 + type, false]; }
        }

        public override string ModeS
        {
            get
            {
                string strFilter = "";

                // A mode is shown only for alarm types from ALARM_O2 up to but not including
                // ALARM_FLOW_RATE, and only when the mode lies in the half-open range IR_EQUAL_0
                // to IR_UNDEFINED; every other combination falls back to the fixed key "0600".
                // ThresholdS applies the identical test, so a mode and a threshold are either both
                // shown or both replaced.
                if (((type >= (byte)ALARM_TYPE_ENUM.ALARM_O2) & (type < (byte)ALARM_TYPE_ENUM.ALARM_FLOW_RATE)) && (((byte)mode >= (byte)ALARM_MODE_ENUM.IR_EQUAL_0) & ((byte)mode < (byte)ALARM_MODE_ENUM.IR_UNDEFINED)))
                {
                    // Mode keys are 617 plus the mode byte with a leading "0"; since a byte tops
                    // out at 255 the sum stays three digits, so keys are always four characters,
                    // e.g. mode byte 3 gives 620 and the key "0620".
                    int translationCode = 617 + (byte)mode;
                    strFilter = Instance.GetTranslation("0" + translationCode.ToString());
                }
                else
                {
                    return Instance.GetTranslation("0600");
                }

                return strFilter;
            }
        }

        public override string ThresholdS
        {
            get
            {
                if (((type >= (byte)ALARM_TYPE_ENUM.ALARM_O2) & (type < (byte)ALARM_TYPE_ENUM.ALARM_FLOW_RATE)) && (((byte)mode >= (byte)ALARM_MODE_ENUM.IR_EQUAL_0) & ((byte)mode < (byte)ALARM_MODE_ENUM.IR_UNDEFINED)))
                {
                    // Scales the stored threshold by ten to the power Resol, so thres 125 with
                    // Resol -1 gives 12.5. Passing through Decimal keeps at most 15 significant
                    // digits, so a product such as 3 times 0.1 prints as 0.3 rather than
                    // 0.30000000000000004.
                    return ((Decimal)(thres * Math.Pow(10, Resol))).ToString();
                }
                else
                {
                    return Instance.GetTranslation("0600");
                }
            }
        }

        public override RELAY_ENUM VolatileRelay
        {
            get
            {
                return _Relay;
            }
            set
            {
                // IsChanged is raised only on a real change; assigning the current relay again
                // leaves the flag as it was, and this setter never clears it.
                if (_Relay != value)
                {
                    IsChanged = true;
                }
                _Relay = value;
            }
        }

        public K2Alarm(int id, SINGLE_ALARM singleAlarm, RELAY_ENUM rele) :
            base(id, singleAlarm)
        {
            // Setting through the property can raise IsChanged, so the flag is reset right after
            // and a newly built alarm starts unchanged; reversing these two lines would mark a new
            // alarm as changed whenever rele differs from the field's default.
            VolatileRelay = rele;
            IsChanged = false;
        }
        /// <summary>
        /// Chooses the unit family from the alarm type and casts the raw Unit into that family's
        /// enum before asking ReportStringsManager for its label: gas alarms use gas units, the two
        /// pressure alarms use pressure units, T1 and T2 use temperature units and the flow alarm
        /// uses flow units. Any other type, such as ALARM_AZ_RUN or ALARM_EMPTY, matches no case
        /// and returns an empty string.
        /// </summary>
        protected override string getMUByAlarm()
        {
            string measure = "";

            switch ((ALARM_TYPE_ENUM)type)
            {
                case ALARM_TYPE_ENUM.ALARM_O2:
                case ALARM_TYPE_ENUM.ALARM_CO:
                case ALARM_TYPE_ENUM.ALARM_NO:
                case ALARM_TYPE_ENUM.ALARM_NO2:
                case ALARM_TYPE_ENUM.ALARM_SO2:
                case ALARM_TYPE_ENUM.ALARM_CxHy:
                case ALARM_TYPE_ENUM.ALARM_H2S:
                case ALARM_TYPE_ENUM.ALARM_CO2IR:
                case ALARM_TYPE_ENUM.ALARM_COIR:
                case ALARM_TYPE_ENUM.ALARM_HCIR:
                case ALARM_TYPE_ENUM.ALARM_NH3:
                case ALARM_TYPE_ENUM.ALARM_H2:
                    measure = ReportStringsManager.GetMUTrans((UNIT_GAS_ENUM)Unit);
                    break;
                case ALARM_TYPE_ENUM.ALARM_PdiffInt:
                case ALARM_TYPE_ENUM.ALARM_PlowExt:
                    measure = ReportStringsManager.GetMUTrans((UNIT_PRESS_ENUM)Unit);
                    break;
                case ALARM_TYPE_ENUM.ALARM_T1:
                case ALARM_TYPE_ENUM.ALARM_T2:
                    measure = ReportStringsManager.GetMUTrans((UNIT_TEMP_ENUM)Unit);
                    break;
                case ALARM_TYPE_ENUM.ALARM_FLOW_RATE:
                    measure = ReportStringsManager.GetMUTrans((UNIT_FLOW_ENUM)Unit);
                    break;
            }
            return measure;
        }

        /// <summary>
        /// Builds the selectable alarm types, each paired with its translated name from key 2200
        /// plus the type byte. ALARM_EMPTY always comes first. Sensor and pressure entries are
        /// added only when AnalyzerDataProvider.AnalyzerData is set, while the six fixed entries
        /// from T1 onward are always appended, so with no analyzer data the result holds exactly
        /// seven entries.
        /// </summary>
        internal static List<EnumTrans<byte>> LoadAlarmMeasures(AnalyzerData aData)
        {
            List<EnumTrans<byte>> levels = new List<EnumTrans<byte>>();

            var alarmType = ALARM_TYPE_ENUM.ALARM_EMPTY;

            List<ALARM_TYPE_ENUM> list = new List<ALARM_TYPE_ENUM>
            {
                ALARM_TYPE_ENUM.ALARM_EMPTY
            };

            if (AnalyzerDataProvider.AnalyzerData != null)
            {
                // Each of the twelve sensor slots below follows one pattern: slot i (from 0) needs
                // bit i of GasPosition (1, 2, 4 up to 2048), must not be TYPE_DUMMY and must map
                // to a nonzero alarm type. For example, GasPosition 5 sets bits 0 and 2, so only
                // GAS1 and GAS3 can contribute. Entries are not deduplicated, so two slots that
                // map to the same alarm type give two entries.
                alarmType = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.AlarmGasType(AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS1_INDEX));

                if ((AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS1_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                    (AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 1) != 0 && alarmType != 0)
                {
                    list.Add(alarmType);
                }

                alarmType = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.AlarmGasType(AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS2_INDEX));

                if ((AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS2_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                    (AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 2) != 0 && alarmType != 0)
                {
                    list.Add(alarmType);
                }

                alarmType = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.AlarmGasType(AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS3_INDEX));

                if ((AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS3_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                    (AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 4) != 0 && alarmType != 0)
                {
                    list.Add(alarmType);
                }

                alarmType = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.AlarmGasType(AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS4_INDEX));

                if ((AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS4_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                    (AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 8) != 0 && alarmType != 0)
                {
                    list.Add(alarmType);
                }

                alarmType = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.AlarmGasType(AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS5_INDEX));

                if ((AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS5_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                    (AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 16) != 0 && alarmType != 0)
                {
                    list.Add(alarmType);
                }

                alarmType = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.AlarmGasType(AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS6_INDEX));

                if ((AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS6_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                    (AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 32) != 0 && alarmType != 0)
                {
                    list.Add(alarmType);
                }

                alarmType = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.AlarmGasType(AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS7_INDEX));

                if ((AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS7_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                    (AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 64) != 0 && alarmType != 0)
                {
                    list.Add(alarmType);
                }

                alarmType = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.AlarmGasType(AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS8_INDEX));

                if ((AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS8_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                    (AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 128) != 0 && alarmType != 0)
                {
                    list.Add(alarmType);
                }

                alarmType = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.AlarmGasType(AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS9_INDEX));

                if ((AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.GAS9_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                    (AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 256) != 0 && alarmType != 0)
                {
                    list.Add(alarmType);
                }

                alarmType = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.AlarmGasType(AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.NDIR_CO2IR_INDEX));

                if ((AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.NDIR_CO2IR_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                    (AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 512) != 0 && alarmType != 0)
                {
                    list.Add(alarmType);
                }

                alarmType = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.AlarmGasType(AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.NDIR_COIR_INDEX));

                if ((AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.NDIR_COIR_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                    (AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 1024) != 0 && alarmType != 0)
                {
                    list.Add(alarmType);
                }

                alarmType = EllaLio.Core.K2.Data.Analyzer.K2DataStructsFunctions.AlarmGasType(AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.NDIR_HCIR_INDEX));

                if ((AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(Configuration5.NDIR_HCIR_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY) &&
                    (AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 2048) != 0 && alarmType != 0)
                {
                    list.Add(alarmType);
                }

                // Differential pressure is offered whenever analyzer data exists. The external
                // low-pressure alarm also needs the K2-specific PlowExt flag to equal 1, and the
                // cast throws InvalidCastException if Configuration2 is not a K2Configuration2.
                list.Add(ALARM_TYPE_ENUM.ALARM_PdiffInt);

                if (((K2Configuration2)AnalyzerDataProvider.AnalyzerData.Configuration2).PlowExt == 1)
                {
                    list.Add(ALARM_TYPE_ENUM.ALARM_PlowExt);
                }
            }

            // These six types are added in this fixed order regardless of configuration, after any
            // configuration-dependent entries.
            list.Add(ALARM_TYPE_ENUM.ALARM_T1);
            list.Add(ALARM_TYPE_ENUM.ALARM_T2);
            list.Add(ALARM_TYPE_ENUM.ALARM_FLOW_RATE);
            list.Add(ALARM_TYPE_ENUM.ALARM_AZ_RUN);
            list.Add(ALARM_TYPE_ENUM.ALARM_NUM_6_7_8_9);
            list.Add(ALARM_TYPE_ENUM.ALARM_NUM_6_7_8_9_INV);

            foreach (ALARM_TYPE_ENUM alrType in list)
            {
                // The type is narrowed to a byte and then widened back to int when added to 2200,
                // matching the key TypeS uses.
                levels.Add(new EnumTrans<byte>
                {
                    Enum = (byte)alrType,
                    Trans = Instance[2200 + (byte)(alrType), false]
                });
            }

            return levels;
        }
    }
}
