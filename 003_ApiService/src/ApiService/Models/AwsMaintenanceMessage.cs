/*
 * Models a maintenance message with an error code, a string-to-string message map, a user-blocking
 * flag and a polling interval in seconds, and pairs it with the time it was last read.
 */
#nullable disable
using Newtonsoft.Json;

using System.Collections.Generic;

namespace ApiService.Models
{
    public sealed class AwsMaintenanceMessage
    {
        public int error { get; set; }

        public Dictionary<string,string> message { get; set; }

        public bool block_user { get; set; }

        public int timer_polling_s { get; set; }

        public override string ToString()
        {
            return $"error={error}, messages={message?.Count}, blocking={block_user}, polling={timer_polling_s}s";
        }
    }

    /// <summary>
    /// Keeps the last received maintenance message together with LastRead. ToString embeds the
    /// message's own summary.
    /// </summary>
    public sealed class AwsMaintenanceMessageHandler
    {
        public AwsMaintenanceMessage AwsMessage { get; set; }
        public System.DateTime LastRead { get; set; }

        public override string ToString()
        {
            return $"msg={AwsMessage}, last={LastRead}";
        }
    }
}
