/*
 * Holds a success flag as an integer. Required.Always makes Newtonsoft.Json throw during
 * deserialization if success is missing or null.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class SuccessDto
    {
        private int _success;

        // -----------------------------------
        // fields

        /// <remarks>
        /// Required
        /// </remarks>
        [JsonProperty("success",Required=Required.Always)]
        public int Success {
            get { return _success; }
            set { _success = value; }
        }
    }
}
