/*
 * Converts the gateway's real-time status, which keeps every reading as a string in nested maps
 * keyed by device type, device number and API id, into typed per-device records, and can also
 * overwrite single entries of those maps. Each To... reader takes one device type from either the
 * measures map or the parameters map. It builds one record per device number that has at least one
 * value, and parses each string into its field, skipping nulls and values that fail to parse.
 * Base64 fields become byte arrays, and all but one are forced to a fixed length. The
 * ForceStatus... methods write numbers back as decimal text in the same maps, so a later reader
 * returns the forced value; they log their own failures instead of throwing.
 */
using ApiService.Models;
using ApiService.Utility;
using Newtonsoft.Json;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using static ApiService.Models.DataStructs;

namespace ApiService.Extensions
{
    /// <summary>
    /// Holds only static extension methods on ApiGatewayRealTimeStatus and keeps no state of its
    /// own. All shared state is the status object passed in: the readers only index into its maps,
    /// while the ForceStatus methods change those maps in place. Any caller that mixes the two
    /// therefore sees forced values in later reads.
    /// </summary>
    public static class ApiGatewayRealtimeStatusExtensions
    {
        #region WholeHome
        /// <summary>
        /// Transforms apigw realtime status into list of WT measures
        /// </summary>
        /// <param name="agrts">apigw realtime status</param>
        /// <param name="dev">what to look for</param>
        public static Dictionary<byte,ThermoMeasures> ToWTMeasures(this ApiGatewayRealTimeStatus agrts, e_DevId dev)
        {
            // The result is keyed by device number; for example, numbers 1 and 3 present under dev
            // give keys 1 and 3. It starts empty and is returned empty when the status is null,
            // has no measures map or has no entry for dev, so callers always receive a dictionary,
            // never null.
            var retVal = new Dictionary<byte, ThermoMeasures>();
            if (agrts != null)
            {
                // The null-conditional call yields null for a missing measures map, and null ==
                // true is false. A status that carries only parameters therefore falls through to
                // the empty result instead of throwing.
                if (agrts.measures?.ContainsKey(dev) == true)
                {
                    // Walks the device numbers present for dev. They are keys of one map, so each
                    // number appears once, which is why the Add at the end of the loop never meets
                    // a duplicate key.
                    foreach (byte thNo in agrts.measures[dev].Keys)
                    {
                        // Looks the inner map up again through TryGetValue and also requires Count
                        // > 0. A device number whose value map is empty produces no record at all,
                        // rather than a record with only DeviceID and DeviceNumber set.
                        if (agrts.measures[dev].TryGetValue(thNo, out var thValues) && thValues.Count > 0)
                        {
                            // DeviceID stores dev cast to byte, so the record carries the numeric
                            // value of the enum. Every other field keeps its initial value until a
                            // matching API id is parsed below.
                            var oneThermoParams = new ThermoMeasures()
                            {
                                DeviceID = (byte)dev,
                                DeviceNumber = thNo
                            };

                            // Each API id is handled on its own, so the order of keys does not
                            // matter. An API id that is absent from the map simply leaves its
                            // field as constructed.
                            foreach (e_ApiId key in thValues.Keys)
                            {
                                string val = thValues[key];
                                // A null string is dropped before the switch: it is neither parsed
                                // nor logged, and the loop moves to the next API id.
                                if (val == null)
                                {
                                    continue;
                                }
                                switch (key)
                                {
                                    case e_ApiId.Timestamp:
                                        // uint.TryParse with default settings accepts optional
                                        // surrounding whitespace, an optional plus sign and digits
                                        // within 0..4294967295. For example, "12345" sets
                                        // Timestamp to 12345, while "-1" or "4294967296" fail.
                                        if (!uint.TryParse(val, out var uintVal))
                                        {
                                            // This continue belongs to the enclosing foreach over
                                            // API ids, not to the switch. The bad value is dropped
                                            // without a log entry, and parsing goes on with the
                                            // next key.
                                            continue;
                                        }
                                        oneThermoParams.Timestamp = uintVal;
                                        break;
                                    case e_ApiId.Temperature:
                                        // Temperature and setpoint strings are passed to
                                        // ValueToShort with no TryParse guard. How non-numeric
                                        // text is handled is therefore decided by that helper, not
                                        // by this method.
                                        oneThermoParams.TempEnv = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.SetPointCurrent:
                                        oneThermoParams.SetpointCurrent = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.Flags:
                                        // Flags must fit 0..65535. A value such as "65536" or "-1"
                                        // fails the parse and leaves Flags as constructed.
                                        if (!ushort.TryParse(val, out var intFLags))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.Flags = intFLags;
                                        break;

                                    // Any other API id under this device type is logged as an
                                    // error, but the loop keeps going. The record is still added
                                    // with whatever fields were parsed.
                                    default:
                                        Logger.E("APIGWRTStatus: unexpected measures API ID " + key.ToString());
                                        break;
                                }
                            }
                            // The record is added only after all its keys are processed, so the
                            // returned dictionary never holds a partly built entry.
                            retVal.Add(thNo, oneThermoParams);
                        }
                    }

                }
            }
            return retVal;
        }

    /// <summary>
    /// Transforms apigw realtime status into list of WT parameters
    /// </summary>
    /// <param name="agrts">apigw realtime status</param>
    /// <param name="dev">what to look for</param>

    public static Dictionary<byte, ThermoParameters> ToWTParameters(this ApiGatewayRealTimeStatus agrts, e_DevId dev)
        {
            // Follows the same walk as ToWTMeasures but reads the parameters map for dev and fills
            // ThermoParameters. The two results for one dev can share device numbers while holding
            // different fields.
            var retVal = new Dictionary<byte, ThermoParameters>();
            if (agrts != null)
            {
                // A null parameters map or a missing dev entry gives false here, leaving the empty
                // dictionary as the result.
                if (agrts.parameters?.ContainsKey(dev) == true)
                {
                    foreach (byte thNo in agrts.parameters[dev].Keys)
                    {
                        // Device numbers with an empty value map are skipped, so they produce no
                        // ThermoParameters entry.
                        if (agrts.parameters[dev].TryGetValue(thNo, out var thValues) && thValues.Count > 0)
                        {
                            // DeviceID is again the byte value of dev. This lets one method serve
                            // every thermostat device type that uses these WT API ids.
                            var oneThermoParams = new ThermoParameters()
                            {
                                DeviceID = (byte)dev,
                                DeviceNumber = thNo
                            };

                            foreach (e_ApiId key in thValues.Keys)
                            {
                                string val = thValues[key];
                                if (val == null)
                                {
                                    continue;
                                }
                                switch (key)
                                {
                                    case e_ApiId.Timestamp:
                                        if (!uint.TryParse(val, out var uintVal))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.Timestamp = uintVal;
                                        break;
                                    case e_ApiId.Timezone:
                                        // The time zone offset is parsed as a signed int, unlike
                                        // the unsigned fields around it. For example, "-60" is
                                        // accepted and stored as -60.
                                        if (!int.TryParse(val, out var intTimezone))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.TimeZoneOffset = intTimezone;
                                        break;
                                    case e_ApiId.OnOff:
                                        // ForceStatusForGoogleReportState writes this entry for
                                        // the chrono device types as ushort text. A forced 1 is
                                        // stored as "1" and parsed back here as 1.
                                        if (!ushort.TryParse(val, out var intOnOff))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.OnOff = intOnOff;
                                        break;
                                    case e_ApiId.SummerWinter:
                                        // The summer/winter overload of
                                        // ForceStatusForGoogleReportState writes the byte value of
                                        // an e_SummerWinterMode here. Anything it writes lies in
                                        // 0..255 and so always passes this ushort parse.
                                        if (!ushort.TryParse(val, out var intSummerWinter))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.SummerWinter = intSummerWinter;
                                        break;
                                    // ForceStatusForGoogleReportStateFunctioning writes its ushort
                                    // argument here for the chrono types, so a forced value
                                    // round-trips unchanged.
                                    case e_ApiId.Functioning:
                                        if (!ushort.TryParse(val, out var intFunctioning))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.Functioning = intFunctioning;
                                        break;
                                    case e_ApiId.SetpointWarmDefrost:
                                        // This case and the other setpoint cases below share the
                                        // unguarded ValueToShort path used for the temperature
                                        // measure.
                                        oneThermoParams.SetpointWarmDefrost = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.SetpointManual:
                                        oneThermoParams.SetpointManual = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.SetpointWarmComfort:
                                        oneThermoParams.SetpointWarmComfort = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.SetpointWarmEconomy:
                                        // The Economy API ids are stored in the fields named
                                        // Redux. The same pairing holds for the cooling setpoints
                                        // below and in ToDTDParameters.
                                        oneThermoParams.SetpointWarmRedux = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.SetpointWarmMiddle:
                                        oneThermoParams.SetpointWarmMiddle = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.SetpointCoolComfort:
                                        oneThermoParams.SetpointCoolComfort = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.SetpointCoolEconomy:
                                        oneThermoParams.SetpointCoolRedux = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.SetpointCoolMiddle:
                                        oneThermoParams.SetpointCoolMiddle = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.Esp32FwUpdate:
                                        // Esp32FwUpdate fills FwEsp32Version, and ThermoFwUpdate
                                        // further down fills FwThermVersion. Each value is a
                                        // ushort in 0..65535.
                                        if (!ushort.TryParse(val, out var intFwEspVersion))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.FwEsp32Version = intFwEspVersion;
                                        break;
                                    case e_ApiId.Language:
                                        if (!ushort.TryParse(val, out var intLang))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.Language = intLang;
                                        break;
                                    case e_ApiId.ThermoFwUpdate:
                                        if (!ushort.TryParse(val, out var intFwThVersion))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.FwThermVersion = intFwThVersion;
                                        break;
                                    case e_ApiId.DiagnosticCommand:
                                        if (!ushort.TryParse(val, out var intDiagnosticCommands))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.DiagnosticCommand = intDiagnosticCommands;
                                        break;
                                    // This API id is the only case in this method that writes
                                    // Version.
                                    case e_ApiId.ProtocolVerion:
                                        if (!ushort.TryParse(val, out var intProtocol))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.Version = intProtocol;
                                        break;
                                    // LastCommandId fills LastCommandIdParam. A value above 65535
                                    // fails the parse, so the field keeps its constructed value.
                                    case e_ApiId.LastCommandId:
                                        if (!ushort.TryParse(val, out var intLastCmdID))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.LastCommandIdParam = intLastCmdID;
                                        break;
                                    case e_ApiId.ScheduleSummer:
                                        // A weekly schedule is expected as Base64 of exactly 168
                                        // bytes, which is 224 characters (56 groups of 4, no
                                        // padding). The array is pre-sized so it already has that
                                        // length if decoding throws.
                                        var schSummerB64 = new byte[168];
                                        // FromBase64String throws FormatException on malformed
                                        // text. The empty catch swallows it, so the variable keeps
                                        // the zero-filled 168-byte array and no warning is logged
                                        // for that case.
                                        try
                                        {
                                            schSummerB64 = System.Convert.FromBase64String(val);
                                        }
                                        catch
                                        {

                                        }
                                        finally
                                        {
                                            // The finally block runs after both success and
                                            // failure. If the decoded data has another length, for
                                            // example 160 characters giving 120 bytes, a warning
                                            // with Length=120 is logged and the data is replaced
                                            // by 168 zero bytes. ScheduleWeekSummer therefore
                                            // always ends up exactly 168 bytes long.
                                            if (schSummerB64?.Length!=168)
                                            {
                                                Logger.W("APIGWRT.ToParams: No summer schedule received. Length=" + (schSummerB64?.Length).ToString());
                                                schSummerB64 = new byte[168];
                                            }
                                        }
                                        // Every path through the decoding above leaves a 168-byte
                                        // array, whether decoded, pre-sized or replaced.
                                        oneThermoParams.ScheduleWeekSummer = schSummerB64;
                                        break;
                                    case e_ApiId.ScheduleWinter:
                                        // The winter schedule follows the same rules as the summer
                                        // one: 168 decoded bytes, or a zero-filled replacement of
                                        // that size.
                                        var schWinterB64 = new byte[168];
                                        try
                                        {
                                            schWinterB64 = System.Convert.FromBase64String(val);
                                        }
                                        catch
                                        {

                                        }
                                        finally
                                        {
                                            // A wrong decoded length is logged with the actual
                                            // length and then replaced. For example, 232
                                            // characters give 174 bytes, which fails the check.
                                            if (schWinterB64?.Length != 168)
                                            {
                                                Logger.W("APIGWRT.ToParams: No winter schedule received. Length=" + (schWinterB64?.Length).ToString());
                                                schWinterB64 = new byte[168];
                                            }
                                        }
                                        oneThermoParams.ScheduleWeekWinter = schWinterB64;
                                        break;
                                    case e_ApiId.Boost:
                                        // BoostCountdownMinutes takes any value in 0..65535 as
                                        // given. No tighter range is applied in this method.
                                        if (!ushort.TryParse(val, out var intBoost))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.BoostCountdownMinutes = intBoost;
                                        break;
                                    case e_ApiId.ViewParams:
                                        // ViewParams is a plain ushort. Text with a decimal point
                                        // such as "1.5" fails the integer parse, and the field is
                                        // left unchanged.
                                        if (!ushort.TryParse(val, out var intViewParams))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.ViewParams = intViewParams;
                                        break;
                                    case e_ApiId.ThermoParams:
                                        // ThermostatParams keeps whatever length the decoded text
                                        // has; for example, 24 characters give 16 bytes. Only when
                                        // decoding throws does it keep the pre-sized 16 zero
                                        // bytes, because no finally check follows this try.
                                        var thermoParamsB64 = new byte[16];
                                        try
                                        {
                                            thermoParamsB64 = System.Convert.FromBase64String(val);
                                        }
                                        catch
                                        {

                                        }
                                        oneThermoParams.ThermostatParams = thermoParamsB64;
                                        break;
                                    default:
                                        // Unknown API ids are only logged. The ThermoParameters
                                        // record is still added with the fields that were parsed.
                                        Logger.E("APIGWRTStatus: unexpected paramters API ID " + key.ToString());
                                        break;
                                }
                            }
                            // Keys are the device numbers taken from the parameters map, so each
                            // number is added once per call.
                            retVal.Add(thNo, oneThermoParams);
                        }
                    }

                }
            }
            // The dictionary may be empty but never null. Callers can enumerate it directly.
            return retVal;
        }

