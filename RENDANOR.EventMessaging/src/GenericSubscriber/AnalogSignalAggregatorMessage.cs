/*
 * Carries analog samples through the event aggregator. AnalogMessage holds the sample value and a
 * data-type tag, both typed as object so any value type fits, along with publication details that
 * describe either a channel or a whole device. AnalogDevicePublicationDetails is the device
 * variant: a mutable record of the source's network endpoint and its data-set and channel counts.
 */
using Newtonsoft.Json;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public class AnalogMessage : EventAggregatorMessage
    {
        // object, because data may be double etc.
        public object AnalogData { get; }

        public object DataType { get; }

        public AnalogMessage(object AnalogData, object DataType, AnalogChannelPublicationDetails publicationDetails)
        {
            this.AnalogData = AnalogData;
            this.DataType = DataType;
            this.publicationDetails = publicationDetails;
        }
        /// <summary>
        /// The int overloads differ only in that the int is boxed into DataType, so a reader gets
        /// back an object that must be unboxed to int and not to another numeric type.
        /// </summary>
        public AnalogMessage(object AnalogData, int DataType, AnalogChannelPublicationDetails publicationDetails)
        {
            this.AnalogData = AnalogData;
            this.DataType = DataType;
            this.publicationDetails = publicationDetails;
        }

        public AnalogMessage(object AnalogData, object DataType, AnalogDevicePublicationDetails publicationDetails)
        {
            this.AnalogData = AnalogData;
            this.DataType = DataType;
            this.publicationDetails = publicationDetails;
        }

        public AnalogMessage(object AnalogData, int DataType, AnalogDevicePublicationDetails publicationDetails)
        {
            this.AnalogData = AnalogData;
            this.DataType = DataType;
            this.publicationDetails = publicationDetails;
        }
    }

    /// <summary>
    /// SubscriptionList only matches PublicationString, so a SubscriptionList never matches a
    /// message carrying these details.
    /// </summary>
    public class AnalogDevicePublicationDetails : IPublicationDetails
    {
        public string IpAddress {get; set;}

        public int Port { get; set; }
        public int NumberOfDataSets { get; set; }
        public int TotalNumberOfChannels {get; set;}

        public AnalogDevicePublicationDetails(string IpAddress,int Port, int NumberOfDataSets, int TotalNumberOfChannels)
        {
            this.IpAddress = IpAddress;
            this.Port = Port;
            this.NumberOfDataSets = NumberOfDataSets;
            this.TotalNumberOfChannels = TotalNumberOfChannels;
        }
    }
}
