/*
 * Turns the raw type, mode, threshold and unit that K6Alarm inherits from Alarm into translated or
 * formatted display text, and builds the list of alarm types the user can choose from. TypeS and
 * LoadAlarmMeasures both read labels at translation index 1950 plus the type byte, so an alarm
 * type shows the same text in the list and on an alarm. ModeS and ThresholdS use the same type and
 * mode range check and fall back to the same translation key when it fails. LoadAlarmMeasures
 * reads the global AnalyzerDataProvider.AnalyzerData to decide which gas and pressure alarms
 * apply.
 */
using EllaLio.Core.Data.Analyzer;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using System;
using System.Collections.Generic;

namespace EllaLio.Core.K6.Data.Analyzer
{
    public class K6Alarm : EllaLio.Core.Data.Analyzer.Alarm
    {
        /// <summary>
        /// The label index is 1950 plus the raw type byte; LoadAlarmMeasures uses the same offset,
        /// so the selection list and alarm rows show the same text.
        /// </summary>
        public override string TypeS => LanguageManager.Instance[1950 + type, false];

        public override string ModeS
        {
            get
            {
                string mode = "";
                // Passes only when type is from ALARM_O2 up to but not including ALARM_LAST and
                // mode is from ALARM_MODE_NONE up to but not including ALARM_MODE_LAST; any other
                // combination returns the fallback translation.
                if (type >= (byte)ALARM_TYPE_ENUM.ALARM_O2 && type < (byte)ALARM_TYPE_ENUM.ALARM_LAST
                    && (byte)this.mode >= (byte)ALARM_MODE_ENUM.ALARM_MODE_NONE && (byte)this.mode < (byte)ALARM_MODE_ENUM.ALARM_MODE_LAST)
                {
                    // The key is the text 0 followed by 617 plus the mode byte, so mode 2 gives
                    // key 0619; the leading 0 keeps the key four characters long while the sum
                    // stays below 1000.
                    mode = LanguageManager.Instance.GetTranslation("0" + (617 + (byte)this.mode));
                }
                else
                    return LanguageManager.Instance.GetTranslation("0600");
                return mode;
            }
        }

        public override string ThresholdS
        {
            get
            {
                if (type >= (byte)ALARM_TYPE_ENUM.ALARM_O2 && type < (byte)ALARM_TYPE_ENUM.ALARM_LAST
                    && (byte)this.mode >= (byte)ALARM_MODE_ENUM.ALARM_MODE_NONE && (byte)this.mode < (byte)ALARM_MODE_ENUM.ALARM_MODE_LAST)
                {
                    // The raw threshold is scaled by ten to the power Resol: thres 125 with Resol
                    // -1 gives 125 × 0.1 = 12.5. Converting the double to decimal before ToString
                    // keeps at most 15 significant digits, and a result outside the decimal range
                    // throws OverflowException.
                    return ((decimal)(thres * Math.Pow(10, Resol))).ToString();
                }
                return LanguageManager.Instance.GetTranslation("0600");
            }
        }
        /// <summary>
        /// Passes the id and the raw alarm structure straight to Alarm; this class adds no state of
        /// its own.
        /// </summary>
        public K6Alarm(int id, EllaLio.Core.Data.Analyzer.DataStructs.SINGLE_ALARM singleAlarm) : base(id, singleAlarm) { }

        /// <summary>
        /// The same Unit byte is read as a gas, pressure or temperature unit depending on the alarm
        /// type, so the switch picks the enum to cast it to; any type not listed returns an empty
        /// string.
        /// </summary>
        protected override string getMUByAlarm()
        {
            string mu = "";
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
                case ALARM_TYPE_ENUM.ALARM_NH3:
                case ALARM_TYPE_ENUM.ALARM_H2:
                    mu = EllaLio.Core.Report.ReportStringsManager.GetMUTrans((EllaLio.Core.Data.Analyzer.UNIT_GAS_ENUM)Unit);
                    break;
                case ALARM_TYPE_ENUM.ALARM_PdiffInt:
                case ALARM_TYPE_ENUM.ALARM_PlowExt:
                    mu = EllaLio.Core.Report.ReportStringsManager.GetMUTrans((EllaLio.Core.Data.Analyzer.UNIT_PRESS_ENUM)Unit);
                    break;
                case ALARM_TYPE_ENUM.ALARM_T1:
                case ALARM_TYPE_ENUM.ALARM_T2:
                    mu = EllaLio.Core.Report.ReportStringsManager.GetMUTrans((EllaLio.Core.Data.Analyzer.UNIT_TEMP_ENUM)Unit);
                    break;
            }
            return mu;
        }

