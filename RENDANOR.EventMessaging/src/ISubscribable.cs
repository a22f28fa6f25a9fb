/*
 * Contract for items that hold settable publication details and test whether a given subscription
 * matches.
 */
namespace RENDANOR.EventMessaging
{
    interface ISubscribable
    {
        IPublicationDetails publicationDetails 
        {
            get;
            set;
        }
        bool SubscriptionDetailsMatch(ISubscription subscriptionDetails);
    }
}
