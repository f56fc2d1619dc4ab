/*
 * Supplies factory defaults and lookup tables for PM gas-detector sensors. It turns per-sensor
 * JSON templates into calibration and alarm settings, and maps device models and sensor positions
 * to the sensor kinds, codes, units and languages the software offers. The main path is
 * FillDefaultForSensor: it calls LoadTemplate to pick and expand a template, writes all or part of
 * it into the sensor table, and settles the combustible gas choice. It then resolves each alarm
 * threshold from saved defaults before template values, converting %LEL figures to ppm through the
 * two patch helpers. No field holds state: template and LEL lists are parsed again on every read,
 * and every list property builds a new list each time. SensorsInstallable and
 * CommercialNameToSensorList are meant to be chained, going from position to commercial names and
 * then from name to sensor codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataStructs;
using static DataStructs.PM_DATA;
using MITEVEX.Utility.Core;
using static DataStructs.DataEnumExtensions;
using static EllaLio.Cloud;
using SensorLib;
using EllaLio.Core.Models;
using System.Linq.Expressions;

namespace EllaLio.Core.PM
{
    /// <summary>
    /// Has no fields. Every value is either a fixed figure or is rebuilt from the embedded JSON or
    /// literal tables on each access, so callers may freely change any list they receive.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// Fixed day counts returned by expression-bodied properties. The warning count is smaller
        /// than the expiration count, so a warning window opens before expiry is reached.
        /// </summary>
        public static int CalibExpirationWarningDays => 30;
        public static int CalibExpirationDays => 180;

        //this is deserialized from JSON
        private static List<senJson> SensorTemplates => Utility.DeserializeObject<List<senJson>>(json.sensors_config);
        /// <summary>
        /// Follows the same pattern as SensorTemplates: each read parses json.senseLELs afresh. The
        /// patch helpers pick the entry whose Fuel equals the current comb and use its LEL as the
        /// conversion factor.
        /// </summary>
        public static List<SenseLELs> SenseLELs => Utility.DeserializeObject<List<SenseLELs>>(json.senseLELs);

        /// <summary>
        /// Takes VersionExcel from the first template only. First throws InvalidOperationException
        /// when the parsed list is empty.
        /// </summary>
        public static string ExcelVersion => SensorTemplates.First().VersionExcel;

        /// <summary>
        /// Writes defaults for one sensor slot into both ref structures, indexed by (byte)sensorId.
        /// Order matters. The template is loaded first because its templateJson feeds the alarm
        /// fallbacks. The comb choice is settled before the High and Low alarms because both patch
        /// helpers read sensor.config.comb to find the LEL factor. Any exception from LoadTemplate
        /// is raised before either structure is touched.
        /// </summary>
        public static void FillDefaultForSensor(ref SENSOR_DATA sensor, ref MEMORY_INSTRUMENT_CONFIG config, e_SENSOR sensorId, e_SENSOR_CODE sensorCode, string serialNumber, bool resetCalibration, bool fakeCalibration, bool factoryReset, e_SoftwareMissingFeatures fm)
        {
            // Builds a complete SENSOR_CAL from the template. The out value is kept for the alarm
            // fallbacks further down.
            var calib = LoadTemplate(sensorId, sensorCode, serialNumber, resetCalibration, fakeCalibration, out senJson templateJson);

            // A factory reset keeps the slot's existing entry and overwrites only the fields
            // assigned below with template values. Every other field of the entry stays as it was.
            if (factoryReset) //then initialize only "factory" setting
            {
                sensor.sensors[(byte)sensorId].senCal[0].cncCalPoint.cncPpmUsrCfg = (float)calib.senCal[0].cncCalPoint.cncPpmUsrCfg;
                // The stored calibration concentration is seeded from the template's
                // user-configured value only when it is NaN, so a recorded value survives the
                // reset. For example, a stored 50 stays 50, while a NaN becomes the template
                // figure.
                if (float.IsNaN(sensor.sensors[(byte)sensorId].senCal[0].cncCalPoint.cncPpmStored))
                {
                    sensor.sensors[(byte)sensorId].senCal[0].cncCalPoint.cncPpmStored = (float)calib.senCal[0].cncCalPoint.cncPpmUsrCfg;
                }
                // The second calibration point follows the same rule as the first: the
                // user-configured value is always overwritten, and the stored value is filled only
                // when it is NaN.
                sensor.sensors[(byte)sensorId].senCal[1].cncCalPoint.cncPpmUsrCfg = (float)calib.senCal[1].cncCalPoint.cncPpmUsrCfg;
                if (float.IsNaN(sensor.sensors[(byte)sensorId].senCal[1].cncCalPoint.cncPpmStored))
                {
                    sensor.sensors[(byte)sensorId].senCal[1].cncCalPoint.cncPpmStored = (float)calib.senCal[1].cncCalPoint.cncPpmUsrCfg;
                }
                sensor.sensors[(byte)sensorId].bumpTest.cncCylinderPpm = (float)calib.bumpTest.cncCylinderPpm;
                sensor.sensors[(byte)sensorId].bumpTest.timeout_s = (byte)calib.bumpTest.timeout_s;
                sensor.sensors[(byte)sensorId].rangeOffset = (float)calib.rangeOffset;
                sensor.sensors[(byte)sensorId].rangeSense = (float)calib.rangeSense;
                sensor.sensors[(byte)sensorId].lifeManuf = (byte)calib.lifeManuf;
                sensor.sensors[(byte)sensorId].compOffset = (SENSOR_COMP)calib.compOffset;
                sensor.sensors[(byte)sensorId].compSensitivity = (SENSOR_COMP)calib.compSensitivity;
            }
            else //initialize ALL configuraion setting
            {
                // Without a factory reset, the whole entry is replaced by the freshly built
                // template, and any stored calibration for this slot is discarded.
                sensor.sensors[(byte)sensorId] = calib;
            }

            // Only combustible sensors get a comb choice. For other codes, sensor.config.comb is
            // left as it is, and the patch helpers ignore it later because they test SensorIsComb
            // themselves.
            if (sensorCode.SensorIsComb())
            {
                // A saved default comb wins when config.defaults.IsValid(fm) is true and def_comb
                // is not InvalidComb. Otherwise the hard-coded factory value is used, so
                // sensor.config.comb is assigned on either path before any alarm conversion reads
                // it.
                if (config.defaults.IsValid(fm) && config.defaults.def_comb != e_COMB.InvalidComb)
                {
                    sensor.config.comb = (e_COMB)config.defaults.def_comb;
                } else
                {
                    sensor.config.comb = PM4FactoryDefaults.HardCodedComb;
                }
            }
            //Alarm initialization. We consider saved data in PM, then information from the json template
            config.alarm[(byte)sensorId].alarmEnable = e_ALARMENABLE.All;
            //TWA
            var alarmTWA_ppm = float.NaN;
            // Each threshold follows the same three-step chain. It takes a non-NaN saved default
            // if the defaults are valid, otherwise a non-NaN template default; if neither exists,
            // the existing config value is left untouched. For example, invalid defaults and a
            // template TWA of 25 give alarmTwaPpm = 25, and if both sources are NaN the previous
            // value remains. alarmEnable has already been set to All, whatever these steps find.
            if (config.defaults.IsValid(fm) && !float.IsNaN(config.defaults.def_alarms[(byte)sensorId].alarmTwaPpm))
            {
                alarmTWA_ppm = config.defaults.def_alarms[(byte)sensorId].alarmTwaPpm;
            }
            if (float.IsNaN(alarmTWA_ppm) && !float.IsNaN(templateJson.DefaultAlarmTWA))
            {
                alarmTWA_ppm = templateJson.DefaultAlarmTWA;
            }
            if (!float.IsNaN(alarmTWA_ppm))
            {
                config.alarm[(byte)sensorId].alarmTwaPpm = alarmTWA_ppm;
            }
            //STEL
            var alarmSTEL_ppm = float.NaN;
            // STEL uses the same chain as TWA and applies no unit conversion, so both sources are
            // taken as they are for every sensor type.
            if (config.defaults.IsValid(fm) && !float.IsNaN(config.defaults.def_alarms[(byte)sensorId].alarmStelPpm))
            {
                alarmSTEL_ppm = config.defaults.def_alarms[(byte)sensorId].alarmStelPpm;
            }
            if (float.IsNaN(alarmSTEL_ppm) && !float.IsNaN(templateJson.DefaultAlarmSTEL))
            {
                alarmSTEL_ppm = templateJson.DefaultAlarmSTEL;
            }
            if (!float.IsNaN(alarmSTEL_ppm))
            {
                config.alarm[(byte)sensorId].alarmStelPpm = alarmSTEL_ppm;
            }
            //HIGH
            var alarmHigh = float.NaN;
            // High and Low differ from TWA and STEL: values from either source pass through a
            // %LEL-to-ppm patch, which changes them only for combustible sensors.
            if (config.defaults.IsValid(fm) && !float.IsNaN(config.defaults.def_alarms[(byte)sensorId].alarmHighPpm))
            {
                // Saved defaults are converted only when they are at or below 100. For a comb
                // sensor, a stored 20 is treated as %LEL and converted, while a stored 2500 is
                // kept as the ppm value.
                var temp = config.defaults.def_alarms[(byte)sensorId].alarmHighPpm;
                PatchForDefaultsWronglySavedInPercLel(sensorCode, sensor.config.comb, ref temp);
                alarmHigh = temp;
            }
            if (float.IsNaN(alarmHigh) && !float.IsNaN(templateJson.DefaultAlarmHigh))
            {
                // Template High values for comb sensors are converted every time, with no size
                // test. For other sensor codes the value comes back unchanged.
                var temp = templateJson.DefaultAlarmHigh;
                temp = PatchForJsonLelToPpm(sensorCode, sensor.config.comb, temp);
                alarmHigh = temp;
            }
            if (!float.IsNaN(alarmHigh))
            {
                config.alarm[(byte)sensorId].alarmHighPpm = alarmHigh;
            }
            //LOW
            var alarmLow = float.NaN;
            // The Low alarm mirrors the High chain exactly, including the conditional conversion
            // of saved defaults and the unconditional conversion of template values for comb
            // sensors.
            if (config.defaults.IsValid(fm) && !float.IsNaN(config.defaults.def_alarms[(byte)sensorId].alarmLowPpm))
            {
                var temp = config.defaults.def_alarms[(byte)sensorId].alarmLowPpm;
                PatchForDefaultsWronglySavedInPercLel(sensorCode, sensor.config.comb, ref temp);
                alarmLow = temp;
            }
            if (float.IsNaN(alarmLow) && !float.IsNaN(templateJson.DefaultAlarmLow))
            {
                var temp = templateJson.DefaultAlarmLow;
                temp = PatchForJsonLelToPpm(sensorCode, sensor.config.comb, temp);
                alarmLow = temp;
            }
            if (!float.IsNaN(alarmLow))
            {
                config.alarm[(byte)sensorId].alarmLowPpm = alarmLow;
            }
            //unit
            if (config.defaults.IsValid(fm))
            {
                // Units come only from saved defaults. When the defaults are invalid, this slot
                // keeps its previous unit, because the template path supplies no unit.
                config.units[(byte)sensorId] = config.defaults.def_units[(byte)sensorId];
            }
        }

        /// <summary>
        /// Converts a template alarm threshold from %LEL to ppm for combustible sensors and logs a
        /// warning each time it does. Any other sensor code gets h back unchanged. It is public,
        /// unlike its sibling for saved defaults, and it returns the result rather than writing
        /// through a ref.
        /// </summary>
        public static float PatchForJsonLelToPpm(e_SENSOR_CODE sensorCode, e_COMB comb, float h)
        {
            if (sensorCode.SensorIsComb())
            {
                //I need to convert from persperc LEL to ppm
                Logger.W($"Patching json saved alarm threshold {h} %LEL to ppm for comb {comb} sensor code {sensorCode}", nameof(PatchForJsonLelToPpm));
                // First throws InvalidOperationException if no SenseLELs entry has a Fuel equal to
                // comb. The matching LEL is passed to MUToPpm as the factor, with UNIT_percLel as
                // the source unit and TYPE_GAS_MIN as the measure type.
                var factor = Configuration.SenseLELs.First(f => f.Fuel == comb).LEL;
                var ppm = (float)h.MUToPpm(e_MEASURE_UNIT.UNIT_percLel, factor, e_MEASURE_TYPE.TYPE_GAS_MIN);
                return ppm;
            }
            return h;
        }
        /// <summary>
        /// Adjusts a saved High or Low default in place. The test h &lt;= 100 is the only cue that
        /// the value is %LEL rather than ppm, so any comb-sensor value of 100 or less, including
        /// exactly 100, is converted. NaN fails the comparison and is left alone, and non-comb
        /// sensors are never changed. It logs at error level rather than warning level.
        /// </summary>
        private static void PatchForDefaultsWronglySavedInPercLel(e_SENSOR_CODE sensorCode, e_COMB comb, ref float h)
        {
            if (sensorCode.SensorIsComb() && h <= 100)
            {
                //I need to convert from persperc LEL to ppm
                Logger.E($"Patching wrongly saved alarm threshold {h} %LEL to ppm for comb {comb} sensor code {sensorCode}");
                // The value is widened to double for MUToPpm and narrowed back to float for the
                // ref parameter, so the written result carries float precision.
                double temp = h;
                var factor = Configuration.SenseLELs.First(f => f.Fuel == comb).LEL;
                temp = temp.MUToPpm(e_MEASURE_UNIT.UNIT_percLel, factor, e_MEASURE_TYPE.TYPE_GAS_MIN);
                h = (float)temp;
            }
        }

        /// <summary>
        /// Expands the JSON template for a sensor code into a SENSOR_CAL for the given slot and
        /// hands back the chosen template through templateJson. It throws before choosing when the
        /// code's byte value is 31 or more, or when no template carries the code.
        /// </summary>
        public static SENSOR_CAL LoadTemplate(e_SENSOR sensorId, e_SENSOR_CODE sensorCode, string serialNumber, bool resetCalibration, bool fakeCalibration, out senJson templateJson)
        {
            // For example, a code whose byte value is 31 throws here, while 30 moves on to the
            // template check.
            if ((byte)sensorCode >= 31) { throw new Exception($"Cannot fill sensor {sensorId} with code {sensorCode}"); }

            if (!SensorTemplates.Any(s => s.sensor.code == sensorCode))
            {
                throw new Exception($"Cannot find sensor {sensorId} with code {sensorCode}");
            }

            // When several templates share a code, virtual positions take the last one and
            // physical positions the first. With a single match, both branches return the same
            // entry. The Any check above means a match is found, provided json.sensors_config is
            // unchanged between the reads.
            if (PositionIsVirtual(sensorId, sensorCode)) //virtual
            {
                templateJson = SensorTemplates.LastOrDefault(s => s.sensor.code == sensorCode);
            }
            else //physical
            {
                templateJson = SensorTemplates.FirstOrDefault(s => s.sensor.code == sensorCode);
            }

            // Starts from BlankFrom(255), then FillSensorFromJsonTemplate overwrites it using the
            // template's sensor part, the serial number, the slot and both calibration flags.
            SENSOR_CAL c = SensorCalExtensions.BlankFrom(255);
            SensorCalExtensions.FillSensorFromJsonTemplate(ref c, serialNumber, templateJson.sensor, sensorId, resetCalibration, fakeCalibration);
            return c;
        }

        /// <summary>
        /// Returns the template's default High or Low alarm divided by 100; for example, a
        /// DefaultAlarmHigh of 20 gives 0.2. Every alarm value other than Max selects
        /// DefaultAlarmLow. Unlike LoadTemplate, it always uses the first template for the code and
        /// applies no LEL-to-ppm conversion.
        /// </summary>
        public static float GetAlarmDefaultPercentageForLELSensors(e_SENSOR_CODE sensorCode, e_ALARMENABLE alarm)
        {
            var template = SensorTemplates.FirstOrDefault(s => s.sensor.code == sensorCode);

            float res;
            if (alarm == e_ALARMENABLE.Max)
            {
                res = template.DefaultAlarmHigh / 100.0f;
            }
            else
            {
                res = template.DefaultAlarmLow / 100.0f;
            }

            return res;
        }

        public static MEASURE[] BuildMeasureStructs()
        {
            // Each call returns a new five-element array with every entry invalid in status, type
            // and unit, so callers can fill slots without affecting other callers.
            var ms = new MEASURE[5];
            for (int i = 0; i < ms.Length; i++)
            {
                ms[i] = new MEASURE(e_MEASURE_STATUS.MEASURE_STATUS_INVALID, e_MEASURE_TYPE.TYPE_INVALID, e_MEASURE_UNIT.UNIT_INVALID);
            }
            return ms;
        }

#region EVENTS
        public static EVENTS_FLASH_4MiB InitEmptyEventsFlash4MiB(byte ee)
        {
            // Builds a 4 MiB buffer (4,194,304 bytes) with every byte set to ee, then reinterprets
            // it as the events flash structure through FromRawByte. The fill value is entirely the
            // caller's choice.
            byte[] res = new byte[4 * 1024 * 1024];
            for (int i = 0; i < res.Length; i++)
            {
                res[i] = ee;
            }
            return Utility.FromRawByte<EVENTS_FLASH_4MiB>(res);
        }
        public static DATALOGGER_FLASH_4MiB InitEmptyDataloggerFlash4MiB(byte ee)
        {
            // Identical to InitEmptyEventsFlash4MiB except that the raw buffer is reinterpreted as
            // the datalogger flash structure.
            byte[] res = new byte[4 * 1024 * 1024];
            for (int i = 0; i < res.Length; i++)
            {
                res[i] = ee;
            }
            return Utility.FromRawByte<DATALOGGER_FLASH_4MiB>(res);
        }
#endregion

        /// <summary>
        /// Lists the 2xx models first, then the 4xx models, eight of each. A new list is built on
        /// every read.
        /// </summary>
        public static List<e_MODEL> ModelList => new List<e_MODEL>
        {
            e_MODEL.MODEL_PM201,
            e_MODEL.MODEL_PM202,
            e_MODEL.MODEL_PM203,
            e_MODEL.MODEL_PM204,
            e_MODEL.MODEL_PM205,
            e_MODEL.MODEL_PM206,
            e_MODEL.MODEL_PM207,
            e_MODEL.MODEL_PM208,
            e_MODEL.MODEL_PM401,
            e_MODEL.MODEL_PM402,
            e_MODEL.MODEL_PM403,
            e_MODEL.MODEL_PM404,
            e_MODEL.MODEL_PM405,
            e_MODEL.MODEL_PM406,
            e_MODEL.MODEL_PM407,
            e_MODEL.MODEL_PM408
        };

        public static List<string> ModelListToString
        {
            // Maps ModelList through DeviceModelToString in the same order, so index i here names
            // ModelList[i]. The property reads ModelList once, so it works on one fresh list.
            get { 
                    List<string> c_list = new List<string>();
                    foreach (e_MODEL e in ModelList)
                    {
                        c_list.Add(e.DeviceModelToString());                    
                    }
                    return c_list;
            }
        }
        /// <summary>
        /// Every offered sensor code, grouped by gas, with SENSOR_CODE_INVALID included as the
        /// final element. A new list is built on every read.
        /// </summary>
        public static List<e_SENSOR_CODE> SensorList => new List<e_SENSOR_CODE>
        {
            e_SENSOR_CODE.SENSOR_CODE_O2_LF_984_009,
            e_SENSOR_CODE.SENSOR_CODE_O2_LF_985_008,
            e_SENSOR_CODE.SENSOR_CODE_O2_LF_985_009,
            e_SENSOR_CODE.SENSOR_CODE_O2_PB_986_009,
            e_SENSOR_CODE.SENSOR_CODE_O2_PB_985_009,
            e_SENSOR_CODE.SENSOR_CODE_O2_PB_986_008,
            e_SENSOR_CODE.SENSOR_CODE_CO_888_002,
            e_SENSOR_CODE.SENSOR_CODE_CO_888_003,
            e_SENSOR_CODE.SENSOR_CODE_CO_888_01_H2,
            e_SENSOR_CODE.SENSOR_CODE_H2S_886_004,
            e_SENSOR_CODE.SENSOR_CODE_H2S_886_01_H2,
            e_SENSOR_CODE.SENSOR_CODE_SO2_885_006,
            e_SENSOR_CODE.SENSOR_CODE_SO2_885_009,
            e_SENSOR_CODE.SENSOR_CODE_SO2_885_01,
            e_SENSOR_CODE.SENSOR_CODE_NO_884_01,
            e_SENSOR_CODE.SENSOR_CODE_NO_884_02,
            e_SENSOR_CODE.SENSOR_CODE_NO2_O2_LF_888_03,
            e_SENSOR_CODE.SENSOR_CODE_NO2_883_008,
            e_SENSOR_CODE.SENSOR_CODE_NO2_883_009,
            e_SENSOR_CODE.SENSOR_CODE_NO2_883_01,
            e_SENSOR_CODE.SENSOR_CODE_NH3_862_01,
            e_SENSOR_CODE.SENSOR_CODE_NH3_862_03,
            e_SENSOR_CODE.SENSOR_CODE_H2_863_01_25,
            e_SENSOR_CODE.SENSOR_CODE_H2_863_01_1000,
            e_SENSOR_CODE.SENSOR_CODE_CL2_O2_LF_864_005,
            e_SENSOR_CODE.SENSOR_CODE_CL2_864_008,
            e_SENSOR_CODE.SENSOR_CODE_CL2_864_009,
            e_SENSOR_CODE.SENSOR_CODE_VIRT_DUAL_H2S_CO,
            e_SENSOR_CODE.SENSOR_CODE_VIRT_DUAL_H2S_CO_DS,
            e_SENSOR_CODE.SENSOR_CODE_VIRT_FLAME_1,
            e_SENSOR_CODE.SENSOR_CODE_VIRT_FLAME_0,
            e_SENSOR_CODE.SENSOR_CODE_INVALID
        };

        //obsolete
        [Obsolete]
        public static SENSOR_COMP SensorSensitivityTempCompensation(e_SENSOR_CODE sensor)
        {
            // Returns a SENSOR_COMP built from the raw status 0xffff for every input; the argument
            // is ignored.
            return new SENSOR_COMP((f_SENSOR_STATUS)0xffff);
        }

        //obsolete
        [Obsolete]
        public static SENSOR_COMP SensorOffsetTempCompensation(e_SENSOR_CODE sensor)
        {
            // Looks up the measured gas for the code. Only TYPE_GAS_O2 gets the explicit table
            // below; every other type falls back to the same value
            // SensorSensitivityTempCompensation returns.
            var meaT = DataEnumExtensions.SensorMeasuredGas(sensor);
            switch (meaT)
            {
                case e_MEASURE_TYPE.TYPE_GAS_O2: return new SENSOR_COMP( 480f, 640f,  960f, 1840f,   + 3520f,  4560f, // 0% - 20% - 40% - 90% - 185% - 235%
                                                                            0f,   0f, -20f,  -10f,      0f,    20f,  40f,  50f); // 0.4°C - 20°C - 30°C - 40°C - 60°C - 80°C -100°C +120°C                                          
                default:            return new SENSOR_COMP((f_SENSOR_STATUS)0xffff);
            }
        }

        // list of installable sensors for PM4 depending on model and position (new model)
        public static List<string> SensorsInstallable(e_MODEL pmModel, e_SENSOR positionPhysical0Based)
        {
            // Returns the commercial names installable at a 0-based position of the given model.
            // For the 2xx models only SENSOR_0 and SENSOR_1 have entries, and their
            // SENSOR_2_VIRTUABLE and SENSOR_3 cases give an empty list, as does any unlisted model
            // or position. Each name can be passed to CommercialNameToSensorList to get concrete
            // codes.
            var sensorList = new List<string>();

            switch (pmModel)
            {
                case e_MODEL.MODEL_PM201: // E 2CH GPU           [SENSOR O2LF]    [SENSOR FLAME]
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_2_VIRTUABLE: break;
                        case e_SENSOR.SENSOR_3:           break;
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:            
                            sensorList.Add(PMCommercialNames.PM_FLAME0);
                            sensorList.Add(PMCommercialNames.PM_FLAME1);
                            break;
                    }
                    break;

                // For example, PM202 at SENSOR_1 yields CO, NO2, SO2, H2S and DUAL in that order,
                // while SENSOR_0 yields only O2LF.
                case e_MODEL.MODEL_PM202: // P 2CH GPU           [SENSOR O2LF]    [CO, NO2, SO2, H2S, DUAL]
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_2_VIRTUABLE: break;
                        case e_SENSOR.SENSOR_3:           break;
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:            
                            sensorList.Add(PMCommercialNames.PM_CO);
                            sensorList.Add(PMCommercialNames.PM_NO2);
                            sensorList.Add(PMCommercialNames.PM_SO2);
                            sensorList.Add(PMCommercialNames.PM_H2S);
                            sensorList.Add(PMCommercialNames.PM_DUAL);                            
                            break;
                    }
                    break;

                case e_MODEL.MODEL_PM203: // C 2CH GPU           [SENSOR O2LF]    [NO]
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_2_VIRTUABLE: break;
                        case e_SENSOR.SENSOR_3:           break;
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:            
                            sensorList.Add(PMCommercialNames.PM_NO);
                            break;
                    }
                    break;

                case e_MODEL.MODEL_PM204: // E 3CH GPU           [SENSOR O2Pb]    [SENSOR FLAME]
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_2_VIRTUABLE: break;
                        case e_SENSOR.SENSOR_3:           break;
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:            
                            sensorList.Add(PMCommercialNames.PM_FLAME0);
                            sensorList.Add(PMCommercialNames.PM_FLAME1);
                            break;
                    }
                    break;

                case e_MODEL.MODEL_PM205: // P 3CH GPU           [SENSOR O2Pb]    [CO, NO2, SO2, H2S, DUAL]
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_2_VIRTUABLE: break;
                        case e_SENSOR.SENSOR_3:           break;
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:            
                            sensorList.Add(PMCommercialNames.PM_CO);
                            sensorList.Add(PMCommercialNames.PM_NO2);
                            sensorList.Add(PMCommercialNames.PM_SO2);
                            sensorList.Add(PMCommercialNames.PM_H2S);
                            sensorList.Add(PMCommercialNames.PM_DUAL);                            
                            break;
                    }
                    break;

                case e_MODEL.MODEL_PM206: // C 3CH GPU           [SENSOR O2Pb]    [NO]
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_2_VIRTUABLE: break;
                        case e_SENSOR.SENSOR_3:           break;
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:            
                            sensorList.Add(PMCommercialNames.PM_NO);
                            break;
                    }
                    break;


                case e_MODEL.MODEL_PM207: // C 3CH GPU*          [SENSOR O2Pb]    [NH3, CL2, H2]
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_2_VIRTUABLE: break;
                        case e_SENSOR.SENSOR_3:           break;
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:            
                            sensorList.Add(PMCommercialNames.PM_NH3);
                            sensorList.Add(PMCommercialNames.PM_CL2);
                            sensorList.Add(PMCommercialNames.PM_H2);                            
                            break;
                    }
                    break;

                case e_MODEL.MODEL_PM208: // C 2CH GPU              [SENSOR O2LF]    [NH3, CL2, H2]
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_2_VIRTUABLE: break;
                        case e_SENSOR.SENSOR_3:           break;
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:            
                            sensorList.Add(PMCommercialNames.PM_NH3);
                            sensorList.Add(PMCommercialNames.PM_CL2);
                            sensorList.Add(PMCommercialNames.PM_H2);                            
                            break;
                    }
                    break;

                // For the 4xx models every position has entries. Here position 2 offers the four
                // single toxic names, and position 3 offers the same four plus DUAL.
                case e_MODEL.MODEL_PM401: // E 4CH GPU           [SENSOR O2LF]       [SENSOR FLAME]       [CO, NO2, SO2, H2S]           [NO2, SO2, CO, H2S, DUAL]
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:
                            sensorList.Add(PMCommercialNames.PM_FLAME0);
                            sensorList.Add(PMCommercialNames.PM_FLAME1);
                            break;
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                            sensorList.Add(PMCommercialNames.PM_NO2);
                            sensorList.Add(PMCommercialNames.PM_SO2);
                            sensorList.Add(PMCommercialNames.PM_CO);
                            sensorList.Add(PMCommercialNames.PM_H2S);
                            break;
                        case e_SENSOR.SENSOR_3:
                            sensorList.Add(PMCommercialNames.PM_NO2);
                            sensorList.Add(PMCommercialNames.PM_SO2);
                            sensorList.Add(PMCommercialNames.PM_CO);
                            sensorList.Add(PMCommercialNames.PM_H2S);
                            sensorList.Add(PMCommercialNames.PM_DUAL);
                            break;
                    }

                    break;

                // PM402 and PM404 differ only at SENSOR_0, O2LF here against O2Pb there. Both
                // place NO alone at position 2 and the toxic set with DUAL at position 3.
                case e_MODEL.MODEL_PM402: // C 4CH GPU             [SENSOR O2LF]       [SENSOR FLAME]        [NO]           [NO2, SO2, CO, H2S, DUAL]
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:
                            sensorList.Add(PMCommercialNames.PM_FLAME0);
                            sensorList.Add(PMCommercialNames.PM_FLAME1);
                            break;
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                            sensorList.Add(PMCommercialNames.PM_NO);
                            break;
                        case e_SENSOR.SENSOR_3:
                            sensorList.Add(PMCommercialNames.PM_NO2);
                            sensorList.Add(PMCommercialNames.PM_SO2);
                            sensorList.Add(PMCommercialNames.PM_CO);
                            sensorList.Add(PMCommercialNames.PM_H2S);
                            sensorList.Add(PMCommercialNames.PM_DUAL);
                            break;
                    }

                    break;

                // PM403 matches PM401 except at SENSOR_0, which takes O2Pb instead of O2LF.
                case e_MODEL.MODEL_PM403: // E 4CH GPU             [SENSOR O2Pb]      [SENSOR FLAME]        [CO, NO2, SO2, H2S]           [NO2, SO2, CO, H2S, DUAL]
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:
                            sensorList.Add(PMCommercialNames.PM_FLAME0);
                            sensorList.Add(PMCommercialNames.PM_FLAME1);
                            break;
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                            sensorList.Add(PMCommercialNames.PM_NO2);
                            sensorList.Add(PMCommercialNames.PM_SO2);
                            sensorList.Add(PMCommercialNames.PM_CO);
                            sensorList.Add(PMCommercialNames.PM_H2S);
                            break;
                        case e_SENSOR.SENSOR_3:
                            sensorList.Add(PMCommercialNames.PM_NO2);
                            sensorList.Add(PMCommercialNames.PM_SO2);
                            sensorList.Add(PMCommercialNames.PM_CO);
                            sensorList.Add(PMCommercialNames.PM_H2S);
                            sensorList.Add(PMCommercialNames.PM_DUAL);
                            break;
                    }

                    break;

                case e_MODEL.MODEL_PM404: // P 4CH GPU             [SENSOR O2Pb]      [SENSOR FLAME]        [NO]           [NO2, SO2, CO, H2S, DUAL]
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:
                            sensorList.Add(PMCommercialNames.PM_FLAME0);
                            sensorList.Add(PMCommercialNames.PM_FLAME1);
                            break;
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                            sensorList.Add(PMCommercialNames.PM_NO);
                            break;
                        case e_SENSOR.SENSOR_3:
                            sensorList.Add(PMCommercialNames.PM_NO2);
                            sensorList.Add(PMCommercialNames.PM_SO2);
                            sensorList.Add(PMCommercialNames.PM_CO);
                            sensorList.Add(PMCommercialNames.PM_H2S);
                            sensorList.Add(PMCommercialNames.PM_DUAL);
                            break;
                    }

                    break;

                // PM405 and PM407 differ only in the SENSOR_0 oxygen name. Both put NH3, CL2 and
                // H2 at position 2 and the toxic set with DUAL at position 3.
                case e_MODEL.MODEL_PM405: // P 4CH
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:
                            sensorList.Add(PMCommercialNames.PM_FLAME0);
                            sensorList.Add(PMCommercialNames.PM_FLAME1);
                            break;
                        case e_SENSOR.SENSOR_2_VIRTUABLE:                                                       
                            sensorList.Add(PMCommercialNames.PM_NH3);
                            sensorList.Add(PMCommercialNames.PM_CL2);
                            sensorList.Add(PMCommercialNames.PM_H2);
                            break;
                        case e_SENSOR.SENSOR_3:
                            sensorList.Add(PMCommercialNames.PM_NO2);
                            sensorList.Add(PMCommercialNames.PM_SO2);
                            sensorList.Add(PMCommercialNames.PM_CO);
                            sensorList.Add(PMCommercialNames.PM_H2S);
                            sensorList.Add(PMCommercialNames.PM_DUAL);
                            break;
                    }

                    break;

                // PM406 matches PM408 except at SENSOR_0, O2LF here against O2Pb there. Both place
                // NO at position 2 and NH3, CL2 and H2 at position 3.
                case e_MODEL.MODEL_PM406: // C 4CH
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2LF);
                            break;
                        case e_SENSOR.SENSOR_1:
                            sensorList.Add(PMCommercialNames.PM_FLAME0);
                            sensorList.Add(PMCommercialNames.PM_FLAME1);
                            break;
                        case e_SENSOR.SENSOR_2_VIRTUABLE:
                            sensorList.Add(PMCommercialNames.PM_NO);
                            break;
                        case e_SENSOR.SENSOR_3:                                                        
                            sensorList.Add(PMCommercialNames.PM_NH3);
                            sensorList.Add(PMCommercialNames.PM_CL2);
                            sensorList.Add(PMCommercialNames.PM_H2);
                            break;
                    }

                    break;
                
                case e_MODEL.MODEL_PM407: // P 4CH
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_0:
                            sensorList.Add(PMCommercialNames.PM_O2Pb);
                            break;
                        case e_SENSOR.SENSOR_1:
                            sensorList.Add(PMCommercialNames.PM_FLAME0);
                            sensorList.Add(PMCommercialNames.PM_FLAME1);
                            break;
                        case e_SENSOR.SENSOR_2_VIRTUABLE:                            
                            sensorList.Add(PMCommercialNames.PM_NH3);
                            sensorList.Add(PMCommercialNames.PM_CL2);
                            sensorList.Add(PMCommercialNames.PM_H2);
                            break;
                        case e_SENSOR.SENSOR_3:
                            sensorList.Add(PMCommercialNames.PM_NO2);
                            sensorList.Add(PMCommercialNames.PM_SO2);
                            sensorList.Add(PMCommercialNames.PM_CO);
                            sensorList.Add(PMCommercialNames.PM_H2S);
                            sensorList.Add(PMCommercialNames.PM_DUAL);
                            break;
                    }

                    break;

                // this one is really strange, because we have an addition extra sensor -> the addition extra NO is in position 3 (from PM4 electronics point of view)
                //so we have different sensors available in sensor 2 and sensor 3!
                case e_MODEL.MODEL_PM408: // C 5CH GPU         [O2 Pb]    [FLAME]        [NO]            [NH3, CL2, H2]
                    switch (positionPhysical0Based)
                    {
                        case e_SENSOR.SENSOR_0:                            
                            sensorList.Add(PMCommercialNames.PM_O2Pb);
                        break;

                        case e_SENSOR.SENSOR_1:
                            sensorList.Add(PMCommercialNames.PM_FLAME0);
                            sensorList.Add(PMCommercialNames.PM_FLAME1);
                        break;

                        case e_SENSOR.SENSOR_2_VIRTUABLE:                            
                            sensorList.Add(PMCommercialNames.PM_NO);
                        break;

                        case e_SENSOR.SENSOR_3:                            
                            sensorList.Add(PMCommercialNames.PM_NH3);
                            sensorList.Add(PMCommercialNames.PM_CL2);
                            sensorList.Add(PMCommercialNames.PM_H2);
                        break;
                    }

                    break;
            }

            return sensorList;
        }

        /// <summary>
        /// Maps a commercial name to the sensor codes it covers. Matching uses the string ==
        /// operator, which is ordinal and case-sensitive, so a null, empty or unknown name, or one
        /// differing only in case, yields an empty list. The first branch whose constant equals the
        /// name decides the result.
        /// </summary>
        public static List<e_SENSOR_CODE> CommercialNameToSensorList(string commercialName)
        {
            var sensorList = new List<e_SENSOR_CODE>();

            if (!string.IsNullOrEmpty(commercialName))
            {
                if (commercialName == PMCommercialNames.PM_O2LF)
                {
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_O2_LF_984_009);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_O2_LF_985_008);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_O2_LF_985_009);
                }
                else if (commercialName == PMCommercialNames.PM_O2Pb)
                {
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_O2_PB_986_009);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_O2_PB_985_009);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_O2_PB_986_008);
                }
                else if (commercialName == PMCommercialNames.PM_CO)
                {
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_CO_888_002);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_CO_888_003);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_CO_888_01_H2);
                }
                else if (commercialName == PMCommercialNames.PM_H2S)
                {
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_H2S_886_004);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_H2S_886_01_H2);
                }
                else if (commercialName == PMCommercialNames.PM_SO2)
                {
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_SO2_885_006);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_SO2_885_009);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_SO2_885_01);
                }
                else if (commercialName == PMCommercialNames.PM_NO)
                {
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_NO_884_01);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_NO_884_02);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_NO2_O2_LF_888_03);
                }
                else if (commercialName == PMCommercialNames.PM_NO2)
                {
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_NO2_883_008);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_NO2_883_009);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_NO2_883_01);
                }
                else if (commercialName == PMCommercialNames.PM_NH3)
                {
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_NH3_862_01);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_NH3_862_03);
                }
                else if (commercialName == PMCommercialNames.PM_H2)
                {
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_H2_863_01_25);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_H2_863_01_1000);
                }
                else if (commercialName == PMCommercialNames.PM_CL2)
                {
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_CL2_O2_LF_864_005);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_CL2_864_008);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_CL2_864_009);
                }
                else if (commercialName == PMCommercialNames.PM_DUAL)
                {
                    // DUAL and the two FLAME names map to virtual codes. Each FLAME name maps to
                    // exactly one code, while DUAL maps to two.
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_VIRT_DUAL_H2S_CO);
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_VIRT_DUAL_H2S_CO_DS);
                }
                else if (commercialName == PMCommercialNames.PM_FLAME1)
                {
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_VIRT_FLAME_1);
                }
                else if (commercialName == PMCommercialNames.PM_FLAME0)
                {
                    sensorList.Add(e_SENSOR_CODE.SENSOR_CODE_VIRT_FLAME_0);
                }
            }

            return sensorList;
        }
        public static List<string> MeasureUnitSupportedListToString(e_MEASURE_TYPE gas)
        {
            // Picks the units for a gas type: TYPE_GAS_O2 gives UNIT_percVol only, TYPE_GAS_MIN
            // gives UNIT_percLel then UNIT_percVol, and the listed toxic types give UNIT_ppm then
            // UNIT_mgM3. Any other type gives an empty list. The units are then turned into
            // display strings in the same order.
            var UnitsList = new List<e_MEASURE_UNIT>();
            switch (gas)
            {
                case e_MEASURE_TYPE.TYPE_GAS_O2:   UnitsList.Add(e_MEASURE_UNIT.UNIT_percVol); break;
                case e_MEASURE_TYPE.TYPE_GAS_MIN:  UnitsList.Add(e_MEASURE_UNIT.UNIT_percLel); UnitsList.Add(e_MEASURE_UNIT.UNIT_percVol); break;
                case e_MEASURE_TYPE.TYPE_GAS_CO:  
                case e_MEASURE_TYPE.TYPE_GAS_NO:  
                case e_MEASURE_TYPE.TYPE_GAS_SO2: 
                case e_MEASURE_TYPE.TYPE_GAS_NO2: 
                case e_MEASURE_TYPE.TYPE_GAS_H2S:
                case e_MEASURE_TYPE.TYPE_GAS_NH3: 
                case e_MEASURE_TYPE.TYPE_GAS_H2:   
                case e_MEASURE_TYPE.TYPE_GAS_CL2:
                case e_MEASURE_TYPE.TYPE_GAS_CO_DS:
                case e_MEASURE_TYPE.TYPE_GAS_H2S_DS:
                    UnitsList.Add(e_MEASURE_UNIT.UNIT_ppm); UnitsList.Add(e_MEASURE_UNIT.UNIT_mgM3); break;
            }

            List<string> c_list = new List<string>();
            foreach (e_MEASURE_UNIT sel in UnitsList)
            {
                c_list.Add(sel.MeasureUnitToString());
            }
            return c_list;
        }

        /// <summary>
        /// Five languages, built into a new list on every read. LanguageSupportedListToString keeps
        /// this order, so both lists share indices.
        /// </summary>
        public static List<e_LANGUAGE> LanguageSupportedList => new List<e_LANGUAGE>
            {
                e_LANGUAGE.LANGUAGE_EN,
                e_LANGUAGE.LANGUAGE_IT,
                e_LANGUAGE.LANGUAGE_DE,
                e_LANGUAGE.LANGUAGE_FR,
                e_LANGUAGE.LANGUAGE_TR,                
            };

        public static List<string> LanguageSupportedListToString
        {
            get
            {
                List<string> c_list = new List<string>();
                foreach (e_LANGUAGE e in LanguageSupportedList)
                {
                    c_list.Add(e.LanguageToString());
                }
                return c_list;
            }
        }

        // USED to check a valid day
        public static DateTimeOffset RtcMinDate => new DateTime(2000, 1, 1);
        /// <summary>
        /// Both bounds are built from DateTime values of unspecified kind. The implicit conversion
        /// to DateTimeOffset therefore applies the local machine's UTC offset, and the same bound
        /// can stand for different instants on different machines. The upper bound is midnight at
        /// the start of its day.
        /// </summary>
        public static DateTimeOffset RtcMaxDate => new DateTime(2099, 12, 31);
    }
}
