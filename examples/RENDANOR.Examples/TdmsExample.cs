/*
 * Builds a TDMS file in memory through one TdmsWriter, reads some of it back, and only then saves
 * and closes it. The calls follow the file's structure: the file first, then the group, then the
 * channels in that group, and only then a channel property, the scaling and the data, each
 * addressed by group and channel name. The read-back calls come before SaveFile and CloseFile, so
 * they see the writer's state while the file is still open.
 */
using System;
using RENDANOR.TDMS.Writer;

namespace RENDANOR.Examples
{
    /// <summary>
    /// Writes a small TDMS file through TdmsWriter and prints what it reads back.
    /// </summary>
    public static class TdmsExample
    {
        public static void Run(string path)
        {
            var writer = new TdmsWriter();
            writer.CreateFile(path, false, false, false);
            writer.SetStandardFileProperties("example", "TdmsWriter example", Environment.UserName, "two channels and a scaled one");
            // Channels below name this group, so it has to exist before any of them are created.
            writer.CreateChannelGroup("Measurements", "example group");
            writer.CreateChannel("Measurements", "Voltage", TdmsSupportedDataTypes.Double, "supply", "V");
            // Counter is Int32, so its data is appended as an int array and read back with
            // GetChannelData<int>. Voltage and Current use double to match their type.
            writer.CreateChannel("Measurements", "Counter", TdmsSupportedDataTypes.Int32);
            writer.CreateChannel("Measurements", "Current", TdmsSupportedDataTypes.Double, "scaled 0.5 * raw + 1", "A");
            writer.CreateChannelProperty("Measurements", "Voltage", "Sensor", "PT-12");
            // Only Current gets scaling; Voltage and Counter keep their raw values.
            writer.AddScalingInformation("Measurements", "Current", new TdmsChannelScalingInformation(0.5, 1));
            writer.AppendDataToChannel("Measurements", "Voltage", new[] { 11.9, 12.0, 12.1 }, TdmsSupportedDataTypes.Double);
            writer.AppendDataToChannel("Measurements", "Counter", new[] { 1, 2, 3 }, TdmsSupportedDataTypes.Int32);
            writer.AppendDataToChannel("Measurements", "Current", new[] { 2.0, 4.0, 6.0 }, TdmsSupportedDataTypes.Double);

            // Reads back the "Sensor" property set on Voltage above into sensor, which is printed
            // with the Voltage values.
            writer.GetProperty("Measurements", "Voltage", "Sensor", out string sensor);
            Console.WriteLine($"file:    {writer.GetPath()}");
            Console.WriteLine($"Voltage: {string.Join(", ", writer.GetChannelData<double>("Measurements", "Voltage"))} (Sensor {sensor})");
            Console.WriteLine($"Counter: {string.Join(", ", writer.GetChannelData<int>("Measurements", "Counter"))}");
            // The raw values written are printed next to what GetChannelData returns, so the
            // output shows whether the scaling was applied on read.
            Console.WriteLine($"Current: {string.Join(", ", writer.GetChannelData<double>("Measurements", "Current"))} (raw 2, 4, 6)");
            // Saving comes after all reads, and closing comes last.
            writer.SaveFile();
            writer.CloseFile();
        }
    }
}
