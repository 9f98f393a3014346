/*
 * Describes the JSON shape of an account-info reply so that Json.NET can deserialize it. The root
 * holds one InfoDto under the account_info key. InfoDto carries arrays of ServiceFeatureDto, each
 * with its own AttributeDto array, and an array of AssignedAddonDto. Every property is a public
 * get/set mapped by JsonProperty to a snake_case key, and no class holds logic, so reading a value
 * means walking from Info down into the feature or addon arrays. Keys missing from the reply leave
 * C# defaults: null for strings, arrays and object, and 0 for numbers.
 */
namespace Device.VeldeDor.Client.RestDTO
{
    public class AccountInfoResponseDto
    {
        /// <summary>
        /// A single space, exposed as a public constant so that code joining or splitting Firstname
        /// and Lastname can share one separator.
        /// </summary>
        public const string FirstNameLastNameDelimiter = " ";

        /// <summary>
        /// If account_info is missing from the reply, Info stays null, so callers must check it
        /// before reaching any nested field.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("account_info")] 
        public InfoDto Info { get; set; }

        /// <summary>
        /// One named attribute of a service feature. Values and EffectiveValues come from separate
        /// keys and are filled as string arrays in the order the JSON lists them; either one is
        /// null when its key is absent.
        /// </summary>
        public class AttributeDto
        {
            /// <summary>
            /// Its name is the attribute name that holds the account's number.
            /// </summary>
            public const string Uri = nameof(Uri);

            [Newtonsoft.Json.JsonProperty("effective_values")]
            public string[] EffectiveValues { get; set; }

            /// <summary>
            /// nameof(Uri) compiles to the literal "Uri", so finding the account-number attribute
            /// means comparing this Name against that string.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("name")]
            public string Name { get; set; }

            [Newtonsoft.Json.JsonProperty("values")]
            public string[] Values { get; set; }
        }

        /// <summary>
        /// One entry from service_features. FlagValue and EffectiveFlagValue are strings, not
        /// booleans, so they must be compared as text.
        /// </summary>
        public class ServiceFeatureDto
        {
            /// <summary>
            /// Locked is numeric while Locks is a string array; they map to different keys and
            /// nothing in this class ties them together.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("locked")]
            public long Locked { get; set; }

            [Newtonsoft.Json.JsonProperty("flag_value")]
            public string FlagValue { get; set; }

            [Newtonsoft.Json.JsonProperty("effective_flag_value")]
            public string EffectiveFlagValue { get; set; }

            [Newtonsoft.Json.JsonProperty("name")]
            public string Name { get; set; }

            [Newtonsoft.Json.JsonProperty("attributes")]
            public AttributeDto[] Attributes { get; set; }

            [Newtonsoft.Json.JsonProperty("locks")]
            public string[] Locks { get; set; }
        }

        /// <summary>
        /// One add-on product from assigned_addons. AddonEffectiveFrom is kept as the raw string
        /// and is not parsed into a date here.
        /// </summary>
        public class AssignedAddonDto
        {
            [Newtonsoft.Json.JsonProperty("i_product")]
            public long IProduct { get; set; }

            [Newtonsoft.Json.JsonProperty("iso_4217")]
            public string Iso4217 { get; set; }

            [Newtonsoft.Json.JsonProperty("addon_effective_from")]
            public string AddonEffectiveFrom { get; set; }

            [Newtonsoft.Json.JsonProperty("addon_priority")]
            public long AddonPriority { get; set; }

            [Newtonsoft.Json.JsonProperty("end_user_name")]
            public string EndUserName { get; set; }

            [Newtonsoft.Json.JsonProperty("end_user_description")]
            public string EndUserDescription { get; set; }

            [Newtonsoft.Json.JsonProperty("info_url")]
            public string InfoUrl { get; set; }

            /// <summary>
            /// Typed object because the value's shape is not fixed here. Json.NET stores a
            /// primitive, a JObject, a JArray or null in it, so callers must check the runtime type
            /// before using it.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("i_vd_plan")]
            public object IVdPlan { get; set; }
        }

        /// <summary>
        /// The account record itself. Flag-like keys are split between long (is_active,
        /// customer_bill_suspended) and string (blocked, customer_blocked). Changing a property's
        /// type changes which JSON tokens deserialize without error.
        /// </summary>
        public class InfoDto
        {
            [Newtonsoft.Json.JsonProperty("i_parent")]
            public long IParent { get; set; }

