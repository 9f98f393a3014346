using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    /// <summary>
    /// Shared params for requests that act on one existing call. The values usually come from a
    /// CallInfoDto the switch reported earlier.
    /// </summary>
    public abstract class BaseCallOpParamsDto
    {
        private string _transportId;
        private CallDto _call;

        // -----------------------------------
        // fields

        /// <summary>
        /// Transport socket ID. The value that should be used for all the related requests other sockets.
        /// </summary>
        [JsonProperty("transport_id")]
        public string TransportId {
            get { return _transportId; }
            set { _transportId = value; }
        }

        /// <summary>
        /// System-wide call object
        /// </summary>
        [JsonProperty("call")]
        public CallDto Call {
            get { return _call; }
            set { _call = value; }
        }
    }
}
