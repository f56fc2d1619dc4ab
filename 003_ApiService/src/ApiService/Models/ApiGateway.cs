/*
 * Holds gateway records and the historical measures returned for a gateway, in a shape ready for
 * serialization. ApiGateway lowercases MAC addresses. It keeps a display group that falls back to
 * a default name, and builds a composite key through ApiUtility. ApiGatewayHistoryStatus indexes
 * raw samples by device id, device number, control id and timestamp. Its methods fill gaps, filter
 * and scale temperatures, and turn several kinds of output samples into one 0/250 scale, each
 * returning sorted sequences. Most readers catch lookup failures, log them, and return null or an
 * empty result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using MITEVEX.Utility.Core;
using ApiService.Utility;
using System.Text.Json.Serialization;

namespace ApiService.Models
{
    public sealed class ApiGateway
    {
        private string _MacAddress;
        private string _Group;
        private string _GroupVolatile;
        public string id { get; set; }
        /// <summary>
        /// Lowercases any non-null value on assignment, so values written in mixed case are stored
        /// and compared in lowercase. Null is stored as null.
        /// </summary>
        public string mac_address
        {
            get => _MacAddress;
            set
            {
                if (value != null)
                    value = value.ToLowerInvariant();
                _MacAddress = value;
            }
        }
        public string name { get; set; }
        /// <summary>
        /// Every assignment also sets GroupVolatile. That is how an empty or null group picks up
        /// the default name while this property keeps the raw value.
        /// </summary>
        public string group
        {
            get => _Group;
            set
            {
                _Group = value;
                GroupVolatile = value;
            }
        }
        public string subgroup { get; set; }     //subgroup can be null while group will be returned with the string (incomplete) meaning no subgroup defined
        public e_DevId type { get; set; }
        public byte number { get; set; }
        public e_DeviceRight rights { get; set; }
        public string timezone { get; set; }
        public string result { get; set; }
        public string error { get; set; }
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string IdToken { get; internal set; }

        /// <summary>
        /// Not serialized. Null or empty input is replaced by ApiUtility.GetHomeIncompleteName(),
        /// so readers of this property never get an empty group.
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string GroupVolatile
        {
            get => _GroupVolatile;
            set => _GroupVolatile = string.IsNullOrEmpty(value) ? ApiUtility.GetHomeIncompleteName() : value;
        }

        public string raw_data { get; set; }
        public int online { get; set; }
        public int number_of_children { get; set; }
        public int fota_status { get; set; }
        public DateTime fota_requested_at { get; set; }
        public DateTime creation_date { get; set; }
        public int fw_ver { get; set; }
        public bool preauthorize { get; set; }

        /// <summary>
        /// Read-only aliases of type, number and rights, kept out of both JSON serializers.
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public e_DevId DevId { get => type; }
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public byte DevNum { get => number; }
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public e_DeviceRight Rights { get => rights; }
        /// <summary>
        /// Computed on every read from the lowercased MAC, the device type and the number, so it
        /// follows changes to any of the three.
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string GMAC => ApiUtility.GetGMAC(mac_address, DevId, DevNum);
        /// <summary>
        /// Missing text fields print as "---". result and error are appended only when non-empty,
        /// which keeps successful entries short.
        /// </summary>
        public override string ToString()
        {
            string str = "mac=";
            str += string.IsNullOrEmpty(mac_address) ? "---" : mac_address;
            str += ", name=" + (string.IsNullOrEmpty(name) ? "---" : name);
            str += ", group=" + (string.IsNullOrEmpty(group) ? "---" : group);
            str += ", type=" + type.ToString();
            str += ", num=" + number.ToString();
            str += ", rights=" + rights.ToString();
            str += ", timezone=" + (string.IsNullOrEmpty(timezone) ? "---" : timezone);
            if (!string.IsNullOrEmpty(result))
                str += ", result=" + result;
            if (!string.IsNullOrEmpty(error))
                str += ", error=" + error;
            return str;
        }
    }
    public sealed class ApiGatewayHistoryStatus
    {
        /// <summary>
        /// Nesting as the methods index it: device id byte → device number → control id → timestamp
        /// key → raw 16-bit sample.
        /// </summary>
        public Dictionary<byte, Dictionary<byte, Dictionary<uint, Dictionary<uint, ushort>>>> measures;
        public string result;
        public string error;
        public override string ToString()
        {
            string str = "measures=";
            str += measures?.Count;
            return str;
        }
        /// <summary>
        /// True when every control series of the device is empty. If the device id or number is
        /// missing, or measures is null, the exception is logged and the history counts as empty.
        /// </summary>
        public bool IsEmpty(e_DevId devId, byte devN)
        {
            try
            {
                foreach (uint controlId in measures[(byte)devId][devN].Keys)
                {
                    e_ApiId id = (e_ApiId)controlId;
                    if (measures[(byte)devId][devN][(uint)id].Keys.Count > 0)
                        return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.E("history is empty", e);
                return true;
            }
        }
        /// <summary>
        /// Rebuilds each control's series in ascending timestamp order, holding the previous value
        /// across gaps. When two neighbouring keys are more than 600 apart, every key from prev+300
        /// up to next−300 is inserted with the previous sample. For example, 1000 then 2000 adds
        /// keys 1300 through 1700, all carrying the value at 1000. A previous key of 0 is the start
        /// marker, so no fill happens before the first sample.
        /// </summary>
        public void FillMissingMeasures(e_DevId devId, byte devNum)
        {
            foreach (uint controlId in measures[(byte)devId][devNum].Keys)
            {
                Dictionary<uint, ushort> temp = new Dictionary<uint, ushort>();
                // ToOrderedAny gives the newest samples first, and Reverse turns that into
                // ascending order for the gap scan.
                var orderedMeasures = ToOrderedAny(devId, devNum, controlId).Reverse();
                KeyValuePair<uint, ushort> prev = new KeyValuePair<uint, ushort>(0, 0);
                foreach (var i in orderedMeasures)
                {
                    if (prev.Key != 0 && (i.Key - prev.Key) > 600)
                    {
                        for (uint tim = prev.Key + 300; tim <= (i.Key - 300); tim++)
                        {
                            temp.Add(tim, prev.Value);
                        }
                    }
                    temp.Add(i.Key, i.Value);
                    prev = i;
                }
                measures[(byte)devId][devNum][controlId] = temp;
            }
        }
        /// <summary>
        /// The triple lookup runs at once, so a missing key is caught here and gives null. The
        /// descending sort itself is deferred until the caller enumerates.
        /// </summary>
        public IOrderedEnumerable<KeyValuePair<uint, ushort>> ToOrderedAny(e_DevId devId, byte devNum, uint controlId)
        {
            try
            {
                var ordDict = measures[(byte)devId][devNum][controlId].OrderByDescending(x => x.Key);
                return ordDict;
            }
            catch (Exception e)
            {
                Logger.E("history temperatures ordered inverse error", e);
                return null;
            }
        }
        /// <summary>
        /// FilterTemperatures builds its dictionary eagerly, so lookup errors land in this catch. A
        /// control id it does not handle gives an empty sequence, not null.
        /// </summary>
        public IOrderedEnumerable<KeyValuePair<uint, short>> ToOrderedTemperatures(e_DevId devId, byte devNum, e_ApiId controlId)
        {
            try
            {
                return FilterTemperatures(devId, devNum, controlId).OrderBy(x => x.Key);
            }
            catch (Exception e)
            {
                Logger.E("history temperatures ordered error", e);
                return null;
            }
        }
        /// <summary>
        /// Same filtering as ToOrderedTemperatures, sorted newest first.
        /// </summary>
        public IOrderedEnumerable<KeyValuePair<uint, short>> ToOrderedInverseTemperature(e_DevId devId, byte devNum, e_ApiId controlId)
        {
            try
            {
                return FilterTemperatures(devId, devNum, controlId).OrderByDescending(x => x.Key);
            }
            catch (Exception e)
            {
                Logger.E("history temperatures ordered inverse error", e);
                return null;
            }
        }
        /// <summary>
        /// Uses FilterValues, so only flag bit 0 or proportional outputs up to 250 come through.
        /// Other control ids give an empty sequence.
        /// </summary>
        public IOrderedEnumerable<KeyValuePair<uint, ushort>> ToOrderedValues(e_DevId devId, byte devNum, e_ApiId controlId)
        {
            try
            {
                return FilterValues(devId, devNum, controlId).OrderBy(x => x.Key);
            }
            catch (Exception e)
            {
                Logger.E("history values ordered error", e);
                return null;
            }
        }
        /// <summary>
        /// Picks the first source the device has, in this order: proportional output, flags,
        /// update-1 bits, digital output. Each is mapped to a 0–250 scale. Proportional samples
        /// above 250 are dropped. For the other sources, a sample counts as on (250) when its bits
        /// are set; for example, an update-1 value of 0b0100 gives 250. If none of the sources
        /// exists, the result is an empty sequence.
        /// </summary>
        public IOrderedEnumerable<KeyValuePair<uint, ushort>> ToOrderedThermostatProportionalOutputs(e_DevId devId, byte devNum)
        {
            try
            {
                Dictionary<uint, ushort> outDict = new Dictionary<uint, ushort>();
                if (measures[(byte)devId][devNum].Keys.Contains((uint)e_ApiId.GG_OutProporzionale))
                {
                    foreach (KeyValuePair<uint, ushort> x in measures[(byte)devId][devNum][(uint)e_ApiId.GG_OutProporzionale])
                    {
                        if (x.Value <= 250)
                            outDict.Add(x.Key, x.Value);
                    }
                }
                else if (measures[(byte)devId][devNum].Keys.Contains((uint)e_ApiId.GG_Flags))
                {
                    foreach (KeyValuePair<uint, ushort> x in measures[(byte)devId][devNum][(uint)e_ApiId.GG_Flags])
                    {
                        outDict.Add(x.Key, ((x.Value & 1) == 1) ? (ushort)250 : (ushort)0);
                    }
                }
                else if (measures[(byte)devId][devNum].Keys.Contains((uint)e_ApiId.GFW_Meas_Update_1))
                {
                    foreach (KeyValuePair<uint, ushort> x in measures[(byte)devId][devNum][(uint)e_ApiId.GFW_Meas_Update_1])
                    {
                        bool siovCooling = ((x.Value & 1) == 1);
                        bool siovHeating = ((x.Value & 2) == 2);
                        bool siovEqupCooling = ((x.Value & 4) == 4);
                        bool siovEqupHeating = ((x.Value & 8) == 8);
                        outDict.Add(x.Key, (siovCooling || siovHeating || siovEqupCooling || siovEqupHeating) ? (ushort)250 : (ushort)0);
                    }
                }
                else if (measures[(byte)devId][devNum].Keys.Contains((uint)e_ApiId.GFW_Meas_DigOut))
                {
                    foreach (KeyValuePair<uint, ushort> x in measures[(byte)devId][devNum][(uint)e_ApiId.GFW_Meas_DigOut])
                    {
                        outDict.Add(x.Key, ((x.Value & 1) == 1) ? (ushort)250 : (ushort)0);
                    }
                }

                
                var ordDict = outDict.OrderBy(x => x.Key);
                return ordDict;
            }
            catch (Exception e)
            {
                Logger.E("history values ordered error", e);
                return null;
            }
        }
        /// <summary>
        /// Earliest timestamp per control id. Controls with no samples are left out. Any error
        /// gives an empty dictionary.
        /// </summary>
        public Dictionary<e_ApiId, uint> ToMinTimestamp(e_DevId devId, byte devN)
        {
            try
            {
                Dictionary<e_ApiId, uint> dict = new Dictionary<e_ApiId, uint>();
                foreach (uint controlId in measures[(byte)devId][devN].Keys)
                {
                    e_ApiId id = (e_ApiId)controlId;
                    if (measures[(byte)devId][devN][(uint)id].Values != null && measures[(byte)devId][devN][(uint)id].Values.Count > 0)
                        dict.Add(id, (uint)measures[(byte)devId][devN][(uint)id].Keys.Min());
                }
                return dict;
            }

            catch (Exception e)
            {
                Logger.E("history min timestamp error", e);
                return new Dictionary<e_ApiId, uint>();
            }
        }
        /// <summary>
        /// Latest timestamp per control id, with the same skipping and error handling as
        /// ToMinTimestamp.
        /// </summary>
        public Dictionary<e_ApiId, uint> ToMaxTimestamp(e_DevId devId, byte devN)
        {
            try
            {
                Dictionary<e_ApiId, uint> dict = new Dictionary<e_ApiId, uint>();
                foreach (uint controlId in measures[(byte)devId][devN].Keys)
                {
                    e_ApiId id = (e_ApiId)controlId;
                    if (measures[(byte)devId][devN][(uint)id].Values != null && measures[(byte)devId][devN][(uint)id].Values.Count > 0)
                        dict.Add(id, (uint)measures[(byte)devId][devN][(uint)id].Keys.Max());
                }
                return dict;
            }

            catch (Exception e)
            {
                Logger.E("history max timestamp error", e);
                return new Dictionary<e_ApiId, uint>();
            }
        }
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string IdToken { get; internal set; }

        /// <summary>
        /// The direct temperature and set-point controls keep converted values that are strictly
        /// between short.MinValue and short.MaxValue. Water temperature is scaled by 10 and keeps
        /// only values from 0 up to below short.MaxValue. Any other control id returns an empty
        /// dictionary without reading measures.
        /// </summary>
        private Dictionary<uint, short> FilterTemperatures(e_DevId devId, byte devNum, e_ApiId controlId)
        {
            Dictionary<uint, short> temp = new Dictionary<uint, short>();
            if (controlId == e_ApiId.Temperature ||
                controlId == e_ApiId.GG_Temperature ||
                controlId == e_ApiId.SetPointCurrent ||
                controlId == e_ApiId.GG_SetPointCurrent ||
                controlId == e_ApiId.GFW_Meas_Temperature ||
                controlId == e_ApiId.GFW_Meas_SetPointCurr)
            {
                foreach (KeyValuePair<uint, ushort> x in measures[(byte)devId][devNum][(uint)controlId])
                {
                    short tempConv = MITEVEX.Utility.Core.Utility.ValueToShort(x.Value);
                    if (tempConv > short.MinValue && tempConv < short.MaxValue)
                        temp.Add(x.Key, tempConv);
                }
            }
            else if (controlId == e_ApiId.GFW_Meas_TWater)
            {
                foreach (KeyValuePair<uint, ushort> x in measures[(byte)devId][devNum][(uint)controlId])
                {
                    short tempConv = (short)(MITEVEX.Utility.Core.Utility.ValueToShort(x.Value) * 10);   //water temperature is expressed in degC while standard temperatures are expressed in 0.1degC
                    if (tempConv >= 0 && tempConv < short.MaxValue)
                        temp.Add(x.Key, tempConv);
                }
            }
            return temp;
        }
        /// <summary>
        /// Flags are reduced to bit 0, so they become 0 or 1. Proportional output keeps samples up
        /// to 250. Any other control id gives an empty dictionary.
        /// </summary>
        private Dictionary<uint, ushort> FilterValues(e_DevId devId, byte devNum, e_ApiId controlId)
        {
            Dictionary<uint, ushort> temp = new Dictionary<uint, ushort>();
            if (controlId == e_ApiId.Flags || controlId == e_ApiId.GG_Flags)
            {
                foreach (KeyValuePair<uint, ushort> x in measures[(byte)devId][devNum][(uint)controlId])
                {
                    temp.Add(x.Key, (ushort)(x.Value & 1));
                }
            }
            else if (controlId == e_ApiId.GG_OutProporzionale)
            {
                foreach (KeyValuePair<uint, ushort> x in measures[(byte)devId][devNum][(uint)controlId])
                {
                    if (x.Value <= 250)
                        temp.Add(x.Key, x.Value);
                }
            }
            return temp;
        }
    }

    /// <summary>
    /// Wraps a list of gateways. ToString prints one gateway per line, and a null or empty list
    /// falls back to the type name from object.ToString.
    /// </summary>
    public sealed class ApiGatewayList
    {
        public List<ApiGateway>? list { get; set; }
        public override string ToString()
        {
            if (list != null && list.Count > 0)
            {
                string temp = "";
                foreach (var item in list)
                    temp += item.ToString() + "\n";
                return temp;
            }
            else
                return base.ToString();
        }

        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string IdToken { get; internal set; }
    }

    /// <summary>
    /// Carries a parameter payload for one gateway. The MAC is lowercased the same way as
    /// ApiGateway.mac_address.
    /// </summary>
    public sealed class ApiGatewayParameters
    {
        private string _MacAddress;
        public string mac_address
        {
            get => _MacAddress;
            set
            {
                if (value != null) 
                    value = value.ToLowerInvariant(); 
                _MacAddress = value;
            }
        }
        public string type { get; set; }
        public byte number { get; set; }
        public string data { get; set; }
        public string result { get; set; }
        public override string ToString()
        {
            string str = "";
            str += "mac=" + mac_address;
            str += ", data=" + this.data;
            str += ", res=" + this.result;
            return str;
        }
    }
}
