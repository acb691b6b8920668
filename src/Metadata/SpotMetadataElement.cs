/*
 * Describes one spot as string properties whose Display names are used as grid column headers,
 * plus one read-only concatenation of them.
 */
using System.ComponentModel.DataAnnotations;

namespace WebApiDemoClient.Metadata {
    public class SpotMetadataElement {
        [Display(Name = "SpotKey")]
        public string SpotKey { get; set; }
        [Display(Name = "Spot")]
        public string SpotName { get; set; }
        [Display(Name = "Source")]
        public string SourceName { get; set; }
        [Display(Name = "Peak")]
        public string PeakType { get; set; }
        public string Country { get; set; }
        public string DefaultCurrency { get; set; }
        public string AvailableCurrencies { get; set; }
        /// <summary>
        /// Joins every field except SpotKey with no separator, so Spot "A" and Source "B" start it
        /// as "AB"; null parts add nothing.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string SearchSource => SpotName + SourceName + PeakType + Country + DefaultCurrency + AvailableCurrencies; // This doesn't appear in the grid
    }
}
