/*
 * Exercises file-level jobs: a group data pointer walking several channel groups on one merged
 * time line, creation errors, file size estimates, and validating, finalizing and sorting files on
 * disk. The Group helper writes a fixed layout, a time master plus a value of ten times that time.
 * Every expected value below follows from the times passed in. Progress collects the reports it
 * receives and can be set to cancel, which the last test uses to check the exact sequence of
 * reports.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Vector.Mdf4LibDotNet.Tests
{
    public class FileJobTests
    {
        /// <summary>
        /// A group with a master channel in seconds and a value channel, one record per time.
        /// </summary>
        private static IChannelGroup Group(IFile file, string name, double[] times, uint writeBuffer = 0, string comment = null)
        {
            IChannelGroup group = file.CreateChannelGroup(name, null, null);
            // The master takes bytes 0 to 7 and the value bytes 8 to 15, both 64-bit reals.
            IChannel time = group.CreateMasterChannel("t", 0, 64, ChannelDataType.eReal_LE);
            IChannel value = group.CreateDataChannel(name + ".v", 8, 64, ChannelDataType.eReal_LE, comment == null ? null : file.GetFactory().CreateComment(comment, true));
            using (IDataWriter writer = group.CreateDataWriter(writeBuffer, ZipTypeAndLevel.eNoCompression))
            {
                foreach (double t in times)
                {
                    writer.WriteRawValueDouble(time, t);
                    // Value is ten times time, so t = 1.4 reads back as 14.
                    writer.WriteRawValueDouble(value, t * 10);
                    writer.WriteRecord();
                }
            }
            return group;
        }

        [Fact]
        public void GroupDataPointerStepsThroughTheMergedTimeLine()
        {
            using (var mdf = new Mdf())
            using (IFile file = mdf.Create("sync.mf4"))
            {
                IChannelGroup a = Group(file, "A", new[] { 0.0, 1.0, 2.0 });
                IChannelGroup b = Group(file, "B", new[] { 0.4, 1.4 });
                IChannel va = a.GetChannelSet().GetChannelByIndex(1), vb = b.GetChannelSet().GetChannelByIndex(1);
                IGroupDataPointer pointer = file.CreateGroupDataPointer();
                Assert.Equal(0, pointer.AddChannelGroup(a));
                // The second argument shifts B by 100,000,000 ns, placing its records at 0.5 s and
                // 1.5 s on the merged line.
                Assert.Equal(1, pointer.AddChannelGroup(b, 100000000));
                Assert.Equal(2ul, pointer.GetChannelGroupCount());
                Assert.Equal("B", pointer.GetChannelGroup(1).GetAcquisitionName());
                Assert.Equal(ErrorCode.eSuccess, pointer.SeekFirst());
                // Merged times 0, 0.5, 1.0, 1.5 and 2.0 give five records.
                Assert.Equal(5ul, pointer.GetRecordCount());
                Assert.Equal(2ul, pointer.GetRecordCount(1));
                Assert.Equal(0L, pointer.GetTimeNs());
                Assert.Equal(500000000L, pointer.GetNextTimeNs());
                // At time 0, B has not reached its first record, so its position is -1.
                Assert.Equal(-1L, pointer.GetPos(1));
                Assert.Equal(ErrorCode.eSuccess, pointer.Inc(1));
                Assert.Equal(0.5, pointer.GetTimeSec());
                Assert.Equal(new long[] { 1, 0, 0 }, new[] { pointer.GetPos(), pointer.GetPos(0), pointer.GetPos(1) });
                // The value comes from B's own time 0.4, so it reads 4, not 5.
                Assert.Equal(4.0, pointer.ReadPhysValueDouble(vb, ValueAccessMode.eGetCurrent));
                // A's next record is at 1.0, giving 10.
                Assert.Equal(10.0, pointer.ReadPhysValueDouble(va, ValueAccessMode.eGetNext));
                // Halfway between A's value 0 at t = 0 and value 10 at t = 1 gives 5.
                Assert.Equal(5.0, pointer.ReadPhysValueDouble(va, ValueAccessMode.eGetInterpolated));
                // One second on from 0.5 is 1.5, where A is at its 1.0 record and B at its second
                // record.
                Assert.Equal(ErrorCode.eSuccess, pointer.IncTimeSec(1.0));
                Assert.Equal(1.5, pointer.GetTimeSec());
                Assert.Equal(new long[] { 1, 1 }, new[] { pointer.GetPos(0), pointer.GetPos(1) });
                Assert.Equal(2.0, pointer.GetNextTimeSec(0));
                // At position 3 only one record remains, so stepping five fails.
                Assert.Equal(ErrorCode.eNoMoreRecords, pointer.Inc(5));
                ErrorCode errorCode = ErrorCode.eSuccess;
                // Index 7 is out of range for two groups.
                pointer.GetPos(ref errorCode, 7);
                Assert.Equal(ErrorCode.eIndexOutOfRange, errorCode);
            }
        }

        [Fact]
        public void SteppingByTimeShorterThanTheRecordGapEndsAtTheEndOfTheFile()
        {
            using (var mdf = new Mdf())
            using (IFile file = mdf.Create("step.mf4"))
            {
                IGroupDataPointer pointer = file.CreateGroupDataPointer();
                pointer.AddChannelGroup(Group(file, "G", new[] { 0.0, 0.5, 1.0, 1.5 }));
                Assert.Equal(ErrorCode.eSuccess, pointer.SeekFirst());
                var times = new System.Collections.Generic.List<double> { pointer.GetTimeSec() };
                // Each 0.2 s step still moves to the next record rather than an empty time; the
                // count cap stops the loop if stepping never fails.
                while (pointer.IncTimeSec(0.2) == ErrorCode.eSuccess && times.Count < 10)
                {
                    times.Add(pointer.GetTimeSec());
                }
                // After 1.5 the next step fails, so each record time appears once.
                Assert.Equal(new[] { 0.0, 0.5, 1.0, 1.5 }, times);
            }
        }

        [Fact]
        public void CreatingAFileInAMissingFolderAnswersAnErrorCode()
        {
            using (var mdf = new Mdf())
            {
                ErrorCode errorCode = ErrorCode.eSuccess;
                // The folder does not exist, so no file object is returned and the code reports
                // the failed write.
                IFile file = mdf.Manager.CreateFile(mdf["missing/x.mf4"], 410, ref errorCode, 0u, true, "tests");
                Assert.Null(file);
                Assert.Equal(ErrorCode.eNoWriteAccess, errorCode);
            }
        }

        [Fact]
        public void EstimatedFileSizeGrowsWithTheRecords()
        {
            using (var mdf = new Mdf())
            using (IFile file = mdf.Create("size.mf4"))
            {
                IFileSizeObserver observer = file.GetFileSizeObserver();
                // The estimate before any group is written serves as the baseline.
                ulong empty = observer.GetEstimatedFileSize();
                Group(file, "G", new[] { 0.0 });
                ulong one = observer.GetEstimatedFileSize();
                Group(file, "H", Enumerable.Range(0, 100).Select(i => (double)i).ToArray());
                // Each group that writes records must raise the estimate.
                Assert.True(empty < one && one < observer.GetEstimatedFileSize());
                // The observer hands back the file it watches, still writable.
                using (IFile same = observer.GetFile())
                {
                    Assert.True(same.HasWriteAccess());
                }
            }
        }

        [Fact]
        public void SortFinalizeAndValidateWorkOnFilesOnDisk()
        {
            using (var mdf = new Mdf())
            {
                var progress = new Progress();
                IFile file = mdf.Create("raw.mf4");
                // Times are out of order, and the comment leaves TX unclosed; validation below
                // catches both.
                Group(file, "G", new[] { 2.0, 0.0, 1.0 }, 1, "<CNcomment><TX>unclosed</CNcomment>");
                Group(file, "Empty", new double[0]);
                // Copying before Dispose captures an unfinalized snapshot in open.mf4.
                File.Copy(mdf["raw.mf4"], mdf["open.mf4"]);
                file.Dispose();

                Assert.Equal(ErrorCode.eValidationFailed, mdf.Manager.ValidateFile(mdf["open.mf4"], ValidateFileOptionFlags.eCheckUnfinalized | ValidateFileOptionFlags.eCheckXmlFragments | ValidateFileOptionFlags.eReportWarnings, progress, progress));
                // The expected order is header, group G, group Empty, channel G.v, then the final
                // result.
                Assert.Equal(new[] { "init", "error HD: The file is not finalized.", "error CG G: Records are out of time order.", "warning CG Empty: The group has no records.", "error CN G.v: The XML comment is malformed.", "finish eValidationFailed" }, progress.Calls);
                // Finalizing writes a new file and leaves open.mf4 in place.
                Assert.Equal(ErrorCode.eSuccess, mdf.Manager.FinalizeFile(mdf["open.mf4"], mdf["final.mf4"], FinalizeFileOptionFlags.eFinalizeFileOptionUnspecified));
                progress.Calls.Clear();
                mdf.Manager.ValidateFile(mdf["final.mf4"], ValidateFileOptionFlags.eCheckUnfinalized, progress, null);
                // Only the unfinalized check was requested, yet the out-of-order error is still
                // reported; the XML and empty-group messages need their own flags.
                Assert.Equal(new[] { "error CG G: Records are out of time order." }, progress.Calls);

                // Test sort mode reports success without writing the destination.
                Assert.Equal(ErrorCode.eSuccess, mdf.Manager.SortFile(mdf["raw.mf4"], mdf["sorted.mf4"], SortFileOptionFlags.eTestSortMode));
                Assert.False(File.Exists(mdf["sorted.mf4"]));
                Assert.Equal(ErrorCode.eSuccess, mdf.Manager.SortFile(mdf["raw.mf4"], mdf["sorted.mf4"]));
                // Sorting again to an existing path is refused unless overwrite is requested.
                Assert.Equal(ErrorCode.eFileExists, mdf.Manager.SortFile(mdf["raw.mf4"], mdf["sorted.mf4"]));
                Assert.Equal(ErrorCode.eSuccess, mdf.Manager.SortFile(mdf["raw.mf4"], mdf["sorted.mf4"], SortFileOptionFlags.eOverwriteDestinationFile));
                using (IFile sorted = mdf.Manager.OpenFile(mdf["sorted.mf4"]))
                {
                    Assert.True(sorted.IsSorted());
                    // Sorted by time 0, 1, 2, the values read back as 0, 10, 20.
                    Assert.Equal(new[] { 0.0, 10.0, 20.0 }, sorted.GetChannelGroup(0).CreateDataPointer().MultiReadPhysValueDouble(sorted.GetChannelGroup(0).GetChannelSet().GetChannelByIndex(1), 10));
                }

                // With Cancel set, the job stops after init and reports eCanceled.
                progress.Cancel = true;
                progress.Calls.Clear();
                Assert.Equal(ErrorCode.eCanceled, mdf.Manager.SortFile(mdf["raw.mf4"], mdf["canceled.mf4"], 0u, progress));
                Assert.Equal(new[] { "init", "finish eCanceled" }, progress.Calls);
                Assert.Equal(ErrorCode.eFileNotFound, mdf.Manager.FinalizeFile(mdf["missing.mf4"], null, FinalizeFileOptionFlags.eFinalizeFileOptionUnspecified));
            }
        }
    }
}
