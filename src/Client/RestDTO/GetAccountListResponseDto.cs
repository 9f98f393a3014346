/*
 * Maps a JSON account-list response onto C# objects through Newtonsoft.Json attributes. The outer
 * object holds the account_list array and an optional total, and each element of that array
 * becomes one AccountListDto. Binding goes by the JsonProperty strings, not by the C# names, so a
 * property can be renamed freely but changing a string breaks binding. Properties marked
 * NullValueHandling.Ignore skip a JSON null on reading and are left out when serializing a null.
 * The other properties are written as an explicit JSON null.
 */
using Newtonsoft.Json;
using System;

namespace Device.VeldeDor.Client.RestDTO
{
    public class GetAccountListResponseDto
    {
        /// <summary>
        /// Left null when the response has no account_list key, while an empty JSON array gives a
        /// zero-length array instead.
        /// </summary>
        [JsonProperty("account_list")]
        public AccountListDto[] AccountList { get; set; }

        /// <summary>
        /// Nullable, so a missing total stays null rather than reading as zero; nothing here ties
        /// it to the length of AccountList.
        /// </summary>
        [JsonProperty("total")]
        public long? Total { get; set; }

        /// <summary>
        /// Nested, so it is referenced as GetAccountListResponseDto.AccountListDto; each instance
        /// is one element of the account_list array.
        /// </summary>
        public class AccountListDto
        {
            [JsonProperty("product_visible_name")]
            public string ProductVisibleName { get; set; }

            [JsonProperty("out_date_format")]
            public string OutDateFormat { get; set; }

            [JsonProperty("password")]
            public string Password { get; set; }

            /// <summary>
            /// Flag-like fields such as this one are plain strings, so whatever text the JSON
            /// carries is stored with no conversion to bool.
            /// </summary>
            [JsonProperty("blocked")]
            public string Blocked { get; set; }

            [JsonProperty("bill_status")]
            public string BillStatus { get; set; }

            /// <summary>
            /// With NullValueHandling.Ignore, a JSON null leaves Login at its current value, which
            /// is null for a fresh instance, so the result matches an absent key.
            /// </summary>
            [JsonProperty("login", NullValueHandling = NullValueHandling.Ignore)]
            public string Login { get; set; }

            [JsonProperty("in_date_format")]
            public string InDateFormat { get; set; }

            [JsonProperty("phone1", NullValueHandling = NullValueHandling.Ignore)]
            public string Phone1 { get; set; }

            /// <summary>
            /// Nullable numbers like this bind a JSON null without error, unlike the non-nullable
            /// DateTimeOffset and long properties further down.
            /// </summary>
            [JsonProperty("i_time_zone")]
            public long? ITimeZone { get; set; }

            [JsonProperty("phone2", NullValueHandling = NullValueHandling.Ignore)]
            public string Phone2 { get; set; }

            [JsonProperty("salutation", NullValueHandling = NullValueHandling.Ignore)]
            public string Salutation { get; set; }

            [JsonProperty("billing_model")]
            public long? BillingModel { get; set; }

            [JsonProperty("country", NullValueHandling = NullValueHandling.Ignore)]
            public string Country { get; set; }

            [JsonProperty("i_batch", NullValueHandling = NullValueHandling.Ignore)]
            public long? IBatch { get; set; }

            [JsonProperty("i_account_role")]
            public long? IAccountRole { get; set; }

            [JsonProperty("product_name")]
            public string ProductName { get; set; }

            /// <summary>
            /// DateTimeOffset is a non-nullable value type, so an absent key leaves
            /// default(DateTimeOffset) while an explicit JSON null makes Newtonsoft.Json throw a
            /// conversion error.
            /// </summary>
            [JsonProperty("activation_date")]
            public DateTimeOffset ActivationDate { get; set; }

            [JsonProperty("firstname")]
            public string Firstname { get; set; }

            [JsonProperty("i_product")]
            public long? IProduct { get; set; }

            [JsonProperty("baddr2", NullValueHandling = NullValueHandling.Ignore)]
            public string Baddr2 { get; set; }

            [JsonProperty("iso_4217")]
            public string Iso4217 { get; set; }

            [JsonProperty("iso_639_1", NullValueHandling = NullValueHandling.Ignore)]
            public string Iso639_1 { get; set; }

            [JsonProperty("batch_name", NullValueHandling = NullValueHandling.Ignore)]
            public string BatchName { get; set; }

            [JsonProperty("state", NullValueHandling = NullValueHandling.Ignore)]
            public string State { get; set; }

            /// <summary>
            /// A plain long, so a missing i_account yields 0 and a JSON null fails deserialization.
            /// </summary>
            [JsonProperty("i_account")]
            public long IAccount { get; set; }

