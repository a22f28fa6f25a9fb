/*
 * Holds a stream identifier together with its subscriber and its subscription.
 */
using RENDANOR.EventMessaging;

namespace MesSyStreaming.TestStandInterface
{
    public class SubscriberComposite
    {
        public string identifier { get; }
        public IGenericSubscriber subscriber { get; }
        public ISubscription subscription { get; }

        /// <summary>
        /// A direct cast: it throws InvalidCastException if the stored subscription is not a T.
        /// </summary>
        public T GetSubscription<T>()
        {
            return (T)subscription;
        }

        public SubscriberComposite(string identifier, IGenericSubscriber subscriber, ISubscription subscription)
        {
            this.identifier = identifier;
            this.subscriber = subscriber;
            this.subscription = subscription;
        }
    }
}
