/*
 * Defines the metadata records for tradable contracts, and a requester that fetches metadata JSON
 * over HTTP and deserializes it. Each of the requester's three methods follows the same path. It
 * sends a GET with the caller's HttpClient. If the HttpCompress setting captured at construction
 * equals "deflate", it wraps the body in a DeflateStream. It then streams the text through
 * Json.NET into a result object. Exceptions raised inside the request are caught and turned into
 * an Error string on the returned result, and an HttpRequestException also notifies the connection
 * handler. MetadataElement reshapes some raw values as they are set or read: liquidity numbers
 * become bands, and trading dates in certain years read back as null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WebApiDemoClient.Properties;

namespace WebApiDemoClient.Metadata
{
    /// <summary>
    /// One contract's metadata, filled by Json.NET as an entry of MetadataResult.Elements. The
    /// Display attributes give the column labels, which differ from some property names, such as
    /// Category for CommodityGroup.
    /// </summary>
    public class MetadataElement
    {
        [Display(Name = "Ticker Symbol")]
        public string TickerSymbol { get; set; }
        [Display(Name = "Front Symbol")]
        public string FrontSymbol { get; set; }
        [Display(Name = "Tortatia Symbol")]
        public string TortatiaSymbol { get; set; }

        [Display(Name = "Market Name")]
        public string MarketName { get; set; }
        [Display(Name = "Contract Name")]
        public string ContractName { get; set; }
        [Display(Name = "Market Code")]
        public string MarketCode { get; set; }
        [Display(Name = "Front Code")]
        public string FrontCode { get; set; }
        [Display(Name = "Delivery Area")]
        public string DeliveryArea { get; set; }
        [Display(Name = "Generic Period")]
        public string GenericPeriod { get; set; }
        [Display(Name = "Category")]
        public string CommodityGroup { get; set; }
        [Display(Name = "Commodity")]
        public string CommodityType { get; set; }
        public string Currency { get; set; }
        public string Denomination { get; set; }
        [Display(Name = "Specific Period")]
        public string SpecificPeriod { get; set; }
        [Display(Name = "Year")]
        public string ContractYear { get; set; }
        public bool Spread { get; set; }
        public bool Otc { get; set; }
        [Display(Name = "Source Id")]
        public string SourceId { get; set; }

        /// <summary>
        /// Joins eleven fields with no separator between them. A substring test against this text
        /// can therefore match across two adjacent fields. Null fields add nothing, because string
        /// concatenation treats null as empty. AutoGenerateField = false keeps the property out of
        /// generated columns.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string SearchSource
        {
            get { return TickerSymbol + MarketCode + MarketName + ContractName + SpecificPeriod + GenericPeriod +
                    ContractYear + FrontCode + BasePeakType + SourceId + DeliveryArea; }
        }

        public string BasePeakType { get; set; }
        public int ContractSize { get; set; }

        /// <summary>
        /// Raw numeric liquidity; only the band string below is exposed.
        /// </summary>
        private double _liquidity;
        /// <summary>
        /// The getter maps the stored number to a band: 0.7 or more is "high", 0.5 up to 0.7 is
        /// "medium", and anything lower is "low". For example, the input "0.65" reads back as
        /// "medium". An element whose setter never ran keeps 0 and reads "low".
        /// </summary>
        public string Liquidity
        {
            get
            {
                if (_liquidity >= 0.7)
                    return "high";
                if (_liquidity >= 0.5 && _liquidity < 0.7)
                    return "medium";
                return "low";
            }
            set
            {
                // A null input stores 0.5, which reads as "medium". Other strings are parsed with
                // the invariant culture, so "0.65" must use a dot, and a non-numeric string makes
                // double.Parse throw out of this setter.
                if (value != null)
                    _liquidity = double.Parse(value, CultureInfo.InvariantCulture);
                else
                    _liquidity = 0.5;
            }
        }
        /// <summary>
        /// Backing field; the getter filters it, while the setter stores values unchanged.
        /// </summary>
        private DateTime? _tradingStart;
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public DateTime? TradingStart
        {
            get
            {
                // Any date in year 1900 reads back as null, for example 1900-01-01. A date in 1901
                // is returned as stored.
                if (_tradingStart.HasValue && _tradingStart.Value.Year == 1900)
                    return null;
                return _tradingStart;
            }
            set
            {
                _tradingStart = value;
            }
        }

        private DateTime? _tradingEnd;
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public DateTime? TradingEnd
        {
            get
            {
                // Any date in year 2099 reads back as null, mirroring the TradingStart rule. The
                // backing field still holds the stored value.
                if (_tradingEnd.HasValue && _tradingEnd.Value.Year == 2099)
                    return null;
                return _tradingEnd;
            }

            set
            {
                _tradingEnd = value;
            }
        }
        /// <summary>
        /// The delivery dates are non-nullable and have no sentinel filtering, unlike the trading
        /// dates.
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public DateTime DeliveryStart { get; set; }
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public DateTime DeliveryEnd { get; set; }
        public AccessLevel AccessLevel { get; set; }

        public int MaximumAllowdDayIntervalSizeForTrades { get; set; }
    }

    public class AccessLevel
    {
        public bool Access { get; set; }
        public int Delay { get; set; }

        public string HistoricAccess { get; set; }

        /// <summary>
        /// Access false gives "No access" whatever Delay is. With Access true, a Delay above 0
        /// gives "Delayed", and 0 or below gives "Real-time". HistoricAccess plays no part.
        /// </summary>
        public override string ToString()
        {
            if (Access)
                return Delay > 0 ? "Delayed" : "Real-time";
            return "No access";
        }
    }

    public class MetadataRequester : IMetadataRequester
    {
        private readonly IConnectionHandler _connectionHandler;
        /// <summary>
        /// Read once in the constructor, so changing the setting later does not affect an existing
        /// instance. Only the exact, case-sensitive value "deflate" turns on decompression; null or
        /// any other value reads the body as plain text.
        /// </summary>
        private string _httpCompress;

        public MetadataRequester(IConnectionHandler connectionHandler)
        {
            _connectionHandler = connectionHandler;
            _httpCompress = Settings.Default.HttpCompress;
        }

        /// <summary>
        /// On success, the result is replaced by whatever the deserializer builds, so Error holds
        /// only what the JSON carried. On any failure, a fresh MetadataResult is returned with
        /// Error set and Elements left null.
        /// </summary>
        public async Task<MetadataResult> TryGetMetadataFromServer(HttpClient httpClient, string requestUrl)
        {
            var result = new MetadataResult();
            try
            {
                // GetAsync with the default completion option reads the whole body before
                // returning, so the streams below work over content already received.
                var response = await httpClient.GetAsync(requestUrl);
                if (response.IsSuccessStatusCode)
                {
                    // DeflateStream decodes raw deflate data only. A body compressed any other way
                    // fails while reading and lands in the general catch.
                    if (!string.IsNullOrEmpty(_httpCompress) && _httpCompress == "deflate")
                    {
                        // The nested usings dispose the readers in reverse order once
                        // deserialization finishes, releasing the response stream.
                        using (var responseStream = await response.Content.ReadAsStreamAsync())
                        using (var decompressedStream = new DeflateStream(responseStream, CompressionMode.Decompress))
                        using (var streamReader = new StreamReader(decompressedStream))
                            using (var jsonTextReader = new JsonTextReader(streamReader))
                            {
                                var jsonSerializer = new JsonSerializer();
                                result =
                                    jsonSerializer.Deserialize<MetadataResult>(jsonTextReader);
                            }
                    }
                    else
                    {
                        using (var responseStream = await response.Content.ReadAsStreamAsync())
                        using (var streamReader = new StreamReader(responseStream))
                        {
                            using (var jsonTextReader = new JsonTextReader(streamReader))
                            {
                                var jsonSerializer = new JsonSerializer();
                                result =
                                    jsonSerializer.Deserialize<MetadataResult>(jsonTextReader);
                            }
                        }
                    }
                }
                else
                {
                    // StatusCode prints as its enum name, so a 404 response gives "Server returned
                    // status code NotFound".
                    result.Error = "Server returned status code " + response.StatusCode;
                }
                return result;
            }
            catch (HttpRequestException)
            {
                // The connection handler is notified before the caller receives the "Disconnected"
                // result.
                _connectionHandler.FireDisconnectedEvent();
                result.Error = "Disconnected";
                return result;

            }
            catch (Exception)
            {
                // Every other exception is reduced to this fixed message and its details are
                // dropped. This covers JSON parse errors, decompression errors and a
                // TaskCanceledException from a timeout.
                result.Error = "An exception occured";
                return result;
            }
        }

        /// <summary>
        /// Same flow as TryGetMetadataFromServer, producing a SpotMetadataResult, but with a single
        /// return after the try/catch.
        /// </summary>
        public async Task<SpotMetadataResult> TryGetSpotMetadataFromServer(HttpClient httpClient, string requestUrl)
        {
            var result = new SpotMetadataResult();
            try
            {
                var response = await httpClient.GetAsync(requestUrl);
                if (response.IsSuccessStatusCode)
                {
                    if (!string.IsNullOrEmpty(_httpCompress) && _httpCompress == "deflate")
                    {
                        using (var responseStream = await response.Content.ReadAsStreamAsync())
                        using (var decompressedStream = new DeflateStream(responseStream, CompressionMode.Decompress))
                        using (var streamReader = new StreamReader(decompressedStream))
                            using (var jsonTextReader = new JsonTextReader(streamReader))
                            {
                                var jsonSerializer = new JsonSerializer();
                                result =
                                    jsonSerializer.Deserialize<SpotMetadataResult>(jsonTextReader);
                            }
                    }
                    else
                    {
                        using (var responseStream = await response.Content.ReadAsStreamAsync())
                        using (var streamReader = new StreamReader(responseStream))
                        {
                            using (var jsonTextReader = new JsonTextReader(streamReader))
                            {
                                var jsonSerializer = new JsonSerializer();
                                result =
                                    jsonSerializer.Deserialize<SpotMetadataResult>(jsonTextReader);
                            }
                        }
                    }
                }
                else
                {
                    // Only this branch and the catches set Error. A successful response returns
                    // the deserialized object as it is.
                    result.Error = "Server returned status code " + response.StatusCode;
                }
            }
            catch (HttpRequestException)
            {
                // As in the first method, the disconnect is signalled before Error is set and the
                // result is returned.
                _connectionHandler.FireDisconnectedEvent();
                result.Error = "Disconnected";


            }
            catch (Exception)
            {
                result.Error = "An exception occured";
            }
            return result;
        }

        /// <summary>
        /// Same flow again for FundamentalMetadataResult. The three methods differ only in the type
        /// given to the serializer and the result they create.
        /// </summary>
        public async Task<FundamentalMetadataResult> TryGetFundamentalMetadataFromServer(HttpClient httpClient, string requestUrl)
        {
            var result = new FundamentalMetadataResult();
            try
            {
                var response = await httpClient.GetAsync(requestUrl);
                if (response.IsSuccessStatusCode)
                {
                    if (!string.IsNullOrEmpty(_httpCompress) && _httpCompress == "deflate")
                    {
                        using (var responseStream = await response.Content.ReadAsStreamAsync())
                        using (var decompressedStream = new DeflateStream(responseStream, CompressionMode.Decompress))
                        using (var streamReader = new StreamReader(decompressedStream))
                            using (var jsonTextReader = new JsonTextReader(streamReader))
                            {
                                var jsonSerializer = new JsonSerializer();
                                result =
                                    jsonSerializer.Deserialize<FundamentalMetadataResult>(jsonTextReader);
                            }
                    }
                    else
                    {
                        using (var responseStream = await response.Content.ReadAsStreamAsync())
                        using (var streamReader = new StreamReader(responseStream))
                        {
                            using (var jsonTextReader = new JsonTextReader(streamReader))
                            {
                                var jsonSerializer = new JsonSerializer();
                                result =
                                    jsonSerializer.Deserialize<FundamentalMetadataResult>(jsonTextReader);
                            }
                        }
                    }
                }
                else
                {
                    result.Error = "Server returned status code " + response.StatusCode;
                }
            }
            catch (HttpRequestException)
            {
                _connectionHandler.FireDisconnectedEvent();
                result.Error = "Disconnected";


            }
            catch (Exception)
            {
                result.Error = "An exception occured";
            }
            return result;
        }
    }

    /// <summary>
    /// Json.NET fills Elements from the response. On error paths it stays null and only Error is
    /// set, so callers should check Error before reading Elements.
    /// </summary>
    public class MetadataResult
    {
        public List<MetadataElement> Elements { get; set; }
        public string Error { get; set; }
    }
}
