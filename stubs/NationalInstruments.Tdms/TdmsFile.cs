// Stand-in for National Instruments' TDMS .NET library (namespace NationalInstruments.Tdms):
// the file, its groups and channels. Everything written is kept in memory for reading back and
// appended to the file on disk as TDMS 2.0 segments (see TdmsSegmentWriter).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace NationalInstruments.Tdms
{
    /// <summary>File, group or channel: a path and its properties, with those not yet on disk.</summary>
    public abstract class TdmsObject
    {
        /// <summary>
        /// Each object keeps every property in Properties and the not-yet-written ones in
        /// PendingProperties, and AddProperty replaces a same-named property in both lists;
        /// channels likewise keep Values and PendingValues, each value converted to the CLR type of
        /// the channel's TdmsDataType. Appending through a channel or group calls DataAppended,
        /// which writes a segment at once only with AutoSave or BufferingDisabled; otherwise data
        /// goes to disk on Flush, Save, Close or Dispose, and nothing is written after Close. A
        /// group is tied to its file when inserted into the file's collection and a channel to its
        /// group by AddChannel, and object paths build on these links with names in single quotes
        /// and inner quotes doubled, as in /'a''b'/'c'.
        /// </summary>
        internal readonly List<TdmsProperty> Properties = new List<TdmsProperty>();
        internal readonly List<TdmsProperty> PendingProperties = new List<TdmsProperty>();
        internal bool Written;

        internal abstract string ObjectPath { get; }

        public TdmsProperty GetProperty(string name) => Properties.FirstOrDefault(p => p.Name == name);

        public void AddProperty(TdmsProperty property)
        {
            Properties.RemoveAll(p => p.Name == property.Name);
            PendingProperties.RemoveAll(p => p.Name == property.Name);
            Properties.Add(property);
            PendingProperties.Add(property);
        }

        internal string GetStringProperty(string name) => GetProperty(name)?.GetValue() as string ?? "";

        internal static string Quote(string name) => "'" + name.Replace("'", "''") + "'";
    }

    public class TdmsFile : TdmsObject, IDisposable
    {
        private readonly TdmsFileOptions options;
        private readonly TdmsChannelGroupCollection groups;
        private FileStream stream;

        public TdmsFile(string path, TdmsFileOptions options)
        {
            Path = System.IO.Path.GetFullPath(path);
            this.options = options ?? new TdmsFileOptions();
            groups = new TdmsChannelGroupCollection(this);
            stream = new FileStream(Path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        internal override string ObjectPath => "/";

        public bool AutoSave { get; set; }
        public string Path { get; }
        public bool IsOpen => stream != null;

        public string Name { get => GetStringProperty("name"); set => AddProperty(new TdmsProperty("name", TdmsPropertyDataType.String, value)); }
        public string Title { get => GetStringProperty("title"); set => AddProperty(new TdmsProperty("title", TdmsPropertyDataType.String, value)); }
        public string Author { get => GetStringProperty("author"); set => AddProperty(new TdmsProperty("author", TdmsPropertyDataType.String, value)); }
        public string Description { get => GetStringProperty("description"); set => AddProperty(new TdmsProperty("description", TdmsPropertyDataType.String, value)); }

        public TdmsChannelGroupCollection GetChannelGroups() => groups;

        public TdmsChannelGroup GetChannelGroup(string name) => groups.Contains(name) ? groups[name] : null;

        /// <summary>Writes pending properties and data as one segment.</summary>
        public void Flush()
        {
            if (stream != null)
            {
                TdmsSegmentWriter.WriteSegment(stream, this);
            }
        }

        public void Save() => Flush();

        public void Close()
        {
            Flush();
            stream?.Dispose();
            stream = null;
        }

        public void Dispose() => Close();

        /// <summary>With AutoSave or buffering disabled, every append reaches the disk at once.</summary>
        internal void DataAppended()
        {
            if (AutoSave || options.BufferingDisabled)
            {
                Flush();
            }
        }

        internal IEnumerable<TdmsObject> AllObjects()
        {
            yield return this;
            foreach (TdmsChannelGroup group in groups)
            {
                yield return group;
                foreach (TdmsChannel channel in group.GetChannels())
                {
                    yield return channel;
                }
            }
        }
    }

    public class TdmsChannelGroupCollection : KeyedCollection<string, TdmsChannelGroup>
    {
        private readonly TdmsFile file;

        internal TdmsChannelGroupCollection(TdmsFile file)
        {
            this.file = file;
        }

        protected override string GetKeyForItem(TdmsChannelGroup item) => item.Name;

        protected override void InsertItem(int index, TdmsChannelGroup item)
        {
            item.File = file;
            base.InsertItem(index, item);
        }
    }

    public class TdmsChannelGroup : TdmsObject
    {
        private readonly TdmsChannelCollection channels = new TdmsChannelCollection();

        public TdmsChannelGroup(string name, string description)
        {
            Name = name;
            if (!string.IsNullOrEmpty(description))
            {
                AddProperty(new TdmsProperty("description", TdmsPropertyDataType.String, description));
            }
        }

        internal TdmsFile File { get; set; }

        internal override string ObjectPath => "/" + Quote(Name);

        public string Name { get; }

        /// <summary>Kept as given; the caller's own layout enum.</summary>
        public Enum WaveformLayout { get; set; }

        public TdmsChannelCollection GetChannels() => channels;

        public TdmsChannel GetChannel(string name) => channels.Contains(name) ? channels[name] : null;

        public void AddChannel(TdmsChannel channel)
        {
            channel.Group = this;
            channels.Add(channel);
        }

        public void AppendAnalogWaveform<T>(TdmsChannel channel, AnalogWaveform<T> waveform, TdmsAnalogWaveformWriteOptions options)
        {
            channel.AppendWaveform(waveform, options);
            File?.DataAppended();
        }

        public void AppendAnalogWaveforms<T>(TdmsChannel[] channels, AnalogWaveform<T>[] waveforms, TdmsAnalogWaveformWriteOptions[] options)
        {
            for (int i = 0; i < channels.Length; i++)
            {
                channels[i].AppendWaveform(waveforms[i], options?[i]);
            }
            File?.DataAppended();
        }

        public void AppendAnalogWaveforms<T>(TdmsChannel[] channels, AnalogWaveform<T>[] waveforms)
        {
            AppendAnalogWaveforms(channels, waveforms, null);
        }
    }

    public class TdmsChannelCollection : KeyedCollection<string, TdmsChannel>
    {
        protected override string GetKeyForItem(TdmsChannel item) => item.Name;
    }

    public class TdmsChannel : TdmsObject
    {
        internal readonly List<object> Values = new List<object>();
        internal readonly List<object> PendingValues = new List<object>();

        public TdmsChannel(string name, TdmsDataType dataType)
        {
            Name = name;
            TdmsDataType = dataType;
        }

        public TdmsChannel(string name, TdmsDataType dataType, string description, string unitString) : this(name, dataType)
        {
            AddProperty(new TdmsProperty("description", TdmsPropertyDataType.String, description ?? ""));
            AddProperty(new TdmsProperty("unit_string", TdmsPropertyDataType.String, unitString ?? ""));
        }

        internal TdmsChannelGroup Group { get; set; }

        internal override string ObjectPath => Group.ObjectPath + "/" + Quote(Name);

        public string Name { get; }
        public TdmsDataType TdmsDataType { get; }

        public T[] GetData<T>() => Values.Select(v => (T)v).ToArray();

        public void AppendData<T>(T[] values)
        {
            foreach (T value in values)
            {
                Add(value);
            }
            Group?.File?.DataAppended();
        }

        public void AppendData<T>(T value)
        {
            Add(value);
            Group?.File?.DataAppended();
        }

        internal void AppendWaveform<T>(AnalogWaveform<T> waveform, TdmsAnalogWaveformWriteOptions options)
        {
            bool scaled = options != null && options.WriteScaledData && waveform.ScaleMode.IsLinear;
            foreach (T sample in waveform.Samples)
            {
                Add(scaled ? waveform.ScaleMode.Scale(Convert.ToDouble(sample)) : sample);
            }
        }

        /// <summary>Stores a value converted to the channel's declared type.</summary>
        private void Add(object value)
        {
            Type type = TdmsSegmentWriter.ClrType(TdmsDataType);
            object converted = value.GetType() == type ? value : Convert.ChangeType(value, type);
            Values.Add(converted);
            PendingValues.Add(converted);
        }
    }
}
