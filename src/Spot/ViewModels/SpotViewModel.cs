/*
 * Groups the spot price and spot volume view models under one parent, building both from a single
 * set of shared HTTP, subscription, ticket, output and URL services passed in by the caller.
 */
namespace WebApiDemoClient.Spot.ViewModels
{
    using WebApiDemoClient.Http;
    using WebApiDemoClient.Subscriptions;

    public class SpotViewModel
    {
        private readonly IDataRequester _dataRequester;
        private readonly ISubscriptionsViewModel _subscriptionsViewModel;
        private readonly ITicketHolder _ticketHolder;
        private readonly IOutputViewModel _outputViewModel;
        private readonly IHttpClientBuilder _httpClientBuilder;
        private readonly IUrlGenerator _urlGenerator;


        /// <summary>
        /// The setters are public, so code outside can swap in a different child after construction
        /// and the parent keeps no link to the one it made.
        /// </summary>
        public SpotPriceViewModel SpotPrice { get; set; }
        public SpotVolumeViewModel SpotVolume { get; set; }


        public SpotViewModel(
            IDataRequester dataRequester,
            ISubscriptionsViewModel subscriptionsViewModel,
            ITicketHolder ticketHolder,
            IOutputViewModel outputViewModel,
            IHttpClientBuilder httpClientBuilder,
            IUrlGenerator urlGenerator)
        {
            _dataRequester = dataRequester;
            _subscriptionsViewModel = subscriptionsViewModel;
            _ticketHolder = ticketHolder;
            _outputViewModel = outputViewModel;
            _httpClientBuilder = httpClientBuilder;
            _urlGenerator = urlGenerator;

            // Both children get the same six instances in the same order, so they share one
            // requester, subscription list, ticket holder, output target, client builder and URL
            // generator.
            SpotPrice = new SpotPriceViewModel(_dataRequester, _subscriptionsViewModel, _ticketHolder, _outputViewModel, _httpClientBuilder, _urlGenerator);
            SpotVolume = new SpotVolumeViewModel(_dataRequester, _subscriptionsViewModel, _ticketHolder, _outputViewModel, _httpClientBuilder, _urlGenerator);
        }
    }
}
