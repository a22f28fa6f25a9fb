/*
 * Converts CAN and LIN bus messages into timed TDMS channel messages, and passes every other
 * message through unchanged. The constructor loads the frame definitions into an XnetFile used to
 * decode signals. Convert keeps only frames whose id is known to both the TDMS mapping and the
 * XnetFile. For each kept frame, it decodes every mapped signal and emits one TimedChannelMessage
 * holding a single point. Each point's time is fileCreationTime plus the offset from the first
 * frame this converter ever processed. That first timestamp is captured once and kept for the
 * converter's lifetime.
 */
using RENDANOR.EventMessaging;
using System;
using System.Collections.Generic;
using System.Linq;
using RENDANOR.EventMessaging.GenericSubscriber;

namespace MesSyStreaming.TestStandInterface
{
    class CanTdmsConverter : ITdmsConverter
    {
        private XnetFile xnetFile;
        private MesSyCanLinSubscriptionDetails subscriptionDetails;
        /// <summary>
        /// Every produced message uses this name as its timing channel.
        /// </summary>
        private readonly static string TimingChannelName = "#TimingChannel#";
        private TdmsMapping mapping;
        /// <summary>
        /// Set by InitializeTimestampCorrection from the first kept frame and never reset, so later
        /// frames are offset from that one.
        /// </summary>
        double TimestampFirstMessageReceived;
        bool TimestampInitialized;
        private DateTime fileCreationTime;

        public CanTdmsConverter(List<XnetFrame> frames, TdmsMapping mapping, MesSyCanLinSubscriptionDetails subscriptionDetails, DateTime fileCreationTime )
        {

            // The names passed to ArgumentNullException are type names, not parameter names.
            this.subscriptionDetails = subscriptionDetails ?? throw new ArgumentNullException("MesSyCanLinSubscriptionDetails");
            this.mapping = mapping ?? throw new ArgumentNullException("TdmsMapping");
            this.fileCreationTime = fileCreationTime;
            if (frames is null)
            {
                throw new ArgumentNullException("List");
            }

            xnetFile = new XnetFile();
            xnetFile.AddContent(frames);
        }

        public EventAggregatorMessage Convert(EventAggregatorMessage message)
        {
            if (message is MesSyCanLinMessage)
            {
                TimedChannelMessages messages = new TimedChannelMessages();

                // CAN records are parsed only from CAN sources and serial records only from
                // serial sources.
                var GenericMessages = MesSyCanLinMessageSupport.GetGenericMessages((message as MesSyCanLinMessage), subscriptionDetails) ?? new List<EventAggregatorMessage>();
                var GenericCanMessages = GenericMessages.OfType<GenericCanMessage>();
                var GenericLinMessages = GenericMessages.OfType<GenericLinMessage>();

                // The non-short-circuit & evaluates both lookups but gives the same result as &&.
                // These Where queries are lazy, so the predicates run again for Count() and for
                // each foreach.
                var filteredCanMessages = GenericCanMessages.Where(h =>
                                                mapping.ContainsFrameID(h.Id) &
                                                xnetFile.ContainsFrame(h.Id));
                // For LIN, the frame id is read from data byte 2, not from a dedicated id field.
                var filteredLinMessages = GenericLinMessages.Where(h =>
                                                mapping.ContainsFrameID(h.Data[2]) &
                                                xnetFile.ContainsFrame(h.Data[2]));

                // Returns null, not an empty message, when no frame passes the filters.
                if (filteredCanMessages.Count() <= 0 && filteredLinMessages.Count() <= 0)
                { return null; }

                #region ConvertCanToTdms
                foreach (var canMessage in filteredCanMessages)
                {
                    // CAN frames are processed before LIN frames, so the baseline comes from the
                    // first CAN frame if one exists.
                    InitializeTimestampCorrection(canMessage.TimeStamp);

                    // GetFrameDestination throws for unknown ids, but the filter above already
                    // guarantees the id is mapped.
                    FrameDestination frameDestination = mapping.GetFrameDestination(canMessage.Id);
                    List<KeyValuePair<string, double>> signalValues = new List<KeyValuePair<string, double>>();
                    foreach (var signalDestination in frameDestination.signalDestinations)
                    {
                        var signalValue = xnetFile.GetSignalValue(canMessage.Id, signalDestination.SignalName, canMessage.Payload);
                        signalValues.Add(new KeyValuePair<string, double>(signalDestination.TdmsChannel, signalValue));
                    }
                    // For example, a baseline of 12.5 s and a frame at 13.0 s give 0.5 s, so the
                    // point lands at fileCreationTime + 500 ms. Frames earlier than the baseline
                    // get negative offsets.
                    var TimestampCorrection = GetTimestampCorrection(canMessage.TimeStamp);
                    // Each message gets its own points.
                    List<TimedChannelPoint> channelPoints = new List<TimedChannelPoint>();
                    channelPoints.Add(new TimedChannelPoint(fileCreationTime + TimestampCorrection, signalValues));

                    messages.Add(new TimedChannelMessage(frameDestination.ChannelGroupName, TimingChannelName, channelPoints));
                }
                #endregion

                #region ConvertLinToTdms
                foreach (var linMessage in filteredLinMessages)
                {
                    InitializeTimestampCorrection(linMessage.TimeStamp);

                    var id = linMessage.Data[2];
                    // The byte id widens to uint for the mapping lookup.
                    FrameDestination frameDestination = mapping.GetFrameDestination(linMessage.Data[2]);
                    List<KeyValuePair<string, double>> signalValues = new List<KeyValuePair<string, double>>();
                    // The signals are read from the frame's data bytes that follow the frame id.
                    byte[] payload = linMessage.Data.Skip(3).ToArray();
                    foreach (var signalDestination in frameDestination.signalDestinations)
                    {
                        var signalValue = xnetFile.GetSignalValue(id, signalDestination.SignalName, payload);
                        signalValues.Add(new KeyValuePair<string, double>(signalDestination.TdmsChannel, signalValue));
                    }
                    var TimestampCorrection = GetTimestampCorrection(linMessage.TimeStamp);
                    List<TimedChannelPoint> channelPoints = new List<TimedChannelPoint>();
                    channelPoints.Add(new TimedChannelPoint(fileCreationTime + TimestampCorrection, signalValues));

                    messages.Add(new TimedChannelMessage(frameDestination.ChannelGroupName, TimingChannelName, channelPoints));
                }
                #endregion
                // The result holds one message per kept frame: CAN frames first, then LIN frames.
                return messages;
            }
            else return message;
        }

        private TimeSpan GetTimestampCorrection(double TimeStamp)
        {
            return TimeSpan.FromSeconds(TimeStamp - TimestampFirstMessageReceived);
        }

        private void InitializeTimestampCorrection(double TimeStamp)
        {
            if (!TimestampInitialized)
            {
                TimestampFirstMessageReceived = TimeStamp;
                TimestampInitialized = true;
            }
        }
    }
}
