/*
 * Collects output lines for the pane and the text of the selected line. WriteLine can be called
 * from any thread. Lines are added through the context captured at construction, so the bound
 * collection changes on the UI thread.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using WebApiDemoClient.Annotations;

namespace WebApiDemoClient
{
    /// <summary>
    /// Backs the output pane. Lines are added on the thread that created this view model (the UI
    /// thread at the start), so any thread may write.
    /// </summary>
    public class OutputViewModel : INotifyPropertyChanged, IOutputViewModel
    {
        /// <summary>
        /// Captured once, when the instance is built; created on the UI thread, this is that
        /// thread's context.
        /// </summary>
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;
        private string _selectedText;

        public ObservableCollection<string> Lines { get; } = new ObservableCollection<string>();

        public string SelectedText
        {
            get { return _selectedText; }
            private set
            {
                _selectedText = value;
                OnPropertyChanged(nameof(SelectedText));
            }
        }

        public void WriteLine(string text)
        {
            if (_synchronizationContext != null)
                _synchronizationContext.Post(_ => Lines.Add(text), null);
            else
                lock (Lines) Lines.Add(text);
        }

        public void SelectedItemChanged(string text)
        {
            // The setter is private, so this method is the only way to change SelectedText.
            SelectedText = text;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
