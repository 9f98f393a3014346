/*
 * Request body carrying a customer id plus paging limit and offset; unset values serialize as JSON
 * null.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    public class GetExtensionsListRequestDto
    {
        [JsonProperty("i_customer")]
        public long? ICustomer { get; set; }

        [JsonProperty("limit")]
        public int? Limit { get; set; }

        [JsonProperty("offset")]
        public int? Offset { get; set; }
    }
}
