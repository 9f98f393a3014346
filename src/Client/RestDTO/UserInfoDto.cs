/*
 * Maps the user info JSON for Newtonsoft.Json. Its snake_case keys bind to UserInfoDto, and the
 * nested credentials object binds to Credentials, whose keys are camelCase instead.
 */
using System;
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    public class UserInfoDto
    {
        /// <summary>
        /// Typed as object, so this field takes whatever JSON token arrives without conversion.
        /// </summary>
        [JsonProperty("sip_domain")]
        public object SipDomain { get; set; }
        /// <summary>
        /// Newtonsoft.Json converts the string value into a Uri when reading.
        /// </summary>
        [JsonProperty("portal_domain")] 
        public Uri PortalDomain { get; set; }
        [JsonProperty("i_env")]
        public long IEnv { get; set; }
        [JsonProperty("i_account")]
        public long IAccount { get; set; }
        [JsonProperty("i_customer")]
        public long ICustomer { get; set; }
        [JsonProperty("account_id")]
        public string AccountId { get; set; }
        [JsonProperty("main_product")]
        public string MainProduct { get; set; }
        [JsonProperty("addon_products")]
        public string[] AddonProducts { get; set; }
        [JsonProperty("access_levels")]
        public long[] AccessLevels { get; set; }
        [JsonProperty("profile_image")]
        public Uri ProfileImage { get; set; }
        [JsonProperty("phonebook_url")]
        public Uri PhonebookUrl { get; set; }
        [JsonProperty("credentials")]
        public Credentials Credentials { get; set; }
    }

    public class Credentials
    {
        [JsonProperty("sipPassword")]
        public string SipPassword { get; set; }
        [JsonProperty("webPassword")]
        public string WebPassword { get; set; }
        [JsonProperty("webLogin")]
        public string WebLogin { get; set; }
    }
}
