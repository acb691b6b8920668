using WebApiDemoClient.Authenticate;

namespace WebApiDemoClient
{
    /// <summary>
    /// Holds an empty ticket until the first log in, so a request made before it goes out without
    /// a token and the server refuses it.
    /// </summary>
    public class TicketHolder : ITicketHolder
    {
        private TortatiaTicket _tortatiaTicket = new TortatiaTicket();

        public void SetTicket(TortatiaTicket tortatiaTicket)
        {
            _tortatiaTicket = tortatiaTicket;
        }

        public TortatiaTicket GetTicket()
        {
            return _tortatiaTicket;
        }
    }
}
