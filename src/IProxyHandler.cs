/*
 * Reports whether a proxy is used and supplies its IWebProxy settings.
 */
using System.Net;

namespace WebApiDemoClient
{
    public interface IProxyHandler
    {
        IWebProxy GetProxySettings();
        bool IsProxyUsed();
    }
}
