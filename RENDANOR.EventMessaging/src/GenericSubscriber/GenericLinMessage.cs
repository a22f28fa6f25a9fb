using System;
using System.Linq;
using System.Text;
using System.Globalization;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// One LIN frame. Data holds the interface byte first and the frame bytes after it.
    /// </summary>
    public class GenericLinMessage : EventAggregatorMessage
    {
        public string Interface { get; }
        public double TimeStamp { get; }
        public bool IsRxMessage { get; }
        public byte[] Data { get; } // contains interface byte at data[0] and message at data[1:]
        public byte[] Payload //just the APDU excluding interface byte
        {
            get
            {
                // Allocates a new copy on every read. Data must have at least one byte, or the
                // array length is negative and this throws.
                byte[] temp = new byte[this.Data.Length - 1];
                Array.Copy(this.Data, 1, temp, 0, this.Data.Length - 1);
                return temp;
            }
        }
        public uint Id //this is the interface byte
        {
            get
            {
                return this.Data[0];
            }
        }

        public GenericLinMessage(GenericLinMessageStruct message)
        {
            this.Interface = message.Interface;
            this.TimeStamp = message.TimeStamp;
            this.IsRxMessage = message.IsRxMessage;
            this.Data = message.Data;
            this.publicationDetails = new PublicationString(message.Interface.ToString());
        }

        public byte[] ConvertMessageToByteArray()
        {
            StringBuilder s = new StringBuilder();  //example output string: 0,000303      CAN 1           Rx   d 8   6A FF 6A FF 6A FF 6A FF
            s.Append(string.Format("{0, -16}", this.TimeStamp.ToString("F6", CultureInfo.CreateSpecificCulture("en-US"))));
            s.Append("\t");
            s.Append(string.Format("{0,-15}", this.Interface));
            s.Append("\t");
            s.Append(this.IsRxMessage ? "Rx   d" : "Tx   d");
            s.Append("\t");
            // The count and the hex dump cover all of Data, including the leading interface byte.
            s.Append(this.Data.Length.ToString()); //Length of Data-array as it was created in the .dll (not including DLC) (Length of Data array is therefore different than actual DLC!
            s.Append("\t");
            s.Append(DataConversion.ByteArrayToHexString(this.Data));
            s.Append(Environment.NewLine);
            return Encoding.UTF8.GetBytes(s.ToString());
        }
    }
}
