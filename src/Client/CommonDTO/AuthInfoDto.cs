/*
 * Holds a session identifier, which Newtonsoft.Json writes and reads under the JSON key
 * session_id.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.CommonDTO
{
    public class AuthInfoDto
    {
        public AuthInfoDto(string sessionId)
        {
            SessionId = sessionId;
        }

        [JsonProperty("session_id")]
        public string SessionId { get; set; }
    }
}
