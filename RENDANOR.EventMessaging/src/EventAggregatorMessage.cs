namespace RENDANOR.EventMessaging
{
    /// <summary>
    /// Base of every message sent through the EventAggregator. Subclasses set publicationDetails;
    /// the subscription decides whether it matches them.
    /// </summary>
    public abstract class EventAggregatorMessage : ISubscribable
    {
        public IPublicationDetails publicationDetails { get; set; }

        public bool SubscriptionDetailsMatch(ISubscription subscriptionDetails)
        {
            return subscriptionDetails.SubscriptionMatches(publicationDetails);
        }
    }
}
