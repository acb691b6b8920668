/*
 * Numbered credential kinds starting at 1; MaximumEx is Maximum plus 1000, which is 1007.
 */
namespace WebApiDemoClient.Authenticate
{
    public enum CredentialType : int
    {
        Generic = 1,
        DomainPassword = 2,
        DomainCertificate = 3,
        DomainVisiblePassword = 4,
        GenericCertificate = 5,
        DomainExtended = 6,
        Maximum = 7,
        MaximumEx = Maximum + 1000,
    };
}
