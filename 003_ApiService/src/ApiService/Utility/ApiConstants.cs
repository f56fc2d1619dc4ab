/*
 * Holds the cloud service's address settings, the route builders and the error markers that
 * ApiException looks for in reply texts. Each route helper returns a path built from a version
 * segment (API_V2 or API_V3) and, for some account routes, a customer segment. The error constants
 * are substrings, not whole messages. ApiException.Decode tests them with Contains in its own
 * fixed order, so the first listed marker that a reply contains decides its type.
 */
using System;

namespace ApiService.Utility
{
    /// <summary>
    /// The cloud service's root, its routes and the error texts its replies carry.
    /// The root is a setting: the environment variable API_ROOT_GALRELIA (for example
    /// http://127.0.0.1:5080/ for the local stand-in); without it the stand-in's default address on
    /// this machine is used. It is read on every request, so a change takes effect at once.
    /// </summary>
    public static class ApiConstants
    {
        /// <summary>
        /// Both names are public consts, so assemblies that use them compile the values in at build
        /// time.
        /// </summary>
        public const string API_ROOT_SETTING = "API_ROOT_GALRELIA";
        public const string API_ROOT_DEFAULT = "http://127.0.0.1:5080/";

        /// <summary>
        /// A property rather than a const, so its getter runs on every access and nothing is
        /// cached.
        /// </summary>
        public static string API_ROOT_GALRELIA
        {
            get
            {
                string root = Environment.GetEnvironmentVariable(API_ROOT_SETTING);
                // A missing, empty or whitespace-only variable falls back to the default.
                // Otherwise the value is trimmed, so " x/ " gives "x/". No trailing slash is
                // added, so a root set without one is used exactly as given.
                return string.IsNullOrWhiteSpace(root) ? API_ROOT_DEFAULT : root.Trim();
            }
        }

        /// <summary>
        /// Answers the caller's public address; it lives beside the account routes.
        /// </summary>
        public static string API_PUBLIC_IP => API_ROOT_GALRELIA.TrimEnd('/') + "/ip";

        /// <summary>
        /// These are the version segments passed as v to the builders below. For example,
        /// API_THERMO_LIST(API_V2) gives "v2/enduser/gateways".
        /// </summary>
        public const string API_V2 = "v2";
        public const string API_V3 = "v3";

        #region Account
        /// <summary>
        /// Builders that take a customer put it second: API_USER_CREATE("v3", "c1") gives
        /// "v3/c1/enduser/register". No builder starts with a slash, and nothing checks v or
        /// customer. An empty v therefore leaves an empty first segment, as in
        /// "/c1/enduser/register".
        /// </summary>
        public static string API_USER_CREATE(string v, string customer) => $"{v}/{customer}/enduser/register";
        public static string API_USER_DELETE(string v, string customer) => $"{v}/{customer}/enduser/delete";
        /// <summary>
        /// Login and account loading come in three path variants. Only the thermostat login takes a
        /// customer segment; the matching account load does not.
        /// </summary>
        public static string API_USER_LOGIN_ANA(string v) => $"{v}/enduser/analyzers/login";
        public static string API_USER_LOGIN_THERMO(string v, string customer) => $"{v}/{customer}/enduser/login";
        public static string API_USER_LOGIN_PM4(string v) => $"{v}/enduser/pm4/login";
        public static string API_USER_LOAD_ANA(string v) => $"{v}/enduser/analyzers/account";
        public static string API_USER_LOAD_THERMO(string v) => $"{v}/enduser/account";
        public static string API_USER_LOAD_PM4(string v) => $"{v}/enduser/pm4/account";
        public static string API_USER_EDIT(string v) => $"{v}/enduser/edit";
        public static string API_USER_PWD_RECOVERY(string v, string customer) => $"{v}/{customer}/enduser/recovery";
        public static string API_USER_EXCHANGE_TOKEN(string v) => $"{v}/enduser/token";
        public static string API_USER_SET_FCM_TOKEN(string v) => $"{v}/enduser/fcmtoken";
        /// <summary>
        /// All the skill routes share the enduser/skill prefix and differ only in their last
        /// segment.
        /// </summary>
        public static string API_USER_SKILL_AUTHCODE(string v) => $"{v}/enduser/skill/authcode";
        public static string API_USER_LOAD_SKILLTOKEN(string v) => $"{v}/enduser/skill/token";
        public static string API_USER_GET_ALEXA_STATUS(string v) => $"{v}/enduser/skill/status";
        public static string API_USER_UNLINK_ALEXA(string v) => $"{v}/enduser/skill/unlink";
        public static string API_USER_ALEXA_TOKEN_EXCHANGE(string v) => $"{v}/enduser/skill/exchange";
        public static string API_USER_ALEXA_ENABLE_LINK(string v) => $"{v}/enduser/skill/enable";
        public static string API_USER_ALEXA_CLID_STATE(string v) => $"{v}/enduser/skill/state";
        #endregion

