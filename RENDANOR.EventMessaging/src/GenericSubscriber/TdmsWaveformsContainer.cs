/*
 * Collects waveforms and DateTime timing channels for one publication, each keyed by group and
 * channel name, and writes them to TDMS on request. Callers fill it with AddWaveform and
 * AddTimingChannel first. AppendToTdms then writes all waveforms in one call as double, then each
 * timing channel in the order it was added. CreateProperties writes nothing.
 */
using RENDANOR.TDMS.Writer;
using System;
using System.Collections.Generic;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public class TdmsWaveformsContainer : EventAggregatorMessage, ISupportTdms
    {
        private List<Waveform> Waveforms = new List<Waveform>();

        /// <summary>
        /// Pairs a timestamp array with the group and channel it is written to.
        /// </summary>
        private class TimedChannel
        {
            public string ChannelGroupName { get; }
            public string ChannelName { get; }
            public DateTime[] Data { get; }

            public TimedChannel(string ChannelGroupName, string ChannelName, DateTime[] Data)
            {
                this.ChannelGroupName = ChannelGroupName;
                this.ChannelName = ChannelName;
                this.Data = Data;
            }
        }

        private List<TimedChannel> TimedChannels = new List<TimedChannel>();

        public TdmsWaveformsContainer(IPublicationDetails publication)
        {
            base.publicationDetails = publication;
        }

        /// <summary>
        /// Data and DataType are stored as given and not checked here, although AppendToTdms writes
        /// every waveform as double.
        /// </summary>
        public void AddWaveform(string ChannelGroupName, string ChannelName, object Data, TdmsSupportedDataTypes DataType)
        {            
            this.Waveforms.Add(new Waveform(ChannelGroupName, ChannelName, Data, DataType));
        }

        public void AddTimingChannel(string ChannelGroupName, string ChannelName, DateTime[] Data)
        {
            this.TimedChannels.Add(new TimedChannel(ChannelGroupName, ChannelName, Data));
        }

        public void AppendToTdms(TdmsWriter tdmsWriter, ISubscription subscription)
        {
            // If nothing was added, neither list leads to a writer call.
            if (Waveforms.Count > 0)
            {
                tdmsWriter.AppendWaveforms<double>(Waveforms);
            }

            if (TimedChannels.Count > 0)
            {
                foreach (TimedChannel channel in TimedChannels)
                {
                    tdmsWriter.AppendDataToChannel(channel.ChannelGroupName, channel.ChannelName, channel.Data, TdmsSupportedDataTypes.DateTime);
                }
            }
        }

        public void CreateProperties(TdmsWriter tdmsWriter, ISubscription subscription)
        {
        }
    }
}
