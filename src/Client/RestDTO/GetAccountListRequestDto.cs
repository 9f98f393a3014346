/*
 * Request body for listing a customer's accounts; under default serializer settings unset nullable
 * fields are written as JSON null, while ICustomer always sends a number.
 */
namespace Device.VeldeDor.Client.RestDTO
{
    using Newtonsoft.Json;

    public class GetAccountListRequestDto
    {
        [JsonProperty("i_customer")]
        public long ICustomer { get; set; }

        [JsonProperty("get_total")]
        public int? GetTotal { get; set; }

        [JsonProperty("get_not_closed_accounts")]
        public int? GetNotClosedAccounts { get; set; }

        [JsonProperty("get_only_real_accounts")]
        public int? GetOnlyRealAccounts { get; set; }

        [JsonProperty("limit")]
        public int? Limit { get; set; }

        [JsonProperty("offset")]
        public int? Offset { get; set; }
    }
}
