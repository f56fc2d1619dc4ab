/*
 * Models an API account: identity and token strings, contact and company fields, and a base64
 * settings blob. SettingsPull decodes the blob into a fixed 24-byte buffer, and SettingsPush
 * encodes it back. The integration methods read or rewrite byte 0 of that buffer as a bit mask.
 * Key generation is passed on to ApiUtility with the email, password, name and an optional
 * audience.
 */
using System;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using MITEVEX.Lang;
using MITEVEX.Utility.Core;
using ApiService.Utility;
using System.Text.Json.Serialization;

namespace ApiService.Models
{
    public sealed class ApiAccount
    {
        public string? idToken { get; set; }
        public string? refreshToken { get; set; }
        public string? name { get; set; }
        public string? email { get; set; }
        public string? password { get; set; }
        public int type { get; set; }
        public string? company_name { get; set; }
        public string? vat { get; set; }
        public string? phone { get; set; }
        public int acceptances { get; set; }
        public string? ip_address { get; set; }
        public string? result { get; set; }
        public byte role { get; set; }
        public string? settings { get; set; }
        public string key { get; set; }

        public string keygen(string audience = null)
        {
            return ApiUtility.GenerateAccountKey(email, password, name, audience);
        }
        /// <summary>
        /// Always returns exactly 24 bytes. A null or blank blob gives 24 zero bytes. Longer data
        /// is cut to its first 24 bytes. Shorter data is padded with zeros, so a 10-byte blob keeps
        /// bytes 0–9 and leaves bytes 10–23 at 0. A string that is not valid base64 makes
        /// Convert.FromBase64String throw.
        /// </summary>
        public byte[] SettingsPull()
        {
            if (string.IsNullOrWhiteSpace(settings))
                return new byte[24];
            byte[] sett = Convert.FromBase64String(settings);
            if (sett.Length > 24)
            {
                byte[] ret = new byte[24];
                Array.Copy(sett, ret, ret.Length);
                return ret;
            }
            else if (sett.Length < 24)
            {
                byte[] ret = new byte[24];
                Array.Copy(sett, ret, sett.Length);
                return ret;
            }
            return sett;
        }
        public void SettingsPush(byte[] sets)
        {
            settings = Convert.ToBase64String(sets);
        }
        /// <summary>
        /// With a flag, every bit of that flag must be set in byte 0. For example, sett[0]=0b0101
        /// with flag 0b0100 gives true. With null, any nonzero bit counts as active.
        /// </summary>
        public bool IntegrationIsActive(e_UserIntegrations? integrationOrNullForAny = null)
        {
            byte[] sett = SettingsPull();
            if (integrationOrNullForAny != null)
            {
                e_UserIntegrations itgr = (e_UserIntegrations)integrationOrNullForAny;
                return (((byte)sett[0] & (byte)itgr) == ((byte)itgr));
            }
            else
            {
                return (byte)sett[0] != 0;
            }
        }
        /// <summary>
        /// OR-ing the flag into byte 0 leaves the other integration bits as they were. The push
        /// also rewrites settings as a 24-byte blob.
        /// </summary>
        public void IntegrationUp(e_UserIntegrations integration)
        {
            byte[] sett = SettingsPull();
            sett[0] |= (byte)integration;
            SettingsPush(sett);
        }
        /// <summary>
        /// Clears only the flag's bits in byte 0. A blob that was shorter or longer is saved back
        /// at 24 bytes.
        /// </summary>
        public void IntegrationDown(e_UserIntegrations integration)
        {
            byte[] sett = SettingsPull();
            sett[0] &= (byte)(~(byte)integration);
            SettingsPush(sett);
        }
    }
}
