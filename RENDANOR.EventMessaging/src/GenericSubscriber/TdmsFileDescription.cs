/*
 * Describes the layout of a TDMS file, which the writer adapter rebuilds in every file it opens:
 * file-level properties, channel groups with their channels, extra properties at file, group or
 * channel level, and a linear scaling per channel. A description is filled through the Add methods
 * or handed over whole through the full constructor. The adapter keeps references to these lists,
 * so items added later still appear in files it creates afterwards.
 */
using RENDANOR.TDMS.Writer;
using System.Collections.Generic;
using System.Linq;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public class TdmsFileDescription
    {
        public TdmsFileProperties FileProperties { get; set; }
        public List<TdmsChannelGroup> ChannelGroups { get; }
        public List<TdmsProperty> TdmsProperties { get; }
        public List<TdmsChannelScaling> Scaling { get; }

        /// <summary>
        /// Starts with empty lists and a TdmsFileProperties whose strings are null and whose
        /// maxFileSize is 0, so a file path still has to be supplied.
        /// </summary>
        public TdmsFileDescription()
        {
            ChannelGroups = new List<TdmsChannelGroup>();
            TdmsProperties = new List<TdmsProperty>();
            Scaling = new List<TdmsChannelScaling>();
            FileProperties = new TdmsFileProperties();
        }
        /// <summary>
        /// Stores the given lists themselves rather than copies and accepts null; the adapter skips
        /// a null Scaling list but iterates ChannelGroups and TdmsProperties without a null check.
        /// </summary>
        public TdmsFileDescription(TdmsFileProperties File, List<TdmsChannelGroup> ChannelGroups, List<TdmsProperty> Properties, List<TdmsChannelScaling> Scaling)
        {
            this.FileProperties = File;
            this.ChannelGroups = ChannelGroups;
            this.TdmsProperties = Properties;
            this.Scaling = Scaling;
        }

        /// <summary>
        /// The channel list is kept by reference inside the new group, and duplicate group names
        /// are not checked here.
        /// </summary>
        public void AddChannelGroup(string Name, string Description, List<TdmsChannel> tdmsChannels)
        {
            ChannelGroups.Add(new TdmsChannelGroup(Name,Description,tdmsChannels));
        }

        public void AddFileProperties(TdmsFileProperties File)
        {
            FileProperties = File;
        }

        /// <summary>
        /// maxFileSize is given in megabytes here and is converted to bytes by TdmsFileProperties.
        /// </summary>
        public void AddFileProperties(string filePath, string fileType, string Name, string Description,
            string Title, string Author, long maxFileSize)
        {
            FileProperties = new TdmsFileProperties(filePath, fileType, Name, Description, Title, Author, maxFileSize);
        }

        public void AddProperty(TdmsProperty tdmsProperty)
        {
            TdmsProperties.Add(tdmsProperty);
        }

        public void AddScaling(string ChannelGroupName, string ChannelName, double Gain, double Offset)
        {
            Scaling.Add(new TdmsChannelScaling(ChannelGroupName, ChannelName, Gain, Offset));
        }
        public void AddScaling(TdmsChannelScaling ChannelScaling)
        {
            Scaling.Add(ChannelScaling);
        }
    }

    /// <summary>
    /// Gain and offset for one channel, addressed by group and channel name; the adapter hands them
    /// to the writer as TdmsChannelScalingInformation when it creates a file.
    /// </summary>
    public class TdmsChannelScaling
    {
        public string ChannelGroupName { get; private set; }
        public string ChannelName { get; private set; }
        public double Gain { get; private set; }
        public double Offset { get; private set; }
        public TdmsChannelScaling(string ChannelGroupName,string ChannelName, double Gain, double Offset)
        {
            this.ChannelGroupName = ChannelGroupName;
            this.ChannelName = ChannelName;
            this.Gain = Gain;
            this.Offset = Offset;
        }

    }

    /// <summary>
    /// The empty names choose the level: both empty gives a file property, only the channel name
    /// empty gives a group property, and both set gives a channel property. An empty group name
    /// with a channel name is not written by the adapter.
    /// </summary>
    public class TdmsProperty
    {
        public string ChannelGroupName { get; }
        public string ChannelName { get; }
        public string PropertyName { get; }
        public object PropertyValue { get; }

        public TdmsProperty(string ChannelGroupName, string ChannelName, string PropertyName, object PropertyValue)
        {
            this.ChannelGroupName = ChannelGroupName;
            this.ChannelName = ChannelName;
            this.PropertyName = PropertyName;
            this.PropertyValue = PropertyValue;
        }
    }

    public class TdmsFileProperties
    {
        /// <summary>
        /// filePath is the only settable member, so the target path can change after construction
        /// while the other values stay fixed.
        /// </summary>
        public string filePath { get; set; }
        public string fileType { get; }
        public string Name { get; }
        public string Description { get; }
        public string Title { get; }
        public string Author { get; }
        public long maxFileSize { get; }

        public TdmsFileProperties()
        { }
        public TdmsFileProperties(string filePath, string fileType, string Name, string Description,
            string Title, string Author, long maxFileSizeInMegaByte)
        {
            this.filePath = filePath;
            this.fileType = fileType;
            this.Name = Name;
            this.Description = Description;
            this.Title = Title;
            this.Author = Author;
            // Converts megabytes to bytes in long arithmetic; for example, 50 becomes 50 * 1024 *
            // 1024 = 52428800. The adapter starts a new file once the file on disk grows past
            // this.
            this.maxFileSize = maxFileSizeInMegaByte * 1024 * 1024;
        }
    }

    public class TdmsChannelGroup
    {
        public string Name { get; }
        public string Description { get; }

        public List<TdmsChannel> Channels { get; }

        public TdmsChannelGroup(string name, string description, List<TdmsChannel> Channels)
        {
            this.Name = name;
            this.Description = description;
            this.Channels = Channels;
        }
        /// <summary>
        /// The array overload copies the channels into a new list, while the list overload keeps
        /// the caller's list.
        /// </summary>
        public TdmsChannelGroup(string name, string description, TdmsChannel[] Channels)
        {
            this.Name = name;
            this.Description = description;
            this.Channels = Channels.ToList();
        }
    }
    public class TdmsChannel
    {
        public string Name { get; }

        public string Description { get; }
        public string UnitString { get; }

        public TdmsSupportedDataTypes TdmsChannelDataType { get; }

        /// <summary>
        /// The integer is cast straight to TdmsSupportedDataTypes, so a number without a matching
        /// member is stored as it is.
        /// </summary>
        public TdmsChannel(string Name, string Description, string UnitString, int TdmsChannelDataType)
        {
            this.Name = Name;
            this.Description = Description;
            this.UnitString = UnitString;
            this.TdmsChannelDataType = (TdmsSupportedDataTypes) TdmsChannelDataType;
        }
        public TdmsChannel(string Name, string Description, string UnitString, TdmsSupportedDataTypes TdmsChannelDataType)
        {
            this.Name = Name;
            this.Description = Description;
            this.UnitString = UnitString;
            this.TdmsChannelDataType = TdmsChannelDataType;
        }
    }

    /// <summary>
    /// The adapter reads this through each subscribed analog channel to pick the group and channel
    /// that the channel's samples go to.
    /// </summary>
    public class TdmsFileDestination
    {
        /// <summary>
        /// Name of the channel group
        /// </summary>
        public string GroupName { get; }

        /// <summary>
        /// Name of the channel
        /// </summary>
        public string ChannelName { get; }

        /// <summary>
        /// Creates a new TdmsFileDestination that describes the destination of a subscribed message
        /// </summary>
        /// <param name="GroupName">The name of the channel group</param>
        /// <param name="ChannelName">the name of the channel</param>
        public TdmsFileDestination(string GroupName, string ChannelName)
        {
            this.GroupName = GroupName;
            this.ChannelName = ChannelName;
        }
    }
}
