using System;
using System.Collections.Generic;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using EllaLio.Core.Communication.PM;
using DataStructs;

namespace EllaLio.Core.PM
{
    public static class DataEnumExtensions
    {
        private const uint SENSOR_MANUFACTURER_DEFAULT_LIFE = 157680000;

        /// <summary>
        /// Indica la sigla del modello di PM associato al valore di enum passato in ingresso
        /// </summary>
        /// <param name="model">valore di enum del PM in questione</param>
        /// <returns>una stringa contenente la sigla del PM</returns>
        public static string DeviceModelToString(this e_MODEL model)
        {
            if (model == e_MODEL.MODEL_INVALID)
            {
                // String id 1000 is used throughout this class as the text for an invalid or
                // unknown value.
                return LanguageManager.Instance[1000];
            }
            else
            {
                // The enum name without its "MODEL_" prefix is the display text, for example
                // MODEL_PM402 becomes "PM402". StringToDeviceModel relies on that same form.
                string tmpName = model.ToString();
                if (tmpName.StartsWith("MODEL_")) tmpName = tmpName.Substring("MODEL_".Length);
                return tmpName;
            }
        }

        public static e_MODEL StringToDeviceModel(this string text)
        {
            if (!String.IsNullOrEmpty(text))
            {
                // This accepts only the unprefixed form that DeviceModelToString produces. The
                // match is exact and case sensitive. Null, empty or any unlisted text gives
                // MODEL_INVALID.
                string targetModel = "MODEL_" + text;
                if (targetModel == "MODEL_PM201") return e_MODEL.MODEL_PM201;
                if (targetModel == "MODEL_PM202") return e_MODEL.MODEL_PM202;
                if (targetModel == "MODEL_PM203") return e_MODEL.MODEL_PM203;
                if (targetModel == "MODEL_PM204") return e_MODEL.MODEL_PM204;
                if (targetModel == "MODEL_PM205") return e_MODEL.MODEL_PM205;
                if (targetModel == "MODEL_PM206") return e_MODEL.MODEL_PM206;
                if (targetModel == "MODEL_PM207") return e_MODEL.MODEL_PM207;
                if (targetModel == "MODEL_PM208") return e_MODEL.MODEL_PM208;
                if (targetModel == "MODEL_PM401") return e_MODEL.MODEL_PM401;
                if (targetModel == "MODEL_PM402") return e_MODEL.MODEL_PM402;
                if (targetModel == "MODEL_PM403") return e_MODEL.MODEL_PM403;
                if (targetModel == "MODEL_PM404") return e_MODEL.MODEL_PM404;
                if (targetModel == "MODEL_PM405") return e_MODEL.MODEL_PM405;
                if (targetModel == "MODEL_PM406") return e_MODEL.MODEL_PM406;
                if (targetModel == "MODEL_PM407") return e_MODEL.MODEL_PM407;
                if (targetModel == "MODEL_PM408") return e_MODEL.MODEL_PM408;
            }

            return e_MODEL.MODEL_INVALID;
        }

        /// <summary>
        /// Indica la sigla dell'id di sensore associato al valore di enum passato in ingresso
        /// </summary>
        /// <param name="sensor">valore di enum del sensore in questione</param>
        /// <returns>una stringa contenente la sigla del sensore</returns>
        public static string SensorIdToString(this e_SENSOR sensor, string fallback = null)
        {
            // Slot values from 5 upward are out of the slot range. With a fallback they return the
            // fallback. Without one they still produce a label.
            if ((byte)sensor >= 5 && fallback != null)
                return fallback;
            // The label number is one-based. For example, SENSOR_0 becomes the localized word
            // followed by "1", and SENSOR_3 is followed by "4".
            return $"{LanguageManager.Instance[5045]} {((byte)sensor) + 1}";
        }

        /// <summary>
        /// Indica la sigla del codice di sensore associato al valore di enum passato in ingresso
        /// </summary>
        /// <param name="code">valore di enum del sensore in questione</param>
        /// <returns>una stringa contenente la sigla del sensore</returns>
        public static string SensorCodeToString(this e_SENSOR_CODE code)
        {
            switch (code)
            {
                case e_SENSOR_CODE.CODE_AACSE44SS:
                    return "AACSE44SS";
                case e_SENSOR_CODE.CODE_AACSE43SS:
                    return "AACSE43SS";
                case e_SENSOR_CODE.CODE_AACSE68SS:
                    return "AACSE68SS";
                case e_SENSOR_CODE.CODE_AACSE50SS:
                    return "AACSE50SS";
                case e_SENSOR_CODE.CODE_AACSE67SS:
                    return "AACSE67SS";
                case e_SENSOR_CODE.CODE_AACSE70SS:
                    return "AACSE70SS";

                case e_SENSOR_CODE.CODE_WSGSGS_4CO:
                    return "WSGSGS+4CO";
                case e_SENSOR_CODE.CODE_WSGSCO_AF:
                    return "WSGSCO-AF";
                case e_SENSOR_CODE.CODE_WSGS2112B20:
                    return "WSGS2112B20";

                case e_SENSOR_CODE.CODE_WSGS2112B201:
                    return "WSGS2112B201";
                case e_SENSOR_CODE.CODE_WSGSGS_4H2S:
                    return "WSGSGS+4H2S";

                case e_SENSOR_CODE.CODE_WSGS2112B202:
                    return "WSGS2112B202";
                case e_SENSOR_CODE.CODE_WSGSGS_4SO2:
                    return "WSGSGS+4SO2";
                case e_SENSOR_CODE.CODE_WSGSSO2_AF:
                    return "WSGSSO2-AF";

                case e_SENSOR_CODE.CODE_WSGSAF4NT_8:
                    return "WSGSAF4NT-8";
                case e_SENSOR_CODE.CODE_WSGSGS_4NO:
                    return "WSGSGS+4NO";
                case e_SENSOR_CODE.CODE_WSGSNO_A1:
                    return "WSGSNO-A1";

                case e_SENSOR_CODE.CODE_WSGSGS_4NO2:
                    return "WSGSGS+4NO2";
                case e_SENSOR_CODE.CODE_WSGSNO2_A1:
                    return "WSGSNO2-A1";
                case e_SENSOR_CODE.CODE_WSGSAG200_8:
                    return "WSGSAG200-8";

                case e_SENSOR_CODE.CODE_WSGSCTL4:
                    return "WSGSCTL4";
                case e_SENSOR_CODE.CODE_WSGSGS_4NH3:
                    return "WSGSGS+4NH3";

                case e_SENSOR_CODE.CODE_AACSE57SS:
                    return "AACSE57SS";
                case e_SENSOR_CODE.CODE_WSGSGS_4H2:
                    return "WSGSGS+4H2";

                case e_SENSOR_CODE.CODE_WSGSCL2_A1:
                    return "WSGSCL2-A1";
                case e_SENSOR_CODE.CODE_WSGSGS_4CL2:
                    return "WSGSGS+4CL2";
                case e_SENSOR_CODE.CODE_WSGSAH200_8:
                    return "WSGSAH200-8";

                case e_SENSOR_CODE.CODE_WSGSGS_4DT:     //dual
                    return "WSGSGS+4DT";
                case e_SENSOR_CODE.CODE_WSGSABC05_8:    //dual
                    return "WSGSABC05-8";

                case e_SENSOR_CODE.CODE_WSGS4P75:
                    return "WSGS4P75";   //comb
                case e_SENSOR_CODE.CODE_WSGSVQ548MP:
                    return "WSGSVQ548MP";  //comb

                case e_SENSOR_CODE.CODE_INVALID:
                    return "INVALID";
                // Codes without a case here return their enum name, so StringToSensorCode cannot
                // map them back.
                default:
                    return code.ToString();
            }
        }

