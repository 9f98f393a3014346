/*
 * Login request body carrying the credentials under the login and password JSON keys.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    public class LoginRequestDto
    {
        [JsonProperty("login")]
        public string Login { get; set; }
        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
