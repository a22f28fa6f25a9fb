// Stand-in for the MesSy analog device: streams data sets of 129 big-endian int16 values,
// channels 0-127 and the start identifier 0x7FFF, 1000 data sets a second in blocks of ten.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;

namespace MesSyDevice
{
    /// <summary>
    /// Each configured channel maps a sample index to an int16, either a constant or a rounded sine
    /// of sample/1000 seconds; unconfigured channels send 0, and Serve writes ten data sets, then
    /// sleeps 10 ms.
    /// </summary>
    public class AnalogDevice : Device
    {
        public const int SampleRate = 1000;
        private readonly Dictionary<int, Func<long, short>> channels = new Dictionary<int, Func<long, short>>();

        /// <summary>
        /// "analog &lt;channel&gt; &lt;value&gt;" or "analog &lt;channel&gt; sine &lt;amplitude&gt; &lt;Hz&gt;".
        /// </summary>
        public override void Configure(string[] item)
        {
            int channel = int.Parse(item[1]);
            if (item[2] == "sine")
            {
                double amplitude = double.Parse(item[3], CultureInfo.InvariantCulture);
                double frequency = double.Parse(item[4], CultureInfo.InvariantCulture);
                channels[channel] = sample => (short)Math.Round(amplitude * Math.Sin(2 * Math.PI * frequency * sample / SampleRate));
            }
            else
            {
                short value = short.Parse(item[2], CultureInfo.InvariantCulture);
                channels[channel] = sample => value;
            }
        }

        public byte[] DataSet(long sample)
        {
            var bytes = new byte[258];
            for (int channel = 0; channel < 128; channel++)
            {
                short value = channels.TryGetValue(channel, out Func<long, short> signal) ? signal(sample) : (short)0;
                WriteBigEndian(bytes, 2 * channel, (ushort)value, 2);
            }
            WriteBigEndian(bytes, 256, 0x7FFF, 2);
            return bytes;
        }

        protected override void Serve(NetworkStream stream, Func<bool> running)
        {
            long sample = 0;
            while (running())
            {
                for (int i = 0; i < 10; i++, sample++)
                {
                    stream.Write(DataSet(sample), 0, 258);
                }
                Thread.Sleep(10);
            }
        }
    }
}
