/*
 * Builds every service once on the UI thread, joins them by hand and shows the main window. The
 * connection handler, ticket holder, output view model, client builder and URL generator are
 * single shared instances. Whatever one part changes, such as a stored ticket or a fired event,
 * every other part sees.
 */
using System.Windows;
using WebApiDemoClient.Authenticate;
using WebApiDemoClient.Authenticate.Window;
using WebApiDemoClient.Http;
using WebApiDemoClient.Metadata;
using WebApiDemoClient.SignalR;
using WebApiDemoClient.Spot.ViewModels;
using WebApiDemoClient.Subscriptions;

namespace WebApiDemoClient
{
    /// <summary>
    /// The start: creates the real parts, joins them and shows MainWindow.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Created first and here on the UI thread, so it captures that thread's
            // synchronization context for marshalling lines written from other threads.
            var outputViewModel = new OutputViewModel();
            var connectionHandler = new ConnectionHandler();
            var ticketHolder = new TicketHolder();
            var httpClientBuilder = new HttpClientBuilder(new ProxyHandler());
            var urlGenerator = new UrlGenerator();
            var signalRHandler = new SignalRHandler(outputViewModel, connectionHandler);
            // Builds the hub connection before anything can connect, disconnect or dispose it;
            // those calls use the connection without a null check.
            signalRHandler.InitializeSignalrServer();
            var loginWindowViewModel = new LoginWindowViewModel(new Authorizor(httpClientBuilder), ticketHolder, signalRHandler);
            var metadataViewModel = new MetadataViewModel(httpClientBuilder, urlGenerator, new MetadataRequester(connectionHandler), outputViewModel, ticketHolder);
            var subscriptionsViewModel = new SubscriptionsViewModel(new HttpSubscriptionHandler(connectionHandler), outputViewModel, urlGenerator);
            var spotViewModel = new SpotViewModel(new DataRequester(connectionHandler), subscriptionsViewModel, ticketHolder, outputViewModel, httpClientBuilder, urlGenerator);

            // MainWindow is set by hand, since the metadata window is created first and only hides when
            // closed.
            MainWindow = new MainWindow(outputViewModel, connectionHandler, loginWindowViewModel, metadataViewModel, new MetadataWindow(metadataViewModel),
                spotViewModel, signalRHandler, subscriptionsViewModel);
            MainWindow.Show();
        }
    }
}
