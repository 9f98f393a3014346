/*
 * Maps a JSON reply listing extensions: a total plus an array of entries, each describing one
 * extension with its account, customer, billing, naming and optional primary-group fields, read by
 * Newtonsoft.Json.
 */
namespace Device.VeldeDor.Client.RestDTO
{
    using Newtonsoft.Json;

    public class ExtensionsListDto
    {
        /// <summary>
        /// Read as sent in the reply; nothing here checks it against the length of ExtensionsList.
        /// </summary>
        [JsonProperty("total")]
        public long Total { get; set; }

        /// <summary>
        /// Stays null if the reply has no extensions_list field.
        /// </summary>
        [JsonProperty("extensions_list")]
        public ExtensionListItemDto[] ExtensionsList { get; set; }

        public class ExtensionListItemDto
        {
            [JsonProperty("i_customer_of_account")]
            public long ICustomerOfAccount { get; set; }

            /// <summary>
            /// Typed as object, so any JSON value is kept untyped, as a JToken for objects or
            /// arrays or a primitive otherwise.
            /// </summary>
            [JsonProperty("i_prompt")]
            public object IPrompt { get; set; }

            [JsonProperty("i_c_ext")]
            public long ICExt { get; set; }

            [JsonProperty("bill_status")]
            public string BillStatus { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("lastname")]
            public string LastName { get; set; }

            [JsonProperty("account_id")]
            public string AccountId { get; set; }

            [JsonProperty("published")]
            public string Published { get; set; }

            [JsonProperty("i_account")]
            public long IAccount { get; set; }

            [JsonProperty("i_customer")]
            public long ICustomer { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("id")]
            public string Id { get; set; }

            /// <summary>
            /// The three primary-group fields are nullable; NullValueHandling.Ignore leaves them
            /// out when null on writing and skips JSON nulls when reading.
            /// </summary>
            [JsonProperty("primary_i_c_group", NullValueHandling = NullValueHandling.Ignore)]
            public long? PrimaryICGroup { get; set; }

            [JsonProperty("primary_group_id", NullValueHandling = NullValueHandling.Ignore)]
            public long? PrimaryGroupId { get; set; }

            [JsonProperty("primary_group_name", NullValueHandling = NullValueHandling.Ignore)]
            public string PrimaryGroupName { get; set; }
        }
    }
}