            [Newtonsoft.Json.JsonProperty("out_date_format")]
            public string OutDateFormat { get; set; }

            [Newtonsoft.Json.JsonProperty("blocked")]
            public string Blocked { get; set; }

            [Newtonsoft.Json.JsonProperty("bill_status")]
            public string BillStatus { get; set; }

            [Newtonsoft.Json.JsonProperty("life_time")]
            public object LifeTime { get; set; }

            [Newtonsoft.Json.JsonProperty("login")]
            public string Login { get; set; }

            [Newtonsoft.Json.JsonProperty("in_date_format")]
            public string InDateFormat { get; set; }

            /// <summary>
            /// Declared long, so a missing key gives 0, but an explicit JSON null makes Json.NET
            /// throw because the type is not nullable. The same holds for every long property in
            /// these classes.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("is_active")]
            public long IsActive { get; set; }

            [Newtonsoft.Json.JsonProperty("phone1")]
            public string Phone1 { get; set; }

            [Newtonsoft.Json.JsonProperty("cust_bill_suspension_delayed")]
            public long CustBillSuspensionDelayed { get; set; }

            [Newtonsoft.Json.JsonProperty("i_time_zone")]
            public long ITimeZone { get; set; }

            [Newtonsoft.Json.JsonProperty("phone2")]
            public string Phone2 { get; set; }

            [Newtonsoft.Json.JsonProperty("salutation")]
            public string Salutation { get; set; }

            /// <summary>
            /// Null when assigned_addons is absent; an empty JSON array gives a zero-length array
            /// instead.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("assigned_addons")]
            public AssignedAddonDto[] AssignedAddons { get; set; }

            [Newtonsoft.Json.JsonProperty("billing_model")]
            public long BillingModel { get; set; }

            [Newtonsoft.Json.JsonProperty("customer_bill_status")]
            public string CustomerBillStatus { get; set; }

            [Newtonsoft.Json.JsonProperty("country")]
            public string Country { get; set; }

            [Newtonsoft.Json.JsonProperty("i_batch")]
            public long IBatch { get; set; }

            [Newtonsoft.Json.JsonProperty("i_account_role")]
            public long IAccountRole { get; set; }

            /// <summary>
            /// Each element becomes whatever Json.NET builds for that token, so no element shape is
            /// assumed.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("included_services")]
            public object[] IncludedServices { get; set; }

            [Newtonsoft.Json.JsonProperty("inactivity_expire_time")]
            public object InactivityExpireTime { get; set; }

            [Newtonsoft.Json.JsonProperty("product_name")]
            public string ProductName { get; set; }

            /// <summary>
            /// Dates and times stay strings. The InDateFormat, OutDateFormat and related format
            /// fields arrive with them, but nothing here applies those formats.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("activation_date")]
            public string ActivationDate { get; set; }

            [Newtonsoft.Json.JsonProperty("firstname")]
            public string Firstname { get; set; }

            [Newtonsoft.Json.JsonProperty("i_product")]
            public long IProduct { get; set; }

            [Newtonsoft.Json.JsonProperty("baddr2")]
            public string Baddr2 { get; set; }

            [Newtonsoft.Json.JsonProperty("iso_4217")]
            public string Iso4217 { get; set; }

            [Newtonsoft.Json.JsonProperty("state")]
            public string State { get; set; }

            /// <summary>
            /// Unlike the other i_ identifiers, this one is a string; Json.NET converts a numeric
            /// token to its text, so 12345 would arrive as "12345".
            /// </summary>
            [Newtonsoft.Json.JsonProperty("i_account")]
            public string IAccount { get; set; }

            [Newtonsoft.Json.JsonProperty("opening_balance")]
            public long OpeningBalance { get; set; }

            [Newtonsoft.Json.JsonProperty("customer_bill_suspended")]
            public long CustomerBillSuspended { get; set; }

            [Newtonsoft.Json.JsonProperty("has_custom_fields")]
            public long HasCustomFields { get; set; }

            [Newtonsoft.Json.JsonProperty("baddr4")]
            public string Baddr4 { get; set; }

            [Newtonsoft.Json.JsonProperty("id")]
            public string Id { get; set; }

            [Newtonsoft.Json.JsonProperty("out_date_time_format")]
            public string OutDateTimeFormat { get; set; }

            [Newtonsoft.Json.JsonProperty("subscriber_email")]
            public string SubscriberEmail { get; set; }

            [Newtonsoft.Json.JsonProperty("last_usage")]
            public string LastUsage { get; set; }

