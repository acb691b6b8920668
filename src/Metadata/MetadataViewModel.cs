/*
 * Backs a metadata screen where each Get command fetches a list of metadata on a background task
 * and shows it in a filterable grid view, and each Copy command puts the matching request URL on
 * the clipboard. A fetch builds an HTTP client from the token returned by _ticketHolder and takes
 * its URL from _urlGenerator. It then asks _metadataRequester for the data and writes progress or
 * errors to _outputViewModel. On success the grid's view is swapped on the UI dispatcher and given
 * the filter predicate that matches the element type. FilterText is shared by all three predicates
 * and only takes effect when the apply or clear command refreshes the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using WebApiDemoClient.Annotations;

using WebApiDemoClient.Http;

namespace WebApiDemoClient.Metadata
{
    /// <summary>
    /// Implements INotifyPropertyChanged so that bound controls see new values of FilterText and
    /// DataGridCollection, which change from commands and from the dispatcher callback of a fetch.
    /// </summary>
    public class MetadataViewModel : INotifyPropertyChanged, IMetadataViewModel
    {
        private readonly IHttpClientBuilder _httpClientBuilder;
        private readonly IUrlGenerator _urlGenerator;
        private readonly IMetadataRequester _metadataRequester;
        private readonly IOutputViewModel _outputViewModel;
        private readonly ITicketHolder _ticketHolder;
        /// <summary>
        /// Command fields start null and are filled on first read of their property, so each
        /// property hands out the same instance afterwards.
        /// </summary>
        private ICommand _getActiveContractsMetadataCommand;
        private ICommand _copyGetActiveContractsMetadataCommand;
        private ICommand _getExpiredContractsMetadataCommand;
        private ICommand _copyGetExpiredContractsMetadataCommand;
        private ICommand _getSpecifiedContractsMetadataCommand;
        private ICommand _copyGetSpecifiedContractsMetadataCommand;
        private ICommand _getSpotMetadataCommand;
        private ICommand _copyGetSpotMetadataCommand;
        private ICommand _getFundaMetadataCommand;
        private ICommand _copyGetFundaMetadataCommand;
        private ICommand _applyFilterCommand;
        private ICommand _clearFilterCommand;
        /// <summary>
        /// Read directly by Filter, FilterSpots and FilterFundamental, so changes through
        /// FilterText are seen at the next refresh of the view.
        /// </summary>
        private string _filterText;
        /// <summary>
        /// Stays null until the first successful fetch, which is why FilterCollection and
        /// ClearFilter check it before calling Refresh.
        /// </summary>
        private ICollectionView _dataGridCollection;

        public List<MetadataElement> MetadataElements
        {
            get;
            set;
        }

        /// <summary>
        /// Computed on every read from _urlGenerator, so the text shown, the URL requested and the
        /// URL copied all come from the same call.
        /// </summary>
        public string DerivativesMetadataActiveContractsUrl => _urlGenerator.GetActiveDerivativesMetadataUrl();

        public string DerivativesMetadataExpiredContractsUrl => _urlGenerator.GetExpiredDerivativesMetadataUrl();

        /// <summary>
        /// Holds one or more keys separated by commas; whitespace around each key is trimmed before
        /// the URL is built.
        /// </summary>
        public string SymbolKeyGetSpecifiedContracts { get; set; }

        public string AllSpotsUrl => _urlGenerator.GetSpotMetadataUrl();

        public string FundamentalProductsUrl => _urlGenerator.GetFundamentalMetadataUrl();

        public string FilterText
        {
            get { return _filterText; }
            // The setter only raises the change notification and does not re-filter; rows change
            // only when ApplyFilterCommand or ClearFilterCommand refreshes the view.
            set
            {
                _filterText = value;
                OnPropertyChanged(nameof(FilterText));
            }
        } 

        /// <summary>
        /// Refresh makes the view run its current predicate again over every element, picking up
        /// the latest _filterText.
        /// </summary>
        private void FilterCollection()
        {
            if (_dataGridCollection != null)
                _dataGridCollection.Refresh();
        }

        /// <summary>
        /// Going through FilterText rather than the field keeps the bound text box in step; with an
        /// empty filter every predicate passes all elements of its own type, so the refresh shows
        /// the full list.
        /// </summary>
        private void ClearFilter()
        {
            FilterText = "";
            if (_dataGridCollection != null)
                _dataGridCollection.Refresh();
        }

        public ICollectionView DataGridCollection
        {
            get { return _dataGridCollection; }
            // Raising the notification lets the bound grid switch to the newly created view after
            // a fetch.
            set
            {
                _dataGridCollection = value;
                OnPropertyChanged(nameof(DataGridCollection));
            }
        }

        public MetadataViewModel(IHttpClientBuilder httpClientBuilder, IUrlGenerator urlGenerator, IMetadataRequester metadataRequester, IOutputViewModel outputViewModel, ITicketHolder ticketHolder)
        {
            _httpClientBuilder = httpClientBuilder;
            _urlGenerator = urlGenerator;
            _metadataRequester = metadataRequester;
            _outputViewModel = outputViewModel;
            _ticketHolder = ticketHolder;
        }

        /// <summary>
        /// The null-coalescing assignment creates the command on first access and returns the
        /// cached one on later reads.
        /// </summary>
        public ICommand GetActiveContractsMetadataCommand => _getActiveContractsMetadataCommand ?? (_getActiveContractsMetadataCommand = new CommandHandler(GetActiveContractsMetadata));

        public ICommand CopyGetActiveContractsMetadataCommand => _copyGetActiveContractsMetadataCommand ?? (_copyGetActiveContractsMetadataCommand = new CommandHandler(CopyGetActiveContractsMetadata));

        public ICommand GetExpiredContractsMetadataCommand => _getExpiredContractsMetadataCommand ?? (_getExpiredContractsMetadataCommand = new CommandHandler(GetExpiredContractsMetadata));

        public ICommand CopyGetExpiredContractsMetadataCommand => _copyGetExpiredContractsMetadataCommand ?? (_copyGetExpiredContractsMetadataCommand = new CommandHandler(CopyGetExpiredContractsMetadata));

        public ICommand GetSpecifiedContractsMetadataCommand => _getSpecifiedContractsMetadataCommand ?? (_getSpecifiedContractsMetadataCommand = new CommandHandler(GetSpecifiedContractMetadata));

        public ICommand CopyGetSpecifiedContractsMetadataCommand => _copyGetSpecifiedContractsMetadataCommand ?? (_copyGetSpecifiedContractsMetadataCommand = new CommandHandler(CopyGetSpecifiedContractsMetadata));

        public ICommand GetSpotMetadataCommand => _getSpotMetadataCommand ?? (_getSpotMetadataCommand = new CommandHandler(GetSpotMetadata));
        public ICommand CopyGetSpotMetadataCommand => _copyGetSpotMetadataCommand ?? (_copyGetSpotMetadataCommand = new CommandHandler(CopyGetSpotMetadata));

        public ICommand GetFundaMetadataCommand => _getFundaMetadataCommand ?? (_getFundaMetadataCommand = new CommandHandler(GetFundamentalMetadata));
        public ICommand CopyGetFundaMetadataCommand => _copyGetFundaMetadataCommand ?? (_copyGetFundaMetadataCommand = new CommandHandler(CopyGetFundamentalMetadata));

        public ICommand ApplyFilterCommand => _applyFilterCommand ?? (_applyFilterCommand = new CommandHandler(FilterCollection));

        public ICommand ClearFilterCommand => _clearFilterCommand ?? (_clearFilterCommand = new CommandHandler(ClearFilter));


        /// <summary>
        /// Runs the request on a task so the UI thread is free while the server answers; the grid
        /// is only touched in the dispatcher callback.
        /// </summary>
        private void GetActiveContractsMetadata()
        {
            Task.Factory.StartNew(() =>
            {
                var httpClient = _httpClientBuilder.GenerateHttpClient(_ticketHolder.GetTicket().Token);

                var url = DerivativesMetadataActiveContractsUrl;
                _outputViewModel.WriteLine("Requesting metadata for active contracts: " + url);
                // Result blocks this worker thread, not the UI thread, until the requester's task
                // completes.
                var result = _metadataRequester.TryGetMetadataFromServer(httpClient, url).Result;
                // A non-empty Error means failure and the existing grid view is left unchanged;
                // otherwise Elements is taken as the data to show.
                if (!string.IsNullOrEmpty(result.Error))
                {
                    _outputViewModel.WriteLine("Error: " + result.Error);
                }
                else
                {
                    _outputViewModel.WriteLine("Metadata received for " + result.Elements.Count + " contracts. See metadata window for complete result.");
                    // Each fetch replaces the grid's view, so the filter has to be reattached to
                    // every new view.
                    // The view is created and its filter predicate assigned on the UI dispatcher,
                    // which owns the grid. Invoke blocks this worker until both are done.
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        DataGridCollection = CollectionViewSource.GetDefaultView(result.Elements);
                        DataGridCollection.Filter = new Predicate<object>(Filter);
                    }));
                }
            });
        }

        /// <summary>
        /// Runs on the calling thread, as the clipboard is set directly here without going through
        /// the dispatcher.
        /// </summary>
        private void CopyGetActiveContractsMetadata()
        {
            var url = DerivativesMetadataActiveContractsUrl;
            Clipboard.SetText(url);
            _outputViewModel.WriteLine("Expression copied to clipboard");
        }

        /// <summary>
        /// Follows the same steps as GetActiveContractsMetadata, differing only in the URL and the
        /// log text.
        /// </summary>
        private void GetExpiredContractsMetadata()
        {
            Task.Factory.StartNew(() =>
            {
                var httpClient = _httpClientBuilder.GenerateHttpClient(_ticketHolder.GetTicket().Token);

                var url = DerivativesMetadataExpiredContractsUrl;
                _outputViewModel.WriteLine("Requesting metadata for expired contracts: " + url);
                var result = _metadataRequester.TryGetMetadataFromServer(httpClient, url).Result;
                if (!string.IsNullOrEmpty(result.Error))
                {
                    _outputViewModel.WriteLine("Error: " + result.Error);
                }
                else
                {
                    _outputViewModel.WriteLine("Metadata received for " + result.Elements.Count + " contracts. See metadata window for complete result.");
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        DataGridCollection = CollectionViewSource.GetDefaultView(result.Elements);
                        DataGridCollection.Filter = new Predicate<object>(Filter);
                    }));
                }
            });
        }
        private void CopyGetExpiredContractsMetadata()
        {
            var url = DerivativesMetadataExpiredContractsUrl;
            Clipboard.SetText(url);
            _outputViewModel.WriteLine("Expression copied to clipboard");
        }

        /// <summary>
        /// Unlike the other fetches, the URL depends on user input, which is checked inside the
        /// task before any client is built.
        /// </summary>
        private void GetSpecifiedContractMetadata()
        {
            Task.Factory.StartNew(() =>
            {
                // Only null is rejected; an empty string passes and splits into a list holding one
                // empty key.
                if (SymbolKeyGetSpecifiedContracts == null)
                {
                    _outputViewModel.WriteLine("Error: SymbolKey is empty");
                    return;
                }

                var httpClient = _httpClientBuilder.GenerateHttpClient(_ticketHolder.GetTicket().Token);

                // For an input of "A, B ,C", splitting on commas and trimming yields the list A,
                // B, C passed to the generator.
                var url = _urlGenerator.GetSpecifiedDerivativesMetadataUrl(SymbolKeyGetSpecifiedContracts.Split(',').Select(s => s.Trim()).ToList());
                _outputViewModel.WriteLine("Requesting metadata for specified contract: " + url);
                var result = _metadataRequester.TryGetMetadataFromServer(httpClient, url).Result;
                if (!string.IsNullOrEmpty(result.Error))
                {
                    _outputViewModel.WriteLine("Error: " + result.Error);
                }
                else
                {
                    _outputViewModel.WriteLine("Metadata received for " + result.Elements.Count + " contracts. See metadata window for complete result.");
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        DataGridCollection = CollectionViewSource.GetDefaultView(result.Elements);
                        DataGridCollection.Filter = new Predicate<object>(Filter);
                    }));
                }
            });
        }
        /// <summary>
        /// Builds the URL the same way GetSpecifiedContractMetadata does, so the copied URL matches
        /// what a fetch would request for the same input.
        /// </summary>
        private void CopyGetSpecifiedContractsMetadata()
        {
            var url = "";
            if (SymbolKeyGetSpecifiedContracts != null)
            {
                url = _urlGenerator.GetSpecifiedDerivativesMetadataUrl(SymbolKeyGetSpecifiedContracts.Split(',').Select(s => s.Trim()).ToList());
                Clipboard.SetText(url);
                _outputViewModel.WriteLine("Expression copied to clipboard");
            }
            else
            {
                _outputViewModel.WriteLine("Error: SymbolKey is empty");
            }
        }

        /// <summary>
        /// Uses the spot-specific requester call, and its result elements are filtered by
        /// FilterSpots instead of Filter.
        /// </summary>
        private void GetSpotMetadata()    
        {
            Task.Factory.StartNew(() =>
            {
                var httpClient = _httpClientBuilder.GenerateHttpClient(_ticketHolder.GetTicket().Token);

                var url = AllSpotsUrl;
                _outputViewModel.WriteLine("Requesting metadata for spot: " + url);
                var result = _metadataRequester.TryGetSpotMetadataFromServer(httpClient, url).Result;
                if (!string.IsNullOrEmpty(result.Error))
                {
                    _outputViewModel.WriteLine("Error: " + result.Error);
                }
                else
                {
                    _outputViewModel.WriteLine("Metadata received for " + result.Elements.Count + " spots. See metadata window for complete result.");
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        DataGridCollection = CollectionViewSource.GetDefaultView(result.Elements);
                        // The predicate has to match the element type, because each predicate
                        // returns false for objects of any other type and would hide every row.
                        DataGridCollection.Filter = new Predicate<object>(FilterSpots);
                    }));
                }
            });
        }

        private void CopyGetSpotMetadata()
        {
            var url = AllSpotsUrl;
            Clipboard.SetText(url);
            _outputViewModel.WriteLine("Expression copied to clipboard");
        }

        /// <summary>
        /// Same flow as the spot fetch, but with the fundamental URL, requester call and predicate.
        /// </summary>
        private void GetFundamentalMetadata()
        {
            Task.Factory.StartNew(() =>
            {
                var httpClient = _httpClientBuilder.GenerateHttpClient(_ticketHolder.GetTicket().Token);

                var url = FundamentalProductsUrl;
                _outputViewModel.WriteLine("Requesting metadata for fundamental: " + url);
                var result = _metadataRequester.TryGetFundamentalMetadataFromServer(httpClient, url).Result;
                if (!string.IsNullOrEmpty(result.Error))
                {
                    _outputViewModel.WriteLine("Error: " + result.Error);
                }
                else
                {
                    _outputViewModel.WriteLine("Metadata received for " + result.Elements.Count + " fundamental products. See metadata window for complete result.");
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        DataGridCollection = CollectionViewSource.GetDefaultView(result.Elements);
                        // FilterFundamental accepts only FundaMetadata items, the element type
                        // this fetch puts in the grid.
                        DataGridCollection.Filter = new Predicate<object>(FilterFundamental);
                    }));
                }
            });
        }

        /// <summary>
        /// Copies the same URL that GetFundamentalMetadata requests.
        /// </summary>
        private void CopyGetFundamentalMetadata()
        {
            var url = FundamentalProductsUrl;
            Clipboard.SetText(url);
            _outputViewModel.WriteLine("Expression copied to clipboard");
        }

        /// <summary>
        /// Keeps a MetadataElement only if every space-separated word of the filter occurs in its
        /// SearchSource, compared in upper case; non-MetadataElement objects are always rejected.
        /// </summary>
        public bool Filter(object obj)
        {
            var md = obj as MetadataElement;
            if (md == null) return false;
            if (!string.IsNullOrEmpty(_filterText))
            {
                var filter = _filterText.ToUpper();
                // Splitting on single spaces leaves empty words for repeated spaces; Contains with
                // an empty string is true, so "abc  def" behaves like the two words ABC and DEF.
                var words = filter.Split(' ');
                foreach (var word in words)
                    if (!md.SearchSource.ToUpper().Contains(word)) return false;
                return true;
            }
            return true;
        }


        /// <summary>
        /// Same word-matching rule as Filter, applied to SpotMetadataElement items.
        /// </summary>
        public bool FilterSpots(object obj)
        {
            var md = obj as SpotMetadataElement;
            if (md == null) return false;
            if (!string.IsNullOrEmpty(_filterText))
            {
                var filter = _filterText.ToUpper();
                var words = filter.Split(' ');
                foreach (var word in words)
                    if (!md.SearchSource.ToUpper().Contains(word)) return false;
                return true;
            }
            return true;
        }

        /// <summary>
        /// Same word-matching rule as Filter, applied to FundaMetadata items.
        /// </summary>
        public bool FilterFundamental(object obj)
        {
            var md = obj as FundaMetadata;
            if (md == null) return false;
            if (!string.IsNullOrEmpty(_filterText))
            {
                var filter = _filterText.ToUpper();
                var words = filter.Split(' ');
                foreach (var word in words)
                    if (!md.SearchSource.ToUpper().Contains(word)) return false;
                return true;
            }
            return true;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