        /// <summary>
        /// Returns the selectable alarm types with their translated labels in a fixed order:
        /// ALARM_EMPTY, enabled gases in slot order 1 to 6, PdiffInt, optionally PlowExt, then T1
        /// and T2. With no analyzer data, only ALARM_EMPTY, T1 and T2 are returned.
        /// </summary>
        internal static List<EnumTrans<byte>> LoadAlarmMeasures(EllaLio.Core.Data.Analyzer.AnalyzerData aData)
        {
            List<EnumTrans<byte>> ltrans = new List<EnumTrans<byte>>();

            ALARM_TYPE_ENUM alarmGasType = ALARM_TYPE_ENUM.ALARM_EMPTY;
            List<ALARM_TYPE_ENUM> gasTypes = new List<ALARM_TYPE_ENUM>();
            // ALARM_EMPTY is always the first entry, whatever the configuration.
            gasTypes.Add(ALARM_TYPE_ENUM.ALARM_EMPTY);
            if (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData != null)
            {
                // Each slot's measured gas type is mapped to an alarm type, and a mapped value of
                // 0 is left out.
                alarmGasType = K6DataStructsFunctions.AlarmGasType(EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS1_INDEX));
                // A slot is added only if its gas type is not TYPE_DUMMY, its bit is set in
                // GasPosition (1, 2, 4, 8, 16, 32 for slots 1 to 6) and its mapping is non-zero.
                // For example, GasPosition 5 (binary 101) lets only slots 1 and 3 qualify. Two
                // slots that map to the same alarm type are both added.
                if (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS1_INDEX) != EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY
                    && (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 1) != 0
                    && alarmGasType != 0)
                {
                    gasTypes.Add(alarmGasType);
                }
                alarmGasType = K6DataStructsFunctions.AlarmGasType(EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS2_INDEX));
                if (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS2_INDEX) != EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY
                    && (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 2) != 0
                    && alarmGasType != 0)
                {
                    gasTypes.Add(alarmGasType);
                }
                alarmGasType = K6DataStructsFunctions.AlarmGasType(EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS3_INDEX));
                if (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS3_INDEX) != EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY
                    && (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 4) != 0
                    && alarmGasType != 0)
                {
                    gasTypes.Add(alarmGasType);
                }
                alarmGasType = K6DataStructsFunctions.AlarmGasType(EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS4_INDEX));
                if (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS4_INDEX) != EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY
                    && (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 8) != 0
                    && alarmGasType != 0)
                {
                    gasTypes.Add(alarmGasType);
                }
                alarmGasType = K6DataStructsFunctions.AlarmGasType(EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS5_INDEX));
                if (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS5_INDEX) != EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY
                    && (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 16) != 0
                    && alarmGasType != 0)
                {
                    gasTypes.Add(alarmGasType);
                }
                alarmGasType = K6DataStructsFunctions.AlarmGasType(EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS6_INDEX));
                if (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration5.GetTypeGas(EllaLio.Core.Data.Analyzer.Configuration5.GAS6_INDEX) != EllaLio.Core.Data.Analyzer.MEAS_TYPE_ENUM.TYPE_DUMMY
                    && (EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration2.GasPosition & 32) != 0
                    && alarmGasType != 0)
                {
                    gasTypes.Add(alarmGasType);
                }

                // PdiffInt is added whenever analyzer data exists, and PlowExt only when the K6
                // flag equals 1. The cast needs Configuration2 to be a K6Configuration2; otherwise
                // it throws InvalidCastException.
                gasTypes.Add(ALARM_TYPE_ENUM.ALARM_PdiffInt);
                if (((K6Configuration2)EllaLio.Core.Data.Analyzer.AnalyzerDataProvider.AnalyzerData.Configuration2).PlowExt == 1)
                    gasTypes.Add(ALARM_TYPE_ENUM.ALARM_PlowExt);
            }
            // The temperature alarms are added even when there is no analyzer data.
            gasTypes.Add(ALARM_TYPE_ENUM.ALARM_T1);
            gasTypes.Add(ALARM_TYPE_ENUM.ALARM_T2);
            // The enum is stored as a byte so it matches the raw type byte an alarm carries.
            foreach(ALARM_TYPE_ENUM gt in gasTypes)
                ltrans.Add(new MITEVEX.Lang.EnumTrans<byte>() { Enum = (byte)gt, Trans = LanguageManager.Instance[1950 + (byte)gt, false] });
            return ltrans;
        }
    }
}