        /// <summary>
        /// Builds SwitchMainParameters for each GS001M_SWITCH device number in the parameters map.
        /// Because the device type is fixed, there is no dev argument, and the same empty-result
        /// rules as the thermostat readers apply.
        /// </summary>
        public static Dictionary<byte, SwitchMainParameters> ToGSMainParameters(this ApiGatewayRealTimeStatus agrts)
        {
            var retVal = new Dictionary<byte, SwitchMainParameters>();
            if (agrts != null)
            {
                // Only GS001M_SWITCH entries are read here. Relay entries under GS001M_RELE belong
                // to ToGSReleParameters.
                if (agrts.parameters?.ContainsKey(e_DevId.GS001M_SWITCH) == true)
                {
                    foreach (byte thNo in agrts.parameters[e_DevId.GS001M_SWITCH].Keys)
                    {
                        if (agrts.parameters[e_DevId.GS001M_SWITCH].TryGetValue(thNo, out var thValues) && thValues.Count > 0)
                        {
                            // DeviceID is set to the enum value itself, not to a byte cast as in
                            // the thermostat records, which matches the type of that field in this
                            // model.
                            var oneSwParams = new SwitchMainParameters()
                            {
                                DeviceID = e_DevId.GS001M_SWITCH,
                                DeviceNumber = thNo
                            };

                            foreach (e_ApiId key in thValues.Keys)
                            {
                                string val = thValues[key];
                                if (val == null)
                                {
                                    continue;
                                }
                                switch (key)
                                {
                                    case e_ApiId.Timestamp:
                                        if (!uint.TryParse(val, out var uintVal))
                                        {
                                            continue;
                                        }
                                        oneSwParams.Timestamp = uintVal;
                                        break;
                                    case e_ApiId.SW_Timezone:
                                        // The switch time zone uses its own API id, SW_Timezone,
                                        // but is parsed the same way as the thermostat offset: a
                                        // signed int, so negative offsets are kept.
                                        if (!int.TryParse(val, out var intTimezone))
                                        {
                                            continue;
                                        }
                                        oneSwParams.TimeZoneOffset = intTimezone;
                                        break;
                                    case e_ApiId.SW_DeviceParams:
                                        // DeviceParams is parsed as uint here, so values up to
                                        // 4294967295 are kept. The relay reader parses the same
                                        // API id as ushort.
                                        if (!uint.TryParse(val, out var intParams))
                                        {
                                            continue;
                                        }
                                        oneSwParams.DeviceParams = intParams;
                                        break;
                                    case e_ApiId.SW_Esp32FwVer:
                                        // The ESP32 firmware version fits 0..65535. Anything
                                        // larger or negative is dropped without a log entry.
                                        if (!ushort.TryParse(val, out var intFwEspVersion))
                                        {
                                            continue;
                                        }
                                        oneSwParams.FwEsp32Version = intFwEspVersion;
                                        break;
                                    case e_ApiId.SW_LastCommandId:
                                        // LastCommandIdParam is filled the same way as in the
                                        // thermostat records, so command ids can be compared
                                        // across device types.
                                        if (!ushort.TryParse(val, out var intLastCmdID))
                                        {
                                            continue;
                                        }
                                        oneSwParams.LastCommandIdParam = intLastCmdID;
                                        break;
                                    // SW_Status and SW_Schedule share the default branch. Under
                                    // GS001M_SWITCH they are logged as unexpected and ignored;
                                    // only ToGSReleParameters reads them.
                                    case e_ApiId.SW_Status:
                                    case e_ApiId.SW_Schedule:
                                    default:
                                        Logger.E("APIGWRTStatus: unexpected paramters API ID " + key.ToString()+" for GS MAIN");
                                        break;
                                }
                            }
                            // The main-switch record is added even when every key was unexpected,
                            // as long as the value map was not empty.
                            retVal.Add(thNo, oneSwParams);
                        }
                    }

                }
            }
            return retVal;
        }
        /// <summary>
        /// Builds SwitchReleParameters for each GS001M_RELE device number in the parameters map.
        /// This is the reader for SW_Status, which ForceStatusForGoogleReportState writes for
        /// relays.
        /// </summary>
        public static Dictionary<byte, SwitchReleParameters> ToGSReleParameters(this ApiGatewayRealTimeStatus agrts)
        {
            var retVal = new Dictionary<byte, SwitchReleParameters>();
            if (agrts != null)
            {
                if (agrts.parameters?.ContainsKey(e_DevId.GS001M_RELE) == true)
                {
                    foreach (byte thNo in agrts.parameters[e_DevId.GS001M_RELE].Keys)
                    {
                        if (agrts.parameters[e_DevId.GS001M_RELE].TryGetValue(thNo, out var thValues) && thValues.Count > 0)
                        {
                            // The relay record gets its DeviceID as the enum value, in the same
                            // way as the main-switch record.
                            var oneSwParams = new SwitchReleParameters()
                            {
                                DeviceID = e_DevId.GS001M_RELE,
                                DeviceNumber = thNo
                            };

                            foreach (e_ApiId key in thValues.Keys)
                            {
                                string val = thValues[key];
                                if (val == null)
                                {
                                    continue;
                                }
                                switch (key)
                                {
                                    case e_ApiId.Timestamp:
                                        if (!uint.TryParse(val, out var uintVal))
                                        {
                                            continue;
                                        }
                                        oneSwParams.Timestamp = uintVal;
                                        break;
                                    case e_ApiId.SW_Status:
                                        // Status takes the on/off text that the force method
                                        // stores. For example, "0" becomes 0 and "1" becomes 1;
                                        // values outside 0..65535 are dropped.
                                        if (!ushort.TryParse(val, out var intStatus))
                                        {
                                            continue;
                                        }
                                        oneSwParams.Status = intStatus;
                                        break;
                                    case e_ApiId.SW_DeviceParams:
                                        // This is the same API id as in ToGSMainParameters, but it
                                        // is parsed as ushort here. "70000" is accepted there and
                                        // dropped here, leaving Parameters as constructed.
                                        if (!ushort.TryParse(val, out var intParam))
                                        {
                                            continue;
                                        }
                                        oneSwParams.Parameters = intParam;
                                        break;
                                    case e_ApiId.SW_Schedule:
                                        // A relay schedule is 84 bytes, half the length of a
                                        // thermostat schedule. That is 112 Base64 characters (28
                                        // groups of 4, no padding), and the array is pre-sized to
                                        // 84 zero bytes.
                                        var schValuesB64 = new byte[84];
                                        try
                                        {
                                            // On malformed Base64 the exception is swallowed, and
                                            // the pre-sized 84-byte array survives unchanged.
                                            schValuesB64 = System.Convert.FromBase64String(val);
                                        }
                                        catch
                                        {

                                        }
                                        finally
                                        {
                                            // Any decoded length other than 84 is logged with the
                                            // actual length and replaced by 84 zero bytes.
                                            // Schedule is therefore always 84 bytes long.
                                            if (schValuesB64?.Length != 84)
                                            {
                                                Logger.W("APIGWRT.ToParams: No switch schedule received. Length=" + (schValuesB64?.Length).ToString());
                                                schValuesB64 = new byte[84];
                                            }
                                        }
                                        oneSwParams.Schedule = schValuesB64;
                                        break;
                                    default:
                                        // Unexpected API ids are logged with the GS RELE suffix,
                                        // so log lines from the two switch readers can be told
                                        // apart.
                                        Logger.E("APIGWRTStatus: unexpected paramters API ID " + key.ToString() + " for GS RELE");
                                        break;
                                }
                            }
                            // One SwitchReleParameters per relay number with a non-empty value
                            // map.
                            retVal.Add(thNo, oneSwParams);
                        }
                    }

                }
            }
            return retVal;
        }
        #endregion WholeHome
        #region DigitalThermostat

