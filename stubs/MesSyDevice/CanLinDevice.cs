// Stand-in for the MesSy CAN/LIN device: every 50 ms it sends one 'm' packet per configured
// source, holding that source's CAN frames or LIN frames, with a big-endian microsecond timestamp.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace MesSyDevice
{
    public class CanLinDevice : Device
    {
        private readonly List<Frame> frames = new List<Frame>();
        private bool controllerTimestamp;

        public class Frame
        {
            public bool Can;
            public int Source;
            public uint Id;
            public byte[] Data;
            public bool Rx = true;
        }

        /// <summary>
        /// "can|lin &lt;source&gt; &lt;id&gt; &lt;hex data&gt; [rx|tx]" or "timestamp on".
        /// </summary>
        public override void Configure(string[] item)
        {
            if (item[0] == "timestamp")
            {
                controllerTimestamp = item[1] == "on";
                return;
            }
            frames.Add(new Frame
            {
                Can = item[0] == "can",
                Source = int.Parse(item[1]),
                Id = uint.Parse(item[2].Replace("0x", ""), NumberStyles.HexNumber),
                Data = Enumerable.Range(0, item.Length > 3 ? item[3].Length / 2 : 0).Select(i => byte.Parse(item[3].Substring(2 * i, 2), NumberStyles.HexNumber)).ToArray(),
                Rx = item.Length <= 4 || item[4] != "tx"
            });
        }

        /// <summary>
        /// A packet: 11-byte header (size of what follows it, controller 0, 'm', source in the high
        /// nibble of byte 5, record area length), the records, then the timestamp in µs.
        /// </summary>
        public byte[] Packet(int source, ulong microseconds)
        {
            var records = new List<byte>();
            List<Frame> ofSource = frames.Where(frame => frame.Source == source).ToList();
            if (ofSource.Any(frame => !frame.Can) && controllerTimestamp)
            {
                for (int i = 0; i < 4; i++)
                {
                    records.Add(0x08);
                    records.Add((byte)(microseconds >> (8 * (3 - i))));
                }
            }
            foreach (Frame frame in ofSource)
            {
                records.AddRange(frame.Can ? CanRecord(frame, microseconds) : SerialRecord(frame, source));
            }
            var packet = new byte[11 + records.Count + 8];
            WriteBigEndian(packet, 0, (ulong)(packet.Length - 2), 2);
            packet[3] = (byte)'m';
            packet[5] = (byte)(source << 4);
            WriteBigEndian(packet, 7, (ulong)records.Count, 2);
            records.CopyTo(packet, 11);
            WriteBigEndian(packet, packet.Length - 8, microseconds, 8);
            return packet;
        }

        /// <summary>
        /// 17 bytes: control (DLC, 0x40 for Rx), id, 8 data bytes, the low 32 bits of the time.
        /// </summary>
        private static byte[] CanRecord(Frame frame, ulong microseconds)
        {
            var record = new byte[17];
            record[0] = (byte)(frame.Data.Length | (frame.Rx ? 0x40 : 0));
            WriteBigEndian(record, 1, frame.Id, 4);
            frame.Data.CopyTo(record, 5);
            WriteBigEndian(record, 13, (uint)microseconds, 4);
            return record;
        }

        /// <summary>
        /// The LIN bytes [interface][0x55 sync][id][data][classic checksum] as a serial record: a
        /// start byte (0x01, 0x04 for Rx) with the first byte, then a marker (0x10) before each
        /// further byte.
        /// </summary>
        private static IEnumerable<byte> SerialRecord(Frame frame, int source)
        {
            int sum = frame.Data.Aggregate(0, (total, value) => total + value > 255 ? total + value - 255 : total + value);
            byte[] bytes = new[] { (byte)source, (byte)0x55, (byte)frame.Id }.Concat(frame.Data).Concat(new[] { (byte)(~sum) }).ToArray();
            yield return (byte)(frame.Rx ? 0x05 : 0x01);
            yield return bytes[0];
            foreach (byte value in bytes.Skip(1))
            {
                yield return 0x10;
                yield return value;
            }
        }

        protected override void Serve(NetworkStream stream, Func<bool> running)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (running())
            {
                foreach (int source in frames.Select(frame => frame.Source).Distinct())
                {
                    byte[] packet = Packet(source, (ulong)(clock.Elapsed.Ticks / 10));
                    stream.Write(packet, 0, packet.Length);
                }
                Thread.Sleep(50);
            }
        }
    }
}
