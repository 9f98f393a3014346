using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Device.VeldeDor.Client.WsDTO
{
    /// <summary>
    /// Envelope shared by replies and unsolicited events. Result stays a raw JObject so callers can
    /// convert it to the Root DTO that matches the method or event.
    /// </summary>
    public class WsGenericResponseDto
    {
        /// <summary>
        /// Typed as object, so Json.NET fills it with a JToken or primitive, not the original type.
        /// </summary>
        private object _attachment;
        /// <summary>
        /// Match this against the Cseq of the request to pair the reply with it.
        /// </summary>
        private string _cseq;
        private string _event;
        private JObject _result;
        /// <summary>
        /// Zero is not an error. Check Error for failures.
        /// </summary>
        private int _success;
        private ErrorDto _error;

        // -----------------------------------
        // fields

        /// <summary>
        /// If attachment field was set in request, the same data is returned in response.
        ///</summary>
        [JsonProperty("attachment")]
        public object Attachment {
            get { return _attachment; }
            set { _attachment = value; }
        }

        /// <summary>
        /// Sequence number. Is set in request, and is returned in response. Application can use it to distinguish responses if there are several pending requests.
        ///</summary>
        [JsonProperty("cseq")]
        public string Cseq {
            get { return _cseq; }
            set { _cseq = value; }
        }

        /// <summary>
        /// Event in response messages.
        ///</summary>
        [JsonProperty("event")]
        public string Event {
            get { return _event; }
            set { _event = value; }
        }

        /// <summary>
        /// Json object in response message.
        ///</summary>
        [JsonProperty("result")]
        public JObject Result {
            get { return _result; }
            set { _result = value; }
        }

        /// <summary>
        /// Informational field. Success positive if service/method call was successful. Note: 0 value doesn't mean there is an error, as event messages also have success=0 by design.
        ///</summary>
        [JsonProperty("success")]
        public int Success {
            get { return _success; }
            set { _success = value; }
        }

        /// <summary>
        /// There are two error types: API data error and transport layer error.
        /// </summary>
        [JsonProperty("error")]
        public ErrorDto Error {
            // Null when no error was sent.
            get { return _error; }
            set { _error = value; }
        }
    }
}
