using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    /// <summary>
    /// Places a call between a caller and a callee identified by ID, optionally within a bill unit.
    /// </summary>
    public class OriginateAdvancedCallWsRequestDto :
        BaseWsRequestDtoWithParams<OriginateAdvancedCallWsRequestDto.ParamsDto>
    {
        public class ParamsDto
        {
            /// <summary>
            /// Left null when unset. Json.NET's default null handling still writes "bill_id": null.
            /// </summary>
            private string _billId;
            /// <summary>
            /// Initialized to "YES", so requests send YES unless the caller overrides this. Set it
            /// to null or "NO" to turn auto pickup off.
            /// </summary>
            private string _calleeAutoPickup = "YES";
            /// <summary>
            /// An external number or an extension ID, passed as-is with no format checks.
            /// </summary>
            private string _calleeId;
            private string _callerId;
            /// <summary>
            /// The numeric identifier of the bill unit caller's subscriber and callee's account are in.
            /// </summary>
            /// <remarks>
            /// Optional if no centres or 1 billunit is defined
            /// </remarks>
            [JsonProperty("bill_id")]
            public string BillId { 
                get { return _billId; }
                set { _billId = value; }
            }
            /// <summary>
            /// If set YES, the callee is picked up automatically as soon as the caller is.
            /// </summary>
            /// <remarks>
            /// Optional. default value NO
            /// </remarks>
            [JsonProperty("callee_auto_pickup")]
            public string CalleeAutoPickup { 
                get { return _calleeAutoPickup; }
                set { _calleeAutoPickup = value; }
            }
            /// <summary>
            /// The numeric identifier of the callee. Callee is EITHER an external number or an extension identifier.
            /// </summary>
            /// <remarks>
            /// Required
            /// </remarks>
            [JsonProperty("callee_id")]
            public string CalleeId { 
                get { return _calleeId; }
                set { _calleeId = value; }
            }
            /// <summary>
            /// The numeric identifier of the caller. If the caller is an extension, then Centrex parameter can be used to properly identify the extension.
            /// </summary>
            /// <remarks>
            /// Required
            /// </remarks>
            [JsonProperty("caller_id")]
            public string CallerId { 
                get { return _callerId; }
                set { _callerId = value; }
            }
        }
    }
}
