using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using WebApiDemoClient.Properties;

namespace WebApiDemoClient
{
    public class DataRequester : IDataRequester
    {
        private readonly IConnectionHandler _connectionHandler;
        private string _httpCompress;

        public DataRequester(IConnectionHandler connectionHandler)
        {
            _connectionHandler = connectionHandler;
            _httpCompress = Settings.Default.HttpCompress;
        }

        /// <summary>
        /// Returns the body's text, or the error text when the server refuses or can't be reached.
        /// </summary>
        public async Task<string> TryGetDataFromServer(HttpClient httpClient, string requestUrl)
        {
            try
            {
                var response = await httpClient.GetAsync(requestUrl);
                if (response.IsSuccessStatusCode)
                    return await ReadContent(response, _httpCompress);
                return "Error: Server returned status code " + response.StatusCode;
            }
            catch (HttpRequestException)
            {
                _connectionHandler.FireDisconnectedEvent();
                return "Error: Disconnected";
            }
            catch (Exception)
            {
                return "Error: An exception occured";
            }
        }

        /// <summary>
        /// Reads the body as text, inflating it as a raw deflate stream for the exact value
        /// "deflate", as MetadataRequester does.
        /// </summary>
        public static async Task<string> ReadContent(HttpResponseMessage response, string httpCompress)
        {
            using (var responseStream = await response.Content.ReadAsStreamAsync())
            using (var stream = httpCompress == "deflate" ? new DeflateStream(responseStream, CompressionMode.Decompress) : responseStream)
            using (var streamReader = new StreamReader(stream))
                return await streamReader.ReadToEndAsync();
        }
    }
}