        /// <summary>
        /// Builds GGGatewayParameters for each GG0315_CONTROLLER number in the parameters map. All
        /// of its fields are scalars, so this reader has no Base64 handling.
        /// </summary>
        public static Dictionary<byte, GGGatewayParameters> ToGGParameters(this ApiGatewayRealTimeStatus agrts)
        {
            var retVal = new Dictionary<byte, GGGatewayParameters>();
            if (agrts != null)
            {
                if (agrts.parameters?.ContainsKey(e_DevId.GG0315_CONTROLLER) == true)
                {
                    foreach (byte thNo in agrts.parameters[e_DevId.GG0315_CONTROLLER].Keys)
                    {
                        if (agrts.parameters[e_DevId.GG0315_CONTROLLER].TryGetValue(thNo, out var thValues) && thValues.Count > 0)
                        {
                            // DeviceID is stored as the enum value here, like the switch records.
                            var oneInstance = new GGGatewayParameters()
                            {
                                DeviceID = e_DevId.GG0315_CONTROLLER,
                                DeviceNumber = thNo
                            };

                            foreach (e_ApiId key in thValues.Keys)
                            {
                                string val = thValues[key];
                                if (val == null)
                                {
                                    continue;
                                }
                                switch (key)
                                {
                                    case e_ApiId.Timestamp:
                                        if (!uint.TryParse(val, out var uintVal))
                                        {
                                            continue;
                                        }
                                        oneInstance.Timestamp = uintVal;
                                        break;
                                    case e_ApiId.GG_GTimezone:
                                        // GG_GTimezone is parsed as a signed int, so negative
                                        // offsets are accepted.
                                        if (!int.TryParse(val, out var intTimezone))
                                        {
                                            continue;
                                        }
                                        oneInstance.TimeZoneOffset = intTimezone;
                                        break;
                                    case e_ApiId.GG_G_Esp32_FwVer:
                                        // Four firmware version ids are read in turn, each as a
                                        // ushort. A value that fails to parse leaves only its own
                                        // version field unchanged.
                                        if (!ushort.TryParse(val, out var intFwESP32))
                                        {
                                            continue;
                                        }
                                        oneInstance.FwEsp32Version = intFwESP32;
                                        break;
                                    case e_ApiId.GG_G_GG_FwVer:
                                        if (!ushort.TryParse(val, out var intFwGG))
                                        {
                                            continue;
                                        }
                                        oneInstance.FwGGVersion = intFwGG;
                                        break;
                                    case e_ApiId.GG_G_DTD_FwVer:
                                        if (!ushort.TryParse(val, out var intFwCover))
                                        {
                                            continue;
                                        }
                                        oneInstance.FwDTDVersion = intFwCover;
                                        break;
                                    case e_ApiId.GG_G_DRR_FwVer:
                                        if (!ushort.TryParse(val, out var intFwReader))
                                        {
                                            continue;
                                        }
                                        oneInstance.FwDRRVersion = intFwReader;
                                        break;
                                    case e_ApiId.GG_GActiveDTDs:
                                        // ActiveDTDs is parsed as ulong, the widest parse in this
                                        // file, accepting 0..18446744073709551615. "-1" fails, and
                                        // the field stays as constructed.
                                        if (!ulong.TryParse(val, out var intActive))
                                        {
                                            continue;
                                        }
                                        oneInstance.ActiveDTDs = intActive;
                                        break;
                                    case e_ApiId.GG_GVersionStruct:
                                        // GG_GVersionStruct fills Version. It must fit 0..65535.
                                        if (!ushort.TryParse(val, out var intProtVersion))
                                        {
                                            continue;
                                        }
                                        oneInstance.Version = intProtVersion;
                                        break;
                                    case e_ApiId.GG_GLastCommandId:
                                        // GG_GLastCommandId fills LastCommandIdParam, the same
                                        // field the other readers use for the last command id.
                                        if (!ushort.TryParse(val, out var intLastCmdID))
                                        {
                                            continue;
                                        }
                                        oneInstance.LastCommandIdParam = intLastCmdID;
                                        break;

                                    default:
                                        // Unknown ids are logged with the GG suffix, and the rest
                                        // of the controller record is kept.
                                        Logger.E("APIGWRTStatus: unexpected parameters API ID " + key.ToString() + " for GG");
                                        break;
                                }
                            }
                            // The controller record is keyed by its device number like every other
                            // reader's output.
                            retVal.Add(thNo, oneInstance);
                        }
                    }

                }
            }
            return retVal;
        }

        /// <summary>
        /// Reads DTD_THERMO entries from the measures map. ForceStatusForGoogleReportStateSetPoint
        /// writes GG_SetPointCurrent into this same map, so a forced setpoint shows up here on the
        /// next call.
        /// </summary>
        public static Dictionary<byte, GGDTDMeasures> ToDTDMeasures(this ApiGatewayRealTimeStatus agrts)
        {
            var retVal = new Dictionary<byte, GGDTDMeasures>();
            if (agrts != null)
            {
                // A missing measures map or no DTD_THERMO entry returns the empty dictionary.
                if (agrts.measures?.ContainsKey(e_DevId.DTD_THERMO) == true)
                {
                    foreach (byte thNo in agrts.measures[e_DevId.DTD_THERMO].Keys)
                    {
                        if (agrts.measures[e_DevId.DTD_THERMO].TryGetValue(thNo, out var thValues) && thValues.Count > 0)
                        {
                            // DeviceID is the byte value of DTD_THERMO, matching the byte-typed
                            // field used by the thermostat measure records.
                            var oneThermoParams = new GGDTDMeasures()
                            {
                                DeviceID = (byte)e_DevId.DTD_THERMO,
                                DeviceNumber = thNo
                            };

                            foreach (e_ApiId key in thValues.Keys)
                            {
                                string val = thValues[key];
                                if (val == null)
                                {
                                    continue;
                                }
                                switch (key)
                                {
                                    case e_ApiId.Timestamp:
                                        if (!uint.TryParse(val, out var uintVal))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.Timestamp = uintVal;
                                        break;
                                    case e_ApiId.GG_SetPointCurrent:
                                        // The setpoint goes through ValueToShort, whereas the
                                        // force method writes it as short.ToString(). For example,
                                        // a forced 215 is stored as "215" and handed to that
                                        // helper here.
                                        oneThermoParams.SetpointCurrent = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.GG_Temperature:
                                        oneThermoParams.TempEnv = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.GG_Flags:
                                        // Flags accepts 0..65535. Text outside that range, or text
                                        // that is not an integer, leaves the field unchanged.
                                        if (!ushort.TryParse(val, out var intTemperature))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.Flags = intTemperature;
                                        break;
                                    case e_ApiId.GG_RSSI_LQI:
                                        // GG_RSSI_LQI is parsed with short.TryParse and so accepts
                                        // -32768..32767. For example, "-70" is stored as -70.
                                        if (!short.TryParse(val, out var intLqi))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.RSSIodLQI = intLqi;
                                        break;
                                    case e_ApiId.GG_OutProporzionale:
                                        // The proportional output is a ushort. Negative text fails
                                        // the parse and is skipped.
                                        if (!ushort.TryParse(val, out var intOutprop))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.OutProporzionale = intOutprop;
                                        break;
                                    default:
                                        // Unknown measure ids are logged with the DTD suffix, and
                                        // parsing continues.
                                        Logger.E("APIGWRTStatus: unexpected measures API ID " + key.ToString()+" for DTD");
                                        break;
                                }
                            }
                            // The measure record is added once per DTD number with a non-empty
                            // value map.
                            retVal.Add(thNo, oneThermoParams);
                        }
                    }

                }
            }
            return retVal;
        }

        /// <summary>
        /// Transforms apigw realtime status into list of DTD parameters
        /// </summary>
        /// <param name="agrts">apigw realtime status</param>

