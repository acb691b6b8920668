/*
 * Plain data holder with one settable Result string and no behaviour.
 */
namespace WebApiDemoClient.Http {
    public class SubscribeResult {
        public string Result { get; set; }
    }
}
