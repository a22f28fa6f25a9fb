/*
 * Wraps an AnalogDeviceMessage of T so it can be written to TDMS, taking over that message's
 * publication details. AppendToTdms writes the waveforms the subscription selects, then a timing
 * channel of timestamps. CreateProperties sets wf_start_time on each subscribed channel to the
 * first timestamp.
 */
using RENDANOR.TDMS.Writer;
using System;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public class AnalogDeviceTdmsMessage<T> : EventAggregatorMessage, ISupportTdms
    {
        public AnalogDeviceMessage<T> internalMessage { get; private set; }

        public AnalogDeviceTdmsMessage(AnalogDeviceMessage<T> message)
        {
            this.internalMessage = message;
            this.publicationDetails = message.publicationDetails;
        }

        public void AppendToTdms(TdmsWriter tdmsWriter, ISubscription subscription)
        {
            // Only an AnalogChannelSubscription works here; any other subscription leaves this
            // null, and the group lookup below then throws.
            AnalogChannelSubscription analogSubscription = subscription as AnalogChannelSubscription;

            tdmsWriter.AppendWaveforms<short>(internalMessage.GetWaveforms(analogSubscription));

            // Only the first subscribed source's group gets the timing channel, so an empty
            // subscribedSources list throws here.
            string channelGroupName = analogSubscription.subscribedSources[0].FileDestination.GroupName;
            tdmsWriter.AppendDataToChannel(channelGroupName, "#TimingChannel#", internalMessage.Timestamps.ToArray(), TdmsSupportedDataTypes.DateTime);
        }

        public void CreateProperties(TdmsWriter tdmsWriter, ISubscription subscription)
        {
            // Every subscribed channel gets the same start time.
            foreach (SubscribedAnalogChannel channel in (subscription as AnalogChannelSubscription).subscribedSources)
            {
                // The start time is the first timestamp, and an empty Timestamps list throws.
                DateTime waveformStartTime = internalMessage.Timestamps[0];
                tdmsWriter.CreateChannelProperty(channel.FileDestination.GroupName, channel.FileDestination.ChannelName, "wf_start_time", waveformStartTime);
            }
        }
    }
}
