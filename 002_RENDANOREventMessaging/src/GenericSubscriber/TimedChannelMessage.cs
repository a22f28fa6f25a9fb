using RENDANOR.TDMS.ReadWrite;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// Holds one timestamp and a value per named channel, all in a single group.
    /// </summary>
    public class TimedChannelMessage : EventAggregatorMessage, ISupportTdms
    {
        public string ChannelGroup { get; }
        public string TimingChannelName { get; }
        public TimedChannelPoint TimedChannelPoint { get; }

        public TimedChannelMessage(string ChannelGroup, string TimingChannelName, TimedChannelPoint TimedChannelPoint)
        {
            this.ChannelGroup = ChannelGroup;
            this.TimingChannelName = TimingChannelName;
            this.TimedChannelPoint = TimedChannelPoint;
        }

        /// <summary>
        /// The timestamp goes to the timing channel and each value goes to a channel named by its
        /// key. Every key must match a channel created in the file description.
        /// </summary>
        public void AppendToTdms(TdmsReaderWriter tdmsWriter, ISubscription subscription)
        {
            tdmsWriter.AppendDataToChannel(ChannelGroup, TimingChannelName, TimedChannelPoint.timeStamp, TdmsSupportedDataTypes.DateTime);

            foreach (System.Collections.Generic.KeyValuePair<string, double> valuePair in TimedChannelPoint.ChannelValuePairs)
            {
                tdmsWriter.AppendDataToChannel(ChannelGroup, valuePair.Key, valuePair.Value, TdmsSupportedDataTypes.DoubleFloat);
            }
        }

        public void CreateProperties(TdmsReaderWriter tdmsWriter, ISubscription subscription)
        {

        }
    }
}