            [JsonProperty("opening_balance")]
            public long? OpeningBalance { get; set; }

            [JsonProperty("baddr4", NullValueHandling = NullValueHandling.Ignore)]
            public string Baddr4 { get; set; }

            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("out_date_time_format")]
            public string OutDateTimeFormat { get; set; }

            [JsonProperty("subscriber_email", NullValueHandling = NullValueHandling.Ignore)]
            public string SubscriberEmail { get; set; }

            /// <summary>
            /// Same rule as ActivationDate: a JSON null here fails deserialization, and an absent
            /// key gives default(DateTimeOffset).
            /// </summary>
            [JsonProperty("last_usage")]
            public DateTimeOffset LastUsage { get; set; }

            [JsonProperty("h323_password")]
            public string H323Password { get; set; }

            [JsonProperty("i_lang")]
            public string ILang { get; set; }

            [JsonProperty("baddr3", NullValueHandling = NullValueHandling.Ignore)]
            public string Baddr3 { get; set; }

            [JsonProperty("zip", NullValueHandling = NullValueHandling.Ignore)]
            public string Zip { get; set; }

            [JsonProperty("baddr5", NullValueHandling = NullValueHandling.Ignore)]
            public string Baddr5 { get; set; }

            [JsonProperty("midinit", NullValueHandling = NullValueHandling.Ignore)]
            public string Midinit { get; set; }

            [JsonProperty("cont1", NullValueHandling = NullValueHandling.Ignore)]
            public string Cont1 { get; set; }

            [JsonProperty("lastname", NullValueHandling = NullValueHandling.Ignore)]
            public string Lastname { get; set; }

            [JsonProperty("city", NullValueHandling = NullValueHandling.Ignore)]
            public string City { get; set; }

            [JsonProperty("out_time_format")]
            public string OutTimeFormat { get; set; }

            [JsonProperty("cont2", NullValueHandling = NullValueHandling.Ignore)]
            public string Cont2 { get; set; }

            [JsonProperty("ecommerce_enabled")]
            public string EcommerceEnabled { get; set; }

            [JsonProperty("in_time_format")]
            public string InTimeFormat { get; set; }

            /// <summary>
            /// Kept as a raw string, unlike ActivationDate, so no date parsing happens here and any
            /// text in the JSON is accepted as is.
            /// </summary>
            [JsonProperty("expiration_date")]
            public string ExpirationDate { get; set; }

            [JsonProperty("service_flags")]
            public string ServiceFlags { get; set; }

            [JsonProperty("note", NullValueHandling = NullValueHandling.Ignore)]
            public string Note { get; set; }

            [JsonProperty("sip_status")]
            public long? SipStatus { get; set; }

            [JsonProperty("i_account_balance_control_type")]
            public long? IAccountBalanceControlType { get; set; }

            [JsonProperty("faxnum", NullValueHandling = NullValueHandling.Ignore)]
            public string Faxnum { get; set; }

            [JsonProperty("control_number", NullValueHandling = NullValueHandling.Ignore)]
            public long? ControlNumber { get; set; }

            [JsonProperty("i_acl")]
            public long? IAcl { get; set; }

            [JsonProperty("i_customer")]
            public long? ICustomer { get; set; }

            [JsonProperty("companyname", NullValueHandling = NullValueHandling.Ignore)]
            public string Companyname { get; set; }

            [JsonProperty("baddr1", NullValueHandling = NullValueHandling.Ignore)]
            public string Baddr1 { get; set; }

            [JsonProperty("i_vd_plan", NullValueHandling = NullValueHandling.Ignore)]
            public long? IVdPlan { get; set; }

            [JsonProperty("i_customer_site", NullValueHandling = NullValueHandling.Ignore)]
            public long? ICustomerSite { get; set; }

            [JsonProperty("sip_agent", NullValueHandling = NullValueHandling.Ignore)]
            public string SipAgent { get; set; }

            [JsonProperty("extension_name", NullValueHandling = NullValueHandling.Ignore)]
            public string ExtensionName { get; set; }

            /// <summary>
            /// Being a long? with Ignore, ExtensionId stays null whether the key is missing or
            /// null.
            /// </summary>
            [JsonProperty("extension_id", NullValueHandling = NullValueHandling.Ignore)]
            public long? ExtensionId { get; set; }
            [JsonProperty("sip_contact", NullValueHandling = NullValueHandling.Ignore)]
            public string SipContact { get; set; }

            /// <summary>
            /// Binding is by key name, not by position, so the JSON members may arrive in any order
            /// relative to these properties.
            /// </summary>
            [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
            public string Email { get; set; }
        }
    }
}
