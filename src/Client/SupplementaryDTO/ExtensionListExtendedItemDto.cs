/*
 * A JSON record, mapped through Newtonsoft.Json attributes, that pairs one extension list item
 * from the REST DTOs with three separate email strings. Each property is a plain get/set over a
 * private backing field. The JSON key names come from the JsonProperty attributes.
 */
using Newtonsoft.Json;
using Device.VeldeDor.Client.RestDTO;

namespace Device.VeldeDor.Client.SupplementaryDTO
{
    public class ExtensionListExtendedItemDto
    {
        public const string FirstNameLastNameDelimiter = " ";

        /// <summary>
        /// Uses the nested type ExtensionsListDto.ExtensionListItemDto, brought in by the RestDTO
        /// using. It stays null until a caller or the deserializer assigns it.
        /// </summary>
        private ExtensionsListDto.ExtensionListItemDto _extension;
        private string _accountEmail;
        private string _subscriberEmail;
        private string _email;

        // -----------------------------------
        // fields

        [JsonProperty("extension")]
        public ExtensionsListDto.ExtensionListItemDto Extension {
            get { return _extension; }
            set { _extension = value; }
        }

        /// <summary>
        /// The three email values are kept apart, and none is derived from another. Each is read
        /// and written under its own JSON key.
        /// </summary>
        [JsonProperty("account_email")]
        public string AccountEmail {
            get { return _accountEmail; }
            set { _accountEmail = value; }
        }

        [JsonProperty("subscriber_email")]
        public string SubscriberEmail {
            get { return _subscriberEmail; }
            set { _subscriberEmail = value; }
        }

        [JsonProperty("email")]
        public string Email {
            get { return _email; }
            set { _email = value; }
        }
    }
}
