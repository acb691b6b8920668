using System;
using System.Windows;
using System.Windows.Controls;
using WebApiDemoClient.Authenticate.Window;

namespace WebApiDemoClient
{
    public partial class MainWindow : Window
    {
        private readonly OutputViewModel _outputViewModel;
        private readonly LoginWindowViewModel _loginWindowViewModel;

        public MainWindow(OutputViewModel outputViewModel, IConnectionHandler connectionHandler, LoginWindowViewModel loginWindowViewModel)
        {
            InitializeComponent();
            _outputViewModel = outputViewModel;
            _loginWindowViewModel = loginWindowViewModel;
            OutputPanel.DataContext = outputViewModel;
            // The events may come from any thread.
            connectionHandler.Connected += (sender, e) => Dispatcher.Invoke(() => TxtConnectionState.Text = "Connected");
            connectionHandler.Disconeccted += (sender, e) => Dispatcher.Invoke(() => TxtConnectionState.Text = "Disconnected");
        }

        private void BtnLogIn_Click(object sender, RoutedEventArgs e)
        {
            var logIn = new LogIn(_loginWindowViewModel) { Owner = this };
            _loginWindowViewModel.WindowOpened(logIn.TxtPassword);
            logIn.ShowDialog();
        }

        private void LstOutput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _outputViewModel.SelectedItemChanged((string)LstOutput.SelectedItem);
        }
    }
}
