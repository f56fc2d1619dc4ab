/*
 * Drives the login page. It loads the saved email and password into bindable properties, validates
 * what the user typed and calls Manager.Instance.LoginAnalyzersAsyncV2. It then stores the
 * returned id and refresh tokens in the session service, announces the change through the
 * messenger, and moves on through NextPage. When Constants.AUTOLOGIN is true, OnAppearing and
 * OnAppeared skip user input, log in with the credentials from Constants, and continue to the next
 * page even when that login fails. The password recovery and registration commands reuse the email
 * checks and store the email in preferences before their call or navigation.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.ComponentModel;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using AASW15.ViewModels.WPF;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MITEVEX.Lang.Core;
using System.Text.RegularExpressions;
using ApiService;
using ApiService.Models;
using MITEVEX.Utility.Core;

#nullable disable
namespace AASW15.ViewModels
{
    public partial class UserLoginViewModel : BaseContentViewModel
    {
        /// <summary>
        /// Backing field for AutoLogin. The constructor writes it directly, which raises no change
        /// notification, while the property setter goes through SetProperty.
        /// </summary>
        private bool _AutoLogin;

        /// <summary>
        /// Plain auto-property with no change notification, so OnAppeared raises OnPropertyChanged
        /// by hand after filling it from preferences.
        /// </summary>
        public string UserEmail
        {
            get;
            set;
        }

        /// <summary>
        /// Plain auto-property like UserEmail. Login clears the stored password preference in its
        /// finally block on every exit path.
        /// </summary>
        public string UserPassword
        {
            get;
            set;
        }

        public bool AutoLogin
        {
            get => _AutoLogin;

            set => SetProperty(ref _AutoLogin, value, nameof(AutoLogin));
        }

        /// <summary>
        /// Computed from the session on each read; nothing shown here raises a change notification
        /// for it.
        /// </summary>
        public bool ShowBack => _SessionService.IsLogged;

        public UserLoginViewModel(
         ILoggerFactory logP,
         IUtilInfo util,
         IShellNavigationService navigation,
         IMessenger messenger,
         IPrefService prefs,
         IUIService uiService,
         IUIDialog dialog,
         IVComService vcomService) : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
        {
            // In auto-login mode the header is left empty, because OnAppeared logs in and leaves
            // the page without user input.
            if (Constants.AUTOLOGIN(util.Windows7TLSBug))
                HeaderText = "";
            else
                HeaderText = LanguageManager.Instance["Login", false];
            FooterVisibled = true;
            _AutoLogin = false;
            _LoginPages = true;
        }

        public override void OnAppearing()
        {
            _Dialog.TopPageHasNoHistorySet(true);
            base.OnAppearing();
            NavBarText = null;
            NavBarIcon = null;

            // Only adjusts state in auto-login mode; the actual login runs later, in OnAppeared.
            if (AASW15.Functions.Constants.AUTOLOGIN(_UtilInfo.Windows7TLSBug))
            {
                Busy = false;
                AutoLogin = true;
            }
        }

        /// <summary>
        /// This is async void, so nothing awaits it. The outer catch is what keeps an exception
        /// from escaping the UI callback.
        /// </summary>
        public override async void OnAppeared()
        {
            try
            {
                base.OnAppeared();

                if (AASW15.Functions.Constants.AUTOLOGIN(_UtilInfo.Windows7TLSBug))
                {
                    try
                    {
                        // With no auto-login user, this throws an ApiException carrying
                        // HttpStatusCode.OK. That lands in the ApiException catch, which sets both
                        // tokens to "EmptyToken" and still continues to NextPage.
                        if (Constants.AUTOLOGIN_IOT_USR() == null)
                            throw new ApiService.Utility.ApiException(System.Net.HttpStatusCode.OK, "No need for login");
                        ApiAccount loginReq = new ApiAccount
                        {
                            email = Constants.AUTOLOGIN_IOT_USR(),
                            password = Constants.AUTOLOGIN_IOT_USR2()
                        };
                        // If Manager.Instance is null, the awaited expression is null and the
                        // await throws, which ends in the generic catch below.
                        ApiAccount apiAccount = await (Manager.Instance?.LoginAnalyzersAsyncV2(loginReq));
                        // Both tokens must be non-empty; a missing account or either empty token
                        // is treated as a failed login.
                        if (string.IsNullOrEmpty(apiAccount?.idToken) || string.IsNullOrEmpty(apiAccount?.refreshToken))
                            throw new Exception("Empty token");
                        _SessionService.IdToken = apiAccount.idToken;
                        _SessionService.RefreshToken = apiAccount.refreshToken;
                        LOGIN_I("ACCOUNT LOGGED SUCCESSFULLY");
                    }
                    catch (ApiService.Utility.SessionException e)
                    {
                        // Only logs; the session tokens keep whatever values they had, and the
                        // flow still continues to NextPage.
                        LOGIN_E("session error, it should not happen", e);
                    }
                    catch (ApiService.Utility.ApiException apiEx)
                    {
                        LOGIN_E("API login error", apiEx);
                        _SessionService.IdToken = "EmptyToken";
                        _SessionService.RefreshToken = "EmptyToken";
                    }
                    catch (Exception ex)
                    {
                        LOGIN_E("Can't login, entering anyway...", ex);
                        _SessionService.IdToken = "EmptyToken";
                        _SessionService.RefreshToken = "EmptyToken";
                    }
                    // Runs after the try block or any of its catches, so auto-login announces the
                    // logon change and navigates whichever branch ran.
                    _Messenger.Send<MessageUserLogonChanged, int>(new MessageUserLogonChanged(this), 0);
                    await NextPage();
                }
                else
                {
                    LOGIN_I("IsLogged=" + _SessionService.IsLogged.ToString());
                    UserEmail = _Prefs.Get<Prefs.API_LOGIN_EMAIL>("", true);
                    // Needed because UserEmail does not notify on its own; without this call the
                    // bound entry would not show the loaded value.
                    OnPropertyChanged("UserEmail");
                    UserPassword = _Prefs.Get<Prefs.API_LOGIN_PASSWORD>("", true);
                    OnPropertyChanged("UserPassword");
                }
            }
            catch (Exception ex)
            {
                LOGIN_E("Generic", ex);
            }
        }

        /// <summary>
        /// Expression-bodied, so each read of the property builds a new Command around Login.
        /// </summary>
        public ICommand LoginUserCommand => new Command(async () => await Login());

        public ICommand RegisterUserCommand => new Command(async () => await Register());

        public ICommand PasswordRecoveryCommand => new Command(async () =>
        {
            try
            {
                List<string> answer = new List<string>();
                // Recovery needs only the email; the password is not checked.
                if (string.IsNullOrEmpty(UserEmail))
                    answer.Add(LanguageManager.Instance["Email", false]);
                if (answer.Count > 0)
                {
                    // Message reads "Missing:" and then one " - " prefixed line per field, for
                    // example " - Email" when the email is empty.
                    bool num = await PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance["Alert", false], LanguageManager.Instance["Missing", false] + ":" + Environment.NewLine + " - " + string.Join(Environment.NewLine + " - ", (IEnumerable<string>)answer), LanguageManager.Instance["OK", false]));
                }
                else if (!Regex.Match(UserEmail, "^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,63})+)$").Success)
                {
                    bool num = await PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance["Alert", false], LanguageManager.Instance["InvalidEmail", false], LanguageManager.Instance["OK", false]));
                }
                else
                {
                    // The email is saved before the request, so it persists even when recovery
                    // fails.
                    Busy = true;
                    _Prefs.Set<Prefs.API_LOGIN_EMAIL>(UserEmail);
                    ApiAccount req = new ApiAccount()
                    {
                        email = UserEmail,
                    };
                    // The request carries only the email. A null result shows the PasswordRecovery
                    // alert, and any other result shows PasswordRecoveryOk.
                    ApiAccount apiAccount = await (Manager.Instance?.RecoverPasswordAsyncV2("galrelia", req));
                    if (apiAccount == null)
                    {
                        LOGIN_E("Can't restore user password for " + UserEmail);
                        Busy = false;
                        bool num = await PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance["Alert", false], LanguageManager.Instance["PasswordRecovery", false], LanguageManager.Instance["OK", false]));
                    }
                    else
                    {
                        Busy = false;
                        bool num = await PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance["Alert", false], LanguageManager.Instance["PasswordRecoveryOk", false], LanguageManager.Instance["OK", false]));
                    }
                }
            }
            catch (ApiService.Utility.SessionException e)
            {
                // Only logs; no alert is shown for this case.
                LOGIN_E("session error, it should not happen", e, "PasswordRecoveryCommand");
            }
            catch (ApiService.Utility.ApiException apiEx)
            {
                LOGIN_E("API login error", apiEx, "PasswordRecoveryCommand");
                Busy = false;
                // A description containing EX_FIRE_EMAIL_NOT_FOUND gets the localized
                // EmailNotFound text with the email inserted. Any other description, including a
                // null one (null != true is true), uses ApiExceptionMessage.
                if (apiEx.HttpErrorDescription?.Contains(ApiService.Utility.ApiConstants.EX_FIRE_EMAIL_NOT_FOUND) != true)
                {
                    bool num = await PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance["Alert", false], ApiExceptionMessage(apiEx), LanguageManager.Instance["OK", false]));
                }
                else
                {
                    bool num = await PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance["Alert", false], System.String.Format(LanguageManager.Instance["EmailNotFound", false], UserEmail), LanguageManager.Instance["OK", false]));
                }
            }
            catch (Exception ex)
            {
                LOGIN_E("generic login error", ex, "PasswordRecoveryCommand");
                Busy = false;
                // Non-API failures show the raw exception message.
                bool num = await PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance["Alert", false], ex.Message, LanguageManager.Instance["OK", false]));
            }
        });

        /// <summary>
        /// The RelayCommand attribute exposes this method to bindings as SwUpdateCommand.
        /// </summary>
        [RelayCommand]
        public async Task SwUpdate()
        {
            try
            {
                LOGIN_I("SW Update");
                // Records the event before navigating, so it is tracked even if navigation throws.
                Functions.AppCenterUtils.TrackEvent("SwUpdateCommand");
                await this.NavigateTo<J1SoftwareUpdateViewModel>();
            }
            catch (Exception ex)
            {
                LOGIN_E("FwUpdateCmd", ex);
            }
        }

        private async Task Register()
        {
            try
            {
                // Stores the typed email in preferences, then opens registration with
                // EditingAccount false.
                _Prefs.Set<Prefs.API_LOGIN_EMAIL>(UserEmail);
                await this.NavigateTo<UserRegisterViewModel, RegisterParameter>(new RegisterParameter() { EditingAccount = false});
            }
            catch (Exception ex)
            {
                LOGIN_E("Generic", ex);
            }
        }

        private async Task Login()
        {
            try
            {
                // Logs the typed email before any validation.
                LOGIN_I(UserEmail);
                // Collects the localized names of the empty fields. With both empty the alert
                // reads "Missing", then "Email" and "Password" on separate lines, without the " -
                // " prefix the recovery command uses.
                List<string> answer = new List<string>();
                if (string.IsNullOrEmpty(UserEmail))
                    answer.Add(LanguageManager.Instance["Email", false]);
                if (string.IsNullOrEmpty(UserPassword))
                    answer.Add(LanguageManager.Instance["Password", false]);
                if (answer.Count > 0)
                {
                    bool num = await PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance["Alert", false], LanguageManager.Instance["Missing", false] + System.Environment.NewLine + string.Join(System.Environment.NewLine, (IEnumerable<string>)answer), LanguageManager.Instance["OK", false]));
                }
                else if (!Regex.Match(UserEmail, "^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,63})+)$").Success)
                {
                    bool num = await PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance["Alert", false], LanguageManager.Instance["InvalidEmail", false], LanguageManager.Instance["OK", false]));
                }
                else if (UserPassword.Length < 8)
                {
                    // Passwords shorter than 8 characters are rejected here; a 7-character
                    // password never reaches the API.
                    bool num = await PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance["Alert", false], LanguageManager.Instance["InvalidPassword", false], LanguageManager.Instance["OK", false]));
                }
                else
                {
                    // The email preference is written before the call, so it stays saved even if
                    // the login throws.
                    Busy = true;
                    _Prefs.Set<Prefs.API_LOGIN_EMAIL>(UserEmail);
                    ApiAccount loginReq = new ApiAccount
                    {
                        email = UserEmail,
                        password = UserPassword
                    };
                    // Same call and token check as the auto-login path in OnAppeared; an empty
                    // token throws and ends in the generic catch.
                    ApiAccount apiAccount = await (Manager.Instance?.LoginAnalyzersAsyncV2(loginReq));
                    if (string.IsNullOrEmpty(apiAccount?.idToken) || string.IsNullOrEmpty(apiAccount?.refreshToken))
                        throw new Exception("Empty token");
                    _SessionService.IdToken = apiAccount.idToken;
                    _SessionService.RefreshToken = apiAccount.refreshToken;
                    // The logon message goes out as soon as the tokens are stored, before logging
                    // and navigation.
                    _Messenger.Send<MessageUserLogonChanged, int>(new MessageUserLogonChanged(this), 0);
                    string idToken = _SessionService.IdToken;
                    string refreshToken = _SessionService.RefreshToken;
                    // Logs at most the first 12 characters plus "...". A 40-character token shows
                    // 12 characters, and a token of 12 or fewer characters, or an empty one, is
                    // logged as it is.
                    LOGIN_W("galrelia idtoken=" + (string.IsNullOrEmpty(idToken) || idToken.Length <= 12 ? idToken : idToken.Substring(0, 12) + "..."));
                    LOGIN_W("galrelia refreshtoken=" + (string.IsNullOrEmpty(refreshToken) || refreshToken.Length <= 12 ? refreshToken : refreshToken.Substring(0, 12) + "..."));
                    // Busy is cleared before navigating away, not after.
                    Busy = false;
                    await NextPage();
                }
            }
            catch (ApiService.Utility.SessionException e)
            {
                // Only logs; no alert is shown here.
                LOGIN_E("session error, it should not happen", e);
            }
            catch (ApiService.Utility.ApiException apiEx)
            {
                LOGIN_E("API.LOGIN", apiEx);
                Busy = false;
                // API failures log the session out before the alert. The generic catch below does
                // not.
                _SessionService.Logout(true);
                bool num = await PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance["Alert", false], ApiExceptionMessage(apiEx), LanguageManager.Instance["OK", false]));
            }
            catch (Exception ex)
            {

                // Covers the "Empty token" exception and any other failure, showing ex.Message
                // without logging out.
                LOGIN_E("API.LOGIN", ex);
                Busy = false;
                bool num = await PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance["Alert", false], ex.Message, LanguageManager.Instance["OK", false]));
            }
            finally
            {
                // Clears the stored password on every exit path, successful or not, whether
                // validation failed or the call threw.
                _Prefs?.Set<Prefs.API_LOGIN_PASSWORD>("");
            }
        }

        /// <summary>
        /// Chooses where to go after login. If the session reports a paired device, it opens the
        /// main dialog for the device built from the saved serial. Otherwise, non-Windows platforms
        /// go to SummaryMenuViewModel and Windows goes to the find page.
        /// </summary>
        private async Task NextPage()
        {
            try
            {
                string lastSN;

                if (_SessionService.IsPairedPrefs(out lastSN))
                    await _Dialog.Main(_shellNavigationService, AASW15.Models.Device.CreateFromScanInfo(lastSN));
                else
                {
                    if (_UtilInfo.RuntimePlatform != e_RuntimePlatform.Windows)
                    {
                        // The "//" prefix makes this an absolute shell route to
                        // SummaryMenuViewModel.
                        await _shellNavigationService.NavigateToAsync("//" + nameof(SummaryMenuViewModel), (IDictionary<string, object>)null);
                    }
                    else
                    {
                        await this.NavigateTo<AASW15.ViewModels.WPF.FindViewModel>();
                    }
                }

            }
            catch (Exception ex)
            {

                LOGIN_E("Generic", ex);
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so a call from Login logs "Login: "
        /// followed by the message.
        /// </summary>
        private void LOGIN_I(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "LOGIN_I")
        {
            Logger.I(caller + ": " + message, "LOGIN_I");
        }

        private void LOGIN_W(string message, [System.Runtime.CompilerServices.CallerMemberName] string caller = "LOGIN_W")
        {
            Logger.W(caller + ": " + message, "LOGIN_W");
        }

        /// <summary>
        /// Error variant with an optional exception; it joins the caller and message with "."
        /// rather than ": ".
        /// </summary>
        private void LOGIN_E(string message, Exception ex = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "LOGIN_E")
        {
            Logger.E(caller + "." + message, ex, "LOGIN_E");
        }
    }
}
