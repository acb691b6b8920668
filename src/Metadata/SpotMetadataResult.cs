/*
 * Pairs a list of spot metadata elements with an Error string.
 */
using System.Collections.Generic;

namespace WebApiDemoClient.Metadata {
    public class SpotMetadataResult {
        public List<SpotMetadataElement> Elements { get; set; }
        public string Error { get; set; }
    }
}
