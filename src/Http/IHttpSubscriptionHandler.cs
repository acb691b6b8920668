/*
 * Starts and stops subscriptions over a caller-supplied HttpClient and URL, reporting a
 * SubscribeResult asynchronously.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace WebApiDemoClient.Http
{
    public interface IHttpSubscriptionHandler
    {
        Task<SubscribeResult> Subscribe(HttpClient httpClient, string requestUrl);

        Task<SubscribeResult> StopSubscription(HttpClient httpClient, string url);
    }
}
