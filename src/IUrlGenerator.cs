/*
 * Builds the server addresses for metadata, spot data and subscriptions. Spot and subscription
 * addresses depend on the subscription type and the spot key; a stop address needs only the
 * subscription id.
 */
using System;
using System.Collections.Generic;
using WebApiDemoClient.Subscriptions;

namespace WebApiDemoClient
{
    public interface IUrlGenerator
    {
        string GetActiveDerivativesMetadataUrl();
        string GetExpiredDerivativesMetadataUrl();
        string GetSpecifiedDerivativesMetadataUrl(List<string> symbolKeys);
        string GetSpotMetadataUrl();
        string GetFundamentalMetadataUrl();
        string GetSpotDataUrl(SubscriptionType subscriptionType, string spotKey);
        string GetSubscriptionUrl(Guid subscriptionId, SubscriptionType subscriptionType, string spotKey);
        string GetStopSubscriptionUrl(Guid subscriptionId);
    }
}
