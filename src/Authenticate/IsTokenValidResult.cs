/*
 * Three outcomes of a token check; UnableToConnect is kept apart from Invalid.
 */
namespace WebApiDemoClient.Authenticate
{
    public enum IsTokenValidResult
    {
        Valid,
        Invalid,
        UnableToConnect
    }
}
