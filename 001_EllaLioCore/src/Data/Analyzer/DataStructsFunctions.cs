/*
 * Static helpers for an analyzer's measurements: they fold gas measurement types into families,
 * build localized sensor labels, pick unit-label lists, and convert m64 readings into the units
 * set in a Configuration5. For gas readings the entry point is UnitConvGas. It reads the unit for
 * the reading's gas family from cfg5 and hands off to a private per-gas converter. That converter
 * scales the value with Conversions tables, may apply a fuel-based and an efficiency-based step,
 * sets a resolution and writes the value back into the same m64. UnitGasActive and UnitGasEnergy
 * use the same family grouping to report the active unit and whether it is combustion dependent.
 * The rest are small utilities: byte-array equality, time and altitude conversions, percentage
 * dumps, tick/DateTime mapping and 8-character serial formatting.
 */
using EllaLio.Core.K2.Data.Analyzer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using EllaLio.Core.Data.Analyzer;

namespace EllaLio.Core.Data.Analyzer
{
    /// <summary>
    /// Holds no state of its own. Members read static tables (DataStructs, Conversions) or the
    /// LanguageManager singleton. The m64 converters modify the instance they receive and then
    /// return that same instance.
    /// </summary>
    public static class DataStructsFunctions
    {

        /// <summary>
        /// Collapses range and dilution variants onto one member of the same gas family, so two
        /// readings of the same family give the same result. For example, TYPE_CO_LOW_DIL gives
        /// TYPE_CO, TYPE_NOx_TRUE_LOW gives TYPE_NO and TYPE_CO2IR_50 gives TYPE_CO2IR_20. Any type
        /// without a case becomes TYPE_DUMMY, including TYPE_CO_EXT, TYPE_CO_H2, TYPE_VELOCITY_GAS
        /// and the temperature and pressure types.
        /// </summary>
        public static MEAS_TYPE_ENUM GetMeasTypeNormalizedType(this MEAS_TYPE_ENUM measType)
        {
            MEAS_TYPE_ENUM castedVariable = MEAS_TYPE_ENUM.TYPE_DUMMY;

            switch (measType)
            {
                case MEAS_TYPE_ENUM.TYPE_O2:
                    castedVariable = MEAS_TYPE_ENUM.TYPE_O2;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO:
                case MEAS_TYPE_ENUM.TYPE_CO_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_20000:
                case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_100000:
                case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
                    castedVariable = MEAS_TYPE_ENUM.TYPE_CO;
                    break;
                // NO2 and both NOx kinds fold into TYPE_NO as well, so this grouping does not tell
                // NO apart from NO2.
                case MEAS_TYPE_ENUM.TYPE_NO:
                case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                case MEAS_TYPE_ENUM.TYPE_NO2:
                case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
                case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
                case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
                case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
                    castedVariable = MEAS_TYPE_ENUM.TYPE_NO;
                    break;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                    castedVariable = MEAS_TYPE_ENUM.TYPE_SO2;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                    castedVariable = MEAS_TYPE_ENUM.TYPE_CxHy;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    castedVariable = MEAS_TYPE_ENUM.TYPE_H2S;
                    break;
                // The CO2IR family has no separate base member; TYPE_CO2IR_20 serves as the family
                // value for all three variants.
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    castedVariable = MEAS_TYPE_ENUM.TYPE_CO2IR_20;
                    break;
                case MEAS_TYPE_ENUM.TYPE_SNIFFER:
                    castedVariable = MEAS_TYPE_ENUM.TYPE_SNIFFER;
                    break;
                case MEAS_TYPE_ENUM.TYPE_COIR:
                    castedVariable = MEAS_TYPE_ENUM.TYPE_COIR;
                    break;
                case MEAS_TYPE_ENUM.TYPE_HCIR:
                    castedVariable = MEAS_TYPE_ENUM.TYPE_HCIR;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                    castedVariable = MEAS_TYPE_ENUM.TYPE_NH3;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2:
                case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                    castedVariable = MEAS_TYPE_ENUM.TYPE_H2;
                    break;
                // Any enum value added later also lands here until it gets its own case.
                default:
                    castedVariable = MEAS_TYPE_ENUM.TYPE_DUMMY;
                    break;
            }

            return castedVariable;
        }

        /// <summary>
        /// Builds the translation key by arithmetic instead of a table. Status values 0 to 6 map to
        /// "0" followed by 180 plus the status; status 3 gives "0183". Any other value returns
        /// NA_VALUE without calling LanguageManager.
        /// </summary>
        public static string GetSensorStatusString(SENS_STATUS_ENUM status)
        {
            var statusString = "";
            const int LANGUAGE_SEL_STATUS = 180;
            if (((byte)status >= 0) && ((byte)status <= 6))
            {
                // The int sum is appended to the string "0", so statuses in range give keys "0180"
                // through "0186", always four characters.
                statusString = LanguageManager.Instance.GetTranslation("0" + (LANGUAGE_SEL_STATUS + (byte)status));
            }
            else
            {
                statusString = LangConsts.NA_VALUE;
            }

            return statusString;
        }
        /// <summary>
        /// Maps each known sensor model to its enum name without the SENS_ prefix. Any value
        /// without a case falls back to NA_VALUE, so a new SENS_NAME_ENUM member shows as NA until
        /// a case is added here.
        /// </summary>
        public static string GetSensorName(SENS_NAME_ENUM name)
        {
            var nameString = "";

            switch (name)
            {
                case SENS_NAME_ENUM.SENS_AACSE11:
                    nameString = "AACSE11";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE12:
                    nameString = "AACSE12";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE10:
                    nameString = "AACSE10";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE15:
                    nameString = "AACSE15";
                    break;
                case SENS_NAME_ENUM.SENS_AACSExx: //AS11 SENZORE GENERICO
                    nameString = "AACSExx";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE13:
                    nameString = "AACSE13";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE14:
                    nameString = "AACSE14";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE18:
                    nameString = "AACSE18";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE17:
                    nameString = "AACSE17";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE23:
                    nameString = "AACSE23";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE20:
                    nameString = "AACSE20";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE34:
                    nameString = "AACSE34";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE21:
                    nameString = "AACSE21";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE30:
                    nameString = "AACSE30";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE19:
                    nameString = "AACSE19";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE35:
                    nameString = "AACSE35";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE38_1:
                    nameString = "AACSE38_1";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE38_2:
                    nameString = "AACSE38_2";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE38_3:
                    nameString = "AACSE38_3";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE24:
                    nameString = "AACSE24";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE25:
                    nameString = "AACSE25";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE26:
                    nameString = "AACSE26";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE28:
                    nameString = "AACSE28";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE39:
                    nameString = "AACSE39";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE40:
                    nameString = "AACSE40";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE41:
                    nameString = "AACSE41";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE42:
                    nameString = "AACSE42";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE43:
                    nameString = "AACSE43";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE44:
                    nameString = "AACSE44";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE45:
                    nameString = "AACSE45";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE47:
                    nameString = "AACSE47";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE48:
                    nameString = "AACSE48";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE56:
                    nameString = "AACSE56";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE57:
                    nameString = "AACSE57";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE68:
                    nameString = "AACSE68";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE71:
                    nameString = "AACSE71";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE72:
                    nameString = "AACSE72";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE73:
                    nameString = "AACSE73";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE74:
                    nameString = "AACSE74";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE75:
                    nameString = "AACSE75";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE76_1:
                    nameString = "AACSE76_1";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE76_2:
                    nameString = "AACSE76_2";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE76_3:
                    nameString = "AACSE76_3";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE77:
                    nameString = "AACSE77";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE78:
                    nameString = "AACSE78";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE79:
                    nameString = "AACSE79";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE80_1:
                    nameString = "AACSE80_1";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE80_2:
                    nameString = "AACSE80_2";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE80_3:
                    nameString = "AACSE80_3";
                    break;
                case SENS_NAME_ENUM.SENS_AACSE81R:
                    nameString = "AACSE81R";
                    break;
                default:
                    nameString = LangConsts.NA_VALUE;
                    break;
            }

            return nameString;
        }

