#nullable disable
namespace ApiService.Models
{
    /// <summary>
    /// The sign-in service's token pair, as the token exchange and the skill routes take it.
    /// </summary>
    public sealed class FireAccount
    {
        public string idToken { get; set; }
        public string refreshToken { get; set; }
    }
}
