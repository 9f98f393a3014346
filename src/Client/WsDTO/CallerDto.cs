using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    /// <summary>
    /// Describes either party of a call, used for both caller and callee. All fields are strings,
    /// so a "?" for an unknown account can be stored without failing deserialization.
    /// </summary>
    public class CallerDto
    {
        /// <summary>
        /// Compare against "?" before treating this as a real account ID for a callee.
        /// </summary>
        private string _accountId;
        private string _centrexId;
        private string _displayId;
        /// <summary>
        /// May be null for parties outside the billing environment.
        /// </summary>
        private string _extensionId;
        private string _id;

        // -----------------------------------
        // fields

        /// <summary>
        /// For callee: '?' if the callee has not been found. For caller: the PortaBilling® account ID. The account is always looked up regardless of Centrex being provisioned or not.
        /// </summary>
        [JsonProperty("account_id")]
        public string AccountId {
            get { return _accountId; }
            set { _accountId = value; }
        }

        /// <summary>
        /// Only provided for a Centrex call. The value of the Centrex parameter. The 'account_id' field will be ‘?’ if that Centrex was not found, but the extension will still be looked up.
        /// </summary>
        [JsonProperty("centrex_id")]
        public string CentrexId {
            get { return _centrexId; }
            set { _centrexId = value; }
        }

        /// <summary>
        /// The numeric identifier of the extension displayed to callee. Only provided when the cld field is a valid extension identifier and the subscriber can be identified.
        /// </summary>
        [JsonProperty("display_id")]
        public string DisplayId {
            get { return _displayId; }
            set { _displayId = value; }
        }

        /// <summary>
        /// The numeric identifier of the extension the call is related to. Can be missing if the party is external to the PortaBilling® environment.
        /// </summary>
        [JsonProperty("extension_id")]
        public string ExtensionId {
            get { return _extensionId; }
            set { _extensionId = value; }
        }

        /// <summary>
        /// The numeric identifier of the party of the call.
        /// </summary>
        [JsonProperty("id")]
        public string Id {
            get { return _id; }
            set { _id = value; }
        }
    }
}
