namespace RENDANOR.EventMessaging
{
    /// <summary>
    /// Decides whether a published message's details belong to this subscription.
    /// </summary>
    public interface ISubscription
    {
        bool SubscriptionMatches(IPublicationDetails publicationDetails);
    }
}
