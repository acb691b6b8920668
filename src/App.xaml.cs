using System.Windows;
using WebApiDemoClient.Authenticate;
using WebApiDemoClient.Authenticate.Window;
using WebApiDemoClient.Http;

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
            var loginWindowViewModel = new LoginWindowViewModel(new Authorizor(httpClientBuilder), ticketHolder);

            MainWindow = new MainWindow(outputViewModel, connectionHandler, loginWindowViewModel);
            MainWindow.Show();
        }
    }
}
