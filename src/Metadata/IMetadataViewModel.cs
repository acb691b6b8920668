/*
 * Exposes a settable list of metadata elements, commands to fetch active, expired,
 * specified-contract, spot and fundamental metadata, one command to apply a filter, and
 * PropertyChanged for change notification.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace WebApiDemoClient.Metadata
{
    public interface IMetadataViewModel
    {
        List<MetadataElement> MetadataElements { get; set; }

        ICommand GetActiveContractsMetadataCommand { get; }
        ICommand GetExpiredContractsMetadataCommand { get; }
        ICommand GetSpecifiedContractsMetadataCommand { get; }
        ICommand GetSpotMetadataCommand { get; }
        ICommand GetFundaMetadataCommand { get; }
        ICommand ApplyFilterCommand { get; }

        event PropertyChangedEventHandler PropertyChanged;
    }
}
