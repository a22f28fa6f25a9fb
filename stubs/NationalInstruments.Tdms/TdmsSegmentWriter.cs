// Stand-in for National Instruments' TDMS .NET library: writes TDMS 2.0 segments
// (little-endian; lead-in "TDSm", version 4713, metadata, then raw data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace NationalInstruments.Tdms
{
    /// <summary>
    /// Serializes a TdmsFile into TDMS segments appended at the end of a stream. Each call picks
    /// the objects that were never written or that have pending properties or values, and builds
    /// their metadata and raw data in memory. It then writes the lead-in and both blocks, and
    /// clears what it wrote. Every segment sets the new-object-list flag and writes its raw data as
    /// one non-interleaved block.
    /// </summary>
    internal static class TdmsSegmentWriter
    {
        private const uint TocMetaData = 0x2, TocNewObjList = 0x4, TocRawData = 0x8;
        private const uint NoRawData = 0xFFFFFFFF;
        private static readonly DateTime Epoch = new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Appends one segment with every object that is new, has new properties or new data.</summary>
        public static void WriteSegment(Stream stream, TdmsFile file)
        {
            List<TdmsObject> objects = file.AllObjects()
                .Where(o => !o.Written || o.PendingProperties.Count > 0 || (o as TdmsChannel)?.PendingValues.Count > 0)
                .ToList();
            if (objects.Count == 0)
            {
                return;
            }

            var metaData = new MemoryStream();
            var rawData = new MemoryStream();
            var meta = new BinaryWriter(metaData, Encoding.UTF8);
            var raw = new BinaryWriter(rawData, Encoding.UTF8);
            meta.Write((uint)objects.Count);
            foreach (TdmsObject tdmsObject in objects)
            {
                WriteString(meta, tdmsObject.ObjectPath);
                TdmsChannel channel = tdmsObject as TdmsChannel;
                if (channel != null && channel.PendingValues.Count > 0)
                {
                    long start = rawData.Length;
                    WriteRawValues(raw, channel.TdmsDataType, channel.PendingValues);
                    bool isString = channel.TdmsDataType == TdmsDataType.String;
                    meta.Write(isString ? 28u : 20u);
                    meta.Write(TypeCode(channel.TdmsDataType));
                    meta.Write(1u);
                    meta.Write((ulong)channel.PendingValues.Count);
                    if (isString)
                    {
                        meta.Write((ulong)(rawData.Length - start));
                    }
                    channel.PendingValues.Clear();
                }
                else
                {
                    meta.Write(NoRawData);
                }
                meta.Write((uint)tdmsObject.PendingProperties.Count);
                foreach (TdmsProperty property in tdmsObject.PendingProperties)
                {
                    WriteString(meta, property.Name);
                    TdmsDataType type = PropertyType(property.DataType);
                    meta.Write(TypeCode(type));
                    WriteValue(meta, type, property.GetValue());
                }
                tdmsObject.PendingProperties.Clear();
                tdmsObject.Written = true;
            }
            meta.Flush();
            raw.Flush();

            uint toc = TocMetaData | TocNewObjList | (rawData.Length > 0 ? TocRawData : 0);
            var segment = new BinaryWriter(stream, Encoding.UTF8, true);
            stream.Seek(0, SeekOrigin.End);
            segment.Write(Encoding.ASCII.GetBytes("TDSm"));
            segment.Write(toc);
            segment.Write(4713u);
            segment.Write((ulong)(metaData.Length + rawData.Length));
            segment.Write((ulong)metaData.Length);
            metaData.WriteTo(stream);
            rawData.WriteTo(stream);
            segment.Flush();
            stream.Flush();
        }

        private static void WriteRawValues(BinaryWriter writer, TdmsDataType type, List<object> values)
        {
            if (type == TdmsDataType.String)
            {
                byte[][] strings = values.Select(v => Encoding.UTF8.GetBytes((string)v ?? "")).ToArray();
                uint end = 0;
                foreach (byte[] bytes in strings)
                {
                    end += (uint)bytes.Length;
                    writer.Write(end);
                }
                foreach (byte[] bytes in strings)
                {
                    writer.Write(bytes);
                }
                return;
            }
            foreach (object value in values)
            {
                WriteValue(writer, type, value);
            }
        }

        private static void WriteString(BinaryWriter writer, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
            writer.Write((uint)bytes.Length);
            writer.Write(bytes);
        }

        private static void WriteValue(BinaryWriter writer, TdmsDataType type, object value)
        {
            switch (type)
            {
                case TdmsDataType.Boolean: writer.Write((bool)value); break;
                case TdmsDataType.DoubleFloat: writer.Write((double)value); break;
                case TdmsDataType.SingleFloat: writer.Write((float)value); break;
                case TdmsDataType.String: WriteString(writer, value as string); break;
                case TdmsDataType.I8: writer.Write((sbyte)value); break;
                case TdmsDataType.I16: writer.Write((short)value); break;
                case TdmsDataType.I32: writer.Write((int)value); break;
                case TdmsDataType.I64: writer.Write((long)value); break;
                case TdmsDataType.U8: writer.Write((byte)value); break;
                case TdmsDataType.U16: writer.Write((ushort)value); break;
                case TdmsDataType.U32: writer.Write((uint)value); break;
                case TdmsDataType.U64: writer.Write((ulong)value); break;
                case TdmsDataType.TimeStamp:
                    DateTime time = value is PrecisionDateTime precision ? precision.DateTime : (DateTime)value;
                    long ticks = (time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time).Ticks - Epoch.Ticks;
                    long seconds = ticks / TimeSpan.TicksPerSecond;
                    long fractionTicks = ticks % TimeSpan.TicksPerSecond;
                    if (fractionTicks < 0)
                    {
                        seconds--;
                        fractionTicks += TimeSpan.TicksPerSecond;
                    }
                    // Fractions of a second in units of 2^-64, then whole seconds since 1904.
                    writer.Write((ulong)(fractionTicks * (Math.Pow(2, 64) / TimeSpan.TicksPerSecond)));
                    writer.Write(seconds);
                    break;
            }
        }

        private static uint TypeCode(TdmsDataType type)
        {
            switch (type)
            {
                case TdmsDataType.I8: return 1;
                case TdmsDataType.I16: return 2;
                case TdmsDataType.I32: return 3;
                case TdmsDataType.I64: return 4;
                case TdmsDataType.U8: return 5;
                case TdmsDataType.U16: return 6;
                case TdmsDataType.U32: return 7;
                case TdmsDataType.U64: return 8;
                case TdmsDataType.SingleFloat: return 9;
                case TdmsDataType.DoubleFloat: return 10;
                case TdmsDataType.String: return 0x20;
                case TdmsDataType.Boolean: return 0x21;
                default: return 0x44;
            }
        }

        private static TdmsDataType PropertyType(TdmsPropertyDataType type)
        {
            switch (type)
            {
                case TdmsPropertyDataType.Boolean: return TdmsDataType.Boolean;
                case TdmsPropertyDataType.TimeStamp: return TdmsDataType.TimeStamp;
                case TdmsPropertyDataType.Double: return TdmsDataType.DoubleFloat;
                case TdmsPropertyDataType.Single: return TdmsDataType.SingleFloat;
                case TdmsPropertyDataType.Int16: return TdmsDataType.I16;
                case TdmsPropertyDataType.Int32: return TdmsDataType.I32;
                case TdmsPropertyDataType.Int64: return TdmsDataType.I64;
                case TdmsPropertyDataType.Int8: return TdmsDataType.I8;
                case TdmsPropertyDataType.UInt16: return TdmsDataType.U16;
                case TdmsPropertyDataType.UInt32: return TdmsDataType.U32;
                case TdmsPropertyDataType.UInt64: return TdmsDataType.U64;
                case TdmsPropertyDataType.UInt8: return TdmsDataType.U8;
                default: return TdmsDataType.String;
            }
        }

        internal static Type ClrType(TdmsDataType type)
        {
            switch (type)
            {
                case TdmsDataType.Boolean: return typeof(bool);
                case TdmsDataType.DoubleFloat: return typeof(double);
                case TdmsDataType.SingleFloat: return typeof(float);
                case TdmsDataType.String: return typeof(string);
                case TdmsDataType.I8: return typeof(sbyte);
                case TdmsDataType.I16: return typeof(short);
                case TdmsDataType.I32: return typeof(int);
                case TdmsDataType.I64: return typeof(long);
                case TdmsDataType.U8: return typeof(byte);
                case TdmsDataType.U16: return typeof(ushort);
                case TdmsDataType.U32: return typeof(uint);
                case TdmsDataType.U64: return typeof(ulong);
                default: return typeof(DateTime);
            }
        }
    }
}