        /// <summary>
        /// Turns a list into a DataTable with one column per property of T as reported by
        /// TypeDescriptor, named after the property and typed with its property type. Each item
        /// becomes one row, in list order, with columns in descriptor order. An empty list gives a
        /// table with columns and no rows. A null list throws NullReferenceException when the
        /// foreach starts.
        /// </summary>
        public static DataTable ToDataTable<T>(this IList<T> data)
        {
            PropertyDescriptorCollection props =
                TypeDescriptor.GetProperties(typeof(T));
            DataTable table = new DataTable();
            int dsC;
            // The column loop runs over the same descriptor collection used later to read values,
            // so column i always matches value i in each row.
            for (dsC = 0; dsC < props.Count; dsC++)
            {
                PropertyDescriptor prop = props[dsC];
                table.Columns.Add(prop.Name, prop.PropertyType);
            }
            // One buffer is reused for every item. Rows.Add copies the values into a new row, so
            // overwriting the buffer for the next item leaves earlier rows untouched.
            object[] values = new object[props.Count];
            foreach (T item in data)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = props[i].GetValue(item);
                }
                table.Rows.Add(values);
            }

            return table;
        }

        /// <summary>
        /// Looks up the altitude unit label by index in DataStructs.MU_ALTITUDE. An index at or
        /// beyond the array length returns an empty string instead of throwing.
        /// </summary>
        public static string AltitudeUnitS(byte altitude_unit)
        {
            string tempString = "";

            if ((altitude_unit >= 0) && (altitude_unit < DataStructs.MU_ALTITUDE.Length))
            {
                tempString = DataStructs.MU_ALTITUDE[altitude_unit];
            }

            return tempString;
        }
        /// <summary>
        /// Reports whether the gas in slot gasIndex0based is also measured by another slot,
        /// comparing cfg5.GetTypeGas for both. A match is an identical type, any two of the three
        /// CO2IR types, or a CO range paired with its own _DIL form. For example, slot 0
        /// TYPE_CO_LOW and slot 2 TYPE_CO_LOW_DIL gives true at k = 2. TYPE_CO against TYPE_CO_LOW
        /// gives false, although GetMeasTypeNormalizedType puts both into TYPE_CO.
        /// </summary>
        public static bool SensorGasMultiple(byte gasIndex0based, List<SensorLib> sensors, Configuration5 cfg5)
        {
            var retValue = false;
            // A null list makes sensors?.Count null, and the lifted comparison null > 0 is false,
            // so null, an empty list, a null cfg5 or an index at or beyond the count all return
            // false. The list supplies only its count; its items are not read.
            if((sensors?.Count > 0) && (cfg5 != null) && (gasIndex0based < sensors.Count)) 
            {
                // k covers 0 to count-1, so cfg5.GetTypeGas is asked about every slot index the
                // list size implies.
                for(int k=0; k<sensors.Count;k++)
                {
                    //escludo me steso
                    if(gasIndex0based != k)
                    {
                        // The first match ends the search through break. Each cross-type pair is
                        // listed in both directions, so the result does not depend on which slot
                        // is asked about.
                        if (cfg5.GetTypeGas(gasIndex0based) == cfg5.GetTypeGas(k))
                        {
                            retValue = true;
                            break;
                        } 
                        else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO2IR_20
                            && cfg5.GetTypeGas(k) == MEAS_TYPE_ENUM.TYPE_CO2IR_LUM)
                        {
                            retValue = true;
                            break;
                        }
                        else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO2IR_LUM
                            && cfg5.GetTypeGas(k) == MEAS_TYPE_ENUM.TYPE_CO2IR_20)
                        {
                            retValue = true;
                            break;
                        }
                        else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO2IR_50
                            && cfg5.GetTypeGas(k) == MEAS_TYPE_ENUM.TYPE_CO2IR_LUM)
                        {
                            retValue = true;
                            break;
                        }
                        else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO2IR_LUM
                            && cfg5.GetTypeGas(k) == MEAS_TYPE_ENUM.TYPE_CO2IR_50)
                        {
                            retValue = true;
                            break;
                        }
                        else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO2IR_20
                            && cfg5.GetTypeGas(k) == MEAS_TYPE_ENUM.TYPE_CO2IR_50)
                        {
                            retValue = true;
                            break;
                        }
                        else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO2IR_50
                            && cfg5.GetTypeGas(k) == MEAS_TYPE_ENUM.TYPE_CO2IR_20)
                        {
                            retValue = true;
                            break;
                        }
                        else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO
                            && cfg5.GetTypeGas(k) == MEAS_TYPE_ENUM.TYPE_CO_DIL)
                        {
                            retValue = true;
                            break;
                        }
                        else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO_DIL
                            && cfg5.GetTypeGas(k) == MEAS_TYPE_ENUM.TYPE_CO)
                        {
                            retValue = true;
                            break;
                        }
                        else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO_LOW
                            && cfg5.GetTypeGas(k) == MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL)
                        {
                            retValue = true;
                            break;
                        }
                        else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL
                            && cfg5.GetTypeGas(k) == MEAS_TYPE_ENUM.TYPE_CO_LOW)
                        {
                            retValue = true;
                            break;
                        }
                        else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO_20000
                            && cfg5.GetTypeGas(k) == MEAS_TYPE_ENUM.TYPE_CO_20000_DIL)
                        {
                            retValue = true;
                            break;
                        }
                        else if (cfg5.GetTypeGas(gasIndex0based) == MEAS_TYPE_ENUM.TYPE_CO_20000_DIL
                            && cfg5.GetTypeGas(k) == MEAS_TYPE_ENUM.TYPE_CO_20000)
                        {
                            retValue = true;
                            break;
                        }
                    }
                    
                }
            }

            return retValue;
        }
        /// <summary>
        /// Counts decimal places by multiplying by 10 until the value is whole, one recursion level
        /// per digit, capped at 5. For 1.25, the value goes to 12.5 and then to 125, which is whole
        /// and returns 0; the levels above add 1 each, giving 2. For 3.1415926 the cap returns 5,
        /// and a whole number returns 0. Negative values work the same way: -1.5 gives 1.
        /// </summary>
        public static byte GetDecimal(decimal value)
        {
            byte numDec = 0;
            // Decimal equality ignores trailing zeros, so 1.50m counts as one place, not two.
            // Scale is lost once the value is whole.
            if (Math.Truncate(value) != value)
                numDec = (byte)(GetDecimal(value * 10) + 1);

            // The cap is applied at every level on the way back up, so no intermediate result
            // above 5 reaches the caller.
            if (numDec > 5) numDec = 5;
            return numDec;
        }
        /// <summary>
        /// Returns the unit-label array for a gas family. The raw byte is cast straight to
        /// MEAS_TYPE_ENUM. Types without a case, such as O2, SNIFFER, CO_EXT, CO_H2 and the
        /// temperature types, get a new empty array, never null. For listed types the DataStructs
        /// array itself is returned, so a caller that writes into it changes it for all later
        /// callers.
        /// </summary>
        public static string[] GetMULists(byte type)
        {
            string[] MUlist = new string[0];
            switch ((MEAS_TYPE_ENUM)type)
            {
                case MEAS_TYPE_ENUM.TYPE_CO:
                case MEAS_TYPE_ENUM.TYPE_CO_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_20000:
                case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_100000:
                case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
                    MUlist = DataStructs.MU_CO_CONCENTRATION;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO:
                case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                case MEAS_TYPE_ENUM.TYPE_NO2:
                case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
                case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
                case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
                case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
                    MUlist = DataStructs.MU_NO_CONCENTRATION;
                    break;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                    MUlist = DataStructs.MU_SO_CONCENTRATION;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                    MUlist = DataStructs.MU_CxHy_CONCENTRATION;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    MUlist = DataStructs.MU_H2S_CONCENTRATION;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    MUlist = DataStructs.MU_CO2IR_CONCENTRATION;
                    break;
                case MEAS_TYPE_ENUM.TYPE_COIR:
                    MUlist = DataStructs.MU_COIR_CONCENTRATION;
                    break;
                case MEAS_TYPE_ENUM.TYPE_HCIR:
                    MUlist = DataStructs.MU_HCIR_CONCENTRATION;
                    break;
                // Velocity has a unit list here, although UnitConvGas does not convert
                // TYPE_VELOCITY_GAS; velocity goes through UnitConv_Velocity instead.
                case MEAS_TYPE_ENUM.TYPE_VELOCITY_GAS:
                    MUlist = DataStructs.MU_VELOCITY;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                    MUlist = DataStructs.MU_NH3_CONCENTRATION;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2:
                case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                    MUlist = DataStructs.MU_H2_CONCENTRATION;
                    break;
            }
            return MUlist;
        }

        /// <summary>
        /// Builds a localized label for a measurement type. Most types use GetTranslation with a
        /// string key; NH3 and H2 use the numeric indexer with false. The result is an O2 label
        /// only for TYPE_O2, and NA_VALUE for any type without a case. With addInfoRange the range
        /// suffix is appended even to NA_VALUE; for such types it is usually empty. For example,
        /// TYPE_SO2_LOW with addInfoRange gives the SO2 text, then "-", then the translation of
        /// "2230".
        /// </summary>
        public static string MeasTypeToString(this MEAS_TYPE_ENUM type, bool addInfoRange, byte gasIndex1Based)
        {
            var retStr = "";

            switch (type)
            {
                case MEAS_TYPE_ENUM.TYPE_O2:
                    retStr = LanguageManager.Instance.GetTranslation("0601"); // "O2 sensor";
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO:
                case MEAS_TYPE_ENUM.TYPE_CO_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_20000:
                case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_100000:
                case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
                case MEAS_TYPE_ENUM.TYPE_CO_EXT:
                    retStr = LanguageManager.Instance.GetTranslation("0602"); // "CO sensor";
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO:
                case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                    retStr = LanguageManager.Instance.GetTranslation("0603"); // "NO sensor";
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO2:
                case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    retStr = LanguageManager.Instance.GetTranslation("0604"); // "NO2 sensor";
                    break;
                case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
                case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
                case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
                case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
                    retStr = LanguageManager.Instance.GetTranslation("1133"); // "NOx sensor";
                    break;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                    retStr = LanguageManager.Instance.GetTranslation("0605"); // "SO2 sensor";
                    break;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                    retStr = LanguageManager.Instance.GetTranslation("0606"); // "Cxhy sensor";
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    retStr = LanguageManager.Instance.GetTranslation("0622"); // "H2S sensor";
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    retStr = LanguageManager.Instance.GetTranslation("0608"); // "CO2IR sensor";
                    break;
                case MEAS_TYPE_ENUM.TYPE_COIR:
                    retStr = LanguageManager.Instance.GetTranslation("0620"); // "COIR sensor";
                    break;
                case MEAS_TYPE_ENUM.TYPE_HCIR:
                    retStr = LanguageManager.Instance.GetTranslation("0621"); // "HCIR sensor";
                    break;
                case MEAS_TYPE_ENUM.TYPE_SNIFFER:
                    retStr = LanguageManager.Instance.GetTranslation("0623"); // "SNIFFER sensor";
                    break;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                    // Both NH3 variants produce the same text here. Only InfoSensorRangeStrIndex
                    // could tell them apart, and it has no case for TYPE_NH3_LOW.
                    retStr = LanguageManager.Instance[614, false];
                    break;
                case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                    retStr = LanguageManager.Instance[614, false];
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2:
                case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                    retStr = LanguageManager.Instance[615, false]; // "H2 sensor";
                    break;
                // TYPE_CO_H2 is the only case that reads gasIndex1Based. The value 2 gives the CO
                // label; any other value, including 0 and 1, gives the H2 label.
                case MEAS_TYPE_ENUM.TYPE_CO_H2:
                    if (gasIndex1Based == 2) retStr = LanguageManager.Instance[602, false]; // "CO sensor";
                    else retStr = LanguageManager.Instance[615, false];  // "H2 sensor";
                    break;
                default:
                    retStr = LangConsts.NA_VALUE;
                    break;

            }


            // The suffix comes after the base text, so callers get a single string such as base
            // text plus "-" plus a range word, with no separator other than the dash.
            if (addInfoRange)
            {
                retStr += InfoSensorRangeStrIndex(type);
            }




            return retStr;
        }

        /// <summary>
        /// Returns the range suffix for a type. Base-range types get an empty string. Variants get
        /// "-" followed by a translated word. Key "2230" is used for CO_LOW, CO_LOW_DIL, NO_LOW,
        /// NO2_LOW, both NOx LOW types, SO2_LOW, SO2_200_LOW, H2S_LOW, H2_LOW and CO_H2. Key "2231"
        /// is used for the CO_20000 pair and "2232" for CO_100000. NH3_LOW and H2_HIGH have no
        /// case, so they get no suffix and read the same as their base types.
        /// </summary>
        private static string InfoSensorRangeStrIndex(MEAS_TYPE_ENUM type)
        {

            var retStr = "";

            switch (type)
            {

                case MEAS_TYPE_ENUM.TYPE_O2:
                    // The expression "" + "" is the empty string; every case written this way
                    // returns "".
                    retStr = "" + "";
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO:
                case MEAS_TYPE_ENUM.TYPE_CO_DIL:
                    retStr = "" + "";
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
                    retStr = "-" + LanguageManager.Instance.GetTranslation("2230"); // "LOW";
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO_20000:
                case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
                    retStr = "-" + LanguageManager.Instance.GetTranslation("2231"); // "HIGH";
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO_100000:
                    retStr = "-" + LanguageManager.Instance.GetTranslation("2232"); // "RAW";
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
                    retStr = "" + "";
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO:
                    retStr = "" + "";
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                    retStr = "-" + LanguageManager.Instance.GetTranslation("2230"); // "LOW";
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO2:
                    retStr = "" + "";
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    retStr = "-" + LanguageManager.Instance.GetTranslation("2230"); // "LOW";
                    break;
                case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
                case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
                    retStr = "" + "";
                    break;
                case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
                case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
                    retStr = "-" + LanguageManager.Instance.GetTranslation("2230"); // "LOW";
                    break;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                    retStr = "" + "";
                    break;
                case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                    retStr = "-" + LanguageManager.Instance.GetTranslation("2230"); // "LOW";
                    break;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                    retStr = "" + "";
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    retStr = "" + "";
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                    retStr = "-" + LanguageManager.Instance.GetTranslation("2230"); // "LOW";
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    retStr = "" + "";
                    break;
                case MEAS_TYPE_ENUM.TYPE_COIR:
                    retStr = "" + "";
                    break;
                case MEAS_TYPE_ENUM.TYPE_HCIR:
                    retStr = "" + "";
                    break;
                case MEAS_TYPE_ENUM.TYPE_SNIFFER:
                    retStr = "" + "";
                    break;
                // TYPE_CO_H2 gets the "2230" suffix whichever gas index MeasTypeToString was
                // called with.
                case MEAS_TYPE_ENUM.TYPE_CO_H2:
                    retStr = "-" + LanguageManager.Instance.GetTranslation("2230"); // "LOW";
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                    retStr = "-" + LanguageManager.Instance.GetTranslation("2230"); // "LOW";
                    break;
                case MEAS_TYPE_ENUM.TYPE_DUMMY:
                    retStr = "" + "";
                    break;
                default:
                    retStr = "" + "";
                    break;
            }


            return retStr;
        }
        /// <summary>
        /// Compares byte arrays by value and treats null as a value of its own. Two nulls are
        /// equal, null against non-null differs, and different lengths differ. Otherwise bytes are
        /// compared by index until the first mismatch. Two empty arrays are equal.
        /// </summary>
        public static bool ByteArrayCompare(byte[] a1, byte[] a2)
        {
            if (((a1 == null) && (a2 != null)) ||
                ((a1 != null) && (a2 == null)) ||
                ((a1 != null) && (a2 != null) && (a1.Length != a2.Length)))
            {
                return false;
            }

            // The first check has already ruled out mixed nulls, so a null a1 here means a2 is
            // null too.
            if (a1 == null)
            {
                return true;
            }

            // The arrays are known to be equal in length here, so indexing a2 with a1's range
            // stays in bounds.
            for (int i = 0; i < a1.Length; i++)
            {
                if (a1[i] != a2[i])
                    return false;
            }

            return true;
        }


        #region Unit Conversion

        //////////////////////////// Unit conversions methods /////////////////////////////
        #region Units (values in Conversions)

        public static m64 UnitConv_T(m64 meas, UNIT_TEMP_ENUM muID)
        {
            // Converts a temperature in place as value × convA1[mu] + convA0[mu], then sets the
            // resolution from the table for the sensor type, then stores the value. With
            // illustrative factors a1 = 2 and a0 = 10, a reading of 20 becomes 50. A null or
            // MEAS_ABSENT reading is returned untouched. Because the same instance is returned,
            // the caller's object holds the converted value too.
            if ((meas != null) && (meas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT))
            {
                decimal valTemp = meas.ToDecimal();

                // The byte cast of muID indexes the factor tables directly, with no range check
                // here.
                valTemp = (valTemp * Conversions.Unit_T.convA1[(byte)muID]) + Conversions.Unit_T.convA0[(byte)muID];

                // Temperature types without a case keep their current Resol, but their value is
                // still converted.
                switch (meas.Type)
                {  //update resolution depending on Unit
                    case MEAS_TYPE_ENUM.TYPE_T_RTD:
                        meas.Resol = Conversions.Unit_T.resolTYPE_T_RTD[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_T_TcK:
                        meas.Resol = Conversions.Unit_T.resolTYPE_T_TcK[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_T_TcT:
                        meas.Resol = Conversions.Unit_T.resolTYPE_T_TcT[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_T_BOILER:
                        meas.Resol = Conversions.Unit_T.res_Tboiler[(byte)muID];
                        break;
                    default: break;
                }

                // Resol is assigned before the converted value is written back.
                meas.SetDecimal(valTemp);
            }

            return meas;
        }

        /// <summary>
        /// Works like UnitConv_T but applies only the scale convA1, never the convA0 offset. A
        /// reading of 5 with a1 = 2 gives 10 whatever convA0 holds. TYPE_T_BOILER has no resolution
        /// case here, so it keeps its Resol.
        /// </summary>
        public static m64 UnitConv_dT(m64 meas, UNIT_TEMP_ENUM muID)
        {
            if ((meas != null) && (meas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT))
            {
                decimal valTemp = meas.ToDecimal();

                valTemp = (valTemp * Conversions.Unit_T.convA1[(byte)muID]);

                switch (meas.Type)
                {  //update resolution depending on Unit
                    case MEAS_TYPE_ENUM.TYPE_T_RTD:
                        meas.Resol = Conversions.Unit_T.resolTYPE_T_RTD[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_T_TcK:
                        meas.Resol = Conversions.Unit_T.resolTYPE_T_TcK[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_T_TcT:
                        meas.Resol = Conversions.Unit_T.resolTYPE_T_TcT[(byte)muID];
                        break;
                    default: break;
                }

                meas.SetDecimal(valTemp);
            }


            return meas;
        }

        /// <summary>
        /// Converts a CO-family reading in up to three steps using the tables for muID. Step 1
        /// scales by conv[mu]. For combustion-dependent units, step 2 multiplies by 3600 · conv[1]
        /// · VgasDry and divides by LHV. For efficiency-dependent units, step 3 divides by
        /// engineEfficiency. Finally the type's resolution is set and the value stored. A null or
        /// absent reading, or a null fuel, returns the reading unchanged. A zero LHV or efficiency
        /// makes the decimal division throw DivideByZeroException.
        /// </summary>
        public static m64 UnitConv_CO(m64 meas, FuelLib fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
        {
            if ((meas != null) && (meas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT) && (fuel != null))
            {
                decimal valTemp = meas.ToDecimal();

                valTemp = valTemp * Conversions.Unit_CO.conv[(byte)muID];

                // Step 2 runs on top of step 1 and always uses entry 1 of conv, whatever muID is.
                // With illustrative values conv[mu] = 2, conv[1] = 1, VgasDry = 10 and LHV =
                // 36000, a reading of 100 becomes 200 after step 1 and 200 × 3600 × 1 × 10 / 36000
                // = 200 after step 2.
                if (Conversions.Unit_CO.combDep[(byte)muID])
                {
                    valTemp = (valTemp * 3600) * Conversions.Unit_CO.conv[1] * fuel.VgasDry / fuel.LHV;
                }
                //from gPer.kW to gPer100mj
                if (Conversions.Unit_CO.EfficiencyDependant(muID))
                {
                    //the parameter is inverted becouse original exported formula is converting from g/kwh to g/100/10^6Joule
                    valTemp = valTemp / engineEfficiency;
                }



                // TYPE_CO_AUTO reaches this method through UnitConvGas but has no case here, so it
                // keeps its previous Resol while its value is converted.
                switch (meas.Type)
                {  //update resolution depending on Unit
                    case MEAS_TYPE_ENUM.TYPE_CO:
                        meas.Resol = Conversions.Unit_CO.resolTYPE_CO[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO_DIL:
                        meas.Resol = Conversions.Unit_CO.resolTYPE_CO_DIL[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                        meas.Resol = Conversions.Unit_CO.resolTYPE_CO_LOW[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
                        meas.Resol = Conversions.Unit_CO.resolTYPE_CO_LOW_DIL[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO_20000:
                        meas.Resol = Conversions.Unit_CO.resolTYPE_CO_20000[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
                        meas.Resol = Conversions.Unit_CO.resolTYPE_CO_20000_DIL[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO_100000:
                        meas.Resol = Conversions.Unit_CO.resolTYPE_CO_100000[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO_EXT:
                        meas.Resol = Conversions.Unit_CO.resolTYPE_CO_ext[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_COIR:
                        meas.Resol = Conversions.Unit_CO.resolTYPE_COIR[(byte)muID];
                        break;
                }

                meas.SetDecimal(valTemp);
            }

            return meas;
        }

        /// <summary>
        /// Uses the same pipeline as UnitConv_CO with the Unit_NO tables. Only TYPE_NO and
        /// TYPE_NO_LOW get a new resolution; any other type passed in keeps its Resol.
        /// </summary>
        private static m64 UnitConv_NO(m64 meas, FuelLib fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
        {
            if ((meas != null) && (meas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT) && (fuel != null))
            {
                decimal valTemp = meas.ToDecimal();

                valTemp = valTemp * Conversions.Unit_NO.conv[(byte)muID];

                // Entry 1 of Unit_NO.conv is the factor for the fuel-based step, the same position
                // every converter uses.
                if (Conversions.Unit_NO.combDep[(byte)muID])
                {
                    valTemp = (valTemp * 3600) * Conversions.Unit_NO.conv[1] * fuel.VgasDry / fuel.LHV;
                }

                if (Conversions.Unit_NO.EfficiencyDependant(muID))
                {
                    valTemp = valTemp / engineEfficiency;
                }

                switch (meas.Type)
                {  //update resolution depending on Unit
                    case MEAS_TYPE_ENUM.TYPE_NO:
                        meas.Resol = Conversions.Unit_NO.resolTYPE_NO[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                        meas.Resol = Conversions.Unit_NO.resolTYPE_NO_LOW[(byte)muID];
                        break;
                }

                meas.SetDecimal(valTemp);
            }

            return meas;
        }

        /// <summary>
        /// Uses the same pipeline with the Unit_NO2 factor tables. It also serves the NOx types,
        /// and their resolution comes from different tables. NOx_CALC and NOx_CALC_LOW take the
        /// Unit_NO resolutions, while NOx_TRUE, NOx_TRUE_LOW, NO2 and NO2_LOW take the Unit_NO2
        /// ones. Scaling always uses Unit_NO2.
        /// </summary>
        private static m64 UnitConv_NO2(m64 meas, FuelLib fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
        {
            if ((meas != null) && (meas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT) && (fuel != null))
            {
                decimal valTemp = meas.ToDecimal();

                valTemp = valTemp * Conversions.Unit_NO2.conv[(byte)muID];

                if (Conversions.Unit_NO2.combDep[(byte)muID])
                {
                    valTemp = (valTemp * 3600) * Conversions.Unit_NO2.conv[1] * fuel.VgasDry / fuel.LHV;
                }

                if (Conversions.Unit_NO2.EfficiencyDependant(muID))
                {
                    valTemp = valTemp / engineEfficiency;
                }

                switch (meas.Type)
                {  //update resolution depending on Unit
                    case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
                        meas.Resol = Conversions.Unit_NO.resolTYPE_NO[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
                        meas.Resol = Conversions.Unit_NO.resolTYPE_NO_LOW[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
                        meas.Resol = Conversions.Unit_NO2.resolTYPE_NO2[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
                        meas.Resol = Conversions.Unit_NO2.resolTYPE_NO2_LOW[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NO2:
                        meas.Resol = Conversions.Unit_NO2.resolTYPE_NO2[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                        meas.Resol = Conversions.Unit_NO2.resolTYPE_NO2_LOW[(byte)muID];
                        break;
                }

                meas.SetDecimal(valTemp);
            }

            return meas;
        }

        /// <summary>
        /// Uses the same pipeline with the Unit_SO2 tables. TYPE_SO2_200_LOW has no resolution
        /// table of its own and shares resolTYPE_SO2_LOW with TYPE_SO2_LOW.
        /// </summary>
        private static m64 UnitConv_SO2(m64 meas, FuelLib fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
        {
            if ((meas != null) && (meas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT) && (fuel != null))
            {
                decimal valTemp = meas.ToDecimal();

                valTemp = valTemp * Conversions.Unit_SO2.conv[(byte)muID];

                if (Conversions.Unit_SO2.combDep[(byte)muID])
                {
                    valTemp = (valTemp * 3600) * Conversions.Unit_SO2.conv[1] * fuel.VgasDry / fuel.LHV;
                }

                if (Conversions.Unit_SO2.EfficiencyDependant(muID))
                {
                    valTemp = valTemp / engineEfficiency;
                }

                switch (meas.Type)
                {  //update resolution depending on Unit
                    case MEAS_TYPE_ENUM.TYPE_SO2:
                        meas.Resol = Conversions.Unit_SO2.resolTYPE_SO2[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                        meas.Resol = Conversions.Unit_SO2.resolTYPE_SO2_LOW[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                        meas.Resol = Conversions.Unit_SO2.resolTYPE_SO2_LOW[(byte)muID];
                        break;
                }

                meas.SetDecimal(valTemp);
            }

            return meas;
        }

        /// <summary>
        /// Applies only the scale conv[mu]; there is no fuel-based step and no efficiency step for
        /// CxHy. The resolution is set from resolTYPE_CxHy for every type routed here. Fuel is
        /// still checked for null like in the other converters, so a null fuel leaves the reading
        /// unconverted.
        /// </summary>
        private static m64 UnitConv_CxHy(m64 meas, FuelLib fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
        {
            if ((meas != null) && (meas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT) && (fuel != null))
            {
                decimal valTemp = meas.ToDecimal();

                valTemp = valTemp * Conversions.Unit_CxHy.conv[(byte)muID];


                meas.Resol = Conversions.Unit_CxHy.resolTYPE_CxHy[(byte)muID];


                meas.SetDecimal(valTemp);
            }

            return meas;
        }

        /// <summary>
        /// Uses the same three-step pipeline with the Unit_H2S tables. Only H2S and H2S_LOW get a
        /// new resolution.
        /// </summary>
        private static m64 UnitConv_H2S(m64 meas, FuelLib fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
        {
            if ((meas != null) && (meas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT) && (fuel != null))
            {
                decimal valTemp = meas.ToDecimal();

                valTemp = valTemp * Conversions.Unit_H2S.conv[(byte)muID];

                if (Conversions.Unit_H2S.combDep[(byte)muID])
                {
                    valTemp = (valTemp * 3600) * Conversions.Unit_H2S.conv[1] * fuel.VgasDry / fuel.LHV;
                }

                if (Conversions.Unit_H2S.EfficiencyDependant(muID))
                {
                    valTemp = valTemp / engineEfficiency;
                }

                switch (meas.Type)
                {  //update resolution depending on Unit
                    case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                        meas.Resol = Conversions.Unit_H2S.resolTYPE_H2S_LOW[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2S:
                        meas.Resol = Conversions.Unit_H2S.resolTYPE_H2S[(byte)muID];
                        break;
                }

                meas.SetDecimal(valTemp);
            }

            return meas;
        }

        /// <summary>
        /// Uses the same three-step pipeline with the Unit_NH3 tables. Only NH3 and NH3_LOW get a
        /// new resolution.
        /// </summary>
        private static m64 UnitConv_NH3(m64 meas, FuelLib fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
        {
            if ((meas != null) && (meas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT) && (fuel != null))
            {
                decimal valTemp = meas.ToDecimal();

                valTemp = valTemp * Conversions.Unit_NH3.conv[(byte)muID];

                if (Conversions.Unit_NH3.combDep[(byte)muID])
                {
                    valTemp = (valTemp * 3600) * Conversions.Unit_NH3.conv[1] * fuel.VgasDry / fuel.LHV;
                }

                if (Conversions.Unit_NH3.EfficiencyDependant(muID))
                {
                    valTemp = valTemp / engineEfficiency;
                }


                switch (meas.Type)
                {  //update resolution depending on Unit
                    case MEAS_TYPE_ENUM.TYPE_NH3:
                        meas.Resol = Conversions.Unit_NH3.resolTYPE_NH3[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                        meas.Resol = Conversions.Unit_NH3.resolTYPE_NH3_LOW[(byte)muID];
                        break;
                }

                meas.SetDecimal(valTemp);
            }

            return meas;
        }

        /// <summary>
        /// Uses the same three-step pipeline with the Unit_H2 tables. TYPE_H2_HIGH shares
        /// resolTYPE_H2 with TYPE_H2; only TYPE_H2_LOW has its own resolution table.
        /// </summary>
        private static m64 UnitConv_H2(m64 meas, FuelLib fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
        {
            if ((meas != null) && (meas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT) && (fuel != null))
            {
                decimal valTemp = meas.ToDecimal();

                valTemp = valTemp * Conversions.Unit_H2.conv[(byte)muID];

                if (Conversions.Unit_H2.combDep[(byte)muID])
                {
                    valTemp = (valTemp * 3600) * Conversions.Unit_H2.conv[1] * fuel.VgasDry / fuel.LHV;
                }

                if (Conversions.Unit_H2.EfficiencyDependant(muID))
                {
                    valTemp = valTemp / engineEfficiency;
                }

                switch (meas.Type)
                {  //update resolution depending on Unit
                    case MEAS_TYPE_ENUM.TYPE_H2:
                    case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                        meas.Resol = Conversions.Unit_H2.resolTYPE_H2[(byte)muID];
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                        meas.Resol = Conversions.Unit_H2.resolTYPE_H2_LOW[(byte)muID];
                        break;
                }

                meas.SetDecimal(valTemp);
            }

            return meas;
        }

        /// <summary>
        /// Uses the same pipeline with the Unit_CO2IR tables, after first multiplying the raw value
        /// by 10000. A reading of 3.25 enters the conversion as 32500, and 0.5 as 5000. The
        /// resolution comes from a single table and does not depend on which of the three CO2IR
        /// types is converted.
        /// </summary>
        private static m64 UnitConv_CO2IR(m64 meas, FuelLib fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
        {
            if ((meas != null) && (meas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT) && (fuel != null))
            {
                decimal valTemp = meas.ToDecimal();

                valTemp *= 10000;//dda 10000 perchč i centesimi  decimali sono centesimi di percento

                valTemp = valTemp * Conversions.Unit_CO2IR.conv[(byte)muID];

                if (Conversions.Unit_CO2IR.combDep[(byte)muID])
                {
                    valTemp = (valTemp * 3600) * Conversions.Unit_CO2IR.conv[1] * fuel.VgasDry / fuel.LHV;
                }

                if (Conversions.Unit_CO2IR.EfficiencyDependant(muID))
                {
                    valTemp = valTemp / engineEfficiency;
                }

                meas.Resol = Conversions.Unit_CO2IR.resolTYPE_CO2IR[(byte)muID];

                meas.SetDecimal(valTemp);
            }

            return meas;
        }

        /// <summary>
        /// Uses the same three-step pipeline with the Unit_HCIR tables. The resolution comes from a
        /// single table whatever the type.
        /// </summary>
        private static m64 UnitConv_HC(m64 meas, FuelLib fuel, UNIT_GAS_ENUM muID, decimal engineEfficiency)
        {
            if ((meas != null) && (meas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT) && (fuel != null))
            {
                decimal valTemp = meas.ToDecimal();

                valTemp = valTemp * Conversions.Unit_HCIR.conv[(byte)muID];

                if (Conversions.Unit_HCIR.combDep[(byte)muID])
                {
                    valTemp = (valTemp * 3600) * Conversions.Unit_HCIR.conv[1] * fuel.VgasDry / fuel.LHV;
                }

                if (Conversions.Unit_HCIR.EfficiencyDependant(muID))
                {
                    valTemp = valTemp / engineEfficiency;
                }

                meas.Resol = Conversions.Unit_HCIR.resolTYPE_HCIR[(byte)muID];

                meas.SetDecimal(valTemp);
            }

            return meas;
        }


        /// <summary>
        /// Picks the unit for the reading's gas family from cfg5 and hands the reading to the
        /// matching private converter. It returns that converter's result, which is the same
        /// instance. TYPE_O2 and any type without a case pass through unchanged. cfg5 is read for
        /// every convertible type, so it must not be null then. COIR and HCIR cast cfg5 to
        /// K2Configuration5, which throws InvalidCastException for any other Configuration5. For
        /// example, TYPE_NO2_LOW goes to UnitConv_NO2 with cfg5.UnitNOx.
        /// </summary>
        public static m64 UnitConvGas(this m64 meas, FuelLib fuel, Configuration5 cfg5)
        {
            if ((meas != null) && (meas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT) && (fuel != null))
            {
                switch (meas.Type)
                {
                    case MEAS_TYPE_ENUM.TYPE_O2:
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO:
                    case MEAS_TYPE_ENUM.TYPE_CO_DIL:
                    case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                    case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
                    case MEAS_TYPE_ENUM.TYPE_CO_20000:
                    case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
                    case MEAS_TYPE_ENUM.TYPE_CO_100000:
                    case MEAS_TYPE_ENUM.TYPE_COIR:
                    case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
                    case MEAS_TYPE_ENUM.TYPE_CO_EXT:
                        // COIR takes its unit from UnitCOIR but still uses the Unit_CO factor
                        // tables; CO_AUTO and CO_EXT use UnitCO.
                        meas = UnitConv_CO(meas, fuel, meas.Type == MEAS_TYPE_ENUM.TYPE_COIR ? ((K2Configuration5)cfg5).UnitCOIR : cfg5.UnitCO, cfg5.EngineEfficiency);
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NO:
                    case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                        meas = UnitConv_NO(meas, fuel, cfg5.UnitNOx, cfg5.EngineEfficiency);
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NO2:
                    case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
                    case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
                    case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
                    case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
                        // NO2 and the NOx types share cfg5.UnitNOx with NO but use the NO2
                        // converter and tables.
                        meas = UnitConv_NO2(meas, fuel, cfg5.UnitNOx, cfg5.EngineEfficiency);
                        break;
                    case MEAS_TYPE_ENUM.TYPE_SO2:
                    case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                        meas = UnitConv_SO2(meas, fuel, cfg5.UnitSO2, cfg5.EngineEfficiency);
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CxHy:
                    case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                        meas = UnitConv_CxHy(meas, fuel, cfg5.UnitCxHy, cfg5.EngineEfficiency);
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                    case MEAS_TYPE_ENUM.TYPE_H2S:
                        meas = UnitConv_H2S(meas, fuel, cfg5.UnitH2S, cfg5.EngineEfficiency);
                        break;
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                    case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                        meas = UnitConv_CO2IR(meas, fuel, cfg5.UnitCO2IR, cfg5.EngineEfficiency);
                        break;
                    case MEAS_TYPE_ENUM.TYPE_HCIR:
                        // HCIR has no unit on the base Configuration5, so the K2 cast is required
                        // here.
                        meas = UnitConv_HC(meas, fuel, ((K2Configuration5)cfg5).UnitHCIR, cfg5.EngineEfficiency);
                        break;
                    case MEAS_TYPE_ENUM.TYPE_NH3:
                    case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                        meas = UnitConv_NH3(meas, fuel, cfg5.UnitNH3, cfg5.EngineEfficiency);
                        break;
                    case MEAS_TYPE_ENUM.TYPE_H2:
                    case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                    case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                        meas = UnitConv_H2(meas, fuel, cfg5.UnitH2, cfg5.EngineEfficiency);
                        break;
                }
            }

            return meas;
        }
        #endregion

        /// <summary>
        /// Returns the configured unit for a measurement type, grouping types the same way
        /// UnitConvGas does, so the reported unit matches the unit a reading is converted to.
        /// TYPE_O2 is always percent. Types without a case, such as SNIFFER, velocity, temperature
        /// and DUMMY, fall back to ppm. cfg5 must be non-null for the listed gas types, and COIR
        /// and HCIR require a K2Configuration5.
        /// </summary>
        public static UNIT_GAS_ENUM UnitGasActive(MEAS_TYPE_ENUM type, Configuration5 cfg5)
        {
            var retUnit = UNIT_GAS_ENUM.UNIT_ppm;
            switch (type)
            {
                case MEAS_TYPE_ENUM.TYPE_O2:
                    retUnit = UNIT_GAS_ENUM.UNIT_pct;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO:
                case MEAS_TYPE_ENUM.TYPE_CO_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_20000:
                case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_100000:
                case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
                    retUnit = cfg5.UnitCO;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO_EXT:
                    // CO_EXT follows the configured CO unit, the same unit its reading is
                    // converted to.
                    retUnit = cfg5.UnitCO;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO:
                case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                case MEAS_TYPE_ENUM.TYPE_NO2:
                case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
                case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
                case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
                case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
                    retUnit = cfg5.UnitNOx;
                    break;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                    retUnit = cfg5.UnitSO2;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                    retUnit = cfg5.UnitCxHy;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    retUnit = cfg5.UnitH2S;
                    break;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                    retUnit = cfg5.UnitNH3;
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2:
                case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                    retUnit = cfg5.UnitH2;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    retUnit = cfg5.UnitCO2IR;
                    break;
                case MEAS_TYPE_ENUM.TYPE_COIR:
                    retUnit = ((K2Configuration5)cfg5).UnitCOIR;
                    break;
                case MEAS_TYPE_ENUM.TYPE_HCIR:
                    retUnit = ((K2Configuration5)cfg5).UnitHCIR;
                    break;
            }

            return retUnit;
        }

        /// <summary>
        /// Reports whether the active unit for this reading is combustion dependent. It reads the
        /// same combDep flag that triggers the fuel-based step in the converters. The flag table is
        /// indexed by the unit that UnitGasActive returns, so for a CO reading it is
        /// Unit_CO.combDep at the UnitCO index. TYPE_O2 and types without a case return false. A
        /// null meas throws at the first member access.
        /// </summary>
        public static bool UnitGasEnergy(this m64 meas, Configuration5 cfg5)
        {
            bool retValue = false;

            // This runs before the type switch, so cfg5 is read, and cast for COIR and HCIR, for
            // every type, including those that end up returning false.
            var tempIndx = (byte)UnitGasActive(meas.Type, cfg5);

            switch (meas.Type)
            {
                case MEAS_TYPE_ENUM.TYPE_O2:
                    retValue = false;
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO:
                case MEAS_TYPE_ENUM.TYPE_CO_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW:
                case MEAS_TYPE_ENUM.TYPE_CO_LOW_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_20000:
                case MEAS_TYPE_ENUM.TYPE_CO_20000_DIL:
                case MEAS_TYPE_ENUM.TYPE_CO_100000:
                case MEAS_TYPE_ENUM.TYPE_COIR:
                case MEAS_TYPE_ENUM.TYPE_CO_AUTO:
                case MEAS_TYPE_ENUM.TYPE_CO_EXT:
                    // COIR and CO_EXT look up Unit_CO.combDep, matching UnitConvGas, which sends
                    // both to UnitConv_CO.
                    retValue = Conversions.Unit_CO.combDep[tempIndx];
                    break;
                case MEAS_TYPE_ENUM.TYPE_NO:
                case MEAS_TYPE_ENUM.TYPE_NO_LOW:
                case MEAS_TYPE_ENUM.TYPE_NO2:
                case MEAS_TYPE_ENUM.TYPE_NO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_NOx_CALC:
                case MEAS_TYPE_ENUM.TYPE_NOx_CALC_LOW:
                case MEAS_TYPE_ENUM.TYPE_NOx_TRUE:
                case MEAS_TYPE_ENUM.TYPE_NOx_TRUE_LOW:
                    retValue = Conversions.Unit_NO.combDep[tempIndx];
                    break;
                case MEAS_TYPE_ENUM.TYPE_SO2:
                case MEAS_TYPE_ENUM.TYPE_SO2_LOW:
                case MEAS_TYPE_ENUM.TYPE_SO2_200_LOW:
                    retValue = Conversions.Unit_SO2.combDep[tempIndx];
                    break;
                case MEAS_TYPE_ENUM.TYPE_CxHy:
                case MEAS_TYPE_ENUM.TYPE_CH4IR_PEL:
                    retValue = Conversions.Unit_CxHy.combDep[tempIndx];
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2S_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2S:
                    retValue = Conversions.Unit_H2S.combDep[tempIndx];
                    break;
                case MEAS_TYPE_ENUM.TYPE_CO2IR_20:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_LUM:
                case MEAS_TYPE_ENUM.TYPE_CO2IR_50:
                    retValue = Conversions.Unit_CO2IR.combDep[tempIndx];
                    break;
                case MEAS_TYPE_ENUM.TYPE_HCIR:
                    retValue = Conversions.Unit_HCIR.combDep[tempIndx];
                    break;
                case MEAS_TYPE_ENUM.TYPE_NH3:
                case MEAS_TYPE_ENUM.TYPE_NH3_LOW:
                    retValue = Conversions.Unit_NH3.combDep[tempIndx];
                    break;
                case MEAS_TYPE_ENUM.TYPE_H2:
                case MEAS_TYPE_ENUM.TYPE_H2_LOW:
                case MEAS_TYPE_ENUM.TYPE_H2_HIGH:
                    retValue = Conversions.Unit_H2.combDep[tempIndx];
                    break;
            }


            return retValue;
        }


        /// <summary>
        /// Converts a pressure reading by the factor conv[mu] only, with no offset and no fuel
        /// input. Null or absent readings return at once. TYPE_P_LOW_INT and TYPE_P_LOW_EXT share
        /// resolTYPE_P_LOW; other types keep their Resol but are still scaled.
        /// </summary>
        public static m64 UnitConv_P(m64 meas, UNIT_PRESS_ENUM muID)
        {
            if ((meas == null) || (meas.Status == MEAS_STATUS_ENUM.MEAS_ABSENT))
                return meas;

            decimal valTemp = meas.ToDecimal();

            valTemp = valTemp * Conversions.Unit_P.conv[(byte)muID];

            switch (meas.Type)
            {  //update resolution depending on Unit
                case MEAS_TYPE_ENUM.TYPE_P_HIGH:
                    meas.Resol = Conversions.Unit_P.resolTYPE_P_HIGH[(byte)muID];
                    break;
                case MEAS_TYPE_ENUM.TYPE_P_LOW_INT:
                    meas.Resol = Conversions.Unit_P.resolTYPE_P_LOW[(byte)muID];
                    break;
                case MEAS_TYPE_ENUM.TYPE_P_LOW_EXT:
                    meas.Resol = Conversions.Unit_P.resolTYPE_P_LOW[(byte)muID];
                    break;
            }

            meas.SetDecimal(valTemp);


            return meas;
        }

        /// <summary>
        /// Builds a new m64 from a raw altitude instead of modifying an existing one. It has status
        /// OK, type DUMMY, no alarm and starts at value 0, resolution 0. The altitude is scaled by
        /// conv[muID], and the resolution is taken from resol[muID] before the value is stored.
        /// With an illustrative factor of 2, altitude 1000 becomes 2000. muID indexes the tables
        /// with no range check.
        /// </summary>
        public static m64 UnitConv_Altitude(ushort altitude, int muID)
        {
            m64 meas = new m64(false)
            {
                Status = MEAS_STATUS_ENUM.MEAS_OK,
                Type = MEAS_TYPE_ENUM.TYPE_DUMMY,
                Alarm = false,
                Value = 0,
                Resol = 0
            };

            decimal valTemp = (decimal)altitude;
            valTemp = valTemp * Conversions.Unit_Altitude.conv[muID];
            meas.Resol = Conversions.Unit_Altitude.resol[muID];
            meas.SetDecimal(valTemp);



            return meas;
        }

        /// <summary>
        /// Scales a velocity reading by conv[muID] and takes its resolution from the resolPitot
        /// table whatever the reading's type. Null or absent readings are returned untouched.
        /// </summary>
        public static m64 UnitConv_Velocity(m64 meas, int muID)
        {
            if ((meas != null) && (meas.Status != MEAS_STATUS_ENUM.MEAS_ABSENT))
            {
                decimal valTemp = meas.ToDecimal();

                valTemp = valTemp * Conversions.Unit_Velocity.conv[muID];

                meas.Resol = Conversions.Unit_Velocity.resolPitot[muID];

                meas.SetDecimal(valTemp);
            }



            return meas;
        }


        /// <summary>
        /// Convert a time expressed in a unit of measure into another unit of measure
        /// </summary>
        /// <param name="timeNullable">Time in measure units - can be null</param>
        /// <param name="fromNullable">Time measure unit - can be null</param>
        /// <param name="to">Time measure unit to convert to</param>
        /// <param name="ceilingUp">if true time from the rounding is higher than the desired value (example device give us seconds but you want it in mins)</param>
        /// <returns>Time in the measure required</returns>
        public static int UnitConv_Time(int? timeNullable, UNIT_TIME_ENUM? fromNullable, UNIT_TIME_ENUM to, bool ceilingUp = true)
        {
            // Null time or null unit returns 0, as does any target unit outside s, min and h.
            // Converting to a larger unit divides in double and then rounds up or truncates. 90 s
            // to min gives 2 with ceilingUp and 1 without; 7200 s to h gives 2 either way; 61 min
            // to h gives 2 or 1. Converting to a smaller unit multiplies exactly, so 3 h gives 180
            // min.
            int retValue = 0;

            if ((timeNullable != null) && (fromNullable != null))
            {
                int time = timeNullable.Value;
                UNIT_TIME_ENUM from = fromNullable.Value;

                switch (from)
                {
                    case UNIT_TIME_ENUM.UNIT_TIME_s:
                        switch (to)
                        {
                            case UNIT_TIME_ENUM.UNIT_TIME_s:
                                {
                                    retValue = time;
                                }
                                break;
                            case UNIT_TIME_ENUM.UNIT_TIME_min:
                                {
                                    if (ceilingUp)
                                    {
                                        // For negative input both modes agree: -90 s gives -1 with
                                        // Ceiling and also with the cast, which truncates toward
                                        // zero.
                                        retValue = ((int)Math.Ceiling((double)(((double)time) / 60)));
                                    }
                                    else
                                    {
                                        retValue = ((int)(((double)time) / 60));
                                    }
                                }
                                break;
                            case UNIT_TIME_ENUM.UNIT_TIME_h:
                                {
                                    if (ceilingUp)
                                    {
                                        retValue = ((int)Math.Ceiling((double)(((double)time) / 3600)));
                                    }
                                    else
                                    {
                                        retValue = ((int)(((double)time) / 3600));
                                    }
                                }
                                break;
                        }
                        break;
                    case UNIT_TIME_ENUM.UNIT_TIME_min:
                        switch (to)
                        {
                            case UNIT_TIME_ENUM.UNIT_TIME_s:
                                {
                                    // Converting to a smaller unit is plain int multiplication, so
                                    // ceilingUp has no effect here.
                                    retValue = time * 60;
                                }
                                break;
                            case UNIT_TIME_ENUM.UNIT_TIME_min:
                                {
                                    retValue = time;
                                }
                                break;
                            case UNIT_TIME_ENUM.UNIT_TIME_h:
                                {
                                    if (ceilingUp)
                                    {
                                        // Minutes to hours uses the same division by 60 as seconds
                                        // to minutes, so 61 min gives 2 h with ceilingUp.
                                        retValue = ((int)Math.Ceiling((double)(((double)time) / 60)));
                                    }
                                    else
                                    {
                                        retValue = ((int)(((double)time) / 60));
                                    }
                                }
                                break;
                        }
                        break;
                    case UNIT_TIME_ENUM.UNIT_TIME_h:
                        switch (to)
                        {
                            case UNIT_TIME_ENUM.UNIT_TIME_s:
                                {
                                    retValue = time * 3600;
                                }
                                break;
                            case UNIT_TIME_ENUM.UNIT_TIME_min:
                                {
                                    retValue = time * 60;
                                }
                                break;
                            case UNIT_TIME_ENUM.UNIT_TIME_h:
                                {
                                    retValue = time;
                                }
                                break;
                        }
                        break;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Returns a display altitude, converted by conv[altitudeMu] and rounded to the nearest
        /// hundred. With factor 1, 1234 gives 1200 and 1350 gives 1400. 1250 gives 1200, because
        /// Math.Round rounds 12.5 to the even 12 by default. Any exception is swallowed and the
        /// value reached so far is returned, which is 0 when the first step throws.
        /// </summary>
        public static float UnitConv_Altitude(float altitude, byte altitudeMu)
        {
            decimal viewAltitude = 0;

            try
            {
                // Converting a float to decimal throws OverflowException for NaN, infinity or
                // values beyond decimal range; the catch then leaves viewAltitude at 0.
                viewAltitude = (decimal)altitude * Conversions.Unit_Altitude.conv[altitudeMu];
                // Dividing by 100, rounding and multiplying back keeps only whole hundreds; the
                // ushort cast means the result is meant for the range 0 to 65535.
                viewAltitude = (ushort)(Math.Round(((double)viewAltitude) / 100.0, 0) * 100);
            }
            catch { }

            return (float)viewAltitude;

        }

        /// <summary>
        /// Stores a percentage as thousandths in a ushort by truncating d × 1000, so 12.3456
        /// becomes 12345. A double product that lands just below a whole number drops one unit.
        /// Inputs of 65.536 or more do not fit a ushort.
        /// </summary>
        public static ushort ToThousandthsOfPercentage(this double d)
        {
            return (ushort)(d * 1000);
        }

        /// <summary>
        /// Reverses ToThousandthsOfPercentage for display: 12345 gives "12.345" and 500 gives
        /// "00.500". The format pads to two integer digits, and the decimal separator follows the
        /// current culture.
        /// </summary>
        public static string ToDump(this ushort u)
        {
            return $"{((double)u) / 1000.0:00.000}";
        }

        /// <summary>
        /// Dumps correction points as a tab-separated text table with a 1-based index and both
        /// coordinates as percentages. A null array returns the literal "NULL". The header reports
        /// the full array length even when fewer points are printed.
        /// </summary>
        public static string ToDumpLinear(this DataStructs.CORRECTION_TYPE[] LinearCoords)
        {
            if (LinearCoords == null)
            {
                return "NULL";
            }

            string sb = $"INDEX \t IR READ(X)\tDILUTOR READ (Y) \t[{LinearCoords.Length} POINTS]{Environment.NewLine}";

            for (int i = 0; i < LinearCoords.Length; i++)
            {
                // A coordinate equal to ushort.MaxValue ends the dump, so any points after the
                // first such entry are never printed.
                if ((LinearCoords[i].x == ushort.MaxValue) || (LinearCoords[i].y == ushort.MaxValue))
                {
                    break;
                }
                sb += $"{i + 1} \t {ToDump(LinearCoords[i].x)}% \t {ToDump(LinearCoords[i].y)}%{Environment.NewLine}";
            }


            return sb;
        }
        /// <summary>
        /// Splits a second count into hours, minutes and seconds: 3725 gives 1 h 2 min 5 s. The
        /// largest input, 65535, gives 18 h 12 min 15 s, so every part fits in a byte.
        /// </summary>
        public static DataStructs.DATE SecondsToDate(ushort seconds)
        {
            DataStructs.DATE retDate = new DataStructs.DATE();

            try
            {
                retDate.hrs = (byte)(seconds / 3600);
                retDate.min = (byte)((seconds / 60) % 60);
                retDate.sec = (byte)(seconds % 60);
            }
            catch { }

            return retDate;
        }

        #endregion

        #region Data Language Logic


        /// <summary>
        /// Maps a tick count to a nullable DateTime, with 0 meaning no date. DateTime.MinValue also
        /// has 0 ticks, so it turns into null on a round trip through DatetimeToTicks. Ticks
        /// outside the DateTime range make the constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime? DatetimeFromTicks(long ticks)
        {
            if (ticks == 0)
            {
                return null;
            }
            else
            {
                return new DateTime(ticks);
            }
        }
        /// <summary>
        /// The inverse of DatetimeFromTicks: null maps to 0, and any other date maps to its Ticks.
        /// </summary>
        public static long DatetimeToTicks(DateTime? date)
        {
            if (date == null)
            {
                return 0;
            }
            else
            {
                return ((DateTime)date).Ticks;
            }
        }


        /// <summary>
        /// Formats a serial number as at most 8 characters. Values up to 99999999 are written as
        /// plain decimal, so 12345678 gives "12345678". Larger values are written as "H" followed
        /// by uppercase hex, so 100000000 gives "H5F5E100". From 0x10000000 (268435456) upward the
        /// hex needs 8 digits, the string would be 9 characters, and the method throws.
        /// </summary>
        public static string TracciabilitàPatchToString8(this uint serialDecimal)
        {
            string serialString;
            if (serialDecimal <= 99999999) //99.999.999
            {
                serialString = $"{serialDecimal}";
            }
            else
            {
                // Every value on this branch is at least 0x5F5E100, which already has 7 hex
                // digits, so the X7 padding never adds zeros.
                serialString = $"H{serialDecimal:X7}";
            }

            // Only the hex branch can exceed 8 characters; the decimal branch is at most 8 digits
            // by the check above.
            if (serialString.Length > 8)
            {
                throw new Exception($"Serial number {serialDecimal} is too long to be converted to 8-characters string");
            }

            return serialString;
        }

        /// <summary>
        /// Reverses TracciabilitàPatchToString8: a leading "H" or "h" means hex, and anything else
        /// is parsed as decimal. "H5F5E100" gives 100000000 and "12345678" gives 12345678. A null
        /// string throws at ToUpperInvariant. Text that is not a valid number, or a value above
        /// uint.MaxValue, makes uint.Parse throw.
        /// </summary>
        public static uint TracciabilitàPatchToDecimal(this string serialUnknownFormat)
        {
            if (serialUnknownFormat.ToUpperInvariant().StartsWith("H"))//hex
            {
                // Substring(1) drops the prefix. HexNumber accepts hex digits in either case but
                // not a "0x" prefix or a sign.
                return uint.Parse(serialUnknownFormat.Substring(1), System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                return uint.Parse(serialUnknownFormat);
            }
        }

        #endregion
    }
}
