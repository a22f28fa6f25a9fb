/*
 * Turns aggregator messages into text lines and hands them to the inherited buffered, size-limited
 * file writer. A converter produces the bytes for each message. DefaultAsciiConverter is the
 * fallback and handles CAN and LIN messages, and DataConversion renders payload bytes as hex.
 */
using System;
using System.Linq;
using System.Text;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public class AsciiFileTypeStrategy : AsciiFileWriter
    {
        private IAsciiConverter converter;
        private ISubscription subscription;
        public AsciiFileTypeStrategy(IAsciiConverter converter, ISubscription subscription, string FilenameWithTags, int maxFileSize) : base(FilenameWithTags, maxFileSize)
        {
            this.subscription = subscription;

            // A null converter falls back to DefaultAsciiConverter, so Convert is never called on
            // null.
            if (converter == null)
            {
                this.converter = new DefaultAsciiConverter();
            }
            else
            {
                this.converter = converter;
            }
        }

        public override void WriteToFile(EventAggregatorMessage Message)
        {
            WriteByteArrayToFile(converter.Convert(Message, subscription));
        }
    }

    public class DefaultAsciiConverter : IAsciiConverter
    {
        public byte[] Convert(EventAggregatorMessage msg, ISubscription subscription)
        {
            if (msg is GenericCanMessage)
            {
                return (msg as GenericCanMessage).ConvertMessageToByteArray();
            }
            else if(msg is GenericLinMessage)
            {
                return (msg as GenericLinMessage).ConvertMessageToByteArray();
            }
            else
            {
                // Any message other than CAN or LIN throws NotSupportedException, and the
                // exception propagates out of WriteToFile.
                throw new NotSupportedException();
            }
        }
    }

    public static class DataConversion
    {
        public static string ByteArrayToHexString(byte[] arr)
        {
            StringBuilder hex = new StringBuilder();
            // Each byte becomes two uppercase hex digits plus a space, so {0x6A, 0xFF} gives "6A
            // FF " with a trailing space, and an empty array gives an empty string.
            foreach (byte b in arr)
            {
                hex.Append(b.ToString("X2"));
                hex.Append(" ");
            }
            return hex.ToString();
        }
    }
}
