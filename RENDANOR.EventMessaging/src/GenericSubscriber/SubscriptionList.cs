/*
 * Matches publications against a fixed list of names. A publication matches when its
 * PublicationString equals any entry exactly, using case-sensitive ordinal string equality.
 */
using RENDANOR.EventMessaging.GenericSubscriber;
using System.Collections.Generic;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public class SubscriptionList : ISubscription
    {
        private List<string> subscriptions;

        public SubscriptionList(List<string> subscriptions)
        {
            this.subscriptions = subscriptions;
        }

        public bool SubscriptionMatches(IPublicationDetails publicationDetails)
        {
            // Any other kind of publication details, such as the analog ones, never matches, and
            // an empty list matches nothing.
            if (publicationDetails is PublicationString)
            {
                foreach (string subscription in subscriptions)
                {
                    if (subscription == (publicationDetails as PublicationString).publicationString)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
