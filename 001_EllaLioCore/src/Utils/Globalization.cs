/*
 * Supplies translated display texts for analyzer values from the language manager's numbered
 * string table. It provides a list pairing time units with their labels, and a title for an
 * auxiliary measurement chosen by analysis type. Both read the translations at call time, so they
 * follow whichever language is current in the manager.
 */
using EllaLio.Core.Data.Analyzer;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using sw.j1grpc;
using System.Collections.Generic;

namespace EllaLio.Core.Utils {
    public class Globalization {

        /// <summary>
        /// Builds a fresh list on every read, with three entries in the order TIME_US, TIME_MS,
        /// UNIT_TIME_s. A caller may change the returned list without affecting later reads.
        /// </summary>
        public static List<EnumTrans<UNIT_TIME_ENUM>> TimeUnits {
            get { return new List<EnumTrans<UNIT_TIME_ENUM>>() { new EnumTrans<UNIT_TIME_ENUM>() { Enum = UNIT_TIME_ENUM.TIME_US, Trans = LanguageManager.Instance[ 465, false ] }, new EnumTrans<UNIT_TIME_ENUM>() { Enum = UNIT_TIME_ENUM.TIME_MS, Trans = LanguageManager.Instance[ 466, false ] }, new EnumTrans<UNIT_TIME_ENUM>() { Enum = UNIT_TIME_ENUM.UNIT_TIME_s, Trans = LanguageManager.Instance[ 467, false ] } }; }
        }

        /// <summary>
        /// Several analysis types share one title; for example, all five heating variants return
        /// the same text.
        /// </summary>
        public static string AuxiliaryMeasureTitle( uint sampleNum, AnalysisType? type ) {

            if( type != null ) {
                switch( type ) {
                    case AnalysisType.TurnOnTimeAn:
                        return LanguageManager.Instance[ 1132, false ];

                    case AnalysisType.TurnOffTimeAn:
                    case AnalysisType.TurnOffTime2T:
                        return LanguageManager.Instance[ 1125, false ];

                    case AnalysisType.DCCharAn:
                        return LanguageManager.Instance[ 1126, false ];

                    case AnalysisType.ContactExamine:
                        return LanguageManager.Instance[ 482, false ];

                    case AnalysisType.MotorStallTimeAn:
                        return LanguageManager.Instance[ 1129, false ];

                    case AnalysisType.MECleaningTime:
                        return LanguageManager.Instance[ 1300, false ];

                    case AnalysisType.RunHeatingAn:
                    case AnalysisType.ThreeRunHeatingAn:
                    case AnalysisType.MotorRunning4Days:
                    case AnalysisType.RunHeatingAn5T:
                    case AnalysisType.ThreeRunHeating3T:
                        return LanguageManager.Instance[ 499, false ];

                    case AnalysisType.MotorCurveFromFinalPosition:
                        return LanguageManager.Instance[ 509, false ];

                    case AnalysisType.MotorCurve2T:
                        return LanguageManager.Instance[ 483, false ];

                    case AnalysisType.LockRotorCurve:
                        return LanguageManager.Instance[ 1215, false ];

                    case AnalysisType.TurnOnTimeCapAn:
                        return LanguageManager.Instance[ 1152, false ];

                    case AnalysisType.MEHeatingAn:
                        return LanguageManager.Instance[ 1200, false ];

                    case AnalysisType.KneeTestAn:
                        return LanguageManager.Instance[ 1156, false ];

                    case AnalysisType.PDReleaseTime:
                        return LanguageManager.Instance[3335, false];

                    case AnalysisType.TemperatureTestAn:
                        return LanguageManager.Instance[ 3374, false];

                    case AnalysisType.RealTimeTempHumid:
                        return LanguageManager.Instance[3375, false];

                }
            }

            // Reached for a null type or one not listed above. sampleNum is returned as decimal
            // text, so 7 gives "7".
            return sampleNum.ToString();

        }
    }
}
