/*
 * Turns a failed HTTP reply into an e_ApiExceptionType and a translated message, and also holds a
 * fan-level lookup struct. The constructor stores the status code and the reply text, then decodes
 * the type at once. Decoding tests the text against the ApiConstants markers before falling back
 * to the status code. Message reads the decoded type each time and picks the translation by
 * Manager.AppProjectId, while ToString reports the raw status and text. e_GFWFanLimit stands
 * apart: it wraps one ushort and tells, for each level 0 to 4, whether that value allows the
 * level.
 */
using System;
using ApiService.Models;
using static ApiService.Models.DataStructs;
using MITEVEX.Lang.Core;

namespace ApiService.Utility
{
    /// <summary>
    /// A mutable value type: val is a public field, and each copy of the struct holds its own val.
    /// </summary>
    public struct e_GFWFanLimit
    {
        /// <summary>
        /// Static and writable, so this is one value shared across the program, not one per
        /// instance.
        /// </summary>
        public static byte FAN_SETPOINT_OFFSET = 100;
        public ushort val;

        public e_GFWFanLimit(ushort param)
        {
            val = param;
        }

        /// <summary>
        /// A membership test per level; levels above 4 always return false. With val 9, only level
        /// 1 is true (its single 9 case). With val 4, every level from 0 to 4 is true. With val 0
        /// or any val above 16, every level is false.
        /// </summary>
        public bool IsLevelEnabled(ushort level)
        {
            if (level == 0)
            {
                return (this.val >= 4 && this.val <= 8) || (this.val >= 15 && this.val <= 16);
            }
            else if (level == 1)
            {
                return (this.val >= 1 && this.val <= 7) || (this.val == 9) || (this.val >= 13 && this.val <= 16);
            }
            else if (level == 2)
            {
                return (this.val >= 1 && this.val <= 2) || (this.val >= 4 && this.val <= 5) ||
                    (this.val == 10) || (this.val >= 13 && this.val <= 16);
            }
            else if (level == 3)
            {
                return (this.val == 1) || (this.val == 4) || (this.val == 11) || (this.val == 13) || (this.val == 15);
            }
            else if (level == 4)
            {
                return (this.val >= 1 && this.val <= 6) || (this.val == 12);
            }

            return false;
        }
    }

    public sealed class ApiException : Exception
    {
        /// <summary>
        /// Set once in the constructor and never changed afterwards.
        /// </summary>
        public e_ApiExceptionType ApiExceptionType { get; }
        public System.Net.HttpStatusCode HttpErrorCode { get; }
        public string? HttpErrorDescription { get; }

        public override string Message
        {
            get
            {
                // The enum's numeric value, used both for the range test and, in the last case, as
                // the translation ID.
                int apiErrorCode = (int)this.ApiExceptionType;

                // For this project the 62 to 74 range shows translation 4216 with the number
                // appended, so 63 gives that text followed by ": 63". Every other type goes
                // through ApiUtility.
                if (Manager.AppProjectId == e_AppProjectId.GALRELIA_SMART)
                {
                    if (apiErrorCode > 61 && apiErrorCode < 75)
                        return LanguageManager.Instance[4216] + ": " + apiErrorCode.ToString();

                    return ApiUtility.ApiExceptionMessageToAASW18(this.ApiExceptionType);
                }

                // Outside that project, Unknown (a network-failure text) and CommunicationError
                // (an unmatched status) share translation 61.
                if (this.ApiExceptionType == e_ApiExceptionType.Unknown ||
                    this.ApiExceptionType == e_ApiExceptionType.CommunicationError)
                    return LanguageManager.Instance[61];

                // The bounds are strict: only 62 through 74 match, and 61 and 75 fall through to
                // the direct lookup.
                if (apiErrorCode > 61 && apiErrorCode < 75)
                    return LanguageManager.Instance[61] + ": " + apiErrorCode.ToString();

                // Any other type's number doubles as its text ID in LanguageManager.
                return LanguageManager.Instance[apiErrorCode];
            }
        }

        public ApiException(System.Net.HttpStatusCode errorCodeHttp, string? errorDescriptionHttp)
        {
            this.HttpErrorCode = errorCodeHttp;
            this.HttpErrorDescription = errorDescriptionHttp;
            // Decode reads both HTTP fields, so it must run after they are assigned.
            this.ApiExceptionType = Decode();
        }

        public override string ToString()
        {
            // Gives the raw status and reply text, not the translated Message.
            return $"API http error code={this.HttpErrorCode}: {this.HttpErrorDescription}";
        }

