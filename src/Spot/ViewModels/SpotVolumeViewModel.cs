using WebApiDemoClient.Http;
using WebApiDemoClient.Subscriptions;

namespace WebApiDemoClient.Spot.ViewModels
{
    /// <summary>
    /// The spot volume panel: the price panel's get, subscribe and stop for a spot's volumes.
    /// </summary>
    public class SpotVolumeViewModel : SpotPriceViewModel
    {
        public SpotVolumeViewModel(IDataRequester dataRequester, ISubscriptionsViewModel subscriptionsViewModel, ITicketHolder ticketHolder, IOutputViewModel outputViewModel, IHttpClientBuilder httpClientBuilder, IUrlGenerator urlGenerator)
            : base(SubscriptionType.SpotVolume, dataRequester, subscriptionsViewModel, ticketHolder, outputViewModel, httpClientBuilder, urlGenerator)
        {
        }
    }
}