        public static Dictionary<byte, GGDTDParameters> ToDTDParameters(this ApiGatewayRealTimeStatus agrts)
        {
            // Reads DTD_THERMO entries from the parameters map, the map the on/off, summer/winter
            // and functioning force methods write for this device type.
            var retVal = new Dictionary<byte, GGDTDParameters>();
            if (agrts != null)
            {
                if (agrts.parameters?.ContainsKey(e_DevId.DTD_THERMO) == true)
                {
                    foreach (byte thNo in agrts.parameters[e_DevId.DTD_THERMO].Keys)
                    {
                        if (agrts.parameters[e_DevId.DTD_THERMO].TryGetValue(thNo, out var thValues) && thValues.Count > 0)
                        {
                            // DeviceID is stored as a byte, like the DTD measure record, so both
                            // records for one device number carry the same numeric id.
                            var oneThermoParams = new GGDTDParameters()
                            {
                                DeviceID = (byte)e_DevId.DTD_THERMO,
                                DeviceNumber = thNo
                            };

                            foreach (e_ApiId key in thValues.Keys)
                            {
                                string val = thValues[key];
                                if (val == null)
                                {
                                    continue;
                                }
                                switch (key)
                                {
                                    case e_ApiId.Timestamp:
                                        if (!uint.TryParse(val, out var uintVal))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.Timestamp = uintVal;
                                        break;
                                    // GG_OnOff is the entry ForceStatusForGoogleReportState
                                    // overwrites for DTD_THERMO. Its ushort text parses back here
                                    // unchanged.
                                    case e_ApiId.GG_OnOff:
                                        if (!ushort.TryParse(val, out var intOnOff))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.OnOff = intOnOff;
                                        break;
                                    // GG_Functioning is written by
                                    // ForceStatusForGoogleReportStateFunctioning for DTD_THERMO
                                    // and read back here as a ushort.
                                    case e_ApiId.GG_Functioning:
                                        if (!ushort.TryParse(val, out var intFunctioning))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.Functioning = intFunctioning;
                                        break;
                                    // GG_SummerWinter holds the byte value that the summer/winter
                                    // force overload stores, so it always passes this ushort
                                    // parse.
                                    case e_ApiId.GG_SummerWinter:
                                        if (!ushort.TryParse(val, out var intSummerWinter))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.SummerWinter = intSummerWinter;
                                        break;
                                    case e_ApiId.GG_SetpointWarmDefrost:
                                        // Each setpoint uses ValueToShort with no guard, like the
                                        // thermostat parameter reader.
                                        oneThermoParams.SetpointWarmDefrost = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.GG_SetpointWarmComfort:
                                        oneThermoParams.SetpointWarmComfort = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.GG_SetpointWarmEconomy:
                                        oneThermoParams.SetpointWarmRedux = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    // Manual setpoints are split into warm and cool fields here,
                                    // whereas ToWTParameters reads a single SetpointManual.
                                    case e_ApiId.GG_SetpointWarmManual:
                                        oneThermoParams.SetpointWarmManual = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.GG_SetpointCoolComfort:
                                        oneThermoParams.SetpointCoolComfort = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.GG_SetpointCoolEconomy:
                                        oneThermoParams.SetpointCoolRedux = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.GG_SetpointCoolManual:
                                        oneThermoParams.SetpointCoolManual = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                        break;
                                    case e_ApiId.GG_ScheduleSummer:
                                        // The DTD schedules use the same 168-byte, 224-character
                                        // Base64 layout as the WT schedules.
                                        var schSummerB64 = new byte[168];
                                        try
                                        {
                                            schSummerB64 = System.Convert.FromBase64String(val);
                                        }
                                        catch
                                        {

                                        }
                                        finally
                                        {
                                            // A wrong decoded length is logged and replaced by 168
                                            // zero bytes. A decoding failure keeps the pre-sized
                                            // zero array without a warning.
                                            if (schSummerB64?.Length != 168)
                                            {
                                                Logger.W("APIGWRT.ToParams: No summer schedule received. Length=" + (schSummerB64?.Length).ToString());
                                                schSummerB64 = new byte[168];
                                            }
                                        }
                                        oneThermoParams.ScheduleWeekSummer = schSummerB64;
                                        break;
                                    case e_ApiId.GG_ScheduleWinter:
                                        // The winter schedule is handled in the same way, ending
                                        // with exactly 168 bytes in ScheduleWeekWinter.
                                        var schWinterB64 = new byte[168];
                                        try
                                        {
                                            schWinterB64 = System.Convert.FromBase64String(val);
                                        }
                                        catch
                                        {

                                        }
                                        finally
                                        {
                                            if (schWinterB64?.Length != 168)
                                            {
                                                Logger.W("APIGWRT.ToParams: No winter schedule received. Length=" + (schWinterB64?.Length).ToString());
                                                schWinterB64 = new byte[168];
                                            }
                                        }
                                        oneThermoParams.ScheduleWeekWinter = schWinterB64;
                                        break;
                                    case e_ApiId.GG_Boost:
                                        // Boost countdown minutes fit 0..65535, the same range as
                                        // in the WT reader.
                                        if (!ushort.TryParse(val, out var intBoost))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.BoostCountdownMinutes = intBoost;
                                        break;
                                    case e_ApiId.GG_TxInterval:
                                        // TxInterval is a plain ushort. For example, "600" becomes
                                        // 600 and "70000" is dropped.
                                        if (!ushort.TryParse(val, out var intTxInterval))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.TxInterval = intTxInterval;
                                        break;
                                    case e_ApiId.GG_Params:
                                        // GG_Params is parsed here as a uint number. The WT reader
                                        // takes its ThermoParams API id as Base64 bytes instead,
                                        // so the two ids use different encodings.
                                        if (!uint.TryParse(val, out var intThermostatParams))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.ThermostatParams = intThermostatParams;
                                        break;
                                    case e_ApiId.GG_FwVer:
                                        // GG_FwVer fills FwThermVersion, the same field name the
                                        // WT reader fills from ThermoFwUpdate.
                                        if (!ushort.TryParse(val, out var intFirmwareVersion))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.FwThermVersion = intFirmwareVersion;
                                        break;
                                    case e_ApiId.GG_LastCommandId:
                                        // The last command id follows the usual ushort rule.
                                        if (!ushort.TryParse(val, out var intLastCmdID))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.LastCommandIdParam = intLastCmdID;
                                        break;
                                    default:
                                        Logger.E("APIGWRTStatus: unexpected parameters API ID " + key.ToString()+" for DTD");
                                        break;
                                }
                            }
                            // The DTD parameter record is added even if some keys were unexpected
                            // or failed to parse.
                            retVal.Add(thNo, oneThermoParams);
                        }
                    }

                }
            }
            return retVal;
        }


