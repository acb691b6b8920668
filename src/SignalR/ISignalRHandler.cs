/*
 * Controls a SignalR connection: initialize, connect with a login ticket, disconnect, read the
 * connected flag, and dispose.
 */
using System;
using WebApiDemoClient.Authenticate;

namespace WebApiDemoClient.SignalR
{
    public interface ISignalRHandler : IDisposable
    {
        bool IsSignalrConnected { get; }

        bool ConnectToSignalR(TortatiaTicket ticket);

        void DisconnectSignalR();

        void InitializeSignalrServer();
    }
}