        private e_ApiExceptionType Decode()
        {
            // A null or empty text skips every marker test and goes straight to the status
            // mapping.
            if (!string.IsNullOrEmpty(this.HttpErrorDescription))
            {
                // The tests run in this order with case-sensitive Contains, and the first hit
                // returns. A network-failure text therefore wins over every marker below it.
                if (this.HttpErrorDescription.Contains(ApiConstants.EX_NO_INTERNET_1) ||
                    this.HttpErrorDescription.Contains(ApiConstants.EX_NO_INTERNET_2) ||
                    this.HttpErrorDescription.Contains(ApiConstants.EX_NO_INTERNET_3) ||
                    this.HttpErrorDescription.Contains(ApiConstants.EX_NO_INTERNET_4))
                    return e_ApiExceptionType.Unknown;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_USER_EXIST_0) ||
                    this.HttpErrorDescription.Contains(ApiConstants.EX_USER_EXIST_1))
                    return e_ApiExceptionType.EmailNotAvailable;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_USER_UNAUTHORIZED))
                    return e_ApiExceptionType.WrongUserOrPassword;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_DEVICE_PAIRED_0) ||
                    this.HttpErrorDescription.Contains(ApiConstants.EX_DEVICE_PAIRED_1))
                    return e_ApiExceptionType.DeviceAlreadyLinked;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_USER_INVALID_0) ||
                    this.HttpErrorDescription.Contains(ApiConstants.EX_USER_INVALID_1))
                    return e_ApiExceptionType.NoAccountWitThisEmail;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_DEVICE_INVALID_0) ||
                    this.HttpErrorDescription.Contains(ApiConstants.EX_DEVICE_INVALID_1) ||
                    this.HttpErrorDescription.Contains(ApiConstants.EX_DEVICE_INVALID_2) ||
                    this.HttpErrorDescription.Contains(ApiConstants.EX_DEVICE_INVALID_3) ||
                    this.HttpErrorDescription.Contains(ApiConstants.EX_DEVICE_INVALID_4))
                    return e_ApiExceptionType.ThermostatNotExistsForThisUSer;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_FIRE_USER_DISABLED))
                    return e_ApiExceptionType.FireUserDisabled;

                // The marker sought is "IOT_ERROR_" plus the enum value's GetHashCode, which for
                // an int-backed enum equals its number. If AccountCreationError were 63, the text
                // sought would be "IOT_ERROR_63".
                if (this.HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + e_ApiExceptionType.AccountCreationError.GetHashCode()))
                    return e_ApiExceptionType.AccountCreationError;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + e_ApiExceptionType.AccountLoginError.GetHashCode()))
                    return e_ApiExceptionType.AccountLoginError;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + e_ApiExceptionType.AccountLoadError.GetHashCode()))
                    return e_ApiExceptionType.AccountLoadError;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + e_ApiExceptionType.AccountEditError.GetHashCode()))
                    return e_ApiExceptionType.AccountEditError;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + e_ApiExceptionType.AccountResetPwError.GetHashCode()))
                    return e_ApiExceptionType.AccountResetPwError;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + e_ApiExceptionType.InviteGetListError.GetHashCode()))
                    return e_ApiExceptionType.InviteGetListError;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + e_ApiExceptionType.InviteSendError.GetHashCode()))
                    return e_ApiExceptionType.InviteSendError;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + e_ApiExceptionType.InviteAcceptError.GetHashCode()))
                    return e_ApiExceptionType.InviteAcceptError;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + e_ApiExceptionType.AccountSetFCMTokenError.GetHashCode()))
                    return e_ApiExceptionType.AccountSetFCMTokenError;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + e_ApiExceptionType.AccountRefreshTokenError.GetHashCode()))
                    return e_ApiExceptionType.AccountRefreshTokenError;

                if (this.HttpErrorDescription.Contains(ApiConstants.EX_IOT_ERROR + e_ApiExceptionType.AccountDeleteError.GetHashCode()))
                    return e_ApiExceptionType.AccountDeleteError;
            }

            // Reached when there is no text or no marker matched. Statuses 400, 401, 403, 404 and
            // 408 each get their own type, and 401 shares WrongUserOrPassword with the
            // INVALID_PASSWORD marker.
            switch (this.HttpErrorCode)
            {
                case System.Net.HttpStatusCode.BadRequest: return e_ApiExceptionType.RequestError;
                case System.Net.HttpStatusCode.Unauthorized: return e_ApiExceptionType.WrongUserOrPassword;
                case System.Net.HttpStatusCode.Forbidden: return e_ApiExceptionType.CheckLoginData;
                case System.Net.HttpStatusCode.NotFound: return e_ApiExceptionType.ResourceNotFound;
                case System.Net.HttpStatusCode.RequestTimeout: return e_ApiExceptionType.RequestTimeout;
            }

            // Any other status, such as 500 or 503, ends here.
            return e_ApiExceptionType.CommunicationError;
        }
    }
}
