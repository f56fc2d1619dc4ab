using ApiService.Models;
using ApiService.Utility;

namespace ApiService.Extensions
{
    /// <summary>
    /// Message must hold at least two elements, or the indexing throws.
    /// </summary>
    public static class IotMessageExtensions
    {
        /// <summary>
        /// Returns the mac followed by two nibbles composing an ubyte 
        /// </summary>
        /// <param name="msg">The IoT message</param>
        /// <returns>The mac built from the message</returns>
        public static string ToDmac(this IotMessageData msg) => ApiUtility.GetGMAC(msg.Mac, msg.Message[0], msg.Message[1]);
    }
}
