using ApiService.Models;
using ApiService.Utility;
using MITEVEX.Utility.Core;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace ApiService.Extensions
{
    /// <summary>
    /// Each call creates and disposes its own HttpClient, so the authorization header never leaks
    /// into other requests.
    /// </summary>
    public static class ApiNotificationExtensions
    {
        /// <summary>
        /// Sends the notification as an alarm to the notification API.
        /// </summary>
        /// <param name="notification">The notification to send</param>
        /// <param name="uri">The host</param>
        /// <param name="bearerToken">The authentication token</param>
        /// <returns>The notification returned by the API, or null if the request failed</returns>
        public static async Task<ApiNotification> SendAlarm(
            this ApiNotification notification,
            string uri,
            string bearerToken
        )
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                    "Bearer",
                    bearerToken
                );

                // Setting Path replaces any path already in uri. Only the scheme, host, port and
                // query of uri are kept.
                var builder = new System.UriBuilder(uri) { Path = ApiConstants.API_NOTIFICATION_ALARM(ApiConstants.API_V2) };
                var content = new StringContent(MITEVEX.Utility.Core.Utility.SerializeObject(notification, false, false));
                // This replaces the default text/plain content type. The new value carries no
                // charset, but the body stays UTF-8 encoded.
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                using (var response = await httpClient.PostAsync(builder.ToString(), content))
                {
                    // A non-success status gives null without reading the body. Network failures
                    // and timeouts are not caught and reach the caller.
                    if (response.IsSuccessStatusCode)
                    {
                        var json = await response.Content.ReadAsStringAsync();
                        return MITEVEX.Utility.Core.Utility.DeserializeObject<ApiNotification>(json);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Sends the notification as an alarm to the notification API.
        /// </summary>
        /// <param name="notification">The notification to send</param>
        /// <param name="bearerToken">The authentication token</param>
        /// <returns>The notification returned by the API, or null if the request failed</returns>
        /// <remarks>Uses the default API galrelia route as host</remarks>
        public static Task<ApiNotification> SendAlarm(this ApiNotification notification, string bearerToken) =>
            SendAlarm(notification, ApiConstants.API_ROOT_GALRELIA, bearerToken);
    }
}
