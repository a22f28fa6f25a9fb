// Stand-in for the native MDF4 library (MDF4Lib): the measurement file model behind the native
// interfaces. Everything is serializable, so a file is saved as its object graph (see Storage).
using System;
using System.Collections.Generic;
using System.Linq;

namespace MDF4Lib
{
    [Serializable]
    public unsafe partial class FileModel
    {
        internal static readonly string[] StandardNames = { "author", "department", "project", "subject" };

        public string Path;
        public ushort Version;
        public string ProgramId;
        [NonSerialized] public bool Writable, Closed;
        public bool Unfinalized;
        public CommentModel Comment = new CommentModel { ParentType = 1 };
        public List<CreatorInfoModel> History = new List<CreatorInfoModel>();
        public TimeStampModel StartTime = TimeStampModel.Now();
        public double StartAngle, StartDistance;
        public List<GroupModel> Groups = new List<GroupModel>();
        public List<EventModel> Events = new List<EventModel>();
        public List<AttachmentModel> Attachments = new List<AttachmentModel>();
        public List<UnitModel> Units = new List<UnitModel>();

        internal Field StandardField(int type) => type >= 0 && type < 4 ? Comment.Fields.Find(f => f.Name == StandardNames[type]) : null;

        internal List<Field> AdditionalFields => Comment.Fields.Where(f => !StandardNames.Contains(f.Name)).ToList();

        internal int SetCommentTextAndFields(string text, string author, string department, string project, string subject, Field[] additional, int mergeFlags)
        {
            if (!Writable)
            {
                return (int)Err.eNoWriteAccess;
            }
            bool replace = mergeFlags != 0;
            if (text != null || replace)
            {
                Comment.Text = text;
                Comment.IsXml = false;
            }
            var given = new[] { author, department, project, subject }
                .Select((value, i) => value == null ? null : new Field { Name = StandardNames[i], Values = new[] { value } })
                .Where(f => f != null).Concat(additional ?? new Field[0]);
            // The fields written now come from this tool, the latest file history entry.
            Comment.Merge(given.Select(f => { f.Creator = History.LastOrDefault(); return f; }), replace);
            return 0;
        }

        internal GroupModel AddGroup<E>(string name, SourceInfoModel source, CommentModel comment, ref E errorCode) where E : struct
        {
            if (!Writable)
            {
                return Native.Fail<GroupModel, E>(ref errorCode, Err.eNoWriteAccess);
            }
            var group = new GroupModel { File = this, Name = name, Source = source, Comment = comment };
            Groups.Add(group);
            return group;
        }

        internal UnitModel GetOrCreateUnit(string text, bool isXml)
        {
            UnitModel unit = Units.Find(u => u.Text == text && u.IsXml == isXml);
            if (unit == null)
            {
                Units.Add(unit = new UnitModel { Text = text, IsXml = isXml });
            }
            return unit;
        }

        /// <summary>
        /// Closing a file opened for writing completes it on disk.
        /// </summary>
        internal void Close()
        {
            Closed = true;
            if (Writable)
            {
                Storage.Save(this);
            }
        }
    }

    [Serializable]
    public unsafe class GroupModel
    {
        public FileModel File;
        public string Name;
        public SourceInfoModel Source;
        public CommentModel Comment, DataGroupComment;
        public List<ChannelModel> Channels = new List<ChannelModel>();
        public List<RecordModel> Records = new List<RecordModel>();
        public ushort PathSeparator = '.';

        internal ChannelModel Master(int syncType) => Channels.Find(c => c.IsMaster && c.SyncType == syncType);

        internal IEnumerable<ChannelModel> AllChannels => Channels.SelectMany(c => new[] { c }.Concat(c.Descendants));

        /// <summary>
        /// Bytes of the data part of a record; the invalidation bytes follow.
        /// </summary>
        internal int DataBytes => AllChannels.Select(c => c.EndByte).DefaultIfEmpty(0).Max();

        internal int RecordBytes => DataBytes + AllChannels.Where(c => (c.Flags & 2) != 0).Select(c => (int)c.InvalBitPos / 8 + 1).DefaultIfEmpty(0).Max();

