/*
 * Holds one peer contact entry. Each property maps to its snake_case key, and every property
 * except IAccount skips null values, so a serialized peer carries only the fields that are set.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    public class PeerDto
    {
        /// <summary>
        /// A const is static, so Newtonsoft never writes it as part of a peer's JSON.
        /// </summary>
        public const string IdSchemeFirstChar = "+";

        [JsonProperty("companyname", NullValueHandling = NullValueHandling.Ignore)]
        public string CompanyName { get; set; }

        [JsonProperty("site_name", NullValueHandling = NullValueHandling.Ignore)]
        public string SiteName { get; set; }

        [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
        public string Email { get; set; }

        [JsonProperty("extension_name", NullValueHandling = NullValueHandling.Ignore)]
        public string ExtensionName { get; set; }

        /// <summary>
        /// The only key without NullValueHandling.Ignore, so a null IAccount is still written out
        /// as null. It is a string here, while XDR records type i_account as long.
        /// </summary>
        [JsonProperty("i_account")]
        public string IAccount { get; set; }

        [JsonProperty("firstname", NullValueHandling = NullValueHandling.Ignore)]
        public string Firstname { get; set; }

        [JsonProperty("extension_id", NullValueHandling = NullValueHandling.Ignore)]
        public string ExtensionId { get; set; }

        [JsonProperty("account_id", NullValueHandling = NullValueHandling.Ignore)]
        public string AccountId { get; set; }

        [JsonProperty("primary_group_name", NullValueHandling = NullValueHandling.Ignore)]
        public string PrimaryGroupName { get; set; }

        [JsonProperty("lastname", NullValueHandling = NullValueHandling.Ignore)]
        public string Lastname { get; set; }

        [JsonProperty("did_number", NullValueHandling = NullValueHandling.Ignore)]
        public string DidNumber { get; set; }
    }
}
