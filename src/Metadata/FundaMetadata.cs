/*
 * One row of fundamental metadata; the Display attributes give three columns shorter names and
 * keep the joined search text out of generated columns.
 */
using System.ComponentModel.DataAnnotations;

namespace WebApiDemoClient.Metadata {
    public class FundaMetadata {
        [Display(Name = "Key")]
        public string FundamentalKey { get; set; }
        [Display(Name = "Product")]
        public string ProductName { get; set; }
        [Display(Name = "Source")]
        public string SourceName { get; set; }
        public string Category { get; set; }
        public string Country { get; set; }
        public string Unit { get; set; }
        public string Frequency { get; set; }
        /// <summary>
        /// Joins six fields with no separator, so product "Oil" and source "Bank" start the text
        /// with "OilBank"; null fields add nothing.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string SearchSource => ProductName + SourceName + Category + Country + Unit + Frequency; // This doesn't appear in the grid
    }
}
