/*
 * Contract for messages that carry publication details and match them against subscriptions.
 */
namespace RENDANOR.EventMessaging
{
    internal interface IEventAggregatorMessage
    {
        IPublicationDetails publicationDetails { get; set; }

        bool SubscriptionDetailsMatch(ISubscription subscriptionDetails);
    }
}
