using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// A frame database: decodes the signals of known frames from their payload. A signal's
    /// StartBit is the position of its least significant bit (byte * 8 + bit). ByteOrder 0 is
    /// Intel (little-endian: higher bits follow in the next byte), 1 is Motorola (big-endian:
    /// higher bits continue in the previous byte). DataType 0 is signed, 1 unsigned, 2 IEEE float
    /// (32 or 64 bits). The physical value is raw * ScalingFactor + ScalingOffset.
    /// </summary>
    public class XnetFile
    {
        private const uint Motorola = 1;
        private const uint Signed = 0, IeeeFloat = 2;
        private readonly Dictionary<uint, XnetFrame> frames = new Dictionary<uint, XnetFrame>();

        /// <summary>
        /// A later frame with the same ID replaces an earlier one.
        /// </summary>
        public void AddContent(List<XnetFrame> frameList)
        {
            foreach (XnetFrame frame in frameList)
            {
                frames[frame.ID] = frame;
            }
        }

        public bool ContainsFrame(uint id)
        {
            return frames.ContainsKey(id);
        }

        public string GetFrameName(uint id)
        {
            return frames[id].NameShort;
        }

        /// <summary>
        /// Every signal of the frame with its physical value, in the frame's order; null for an
        /// unknown frame.
        /// </summary>
        public List<KeyValuePair<string, double>> GetSignalsAndValues(uint id, byte[] payload)
        {
            if (!ContainsFrame(id))
            {
                return null;
            }
            return (frames[id].Signals ?? new List<XnetSignal>())
                .Select(signal => new KeyValuePair<string, double>(signal.NameShort, Decode(signal, payload)))
                .ToList();
        }

        public double GetSignalValue(uint id, string signalName, byte[] payload)
        {
            return Decode(frames[id].GetSignalByName(signalName), payload);
        }

        private static double Decode(XnetSignal signal, byte[] payload)
        {
            ulong raw = 0;
            int position = (int)signal.StartBit;
            for (int bit = 0; bit < signal.NumberOfBits; bit++)
            {
                int byteIndex = position / 8;
                if (byteIndex >= 0 && byteIndex < payload.Length && (payload[byteIndex] & (1 << (position % 8))) != 0)
                {
                    raw |= 1UL << bit;
                }
                position = signal.ByteOrder == Motorola && position % 8 == 7 ? position - 15 : position + 1;
            }

            double value;
            if (signal.DataType == IeeeFloat)
            {
                value = signal.NumberOfBits == 32 ? BitConverter.ToSingle(BitConverter.GetBytes((uint)raw), 0) : BitConverter.Int64BitsToDouble((long)raw);
            }
            else if (signal.DataType == Signed && signal.NumberOfBits < 64 && (raw & (1UL << ((int)signal.NumberOfBits - 1))) != 0)
            {
                value = (long)(raw | (ulong.MaxValue << (int)signal.NumberOfBits));
            }
            else
            {
                value = signal.DataType == Signed ? (double)(long)raw : raw;
            }
            return value * signal.ScalingFactor + signal.ScalingOffset;
        }
    }
}
