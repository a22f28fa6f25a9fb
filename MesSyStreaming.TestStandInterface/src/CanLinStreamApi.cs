/*
 * Defines the output file formats and stream kinds, and a static entry point whose methods each
 * forward their arguments unchanged to one shared CanLinStreamApiCore.
 */
using System;
using System.Collections.Generic;
using RENDANOR.EventMessaging.GenericSubscriber;
using MesSyStreaming;

namespace MesSyStreaming.TestStandInterface
{
    /// <summary>
    /// Ascii through Mdf4 take the values 0 to 3; the debug mode is kept apart by its explicit
    /// value.
    /// </summary>
    public enum FileFormat
    {
        Ascii,
        Pcap,
        Pcapng,
        Mdf4,

        // debug modes
        RawSpiDebugStream = 0x21,
    }

    public enum StreamType
    {
        CanLin,
        Analog,
        Mixed,
    }

    public static class CanLinStreamApi
    {
        /// <summary>
        /// Created once by the static initializer, so all callers in the process share the same
        /// core and any stream state it holds.
        /// </summary>
        private static CanLinStreamApiCore ApiCore = new CanLinStreamApiCore();

        public static String DummyCommand()
        {
            return ApiCore.DummyCommand();
        }

        public static void StartStreaming(string StreamIdentifyer, MesSyCanLinSubscriptionDetails streamingSource, List<XnetFrame> conversionFrames, AsciiFileProperties fileProperties)
        {
            ApiCore.StartStreaming(StreamIdentifyer, streamingSource, conversionFrames, fileProperties);
        }

        /// <summary>
        /// Takes the same inputs as StartStreaming, plus a tracing time given in seconds.
        /// </summary>
        public static void ConfigureTrace(string StreamIdentifyer, List<XnetFrame> conversionFrames, MesSyCanLinSubscriptionDetails streamingSource, AsciiFileProperties fileProperties, int TracingTimeInSeconds)
        {
            ApiCore.ConfigureTrace(StreamIdentifyer, conversionFrames, streamingSource, fileProperties, TracingTimeInSeconds);
        }
        
        public static string[] GetCanLinStreamingSourceNames(string StreamIdentifier)
        {
            return ApiCore.GetCanLinStreamingSourceNames(StreamIdentifier);
        }

        public static void AddPublisher(MesSyCanLinSubscriptionDetails subscriptionDetails)
        {
            ApiCore.AddPublisher(subscriptionDetails);
        }
    }
}
