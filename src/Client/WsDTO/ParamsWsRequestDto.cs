using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    /// <summary>
    /// Event subscription request. It registers or unregisters one account for the listed call
    /// events.
    /// </summary>
    public class ParamsWsRequestDto :
        BaseWsRequestDtoWithParams<ParamsWsRequestDto.ParamsDto>
    {
        public class ParamsDto
        {
            private string _iAccount;
            /// <summary>
            /// One comma-separated string such as "Setup,Ringing". No splitting or validation
            /// happens here.
            /// </summary>
            private string _event;
            /// <summary>
            /// For event:RegisterAccount or event:UnAccount id of the account to be (un)registered for the events specified.
            /// </summary>
            [JsonProperty("i_account")]
            public string IAccount { 
                get { return _iAccount; }
                set { _iAccount = value; }
            }
            /// <summary>
            /// Comma-separated list of call events the account wants to listen to. Currently, Setup, Ringing, Connect, Release
            /// </summary>
            [JsonProperty("event")]
            public string Event { 
                get { return _event; }
                set { _event = value; }
            }
        }
    }
}
