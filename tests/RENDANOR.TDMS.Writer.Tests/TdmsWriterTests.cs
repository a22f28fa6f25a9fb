/*
 * Writes TDMS files with TdmsWriter into a per-test temporary folder and reads them back with
 * TdmsReader. The tests cover file, group and channel properties, appended values, scaling,
 * waveforms, reading back through the writer, and rejected input. TdmsReader addresses objects
 * with TDMS paths such as "/", "/'g'" and "/'g'/'d'". Each test gets a fresh folder from the
 * constructor, and Dispose deletes it with everything in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NationalInstruments;
using RENDANOR.TDMS.Writer;
using RENDANOR.Tests;
using Xunit;

namespace RENDANOR.TDMS.Writer.Tests
{
    public class TdmsWriterTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tdmswriter_" + Guid.NewGuid().ToString("N"));

        public TdmsWriterTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// Creates the file with all three flags false. The scaling test passes true, true, false
        /// for a file that is saved as it goes.
        /// </summary>
        private TdmsWriter NewFile(string name)
        {
            var writer = new TdmsWriter();
            writer.CreateFile(Path.Combine(folder, name), false, false, false);
            return writer;
        }

        [Fact]
        public void CreatedFileHoldsPropertiesChannelsAndValues()
        {
            TdmsWriter writer = NewFile("a.tdms");
            writer.SetStandardFileProperties("N", "T", "A", "D");
            writer.CreateFileProperty("count", 7);
            writer.CreateFileProperty("stamp", new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
            writer.CreateChannelGroup("g", "group");
            writer.CreateChannelGroupProperty("g", "flag", true);
            // The last argument ends up as the channel's "unit_string" property, which the reader
            // checks as "V".
            writer.CreateChannel("g", "d", TdmsSupportedDataTypes.Double, "volts", "V");
            writer.CreateChannel("g", "i", TdmsSupportedDataTypes.Int16);
            writer.CreateChannel("g", "s", TdmsSupportedDataTypes.String);
            writer.CreateChannelProperty("g", "d", "gainText", "x2");
            writer.AppendDataToChannel("g", "d", new[] { 1.5, 2.5 }, TdmsSupportedDataTypes.Double);
            // A single value goes after the array, so the channel reads 1.5, 2.5, 3.5.
            writer.AppendDataToChannel("g", "d", 3.5, TdmsSupportedDataTypes.Double);
            writer.AppendDataToChannel("g", "i", new short[] { -3, 4 }, TdmsSupportedDataTypes.Int16);
            // The empty string in the middle is kept as its own value.
            writer.AppendDataToChannel("g", "s", new[] { "ab", "", "cde" }, TdmsSupportedDataTypes.String);
            // Read before SaveFile and CloseFile, while the file is still open.
            string path = writer.GetPath();
            writer.SaveFile();
            writer.CloseFile();

            var file = new TdmsReader(path);
            Assert.Equal("N", file.Property("/", "name"));
            Assert.Equal("D", file.Property("/", "description"));
            Assert.Equal(7, file.Property("/", "count"));
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), (DateTime)file.Property("/", "stamp"));
            Assert.Equal(true, file.Property("/'g'", "flag"));
            Assert.Equal("V", file.Property("/'g'/'d'", "unit_string"));
            Assert.Equal("x2", file.Property("/'g'/'d'", "gainText"));
            Assert.Equal(new object[] { 1.5, 2.5, 3.5 }, file.Values("g", "d"));
            Assert.Equal(new object[] { (short)-3, (short)4 }, file.Values("g", "i"));
            Assert.Equal(new object[] { "ab", "", "cde" }, file.Values("g", "s"));
        }

        [Fact]
        public void ScaledChannelWritesGainTimesRawPlusOffsetForOneFileOnly()
        {
            TdmsWriter writer = NewFile("scaled.tdms");
            writer.CreateChannelGroup("g");
            writer.CreateChannel("g", "c", TdmsSupportedDataTypes.Double);
            writer.AddScalingInformation("g", "c", new TdmsChannelScalingInformation(1, 0));
            // The second scaling replaces the first, so raw 3 and 4 become 2×3+1 = 7 and 2×4+1 =
            // 9.
            writer.AddScalingInformation("g", "c", new TdmsChannelScalingInformation(2, 1));
            writer.AppendDataToChannel("g", "c", new[] { 3.0, 4.0 }, TdmsSupportedDataTypes.Double);
            // Appending a single value to a scaled channel throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => writer.AppendDataToChannel("g", "c", 3.0, TdmsSupportedDataTypes.Double));
            string first = writer.GetPath();

            // The same writer moves on to a new file, and the test expects the first file complete
            // on disk.
            writer.CreateFile(Path.Combine(folder, "plain.tdms"), true, true, false);
            writer.CreateChannelGroup("g");
            writer.CreateChannel("g", "c", TdmsSupportedDataTypes.Double);
            // Scaling is not carried over, so 3.0 is written as is.
            writer.AppendDataToChannel("g", "c", new[] { 3.0 }, TdmsSupportedDataTypes.Double);
            string second = writer.GetPath();
            // AutoSave: the data is on disk before the file is closed.
            Assert.Equal(new object[] { 3.0 }, new TdmsReader(second).Values("g", "c"));
            writer.CloseFile();

            // Read only after the second file is closed, which shows that the first file's scaled
            // data survived the switch.
            Assert.Equal(new object[] { 7.0, 9.0 }, new TdmsReader(first).Values("g", "c"));
        }

        [Fact]
        public void WaveformsOfOneGroupLandInTheirChannels()
        {
            TdmsWriter writer = NewFile("wave.tdms");
            writer.CreateChannelGroup("g");
            writer.CreateChannelGroup("h");
            writer.CreateChannel("g", "a", TdmsSupportedDataTypes.Double);
            writer.CreateChannel("g", "b", TdmsSupportedDataTypes.Int16);
            writer.CreateChannel("h", "c", TdmsSupportedDataTypes.Double);
            writer.AddScalingInformation("g", "a", new TdmsChannelScalingInformation(10, 0));
            // One list covers two groups. Each waveform is written into its own channel, and
            // channel "a" applies its gain of 10.
            writer.AppendWaveforms<short>(new List<Waveform>
            {
                new Waveform("g", "b", new short[] { 1, 2 }, TdmsSupportedDataTypes.Int16),
                new Waveform("h", "c", new short[] { 5 }, TdmsSupportedDataTypes.Int16),
                new Waveform("g", "a", new short[] { 3, 4 }, TdmsSupportedDataTypes.Int16),
            });
            // Builds a waveform for h/c that is appended after the 5 from the list, so the channel
            // reads 5.0, 6.0.
            AnalogWaveform<double> wave = writer.GetAnalogWaveformWithScaling<double>("h", "c", new[] { 6.0 });
            writer.AppendAnalogWaveforms("h", new[] { "c" }, new[] { wave });
            writer.CreateTimestampChannel("h", "t");
            var time = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            // The timestamp channel takes a waveform of DateTimes and reads them back unchanged.
            writer.AppendAnalogWaveforms("h", new[] { "t" }, new[] { writer.GetTimestampWaveform(new[] { time, time.AddSeconds(1) }) });
            writer.CloseFile();

            var file = new TdmsReader(Path.Combine(folder, "wave.tdms"));
            Assert.Equal(new object[] { 30.0, 40.0 }, file.Values("g", "a"));
            Assert.Equal(new object[] { (short)1, (short)2 }, file.Values("g", "b"));
            Assert.Equal(new object[] { 5.0, 6.0 }, file.Values("h", "c"));
            Assert.Equal(new object[] { time, time.AddSeconds(1) }, file.Values("h", "t"));
        }

        [Fact]
        public void ReadsBackPropertiesAndData()
        {
            TdmsWriter writer = NewFile("read.tdms");
            writer.SetStandardFileProperties("N", "T", "A", "D");
            writer.CreateFileProperty("f", 1.25);
            writer.CreateChannelGroup("g");
            writer.CreateChannelGroupProperty("g", "p", "group value");
            writer.CreateChannel("g", "c", TdmsSupportedDataTypes.Int32);
            writer.CreateChannelProperty("g", "c", "q", (byte)9);
            writer.AppendDataToChannel("g", "c", new[] { 4, 5 }, TdmsSupportedDataTypes.Int32);

            writer.GetStandardFileProperties(out string name, out string title, out string author, out string description);
            Assert.Equal(new[] { "N", "T", "A", "D" }, new[] { name, title, author, description });
            // Empty group and channel names address the file-level property.
            Assert.True(writer.GetProperty("", "", "f", out double f));
            Assert.Equal(1.25, f);
            Assert.True(writer.GetProperty("g", "", "p", out string p));
            Assert.Equal("group value", p);
            Assert.True(writer.GetProperty("g", "c", "q", out byte q));
            Assert.Equal(9, q);
            // Asking for a byte property as int still returns true, but the value comes back as 0.
            Assert.True(writer.GetProperty("g", "c", "q", out int mismatched));
            Assert.Equal(0, mismatched);
            // An unknown property returns false instead of throwing.
            Assert.False(writer.GetProperty("", "", "missing", out string missing));
            Assert.Equal(new[] { 4, 5 }, writer.GetChannelData<int>("g", "c"));
            Assert.True(writer.ChannelExists("g", "c"));
            Assert.False(writer.ChannelExists("g", "x"));
            Assert.False(writer.ChannelGroupExists("x"));
            writer.CloseFile();
        }

        [Fact]
        public void RejectsUnsupportedPropertiesAndMissingChannels()
        {
            TdmsWriter writer = NewFile("errors.tdms");
            writer.CreateChannelGroup("g");
            // A decimal file property and a char group property are both refused with
            // NotSupportedException.
            Assert.Throws<NotSupportedException>(() => writer.CreateFileProperty("p", 1.5m));
            Assert.Throws<NotSupportedException>(() => writer.CreateChannelGroupProperty("g", "p", 'c'));
            // Appending to a channel that does not exist throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => writer.AppendDataToChannel("g", "missing", new[] { 1.0 }, TdmsSupportedDataTypes.Double));
            writer.CloseFile();
        }
    }
}
