/*
 * Carries a paged peer contact-list query, written by Newtonsoft under the snake_case keys named
 * in the JsonProperty attributes.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    public class GetPeersContactListRequestDto
    {
        [JsonProperty("limit")]
        public int Limit { get; set; }

        [JsonProperty("offset")]
        public int Offset { get; set; }

        [JsonProperty("i_account")]
        public string IAccount { get; set; }

        /// <summary>
        /// A long, so it goes out as a JSON number rather than true or false.
        /// </summary>
        [JsonProperty("only_with_extensions")]
        public long OnlyWithExtensions { get; set; }
    }
}
