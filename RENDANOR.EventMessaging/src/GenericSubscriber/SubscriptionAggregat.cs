/*
 * Combines subscriptions into one that matches a publication when any added subscription matches
 * it.
 */
using System.Collections.Generic;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// Several subscriptions as one: matches when any of them matches.
    /// </summary>
    public class SubscriptionAggregat : ISubscription
    {
        public List<ISubscription> subscriptions { get; } = new List<ISubscription>();

        public void Add(ISubscription subscription)
        {
            subscriptions.Add(subscription);
        }

        public bool SubscriptionMatches(IPublicationDetails publicationDetails)
        {
            // Exists stops at the first match; with no subscriptions added it returns false, so an
            // empty aggregate matches nothing.
            return subscriptions.Exists(subscription => subscription.SubscriptionMatches(publicationDetails));
        }
    }
}
