/*
 * Fetches an extended extension list from a separate service by posting a JSON request that
 * carries the main API's URL, a session id, an environment and an optional account. The
 * constructor creates one HttpClient, and each call reuses it.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Device.VeldeDor.Client.SupplementaryDTO;
using UC.Common.Extensions;
using UC.Common.Networking;

namespace Device.VeldeDor.Client
{
    public class VeldeDorSupplementaryClient : IDisposable
    {
        private readonly string _portOneUrl;
        private readonly string _baseUrl;
        private readonly HttpClient _httpClient;
        public VeldeDorSupplementaryClient(string portOneUrl, string baseUrl = "http://localhost")
        {
            _portOneUrl = portOneUrl;
            _baseUrl = baseUrl;

            _httpClient = HttpClientFactory.Default.CreateHttpClient();

        }
        /// <summary>
        /// account may be null and is passed on as it is.
        /// </summary>
        public async Task<ExtensionListExtendedItemDto[]> GetExtensionsList(string sessionId, string environment, string account = null)
        {
            var requestDto = new RequestDto()
            {
                VeldeDorUrl = _portOneUrl,
                SessionId = sessionId,
                Environment = environment,
                Account = account
            };
            // The URL is built by plain string concatenation, so the slashes in _baseUrl and in
            // the RestApi path must line up without any Uri resolution.
            var result = await _httpClient.PostJsonForResultAs<ExtensionListExtendedItemDto[]>(
                _baseUrl + RestApi.GetExtendExtension(),
                requestDto);

            return result;
        }

        public void Dispose()
        {
        }
    }
}
