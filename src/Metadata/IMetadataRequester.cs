/*
 * Three asynchronous metadata queries (general, spot and fundamental), each taking the caller's
 * HttpClient and URL and returning its own result type.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace WebApiDemoClient.Metadata
{
    public interface IMetadataRequester
    {
        Task<MetadataResult> TryGetMetadataFromServer(HttpClient httpClient, string requestUrl);

        Task<SpotMetadataResult> TryGetSpotMetadataFromServer(HttpClient httpClient, string requestUrl);

        Task<FundamentalMetadataResult> TryGetFundamentalMetadataFromServer(HttpClient httpClient, string requestUrl);
    }
}
