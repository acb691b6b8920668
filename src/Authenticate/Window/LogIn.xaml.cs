/*
 * Login window that takes its view model through the constructor; its close button just closes the
 * window.
 */
using System.Windows;

namespace WebApiDemoClient.Authenticate.Window
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>

    public partial class LogIn : System.Windows.Window
    {
        public LogIn(LoginWindowViewModel loginWindowViewModel)
        {
            InitializeComponent();
            // Assigning DataContext makes the supplied view model the source for data bindings.
            DataContext = loginWindowViewModel;
        }

        private void BtnCloseWindow_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
