/*
 * Request body for a paged XDR list query bounded by FromDate and ToDate and filtered by service,
 * service type and a numeric ShowUnsuccessful flag.
 */
using Newtonsoft.Json;
using UC.Common.Misc.Converters;
using System;

namespace Device.VeldeDor.Client.RestDTO
{
    public class GetXdrListRequestDto
    {
        /// <summary>
        /// Both date bounds hand the same pattern string to the DateFormatConverter constructor, so
        /// a change to the pattern belongs on both properties.
        /// </summary>
        [JsonProperty("to_date"), JsonConverter(typeof(DateFormatConverter), "yyyy-MM-dd HH:mm:ss")]
        public DateTime ToDate { get; set; }
        [JsonProperty("from_date"), JsonConverter(typeof(DateFormatConverter), "yyyy-MM-dd HH:mm:ss")]
        public DateTime FromDate { get; set; }
        [JsonProperty("limit")]
        public int Limit { get; set; }
        [JsonProperty("offset")]
        public int Offset { get; set; }
        [JsonProperty("i_service")]
        public long IService { get; set; }
        /// <summary>
        /// Sent as a JSON number, not a boolean.
        /// </summary>
        [JsonProperty("show_unsuccessful")]
        public long ShowUnsuccessful { get; set; }
        [JsonProperty("i_service_type")]
        public long IServiceType { get; set; }
    }
}
