/*
 * Round-trips file-level content through create, close and reopen. This covers events and their
 * scopes, external and embedded attachments with checksums, XML comments with fields and nodes,
 * the header's standard comment fields, the history log, start time, format info and a channel's
 * array metadata. Each test writes through one IFile, lets its using block close it, then reopens
 * the path through mdf.Manager.OpenFile and checks what was stored. A reopen with no mode is
 * expected to be read-only, as the eNoWriteAccess check in the comment test confirms.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Xunit;

namespace Vector.Mdf4LibDotNet.Tests
{
    public class FileContentTests
    {
        [Fact]
        public void EventsAreCreatedAndFoundOnFileGroupAndChannel()
        {
            using (var mdf = new Mdf())
            {
                using (IFile file = mdf.Create("events.mf4"))
                {
                    // The channel gives the later scope checks a group and channel to test
                    // against.
                    file.CreateChannelGroup("G", null, null).CreateDataChannel("c", 0);
                    file.CreateEventW(EventType.eMarker, EventCause.eCauseUser, "start", 1.5, file.GetFactory().CreateComment("begin"));
                    // This overload takes a sync base value and a factor; the stored sync value is
                    // their product, 250 × 0.01 = 2.5.
                    file.CreateEventW(EventType.eTrigger, EventCause.eCauseTool, "trigger", 250, 0.01, SyncType.eTimeSync, null);
                }
                using (IFile file = mdf.Manager.OpenFile(mdf["events.mf4"]))
                {
                    IEventSet events = file.GetEventSet();
                    Assert.Equal(2ul, events.GetCount());
                    Assert.Equal(new[] { "start", "trigger" }, events.AsArray().Select(e => e.GetName()));
                    // Finds the event by name through a subset rather than by position.
                    IEvent trigger = events.GetEventSubSet("trigger").GetEventByIndex(0);
                    Assert.Equal(2.5, trigger.GetSyncValue());
                    // Only two events exist, so index 5 gives null instead of throwing.
                    Assert.Null(events.GetEventByIndex(5));
                    IChannelGroup group = file.GetChannelGroup(0);
                    IChannel channel = group.GetChannelSet().GetChannelByIndex(0);
                    // Neither event was given a scope list, yet both are counted for the group and
                    // the channel.
                    Assert.Equal(2ul, group.GetEventSet().GetCount());
                    Assert.Equal(2ul, channel.GetEventSet().GetCount());
                    IEvent start = events.GetEventByIndex(0);
                    Assert.Equal("begin", start.GetComment().GetText());
                    Assert.Null(start.GetRangeEvent());
                    Assert.Null(start.GetParentEvent());
                    Assert.Equal(0u, start.GetScopeListCount());
                    // An empty scope list still places the event in scope of this channel.
                    Assert.True(start.IsInScope(channel));
                    // Neither interval was set, so their sum is zero.
                    Assert.Equal(0.0, start.GetPreTrigInterval() + start.GetPostTrigInterval());
                    // The event's creator info is expected to carry the same tool name the history
                    // and format checks read.
                    Assert.Equal("tests", start.GetCreatorInfo().GetToolName());
                    Assert.Equal(0ul, start.GetAttachmentCount());
                    // With no attachments, the list is null rather than an empty array.
                    Assert.Null(start.GetAttachmentList());
                }
            }
        }

        [Fact]
        public void AttachmentsAreReferencedOrEmbeddedAndReadBack()
        {
            using (var mdf = new Mdf())
            {
                // 3000 bytes repeating 0 to 6, a pattern that compresses well, so the compressed
                // copy is expected to be smaller.
                byte[] data = Enumerable.Range(0, 3000).Select(i => (byte)(i % 7)).ToArray();
                File.WriteAllBytes(mdf["setup.bin"], data);
                // One progress object is shared by both calls that accept it.
                var progress = new Progress();
                using (IFile file = mdf.Create("attachments.mf4"))
                {
                    // References the file on disk by path instead of storing its bytes inside the
                    // file.
                    Assert.NotNull(file.CreateAttachment(mdf["setup.bin"], "application/octet-stream", null, false, 0, true, progress));
                    // Embeds the same 3000 bytes compressed at level 6.
                    file.CreateEmbeddedAttachment(data, "application/x-data", file.GetFactory().CreateComment("packed"), 6, true, progress);
                    // A small embedded attachment made through the shortest overload; later it is
                    // expected to have no stored checksum.
                    file.CreateEmbeddedAttachment(new byte[] { 1, 2, 3 }, "application/x-small", null, 0);
                    ErrorCode errorCode = ErrorCode.eSuccess;
                    // A missing source gives null and reports eFileNotFound through the ref code.
                    Assert.Null(file.CreateAttachment(mdf["missing.bin"], null, null, true, 0, false, null, ref errorCode));
                    Assert.Equal(ErrorCode.eFileNotFound, errorCode);
                }
                // Distinct folds the two calls' reports together, so both must have reported only
                // init and a successful finish.
                Assert.Equal(new[] { "init", "finish eSuccess" }, progress.Calls.Distinct());

                using (IFile file = mdf.Manager.OpenFile(mdf["attachments.mf4"]))
                {
                    // Both the external and the compressed attachment must match this checksum of
                    // the source bytes.
                    byte[] md5 = MD5.Create().ComputeHash(data);
                    IAttachment[] attachments = file.GetAttachmentList();
                    Assert.Equal(3, attachments.Length);
                    // Types come back in creation order.
                    Assert.Equal("eAttachmentExternal eAttachmentEmbeddedCompressed eAttachmentEmbedded", string.Join(" ", attachments.Select(a => a.GetType())));
                    Assert.Equal("setup.bin", attachments[0].GetFileName());
                    Assert.Equal(mdf["setup.bin"], attachments[0].GetFilePath());
                    // ReadData takes a count then an offset: (50, 100) returns bytes 100 through
                    // 149.
                    Assert.Equal(data.Skip(100).Take(50), attachments[0].ReadData(50, 100));
                    Assert.Equal(md5, attachments[0].ReadCheckSumMD5());
                    Assert.Equal("packed", attachments[1].GetComment().GetText());
                    Assert.Equal("application/x-data", attachments[1].GetMimeType());
                    // A size from 1 to 2999 means data was stored and it is smaller than the 3000
                    // source bytes.
                    Assert.InRange(attachments[1].GetEmbeddedSize(), 1ul, 2999ul);
                    // Reading a compressed attachment returns the uncompressed bytes.
                    Assert.Equal(data.Take(10), attachments[1].ReadData(10, 0));
                    // The checksum is computed over the uncompressed content, so it matches the
                    // source's MD5.
                    Assert.Equal(md5, attachments[1].CalculateCheckSumMD5(null));
                    Assert.Null(attachments[2].ReadCheckSumMD5());
                    Assert.Equal(3ul, attachments[2].GetEmbeddedSize());
                    Assert.Equal("tests", attachments[2].GetCreatorInfo().GetToolName());
                    // The file has no channels and three attachments: 0 + 3 − 3 = 0.
                    Assert.Equal(0ul, file.GetChannelSet().GetCount() + file.GetAttachmentCount() - 3);
                }
            }
        }

        [Fact]
        public void CommentsKeepTextFieldsAndNodesAndTheHeaderItsFields()
        {
            using (var mdf = new Mdf())
            {
                // Holds one field of each kind: a single value with unit, description and
                // language, a multi-value list, and a value nested inside a named tree.
                const string xml = "<CNcomment><TX>Coolant temperature</TX><common_properties>"
                    + "<e name=\"sensor\" unit=\"-\" desc=\"sensor type\" lang=\"en\">PT100</e>"
                    + "<list name=\"positions\"><li>inlet</li><li>outlet</li></list>"
                    + "<tree name=\"calibration\" desc=\"last calibration\" lang=\"de\"><e name=\"date\">2024-01-01</e></tree>"
                    + "</common_properties></CNcomment>";
                using (IFile file = mdf.Create("comments.mf4"))
                using (IFactory factory = file.GetFactory())
                {
                    // The text is kept verbatim as both text and XML, and its TX element becomes
                    // the plain text.
                    IComment comment = factory.CreateComment(xml, true);
                    Assert.Equal(xml, comment.GetText());
                    Assert.Equal(xml, comment.GetXml());
                    Assert.Equal("Coolant temperature", comment.GetPlainText());
                    ICommentField[] fields = comment.GetCommentFieldSet().AsArray();
                    // Fields are flattened in document order, so the date nested in the
                    // calibration tree comes third.
                    Assert.Equal(new[] { "sensor", "positions", "date" }, fields.Select(f => f.GetName()));
                    Assert.Equal(new object[] { "PT100", "-", "sensor type", "en" }, new object[] { fields[0].GetValue(), fields[0].GetUnit(), fields[0].GetDescription(), fields[0].GetLanguage() });
                    Assert.Equal(new[] { "inlet", "outlet" }, fields[1].GetValues());
                    Assert.Equal(CommentFieldType.eMultiValueField, fields[1].ToStruct().fieldType);
                    // A top-level field has no parent node; the nested date field's parent is the
                    // calibration tree, which itself sits at top level.
                    Assert.Null(fields[0].GetParentNode());
                    ICommentNode node = fields[2].GetParentNode();
                    Assert.Equal(new[] { "calibration", "last calibration", "de" }, new[] { node.GetName(), node.GetDescription(), node.GetLanguage() });
                    Assert.Equal("2024-01-01", node.GetCommentFieldSet().GetFieldByIndex(0).GetValue());
                    Assert.Null(node.GetParentNode());

                    // Built from plain text plus field properties, this comment gets generated
                    // XML.
                    IComment plain = factory.CreateComment("Pressure", false, CommentParentType.eParentChannel, new[] { new FieldProperties("range", "0..10", "bar", null, null, FieldDataType.eFieldDataTypeString) }, null, CommentMergeFlags.eKeepExstingInformation);
                    // The generated XML holds only the field name and value; the unit bar is still
                    // reported through the struct on the next line.
                    Assert.Equal("<CNcomment><TX>Pressure</TX><common_properties><e name=\"range\">0..10</e></common_properties></CNcomment>", plain.GetXml());
                    Assert.Equal("bar", plain.GetCommentFieldSet().AsArrayOfStructs()[0].unit);
                    Assert.Equal(CommentParentType.eParentChannel, plain.GetParentType());

                    // Sets the header comment, author, department, project and subject, plus one
                    // extra field rig=R7.
                    Assert.Equal(ErrorCode.eSuccess, file.SetCommentTextAndFields("endurance run", "Ann", "QA", "LTT", "pump", new[] { new FieldProperties("rig", "R7") }));
                }
                using (IFile file = mdf.Manager.OpenFile(mdf["comments.mf4"]))
                {
                    Assert.Equal(new[] { "Ann", "QA", "LTT", "pump" }, new[] { file.GetAuthor(), file.GetDepartment(), file.GetProject(), file.GetSubject() });
                    Assert.Equal("endurance run", file.GetPlainCommentText());
                    Assert.Equal(1ul, file.GetAdditionalCommentFieldCount());
                    Assert.Equal("rig=R7", file.GetAdditionalCommentFieldName(0) + "=" + file.GetAdditionalCommentFieldValue(0));
                    // Department is a standard field, so it is read by type and is not among the
                    // additional fields, which hold only rig.
                    Assert.Equal("QA", file.GetStandardCommentFieldProperties(StandardFieldType.eDepartment).values[0]);
                    Assert.Equal("R7", file.GetAdditionalCommentFieldPropertiesList()[0].values[0]);
                    Assert.Equal("tests", file.GetComment().GetCommentFieldSet().GetFieldByIndex(0).GetCreatorInfo().GetToolName());
                    // The file was reopened without a write mode, so changing the header comment
                    // is refused.
                    Assert.Equal(ErrorCode.eNoWriteAccess, file.SetCommentTextAndFields("x", null, null, null, null, null));
                }
            }
        }

        [Fact]
        public void HistoryStartTimeFormatAndArraysAreKept()
        {
            using (var mdf = new Mdf())
            {
                // Starting the window one second early keeps the range check valid if the stored
                // start time is truncated.
                DateTime before = DateTime.UtcNow.AddSeconds(-1);
                using (IFile file = mdf.Create("history.mf4"))
                {
                    IChannel channel = file.CreateChannelGroup("G", null, null).CreateDataChannel("matrix", 0, 8, ChannelDataType.eInteger_Unsigned_LE);
                    // Zero dimensions with an empty size list are rejected.
                    Assert.Equal(ErrorCode.eInvalidArgument, channel.ConvertToArray(0, new ulong[0]));
                    // Turns the scalar channel into a 2 × 3 value array.
                    Assert.Equal(ErrorCode.eSuccess, channel.ConvertToArray(2, new ulong[] { 2, 3 }));
                }
                // Opening for exclusive write adds a second history entry after the one from
                // creation.
                using (IFile file = mdf.Manager.OpenFile(mdf["history.mf4"], OpenFileMode.eReadWriteExclusive))
                {
                    Assert.Equal(2ul, file.GetFileHistoryLogCount());
                    ICreatorInfo created = file.GetCreatorInfo();
                    // The creation entry records the tool and the current operating-system user.
                    Assert.Equal(new[] { "tests", "MDF4Lib stand-in", "1.0.0", Environment.UserName, "created" }, new[] { created.GetToolName(), created.GetVendorName(), created.GetToolVersion(), created.GetUserName(), created.GetComment().GetText() });
                    Assert.Equal("opened for writing", file.GetFileHistoryLogList()[1].GetComment().GetText());

                    ITimeStamp start = file.GetStartTime();
                    // GetTimeStampNs(false) is read as UTC nanoseconds since 1970. Dividing by 100
                    // gives ticks, so 1,000,000,000 ns becomes 10,000,000 ticks, one second.
                    DateTime utc = new DateTime(1970, 1, 1).AddTicks((long)(start.GetTimeStampNs(false) / 100));
                    Assert.InRange(utc, before, DateTime.UtcNow);
                    uint year = 0, month = 0, day = 0, hour = 0, minute = 0, second = 0, ns = 0;
                    Assert.Equal(ErrorCode.eSuccess, start.GetTimeParts(false, ref year, ref month, ref day, ref hour, ref minute, ref second, ref ns));
                    // Only year to hour are compared; minutes and below are left out.
                    Assert.Equal(new uint[] { (uint)utc.Year, (uint)utc.Month, (uint)utc.Day, (uint)utc.Hour }, new[] { year, month, day, hour });
                    // These arguments are expected to give three fractional digits and a +00:00
                    // offset.
                    Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} \+00:00$", start.GetTimeString(false, true, true, 3));
                    // Local time adds the zone and daylight offsets, given in minutes, times
                    // 60,000,000,000 ns. A 60-minute zone offset would add 3,600,000,000,000 ns.
                    Assert.Equal((long)start.GetTimeStampNs(false) + (start.GetTimeZoneOffset() + start.GetDaylightSavingTimeOffset()) * 60000000000L, (long)start.GetTimeStampNs(true));
                    Assert.Equal(TimeFlags.eFlagOffsetsValid, start.GetFlags());
                    Assert.False(start.IsLocalTime());
                    Assert.True(start.AreOffsetsValid());

                    IFormatInfo format = file.GetFormatInfo();
                    // Version number 410 is reported as the string 4.10.
                    Assert.Equal(new object[] { (ushort)410, "4.10", "tests" }, new object[] { format.GetVersionNumber(), format.GetVersionString(), format.GetProgramIdentifier() });

                    IChannel matrix = file.GetChannelGroup(0).GetChannelSet().GetChannelByIndex(0);
                    Assert.Equal(CompositionType.eCompositionArray, matrix.GetCompositionType());
                    IArrayInfo array = matrix.GetArrayInfo();
                    Assert.Equal(ArrayType.eIsValueArray, array.GetType());
                    Assert.Equal((ushort)2, array.GetDimCount());
                    Assert.Equal(new ulong[] { 2, 3 }, new[] { array.GetDimSize(0), array.GetDimSize(1) });
                    // Dimension 1 has size 3, giving the three axis values 0, 1 and 2.
                    Assert.Equal(new[] { 0.0, 1.0, 2.0 }, array.GetFixAxisRawValues(1, 10));
                    // No axis, axis conversion or quantity channels were attached, so every lookup
                    // here is null.
                    Assert.Null(array.GetAxisChannel(0));
                    Assert.Null(array.GetAxisConversion(1));
                    Assert.Null(array.GetInputQuantityChannel(0));
                    Assert.Null(array.GetOutputQuantityChannel());
                    Assert.Null(array.GetComparisonQuantityChannel());
                    ErrorCode errorCode = ErrorCode.eSuccess;
                    // A plain channel has no array info; the ref overload reports eNotFound.
                    Assert.Null(file.GetChannelGroup(0).CreateDataChannel("x", 2).GetArrayInfo(ref errorCode));
                    Assert.Equal(ErrorCode.eNotFound, errorCode);
                }
            }
        }
    }
}
