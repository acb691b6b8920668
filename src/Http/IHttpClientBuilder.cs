/*
 * Produces an HttpClient for a given token string.
 */
using System.Net.Http;

namespace WebApiDemoClient.Http
{
    public interface IHttpClientBuilder
    {
        HttpClient GenerateHttpClient(string token);
    }
}
