/*
 * A wrapper that maps a JSON object's call member to a CallDto, so a result holding only a call
 * deserializes directly.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class RootCallDto
    {
        private CallDto _call;

        // -----------------------------------
        // fields

        [JsonProperty("call")]
        public CallDto Call {
            get { return _call; }
            set { _call = value; }
        }
    }
}
