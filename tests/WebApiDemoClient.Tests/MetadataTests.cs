/*
 * Checks the metadata requests end to end against the stub server, both with and without deflate
 * compression. MetadataRuleTests checks the metadata model's display rules and the view model's
 * filters without a server. MetadataTests logs in, builds an authorized client and fetches each
 * kind of metadata from UrlGenerator's addresses. It then checks error reporting: a refused
 * request sets Error and leaves no elements, and only an unreachable server raises
 * ConnectionHandler's Disconnected event. MetadataRuleTests sets properties and reads them back to
 * see how values become liquidity buckets, emptied dates and access text.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using WebApiDemoClient.Authenticate;
using WebApiDemoClient.Http;
using WebApiDemoClient.Metadata;
using WebApiDemoClient.Properties;
using Xunit;

namespace WebApiDemoClient.Tests
{
    [Collection("Server")]
    public class MetadataTests
    {
        [Theory]
        [InlineData("deflate")]
        [InlineData("")]
        public async Task FetchesEveryKindOfMetadata(string httpCompress)
        {
            var httpCompressBefore = Settings.Default.HttpCompress;
            Settings.Default.HttpCompress = httpCompress;
            try
            {
                var httpClientBuilder = new HttpClientBuilder(new ProxyHandler());
                var token = new Authorizor(httpClientBuilder).VerifyCredentials("demo", "demo-password", "demo-client").Token;
                var httpClient = httpClientBuilder.GenerateHttpClient(token);
                var urlGenerator = new UrlGenerator();
                var metadataRequester = new MetadataRequester(new ConnectionHandler());

                var active = await metadataRequester.TryGetMetadataFromServer(httpClient, urlGenerator.GetActiveDerivativesMetadataUrl());
                var expired = await metadataRequester.TryGetMetadataFromServer(httpClient, urlGenerator.GetExpiredDerivativesMetadataUrl());
                var specified = await metadataRequester.TryGetMetadataFromServer(httpClient, urlGenerator.GetSpecifiedDerivativesMetadataUrl(new[] { "DEBQ1-27", "ENOMJUN-26" }.ToList()));
                var spots = await metadataRequester.TryGetSpotMetadataFromServer(httpClient, urlGenerator.GetSpotMetadataUrl());
                var fundamentals = await metadataRequester.TryGetFundamentalMetadataFromServer(httpClient, urlGenerator.GetFundamentalMetadataUrl());

                // The stub splits active from expired contracts by comparing each contract's
                // trading end with its own clock. These lists therefore rest on the trading end
                // dates in the stub data.
                Assert.Equal(new[] { "ENOYR-30", "DEBQ1-27" }, active.Elements.Select(e => e.TickerSymbol));
                Assert.Equal(new[] { "ENOMJUN-26" }, expired.Elements.Select(e => e.TickerSymbol));
                Assert.Equal(new[] { "DEBQ1-27", "ENOMJUN-26" }, specified.Elements.Select(e => e.TickerSymbol));
                // An element with access and a nonzero delay reads Delayed, as AccessLevelText
                // shows.
                Assert.Equal("Delayed", specified.Elements[0].AccessLevel.ToString());
                Assert.Contains(spots.Elements, s => s.SpotKey == "NP-SYS");
                Assert.Contains(fundamentals.Elements, f => f.FundamentalKey == "NO-HYDRO");
            }
            finally
            {
                Settings.Default.HttpCompress = httpCompressBefore;
            }
        }

        [Fact]
        public async Task ErrorStatusAndUnreachableServerAreReported()
        {
            var connectionHandler = new ConnectionHandler();
            var disconnected = 0;
            connectionHandler.Disconnected += (sender, e) => disconnected++;
            var metadataRequester = new MetadataRequester(connectionHandler);
            var httpClient = new HttpClientBuilder(new ProxyHandler()).GenerateHttpClient(null);

            // Without a token the stub answers 401. That comes back as Error text naming the
            // status, and Disconnected is not raised, since the server did answer.
            var refused = await metadataRequester.TryGetSpotMetadataFromServer(httpClient, new UrlGenerator().GetSpotMetadataUrl());
            Assert.Equal("Server returned status code Unauthorized", refused.Error);
            Assert.Null(refused.Elements);
            Assert.Equal(0, disconnected);

            // Port 1 refuses the connection. The requester turns that into the Error text
            // Disconnected and raises the event once.
            var unreachable = await metadataRequester.TryGetMetadataFromServer(httpClient, "http://localhost:1/api/metadata/contracts/active");
            Assert.Equal("Disconnected", unreachable.Error);
            Assert.Equal(1, disconnected);
        }
    }

    public class MetadataRuleTests
    {
        [Fact]
        public void LiquidityBuckets()
        {
            // 0.7 reads high and 0.49 reads low, while 0.65 and a null value both read medium. The
            // stored text is mapped into three buckets, with medium also taking the missing value.
            Assert.Equal("high", new MetadataElement { Liquidity = "0.7" }.Liquidity);
            Assert.Equal("medium", new MetadataElement { Liquidity = "0.65" }.Liquidity);
            Assert.Equal("medium", new MetadataElement { Liquidity = null }.Liquidity);
            Assert.Equal("low", new MetadataElement { Liquidity = "0.49" }.Liquidity);
        }

        [Fact]
        public void TradingStartIn1900AndTradingEndIn2099ShowEmpty()
        {
            // The model treats 1900-01-01 as no trading start and 2099-12-31 as no trading end, so
            // both read back as null. Ordinary dates read back unchanged.
            var element = new MetadataElement { TradingStart = new DateTime(1900, 1, 1), TradingEnd = new DateTime(2099, 12, 31) };
            Assert.Null(element.TradingStart);
            Assert.Null(element.TradingEnd);

            element = new MetadataElement { TradingStart = new DateTime(2024, 1, 2), TradingEnd = new DateTime(2029, 12, 28) };
            Assert.Equal(new DateTime(2024, 1, 2), element.TradingStart);
            Assert.Equal(new DateTime(2029, 12, 28), element.TradingEnd);
        }

        [Fact]
        public void AccessLevelText()
        {
            // Access false gives No access whatever the delay. With access, a delay of 0 gives
            // Real-time and a delay of 15 gives Delayed.
            Assert.Equal("No access", new AccessLevel { Access = false, Delay = 15 }.ToString());
            Assert.Equal("Delayed", new AccessLevel { Access = true, Delay = 15 }.ToString());
            Assert.Equal("Real-time", new AccessLevel { Access = true, Delay = 0 }.ToString());
        }

        [Fact]
        public void FilterPassesRowsHoldingEveryWordOfTheFilterText()
        {
            // The filters are checked without any services, so the constructor gets five nulls.
            var metadataViewModel = new MetadataViewModel(null, null, null, null, null);
            var contract = new MetadataElement { MarketName = "Nordic Power", ContractYear = "2030" };
            var spot = new SpotMetadataElement { SpotName = "German Day Ahead", Country = "DE" };
            var fundamental = new FundaMetadata { ProductName = "Norwegian Hydro Reservoir", Unit = "GWh" };

            // With no FilterText set, the contract passes.
            Assert.True(metadataViewModel.Filter(contract));
            // The double space shows that empty words are ignored. Lowercase nordic matching
            // Nordic shows that the match ignores case.
            metadataViewModel.FilterText = "nordic  2030";
            Assert.True(metadataViewModel.Filter(contract));
            Assert.False(metadataViewModel.Filter(spot));
            metadataViewModel.FilterText = "nordic 2031";
            // One word absent from the row, 2031, fails the row even though nordic matches.
            Assert.False(metadataViewModel.Filter(contract));

            metadataViewModel.FilterText = "german de";
            // german is found in SpotName and de only in Country, so spot rows are matched across
            // both fields.
            Assert.True(metadataViewModel.FilterSpots(spot));
            Assert.False(metadataViewModel.FilterSpots(contract));
            metadataViewModel.FilterText = "hydro gwh";
            // hydro is found in ProductName and gwh in Unit.
            Assert.True(metadataViewModel.FilterFundamental(fundamental));
            Assert.False(metadataViewModel.FilterFundamental(spot));
        }
    }
}
