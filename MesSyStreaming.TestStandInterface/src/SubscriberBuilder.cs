/*
 * Fluent builder for SubscriberComposite. Each Add method overwrites its field and returns the
 * same builder, so calls can be chained in any order. Build passes whatever was set to a new
 * composite, including null for fields that were never set.
 */
using RENDANOR.EventMessaging;

namespace MesSyStreaming.TestStandInterface
{
    public class SubscriberBuilder
    {
        string identifier;
        IGenericSubscriber subscriber;
        ISubscription subscription;

        public SubscriberBuilder AddIdentifier(string identifier)
        {
            this.identifier = identifier;
            return this;
        }

        public SubscriberBuilder AddSubscriber(IGenericSubscriber subscriber)
        {
            this.subscriber = subscriber;
            return this;
        }

        public SubscriberBuilder AddSubscription(ISubscription subscription)
        {
            this.subscription = subscription;
            return this;
        }

        public SubscriberComposite Build()
        {
            return new SubscriberComposite(identifier, subscriber, subscription);
        }
    }
}
