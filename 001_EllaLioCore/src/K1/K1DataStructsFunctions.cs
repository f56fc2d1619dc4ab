/*
 * Describes the K1 analyzer's sensor catalogue and turns its codes into gas types, slot positions
 * and models. It also maps measure-unit enums to display text and measure types to report analysis
 * indexes. The report side uses these helpers: `K1ReportManager` filters a requested analysis list
 * with `Analysis2Reports` and labels altitude with `MU`. All members are static and work from two
 * fixed tables plus switch statements, so no call order is needed.
 */
using EllaLio.Core;
using EllaLio.Core.Data.Analyzer;
using MITEVEX.Lang.Core;
using System.Collections.Generic;
using System.Linq;

namespace EllaLio.Core.K1
{
    public static class K1DataStructsFunctions
    {
        /// <summary>
        /// Each row holds four boxed cells in column order: sensor code, gas, manufacturer name and
        /// model. Readers cast by column index, so a reordered column breaks `GetSensorModelFor` at
        /// runtime with an invalid cast rather than at compile time.
        /// </summary>
        public static object[,] SensorParametersDatabase = new object[,]
        {

            // CODE          GAS     SENSOR MANUFACT   SENSOR
            { SensorCode.AACSE50 , SensorGas.O2, "ALPHASENSE",  SensorModel.MODEL_O2A2NI},
            { SensorCode.AACSE54 , SensorGas.CO, "DD_SCIENTIFIC",  SensorModel.MODEL_GS_4COF},
            { SensorCode.AACSE58 , SensorGas.CO, "ALPHASENSE",  SensorModel.MODEL_COAX},
            { SensorCode.AACSE60 , SensorGas.NO, "NEMOTO",  SensorModel.MODEL_NE4_NO},
            { SensorCode.AACSE64 , SensorGas.NO, "ALPHASENSE",  SensorModel.MODEL_NO_A1},
            { SensorCode.AACSE67 , SensorGas.O2, "CITY",  SensorModel.MODEL_4OXV},
            { SensorCode.AACSE70 , SensorGas.O2, "DD_SCIENTIFIC",  SensorModel.MODEL_S_4OX},
        };


