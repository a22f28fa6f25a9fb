/*
 * Holds one block of samples from an analog device, with its data type and timestamps, and turns
 * it into per-channel waveforms: GetWaveforms keeps the subscribed channels whose IpAddress equals
 * the device's and copies each one's samples out of the block.
 */
using RENDANOR.TDMS.Writer;
using System;
using System.Collections.Generic;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// Data sets of a whole analog device, interleaved by data set (k * TotalNumberOfChannels +
    /// channel), with one timestamp per data set.
    /// </summary>
    public class AnalogDeviceMessage<T> : EventAggregatorMessage
    {
        public T[] AnalogData { get; }
        public TdmsSupportedDataTypes DataType { get; }
        public List<DateTime> Timestamps { get; }

        public AnalogDeviceMessage(T[] AnalogData, TdmsSupportedDataTypes DataType, List<DateTime> Timestamps, AnalogDevicePublicationDetails publicationDetails)
        {
            this.AnalogData = AnalogData;
            this.DataType = DataType;
            this.Timestamps = Timestamps;
            this.publicationDetails = publicationDetails;
        }

        /// <summary>
        /// One waveform per subscribed channel of this device, for its file destination.
        /// </summary>
        public List<Waveform> GetWaveforms(AnalogChannelSubscription subscription)
        {
            // The as cast yields null unless publicationDetails is still an
            // AnalogDevicePublicationDetails, as set by the constructor; with null, the loop below
            // throws.
            AnalogDevicePublicationDetails device = publicationDetails as AnalogDevicePublicationDetails;
            List<Waveform> waveforms = new List<Waveform>();
            foreach (SubscribedAnalogChannel channel in subscription.subscribedSources)
            {
                if (channel.IpAddress == device.IpAddress)
                {
                    T[] channelData = new T[device.NumberOfDataSets];
                    for (int dataset = 0; dataset < device.NumberOfDataSets; dataset++)
                    {
                        // Example: with 4 channels, channel 1 and 3 data sets, this reads indices
                        // 1, 5 and 9, so AnalogData must hold at least NumberOfDataSets *
                        // TotalNumberOfChannels values.
                        channelData[dataset] = AnalogData[dataset * device.TotalNumberOfChannels + channel.AnalogChannel];
                    }
                    waveforms.Add(new Waveform(channel.FileDestination.GroupName, channel.FileDestination.ChannelName, channelData, DataType));
                }
            }
            // The list is empty when no subscribed channel belongs to this device.
            return waveforms;
        }
    }
}
