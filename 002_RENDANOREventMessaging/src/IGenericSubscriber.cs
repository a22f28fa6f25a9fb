using RENDANOR.TDMS.ReadWrite;

namespace RENDANOR.EventMessaging
{
    /// <summary>
    /// Subscribe and Unsubscribe take the message type to listen for.
    /// </summary>
    public interface IGenericSubscriber
    {
        ISubscription SubscriptionDetails { get; }
        void Subscribe<T>(ISubscription SubscriptionDetails);
        void Unsubscribe<T>();
    }
}
