using System.Collections.Generic;
using System.Linq;

namespace RENDANOR.TDMS.Writer
{
    /// <summary>
    /// The data of one channel, named by group and channel, for TdmsWriter.AppendWaveforms.
    /// </summary>
    public class Waveform
    {
        public Waveform(string ChannelGroupName, string ChannelName, object Data, TdmsSupportedDataTypes DataType)
        {
            this.ChannelGroupName = ChannelGroupName;
            this.ChannelName = ChannelName;
            this.Data = Data;
            this.DataType = DataType;
        }

        public string ChannelGroupName { get; }
        public string ChannelName { get; }
        public object Data { get; }
        public TdmsSupportedDataTypes DataType { get; }

        /// <summary>
        /// The group names in the order in which they first appear.
        /// </summary>
        public static List<string> GetDistinctChannelGroupNames(List<Waveform> waveforms)
        {
            return waveforms.Select(item => item.ChannelGroupName).Distinct().ToList();
        }

        /// <summary>
        /// The waveforms of one group in input order: channels and waveforms are paired by index.
        /// </summary>
        public static List<Waveform> GetWaveformsMatchingChannelGroup(List<Waveform> waveforms, string ChannelGroupName)
        {
            return waveforms.Where(item => item.ChannelGroupName == ChannelGroupName).ToList();
        }
    }
}
