/*
 * Backs the screen where a user either registers a new account or, when opened for editing with a
 * logged session, updates the stored profile; the same page also offers account deletion, sign-out
 * and a password-reset email request. Prepare picks the requested mode and header. OnAppearing
 * then either loads the profile from the server in the background or clears the form and prefills
 * the email saved in preferences, and finally fetches the public IP that is sent with the account.
 * The form fields are plain properties, so each bulk change ends with a refresh of all bindings.
 * RegisterOrUpdate validates the fields, builds an ApiAccount with consent flags, calls the edit
 * or create API and then sends the user to the home page; most server calls set Busy, keep any new
 * id token in the session and turn errors into alerts or a logout.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using ApiService.Extensions;
using System.Threading.Tasks;
using System;
using System.Text.RegularExpressions;
using ApiService.Models;
using ApiService.Utility;
using AASW15.Functions;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using MITEVEX.Lang.Core;

using MITEVEX.Utility.Core;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using AASW15.Localization;

namespace AASW15.ViewModels;

public partial class UserRegisterViewModel : BaseContentViewModel<RegisterParameter>
{
    /// <summary>
    /// Mode requested through Prepare; on its own it does not enable editing, because EditMode also
    /// requires a logged session.
    /// </summary>
    bool _EditMode = false;
    /// <summary>
    /// Public IP filled in by OnAppearing and sent as ip_address when the account is created or
    /// edited; it stays null until that lookup finishes.
    /// </summary>
    string _PhoneIP;

    public UserRegisterViewModel(ILoggerFactory logP, IUtilInfo util, IShellNavigationService navigation, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IVComService vcomService)
        : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
    {
        FooterVisibled = true;
        // Default only; Prepare replaces it with the parameter's EditingAccount value.
        _EditMode = true;
        _LoginPages = true; // Cosí la shell non viene disegnata
    }

    /// <summary>
    /// Tests the raw flag rather than EditMode, so a page opened for editing with no logged session
    /// still shows the update header while EditMode stays false.
    /// </summary>
    public override void Prepare(RegisterParameter parameter)
    {
        _EditMode = parameter.EditingAccount;
        if (_EditMode)
            HeaderText = LanguageManager.Instance[3149];//"Aggiorna il tuo profilo";
        else
            HeaderText = LanguageManager.Instance[3158];//"Registrazione a MT-Web";
    }

    /// <summary>
    /// Task from Task.Run for the background profile load started in edit mode.
    /// </summary>
    Task? _LoadingUser;
    /// <summary>
    /// Must be async void to match the overridden void lifecycle method; the try/catch around the
    /// whole body logs any failure so nothing escapes the method.
    /// </summary>
    public override async void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            NavBarText = null;
            NavBarIcon = null;

            // Edit mode loads the profile on a thread-pool task so the page is not held while the
            // server answers; a new registration starts from a blank form with only the last email
            // from preferences.
            if (EditMode)
                _LoadingUser = Task.Run(LoadUser);
            else
            {
                UserEmail = _Prefs.Get<Prefs.API_LOGIN_EMAIL>("", true);
                UserCompany = "";
                UserVAT = "";
                UserPhone = "";
                UserPrivacy1 = false;
                UserPrivacy2 = false;
                UserPrivacy3 = false;
                UserCommercial = false;
                // The fields are auto-properties with no change notification, so an empty property
                // name is raised to tell bindings that every property changed.
                OnPropertyChanged(string.Empty);
            }

            // Non blocchiamo la pagina per farci restituire l'ip
            (var publicIp, string? errP)= await ApiUtility.GeneratePublicIp();
            _PhoneIP = publicIp;
            // A failed lookup is only logged as a warning; the form keeps working with whatever
            // value came back.
            if (!string.IsNullOrWhiteSpace(errP))
                REG_W("getting public ip error: " + errP);

            return;

        }
        catch (Exception ex)
        {
            REG_E("Appearing error", ex);
        }
    }

    #region PROPERTIES

    /// <summary>
    /// True only when both the requested mode and a logged session hold; a null session service
    /// counts as not logged. Validation, the save button text and the edit-or-create branch all
    /// read this, so a logged-out user always gets the registration rules.
    /// </summary>
    public bool EditMode
    {
        get
        {
            var im = _SessionService?.IsLogged ?? false;
            return _EditMode && im;
        }
    }

    public string UserEmail { get; set; }
    public string UserPassword { get; set; }
    public string UserPasswordAgain { get; set; }
    public string UserCompany { get; set; }
    /// <summary>
    /// The VAT field is shown, and validated in RegisterOrUpdate, only when the UI language short
    /// code is "it".
    /// </summary>
    public bool UserVATVisible { get { return LanguageManager.Instance.ISOCodeShort == "it"; } }
    public string UserVAT { get; set; }
    public string UserPhone { get; set; }
    public bool UserPrivacy1 { get; set; }
    /// <summary>
    /// UserPrivacy2 and UserPrivacy3 are private, so only LoadUser and OnAppearing set them; they
    /// still decide two of the consent flags sent to the server.
    /// </summary>
    bool UserPrivacy2 { get; set; }
    bool UserPrivacy3 { get; set; }
    public bool UserCommercial { get; set; }

    /// <summary>
    /// Computed from EditMode on each read, so it depends on the login state as well as the
    /// requested mode.
    /// </summary>
    public string SaveButtonText
    {
        get
        {
            if (!EditMode)
                return LanguageManager.Instance[3151];//"Registrati";
            return LanguageManager.Instance[47]; //"SALVA" e non "ESEGUI"!
        }
    }

    //https://stackoverflow.com/questions/59717244/maui-how-can-i-underline-part-of-a-label

    public string PrivacyTextBefore => Utility.Delinker(LanguageManager.Instance[3156, true], true, false, false, false);
    /// <summary>
    /// The Before, Link and After pieces all come from localized string 3156 passed to Delinker;
    /// which piece is returned depends on which flag is true (first, second or fourth), so the view
    /// can style the middle part on its own.
    /// </summary>
    public string PrivacyTextLink => Utility.Delinker(LanguageManager.Instance[3156, true], false, true, false, false);
    public string PrivacyTextAfter => Utility.Delinker(LanguageManager.Instance[3156, true], false, false, false, true);

    /// <summary>
    /// Same three-way split as the privacy text, applied to string 3157.
    /// </summary>
    public string MarketingTextBefore => Utility.Delinker(LanguageManager.Instance[3157, true], true, false, false, false);
    public string MarketingTextLink => Utility.Delinker(LanguageManager.Instance[3157, true], false, true, false, false);
    public string MarketingTextAfter => Utility.Delinker(LanguageManager.Instance[3157, true], false, false, false, true);

    #endregion

    #region COMMANDS

    /// <summary>
    /// Expression-bodied, so each read builds a new Command wrapping RegisterOrUpdate; the command
    /// does not await that async void method.
    /// </summary>
    public System.Windows.Input.ICommand RegisterOrUpdateCommand => new Command(RegisterOrUpdate);

    /// <summary>
    /// Opens the privacy page whatever url the view passes; navigation failures are logged instead
    /// of thrown.
    /// </summary>
    public ICommand PrivacyUrlClickCommand => new Command<string>(async (url) =>
    {
        try
        {
            await NavigateTo<PrivacyViewModel>();
        }
        catch (Exception ex)
        {
            REG_E("Generic", ex);
        }
    });

    /// <summary>
    /// The toolkit attribute generates MarketingUrlClickCommand from this method; like the privacy
    /// command it opens a fixed page rather than the url.
    /// </summary>
    [RelayCommand]
    public async Task MarketingUrlClick(string url)
    {
        try
        {
            await NavigateTo<MarketingViewModel>();
        }
        catch (Exception ex)
        {
            REG_E("Generic", ex);
        }
    }

    /// <summary>
    /// Logs out through the session service with the same true argument used after a successful
    /// delete.
    /// </summary>
    public System.Windows.Input.ICommand DisconnectCommand => new Command(() =>
    {
        try
        {
            REG_I("Sign out...");
            _SessionService.Logout(true);
        }
        catch (Exception ex)
        {
            REG_E("Generic", ex);
        }
    });

    /// <summary>
    /// Cancella utente e server e poi esegue logout
    /// </summary>
    [RelayCommand]
    public async Task Delete()
    {
        // Flow: ask for confirmation, call the delete API, then act on its result string. "OK"
        // logs out and returns to the login page, "ERR" may carry a fresh id token that is stored
        // before the error alert, and any other value, or a null response, goes straight to that
        // alert.
        try
        {
            //Messaggio di conferma utente
            if (!(await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[4228/*ATTENZIONE!*/],
                                    string.Format(LanguageManager.Instance[4305 /*Cancellare il tuo profilo {0} e tutti i dati collegati?*/], UserEmail),
                                    LanguageManager.Instance[4306 /*Il tuo codice prodotto e il profilo utente verranno cancellati dai nostri server!*/],
                                    LanguageManager.Instance[4252/*Annulla*/],
                                    false))))
            {
                return; //Interrotto da utente
            }

            this.Busy = true;

            REG_I("User deletion");
            var resultAcc = await ApiService.Manager.Instance.DeleteAccountAsyncV2("galrelia", _SessionService.IdToken, _SessionService.RefreshToken);
            REG_I("User deleted, result=" + resultAcc?.result);

            // Busy is cleared on every exit path: here after the call, and in each catch block
            // below.
            Busy = false;
            if (resultAcc?.result == "OK")
            {
                //Il read session fornisce un nuovo token diverso da quello di login che su questo pacchetto utilizziamo
                _SessionService.Logout(true); // NON deve chiamare su server la cancellazione utente
                await _Dialog.NavigateFromMaster<UserLoginViewModel>(_shellNavigationService);
                return;
            }
            //Neccessario aggiornare il token?
            if (resultAcc?.result == "ERR")
            {
                // Storing the returned token means a retry sends it; the user still sees the
                // failure alert below.
                if (!string.IsNullOrEmpty(resultAcc?.idToken))
                    _SessionService.IdToken = resultAcc.idToken;
            }

            await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[4228 /*ATTENZIONE*/],
                                LanguageManager.Instance[4216 /*Errore nella cancellazione dell'utente*/],
                                LanguageManager.Instance[4217 /*Riprova*/], false));
        }
        catch (SessionException ex_ses)
        {
            REG_E("session error", ex_ses);
            Busy = false;
            // A session error ends in LogoutToRefreshSession with the exception message instead of
            // an alert.
            await LogoutToRefreshSession(ex_ses.Message);
        }
        catch (ApiException ex_api)
        {
            REG_E("API delete account error", ex_api);
            Busy = false;
            await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[4228 /*ATTENZIONE*/], ApiExceptionMessage(ex_api), LanguageManager.Instance[4217 /*Riprova*/], false));
        }
        catch (Exception ex)
        {
            REG_E("generic delete account error", ex);
            Busy = false;
            await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[4228 /*ATTENZIONE*/], ex.Message, LanguageManager.Instance[4217 /*Riprova*/], false));
        }
    }

    /// <summary>
    /// Cambia password
    /// </summary>
    [RelayCommand]
    public async Task ChangePassword()
    {
        // Requests a password-reset email for UserEmail: it checks that the email is present and
        // well formed, saves it to preferences, calls RecoverPasswordAsyncV2 and, on a non-null
        // reply, shows a neutral notice.
        try
        {
            /* ----- ERRORI ----- */
            List<string> messages = new List<string>();
            if (string.IsNullOrEmpty(UserEmail))
                messages.Add(LanguageManager.Instance[3150]);//"- il campo email è obbligatorio\n";

            if (messages.Count > 0)
            {
                // With one error the text reads the header, then ":", then a new line and " - "
                // before the message; more messages would each get their own " - " line.
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3160 /* Sono presenti i seguenti errori*/] + ":" + Environment.NewLine + " - " + string.Join(Environment.NewLine + " - ", messages), LanguageManager.Instance[LangID.OK]));
                return; //ERRORI in immissione
            }

            // Runs only after the empty check, so Regex.Match never receives a null email.
            if (!Regex.Match(UserEmail, ApiService.Utility.ApiConstants.REGEX_PATTERN_EMAIL).Success)//"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,63})+)$"
            {
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[4002]/* Formato email non valido*/, LanguageManager.Instance[LangID.OK]));
                return; //ERRORI in immissione
            }

            /* ----- CHIAMA API PER REGISTRAZIONE */
            Busy = true;

            // Saved before the call, so OnAppearing prefills this email next time even if the
            // request fails.
            _Prefs.Set<Prefs.API_LOGIN_EMAIL>(UserEmail);

            var userData = new ApiAccount() { email = UserEmail };
            var acc = await ApiService.Manager.Instance.RecoverPasswordAsyncV2("galrelia", userData);
            // Apart from exceptions, a null response is the only failure signal here.
            if (acc == null)
            {
                REG_E("Can't restore user password for " + UserEmail);
                Busy = false;
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[4004]/*Impossibile ripristinare la password, prova successivamente*/, LanguageManager.Instance[LangID.OK]));
                return;
            }

            Busy = false;

            await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[4102]/*Se l'utente è valido, verrà presto inviata un'email con un link che ti permetterà di creare una nuova password 'SafeWeight!'*/, LanguageManager.Instance[LangID.OK]));
        }
        catch (SessionException ex_ses)
        {
            REG_E("session error, it should not happen", ex_ses);//(Impossibile, viene mostrata la alert)
        }
        catch (ApiException ex_api)
        {
            REG_E("API login error", ex_api);
            Busy = false;
            // An API error whose HTTP description contains the email-not-found constant gets a
            // message formatted with the email; every other API error uses ApiExceptionMessage.
            if (ex_api.HttpErrorDescription?.Contains(ApiConstants.EX_FIRE_EMAIL_NOT_FOUND) ?? false)
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], string.Format(LanguageManager.Instance[4148], UserEmail), LanguageManager.Instance[LangID.OK]));
            else
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], ApiExceptionMessage(ex_api), LanguageManager.Instance[LangID.OK]));
        }
        catch (Exception ex)
        {
            REG_E("generic login error", ex);
            Busy = false;
            await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], ex.Message /*"Impossibile effettuare la registrazione, riprova successivamente"*/, LanguageManager.Instance[LangID.OK]));
        }
    }



    #endregion

    #region METHODS

    /// <summary>
    /// Validation runs in a fixed order, and each failing step shows one alert and returns before
    /// any server call: first the collected required-field errors, then email format, then password
    /// length, then the password match. Only when all of them pass does it branch into the edit or
    /// create request.
    /// </summary>
    async void RegisterOrUpdate()
    {
        try
        {
            REG_I("Account=" + UserEmail);                  

            /* ----- ERRORI ----- */
            List<string> messages = new List<string>();
            // In edit mode email and password are not required; the edit payload takes the email
            // from the loaded field and sends no password.
            if (!EditMode && string.IsNullOrEmpty(UserEmail))
                messages.Add(LanguageManager.Instance[3150]);//"- il campo email è obbligatorio\n";

            if (!EditMode && string.IsNullOrEmpty(UserPassword))
                messages.Add(LanguageManager.Instance[3153]);//"- il campo password è obbligatorio\n";

            if (UserVATVisible)
            {
                // Exactly 11 digits: "12345678901" passes, while "1234567890" (10 digits) or "1234
                // 5678901" fails; null fails without reaching the regex.
                if (UserVAT == null || !Regex.Match(UserVAT, "^[0-9]{11}$").Success)
                    messages.Add(LanguageManager.Instance[3154]);//"- il campo partita iva è obbligatorio\n";
            }

            // The phone must be longer than 7 characters: "1234567" is rejected, "12345678"
            // accepted; any characters count, not only digits.
            if (string.IsNullOrEmpty(UserPhone) || UserPhone.Length <= 7)
                messages.Add(LanguageManager.Instance[3155]);//"- il campo telefono è obbligatorio\n";

            if (!UserPrivacy1)//Dati personali generali
                messages.Add(LanguageManager.Instance[3161]);//"- E' necessario accettare le condizioni obbligatorie per l'utilizzo dell'app\n";

            if (messages.Count > 0)
            {
                // Messages are joined by new lines under the header, without the ":" and " - "
                // prefixes that ChangePassword adds.
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[3160 /* Sono presenti i seguenti errori*/] + Environment.NewLine + string.Join(Environment.NewLine, messages), LanguageManager.Instance[LangID.OK]));
                return; //ERRORI in immissione
            }

            //Corretto il formato email
            if (!EditMode && !Regex.Match(UserEmail, ApiService.Utility.ApiConstants.REGEX_PATTERN_EMAIL).Success)
            {
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[4002] /*Formato email non valido*/, LanguageManager.Instance[LangID.OK]));
                return; //ERRORI in immissione
            }

            //Corretta password
            if (!EditMode || !string.IsNullOrEmpty(UserPassword))
            {
                // When not editing, the required-field check has already returned on an empty
                // password, so UserPassword is non-null here; in edit mode the check runs only for
                // a non-empty password. Seven characters fail and eight pass.
                if (UserPassword.Length < 8)
                {
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[4003]/*Password non valida, minimo 8 caratteri*/, LanguageManager.Instance[LangID.OK]));
                    return; //ERRORI in immissione
                }
            }

            // Checked in both modes using string equality: two nulls or two equal strings pass,
            // while null against an empty string does not.
            if (UserPassword != UserPasswordAgain)
            {
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], LanguageManager.Instance[4006] /*Le 2 password non coincidono*/, LanguageManager.Instance[LangID.OK]));
                return;
            }

            /* ----- EDIT ----- */
            if (EditMode)
            {
                try
                {
                    Busy = true;

                    // Email goes to preferences before the request, as in ChangePassword.
                    _Prefs.Set<Prefs.API_LOGIN_EMAIL>(UserEmail);

                    //Per adesso facciamo così: lo aggiorniamo nello store.
                    var userData = new ApiAccount()
                    {
                        name = UserEmail,
                        email = UserEmail,
                        type = 0, //new2024
                        ip_address = _PhoneIP,
                        company_name = UserCompany,
                        vat = UserVAT,
                        phone = UserPhone
                    };
                    // Each ticked consent is added to the payload through AcceptanceUp; unticked
                    // ones are not added.
                    if (UserPrivacy1)
                        userData.AcceptanceUp(e_Acceptance.PrivacyPersonalGeneral);
                    if (UserPrivacy2)
                        userData.AcceptanceUp(e_Acceptance.PrivacyPersonalCultural);
                    if (UserPrivacy3)
                        userData.AcceptanceUp(e_Acceptance.PrivacyPersonalThird);
                    if (UserCommercial)
                        userData.AcceptanceUp(e_Acceptance.Commercial);

                    // The session's id and refresh tokens authorize the edit; a non-blank id token
                    // in the reply replaces the stored one.
                    var acc = await ApiService.Manager.Instance.EditAccountAsyncV2(userData, _SessionService.IdToken, _SessionService.RefreshToken);

                    REG_I("Account updated successfully for " + UserEmail);
                    //Inserisco sempre
                    if (!string.IsNullOrWhiteSpace(acc?.idToken))
                        _SessionService.IdToken = acc.idToken;

                    // The analytics event is tracked only after the update call returned without
                    // an exception.
                    AppCenterUtils.TrackEvent("UserEditProfile");

                    Busy = false;
                }
                catch (SessionException ex_ses)
                {
                    REG_E("session error", ex_ses);
                    Busy = false;
                    await LogoutToRefreshSession(ex_ses.Message);
                }
                catch (ApiException ex_api)
                {
                    REG_E("API.UPDATE USER", ex_api);
                    Busy = false;
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], ApiExceptionMessage(ex_api), LanguageManager.Instance[LangID.OK]));
                    return;
                }
                catch (Exception ex)
                {
                    REG_E("API.UPDATE USER", ex);
                    Busy = false;
                    await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], ex.Message, LanguageManager.Instance[LangID.OK]));
                    return;
                }
                // Navigation has its own try, so a failing GoToHomePage falls back to the absolute
                // Shell route of the summary menu.
                try
                {
                    _Dialog.GoToHomePage(_SessionService, _shellNavigationService);
                }
                catch (Exception ex)
                {
                    await _shellNavigationService.NavigateToAsync("//" + nameof(SummaryMenuViewModel));
                }
                // This return keeps the edit branch from reaching the registration code below.
                return;
            }

            /* ----- CHIAMA API PER REGISTRAZIONE */
            try
            {
                Busy = true;

                // As in the edit branch, the email is saved before the request.
                _Prefs.Set<Prefs.API_LOGIN_EMAIL>(UserEmail);

                var userData = new ApiAccount()
                {
                    name = UserEmail,
                    email = UserEmail,
                    password = UserPassword,
                    type = 0,//new 2024
                    ip_address = _PhoneIP,
                    company_name = UserCompany,
                    vat = UserVAT,
                    phone = UserPhone
                };
                if (UserPrivacy1)
                    userData.AcceptanceUp(e_Acceptance.PrivacyPersonalGeneral);
                if (UserPrivacy2)
                    userData.AcceptanceUp(e_Acceptance.PrivacyPersonalCultural);
                if (UserPrivacy3)
                    userData.AcceptanceUp(e_Acceptance.PrivacyPersonalThird);
                if (UserCommercial)
                    userData.AcceptanceUp(e_Acceptance.Commercial);

                // Creation sends the password and the key from userData.keygen(); the response is
                // not read, so success means only that no exception was thrown.
                var acc = await ApiService.Manager.Instance.CreateAccountAsyncV2("galrelia", userData, userData.keygen());

                // The password is stored in preferences only after the account was created.
                _Prefs.Set<Prefs.API_LOGIN_PASSWORD>(UserPassword);

                REG_I("Account created successfully");

                AppCenterUtils.TrackEvent("UserRegistered");
                Busy = false;

            }
            catch (SessionException ex_ses)
            {
                REG_E("session error, it should not happen", ex_ses);
            }
            catch (ApiException ex_api)
            {
                REG_E("API.CREATE USER", ex_api);
                Busy = false;
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], ApiExceptionMessage(ex_api), LanguageManager.Instance[LangID.OK]));
                return;
            }
            catch (Exception ex)
            {
                REG_E("API.CREATE USER", ex);
                Busy = false;
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], ex.Message, LanguageManager.Instance[LangID.OK]));
                return;
            }

            //Login automatico
            try
            {
                // Same navigation with fallback as the edit branch.
                _Dialog.GoToHomePage(_SessionService, _shellNavigationService);
            }
            catch (Exception ex)
            {
                await _shellNavigationService.NavigateToAsync("//" + nameof(SummaryMenuViewModel));
            }

        }
        catch (Exception ex)
        {
            // The outer catch covers the validation alerts and any failure outside the inner
            // handlers, and uses a different alert title string.
            REG_E("Generic", ex);
            await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], ex.Message, LanguageManager.Instance[LangID.OK]));
        }
    }

    /// <summary>
    /// Loads the profile with the tokens stored in preferences rather than the session's tokens,
    /// copies email, company, VAT, phone and the four consent flags into the form, and keeps any
    /// non-empty id token in the session. Because it is started through Task.Run, the assignments
    /// and the refresh run on a thread-pool thread.
    /// </summary>
    async void LoadUser()
    {
        try
        {
            Busy = true;

            var userData = await ApiService.Manager.Instance.LoadAccountAsyncV2(e_ApiUserType.NotENG, _Prefs.Get<Prefs.API_LOGIN_TOKEN_ACC>("", true), _Prefs.Get<Prefs.API_LOGIN_TOKEN_REF>("", true));

            REG_I("Editing account=" + userData.email);

            UserEmail = userData.email;
            UserCompany = userData.company_name;
            UserVAT = userData.vat;
            UserPhone = userData.phone;
            UserPrivacy1 = userData.AcceptanceIsActive(e_Acceptance.PrivacyPersonalGeneral);
            UserPrivacy2 = userData.AcceptanceIsActive(e_Acceptance.PrivacyPersonalCultural);
            UserPrivacy3 = userData.AcceptanceIsActive(e_Acceptance.PrivacyPersonalThird);
            UserCommercial = userData.AcceptanceIsActive(e_Acceptance.Commercial);

            if (!string.IsNullOrEmpty(userData.idToken))
                _SessionService.IdToken = userData.idToken;

            Busy = false;

            // Raised after every field is set, so one refresh updates all bindings.
            OnPropertyChanged(string.Empty);
        }
        catch (SessionException ex_ses)
        {
            REG_E("session error", ex_ses);
            Busy = false;
            await LogoutToRefreshSession(ex_ses.Message);
        }
        catch (ApiException ex_api)
        {
            REG_E("API.UPDATE USER error", ex_api);
            Busy = false;
            await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], ApiExceptionMessage(ex_api), LanguageManager.Instance[LangID.OK]));
        }
        catch (Exception ex)
        {
            REG_E("load user error", ex);
            Busy = false;
            await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[2900], ex.Message, LanguageManager.Instance[LangID.OK]));
        }
    }

    #endregion

    #region ** MSG **
    void REG_I(string message, [CallerMemberName] string caller = "REG_I") { Logger.I(caller + ": " + message, "REG_I"); }
    void REG_W(string message, [CallerMemberName] string caller = "REG_W") { Logger.W(caller + ": " + message, "REG_W"); }
    /// <summary>
    /// Errors join caller and message with a dot, for example "Delete.session error", and pass the
    /// exception along.
    /// </summary>
    void REG_E(string message, Exception? ex = null, [CallerMemberName] string caller = "REG_E") { Logger.E(caller + "." + message, ex, "REG_E"); }
    #endregion
}
