/*
 * Holds one gateway's real-time snapshot of measures and parameters, keyed by device type, then
 * device number, then API id. From that snapshot it works out whether a device has complete data,
 * the device's latest timestamp and whether it counts as online. ApiComplete gates both timestamp
 * readers, TimestampLatestUTCSeconds combines their results, and ToUtcNow and DeviceCloudCheck
 * build on that combined value. The Volatile* and IdToken properties are ignored by both
 * System.Text.Json and Newtonsoft, so they carry only in-process context. Exceptions are logged
 * and turned into false, zero, DateTime.MinValue or Offline instead of being rethrown.
 */
#nullable disable
using ApiService.Extensions;
using ApiService.Utility;
using static ApiService.Models.DataStructs;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using MITEVEX.Utility.Core;

namespace ApiService.Models
{
    public sealed class ApiGatewayRealTimeStatus
    {
        /// <summary>
        /// Raw measure strings, nested as device type, then device number, then API id. A null
        /// dictionary or a missing entry makes HasMeasures and ApiComplete report false.
        /// </summary>
        public Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ApiId, string>>> measures;
        /// <summary>
        /// Same nesting for parameters. Every device type that ApiComplete supports needs a
        /// non-empty entry here.
        /// </summary>
        public Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ApiId, string>>> parameters;
        /// <summary>
        /// Neither serializer writes these, so a serialize and deserialize round trip loses them
        /// and the holder must set them again. DeviceCloudCheck prefixes its log lines with
        /// VolatileGatewayMac.
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string VolatileGatewayMac { get; set; }
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public e_DevId VolatileDeviceId { get; set; }
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public byte VolatileDeviceNumber { get; set; }

        public string GMac { get; set; }

        /// <summary>
        /// A null measures dictionary gives false, because the null-conditional result is compared
        /// to true. Otherwise the device type and number must both exist and hold at least one
        /// entry.
        /// </summary>
        public bool HasMeasures(e_DevId devId, byte devN)
        {
            return measures?.ContainsKey(devId) == true &&
                   measures[devId].ContainsKey(devN) &&
                   measures[devId][devN].Count > 0;
        }

        /// <summary>
        /// Applies the same three checks as HasMeasures, but to parameters.
        /// </summary>
        public bool HasParams(e_DevId devId, byte devN)
        {
            return parameters?.ContainsKey(devId) == true &&
                   parameters[devId].ContainsKey(devN) &&
                   parameters[devId][devN].Count > 0;
        }

        public string result { get; set; }
        public string error { get; set; }

