/*
 * Translates data-logger modes between the universal e_DataLoggerModesU enum and
 * DATA_LOGGER_MODE_ENUM, in both directions, as extension methods. Five modes have a one-to-one
 * counterpart on each side. Anything else is reported through the optional err callback and
 * replaced by a fallback, which differs by direction. Because a fallback is not reversible, a
 * universal mode outside the five, such as DATA_LOGGER_SNAPSHOT, comes back as
 * DATA_LOGGER_DATALOGGER after a round trip.
 */
using EllaLio.Core.Data.Analyzer;
using System;

namespace EllaLio.Extensions
{
    public static class ChemistExtensions
    {
        /// <summary>
        /// Converto e-DataloggerMode in tipo chemist
        /// </summary>
        /// <param name="chemistMode"></param>
        /// <param name="err">Log in caso errore</param>
        /// <returns></returns>
        public static DATA_LOGGER_MODE_ENUM ToChemistDLModeEnum(this e_DataLoggerModesU chemistMode, Action<string> err)
        {
            switch (chemistMode)
            {
                case e_DataLoggerModesU.DATA_LOGGER_MANUAL:
                    return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MANUAL;
                case e_DataLoggerModesU.DATA_LOGGER_UNI10389:
                    return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389;
                case e_DataLoggerModesU.DATA_LOGGER_DATALOGGER:
                    return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER;
                case e_DataLoggerModesU.DATA_LOGGER_ATESTATION:
                    return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_ATESTATION;
                case e_DataLoggerModesU.DATA_LOGGER_BImSchV:
                    return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV;
                // Every universal mode without a case here, such as SNAPSHOT, UNI10389_2 or
                // PERIODIC, lands in this branch. err may be null, so the warning is optional and
                // the conversion never throws.
                default:
                    err?.Invoke($"Warning. Defaulting {chemistMode} to AUTO !!!");
                    return DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER;
            }
        }

        /// <summary>
        /// Converto chemist in e-DataloggerMode
        /// </summary>
        /// <param name="cMode">Tipo Chemist</param>
        /// <param name="err">Log in caso errore</param>
        /// <returns></returns>
        public static e_DataLoggerModesU ToUniversalDlModeEnum(this DATA_LOGGER_MODE_ENUM cMode, Action<string> err)
        {
            switch (cMode)
            {
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER:
                    return e_DataLoggerModesU.DATA_LOGGER_DATALOGGER;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389:
                    return e_DataLoggerModesU.DATA_LOGGER_UNI10389;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MANUAL:
                    return e_DataLoggerModesU.DATA_LOGGER_MANUAL;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_ATESTATION:
                    return e_DataLoggerModesU.DATA_LOGGER_ATESTATION;
                case DATA_LOGGER_MODE_ENUM.DATA_LOGGER_BImSchV:
                    return e_DataLoggerModesU.DATA_LOGGER_BImSchV;
                // Any value without a case, including one cast from an integer, falls back to
                // MANUAL here, while the opposite conversion falls back to DATALOGGER.
                default:
                    err?.Invoke($"Warning. Defaulting {cMode} to MANUAL !!!");
                    return e_DataLoggerModesU.DATA_LOGGER_MANUAL;
            }
        }
    }
}