        /// <summary>
        /// Each row is a mounting position and holds the byte values of the sensor codes that fit
        /// there. 255 pads the shorter rows so every row has three cells. `GetPosition1BasedFor`
        /// turns the row index into a position starting at 1.
        /// </summary>
        static byte[,] mConfigurableSensors = new byte[,]
        {
            {(byte)SensorCode.AACSE50 , (byte)SensorCode.AACSE67, (byte)SensorCode.AACSE70},    // POS 1
            {(byte)SensorCode.AACSE54 , (byte)SensorCode.AACSE58 , 255},                        // POS 2
            {(byte)SensorCode.AACSE60 , (byte)SensorCode.AACSE64 , 255},     // POS 3
        };
        /// <summary>
        /// Answers from its own switch, separate from the gas column of `SensorParametersDatabase`,
        /// so both must change together when a sensor is added. Any code outside the seven listed
        /// returns `SENS_GAS_TYPE_MAX`, which callers can treat as "no gas".
        /// </summary>
        public static SENS_GAS_TYPE_ENUM GetGasValue(SensorCode sensCode)
        {
            switch (sensCode)
            {
                case SensorCode.AACSE50:
                case SensorCode.AACSE67:
                case SensorCode.AACSE70:
                    return SENS_GAS_TYPE_ENUM.SENS_GAS_O2;
                case SensorCode.AACSE54:
                case SensorCode.AACSE58:
                    return SENS_GAS_TYPE_ENUM.SENS_GAS_CO;
                case SensorCode.AACSE60:
                case SensorCode.AACSE64:
                    return SENS_GAS_TYPE_ENUM.SENS_GAS_NO;
                default:
                    return SENS_GAS_TYPE_ENUM.SENS_GAS_TYPE_MAX;
            }
        }
        /// <summary>
        /// Scans the table row by row and returns row index + 1 for the first match. For example,
        /// AACSE58 is found in row 1, so 2 is returned. A return of 0 means the code has no slot.
        /// </summary>
        public static byte GetPosition1BasedFor(SensorCode sensCode)
        {
            // Codes whose byte value is 7 or more are never searched and return 0 at once; this
            // also keeps the 255 padding cells from ever matching.
            if ((byte)sensCode < 7)
            {
                for (int i = 0; i < mConfigurableSensors.GetLength(0); i++)
                {
                    for (int j = 0; j < mConfigurableSensors.GetLength(1); j++)
                    {
                        if (mConfigurableSensors[i, j] == (byte)sensCode)
                        {
                            return (byte)(i + 1);
                        }
                    }
                }
            }
            return 0;
        }
        public static SensorModel GetSensorModelFor(SensorCode sensCode)
        {
            // Linear scan on column 0; the first matching row wins. For example, AACSE64 matches
            // the fifth row and yields `MODEL_NO_A1`.
            for (int i = 0; i < SensorParametersDatabase.GetLength(0); i++)
            {
                if ((SensorCode)SensorParametersDatabase[i, 0] == sensCode)
                {
                    return (SensorModel)SensorParametersDatabase[i, 3];
                }
            }
            // `MODEL_MAX` is the not-found result for codes absent from the table.
            return SensorModel.MODEL_MAX;
        }
        /// <summary>
        /// Returns the unit text shown next to a value. Units without a case fall back to a
        /// translated text taken from the language manager, so the result depends on the current
        /// language.
        /// </summary>
        public static string MU(MeasUnitType mu)
        {
            switch (mu)
            {
                case MeasUnitType.Min:
                    return "ppm";
                case MeasUnitType.mg_m3:
                    return "mg/m3";
                case MeasUnitType.mg_kWh:
                    return "mg/kWh";
                case MeasUnitType.g_GJ:
                    return "g/GJ";
                case MeasUnitType.g_m3:
                    return "g/m3";
                case MeasUnitType.g_kWh:
                    return "g/kWh";
                case MeasUnitType.pct:
                    return "%";
                case MeasUnitType.TempMin:
                    {
                        var s = $"°C";
                        return s.ToString();
                    }
                case MeasUnitType.oF:
                    {
                        return "°F";
                    }
                case MeasUnitType.TempMax:
                    return "hPa";
                case MeasUnitType.Pa:
                    return "Pa";
                case MeasUnitType.mbar:
                    return "mbar";
                case MeasUnitType.mmH2O:
                    return "mmH2O";
                case MeasUnitType.mmHg:
                    return "mmHg";
                case MeasUnitType.inH2O:
                    return "inH2O";
                case MeasUnitType.psi:
                    return "psi";
                case MeasUnitType.PressMax:
                    return "m";
                case MeasUnitType.ft:
                    return "ft";
                case MeasUnitType.AltitudeMax:
                    return "m/s";
                case MeasUnitType.km_h:
                    return "km/h";
                case MeasUnitType.fpm:
                    return "fpm";
                case MeasUnitType.mph:
                    return "mph";
                case MeasUnitType.SpeedMax:
                    return "mV";
                case MeasUnitType.uV:
                    return "uV";
                case MeasUnitType.VoltageMax:
                    return "uA";
                case MeasUnitType.kg_m3:
                    return "kg/m3";
                case MeasUnitType.kg_kg:
                    return "kg/kg";
                case MeasUnitType.kJ_kg:
                    return "kJ/kg";
                case MeasUnitType.dimensionless:
                    // A dimensionless unit gets an empty label, not the fallback text.
                    return "";
                case MeasUnitType.ng_J:
                    return "ng/J";
                default:
                    return LanguageManager.Instance[239, false];
            }
        }
        /// <summary>
        /// Maps each supported measure type to the analysis index of the same name. Any other type
        /// gives `ANALYSIS_INDEX_INVALID`, which `Analysis2Reports` relies on when it filters.
        /// </summary>
        public static AnalysisIndex TypeToAnalysisIndex(MeasureType type)
        {
            switch (type)
            {
                case MeasureType.T_FLUE:
                    return AnalysisIndex.T_FLUE;
                case MeasureType.T_AIR:
                    return AnalysisIndex.T_AIR;
                case MeasureType.T_DT:
                    return AnalysisIndex.T_DT;
                case MeasureType.CNC_O2_GAS:
                    return AnalysisIndex.CNC_O2_GAS;
                case MeasureType.CNC_CO_GAS:
                    return AnalysisIndex.CNC_CO_GAS;
                case MeasureType.CNC_CO_GAS_ref0:
                    return AnalysisIndex.CNC_CO_GAS_ref0;
                case MeasureType.CNC_CO_GAS_refO2:
                    return AnalysisIndex.CNC_CO_GAS_refO2;
                case MeasureType.CNC_NO_GAS:
                    return AnalysisIndex.CNC_NO_GAS;
                case MeasureType.CNC_NO_GAS_ref0:
                    return AnalysisIndex.CNC_NO_GAS_ref0;
                case MeasureType.CNC_NO_GAS_refO2:
                    return AnalysisIndex.CNC_NO_GAS_refO2;
                case MeasureType.CNC_CO2_T:
                    return AnalysisIndex.CNC_CO2_T;
                case MeasureType.LAMBDA:
                    return AnalysisIndex.LAMBDA;
                case MeasureType.EXC_AIR:
                    return AnalysisIndex.EXC_AIR;
                case MeasureType.QS:
                    return AnalysisIndex.QS;
                case MeasureType.ES:
                    return AnalysisIndex.ES;
                case MeasureType.EC:
                    return AnalysisIndex.EC;
                case MeasureType.ET:
                    return AnalysisIndex.ET;
                case MeasureType.QS_HHV:
                    return AnalysisIndex.QS_HHV;
                case MeasureType.ES_HHV:
                    return AnalysisIndex.ES_HHV;
                case MeasureType.EC_HHV:
                    return AnalysisIndex.EC_HHV;
                case MeasureType.ET_HHV:
                    return AnalysisIndex.ET_HHV;
                case MeasureType.QT_HHV:
                    return AnalysisIndex.QT_HHV;
                case MeasureType.CNC_NOx_GAS:
                    return AnalysisIndex.CNC_NOx_GAS;
                case MeasureType.CNC_NOx_GAS_ref0:
                    return AnalysisIndex.CNC_NOx_GAS_ref0;
                case MeasureType.CNC_NOx_GAS_refO2:
                    return AnalysisIndex.CNC_NOx_GAS_refO2;
                case MeasureType.POISON_INDEX:
                    return AnalysisIndex.POISON_INDEX;
                default:
                    return AnalysisIndex.ANALYSIS_INDEX_INVALID;
            }
        }
        /// <summary>
        /// Turns raw measure-type bytes into report row indexes and keeps their input order. Empty
        /// input gives an empty array, and a null array throws when enumerated. The result can be
        /// shorter than the input, and its length sets how many data rows `K1ReportManager`
        /// allocates.
        /// </summary>
        public static byte[] Analysis2Reports(byte[] analysesList)
        {
            List<byte> reportList = new List<byte>();
            foreach (var measure in analysesList)
            {
                var reportIndex = TypeToAnalysisIndex((MeasureType)measure);
                // Only indexes whose byte value is below 32 become report rows; any other index is
                // silently dropped.
                if ((byte)reportIndex < 32)
                {
                    reportList.Add((byte)reportIndex);
                }
            }
            return reportList.ToArray();
        }
    }
}
