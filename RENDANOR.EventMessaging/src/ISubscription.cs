using System;

namespace RENDANOR.EventMessaging
{
    /// <summary>
    /// Subscription details, Chennel number, Type filter etc.
    /// Decides whether a published message's details belong to this subscription.
    /// </summary>
    public interface ISubscription
    {
        /// <summary>
        /// Bollean if message for the publicate details is supplied
        /// </summary>
        /// <param name="publicationDetails">Publication details, the data with Chennel numberExtension and Message type options</param>
        bool SubscriptionMatches(IPublicationDetails publicationDetails);
    }
}
