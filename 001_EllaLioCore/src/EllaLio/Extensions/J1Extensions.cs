/*
 * Converts data-logger modes between the universal e_DataLoggerModesU enum and the sw.j1grpc gRPC
 * types, and turns a mode into display text. Each conversion is a switch table that reports
 * unmapped input through the optional err callback and returns a fallback instead of throwing. The
 * j1 overload of ToTrans first converts to the universal enum, so both text paths share one table.
 */
using EllaLio.Core.Data.Analyzer;
using MITEVEX.Lang.Core;
using System;

namespace EllaLio.Extensions
{
    public static class J1Extensions
    {

        /// <summary>
        /// Converto e-DataloggerMode in tipo j1
        /// </summary>
        /// <param name="chemistMode"></param>
        /// <param name="err">Log in caso errore</param>
        /// <returns></returns>        
        public static sw.j1grpc.DataloggerMode ToJ1DLModeEnum(this e_DataLoggerModesU chemistMode, Action<string> err)
        {
            switch (chemistMode)
            {
                case e_DataLoggerModesU.DATA_LOGGER_MANUAL:
                    return sw.j1grpc.DataloggerMode.Manual;
                case e_DataLoggerModesU.DATA_LOGGER_UNI10389:
                    return sw.j1grpc.DataloggerMode.Uni10389;
                case e_DataLoggerModesU.DATA_LOGGER_DATALOGGER:
                    return sw.j1grpc.DataloggerMode.Datalogger;
                case e_DataLoggerModesU.DATA_LOGGER_ATESTATION:
                    return sw.j1grpc.DataloggerMode.Attestation;
                case e_DataLoggerModesU.DATA_LOGGER_SNAPSHOT:
                    return sw.j1grpc.DataloggerMode.Snapshot;
                case e_DataLoggerModesU.DATA_LOGGER_UNI10389_2:
                    return sw.j1grpc.DataloggerMode.Uni103892;
                // BImSchV and PERIODIC have no j1 counterpart here. For example, BImSchV becomes
                // Datalogger after the warning and comes back through ToUniversalDlModeEnum as
                // DATA_LOGGER_DATALOGGER, not as BImSchV.
                default:
                    err?.Invoke($"Warning. Defaulting {chemistMode} to AUTO !!!");
                    return sw.j1grpc.DataloggerMode.Datalogger;
            }
        }

        /// <summary>
        /// Converto j1 in e-DataloggerMode
        /// </summary>
        /// <param name="j1Mode">Tipo j1</param>
        /// <param name="err">Log in caso errore</param>
        /// <returns></returns>        
        public static e_DataLoggerModesU ToUniversalDlModeEnum(this sw.j1grpc.DataloggerMode j1Mode, Action<string> err)
        {
            switch (j1Mode)
            {
                case sw.j1grpc.DataloggerMode.Datalogger:
                    return e_DataLoggerModesU.DATA_LOGGER_DATALOGGER;
                case sw.j1grpc.DataloggerMode.Uni10389:
                    return e_DataLoggerModesU.DATA_LOGGER_UNI10389;
                case sw.j1grpc.DataloggerMode.Snapshot:
                    return e_DataLoggerModesU.DATA_LOGGER_SNAPSHOT;
                case sw.j1grpc.DataloggerMode.Manual:
                    return e_DataLoggerModesU.DATA_LOGGER_MANUAL;
                case sw.j1grpc.DataloggerMode.Attestation:
                    return e_DataLoggerModesU.DATA_LOGGER_ATESTATION;
                case sw.j1grpc.DataloggerMode.Uni103892:
                    return e_DataLoggerModesU.DATA_LOGGER_UNI10389_2;
                // Six j1 modes map back one to one. Any other value becomes MANUAL, which differs
                // from the Datalogger fallback used in the opposite direction.
                default:
                    err?.Invoke($"Warning. Defaulting {j1Mode} to MANUAL !!!");
                    return e_DataLoggerModesU.DATA_LOGGER_MANUAL;
            }
        }
        /// <summary>
        /// Converto chemist dataloggerMode + record in j1 tipo analisys
        /// </summary>
        /// <param name="chemistMode"></param>
        /// <param name="recordNumber"></param>
        /// <returns></returns>
        public static sw.j1grpc.AnalysisType ToJ1AnalysisTypeEnum(this DATA_LOGGER_MODE_ENUM chemistMode, uint recordNumber)
        {
            // Only UNI10389, BImSchV and ATESTATION get a dedicated analysis type. MANUAL,
            // DATALOGGER and every other mode give Standard, and nothing is reported because this
            // method takes no err callback.
            switch (chemistMode)
            {
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389:
                    return sw.j1grpc.AnalysisType.Uni10389;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV:
                    return sw.j1grpc.AnalysisType.BImSchV;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_ATESTATION:
                    return sw.j1grpc.AnalysisType.Attestation;
                default:
                    return sw.j1grpc.AnalysisType.Standard;
            }
        }

        /// <summary>
        /// Every value ToUniversalDlModeEnum can return has a case in the universal overload. An
        /// unknown j1 mode therefore logs only the MANUAL warning and renders as the manual text,
        /// never as the placeholder.
        /// </summary>
        public static string ToTrans(this sw.j1grpc.DataloggerMode dlmJ1, bool americas, Action<string> err)
        {
            return ToTrans(dlmJ1.ToUniversalDlModeEnum(err), americas, err);
        }

        public static string ToTrans(this e_DataLoggerModesU dlm, bool americas, Action<string> err)
        {
            // Standard names are returned as fixed literals, and the manual text depends on the
            // americas flag. DATALOGGER, PERIODIC and SNAPSHOT are looked up by id through
            // LanguageManager.Instance.
            switch (dlm)
            {
                case e_DataLoggerModesU.DATA_LOGGER_MANUAL:
                    return LangConsts.ManualSnapshot(americas);
                case e_DataLoggerModesU.DATA_LOGGER_UNI10389:
                    return "UNI 10389-1";
                case e_DataLoggerModesU.DATA_LOGGER_BImSchV:
                    return "BImSchV";
                case e_DataLoggerModesU.DATA_LOGGER_DATALOGGER:
                    return LanguageManager.Instance[3140, false];
                case e_DataLoggerModesU.DATA_LOGGER_PERIODIC:
                    return LanguageManager.Instance[3255, false];
                case e_DataLoggerModesU.DATA_LOGGER_ATESTATION:
                    return "AdE";
                case e_DataLoggerModesU.DATA_LOGGER_SNAPSHOT:
                    return LanguageManager.Instance[3712, false];
                case e_DataLoggerModesU.DATA_LOGGER_UNI10389_2:
                    return "UNI 10389-2";

                // Unrecognised modes are reported through err and shown as a placeholder, so the
                // call does not fail on an unknown mode.
                default:
                    err?.Invoke($"Dataloggermode not recognized: {dlm}");
                    return "---";
            }
        }
    }


}
