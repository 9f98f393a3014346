// Part of the plain stand-in for the host's framework (UC.Common), which is not available here.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UC.Common.Exceptions;

namespace UC.Common.Networking
{
    public class HttpClientFactory
    {
        public static HttpClientFactory Default { get; } = new HttpClientFactory();

        /// <summary>The optional wrap puts a handler of the caller's around the default one.</summary>
        public HttpClient CreateHttpClient(Func<HttpMessageHandler, HttpMessageHandler> wrap = null)
        {
            HttpMessageHandler handler = new HttpClientHandler();
            return new HttpClient(wrap == null ? handler : wrap(handler));
        }
    }

    /// <summary>Hands the text of each request to tx and of each reply to rx.</summary>
    public class HttpClientLoggingHandler2 : DelegatingHandler
    {
        private readonly Action<string> tx;
        private readonly Action<string> rx;

        public HttpClientLoggingHandler2(HttpMessageHandler inner, Action<string> tx, Action<string> rx) : base(inner)
        {
            this.tx = tx;
            this.rx = rx;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var body = request.Content == null ? string.Empty : await request.Content.ReadAsStringAsync();
            tx?.Invoke($"{request.Method} {request.RequestUri} {body}");
            var response = await base.SendAsync(request, cancellationToken);
            var text = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync();
            rx?.Invoke($"{(int)response.StatusCode} {text}");
            return response;
        }
    }

    public static class HttpClientExtensions
    {
        public static Task<T> GetForResultAs<T>(this HttpClient client, string url, IDictionary<string, string> headers = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            foreach (var header in headers ?? new Dictionary<string, string>())
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            return SendForResultAs<T>(client, request);
        }

        public static Task<T> PostContentForResultAs<T>(this HttpClient client, string url, HttpContent content)
        {
            return SendForResultAs<T>(client, new HttpRequestMessage(HttpMethod.Post, url) { Content = content });
        }

        public static Task<T> PostJsonForResultAs<T>(this HttpClient client, string url, object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return PostContentForResultAs<T>(client, url, content);
        }

        private static async Task<T> SendForResultAs<T>(HttpClient client, HttpRequestMessage request)
        {
            using (var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    throw new HttpResponseException(response.StatusCode, text);
                return JsonConvert.DeserializeObject<T>(text);
            }
        }
    }
}
