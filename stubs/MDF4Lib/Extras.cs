// Stand-in for the native MDF4 library (MDF4Lib): events, attachments, creator infos, time stamps
// and array descriptions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;

namespace MDF4Lib
{
    public unsafe partial class FileModel
    {
        internal EventModel AddEvent<E>(int type, int cause, string name, double syncValue, int syncType, CommentModel comment, ref E errorCode) where E : struct
        {
            if (!Writable)
            {
                return Native.Fail<EventModel, E>(ref errorCode, Err.eNoWriteAccess);
            }
            var e = new EventModel { Type = type, Cause = cause, Name = name, SyncValue = syncValue, SyncType = syncType, Comment = comment, Creator = History.FirstOrDefault() };
            Events.Add(e);
            return e;
        }

        /// <summary>
        /// The events that concern a channel or group: those scoped to it or its group, and the
        /// file-wide ones.
        /// </summary>
        internal EventSetModel EventsOf(object channelOrGroup) =>
            new EventSetModel(Events.Where(e => e.Scope.Count == 0 || e.Scope.Contains(channelOrGroup) || e.Scope.Contains((channelOrGroup as ChannelModel)?.Group)));

        internal AttachmentModel AddAttachment<E>(AttachmentModel attachment, ref E errorCode) where E : struct
        {
            if (attachment != null && !Writable)
            {
                return Native.Fail<AttachmentModel, E>(ref errorCode, Err.eNoWriteAccess);
            }
            if (attachment != null)
            {
                attachment.Creator = History.FirstOrDefault();
                Attachments.Add(attachment);
            }
            return attachment;
        }

        /// <summary>
        /// What the file takes on disk: its blocks and the records written so far.
        /// </summary>
        internal ulong EstimatedSize() =>
            (ulong)(64 + Groups.Sum(g => 256 + g.AllChannels.Count() * 160 + g.Records.Sum(r => r.Bytes.Length + r.Vlsd.Values.Sum(v => v.Length + 4)))
                + Attachments.Sum(a => 96 + (a.Embedded?.Length ?? 0)) + Events.Count * 96);
    }

    [Serializable]
    public class EventModel
    {
        public int Type, Cause, SyncType;
        public string Name;
        public double SyncValue, PreTrigger, PostTrigger;
        public CommentModel Comment;
        public CreatorInfoModel Creator;
        public EventModel Range, Parent;
        public List<object> Scope = new List<object>();
        public List<AttachmentModel> Attachments = new List<AttachmentModel>();

        internal bool IsInScope(ChannelModel channel) => Scope.Count == 0 || Scope.Contains(channel) || Scope.Contains(channel?.Group);
    }

    public class EventSetModel
    {
        internal readonly List<EventModel> Events;

        internal EventSetModel(IEnumerable<EventModel> events)
        {
            Events = events.ToList();
        }
    }

    /// <summary>
    /// A file attached to the measurement: embedded (plain or compressed) or referenced by path.
    /// </summary>
    [Serializable]
    public unsafe class AttachmentModel
    {
        public string FileName, FilePath, MimeType;
        public int Type;
        public byte[] Embedded, Md5;
        public int Size;
        public CommentModel Comment;
        public CreatorInfoModel Creator;

        internal static AttachmentModel FromFile<E>(string path, string mimeType, CommentModel comment, bool embedded, int compressionLevel, bool calculateMD5, object callback, ref E errorCode) where E : struct
        {
            if (!File.Exists(path))
            {
                return Native.Fail<AttachmentModel, E>(ref errorCode, Err.eFileNotFound);
            }
            AttachmentModel attachment = embedded
                ? FromData(File.ReadAllBytes(path), mimeType, comment, compressionLevel, calculateMD5, callback)
                : new AttachmentModel { Type = 2, MimeType = mimeType, Comment = comment, Md5 = calculateMD5 ? MD5.Create().ComputeHash(File.ReadAllBytes(path)) : null };
            attachment.FileName = Path.GetFileName(path);
            attachment.FilePath = Path.GetFullPath(path);
            return attachment;
        }

        internal static AttachmentModel FromData(byte[] data, string mimeType, CommentModel comment, int compressionLevel, bool calculateMD5, object callback)
        {
            var progress = new Progress(callback, "Embedding attachment");
            var attachment = new AttachmentModel { MimeType = mimeType, Comment = comment, Size = data.Length, Type = compressionLevel > 0 ? 1 : 0, Embedded = data };
            if (compressionLevel > 0)
            {
                var compressed = new MemoryStream();
                // Unlike MDF4Lib, which hands the level on to its deflate compressor, this stub
                // knows only two strengths: levels 1 to 5 give Fastest, and 6 and up give Optimal.
                using (var deflate = new DeflateStream(compressed, compressionLevel > 5 ? CompressionLevel.Optimal : CompressionLevel.Fastest))
                {
                    deflate.Write(data, 0, data.Length);
                }
                attachment.Embedded = compressed.ToArray();
            }
            progress.Step(50);
            attachment.Md5 = calculateMD5 ? MD5.Create().ComputeHash(data) : null;
            progress.Step(100);
            progress.Finish(Err.eSuccess, "Attachment embedded.");
            return attachment;
        }

