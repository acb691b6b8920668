/*
 * Drives a spot price or volume panel through get, subscribe, change and stop against the stub
 * server. It also checks how DataRequester and HttpSubscriptionHandler report an error status and
 * an unreachable server. The panel test logs in, connects SignalR with the ticket, then builds
 * SpotViewModel and works on its SpotPrice or SpotVolume panel. Every outcome, whether fetched
 * data, a server answer or a streamed value, lands as a line in OutputViewModel, and WaitFor polls
 * those lines. xUnit makes a new instance for each test, so every test gets fresh fields and its
 * Disconnected counter starts at zero.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WebApiDemoClient.Authenticate;
using WebApiDemoClient.Http;
using WebApiDemoClient.SignalR;
using WebApiDemoClient.Spot.ViewModels;
using WebApiDemoClient.Subscriptions;
using Xunit;

namespace WebApiDemoClient.Tests
{
    [Collection("Server")]
    public class SpotTests
    {
        private readonly OutputViewModel _outputViewModel = new OutputViewModel();
        private readonly ConnectionHandler _connectionHandler = new ConnectionHandler();
        private readonly HttpClientBuilder _httpClientBuilder = new HttpClientBuilder(new ProxyHandler());

        [Theory]
        [InlineData("SpotPrice", "92.3")]
        [InlineData("SpotVolume", "412.25")]
        public async Task PanelGetsSubscribesChangesAndStops(string subscriptionType, string firstValue)
        {
            var urlGenerator = new UrlGenerator();
            var ticketHolder = new TicketHolder();
            ticketHolder.SetTicket(new Authorizor(_httpClientBuilder).VerifyCredentials("demo", "demo-password", "demo-client"));
            using (var signalRHandler = new SignalRHandler(_outputViewModel, _connectionHandler))
            using (var subscriptionsViewModel = new SubscriptionsViewModel(new HttpSubscriptionHandler(_connectionHandler), _outputViewModel, urlGenerator))
            {
                signalRHandler.InitializeSignalrServer();
                // SignalR must be connected before subscribing, or streamed values have no
                // connection to arrive on. The stub adds each hub connection to a group named by
                // its token and sends a subscription's values to that group.
                Assert.True(signalRHandler.ConnectToSignalR(ticketHolder.GetTicket()));
                Assert.True(signalRHandler.IsSignalrConnected);
                var spotViewModel = new SpotViewModel(new DataRequester(_connectionHandler), subscriptionsViewModel, ticketHolder, _outputViewModel, _httpClientBuilder, urlGenerator);
                var panel = subscriptionType == "SpotPrice" ? spotViewModel.SpotPrice : spotViewModel.SpotVolume;

                panel.SpotKey = "DE-DA";
                panel.GetCommand.Execute(null);
                // A fetched series is written as one JSON line beginning with [ and must hold the
                // case's value for DE-DA.
                await WaitFor(line => line.StartsWith("[") && line.Contains("\"Value\":" + firstValue));

                panel.SubscribeCommand.Execute(null);
                // Streamed lines carry the hub message, which the stub serializes with Type
                // directly before SpotKey, so the check matches that exact text.
                await WaitFor(line => line.StartsWith("Streamed: ") && line.Contains("\"Type\":\"" + subscriptionType + "\",\"SpotKey\":\"DE-DA\""));
                panel.SpotKey = "NP-SYS";
                panel.SubscribeCommand.Execute(null);
                // The stub answers Changed to only when the Guid is already subscribed, so this
                // shows the panel sent its running subscription's Guid again.
                await WaitFor(line => line.EndsWith("Changed to " + subscriptionType + " NP-SYS"));
                await WaitFor(line => line.StartsWith("Streamed: ") && line.Contains("\"SpotKey\":\"NP-SYS\""));

                panel.StopCommand.Execute(null);
                await WaitFor(line => line.EndsWith(": Stopped"));
                // The count is taken after the stop answer and checked again 2.5 seconds later.
                // That is more than two rounds of the stub's one-second sending loop, so a
                // subscription still running would have added lines.
                var streamed = Lines().Count(line => line.StartsWith("Streamed: "));
                await Task.Delay(2500);
                Assert.Equal(streamed, Lines().Count(line => line.StartsWith("Streamed: ")));
            }
        }

        [Fact]
        public async Task DataRequesterReportsErrorStatusAndUnreachableServer()
        {
            var disconnected = 0;
            _connectionHandler.Disconnected += (sender, e) => disconnected++;
            var dataRequester = new DataRequester(_connectionHandler);
            var token = new Authorizor(_httpClientBuilder).VerifyCredentials("demo", "demo-password", "demo-client").Token;

            // An unknown spot key gets 404 from the stub. The requester returns it as text
            // starting with Error: and does not raise Disconnected.
            Assert.Equal("Error: Server returned status code NotFound", await dataRequester.TryGetDataFromServer(_httpClientBuilder.GenerateHttpClient(token), new UrlGenerator().GetSpotDataUrl(SubscriptionType.SpotPrice, "UNKNOWN")));
            Assert.Equal(0, disconnected);
            // A refused connection gives Error: Disconnected and raises the event once.
            Assert.Equal("Error: Disconnected", await dataRequester.TryGetDataFromServer(_httpClientBuilder.GenerateHttpClient(token), "http://localhost:1/api/spot/SpotPrice?spotKey=DE-DA"));
            Assert.Equal(1, disconnected);
        }

        [Fact]
        public async Task HttpSubscriptionHandlerReportsErrorStatusAndUnreachableServer()
        {
            var disconnected = 0;
            _connectionHandler.Disconnected += (sender, e) => disconnected++;
            var httpSubscriptionHandler = new HttpSubscriptionHandler(_connectionHandler);
            var httpClient = _httpClientBuilder.GenerateHttpClient(null);

            // The stub answers 401 to a request without a token before it looks for the
            // subscription, so the random Guid never matters here.
            Assert.Equal("Server returned status code Unauthorized", (await httpSubscriptionHandler.StopSubscription(httpClient, new UrlGenerator().GetStopSubscriptionUrl(Guid.NewGuid()))).Result);
            Assert.Equal(0, disconnected);
            Assert.Equal("Disconnected", (await httpSubscriptionHandler.Subscribe(httpClient, "http://localhost:1/api/subscriptions/" + Guid.NewGuid() + "?type=SpotPrice&spotKey=DE-DA")).Result);
            Assert.Equal(1, disconnected);
        }

        private string[] Lines()
        {
            // The copy is taken under a lock on Lines, because lines are added from continuations
            // on other threads while the test reads.
            lock (_outputViewModel.Lines)
                return _outputViewModel.Lines.ToArray();
        }

        private async Task WaitFor(Func<string, bool> predicate)
        {
            // Polls every 100 ms for up to 100 tries, about ten seconds. It then asserts, so a
            // timeout fails with the collected lines shown.
            for (var i = 0; i < 100 && !Lines().Any(predicate); i++)
                await Task.Delay(100);
            Assert.Contains(Lines(), line => predicate(line));
        }
    }
}
