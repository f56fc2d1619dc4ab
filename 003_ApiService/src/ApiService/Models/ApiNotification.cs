/*
 * Defines a notification, an id plus a list of payloads, and a payload hierarchy. The base holds
 * the target phone and customer, the device subclasses add device fields plus an alarm or invite
 * id, and the admin subclass adds message text and parameters.
 */
#nullable disable
using ApiService.Utility;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Collections.Generic;

namespace ApiService.Models
{
    public class ApiNotification
    {
        public e_NotificationId id { get; set; }

        /// <summary>
        /// With Auto, Newtonsoft writes a $type marker for items whose runtime type differs from
        /// ApiNotificationData, so subclass fields survive a round trip through this list.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public List<ApiNotificationData> data { get; set; }

        public string result { get; set; }

        public string error { get; set; }

        public override string ToString()
        {
            // Prints the id as its byte value and the payload count; a null list prints an empty
            // count.
            return $"id={(byte)id}, data={data?.Count}, res={result}, err={error}";
        }
    }
    public class ApiNotificationData
    {
        public string account_customer { get; set; }

        public int phone_id { get; set; }

        public string phone_token { get; set; }

        public string phone_platform { get; set; }

        public e_Languages phone_language { get; set; }
    }

    /// <summary>
    /// Adds device fields that are shared by the alarm and invite payloads.
    /// </summary>
    public class ApiNotificationDevice : ApiNotificationData
    {
        public string device_mac { get; set; }

        public byte device_type { get; set; }

        public byte device_number { get; set; }

        public string device_name { get; set; }

        public string device_group { get; set; }
    }

    public sealed class ApiNotificationDeviceAlarm : ApiNotificationDevice
    {
        public int alarm_id { get; set; }
    }

    public sealed class ApiNotificationDeviceInvite : ApiNotificationDevice
    {
        public int invite_id { get; set; }
    }

    public sealed class ApiNotificationAdmin : ApiNotificationData
    {
        public string message { get; set; }

        public List<string> message_params { get; set; }

        public int message_id { get; set; }

        public override string ToString()
        {
            // Shows only the message, its id and the parameter count, not the phone fields
            // inherited from ApiNotificationData.
            return $"msg={message}, msg_id={message_id}, params={message_params?.Count}";
        }
    }
}
