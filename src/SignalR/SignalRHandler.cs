/*
 * Manages one SignalR hub connection at the settings' server address and its bearer token.
 * InitializeSignalrServer must run first, since every other member except IsSignalrConnected uses
 * the connection without a null check. Connect and disconnect block their thread. Connected fires
 * only after a successful start; Disconnected fires from the connection's Closed event.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using WebApiDemoClient.Authenticate;
using WebApiDemoClient.Properties;

namespace WebApiDemoClient.SignalR
{
    /// <summary>
    /// The hub connection to the server of the settings. Every streamed value goes to the output;
    /// a closed connection, whether stopped or dropped, fires Disconnected.
    /// </summary>
    public class SignalRHandler : ISignalRHandler
    {
        private readonly IOutputViewModel _outputViewModel;
        private readonly IConnectionHandler _connectionHandler;
        private HubConnection _hubConnection;
        private string _token;

        public SignalRHandler(IOutputViewModel outputViewModel, IConnectionHandler connectionHandler)
        {
            _outputViewModel = outputViewModel;
            _connectionHandler = connectionHandler;
        }

        /// <summary>
        /// Safe to read before initialization; it reports false then.
        /// </summary>
        public bool IsSignalrConnected => _hubConnection != null && _hubConnection.State == HubConnectionState.Connected;

        public void InitializeSignalrServer()
        {
            _hubConnection = new HubConnectionBuilder()
                .WithUrl(Settings.Default.ServerAddress + "hub", options => options.AccessTokenProvider = () => Task.FromResult(_token))
                .Build();
            // Each "Data" message with a string argument becomes one line in the output pane.
            _hubConnection.On<string>("Data", data => _outputViewModel.WriteLine("Streamed: " + data));
            // Also runs after DisconnectSignalR stops the connection, so every stop fires
            // Disconnected.
            _hubConnection.Closed += error =>
            {
                _connectionHandler.FireDisconnectedEvent();
                return Task.CompletedTask;
            };
        }

        /// <summary>
        /// A running connection is stopped first, so the new ticket's token is the one used.
        /// </summary>
        public bool ConnectToSignalR(TortatiaTicket ticket)
        {
            // A running connection is stopped first, which fires Disconnected before the new
            // connection's Connected.
            DisconnectSignalR();
            _token = ticket.Token;
            try
            {
                // Blocks the calling thread until the connection starts or fails.
                _hubConnection.StartAsync().GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                _outputViewModel.WriteLine("SignalR could not connect: " + e.Message);
                return false;
            }
            _connectionHandler.FireConnectedEvent();
            return true;
        }

        public void DisconnectSignalR()
        {
            // Stopping is skipped only when the connection is fully disconnected.
            if (_hubConnection.State != HubConnectionState.Disconnected)
                _hubConnection.StopAsync().GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            // Blocks until disposal completes; the connection must not be used afterwards.
            _hubConnection.DisposeAsync().GetAwaiter().GetResult();
        }
    }
}
