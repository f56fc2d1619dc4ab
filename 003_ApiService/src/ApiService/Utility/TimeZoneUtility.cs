/*
 * Maps the timezone keys clients send to system TimeZoneInfo objects. TIMEZONES_V3 pairs each
 * accepted key with a system zone Id; FindTimezone looks a key up there and then searches a cached
 * list that TimezonesListFilteredGet builds once from the system zones whose Ids appear in the
 * table. GetDeviceTimezoneIdOrDefault normalizes an incoming zone string, falling back to the
 * machine's local zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ApiService.Utility;

public static class TimezoneUtility
{
    /// <summary>
    /// Timezone avaiable on the dwh
    /// </summary>
    public static readonly List<(string, string)> TIMEZONES_V3 = new List<(string, string)>
    {
        ("Europe/Amsterdam", "Europe/Amsterdam"),
        ("Europe/Athens", "Europe/Athens"),
        ("Europe/Belgrade", "Europe/Belgrade"),
        ("Europe/Berlin", "Europe/Berlin"),
        ("Europe/Bratislava", "Europe/Bratislava"),
        ("Europe/Brussels", "Europe/Brussels"),
        ("Europe/Bucharest", "Europe/Bucharest"),
        ("Europe/Budapest", "Europe/Budapest"),
        ("Europe/Chisinau", "Europe/Chisinau"),
        ("Europe/Copenhagen", "Europe/Copenhagen"),
        ("Europe/Dublin", "Europe/Dublin"),
        ("Europe/Helsinki", "Europe/Helsinki"),
        ("Europe/Istanbul", "Europe/Istanbul"),
        ("Europe/Kaliningrad", "Europe/Kaliningrad"),
        ("Europe/Kiev", "Europe/Kiev"),
        ("Europe/Lisbon", "Europe/Lisbon"),
        ("Europe/Ljubljana", "Europe/Ljubljana"),
        ("Europe/London", "Europe/London"),
        ("Europe/Luxembourg", "Europe/Luxembourg"),
        ("Europe/Madrid", "Europe/Madrid"),
        ("Europe/Malta", "Europe/Malta"),
        ("Europe/Minsk", "Europe/Minsk"),
        ("Europe/Monaco", "Europe/Monaco"),
        ("Europe/Moscow", "Europe/Moscow"),
        ("Europe/Oslo", "Europe/Oslo"),
        ("Europe/Paris", "Europe/Paris"),
        ("Europe/Podgorica", "Europe/Podgorica"),
        ("Europe/Prague", "Europe/Prague"),
        ("Europe/Riga", "Europe/Riga"),
        ("Europe/Rome", "Europe/Rome"),
        ("Europe/Samara", "Europe/Samara"),
        ("Europe/Sarajevo", "Europe/Sarajevo"),
        ("Europe/Saratov", "Europe/Saratov"),
        ("Europe/Simferopol", "Europe/Simferopol"),
        ("Europe/Skopje", "Europe/Skopje"),
        ("Europe/Sofia", "Europe/Sofia"),
        ("Europe/Stockholm", "Europe/Stockholm"),
        ("Europe/Tallinn", "Europe/Tallinn"),
        ("Europe/Tirane", "Europe/Tirane"),
        ("Europe/Ulyanovsk", "Europe/Ulyanovsk"),
        ("Europe/Vienna", "Europe/Vienna"),
        ("Europe/Vilnius", "Europe/Vilnius"),
        ("Europe/Volgograd", "Europe/Volgograd"),
        ("Europe/Warsaw", "Europe/Warsaw"),
        ("Europe/Zagreb", "Europe/Zagreb"),
        ("Europe/Zurich", "Europe/Zurich"),
        ("UTC-11", "Pacific/Niue"),
        ("UTC-10", "America/Adak"),
        ("UTC-9", "America/Yakutat"),
        ("UTC-8", "America/Los_Angeles"),
        ("UTC-7", "America/Denver"),
        ("UTC-6", "America/Chicago"),
        ("UTC-5", "America/Detroit"),
        ("UTC-4", "America/Moncton"),
        ("UTC-3", "America/Miquelon"),
        ("UTC-2", "Atlantic/Cape_Verde"),
        ("UTC-1", "Atlantic/Azores"),
        ("UTC+0", "Europe/London"),
        ("UTC+1", "Europe/Rome"),
        ("UTC+2", "Europe/Athens"),
        ("UTC+3", "Europe/Moscow"),
        ("UTC+4", "Europe/Samara"),
        ("UTC+5", "Indian/Maldives"),
        ("UTC+6", "Indian/Chagos"),
        ("UTC+7", "Asia/Bangkok"),
        ("UTC+8", "Asia/Shanghai"),
        ("UTC+9", "Asia/Tokyo"),
        ("UTC+10", "Australia/Brisbane"),
        ("UTC+11", "Pacific/Noumea"),
        ("UTC+12", "Pacific/Fiji"),
        ("UTC+13", "Pacific/Apia"),
        ("UTC+14", "Pacific/Kiritimati"),
    };

    /// <summary>
    /// Returns only the keys (Item1) in table order, from Europe/Amsterdam to UTC+14; several keys
    /// share one system Id, such as UTC+1 and Europe/Rome, which both resolve to Europe/Rome.
    /// </summary>
    public static List<string> TimezonesV3()
    {
        return TIMEZONES_V3.Select(t => t.Item1).ToList();
    }

    /// <summary>
    /// Filled by the first TimezonesListFilteredGet call and never reset.
    /// </summary>
    private static List<System.TimeZoneInfo> _Timezones;
    /// <summary>
    /// Return the list of the filtered candidate timezones
    /// </summary>
    /// <param name="candidateTzs"></param>
    /// <returns></returns>
    public static List<TimeZoneInfo> TimezonesListFilter(List<(string, string)> candidateTzs, Action<string> logger)
    {
        var systemTzs = System.TimeZoneInfo.GetSystemTimeZones()?.ToList();
        logger?.Invoke($"TLFilter: Found {systemTzs?.Count} system timezones. Candidates={candidateTzs?.Count}");

        // A null or empty candidate list skips filtering and returns every system zone.
        if(candidateTzs?.Count > 0)
        {
            var filteredTzs = new List<TimeZoneInfo>();
            foreach(var item in candidateTzs)
            {
                // Matching is by exact Id against Item2, so a candidate whose Id the system does
                // not know is dropped without error, and an Id that repeats in the candidates,
                // such as Europe/London for both Europe/London and UTC+0, adds the same zone more
                // than once.
                var info = systemTzs.FirstOrDefault(t => t.Id == item.Item2);
                if(info is not null)
                {
                    logger?.Invoke($"TLFilter: Id Found {info.Id} {info.StandardName} {info.BaseUtcOffset} system timezones");
                    filteredTzs.Add(info);
                }
            }
            return filteredTzs;
        }

        logger?.Invoke($"TLFilter: Error");
        return systemTzs;
    }

    /// <summary>
    /// Retrieve a filtered list of candidate timezones. The valuse are stored in a cache to avoid to recall TimeZoneInfo.GetSystemTimeZones()
    /// </summary>
    /// <param name="candidateTzs"></param>
    /// <returns></returns>
    public static List<TimeZoneInfo> TimezonesListFilteredGet(List<(string, string)> candidateTzs, Action<string> logger)
    {
        // The candidate list matters only on the first call; later calls return the cached list
        // whatever they pass.
        if(_Timezones is null)
        {
            _Timezones = TimezonesListFilter(candidateTzs, logger);
        }

        return _Timezones;
    }

    /// <summary>
    /// Given a timezone will try to localize it and return the matching timezoneinfo given the path
    /// describe in the var TIMEZONES_V3. The TIMEZONES_V3 is a mapping between the body and the response.   
    /// </summary>
    /// <param name="deviceTimezone"></param>
    /// <returns></returns>
    public static System.TimeZoneInfo FindTimezone(string deviceTimezone, Action<string> logger)
    {
        //Fin the localized timezone
        var candidateTimezone = TIMEZONES_V3.FirstOrDefault(
            ct => ct.Item1 == deviceTimezone); // (Europe/Rome, Europe/Rome)

        // An unknown key yields the default tuple whose Item1 is null, so the method returns null;
        // a known key such as UTC+8 resolves to Asia/Shanghai and then to that system zone if the
        // cached list holds it.
        if (!string.IsNullOrEmpty(candidateTimezone.Item1))
        {
            //Find the timebezone info fo the localized timezone            
            foreach(var t in TimezonesListFilteredGet(TIMEZONES_V3, logger))
            {
                if(t.Id == candidateTimezone.Item2)
                {
                    return t;
                }
            }
        }

        // Also reached when the key is known but its system Id was not found among the system
        // zones.
        return null;
    }

    public static string GetLocalId()
    {
        return System.TimeZoneInfo.Local.Id;
    }

    public static string GetDeviceTimezoneIdOrDefault(string deviceTimezone)
    {
        var zone = deviceTimezone;
        // Null, empty or whitespace input falls back to the machine's local zone Id.
        if (string.IsNullOrWhiteSpace(zone))
        {
            zone = GetLocalId();
        }

        var deviceTimezoneInfo = zone;
        // The literal Local maps to Europe/Rome; the test runs before trimming, so only the exact
        // string matches.
        if (zone == "Local")
        {
            deviceTimezoneInfo = "Europe/Rome";
        }

        return deviceTimezoneInfo?.Trim();
    }
}
