/*
 * Login reply whose only mapped key is session_id.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    public class LoginResponseDto
    {
        [JsonProperty("session_id")]
        public string SessionId { get; set; }
    }
}
