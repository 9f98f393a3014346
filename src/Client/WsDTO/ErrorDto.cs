/*
 * An error payload with a code and a message, both JSON-mapped strings. WsGenericResponseDto
 * exposes it through its Error property.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class ErrorDto
    {
        /// <summary>
        /// Held as a string. Newtonsoft.Json also converts a numeric JSON code into it.
        /// </summary>
        private string _code;
        private string _message;

        // -----------------------------------
        // fields

        [JsonProperty("code")]
        public string Code {
            get { return _code; }
            set { _code = value; }
        }

        [JsonProperty("message")]
        public string Message {
            get { return _message; }
            set { _message = value; }
        }
    }
}
