using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    /// <summary>
    /// Identifies a call by id plus dialog tag. The tag is opaque and should be passed back as
    /// received.
    /// </summary>
    public class CallDto
    {
        private string _callId;
        private string _tag;

        // -----------------------------------
        // fields

        /// <summary>
        /// System-wide unique call identifier.
        /// </summary>
        [JsonProperty("id")]
        public string CallId {
            get { return _callId; }
            set { _callId = value; }
        }

        /// <summary>
        /// An opaque string set by the originator of the call dialog, used for call dialog identification.
        /// </summary>
        [JsonProperty("tag")]
        public string Tag {
            get { return _tag; }
            set { _tag = value; }
        }
    }
}
