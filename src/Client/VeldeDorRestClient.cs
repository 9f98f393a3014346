/*
 * Wraps a JSON-over-HTTP API behind typed async calls that share one HttpClient and one session
 * id. A client is built in one of two ways. Create logs in and stores the session id it gets back.
 * CreateAuthenticated takes a session id the caller already holds. Each API method resolves its
 * path against BaseUrl and goes through Post, which sends the session id and parameters as form
 * fields, or Get, which carries them in the URL. Both turn a 500 response with a JSON body into
 * PortaClientException and let other HTTP failures through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Device.VeldeDor.Client.CommonDTO;
using Device.VeldeDor.Client.Exceptions;
using Device.VeldeDor.Client.RestDTO;
using Newtonsoft.Json;
using UC.Common.Exceptions;
using UC.Common.Extensions;
using UC.Common.Networking;

namespace Device.VeldeDor.Client
{
    public sealed class VeldeDorRestClient : IDisposable
    {
        public const string DefaultBaseUrl = "https://localhost:8445";

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "<Pending>")]
        public static async Task<VeldeDorRestClient> Create(string login, string password, string baseUrl = DefaultBaseUrl, HttpClient httpClient = null)
        {
            var client = new VeldeDorRestClient(baseUrl, httpClient);

            // If Login throws, the half-built client is disposed before the exception is rethrown,
            // so the caller never gets a client without a session and any HttpClient made here is
            // released.
            try
            {
                await client.Login(login, password);
            }
            catch
            {
                client.Dispose();

                throw;
            }

            return client;
        }

        /// <summary>
        /// No request is made here; later calls send the given session id as it is.
        /// </summary>
        public static VeldeDorRestClient CreateAuthenticated(string sessionId, string baseUrl = DefaultBaseUrl, HttpClient httpClient = null)
        {
            return new VeldeDorRestClient(baseUrl, httpClient) { SessionId = sessionId };
        }

        private readonly string _baseUrl;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// True only when the constructor created the HttpClient itself; a client passed in by the
        /// caller is left for the caller to dispose.
        /// </summary>
        private readonly bool _dispose;

        private string _sessionId;

        /// <summary>
        /// Shared parameter object for calls that take no request data; it is serialized into
        /// json_data like any other parameters.
        /// </summary>
        private static readonly object EmptyParams = new object();

        private VeldeDorRestClient(string baseUrl = DefaultBaseUrl, HttpClient httpClient = null)
        {
            _baseUrl = baseUrl;
            _dispose = httpClient == null;
            _httpClient = httpClient ?? HttpClientFactory.Default.CreateHttpClient();
        }

        public string BaseUrl => _baseUrl;

        public string SessionId
        {
            get => _sessionId;
            private set => _sessionId = value;
        }


        private async Task<T> Get<T>(string path)
        {
            try
            {
                var uri = new Uri(new Uri(BaseUrl), path);

                return await _httpClient
                    .GetForResultAs<T>(uri.ToString())
                    .ConfigureAwait(false);
            }
            catch (HttpResponseException ex)
            {
                // Only a 500 whose body is valid JSON is read as the API's fault object, and the
                // original exception becomes the inner exception; any other failure is rethrown
                // with its stack intact.
                if ((ex.StatusCode == HttpStatusCode.InternalServerError) && ex.Content.IsValidJson())
                {
                    var error = ex.Content.DeserializeFromJson<ErrorDto>();

                    throw new PortaClientException(error.Faultcode, error.Faultstring, ex);
                }
                throw;
            }
        }

        private async Task<T> Post<T>(string path, string sessionId, object parameters)
        {
            try
            {
                var uri = new Uri(new Uri(BaseUrl), path);

                // The API expects form fields, not a JSON body: auth_info holds the session id
                // wrapped in AuthInfoDto and json_data holds the serialized parameters.
                var content = new Dictionary<string, string>
                {
                    ["auth_info"] = new AuthInfoDto(sessionId).SerializeToJson(),
                    ["json_data"] = parameters.SerializeToJson()
                };

                return await _httpClient
                     .PostContentForResultAs<T>(uri.ToString(), new FormUrlEncodedContent(content))
                     .ConfigureAwait(false);
            }
            catch (HttpResponseException ex)
            {
                if ((ex.StatusCode == HttpStatusCode.InternalServerError) && ex.Content.IsValidJson())
                {
                    var error = ex.Content.DeserializeFromJson<ErrorDto>();

                    throw new PortaClientException(error.Faultcode, error.Faultstring, ex);
                }
                throw;
            }
        }

        private async Task Login(string login, string password)
        {
            // Login runs before any session exists, so null is passed as the session id for
            // auth_info.
            var response = await Post<LoginResponseDto>(RestApi.Login(), null, new LoginRequestDto
            {
                Login = login,
                Password = password,
            }).ConfigureAwait(false);

            // Every later Post and Get sends this value.
            SessionId = response.SessionId;
        }

        public Task<AccountInfoResponseDto> GetAccountInfo()
        {
            return Post<AccountInfoResponseDto>(RestApi.GetAccountInfo(), SessionId, EmptyParams);
        }

        /// <summary>
        /// Same endpoint as GetAccountsList, but sent with the empty parameter object instead of a
        /// request.
        /// </summary>
        public Task<GetAccountListResponseDto> GetAccountList()
        {
            return Post<GetAccountListResponseDto>(RestApi.GetAccountsList(), SessionId, EmptyParams);
        }

        public Task<GetPeersContactListDto> GetPeersContactList(GetPeersContactListRequestDto request)
        {
            return Post<GetPeersContactListDto>(RestApi.GetPeersContactList(), SessionId, request);
        }

        public Task<SessionDataResponseDto> GetSessionData()
        {
            // Unlike the other calls, this one puts the session id in the URL, between the two
            // RestApi parts, rather than in a form field.
            return Get<SessionDataResponseDto>(RestApi.GetSessionData() + SessionId + RestApi.SessionDataParams());
        }

        public Task<GetXdrListResponseDto> GetXdrList(GetXdrListRequestDto request)
        {
            return Post<GetXdrListResponseDto>(RestApi.GetXdrListAction(), SessionId, request);
        }

        public Task<ExtensionsListDto> GetExtensionsList(GetExtensionsListRequestDto requestDto)
        {
            return Post<ExtensionsListDto>(RestApi.GetExtensions(), SessionId, requestDto);
        }

        public Task<GetAccountListResponseDto> GetAccountsList(GetAccountListRequestDto request)
        {
            return Post<GetAccountListResponseDto>(RestApi.GetAccountsList(), SessionId, request);
        }

        public void Dispose()
        {
            // Only a client created by the constructor is disposed.
            if (_dispose)
            {
                _httpClient?.Dispose();
            }
        }
    }
}
