using RENDANOR.EventMessaging.GenericSubscriber;
using System.Collections.Generic;
using RENDANOR.TDMS.Writer;

namespace MesSyStreaming.TestStandInterface
{
    /// <summary>
    /// Builds the channel list of a TDMS group; the list itself is handed out, not a copy.
    /// </summary>
    public class TdmsChannelList
    {
        private List<RENDANOR.EventMessaging.GenericSubscriber.TdmsChannel> tdmsChannels = new List<RENDANOR.EventMessaging.GenericSubscriber.TdmsChannel>();

        public void AddTdmsChannel(RENDANOR.EventMessaging.GenericSubscriber.TdmsChannel tdmsChannel)
        {
            tdmsChannels.Add(tdmsChannel);
        }

        /// <summary>
        /// Takes the data type as an int, for callers that cannot pass the TdmsSupportedDataTypes
        /// enum.
        /// </summary>
        public void AddTdmsChannel(string Name, string Description, string UnitString, int TdmsChannelDataType)
        {
            tdmsChannels.Add(new RENDANOR.EventMessaging.GenericSubscriber.TdmsChannel(Name, Description, UnitString, TdmsChannelDataType));
        }

        public void AddTdmsChannel(string Name, string Description, string UnitString, TdmsSupportedDataTypes TdmsChannelDataType)
        {
            tdmsChannels.Add(new RENDANOR.EventMessaging.GenericSubscriber.TdmsChannel(Name, Description, UnitString, TdmsChannelDataType));
        }

        public List<RENDANOR.EventMessaging.GenericSubscriber.TdmsChannel> GetTdmsChannels()
        {
            return tdmsChannels;
        }


    }
}
