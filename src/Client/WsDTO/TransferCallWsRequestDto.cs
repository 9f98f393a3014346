/*
 * A transfer request. Its params inherit the transport ID and call from BaseCallOpParamsDto and
 * add cld, the dialed destination for the call.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class TransferCallWsRequestDto :
        BaseWsRequestDtoWithParams<TransferCallWsRequestDto.ParamsDto>
    {
        public class ParamsDto : BaseCallOpParamsDto
        {
            /// <summary>
            /// Written under the JSON key cld. No format check is made on it here.
            /// </summary>
            private string _cld;

            // ---------------------------
            // fields

            /// <summary>
            /// The dialed destination for the call.
            /// </summary>
            [JsonProperty("cld")]
            public string Cld {
                get { return _cld; }
                set { _cld = value; }
            }
        }
    }
}
