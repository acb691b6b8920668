/*
 * Serializable result of a credential check: the token, its expiry, the status text, the HTTP
 * status code and any captured exception.
 */
using System;
using System.Net;

namespace WebApiDemoClient.Authenticate
{
    [Serializable]
    public class TortatiaTicket
    {
        public string Token { get; set; }
        public string Status { get; set; }
        public Exception InnerException { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
        public DateTime ExpireTime { get; set; }
    }
}