        /// <summary>
        /// A record's time: the master channel's physical value in seconds, or its index.
        /// </summary>
        internal long TimeNs(int index)
        {
            ChannelModel master = Master(1) ?? Channels.Find(c => c.IsMaster);
            return master == null ? index : (long)Math.Round(master.PhysDouble(Records[index]) * 1e9);
        }

        internal bool IsSorted => Enumerable.Range(1, Math.Max(0, Records.Count - 1)).All(i => TimeNs(i - 1) <= TimeNs(i));

        internal ChannelModel AddMaster<E>(string name, uint byteOffset, uint bitCount, int dataType, int syncType, CommentModel comment, UnitModel unit, ConversionModel conversion, SourceInfoModel source, ref E errorCode) where E : struct
        {
            ChannelModel channel = AddChannel(ChannelModel.Fixed, name, byteOffset, bitCount, dataType, comment, unit, conversion, source, 0, 0, 0, ref errorCode);
            if (channel != null)
            {
                channel.IsMaster = true;
                channel.SyncType = syncType;
            }
            return channel;
        }

        internal ChannelModel AddChannel<E>(int kind, string name, uint byteOffset, uint bitCount, int dataType, CommentModel comment, UnitModel unit, ConversionModel conversion, SourceInfoModel source, int flags, uint invalBitPos, byte bitOffset, ref E errorCode, ChannelModel sizeChannel = null) where E : struct
        {
            ChannelModel channel = ChannelModel.Create(this, null, kind, name, byteOffset, bitCount, dataType, comment, unit, conversion, source, flags, invalBitPos, bitOffset, sizeChannel, ref errorCode);
            if (channel != null)
            {
                Channels.Add(channel);
            }
            return channel;
        }

        internal ChannelModel AddStreamSync<E>(string name, uint byteOffset, AttachmentModel attachment, int syncType, uint bitCount, int dataType, CommentModel comment, UnitModel unit, ConversionModel conversion, SourceInfoModel source, int flags, uint invalBitPos, ref E errorCode) where E : struct
        {
            ChannelModel channel = AddMaster(name, byteOffset, bitCount, dataType, syncType, comment, unit, conversion, source, ref errorCode);
            if (channel != null)
            {
                channel.Kind = ChannelModel.StreamSync;
                channel.SyncAttachment = attachment;
                channel.Flags = flags;
                channel.InvalBitPos = invalBitPos;
            }
            return channel;
        }
    }

    /// <summary>
    /// One record: the fixed-length bytes, and the variable-length values of the VLSD channels by
    /// the byte offset of their slot.
    /// </summary>
    [Serializable]
    public class RecordModel
    {
        public byte[] Bytes = new byte[0];
        public Dictionary<uint, byte[]> Vlsd = new Dictionary<uint, byte[]>();

        internal RecordModel Clone() => new RecordModel { Bytes = (byte[])Bytes.Clone(), Vlsd = new Dictionary<uint, byte[]>(Vlsd) };

        internal void Ensure(int length)
        {
            if (Bytes.Length < length)
            {
                Array.Resize(ref Bytes, length);
            }
        }
    }

    [Serializable]
    public class ChannelSetModel
    {
        public List<ChannelModel> Channels;

        internal ChannelSetModel SubSet(string name, string prefix, int flags)
        {
            StringComparison comparison = (flags & 1) != 0 ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return new ChannelSetModel
            {
                Channels = Channels.Where(c => (name == null || string.Equals(c.Name, name, comparison))
                    && (string.IsNullOrEmpty(prefix) || (c.ExtendedNamePrefix ?? "").StartsWith(prefix, comparison))).ToList()
            };
        }
    }

    [Serializable]
    public class UnitModel
    {
        public string Text;
        public bool IsXml;

        internal string Name => IsXml ? CommentModel.PlainOf(Text) : Text;

        internal string Xml => IsXml ? Text : "<CNunit>" + System.Security.SecurityElement.Escape(Text) + "</CNunit>";
    }

    [Serializable]
    public class SourceInfoModel
    {
        public string Name, Path;
        public int Type, BusType;
        public CommentModel Comment;
        public uint BusChannel, MessageId;
        public bool Simulated;
    }
}
