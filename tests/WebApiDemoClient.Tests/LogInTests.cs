/*
 * Checks logging in against the stub server through Authorizor. A good user's ticket carries a
 * token that the server accepts, a wrong password gives a BadRequest ticket with no token, and an
 * unreachable address is reported as an exception in the ticket. Requests also go through the
 * proxy named in the settings. Tests that change Settings.Default restore it in finally, because
 * the settings are shared by every test in the run.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using WebApiDemoClient.Authenticate;
using WebApiDemoClient.Http;
using WebApiDemoClient.Properties;
using Xunit;

namespace WebApiDemoClient.Tests
{
    /// <summary>
    /// The Server collection shares one StubServer fixture, which starts the stub before any of
    /// these tests run.
    /// </summary>
    [Collection("Server")]
    public class LogInTests
    {
        private readonly Authorizor _authorizor = new Authorizor(new HttpClientBuilder(new ProxyHandler()));

        [Fact]
        public async Task GoodUserGetsATicketThatTheServerTakes()
        {
            var ticketHolder = new TicketHolder();
            ticketHolder.SetTicket(_authorizor.VerifyCredentials("demo", "demo-password", "demo-client"));

            Assert.False(string.IsNullOrEmpty(ticketHolder.GetTicket().Token));
            Assert.Equal(HttpStatusCode.OK, ticketHolder.GetTicket().HttpStatusCode);
            // IsTokenValid asks the server about the ticket's own token, so Valid shows that the
            // server took the token it issued.
            Assert.Equal(IsTokenValidResult.Valid, await _authorizor.IsTokenValid(ticketHolder.GetTicket().Token));
        }

        [Fact]
        public async Task WrongPasswordIsRefusedAndAnUnknownTokenIsInvalid()
        {
            var ticket = _authorizor.VerifyCredentials("demo", "wrong", "demo-client");

            Assert.Null(ticket.Token);
            Assert.Equal(HttpStatusCode.BadRequest, ticket.HttpStatusCode);
            Assert.Contains("incorrect", ticket.Status);
            Assert.Equal(IsTokenValidResult.Invalid, await _authorizor.IsTokenValid("not-a-token"));
        }

        [Fact]
        public async Task ServerOutOfReach()
        {
            var serverAddress = Settings.Default.ServerAddress;
            // Nothing listens on port 1 of localhost, so the connection is refused and no HTTP
            // status comes back.
            Settings.Default.ServerAddress = "http://localhost:1/";
            try
            {
                var ticket = _authorizor.VerifyCredentials("demo", "demo-password", "demo-client");

                Assert.Null(ticket.Token);
                Assert.IsType<HttpRequestException>(ticket.InnerException);
                // IsTokenValid also uses the changed address, so it gives UnableToConnect rather
                // than Invalid.
                Assert.Equal(IsTokenValidResult.UnableToConnect, await _authorizor.IsTokenValid("any"));
            }
            finally
            {
                Settings.Default.ServerAddress = serverAddress;
            }
        }

        [Fact]
        public async Task RequestsGoThroughTheSettingsProxy()
        {
            Settings.Default.UseProxy = true;
            Settings.Default.ProxyAddress = "http://localhost:5000/";
            try
            {
                // Only the proxy, here the stub server, knows the way to this host.
                var response = await new HttpClientBuilder(new ProxyHandler()).GenerateHttpClient(null).GetAsync("http://market-data.invalid/api/token/valid");

                // Unauthorized, rather than a failed name lookup, shows that the request reached
                // the stub through the proxy. The stub answers 401 on every path except /token
                // when no valid token is sent, and this client sends none.
                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            }
            finally
            {
                Settings.Default.UseProxy = false;
                Settings.Default.ProxyAddress = "";
            }
        }
    }
}
