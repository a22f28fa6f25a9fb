/*
 * Creates an MDF4 file through the wrapper, writes five records of a time master channel and a
 * scaled voltage channel, then reopens the same path and prints the voltage samples with their
 * timestamps. Both phases share one VMdf4Lib and one file manager. The using blocks for the
 * writer, the factory and the created file all end before OpenFile is called, so everything used
 * for writing is disposed before the path is read again.
 */
using System;
using Vector.Mdf4LibDotNet;

namespace RENDANOR.Examples
{
    /// <summary>
    /// Writes a file with one channel group and two channels through the MDF4 wrapper, reopens it
    /// and prints the values read back.
    /// </summary>
    public static class MdfExample
    {
        public static void Run(string path)
        {
            using (var library = new VMdf4Lib())
            using (IFileManager manager = library.GetFileManager())
            {
                // Starts at eSuccess and is passed by ref to CreateFile, which leaves its result
                // here; it is printed both on failure and after writing.
                ErrorCode errorCode = ErrorCode.eSuccess;
                IFile created = manager.CreateFile(path, 410, ref errorCode, 0u, true, "RENDANOR.Examples");
                // A null file means creation failed, so the method prints the error code and
                // returns before anything is written or read.
                if (created == null)
                {
                    Console.WriteLine("not created: " + path + " (" + errorCode + ")");
                    return;
                }
                using (IFile file = created)
                using (IFactory factory = file.GetFactory())
                {
                    IChannelGroup group = file.CreateChannelGroup("Supply", null, factory.CreateComment("example"));
                    // The master channel takes bytes 0 to 7 (64 bits from byte 0), and the voltage
                    // channel starts at byte 8, so the two channels do not overlap in a record.
                    IChannel time = group.CreateMasterChannel("time", 0, 64, ChannelDataType.eReal_LE);
                    // The voltage is stored as 16 unsigned raw bits, and the unit and linear
                    // conversion attached here turn raw counts into physical volts when read.
                    IChannel voltage = group.CreateDataChannel("voltage", 8, 16, ChannelDataType.eInteger_Unsigned_LE, null, factory.CreateUnit("V"), factory.CreateLinearConversion(0.01, 0, null));
                    using (IDataWriter writer = group.CreateDataWriter())
                    {
                        // Writes five records: times 0.0, 0.1, 0.2, 0.3 and 0.4 paired with raw
                        // values 1200 to 1204.
                        for (int i = 0; i < 5; i++)
                        {
                            writer.WriteRawValueDouble(time, i * 0.1);
                            writer.WriteRawValueInt64(voltage, 1200 + i);
                            // Each record is closed only after both channel values are set, so
                            // every record holds one time and one voltage.
                            writer.WriteRecord();
                        }
                    }
                    Console.WriteLine("written: " + path + " (" + errorCode + ")");
                }

                using (IFile file = manager.OpenFile(path))
                {
                    // Index 0 is the only channel group this method writes.
                    IChannelGroup group = file.GetChannelGroup(0);
                    IChannel voltage = group.GetChannelSet().GetChannelByName("voltage");
                    // Both arrays start null and are filled by the read call through ref;
                    // values.Length then bounds the print loop, and times is indexed in step with
                    // it.
                    long[] times = null;
                    double[] values = null;
                    group.CreateDataPointer().MultiReadTimeNsAndPhysValueDouble(voltage, ref times, ref values, 100);
                    Console.WriteLine("group " + group.GetAcquisitionName() + ", channel " + voltage.GetName() + " [" + voltage.GetUnit(true).GetName() + "]");
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Times come back in nanoseconds, so dividing by 1e9 gives seconds:
                        // 100000000 ns prints as 0.1 s.
                        Console.WriteLine("  t = " + times[i] / 1e9 + " s: " + values[i]);
                    }
                }
            }
        }
    }
}
