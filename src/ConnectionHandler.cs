/*
 * Relays connection state between parts: any caller fires Connected or Disconnected, and the
 * handlers run on the firing thread.
 */
using System;

namespace WebApiDemoClient
{
    public class ConnectionHandler : IConnectionHandler
    {
        public event EventHandler Disconnected;

        public event EventHandler Connected;

        public void FireDisconnectedEvent()
        {
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        public void FireConnectedEvent()
        {
            Connected?.Invoke(this, EventArgs.Empty);
        }
    }
}
