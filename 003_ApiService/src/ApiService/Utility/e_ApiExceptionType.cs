using ApiService.Models;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Text.Json;


namespace ApiService.Utility
{
  /// <summary>
  /// Specific API exceptions types
  /// </summary>
  public enum e_ApiExceptionType
  {
    /// <summary>
    /// Unknown
    /// </summary>
    Unknown = 0,
    ///* if no user/password accepted or requested entity is not found on 2xx or 4xx status
    EmailNotAvailable = 3363,

    // v3 (PM0 -T)
    WrongUserOrPassword = 3205,
    /// <summary>
    /// Codes 3363 to 3367 are consecutive. Keep each value unchanged, since codes are compared by
    /// number.
    /// </summary>
    DeviceAlreadyLinked = 3364,
    NoAccountWitThisEmail = 3365,
    ThermostatNotExistsForThisUSer = 3366,
    FireUserDisabled = 3367,

    // V1,V2 (also PM0 -T) ---obsoletes
    RequestError = 3204,

    // v1 (account)
    CheckLoginData = 3206,
    ResourceNotFound = 3207,

    RequestTimeout = 3232,

    // HTTP communication error (link is down or not accessible)
    CommunicationError = 61, // sync with similar Iot Server code

    // v1,v2 (account)
    AccountCreationError = 62,
    /// <summary>
    /// Local codes 61 to 74 are consecutive and far below the 3200 and 3360 codes, so the two
    /// ranges cannot collide.
    /// </summary>
    AccountLoginError = 63,
    AccountLoadError = 64,
    AccountEditError = 65,
    AccountResetPwError = 66,

    // v1,v2 (invite)
    InviteGetListError = 67,
    InviteSendError = 68,
    InviteAcceptError = 69,
    AccountSetFCMTokenError = 70, //

    //v2
    AccountRefreshTokenError = 71,
    AccountDeleteError = 72,
    CryptoTokenizerError = 73,
    AlexaApiCommError = 74,

    /// <summary>
    /// ApiExMax gets 75, one past AlexaApiCommError. A new code must go before it to keep it last.
    /// </summary>
    ApiExMax // sync with last code
  }

  /// <summary>
  /// Acceptance placeholders used to specify sent acceptances to Api.
  /// It is a flag enumeration.
  /// </summary>
  [Flags]
  public enum e_Acceptance
  {
    /// <summary>
    /// Flags combine, e.g. Privacy plus Marketing sends 3. None means no acceptance.
    /// </summary>
    None = 0,
    Privacy = 1 << 0,
    Marketing = 1 << 1,
    ThermoTermsAndConditions = 1 << 2,     // 4
    Thermo4568911 = 1 << 3,  // 8
    PM4TermsAndConditions = 1 << 4,    // 16

    // The analyzer app's consents: general personal data is the privacy flag, commercial use the
    // marketing one; the other two are flags of their own.
    PrivacyPersonalGeneral = Privacy,
    Commercial = Marketing,
    PrivacyPersonalCultural = 1 << 5,  // 32
    PrivacyPersonalThird = 1 << 6      // 64
  }



}