        /// <summary>
        /// converte ogni elemento della lista codes per invocazione di SensorCodeToString e restituisce la lista sensor code convertita in lista di stringhe corrispondenti
        /// </summary>
        /// <param name="codes">lista sensor code</param>
        /// <returns>lista codici stringa corrispondenti</returns>
        public static List<string> SensorCodeListToString(this List<e_SENSOR_CODE> codes)
        {
            List<string> strCodes = new List<string>();
            // This produces one string per code, in the same order. A null list throws
            // NullReferenceException.
            foreach (e_SENSOR_CODE item in codes)
            {
                strCodes.Add(item.SensorCodeToString());
            }
            return strCodes;
        }

        /// <summary>
        /// Indica il valore dell'enum associato alla sigla del codice di sensore passata in ingresso
        /// </summary>
        /// <param name="text">Sigla del codice del sensore</param>
        /// <returns>il valore associato (di tipo e_SENSOR_CODE)</returns>
        public static e_SENSOR_CODE StringToSensorCode(this string text)
        {
            // The match is exact and case sensitive, and it must be the same text that
            // SensorCodeToString returns, for example "WSGSGS+4CO". Null, empty or unknown text
            // gives CODE_INVALID.
            if (!String.IsNullOrEmpty(text))
            {
                if (text == "AACSE44SS") return e_SENSOR_CODE.CODE_AACSE44SS;
                if (text == "AACSE43SS") return e_SENSOR_CODE.CODE_AACSE43SS;
                if (text == "AACSE68SS") return e_SENSOR_CODE.CODE_AACSE68SS;
                if (text == "AACSE50SS") return e_SENSOR_CODE.CODE_AACSE50SS;
                if (text == "AACSE67SS") return e_SENSOR_CODE.CODE_AACSE67SS;
                if (text == "AACSE70SS") return e_SENSOR_CODE.CODE_AACSE70SS;

                if (text == "WSGSGS+4CO") return e_SENSOR_CODE.CODE_WSGSGS_4CO;
                if (text == "WSGSCO-AF") return e_SENSOR_CODE.CODE_WSGSCO_AF;
                if (text == "WSGS2112B20") return e_SENSOR_CODE.CODE_WSGS2112B20;
                if (text == "WSGS2112B201") return e_SENSOR_CODE.CODE_WSGS2112B201;
                if (text == "WSGSGS+4H2S") return e_SENSOR_CODE.CODE_WSGSGS_4H2S;
                if (text == "WSGS2112B202") return e_SENSOR_CODE.CODE_WSGS2112B202;
                if (text == "WSGSGS+4SO2") return e_SENSOR_CODE.CODE_WSGSGS_4SO2;
                if (text == "WSGSSO2-AF") return e_SENSOR_CODE.CODE_WSGSSO2_AF;
                if (text == "WSGSAF4NT-8") return e_SENSOR_CODE.CODE_WSGSAF4NT_8;
                if (text == "WSGSGS+4NO") return e_SENSOR_CODE.CODE_WSGSGS_4NO;
                if (text == "WSGSNO-A1") return e_SENSOR_CODE.CODE_WSGSNO_A1;
                if (text == "WSGSGS+4NO2") return e_SENSOR_CODE.CODE_WSGSGS_4NO2;
                if (text == "WSGSNO2-A1") return e_SENSOR_CODE.CODE_WSGSNO2_A1;
                if (text == "WSGSAG200-8") return e_SENSOR_CODE.CODE_WSGSAG200_8;
                if (text == "WSGSCTL4") return e_SENSOR_CODE.CODE_WSGSCTL4;
                if (text == "WSGSGS+4NH3") return e_SENSOR_CODE.CODE_WSGSGS_4NH3;
                if (text == "AACSE57SS") return e_SENSOR_CODE.CODE_AACSE57SS;
                if (text == "WSGSGS+4H2") return e_SENSOR_CODE.CODE_WSGSGS_4H2;
                if (text == "WSGSCL2-A1") return e_SENSOR_CODE.CODE_WSGSCL2_A1;
                if (text == "WSGSGS+4CL2") return e_SENSOR_CODE.CODE_WSGSGS_4CL2;
                if (text == "WSGSAH200-8") return e_SENSOR_CODE.CODE_WSGSAH200_8;
                if (text == "WSGSGS+4DT") return e_SENSOR_CODE.CODE_WSGSGS_4DT;
                if (text == "WSGSABC05-8") return e_SENSOR_CODE.CODE_WSGSABC05_8;
                if (text == "WSGS4P75") return e_SENSOR_CODE.CODE_WSGS4P75;
                if (text == "WSGSVQ548MP") return e_SENSOR_CODE.CODE_WSGSVQ548MP;
            }
            return e_SENSOR_CODE.CODE_INVALID;
        }

        /// <summary>
        /// Indica il nome commerciale a partire dal corrispondente valore di codice di sensore
        /// </summary>
        /// <param name="code">Il valore di codice di sensore</param>
        /// <returns>Il nome commerciale associato</returns>
        public static String GetCommercialName(this e_SENSOR_CODE code)
        {
            switch (code)
            {
                //ELECTROCHEM
                case e_SENSOR_CODE.CODE_AACSE44SS:
                    return PMCommercialNames.PM_O2LF;
                case e_SENSOR_CODE.CODE_AACSE43SS:
                    return PMCommercialNames.PM_O2LF;
                case e_SENSOR_CODE.CODE_AACSE68SS:
                    return PMCommercialNames.PM_O2LF;
                case e_SENSOR_CODE.CODE_AACSE50SS:
                    return PMCommercialNames.PM_O2Pb;
                case e_SENSOR_CODE.CODE_AACSE67SS:
                    return PMCommercialNames.PM_O2Pb;
                case e_SENSOR_CODE.CODE_AACSE70SS:
                    return PMCommercialNames.PM_O2Pb;

                case e_SENSOR_CODE.CODE_WSGSGS_4CO:
                    return PMCommercialNames.PM_CO;
                case e_SENSOR_CODE.CODE_WSGSCO_AF:
                    return PMCommercialNames.PM_CO;
                case e_SENSOR_CODE.CODE_WSGS2112B20:
                    return PMCommercialNames.PM_CO;

                case e_SENSOR_CODE.CODE_WSGS2112B201:
                    return PMCommercialNames.PM_H2S;
                case e_SENSOR_CODE.CODE_WSGSGS_4H2S:
                    return PMCommercialNames.PM_H2S;

                case e_SENSOR_CODE.CODE_WSGS2112B202:
                    return PMCommercialNames.PM_SO2;
                case e_SENSOR_CODE.CODE_WSGSGS_4SO2:
                    return PMCommercialNames.PM_SO2;
                case e_SENSOR_CODE.CODE_WSGSSO2_AF:
                    return PMCommercialNames.PM_SO2;

                case e_SENSOR_CODE.CODE_WSGSAF4NT_8:
                    return PMCommercialNames.PM_NO;
                case e_SENSOR_CODE.CODE_WSGSGS_4NO:
                    return PMCommercialNames.PM_NO;
                case e_SENSOR_CODE.CODE_WSGSNO_A1:
                    return PMCommercialNames.PM_NO;

                case e_SENSOR_CODE.CODE_WSGSGS_4NO2:
                    return PMCommercialNames.PM_NO2;
                case e_SENSOR_CODE.CODE_WSGSNO2_A1:
                    return PMCommercialNames.PM_NO2;
                case e_SENSOR_CODE.CODE_WSGSAG200_8:
                    return PMCommercialNames.PM_NO2;

                case e_SENSOR_CODE.CODE_WSGSCTL4:
                    return PMCommercialNames.PM_NH3;
                case e_SENSOR_CODE.CODE_WSGSGS_4NH3:
                    return PMCommercialNames.PM_NH3;

                case e_SENSOR_CODE.CODE_AACSE57SS:
                    return PMCommercialNames.PM_H2;
                case e_SENSOR_CODE.CODE_WSGSGS_4H2:
                    return PMCommercialNames.PM_H2;

                case e_SENSOR_CODE.CODE_WSGSCL2_A1:
                    return PMCommercialNames.PM_CL2;
                case e_SENSOR_CODE.CODE_WSGSGS_4CL2:
                    return PMCommercialNames.PM_CL2;
                case e_SENSOR_CODE.CODE_WSGSAH200_8:
                    return PMCommercialNames.PM_CL2;

                //ELECTROCHEM DUAL
                case e_SENSOR_CODE.CODE_WSGSGS_4DT:
                    return PMCommercialNames.PM_DUAL;
                case e_SENSOR_CODE.CODE_WSGSABC05_8:
                    return PMCommercialNames.PM_DUAL;

                //OPTIC
                case e_SENSOR_CODE.CODE_WSGS4P75:
                    return PMCommercialNames.PM_FLAME1;
                case e_SENSOR_CODE.CODE_WSGSVQ548MP:
                    return PMCommercialNames.PM_FLAME0;

                // An invalid code has an empty commercial name. An unlisted code returns its enum
                // name instead.
                case e_SENSOR_CODE.CODE_INVALID:
                    return "";
                default:
                    return code.ToString();
            }
        }