        /// <summary>
        /// Returns DateTime.MinValue when no combined timestamp exists or the conversion throws, so
        /// callers must test for MinValue rather than for an exception.
        /// </summary>
        public DateTime ToUtcNow(e_DevId devId, byte devNum)
        {
            try
            {
                if (TimestampLatestUTCSeconds(devId, devNum, out uint secs))
                {
                    return MITEVEX.Utility.Core.Utility.DateTimeFromSNTP(secs);
                }
            }
            catch (Exception ex)
            {
                Logger.E("APIGWRT: No measures or no params received", ex);
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Convenience overload that discards the timezone offset.
        /// </summary>
        public bool TimestampLatestUTCSeconds(e_DevId devId, byte devNum, out uint timestamp)
        {
            return TimestampLatestUTCSeconds(devId, devNum, out timestamp, out int timezoneOffset);
        }

        /// <summary>
        /// Succeeds only when both the parameters and measures timestamps are read, and returns the
        /// later one. For example, parameters 1000 and measures 1200 give 1200. For switch, relay,
        /// controller and beagle the measures timestamp is 0, so the parameters timestamp always
        /// wins. The timezone offset always comes from parameters.
        /// </summary>
        public bool TimestampLatestUTCSeconds(e_DevId devId, byte devNum, out uint timestamp, out int timezoneOffset)
        {
            try
            {
                // Because && short-circuits, the measures reader runs only after the parameters
                // read has succeeded.
                if (TimestampLatestParametersUTCSeconds(devId, devNum, out uint tsp, out int tzo, out _) &&
                    TimestampLatestMeasuresUTCSeconds(devId, devNum, out uint tsm))
                {
                    timestamp = tsm > tsp ? tsm : tsp;
                    timezoneOffset = tzo;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.E("APIGWRT: No measures or no params received", ex);
            }

            timestamp = 0;
            timezoneOffset = 0;
            return false;
        }

        /// <summary>
        /// Returns Offline when the device has no combined timestamp; otherwise the result depends
        /// on how old that timestamp is against the SNTP clock.
        /// </summary>
        public e_OnlineCloudStatus DeviceCloudCheck(e_DevId devId, byte devN)
        {
            bool gotNow = true;
            // If SNTP fails, the age check is skipped, so any device that has a timestamp is
            // reported Online.
            if (!SNTPProvider.SNTPCurrentTimestampUnixSeconds(out uint secs))
            {
                Logger.E($"{VolatileGatewayMac}>> Can't get SNTP from server");
                gotNow = false;
            }

            bool gotT = TimestampLatestUTCSeconds(devId, devN, out uint tsd);
            if (!gotT)
                return e_OnlineCloudStatus.Offline;

            if (gotNow)
            {
                // A device timestamp ahead of the server clock is clamped to 0 instead of wrapping
                // the unsigned subtraction. For example, secs=5000 and tsd=4400 give 600, which is
                // Online; tsd=4300 gives 700, which is over 660 and so Offline.
                uint diff = (uint)(secs > tsd ? secs - tsd : 0);
                Logger.D($"{VolatileGatewayMac}>> status delay = {secs} - {tsd} = {diff} seconds. Got latest time={gotT}");
                if (diff > 660)
                    return e_OnlineCloudStatus.Offline;
                return e_OnlineCloudStatus.Online;
            }
            return e_OnlineCloudStatus.Online;
        }

        /// <summary>
        /// Thermostat, chrono and GFW01XZ types need both measures and parameters. Controller,
        /// switch, relay and beagle types need parameters only. Any other type returns false, so
        /// both timestamp readers fail for it.
        /// </summary>
        public bool ApiComplete(e_DevId devId, byte devN)
        {
            switch (devId)
            {
                case e_DevId.DTD_THERMO:
                case e_DevId.GIW01MR_CHRONO:
                case e_DevId.GCW03MR_CHRONO:
                case e_DevId.GFW01XZ:
                    return measures != null &&
                           measures.ContainsKey(devId) &&
                           measures[devId].ContainsKey(devN) &&
                           measures[devId][devN].Count > 0 &&
                           parameters != null &&
                           parameters.ContainsKey(devId) &&
                           parameters[devId].ContainsKey(devN) &&
                           parameters[devId][devN].Count > 0;
                case e_DevId.GG0315_CONTROLLER:
                case e_DevId.GS001M_SWITCH:
                case e_DevId.GS001M_RELE:
                case e_DevId.GDMBX1R_BEAGLE:
                    return parameters != null &&
                           parameters.ContainsKey(devId) &&
                           parameters[devId].ContainsKey(devN) &&
                           parameters[devId][devN].Count > 0;
            }

            return false;
        }

        /// <summary>
        /// Converts the device type's measures and indexes the result by devNum. An exception
        /// thrown there, for example by a missing number, is logged and the method returns false.
        /// </summary>
        public bool TimestampLatestMeasuresUTCSeconds(e_DevId devId, byte devNum, out uint timestamp)
        {
            try
            {
                if (ApiComplete(devId, devNum))
                {
                    switch (devId)
                    {
                        case e_DevId.GIW01MR_CHRONO:
                        case e_DevId.GCW03MR_CHRONO:
                            timestamp = this.ToWTMeasures(devId)[devNum].Timestamp;
                            return true;
                        case e_DevId.GFW01XZ:
                            timestamp = this.ToGFWMeasures()[devNum].Timestamp;
                            return true;
                        case e_DevId.DTD_THERMO:
                            timestamp = this.ToDTDMeasures()[devNum].Timestamp;
                            return true;
                        case e_DevId.GS001M_SWITCH:
                        case e_DevId.GS001M_RELE:
                        case e_DevId.GG0315_CONTROLLER:
                        case e_DevId.GDMBX1R_BEAGLE:
                            // Parameter-only types succeed with 0, so the max taken in
                            // TimestampLatestUTCSeconds falls back to the parameters timestamp.
                            timestamp = 0;
                            return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.E("APIGWRT: No measures received", ex);
            }

            timestamp = 0;
            return false;
        }

        /// <summary>
        /// Returns the parameters timestamp, timezone offset and last command id after the same
        /// ApiComplete gate. Unhandled types and failed dependencies fall through to zeros and
        /// false.
        /// </summary>
        public bool TimestampLatestParametersUTCSeconds(e_DevId devId, byte devNum, out uint timestamp, out int timezoneOffset, out byte lastCommandId)
        {
            try
            {
                if (ApiComplete(devId, devNum))
                {
                    switch (devId)
                    {
                        case e_DevId.GIW01MR_CHRONO:
                        case e_DevId.GCW03MR_CHRONO:
                            {
                                var list = this.ToWTParameters(devId);
                                timestamp = list[devNum].Timestamp;
                                timezoneOffset = list[devNum].TimeZoneOffset;
                                lastCommandId = list[devNum].LastCommandId;
                                return true;
                            }
                        case e_DevId.GS001M_SWITCH:
                            {
                                var list = this.ToGSMainParameters();
                                timestamp = list[devNum].Timestamp;
                                timezoneOffset = list[devNum].TimeZoneOffset;
                                lastCommandId = list[devNum].LastCommandId;
                                return true;
                            }
                        // The relay takes its timestamp from its own entry, but its timezone and
                        // last command id from switch number 1. If switch 1 is incomplete, the
                        // break leads to false.
                        case e_DevId.GS001M_RELE:
                            {
                                if (ApiComplete(e_DevId.GS001M_SWITCH, 1))
                                {
                                    var mains = this.ToGSMainParameters();
                                    timezoneOffset = mains[1].TimeZoneOffset;
                                    lastCommandId = mains[1].LastCommandId;

                                    var reles = this.ToGSReleParameters();
                                    timestamp = reles[devNum].Timestamp;
                                    return true;
                                }
                                break;
                            }
                        case e_DevId.GG0315_CONTROLLER:
                            {
                                var list = this.ToGGParameters();
                                timestamp = list[devNum].Timestamp;
                                timezoneOffset = list[devNum].TimeZoneOffset;
                                lastCommandId = list[devNum].LastCommandId;
                                return true;
                            }
                        // The thermostat takes its timezone from controller number 1, and its
                        // timestamp and last command id from its own entry. It fails when
                        // controller 1 is incomplete.
                        case e_DevId.DTD_THERMO:
                            {
                                if (ApiComplete(e_DevId.GG0315_CONTROLLER, 1))
                                {
                                    var gggateways = this.ToGGParameters();
                                    timezoneOffset = gggateways[1].TimeZoneOffset;

                                    var list = this.ToDTDParameters();
                                    timestamp = list[devNum].Timestamp;
                                    lastCommandId = list[devNum].LastCommandId;
                                    return true;
                                }
                                break;
                            }
                        case e_DevId.GDMBX1R_BEAGLE:
                            {
                                var list = this.ToBeagleParameters();
                                timestamp = list[devNum].Timestamp;
                                timezoneOffset = list[devNum].TimeZoneOffset;
                                lastCommandId = list[devNum].LastCommandId;
                                return true;
                            }
                        case e_DevId.GFW01XZ:
                            {
                                var list = this.ToGFWParameters();
                                timestamp = list[devNum].Timestamp;
                                timezoneOffset = list[devNum].TimeZoneOffset;
                                // The explicit cast narrows this device's last command id to byte.
                                lastCommandId = (byte)list[devNum].LastCommandId;
                                return true;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.E("APIGWRT: No parameters received", ex);
            }

            timestamp = 0;
            timezoneOffset = 0;
            lastCommandId = 0;
            return false;
        }

        /// <summary>
        /// Reports only the number of device types in each dictionary; a null dictionary prints an
        /// empty count. Output starts with ", ", e.g. ", measures(devices)=2, params(devices)=1".
        /// </summary>
        public override string ToString()
        {
            string ret = "";
            ret += ", measures(devices)=" + measures?.Count;
            ret += ", params(devices)=" + parameters?.Count;
            return ret;
        }

        /// <summary>
        /// The setter is internal, so only code in this assembly assigns it, and neither serializer
        /// writes it.
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string IdToken { get; internal set; }
    }
}
