/*
 * Registers analog streaming work with the process-wide event aggregator and publisher/subscriber
 * manager. Each start method follows the same pattern. It first builds a subscriber composite: a
 * TDMS file streamer, a file streamer that also converts CAN/LIN frames, or a time-limited event
 * tracer. It adds that composite to the manager. It then adds one TCP analog publisher per
 * subscribed source. The CAN variant wraps the analog and CAN subscriptions in one aggregate, so a
 * single file streamer receives both kinds of data. It also has CanLinStreamApi register the
 * CAN/LIN publishers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENDANOR.EventMessaging;
using RENDANOR.EventMessaging.GenericSubscriber;

namespace MesSyStreaming.TestStandInterface
{
    public class AnalogStreamApiCore
    {
        /// <summary>
        /// Both fields come from singletons, so subscribers and publishers created by any instance
        /// meet on the same aggregator and manager.
        /// </summary>
        private readonly EventAggregator eventAggregator = EventAggregatorSingleton.Instance;
        private readonly PublisherSubscriberManager manager = PublisherSubscriberManagerSingleton.Instance;

        public void StartFileStreaming(string StreamIdentifier, List<SubscribedAnalogChannel> subscription, TdmsFileLvFacade tdmsFileDescription)
        {
            SubscriberComposite compo = SubscriberFactory.BuildAnalogFileStreamer(eventAggregator, StreamIdentifier, subscription, tdmsFileDescription);
            manager.AddSubscriber(compo);
            // The factory stores an AnalogChannelSubscription in the composite, so this generic
            // cast matches the stored type.
            AddPublisher(compo.GetSubscription<AnalogChannelSubscription>());
        }

        public void StartFileStreamingWithCan(string StreamIdentifier, TdmsFileLvFacade tdmsFileDescription,TdmsMapping mapping, List<SubscribedAnalogChannel> subscription,MesSyCanLinSubscriptionDetails canSubscription, List<XnetFrame> conversionFrames, DateTime fileCreationTime)
        {

            var analS = new AnalogChannelSubscription(subscription);
            var combiSubS = new SubscriptionAggregat();
            combiSubS.Add(analS);
            combiSubS.Add(canSubscription);
            // The converter turns incoming CAN/LIN messages into timed TDMS channel messages.
            // Timestamps are placed relative to fileCreationTime.
            var stream = new FileStreamer(eventAggregator, new TdmsFileTypeStrategy(analS, tdmsFileDescription.GetTdmsFileDescription(),new CanTdmsConverter(conversionFrames,mapping,canSubscription,fileCreationTime)));
            var comp = new SubscriberComposite(StreamIdentifier, stream, combiSubS);
            manager.AddSubscriber(comp);
            // The subscriber is added to the manager before any publisher for this stream is
            // registered.
            CanLinStreamApi.AddPublisher(canSubscription);
            AddPublisher(analS);

        }
        private void AddPublisher(AnalogChannelSubscription AnalogMessageSubscription)
        {

            foreach (var item in AnalogMessageSubscription.subscribedSources)
            {
                // Each source gets a key built from its IP address plus "_ANALOG". Two sources on
                // one IP address therefore produce the same key.
                manager.AddPublisher(item.IpAddress + "_ANALOG", new AnalogStreamPublisher(eventAggregator, item.IpAddress, item.Port));
            }
        }

        public void StartTrace(string StreamIdentifier, List<SubscribedAnalogChannel> subscription, TdmsFileLvFacade tdmsFileDescription, int TracingTimeInSeconds)
        {
            SubscriberComposite compo = SubscriberFactory.BuildAnalogEventTracer(eventAggregator, StreamIdentifier, subscription, tdmsFileDescription, TracingTimeInSeconds);
            manager.AddSubscriber(compo);
            AddPublisher(compo.GetSubscription<AnalogChannelSubscription>());
        }

        private List<string> GetDistinctIpAddresses(AnalogChannelSubscription AnalogMessageSubscription)
        {
                return AnalogMessageSubscription.subscribedSources.Select(x => x.IpAddress).Distinct().ToList();
        }
    }
}