        #region Devices
        /// <summary>
        /// The routes documented as followed by a MAC or a page number end in a slash, so that
        /// value is appended directly. For example, API_THERMO_GET("v2") plus a MAC gives
        /// "v2/enduser/thermo/" followed by the MAC.
        /// </summary>
        public static string API_THERMO_LIST(string v) => $"{v}/enduser/gateways";
        public static string API_THERMO_ADD(string v) => $"{v}/enduser/thermo";
        /// <summary>Followed by the device's MAC.</summary>
        public static string API_THERMO_GET(string v) => $"{v}/enduser/thermo/";
        public static string API_THERMO_EDIT(string v) => $"{v}/enduser/thermo/edit";
        public static string API_THERMO_DELETE(string v) => $"{v}/enduser/thermo/delete";
        public static string API_THERMO_DISASSOC(string v) => $"{v}/enduser/thermo/disassociate";
        /// <summary>Followed by the device's MAC.</summary>
        public static string API_THERMO_RT_STATUS(string v) => $"{v}/enduser/realtime_status/";
        /// <summary>Followed by the page number.</summary>
        public static string API_THERMO_RT_MULTI_STATUS(string v) => $"{v}/enduser/realtime_status/page/";
        /// <summary>Followed by the device's MAC.</summary>
        public static string API_THERMO_HISTORY_STATUS(string v) => $"{v}/enduser/history/";
        public static string API_THERMO_USER_COMMAND(string v) => $"{v}/enduser/command";
        public static string API_THERMO_REGISTRY(string v) => $"{v}/enduser/registry";
        #endregion

        #region Invites, alarms, statistics, notifications, releases
        /// <summary>
        /// These routes also take only the version. The stats, notification and release routes sit
        /// outside the enduser prefix.
        /// </summary>
        public static string API_GUEST_REQUEST_LIST(string v) => $"{v}/enduser/invites";
        public static string API_GUEST_REQUEST(string v) => $"{v}/enduser/invites/request";
        public static string API_GUEST_RESPONSE(string v) => $"{v}/enduser/invites/response";
        public static string API_ALARM_LIST(string v) => $"{v}/enduser/alarms";
        public static string API_ALARM_DELETE_LIST(string v) => $"{v}/enduser/alarms/delete";
        public static string API_UPLOAD(string v) => $"{v}/stats/upload";
        public static string API_NOTIFICATION_ADMIN(string v) => $"{v}/notification/admin";
        public static string API_NOTIFICATION_ALARM(string v) => $"{v}/notification/alarm";
        public static string API_RELEASE_DOSPACES(string v) => $"{v}/release/spaces";
        public static string API_RELEASE_RECALLS(string v) => $"{v}/release/recalls";
        public static string API_RELEASE_CHANGELOG(string v) => $"{v}/release/changelog";
        public static string API_RELEASE_NEWSLETTER(string v) => $"{v}/release/newsletter";
        public static string API_RELEASE_POLICY(string v) => $"{v}/release/policy";
        public static string API_RELEASE_FIRMWARE(string v) => $"{v}/release/firmware";
        public static string API_RELEASE_FIRMWARE_SIGN(string v) => $"{v}/release/firmware/sign";
        public static string API_RELEASE_FIRMWARE_KEY(string v) => $"{v}/release/firmware/key";
        public static string API_RELEASE_INSERT_UPDATE(string v) => $"{v}/release/update";
        #endregion