        /// <summary>
        /// Indica la sigla del tipo di misura associato al valore di sensor passato in ingresso e posizione
        /// </summary>
        /// <param name="sensorCode">Il codice del sensore in esame</param>
        /// <param name="position">la posizione del sensore se non si passa null</param>
        /// <returns>Il tipo di misura associato</returns>
        public static e_MEASURE_TYPE SensorMeasuredGas(this e_SENSOR_CODE sensorCode, e_SENSOR position = e_SENSOR.SENSOR_INVALID_OBSOLETE)
        {
            switch (sensorCode)
            {
                // O2
                case e_SENSOR_CODE.CODE_AACSE44SS:
                case e_SENSOR_CODE.CODE_AACSE43SS:
                case e_SENSOR_CODE.CODE_AACSE68SS:
                case e_SENSOR_CODE.CODE_AACSE50SS:
                case e_SENSOR_CODE.CODE_AACSE67SS:
                case e_SENSOR_CODE.CODE_AACSE70SS:
                    return e_MEASURE_TYPE.TYPE_GAS_O2;

                // CO
                case e_SENSOR_CODE.CODE_WSGSGS_4CO:
                case e_SENSOR_CODE.CODE_WSGSCO_AF:
                case e_SENSOR_CODE.CODE_WSGS2112B20:
                    return e_MEASURE_TYPE.TYPE_GAS_CO;

                // H2S
                case e_SENSOR_CODE.CODE_WSGS2112B201:
                case e_SENSOR_CODE.CODE_WSGSGS_4H2S:
                    return e_MEASURE_TYPE.TYPE_GAS_H2S;

                // SO2
                case e_SENSOR_CODE.CODE_WSGS2112B202:
                case e_SENSOR_CODE.CODE_WSGSGS_4SO2:
                case e_SENSOR_CODE.CODE_WSGSSO2_AF:
                    return e_MEASURE_TYPE.TYPE_GAS_SO2;

                // NO
                case e_SENSOR_CODE.CODE_WSGSAF4NT_8:
                case e_SENSOR_CODE.CODE_WSGSGS_4NO:
                case e_SENSOR_CODE.CODE_WSGSNO_A1:
                    return e_MEASURE_TYPE.TYPE_GAS_NO;

                // NO2
                case e_SENSOR_CODE.CODE_WSGSGS_4NO2:
                case e_SENSOR_CODE.CODE_WSGSNO2_A1:
                case e_SENSOR_CODE.CODE_WSGSAG200_8:
                    return e_MEASURE_TYPE.TYPE_GAS_NO2;

                // NH3
                case e_SENSOR_CODE.CODE_WSGSCTL4:
                case e_SENSOR_CODE.CODE_WSGSGS_4NH3:
                    return e_MEASURE_TYPE.TYPE_GAS_NH3;

                // H2
                case e_SENSOR_CODE.CODE_AACSE57SS:
                case e_SENSOR_CODE.CODE_WSGSGS_4H2:
                    return e_MEASURE_TYPE.TYPE_GAS_H2;

                // CL2
                case e_SENSOR_CODE.CODE_WSGSCL2_A1:
                case e_SENSOR_CODE.CODE_WSGSGS_4CL2:
                case e_SENSOR_CODE.CODE_WSGSAH200_8:
                    return e_MEASURE_TYPE.TYPE_GAS_CL2;

                // DUAL
                case e_SENSOR_CODE.CODE_WSGSGS_4DT:
                case e_SENSOR_CODE.CODE_WSGSABC05_8:
                    // A dual sensor reports two gases from one physical part. The virtual position
                    // gives the CO channel and every other position gives the H2S channel. If
                    // position is left at its SENSOR_INVALID_OBSOLETE default, PositionIsVirtual
                    // returns false, so callers that omit it always get H2S_DS.
                    if (position.PositionIsVirtual(sensorCode))
                        return e_MEASURE_TYPE.TYPE_GAS_CO_DS;
                    return e_MEASURE_TYPE.TYPE_GAS_H2S_DS; //altrimenti assumo H2S

                // COMB
                case e_SENSOR_CODE.CODE_WSGS4P75:
                case e_SENSOR_CODE.CODE_WSGSVQ548MP: 
                    return e_MEASURE_TYPE.TYPE_GAS_MIN;
            }

            return e_MEASURE_TYPE.TYPE_INVALID;
        }

        /// <summary>
        /// Indica se il sensore è un dual o meno (ritorna true se il parametro passato è uno dei due sensori dual)
        /// </summary>
        /// <param name="sensor">Il codice di sensore da verificare</param>
        /// <returns>bool di risposta</returns>
        public static bool SensorCodeIsDual(this e_SENSOR_CODE sensor)
        {
            if (sensor == e_SENSOR_CODE.CODE_WSGSGS_4DT || sensor == e_SENSOR_CODE.CODE_WSGSABC05_8) return true;
            else return false;
        }

