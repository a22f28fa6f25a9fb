/*
 * Runs end-to-end tests against the MDF library through the Mdf fixture. The first test checks
 * version and licence queries and that a log sink receives only messages at or above its level
 * while it is registered. The second writes four records of six channels and reads them back
 * through group metadata, conversions and data pointers. The third covers error codes for missing,
 * foreign and invalid files, reading past the last record, and calls on disposed objects.
 */
using System.Linq;
using System.Text;
using Xunit;

namespace Vector.Mdf4LibDotNet.Tests
{
    public class WriteReadTests
    {
        [Fact]
        public void LibraryReportsVersionsNoLicenceAndLogsToSinks()
        {
            using (var mdf = new Mdf())
            {
                byte major = 0, minor = 0, revision = 0;
                // The version parts come back through the ref bytes while the same version is also
                // returned as a string.
                Assert.Equal("1.0.0", mdf.Manager.GetLibraryVersion(ref major, ref minor, ref revision));
                Assert.Equal(1, major);
                Assert.Equal((ushort)420, mdf.Manager.GetMaxSupportedMdfVersion(4));
                Assert.Equal(LicenseLevel.eInvalidLicense, mdf.Manager.GetLicenseLevel());
                Assert.Equal("", mdf.Manager.GetCustomerName());
                Assert.Equal("", mdf.Manager.GetSerialNumber());

                var warnings = new LogSink();
                // The sink is registered at eWarning, so the eInfo message below is expected to be
                // dropped and only error-level entries recorded.
                Assert.Equal(ErrorCode.eSuccess, mdf.Manager.RegisterLogSink(warnings, LogSinkLevel.eWarning));
                mdf.Manager.LogMessage(LogSinkLevel.eInfo, "info");
                mdf.Manager.LogMessage(LogSinkLevel.eError, "error");
                // Opening a missing file is expected to log an error to the registered sink as a
                // side effect.
                mdf.Manager.OpenFile(mdf["missing.mf4"]);
                Assert.Equal(ErrorCode.eSuccess, mdf.Manager.UnregisterLogSink(warnings));
                // A second unregister of the same sink reports eNotFound.
                Assert.Equal(ErrorCode.eNotFound, mdf.Manager.UnregisterLogSink(warnings));
                mdf.Manager.LogMessage(LogSinkLevel.eError, "after");
                // Exactly two entries: "info" falls below the sink's level and "after" is logged
                // once the sink is gone, so neither appears.
                Assert.Equal(new[] { "eError error", "eError File '" + mdf["missing.mf4"] + "' not found." }, warnings.Entries);
            }
        }

        [Fact]
        public void WrittenFileReadsBack()
        {
            using (var mdf = new Mdf())
            {
                using (IFile file = mdf.Create("data.mf4"))
                using (IFactory factory = file.GetFactory())
                {
                    IChannelGroup group = file.CreateChannelGroup("Engine", factory.CreateSourceInfo("ECU", "bus/ecu", SourceType.eSourceEcu, SourceBusType.eBusCAN, null), factory.CreateComment("engine data"));
                    // Byte offsets lay the record out without overlap: time 0–7 (64 bits), speed
                    // 8–9, temp 10, gear 11, raw 12–14 (24 bits) and the variable-length note at
                    // 15.
                    IChannel time = group.CreateMasterChannel("time", 0, 64, ChannelDataType.eReal_LE);
                    // Speed gets a linear conversion built from 2 and 10; the read-back values
                    // below match raw × 2 + 10, e.g. raw 100 gives 210.
                    IChannel speed = group.CreateDataChannel("speed", 8, 16, ChannelDataType.eInteger_Unsigned_LE, factory.CreateComment("<CNcomment><TX>rpm</TX></CNcomment>", true), factory.CreateUnit("1/min"), factory.CreateLinearConversion(2, 10, null), null, ChannelFlags.eFlagInvalBitValid, 0, 0);
                    IChannel temp = group.CreateDataChannel("temp", 10, 8, ChannelDataType.eInteger_Signed_LE, null, factory.CreateUnit("degC"), null);
                    // The table maps only 1 and 2; any other raw value falls back to "none".
                    IChannel gear = group.CreateDataChannel("gear", 11, 8, ChannelDataType.eInteger_Unsigned_LE, null, null, factory.CreateValue2TextConversion(new[] { new Value2Text(1, "first"), new Value2Text(2, "second") }, "none"));
                    IChannel raw = group.CreateDataChannel("raw", 12, 24, ChannelDataType.eByteArray);
                    IChannel text = group.CreateVLSDChannel("note", 15, ChannelDataType.eString_UTF8);
                    using (IDataWriter writer = group.CreateDataWriter())
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            writer.WriteRawValueDouble(time, i * 0.5);
                            writer.WriteRawValueInt64(speed, 100 * i);
                            // Only record 2 has speed's invalidation bit set, which the read-back
                            // expects as {false, false, true, false}.
                            writer.SetInvalBitState(speed, i == 2);
                            writer.WriteRawValueInt64(temp, -5 + i);
                            writer.WriteRawValueInt64(gear, i);
                            writer.WriteRawValueByteArray(raw, new byte[] { (byte)i, 0xAB, 0xCD });
                            // Record i gets a string of i 'x' characters, so record 0 stores an
                            // empty string.
                            writer.WriteRawValueByteArray(text, Encoding.UTF8.GetBytes(new string('x', i)));
                            Assert.Equal(ErrorCode.eSuccess, writer.WriteRecord());
                        }
                        Assert.Equal(4ul, writer.GetRecordCount());
                    }
                }

