/*
 * Hosts the output, metadata and spot panels, whose data contexts are the shared view models, and
 * shows the connection state. Connection events can come from any thread and are marshalled to the
 * UI thread. Closing the window disposes the subscriptions and then the hub connection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WebApiDemoClient.Authenticate.Window;
using WebApiDemoClient.Metadata;
using WebApiDemoClient.SignalR;
using WebApiDemoClient.Spot.ViewModels;
using WebApiDemoClient.Subscriptions;

namespace WebApiDemoClient
{
    public partial class MainWindow : Window
    {
        private readonly OutputViewModel _outputViewModel;
        private readonly LoginWindowViewModel _loginWindowViewModel;
        private readonly MetadataWindow _metadataWindow;

        public MainWindow(OutputViewModel outputViewModel, IConnectionHandler connectionHandler, LoginWindowViewModel loginWindowViewModel, IMetadataViewModel metadataViewModel, MetadataWindow metadataWindow,
            SpotViewModel spotViewModel, ISignalRHandler signalRHandler, ISubscriptionsViewModel subscriptionsViewModel)
        {
            InitializeComponent();
            _outputViewModel = outputViewModel;
            _loginWindowViewModel = loginWindowViewModel;
            _metadataWindow = metadataWindow;
            // Each panel binds to its own view model; the window itself has no data context.
            OutputPanel.DataContext = outputViewModel;
            MetadataPanel.DataContext = metadataViewModel;
            SpotPanel.DataContext = spotViewModel;
            Closed += (sender, e) =>
            {
                // Subscriptions are disposed before the hub connection.
                subscriptionsViewModel.Dispose();
                signalRHandler.Dispose();
            };
            // The events may come from any thread, one that the UI thread waits for among them
            // (SignalR's while it stops), so the text is set without waiting.
            connectionHandler.Connected += (sender, e) => Dispatcher.BeginInvoke(new Action(() => TxtConnectionState.Text = "Connected"));
            // Disconnected also fires when the hub connection stops during login or on close.
            connectionHandler.Disconnected += (sender, e) => Dispatcher.BeginInvoke(new Action(() => TxtConnectionState.Text = "Disconnected"));
        }

        private void BtnLogIn_Click(object sender, RoutedEventArgs e)
        {
            var logIn = new LogIn(_loginWindowViewModel) { Owner = this };
            // Runs before ShowDialog so a saved credential fills the form first; the method
            // returns at its first await, so the token check's status may appear after the dialog
            // is shown.
            _loginWindowViewModel.WindowOpened(logIn.TxtPassword);
            logIn.ShowDialog();
        }

        private void BtnShowMetadata_Click(object sender, RoutedEventArgs e)
        {
            // Shows the same window instance every time, so its state stays between openings.
            _metadataWindow.Show();
        }

        private void LstOutput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection is null when it is cleared, which then empties SelectedText.
            _outputViewModel.SelectedItemChanged((string)LstOutput.SelectedItem);
        }
    }
}
