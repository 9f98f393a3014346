/*
 * Carries the parameters of one request: a session identifier, a service URL, an environment, an
 * account and a switch for orphaned lines. Each is a JSON-mapped property over a plain private
 * field, with no validation and no computed defaults.
 */
using System;
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.SupplementaryDTO
{
    public class RequestDto
    {
        private string _sessionId;
        private string _veldeDorUrl;
        private string _environment;
        private string _account;
        /// <summary>
        /// Defaults to false, so orphaned lines are left out unless a caller sets this. It is
        /// written as a JSON boolean under include_orphaned.
        /// </summary>
        private bool _includeOrphaned;

        // -----------------------------------
        // fields

        [JsonProperty("session_id")]
        public string SessionId {
            get { return _sessionId; }
            set { _sessionId = value; }
        }

        [JsonProperty("veldedor_url")]
        public string VeldeDorUrl {
            get { return _veldeDorUrl; }
            set { _veldeDorUrl = value; }
        }

        [JsonProperty("environment")]
        public string Environment {
            get { return _environment; }
            set { _environment = value; }
        }

        [JsonProperty("account")]
        public string Account {
            get { return _account; }
            set { _account = value; }
        }

        /// <summary>
        /// Include orphaned lines in results (slower)
        /// </summary>
        [JsonProperty("include_orphaned")]
        public bool IncludeOrphaned {
            get { return _includeOrphaned; }
            set { _includeOrphaned = value; }
        }
    }
}
