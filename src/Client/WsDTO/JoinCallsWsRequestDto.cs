/*
 * A join-calls request. Its params inherit the transport ID and call from BaseCallOpParamsDto and
 * add to_call, the second call that the first is joined with.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class JoinCallsWsRequestDto :
        BaseWsRequestDtoWithParams<JoinCallsWsRequestDto.ParamsDto>
    {
        public class ParamsDto : BaseCallOpParamsDto
        {
            private CallDto _toCall;
            /// <summary>
            /// The call to be joined with.
            /// </summary>
            [JsonProperty("to_call")]
            public CallDto ToCall { 
                get { return _toCall; }
                set { _toCall = value; }
            }
        }
    }
}
