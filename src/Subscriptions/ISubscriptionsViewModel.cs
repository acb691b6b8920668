/*
 * Subscriptions are identified by Guid; adding, changing and stopping each take a caller-supplied
 * HttpClient and URL, and the add and change calls also take a SubscriptionType.
 */
using System;
using System.Net.Http;

namespace WebApiDemoClient.Subscriptions
{
    public interface ISubscriptionsViewModel : IDisposable
    {
        void AddSubscription(Guid subscriptionId, HttpClient httpClient, string subscribeUrl, SubscriptionType subscriptionType);

        void StopSubscription(Guid subscription, HttpClient httpClient, string stopUrl);

        void ChangeSubscription(Guid subscriptionId, HttpClient httpClient, string changeUrl, SubscriptionType subscriptionType);
    }
}
