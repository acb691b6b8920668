/*
 * Builds each request address by appending a fixed path and query to
 * Settings.Default.ServerAddress, which is read again on every call, so a change to the setting
 * applies to the next request. The address is joined as it stands, so it must end with a slash for
 * the paths to follow it.
 */
using System;
using System.Collections.Generic;
using WebApiDemoClient.Properties;
using WebApiDemoClient.Subscriptions;

namespace WebApiDemoClient
{
    /// <summary>
    /// Request addresses on the server of the settings.
    /// </summary>
    public class UrlGenerator : IUrlGenerator
    {
        public string GetActiveDerivativesMetadataUrl()
        {
            return Settings.Default.ServerAddress + "api/metadata/contracts/active";
        }

        public string GetExpiredDerivativesMetadataUrl()
        {
            return Settings.Default.ServerAddress + "api/metadata/contracts/expired";
        }

        public string GetSpecifiedDerivativesMetadataUrl(List<string> symbolKeys)
        {
            // The keys are joined with commas: ["DEBQ1-27", "ENOMJUN-26"] gives
            // symbolKeys=DEBQ1-27,ENOMJUN-26, and an empty list gives an empty symbolKeys value.
            return Settings.Default.ServerAddress + "api/metadata/contracts?symbolKeys=" + string.Join(",", symbolKeys);
        }

        public string GetSpotMetadataUrl()
        {
            return Settings.Default.ServerAddress + "api/metadata/spots";
        }

        public string GetFundamentalMetadataUrl()
        {
            return Settings.Default.ServerAddress + "api/metadata/fundamentals";
        }

        public string GetSpotDataUrl(SubscriptionType subscriptionType, string spotKey)
        {
            // The enum value is written by its name, so SpotPrice becomes the last path segment.
            return Settings.Default.ServerAddress + "api/spot/" + subscriptionType + "?spotKey=" + spotKey;
        }

        /// <summary>
        /// The same address starts a subscription and changes a running one.
        /// </summary>
        public string GetSubscriptionUrl(Guid subscriptionId, SubscriptionType subscriptionType, string spotKey)
        {
            return Settings.Default.ServerAddress + "api/subscriptions/" + subscriptionId + "?type=" + subscriptionType + "&spotKey=" + spotKey;
        }

        public string GetStopSubscriptionUrl(Guid subscriptionId)
        {
            // The Guid is written in its default hyphenated form, as in GetSubscriptionUrl, so
            // stop and subscribe address the same subscription.
            return Settings.Default.ServerAddress + "api/subscriptions/" + subscriptionId;
        }
    }
}
