using System.Net.Http;
using System.Net.Http.Headers;
using WebApiDemoClient.Properties;

namespace WebApiDemoClient.Http
{
    /// <summary>
    /// A client goes through the proxy only when one is used, and asks for deflate when
    /// HttpCompress is "deflate". It does not inflate the body itself: the requesters do.
    /// </summary>
    public class HttpClientBuilder : IHttpClientBuilder
    {
        private readonly IProxyHandler _proxyHandler;

        public HttpClientBuilder(IProxyHandler proxyHandler)
        {
            _proxyHandler = proxyHandler;
        }

        public HttpClient GenerateHttpClient(string token)
        {
            var httpClientHandler = new HttpClientHandler { UseProxy = _proxyHandler.IsProxyUsed() };
            if (httpClientHandler.UseProxy)
                httpClientHandler.Proxy = _proxyHandler.GetProxySettings();
            var httpClient = new HttpClient(httpClientHandler);
            if (token != null)
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            if (Settings.Default.HttpCompress == "deflate")
                httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
            return httpClient;
        }
    }
}
