// Stand-in for the native MDF4 library (MDF4Lib): reading records through data pointers and group
// data pointers, and writing them through data writers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MDF4Lib
{
    /// <summary>
    /// Reads one channel group from a position that starts at the first record; the multi-reads
    /// take every interval-th record from there and move the position past what they read.
    /// </summary>
    public unsafe class DataPointerModel
    {
        internal readonly GroupModel Group;
        internal int Position;

        internal DataPointerModel(GroupModel group)
        {
            Group = group;
        }

        private int Check(IChannel* channel, out ChannelModel c)
        {
            c = Native.Get<ChannelModel>(channel);
            return c == null || c.Group != Group ? (int)Err.eInvalidArgument : Position >= Group.Records.Count ? (int)Err.eNoMoreRecords : 0;
        }

        internal T Read<E, T>(IChannel* channel, ref E errorCode, Func<RecordModel, ChannelModel, T> read) where E : struct
        {
            int error = Check(channel, out ChannelModel c);
            return error != 0 ? Native.Fail<T, E>(ref errorCode, (Err)error) : read(Group.Records[Position], c);
        }

        internal int ReadOne<T>(IChannel* channel, ref T value, ref bool isValid, Func<RecordModel, ChannelModel, T> read)
        {
            int error = Check(channel, out ChannelModel c);
            if (error == 0)
            {
                value = read(Group.Records[Position], c);
                isValid = !c.IsInvalid(Group.Records[Position]);
            }
            return error;
        }

        internal int ReadBytes(IChannel* channel, ref byte[] bytes, uint readSize, ref uint actualSize, ref bool isValid)
        {
            byte[] all = null;
            int error = ReadOne(channel, ref all, ref isValid, (r, c) => c.Bytes(r));
            if (error == 0)
            {
                actualSize = (uint)all.Length;
                bytes = (byte[])Limit(all, readSize);
            }
            return error;
        }

        internal int ReadString(IChannel* channel, ref string text, uint readSize, ref uint actualSize, ref bool isValid, bool physical)
        {
            string all = null;
            int error = ReadOne(channel, ref all, ref isValid, (r, c) => c.Text(r, physical));
            if (error == 0)
            {
                actualSize = (uint)all.Length;
                text = (string)Limit(all, readSize);
            }
            return error;
        }

        private static object Limit(object value, uint size)
        {
            if (size > 0 && value is byte[] bytes && bytes.Length > size)
            {
                return bytes.Take((int)size).ToArray();
            }
            if (size > 0 && value is string text && text.Length > size)
            {
                return text.Substring(0, (int)size);
            }
            return value;
        }

        private static int Length(object value) => value is byte[] bytes ? bytes.Length : value is string text ? text.Length : 0;

        /// <summary>
        /// Visits up to count records from the position, every interval-th; each visit gets the
        /// index among the values read and the record index.
        /// </summary>
        private int Each(IntPtr[] channels, uint count, uint interval, ref uint elementsRead, Action<int, int> visit)
        {
            if (channels.Any(p => Native.Get<ChannelModel>((void*)p)?.Group != Group))
            {
                return (int)Err.eInvalidArgument;
            }
            if (Position >= Group.Records.Count)
            {
                elementsRead = 0;
                return (int)Err.eNoMoreRecords;
            }
            int step = (int)Math.Max(1, interval), read = 0, index = Position;
            for (; index < Group.Records.Count && read < count; index += step)
            {
                visit(read++, index);
            }
            elementsRead = (uint)read;
            Position = index;
            return 0;
        }

        private static void Store<T>(ref T[] array, List<T> values)
        {
            if (array == null || array.Length < values.Count)
            {
                array = values.ToArray();
            }
            else
            {
                values.CopyTo(array);
            }
        }

        internal int MultiRead<T>(IChannel* channel, ref T[] array, uint count, ref uint elementsRead, uint interval, Func<RecordModel, ChannelModel, T> read)
        {
            long[] times = null;
            return MultiReadTimed(channel, ref times, ref array, count, ref elementsRead, interval, read);
        }

        internal int MultiReadTimed<T>(IChannel* channel, ref long[] times, ref T[] array, uint count, ref uint elementsRead, uint interval, Func<RecordModel, ChannelModel, T> read)
        {
            ChannelModel c = Native.Get<ChannelModel>(channel);
            var values = new List<T>();
            var timeList = new List<long>();
            int error = Each(new[] { (IntPtr)channel }, count, interval, ref elementsRead, (k, i) =>
            {
                values.Add(read(Group.Records[i], c));
                timeList.Add(Group.TimeNs(i));
            });
            Store(ref array, values);
            Store(ref times, timeList);
            return error;
        }

        internal int MultiReadSized<T>(IChannel* channel, ref T[] array, uint count, uint size, ref uint[] sizes, ref uint elementsRead, uint interval, Func<RecordModel, ChannelModel, T> read)
        {
            long[] times = null;
            return MultiReadTimedSized(channel, ref times, ref array, count, size, ref sizes, ref elementsRead, interval, read);
        }

        internal int MultiReadTimedSized<T>(IChannel* channel, ref long[] times, ref T[] array, uint count, uint size, ref uint[] sizes, ref uint elementsRead, uint interval, Func<RecordModel, ChannelModel, T> read)
        {
            T[] full = null;
            int error = MultiReadTimed(channel, ref times, ref full, count, ref elementsRead, interval, read);
            Store(ref sizes, full.Select(v => (uint)Length(v)).ToList());
            Store(ref array, full.Select(v => (T)Limit(v, size)).ToList());
            return error;
        }

        internal int MultiReadStream(IChannel* channel, ref byte[] stream, uint streamLength, uint maxElements, ref uint[] sizes, ref uint elementsRead, uint interval)
        {
            byte[][] values = null;
            int error = MultiRead(channel, ref values, maxElements, ref elementsRead, interval, (r, c) => c.Bytes(r));
            List<byte> bytes = values.SelectMany(v => v).Take((int)streamLength).ToList();
            Store(ref sizes, values.Select(v => (uint)v.Length).ToList());
            Store(ref stream, bytes);
            return error;
        }

        internal int MultiReadChannels(IntPtr[] channels, ref long[] times, ref double[][] valueArrays, uint count, ref uint elementsRead, uint interval)
        {
            ChannelModel[] models = channels.Select(p => Native.Get<ChannelModel>((void*)p)).ToArray();
            var values = models.Select(m => new List<double>()).ToList();
            var timeList = new List<long>();
            int error = Each(channels, count, interval, ref elementsRead, (k, i) =>
            {
                timeList.Add(Group.TimeNs(i));
                for (int j = 0; j < models.Length; j++)
                {
                    values[j].Add(models[j].PhysDouble(Group.Records[i]));
                }
            });
            Store(ref times, timeList);
            valueArrays = values.Select(v => v.ToArray()).ToArray();
            return error;
        }
    }

    /// <summary>
    /// Fills the current record channel by channel and appends it to the group.
    /// </summary>
    public unsafe class WriterModel : Counted
    {
        internal readonly GroupModel Group;
        internal readonly RecordModel Record = new RecordModel();
        private readonly uint flushInterval;

        internal WriterModel(GroupModel group, uint recordCountForWriteBuffer = 0)
        {
            Group = group;
            flushInterval = recordCountForWriteBuffer;
        }

        internal int Write(IChannel* channel, Action<ChannelModel, RecordModel> set)
        {
            ChannelModel c = Native.Get<ChannelModel>(channel);
            if (c == null || c.Group != Group || c.IsMaster == false && c.Kind == ChannelModel.StreamSync)
            {
                return (int)Err.eInvalidArgument;
            }
            set(c, Record);
            return 0;
        }

        /// <summary>
        /// Appends a copy of the current record. With a write buffer, every so many records go to
        /// disk, the file marked unfinished until it is closed.
        /// </summary>
        internal int WriteRecord()
        {
            Record.Ensure(Group.RecordBytes);
            Group.Records.Add(Record.Clone());
            Group.File.Unfinalized = true;
            if (flushInterval > 0 && Group.Records.Count % flushInterval == 0)
            {
                return (int)Storage.Save(Group.File, true);
            }
            return 0;
        }

        /// <summary>
        /// What was written reaches the disk; the file stays unfinished until it is closed.
        /// </summary>
        protected override void LastReleased()
        {
            Storage.Save(Group.File, !Group.File.Closed);
        }
    }

    /// <summary>
    /// Steps through the channel groups added, on their merged time line (each group's times
    /// shifted by its offset). Each group's position is its last record at or before the current
    /// time; groupIndex -1 stands for the merged time line.
    /// </summary>
    public unsafe class GroupPointerModel
    {
        internal readonly List<GroupModel> Groups = new List<GroupModel>();
        private readonly List<long> offsets = new List<long>();
        private long current = long.MinValue;

        internal int Add(GroupModel group, long offsetNs)
        {
            Groups.Add(group);
            offsets.Add(offsetNs);
            return Groups.Count - 1;
        }

        private long Time(int group, int index) => Groups[group].TimeNs(index) + offsets[group];

        private List<long> Timeline => Enumerable.Range(0, Groups.Count)
            .SelectMany(g => Enumerable.Range(0, Groups[g].Records.Count).Select(i => Time(g, i))).Distinct().OrderBy(t => t).ToList();

        private int Position(int group)
        {
            int pos = -1;
            while (pos + 1 < Groups[group].Records.Count && Time(group, pos + 1) <= current)
            {
                pos++;
            }
            return pos;
        }

        internal int SeekFirst()
        {
            List<long> timeline = Timeline;
            if (timeline.Count == 0)
            {
                return (int)Err.eNoMoreRecords;
            }
            current = timeline[0];
            return 0;
        }

        internal int Inc(ulong steps)
        {
            List<long> timeline = Timeline;
            int index = timeline.IndexOf(current);
            if (index < 0 || index + (long)steps >= timeline.Count)
            {
                return (int)Err.eNoMoreRecords;
            }
            current = timeline[index + (int)steps];
            return 0;
        }

        internal int IncTime(long intervalNs)
        {
            List<long> timeline = Timeline;
            if (current == long.MinValue || timeline.Count == 0 || current + intervalNs > timeline[timeline.Count - 1])
            {
                return (int)Err.eNoMoreRecords;
            }
            current = timeline.First(t => t >= current + intervalNs);
            return 0;
        }

        private bool Valid<E>(int group, ref E errorCode) where E : struct
        {
            if (group < -1 || group >= Groups.Count)
            {
                Native.Fail<int, E>(ref errorCode, Err.eIndexOutOfRange);
                return false;
            }
            return true;
        }

        internal long Pos<E>(int group, ref E errorCode) where E : struct =>
            !Valid(group, ref errorCode) ? -1 : group < 0 ? Timeline.IndexOf(current) : Position(group);

        internal ulong RecordCount<E>(int group, ref E errorCode) where E : struct =>
            !Valid(group, ref errorCode) ? 0 : group < 0 ? (ulong)Timeline.Count : (ulong)Groups[group].Records.Count;

        internal long TimeNs<E>(int group, bool next, ref E errorCode) where E : struct
        {
            if (!Valid(group, ref errorCode))
            {
                return -1;
            }
            List<long> times = group < 0 ? Timeline : Enumerable.Range(0, Groups[group].Records.Count).Select(i => Time(group, i)).ToList();
            int index = group < 0 ? times.IndexOf(current) : Position(group);
            index += next ? 1 : 0;
            return index >= 0 && index < times.Count ? times[index] : Native.Fail<long, E>(ref errorCode, Err.eNoMoreRecords) - 1;
        }

        /// <summary>
        /// Reads a value of the channel at its group's position: kind 0 physical double, 1 raw
        /// double, 2 raw Int64, 3 bytes, 4 physical text, 5 raw text.
        /// </summary>
        internal int ReadValue(ChannelModel channel, ref object value, ref bool isValid, uint readSize, int kind, int accessMode)
        {
            int group = channel == null ? -1 : Groups.IndexOf(channel.Group);
            if (group < 0)
            {
                return (int)Err.eInvalidArgument;
            }
            int index = Position(group) + (accessMode == 1 ? 1 : 0);
            List<RecordModel> records = Groups[group].Records;
            if (index < 0 || index >= records.Count)
            {
                return (int)Err.eNoMoreRecords;
            }
            RecordModel record = records[index];
            switch (kind)
            {
                case 0:
                case 1:
                    double a = kind == 0 ? channel.PhysDouble(record) : channel.RawDouble(record);
                    if (accessMode == 2 && index + 1 < records.Count && Time(group, index) != current)
                    {
                        double b = kind == 0 ? channel.PhysDouble(records[index + 1]) : channel.RawDouble(records[index + 1]);
                        long t0 = Time(group, index), t1 = Time(group, index + 1);
                        a += (b - a) * (current - t0) / (t1 - t0);
                    }
                    value = a;
                    break;
                case 2:
                    value = channel.RawInt64(record);
                    break;
                case 3:
                    byte[] bytes = channel.Bytes(record);
                    value = readSize > 0 && bytes.Length > readSize ? bytes.Take((int)readSize).ToArray() : bytes;
                    break;
                default:
                    string text = channel.Text(record, kind == 4);
                    value = readSize > 0 && text.Length > readSize ? text.Substring(0, (int)readSize) : text;
                    break;
            }
            isValid = !channel.IsInvalid(record);
            return 0;
        }

        internal bool IsInvalid<E>(ChannelModel channel, int accessMode, ref E errorCode) where E : struct
        {
            object value = null;
            bool isValid = false;
            int error = ReadValue(channel, ref value, ref isValid, 0, 1, accessMode);
            return error != 0 ? Native.Fail<bool, E>(ref errorCode, (Err)error) : !isValid;
        }
    }
}