        /// <summary>
        /// Builds BeagleParameters for each Beagle number in the parameters map. It mixes byte,
        /// short and ushort fields with two fixed-length Base64 addresses.
        /// </summary>
        public static Dictionary<byte, BeagleParameters> ToBeagleParameters(this ApiGatewayRealTimeStatus agrts)
        {
            var retVal = new Dictionary<byte, BeagleParameters>();
            if (agrts != null)
            {
                if (agrts.parameters?.ContainsKey(e_DevId.Beagle) == true)
                {
                    foreach (byte thNo in agrts.parameters[e_DevId.Beagle].Keys)
                    {
                        if (agrts.parameters[e_DevId.Beagle].TryGetValue(thNo, out var thValues) && thValues.Count > 0)
                        {
                            // DeviceID is the byte value of Beagle.
                            var oneThermoParams = new BeagleParameters()
                            {
                                DeviceID = (byte)e_DevId.Beagle,
                                DeviceNumber = thNo
                            };

                            foreach (e_ApiId key in thValues.Keys)
                            {
                                string val = thValues[key];
                                if (val == null)
                                {
                                    continue;
                                }
                                switch (key)
                                {
                                    case e_ApiId.Timestamp:
                                        if (!uint.TryParse(val, out var uintVal))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.Timestamp = uintVal;
                                        break;
                                    case e_ApiId.Beagle_Timezone:
                                        // The Beagle time zone is a signed int, like the other
                                        // offsets.
                                        if (!int.TryParse(val, out var intTimezone))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.TimeZoneOffset = intTimezone;
                                        break;
                                    case e_ApiId.Beagle_Status:
                                        // The status, alarm and relay fields are parsed as byte,
                                        // so only 0..255 is kept. "256" fails, and the field stays
                                        // as constructed.
                                        if (!byte.TryParse(val, out var byteStatus))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.BeagleStatus = byteStatus;
                                        break;
                                    case e_ApiId.Beagle_Alarm:
                                        if (!byte.TryParse(val, out var byteAlarm))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.BeagleAlarm = byteAlarm;
                                        break;
                                    case e_ApiId.Beagle_ReleActive:
                                        if (!byte.TryParse(val, out var byteRelayActive))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.ReleActive = byteRelayActive;
                                        break;
                                    case e_ApiId.Beagle_ReleStatus:
                                        if (!byte.TryParse(val, out var byteRelayStatus))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.ReleStatus = byteRelayStatus;
                                        break;
                                    case e_ApiId.Beagle_Gs1MacAdd:
                                        // A MAC address arrives as Base64 of 6 bytes, which is 8
                                        // characters with no padding. The array is pre-sized to
                                        // six zero bytes in case decoding throws.
                                        var gs1MacB64 = new byte[6];
                                        try
                                        {
                                            gs1MacB64 = System.Convert.FromBase64String(val);
                                        }
                                        catch
                                        {

                                        }
                                        finally
                                        {
                                            // A decoded length other than 6, for example 12
                                            // characters giving 9 bytes, is logged and replaced by
                                            // six zero bytes. Gs1MacAddress is therefore always 6
                                            // bytes long.
                                            if (gs1MacB64?.Length != 6)
                                            {
                                                Logger.W("APIGWRT.ToParams: No remote gs 1 mac received. Length=" + (gs1MacB64?.Length).ToString());
                                                gs1MacB64 = new byte[6];
                                            }
                                        }
                                        oneThermoParams.Gs1MacAddress = gs1MacB64;
                                        break;
                                    case e_ApiId.Beagle_Gs2MacAdd:
                                        // The second address uses the same 6-byte rule as the
                                        // first.
                                        var gs2MacB64 = new byte[6];
                                        try
                                        {
                                            gs2MacB64 = System.Convert.FromBase64String(val);
                                        }
                                        catch
                                        {

                                        }
                                        finally
                                        {
                                            // A wrong length is logged with its own message so the
                                            // two addresses can be told apart in logs.
                                            if (gs2MacB64?.Length != 6)
                                            {
                                                Logger.W("APIGWRT.ToParams: No remote gs 2 mac received. Length=" + (gs2MacB64?.Length).ToString());
                                                gs2MacB64 = new byte[6];
                                            }
                                        }
                                        oneThermoParams.Gs2MacAddress = gs2MacB64;
                                        break;
                                    case e_ApiId.Beagle_Temperature:
                                        // Temperature and humidity are signed shorts parsed with
                                        // short.TryParse, not with ValueToShort as in the
                                        // thermostat readers. "-5" is kept as -5.
                                        if (!short.TryParse(val, out var intTemp))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.BeagleTemperature = intTemp;
                                        break;
                                    case e_ApiId.Beagle_Humidity:
                                        if (!short.TryParse(val, out var intHum))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.BeagleHumidity = intHum;
                                        break;

                                    case e_ApiId.Beagle_Esp32FwVer:
                                        // The ESP32 firmware version follows the ushort rule used
                                        // in every reader.
                                        if (!ushort.TryParse(val, out var intFwEspVersion))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.FwEsp32Version = intFwEspVersion;
                                        break;
                                    case e_ApiId.Beagle_LastCommandId:
                                        if (!ushort.TryParse(val, out var intLastCmdID))
                                        {
                                            continue;
                                        }
                                        oneThermoParams.LastCommandIdParam = intLastCmdID;
                                        break;
                                    default:
                                        // Unknown ids are logged with the Beagle suffix.
                                        Logger.E("APIGWRTStatus: unexpected parameters API ID " + key.ToString()+ " for Beagle");
                                        break;
                                }
                            }
                            // The Beagle record is keyed by device number like the others.
                            retVal.Add(thNo, oneThermoParams);
                        }
                    }
                }
            }
            return retVal;
        }
        #endregion DigitalThermostat
        #region GFW
        /// <summary>
        /// Reads GFW01XZ entries from the measures map. An early return replaces the nested ifs of
        /// the other readers, but a null status, null map or missing device gives the same empty
        /// result.
        /// </summary>
        public static Dictionary<byte, GFWMeasures> ToGFWMeasures(this ApiGatewayRealTimeStatus agrts)
        {
            var retVal = new Dictionary<byte, GFWMeasures>();
            // The != true test also covers a null measures map: null != true is true, so the
            // method returns the empty dictionary.
            if (agrts == null || agrts.measures?.ContainsKey(e_DevId.GFW01XZ) != true)
            {
                return retVal;
            }
            foreach (byte thNo in agrts.measures[e_DevId.GFW01XZ].Keys)
            {
                if (agrts.measures[e_DevId.GFW01XZ].TryGetValue(thNo, out var thValues) && thValues.Count > 0)
                {
                    // DeviceID is the byte value of GFW01XZ.
                    var oneGfw = new GFWMeasures()
                    {
                        DeviceID = (byte)e_DevId.GFW01XZ,
                        DeviceNumber = thNo
                    };

                    foreach (e_ApiId key in thValues.Keys)
                    {
                        string val = thValues[key];
                        if (val == null)
                        {
                            continue;
                        }
                        switch (key)
                        {
                            case e_ApiId.Timestamp:
                                // A failed parse here only skips the assignment before break. This
                                // has the same effect as the continue used elsewhere: the field
                                // keeps its constructed value and the loop moves to the next key.
                                if (uint.TryParse(val, out var uintVal))
                                {
                                    oneGfw.Timestamp = uintVal;
                                }
                                break;
                            case e_ApiId.GFW_Meas_Temperature:
                                // The temperature goes through ValueToShort with no guard.
                                oneGfw.TempEnv = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                break;
                            case e_ApiId.GFW_Meas_SetPointCurr:
                                // The measure-side setpoint is also written by
                                // ForceStatusForGoogleReportStateSetPoint for GFW01XZ, so a forced
                                // value appears here.
                                oneGfw.SetpointCurrent = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                break;
                            case e_ApiId.GFW_Meas_TWater:
                                oneGfw.T_Wat = MITEVEX.Utility.Core.Utility.ValueToShort(val);
                                break;
                            case e_ApiId.GFW_Meas_OutputState:
                                if (ushort.TryParse(val, out var ushortVal))
                                {
                                    // The cast to e_GFWOutputsAlarmsState performs no check. Any
                                    // ushort, including one with no named member, is stored as
                                    // that enum value.
                                    oneGfw.OutputsAlarmsState = (e_GFWOutputsAlarmsState)ushortVal;
                                }
                                break;
                            case e_ApiId.GFW_Meas_RSSI:
                                if (byte.TryParse(val, out var byteVal))
                                {
                                    // RSSI is a byte here, so negative text such as "-60" fails
                                    // and RSSI is left unchanged.
                                    oneGfw.RSSI = byteVal;
                                }
                                break;
                            case e_ApiId.GFW_Meas_Version:
                                if(byte.TryParse(val, out var versVal))
                                {
                                    // Version must fit 0..255.
                                    oneGfw.Version= versVal;
                                }
                                break;
                            default:
                                Logger.E("APIGWRTStatus: unexpected measures API ID " + key.ToString());
                                break;
                        }
                    }
                    // One GFWMeasures per device number with at least one value.
                    retVal.Add(thNo, oneGfw);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds GFWParameters for each GFW01XZ number in the parameters map. Every case follows
        /// one of three patterns: a numeric TryParse with continue, a TryParse followed by an enum
        /// cast, or Base64 decoding to a fixed length.
        /// </summary>
        public static Dictionary<byte, GFWParameters> ToGFWParameters(this ApiGatewayRealTimeStatus agrts)
        {
            var retVal = new Dictionary<byte, GFWParameters>();
            if (agrts != null)
            {
                if (agrts.parameters?.ContainsKey(e_DevId.GFW01XZ) == true)
                {
                    foreach (byte thNo in agrts.parameters[e_DevId.GFW01XZ].Keys)
                    {
                        if (agrts.parameters[e_DevId.GFW01XZ].TryGetValue(thNo, out var thValues) && thValues.Count > 0)
                        {
                            // DeviceID is the byte value of GFW01XZ, matching the GFW measure
                            // record for the same number.
                            var onePar = new GFWParameters()
                            {
                                DeviceID = (byte)e_DevId.GFW01XZ,
                                DeviceNumber = thNo
                            };

                            foreach (e_ApiId key in thValues.Keys)
                            {
                                string val = thValues[key];
                                if (val == null)
                                {
                                    continue;
                                }
                                switch (key)
                                {
                                    case e_ApiId.Timestamp:
                                        if (!uint.TryParse(val, out var uintVal))
                                        {
                                            continue;
                                        }
                                        onePar.Timestamp = uintVal;
                                        break;
                                    case e_ApiId.GFW_Par_Timezone:
                                        if (!int.TryParse(val, out var intTimezone))
                                        {
                                            continue;
                                        }
                                        onePar.TimeZoneOffset = intTimezone;
                                        break;
                                    case e_ApiId.GFW_Par_Version:
                                        // Version is a byte here, so values above 255 fail and are
                                        // skipped.
                                        if (!byte.TryParse(val, out var intVersion))
                                        {
                                            continue;
                                        }
                                        onePar.Version = intVersion;
                                        break;
                                    case e_ApiId.GFW_Par_RSSI:
                                        // The parameter-side RSSI is also a byte, the same range
                                        // as in the measure reader.
                                        if (!byte.TryParse(val, out var intRSSI))
                                        {
                                            continue;
                                        }
                                        onePar.RSSI = intRSSI;
                                        break;
                                    case e_ApiId.GFW_Par_FwEsp32Version:
                                        if (!ushort.TryParse(val, out var intFwESP32))
                                        {
                                            continue;
                                        }
                                        onePar.FwEsp32Version = intFwESP32;
                                        break;  
                                    case e_ApiId.GFW_Par_IdCliente:
                                        // IdCliente is parsed as ushort and cast to e_BleDealer
                                        // with no check that the number is a named member.
                                        if (!ushort.TryParse(val, out var intIdCliente))
                                        {
                                            continue;
                                        }
                                        onePar.IdCliente = (e_BleDealer)intIdCliente;
                                        break;
                                    case e_ApiId.GFW_Par_LastCommandId:
                                        if (!ushort.TryParse(val, out var lastCommandIdParam))
                                        {
                                            continue;
                                        }
                                        // The value goes into LastCommandId, while the other
                                        // records name this field LastCommandIdParam.
                                        onePar.LastCommandId = lastCommandIdParam;
                                        break;
                                    case e_ApiId.GFW_Par_SetpointCurrent:
                                        // GFW_Par_SetpointCurrent uses short.TryParse, not
                                        // ValueToShort. ForceStatusForGoogleReportStateSetPoint
                                        // writes short.ToString() here, which always parses back
                                        // to the same number.
                                        if (!short.TryParse(val, out var setpointCurrentParam))
                                        {
                                            continue;
                                        }
                                        onePar.SetpointCurrent = setpointCurrentParam;
                                        break;
                                    case e_ApiId.GFW_Par_FanSetActual:
                                        if (!ushort.TryParse(val, out var fanSetActualParam))
                                        {
                                            continue;
                                        }
                                        onePar.FanSetActual = fanSetActualParam;
                                        break;
                                    case e_ApiId.GFW_Par_TWater:
                                        // Each GFW temperature is a signed short paired with a
                                        // status entry. "-15" is stored as -15.
                                        if (!short.TryParse(val, out var mtWaterParam))
                                        {
                                            continue;
                                        }
                                        onePar.TWater = mtWaterParam;
                                        break;
                                    case e_ApiId.GFW_Par_TWaterStatus:
                                        // Each temperature status is cast to e_GFWStateTempT
                                        // unchecked. The value and its status are separate API
                                        // ids, so one can be present without the other.
                                        if (!ushort.TryParse(val, out var tWaterStatusParam))
                                        {
                                            continue;
                                        }
                                        onePar.TWaterStatus = (e_GFWStateTempT)tWaterStatusParam;
                                        break;
                                    case e_ApiId.GFW_Par_TAmb:
                                        if (!short.TryParse(val, out var tAmbParam))
                                        {
                                            continue;
                                        }
                                        onePar.TAmb = tAmbParam;
                                        break;
                                    case e_ApiId.GFW_Par_TAmbStatus:
                                        if (!ushort.TryParse(val, out var tAmbStatusParam))
                                        {
                                            continue;
                                        }
                                        onePar.TAmbStatus = (e_GFWStateTempT)tAmbStatusParam;
                                        break;
                                    case e_ApiId.GFW_Par_TInt:
                                        if (!short.TryParse(val, out var tIntParam))
                                        {
                                            continue;
                                        }
                                        onePar.Tint = tIntParam;
                                        break;
                                    case e_ApiId.GFW_Par_TIntStatus:
                                        if (!ushort.TryParse(val, out var tIntStatusParam))
                                        {
                                            continue;
                                        }
                                        onePar.TintStatus = (e_GFWStateTempT)tIntStatusParam;
                                        break;
                                    case e_ApiId.GFW_Par_TExt:
                                        if (!short.TryParse(val, out var tExtParam))
                                        {
                                            continue;
                                        }
                                        onePar.TExt = tExtParam;
                                        break;
                                    case e_ApiId.GFW_Par_TExtStatus:
                                        if (!ushort.TryParse(val, out var tExtStatusParam))
                                        {
                                            continue;
                                        }
                                        onePar.TExtStatus = (e_GFWStateTempT)tExtStatusParam;
                                        break;
                                    case e_ApiId.GFW_Par_TSpare1:
                                        if (!short.TryParse(val, out var tSpare1Param))
                                        {
                                            continue;
                                        }
                                        onePar.TSpare1 = tSpare1Param;
                                        break;
                                    case e_ApiId.GFW_Par_TSpare1Status:
                                        if (!ushort.TryParse(val, out var tSpare1StatusParam))
                                        {
                                            continue;
                                        }
                                        onePar.TSpare1Status = (e_GFWStateTempT)tSpare1StatusParam;
                                        break;
                                    case e_ApiId.GFW_Par_TSpare2:
                                        if (!short.TryParse(val, out var tSpare2Param))
                                        {
                                            continue;
                                        }
                                        onePar.TSpare2 = tSpare2Param;
                                        break;
                                    case e_ApiId.GFW_Par_TSpare2Status:
                                        if (!ushort.TryParse(val, out var tSpare2StatusParam))
                                        {
                                            continue;
                                        }
                                        onePar.TSpare2Status = (e_GFWStateTempT)tSpare2StatusParam;
                                        break;
                                    case e_ApiId.GFW_Par_InputStatus:
                                        if (!ushort.TryParse(val, out var inputStatusParam))
                                        {
                                            continue;
                                        }
                                        // InputStatus is cast to e_GFWStateDigInput with no range
                                        // check.
                                        onePar.InputStatus = (e_GFWStateDigInput)inputStatusParam;
                                        break;
                                    case e_ApiId.GFW_Par_RelaysStatus:
                                        if (!ushort.TryParse(val, out var relaysStatusParam))
                                        {
                                            continue;
                                        }
                                        // RelaysStatus is cast to e_GFWRelaysData. Any ushort is
                                        // accepted.
                                        onePar.RelaysStatus = (e_GFWRelaysData)relaysStatusParam;
                                        break;
                                    case e_ApiId.GFW_Par_FanSpeedActualAC:
                                        if (!ushort.TryParse(val, out var fanSpeedActualACParam))
                                        {
                                            continue;
                                        }
                                        onePar.FanSpeedActualAC = fanSpeedActualACParam;
                                        break;
                                    case e_ApiId.GFW_Par_ValveState:
                                        if (!ushort.TryParse(val, out var valveStateParam))
                                        {
                                            continue;
                                        }
                                        onePar.ValveState = valveStateParam;
                                        break;
                                    case e_ApiId.GFW_Par_ElHeaterState:
                                        if (!ushort.TryParse(val, out var elHeaterStateParam))
                                        {
                                            continue;
                                        }
                                        onePar.ElHeaterState = elHeaterStateParam;
                                        break;
                                    case e_ApiId.GFW_Par_AnalogOutCool:
                                        if (!ushort.TryParse(val, out var analogOutCoolParam))
                                        {
                                            continue;
                                        }
                                        onePar.AnalogOutCool = analogOutCoolParam;
                                        break;
                                    case e_ApiId.GFW_Par_AnalogOutHeat:
                                        if (!ushort.TryParse(val, out var analogOutHeatParam))
                                        {
                                            continue;
                                        }
                                        onePar.AnalogOutHeat = analogOutHeatParam;
                                        break;
                                    case e_ApiId.GFW_Par_OutputsAlarms:
                                        if (!ushort.TryParse(val, out var outputsAlarmsParam))
                                        {
                                            continue;
                                        }
                                        // OutputsAlarms uses the same enum as OutputsAlarmsState
                                        // in ToGFWMeasures, but it is read from the parameters
                                        // map, so the two values can differ.
                                        onePar.OutputsAlarms = (e_GFWOutputsAlarmsState)outputsAlarmsParam;
                                        break;
                                    case e_ApiId.GFW_Par_FanSpeedIcon:
                                        if (!ushort.TryParse(val, out var fanSpeedIconParam))
                                        {
                                            continue;
                                        }
                                        onePar.FanSpeedIcon = fanSpeedIconParam;
                                        break;
                                    case e_ApiId.GFW_Par_OutputIcons:
                                        if (!ushort.TryParse(val, out var outputIconsParam))
                                        {
                                            continue;
                                        }
                                        // The icon values are cast straight to their enum types,
                                        // so unnamed numbers pass through unchanged.
                                        onePar.OutputIcons = (e_GFWIconOutput)outputIconsParam;
                                        break;
                                    case e_ApiId.GFW_Par_AlarmIcons:
                                        if (!ushort.TryParse(val, out var alarmIconsParam))
                                        {
                                            continue;
                                        }
                                        onePar.AlarmIcons = (e_GFWIconAlarm)alarmIconsParam;
                                        break;
                                    case e_ApiId.GFW_Par_ModeTimeprog:
                                        if (!ushort.TryParse(val, out var modeTimeprogParam))
                                        {
                                            continue;
                                        }
                                        // ModeTimeprog, ModeActual and ModeManual all cast to
                                        // e_GFWFasce.
                                        onePar.ModeTimeprog = (e_GFWFasce)modeTimeprogParam;
                                        break;
                                    case e_ApiId.GFW_Par_ModeActual:
                                        if (!ushort.TryParse(val, out var modeActualParam))
                                        {
                                            continue;
                                        }
                                        onePar.ModeActual = (e_GFWFasce)modeActualParam;
                                        break;
                                    case e_ApiId.GFW_Par_HCActual:
                                        if (!ushort.TryParse(val, out var hcActualParam))
                                        {
                                            continue;
                                        }
                                        // HCActual is cast to e_GFWHCMode, like HCMaster further
                                        // down.
                                        onePar.HCActual = (e_GFWHCMode)hcActualParam;
                                        break;
                                    case e_ApiId.GFW_Par_RegulationFlags:
                                        if (!ushort.TryParse(val, out var regulationFlagsParam))
                                        {
                                            continue;
                                        }
                                        // RegulationFlags is cast to e_GFWIRFlag, so the whole
                                        // ushort is kept as one enum value.
                                        onePar.RegulationFlags = (e_GFWIRFlag)regulationFlagsParam;
                                        break;
                                    case e_ApiId.GFW_Par_ValveRegType:
                                        if (!ushort.TryParse(val, out var valveRegTypeParam))
                                        {
                                            continue;
                                        }
                                        onePar.ValveRegType = valveRegTypeParam;
                                        break;
                                    case e_ApiId.GFW_Par_FanRegType:
                                        if (!ushort.TryParse(val, out var fanRegTypeParam))
                                        {
                                            continue;
                                        }
                                        onePar.FanRegType = fanRegTypeParam;
                                        break;
                                    case e_ApiId.GFW_Par_Uptime:
                                        // Uptime is limited to 0..65535 by the ushort parse. A
                                        // larger count fails and leaves the field as constructed.
                                        if (!ushort.TryParse(val, out var uptimeParam))
                                        {
                                            continue;
                                        }
                                        onePar.Uptime = uptimeParam;
                                        break;
                                    case e_ApiId.GFW_Par_WifiStatus:
                                        if (!ushort.TryParse(val, out var wifiStatusParam))
                                        {
                                            continue;
                                        }
                                        onePar.WifiStatus = wifiStatusParam;
                                        break;
                                    case e_ApiId.GFW_Par_BluetoothStatus:
                                        if (!ushort.TryParse(val, out var bluetoothStatusParam))
                                        {
                                            continue;
                                        }
                                        onePar.BluetoothStatus = bluetoothStatusParam;
                                        break;
                                    case e_ApiId.GFW_Par_ModeTime:
                                        if (!ushort.TryParse(val, out var modeTimeParam))
                                        {
                                            continue;
                                        }
                                        onePar.ModeTime = modeTimeParam;
                                        break;
                                    case e_ApiId.GFW_Par_DiagnosticCommands:
                                        if (!ushort.TryParse(val, out var diagnosticCommandsParam))
                                        {
                                            continue;
                                        }
                                        onePar.DiagnosticCommands = diagnosticCommandsParam;
                                        break;
                                    case e_ApiId.GFW_Par_SetConfigPar:
                                        // SetConfigPar is the one uint field in this reader, so
                                        // values up to 4294967295 are kept.
                                        if (!uint.TryParse(val, out var setConfigParParam))
                                        {
                                            continue;
                                        }
                                        onePar.SetConfigPar = setConfigParParam;
                                        break;
                                    case e_ApiId.GFW_Par_HCMaster:
                                        if (!ushort.TryParse(val, out var hcMasterParam))
                                        {
                                            continue;
                                        }
                                        // GFW_Par_HCMaster is the entry the summer/winter force
                                        // overload writes for GFW01XZ, as the byte value of
                                        // e_SummerWinterMode. It is read back here and cast to
                                        // e_GFWHCMode.
                                        onePar.HCMaster = (e_GFWHCMode)hcMasterParam;
                                        break;
                                    case e_ApiId.GFW_Par_ModeOnOff:
                                        if (!ushort.TryParse(val, out var modeOnOffParam))
                                        {
                                            continue;
                                        }
                                        // GFW_Par_ModeOnOff is written as ushort text by
                                        // ForceStatusForGoogleReportState for GFW01XZ and cast to
                                        // e_GFWOnOff here.
                                        onePar.ModeOnOff = (e_GFWOnOff)modeOnOffParam;
                                        break;
                                    case e_ApiId.GFW_Par_ModeManAuto:
                                        if (!ushort.TryParse(val, out var modeManAutoParam))
                                        {
                                            continue;
                                        }
                                        // ModeManAuto stays a plain ushort with no enum cast.
                                        onePar.ModeManAuto = modeManAutoParam;
                                        break;
                                    case e_ApiId.GFW_Par_ModeManual:
                                        if (!ushort.TryParse(val, out var modeManualParam))
                                        {
                                            continue;
                                        }
                                        onePar.ModeManual = (e_GFWFasce)modeManualParam;
                                        break;
                                    case e_ApiId.GFW_Par_SpGlobalComfortH:
                                        // The global, user and delta setpoints are all signed
                                        // shorts and are parsed the same way. "-20" is kept as
                                        // -20.
                                        if (!short.TryParse(val, out var spGlobalComfortHParam))
                                        {
                                            continue;
                                        }
                                        onePar.SpGlobalComfortH = spGlobalComfortHParam;
                                        break;
                                    case e_ApiId.GFW_Par_SpGlobalComfortC:
                                        if (!short.TryParse(val, out var spGlobalComfortCParam))
                                        {
                                            continue;
                                        }
                                        onePar.SpGlobalComfortC = spGlobalComfortCParam;
                                        break;
                                    case e_ApiId.GFW_Par_SpGlobalEconomyH:
                                        if (!short.TryParse(val, out var spGlobalEconomyHParam))
                                        {
                                            continue;
                                        }
                                        onePar.SpGlobalEconomyH = spGlobalEconomyHParam;
                                        break;
                                    case e_ApiId.GFW_Par_SpGlobalEconomyC:
                                        if (!short.TryParse(val, out var spGlobalEconomyCParam))
                                        {
                                            continue;
                                        }
                                        onePar.SpGlobalEconomyC = spGlobalEconomyCParam;
                                        break;
                                    case e_ApiId.GFW_Par_SpUserComfortH:
                                        if (!short.TryParse(val, out var spUserComfortHParam))
                                        {
                                            continue;
                                        }
                                        onePar.SpUserComfortH = spUserComfortHParam;
                                        break;
                                    case e_ApiId.GFW_Par_SpUserComfortC:
                                        if (!short.TryParse(val, out var spUserComfortCParam))
                                        {
                                            continue;
                                        }
                                        onePar.SpUserComfortC = spUserComfortCParam;
                                        break;
                                    case e_ApiId.GFW_Par_SpUserEconomyH:
                                        if (!short.TryParse(val, out var spUserEconomyHParam))
                                        {
                                            continue;
                                        }
                                        onePar.SpUserEconomyH = spUserEconomyHParam;
                                        break;
                                    case e_ApiId.GFW_Par_SpUserEconomyC:
                                        if (!short.TryParse(val, out var spUserEconomyCParam))
                                        {
                                            continue;
                                        }
                                        onePar.SpUserEconomyC = spUserEconomyCParam;
                                        break;
                                    case e_ApiId.GFW_Par_SpDeltaComfortH:
                                        if (!short.TryParse(val, out var spDeltaComfortHParam))
                                        {
                                            continue;
                                        }
                                        onePar.SpDeltaComfortH = spDeltaComfortHParam;
                                        break;
                                    case e_ApiId.GFW_Par_SpDeltaComfortC:
                                        if (!short.TryParse(val, out var spDeltaComfortCParam))
                                        {
                                            continue;
                                        }
                                        onePar.SpDeltaComfortC = spDeltaComfortCParam;
                                        break;
                                    case e_ApiId.GFW_Par_SpDeltaEconomyH:
                                        if (!short.TryParse(val, out var spDeltaEconomyHParam))
                                        {
                                            continue;
                                        }
                                        onePar.SpDeltaEconomyH = spDeltaEconomyHParam;
                                        break;
                                    case e_ApiId.GFW_Par_SpDeltaEconomyC:
                                        if (!short.TryParse(val, out var spDeltaEconomyCParam))
                                        {
                                            continue;
                                        }
                                        onePar.SpDeltaEconomyC = spDeltaEconomyCParam;
                                        break;
                                    case e_ApiId.GFW_Par_FanSetGlobalComfortH:
                                        // The fan set values are ushorts, one for each comfort or
                                        // economy and heat or cool combination.
                                        if (!ushort.TryParse(val, out var fanSetGlobalComfortHParam))
                                        {
                                            continue;
                                        }
                                        onePar.FanSetGlobalComfortH = fanSetGlobalComfortHParam;
                                        break;
                                    case e_ApiId.GFW_Par_FanSetGlobalComfortC:
                                        if (!ushort.TryParse(val, out var fanSetGlobalComfortCParam))
                                        {
                                            continue;
                                        }
                                        onePar.FanSetGlobalComfortC = fanSetGlobalComfortCParam;
                                        break;
                                    case e_ApiId.GFW_Par_FanSetGlobalEconomyH:
                                        if (!ushort.TryParse(val, out var fanSetGlobalEconomyHParam))
                                        {
                                            continue;
                                        }
                                        onePar.FanSetGlobalEconomyH = fanSetGlobalEconomyHParam;
                                        break;
                                    case e_ApiId.GFW_Par_FanSetGlobalEconomyC:
                                        if (!ushort.TryParse(val, out var fanSetGlobalEconomyCParam))
                                        {
                                            continue;
                                        }
                                        onePar.FanSetGlobalEconomyC = fanSetGlobalEconomyCParam;
                                        break;
                                    case e_ApiId.GFW_Par_FanSetUserComfortH:
                                        if (!ushort.TryParse(val, out var fanSetUserComfortHParam))
                                        {
                                            continue;
                                        }
                                        onePar.FanSetUserComfortH = fanSetUserComfortHParam;
                                        break;
                                    case e_ApiId.GFW_Par_FanSetUserComfortC:
                                        if (!ushort.TryParse(val, out var fanSetUserComfortCParam))
                                        {
                                            continue;
                                        }
                                        onePar.FanSetUserComfortC = fanSetUserComfortCParam;
                                        break;
                                    case e_ApiId.GFW_Par_FanSetUserEconomyH:
                                        if (!ushort.TryParse(val, out var fanSetUserEconomyHParam))
                                        {
                                            continue;
                                        }
                                        onePar.FanSetUserEconomyH = fanSetUserEconomyHParam;
                                        break;
                                    case e_ApiId.GFW_Par_FanSetUserEconomyC:
                                        if (!ushort.TryParse(val, out var fanSetUserEconomyCParam))
                                        {
                                            continue;
                                        }
                                        onePar.FanSetUserEconomyC = fanSetUserEconomyCParam;
                                        break;
                                    case e_ApiId.GFW_Par_DisplayMode:
                                        // DisplayMode, KeyLock, ParameterShow, Time12_24h and
                                        // FirstDayOfWeek are stored as raw ushorts with no enum
                                        // cast.
                                        if (!ushort.TryParse(val, out var displayModeParam))
                                        {
                                            continue;
                                        }
                                        onePar.DisplayMode = displayModeParam;
                                        break;
                                    case e_ApiId.GFW_Par_KeyLock:
                                        if (!ushort.TryParse(val, out var keyLockParam))
                                        {
                                            continue;
                                        }
                                        onePar.KeyLock = keyLockParam;
                                        break;
                                    case e_ApiId.GFW_Par_ParameterShow:
                                        if (!ushort.TryParse(val, out var parameterShowParam))
                                        {
                                            continue;
                                        }
                                        onePar.ParameterShow = parameterShowParam;
                                        break;
                                    case e_ApiId.GFW_Par_Time12_24h:
                                        if (!ushort.TryParse(val, out var time12_24hParam))
                                        {
                                            continue;
                                        }
                                        onePar.Time12_24h = time12_24hParam;
                                        break;
                                    case e_ApiId.GFW_Par_First_Day_of_Week:
                                        if (!ushort.TryParse(val, out var firstDayOfWeekParam))
                                        {
                                            continue;
                                        }
                                        onePar.FirstDayOfWeek = firstDayOfWeekParam;
                                        break;

                                    case e_ApiId.GFW_Par_TimeprogH:
                                        // The heating time program has the 168-byte, 224-character
                                        // Base64 layout of the thermostat schedules.
                                        var tpHeatB64 = new byte[168];
                                        try
                                        {
                                            tpHeatB64 = System.Convert.FromBase64String(val);
                                        }
                                        catch
                                        {

                                        }
                                        finally
                                        {
                                            // A wrong decoded length is logged and replaced by 168
                                            // zero bytes. A decoding failure keeps the pre-sized
                                            // zeros silently.
                                            if (tpHeatB64?.Length != 168)
                                            {
                                                Logger.W("APIGWRT.ToParams: No winter schedule received. Length=" + (tpHeatB64?.Length).ToString());
                                                tpHeatB64 = new byte[168];
                                            }
                                        }
                                        onePar.TimeprogH = tpHeatB64;
                                        break;
                                    case e_ApiId.GFW_Par_TimeprogC:
                                        // The cooling time program follows the same 168-byte rule.
                                        var tpCoolB64 = new byte[168];
                                        try
                                        {
                                            tpCoolB64 = System.Convert.FromBase64String(val);
                                        }
                                        catch
                                        {

                                        }
                                        finally
                                        {
                                            if (tpCoolB64?.Length != 168)
                                            {
                                                Logger.W("APIGWRT.ToParams: No summer schedule received. Length=" + (tpCoolB64?.Length).ToString());
                                                tpCoolB64 = new byte[168];
                                            }
                                        }
                                        onePar.TimeprogC = tpCoolB64;
                                        break;

                                    case e_ApiId.GFW_Par_ParameterU:
                                        // The four parameter tables U, P, C and M are 512 bytes
                                        // each. That is 684 Base64 characters: 170 full groups for
                                        // 510 bytes plus one group for the last 2 bytes, ending in
                                        // a single '='.
                                        var parUb64 = new byte[512];
                                        try
                                        {
                                            parUb64 = System.Convert.FromBase64String(val);
                                        }
                                        catch
                                        {

                                        }
                                        finally
                                        {
                                            // Any other decoded length is logged with its value
                                            // and replaced by 512 zero bytes, so ParameterU is
                                            // always 512 bytes long.
                                            if (parUb64?.Length != 512)
                                            {
                                                Logger.W("APIGWRT.ToParams: No parU received. Length=" + (parUb64?.Length).ToString());
                                                parUb64 = new byte[512];
                                            }
                                        }
                                        onePar.ParameterU = parUb64;
                                        break;
                                    case e_ApiId.GFW_Par_ParameterP:
                                        // ParameterP follows the same 512-byte rule as ParameterU.
                                        var parPb64 = new byte[512];
                                        try
                                        {
                                            parPb64 = System.Convert.FromBase64String(val);
                                        }
                                        catch
                                        {

                                        }
                                        finally
                                        {
                                            if (parPb64?.Length != 512)
                                            {
                                                Logger.W("APIGWRT.ToParams: No parP received. Length=" + (parPb64?.Length).ToString());
                                                parPb64 = new byte[512];
                                            }
                                        }
                                        onePar.ParameterP = parPb64;
                                        break;
                                    case e_ApiId.GFW_Par_ParameterC:
                                        // ParameterC follows the same 512-byte rule.
                                        var parCb64 = new byte[512];
                                        try
                                        {
                                            parCb64 = System.Convert.FromBase64String(val);
                                        }
                                        catch
                                        {

                                        }
                                        finally
                                        {
                                            if (parCb64?.Length != 512)
                                            {
                                                Logger.W("APIGWRT.ToParams: No parC received. Length=" + (parCb64?.Length).ToString());
                                                parCb64 = new byte[512];
                                            }
                                        }
                                        onePar.ParameterC = parCb64;
                                        break;
                                    case e_ApiId.GFW_Par_ParameterM:
                                        // ParameterM follows the same 512-byte rule.
                                        var parMb64 = new byte[512];
                                        try
                                        {
                                            parMb64 = System.Convert.FromBase64String(val);
                                        }
                                        catch
                                        {

                                        }
                                        finally
                                        {
                                            if (parMb64?.Length != 512)
                                            {
                                                Logger.W("APIGWRT.ToParams: No parM received. Length=" + (parMb64?.Length).ToString());
                                                parMb64 = new byte[512];
                                            }
                                        }
                                        onePar.ParameterM = parMb64;
                                        break;

                                    case e_ApiId.GFW_Par_AnalogOutFan:
                                        // AnalogOutFan is a plain ushort, like the heat and cool
                                        // analog outputs.
                                        if (!ushort.TryParse(val, out var AnalogOutFanParam))
                                        {
                                            continue;
                                        }
                                        onePar.AnalogOutFan = AnalogOutFanParam;
                                        break;

                                    default:
                                        // Unknown parameter ids are logged, and the record is
                                        // still added.
                                        Logger.E("APIGWRTStatus: unexpected paramters API ID " + key.ToString());
                                        break;
                                }
                            }
                            // One GFWParameters per device number with a non-empty value map.
                            retVal.Add(thNo, onePar);
                        }
                    }

                }
            }
            return retVal;
        }

        #endregion GFW
        #region Google Report State

        /// <summary>
        /// Overwrites the on/off entry of one device in place, choosing the API id by device type,
        /// so later readers see the new value. Everything runs inside a try, so failures, including
        /// unsupported device types, are logged and never reach the caller.
        /// </summary>
        public static void ForceStatusForGoogleReportState(this ApiGatewayRealTimeStatus agrts, e_DevId devId, byte devNum, ushort onoff)
        {
            try
            {
                switch (devId)
                {
                    case e_DevId.DTD_THERMO:
                        // DTD_THERMO keeps on/off under GG_OnOff in the parameters map, which
                        // ToDTDParameters reads back. For example, onoff 1 is stored as "1".
                        agrts.parameters[devId][devNum][e_ApiId.GG_OnOff] = onoff.ToString();
                        break;
                    // Both chrono device types share the WT API ids, which ToWTParameters reads
                    // when called with either type.
                    case e_DevId.GIW01MR_CHRONO:
                    case e_DevId.GCW03MR_CHRONO:
                        agrts.parameters[devId][devNum][e_ApiId.OnOff] = onoff.ToString();
                        break;
                    case e_DevId.GS001M_RELE:
                        // Relays store on/off under SW_Status, the field ToGSReleParameters
                        // parses.
                        agrts.parameters[devId][devNum][e_ApiId.SW_Status] = onoff.ToString();
                        break;
                    case e_DevId.GFW01XZ:
                        // GFW01XZ uses GFW_Par_ModeOnOff, which ToGFWParameters casts to
                        // e_GFWOnOff.
                        agrts.parameters[devId][devNum][e_ApiId.GFW_Par_ModeOnOff] = onoff.ToString();
                        break;

                    default:
                        // This throw lands in the catch below. An unsupported device type
                        // therefore produces one log entry and leaves the status unchanged.
                        throw new Exception("google.Force status not supported for devId=" + devId.ToString() + " on "
                            + onoff.ToString());
                }
            }
            catch (Exception exc)
            {
                // The two outer lookups need existing entries for devId and devNum. A missing one,
                // or a null status or parameters map, throws into this catch and nothing is
                // written.
                Logger.E(exc, "Can't force devid=" + devId.ToString() + " devnum=" + devNum.ToString() + " to onooff " + onoff.ToString());
            }
        }
        /// <summary>
        /// Overload taking e_SummerWinterMode. The mode is cast to byte and written as decimal
        /// text, so a mode with value 1 becomes "1" whichever device type receives it.
        /// </summary>
        public static void ForceStatusForGoogleReportState(this ApiGatewayRealTimeStatus agrts, e_DevId devId, byte devNum, e_SummerWinterMode sumWint)
        {
            try
            {
                switch (devId)
                {
                    case e_DevId.DTD_THERMO:
                        // DTD_THERMO stores the mode under GG_SummerWinter, which ToDTDParameters
                        // reads as ushort.
                        agrts.parameters[devId][devNum][e_ApiId.GG_SummerWinter] = ((byte)sumWint).ToString();
                        break;
                    case e_DevId.GIW01MR_CHRONO:
                    case e_DevId.GCW03MR_CHRONO:
                        // The chrono types store it under SummerWinter, which ToWTParameters
                        // reads.
                        agrts.parameters[devId][devNum][e_ApiId.SummerWinter] = ((byte)sumWint).ToString();
                        break;
                    case e_DevId.GFW01XZ:
                        // GFW01XZ stores the mode under GFW_Par_HCMaster, which the reader casts
                        // to e_GFWHCMode, so the byte value must match between the two enums.
                        agrts.parameters[devId][devNum][e_ApiId.GFW_Par_HCMaster] = ((byte)sumWint).ToString();
                        break;
                    default:
                        // Relays and any other type have no summer/winter entry here. The
                        // exception is caught and logged below.
                        throw new Exception("google.Force status not supported for devId=" + devId.ToString() + " on "
                            + sumWint.ToString());
                }
            }
            catch (Exception exc)
            {
                // The log line names the device, its number and the requested mode, and no entry
                // is changed.
                Logger.E(exc, "Can't force devid=" + devId.ToString() + " devnum=" + devNum.ToString() + " to summerWinter " + sumWint.ToString());
            }
        }
        /// <summary>
        /// Writes the functioning value for the thermostat types, following the same try-and-log
        /// pattern as the other force methods.
        /// </summary>
        public static void ForceStatusForGoogleReportStateFunctioning(this ApiGatewayRealTimeStatus agrts, e_DevId devId, byte devNum, ushort funct)
        {
            try
            {
                switch (devId)
                {
                    case e_DevId.DTD_THERMO:
                        // DTD_THERMO writes GG_Functioning, which ToDTDParameters parses as
                        // ushort.
                        agrts.parameters[devId][devNum][e_ApiId.GG_Functioning] = funct.ToString();
                        break;
                    case e_DevId.GIW01MR_CHRONO:
                    case e_DevId.GCW03MR_CHRONO:
                        // The chrono types write Functioning, which ToWTParameters parses.
                        agrts.parameters[devId][devNum][e_ApiId.Functioning] = funct.ToString();
                        break;
                    case e_DevId.GFW01XZ:
                        agrts.parameters[devId][devNum][e_ApiId.GFW_Par_ModeManAuto] = 0.ToString();
                        throw new NotSupportedException("GFW FUNCTIONING NOT IMPLEMENTED");
                    default:
                        // An unsupported type throws into the catch, which logs it and changes
                        // nothing.
                        throw new Exception("google.Force status not supported for devId=" + devId.ToString() + " on funct=" + funct.ToString());

                }
            }
            catch (Exception exc)
            {
                // Every failure ends here, so callers get no signal beyond the log entry.
                Logger.E(exc, "Can't force devid=" + devId.ToString() + " devnum=" + devNum.ToString() + " to functioning " + funct.ToString());
            }
        }
        /// <summary>
        /// Writes a setpoint as short text. For the thermostat types it goes to the measures map,
        /// not parameters, because the current setpoint is read by the measure readers.
        /// </summary>
        public static void ForceStatusForGoogleReportStateSetPoint(this ApiGatewayRealTimeStatus agrts, e_DevId devId, byte devNum, short sp)
        {
            try
            {
                switch (devId)
                {
                    case e_DevId.DTD_THERMO:
                        // DTD_THERMO writes GG_SetPointCurrent in measures, which ToDTDMeasures
                        // passes to ValueToShort. For example, -5 is stored as "-5".
                        agrts.measures[devId][devNum][e_ApiId.GG_SetPointCurrent] = sp.ToString();

                        break;
                    case e_DevId.GIW01MR_CHRONO:
                    case e_DevId.GCW03MR_CHRONO:
                        // The chrono types write SetPointCurrent in measures, which ToWTMeasures
                        // reads.
                        agrts.measures[devId][devNum][e_ApiId.SetPointCurrent] = sp.ToString();
                        break;
                    case e_DevId.GFW01XZ:
                        // GFW keeps the current setpoint in both maps, so both are written,
                        // parameters first and then measures. If the measures lookup fails after
                        // the first write, the parameters value stays changed and the failure is
                        // logged.
                        agrts.parameters[devId][devNum][e_ApiId.GFW_Par_SetpointCurrent] = sp.ToString();
                        agrts.measures[devId][devNum][e_ApiId.GFW_Meas_SetPointCurr] = sp.ToString();
                        break;

                    default:
                        // Any other device type throws, and the catch logs the setpoint that was
                        // asked for.
                        throw new Exception("google.Force status not supported for devId=" + devId.ToString() + " on sp="
                            + sp.ToString());
                }
            }
            catch (Exception exc)
            {
                // The catch stops any lookup failure or unsupported type from reaching the caller.
                Logger.E(exc, "Can't force devid=" + devId.ToString() + " devnum=" + devNum.ToString() + " to setpoint " + sp.ToString());
            }
        }
        #endregion Google Report State
    }
}
