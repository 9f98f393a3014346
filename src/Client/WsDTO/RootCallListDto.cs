/*
 * A wrapper that maps the calls_list JSON array to CallInfoDto[]. The array stays null when the
 * member is absent and is empty when the JSON array is empty.
 */
using System;
using Newtonsoft.Json;
using Device.VeldeDor.Client.WsDTO;

namespace Device.VeldeDor.Client.WsDTO
{
    public class RootCallListDto
    {
        private CallInfoDto[] _callsList;

        // -----------------------------------
        // fields

        /// <summary>
        ///Array Types : CallInfoDto[]
        /// </summary>
        [JsonProperty("calls_list")]
        public CallInfoDto[] CallsList {
            get { return _callsList; }
            set { _callsList = value; }
        }
    }
}
