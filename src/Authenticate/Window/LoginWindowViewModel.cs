using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using WebApiDemoClient.Annotations;

namespace WebApiDemoClient.Authenticate.Window
{
    /// <summary>
    /// Backs the LogIn window. The log in command takes the window's PasswordBox as its parameter,
    /// so the password is never bound.
    /// </summary>
    public class LoginWindowViewModel : INotifyPropertyChanged
    {
        private readonly IAuthorizor _authorizor;
        private readonly ITicketHolder _ticketHolder;
        private ICommand _loginCommand;
        private string _username;
        private string _clientId;
        private string _status;

        public LoginWindowViewModel(IAuthorizor authorizor, ITicketHolder ticketHolder)
        {
            _authorizor = authorizor;
            _ticketHolder = ticketHolder;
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

        /// <summary>
        /// Called as the LogIn window opens: a held ticket's validity shows in the status.
        /// </summary>
        public async void WindowOpened(PasswordBox passwordBox)
        {
            var token = _ticketHolder.GetTicket().Token;
            if (token != null)
                Status = "Held token: " + await _authorizor.IsTokenValid(token);
        }

        private void Login(object parameter)
        {
            var password = ((PasswordBox)parameter).Password;
            Status = "Logging in...";
            // VerifyCredentials blocks, so it runs on a pool thread.
            Task.Factory.StartNew(() =>
            {
                var ticket = _authorizor.VerifyCredentials(Username, password, ClientId);
                if (ticket.Token == null)
                {
                    Status = ticket.Status;
                    return;
                }
                _ticketHolder.SetTicket(ticket);
                Status = "Logged in. The token expires " + ticket.ExpireTime;
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
