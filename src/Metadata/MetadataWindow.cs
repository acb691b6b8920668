using System.ComponentModel;
using System.Windows;

namespace WebApiDemoClient.Metadata {
    public partial class MetadataWindow {
        public MetadataWindow(IMetadataViewModel metadataViewModel) {
            InitializeComponent();
            DataContext = metadataViewModel;
        }

        private void OnAutoGeneratingColumn(object sender, System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs e) {
            // This cast assumes the grid supplies a PropertyDescriptor for every generated column;
            // any other type throws InvalidCastException.
            PropertyDescriptor descriptor = (PropertyDescriptor)e.PropertyDescriptor;
            e.Column.Header = descriptor.DisplayName;
            if (descriptor.DisplayName == "SearchSource") {
                e.Cancel = true;
            }
        }

        private void MetadataWindow_OnClosing(object sender, CancelEventArgs e) {
            // Cancelling the close keeps this instance alive, only hidden.
            e.Cancel = true;
            Visibility = Visibility.Hidden;
        }
    }
}
