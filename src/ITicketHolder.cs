using WebApiDemoClient.Authenticate;

namespace WebApiDemoClient
{
    /// <summary>
    /// Stores the TortatiaTicket set after login so later GetTicket calls can read it.
    /// </summary>
    public interface ITicketHolder
    {
        void SetTicket(TortatiaTicket tortatiaTicket);

        TortatiaTicket GetTicket();
    }
}
