// Stand-in for the native MDF4 library (MDF4Lib): a channel, and how its values are stored in and
// read from a record, by byte offset, bit offset, bit count and data type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace MDF4Lib
{
    [Serializable]
    public unsafe class ChannelModel
    {
        internal const int Fixed = 0, Vlsd = 1, Mlsd = 2, StreamSync = 3;

        public GroupModel Group;
        public ChannelModel Parent;
        public List<ChannelModel> Children = new List<ChannelModel>();
        public string Name, DisplayName, Description, ExtendedNamePrefix, MessageName;
        public int Kind, DataType, Flags, SyncType, CompositionType, ComponentType;
        public uint ByteOffset, BitCount, InvalBitPos;
        public byte BitOffset, Precision = 0xFF;
        public bool IsMaster;
        public ChannelModel SizeChannel;
        public CommentModel Comment;
        public UnitModel Unit;
        public ConversionModel Conversion;
        public SourceInfoModel Source;
        public ArrayModel Array;
        public AttachmentModel SyncAttachment;
        public List<AttachmentModel> Attachments = new List<AttachmentModel>();

        internal IEnumerable<ChannelModel> Descendants => Children.SelectMany(c => new[] { c }.Concat(c.Descendants));

        internal int EndByte => Kind == Vlsd ? (int)ByteOffset + 8 : (int)ByteOffset + (BitOffset + (int)BitCount + 7) / 8;

        internal bool IsText => DataType >= 6 && DataType <= 9;

        internal bool IsBytes => DataType >= 10 && DataType <= 12 || IsText;

        internal static ChannelSetModel Filter(IEnumerable<ChannelModel> channels, int flags) =>
            new ChannelSetModel { Channels = channels.Where(c => (flags & 1) == 0 || !c.IsMaster).ToList() };

        internal static ChannelModel Create<E>(GroupModel group, ChannelModel parent, int kind, string name, uint byteOffset, uint bitCount, int dataType, CommentModel comment, UnitModel unit, ConversionModel conversion, SourceInfoModel source, int flags, uint invalBitPos, byte bitOffset, ChannelModel sizeChannel, ref E errorCode) where E : struct
        {
            if (!group.File.Writable)
            {
                return Native.Fail<ChannelModel, E>(ref errorCode, Err.eNoWriteAccess);
            }
            bool numeric = dataType <= 5;
            if (string.IsNullOrEmpty(name) || bitCount == 0 || numeric && kind == Fixed && bitCount > 64 || (dataType == 4 || dataType == 5) && bitCount != 32 && bitCount != 64 || kind == Mlsd && sizeChannel == null)
            {
                return Native.Fail<ChannelModel, E>(ref errorCode, Err.eInvalidArgument);
            }
            var channel = new ChannelModel
            {
                Group = group, Parent = parent, Kind = kind, Name = name, ByteOffset = byteOffset, BitCount = bitCount, DataType = dataType,
                Comment = comment, Unit = unit, Conversion = conversion, Source = source, Flags = flags, InvalBitPos = invalBitPos,
                BitOffset = bitOffset, SizeChannel = sizeChannel
            };
            if (conversion != null)
            {
                conversion.File = group.File;
            }
            return channel;
        }

        internal ChannelModel AddChild<E>(int kind, string name, uint relativeByteOffset, uint bitCount, int dataType, CommentModel comment, UnitModel unit, ConversionModel conversion, SourceInfoModel source, int flags, uint invalBitPos, byte bitOffset, ref E errorCode, ChannelModel sizeChannel = null) where E : struct
        {
            ChannelModel child = Create(Group, this, kind, name, ByteOffset + relativeByteOffset, bitCount, dataType, comment, unit, conversion, source, flags, invalBitPos, bitOffset, sizeChannel, ref errorCode);
            if (child != null)
            {
                Children.Add(child);
                CompositionType = 1;
                child.ComponentType = 1;
            }
            return child;
        }

        internal int ConvertToArray(ushort dimCount, ulong[] dimSizes, int arrayType, int properties)
        {
            if (!Group.File.Writable)
            {
                return (int)Err.eNoWriteAccess;
            }
            if (dimCount == 0 || dimSizes == null || dimSizes.Length < dimCount || dimSizes.Take(dimCount).Any(s => s == 0))
            {
                return (int)Err.eInvalidArgument;
            }
            Array = new ArrayModel { Type = arrayType, DimSizes = dimSizes.Take(dimCount).ToArray(), Element = this };
            CompositionType = 2;
            return 0;
        }

        // ---- reading

        private bool BigEndian => DataType == 1 || DataType == 3 || DataType == 5 || DataType == 9;

        private ulong Bits(RecordModel record)
        {
            int byteCount = (BitOffset + (int)BitCount + 7) / 8;
            ulong value = 0;
            for (int i = 0; i < byteCount && i < 9; i++)
            {
                int index = (int)ByteOffset + (BigEndian ? i : byteCount - 1 - i);
                value = (value << 8) | (index < record.Bytes.Length ? record.Bytes[index] : (byte)0);
            }
            value >>= BitOffset;
            return BitCount >= 64 ? value : value & ((1UL << (int)BitCount) - 1);
        }

        internal long RawInt64(RecordModel record)
        {
            if (DataType == 4 || DataType == 5)
            {
                return (long)RawDouble(record);
            }
            ulong bits = Bits(record);
            bool signed = DataType == 2 || DataType == 3;
            if (signed && BitCount < 64 && (bits & (1UL << ((int)BitCount - 1))) != 0)
            {
                bits |= ulong.MaxValue << (int)BitCount;
            }
            return (long)bits;
        }

        internal double RawDouble(RecordModel record)
        {
            switch (DataType)
            {
                case 0:
                case 1:
                    return Bits(record);
                case 2:
                case 3:
                    return RawInt64(record);
                case 4:
                case 5:
                    byte[] bytes = BitConverter.GetBytes(Bits(record));
                    return BitCount == 32 ? BitConverter.ToSingle(bytes, 0) : BitConverter.ToDouble(bytes, 0);
                default:
                    return double.NaN;
            }
        }

        internal double PhysDouble(RecordModel record)
        {
            if (Conversion == null)
            {
                return RawDouble(record);
            }
            return IsText ? Conversion.TextToDouble(Text(record, false)) : Conversion.ToDouble(RawDouble(record));
        }

        internal byte[] Bytes(RecordModel record)
        {
            if (Kind == Vlsd)
            {
                return record.Vlsd.TryGetValue(ByteOffset, out byte[] value) ? value : new byte[0];
            }
            int length = Kind == Mlsd ? (int)Math.Min(SizeChannel.RawInt64(record), BitCount / 8) : (int)BitCount / 8;
            var result = new byte[Math.Max(0, Math.Min(length, record.Bytes.Length - (int)ByteOffset))];
            System.Array.Copy(record.Bytes, ByteOffset, result, 0, result.Length);
            return result;
        }

        private Encoding TextEncoding => DataType == 6 ? Encoding.GetEncoding("iso-8859-1") : DataType == 7 ? Encoding.UTF8 : DataType == 8 ? Encoding.Unicode : Encoding.BigEndianUnicode;

        internal string Text(RecordModel record, bool physical)
        {
            if (IsText)
            {
                string text = TextEncoding.GetString(Bytes(record)).TrimEnd('\0');
                return physical && Conversion != null ? Conversion.TextToText(text) : text;
            }
            if (IsBytes)
            {
                return BitConverter.ToString(Bytes(record));
            }
            double raw = RawDouble(record);
            return physical && Conversion != null ? Conversion.ToText(raw) : raw.ToString(CultureInfo.InvariantCulture);
        }

        internal bool IsInvalid(RecordModel record)
        {
            if ((Flags & 1) != 0)
            {
                return true;
            }
            if ((Flags & 2) == 0)
            {
                return false;
            }
            int bit = Group.DataBytes * 8 + (int)InvalBitPos;
            return bit / 8 < record.Bytes.Length && (record.Bytes[bit / 8] & (1 << (bit % 8))) != 0;
        }

        // ---- writing

        private void SetBits(RecordModel record, ulong value)
        {
            int byteCount = (BitOffset + (int)BitCount + 7) / 8;
            record.Ensure(Group.RecordBytes);
            ulong mask = (BitCount >= 64 ? ulong.MaxValue : (1UL << (int)BitCount) - 1) << BitOffset;
            ulong current = 0;
            for (int i = 0; i < byteCount && i < 8; i++)
            {
                int index = (int)ByteOffset + (BigEndian ? byteCount - 1 - i : i);
                current |= (ulong)record.Bytes[index] << (8 * i);
            }
            current = (current & ~mask) | ((value << BitOffset) & mask);
            for (int i = 0; i < byteCount && i < 8; i++)
            {
                int index = (int)ByteOffset + (BigEndian ? byteCount - 1 - i : i);
                record.Bytes[index] = (byte)(current >> (8 * i));
            }
        }

        internal void SetRawInt64(RecordModel record, long value)
        {
            if (DataType == 4 || DataType == 5)
            {
                SetRawDouble(record, value);
            }
            else
            {
                SetBits(record, (ulong)value);
            }
        }

        internal void SetRawDouble(RecordModel record, double value)
        {
            if (DataType == 4 || DataType == 5)
            {
                SetBits(record, BitCount == 32 ? BitConverter.ToUInt32(BitConverter.GetBytes((float)value), 0) : (ulong)BitConverter.DoubleToInt64Bits(value));
            }
            else if (DataType <= 3)
            {
                SetBits(record, (ulong)(long)Math.Round(value));
            }
        }

        internal void SetBytes(RecordModel record, byte[] value)
        {
            if (Kind == Vlsd)
            {
                record.Vlsd[ByteOffset] = (byte[])value.Clone();
                return;
            }
            record.Ensure(Group.RecordBytes);
            int length = (int)Math.Min(value.Length, BitCount / 8);
            System.Array.Clear(record.Bytes, (int)ByteOffset, (int)BitCount / 8);
            System.Array.Copy(value, 0, record.Bytes, ByteOffset, length);
            if (Kind == Mlsd)
            {
                SizeChannel.SetRawInt64(record, length);
            }
        }

        internal void SetInvalid(RecordModel record, bool invalid)
        {
            record.Ensure(Group.RecordBytes);
            int bit = Group.DataBytes * 8 + (int)InvalBitPos;
            if (invalid)
            {
                record.Bytes[bit / 8] |= (byte)(1 << (bit % 8));
            }
            else
            {
                record.Bytes[bit / 8] &= (byte)~(1 << (bit % 8));
            }
        }
    }
}
