/*
 * Wraps a list of guest invites with a non-serialized IdToken that only this assembly sets.
 */
#nullable disable
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ApiService.Models
{
    public sealed class ApiGuestInviteList
    {
        public List<ApiGuestInvite> invites { get; set; }

        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string IdToken { get; internal set; }
    }
}
