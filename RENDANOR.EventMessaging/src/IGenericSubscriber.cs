using System;

namespace RENDANOR.EventMessaging
{
    /// <summary>
    /// Listener for generic event messages.
    /// Subscribe and Unsubscribe take the message type to listen for.
    /// </summary>
    public interface IGenericSubscriber
    {
        /// <summary>
        /// Subscription details, Chennel number, Type filter etc.
        /// </summary>
        ISubscription SubscriptionDetails{ get; }
        /// <summary>
        /// Subscribe to a specified Chennel and Condition.
        /// </summary>
        /// <param name="SubscriptionDetails">Subscription details, Chennel number, Type filter etc.</param>
        void Subscribe<T>(ISubscription SubscriptionDetails);
        /// <summary>
        /// Unsubscribe for all generic messages.
        /// </summary>
        void Unsubscribe<T>();
    }
}
