/*
 * Holds the peers_contacts_list JSON array, deserialized by Newtonsoft.Json into PeerDto elements.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    public class GetPeersContactListDto
    {
        [JsonProperty("peers_contacts_list")]
        public PeerDto[] PeersContactsList { get; set; }
    }
}
