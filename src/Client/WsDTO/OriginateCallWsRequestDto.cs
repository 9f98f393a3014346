using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    /// <summary>
    /// Places a call from an account to a dialed destination.
    /// </summary>
    public class OriginateCallWsRequestDto :
        BaseWsRequestDtoWithParams<OriginateCallWsRequestDto.ParamsDto>
    {
        public class ParamsDto
        {
            private string _destination;
            private string _iAccount;
            /// <summary>
            /// Initialized to "YES", so YES is sent unless it is explicitly changed.
            /// </summary>
            private string _calleeAutoPickup = "YES";
            /// <summary>
            /// The dialed destination for the call.
            /// </summary>
            [JsonProperty("cld")]
            public string Destination { 
                get { return _destination; }
                set { _destination = value; }
            }
            /// <summary>
            /// The account ID of the caller's subscriber.
            /// </summary>
            [JsonProperty("i_account")]
            public string IAccount { 
                get { return _iAccount; }
                set { _iAccount = value; }
            }
            /// <summary>
            /// Required. If set YES, the callee is picked up automatically as soon as the caller is.
            /// </summary>
            /// <remarks>
            /// Default value NO
            /// </remarks>
            [JsonProperty("callee_auto_pickup")]
            public string CalleeAutoPickup { 
                get { return _calleeAutoPickup; }
                set { _calleeAutoPickup = value; }
            }
        }
    }
}
