using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    /// <summary>
    /// Answer request. Params carry the transport and call identifiers from the base plus the
    /// answer mode.
    /// </summary>
    public class AnswerWsRequestDto :
        BaseWsRequestDtoWithParams<AnswerWsRequestDto.ParamsDto>
    {
        public class ParamsDto : BaseCallOpParamsDto
        {
            /// <summary>
            /// Sent as-is with no check against CALLEE or TRANSFEROR, so any other string reaches
            /// the switch unchanged.
            /// </summary>
            private string _calleeAnswerMode;
            /// <summary>
            /// Specifies, if answer is from callee or transferor.
            /// </summary>
            /// <remarks>
            /// Required. Values: CALLEE | TRANSFEROR
            /// </remarks>
            [JsonProperty("callee_answer_mode")]
            public string CalleeAnswerMode { 
                get { return _calleeAnswerMode; }
                set { _calleeAnswerMode = value; }
            }
        }
    }
}
