using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using WebApiDemoClient.Http;

namespace WebApiDemoClient.Subscriptions
{
    /// <summary>
    /// Keeps the running subscriptions by Guid with their type and the client that started them,
    /// and writes each request's outcome to the output.
    /// </summary>
    public class SubscriptionsViewModel : ISubscriptionsViewModel
    {
        private readonly IHttpSubscriptionHandler _httpSubscriptionHandler;
        private readonly IOutputViewModel _outputViewModel;
        private readonly IUrlGenerator _urlGenerator;
        private readonly ConcurrentDictionary<Guid, Tuple<SubscriptionType, HttpClient>> _subscriptions = new ConcurrentDictionary<Guid, Tuple<SubscriptionType, HttpClient>>();

        public SubscriptionsViewModel(IHttpSubscriptionHandler httpSubscriptionHandler, IOutputViewModel outputViewModel, IUrlGenerator urlGenerator)
        {
            _httpSubscriptionHandler = httpSubscriptionHandler;
            _outputViewModel = outputViewModel;
            _urlGenerator = urlGenerator;
        }

        public void AddSubscription(Guid subscriptionId, HttpClient httpClient, string subscribeUrl, SubscriptionType subscriptionType)
        {
            _subscriptions[subscriptionId] = Tuple.Create(subscriptionType, httpClient);
            WriteOutcome(subscriptionType + " subscription " + subscriptionId, _httpSubscriptionHandler.Subscribe(httpClient, subscribeUrl));
        }

        /// <summary>
        /// The server changes a running subscription when it is subscribed again under its Guid.
        /// </summary>
        public void ChangeSubscription(Guid subscriptionId, HttpClient httpClient, string changeUrl, SubscriptionType subscriptionType)
        {
            AddSubscription(subscriptionId, httpClient, changeUrl, subscriptionType);
        }

        public void StopSubscription(Guid subscription, HttpClient httpClient, string stopUrl)
        {
            Stop(subscription, httpClient, stopUrl);
        }

        /// <summary>
        /// Ends every running subscription and waits a while for the server's answers. The requests
        /// run on pool threads, so waiting here on the UI thread can't block their continuations.
        /// </summary>
        public void Dispose()
        {
            Task.Run(() => Task.WhenAll(_subscriptions.Select(s => Stop(s.Key, s.Value.Item2, _urlGenerator.GetStopSubscriptionUrl(s.Key))))).Wait(TimeSpan.FromSeconds(5));
        }

        private Task Stop(Guid subscriptionId, HttpClient httpClient, string stopUrl)
        {
            Tuple<SubscriptionType, HttpClient> subscription;
            _subscriptions.TryRemove(subscriptionId, out subscription);
            return WriteOutcome("Stopping subscription " + subscriptionId, _httpSubscriptionHandler.StopSubscription(httpClient, stopUrl));
        }

        private Task WriteOutcome(string request, Task<SubscribeResult> response)
        {
            return response.ContinueWith(task => _outputViewModel.WriteLine(request + ": " + task.Result.Result));
        }
    }
}
