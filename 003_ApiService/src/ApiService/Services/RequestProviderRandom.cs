/*
 * Serves made-up cloud API responses for end-user devices from in-memory state: gateway lists,
 * device details, real-time status, history and parameter publishes. Account, public IP and
 * guest-invite calls are passed to a real RequestProvider instead. The constructor fills three
 * static collections: the gateway list, a real-time status per head device built by StatusBuilder,
 * and an empty history per chrono or fancoil device built by HistoryBuilder. GetAsync and
 * PostAsync choose a branch by requested type or payload type, read or change those collections,
 * serialize a response and then parse it into TResult. Each real-time read advances the stored
 * values through StatusRandomizer, and each parameter publish decodes a binary frame into the
 * stored parameters, while the public static Random* helpers build separate structs without
 * touching the shared collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MITEVEX.Utility.Core;
using ApiService.Utility;
using ApiService.Models;
using static ApiService.Models.DataStructs;
using ApiService.Extensions;
using System.Runtime.CompilerServices;

namespace ApiService.Services
{
    /// <summary>
    /// Every collection below is static, so all instances share one gateway set, and constructing a
    /// new instance resets it for the others too.
    /// </summary>
    public sealed class RequestProviderRandom : IRequestProvider
    {
        /// <summary>
        /// When true, every simulated GET and POST first waits a random time from DELAY_MIN up to,
        /// but not including, DELAY_MAX milliseconds.
        /// </summary>
        private static readonly bool DELAY = false;
        private static readonly int DELAY_MIN = 500;
        private static readonly int DELAY_MAX = 1500;

        /// <summary>
        /// When true, PostAsync throws a RequestTimeout ApiException on about one call in ten, as
        /// if the host could not be resolved.
        /// </summary>
        private static readonly bool NO_CONNECTION = false;

        /// <summary>
        /// Stored in seconds, so 7200 goes into every timezone parameter generated below and into
        /// the Random* structs.
        /// </summary>
        private static readonly int TIMEZONE_OFFSET = 2 * 3600;    //+2
        /// <summary>
        /// Seconds added to every generated timestamp; with 0 the timestamps are simply the current
        /// time as converted by DateTimeToSNTP or the SNTP provider.
        /// </summary>
        private static readonly int TIME_DELAY = 0;

        /// <summary>
        /// Default gateways used when the constructor gets no list. Several share a MAC address and
        /// differ only by number: the controller and the three thermostats share one, and the
        /// switch and both relays share another. Lookups that take the first match therefore return
        /// whichever of them was added first.
        /// </summary>
        private static ApiGateway giw01mr_1 = new ApiGateway() { id = "1", mac_address = "aabbccddeeff", name = "Salotto", group = "Test", subgroup = "Stanza", type = e_DevId.GIW01MR_CHRONO, number = 1, timezone = "Europe/Rome" };
        private static ApiGateway gcw03mr_1 = new ApiGateway() { id = "10", mac_address = "aabb7cddeeff", name = "Salottowall", group = "Test", subgroup = "Stanza", type = e_DevId.GCW03MR_CHRONO, number = 1, timezone = "Europe/Rome" };
        private static ApiGateway gfw01xz_1 = new ApiGateway() { id = "11", mac_address = "aabb8cddeeff", name = "FanCoil", group = "Test", subgroup = "Stanza", type = e_DevId.GFW01XZ, number = 1, timezone = "Europe/Rome" };
        private static ApiGateway gg0315_1 = new ApiGateway() { id = "2", mac_address = "ababcdcdefef", name = "Accentratore", group = "Test", subgroup = "Stanza", type = e_DevId.GG0315_CONTROLLER, number = 1, timezone = "Europe/Rome" };
        private static ApiGateway thermo_1 = new ApiGateway() { id = "3", mac_address = "ababcdcdefef", name = "Camera", group = "Test", subgroup = "Stanza", type = e_DevId.DTD_THERMO, number = 1, timezone = "Europe/Rome" };
        private static ApiGateway thermo_2 = new ApiGateway() { id = "4", mac_address = "ababcdcdefef", name = "Mansarda", group = "Test", subgroup = "Stanza", type = e_DevId.DTD_THERMO, number = 2, timezone = "Europe/Rome" };
        private static ApiGateway thermo_3 = new ApiGateway() { id = "5", mac_address = "ababcdcdefef", name = "Garage", group = "Test", subgroup = "Stanza", type = e_DevId.DTD_THERMO, number = 3, timezone = "Europe/Rome" };
        private static ApiGateway switch_1 = new ApiGateway() { id = "6", mac_address = "ffeeddccbbaa", name = "Switch", group = "Test", subgroup = "Soggiorno", type = e_DevId.GS001M_SWITCH, number = 1, timezone = "Europe/Rome" };
        private static ApiGateway rele_1 = new ApiGateway() { id = "7", mac_address = "ffeeddccbbaa", name = "Relè 1", group = "Test", subgroup = "Soggiorno", type = e_DevId.GS001M_RELE, number = 1, timezone = "Europe/Rome" };
        private static ApiGateway rele_2 = new ApiGateway() { id = "8", mac_address = "ffeeddccbbaa", name = "Relè 2", group = "Test", subgroup = "Soggiorno", type = e_DevId.GS001M_RELE, number = 2, timezone = "Europe/Rome" };
        private static ApiGateway beagle_1 = new ApiGateway() { id = "9", mac_address = "001122334455", name = "Rilevatore", group = "Test", subgroup = "Cucina", type = e_DevId.GDMBX1R_BEAGLE, number = 1, timezone = "Europe/Rome" };

        /// <summary>
        /// Real provider for the request types that are not simulated; replaced on each
        /// construction.
        /// </summary>
        private static RequestProvider _RealRP;
        /// <summary>
        /// Gateways returned by the list call and searched by MAC; POST add, edit and delete change
        /// this list in place.
        /// </summary>
        private static List<ApiGateway> gw_list;
        /// <summary>
        /// Real-time status per head device, built once in the constructor and then changed in
        /// place by StatusRandomizer and PublishParamsApply.
        /// </summary>
        private static Dictionary<ApiGateway, ApiGatewayRealTimeStatus> gw_list_status;
        /// <summary>
        /// History per device, only for chrono and fancoil devices; each holds an empty measure
        /// dictionary.
        /// </summary>
        private static Dictionary<ApiGateway, ApiGatewayHistoryStatus> gw_list_history;

        /// <summary>
        /// A non-null gws is assigned by reference, so later POST add, edit and delete calls also
        /// change the caller's list.
        /// </summary>
        public RequestProviderRandom(List<ApiGateway> gws = null)
        {
            _RealRP = new RequestProvider();

            if (gws != null)
                gw_list = gws;
            else
            {
                gw_list = new List<ApiGateway>();
                gw_list.Add(giw01mr_1);
                gw_list.Add(gcw03mr_1);
                gw_list.Add(gfw01xz_1);
                gw_list.Add(gg0315_1);
                gw_list.Add(thermo_1);
                gw_list.Add(thermo_2);
                gw_list.Add(thermo_3);
                gw_list.Add(switch_1);
                gw_list.Add(rele_1);
                gw_list.Add(rele_2);
                gw_list.Add(beagle_1);
            }

            // gw_list must be assigned before this loop, because StatusBuilder scans it to collect
            // the relays under the switch and the thermostats under the controller.
            gw_list_status = new Dictionary<ApiGateway, ApiGatewayRealTimeStatus>();
            gw_list_history = new Dictionary<ApiGateway, ApiGatewayHistoryStatus>();
            foreach (var gw in gw_list)
            {
                try
                {
                    // Only head devices get a status entry; thermostats and relays appear inside
                    // the status of their controller or switch, never as keys of their own.
                    if (gw.DevId == e_DevId.GIW01MR_CHRONO || gw.DevId == e_DevId.GCW03MR_CHRONO || gw.DevId == e_DevId.GS001M_SWITCH || gw.DevId == e_DevId.GG0315_CONTROLLER || gw.DevId == e_DevId.GDMBX1R_BEAGLE || gw.DevId == e_DevId.GFW01XZ)
                    {
                        // If Add or a builder throws, for example on a key already present, the
                        // catch below logs it and the loop goes on with the next gateway, leaving
                        // that gateway without status or history.
                        gw_list_status.Add(gw, StatusBuilder(gw.DevId, gw.DevNum));     // key unique

                        var history = HistoryBuilder(gw.DevId, gw.DevNum);
                        if (history != null)
                            gw_list_history.Add(gw, history);
                    }
                }
                catch (Exception ex)
                {
                    Logger.E(ex, "CSTR error");
                }
            }
        }

        /// <summary>
        /// Requests for ApiAccount, ApiGuestInviteList and ApiPublicIP go to the real provider
        /// unchanged; other types are answered from the static collections, and a failed MAC lookup
        /// throws ApiException with RequestTimeout.
        /// </summary>
        public async Task<TResult> GetAsync<TResult>(string uri, string token = "", bool toApiException = true, bool log = true)
        {
            if ((typeof(TResult) == typeof(ApiAccount)) || (typeof(TResult) == typeof(ApiGuestInviteList)) || (typeof(TResult) == typeof(ApiPublicIP)))
                return (await _RealRP.GetAsync<TResult>(uri, token, toApiException, log));

            string serialized = "";

            if (DELAY)
                await Task.Delay(new Random().Next(DELAY_MIN, DELAY_MAX));

            if (NO_CONNECTION && new Random().Next(1, 10) == 0)
                throw new ApiException(HttpStatusCode.RequestTimeout, "Unable to resolve host \"app.cloudservice.example\": No address associated with hostname");

            //call -> "/v2/enduser/gateways"
            if (typeof(TResult) == typeof(ApiGatewayList))
            {
                // The wrapper holds gw_list itself, so the list call reflects every add, edit and
                // delete made by earlier POSTs.
                ApiGatewayList wl = new ApiGatewayList() { list = gw_list };
                serialized = MITEVEX.Utility.Core.Utility.SerializeObject(wl);
            }
            //call -> "v2/enduser/thermo/0C70EAFF8000"
            else if (typeof(TResult) == typeof(ApiGateway) && uri.Contains(ApiConstants.API_THERMO_GET(ApiConstants.API_V2)))
            {
                // The MAC is the text after the first occurrence of the thermo path, cut to its
                // first 12 characters; for a path followed by "aabbccddeeff/realtime_status" this
                // yields "aabbccddeeff". Substring throws if fewer than 12 characters follow.
                var macaddr = uri.Substring(uri.IndexOf(ApiConstants.API_THERMO_GET(ApiConstants.API_V2))).Replace(ApiConstants.API_THERMO_GET(ApiConstants.API_V2), "");
                var mac_address = macaddr.Substring(0, 12);

                // The comparison is exact and case-sensitive, so a MAC sent in upper case does not
                // match the lower-case defaults. With the default list, "ababcdcdefef" returns the
                // controller, because it precedes the three thermostats that share that MAC.
                var gw = gw_list.FirstOrDefault(gw => gw.mac_address == mac_address);
                if (gw != null)
                    serialized = MITEVEX.Utility.Core.Utility.SerializeObject(gw);
                else
                    throw new ApiException(HttpStatusCode.RequestTimeout, "Get device failed");
            }
            //call -> "v2/enduser/thermo/0C70EAFF8000/realtime_status"
            else if (typeof(TResult) == typeof(ApiGatewayRealTimeStatus))
            {
                // The path must be present in the URI; otherwise IndexOf returns -1 and Substring
                // throws ArgumentOutOfRangeException before any lookup.
                var macaddr = uri.Substring(uri.IndexOf(ApiConstants.API_THERMO_RT_STATUS(ApiConstants.API_V2))).Replace(ApiConstants.API_THERMO_RT_STATUS(ApiConstants.API_V2), "");
                var mac_address = macaddr.Substring(0, 12);

                // RandomizeRealTime both advances the stored status and serializes it. A null
                // result means no head device has this MAC, as with a gateway added by a later
                // POST, which never gets a status entry.
                RandomizeRealTime(mac_address, out serialized);

                if (string.IsNullOrEmpty(serialized))
                    throw new ApiException(HttpStatusCode.RequestTimeout, "Real time status failed");
            }
            //call -> "v2/enduser/thermo/0C70EAFF8000/history"
            else if (typeof(TResult) == typeof(ApiGatewayHistoryStatus))
            {
                var macaddr = uri.Substring(uri.IndexOf(ApiConstants.API_THERMO_HISTORY_STATUS(ApiConstants.API_V2))).Replace(ApiConstants.API_THERMO_HISTORY_STATUS(ApiConstants.API_V2), "");
                var mac_address = macaddr.Substring(0, 12);

                // Only chrono and fancoil gateways have history entries, so any other MAC ends in
                // the exception below; the first key with a matching MAC wins.
                foreach (var gwh in gw_list_history)
                {
                    if (gwh.Key.mac_address == mac_address)
                    {
                        serialized = MITEVEX.Utility.Core.Utility.SerializeObject(gwh.Value);
                        break;
                    }
                }

                if (string.IsNullOrEmpty(serialized))
                    throw new ApiException(HttpStatusCode.RequestTimeout, "History status failed");
            }
            //call -> v2/enduser/invites
            else if (typeof(TResult) == typeof(ApiGuestInviteList))
            {
                ApiGuestInviteList invite_list = new ApiGuestInviteList() { invites = new List<ApiGuestInvite>() };
                serialized = MITEVEX.Utility.Core.Utility.SerializeObject(invite_list);
            }

            // Logs the response JSON at debug level together with the URI and this method's name
            // before it is parsed.
            RANDOM_REQ_PROV(serialized, uri);

            // The response reaches the caller by parsing the JSON text into TResult on a pool
            // thread, and ConfigureAwait(false) lets the continuation resume off the caller's
            // context.
            return await Task.Run(() =>
            {
                return MITEVEX.Utility.Core.Utility.DeserializeObject<TResult>(serialized);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Finds the first status entry whose key has this MAC, advances it with StatusRandomizer
        /// and returns that same stored object, so repeated calls build on earlier values such as
        /// the drifting temperature. Sets serialized to null and returns null when nothing matches.
        /// </summary>
        public ApiGatewayRealTimeStatus RandomizeRealTime(string mac_address, out string serialized)
        {
            foreach (var gwh in gw_list_status)
            {
                if (gwh.Key.mac_address == mac_address)
                {
                    StatusRandomizer(gwh.Key.DevId, gwh.Value);

                    serialized = MITEVEX.Utility.Core.Utility.SerializeObject(gwh.Value);
                    return gwh.Value;
                }
            }

            serialized = null;
            return null;
        }

        /// <summary>
        /// ApiAccount, ApiPublicIP and ApiGuestInvite payloads go to the real provider. Gateways,
        /// parameter publishes and beagle alarm lists are handled here by payload type, and for
        /// gateways the URI is tested for the add, edit and delete paths in that order, the first
        /// match winning.
        /// </summary>
        public async Task<TResult> PostAsync<TResult>(string uri, TResult data, string token = "", bool toApiException = true, bool log = true)
        {
            if ((typeof(TResult) == typeof(ApiAccount)) || (typeof(TResult) == typeof(ApiPublicIP)) || (typeof(TResult) == typeof(ApiGuestInvite)))
                return (await _RealRP.PostAsync<TResult>(uri, data, token, toApiException, log));

            string serialized = "";

            if (DELAY)
                await Task.Delay(new Random().Next(DELAY_MIN, DELAY_MAX));

            // Next(0, 10) returns 0 on about one call in ten, and only that call fails, and only
            // when NO_CONNECTION is set.
            if (NO_CONNECTION && new Random().Next(0, 10) == 0)
                throw new ApiException(HttpStatusCode.RequestTimeout, "Unable to resolve host \"app.cloudservice.example\": No address associated with hostname");

            //POST -> "v2/enduser/thermo" (add), "v2/enduser/thermo/0C70EAFF8000" (edit), "v2/enduser/thermo/0C70EAFF8000/delete" (delete), "v2/enduser/thermo/0C70EAFF8000/disassociate" (delete)
            if (data is ApiGateway apiGw)
            {
                //api -> "v2/enduser/thermo"
                if (uri.Contains(ApiConstants.API_THERMO_ADD(ApiConstants.API_V2)))
                {
                    // MAC addresses must be unique for an add, so a second add with a known MAC
                    // throws, even though the defaults already hold entries that share a MAC.
                    if (gw_list.FirstOrDefault(gw => gw.mac_address == apiGw.mac_address) != null)
                        throw new ApiException(HttpStatusCode.RequestTimeout, "403 This mac address already exists and is associated to the user");

                    // Only gw_list changes here; no status or history entry is created, so
                    // real-time and history reads for a newly added MAC fail unless an entry built
                    // in the constructor shares it.
                    gw_list.Add(apiGw);
                    serialized = MITEVEX.Utility.Core.Utility.SerializeObject(apiGw);
                }
                //api -> "v2/enduser/thermo/0C70EAFF8000"
                else if (uri.Contains(ApiConstants.API_THERMO_EDIT(ApiConstants.API_V2)))
                {
                    var gwfound = gw_list.FirstOrDefault(gw => gw.mac_address == apiGw.mac_address);
                    if (gwfound != null)
                    {
                        // The posted object replaces the first gateway with the same MAC and moves
                        // to the end of the list; the status and history dictionaries still hold
                        // the old object as their key.
                        gw_list.Remove(gwfound);
                        gw_list.Add(apiGw);
                        serialized = MITEVEX.Utility.Core.Utility.SerializeObject(apiGw);
                    }
                    else
                        throw new ApiException(HttpStatusCode.RequestTimeout, "Edit device failed");
                }
                //api -> "v2/enduser/thermo/0C70EAFF8000/delete"
                //api -> "v2/enduser/thermo/0C70EAFF8000/disassociate"
                else if (uri.Contains(ApiConstants.API_THERMO_DELETE(ApiConstants.API_V2)) || uri.Contains(ApiConstants.API_THERMO_DISASSOC(ApiConstants.API_V2)))
                {
                    var gwfound = gw_list.FirstOrDefault(gw => gw.mac_address == apiGw.mac_address);
                    if (gwfound != null)
                    {
                        // The removed gateway is echoed back. Its status and history entries stay,
                        // so real-time and history reads by that MAC still succeed afterwards.
                        gw_list.Remove(gwfound);
                        serialized = MITEVEX.Utility.Core.Utility.SerializeObject(gwfound);
                    }
                    else
                        throw new ApiException(HttpStatusCode.RequestTimeout, "Delete - remove device failed");
                }
            }
            else if (data is ApiGatewayParameters p)
            {
                // There is no break, so the frame is applied to every status entry whose key has
                // the posted MAC. Any match sets the reply to result "OK", and no match ends in
                // the Publish failed exception.
                foreach (var gws in gw_list_status)
                {
                    if (gws.Key.mac_address == p.mac_address)
                    {
                        // Exceptions from decoding or applying the frame, such as invalid Base64
                        // or a device missing from the status, are not caught here and leave
                        // PostAsync.
                        PublishParamsApply(p, gws.Value);
                        ApiGatewayParameters p_res = new ApiGatewayParameters() { result = "OK" };
                        serialized = MITEVEX.Utility.Core.Utility.SerializeObject(p_res);
                    }
                }

                if (string.IsNullOrEmpty(serialized))
                    throw new ApiException(HttpStatusCode.RequestTimeout, "Publish failed");
            }
            else if (data is ApiBeagleAlarmList al)
            {
                // On the alarm-list path the posted list's alarms are replaced by three fixed
                // timestamped entries; on other paths they are left as sent. In both cases result
                // becomes "OK" and the same object is echoed back.
                if (uri.Contains(ApiConstants.API_ALARM_LIST(ApiConstants.API_V2)))
                {
                    bool random_no_response = false;
                    al.alarms = random_no_response ? new List<ApiBeagleAlarm>() :
                        new List<ApiBeagleAlarm>()
                        {
                            new ApiBeagleAlarm() { timestamp = 1616079801 },
                            new ApiBeagleAlarm() { timestamp = 1616073941 },
                            new ApiBeagleAlarm() { timestamp = 1616066401 }
                        };
                }

                al.result = "OK";
                serialized = MITEVEX.Utility.Core.Utility.SerializeObject(al);
            }

            RANDOM_REQ_PROV(serialized, uri);

            return await Task.Run(() =>
            {
                return MITEVEX.Utility.Core.Utility.DeserializeObject<TResult>(serialized);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Always delegated to the real provider, with no simulation for any type pair.
        /// </summary>
        public Task<TResult> PostAsync<TResult, TIngress>(string uri, TIngress data, string token = "", bool toApiException = true, bool log = true)
        {
            return _RealRP.PostAsync<TResult, TIngress>(uri, data, token, toApiException, log);
        }

        /// <summary>
        /// Always delegated; false is passed as the last argument whatever logaws the caller gives.
        /// </summary>
        public Task<string> PostAsyncToString<TIngress>(string uri, TIngress data, string token = "", string mediaType = "application/json", bool toApiException = true, bool log = true, bool logaws = false)
        {
            return _RealRP.PostAsyncToString<TIngress>(uri, data, token, mediaType, toApiException, log, false);
        }

        #region PRIVATE
        /// <summary>
        /// Builds the first real-time status as nested dictionaries keyed by device type, then
        /// device number, then API field id, with every value held as a string. The switch status
        /// also carries one parameter set per relay found anywhere in gw_list, and the controller
        /// status one per thermostat, each keyed by its number, so two relays or thermostats with
        /// the same number make Add throw.
        /// </summary>
        private static ApiGatewayRealTimeStatus StatusBuilder(e_DevId devId, byte devNum)
        {
            ApiGatewayRealTimeStatus status = new ApiGatewayRealTimeStatus();
            if (devId == e_DevId.GIW01MR_CHRONO)
            {
                status.parameters = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ApiId, string>>>();
                status.parameters.Add(e_DevId.GIW01MR_CHRONO, new Dictionary<byte, Dictionary<e_ApiId, string>>());
                status.parameters[e_DevId.GIW01MR_CHRONO].Add(devNum, GenerateParameters(e_DevId.GIW01MR_CHRONO));
            }
            else if (devId == e_DevId.GCW03MR_CHRONO)
            {
                status.parameters = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ApiId, string>>>();
                status.parameters.Add(e_DevId.GCW03MR_CHRONO, new Dictionary<byte, Dictionary<e_ApiId, string>>());
                status.parameters[e_DevId.GCW03MR_CHRONO].Add(devNum, GenerateParameters(e_DevId.GCW03MR_CHRONO));
            }
            else if (devId == e_DevId.GS001M_SWITCH)
            {
                status.parameters = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ApiId, string>>>();
                status.parameters.Add(e_DevId.GS001M_SWITCH, new Dictionary<byte, Dictionary<e_ApiId, string>>());
                status.parameters.Add(e_DevId.GS001M_RELE, new Dictionary<byte, Dictionary<e_ApiId, string>>());

                status.parameters[e_DevId.GS001M_SWITCH].Add(devNum, GenerateParameters(e_DevId.GS001M_SWITCH));

                foreach (var gw in gw_list)
                {
                    if (gw.DevId == e_DevId.GS001M_RELE)
                        status.parameters[e_DevId.GS001M_RELE].Add(gw.DevNum, GenerateParameters(e_DevId.GS001M_RELE));
                }
            }
            else if (devId == e_DevId.GG0315_CONTROLLER)
            {
                status.parameters = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ApiId, string>>>();
                status.parameters.Add(e_DevId.GG0315_CONTROLLER, new Dictionary<byte, Dictionary<e_ApiId, string>>());
                status.parameters.Add(e_DevId.DTD_THERMO, new Dictionary<byte, Dictionary<e_ApiId, string>>());

                status.parameters[e_DevId.GG0315_CONTROLLER].Add(devNum, GenerateParameters(e_DevId.GG0315_CONTROLLER));

                foreach (var gw in gw_list)
                {
                    if (gw.DevId == e_DevId.DTD_THERMO)
                        status.parameters[e_DevId.DTD_THERMO].Add(gw.DevNum, GenerateParameters(e_DevId.DTD_THERMO));
                }
            }
            else if (devId == e_DevId.GDMBX1R_BEAGLE)
            {
                status.parameters = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ApiId, string>>>();
                status.parameters.Add(e_DevId.GDMBX1R_BEAGLE, new Dictionary<byte, Dictionary<e_ApiId, string>>());

                status.parameters[e_DevId.GDMBX1R_BEAGLE].Add(devNum, GenerateParameters(e_DevId.GDMBX1R_BEAGLE));
            }
            else if (devId == e_DevId.GFW01XZ)
            {
                status.parameters = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ApiId, string>>>();
                status.parameters.Add(e_DevId.GFW01XZ, new Dictionary<byte, Dictionary<e_ApiId, string>>());
                status.parameters[e_DevId.GFW01XZ].Add(devNum, GenerateParameters(e_DevId.GFW01XZ));
            }

            if (devId == e_DevId.GIW01MR_CHRONO)
            {
                status.measures = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ApiId, string>>>();
                status.measures.Add(e_DevId.GIW01MR_CHRONO, new Dictionary<byte, Dictionary<e_ApiId, string>>());
                status.measures[e_DevId.GIW01MR_CHRONO].Add(devNum, GenerateMisures(e_DevId.GIW01MR_CHRONO));
            }
            else if (devId == e_DevId.GCW03MR_CHRONO)
            {
                status.measures = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ApiId, string>>>();
                status.measures.Add(e_DevId.GCW03MR_CHRONO, new Dictionary<byte, Dictionary<e_ApiId, string>>());
                status.measures[e_DevId.GCW03MR_CHRONO].Add(devNum, GenerateMisures(e_DevId.GCW03MR_CHRONO));
            }
            else if (devId == e_DevId.GG0315_CONTROLLER)
            {
                // The controller gets no measures of its own; only its thermostats do, one set per
                // DTD_THERMO gateway in gw_list.
                status.measures = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ApiId, string>>>();
                status.measures.Add(e_DevId.DTD_THERMO, new Dictionary<byte, Dictionary<e_ApiId, string>>());

                foreach (var gw in gw_list)
                {
                    if (gw.DevId == e_DevId.DTD_THERMO)
                        status.measures[e_DevId.DTD_THERMO].Add(gw.DevNum, GenerateMisures(e_DevId.DTD_THERMO));
                }
            }
            else if (devId == e_DevId.GFW01XZ)
            {
                status.measures = new Dictionary<e_DevId, Dictionary<byte, Dictionary<e_ApiId, string>>>();
                status.measures.Add(e_DevId.GFW01XZ, new Dictionary<byte, Dictionary<e_ApiId, string>>());
                status.measures[e_DevId.GFW01XZ].Add(devNum, GenerateMisures(e_DevId.GFW01XZ));
            }

            return status;
        }

        /// <summary>
        /// Advances one stored status in place. Every branch writes device number 1 only, so it
        /// expects the device to have been built with number 1, and the dictionary indexers throw
        /// KeyNotFoundException otherwise. The switch and controller statuses are left unchanged.
        /// </summary>
        private static void StatusRandomizer(e_DevId devId, ApiGatewayRealTimeStatus s)
        {
            if (devId == e_DevId.GIW01MR_CHRONO || devId == e_DevId.GCW03MR_CHRONO)
            {
                // Nothing changes unless both measures and parameters already hold entries.
                if (s != null && s.measures?.Count > 0 && s != null && s.parameters?.Count > 0)
                {
                    Dictionary<byte, ThermoMeasures> misure = s.ToWTMeasures(devId);
                    Dictionary<byte, ThermoParameters> parametri = s.ToWTParameters(devId);

                    if (misure?.Count > 0)
                    {
                        // SummerWinter 0 counts as summer, the same convention RandomDTDParameter
                        // writes.
                        bool summer = (parametri[(byte)1].SummerWinter == 0);
                        // The new temperature comes from the previously stored one, so values
                        // drift a little between reads instead of jumping.
                        short temp = GenerateTemperature(misure[1].TempEnv);
                        short setpoc = Utility.ApiUtility.GetCurrentThermostatSetpoint(misure[1], parametri[1], DateTime.UtcNow);

                        s.measures[devId][1][e_ApiId.Timestamp] = ((uint)(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString();
                        s.measures[devId][1][e_ApiId.Temperature] = Convert.ToString(temp);
                        s.measures[devId][1][e_ApiId.SetPointCurrent] = Convert.ToString(setpoc);
                        // Flags are recomputed from the new temperature and setpoint;
                        // GetWiTimeFlags sets bit 0 from them and adds the relay bits.
                        s.measures[devId][1][e_ApiId.Flags] = Convert.ToString(GetWiTimeFlags(summer, setpoc, temp, true, false, true, false));
                    }

                    if (parametri?.Count > 0)
                    {
                        // Only the parameter timestamp moves; the parameter values themselves
                        // change only through PublishParamsApply.
                        s.parameters[devId][1][e_ApiId.Timestamp] = ((uint)(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString();
                    }
                }
            }
            else if (devId == e_DevId.GDMBX1R_BEAGLE)
            {
                if (s != null && s.parameters?.Count > 0)
                {
                    var p = s.ToBeagleParameters();
                    if (p?.Count > 0)
                    {
                        Random rand = new Random();

                        // Next(0, 4) is 0 on about one read in four; only then are the alarm bits
                        // drawn again, and otherwise the stored alarm is kept.
                        bool random_alarm_is_on = rand.Next(0, 4) == 0;

                        // A stored value that fails to parse leaves status or alarm at 0.
                        byte.TryParse(s.parameters[devId][1][e_ApiId.Beagle_Status], out byte status);
                        byte.TryParse(s.parameters[devId][1][e_ApiId.Beagle_Alarm], out byte alarm);

                        if (random_alarm_is_on)
                        {
                            // Bit 0 and bit 1 of the alarm are drawn independently, so the result
                            // is 0 to 3; for example, drawing 1 and then 1 gives 3.
                            alarm = (byte)(rand.Next(0, 2) & (0x01));                //alarm on/off
                            alarm = (byte)(alarm | ((rand.Next(0, 2) << 1) & (0x02))); //random error
                        }

                        // With alarm bit 0 set, status is forced to 0 before being stored.
                        if ((alarm & 0x01) == 0x01)
                            status = 0;

                        s.parameters[devId][1][e_ApiId.Timestamp] = ((MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString();
                        s.parameters[devId][1][e_ApiId.Beagle_Status] = Convert.ToString(status);
                        s.parameters[devId][1][e_ApiId.Beagle_Alarm] = Convert.ToString(alarm);
                    }
                }
            }
            else if (devId == e_DevId.GFW01XZ)
            {
                if (s != null && s.measures?.Count > 0 && s != null && s.parameters?.Count > 0)
                {
                    Dictionary<byte, GFWMeasures> misure = s.ToGFWMeasures();
                    Dictionary<byte, GFWParameters> parametri = s.ToGFWParameters();

                    if (misure?.Count > 0)
                    {
                        // Here summer comes from the HCMaster mode rather than a SummerWinter
                        // field; otherwise the branch matches the chrono one, with the setpoint
                        // from GetCurrentGFWSetpoint.
                        bool summer = (parametri[(byte)1].HCMaster == e_GFWHCMode.CoolingSummer);
                        short temp = GenerateTemperature(misure[1].TempEnv);
                        short setpoc = Utility.ApiUtility.GetCurrentGFWSetpoint(misure[1], parametri[1], DateTime.UtcNow);

                        s.measures[devId][1][e_ApiId.Timestamp] = ((uint)(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString();
                        s.measures[devId][1][e_ApiId.Temperature] = Convert.ToString(temp);
                        s.measures[devId][1][e_ApiId.SetPointCurrent] = Convert.ToString(setpoc);
                        s.measures[devId][1][e_ApiId.Flags] = Convert.ToString(GetWiTimeFlags(summer, setpoc, temp, true, false, true, false));
                    }

                    if (parametri?.Count > 0)
                    {
                        s.parameters[devId][1][e_ApiId.Timestamp] = ((uint)(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Applies a published parameter frame to a stored status. The Base64 data decodes to bytes
        /// where byte 0 is the device type and byte 1 the device number, and field records start at
        /// offset 6, each a one-byte id followed by its value. Frames of 10 bytes or fewer are
        /// ignored, and the device and number from the frame must already exist in
        /// status.parameters.
        /// </summary>
        private static void PublishParamsApply(ApiGatewayParameters p, ApiGatewayRealTimeStatus status)
        {
            byte[] tmp = Convert.FromBase64String(p.data);

            if (tmp.Length <= 10)
                return;

            // The device type and number come from the frame, not from the status entry the caller
            // matched by MAC, so a relay frame can update the relay set inside the switch status.
            e_DevId devId = (e_DevId)tmp[0];
            byte devNum = tmp[1];

            // The bound stops one byte short of the end, so a final lone byte is never read as an
            // id. Each branch advances i by the id byte plus the value size: 3 for a 16-bit value,
            // 2 for one byte, 169 for a schedule. For example, an id at offset 6 followed by 01 00
            // stores "1" on a little-endian machine and moves i to 9.
            for (int i = 6; i < tmp.Length - 1;)
            {
                byte id = tmp[i];

                // Id 0, like any id not matched below, ends parsing after logging the frame;
                // fields applied before it remain in place.
                if (id == 0)
                {
                    RANDOM_REQ_PROV("id non valido=" + id.ToString(), tmp);
                    return;
                }
                else if (id == DataStructs.GetFieldId(devId, "OnOff"))
                {
                    // Values are read with BitConverter in the machine's byte order, and fewer
                    // than two bytes after the id make it throw.
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "OnOff")] = BitConverter.ToUInt16(tmp, i + 1).ToString();
                    i += 3;
                }
                else if (id == DataStructs.GetFieldId(devId, "Functioning"))
                {
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "Functioning")] = BitConverter.ToUInt16(tmp, i + 1).ToString();
                    i += 3;
                }
                else if (id == DataStructs.GetFieldId(devId, "SummerWinter"))
                {
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "SummerWinter")] = BitConverter.ToUInt16(tmp, i + 1).ToString();
                    i += 3;
                }
                else if (id == DataStructs.GetFieldId(devId, "BoostCountdownMinutes"))
                {
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "BoostCountdownMinutes")] = BitConverter.ToUInt16(tmp, i + 1).ToString();
                    i += 3;
                }
                else if (id == DataStructs.GetFieldId(devId, "SetpointManual"))
                {
                    // Setpoints are read as signed 16-bit values, while the mode and state fields
                    // are read as unsigned.
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "SetpointManual")] = BitConverter.ToInt16(tmp, i + 1).ToString();
                    i += 3;
                }
                else if (id == DataStructs.GetFieldId(devId, "ScheduleWeekWinter"))
                {
                    // A schedule is 7 × 24 = 168 bytes, day-major as built in GenerateParameters,
                    // and is stored back as Base64; Array.Copy throws if fewer bytes remain.
                    var tmp1 = new byte[7 * 24];
                    Array.Copy(tmp, i + 1, tmp1, 0, 7 * 24);
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "ScheduleWeekWinter")] = Convert.ToBase64String(tmp1);
                    i += (1 + 7 * 24);
                }
                else if (id == DataStructs.GetFieldId(devId, "ScheduleWeekSummer"))
                {
                    var tmp1 = new byte[7 * 24];
                    Array.Copy(tmp, i + 1, tmp1, 0, 7 * 24);
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "ScheduleWeekSummer")] = Convert.ToBase64String(tmp1);
                    i += (1 + 7 * 24);
                }
                else if (id == DataStructs.GetFieldId(devId, "SetpointWarmRedux"))
                {
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "SetpointWarmRedux")] = BitConverter.ToInt16(tmp, i + 1).ToString();
                    i += 3;
                }
                else if (id == DataStructs.GetFieldId(devId, "SetpointWarmComfort"))
                {
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "SetpointWarmComfort")] = BitConverter.ToInt16(tmp, i + 1).ToString();
                    i += 3;
                }
                else if (id == DataStructs.GetFieldId(devId, "SetpointCoolRedux"))
                {
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "SetpointCoolRedux")] = BitConverter.ToInt16(tmp, i + 1).ToString();
                    i += 3;
                }
                else if (id == DataStructs.GetFieldId(devId, "SetpointCoolComfort"))
                {
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "SetpointCoolComfort")] = BitConverter.ToInt16(tmp, i + 1).ToString();
                    i += 3;
                }
                else if (id == DataStructs.GetFieldId(devId, "Language"))
                {
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "Language")] = BitConverter.ToUInt16(tmp, i + 1).ToString();
                    i += 3;
                }
                else if (id == DataStructs.GetFieldId(devId, "Status"))
                {
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "Status")] = BitConverter.ToUInt16(tmp, i + 1).ToString();
                    i += 3;
                }
                else if (id == DataStructs.GetFieldId(devId, "Schedule"))
                {
                    var tmp1 = new byte[7 * 24];
                    Array.Copy(tmp, i + 1, tmp1, 0, 7 * 24);
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "Schedule")] = Convert.ToBase64String(tmp1);
                    i += (1 + 7 * 24);
                }
                else if (id == DataStructs.GetFieldId(devId, "LastCommandIdParam"))
                {
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "LastCommandIdParam")] = BitConverter.ToUInt16(tmp, i + 1).ToString();
                    i += 3;
                }
                else if (id == DataStructs.GetFieldId(devId, "BeagleStatus"))
                {
                    // The beagle status is a single byte, so this record is only two bytes long.
                    status.parameters[devId][devNum][DataStructs.GetApiId(devId, "BeagleStatus")] = tmp[i + 1].ToString();
                    i += 2;
                }
                else
                {
                    RANDOM_REQ_PROV("id non valido=" + id.ToString(), tmp);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns an empty history for chrono and fancoil devices, with the outer key the device
        /// type cast to a byte and the inner key the device number. Returns null for every other
        /// type, which the constructor then skips.
        /// </summary>
        private static ApiGatewayHistoryStatus HistoryBuilder(e_DevId devId, byte devNum)
        {
            Dictionary<byte, Dictionary<uint, Dictionary<uint, UInt16>>> measInfo;
            if (devId == e_DevId.GIW01MR_CHRONO || devId == e_DevId.GCW03MR_CHRONO || devId == e_DevId.GFW01XZ)
            {
                measInfo = new Dictionary<byte, Dictionary<uint, Dictionary<uint, UInt16>>>()
                {
                    { devNum, new Dictionary<uint, Dictionary<uint, UInt16>>() }
                };

                return new ApiGatewayHistoryStatus()
                {
                    measures = new Dictionary<byte, Dictionary<byte, Dictionary<uint, Dictionary<uint, UInt16>>>>()
                    {
                        { (byte)devId, measInfo }
                    }
                };
            }
            else
                return null;
        }
        #endregion

        #region UTILITY
        /// <summary>
        /// Returns a value from 180 to 239, since the upper bound of Next is exclusive.
        /// </summary>
        private static short GenerateTemperature()
        {
            return (short)new Random().Next(180, 240);
        }

        private static bool GenerateBool()
        {
            // True on about half of calls.
            return (new Random().Next(0, 2) == 0);
        }

        /// <summary>
        /// Changes the value on about one call in four, since Next(1, 5) gives 1 to 4. Next(0, 1)
        /// always returns 0, so any value below 250 rises by 1 or 2 and any value of 250 or more
        /// falls by 1 or 2. For example, 249 can become 251, which later drops back, so repeated
        /// reads hover around 250.
        /// </summary>
        private static short GenerateTemperature(short temp)
        {
            var random = new Random();

            if (random.Next(1, 5) == 1)
            {
                if (temp < 250 && (temp <= 180 || random.Next(0, 1) == 0))
                    return temp += (short)(random.Next(1, 3));
                else
                    return temp -= (short)(random.Next(1, 3));
            }

            return temp;
        }

        /// <summary>
        /// Builds one measure set per device type with the current timestamp, a fresh random
        /// temperature and a fixed current setpoint of 182; types without a branch get an empty
        /// dictionary.
        /// </summary>
        private static Dictionary<e_ApiId, string> GenerateMisures(e_DevId devId)
        {
            var m = new Dictionary<e_ApiId, string>();

            if (devId == e_DevId.GIW01MR_CHRONO || devId == e_DevId.GCW03MR_CHRONO)
            {
                var temp = GenerateTemperature();

                m.Add(e_ApiId.Timestamp, ((uint)(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString());
                m.Add(e_ApiId.Temperature, Convert.ToString(temp));
                m.Add(e_ApiId.SetPointCurrent, Convert.ToString(182));
                // With these inputs bit 0 stays clear, because in winter 20 > 21 is false; relay 1
                // is on but marked in error, so the result is 0x1000 (4096).
                m.Add(e_ApiId.Flags, Convert.ToString(GetWiTimeFlags(false, 20, 21, true, false, true, false)));
            }
            else if (devId == e_DevId.DTD_THERMO)
            {
                var temp = GenerateTemperature();

                m.Add(e_ApiId.Timestamp, ((uint)(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString());
                m.Add(e_ApiId.GG_SetPointCurrent, Convert.ToString(182));
                m.Add(e_ApiId.GG_Temperature, Convert.ToString(temp));
                m.Add(e_ApiId.GG_Flags, Convert.ToString(0));
                m.Add(e_ApiId.GG_RSSI_LQI, Convert.ToString(-14));
                m.Add(e_ApiId.GG_OutProporzionale, Convert.ToString(250));
            }
            else if (devId == e_DevId.GFW01XZ)
            {
                // Each of the fancoil's temperature, water temperature and RSSI fields receives
                // its own random value from 180 to 239, taken from these three variables in the
                // order written below.
                var setpoc = GenerateTemperature();
                var temp = GenerateTemperature();
                var twat = GenerateTemperature();

                m.Add(e_ApiId.Timestamp, ((uint)(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString());
                m.Add(e_ApiId.GFW_Meas_Temperature, Convert.ToString(setpoc));
                m.Add(e_ApiId.GFW_Meas_SetPointCurr, Convert.ToString(182));
                m.Add(e_ApiId.GFW_Meas_TWater, Convert.ToString(temp));
                m.Add(e_ApiId.GFW_Meas_RSSI, Convert.ToString(twat));
                // The valve and heating-element outputs are each switched on independently with
                // even odds.
                m.Add(e_ApiId.GFW_Meas_OutputState, Convert.ToString(GetFancoilOutputState(GenerateBool(), GenerateBool())));
                m.Add(e_ApiId.GFW_Meas_Version, Convert.ToString(0));
            }

            return m;
        }

        private static Dictionary<e_ApiId, string> GenerateParameters(e_DevId devId)
        {
            var p = new Dictionary<e_ApiId, string>();
            // Both schedules are 7 × 24 bytes indexed day * 24 + hour; only the device types
            // checked below fill them, and for others they stay all zero and unused.
            var sum065Sch = new byte[7 * 24];
            var win065Sch = new byte[7 * 24];

            if (devId == e_DevId.GIW01MR_CHRONO || devId == e_DevId.GCW03MR_CHRONO || devId == e_DevId.DTD_THERMO || devId == e_DevId.GFW01XZ)
            {
                for (int j = 0; j < 7; j++)
                {
                    for (int i = 0; i < 24; i++)
                    {
                        // Days 0 to 4 get 0 for hours 0–6 and 22–23, 255 at hours 7 and 21, and 85
                        // from 8 to 20; days 5 and 6 get 85 every hour. The summer and winter
                        // schedules end up identical.
                        if (j < 5)
                        {
                            if (i < 7 || i > 21)
                            {
                                sum065Sch[j * 24 + i] = 0;
                                win065Sch[j * 24 + i] = 0;
                            }
                            else if (i == 7 || i == 21)
                            {
                                sum065Sch[j * 24 + i] = (255);
                                win065Sch[j * 24 + i] = (255);
                            }
                            else
                            {
                                sum065Sch[j * 24 + i] = (85);
                                win065Sch[j * 24 + i] = (85);
                            }
                        }
                        else
                        {
                            sum065Sch[j * 24 + i] = (85);
                            win065Sch[j * 24 + i] = (85);
                        }
                    }
                }
            }

            if (devId == e_DevId.GIW01MR_CHRONO || devId == e_DevId.GCW03MR_CHRONO)
            {
                p.Add(e_ApiId.Timestamp, ((uint)(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString());
                // Timezone parameters hold the offset in seconds, here 7200.
                p.Add(e_ApiId.Timezone, Convert.ToString(TIMEZONE_OFFSET));
                p.Add(e_ApiId.OnOff, Convert.ToString((ushort)1));
                p.Add(e_ApiId.Functioning, Convert.ToString((ushort)1));
                p.Add(e_ApiId.SummerWinter, Convert.ToString((ushort)1));
                p.Add(e_ApiId.Boost, Convert.ToString((ushort)0));
                p.Add(e_ApiId.SetpointManual, Convert.ToString((short)182));
                p.Add(e_ApiId.ScheduleSummer, Convert.ToBase64String(sum065Sch));
                p.Add(e_ApiId.ScheduleWinter, Convert.ToBase64String(win065Sch));
                p.Add(e_ApiId.SetpointWarmDefrost, Convert.ToString((short)50));
                p.Add(e_ApiId.SetpointWarmEconomy, Convert.ToString((short)160));
                p.Add(e_ApiId.SetpointWarmComfort, Convert.ToString((short)200));
                p.Add(e_ApiId.SetpointCoolEconomy, Convert.ToString((short)280));
                p.Add(e_ApiId.SetpointCoolComfort, Convert.ToString((short)240));
                p.Add(e_ApiId.Language, Convert.ToString((ushort)0));
                p.Add(e_ApiId.ThermoFwUpdate, Convert.ToString(1000));
                p.Add(e_ApiId.Esp32FwUpdate, Convert.ToString(1));
            }
            else if (devId == e_DevId.GG0315_CONTROLLER)
            {
                p.Add(e_ApiId.Timestamp, ((uint)(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString());
                p.Add(e_ApiId.GG_GTimezone, Convert.ToString(TIMEZONE_OFFSET));
                p.Add(e_ApiId.GG_G_Esp32_FwVer, Convert.ToString(1));
                p.Add(e_ApiId.GG_G_GG_FwVer, Convert.ToString(2));
                p.Add(e_ApiId.GG_G_DTD_FwVer, Convert.ToString(3));
                p.Add(e_ApiId.GG_G_DRR_FwVer, Convert.ToString(4));
                p.Add(e_ApiId.GG_GLastCommandId, Convert.ToString(0));
                p.Add(e_ApiId.GG_GActiveDTDs, Convert.ToString(7));
                p.Add(e_ApiId.GG_GVersionStruct, Convert.ToString(5));
            }
            else if (devId == e_DevId.DTD_THERMO)
            {
                p.Add(e_ApiId.Timestamp, ((uint)(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString());
                p.Add(e_ApiId.GG_OnOff, Convert.ToString((ushort)1));
                p.Add(e_ApiId.GG_Functioning, Convert.ToString((ushort)6));
                p.Add(e_ApiId.GG_SummerWinter, Convert.ToString((ushort)1));
                p.Add(e_ApiId.GG_SetpointWarmDefrost, Convert.ToString((ushort)5));
                p.Add(e_ApiId.GG_SetpointWarmComfort, Convert.ToString((ushort)236));
                p.Add(e_ApiId.GG_SetpointWarmEconomy, Convert.ToString((ushort)205));
                p.Add(e_ApiId.GG_SetpointWarmManual, Convert.ToString((ushort)251));
                p.Add(e_ApiId.GG_SetpointCoolComfort, Convert.ToString((ushort)200));
                p.Add(e_ApiId.GG_SetpointCoolEconomy, Convert.ToString((ushort)260));
                p.Add(e_ApiId.GG_SetpointCoolManual, Convert.ToString((ushort)230));
                p.Add(e_ApiId.GG_ScheduleWinter, Convert.ToBase64String(win065Sch));
                p.Add(e_ApiId.GG_ScheduleSummer, Convert.ToBase64String(sum065Sch));
                p.Add(e_ApiId.GG_Boost, Convert.ToString(0));
                p.Add(e_ApiId.GG_TxInterval, Convert.ToString((ushort)10));
                p.Add(e_ApiId.GG_Params, Convert.ToString((ushort)2));
                p.Add(e_ApiId.GG_FwVer, Convert.ToString((ushort)1));
                p.Add(e_ApiId.GG_LastCommandId, Convert.ToString(0));
            }
            else if (devId == e_DevId.GS001M_SWITCH)
            {
                p.Add(e_ApiId.Timestamp, ((uint)(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString());
                p.Add(e_ApiId.SW_Timezone, Convert.ToString(TIMEZONE_OFFSET));
                p.Add(e_ApiId.SW_Esp32FwVer, "1");
                p.Add(e_ApiId.SW_LastCommandId, Convert.ToString(0));
            }
            else if (devId == e_DevId.GS001M_RELE)
            {
                // The relay schedule uses 0xAA for hours 0–6 and 23 and 0x55 for hours 7–22, the
                // same on every day.
                var sw_065Sch = new byte[7 * 24];

                for (int j = 0; j < 7; j++)
                {
                    for (int i = 0; i < 24; i++)
                    {
                        if (i < 7 || i > 22)
                            sw_065Sch[j * 24 + i] = 0xAA;
                        else
                            sw_065Sch[j * 24 + i] = 0x55;
                    }
                }

                p.Add(e_ApiId.Timestamp, ((uint)(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString());
                p.Add(e_ApiId.SW_Schedule, Convert.ToBase64String(sw_065Sch));
                p.Add(e_ApiId.SW_Status, Convert.ToString((UInt16)256));
                p.Add(e_ApiId.SW_DeviceParams, Convert.ToString((UInt16)0));
            }
            else if (devId == e_DevId.GDMBX1R_BEAGLE)
            {
                p.Add(e_ApiId.Timestamp, ((uint)(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString());
                p.Add(e_ApiId.Beagle_Timezone, Convert.ToString(TIMEZONE_OFFSET));
                p.Add(e_ApiId.Beagle_Status, Convert.ToString((byte)1));
                p.Add(e_ApiId.Beagle_Alarm, Convert.ToString((byte)0));
                p.Add(e_ApiId.Beagle_ReleActive, Convert.ToString((byte)BeagleRemoteReleActives.REL1_ENABLED));
                p.Add(e_ApiId.Beagle_ReleStatus, ((byte)(BeagleRemoteReleState.REL1_CLOSED_ON | BeagleRemoteReleState.REL1_MAN_AUTO | BeagleRemoteReleState.REL2_OPEN_OFF | BeagleRemoteReleState.REL2_MAN_AUTO)).ToString());
                p.Add(e_ApiId.Beagle_Gs1MacAdd, Convert.ToBase64String(new byte[] { 0xAA, 0xBB, 0xCC, 0xDD, 0xEE, 0xFF }));
                p.Add(e_ApiId.Beagle_Gs2MacAdd, Convert.ToBase64String(new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 }));
                p.Add(e_ApiId.Beagle_Temperature, Convert.ToString((short)30583));
                p.Add(e_ApiId.Beagle_Humidity, Convert.ToString((short)30583));
                p.Add(e_ApiId.Beagle_Esp32FwVer, Convert.ToString((byte)1));
                p.Add(e_ApiId.Beagle_LastCommandId, Convert.ToString((UInt16)0));
            }
            else if (devId == e_DevId.GFW01XZ)
            {
                p.Add(e_ApiId.Timestamp, ((uint)(MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + TIME_DELAY)).ToString());
                p.Add(e_ApiId.GFW_Par_Timezone, Convert.ToString(TIMEZONE_OFFSET));
                p.Add(e_ApiId.GFW_Par_ModeOnOff, Convert.ToString((ushort)1));
                p.Add(e_ApiId.GFW_Par_ModeManAuto, Convert.ToString((ushort)1));
                p.Add(e_ApiId.GFW_Par_HCMaster, Convert.ToString((ushort)1));
                p.Add(e_ApiId.GFW_Par_ModeTime, Convert.ToString((ushort)0));
                p.Add(e_ApiId.GFW_Par_SpUserComfortH, Convert.ToString((short)202));
                p.Add(e_ApiId.GFW_Par_SpUserEconomyH, Convert.ToString((short)182));
                p.Add(e_ApiId.GFW_Par_TimeprogC, Convert.ToBase64String(sum065Sch));
                p.Add(e_ApiId.GFW_Par_TimeprogH, Convert.ToBase64String(win065Sch));
                p.Add(e_ApiId.GFW_Par_SpGlobalEconomyH, Convert.ToString((short)160));
                p.Add(e_ApiId.GFW_Par_SpGlobalComfortH, Convert.ToString((short)200));
                p.Add(e_ApiId.GFW_Par_SpGlobalEconomyC, Convert.ToString((short)280));
                p.Add(e_ApiId.GFW_Par_SpGlobalComfortC, Convert.ToString((short)240));
                // These two indexer writes overwrite the values added above, so the stored user
                // heating setpoints end as 160 and 200.
                p[e_ApiId.GFW_Par_SpUserEconomyH] = Convert.ToString((short)160);
                p[e_ApiId.GFW_Par_SpUserComfortH] = Convert.ToString((short)200);
                p.Add(e_ApiId.GFW_Par_SpUserEconomyC, Convert.ToString((short)280));
                p.Add(e_ApiId.GFW_Par_SpUserComfortC, Convert.ToString((short)240));
                p.Add(e_ApiId.GFW_Par_FanSetGlobalEconomyH, Convert.ToString((ushort)4));
                p.Add(e_ApiId.GFW_Par_FanSetGlobalComfortH, Convert.ToString((ushort)4));
                p.Add(e_ApiId.GFW_Par_FanSetGlobalEconomyC, Convert.ToString((ushort)4));
                p.Add(e_ApiId.GFW_Par_FanSetGlobalComfortC, Convert.ToString((ushort)4));
            }

            return p;
        }

        /// <summary>
        /// Writes a debug line of the form "caller&lt;data&gt;: message"; CallerMemberName supplies
        /// the calling member's name, so frame errors are logged under PublishParamsApply.
        /// </summary>
        private static void RANDOM_REQ_PROV(string message, object data, [CallerMemberName] string caller = "RANDOM_REQ_PROV")
        {
            Logger.D(caller + "<" + data + ">: " + message);
        }
        #endregion

        #region UTILITY


        #region SWITCH
        /// <summary>
        /// Switch main parameters for device number 1 with the fixed timezone offset. The timestamp
        /// is set only when the SNTP provider returns one; otherwise it keeps its default.
        /// </summary>
        public static SwitchMainParameters RandomSwitchMainParameter()
        {
            var switchpar = new SwitchMainParameters() { DeviceID = e_DevId.GS001M_SWITCH, DeviceNumber = 1 };

            if (Utility.SNTPProvider.SNTPCurrentTimestampUnixSeconds(out uint timestamp))
                switchpar.Timestamp = (uint)(timestamp + TIME_DELAY);

            switchpar.TimeZoneOffset = TIMEZONE_OFFSET;

            return switchpar;
        }

        /// <summary>
        /// switchOn and scheduleOn are used as given, or drawn with even odds when null. Both are
        /// non-null after that, so exactly one of each pair of set calls runs.
        /// </summary>
        public static SwitchReleParameters RandomSwitchReleParameter(byte devnum, bool? switchOn = null, bool? scheduleOn = null)
        {
            var relepar = new SwitchReleParameters() { DeviceID = e_DevId.GS001M_RELE, DeviceNumber = devnum };

            if (Utility.SNTPProvider.SNTPCurrentTimestampUnixSeconds(out uint timestamp))
                relepar.Timestamp = (uint)(timestamp + TIME_DELAY);

            if (!switchOn.HasValue) switchOn = new Random().Next(0, 2) == 1;
            if (!scheduleOn.HasValue) scheduleOn = new Random().Next(0, 2) == 1;

            if (switchOn == true)
                relepar.SetReleOn();
            else if (switchOn == false)
                relepar.SetReleOff();

            if (scheduleOn == true)
                relepar.SetScheduleOn();
            else if (scheduleOn == false)
                relepar.SetScheduleOff();

            return relepar;
        }

        /// <summary>
        /// Chrono measures with a setpoint of 180–219, a temperature of 120–319 and flags 0 or 1.
        /// </summary>
        public static ThermoMeasures RandomWTMeasures(e_DevId dev)
        {
            var rand = new Random();

            var m = new ThermoMeasures() { DeviceID = (byte)dev, DeviceNumber = 1 };

            if (Utility.SNTPProvider.SNTPCurrentTimestampUnixSeconds(out uint timestamp))
                m.Timestamp = (uint)(timestamp + TIME_DELAY);

            m.SetpointCurrent = (short)rand.Next(180, 220);
            m.TempEnv = (short)rand.Next(120, 320);
            m.Flags = (UInt16)rand.Next(2);

            return m;
        }

        /// <summary>
        /// Every setpoint is 180–219, both 168-byte schedules are filled with random bytes, boost
        /// is 0–89 minutes, and ThermostatParams is 16 zero bytes.
        /// </summary>
        public static ThermoParameters RandomWTParameters(e_DevId dev)
        {
            var rand = new Random();

            var p = new ThermoParameters() { DeviceID = (byte)dev, DeviceNumber = 1 };

            if (Utility.SNTPProvider.SNTPCurrentTimestampUnixSeconds(out uint timestamp))
                p.Timestamp = (uint)(timestamp + TIME_DELAY);

            p.TimeZoneOffset = TIMEZONE_OFFSET;

            p.OnOff = (UInt16)rand.Next(2);
            p.Functioning = (UInt16)rand.Next(2);
            p.SummerWinter = (UInt16)rand.Next(2);

            p.SetpointWarmDefrost = (short)rand.Next(180, 220);
            p.SetpointManual = (short)rand.Next(180, 220);
            p.SetpointWarmComfort = (short)rand.Next(180, 220);
            p.SetpointWarmRedux = (short)rand.Next(180, 220);
            p.SetpointWarmMiddle = (short)rand.Next(180, 220);
            p.SetpointCoolComfort = (short)rand.Next(180, 220);
            p.SetpointCoolRedux = (short)rand.Next(180, 220);
            p.SetpointCoolMiddle = (short)rand.Next(180, 220);

            p.ScheduleWeekSummer = new byte[7 * 24];
            rand.NextBytes(p.ScheduleWeekSummer);

            p.ScheduleWeekWinter = new byte[7 * 24];
            rand.NextBytes(p.ScheduleWeekWinter);

            p.BoostCountdownMinutes = (UInt16)rand.Next(0, 90);

            p.ThermostatParams = new byte[16];

            return p;
        }

        /// <summary>
        /// T_Wat is 0–99, RSSI 0–127, and the output and alarm state any value from 0 to 2047.
        /// </summary>
        public static GFWMeasures RandomGFWMeasures(e_DevId dev)
        {
            var rand = new Random();

            var m = new GFWMeasures() { DeviceID = (byte)dev, DeviceNumber = 1 };

            if (Utility.SNTPProvider.SNTPCurrentTimestampUnixSeconds(out uint timestamp))
                m.Timestamp = (uint)(timestamp + TIME_DELAY);

            m.SetpointCurrent = (short)rand.Next(180, 220);
            m.TempEnv = (short)rand.Next(120, 320);

            m.T_Wat = (short)rand.Next(0, 100);
            m.RSSI = (byte)rand.Next(0, 128);
            m.OutputsAlarmsState = (e_GFWOutputsAlarmsState)(UInt16)rand.Next(0, 2048);

            return m;
        }

        /// <summary>
        /// Several fields are built from independent random bits: OutputIcons 0–3, AlarmIcons six
        /// bits for 0–63, RegulationFlags 0 or 8, and ModeActual and ModeManual 1 or 3. HCMaster is
        /// fixed to heating, ModeOnOff to on and ModeTime to 0xFFFF.
        /// </summary>
        public static GFWParameters RandomGFWParameters(e_DevId dev)
        {
            var rand = new Random();

            var p = new GFWParameters() { DeviceID = (byte)dev, DeviceNumber = 1 };

            if (Utility.SNTPProvider.SNTPCurrentTimestampUnixSeconds(out uint timestamp))
                p.Timestamp = (uint)(timestamp + TIME_DELAY);

            p.TimeZoneOffset = TIMEZONE_OFFSET;
            p.IdCliente = e_BleDealer.Galrelia;
            p.LastCommandId = (UInt16)rand.Next(0, UInt16.MaxValue);

            p.SetpointCurrent = (short)rand.Next(180, 220);
            p.FanSetActual = (UInt16)rand.Next(0, 4);
            p.TAmb = (short)rand.Next(120, 320);
            p.FanSpeedIcon = (UInt16)rand.Next(0, 5);
            p.OutputIcons = (e_GFWIconOutput)((UInt16)(rand.Next(0, 2) | (2 * rand.Next(0, 2))));
            p.AlarmIcons = (e_GFWIconAlarm)((UInt16)(rand.Next(0, 2) | (2 * rand.Next(0, 2)) | (4 * rand.Next(0, 2)) | (8 * rand.Next(0, 2)) | (16 * rand.Next(0, 2)) | (32 * rand.Next(0, 2))));
            p.ModeActual = (e_GFWFasce)((UInt16)(1 + 2 * rand.Next(0, 2)));
            p.RegulationFlags = (e_GFWIRFlag)((UInt16)(8 * rand.Next(0, 2)));
            p.Uptime = (UInt16)rand.Next(0, UInt16.MaxValue);
            p.ModeTime = 0xFFFF;
            p.HCMaster = e_GFWHCMode.HeatingWinter;
            p.FirstDayOfWeek = (UInt16)(rand.Next(0, 7));
            p.ModeOnOff = e_GFWOnOff.On;
            p.ModeManAuto = (UInt16)rand.Next(0, 2);
            p.ModeManual = (e_GFWFasce)((UInt16)(1 + 2 * rand.Next(0, 2)));
            p.SpGlobalComfortC = (short)rand.Next(180, 220);
            p.SpGlobalComfortH = (short)rand.Next(180, 220);
            p.SpGlobalEconomyC = (short)rand.Next(180, 220);
            p.SpGlobalEconomyH = (short)rand.Next(180, 220);
            p.SpUserComfortC = (short)rand.Next(180, 220);
            p.SpUserComfortH = (short)rand.Next(180, 220);
            p.SpUserEconomyC = (short)rand.Next(180, 220);
            p.SpUserEconomyH = (short)rand.Next(180, 220);
            p.SpDeltaComfortC = (short)rand.Next(180, 220);
            p.SpDeltaComfortH = (short)rand.Next(180, 220);
            p.SpDeltaEconomyC = (short)rand.Next(180, 220);
            p.SpDeltaEconomyH = (short)rand.Next(180, 220);
            p.FanSetGlobalComfortC = (UInt16)rand.Next(0, 5);
            p.FanSetGlobalComfortH = (UInt16)rand.Next(0, 5);
            p.FanSetGlobalEconomyC = (UInt16)rand.Next(0, 5);
            p.FanSetGlobalEconomyH = (UInt16)rand.Next(0, 5);
            p.FanSetUserComfortC = (UInt16)rand.Next(0, 5);
            p.FanSetUserComfortH = (UInt16)rand.Next(0, 5);
            p.FanSetUserEconomyC = (UInt16)rand.Next(0, 5);
            p.FanSetUserEconomyH = (UInt16)rand.Next(0, 5);

            return p;
        }

        /// <summary>
        /// Uses the given setpoint and temperature when non-null, otherwise random values of
        /// 180–219 and 120–319.
        /// </summary>
        public static GGDTDMeasures RandomDTDMeasures(byte dev_num, short? setpoint, short? tEnv)
        {
            var rand = new Random();

            var m = new GGDTDMeasures() { DeviceID = (byte)e_DevId.DTD_THERMO, DeviceNumber = dev_num };

            if (Utility.SNTPProvider.SNTPCurrentTimestampUnixSeconds(out uint timestamp))
                m.Timestamp = (uint)(timestamp + TIME_DELAY);

            if (setpoint != null) m.SetpointCurrent = (short)setpoint;
            else m.SetpointCurrent = (short)rand.Next(180, 220);

            if (tEnv != null) m.TempEnv = (short)tEnv;
            else m.TempEnv = (short)rand.Next(120, 320);

            return m;
        }

        /// <summary>
        /// Controller parameters for number 1 carry only the timestamp, when available, and the
        /// timezone offset.
        /// </summary>
        public static GGGatewayParameters RandomGGParameter()
        {
            var p = new GGGatewayParameters() { DeviceID = e_DevId.GG0315_CONTROLLER, DeviceNumber = 1 };

            if (Utility.SNTPProvider.SNTPCurrentTimestampUnixSeconds(out uint timestamp))
                p.Timestamp = (uint)(timestamp + TIME_DELAY);

            p.TimeZoneOffset = TIMEZONE_OFFSET;

            return p;
        }

        /// <summary>
        /// Schedule or manual mode is applied through SetScheduleTo or SetManualTo, whose returned
        /// object replaces p. SummerWinter is 0 for summer and 1 for winter, and a manual setpoint
        /// goes to the cooling field in summer and to the heating field otherwise.
        /// </summary>
        public static GGDTDParameters RandomDTDParameter(byte devnum, bool schedule, bool summer, short? spManual)
        {
            var p = new GGDTDParameters() { DeviceID = (byte)e_DevId.DTD_THERMO, DeviceNumber = devnum };

            if (Utility.SNTPProvider.SNTPCurrentTimestampUnixSeconds(out uint timestamp))
                p.Timestamp = (uint)(timestamp + TIME_DELAY);

            if (schedule)
                p = p.SetScheduleTo(out _);
            else
                p = p.SetManualTo(false, out _, out _);

            p.SummerWinter = (UInt16)(summer ? 0 : 1);

            if (spManual != null)
            {
                if (summer) p.SetpointCoolManual = (short)spManual;
                else p.SetpointWarmManual = (short)spManual;
            }

            return p;
        }

        /// <summary>
        /// The alarm byte is the OR of the alarm and remote-unit error values, each OK when its
        /// flag is false. The timestamp comes from DateTimeToSNTP on the current UTC time rather
        /// than from the SNTP provider.
        /// </summary>
        public static BeagleParameters RandomBeagleParameter(bool releClosed_ON, bool alarm, bool error)
        {
            return new BeagleParameters()
            {
                DeviceID = (byte)e_DevId.GDMBX1R_BEAGLE,
                DeviceNumber = 1,
                Timestamp = MITEVEX.Utility.Core.Utility.DateTimeToSNTP(DateTime.UtcNow) + (uint)TIME_DELAY,
                TimeZoneOffset = TIMEZONE_OFFSET,
                BeagleStatus = (byte)(releClosed_ON ? BeagleStatus.REL_CLOSED_ON : BeagleStatus.REL_OPEN_OFF),
                BeagleAlarm = (byte)((alarm ? (byte)BeagleAlarm.ALARM : (byte)BeagleAlarm.OK) | (error ? (byte)BeagleAlarm.ERROR_REMOTE_UNIT : (byte)BeagleAlarm.OK)),
                ReleActive = (byte)(BeagleRemoteReleActives.REL1_ENABLED),
                ReleStatus = (byte)(BeagleRemoteReleState.REL1_CLOSED_ON | BeagleRemoteReleState.REL1_MAN_AUTO | BeagleRemoteReleState.REL2_OPEN_OFF | BeagleRemoteReleState.REL2_MAN_AUTO),
                Gs1MacAddress = new byte[] { 0xAA, 0xBB, 0xCC, 0xDD, 0xEE, 0xFF },
                Gs2MacAddress = new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 },
                BeagleTemperature = 30583,
                BeagleHumidity = 30583,
                FwEsp32Version = 1,
                LastCommandId = 0
            };
        }

        /// <summary>
        /// Bit 0 is set when the setpoint is positive and, in summer, below the temperature or, in
        /// winter, above it. The relay bits are then OR'd in; with relay 1 on and not in error,
        /// 0x3000 is added, which covers both 0x1000 and 0x2000. Example: winter, setpoint 200,
        /// temperature 190, relay 1 on without error gives 0x3001.
        /// </summary>
        private static UInt16 GetWiTimeFlags(bool summer, short setpoint, short temperature,
            bool remoterele1 = false, bool remoterele2 = false, bool remoterele1Error = false, bool remoterele2Error = false)
        {
            UInt16 flags = (UInt16)((setpoint <= 0) ? 0 : ((summer && setpoint < temperature) || (!summer && setpoint > temperature)) ? 1 : 0);

            if (remoterele1) flags |= 0x1000;
            if (remoterele2) flags |= 0x2000;
            if (remoterele1) if (!remoterele1Error) flags |= 0x3000;
            if (remoterele2) if (!remoterele2Error) flags |= 0x4000;

            return flags;
        }

        /// <summary>
        /// A true valve sets both valvola_H and valvola_C, a true resistence sets resistenza, and
        /// both false leave the state at 0.
        /// </summary>
        private static e_GFWOutputsAlarmsState GetFancoilOutputState(bool valve, bool resistence)
        {
            e_GFWOutputsAlarmsState outstate = (e_GFWOutputsAlarmsState)0;

            if (valve)
                outstate |= e_GFWOutputsAlarmsState.valvola_H | e_GFWOutputsAlarmsState.valvola_C;
            if (resistence)
                outstate |= e_GFWOutputsAlarmsState.resistenza;

            return outstate;
        }
        #endregion
        #endregion
    }
}
