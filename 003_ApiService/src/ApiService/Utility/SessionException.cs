/*
 * Turns an HTTP error into an exception whose text comes from the language manager. The text is
 * keyed by a session exception type, which is chosen from the app project id when the exception is
 * built. Callers can first ask ToThrowSessionException whether a response qualifies. It qualifies
 * only for 400 Bad Request whose description contains one of three token-related markers.
 */
using System;
using MITEVEX.Lang.Core;
using System.Net;

namespace ApiService.Utility;

public sealed class SessionException : Exception
{
    public e_SessionExceptionType ExceptionType { get; }
    public HttpStatusCode HttpErrorCode { get; }
    public string HttpErrorDescription { get; }

    /// <summary>
    /// The text is looked up on each access, so it follows the language manager's current state
    /// rather than one stored when the exception was made.
    /// </summary>
    public override string Message => LanguageManager.Instance[(int)ExceptionType, false];

    public SessionException(HttpStatusCode errorCodeHttp, string errorDescriptionHttp)
    {
        HttpErrorCode = errorCodeHttp;
        HttpErrorDescription = errorDescriptionHttp;
        ExceptionType = Decode();
    }

    public override string ToString()
    {
        // Unlike Message, this gives the raw HTTP code and description, not localized text.
        return "API http error code=" + HttpErrorCode.ToString() + ": " + HttpErrorDescription;
    }

    public static bool ToThrowSessionException(HttpStatusCode errorCodeHttp, string errorDescriptionHttp)
    {
        // A null description makes every check false, so the method returns false.
        return (errorCodeHttp == HttpStatusCode.BadRequest) &&
                (
                 errorDescriptionHttp?.Contains(ApiConstants.EX_FIRE_TOKEN_EXPIRED) == true ||
                 errorDescriptionHttp?.Contains(ApiConstants.EX_FIRE_INVALID_ID_TOKEN) == true ||
                 errorDescriptionHttp?.Contains(ApiConstants.EX_FIRE_CREDENTIAL_TOO_OLD_LOGIN_AGAIN) == true
                );
    }

    /// <summary>
    /// Only the GALRELIA_SMART project gets its own type; every other project shares
    /// FireTokenExpired.
    /// </summary>
    private e_SessionExceptionType Decode() => Manager.AppProjectId == e_AppProjectId.GALRELIA_SMART ?
                                               e_SessionExceptionType.FireTokenExpiredGalreliaSmart :
                                               e_SessionExceptionType.FireTokenExpired;
}
