using ApiService.Models;
using System;
using System.Linq;

namespace ApiService.Extensions
{
    public static class AwsMaintenanceExtensions
    {
        /// <summary>
        /// Evaluates if it is ok to call getstatus
        /// </summary>
        /// <param name="handler">Handler</param>
        /// <returns>True if getstatus operation is ok</returns>
        public static bool ToRefreshStatus(this AwsMaintenanceMessageHandler handler)
        {
            // With no message read yet, a status check is always due.
            if (handler?.AwsMessage == null)
            {
                return true;
            }

            // Once a message exists, polling only continues while error > 0. The wait is at least
            // 120 s: timer_polling_s = 30 waits 120 s, and 300 waits 300 s. LastRead is compared
            // with local DateTime.Now.
            return handler.AwsMessage.error > 0 && PollingTimerElapsed(handler);
        }

        /// <summary>
        /// Evalutes if polling time is passed from the time of the last read
        /// </summary>
        /// <param name="handler">Handler</param>
        /// <returns>True if polling time is passed, False otherwise</returns>
        public static bool PollingTimerElapsed(this AwsMaintenanceMessageHandler handler) =>
            handler.LastRead < DateTime.Now.AddSeconds(-Math.Max(120, handler.AwsMessage.timer_polling_s));

        /// <summary>
        /// Gets if the error message is bloking
        /// </summary>
        /// <param name="handler">Handler</param>
        /// <returns>True if the message is blocking, False otherwise</returns>
        public static bool ToErrorBlockingStatus(this AwsMaintenanceMessageHandler handler)
        {
            if (handler?.AwsMessage == null)
            {
                return false;
            }

            // A message blocks the user only when it reports an error and block_user is set.
            return handler.AwsMessage.error > 0 && handler.AwsMessage.block_user;
        }

        /// <summary>
        /// Gets the error message for the current language, or the default 
        /// </summary>
        /// <param name="handler">Handler</param>
        /// <returns>The error message for the current language</returns>
        public static string ToErrorBlockingMessage(this AwsMaintenanceMessageHandler handler, MITEVEX.Lang.Core.e_Languages language)
        {
            try
            {
                // Messages are keyed by the language's numeric value as a string. Any failure here
                // falls back to the EN entry, then to an empty string.
                return handler.AwsMessage.message[((int)language).ToString()];
            }
            catch
            {
                try
                {
                    return handler.AwsMessage.message[((int)MITEVEX.Lang.Core.e_Languages.EN).ToString()];
                }
                catch
                {
                    return "";
                }
            }
        }
    }
}
