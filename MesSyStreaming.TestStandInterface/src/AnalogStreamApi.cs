/*
 * Static entry point that forwards each call to one shared AnalogStreamApiCore, created when the
 * type is first used, so every stream started here registers with the same core.
 * StartFileStreamingWithCan also reorders its arguments to match the core's parameter order.
 */
using RENDANOR.EventMessaging.GenericSubscriber;
using System.Collections.Generic;

namespace MesSyStreaming.TestStandInterface
{
    public static class AnalogStreamApi
    {
        /// <summary>
        /// A single instance for the whole process. All three start methods add their subscribers
        /// and publishers through it.
        /// </summary>
        private static AnalogStreamApiCore ApiCore = new AnalogStreamApiCore();

        public static void StartFileStreaming(string StreamIdentifier, List<SubscribedAnalogChannel> subscription, TdmsFileLvFacade tdmsFileDescription)
        {
            ApiCore.StartFileStreaming(StreamIdentifier, subscription, tdmsFileDescription);
        }

        public static void StartFileStreamingWithCan(string StreamIdentifier, TdmsFileLvFacade tdmsFileDescription, MesSyCanLinSubscriptionDetails canSubscription, List<SubscribedAnalogChannel> analogSubscription, List<XnetFrame> conversionFrames, TdmsMapping mapping, System.DateTime fileCreationTime)
        {
            // The core takes mapping third and canSubscription after analogSubscription, unlike
            // this method's own parameter order.
            ApiCore.StartFileStreamingWithCan(StreamIdentifier, tdmsFileDescription, mapping, analogSubscription, canSubscription, conversionFrames, fileCreationTime);
        }
       
        public static void StartTrace(string StreamIdentifier, List<SubscribedAnalogChannel> subscription, TdmsFileLvFacade tdmsFileDescription, int TracingTimeInSeconds)
        {
            ApiCore.StartTrace(StreamIdentifier, subscription, tdmsFileDescription, TracingTimeInSeconds);
        }
    }
}