        /// <summary>
        /// indica se la posizione di un sensore è virtuale in base al codice sensore passato in ingresso
        /// </summary>
        /// <param name="positionToCheck">posizione del sensore da controllare</param>
        /// <param name="code">codice sensore</param>
        /// <returns>true se è virtuale false altrimenti</returns>
        public static bool PositionIsVirtual(this e_SENSOR positionToCheck, e_SENSOR_CODE code)
        {
            // SENSOR_2_VIRTUABLE counts as virtual only when the code in it is dual.
            // SENSOR_4_VIRTUAL is virtual whatever the code, even CODE_INVALID. Every other
            // position is physical.
            switch (positionToCheck)
            {
                case e_SENSOR.SENSOR_2_VIRTUABLE:
                    return code.SensorCodeIsDual();
                case e_SENSOR.SENSOR_4_VIRTUAL:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// This is true when the given slot is where the physical half of a dual pair sits for this
        /// model. For PM202 and PM205 that slot is SENSOR_1. For PM401 to PM405 and PM407 it is
        /// SENSOR_3. Any other model, including PM406 and PM408, always returns false.
        /// </summary>
        public static bool PositionPhysicalIsDuable(this e_SENSOR sensorVirtualId, e_MODEL pmModel)
        {
            // if the virtual sensor was on this idx then the physical was on the 1st of the 2
            switch (pmModel)
            {
                case e_MODEL.MODEL_PM202:
                case e_MODEL.MODEL_PM205:
                    return (sensorVirtualId == e_SENSOR.SENSOR_1);
                case e_MODEL.MODEL_PM401:
                case e_MODEL.MODEL_PM402:
                case e_MODEL.MODEL_PM403:
                case e_MODEL.MODEL_PM404:
                case e_MODEL.MODEL_PM405:
                case e_MODEL.MODEL_PM407:
                    return (sensorVirtualId == e_SENSOR.SENSOR_3);
            }
            return false;
        }

        /// <summary>
        /// controlla se il codice di sensore in ingresso è riferito ad un sensore combinato
        /// </summary>
        /// <param name="sensor">codice da controllare</param>
        /// <returns>true se combinato false altrimenti</returns>
        public static bool SensorIsComb(this e_SENSOR_CODE sensor)
        {
            if (sensor == e_SENSOR_CODE.CODE_WSGS4P75 || sensor == e_SENSOR_CODE.CODE_WSGSVQ548MP) return true;
            else return false;
        }

        /// <summary>
        /// carica il tempo di validità (in secondi) del codice di sensore passato in ingresso
        /// </summary>
        /// <param name="sensor">il codice di sensore</param>
        /// <returns>numero di secondi di validità del componente</returns>
        public static uint SensorManufacturerLife(this e_SENSOR_CODE sensor)
        {
            // CODE_INVALID has no life and returns 0. Every other code returns the same default,
            // in seconds.
            switch (sensor)
            {
                case e_SENSOR_CODE.CODE_INVALID:
                    return 0;
                default:
                    return SENSOR_MANUFACTURER_DEFAULT_LIFE;
            }
        }


        /// <summary>
        /// Converte un SensorPosition in un bit di SensorInstalled
        /// </summary>
        /// <param name="s">SensorPosition da convertire</param>
        /// <returns>online status bit associato</returns>
        public static e_SENSOR_INSTALLED ToSensorInstalled(this e_SENSOR s)
        {
            switch (s)
            {
                case e_SENSOR.SENSOR_0:
                    return e_SENSOR_INSTALLED.SENSOR_0;
                case e_SENSOR.SENSOR_1:
                    return e_SENSOR_INSTALLED.SENSOR_1;
                case e_SENSOR.SENSOR_2_VIRTUABLE:
                    return e_SENSOR_INSTALLED.SENSOR_2_VIRTUABLE;
                case e_SENSOR.SENSOR_3:
                    return e_SENSOR_INSTALLED.SENSOR_3;
                case e_SENSOR.SENSOR_4_VIRTUAL:
                    return e_SENSOR_INSTALLED.SENSOR_4_VIRTUAL;
                default:
                    // Only the five slot values have a bit. SENSOR_MAX or any other value throws.
                    throw new Exception($"Can't convert {s} to a bit of SensorInstalled");
            }
        }

        /// <summary>
        /// Converte un SensorInstalled in uno e un solo valore di SensorPosition
        /// </summary>
        /// <param name="single">SensorInstalled (solo un bit attivo)</param>
        /// <returns>SensorPosition associato</returns>
        public static e_SENSOR FromSensorInstalled(this e_SENSOR_INSTALLED single)
        {
            // The input must have exactly one bit set. NONE maps to SENSOR_MAX. Combinations and
            // unknown values throw.
            switch (single)
            {
                case e_SENSOR_INSTALLED.NONE:
                    return e_SENSOR.SENSOR_MAX;
                case e_SENSOR_INSTALLED.SENSOR_0:
                    return e_SENSOR.SENSOR_0;
                case e_SENSOR_INSTALLED.SENSOR_1:
                    return e_SENSOR.SENSOR_1;
                case e_SENSOR_INSTALLED.SENSOR_2_VIRTUABLE:
                    return e_SENSOR.SENSOR_2_VIRTUABLE;
                case e_SENSOR_INSTALLED.SENSOR_3:
                    return e_SENSOR.SENSOR_3;
                case e_SENSOR_INSTALLED.SENSOR_4_VIRTUAL:
                    return e_SENSOR.SENSOR_4_VIRTUAL;
                default:
                    throw new Exception($"Can't convert {single} bit to Sensor");
            }
        }


        public static string SensorIdToString(this e_EVENT_ALARM_CHANGED_TYPE a, string fallback = null)
        {
            e_SENSOR sensor;
            switch (a)
            {
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_HIGH_S1:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_LOW_S1:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_STEL_S1:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_TWA_S1:
                    sensor = e_SENSOR.SENSOR_0;
                    break;
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_HIGH_S2:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_LOW_S2:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_STEL_S2:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_TWA_S2:
                    sensor = e_SENSOR.SENSOR_1;
                    break;
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_HIGH_S3:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_LOW_S3:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_STEL_S3:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_TWA_S3:
                    sensor = e_SENSOR.SENSOR_2_VIRTUABLE;
                    break;
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_HIGH_S4:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_LOW_S4:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_STEL_S4:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_TWA_S4:
                    sensor = e_SENSOR.SENSOR_3;
                    break;
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_HIGH_S5:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_LOW_S5:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_STEL_S5:
                case e_EVENT_ALARM_CHANGED_TYPE.EVENT_ALARM_CHANGED_TWA_S5:
                    sensor = e_SENSOR.SENSOR_4_VIRTUAL;
                    break;
                default:
                    sensor = e_SENSOR.SENSOR_MAX;
                    break;
            }
            // The event is mapped to its slot so that the slot overload builds the text. Events S1
            // to S5 go to SENSOR_0 through SENSOR_4_VIRTUAL. Any other event becomes SENSOR_MAX,
            // which gets the fallback when one is given.
            return SensorIdToString(sensor, fallback);
        }

        public static string SensorIdToString(this e_EVENT_MU_CHANGED_TYPE m, string fallback = null)
        {
            e_SENSOR sensor;
            switch (m)
            {
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PPM_S1:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PVOL_S1:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PLEL_S1:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_MGM3_S1:
                    sensor = e_SENSOR.SENSOR_0;
                    break;
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PPM_S2:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PVOL_S2:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PLEL_S2:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_MGM3_S2:
                    sensor = e_SENSOR.SENSOR_1;
                    break;
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PPM_S3:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PVOL_S3:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PLEL_S3:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_MGM3_S3:
                    sensor = e_SENSOR.SENSOR_2_VIRTUABLE;
                    break;
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PPM_S4:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PVOL_S4:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PLEL_S4:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_MGM3_S4:
                    sensor = e_SENSOR.SENSOR_3;
                    break;
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PPM_S5:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PVOL_S5:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_PLEL_S5:
                case e_EVENT_MU_CHANGED_TYPE.EVENT_MU_CHANGED_MGM3_S5:
                    sensor = e_SENSOR.SENSOR_4_VIRTUAL;
                    break;
                default:
                    sensor = e_SENSOR.SENSOR_MAX;
                    break;
            }
            // Unit-change events follow the same S1 to S5 slot mapping as alarm-change events.
            // Unmatched events go to SENSOR_MAX.
            return SensorIdToString(sensor, fallback);
        }

        /// <summary>
        /// Restituisce il carattere alla posizione data in una OT/OV o codice prodotto
        /// </summary>
        /// <param name="productCode">Il codice del prodotto da cui prelevare il carattere</param>
        /// <param name="senPos">La posizione del carattere desiderato</param>
        /// <returns>un carattere</returns>
        public static char GetCharAt(this string productCode, e_SENSOR senPos)
        {
            // Sensor letters in a product code start at index 3. Slot n reads character 3 + n, so
            // SENSOR_0 reads index 3 and SENSOR_4_VIRTUAL reads index 7. A string that is too
            // short throws IndexOutOfRangeException.
            return productCode[3 + (byte)senPos];
        }

        /// <summary>
        /// Indica la lista dei codici sensori compatibili con il carattere passato in ingresso
        /// </summary>
        /// <param name="x">Il carattere da testare</param>
        /// <returns>Restituisce la lista dei codici sensori compatibili con il carattere</returns>
        public static List<e_SENSOR_CODE> CharToSensorCodes(this char x)
        {
            // The character is upper-cased invariantly, so 'c' and 'C' give the same list. A
            // letter with no case here returns a new empty list and never null.
            switch (x.ToString().ToUpperInvariant())
            {
                case "Z":
                    return Configuration.CommercialNameToSensorList(PMCommercialNames.PM_O2LF);
                case "G":
                    return Configuration.CommercialNameToSensorList(PMCommercialNames.PM_O2Pb);
                case "L":
                    return Configuration.CommercialNameToSensorList(PMCommercialNames.PM_FLAME0);
                case "R":
                    return Configuration.CommercialNameToSensorList(PMCommercialNames.PM_FLAME1);
                case "C":
                    return Configuration.CommercialNameToSensorList(PMCommercialNames.PM_CO);
                case "H":
                    return Configuration.CommercialNameToSensorList(PMCommercialNames.PM_H2S);
                case "S":
                    return Configuration.CommercialNameToSensorList(PMCommercialNames.PM_SO2);
                case "N":
                    return Configuration.CommercialNameToSensorList(PMCommercialNames.PM_NO);
                case "B":
                    return Configuration.CommercialNameToSensorList(PMCommercialNames.PM_NO2);
                case "Y":
                    return Configuration.CommercialNameToSensorList(PMCommercialNames.PM_H2);
                case "K":
                    return Configuration.CommercialNameToSensorList(PMCommercialNames.PM_CL2);
                case "A":
                    return Configuration.CommercialNameToSensorList(PMCommercialNames.PM_NH3);
                case "D":
                    return Configuration.CommercialNameToSensorList(PMCommercialNames.PM_DUAL);
            }
            return new List<e_SENSOR_CODE>();
        }


        /// <summary>
        /// Indica se il codice è un valore di e_MEASURE_TYPE valido
        /// </summary>
        /// <param name="type">Il codice di misura da testare</param>
        /// <returns>Si/No</returns>
        public static bool MeasureTypeIsValid(this e_MEASURE_TYPE type)
        {
            // Both the named INVALID value and a raw 0 count as invalid. This covers a zero-filled
            // byte read from a device.
            return type != e_MEASURE_TYPE.TYPE_INVALID && (byte)type != 0;
        }

        /// <summary>
        /// Indica il nome associato al valore di e_MEASURE_TYPE passato in ingresso
        /// </summary>
        /// <param name="type">Il codice di misura in esame</param>
        /// <returns>il nome del tipo di misura</returns>
        public static string MeasureTypeToString(this e_MEASURE_TYPE type)
        {
            int strIdx = 1000;
            // Measure type names take string ids 6700 plus the type byte. For example, a type byte
            // of 5 gives id 6705. A byte of 255 falls back to id 1000.
            if ((byte)type < 255)
                strIdx = 6700 + (byte)type;
            return LanguageManager.Instance[strIdx];
        }

        public static string CombTypeToString(this e_COMB comb)
        {
            int strIdx = 1000;
            // Fuel names take ids 6800 plus the byte, but only below 100. For example, 12 gives
            // 6812, and 100 or more gives 1000.
            if ((byte)comb < 100)
                strIdx = 6800 + (byte)comb;
            return LanguageManager.Instance[strIdx];
        }


        /// <summary>
        /// Converte un tipo di misura nella sigla o nelle sigle delle bombole utilizzate nella calibrazione
        /// </summary>
        /// <param name="type">il tipo di misura da convertire nelle sigle delle bombole da utilizzare in calibrazione</param>
        /// <returns>la lista contenente le stringhe dei nomi delle bombole da utilizzare per il tipo di misura in ingresso</returns>
        public static List<string> MeasureTypeToBombsType(this e_MEASURE_TYPE type)
        {
            switch (type)
            {
                case e_MEASURE_TYPE.TYPE_GAS_MIN:
                    // TYPE_GAS_MIN accepts any of the three cylinder names. The O2 list also
                    // accepts "02" with a zero. Types not listed return an empty list.
                    return new List<string>() { "CH4", "BUTANO-N", "ISOBUTANO" }; //LEL
                case e_MEASURE_TYPE.TYPE_GAS_CH4:
                    return new List<string>() { "CH4" }; //LEL
                case e_MEASURE_TYPE.TYPE_GAS_O2:
                    return new List<string>() { "O2", "02" }; //%Vol
                case e_MEASURE_TYPE.TYPE_GAS_CO:
                    return new List<string>() { "CO" }; //ppm
                case e_MEASURE_TYPE.TYPE_GAS_NO:
                    return new List<string>() { "NO" }; //ppm
                case e_MEASURE_TYPE.TYPE_GAS_SO2:
                    return new List<string>() { "SO2" }; //ppm
                case e_MEASURE_TYPE.TYPE_GAS_NO2:
                    return new List<string>() { "NO2", "NOx totali" }; //ppm
                case e_MEASURE_TYPE.TYPE_GAS_H2S:
                    return new List<string>() { "H2S" }; //ppm
                case e_MEASURE_TYPE.TYPE_GAS_NH3:
                    return new List<string>() { "NH3" }; //ppm
                case e_MEASURE_TYPE.TYPE_GAS_H2:
                    return new List<string>() { "H2" }; //ppm
                case e_MEASURE_TYPE.TYPE_GAS_CL2:
                    return new List<string>() { "CL2" }; //ppm
                case e_MEASURE_TYPE.TYPE_GAS_CO_DS: //DUAL
                    return new List<string>() { "CO" }; //ppm
                case e_MEASURE_TYPE.TYPE_GAS_H2S_DS: //DUAL
                    return new List<string>() { "H2S" }; //ppm
            }
            return new List<string>();
        }

        public static String FuelNameToFormulas(this e_COMB fuel)
        {
            switch (fuel)
            {
                case e_COMB.TYPE_COMB_ACETONE:
                    return "C₃H₆O";

                case e_COMB.TYPE_COMB_ACETILENE:
                    return "C₂H₂";

                case e_COMB.TYPE_COMB_N_BUTANO:
                    return "C₄H₁₀";

                case e_COMB.TYPE_COMB_CICLOESANO:
                    return "C₆H₁₂";

                case e_COMB.TYPE_COMB_N_EPTANO:
                    return "C₇H₁₆";

                case e_COMB.TYPE_COMB_ETANOLO:
                    return "C₂H₅OH";

                case e_COMB.TYPE_COMB_BENZINA:
                    return "C₈H₁₈";

                case e_COMB.TYPE_COMB_N_ESANO:
                    return "C₆H₁₄";

                case e_COMB.TYPE_COMB_IDROGENO:
                    return "H₂";

                case e_COMB.TYPE_COMB_ISOPR_ALCOL:
                    return "C₃H₈O";

                // Both methane entries share one formula, and propane and R290 share another.
                case e_COMB.TYPE_COMB_METANO:
                case e_COMB.TYPE_COMB_METANO5:
                    return "CH₄";

                case e_COMB.TYPE_COMB_METANOLO:
                    return "CH₃OH";

                case e_COMB.TYPE_COMB_MEK:
                    return "C₄H₈O";

                case e_COMB.TYPE_COMB_N_PENTANO:
                    return "C₅H₁₂";

                case e_COMB.TYPE_COMB_PROPANO:
                case e_COMB.TYPE_COMB_R290:
                    return "C₃H₈";

                case e_COMB.TYPE_COMB_TOLUENE:
                    return "C₇H₈";

                case e_COMB.TYPE_COMB_N_OTTANO:
                    return "C₈H₁₈";

                case e_COMB.TYPE_COMB_OSSIDO_CARBONIO:
                    return "CO";

                case e_COMB.TYPE_COMB_ETILE_ACETATO:
                    return "C₄H₈O₂";

                case e_COMB.TYPE_COMB_XILENE:
                    return "C₈H₁₀";

                case e_COMB.TYPE_COMB_ETERE:
                    return "C₄H₁₀O";

                case e_COMB.TYPE_COMB_ETILENE:
                    return "C₂H₄";

                case e_COMB.TYPE_COMB_ISOBUTANO:
                    return "C₄H₁₀";

                case e_COMB.TYPE_COMB_NONANO:
                    return "C₉H₂₀";

                // A fuel with no formula here returns an empty string, not null.
                default:
                    return "";
            }
        }

        public static string MeasureTypeToADCLabel(this e_MEASURE_TYPE type)
        {
            // for MIN it is ohm/m, like Milliohm meter
            if (type == e_MEASURE_TYPE.TYPE_GAS_MIN)
                return LanguageManager.Instance[6315];
            return LanguageManager.Instance[6304];
        }

        public static string MeasureTypeToADCUnit(this e_MEASURE_TYPE type)
        {
            // for MIN it is ohm/m, like Milliohm per meter
            if (type == e_MEASURE_TYPE.TYPE_GAS_MIN)
                return LanguageManager.Instance[6318];
            return LanguageManager.Instance[6319];
        }


        public static Int32 MeasureUnitToStringId(this e_MEASURE_UNIT unit)
        {
            switch (unit)
            {
                case e_MEASURE_UNIT.UNIT_ppm:
                    return 3452;
                case e_MEASURE_UNIT.UNIT_perc:
                    return 3453;
                case e_MEASURE_UNIT.UNIT_percLel:
                    return 6034;
                case e_MEASURE_UNIT.UNIT_percVol:
                    return 6035;
                case e_MEASURE_UNIT.UNIT_mg_m3:
                    return 3454;

                case e_MEASURE_UNIT.UNIT_umol:
                    return 6207;
                case e_MEASURE_UNIT.UNIT_mol:
                    return 6205;

                case e_MEASURE_UNIT.UNIT_mV:
                    return 3477;
                case e_MEASURE_UNIT.UNIT_uA:
                    return 3479;
                case e_MEASURE_UNIT.UNIT_mA:
                    return 3484;
                case e_MEASURE_UNIT.UNIT_oF:
                    return 3460;
                case e_MEASURE_UNIT.UNIT_oC:
                    return 3459;
                // An unknown unit returns id 1000, so its text is the invalid-value text.
                default:
                    return 1000;
            }
        }

        /// <summary>
        /// Indica la sigla dell'unità di misura associato al valore di enum passato in ingresso
        /// </summary>
        /// <param name="unit">valore di enum dell'unità di misura in questione</param>
        /// <returns>una stringa contenente l'unità di misura</returns>
        public static string MeasureUnitToString(this e_MEASURE_UNIT unit)
        {
            return LanguageManager.Instance[unit.MeasureUnitToStringId()];
        }

        /// <summary>
        /// Indica la sigla dell'unità di misura associato al valore di enum passato in ingresso
        /// </summary>
        /// <param name="tempUnit">valore di enum dell'unità di misura in questione</param>
        /// <returns>una stringa contenente l'unità di misura</returns>
        public static string MeasureUnitToString(this e_TemperatureUnit tempUnit)
        {
            // Any value other than Fahrenheit shows the Celsius label.
            if (tempUnit == e_TemperatureUnit.Fahrenheit)
                return LanguageManager.Instance[4080];
            return LanguageManager.Instance[4079];
        }

        /// <summary>
        /// Converte una stringa (sigla dell'unità di misura) passata al suo valore enum associato
        /// </summary>
        /// <param name="text">la stringa da convertire</param>
        /// <returns>il valore enum associato</returns>
        public static e_MEASURE_UNIT StringToMeasureUnit(this string text)
        {
            // The text is compared against the strings for the current language. A unit label
            // saved under another language therefore will not match and gives UNIT_INVALID.
            if (!String.IsNullOrEmpty(text))
            {
                if (text == LanguageManager.Instance[3452]) return e_MEASURE_UNIT.UNIT_ppm;
                if (text == LanguageManager.Instance[3453]) return e_MEASURE_UNIT.UNIT_perc;
                if (text == LanguageManager.Instance[6034]) return e_MEASURE_UNIT.UNIT_percLel;
                if (text == LanguageManager.Instance[6035]) return e_MEASURE_UNIT.UNIT_percVol;
                if (text == LanguageManager.Instance[3454]) return e_MEASURE_UNIT.UNIT_mg_m3;

                if (text == LanguageManager.Instance[6207]) return e_MEASURE_UNIT.UNIT_umol;
                if (text == LanguageManager.Instance[6205]) return e_MEASURE_UNIT.UNIT_mol;

                if (text == LanguageManager.Instance[3477]) return e_MEASURE_UNIT.UNIT_mV;
                if (text == LanguageManager.Instance[3479]) return e_MEASURE_UNIT.UNIT_uA;
                if (text == LanguageManager.Instance[3484]) return e_MEASURE_UNIT.UNIT_mA;
                if (text == LanguageManager.Instance[3460]) return e_MEASURE_UNIT.UNIT_oF;
                if (text == LanguageManager.Instance[3459]) return e_MEASURE_UNIT.UNIT_oC;
            }
            return e_MEASURE_UNIT.UNIT_INVALID;
        }

        /// <summary>
        /// Indica l'id della stringa associata al valore di e_MEASURE_STATUS passato in ingresso
        /// </summary>
        /// <param name="status">il codice di stato misura da trattare</param>
        /// <returns>l'id della stringa da visualizzare</returns>
        public static int MeasureStatusToString(this e_MEASURE_STATUS status)
        {
            // Status texts take ids 6600 plus the status byte, and 0 or INVALID gives 1000. For
            // example, a status byte of 3 gives id 6603.
            if (status == e_MEASURE_STATUS.MEASURE_STATUS_INVALID || (byte)status == 0)
                return 1000;
            else
                return 6600 + (byte)status;
        }

        public static int MeasureStatusToMaintenanceOperationsString(this PmCommands.e_WriteEventType writeEventType)
        {
            // Maintenance operation texts begin 55 ids past the status base. For example, an event
            // type of 2 gives 6600 + 57 = 6657.
            return 6600 + (55 + (byte)writeEventType);
        }

        /// <summary>
        /// Indica l'id della stringa associata per i messaggi brevi al valore di e_MEASURE_STATUS passato in ingresso
        /// </summary>
        /// <param name="status">il codice di stato misura da trattare</param>
        /// <returns>l'id della stringa da visualizzare</returns>
        public static int MeasureStatusShortToString(this e_MEASURE_STATUS status)
        {
            // Short status texts take ids 6401 plus the byte, so a status byte of 3 gives 6404.
            // This is a different base from MeasureStatusToString.
            if (status == e_MEASURE_STATUS.MEASURE_STATUS_INVALID || (byte)status == 0)
                return 1000;
            else
                return 6401 + (byte)status;
        }

        /// <summary>
        /// Indica che se lo stato della misura indica una misura tecnicamente valida o meno
        /// </summary>
        /// <param name="status">Lo stato di misura da trattare</param>
        /// <returns>Si/No</returns>
        public static bool MeasureStatusIsValid(this e_MEASURE_STATUS status)
        {
            return status == e_MEASURE_STATUS.MEASURE_STATUS_OK;
        }

        /// <summary>
        /// Indica se lo stato della misura è di tipo numerico o bloccante
        /// </summary>
        /// <param name="status">Lo stato di misura da trattare</param>
        /// <returns>Si/No</returns>
        public static bool MeasureStatusIsNumeric(this e_MEASURE_STATUS status)
        {
            // A reading is numeric when it is OK or in an alarm state, because an alarm still
            // carries a measured value.
            if (status == e_MEASURE_STATUS.MEASURE_STATUS_OK ||
                status.MeasureStatusIsAlarm())
                return true;
            return false;
        }

        // Data la misura e lo stato del PM indica se si tratta di un allarme di misura o meno
        public static bool MeasureStatusIsAlarm(this e_MEASURE_STATUS status)
        {
            // Only these five warning states count as alarms. The error states are checked
            // separately by MeasureStatusIsError.
            switch (status)
            {
                case e_MEASURE_STATUS.WARNING_MEASURE_HIGH:
                case e_MEASURE_STATUS.WARNING_MEASURE_ABOVE_THRESHOLD:
                case e_MEASURE_STATUS.WARNING_MEASURE_UNDER_THRESHOLD:
                case e_MEASURE_STATUS.WARNING_MEASURE_LOW:
                case e_MEASURE_STATUS.WARNING_MEASURE_ABOVE_LOWER_ALARM:
                    return true;
            }
            return false;
        }

        public static bool MeasureStatusIsError(this e_MEASURE_STATUS status)
        {
            switch (status)
            {
                case e_MEASURE_STATUS.MEASURE_STATUS_NOK:
                case e_MEASURE_STATUS.MEASURE_STATUS_LIM_SUP:
                case e_MEASURE_STATUS.MEASURE_STATUS_LIM_INF:
                case e_MEASURE_STATUS.MEASURE_STATUS_OVF:
                case e_MEASURE_STATUS.ERROR_SENSOR_CALIB_ZERO:
                case e_MEASURE_STATUS.ERROR_SENSOR_CALIB_SPAN:
                case e_MEASURE_STATUS.ERROR_ADC:
                case e_MEASURE_STATUS.ERROR_SENSOR_AZ:
                case e_MEASURE_STATUS.ERROR_SENSOR_END_LIFE:
                case e_MEASURE_STATUS.ERROR_SENSOR_BUMP_TEST:
                case e_MEASURE_STATUS.ERROR_SENSOR_CALIB:
                case e_MEASURE_STATUS.ERROR_WDT_EXPIRED:
                case e_MEASURE_STATUS.ERROR_CONFIG:
                case e_MEASURE_STATUS.ERROR_DATE_LOST:
                    return true;
                default:
                    return false;
            }
        }

        public static e_MEASURE_UNIT DefaultMeasureUnit(this e_MEASURE_TYPE type)
        {
            switch (type)
            {
                // Combustible gases default to %LEL, O2 to %Vol, and every other gas to ppm.
                case e_MEASURE_TYPE.TYPE_GAS_MIN:
                    return e_MEASURE_UNIT.UNIT_percLel;
                case e_MEASURE_TYPE.TYPE_GAS_O2:
                    return e_MEASURE_UNIT.UNIT_percVol;
                default:
                    return e_MEASURE_UNIT.UNIT_ppm;
            }
        }

        public static e_MEASURE_UNIT ToDefaultCalibMU(this e_MEASURE_TYPE gas)
        {
            // Calibration uses %Vol for both combustible and O2. This is unlike
            // DefaultMeasureUnit, which shows combustible in %LEL.
            if (gas == e_MEASURE_TYPE.TYPE_GAS_MIN || gas == e_MEASURE_TYPE.TYPE_GAS_O2)
                return e_MEASURE_UNIT.UNIT_percVol;
            return e_MEASURE_UNIT.UNIT_ppm;
        }

        /// <summary>
        /// Indica il nome associato al valore di e_EVENT_TYPE passato in ingresso
        /// </summary>
        /// <param name="type">Il codice del tipo di evento da trattare</param>
        /// <returns>la stringa da visualizzare</returns>
        public static String EventTypeToString(this e_EVENT_TYPE type)
        {
            switch (type)
            {
                case e_EVENT_TYPE.EVENT_TYPE_MEASURE:
                    return LanguageManager.Instance[6004];
                case e_EVENT_TYPE.EVENT_TYPE_ALARM:
                    return LanguageManager.Instance[4285];
                case e_EVENT_TYPE.EVENT_TYPE_ERROR:
                    return LanguageManager.Instance[5051];
                case e_EVENT_TYPE.EVENT_TYPE_NOTIFY:
                    return LanguageManager.Instance[6076];
                default:
                    return LanguageManager.Instance[1000];
            }
        }

        /// <summary>
        /// Converte un valore e_LANGUAGE nella stringa del nome della lingua associata
        /// </summary>
        /// <param name="language">il valore da convertire</param>
        /// <returns>il nome della lingua associata</returns>
        public static String LanguageToString(this e_LANGUAGE language)
        {
            switch (language)
            {
                case e_LANGUAGE.LANGUAGE_ENGLISH:
                    return LanguageManager.Instance[4123];
                case e_LANGUAGE.LANGUAGE_FRENCH:
                    return LanguageManager.Instance[4088];
                case e_LANGUAGE.LANGUAGE_SPANISH:
                    return LanguageManager.Instance[4171];
                case e_LANGUAGE.LANGUAGE_GERMAN:
                    return LanguageManager.Instance[4234];
                case e_LANGUAGE.LANGUAGE_RUSSIAN:
                    return LanguageManager.Instance[6016];
                case e_LANGUAGE.LANGUAGE_PORTUGUESE:
                    return LanguageManager.Instance[6017];
                case e_LANGUAGE.LANGUAGE_ITALIAN:
                // Italian and any unknown language value both show the Italian name.
                default:
                    return LanguageManager.Instance[4122];   //ITALIANO è impostato di default
            }
        }

        /// <summary>
        /// Converte una stringa (una descrizione generica del valore associato ad un parametro) passata al suo valore enum associato (ovvero il valore e_LANGUAGE associato)
        /// </summary>
        /// <param name="text">la stringa da convertire</param>
        /// <returns>il valore enum associato</returns>
        public static e_LANGUAGE StringToLanguage(this string text)
        {
            // Matching uses the language names in the current language. Null, empty, unmatched
            // text and the Italian name all give LANGUAGE_ITALIAN.
            if (!String.IsNullOrEmpty(text))
            {
                if (text == LanguageManager.Instance[4123]) return e_LANGUAGE.LANGUAGE_ENGLISH;
                if (text == LanguageManager.Instance[4088]) return e_LANGUAGE.LANGUAGE_FRENCH;
                if (text == LanguageManager.Instance[4171]) return e_LANGUAGE.LANGUAGE_SPANISH;
                if (text == LanguageManager.Instance[4234]) return e_LANGUAGE.LANGUAGE_GERMAN;
                if (text == LanguageManager.Instance[6016]) return e_LANGUAGE.LANGUAGE_RUSSIAN;
                if (text == LanguageManager.Instance[6017]) return e_LANGUAGE.LANGUAGE_PORTUGUESE;
            }
            return e_LANGUAGE.LANGUAGE_ITALIAN; //ITALIANO è impostato di default
        }

        public static e_DateFormat RtcStatusToDateFormat(this f_RTC_STATUS status)
        {
            // The date format is USA only when the DATE_USA bit is set. A status with the bit
            // clear, including 0, reads as European.
            return (status & f_RTC_STATUS.DATE_USA) == 0 ? e_DateFormat.EUROPEAN : e_DateFormat.USA;
        }
        /// <summary>
        /// Choosing European clears DATE_USA by masking the status down to H12, DAY, CFG_DONE and
        /// FREE, so any other bit outside those four is cleared as well. Choosing USA only ORs
        /// DATE_USA in and leaves every other bit as it was. The struct is taken by ref, so the
        /// change lands in the caller's configuration and not in a copy.
        /// </summary>
        public static void RtcStatusSetDateFormat(this ref MEMORY_INSTRUMENT_CONFIG status, e_DateFormat dateFmt)
        {
            if (dateFmt == e_DateFormat.EUROPEAN)
                status.rtcConfig.status &= (f_RTC_STATUS.H12 | f_RTC_STATUS.DAY | f_RTC_STATUS.CFG_DONE | f_RTC_STATUS.FREE);
            else
                status.rtcConfig.status |= f_RTC_STATUS.DATE_USA;
        }
        /// <summary>
        /// This works like RtcStatusSetDateFormat but writes to the stored defaults
        /// (defaults.def_rtcConfig) and leaves the live rtcConfig unchanged.
        /// </summary>
        public static void RtcStatusSetDateFormatDefault(this ref MEMORY_INSTRUMENT_CONFIG status, e_DateFormat dateFmt)
        {
            if (dateFmt == e_DateFormat.EUROPEAN)
                status.defaults.def_rtcConfig.status &= (f_RTC_STATUS.H12 | f_RTC_STATUS.DAY | f_RTC_STATUS.CFG_DONE | f_RTC_STATUS.FREE);
            else
                status.defaults.def_rtcConfig.status |= f_RTC_STATUS.DATE_USA;
        }

        public static e_TimeFormat RtcStatusToTimeFormat(this f_RTC_STATUS status)
        {
            // Only the H12 bit is tested. If it is clear, the format is 24 hours.
            return (status & f_RTC_STATUS.H12) == 0 ? e_TimeFormat.H24 : e_TimeFormat.H12;
        }
        /// <summary>
        /// Choosing H24 clears H12 by masking the status down to DATE_USA, DAY, CFG_DONE and FREE,
        /// so any bit outside that set is cleared too. Choosing H12 only ORs the flag in.
        /// </summary>
        public static void RtcStatusSetTimeFormat(this ref MEMORY_INSTRUMENT_CONFIG status, e_TimeFormat timeFmt)
        {
            if (timeFmt == e_TimeFormat.H24)
                status.rtcConfig.status &= (f_RTC_STATUS.DATE_USA | f_RTC_STATUS.DAY | f_RTC_STATUS.CFG_DONE | f_RTC_STATUS.FREE);
            else
                status.rtcConfig.status |= f_RTC_STATUS.H12;
        }
        /// <summary>
        /// This is the defaults counterpart of RtcStatusSetTimeFormat. Only defaults.def_rtcConfig
        /// changes.
        /// </summary>
        public static void RtcStatusSetTimeFormatDefault(this ref MEMORY_INSTRUMENT_CONFIG status, e_TimeFormat timeFmt)
        {
            if (timeFmt == e_TimeFormat.H24)
                status.defaults.def_rtcConfig.status &= (f_RTC_STATUS.DATE_USA | f_RTC_STATUS.DAY | f_RTC_STATUS.CFG_DONE | f_RTC_STATUS.FREE);
            else
                status.defaults.def_rtcConfig.status |= f_RTC_STATUS.H12;
        }

        public static e_TemperatureUnit StatusToTemperatureUnit(this e_INSTRUMENT_SETTINGS status)
        {
            // Only TEMPERATURE_UNIT_F is tested. If it is clear, the unit is Celsius.
            return (status & e_INSTRUMENT_SETTINGS.TEMPERATURE_UNIT_F) == 0 ? e_TemperatureUnit.Celsius : e_TemperatureUnit.Fahrenheit;
        }
        /// <summary>
        /// An enum value of 0 means Celsius. It clears TEMPERATURE_UNIT_F by keeping only the
        /// listed settings bits, and any bit outside that list is dropped too. Every non-zero unit
        /// value sets the Fahrenheit flag.
        /// </summary>
        public static void StatusSetTemperatureUnit(this ref MEMORY_INSTRUMENT_CONFIG status, e_TemperatureUnit unit)
        {
            if ((byte)unit == 0)
                status.status &= (e_INSTRUMENT_SETTINGS.LCD_FLIP | e_INSTRUMENT_SETTINGS.ANALYSIS_REVERSE_OBSOLETE | e_INSTRUMENT_SETTINGS.ALARM_TOGGLE | e_INSTRUMENT_SETTINGS.DATALOGGER_ENABLE | e_INSTRUMENT_SETTINGS.SHOW_EOL | e_INSTRUMENT_SETTINGS.FREE);
            else
                status.status |= e_INSTRUMENT_SETTINGS.TEMPERATURE_UNIT_F;
        }

        public static bool StatusToDatalogger(this e_INSTRUMENT_SETTINGS status)
        {
            return (status & e_INSTRUMENT_SETTINGS.DATALOGGER_ENABLE) != 0;
        }

        /// <summary>
        /// Turning logging off keeps only the listed settings bits, so DATALOGGER_ENABLE and any
        /// bit outside the list are cleared. Turning it on only ORs the flag in.
        /// </summary>
        static public void StatusSetDatalogger(ref this MEMORY_INSTRUMENT_CONFIG status, bool dlMeasures)
        {
            if (dlMeasures)
                status.status |= e_INSTRUMENT_SETTINGS.DATALOGGER_ENABLE;
            else
                status.status &= (e_INSTRUMENT_SETTINGS.LCD_FLIP | e_INSTRUMENT_SETTINGS.ANALYSIS_REVERSE_OBSOLETE | e_INSTRUMENT_SETTINGS.ALARM_TOGGLE | e_INSTRUMENT_SETTINGS.TEMPERATURE_UNIT_F | e_INSTRUMENT_SETTINGS.SHOW_EOL | e_INSTRUMENT_SETTINGS.FREE);
        }

        /// <summary>
        /// Ritorna se un flag di IstrumentSettings è settato o meno
        /// </summary>
        /// <param name="status">gli status di impostazioni strumento da leggere</param>
        /// <param name="flagToGet">il flag da verificare</param>
        /// <returns>true se quel flag è settato altrimenti false</returns>
        static public bool StatusGet(this e_INSTRUMENT_SETTINGS status, e_INSTRUMENT_SETTINGS flagToGet)
        {
            // This returns true if any bit of flagToGet is set. When a combined mask is passed, it
            // does not require all of the bits.
            return (((uint)status & (uint)flagToGet) != 0);
        }

        /// <summary>
        /// setta un flag di impostazioni dello strumento accedendo direttamente al contenuto della configurazione
        /// </summary>
        /// <param name="cfg">la configurazione da modificare</param>
        /// <param name="flagToset">il flag di impostazioni</param>
        /// <param name="value">il valore da attribuire al flag (true setta il flag, false lo pulisce)</param>
        static public void StatusSet(this ref MEMORY_INSTRUMENT_CONFIG cfg, e_INSTRUMENT_SETTINGS flagToset, bool value)
        {
            if (value)
                cfg.status |= (flagToset);
            else
                cfg.status &= (~flagToset);
        }

        /// <summary>
        /// setta un flag di impostazioni dello strumento accedendo direttamente al contenuto della configurazione di default
        /// </summary>
        /// <param name="cfg">la configurazione da modificare</param>
        /// <param name="flagToset">il flag di impostazioni</param>
        /// <param name="value">il valore da attribuire al flag (true setta il flag, false lo pulisce)</param>
        static public void StatusSetDefault(this ref MEMORY_INSTRUMENT_CONFIG cfg, e_INSTRUMENT_SETTINGS flagToset, bool value)
        {
            if (value)
                cfg.defaults.def_status |= (flagToset);
            else
                cfg.defaults.def_status &= (~flagToset);
        }



    }
}
