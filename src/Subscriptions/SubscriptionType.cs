/*
 * Six subscription kinds that the add and change calls choose between.
 */
namespace WebApiDemoClient.Subscriptions
{
    public enum SubscriptionType
    {
        Ohlc,
        SpotPrice,
        SpotVolume,
        Quote,
        Trade,
        Fundamental,
    }
}
