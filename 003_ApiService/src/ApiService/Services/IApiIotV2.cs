using ApiService.Models;
using ApiService.Utility;
using System.Net.Http;
using System.Threading.Tasks;

namespace ApiService.Services
{
    /// <summary>
    /// The interface for the account, device, invitation, alarm and statistics requests of the Iot Api (v2)
    /// </summary>
    public interface IApiIotV2
    {
        Task<ApiAccount> CreateAccountAsyncV2(string customer, ApiAccount account, string key);

        Task<ApiAccount> DeleteAccountAsyncV2(string customer, string idToken, string refreshToken);

        Task<ApiAccount> LoginIotAsyncV2(string customer, ApiAccount account);

        Task<ApiAccount> LoginAnalyzersAsyncV2(ApiAccount account);

        Task<ApiAccount> LoadAccountAsyncV2(e_ApiUserType appUserType, string idToken, string refreshToken);

        Task<ApiAccount> EditAccountAsyncV2(ApiAccount account, string idToken, string refreshToken);

        Task<ApiAccount> RecoverPasswordAsyncV2(string customer, ApiAccount account);

        Task<string> RefreshTokenAsyncV2(string refreshToken, string expiredTokenId);

        Task<PhoneInfo> SetFcmTokenAsyncV2(PhoneInfo account, string idToken, string refreshToken);

        Task<ApiGatewayList> GetIotDeviceListAsyncV2(string idToken, string refreshToken);

        Task<ApiGateway> CreateGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken);

        Task<ApiGateway> GetGatewayAsyncV2(string macAddress, byte type, byte number, string idToken, string refreshToken);

        Task<ApiGateway> EditGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken);

        Task<ApiGateway> DeleteGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken);

        Task<ApiGateway> DissociateGatewayAsyncV2(ApiGateway gateway, string idToken, string refreshToken);

        Task<ApiGatewayRealTimeStatus> GetRealTimeStatusAsyncV2(string macAddress, byte type, byte number, string idToken, string refreshToken);

        Task<ApiGatewayHistoryStatus> GetHistoricalStatusAsyncV2(string macAddress, byte type, byte number, string idToken, string refreshToken);

        Task<ApiGatewayParameters> PublishParamsAsyncV2(ApiGatewayParameters parameters, string idToken, string refreshToken);

        Task<ApiGateway> RegisterDeviceAsyncV2(ApiGateway gw, string idToken, string refreshToken);

        Task<ApiGuestInviteList> GetIotDeviceInvitationListAsyncV2(string idToken, string refreshToken);

        Task<ApiGuestInvite> ShareIotDeviceAsyncV2(ApiGuestInvite invite, string idToken, string refreshToken);

        Task<ApiGuestInvite> RespondIotDeviceInvitationAsyncV2(ApiGuestInvite invite, string idToken, string refreshToken);

        Task<ApiBeagleAlarmList> GetAlarmListAsyncV2(ApiBeagleAlarmList alarm, string idToken, string refreshToken);

        Task<ApiBeagleAlarmList> DeleteAlarmListAsyncV2(ApiBeagleAlarmList alarm, string idToken, string refreshToken);

        Task<ApiStatistics> UploadStatsAsyncV3(ApiStatistics stats, string idToken, string refreshToken);

        Task<ApiNotification> SendAdminNotificationAsyncV2(ApiNotification notification, string idToken);
    }

    /// <summary>
    /// The interface for the HttpXX handler that is compatible or not between the different PIs 
    /// </summary>
    public interface INativeHttpMessageHandler
    {

        HttpClientHandler GetClientHandler();

        bool ObjectAsClientHandler(object message);
    }

    /// <summary>
    /// The interface for the Rest Client Library that implements all the Requests to the Api endpoints
    /// </summary>
    public interface IRequestProvider
    {
        Task<TResult> PostAsync<TResult>(string uri, TResult data, string token = "", bool toApiException = true,
                                        bool log =
#if DEBUG
                true
#else
                false
#endif
        );

        /// <summary>
        /// The native method to Post ...
        /// </summary> 
        Task<TResult> PostAsync<TResult, TIngress>(string uri, TIngress data, string token = "", bool toApiException = true,
                                                 bool log =
#if DEBUG
                true
#else
                false
#endif
        );
        Task<string> PostAsyncToString<TIngress>(string uri, TIngress data, string token = "", string mediaType = "application/json", bool toApiException = true,
                                    bool log =
#if DEBUG
                true
#else
                false
#endif
, bool awslog = false);
        Task<TResult> GetAsync<TResult>(string uri, string token = "", bool toApiException = true,
                                        bool log =
#if DEBUG
                true
#else
                false
#endif
        );

        Task<TResult> DeleteAsync<TResult>(string uri, string token = "", bool toApiException = true,
                                        bool log =
#if DEBUG
                true
#else
                false
#endif
        );
    }


}
