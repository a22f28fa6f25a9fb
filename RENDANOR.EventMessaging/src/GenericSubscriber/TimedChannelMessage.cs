using RENDANOR.TDMS.Writer;
using System.Collections.Generic;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// Points for one channel group, each a timestamp and a value per named channel;
    /// TimingChannelName receives the timestamps. Published on its own, it writes itself; inside
    /// TimedChannelMessages the adapter writes its points.
    /// </summary>
    public partial class TimedChannelMessage : EventAggregatorMessage, ISupportTdms
    {
        public TimedChannelPoint TimedChannelPoint { get; }

        public TimedChannelMessage(string ChannelGroup, string TimingChannelName, TimedChannelPoint TimedChannelPoint)
            : this(ChannelGroup, TimingChannelName, new List<TimedChannelPoint> { TimedChannelPoint })
        {
            this.TimedChannelPoint = TimedChannelPoint;
        }

        /// <summary>
        /// The timestamp goes to the timing channel and each value goes to a channel named by its
        /// key. Every key must match a channel created in the file description.
        /// </summary>
        public void AppendToTdms(TdmsWriter tdmsWriter, ISubscription subscription)
        {
            foreach (TimedChannelPoint TimedChannelPoint in TimedChannelPoints)
            {
                tdmsWriter.AppendDataToChannel(ChannelGroup, TimingChannelName, TimedChannelPoint.timeStamp, TdmsSupportedDataTypes.DateTime);

                foreach (KeyValuePair<string, double> valuePair in TimedChannelPoint.ChannelValuePairs)
                {
                    tdmsWriter.AppendDataToChannel(ChannelGroup, valuePair.Key, valuePair.Value, TdmsSupportedDataTypes.Double);
                }
            }
        }

        public void CreateProperties(TdmsWriter tdmsWriter, ISubscription subscription)
        {

        }
    }
}
