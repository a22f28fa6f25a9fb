using System;

namespace RENDANOR.EventMessaging
{
    /// <summary>
    /// Subscription details, Chennel number, Type filter etc.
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