                using (IFile file = mdf.Manager.OpenFile(mdf["data.mf4"]))
                {
                    // OpenFile without a mode is expected to give a read-only file.
                    Assert.False(file.HasWriteAccess());
                    Assert.Equal(1ul, file.GetChannelGroupCount());
                    IChannelGroup group = file.GetChannelGroup(0);
                    Assert.Equal("Engine", group.GetAcquisitionName());
                    Assert.Equal("engine data", group.GetComment().GetText());
                    Assert.Equal(SourceBusType.eBusCAN, group.GetSourceInfo().GetBusType());
                    IChannelSet channels = group.GetChannelSet();
                    Assert.Equal(new[] { "time", "speed", "temp", "gear", "raw", "note" }, channels.AsArray().Select(c => c.GetName()));
                    Assert.Equal("time", group.GetMasterChannel().GetName());
                    Assert.Equal(5ul, group.GetChannelSet(ChannelFilterFlags.eExcludeMasterChannels).GetCount());
                    Assert.Equal("temp", channels.GetChannelByIndex(2).GetName());
                    Assert.Equal(1ul, channels.GetChannelSubSet("SPEED", null, ChannelSubSetFilterFlags.eIgnoreCase).GetCount());
                    IChannel speed = channels.GetChannelByName("speed");
                    Assert.Equal("rpm", speed.GetComment().GetPlainText());
                    Assert.Equal("1/min", speed.GetUnit(true).GetName());
                    // The parameters come back as {10, 2}, the reverse of the order passed to
                    // CreateLinearConversion.
                    Assert.Equal(new[] { 10.0, 2.0 }, speed.GetConversion().GetParameterValues());
                    Assert.Equal("Engine", speed.GetChannelGroup().GetAcquisitionName());
                    IChannel gear = channels.GetChannelByName("gear");
                    // The argument 10 is passed as a limit; the two entries written come back in
                    // order.
                    Assert.Equal(new[] { "first", "second" }, gear.GetConversion().GetTableEntriesValue2Text(10).Select(e => e.result));

                    IDataPointer pointer = group.CreateDataPointer();
                    long[] times = null;
                    double[] values = null;
                    Assert.Equal(ErrorCode.eSuccess, pointer.MultiReadTimeNsAndPhysValueDouble(speed, ref times, ref values, 10));
                    // Times 0, 0.5, 1.0 and 1.5 s from the master channel come back in
                    // nanoseconds, e.g. 0.5 s gives 500000000.
                    Assert.Equal(new long[] { 0, 500000000, 1000000000, 1500000000 }, times);
                    Assert.Equal(new[] { 10.0, 210.0, 410.0, 610.0 }, values);
                    // A pointer advances as it reads, so each full read below starts from a fresh
                    // pointer to see all four records from the start.
                    pointer = group.CreateDataPointer();
                    Assert.Equal(new[] { false, false, true, false }, pointer.MultiReadInvalBitState(speed, 10));
                    Assert.Equal(new long[] { -5, -4, -3, -2 }, group.CreateDataPointer().MultiReadRawValueInt64(channels.GetChannelByName("temp"), 10));
                    // Gear raw values 0 and 3 have no table entry and read as the default "none".
                    Assert.Equal(new[] { "none", "first", "second", "none" }, group.CreateDataPointer().MultiReadPhysValueString(gear, 10));
                    // Index 2 is record 2, whose first byte is the loop counter 2.
                    Assert.Equal(new byte[] { 2, 0xAB, 0xCD }, group.CreateDataPointer().MultiReadRawValueByteArray(channels.GetChannelByName("raw"), 10)[2]);
                    Assert.Equal(new[] { "", "x", "xx", "xxx" }, group.CreateDataPointer().MultiReadRawValueString(channels.GetChannelByName("note"), 10));
                    pointer = group.CreateDataPointer();
                    // This pointer is reused on purpose: two values, then the third (1.0), then a
                    // single read returning the fourth (1.5) show that reads continue where the
                    // previous one stopped.
                    Assert.Equal(new[] { 0.0, 0.5 }, pointer.MultiReadRawValueDouble(channels.GetChannelByName("time"), 2));
                    Assert.Equal(new[] { 1.0 }, pointer.MultiReadRawValueDouble(channels.GetChannelByName("time"), 1));
                    Assert.Equal(1.5, pointer.ReadRawValueDouble(channels.GetChannelByName("time")));
                }
            }
        }

        [Fact]
        public void ClosedObjectsForeignFilesAndTheEndOfDataAreReported()
        {
            using (var mdf = new Mdf())
            {
                // The file starts with MDF header text but is not otherwise a valid file, so
                // opening it gives eInvalidFileFormat rather than eFileNotFound.
                System.IO.File.WriteAllText(mdf["foreign.mf4"], "MDF     4.10");
                ErrorCode errorCode = ErrorCode.eSuccess;
                Assert.Null(mdf.Manager.OpenFile(mdf["missing.mf4"], ref errorCode, OpenFileMode.eReadShare, true));
                Assert.Equal(ErrorCode.eFileNotFound, errorCode);
                Assert.Null(mdf.Manager.OpenFile(mdf["foreign.mf4"], ref errorCode, OpenFileMode.eReadShare, true));
                Assert.Equal(ErrorCode.eInvalidFileFormat, errorCode);
                // Version 300 is rejected with eInvalidArgument.
                mdf.Manager.CreateFile(mdf["bad.mf4"], 300, ref errorCode, 0u, true, null);
                Assert.Equal(ErrorCode.eInvalidArgument, errorCode);

                // Not wrapped in using, because the test disposes the file by hand further down to
                // check calls on a closed file.
                IFile file = mdf.Create("one.mf4");
                IChannelGroup group = file.CreateChannelGroup("G", null, null);
                IChannel value = group.CreateDataChannel("v", 0);
                using (IDataWriter writer = group.CreateDataWriter())
                {
                    writer.WriteRawValueDouble(value, 1.5);
                    writer.WriteRecord();
                }
                IDataPointer pointer = group.CreateDataPointer();
                double[] values = null;
                uint read = 0;
                // Five values are requested but only one record exists, so read reports 1 and the
                // call still succeeds.
                Assert.Equal(ErrorCode.eSuccess, pointer.MultiReadPhysValueDouble(value, ref values, 5, ref read, 1));
                Assert.Equal(1u, read);
                // Once the last record has been read, a further call returns eNoMoreRecords, and
                // so does the single-value read after it.
                Assert.Equal(ErrorCode.eNoMoreRecords, pointer.MultiReadPhysValueDouble(value, ref values, 5, ref read, 1));
                double single = 0;
                bool valid = false;
                Assert.Equal(ErrorCode.eNoMoreRecords, pointer.ReadPhysValueDouble(value, ref single, ref valid));
                // An empty channel name is expected to yield null instead of a channel.
                Assert.Null(group.CreateDataChannel("", 8));

                file.Dispose();
                // Resetting errorCode before each call ensures the asserted eAlreadyClosed was set
                // by that call and not left over from earlier.
                errorCode = ErrorCode.eSuccess;
                // A closed file answers with 0 and reports the reason only through errorCode.
                Assert.Equal(0ul, file.GetChannelGroupCount(ref errorCode));
                Assert.Equal(ErrorCode.eAlreadyClosed, errorCode);
                value.Dispose();
                // The overload without an error code returns null on a disposed channel.
                Assert.Null(value.GetName());
                errorCode = ErrorCode.eSuccess;
                value.GetName(ref errorCode);
                Assert.Equal(ErrorCode.eAlreadyClosed, errorCode);
                pointer.Dispose();
                // A disposed pointer reports eAlreadyClosed directly as its return value.
                Assert.Equal(ErrorCode.eAlreadyClosed, pointer.ReadPhysValueDouble(value, ref single, ref valid));
            }
        }
    }
}
