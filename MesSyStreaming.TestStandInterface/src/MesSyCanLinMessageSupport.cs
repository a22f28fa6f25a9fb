/*
 * Splits a streamed CAN or serial packet into generic CAN and LIN messages and renders them as
 * text. GetGenericMessages and MesSyCanLinMessageToAsciiBytes choose the path from the source
 * nibble in byte 5. GetGenericCanMessages then reads fixed 17-byte records from index 11, while
 * GetGenericLinMessages walks variable-length records marked by flag bits. Both give every message
 * the packet's trailing timestamp and name its interface from the first matching subscribed
 * source. The nested Stream and SerialStream classes hold the byte-level tests, and all of them
 * index from the packet start, header included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using RENDANOR.EventMessaging;
using RENDANOR.EventMessaging.GenericSubscriber;

namespace MesSyStreaming.TestStandInterface
{
    /// <summary>
    /// Parses the packet bytes: a 10-byte header, then payload records, with the last 8 bytes
    /// holding a big-endian microsecond timestamp.
    /// </summary>
    static class MesSyCanLinMessageSupport
    {
        /// <summary>
        /// Produces one line: the packet timestamp in seconds, a tab, the hex of the whole packet
        /// and a newline. The message must be a MesSyCanLinMessage with at least 8 bytes, as
        /// GetRtTimeStamp requires.
        /// </summary>
        public static Byte[] MesSyCanLinMessageToRawBytes(EventAggregatorMessage Message)
        {
            double rtTimeStamp = GetRtTimeStamp(Message as MesSyCanLinMessage);

            StringBuilder strBuilder = new StringBuilder();
            // Append(double) formats with the current culture, so the decimal separator follows
            // the machine's settings.
            strBuilder.Append(rtTimeStamp);
            strBuilder.Append("\t");
            strBuilder.Append(DataConversion.ByteArrayToHexString((Message as MesSyCanLinMessage).Data.ToArray()));
            strBuilder.Append(System.Environment.NewLine);

            var message = Encoding.ASCII.GetBytes(strBuilder.ToString());
            strBuilder.Clear();

            return message;
        }

        /// <summary>
        /// Returns null when the source is neither CAN nor serial.
        /// </summary>
        public static List<EventAggregatorMessage> GetGenericMessages(MesSyCanLinMessage message, MesSyCanLinSubscriptionDetails subscription)
        {
            // The CAN test runs first. A source that both tests reject yields null here, where
            // MesSyCanLinMessageToAsciiBytes throws instead.
            if (Stream.IsCanSource(message))
            {
                return GetGenericCanMessages(message, subscription).ToList<EventAggregatorMessage>();
            }

            if (Stream.IsSerialSource(message))
            {
                return GetGenericLinMessages(message, subscription).ToList<EventAggregatorMessage>();
            }

            return null;
        }

        /// <summary>
        /// For CAN or serial sources, returns the joined text of all records in the packet, which
        /// is empty when no record is parsed.
        /// </summary>
        public static byte[] MesSyCanLinMessageToAsciiBytes(MesSyCanLinMessage message, MesSyCanLinSubscriptionDetails spiSubscriptionDetails)
        {
            byte[] messageAsBytes;

            if (Stream.IsCanSource(message))
            {
                messageAsBytes = GetCanMessageBytes(message, spiSubscriptionDetails);
            }
            else if (Stream.IsSerialSource(message))
            {
                messageAsBytes = GetLinMessageBytes(message, spiSubscriptionDetails);
            }
            else
                throw new Exception("SourceOnController is invalid.");

            return messageAsBytes;
        }

        static byte[] GetCanMessageBytes(MesSyCanLinMessage message, MesSyCanLinSubscriptionDetails spiSubscriptionDetails)
        {
            StringBuilder strBuilder = new StringBuilder();

            List<GenericCanMessage> messages = GetGenericCanMessages(message, spiSubscriptionDetails);

            foreach(GenericCanMessage msg in messages)
            {
                Byte[] asciiBytes = msg.ConvertMessageToByteArray();
                // Each message renders itself, and its bytes are read back as UTF-8 so all records
                // join into one string. The final ASCII encoding turns any non-ASCII character
                // into '?'.
                strBuilder.Append(Encoding.UTF8.GetString(asciiBytes, 0, asciiBytes.Length));
            }

            return Encoding.ASCII.GetBytes(strBuilder.ToString());
        }

        static byte[] GetLinMessageBytes(MesSyCanLinMessage message, MesSyCanLinSubscriptionDetails spiSubscriptionDetails)
        {
            StringBuilder strBuilder = new StringBuilder();

            List<GenericLinMessage> messages = GetGenericLinMessages(message, spiSubscriptionDetails);

            foreach (GenericLinMessage msg in messages)
            {
                Byte[] asciiBytes = msg.ConvertMessageToByteArray();
                strBuilder.Append(Encoding.UTF8.GetString(asciiBytes, 0, asciiBytes.Length));
            }

            return Encoding.ASCII.GetBytes(strBuilder.ToString());
        }
        
        /// <summary>
        /// Reads the last 8 bytes as a big-endian count of microseconds. Example: 2,500,000 gives
        /// 2.5 s.
        /// </summary>
        public static double GetRtTimeStamp(MesSyCanLinMessage message)
        {
            int timeStampLength = 8;
            byte[] timeStampAsBytes = new byte[timeStampLength];

            // A Count below 8 makes CopyTo throw, so every path that calls this needs a packet of
            // at least 8 bytes.
            message.Data.CopyTo(message.Data.Count - timeStampLength, timeStampAsBytes, 0, timeStampLength);
            // BitConverter reads in machine order (little-endian here), so the bytes are reversed
            // first.
            Array.Reverse(timeStampAsBytes);

            // The 64-bit count passes through a double, which is exact up to 2^53 microseconds.
            double timeStamp = BitConverter.ToUInt64(timeStampAsBytes, 0);
            return Convert.ToDouble(timeStamp) / 1000000;
        }

        /// <summary>
        /// Serial records start with a byte whose bit 0 is set (bit 2 marks Rx); each data byte
        /// follows a marker byte with a nonzero high nibble and bit 0 clear.
        /// </summary>
        public static List<GenericLinMessage> GetGenericLinMessages(MesSyCanLinMessage message, MesSyCanLinSubscriptionDetails spiSubscriptionDetails)
        {
            List<GenericLinMessage> genericMessages = new List<GenericLinMessage>();

            Stream.GetSpiTelegramLength(message);

            int timeStampLength = 8;
            int spiHeaderLength = 10;

            // Records start after the 10-byte header, plus 8 bytes when a timestamp block is
            // present, plus the one byte added below. That puts the first record at index 11
            // without the block and at 19 with it.
            int offset = spiHeaderLength;
            double rtTimeStamp = GetRtTimeStamp(message);
            bool isRxMessage;
            
            // A 0x08 byte at index 11 means a timestamp block of flag/value pairs follows, which
            // is skipped.
            if (SerialStream.HasTimestamp(message, spiHeaderLength))
            {
                offset += timeStampLength;
            }

            List<byte> serialDataList = new List<byte>();

            offset++; //adding one byte because of SerialTimestamp.
            // A byte without the start bit ends the parse, and anything after it is dropped.
            while (offset < message.Data.Count && SerialStream.IsSerialMessageStart(message, offset))
            {
                // Direction comes from the start byte itself. The first data byte right after it
                // is taken unconditionally, even if it looks like a start or marker byte.
                isRxMessage = SerialStream.IsRxMessage(message, offset);
                offset++;
                if (offset >= message.Data.Count)
                {
                    break;
                }
                serialDataList.Add(message.Data[offset]);
                offset++;
                // offset + 1 stays inside the data, so the byte after the marker can be read.
                while (offset + 1 < message.Data.Count && SerialStream.IsMessageByte(message, offset))
                {
                    offset += 1;
                    serialDataList.Add(message.Data[offset]);
                    offset++;
                }

                // Example: bytes 0x05 0x3C 0x10 0x22 0x01 give one Rx record with data 3C 22. 0x05
                // has bits 0 and 2 set, 0x10 is a marker, and 0x01 starts the next record.
                genericMessages.Add(GetGenericLinMessage(message, spiSubscriptionDetails, rtTimeStamp, serialDataList.ToArray(), isRxMessage));
                // The list is reused across records. ToArray above gave the message its own array,
                // so clearing the list here leaves that message unchanged.
                serialDataList.Clear();
                
            }

            return genericMessages;
        }

        public static List<GenericCanMessage> GetGenericCanMessages(MesSyCanLinMessage message, MesSyCanLinSubscriptionDetails spiSubscriptionDetails)
        {
            List<GenericCanMessage> genericMessages = new List<GenericCanMessage>();

            // These buffers are reused for every record, and CopyTo overwrites them each time. The
            // message receives new arrays, built by Take(dlc).ToArray() and BitConverter.
            byte[] canData = new byte[8];
            byte[] timeStamp = new byte[4];
            byte[] relativeId = new byte[4];
            byte[] controlByte = new byte[1];

            // 17-byte CAN record: control byte, 4-byte id, 8 data bytes, 4-byte timestamp.
            int dataGroupLength = canData.Length + timeStamp.Length + relativeId.Length + controlByte.Length;

            int headerLength = 10 + 1; //attach one byte to adjust offset because of missing SerialTimestamp in CanStream.
            int offset = headerLength;

            

            // Telegram length from bytes 7-8. Together with headerLength, it bounds the loop
            // below.
            int ucTimeStampLength = Stream.GetSpiTelegramLength(message);

            double rtTimeStamp = GetRtTimeStamp(message);

            // Records start at index 11. The loop stops at a record that would run past the data,
            // or once offset reaches the telegram length from bytes 7-8 plus 11. At least one
            // record is tried, even at length 0.
            do
            {
                if (offset + dataGroupLength > message.Data.Count)
                {
                    break;
                }

                message.Data.CopyTo(offset, controlByte, 0, 1);
                message.Data.CopyTo(offset + 1, relativeId, 0, 4);
                message.Data.CopyTo(offset + 5, canData, 0, 8);
                message.Data.CopyTo(offset + 13, timeStamp, 0, 4);

                genericMessages.Add(GetGenericCanMessage(
                                                          message, 
                                                          spiSubscriptionDetails, 
                                                          rtTimeStamp, 
                                                          relativeId, 
                                                          canData, 
                                                          controlByte)
                                                        );
                
                // Example: a telegram length of 34 gives records at 11 and 28. Offset then reaches
                // 45, which is not below 34 + 11, so the loop ends, provided the data holds at
                // least 45 bytes.
                offset += dataGroupLength;
            }
            while (offset < (ucTimeStampLength + headerLength));

            return genericMessages;
        }

        static private GenericCanMessage GetGenericCanMessage(MesSyCanLinMessage message, MesSyCanLinSubscriptionDetails spiSubscriptionDetails, double rtTimeStamp, byte[] canId, byte[] canData, byte[] controlByte)
        {
            // Reverses the id bytes in place (big-endian on the wire) for BitConverter.
            Array.Reverse(canId);

            // DLC is the low nibble; Data keeps only the first DLC bytes, at most 8.
            int dlc = controlByte[0] & 0x0F;

            string interfaceName;
            // The subscription itself must not be null, because GetSubscribedSource walks its
            // device list.
            var sourceCandidate = GetSubscribedSource(message, spiSubscriptionDetails);

            // Interface uses the subscribed source name, or "Ctrl<index>Src<source>" when it has
            // none, left-aligned and padded to 15 characters.
            if (sourceCandidate != null && sourceCandidate.NameOfStreamingSource != null && sourceCandidate.NameOfStreamingSource != "")
            {
                interfaceName = string.Format("{0,-15}", sourceCandidate.NameOfStreamingSource);
            }
            else
            {
                // Example: microcontroller index 1 and source 2 give "Ctrl1Src2" followed by six
                // spaces. The casts throw InvalidCastException when the publication details are of
                // another type.
                interfaceName = string.Format("{0,-15}", "Ctrl" + ((MesSyCanLinPublicationDetails)message.publicationDetails).MicrocontrollerIndex.ToString() + "Src" + ((MesSyCanLinPublicationDetails)message.publicationDetails).ControllerSourceToStream.ToString());
            }

            // Example: control byte 0x48 gives DLC 8 and Rx, since bit 6 is set. Id bytes 00 00 01
            // 23 give CanId 0x123. DLC keeps the raw nibble, so it can exceed the 8 bytes kept in
            // Data.
            return new GenericCanMessage(new GenericCanMessageStruct()
            { 
                DLC = (uint)dlc, 
                IsRxMessage = (controlByte[0] & 0x40) == 0x40, 
                TimeStamp = rtTimeStamp, 
                Data = canData.Take(dlc).ToArray(), 
                CanId = BitConverter.ToUInt32(canId,0), 
                Interface = interfaceName
            });
            
        }

        /// <summary>
        /// Uses the same interface naming as the CAN path.
        /// </summary>
        static GenericLinMessage GetGenericLinMessage(MesSyCanLinMessage message, MesSyCanLinSubscriptionDetails spiSubscriptionDetails, double rtTimeStamp, byte[] serialData, bool isRxMessage)
        {
            string interfaceName;
            var sourceCandidate = GetSubscribedSource(message, spiSubscriptionDetails);

            if (sourceCandidate != null && sourceCandidate.NameOfStreamingSource != null && sourceCandidate.NameOfStreamingSource != "")
            {
                interfaceName = string.Format("{0,-15}", sourceCandidate.NameOfStreamingSource);
            }
            else
            {
                interfaceName = string.Format("{0,-15}", "Ctrl" + ((MesSyCanLinPublicationDetails)message.publicationDetails).MicrocontrollerIndex.ToString() + "Src" + ((MesSyCanLinPublicationDetails)message.publicationDetails).ControllerSourceToStream.ToString());
            }

            // Data is the array the caller built for this record alone, so it is stored without
            // copying.
            return new GenericLinMessage(new GenericLinMessageStruct()
            {
                Data = serialData,
                IsRxMessage = isRxMessage,
                TimeStamp = rtTimeStamp,
                Interface = interfaceName
            });
        }

        /// <summary>
        /// First match on IP, microcontroller index and source. The subscription's
        /// SubscribedDevices must not be null.
        /// </summary>
        private static SubscribedSource GetSubscribedSource(MesSyCanLinMessage message, MesSyCanLinSubscriptionDetails spiSubscriptionDetails)
        {
            // Devices are scanned in list order, and sources in order within each device, so among
            // duplicates the earliest entry wins. A device with a matching IP but no matching
            // source lets the search go on to later devices.
            foreach (SubscribedDevice device in spiSubscriptionDetails.SubscribedDevices)
            {
                if (device.IpAddress == ((MesSyCanLinPublicationDetails)message.publicationDetails).IpAddress)
                { 
                    foreach (SubscribedSource nameCandidate in device.SubscribedSources)
                    {
                        if (
                            nameCandidate.MicrocontrollerIndex == ((MesSyCanLinPublicationDetails)message.publicationDetails).MicrocontrollerIndex
                            && nameCandidate.ControllerSourceToStream == ((MesSyCanLinPublicationDetails)message.publicationDetails).ControllerSourceToStream
                            )
                        {
                            return nameCandidate;
                        }
                    }
                }
            }

            return null;
        }

        private static class Stream
        {
            /// <summary>
            /// The source nibble from byte 5 is compared with the two CAN channel values of
            /// StreamingSource.
            /// </summary>
            public static bool IsCanSource(MesSyCanLinMessage msg)
            {
                int sourceOnController = GetSourceOnController(msg);
                return (sourceOnController == (byte)StreamingSource.ControllerCanChannel0 || sourceOnController == (byte)StreamingSource.ControllerCanChannel1);
            }

            /// <summary>
            /// Five serial channel values count as serial. Any other nibble is neither CAN nor
            /// serial.
            /// </summary>
            public static bool IsSerialSource(MesSyCanLinMessage msg)
            {
                int sourceOnController = GetSourceOnController(msg);
                return (sourceOnController == (byte)StreamingSource.ControllerSerialChannel0 || sourceOnController == (byte)StreamingSource.ControllerSerialChannel1 || sourceOnController == (byte)StreamingSource.ControllerSerialChannel2 || sourceOnController == (byte)StreamingSource.ControllerSerialChannel3 || sourceOnController == (byte)StreamingSource.ControllerSerialChannel4);
            }

            public static int GetSourceOnController(MesSyCanLinMessage msg)
            {
                // High nibble of byte 5 holds the source on the controller.
                return (msg.Data[5] & 0xf0) >> 4;
            }

            public static int GetSpiTelegramLength(MesSyCanLinMessage msg)
            {
                // Big-endian 16-bit length in bytes 7-8.
                return msg.Data[7] * 256 + msg.Data[8];
            }

            /// <summary>
            /// Uses the same matching as the outer GetSubscribedSource, but takes the device list
            /// directly and so needs no subscription object.
            /// </summary>
            public static SubscribedSource GetSubscribedSource(MesSyCanLinMessage msg, List<SubscribedDevice> devices)
            {
                foreach (SubscribedDevice device in devices)
                {
                    if (device.IpAddress == ((MesSyCanLinPublicationDetails)msg.publicationDetails).IpAddress)
                    {
                        foreach(SubscribedSource nameCandidate in device.SubscribedSources)
                        {
                            if (nameCandidate.MicrocontrollerIndex == ((MesSyCanLinPublicationDetails)msg.publicationDetails).MicrocontrollerIndex
                                && nameCandidate.ControllerSourceToStream == ((MesSyCanLinPublicationDetails)msg.publicationDetails).ControllerSourceToStream)
                            {
                                return nameCandidate;
                            }
                        }
                    }
                }

                return null;
            }
        }

        private static class SerialStream
        {
            public static bool HasTimestamp(MesSyCanLinMessage spiMessage, int HeaderLength)
            {
                // With the 10-byte header, this checks index 11, the first byte after the header.
                return IsTimestampFlag(spiMessage.Data[HeaderLength + 1]);
            }
            public static bool IsSerialMessageStart(MesSyCanLinMessage spiMessage, int currentIndex)
            {
                return ((spiMessage.Data[currentIndex] & 0x01) == 0x01 ? true : false);
            }

            public static bool IsRxMessage(MesSyCanLinMessage spiMessage, int currentIndex)
            {
                // Rx needs both bit 2 and the start bit, so a byte like 0x04 is not an Rx start.
                return ((spiMessage.Data[currentIndex] & 0x04) == 0x04 && IsSerialMessageStart(spiMessage, currentIndex) ? true : false);
            }

            public static bool IsMessageByte(MesSyCanLinMessage spiMessage, int currentIndex)
            {
                // Example: 0x10 and 0xF2 are marker bytes. 0x11 is not, because it is a start, and
                // 0x0E is not, because its high nibble is zero.
                return ((spiMessage.Data[currentIndex] & 0xF0) != 0 && !IsSerialMessageStart(spiMessage, currentIndex) ? true : false);
            }

            public static bool IsTimestampFlag(byte ByteToCheck)
            {
                return (ByteToCheck == 0x08 ? true : false);
            }

            /// <summary>
            /// Reads 4 timestamp bytes, each behind a 0x08 flag byte, 8 bytes in all; throws if a
            /// flag is missing.
            /// </summary>
            public static byte[] GetUcTimestamp(MesSyCanLinMessage spiMessage, int HeaderLength)
            {
                int timestampLength = 4;
                byte[] ucTimeStamp = new byte[timestampLength];
                // With header length 10, flags sit at 11, 13, 15 and 17 and values at 12, 14, 16
                // and 18. This matches the 8 bytes that GetGenericLinMessages skips.
                int index = HeaderLength + 1;

                for (int i = 0; i < timestampLength; i++)
                {
                    if (IsTimestampFlag(spiMessage.Data[index]))
                    {
                        index += 1;
                        ucTimeStamp[i] = spiMessage.Data[index];
                        index += 1;
                    }
                    else
                    {
                        throw new Exception("Could not evaluate UcTimestamp of Serial message.");
                    }
                }
                return ucTimeStamp;
            }
        }
    }
}
