/*
 * Session details read from their snake_case keys: the session id, environment and realm names,
 * user, language, the date and time format strings, and the time zone data.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    public class SessionDataResponseDto
    {
        [JsonProperty("session_id")]
        public string SessionId { get; set; }
        [JsonProperty("i_env")]
        public long IEnv { get; set; }
        [JsonProperty("language_direction")]
        public string LanguageDirection { get; set; }
        [JsonProperty("out_date_format")]
        public string OutDateFormat { get; set; }
        [JsonProperty("realm")]
        public string Realm { get; set; }
        [JsonProperty("env_name")]
        public string EnvName { get; set; }
        [JsonProperty("user")]
        public string User { get; set; }
        [JsonProperty("out_time_format")]
        public string OutTimeFormat { get; set; }
        [JsonProperty("out_date_time_format")]
        public string OutDateTimeFormat { get; set; }
        [JsonProperty("language")]
        public string Language { get; set; }
        [JsonProperty("in_time_format")]
        public string InTimeFormat { get; set; }
        /// <summary>
        /// A plain long kept beside the Tz name and ITimeZone; nothing here converts between them.
        /// </summary>
        [JsonProperty("tz_offset")]
        public long TzOffset { get; set; }
        [JsonProperty("in_date_format")]
        public string InDateFormat { get; set; }
        [JsonProperty("tz")]
        public string Tz { get; set; }
        [JsonProperty("i_time_zone")]
        public long ITimeZone { get; set; }
        /// <summary>
        /// A long flag, so code compares it as a number rather than testing it as a bool.
        /// </summary>
        [JsonProperty("is_super_user")]
        public long IsSuperUser { get; set; }
    }
}
