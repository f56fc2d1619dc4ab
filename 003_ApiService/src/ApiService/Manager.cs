/*
 * Wraps the app's backend calls behind one shared Manager object. Most methods build a URI from
 * the API root constant and a versioned route, choose a bearer token, and pass the request to the
 * single IRequestProvider kept in a static field. Init, or the first read of Instance, creates
 * that provider, and every request method here goes through it. Most authenticated methods follow
 * the same sequence: check the id token with JwtUtility, exchange the refresh token through
 * RefreshTokenAsyncV2 when the check fails, send the request with the usable token, then copy that
 * token onto the returned model so the caller can keep it. Login, account creation, password
 * recovery and the public IP lookup send an empty token instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ApiService.Models;
using ApiService.Services;
using ApiService.Utility;

namespace ApiService
{
    /// <summary>
    /// Instances carry no state of their own because all three fields are static. A Manager
    /// reference obtained before a later Init call still sends through the provider that the later
    /// Init installed.
    /// </summary>
    public sealed class Manager : IApiIotV2
    {
        #region Singleton

        /// <summary>
        /// Holds the object that Instance returns. Each Init call replaces the whole object, and
        /// the Instance getter fills it only while it is null.
        /// </summary>
        static Manager _Instance;
        /// <summary>
        /// Read through the static AppProjectId property. Until the first Manager is constructed,
        /// it holds the enum's default value.
        /// </summary>
        static e_AppProjectId _AppProjectId;
        /// <summary>
        /// The one HTTP provider used by every request method in this class. It is null until the
        /// first Manager is constructed.
        /// </summary>
        static IRequestProvider _RequestProvider;

        /// <summary>
        /// Private by default accessibility, so only Init and the Instance getter can construct a
        /// Manager. It assigns the static fields, not instance fields, so each construction swaps
        /// the project id and the provider for every caller at once.
        /// </summary>
        Manager(e_AppProjectId appProjectId, INativeHttpMessageHandler? h, TimeSpan? timeout = null)
        {
            _AppProjectId = appProjectId;
            _RequestProvider = new RequestProvider(h, timeout);
        }

        /// <summary>
        /// Call this before any request to choose the project, an optional native HTTP handler and
        /// an optional timeout. The handler and timeout are handed straight to RequestProvider,
        /// which applies them. Calling Init again builds a new provider and a new instance, and all
        /// later calls use them.
        /// </summary>
        public static void Init(e_AppProjectId appProjectId, INativeHttpMessageHandler? h = null, TimeSpan? timeout = null)
        {
            _Instance = new Manager(appProjectId, h, timeout);
        }

        public static Manager Instance
        {
            get
            {
                // If Instance is read before Init has been called, a default instance is created
                // with the Normevo project, no native handler and the provider's default timeout.
                // A later Init still replaces that default.
                if (_Instance == null)
                {
                    _Instance = new Manager(e_AppProjectId.Normevo, null);
                }

                return _Instance;
            }
        }


        /// <summary>
        /// Generic pass-through that uses the same type for the request body and the result, and
        /// sends an empty token. The apiException flag is forwarded unchanged, so its effect is
        /// decided inside the provider.
        /// </summary>
        public Task<TResult> PostAsync<TResult>(string uri, TResult data, bool apiException)
        {
            return _RequestProvider.PostAsync(uri, data, "", apiException);
        }

        /// <summary>
        /// Static, so reading it does not trigger the default instance that Instance creates. If no
        /// Manager has been built yet, it returns the enum default.
        /// </summary>
        public static e_AppProjectId AppProjectId => _AppProjectId;

        /// <summary>
        /// Exposes the shared provider to other code. For the same reason as AppProjectId, it can
        /// be null if read before Init or Instance.
        /// </summary>
        public static IRequestProvider Provider => _RequestProvider;

        #endregion

        #region Account V2
        /// <summary>
        /// Writes key onto the caller's own account object before sending, so the caller sees that
        /// change after the call. The customer goes into the route path, and no token is sent.
        /// </summary>
        public async Task<ApiAccount> CreateAccountAsyncV2(string customer, ApiAccount account, string key)
        {
            account.key = key;

            // Every route in this class is built the same way. Start from the API root constant,
            // set Path from an ApiConstants route helper given the version string, then convert
            // the builder to the absolute URI string the provider expects.
            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_USER_CREATE(ApiConstants.API_V2, customer);
            string uri = builder.ToString();

            return await _RequestProvider.PostAsync(uri, account, "");
        }

        /// <summary>
        /// Removes the account through a DELETE request with no body. The customer is part of the
        /// route.
        /// </summary>
        public async Task<ApiAccount> DeleteAccountAsyncV2(string customer, string idToken, string refreshToken)
        {
            var validIdToken = "";

            // Token selection used throughout the class. If JwtUtility reports the id token
            // invalid, RefreshTokenAsyncV2 trades the refresh token for a new id token and sends
            // the expired one as its authorization; otherwise the given token is used as is. Any
            // exception from the refresh propagates before the main request is made.
            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;


            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_USER_DELETE(ApiConstants.API_V2, customer);
            string uri = builder.ToString();

            var ret = await _RequestProvider.DeleteAsync<ApiAccount>(uri, validIdToken);
            // Stamping the usable token on the result is how the caller learns about a refresh. If
            // the stamped token differs from the one passed in, it is the newer token returned by
            // RefreshTokenAsyncV2.
            ret.idToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// Picks the login route by user type, and only the IOT route takes the customer, so the
        /// ANALYZER and PM4 branches ignore it. An unlisted type throws before any request is sent.
        /// The account is posted with an empty token.
        /// </summary>
        private async Task<ApiAccount> LoginAsyncV2(string customer, e_ApiUserType appUserType, ApiAccount account)
        {
            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);

            switch (appUserType)
            {
                case e_ApiUserType.ANALYZER:
                    builder.Path = ApiConstants.API_USER_LOGIN_ANA(ApiConstants.API_V2);
                    break;
                case e_ApiUserType.IOT:
                    builder.Path = ApiConstants.API_USER_LOGIN_THERMO(ApiConstants.API_V2, customer);
                    break;
                case e_ApiUserType.PM4:
                    builder.Path = ApiConstants.API_USER_LOGIN_PM4(ApiConstants.API_V2);
                    break;
                default:
                    throw new Exception("Unknown user app type " + appUserType.ToString());
            }

            string uri = builder.ToString();

            return await _RequestProvider.PostAsync(uri, account, "");
        }

        public async Task<ApiAccount> LoginIotAsyncV2(string customer, ApiAccount account)
        {
            // Routes to the IOT branch, the only login branch that places customer in the path.
            return await LoginAsyncV2(customer, e_ApiUserType.IOT, account);
        }

        public async Task<ApiAccount> LoginAnalyzersAsyncV2(ApiAccount account)
        {

            // The fixed customer string has no effect, because the ANALYZER branch of LoginAsyncV2
            // builds its route without the customer.
            return await LoginAsyncV2("galrelia", e_ApiUserType.ANALYZER, account);
        }

        public async Task<ApiAccount> LoginPM4AsyncV2(ApiAccount account)
        {

            // As with the analyzer login, the PM4 branch builds its route without the customer, so
            // the fixed string passed here is not used.
            return await LoginAsyncV2("galrelia", e_ApiUserType.PM4, account);
        }

        /// <summary>
        /// Uses the same route choice as LoginAsyncV2, except that none of the load routes take a
        /// customer. The unknown-type throw is a plain Exception, so the ApiException catch below
        /// does not handle it. An ApiException from the refresh or from the GET is thrown again to
        /// the caller.
        /// </summary>
        public async Task<ApiAccount> LoadAccountAsyncV2(e_ApiUserType appUserType, string idToken, string refreshToken)
        {
            try
            {

                var validIdToken = "";

                if (!JwtUtility.Instance.JwtIsValid(idToken))
                    validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
                else
                    validIdToken = idToken;

                UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);

                switch (appUserType)
                {
                    case e_ApiUserType.ANALYZER:
                        builder.Path = ApiConstants.API_USER_LOAD_ANA(ApiConstants.API_V2);
                        break;
                    case e_ApiUserType.IOT:
                        builder.Path = ApiConstants.API_USER_LOAD_THERMO(ApiConstants.API_V2);
                        break;
                    case e_ApiUserType.PM4:
                        builder.Path = ApiConstants.API_USER_LOAD_PM4(ApiConstants.API_V2);
                        break;
                    default:
                        throw new Exception("Unknown user app type " + appUserType.ToString());
                }

                string uri = builder.ToString();

                // The account comes back from a GET with the usable token as authorization, and
                // that token is then stamped on it.
                var ret = await _RequestProvider.GetAsync<ApiAccount>(uri, validIdToken);
                ret.idToken = validIdToken;
                return ret;
            }
            catch (ApiException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Posts the edited account with the usable token and returns the server's copy of the
        /// account with that token stamped on it.
        /// </summary>
        public async Task<ApiAccount> EditAccountAsyncV2(ApiAccount account, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_USER_EDIT(ApiConstants.API_V2);
            string uri = builder.ToString();

            var ret = await _RequestProvider.PostAsync(uri, account, validIdToken);
            ret.idToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// Sent without authentication, using an empty token. The customer is part of the route,
        /// and the account is the request body.
        /// </summary>
        public async Task<ApiAccount> RecoverPasswordAsyncV2(string customer, ApiAccount account)
        {
            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_USER_PWD_RECOVERY(ApiConstants.API_V2, customer);
            string uri = builder.ToString();

            return await _RequestProvider.PostAsync(uri, account, "");
        }

        /// <summary>
        /// Exchanges a refresh token for a new id token. The body carries only refreshToken, and
        /// the expired id token is sent as the request's token. The response body is read as a
        /// string, and the other methods use it directly as the new bearer token. This method does
        /// not check or refresh anything itself, so a rejected refresh token shows up as whatever
        /// the provider raises or returns.
        /// </summary>
        public async Task<string> RefreshTokenAsyncV2(string refreshToken, string expiredTokenId)
        {

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_USER_EXCHANGE_TOKEN(ApiConstants.API_V2);
            string uri = builder.ToString();

            var account = new FireAccount {
                refreshToken = refreshToken 
            };

            // The first type argument is the result type and the second is the body type. Every
            // two-argument PostAsync call in this class uses that order.
            return await _RequestProvider.PostAsync<string, FireAccount>(uri, account, expiredTokenId);
        }
        #endregion

        #region Devices V2
        /// <summary>
        /// Posts the device's PhoneInfo with the usable token and stamps that token on the returned
        /// PhoneInfo, following the same pattern as the account calls.
        /// </summary>
        public async Task<PhoneInfo> SetFcmTokenAsyncV2(PhoneInfo account, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_USER_SET_FCM_TOKEN(ApiConstants.API_V2);
            string uri = builder.ToString();

            var ret = await _RequestProvider.PostAsync(uri, account, validIdToken);
            ret.IdToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// Lists the user's gateways with a GET. The whole list object carries the usable token in
        /// IdToken.
        /// </summary>
        public async Task<ApiGatewayList> GetIotDeviceListAsyncV2(string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_THERMO_LIST(ApiConstants.API_V2);
            string uri = builder.ToString();

            var ret = await _RequestProvider.GetAsync<ApiGatewayList>(uri, validIdToken);
            ret.IdToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// Creates a gateway by posting it to the add route, and returns the server's version with
        /// the usable token stamped on it.
        /// </summary>
        public async Task<ApiGateway> CreateGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_THERMO_ADD(ApiConstants.API_V2);
            string uri = builder.ToString();

            var ret = await _RequestProvider.PostAsync(uri, gateway, validIdToken);
            ret.IdToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// Addresses one gateway by MAC, type and number. The MAC is concatenated onto the route
        /// path with no separator added here, so the route helper's output decides what sits
        /// between them. Type and number become query parameters.
        /// </summary>
        public async Task<ApiGateway> GetGatewayAsyncV2(string macAddress, byte type, byte number, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_THERMO_GET(ApiConstants.API_V2) + macAddress;
            // BuildQuery is applied twice, once per parameter, before the result is turned into a
            // string. Bytes print in decimal, so for type 2 and number 0 the query carries type=2
            // and number=0.
            string uri = ApiUtility.BuildQuery(ApiUtility.BuildQuery(builder, "type=" + type.ToString()), "number=" + number.ToString()).ToString();

            var ret = await _RequestProvider.GetAsync<ApiGateway>(uri, validIdToken);
            ret.IdToken = idToken; // not changed so set original token
            return ret;
        }

        /// <summary>
        /// Edits a gateway by posting it with the usable token to the edit route.
        /// </summary>
        public async Task<ApiGateway> EditGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_THERMO_EDIT(ApiConstants.API_V2);
            string uri = builder.ToString();

            var ret = await _RequestProvider.PostAsync(uri, gateway, validIdToken);
            ret.IdToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// Deletion here is a POST of the gateway to the delete route. DeleteAccountAsyncV2, by
        /// contrast, uses DELETE with no body.
        /// </summary>
        public async Task<ApiGateway> DeleteGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_THERMO_DELETE(ApiConstants.API_V2);
            string uri = builder.ToString();

            var ret = await _RequestProvider.PostAsync(uri, gateway, validIdToken);
            ret.IdToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// Posts the gateway to the disassociate route, following the same token and stamping
        /// pattern as the edit and delete calls.
        /// </summary>
        public async Task<ApiGateway> DissociateGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_THERMO_DISASSOC(ApiConstants.API_V2);
            string uri = builder.ToString();

            var ret = await _RequestProvider.PostAsync(uri, gateway, validIdToken);
            ret.IdToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// Uses the same MAC path and type/number query as GetGatewayAsyncV2. Unlike that method,
        /// it stamps the usable token on the result.
        /// </summary>
        public async Task<ApiGatewayRealTimeStatus> GetRealTimeStatusAsyncV2(string macAddress, byte type, byte number, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_THERMO_RT_STATUS(ApiConstants.API_V2) + macAddress;
            string uri = ApiUtility.BuildQuery(ApiUtility.BuildQuery(builder, "type=" + type.ToString()), "number=" + number.ToString()).ToString();

            var ret = await _RequestProvider.GetAsync<ApiGatewayRealTimeStatus>(uri, validIdToken);
            ret.IdToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// Fetches one page of real-time statuses for several gateways.
        /// </summary>
        public async Task<IEnumerable<ApiGatewayRealTimeStatus>> GetRealTimeMultiStatusAsyncV2(int page, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            // The page number is appended straight onto the route path. For example, page 3 adds
            // the digit 3 to the end of whatever the route helper returns.
            builder.Path = ApiConstants.API_THERMO_RT_MULTI_STATUS(ApiConstants.API_V2) + page.ToString();
            string uri = builder.ToString();

            // The result is read as IList and returned as IEnumerable, so no copy of the list is
            // made.
            IEnumerable<ApiGatewayRealTimeStatus> ret = await _RequestProvider.GetAsync<IList<ApiGatewayRealTimeStatus>>(uri, validIdToken);
            // A list has no token property, so the usable token is put on the last element only.
            // An empty page therefore returns no token at all.
            var last = ret.LastOrDefault();
            if (last != null)
                last.IdToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// Uses the same MAC path and type/number query as GetGatewayAsyncV2, and reads a history
        /// status instead of a real-time one.
        /// </summary>
        public async Task<ApiGatewayHistoryStatus> GetHistoricalStatusAsyncV2(string macAddress, byte type, byte number, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_THERMO_HISTORY_STATUS(ApiConstants.API_V2) + macAddress;
            string uri = ApiUtility.BuildQuery(ApiUtility.BuildQuery(builder, "type=" + type.ToString()), "number=" + number.ToString()).ToString();

            var ret = await _RequestProvider.GetAsync<ApiGatewayHistoryStatus>(uri, validIdToken);
            ret.IdToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// Sends parameters to the user command route. The result is returned without a token
        /// stamped on it, so a refresh done here is not passed back through the result.
        /// </summary>
        public async Task<ApiGatewayParameters> PublishParamsAsyncV2(ApiGatewayParameters parameters, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_THERMO_USER_COMMAND(ApiConstants.API_V2);
            string uri = builder.ToString();

            var ret = await _RequestProvider.PostAsync(uri, parameters, validIdToken);
            return ret;
        }

        /// <summary>
        /// Posts the gateway to the registry route. The parameter is reassigned to the server's
        /// reply, which does not change the caller's own reference. No token is stamped on the
        /// reply.
        /// </summary>
        public async Task<ApiGateway> RegisterDeviceAsyncV2(ApiGateway gw, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_THERMO_REGISTRY(ApiConstants.API_V2);
            string uri = builder.ToString();

            gw = await _RequestProvider.PostAsync(uri, gw, validIdToken);
            return gw;
        }

        /// <summary>
        /// The body holds idToken exactly as passed in, which may be the expired one, together with
        /// the refresh token. The request's own authorization uses the usable token. The response
        /// is read as a string.
        /// </summary>
        public async Task<string> GenerateSkillAuthCodeV2(string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_USER_SKILL_AUTHCODE(ApiConstants.API_V2);
            string uri = builder.ToString();

            var token = new FireAccount
            {
                idToken = idToken,
                refreshToken = refreshToken
            };

            return await _RequestProvider.PostAsync<string,FireAccount>(uri, token, validIdToken);
        }
        /// <summary>
        /// Reads the stored skill token as a string with a GET. A string has no token property, so
        /// a refresh here is not reported back to the caller. An ApiException is thrown again
        /// unchanged.
        /// </summary>
        public async Task<string> LoadAlexaTokenAsyncV2(e_ApiUserType appUserType, string idToken, string refreshToken)
        {

            try
            {
                var validIdToken = "";

                if (!JwtUtility.Instance.JwtIsValid(idToken))
                    validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
                else
                    validIdToken = idToken;

                UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);

                builder.Path = ApiConstants.API_USER_LOAD_SKILLTOKEN(ApiConstants.API_V2);


                string uri = builder.ToString();

                return await _RequestProvider.GetAsync<string>(uri, validIdToken);

            }
            catch (ApiException ex)
            {
                throw ex;
            }

        }
        public async Task<bool> GetAlexaLinkStatus(string skillToken, string idToken, string refreshToken)
        {

            try
            {
                var validIdToken = "";

                if (!JwtUtility.Instance.JwtIsValid(idToken))
                    validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
                else
                    validIdToken = idToken;

                UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);

                builder.Path = ApiConstants.API_USER_GET_ALEXA_STATUS(ApiConstants.API_V2);


                // The skill token is appended to the finished URI string rather than to Path, with
                // a slash added here. UriBuilder therefore does not process it.
                string uri = builder.ToString() + "/" + skillToken;

                // The response is read directly as a bool.
                return await _RequestProvider.GetAsync<bool>(uri, validIdToken);

            }
            catch (ApiException ex)
            {
                throw ex;
            }

        }
        public async Task<bool> RemoveAlexaAccountLink(string skillToken, string idToken, string refreshToken)
        {

            try
            {
                var validIdToken = "";

                if (!JwtUtility.Instance.JwtIsValid(idToken))
                    validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
                else
                    validIdToken = idToken;

                UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);

                builder.Path = ApiConstants.API_USER_UNLINK_ALEXA(ApiConstants.API_V2);


                string uri = builder.ToString();

                // The body is a named tuple holding the skill token in code and an empty string in
                // uri. The result is read as a bool.
                return await _RequestProvider.PostAsync<bool,(string code, string uri)>(uri, (skillToken,string.Empty), validIdToken);

            }
            catch (ApiException ex)
            {
                throw ex;
            }

        }
        public async Task<(string tokenId, string refreshTokenId)> ExchangeAlexaTokenAsyncV2(string authCode, string redirect_uri, string idToken, string refreshToken)
        {

            try
            {
                var validIdToken = "";

                if (!JwtUtility.Instance.JwtIsValid(idToken))
                    validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
                else
                    validIdToken = idToken;

                UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);

                builder.Path = ApiConstants.API_USER_ALEXA_TOKEN_EXCHANGE(ApiConstants.API_V2);


                string uri = builder.ToString();

                // Sends the auth code and redirect URI as a named tuple and reads back a pair of
                // strings, which is returned as (tokenId, refreshTokenId). The id token used to
                // authorize this call is not part of the returned values.
                return await _RequestProvider.PostAsync<(string,string), (string code, string uri)>(uri, (authCode, redirect_uri), validIdToken);

            }
            catch (ApiException ex)
            {
                throw ex;
            }

        }

        public async Task<string> EnableAlexaWithLWAToken(string token, string code, string redirectUri, string idToken, string refreshToken)
        {

            try
            {
                var validIdToken = "";

                if (!JwtUtility.Instance.JwtIsValid(idToken))
                    validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
                else
                    validIdToken = idToken;

                UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);

                builder.Path = ApiConstants.API_USER_ALEXA_ENABLE_LINK(ApiConstants.API_V2);


                string uri = builder.ToString();

                // Sends a three-element named tuple of token, code and redirect URI, and reads the
                // reply as a string.
                return await _RequestProvider.PostAsync<string, (string token, string code, string uri)>(uri, (token, code, redirectUri), validIdToken);

            }
            catch (ApiException ex)
            {
                throw ex;
            }

        }
        public async Task<(string clientId, string state)> GetSkillClientAndStateV2(string idToken, string refreshToken)
        {

            try
            {
                var validIdToken = "";

                if (!JwtUtility.Instance.JwtIsValid(idToken))
                    validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
                else
                    validIdToken = idToken;

                UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);

                builder.Path = ApiConstants.API_USER_ALEXA_CLID_STATE(ApiConstants.API_V2);


                string uri = builder.ToString();

                // Reads two strings from a GET and returns them as the named pair (clientId,
                // state). No token is stamped, since a tuple has nowhere to carry one.
                return await _RequestProvider.GetAsync< (string, string)>(uri, validIdToken);

            }
            catch (ApiException ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Lists guest invitations with a GET. The list object carries the usable token in IdToken.
        /// </summary>
        public async Task<ApiGuestInviteList> GetIotDeviceInvitationListAsyncV2(string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_GUEST_REQUEST_LIST(ApiConstants.API_V2);
            string uri = builder.ToString();

            var ret = await _RequestProvider.GetAsync<ApiGuestInviteList>(uri, validIdToken);
            ret.IdToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// Shares a device by posting the invite to the guest request route. The returned invite
        /// carries the usable token.
        /// </summary>
        public async Task<ApiGuestInvite> ShareIotDeviceAsyncV2(ApiGuestInvite invite, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_GUEST_REQUEST(ApiConstants.API_V2);
            string uri = builder.ToString();

            var ret = await _RequestProvider.PostAsync(uri, invite, validIdToken);
            ret.IdToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// Answers an invitation by posting the invite to the guest response route, using the same
        /// token pattern as sharing.
        /// </summary>
        public async Task<ApiGuestInvite> RespondIotDeviceInvitationAsyncV2(ApiGuestInvite invite, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_GUEST_RESPONSE(ApiConstants.API_V2);
            string uri = builder.ToString();

            var ret = await _RequestProvider.PostAsync(uri, invite, validIdToken);
            ret.IdToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// The alarm list passed in is sent as the POST body, and the server's list comes back with
        /// the usable token stamped on it.
        /// </summary>
        public async Task<ApiBeagleAlarmList> GetAlarmListAsyncV2(ApiBeagleAlarmList alarm, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_ALARM_LIST(ApiConstants.API_V2);
            string uri = builder.ToString();

            var ret = await _RequestProvider.PostAsync(uri, alarm, validIdToken);

            ret.IdToken = validIdToken;
            return ret;
        }

        /// <summary>
        /// Posts the alarm list to the delete-list route, and the server's returned list gets the
        /// usable token stamped on it.
        /// </summary>
        public async Task<ApiBeagleAlarmList> DeleteAlarmListAsyncV2(ApiBeagleAlarmList alarm, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_ALARM_DELETE_LIST(ApiConstants.API_V2);
            string uri = builder.ToString();

            var ret = await _RequestProvider.PostAsync(uri, alarm, validIdToken);
            ret.IdToken = validIdToken;
            return ret;
        }
        #endregion

        #region Statistics V2
        /// <summary>
        /// The two public upload methods share UploadStatsAsyncV. The only difference is the
        /// version string passed to the upload route: V2 here, V3 below.
        /// </summary>
        public Task<ApiStatistics> UploadStatsAsyncV2(ApiStatistics stats, string idToken, string refreshToken)
        {
            return UploadStatsAsyncV(ApiConstants.API_V2, stats, idToken, refreshToken);
        }

        public Task<ApiStatistics> UploadStatsAsyncV3(ApiStatistics stats, string idToken, string refreshToken)
        {
            return UploadStatsAsyncV(ApiConstants.API_V3, stats, idToken, refreshToken);
        }

        /// <summary>
        /// Unlike most methods here, it stamps the token only when a refresh produced a new one.
        /// Otherwise IdToken keeps whatever was deserialized from the response.
        /// </summary>
        private async Task<ApiStatistics> UploadStatsAsyncV(string v, ApiStatistics stats, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_UPLOAD(v);
            string uri = builder.ToString();

            var ret = await _RequestProvider.PostAsync(uri, stats, validIdToken);

            if (validIdToken != idToken)
                ret.IdToken = validIdToken;
            return ret;
        }
        #endregion

        #region Notification V2
        /// <summary>
        /// Does no validity check and no refresh. The token is sent as given, and with no refresh
        /// token parameter an expired token cannot be replaced here.
        /// </summary>
        public async Task<ApiNotification> SendAdminNotificationAsyncV2(ApiNotification notification, string idToken)
        {
            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_NOTIFICATION_ADMIN(ApiConstants.API_V2);
            string uri = builder.ToString();

            return await _RequestProvider.PostAsync(uri, notification, idToken);
        }
        #endregion

        #region Release V2
        /// <summary>
        /// Reads four strings as an unnamed tuple, with no token stamped on them.
        /// </summary>
        public async Task<(string, string, string, string)> GetDoSpacesConfig(string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            // If the route helper returns null, the null-coalescing operator sets an empty Path
            // instead.
            builder.Path = ApiConstants.API_RELEASE_DOSPACES(ApiConstants.API_V2) ?? "";
            string uri = builder.ToString();

            return await _RequestProvider.GetAsync<(string, string, string, string)>(uri, validIdToken);
        }

        /// <summary>
        /// Fetches recall entries for one device build, using a path of devId, variant, version and
        /// serial.
        /// </summary>
        public async Task<ApiChangelogList> GetRecallsAsyncV2(string version, byte devId, string var, string serial, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            // A null or empty variant is replaced by the URL-encoded space %20, so the segment
            // between devId and version is never empty. For devId 4, var null, version 1.0 and
            // serial X9, the path ends in /4/%20/1.0/X9 rather than /4//1.0/X9.
            if (string.IsNullOrEmpty(var))
                var = System.Text.Encodings.Web.UrlEncoder.Default.Encode(" ");

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            // Segments follow the order devId, variant, version, serial, and the byte devId prints
            // in decimal.
            builder.Path = $"{ApiConstants.API_RELEASE_RECALLS(ApiConstants.API_V2)}/{devId}/{var}/{version}/{serial}";
            string uri = builder.ToString();

            var ret = await _RequestProvider.GetAsync<ApiChangelogList>(uri, validIdToken);
            ret.IdToken = idToken; // Not change. so keep original token for idToken.
            return ret;
        }

        /// <summary>
        /// Works like GetRecallsAsyncV2 with userRole added as the first path segment. It applies
        /// the same %20 substitution for an empty variant.
        /// </summary>
        public async Task<ApiChangelogList> GetChangelogAsyncV2(byte userRole, string version, byte devId, string var, string serial, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            if (string.IsNullOrEmpty(var))
                var = System.Text.Encodings.Web.UrlEncoder.Default.Encode(" ");

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = $"{ApiConstants.API_RELEASE_CHANGELOG(ApiConstants.API_V2)}/{userRole}/{devId}/{var}/{version}/{serial}";
            string uri = builder.ToString();

            var ret = await _RequestProvider.GetAsync<ApiChangelogList>(uri, validIdToken);
            ret.IdToken = idToken; // Not change. so keep original token for idToken.
            return ret;
        }

        /// <summary>
        /// Works like GetRecallsAsyncV2 without the serial segment. The path tail is devId,
        /// variant, version.
        /// </summary>
        public async Task<ApiChangelogList> GetNewsletterAsyncV2(string version, byte devId, string var, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            if (string.IsNullOrEmpty(var))
                var = System.Text.Encodings.Web.UrlEncoder.Default.Encode(" ");

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = $"{ApiConstants.API_RELEASE_NEWSLETTER(ApiConstants.API_V2)}/{devId}/{var}/{version}";
            string uri = builder.ToString();

            var ret = await _RequestProvider.GetAsync<ApiChangelogList>(uri, validIdToken);
            ret.IdToken = idToken; // Not change. so keep original token for idToken.
            return ret;
        }

        /// <summary>
        /// Uses pol as the first path segment, followed by devId, variant and version, with the
        /// same empty-variant substitution.
        /// </summary>
        public async Task<ApiChangelogList> GetReleasePolicyAsyncV2(byte pol, string version, byte devId, string var, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            if (string.IsNullOrEmpty(var))
                var = System.Text.Encodings.Web.UrlEncoder.Default.Encode(" ");

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = $"{ApiConstants.API_RELEASE_POLICY(ApiConstants.API_V2)}/{pol}/{devId}/{var}/{version}";
            string uri = builder.ToString();

            var ret = await _RequestProvider.GetAsync<ApiChangelogList>(uri, validIdToken);
            ret.IdToken = idToken; // Not change. so keep original token for idToken.
            return ret;
        }

        /// <summary>
        /// The field argument chooses which of three routes is called, and all three share the
        /// devId/variant/version tail. Any value outside the three named ones falls back to the
        /// Path route, which is also the default. The response is read as a plain string.
        /// </summary>
        public async Task<string> GetFirmwareAsyncV2(string version, byte devId, string var, string idToken, string refreshToken, e_FirmwareField field = e_FirmwareField.Path)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            if (string.IsNullOrEmpty(var))
                var = System.Text.Encodings.Web.UrlEncoder.Default.Encode(" ");

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);

            builder.Path = field switch
            {
                e_FirmwareField.Path => $"{ApiConstants.API_RELEASE_FIRMWARE(ApiConstants.API_V2)}/{devId}/{var}/{version}",
                e_FirmwareField.Signature => $"{ApiConstants.API_RELEASE_FIRMWARE_SIGN(ApiConstants.API_V2)}/{devId}/{var}/{version}",
                e_FirmwareField.Key => $"{ApiConstants.API_RELEASE_FIRMWARE_KEY(ApiConstants.API_V2)}/{devId}/{var}/{version}",
                _ => $"{ApiConstants.API_RELEASE_FIRMWARE(ApiConstants.API_V2)}/{devId}/{var}/{version}"
            };


            string uri = builder.ToString();

            return await _RequestProvider.GetAsync<string>(uri, validIdToken);
        }

        /// <summary>
        /// Records a firmware update by posting an ApiUpdate built from raw values. The POST is
        /// awaited, so errors reach the caller, but its result is discarded.
        /// </summary>
        public async Task InsertUpdateAsyncV2(string mac, byte devId, string var, string verFrom, string verTo, byte status, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_RELEASE_INSERT_UPDATE(ApiConstants.API_V2) ?? "";
            // devId and status are cast straight to their enums. C# accepts any byte in such a
            // cast, even one that matches no member.
            var body = new ApiUpdate()
            {
                MacAddress = mac,
                FirmwareDevId = (e_DevId)devId,
                FirmwareVar = var,
                Status = (e_UpdateStatus)status,
                NewFirmwareVersion = verTo,
                OldFirmwareVersion = verFrom
            };
            string uri = builder.ToString();

            await _RequestProvider.PostAsync(uri, body, validIdToken);
        }
        #endregion

        #region Special V2
        /// <summary>
        /// Makes two requests in order with the same usable token. First it loads the account from
        /// the PM4 load route, then it uploads the statistics to the V3 upload route. The method
        /// returns the account from the first request.
        /// </summary>
        public async Task<ApiAccount> RefreshRoleStatsAsyncV2(ApiStatistics stats, string idToken, string refreshToken)
        {
            var validIdToken = "";

            if (!JwtUtility.Instance.JwtIsValid(idToken))
                validIdToken = await RefreshTokenAsyncV2(refreshToken, idToken);
            else
                validIdToken = idToken;

            UriBuilder builder = new UriBuilder(ApiConstants.API_ROOT_GALRELIA);
            builder.Path = ApiConstants.API_USER_LOAD_PM4(ApiConstants.API_V2);
            string uri = builder.ToString();

            var userResult = await _RequestProvider.GetAsync<ApiAccount>(uri, validIdToken);

            // The builder is reused, so the root stays the same and only Path changes.
            builder.Path = ApiConstants.API_UPLOAD(ApiConstants.API_V3);
            uri = builder.ToString();

            var ret = await _RequestProvider.PostAsync(uri, stats, validIdToken);

            // As in UploadStatsAsyncV, the token is stamped only after a refresh, and only on the
            // upload result.
            if (validIdToken != idToken)
                ret.IdToken = validIdToken;
            return userResult;
        }

        /// <summary>
        /// Uses a separate root constant with no route path and sends an empty token, so it needs
        /// no login.
        /// </summary>
        public async Task<ApiPublicIP> GetDevicePublicIP()
        {
            UriBuilder builder = new UriBuilder(ApiConstants.API_PUBLIC_IP);

            return await _RequestProvider.GetAsync<ApiPublicIP>(builder.ToString(), "");
        }
        #endregion
    }
}
