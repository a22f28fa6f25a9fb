/*
 * Builds subscriber composites for analog TDMS file streaming and for time-limited event tracing.
 * Each method creates one AnalogChannelSubscription and shares that same instance between the TDMS
 * file strategy and the composite. Callers that later call
 * GetSubscription<AnalogChannelSubscription> therefore get the exact object the subscriber uses.
 * The streamer and the tracer both receive the event aggregator passed in.
 */
using RENDANOR.EventMessaging;
using RENDANOR.EventMessaging.GenericSubscriber;
using System.Collections.Generic;

namespace MesSyStreaming.TestStandInterface
{
    class SubscriberFactory
    {
        public static SubscriberComposite BuildAnalogFileStreamer(EventAggregator eventAggregator, string streamIdentifier, List<SubscribedAnalogChannel> subscription, TdmsFileLvFacade tdmsFileDescription)
        {
            AnalogChannelSubscription channelSubscription = new AnalogChannelSubscription(subscription);

            SubscriberBuilder builder = new SubscriberBuilder();
            return builder.AddIdentifier(streamIdentifier)
                   .AddSubscriber(new FileStreamer(eventAggregator, new TdmsFileTypeStrategy(channelSubscription, tdmsFileDescription.GetTdmsFileDescription())))
                   .AddSubscription(channelSubscription)
                   .Build();
        }

        public static SubscriberComposite BuildAnalogEventTracer(EventAggregator eventAggregator, string streamIdentifier, List<SubscribedAnalogChannel> subscription, TdmsFileLvFacade tdmsFileDescription, int TracingTimeInSeconds)
        {
            AnalogChannelSubscription channelSubscription = new AnalogChannelSubscription(subscription);

            SubscriberBuilder builder = new SubscriberBuilder();
            return builder.AddIdentifier(streamIdentifier)
                   .AddSubscriber(new EventTracer(eventAggregator, channelSubscription, TracingTimeInSeconds, new TdmsFileTypeStrategy(channelSubscription, tdmsFileDescription.GetTdmsFileDescription())))
                   .AddSubscription(channelSubscription)
                   .Build();
        }
    }
}
