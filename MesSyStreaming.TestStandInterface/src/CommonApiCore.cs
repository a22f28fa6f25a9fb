/*
 * Queries and controls streams by identifier on the shared manager. It can stop a stream, classify
 * it, write its trace, read the publisher ticks of its first device, and report library versions.
 * It keeps no state beyond the two singleton references.
 */
using System;
using RENDANOR.EventMessaging.GenericSubscriber;
using RENDANOR.EventMessaging;

namespace MesSyStreaming.TestStandInterface
{
    public class CommonApiCore
    {
        private readonly EventAggregator eventAggregator = EventAggregatorSingleton.Instance;


        private readonly PublisherSubscriberManager manager = PublisherSubscriberManagerSingleton.Instance;
        public bool StopStreaming(string StreamIdentifier, int NumberOfPublicationDelays)
        {
           // Returns false for an unknown identifier. Otherwise the subscriber is removed, and
           // publishers are removed once no stream is left.
           return manager.RemovePublisherAndSubscriber(StreamIdentifier);
        }

        public StreamType GetStreamType(string StreamIdentifier)
        {

            manager.GetSubscriber(StreamIdentifier, out IGenericSubscriber subscriber);

            // A missing stream leaves subscriber null and throws NullReferenceException. A details
            // type outside these three throws InvalidCastException.
            if (subscriber.SubscriptionDetails is AnalogChannelSubscription) { return StreamType.Analog; }
            else if (subscriber.SubscriptionDetails is MesSyCanLinSubscriptionDetails) { return StreamType.CanLin; }
            else if (subscriber.SubscriptionDetails is SubscriptionAggregat) { return StreamType.Mixed; }
            else { throw new InvalidCastException("SubscriptionDetails");  }
        }

        public void WriteTraceToFile(string StreamIdentifier, int NumberOfPublicationDelays)
        {
            if (!manager.GetSubscriber(StreamIdentifier, out IGenericSubscriber subscriber)) { throw new Exception("Subscriber not found."); }            

            // Only streams set up by ConfigureTrace hold an EventTracer. A FileStreamer or station
            // panel stream throws here.
            if (!(subscriber is EventTracer eventTracer)) { throw new InvalidCastException(""); }
            eventTracer.WriteTraceToFile<EventAggregatorMessage>();
        }



        private string GetPublisherKey(string StreamIdentifier)
        {
            manager.GetSubscriber(StreamIdentifier, out IGenericSubscriber subscriber);

            // Uses only the first device, source or aggregate member. For CAN/LIN this builds the
            // key that AddPublisher used, so a first device A gives "A_CanLin".
            if (subscriber.SubscriptionDetails is MesSyCanLinSubscriptionDetails canLinSubCom) { return canLinSubCom.SubscribedDevices[0].IpAddress + "_CanLin"; }
            else if (subscriber.SubscriptionDetails is AnalogChannelSubscription anaSub) { return anaSub.subscribedSources[0].IpAddress + "_ANALOG"; }
            else if (subscriber.SubscriptionDetails is SubscriptionAggregat subAgg && subAgg.subscriptions[0] is MesSyCanLinSubscriptionDetails canLinSubDetails) { return canLinSubDetails.SubscribedDevices[0].IpAddress + "_CanLin"; }
            else if (subscriber.SubscriptionDetails is SubscriptionAggregat subAgg2 && subAgg2.subscriptions[0] is AnalogChannelSubscription analogSubDetails) { return analogSubDetails.subscribedSources[0].IpAddress + "_ANALOG"; }
            else { throw new Exception("Unknown subscription."); }
        }

        public long GetPublisherTicks(string StreamIdentifier)
        {
            // Streams whose first device is the same share a publisher and report the same ticks.
            // An unknown key leaves publisher null.
            string key = GetPublisherKey(StreamIdentifier);
            manager.GetPublisher(key, out IAutomatedPublisher publisher);

            return publisher.GetPublisherTicks();
        }

        public string GetVersionInfo()
        {
            // Returns three lines, each ending in a newline: this assembly, then EventMessaging,
            // then TDMS.
            string Streaming = DllVersion.GetNameVersionAndDate() + Environment.NewLine;
            string EventMessaging = RENDANOR.EventMessaging.DllVersion.GetNameVersionAndDate() + Environment.NewLine;
            string TdmsWriter = RENDANOR.TDMS.DllVersion.GetNameVersionAndDate() + Environment.NewLine;
            return Streaming + EventMessaging + TdmsWriter;
        }


    }
}
