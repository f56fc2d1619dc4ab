/*
 * Carries raw statistics text, a result, a gmacv3 string and an IdToken that neither serializer
 * writes and only this assembly sets.
 */
#nullable disable
using System.Text.Json.Serialization;

namespace ApiService.Models
{
    public sealed class ApiStatistics
    {
        public string raw { get; set; }

        public string result { get; set; }

        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string IdToken
        {
            get; internal set;
        }

        public string gmacv3
        {
            get; set;
        }
    }
}
