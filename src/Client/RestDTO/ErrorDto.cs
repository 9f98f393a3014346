/*
 * Carries an error reply's fault code and fault text, mapped from JSON by Newtonsoft.Json.
 */
namespace Device.VeldeDor.Client.RestDTO
{
    using Newtonsoft.Json;

    public class ErrorDto
    {
        [JsonProperty("faultcode")]
        public string Faultcode { get; set; }

        [JsonProperty("faultstring")]
        public string Faultstring { get; set; }
    }
}
