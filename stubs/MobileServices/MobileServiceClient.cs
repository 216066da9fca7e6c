// Stand-in for the Azure Mobile Apps client (Microsoft.WindowsAzure.MobileServices, not served
// here): the constructor, the HttpClient internals that TalnoVo.Smart.Core reads by reflection,
// and the custom API call, a JSON POST to {uri}/api/{name}.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>
    /// Sends each custom API call as a JSON POST through the handler chain and reads the JSON
    /// answer; this stub adds no ZUMO-API-VERSION header, unlike the Azure Mobile Apps client.
    /// </summary>
    public class MobileServiceClient
    {
        private readonly Uri _mobileAppUri;

        public MobileServiceClient(string mobileAppUri, params HttpMessageHandler[] handlers)
        {
            _mobileAppUri = new Uri(mobileAppUri.TrimEnd('/') + "/");
            HttpClient = new MobileServiceHttpClient(Chain(handlers));
        }

        internal MobileServiceHttpClient HttpClient { get; }

        public async Task<U> InvokeApiAsync<T, U>(string apiName, T body, CancellationToken cancellationToken = default)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using (var response = await HttpClient.Client.PostAsync(new Uri(_mobileAppUri, "api/" + apiName), content, cancellationToken).ConfigureAwait(false))
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    // A failed status gives HttpRequestException in this stub; the Azure client
                    // throws MobileServiceInvalidOperationException.
                    throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {text}");
                }

                return JsonConvert.DeserializeObject<U>(text);
            }
        }

        /// <summary>Each delegating handler passes on to the next; the last one to the network.</summary>
        private static HttpMessageHandler Chain(HttpMessageHandler[] handlers)
        {
            HttpMessageHandler inner = new HttpClientHandler();
            for (var i = handlers.Length - 1; i >= 0; i--)
            {
                if (handlers[i] is DelegatingHandler delegating)
                {
                    delegating.InnerHandler = inner;
                }

                inner = handlers[i];
            }

            return inner;
        }
    }

    internal class MobileServiceHttpClient
    {
        private readonly HttpClient httpClient;

        public MobileServiceHttpClient(HttpMessageHandler handler)
        {
            httpClient = new HttpClient(handler);
        }

        public HttpClient Client => httpClient;
    }
}
