using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    /// <summary>
    /// Base class for all requests that uses "Params" as container for data
    /// </summary>
    public abstract class BaseWsRequestDtoWithParams<T> : BaseWsRequestDto
        where T : class, new()
    {
        private T _params;

        /// <summary>
        /// An unset Params is written as "params": null.
        /// </summary>
        [JsonProperty("params")]
        public T Params {
            get { return _params; }
            set { _params = value; }
        }
    }
}