        /// <summary>
        /// The attached bytes: unpacked where compressed, read from the file where referenced.
        /// </summary>
        internal byte[] Data()
        {
            if (Type == 2)
            {
                return File.Exists(FilePath) ? File.ReadAllBytes(FilePath) : null;
            }
            if (Type == 0)
            {
                return Embedded;
            }
            var data = new MemoryStream();
            using (var deflate = new DeflateStream(new MemoryStream(Embedded), CompressionMode.Decompress))
            {
                deflate.CopyTo(data);
            }
            return data.ToArray();
        }

        internal int Read(ref byte[] buffer, uint count, ref uint read, ulong offset)
        {
            byte[] data = Data();
            if (data == null)
            {
                return (int)Err.eFileNotFound;
            }
            if (offset > (ulong)data.Length)
            {
                return (int)Err.eIndexOutOfRange;
            }
            buffer = data.Skip((int)offset).Take((int)count).ToArray();
            read = (uint)buffer.Length;
            return 0;
        }

        internal int StoredMd5(ref byte[] checksum)
        {
            if (Md5 == null)
            {
                return (int)Err.eNotFound;
            }
            checksum = (byte[])Md5.Clone();
            return 0;
        }

        internal int CalculateMd5(ref byte[] checksum, object callback)
        {
            var progress = new Progress(callback, "MD5 of attachment");
            byte[] data = Data();
            if (data == null)
            {
                return progress.Finish(Err.eFileNotFound, "Attached file not found.");
            }
            if (!progress.Step(50))
            {
                return progress.Finish(Err.eCanceled, "Canceled.");
            }
            checksum = MD5.Create().ComputeHash(data);
            return progress.Finish(Err.eSuccess, "MD5 calculated.");
        }
    }

    [Serializable]
    public class CreatorInfoModel
    {
        public string ToolName, VendorName, ToolVersion, UserName;
        public TimeStampModel Time;
        public CommentModel Comment;

        internal static CreatorInfoModel Create(string toolName, string action) => new CreatorInfoModel
        {
            ToolName = toolName, VendorName = "MDF4Lib stand-in", ToolVersion = "1.0.0", UserName = Environment.UserName,
            Time = TimeStampModel.Now(), Comment = new CommentModel { Text = action, ParentType = 9 }
        };
    }

    /// <summary>
    /// A point in time: nanoseconds since 1970 in UTC, with the time zone and daylight saving
    /// offsets in minutes; flag 1: local time, flag 2: offsets valid.
    /// </summary>
    [Serializable]
    public class TimeStampModel
    {
        public ulong UtcNs;
        public int TimeZoneOffsetMinutes, DstOffsetMinutes, Flags;

        internal static TimeStampModel Now()
        {
            DateTime now = DateTime.Now;
            return new TimeStampModel
            {
                UtcNs = (ulong)(now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks * 100,
                TimeZoneOffsetMinutes = (int)TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes,
                DstOffsetMinutes = TimeZoneInfo.Local.IsDaylightSavingTime(now) ? 60 : 0,
                Flags = 2
            };
        }

        internal ulong Ns(bool local) => local ? (ulong)((long)UtcNs + (TimeZoneOffsetMinutes + DstOffsetMinutes) * 60000000000L) : UtcNs;

        private DateTime When(bool local) => new DateTime(1970, 1, 1).AddTicks((long)(Ns(local) / 100));

        internal int Parts(bool local, ref uint year, ref uint month, ref uint day, ref uint hour, ref uint minute, ref uint second, ref uint ns)
        {
            DateTime when = When(local);
            year = (uint)when.Year;
            month = (uint)when.Month;
            day = (uint)when.Day;
            hour = (uint)when.Hour;
            minute = (uint)when.Minute;
            second = (uint)when.Second;
            ns = (uint)(Ns(local) % 1000000000);
            return 0;
        }

        internal string Text(bool local, bool addDate, bool addTimeZone, byte precisionForNs)
        {
            string text = When(local).ToString(addDate ? "yyyy-MM-dd HH:mm:ss" : "HH:mm:ss", CultureInfo.InvariantCulture);
            int digits = Math.Min(9, (int)precisionForNs);
            if (digits > 0)
            {
                text += "." + (Ns(local) % 1000000000).ToString("000000000").Substring(0, digits);
            }
            if (addTimeZone)
            {
                int offset = local ? TimeZoneOffsetMinutes + DstOffsetMinutes : 0;
                text += string.Format(" {0}{1:00}:{2:00}", offset < 0 ? "-" : "+", Math.Abs(offset) / 60, Math.Abs(offset) % 60);
            }
            return text;
        }
    }

    /// <summary>
    /// A channel's values as an array of the given dimensions. The axes are the element indexes
    /// (fixed axes); there are no axis, size or quantity channels.
    /// </summary>
    [Serializable]
    public class ArrayModel
    {
        public int Type;
        public ulong[] DimSizes;
        public ChannelModel Element;

        internal List<ChannelModel> Axes => DimSizes.Select(d => (ChannelModel)null).ToList();
        internal List<ConversionModel> AxisConversions => DimSizes.Select(d => (ConversionModel)null).ToList();
        internal List<ChannelModel> DynamicSizes => Axes;
        internal List<ChannelModel> InputQuantities => Axes;
        internal ChannelModel OutputQuantity => null;
        internal ChannelModel ComparisonQuantity => null;

        internal int FixAxisValues(ushort dimension, ref double[] values, ulong count)
        {
            if (dimension >= DimSizes.Length)
            {
                return (int)Err.eIndexOutOfRange;
            }
            values = Enumerable.Range(0, (int)Math.Min(count, DimSizes[dimension])).Select(i => (double)i).ToArray();
            return 0;
        }
    }
}
