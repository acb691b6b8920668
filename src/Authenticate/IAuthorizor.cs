/*
 * Checks credentials synchronously and returns a ticket, while token validity is checked
 * asynchronously.
 */
using System.Threading.Tasks;

namespace WebApiDemoClient.Authenticate
{
    public interface IAuthorizor
    {
        TortatiaTicket VerifyCredentials(string username, string password, string clientId);

        Task<IsTokenValidResult> IsTokenValid(string token);
    }
}
