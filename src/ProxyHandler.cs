using System.Net;
using WebApiDemoClient.Properties;

namespace WebApiDemoClient
{
    /// <summary>
    /// The proxy of the settings: UseProxy turns it on, ProxyAddress names it.
    /// </summary>
    public class ProxyHandler : IProxyHandler
    {
        public IWebProxy GetProxySettings()
        {
            return new WebProxy(Settings.Default.ProxyAddress);
        }

        public bool IsProxyUsed()
        {
            return Settings.Default.UseProxy;
        }
    }
}
