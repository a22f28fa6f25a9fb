/*
 * Wraps a received or sent CAN frame for the event aggregator and formats it as one tab-separated
 * text line for the ASCII log. The interface name doubles as the publication details, which
 * SubscriptionList matches against its entries.
 */
using RENDANOR.EventMessaging.GenericSubscriber;
using System;
using System.Linq;
using System.Text;
using System.Globalization;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public class GenericCanMessage : EventAggregatorMessage
    {
        public string Interface { get; }
        public uint Id { get; }
        public double TimeStamp { get; }
        public bool IsRxMessage { get; }
        public uint DLC { get; }
        public byte[] Payload { get; }

        public GenericCanMessage(GenericCanMessageStruct message)
        {
            this.Interface = message.Interface;
            this.Id = message.CanId;
            this.TimeStamp = message.TimeStamp;
            this.IsRxMessage = message.IsRxMessage;
            this.DLC = message.DLC;
            this.Payload = message.Data; //this payload contains more data bytes than actually defined by the DLC
            this.publicationDetails = new PublicationString(message.Interface.ToString());
        }

        public byte[] ConvertMessageToByteArray()
        {
            StringBuilder s = new StringBuilder();  //example output string: 0,000303      CAN 1           0x00010A96  Rx   d 8   6A FF 6A FF 6A FF 6A FF
            // The en-US culture keeps a dot as the decimal separator with six decimals, e.g.
            // 0.000303, whatever the machine's culture.
            s.Append(string.Format("{0, -16}", this.TimeStamp.ToString("F6", CultureInfo.CreateSpecificCulture("en-US"))));
            s.Append("\t");
            s.Append(string.Format("{0,-15}", this.Interface)); 
            s.Append("\t");
            // The identifier is printed as uppercase hex without leading zeros, e.g. 0x10A96,
            // padded to 12 characters.
            s.Append(string.Format("{0,-12}", "0x" + this.Id.ToString("X")));
            s.Append("\t");
            s.Append(this.IsRxMessage ? "Rx   d" : "Tx   d");
            s.Append("\t");
            s.Append(this.DlcToDataLength(this.DLC).ToString());
            s.Append("\t");
            // Only the bytes the DLC covers are printed, so a DLC of 9 prints the first 12 payload
            // bytes.
            s.Append(DataConversion.ByteArrayToHexString(this.Payload.Take(this.DlcToDataLength(this.DLC)).ToArray()));
            s.Append(Environment.NewLine);
            return Encoding.UTF8.GetBytes(s.ToString());
        }

        /// <summary>
        /// Maps the DLC to a byte count: values 0 to 8 are taken as they are, and 9 to 15 follow
        /// the CAN FD steps 12, 16, 20, 24, 32, 48 and 64.
        /// </summary>
        private int DlcToDataLength(uint DLC)
        {
            if (DLC <= 8)
                return (int)DLC;
            switch (DLC)
            {
                case 9: return 12;
                case 10: return 16;
                case 11: return 20;
                case 12: return 24;
                case 13: return 32;
                case 14: return 48;
                case 15: return 64;
                // Values above 15 give -1, which is printed as the length and makes Take yield no
                // bytes.
                default: return -1;
            }
        }

    }
}