        #region Error texts found in the replies (ApiException / SessionException decode them)
        // Transport failures: no connection at all.
        public const string EX_NO_INTERNET_1 = "No such host is known";
        /// <summary>
        /// Decode returns Unknown when any of the four network texts appears in a reply, whatever
        /// the HTTP status.
        /// </summary>
        public const string EX_NO_INTERNET_2 = "Unable to resolve host";
        public const string EX_NO_INTERNET_3 = "Name or service not known";
        public const string EX_NO_INTERNET_4 = "Network is unreachable";

        // Sign-in service errors.
        public const string EX_USER_EXIST_0 = "EMAIL_EXISTS";
        /// <summary>
        /// Decode maps either "exists" marker to EmailNotAvailable.
        /// </summary>
        public const string EX_USER_EXIST_1 = "USER_EXISTS";
        /// <summary>
        /// Decode tests this after the "exists" markers, so a reply holding both maps to
        /// EmailNotAvailable.
        /// </summary>
        public const string EX_USER_UNAUTHORIZED = "INVALID_PASSWORD";
        /// <summary>
        /// Decode tests these two after the device-pairing markers and maps either one to
        /// NoAccountWitThisEmail.
        /// </summary>
        public const string EX_USER_INVALID_0 = "USER_NOT_FOUND";
        public const string EX_USER_INVALID_1 = "INVALID_EMAIL";
        public const string EX_FIRE_EMAIL_NOT_FOUND = "EMAIL_NOT_FOUND";
        public const string EX_FIRE_USER_DISABLED = "USER_DISABLED";
        public const string EX_FIRE_TOKEN_EXPIRED = "TOKEN_EXPIRED";
        public const string EX_FIRE_INVALID_ID_TOKEN = "INVALID_ID_TOKEN";
        public const string EX_FIRE_CREDENTIAL_TOO_OLD_LOGIN_AGAIN = "CREDENTIAL_TOO_OLD_LOGIN_AGAIN";

        // Device errors.
        public const string EX_DEVICE_PAIRED_0 = "DEVICE_ALREADY_PAIRED";
        public const string EX_DEVICE_PAIRED_1 = "DEVICE_ALREADY_LINKED";
        /// <summary>
        /// Decode maps all five device markers, from DEVICE_NOT_FOUND down to DEVICE_NOT_OWNED, to
        /// ThermostatNotExistsForThisUSer.
        /// </summary>
        public const string EX_DEVICE_INVALID_0 = "DEVICE_NOT_FOUND";
        public const string EX_DEVICE_INVALID_1 = "DEVICE_INVALID";
        public const string EX_DEVICE_INVALID_2 = "GATEWAY_NOT_FOUND";
        public const string EX_DEVICE_INVALID_3 = "GATEWAY_INVALID";
        /// <summary>
        /// Because it is grouped with the not-found texts, a device owned by someone else is
        /// reported the same way as an unknown one.
        /// </summary>
        public const string EX_DEVICE_INVALID_4 = "DEVICE_NOT_OWNED";

        /// <summary>
        /// Followed by the number of an e_ApiExceptionType, e.g. "IOT_ERROR_63".
        /// </summary>
        public const string EX_IOT_ERROR = "IOT_ERROR_";
        #endregion

        /// <summary>
        /// Same pattern as the login page's email check.
        /// </summary>
        public const string REGEX_PATTERN_EMAIL = "^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,63})+)$";
    }
}
