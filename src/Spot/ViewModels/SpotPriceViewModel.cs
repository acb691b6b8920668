/*
 * Backs a spot price panel, or a subclass's other subscription type. Get requests data on a pool
 * thread and writes the URL and reply to the output. Subscribe and Stop keep one subscription id.
 * The first Subscribe makes a new id and adds the subscription, a later one changes that same
 * subscription, and Stop ends it and clears the id. Each action builds a new client with the
 * ticket's current token and reads SpotKey at the time it runs.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using WebApiDemoClient.Http;
using WebApiDemoClient.Subscriptions;

namespace WebApiDemoClient.Spot.ViewModels
{
    /// <summary>
    /// The spot price panel: gets a spot's prices, and subscribes to them under one Guid that a
    /// later Subscribe changes to the new key until Stop ends it.
    /// </summary>
    public class SpotPriceViewModel
    {
        private readonly IDataRequester _dataRequester;
        private readonly ISubscriptionsViewModel _subscriptionsViewModel;
        private readonly ITicketHolder _ticketHolder;
        private readonly IOutputViewModel _outputViewModel;
        private readonly IHttpClientBuilder _httpClientBuilder;
        private readonly IUrlGenerator _urlGenerator;
        private readonly SubscriptionType _subscriptionType;
        /// <summary>
        /// Empty means no active subscription; only Subscribe sets it and only Stop clears it.
        /// </summary>
        private Guid _subscriptionId = Guid.Empty;
        private ICommand _getCommand;
        private ICommand _subscribeCommand;
        private ICommand _stopCommand;

        /// <summary>
        /// Read when each command runs, so a changed key applies to the next action, not to a
        /// running subscription.
        /// </summary>
        public string SpotKey { get; set; }

        public SpotPriceViewModel(IDataRequester dataRequester, ISubscriptionsViewModel subscriptionsViewModel, ITicketHolder ticketHolder, IOutputViewModel outputViewModel, IHttpClientBuilder httpClientBuilder, IUrlGenerator urlGenerator)
            : this(SubscriptionType.SpotPrice, dataRequester, subscriptionsViewModel, ticketHolder, outputViewModel, httpClientBuilder, urlGenerator)
        {
        }

        /// <summary>
        /// The volume panel does the same for SubscriptionType.SpotVolume.
        /// </summary>
        protected SpotPriceViewModel(SubscriptionType subscriptionType, IDataRequester dataRequester, ISubscriptionsViewModel subscriptionsViewModel, ITicketHolder ticketHolder, IOutputViewModel outputViewModel, IHttpClientBuilder httpClientBuilder, IUrlGenerator urlGenerator)
        {
            _subscriptionType = subscriptionType;
            _dataRequester = dataRequester;
            _subscriptionsViewModel = subscriptionsViewModel;
            _ticketHolder = ticketHolder;
            _outputViewModel = outputViewModel;
            _httpClientBuilder = httpClientBuilder;
            _urlGenerator = urlGenerator;
        }

        public ICommand GetCommand => _getCommand ?? (_getCommand = new CommandHandler(Get));

        public ICommand SubscribeCommand => _subscribeCommand ?? (_subscribeCommand = new CommandHandler(Subscribe));

        public ICommand StopCommand => _stopCommand ?? (_stopCommand = new CommandHandler(Stop));

        private void Get()
        {
            Task.Factory.StartNew(() =>
            {
                var httpClient = _httpClientBuilder.GenerateHttpClient(_ticketHolder.GetTicket().Token);
                var url = _urlGenerator.GetSpotDataUrl(_subscriptionType, SpotKey);
                _outputViewModel.WriteLine("Requesting " + _subscriptionType + ": " + url);
                // Blocks the pool thread on the request; errors come back as text, so they also
                // reach the output.
                _outputViewModel.WriteLine(_dataRequester.TryGetDataFromServer(httpClient, url).Result);
            });
        }

        private void Subscribe()
        {
            var httpClient = _httpClientBuilder.GenerateHttpClient(_ticketHolder.GetTicket().Token);
            // For example, Subscribe with key A creates id g and adds it; Subscribe again with key
            // B changes g to key B; Stop ends g and clears the id, so the next Subscribe makes a
            // new one.
            if (_subscriptionId == Guid.Empty)
            {
                _subscriptionId = Guid.NewGuid();
                // Runs on the caller's thread; the id is set before the request is sent.
                _subscriptionsViewModel.AddSubscription(_subscriptionId, httpClient, _urlGenerator.GetSubscriptionUrl(_subscriptionId, _subscriptionType, SpotKey), _subscriptionType);
            }
            else
            {
                _subscriptionsViewModel.ChangeSubscription(_subscriptionId, httpClient, _urlGenerator.GetSubscriptionUrl(_subscriptionId, _subscriptionType, SpotKey), _subscriptionType);
            }
        }

        private void Stop()
        {
            // Does nothing when there is no subscription, so repeated Stop clicks send no
            // requests.
            if (_subscriptionId == Guid.Empty)
                return;
            _subscriptionsViewModel.StopSubscription(_subscriptionId, _httpClientBuilder.GenerateHttpClient(_ticketHolder.GetTicket().Token), _urlGenerator.GetStopSubscriptionUrl(_subscriptionId));
            // Cleared right after the stop request is handed over, without waiting for its result.
            _subscriptionId = Guid.Empty;
        }
    }
}
