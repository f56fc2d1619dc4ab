/*
 * Carries one guest invitation: sender, recipient email, the target device's MAC, type, number,
 * name, group and subgroup, plus the accept flag and the result and error text. Only IdToken is
 * excluded from serialization.
 */
#nullable disable
using ApiService.Utility;
using System.Text.Json.Serialization;

namespace ApiService.Models
{
    public sealed class ApiGuestInvite
    {
        public ApiGuestInvite()
        {
        }

        public string id { get; set; }

        public string from { get; set; }

        public string email { get; set; }

        public string mac_address { get; set; }
        public string type { get; set; }
        public string number { get; set; }
        public string name { get; set; }

        public string group { get; set; }

        public string subgroup { get; set; }

        public string timestamp { get; set; }

        public bool accept { get; set; }

        public string result { get; set; }

        public string error { get; set; }

        /// <summary>
        /// Prints every field in declaration order; a null or empty string shows as "---", and
        /// accept always prints as True or False. The labels emailFrom and emailTo stand for from
        /// and email.
        /// </summary>
        public override string ToString()
        {
            return "" +
                "id: " + (string.IsNullOrEmpty(id) ? "---" : id) + ", " +
                "emailFrom: " + (string.IsNullOrEmpty(from) ? "---" : from) + ", " +
                "emailTo: " + (string.IsNullOrEmpty(email) ? "---" : email) + ", " +
                "mac_address: " + (string.IsNullOrEmpty(mac_address) ? "---" : mac_address) + ", " +
                "type: " + (string.IsNullOrEmpty(type) ? "---" : type) + ", " +
                "number: " + (string.IsNullOrEmpty(number) ? "---" : number) + ", " +
                "name: " + (string.IsNullOrEmpty(name) ? "---" : name) + ", " +
                "group: " + (string.IsNullOrEmpty(group) ? "---" : group) + ", " +
                "subgroup: " + (string.IsNullOrEmpty(subgroup) ? "---" : subgroup) + ", " +
                "timestamp: " + (string.IsNullOrEmpty(timestamp) ? "---" : timestamp) + ", " +
                "accept: " + accept + ", " +
                "result: " + (string.IsNullOrEmpty(result) ? "---" : result) + ", " +
                "error: " + (string.IsNullOrEmpty(error) ? "---" : error) +
                "";
        }

        /// <summary>
        /// Not serialized by either library; only code in this assembly can set it.
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string IdToken { get; internal set; }
    }
}
