/*
 * Parses a TDMS file into per-object property maps and per-channel value lists, so tests can check
 * what a writer produced. The constructor loads the whole file into memory and walks it segment by
 * segment. For each segment it checks the lead-in, reads the object list with any raw-data index
 * and properties, then reads raw values in the order those objects were listed. Properties and
 * Data persist across segments: later segments append values to the same lists and overwrite
 * properties of the same name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RENDANOR.Tests
{
    /// <summary>
    /// Reads a TDMS 2.0 file from disk independently of the writer: object paths, their
    /// properties and every raw value appended to each channel, over all segments.
    /// </summary>
    public class TdmsReader
    {
        /// <summary>
        /// Keyed by object path. Each inner map keeps the last value read for a property name
        /// across all segments.
        /// </summary>
        public readonly Dictionary<string, Dictionary<string, object>> Properties = new Dictionary<string, Dictionary<string, object>>();
        /// <summary>
        /// Keyed by object path. Values are appended in file order, so a channel written in three
        /// segments ends up with one list holding all of them.
        /// </summary>
        public readonly Dictionary<string, List<object>> Data = new Dictionary<string, List<object>>();
        /// <summary>
        /// Counts the lead-ins the constructor parsed.
        /// </summary>
        public int Segments;

        public TdmsReader(string path)
        {
            byte[] bytes;
            // The sharing flags let the file be read while another handle still has it open for
            // writing or deletion.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
            }
            var reader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8);
            // A full lead-in is 28 bytes: a 4-byte tag, a 4-byte mask, a 4-byte version and two
            // 8-byte offsets. Trailing bytes shorter than that end the loop without an error.
            while (reader.BaseStream.Position + 28 <= bytes.Length)
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "TDSm") throw new InvalidDataException("lead-in");
                // The mask is skipped; nothing below depends on it.
                reader.ReadUInt32();
                if (reader.ReadUInt32() != 4713) throw new InvalidDataException("version");
                long next = reader.ReadInt64();
                // Both offsets count from the end of the lead-in, which is why start is captured
                // right after them.
                long rawOffset = reader.ReadInt64();
                long start = reader.BaseStream.Position;
                var chunks = new List<Tuple<string, uint, ulong>>();
                uint objectCount = reader.ReadUInt32();
                for (int i = 0; i < objectCount; i++)
                {
                    string objectPath = ReadString(reader);
                    uint index = reader.ReadUInt32();
                    // An index of 0xFFFFFFFF means the object has no raw data in this segment. No
                    // chunk is queued, but its properties are still read.
                    if (index != 0xFFFFFFFF)
                    {
                        uint type = reader.ReadUInt32();
                        reader.ReadUInt32();
                        ulong count = reader.ReadUInt64();
                        // An index length of 28 carries one more 8-byte field after the count,
                        // which is skipped.
                        if (index == 28) reader.ReadUInt64();
                        chunks.Add(Tuple.Create(objectPath, type, count));
                    }
                    if (!Properties.ContainsKey(objectPath)) Properties[objectPath] = new Dictionary<string, object>();
                    uint propertyCount = reader.ReadUInt32();
                    for (int p = 0; p < propertyCount; p++)
                    {
                        string name = ReadString(reader);
                        Properties[objectPath][name] = ReadValue(reader, reader.ReadUInt32());
                    }
                }
                // Jumps straight to the raw data, however long the metadata was.
                reader.BaseStream.Position = start + rawOffset;
                foreach (var chunk in chunks)
                {
                    if (!Data.ContainsKey(chunk.Item1)) Data[chunk.Item1] = new List<object>();
                    // Type 0x20 is stored as a block of cumulative end offsets followed by the
                    // joined bytes. For example, ends {3, 5} give one 3-byte and one 2-byte
                    // string.
                    if (chunk.Item2 == 0x20)
                    {
                        var ends = new uint[chunk.Item3];
                        for (ulong k = 0; k < chunk.Item3; k++) ends[k] = reader.ReadUInt32();
                        uint previous = 0;
                        foreach (uint end in ends)
                        {
                            Data[chunk.Item1].Add(Encoding.UTF8.GetString(reader.ReadBytes((int)(end - previous))));
                            previous = end;
                        }
                        continue;
                    }
                    for (ulong k = 0; k < chunk.Item3; k++) Data[chunk.Item1].Add(ReadValue(reader, chunk.Item2));
                }
                // Seeking by next, rather than relying on the current position, skips anything
                // left unread before the following lead-in.
                reader.BaseStream.Position = start + next;
                Segments++;
            }
        }

        /// <summary>
        /// Builds the quoted path form used as the Data key. An unknown group or channel throws
        /// KeyNotFoundException.
        /// </summary>
        public List<object> Values(string group, string channel) => Data[$"/'{group}'/'{channel}'"];

        public object Property(string objectPath, string name) => Properties[objectPath][name];

        /// <summary>
        /// A string is a 4-byte length followed by that many UTF-8 bytes.
        /// </summary>
        private static string ReadString(BinaryReader reader) => Encoding.UTF8.GetString(reader.ReadBytes((int)reader.ReadUInt32()));

        /// <summary>
        /// Maps a type code to the matching little-endian read. An unknown code throws, so an
        /// unsupported type stops parsing instead of misreading every later byte.
        /// </summary>
        private static object ReadValue(BinaryReader reader, uint type)
        {
            switch (type)
            {
                case 1: return reader.ReadSByte();
                case 2: return reader.ReadInt16();
                case 3: return reader.ReadInt32();
                case 4: return reader.ReadInt64();
                case 5: return reader.ReadByte();
                case 6: return reader.ReadUInt16();
                case 7: return reader.ReadUInt32();
                case 8: return reader.ReadUInt64();
                case 9: return reader.ReadSingle();
                case 10: return reader.ReadDouble();
                case 0x20: return ReadString(reader);
                case 0x21: return reader.ReadByte() != 0;
                // A timestamp is an unsigned fraction in units of 2^-64 s, followed by signed
                // whole seconds from the epoch built below. A fraction of 2^63 adds 0.5 s, which
                // is 5,000,000 ticks.
                case 0x44:
                    ulong fraction = reader.ReadUInt64();
                    long seconds = reader.ReadInt64();
                    return new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).AddTicks((long)(fraction / Math.Pow(2, 64) * TimeSpan.TicksPerSecond));
                default: throw new InvalidDataException("type " + type);
            }
        }
    }
}
