using System;
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    /// <summary>
    /// One call as reported by the switch. Its Call and TransportId are what the answer, hangup and
    /// transfer requests reuse.
    /// </summary>
    public class CallInfoDto
    {
        private CallDto _call;
        private CallerDto _callee;
        private CallerDto _caller;
        /// <summary>
        /// Kept as a string because the documented format uses an underscore between date and time.
        /// Standard DateTime parsing would need an explicit format string.
        /// </summary>
        private string _startTime;
        /// <summary>
        /// Plain string rather than an enum, so a state value not listed below deserializes without
        /// error.
        /// </summary>
        private string _state;
        private string _trackingId;
        private string _transportId;
        private string _type;
        private string _reason;

        // -----------------------------------
        // fields

        [JsonProperty("call")]
        public CallDto Call {
            get { return _call; }
            set { _call = value; }
        }

        /// <summary>
        /// Caller and callee share one type. Which fields are filled depends on the party, so
        /// expect nulls.
        /// </summary>
        [JsonProperty("callee")]
        public CallerDto Callee {
            get { return _callee; }
            set { _callee = value; }
        }

        [JsonProperty("caller")]
        public CallerDto Caller {
            get { return _caller; }
            set { _caller = value; }
        }

        /// <summary>
        /// Start time of the call in 'YYYY-MM-DD_hh:mm:ss.XXX' format. Timezone is UTC.
        /// </summary>
        [JsonProperty("start_time")]
        public string StartTime {
            get { return _startTime; }
            set { _startTime = value; }
        }

        /// <summary>
        /// Active/Released/Setup/NotFound/Unauthorized.
        /// </summary>
        [JsonProperty("state")]
        public string State {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>
        /// Application specific tracking identifier.
        /// </summary>
        [JsonProperty("tracking_id")]
        public string TrackingId {
            get { return _trackingId; }
            set { _trackingId = value; }
        }

        /// <summary>
        /// Transport socket ID. The value that should be used in Answer, Hangup, and Transfer
        /// </summary>
        [JsonProperty("transport_id")]
        public string TransportId {
            get { return _transportId; }
            set { _transportId = value; }
        }

        /// <summary>
        /// Inbound/Outbound. Inbound are calls started by the callee end; Outbound by the caller end.
        /// </summary>
        [JsonProperty("type")]
        public string Type {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Zero for setup calls, RingOut – for unanswered calls due to timeout.
        /// </summary>
        [JsonProperty("reason")]
        public string Reason {
            get { return _reason; }
            // The setter is internal, but Json.NET still fills it during deserialization because
            // the property carries JsonProperty. Outside callers can only read it.
            internal set { _reason = value; }
        }
    }
}
