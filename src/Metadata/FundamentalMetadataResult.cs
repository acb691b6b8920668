using System.Collections.Generic;

namespace WebApiDemoClient.Metadata {
    /// <summary>
    /// Reply shape of the fundamental products lookup: the rows plus an error text.
    /// </summary>
    public class FundamentalMetadataResult {
        public List<FundaMetadata> Elements { get; set; }
        public string Error { get; set; }
    }
}
