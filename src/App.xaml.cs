using System.Windows;
using WebApiDemoClient.Authenticate;
using WebApiDemoClient.Authenticate.Window;
using WebApiDemoClient.Http;
using WebApiDemoClient.Metadata;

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
            var outputViewModel = new OutputViewModel();
            var connectionHandler = new ConnectionHandler();
            var ticketHolder = new TicketHolder();
            var httpClientBuilder = new HttpClientBuilder(new ProxyHandler());
            var urlGenerator = new UrlGenerator();
            var loginWindowViewModel = new LoginWindowViewModel(new Authorizor(httpClientBuilder), ticketHolder);
            var metadataViewModel = new MetadataViewModel(httpClientBuilder, urlGenerator, new MetadataRequester(connectionHandler), outputViewModel, ticketHolder);

            // MainWindow is set by hand, since the metadata window is created first and only hides when
            // closed.
            MainWindow = new MainWindow(outputViewModel, connectionHandler, loginWindowViewModel, metadataViewModel, new MetadataWindow(metadataViewModel));
            MainWindow.Show();
        }
    }
}
