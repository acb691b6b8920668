/*
 * Fetches server data as a string using a supplied HttpClient and URL.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace WebApiDemoClient
{
    public interface IDataRequester
    {
        Task<string> TryGetDataFromServer(HttpClient httpClient, string requestUrl);
    }
}
