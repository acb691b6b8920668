/*
 * Sends subscription requests and turns every outcome into a SubscribeResult instead of throwing.
 * A POST starts or changes a subscription and a DELETE stops it. Only a successful reply is read
 * from its body, inflated as the settings say. A connection failure also fires Disconnected on the
 * shared connection handler.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WebApiDemoClient.Properties;

namespace WebApiDemoClient.Http
{
    /// <summary>
    /// A subscription starts (or changes) with a POST to its address and stops with a DELETE.
    /// </summary>
    public class HttpSubscriptionHandler : IHttpSubscriptionHandler
    {
        private readonly IConnectionHandler _connectionHandler;
        private string _httpCompress;

        public HttpSubscriptionHandler(IConnectionHandler connectionHandler)
        {
            _connectionHandler = connectionHandler;
            // Read once here, so a settings change made later does not affect this instance.
            _httpCompress = Settings.Default.HttpCompress;
        }

        public Task<SubscribeResult> Subscribe(HttpClient httpClient, string requestUrl)
        {
            return Send(httpClient, new HttpRequestMessage(HttpMethod.Post, requestUrl));
        }

        public Task<SubscribeResult> StopSubscription(HttpClient httpClient, string url)
        {
            return Send(httpClient, new HttpRequestMessage(HttpMethod.Delete, url));
        }

        private async Task<SubscribeResult> Send(HttpClient httpClient, HttpRequestMessage request)
        {
            var result = new SubscribeResult();
            try
            {
                var response = await httpClient.SendAsync(request);
                if (response.IsSuccessStatusCode)
                    result = JsonConvert.DeserializeObject<SubscribeResult>(await DataRequester.ReadContent(response, _httpCompress));
                else
                    result.Result = "Server returned status code " + response.StatusCode;
            }
            catch (HttpRequestException)
            {
                // Other parts learn of the lost connection through the shared handler.
                _connectionHandler.FireDisconnectedEvent();
                result.Result = "Disconnected";
            }
            catch (Exception)
            {
                result.Result = "An exception occured";
            }
            return result;
        }
    }
}
