/*
 * Collects TDMS channel descriptions in call order. The two value overloads differ only in whether
 * the data type is given as an int or as TdmsSupportedDataTypes. GetTdmsChannels returns the list
 * itself, which fits the list parameter of TdmsFileLvFacade.AddChannelGroup.
 */
using RENDANOR.EventMessaging.GenericSubscriber;
using System.Collections.Generic;
using RENDANOR.TDMS.Writer;

namespace MesSyStreaming.TestStandInterface
{
    public class TdmsChannelList
    {
        private List<TdmsChannel> tdmsChannels = new List<TdmsChannel>();

        public void AddTdmsChannel(TdmsChannel tdmsChannel)
        {
            tdmsChannels.Add(tdmsChannel);
        }

        public void AddTdmsChannel(string Name, string Description, string UnitString, int TdmsChannelDataType)
        {
            tdmsChannels.Add(new TdmsChannel(Name, Description, UnitString, TdmsChannelDataType));
        }

        public void AddTdmsChannel(string Name, string Description, string UnitString, TdmsSupportedDataTypes TdmsChannelDataType)
        {
            tdmsChannels.Add(new TdmsChannel(Name, Description, UnitString, TdmsChannelDataType));
        }

        public List<TdmsChannel> GetTdmsChannels()
        {
            return tdmsChannels;
        }


    }
}
