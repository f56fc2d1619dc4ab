/*
 * Keeps per-tenant configuration as Customer entries and answers lookups over a Customers list of
 * them, while CustomerIdAttribute tags enum fields with a tenant name. Every lookup in Customers
 * scans the list again with LINQ on each call and skips entries whose Enabled is false. It
 * compares the key with ordinal, case-sensitive string equality against Audience, AuthScheme or
 * OAuthHost. When several enabled entries share a key, the first one in list order wins. When none
 * match, string lookups return null and the bool lookup returns false.
 */
using ApiService.Models;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ApiService.Customers
{
    /// <summary>
    /// One tenant's settings; Audience, AuthScheme and OAuthHost act as lookup keys and the other
    /// properties are the values returned for them.
    /// </summary>
    public class Customer
    {
        /// <summary>
        /// Entries with this set to false are invisible to every member of Customers, AuthSchemes
        /// included.
        /// </summary>
        public virtual bool Enabled { get; set; }
        public virtual string AuthScheme { get; set; }
        public virtual string Authority { get; set; }
        public virtual string Audience { get; set; }
        public virtual string FireKey { get; set; }
        public string FCMNotificationTitle { get; set; }
        public string VolatileGoogleServiceAccountJsonKey { get; set; }
        public string VolatileGoogleSkillKey { get; set; }
        public bool FotaEnabled { get; set; }
        public string OAuthHost { get; set; }
        public string Favicon { get; set; }
        public string Website { get; set; }
        public string Company { get; set; }
        public string AlexaLWAClientId { get; set; }
        public string AlexaLWAClientSecret { get; set; }
        public string AlexaLWAUri { get; set; }
        public string AlexaSkillId { get; set; }
        public string AlexaStage { get; set; }
        public string CompanyFriendly { get; set; }
        /// <summary>
        /// Yields AuthScheme, which is null on an entry where it was never set.
        /// </summary>
        public override string ToString() => AuthScheme;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class CustomerIdAttribute : Attribute
    {
        public string Customer { get; set; }

        /// <summary>
        /// Rejects null, empty and whitespace-only names with ArgumentException, so a name supplied
        /// here is never blank; the public setter can still change it afterwards.
        /// </summary>
        public CustomerIdAttribute(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException($"Customer name cannot be null or empty", nameof(name));
            }

            Customer = name;
        }
    }

    public sealed class Customers : List<Customer>
    {
        public Customer GetByaudience(string audience) => 
            this.Where(c => c.Enabled && c.Audience == audience).FirstOrDefault();

        /// <summary>
        /// Recomputed on each read; keeps list order and does not remove duplicate or null schemes.
        /// </summary>
        public string[] AuthSchemes => this.Where(c => c.Enabled).Select(c => c.AuthScheme).ToArray();

        public string FireKeyByAudience(string audience) =>
            this.Where(c => c.Enabled && c.Audience == audience).Select(c => c.FireKey).FirstOrDefault();

        /// <summary>
        /// Keyed on AuthScheme, which serves as the customer name here; CustomerByAudience goes the
        /// other way. For example, an enabled entry with AuthScheme "a" and Audience "x" gives "x"
        /// here for "a" and "a" there for "x".
        /// </summary>
        public string AudienceByCustomerName(string customerName) =>
            this.Where(c => c.Enabled && c.AuthScheme == customerName).Select(c => c.Audience).FirstOrDefault();

        public string FCMTitleByAudience(string audience) =>
            this.Where(c => c.Enabled && c.Audience == audience).Select(c => c.FCMNotificationTitle).FirstOrDefault();

        public string CustomerByAudience(string audience) =>
            this.Where(c => c.Enabled && c.Audience == audience).Select(c => c.AuthScheme).FirstOrDefault();

        public string SkillKeyByCustomer(string customer) =>
            this.Where(c => c.Enabled && c.AuthScheme == customer).Select(c => c.VolatileGoogleSkillKey).FirstOrDefault();

        /// <summary>
        /// A missing or disabled customer returns false, the same as an enabled one with
        /// FotaEnabled off.
        /// </summary>
        public bool FotaEnabledForCustomer(string customer) =>
            this.Where(c => c.Enabled && c.AuthScheme == customer).Select(c => c.FotaEnabled).FirstOrDefault();

        /// <summary>
        /// Host lookups match OAuthHost exactly, so a host differing only in letter case finds
        /// nothing.
        /// </summary>
        public string FaviconByHost(string host) =>
            this.Where(c => c.Enabled && c.OAuthHost == host).Select(c => c.Favicon).FirstOrDefault();

        public string FaviconByAudience(string aud) =>
            this.Where(c => c.Enabled && c.Audience == aud).Select(c => c.Favicon).FirstOrDefault();

        public string WebsiteByHost(string host) =>
            this.Where(c => c.Enabled && c.OAuthHost == host).Select(c => c.Website).FirstOrDefault();

        public string CompanyByHost(string host) =>
            this.Where(c => c.Enabled && c.OAuthHost == host).Select(c => c.Company).FirstOrDefault();

        public string LwaClientIdByAudience(string audience) =>
            this.Where(c => c.Enabled && c.Audience==audience).Select(c => c.AlexaLWAClientId).FirstOrDefault();

        public string LwaClientSecretByAudience(string audience) =>
            this.Where(c => c.Enabled && c.Audience == audience).Select(c => c.AlexaLWAClientSecret).FirstOrDefault();

        public string LwaUriByAudience(string audience) =>
            this.Where(c => c.Enabled && c.Audience == audience).Select(c => c.AlexaLWAUri).FirstOrDefault();

        public string LwaSkillIdByAudience(string audience) =>
            this.Where(c => c.Enabled && c.Audience == audience).Select(c => c.AlexaSkillId).FirstOrDefault();

        public string LwaStageByAudience(string audience) =>
            this.Where(c => c.Enabled && c.Audience == audience).Select(c => c.AlexaStage).FirstOrDefault();

        public string CompanyByAudience(string audience) =>
            this.Where(c => c.Enabled && c.Audience == audience).Select(c => c.Company).FirstOrDefault();


    }
}
