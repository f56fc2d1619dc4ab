/*
 * Carries the alarm records of one gateway: each entry holds a timestamp with its time-zone offset
 * plus raw status, alarm and relay bytes. The list adds the gateway's identity and the outcome
 * fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using ApiService.Utility;
using System.Text.Json.Serialization;

namespace ApiService.Models
{
    public sealed class ApiBeagleAlarm
    {
        public int id { get; set; }
        public uint timestamp { get; set; }
        public int timezone_offset { get; set; }
        public byte beagle_status { get; set; }
        public byte beagle_alarm { get; set; }
        public byte rele_active { get; set; }
        public byte rele_status { get; set; }
    }

    public sealed class ApiBeagleAlarmList
    {
        public string? gateway_mac { get; set; }
        public byte gateway_type { get; set; }
        public byte gateway_number { get; set; }
        public List<ApiBeagleAlarm>? alarms { get; set; }
        public string? result { get; set; }
        public string? error { get; set; }

        /// <summary>
        /// Hidden from both the System.Text.Json and Newtonsoft serializers, so the token never
        /// enters a payload. Only code in this assembly can set it.
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string? IdToken { get; internal set; }
    }
}
