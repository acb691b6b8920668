using System;

namespace WebApiDemoClient
{
    public class ConnectionHandler : IConnectionHandler
    {
        public event EventHandler Disconeccted;

        public event EventHandler Connected;

        public void FireDisconnectedEvent()
        {
            Disconeccted?.Invoke(this, EventArgs.Empty);
        }

        public void FireConnectedEvent()
        {
            Connected?.Invoke(this, EventArgs.Empty);
        }
    }
}
