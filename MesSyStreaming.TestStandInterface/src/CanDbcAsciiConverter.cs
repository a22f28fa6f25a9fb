/*
 * Turns CAN/LIN event messages into ASCII text bytes. When built with a frame list, it keeps an
 * XnetFile that decodes each CAN frame's payload into named signal values and writes a readable
 * block per frame. Without a frame list, or when any decoded message is not a CAN message, it
 * hands the whole message to MesSyCanLinMessageSupport for its plain text form. Convert picks the
 * path, XnetConversion checks the message kinds, and MessageToBytes formats the frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RENDANOR.EventMessaging.GenericSubscriber;

namespace MesSyStreaming.TestStandInterface
{
    public class CanDbcAsciiConverter : IAsciiConverter
    {
        /// <summary>
        /// Stays null when the constructor gets a null frame list; Convert uses that null to choose
        /// the plain conversion.
        /// </summary>
        private XnetFile xnetFile;

        public CanDbcAsciiConverter(List<XnetFrame> frames)
        {
            if (frames != null)
            {
                xnetFile = new XnetFile();
                xnetFile.AddContent(frames);
            }
        }

        /// <summary>
        /// Only MesSyCanLinMessage is accepted; any other message throws NotSupportedException. A
        /// subscription of another type reaches the conversions as null through the as cast.
        /// </summary>
        public Byte[] Convert(RENDANOR.EventMessaging.EventAggregatorMessage msg, RENDANOR.EventMessaging.ISubscription Subscription)
        {
            if (msg is MesSyCanLinMessage)
            {
                if (xnetFile != null)
                {
                    return XnetConversion((MesSyCanLinMessage)msg, Subscription as MesSyCanLinSubscriptionDetails);
                }
                else
                {
                    return DefaultConversion((MesSyCanLinMessage)msg, Subscription);
                }
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        private Byte[] DefaultConversion(MesSyCanLinMessage msg, RENDANOR.EventMessaging.ISubscription Subscription)
        {
            return MesSyCanLinMessageSupport.MesSyCanLinMessageToAsciiBytes(msg, Subscription as MesSyCanLinSubscriptionDetails);
        }

        /// <summary>
        /// Only packets from CAN sources are decoded; other packets fall back to the plain
        /// conversion.
        /// </summary>
        private Byte[] XnetConversion(MesSyCanLinMessage canLinMessage, MesSyCanLinSubscriptionDetails Subscription)
        {
            var genericMsgs = MesSyCanLinMessageSupport.GetGenericMessages(canLinMessage, Subscription);

            // TrueForAll is true on an empty list, so having no generic messages gives empty
            // output rather than the plain form.
            if (genericMsgs != null && genericMsgs.TrueForAll(msg => msg is GenericCanMessage))
            {
                return MessageToBytes(genericMsgs.Cast<GenericCanMessage>().ToList());
            }
            else
            {
                return DefaultConversion(canLinMessage, Subscription);
            }
        }
        
        private Byte[] MessageToBytes(List<GenericCanMessage> genericMsgs)
        {
            StringBuilder strBuilder = new StringBuilder();

            foreach (GenericCanMessage msg in genericMsgs)
            {
                // Can be null; such a frame is written in the message's own byte form instead.
                var signalsAndValues = xnetFile.GetSignalsAndValues(msg.Id, msg.Payload);

                if (signalsAndValues != null)
                {
                    StringBuilder frameHeaderString = new StringBuilder();
                    frameHeaderString.Append(System.Environment.NewLine);
                    frameHeaderString.Append(msg.TimeStamp.ToString() + " | ");
                    frameHeaderString.Append(xnetFile.GetFrameName(msg.Id) + " | ");
                    frameHeaderString.Append(msg.Interface.ToString() + " | ");
                    // The id is written in uppercase hex without padding, e.g. 419 becomes 0x1A3.
                    frameHeaderString.Append("0x" + msg.Id.ToString("X") + " | ");
                    frameHeaderString.Append(msg.IsRxMessage ? "Rx" + System.Environment.NewLine : "Tx" + System.Environment.NewLine);
                    // Appends as many '=' as the header holds characters so far, newlines
                    // included, so a 40-character header gets 40 '='.
                    frameHeaderString.Insert(frameHeaderString.Length, "=", frameHeaderString.Length);
                    frameHeaderString.Append(System.Environment.NewLine);

                    strBuilder.Append(frameHeaderString.ToString());
                    strBuilder.Append("Raw data: " + DataConversion.ByteArrayToHexString(msg.Payload) + System.Environment.NewLine);

                    foreach (KeyValuePair<string,double> signalAndValue in signalsAndValues)
                    {
                        strBuilder.Append(signalAndValue.Key.ToString() + ": ");
                        strBuilder.Append(signalAndValue.Value.ToString() + System.Environment.NewLine);
                    }
                    strBuilder.Append(System.Environment.NewLine);
                }
                else
                {
                    Byte[] asciiBytes = msg.ConvertMessageToByteArray();
                    strBuilder.Append(Encoding.UTF8.GetString(asciiBytes, 0, asciiBytes.Length));
                }
 
            }

            // ASCII encoding turns any character above 127, such as one from a frame or signal
            // name, into '?'.
            return Encoding.ASCII.GetBytes(strBuilder.ToString());
        }
    }
}
