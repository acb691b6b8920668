/*
 * Drives login: it fills the form from a saved credential and checks any held token. It verifies
 * the typed credentials on a pool thread. On success it stores the ticket, can save the
 * credentials, and connects SignalR with the new token. Status holds the latest text for the
 * window to show.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using WebApiDemoClient.Annotations;
using WebApiDemoClient.SignalR;

namespace WebApiDemoClient.Authenticate.Window
{
    /// <summary>
    /// Backs the LogIn window. The log in and clear commands take the window's PasswordBox as their
    /// parameter, so the password is never bound.
    /// </summary>
    public class LoginWindowViewModel : INotifyPropertyChanged
    {
        private readonly IAuthorizor _authorizor;
        private readonly ITicketHolder _ticketHolder;
        private readonly ISignalRHandler _signalRHandler;
        private ICommand _loginCommand;
        private ICommand _clearCredentialsCommand;
        private string _username;
        private string _clientId;
        private string _status;

        public LoginWindowViewModel(IAuthorizor authorizor, ITicketHolder ticketHolder, ISignalRHandler signalRHandler)
        {
            _authorizor = authorizor;
            _ticketHolder = ticketHolder;
            _signalRHandler = signalRHandler;
        }

        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        public string ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                OnPropertyChanged(nameof(ClientId));
            }
        }

        /// <summary>
        /// Raises no change notification; it is read only after a successful login.
        /// </summary>
        public bool SaveCredentials { get; set; }

        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        public ICommand LoginCommand => _loginCommand ?? (_loginCommand = new CommandHandler(Login));

        public ICommand ClearCredentialsCommand => _clearCredentialsCommand ?? (_clearCredentialsCommand = new CommandHandler(ClearCredentials));

        /// <summary>
        /// Called as the LogIn window opens: a saved credential fills the fields, and a held
        /// ticket's validity shows in the status.
        /// </summary>
        public async void WindowOpened(PasswordBox passwordBox)
        {
            string username, password, clientId;
            // With no saved credential the fields keep their current values.
            if (CredentialManager.ReadCredential(out username, out password, out clientId))
            {
                Username = username;
                ClientId = clientId;
                passwordBox.Password = password;
            }
            var token = _ticketHolder.GetTicket().Token;
            if (token != null)
                Status = "Held token: " + await _authorizor.IsTokenValid(token);
        }

        private void Login(object parameter)
        {
            // The parameter must be the window's PasswordBox, or the cast throws. It is read here
            // on the UI thread, before the pool thread starts, because the control belongs to that
            // thread.
            var password = ((PasswordBox)parameter).Password;
            Status = "Logging in...";
            // VerifyCredentials blocks, so it runs on a pool thread.
            Task.Factory.StartNew(() =>
            {
                // Username and ClientId are read on the pool thread when verification starts, not
                // when the button was pressed.
                var ticket = _authorizor.VerifyCredentials(Username, password, ClientId);
                if (ticket.Token == null)
                {
                    Status = ticket.Status;
                    return;
                }
                // The ticket is stored before SignalR connects, so other panels already see the
                // new token.
                _ticketHolder.SetTicket(ticket);
                if (SaveCredentials)
                    CredentialManager.WriteCredential(Username, password, ClientId);
                Status = "Logged in. The token expires " + ticket.ExpireTime;
                // Blocks the pool thread until the hub connects or fails; a failure goes to the
                // output pane and leaves this status as it is.
                _signalRHandler.ConnectToSignalR(ticket);
            });
        }

        /// <summary>
        /// Clears the fields and the saved credential but leaves any held ticket and the SignalR
        /// connection as they are.
        /// </summary>
        private void ClearCredentials(object parameter)
        {
            CredentialManager.DeleteCredential();
            Username = "";
            ClientId = "";
            ((PasswordBox)parameter).Password = "";
            Status = "Credentials cleared";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
