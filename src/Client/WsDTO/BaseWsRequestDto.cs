using System;
using Newtonsoft.Json;
using Device.VeldeDor.Client.CommonDTO;

namespace Device.VeldeDor.Client.WsDTO
{
    /// <summary>
    /// Base class for all requests
    /// </summary>
    public abstract class BaseWsRequestDto
    {
        /// <summary>
        /// Echoed back in WsGenericResponseDto.Cseq. Use unique values when several requests are
        /// pending.
        /// </summary>
        private string _cseq;
        /// <summary>
        /// Null unless set, and then it serializes as null.
        /// </summary>
        private AuthInfoDto _authInfo;
        /// <summary>
        /// Service and Method are marked required only in the comments. Nothing enforces them at
        /// serialization.
        /// </summary>
        private string _service;
        private string _method;

        /// <summary>
        /// Sequence number. Is set in requests, and is returned in responses. Application can use it to distinguish responses if there are several pending requests.
        /// </summary>
        [JsonProperty("cseq")]
        public string Cseq {
            get { return _cseq; }
            set { _cseq = value; }
        }

        /// <summary>
        /// Object that contains info about authenticated account
        /// </summary>
        [JsonProperty("auth_info")]
        public AuthInfoDto AuthInfo {
            get { return _authInfo; }
            set { _authInfo = value; }
        }

        /// <summary>
        /// Service identifier to be called
        /// </summary>
        /// <remarks>
        /// Required
        /// </remarks>
        [JsonProperty("service")]
        public string Service {
            get { return _service; }
            set { _service = value; }
        }

        /// <summary>
        /// The method to be called in specified Service
        /// </summary>
        /// <remarks>
        /// Required
        /// </remarks>
        [JsonProperty("method")]
        public string Method {
            get { return _method; }
            set { _method = value; }
        }
    }
}