            /// <summary>
            /// Held as plain text in a settable string. Serializing this DTO writes the value back
            /// out under h323_password, because no ignore attribute is applied.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("h323_password")]
            public string H323Password { get; set; }

            [Newtonsoft.Json.JsonProperty("time_zone_name")]
            public string TimeZoneName { get; set; }

            [Newtonsoft.Json.JsonProperty("i_lang")]
            public string ILang { get; set; }

            [Newtonsoft.Json.JsonProperty("baddr3")]
            public string Baddr3 { get; set; }

            [Newtonsoft.Json.JsonProperty("idle_days")]
            public long IdleDays { get; set; }

            [Newtonsoft.Json.JsonProperty("zip")]
            public string Zip { get; set; }

            [Newtonsoft.Json.JsonProperty("baddr5")]
            public string Baddr5 { get; set; }

            /// <summary>
            /// A double, so fractional amounts deserialize. The value carries binary floating-point
            /// precision; for example, 0.1 is not stored exactly.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("balance")]
            public double Balance { get; set; }

            [Newtonsoft.Json.JsonProperty("first_usage")]
            public string FirstUsage { get; set; }

            [Newtonsoft.Json.JsonProperty("i_subscriber")]
            public long ISubscriber { get; set; }

            [Newtonsoft.Json.JsonProperty("customer_name")]
            public string CustomerName { get; set; }

            [Newtonsoft.Json.JsonProperty("midinit")]
            public string Midinit { get; set; }

            [Newtonsoft.Json.JsonProperty("cont1")]
            public string Cont1 { get; set; }

            [Newtonsoft.Json.JsonProperty("status")]
            public string Status { get; set; }

            [Newtonsoft.Json.JsonProperty("lastname")]
            public string Lastname { get; set; }

            [Newtonsoft.Json.JsonProperty("customer_blocked")]
            public string CustomerBlocked { get; set; }

            [Newtonsoft.Json.JsonProperty("city")]
            public string City { get; set; }

            [Newtonsoft.Json.JsonProperty("out_time_format")]
            public string OutTimeFormat { get; set; }

            [Newtonsoft.Json.JsonProperty("cont2")]
            public string Cont2 { get; set; }

            /// <summary>
            /// Walk this array and then each feature's Attributes to find, for instance, the
            /// attribute whose Name equals AttributeDto.Uri. Either level can be null when its key
            /// is missing.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("service_features")]
            public ServiceFeatureDto[] ServiceFeatures { get; set; }

            [Newtonsoft.Json.JsonProperty("ecommerce_enabled")]
            public string EcommerceEnabled { get; set; }

            [Newtonsoft.Json.JsonProperty("first_usage_time")]
            public string FirstUsageTime { get; set; }

            [Newtonsoft.Json.JsonProperty("in_time_format")]
            public string InTimeFormat { get; set; }

            /// <summary>
            /// Declared object, while most other dates here are strings. With default Json.NET
            /// settings, a date-looking string may arrive as a DateTime rather than a string, so
            /// read it by runtime type.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("expiration_date")]
            public object ExpirationDate { get; set; }

            [Newtonsoft.Json.JsonProperty("service_flags")]
            public string ServiceFlags { get; set; }

            [Newtonsoft.Json.JsonProperty("note")]
            public string Note { get; set; }

            [Newtonsoft.Json.JsonProperty("bcc")]
            public string Bcc { get; set; }

            [Newtonsoft.Json.JsonProperty("i_account_balance_control_type")]
            public long IAccountBalanceControlType { get; set; }

            [Newtonsoft.Json.JsonProperty("issue_date")]
            public string IssueDate { get; set; }

            [Newtonsoft.Json.JsonProperty("faxnum")]
            public string Faxnum { get; set; }

            [Newtonsoft.Json.JsonProperty("control_number")]
            public long ControlNumber { get; set; }

            [Newtonsoft.Json.JsonProperty("i_customer")]
            public long ICustomer { get; set; }

            [Newtonsoft.Json.JsonProperty("i_acl")]
            public long IAcl { get; set; }

            [Newtonsoft.Json.JsonProperty("baddr1")]
            public string Baddr1 { get; set; }

            [Newtonsoft.Json.JsonProperty("companyname")]
            public string Companyname { get; set; }

            /// <summary>
            /// Also object, unlike the double Balance. A number arrives as a long or a double
            /// depending on whether it has a fractional part, and a JSON null stays null.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("credit_limit")]
            public object CreditLimit { get; set; }
        }
    }
}
