using System;
using System.IdentityModel.Tokens.Jwt;

namespace ApiService.Utility
{
    /// <summary>
    /// Tells whether an id token can still be sent: a readable JWT whose expiry is still ahead.
    /// The signature is the server's business; only the expiry is read here.
    /// </summary>
    public sealed class JwtUtility
    {
        static readonly JwtUtility _Instance = new JwtUtility();

        public static JwtUtility Instance => _Instance;

        readonly JwtSecurityTokenHandler _Handler = new JwtSecurityTokenHandler();

        JwtUtility()
        {
        }

        /// <summary>
        /// False for an empty or unreadable token, or one whose expiry (exp) has passed.
        /// </summary>
        public bool JwtIsValid(string token)
        {
            if (string.IsNullOrWhiteSpace(token) || !_Handler.CanReadToken(token))
                return false;

            try
            {
                return _Handler.ReadJwtToken(token).ValidTo > DateTime.UtcNow;
            }
            catch
            {
                return false;
            }
        }
    }
}
