/*
 * A wrapper that maps a JSON call_info member to a CallInfoDto, for results that describe a single
 * call.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class RootCallInfoDto
    {
        private CallInfoDto _callInfo;

        // -----------------------------------
        // fields

        [JsonProperty("call_info")]
        public CallInfoDto CallInfo {
            get { return _callInfo; }
            set { _callInfo = value; }
        }
    }
}
