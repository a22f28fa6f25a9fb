/*
 * Wraps a TDMS file from the NationalInstruments.Tdms library behind a single lock, so that
 * groups, channels, properties and sample data can be created and appended by name. CreateFile
 * must run before any method that touches the file or the scaling table, because it builds the
 * file object and a fresh per-file table of gain and offset entries. Appends take one of two
 * paths. Channels with a registered scaling entry get their arrays wrapped in an AnalogWaveform
 * with a linear scale mode and written through the group's waveform API. Other channels get raw
 * arrays or single values, cast to the channel's declared TDMS type. Property setters map boxed
 * .NET values onto TDMS property types, and SaveFile and CloseFile persist and release the file.
 */
using NationalInstruments;
using NationalInstruments.Tdms;
using System;
using System.Collections.Generic;
using System.IO;

using System.Linq;

namespace RENDANOR.TDMS.Writer
{
    /// <summary>
    /// Holds at most one TDMS file at a time. Every locked method takes the same monitor. Because
    /// C# locks are reentrant, locked public methods can call locked private helpers on the same
    /// thread without blocking.
    /// </summary>
    public class TdmsWriter
    {
        // Options enums
        public enum ChannelGroupWaveformLayout { NoTimeChannel = 0, SingleTimeChannel = 1, PairedTimeAndSampleChannels = 2 }

        /// <summary>
        /// The current file. It is null before the first CreateFile and after CloseFile has closed
        /// it. CloseFile only clears it when the file reports IsOpen.
        /// </summary>
        private TdmsFile tdmsFile;

        /// <summary>
        /// Scaling entries, keyed first by channel group name and then by channel name. A channel
        /// appears here only after AddScalingInformation, and its presence alone decides whether
        /// AppendDataToChannel takes the scaled waveform path.
        /// </summary>
        Dictionary<string, Dictionary<string, TdmsChannelScalingInformation>> tdmsFileScalingInformation;

        /// <summary>
        /// Options used to create the current file. SaveFile reads BufferingDisabled from here to
        /// decide whether an explicit flush is needed.
        /// </summary>
        TdmsFileOptions fileOptions;

        /// <summary>
        /// Monitor shared by every locked method. Nested acquisition by helper methods on the same
        /// thread succeeds because C# locks are reentrant.
        /// </summary>
        private readonly object syncCallsLock = new object();

        /// <summary>
        /// Constructor.
        /// </summary>
        public TdmsWriter()
        {
        }

        /// <summary>
        /// Creates a new TDMS file and opens it for writing.
        /// </summary>
        /// <param name="path">The filepath of the new file.</param>
        public void CreateFile(string path, bool bufferingDisabled, bool autoSave, bool createIndexFile)
        {
            lock (syncCallsLock)
            {
                // Saving before closing keeps the previous file's buffered data and properties.
                // CloseFile then sets the field to null before the new file object is assigned.
                if (this.tdmsFile != null)
                {
                    this.SaveFile();
                    this.CloseFile();
                }
                // Options are rebuilt for each file, so SaveFile always sees the buffering setting
                // that was used to create the current file.
                this.fileOptions = new TdmsFileOptions();
                // A new file starts with an empty scaling table, so channels of the previous file
                // do not stay scaled under the same names.
                this.tdmsFileScalingInformation = new Dictionary<string, Dictionary<string, TdmsChannelScalingInformation>>();

                // Every file is written in the Version2 TDMS format, whatever the arguments are.
                this.fileOptions.FileFormat = TdmsFileFormat.Version2;
                if (bufferingDisabled)
                {
                    this.fileOptions.BufferingDisabled = true;
                }
                else
                {
                    this.fileOptions.BufferingDisabled = false;
                }
                this.fileOptions.CreateIndexFile = createIndexFile;
                this.tdmsFile = new TdmsFile(path, this.fileOptions);
                // AutoSave is set on the file after construction. SaveFile reads it back, and a
                // value of true skips the explicit Flush there.
                this.tdmsFile.AutoSave = autoSave;
            }
        }

        /// <summary>
        /// Sets the four standard file-level properties. It needs a file created by CreateFile,
        /// since tdmsFile is dereferenced without a null check.
        /// </summary>
        public void SetStandardFileProperties(string Name, string Title, string Author, string Description)
        {
            lock (syncCallsLock)
            {
                this.tdmsFile.Name = Name;
                this.tdmsFile.Title = Title;
                this.tdmsFile.Author = Author;
                this.tdmsFile.Description = Description;
            }
        }

        /// <summary>
        /// Reads back the same four standard properties that SetStandardFileProperties writes, each
        /// returned through an out parameter.
        /// </summary>
        public void GetStandardFileProperties(out string Name, out string Title, out string Author, out string Description)
        {
            lock (syncCallsLock)
            {
                Name = this.tdmsFile.Name;
                Title = this.tdmsFile.Title;
                Author = this.tdmsFile.Author;
                Description = this.tdmsFile.Description;
            }
        }

        /// <summary>
        /// Reads a property from the file, a channel group or a channel, chosen by which names are
        /// empty. It returns false only when the GetValue call throws NullReferenceException, for
        /// example when the lookup yields a null property. A stored value of a type other than T
        /// still returns true, with propertyValue set to default(T).
        /// </summary>
        public bool GetProperty<T>(string ChannelGroupName, string ChannelName, string propertyName, out T propertyValue)
        {
            lock (syncCallsLock)
            {
                bool status = true;
                object objectValue = null;

                TdmsProperty property;
                // Both operands of & are always evaluated, but they are plain comparisons. A group
                // name with an empty channel name selects the group, and two empty names select
                // the file. Any other mix, including an empty group with a channel name, goes to
                // the channel branch.
                if (ChannelName == "" & ChannelGroupName != "")
                {
                    property = this.tdmsFile.GetChannelGroup(ChannelGroupName).GetProperty(propertyName);
                }
                else if (ChannelGroupName == "" & ChannelName == "")
                {
                    property = this.tdmsFile.GetProperty(propertyName);
                }
                else
                {
                    property = this.tdmsFile.GetChannelGroup(ChannelGroupName).GetChannel(ChannelName).GetProperty(propertyName);
                }

                // Only the GetValue call is guarded, so exceptions raised by the group, channel or
                // property lookups above are not caught here.
                try
                {
                    objectValue = property.GetValue();
                }
                catch (NullReferenceException)
                {
                    status = false;
                }

                // The type test does no conversion. A property stored as double and read with T =
                // int fails the test, so propertyValue becomes 0 while status stays true.
                if (objectValue is T)
                {
                    propertyValue = (T)objectValue;
                }
                else
                {
                    propertyValue = default(T);
                }

                return status;
            }        
        }

        /// <summary>
        /// Reads all data of a channel through the library's GetData&lt;T&gt;. Group and channel
        /// are looked up directly on the file, without the existence checks used by the other
        /// lookups.
        /// </summary>
        public T[] GetChannelData<T>(string ChannelGroupName, string ChannelName)
        {
            lock (syncCallsLock)
            {
                return this.tdmsFile.GetChannelGroup(ChannelGroupName).GetChannel(ChannelName).GetData<T>();
            }
        }

        /// <summary>
        /// Adds a file-level property, mapping the runtime type of propertyValue onto a TDMS
        /// property type. Matching uses exact boxed types with no widening, so a boxed short
        /// becomes an Int16 property, not Int32. A DateTime is wrapped in PrecisionDateTime. Any
        /// other type, including null or decimal, throws NotSupportedException.
        /// </summary>
        public void CreateFileProperty(string propertyName, object propertyValue)
        {
            lock (syncCallsLock)
            {
                if (propertyValue is Boolean)
                {
                    bool value = (bool)propertyValue;
                    this.tdmsFile.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Boolean, value));
                }
                else if (propertyValue is DateTime)
                {
                    DateTime value = (DateTime)propertyValue;
                    this.tdmsFile.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.TimeStamp, new PrecisionDateTime(value)));
                }
                else if (propertyValue is double)
                {
                    double value = (double)propertyValue;
                    this.tdmsFile.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Double, value));
                }
                else if (propertyValue is float)
                {
                    float value = (float)propertyValue;
                    this.tdmsFile.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Single, value));
                }
                else if (propertyValue is Int16)
                {
                    Int16 value = (Int16)propertyValue;
                    this.tdmsFile.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Int16, value));
                }
                else if (propertyValue is Int32)
                {
                    Int32 value = (Int32)propertyValue;
                    this.tdmsFile.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Int32, value));
                }
                else if (propertyValue is Int64)
                {
                    Int64 value = (Int64)propertyValue;
                    this.tdmsFile.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Int64, value));
                }
                else if (propertyValue is SByte)
                {
                    SByte value = (SByte)propertyValue;
                    this.tdmsFile.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Int8, value));
                }
                else if (propertyValue is string stringValue)
                {
                    this.tdmsFile.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.String, stringValue));
                }
                else if (propertyValue is UInt16)
                {
                    UInt16 value = (UInt16)propertyValue;
                    this.tdmsFile.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.UInt16, value));
                }
                else if (propertyValue is UInt32)
                {
                    UInt32 value = (UInt32)propertyValue;
                    this.tdmsFile.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.UInt32, value));
                }
                else if (propertyValue is UInt64)
                {
                    UInt64 value = (UInt64)propertyValue;
                    this.tdmsFile.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.UInt64, value));
                }
                else if (propertyValue is Byte)
                {
                    Byte value = (Byte)propertyValue;
                    this.tdmsFile.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.UInt8, value));
                }
                else
                {
                    throw new NotSupportedException("Datatype not supported by TDMS Libraray.");
                }
            }
        }

        /// <summary>
        /// Returns the path the library reports for the current file. It needs a file created by
        /// CreateFile.
        /// </summary>
        public string GetPath()
        {
            lock (syncCallsLock)
            {
                return this.tdmsFile.Path;
            }
        }

        /// <summary>
        /// Persists buffered data and in-memory properties to the TDMS file, if required.
        /// </summary>
        public void SaveFile()
        {
            lock (syncCallsLock)
            {
                // An explicit Flush is issued only when the file neither saves automatically nor
                // writes unbuffered. Save runs in every case.
                if (!this.tdmsFile.AutoSave && !this.fileOptions.BufferingDisabled)
                {
                    this.tdmsFile.Flush();
                }
                this.tdmsFile.Save();
            }
        }

        /// <summary>
        /// Closes and disposes the TDMS file if it is open.
        /// </summary>
        public void CloseFile()
        {
            lock (syncCallsLock)
            {
                if (this.tdmsFile != null)
                {
                    // A file that no longer reports IsOpen is neither closed nor disposed, and the
                    // field keeps its reference.
                    if (this.tdmsFile.IsOpen)
                    {
                        this.tdmsFile.Close();
                        this.tdmsFile.Dispose();
                        this.tdmsFile = null;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the group with an empty description unless a group of that name already exists.
        /// A duplicate name is ignored, not reported.
        /// </summary>
        public void CreateChannelGroup(string ChannelGroupName)
        {
            lock (syncCallsLock)
            {
                if (!this.ChannelGroupExists(ChannelGroupName))
                {
                    this.AddChannelGroup(ChannelGroupName, "");
                }
            }   
        }

        /// <summary>
        /// Same as the single-argument overload but passes the description along. A group that
        /// already exists keeps its original description.
        /// </summary>
        public void CreateChannelGroup(string ChannelGroupName, string Description)
        {
            lock (syncCallsLock)
            {
                if (!this.ChannelGroupExists(ChannelGroupName))
                {
                    this.AddChannelGroup(ChannelGroupName, Description);
                }
            }
        }

        /// <summary>
        /// Sets the group's WaveformLayout to the given layout option. A group name that does not
        /// exist leaves everything unchanged.
        /// </summary>
        public void SetChannelGroupTiming(string ChannelGroupName, ChannelGroupWaveformLayout layout)
        {
            if (this.ChannelGroupExists(ChannelGroupName))
            {
                this.GetChannelGroup(ChannelGroupName).WaveformLayout = layout; 
            }
        }

        /// <summary>
        /// Adds a channel of the mapped TDMS type to a group that must already exist.
        /// GetChannelGroup returns null for an unknown name, and the AddChannel call on that null
        /// then throws NullReferenceException.
        /// </summary>
        public void CreateChannel(string ChannelGroupName, string ChannelName, TdmsSupportedDataTypes tdmsChannelDataType)
        {
            lock (syncCallsLock)
            {
                this.GetChannelGroup(ChannelGroupName).AddChannel(new TdmsChannel(ChannelName, this.GetNiTdmsDataType(tdmsChannelDataType)));
            }
        }

        /// <summary>
        /// Adds a channel of TdmsDataType.TimeStamp. AppendDataWithoutScaling accepts DateTime
        /// values or DateTime arrays for this type.
        /// </summary>
        public void CreateTimestampChannel(string ChannelGroupName, string ChannelName)
        {
            lock (syncCallsLock)
            {
                this.GetChannelGroup(ChannelGroupName).AddChannel(new TdmsChannel(ChannelName, TdmsDataType.TimeStamp));
            }
        }

        /// <summary>
        /// Builds a DateTime waveform whose samples are the given times and whose timing uses those
        /// same times as irregular intervals. It reads no writer state and takes no lock.
        /// </summary>
        public AnalogWaveform<DateTime> GetTimestampWaveform(DateTime[] dateTimes)
        {
            WaveformTiming waveformTiming = WaveformTiming.CreateWithIrregularInterval(dateTimes);

            // The waveform starts with zero samples and grows through Append; the timing is set
            // once it holds as many samples as the timing has entries.
            AnalogWaveform<DateTime> waveform = new AnalogWaveform<DateTime>(0);
            waveform.Append(dateTimes);
            waveform.Timing = waveformTiming;

            return waveform;
        }

        /// <summary>
        /// Same as the three-argument overload, but the description and unit string are passed to
        /// the channel constructor.
        /// </summary>
        public void CreateChannel(string ChannelGroupName, string ChannelName, TdmsSupportedDataTypes tdmsChannelDataType, string Description, string UnitString)
        {
            lock (syncCallsLock)
            {
                this.GetChannelGroup(ChannelGroupName).AddChannel(new TdmsChannel(ChannelName, this.GetNiTdmsDataType(tdmsChannelDataType), Description, UnitString));
            }
        }

        /// <summary>
        /// Registers gain and offset for a channel, creating the group's inner table the first time
        /// that group is seen. No channel lookup is made, so scaling can be registered before the
        /// channel itself is created.
        /// </summary>
        public void AddScalingInformation(string ChannelGroupName, string ChannelName, TdmsChannelScalingInformation scalingInformation)
        {
            lock (syncCallsLock)
            {
                if (!this.TdmsChannelGroupHasScalingInformation(ChannelGroupName))
                {
                    this.tdmsFileScalingInformation.Add(ChannelGroupName, new Dictionary<string, TdmsChannelScalingInformation>());
                }

                // A second registration does not replace the stored entry. The new gain and offset
                // go to RecalculateScalingInformation on the entry already stored, and the object
                // passed in is not kept.
                if (TdmsChannelHasScalingInformation(ChannelGroupName, ChannelName))
                {
                    this.GetTdmsChannelScalingInformation(ChannelGroupName, ChannelName).RecalculateScalingInformation(scalingInformation.gain, scalingInformation.offset);
                }
                else
                {
                    this.tdmsFileScalingInformation[ChannelGroupName].Add(ChannelName, scalingInformation);
                }
            }
        }

        /// <summary>
        /// Routes a write by whether scaling is registered for the channel. On the scaled path,
        /// DataType picks the element type. On the unscaled path DataType is not used, and the
        /// channel's own declared TDMS type decides how Data is cast.
        /// </summary>
        public void AppendDataToChannel(string ChannelGroupName, string ChannelName, object Data, TdmsSupportedDataTypes DataType)
        {
            lock (syncCallsLock)
            {
                if (this.TdmsChannelHasScalingInformation(ChannelGroupName, ChannelName))
                {
                    this.AppendToChannelWithScaling(ChannelGroupName, ChannelName, Data, DataType);
                }
                else
                {
                    this.AppendDataWithoutScaling(ChannelGroupName, ChannelName, Data);
                }
            }
        }

        /// <summary>
        /// Returns false for an unknown group instead of throwing, so callers can test any pair of
        /// names.
        /// </summary>
        private bool TdmsChannelHasScalingInformation(string ChannelGroupName, string ChannelName)
        {
            lock (syncCallsLock)
            {
                if (this.tdmsFileScalingInformation.ContainsKey(ChannelGroupName))
                {
                    return this.tdmsFileScalingInformation[ChannelGroupName].ContainsKey(ChannelName);
                }
                else
                {
                    return false;
                } 
            }
        }

        /// <summary>
        /// Used by AddScalingInformation to decide whether the group's inner table must be created
        /// before a channel entry is added.
        /// </summary>
        private bool TdmsChannelGroupHasScalingInformation(string ChannelGroupName)
        {
            lock (syncCallsLock)
            {
                return this.tdmsFileScalingInformation.ContainsKey(ChannelGroupName);
            }
        }

        /// <summary>
        /// Indexes both tables directly and throws KeyNotFoundException for an unregistered pair.
        /// Callers test TdmsChannelHasScalingInformation first.
        /// </summary>
        private TdmsChannelScalingInformation GetTdmsChannelScalingInformation(string ChannelGroupName, string ChannelName)
        {
            lock (syncCallsLock)
            {
                return this.tdmsFileScalingInformation[ChannelGroupName][ChannelName];
            }
        }

        /// <summary>
        /// Turns a stored entry into a linear scale mode built from its gain and offset. Channels
        /// without an entry get WaveformScaleMode.None, which GetTdmsWriteOptions treats as a
        /// request to write unscaled data.
        /// </summary>
        private WaveformScaleMode GetTdmsChannelScaleMode(string ChannelGroupName, string ChannelName)
        {
            lock (syncCallsLock)
            {
                if (this.TdmsChannelHasScalingInformation(ChannelGroupName, ChannelName))
                {
                    TdmsChannelScalingInformation scalingInformation = this.GetTdmsChannelScalingInformation(ChannelGroupName, ChannelName);
                    return WaveformScaleMode.CreateLinearMode(scalingInformation.gain, scalingInformation.offset);
                }
                else
                {
                    return WaveformScaleMode.None;
                }
            }
        }

        /// <summary>
        /// Picks the element type from DataType and forwards to AppendWaveformToChannelWithScaling.
        /// TdmsSupportedDataTypes.DateTime has no case here, so a scaled timestamp write throws
        /// NotSupportedException from the default branch.
        /// </summary>
        private void AppendToChannelWithScaling(string ChannelGroupName, string ChannelName, object Data, TdmsSupportedDataTypes DataType)
        {
            lock (syncCallsLock)
            {
                switch (DataType)
                {
                    case TdmsSupportedDataTypes.Boolean:
                        {
                            AppendWaveformToChannelWithScaling<bool>(ChannelGroupName, ChannelName, Data);
                            return;
                        }
                    case TdmsSupportedDataTypes.Double:
                        {
                            AppendWaveformToChannelWithScaling<double>(ChannelGroupName, ChannelName, Data);
                            return;
                        }
                    case TdmsSupportedDataTypes.Float:
                        {
                            AppendWaveformToChannelWithScaling<float>(ChannelGroupName, ChannelName, Data);
                            return;
                        }
                    case TdmsSupportedDataTypes.Int16:
                        {
                            AppendWaveformToChannelWithScaling<Int16>(ChannelGroupName, ChannelName, Data);
                            return;
                        }
                    case TdmsSupportedDataTypes.Int32:
                        {
                            AppendWaveformToChannelWithScaling<Int32>(ChannelGroupName, ChannelName, Data);
                            return;
                        }
                    case TdmsSupportedDataTypes.Int64:
                        {
                            AppendWaveformToChannelWithScaling<Int64>(ChannelGroupName, ChannelName, Data);
                            return;
                        }
                    case TdmsSupportedDataTypes.Int8:
                        {
                            AppendWaveformToChannelWithScaling<SByte>(ChannelGroupName, ChannelName, Data);
                            return;
                        }
                    case TdmsSupportedDataTypes.String:
                        {
                            AppendWaveformToChannelWithScaling<string>(ChannelGroupName, ChannelName, Data);
                            return;
                        }
                    case TdmsSupportedDataTypes.UInt16:
                        {
                            AppendWaveformToChannelWithScaling<UInt16>(ChannelGroupName, ChannelName, Data);
                            return;
                        }
                    case TdmsSupportedDataTypes.UInt32:
                        {
                            AppendWaveformToChannelWithScaling<UInt32>(ChannelGroupName, ChannelName, Data);
                            return;
                        }
                    case TdmsSupportedDataTypes.UInt64:
                        {
                            AppendWaveformToChannelWithScaling<UInt64>(ChannelGroupName, ChannelName, Data);
                            return;
                        }
                    case TdmsSupportedDataTypes.UInt8:
                        {
                            AppendWaveformToChannelWithScaling<Byte>(ChannelGroupName, ChannelName, Data);
                            return;
                        }
                    default:
                        {
                            throw new NotSupportedException("Data type is not suported.");
                        }
                }
            }
        }        

        /// <summary>
        /// Writes an array of T as one waveform carrying the channel's linear scale mode. It is
        /// kept in memory, written with scaled data enabled, and timed from the waveform
        /// attributes. A single T value throws. Data of any other type, including null or an array
        /// of another element type, fails both tests and writes nothing.
        /// </summary>
        private void AppendWaveformToChannelWithScaling<T>(string ChannelGroupName, string ChannelName, object Data)
        {
            lock (syncCallsLock)
            {
                T[] values = Data as T[];
                if (values != null)
                {
                    // array should be an analog wave... but needs to be converted first
                    AnalogWaveform<T> analogWaveform = new AnalogWaveform<T>(0);
                    // The scale mode is set before the samples are appended. It is always a linear
                    // mode here, because this method is only reached for channels that have a
                    // scaling entry.
                    analogWaveform.ScaleMode = this.GetTdmsChannelScaleMode(ChannelGroupName, ChannelName);
                    analogWaveform.Append(values);
                    this.AppendWaveformToChannel<T>(ChannelGroupName, ChannelName, analogWaveform, TdmsSaveFile.MemoryOnly, true, "", TdmsWaveformTimingType.WaveformAttributes);
                }
                else
                {
                    if (Data is T)
                    {
                        throw new NotSupportedException("Scalar data is not supported for scaled channels.");
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the group and channel by name and appends the waveform, with options built from
        /// the remaining arguments. An unknown group name gives null from GetChannelGroup, and the
        /// append call then throws NullReferenceException.
        /// </summary>
        private void AppendWaveformToChannel<T>(string ChannelGroupName, string ChannelName, AnalogWaveform<T> waveform, TdmsSaveFile tdmsSaveFile, bool writeScaledData, string TimingAxisName, TdmsWaveformTimingType tdmsWaveformTimingType)
        {
            lock (syncCallsLock)
            {
                TdmsChannelGroup channelGroup = this.GetChannelGroup(ChannelGroupName);
                TdmsChannel channel = this.GetChannel(ChannelGroupName, ChannelName);
                channelGroup.AppendAnalogWaveform<T>(channel, waveform, new TdmsAnalogWaveformWriteOptions(tdmsSaveFile, writeScaledData, TimingAxisName, tdmsWaveformTimingType));
            }
        }

        /// <summary>
        /// Writes a batch of Waveform objects, making one library call per channel group name from
        /// Waveform.GetDistinctChannelGroupNames. Three parallel arrays are built from that group's
        /// waveform list in the same order, so index i of channels, analog waveforms and write
        /// options always refers to the same waveform. For waveforms of channels A and B in group
        /// G, the call receives [A, B], their two AnalogWaveform&lt;T&gt; objects and two option
        /// sets.
        /// </summary>
        public void AppendWaveforms<T>(List<Waveform> waveforms)
        {
            lock (syncCallsLock)
            {
                foreach (string channelGroupName in Waveform.GetDistinctChannelGroupNames(waveforms))
                {
                    TdmsChannelGroup channelGroup = this.GetChannelGroup(channelGroupName);
                    List<Waveform> waveformsMatchingChannelGroup = Waveform.GetWaveformsMatchingChannelGroup(waveforms, channelGroupName);
                    TdmsChannel[] channels = GetChannelsMatchingWaveforms(channelGroup, waveformsMatchingChannelGroup);
                    AnalogWaveform<T>[] analogWaveforms = GetAnalogWaveforms<T>(waveformsMatchingChannelGroup);
                    TdmsAnalogWaveformWriteOptions[] analogWaveformWriteOptions = GetTdmsWriteOptions<T>(analogWaveforms);
                    channelGroup.AppendAnalogWaveforms<T>(channels, analogWaveforms, analogWaveformWriteOptions);
                }
            }
        }

        /// <summary>
        /// Builds one option set per waveform: memory only, no timing axis name, and timing from
        /// the waveform attributes. writeScaledData is set only when the waveform's scale mode is
        /// not WaveformScaleMode.None, which is what GetAnalogWaveforms assigns to unscaled
        /// channels.
        /// </summary>
        private TdmsAnalogWaveformWriteOptions[] GetTdmsWriteOptions<T>(AnalogWaveform<T>[] waveforms)
        {
            lock (syncCallsLock)
            {
                TdmsAnalogWaveformWriteOptions[] tdmsAnalogWaveformWriteOptions = new TdmsAnalogWaveformWriteOptions[waveforms.Length];
                for (int i = 0; i < waveforms.Length; i++)
                {
                    tdmsAnalogWaveformWriteOptions[i] = new TdmsAnalogWaveformWriteOptions(TdmsSaveFile.MemoryOnly, waveforms[i].ScaleMode != WaveformScaleMode.None, "", TdmsWaveformTimingType.WaveformAttributes);
                }
                return tdmsAnalogWaveformWriteOptions;
            }
        }

        /// <summary>
        /// Maps each waveform to the channel of the same name in the group, keeping waveform order.
        /// First throws InvalidOperationException when no channel has that name. Two waveforms
        /// naming one channel yield that channel twice.
        /// </summary>
        private TdmsChannel[] GetChannelsMatchingWaveforms(TdmsChannelGroup group, List<Waveform> waveforms)
        {
            lock (syncCallsLock)
            {
                TdmsChannelCollection allChannelsInGroup = group.GetChannels();
                List<TdmsChannel> matchingChannels = new List<TdmsChannel>();
                foreach (Waveform waveform in waveforms)
                {
                    matchingChannels.Add(allChannelsInGroup.Where(item => item.Name == waveform.ChannelName).First());
                }
                return matchingChannels.ToArray();
            }
        }

        /// <summary>
        /// Collects each channel group name once from the given waveforms.
        /// </summary>
        private List<string> GetAllChannelGroupNamesFromWaveforms(List<Waveform> waveforms)
        {
            lock (syncCallsLock)
            {
                return waveforms.Select(item => item.ChannelGroupName).Distinct().ToList();
            }
        }

        /// <summary>
        /// Wraps each waveform's Data, cast with as T[], into a new AnalogWaveform&lt;T&gt;. It
        /// then attaches that channel's scale mode, which is None for channels without a scaling
        /// entry.
        /// </summary>
        private AnalogWaveform<T>[] GetAnalogWaveforms<T>(List<Waveform> waveforms)
        {
            lock (syncCallsLock)
            {
                AnalogWaveform<T>[] analogWaveforms = new AnalogWaveform<T>[waveforms.Count];

                for (int k = 0; k < waveforms.Count; k++)
                {
                    AnalogWaveform<T> analogWaveform = new AnalogWaveform<T>(0);
                    analogWaveform.Append(waveforms[k].Data as T[]);
                    analogWaveform.ScaleMode = this.GetTdmsChannelScaleMode(waveforms[k].ChannelGroupName, waveforms[k].ChannelName);
                    analogWaveforms[k] = analogWaveform;
                }

                return analogWaveforms;
            }
        }

        /// <summary>
        /// Copies the group's channel collection into a new array, in collection order.
        /// </summary>
        private TdmsChannel[] GetAllChannelsFromGroup(TdmsChannelGroup group)
        {
            lock (syncCallsLock)
            {
                TdmsChannelCollection groupChannels = group.GetChannels();
                TdmsChannel[] channelArray = new TdmsChannel[groupChannels.Count];
                for (int i = 0; i < groupChannels.Count; i++)
                {
                    channelArray[i] = groupChannels[i];
                }
                return channelArray;
            }
        }

        /// <summary>
        /// Returns the group's channels reordered to follow ChannelNames, so channels [A, B] with
        /// names [B, A] give [B, A]. The loop runs once per channel in the group. ChannelNames must
        /// therefore hold at least that many names, or indexing it throws IndexOutOfRangeException;
        /// any extra names are ignored.
        /// </summary>
        private TdmsChannel[] GetAllChannelsFromGroup(TdmsChannelGroup group, string[] ChannelNames)
        {
            lock (syncCallsLock)
            {
                TdmsChannelCollection groupChannels = group.GetChannels();
                TdmsChannel[] channelArray = new TdmsChannel[groupChannels.Count];
                for (int i = 0; i < groupChannels.Count; i++)
                {
                    int channelIndex = groupChannels.IndexOf(this.GetChannel(group.Name, ChannelNames[i]));
                    channelArray[i] = groupChannels[channelIndex];
                }
                return channelArray;
            }
        }

        /// <summary>
        /// Appends analog waveforms to the specified channels.
        /// </summary>
        public void AppendAnalogWaveforms<T>(string Groupname, string[] ChannelNames, AnalogWaveform<T>[] waveforms)
        {
            lock (syncCallsLock)
            {
                TdmsChannelGroup tdmsChannelGroup = this.GetChannelGroup(Groupname);
                List<TdmsChannel> tdmsChannels = new List<TdmsChannel>();
                foreach (string channelName in ChannelNames)
                {
                    tdmsChannels.Add(this.GetChannel(Groupname, channelName));
                }

                // Channels are resolved in ChannelNames order and paired with the waveforms by
                // index. This library overload takes no per-waveform write options.
                tdmsChannelGroup.AppendAnalogWaveforms<T>(tdmsChannels.ToArray(), waveforms);
            }
        }

        /// <summary>
        /// Builds a waveform from an array of T, with the channel's scale mode and name set, and
        /// does not write it. Unlike the private append path, a channel without scaling gets the
        /// identity linear mode instead of None. Any Data that is not a T[] throws: a single T with
        /// one message, and anything else, including null, with another.
        /// </summary>
        public AnalogWaveform<T> GetAnalogWaveformWithScaling<T>(string ChannelGroupName, string ChannelName, object Data)
        {
            lock (syncCallsLock)
            {
                T[] values = Data as T[];
                if (values != null)
                {
                    // array should be an analog wave... but needs to be converted first
                    AnalogWaveform<T> analogWaveform = new AnalogWaveform<T>(0);
                    this.SetScaleMode<T>(ChannelGroupName, ChannelName, ref analogWaveform);
                    analogWaveform.Append(values);
                    analogWaveform.ChannelName = ChannelName;
                    return analogWaveform;
                }
                else
                {
                    if (Data is T)
                    {
                        throw new NotSupportedException("Scalar data is not supported for waveforms.");
                    }
                    else
                    {
                        throw new NotSupportedException("Unknown data type.");
                    }
                }
            }
        }

        /// <summary>
        /// Assigns the stored linear mode for a scaled channel, or the default identity mode
        /// otherwise. A waveform passed through here therefore never keeps WaveformScaleMode.None.
        /// </summary>
        private void SetScaleMode<T>(string ChannelGroupName, string ChannelName, ref AnalogWaveform<T> AnalogWaveform)
        {
            lock (syncCallsLock)
            {
                if (this.TdmsChannelHasScalingInformation(ChannelGroupName, ChannelName))
                {
                    AnalogWaveform.ScaleMode = this.GetTdmsChannelScaleMode(ChannelGroupName, ChannelName);
                }
                else
                {
                    AnalogWaveform.ScaleMode = this.GetDefaultScaleMode();
                }
            }
        }

        /// <summary>
        /// A linear mode with gain 1 and offset 0, so a raw sample of 5 maps to 1 × 5 + 0 = 5.
        /// </summary>
        private WaveformScaleMode GetDefaultScaleMode()
        {
            lock (syncCallsLock)
            {
                return WaveformScaleMode.CreateLinearMode(1, 0);
            }
        }

        /// <summary>
        /// Appends unscaled data whose element type comes from the channel's declared TDMS type. A
        /// DoubleFloat channel takes double or double[], and a TimeStamp channel takes DateTime.
        /// Any other TDMS type throws NotSupportedException.
        /// </summary>
        private void AppendDataWithoutScaling(string ChannelGroupName, string ChannelName, object Data)
        {
            lock (syncCallsLock)
            {
                TdmsChannel tdmsChannel = this.GetChannel(ChannelGroupName, ChannelName);
                // An unknown group or channel name makes GetChannel return null. This check turns
                // that into a NullReferenceException naming the channel before any type dispatch.
                if (tdmsChannel == null)
                {
                    throw (new NullReferenceException("tdmsChannel"));
                }
                switch (tdmsChannel.TdmsDataType)
                {
                    case TdmsDataType.Boolean:
                        AppendDataToChannel<Boolean>(tdmsChannel, Data);
                        break;
                    case TdmsDataType.DoubleFloat:
                        AppendDataToChannel<Double>(tdmsChannel, Data);
                        break;
                    case TdmsDataType.SingleFloat:
                        AppendDataToChannel<Single>(tdmsChannel, Data);
                        break;
                    case TdmsDataType.String:
                        AppendDataToChannel<String>(tdmsChannel, Data);
                        break;
                    case TdmsDataType.I8:
                        AppendDataToChannel<SByte>(tdmsChannel, Data);
                        break;
                    case TdmsDataType.I16:
                        AppendDataToChannel<Int16>(tdmsChannel, Data);
                        break;
                    case TdmsDataType.I32:
                        AppendDataToChannel<Int32>(tdmsChannel, Data);
                        break;
                    case TdmsDataType.I64:
                        AppendDataToChannel<Int64>(tdmsChannel, Data);
                        break;
                    case TdmsDataType.U8:
                        AppendDataToChannel<Byte>(tdmsChannel, Data);
                        break;
                    case TdmsDataType.U16:
                        AppendDataToChannel<UInt16>(tdmsChannel, Data);
                        break;
                    case TdmsDataType.U32:
                        AppendDataToChannel<UInt32>(tdmsChannel, Data);
                        break;
                    case TdmsDataType.U64:
                        AppendDataToChannel<UInt64>(tdmsChannel, Data);
                        break;
                    case TdmsDataType.TimeStamp:
                        AppendDataToChannel<DateTime>(tdmsChannel, Data);
                        break;
                    default:
                        throw new NotSupportedException("Datatype is not supportes");
                }
            }
        }

        /// <summary>
        /// Accepts either an array of T or a single T. Anything else passes both tests and writes
        /// nothing. For example, an int[] sent to a DoubleFloat channel is not a double[] and not a
        /// double, so no data is written.
        /// </summary>
        private void AppendDataToChannel<T>(TdmsChannel tdmsChannel, object values)
        {
            lock (syncCallsLock)
            {
                T[] valueArray = values as T[];
                if (valueArray != null)
                {
                    //Append whole array (API handles chunking as required into 8kB or 2**16-1 values chunks) 
                    tdmsChannel.AppendData<T>(valueArray);

                }
                else if (values is T)
                {
                    // Append single value
                    T value = (T)values;
                    tdmsChannel.AppendData<T>(value);
                }
            }
        }

        /// <summary>
        /// Adds a property to an existing channel, using the same exact-type mapping as
        /// CreateFileProperty. An unknown channel throws NullReferenceException before the value is
        /// examined.
        /// </summary>
        public void CreateChannelProperty(string ChannelGroupName, string ChannelName, string propertyName, object propertyValue)
        {
            lock (syncCallsLock)
            {
                TdmsChannel tdmsChannel = this.GetChannel(ChannelGroupName, ChannelName);
                if (tdmsChannel == null)
                {
                    throw (new NullReferenceException("tdmsChannel"));
                }

                if (propertyValue is Boolean)
                {
                    bool value = (bool)propertyValue;
                    tdmsChannel.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Boolean, value));
                }
                else if (propertyValue is DateTime)
                {
                    DateTime value = (DateTime)propertyValue;
                    tdmsChannel.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.TimeStamp, new PrecisionDateTime(value)));
                }
                else if (propertyValue is double)
                {
                    double value = (double)propertyValue;
                    tdmsChannel.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Double, value));
                }
                else if (propertyValue is float)
                {
                    float value = (float)propertyValue;
                    tdmsChannel.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Single, value));
                }
                else if (propertyValue is Int16)
                {
                    Int16 value = (Int16)propertyValue;
                    tdmsChannel.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Int16, value));
                }
                else if (propertyValue is Int32)
                {
                    Int32 value = (Int32)propertyValue;
                    tdmsChannel.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Int32, value));
                }
                else if (propertyValue is Int64)
                {
                    Int64 value = (Int64)propertyValue;
                    tdmsChannel.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Int64, value));
                }
                else if (propertyValue is SByte)
                {
                    SByte value = (SByte)propertyValue;
                    tdmsChannel.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Int8, value));
                }
                else if (propertyValue is string)
                {
                    tdmsChannel.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.String, propertyValue as string));
                }
                else if (propertyValue is UInt16)
                {
                    UInt16 value = (UInt16)propertyValue;
                    tdmsChannel.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.UInt16, value));
                }
                else if (propertyValue is UInt32)
                {
                    UInt32 value = (UInt32)propertyValue;
                    tdmsChannel.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.UInt32, value));
                }
                else if (propertyValue is UInt64)
                {
                    UInt64 value = (UInt64)propertyValue;
                    tdmsChannel.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.UInt64, value));
                }
                else if (propertyValue is Byte)
                {
                    Byte value = (Byte)propertyValue;
                    tdmsChannel.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.UInt8, value));
                }
                else
                {
                    throw new NotSupportedException("Datatype not supported by TDMS Libraray.");
                }
            }
        }

        /// <summary>
        /// The channel-group counterpart of CreateChannelProperty, with the same type mapping. In
        /// the string branch, propertyValue is passed still typed as object, while the file and
        /// channel versions pass a string.
        /// </summary>
        public void CreateChannelGroupProperty(string ChannelGroupName, string propertyName, object propertyValue)
        {
            lock (syncCallsLock)
            {
                TdmsChannelGroup tdmsChannelGroup = this.GetChannelGroup(ChannelGroupName);
                if (tdmsChannelGroup == null)
                {
                    throw (new NullReferenceException("tdmsChannelGroup"));
                }

                if (propertyValue is Boolean)
                {
                    bool value = (bool)propertyValue;
                    tdmsChannelGroup.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Boolean, value));
                }
                else if (propertyValue is DateTime)
                {
                    DateTime value = (DateTime)propertyValue;
                    tdmsChannelGroup.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.TimeStamp, new PrecisionDateTime(value)));
                }
                else if (propertyValue is double)
                {
                    double value = (double)propertyValue;
                    tdmsChannelGroup.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Double, value));
                }
                else if (propertyValue is float)
                {
                    float value = (float)propertyValue;
                    tdmsChannelGroup.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Single, value));
                }
                else if (propertyValue is Int16)
                {
                    Int16 value = (Int16)propertyValue;
                    tdmsChannelGroup.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Int16, value));
                }
                else if (propertyValue is Int32)
                {
                    Int32 value = (Int32)propertyValue;
                    tdmsChannelGroup.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Int32, value));
                }
                else if (propertyValue is Int64)
                {
                    Int64 value = (Int64)propertyValue;
                    tdmsChannelGroup.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Int64, value));
                }
                else if (propertyValue is SByte)
                {
                    SByte value = (SByte)propertyValue;
                    tdmsChannelGroup.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.Int8, value));
                }
                else if (propertyValue is string)
                {
                    tdmsChannelGroup.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.String, propertyValue));
                }
                else if (propertyValue is UInt16)
                {
                    UInt16 value = (UInt16)propertyValue;
                    tdmsChannelGroup.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.UInt16, value));
                }
                else if (propertyValue is UInt32)
                {
                    UInt32 value = (UInt32)propertyValue;
                    tdmsChannelGroup.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.UInt32, value));
                }
                else if (propertyValue is UInt64)
                {
                    UInt64 value = (UInt64)propertyValue;
                    tdmsChannelGroup.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.UInt64, value));
                }
                else if (propertyValue is Byte)
                {
                    Byte value = (Byte)propertyValue;
                    tdmsChannelGroup.AddProperty(new TdmsProperty(propertyName, TdmsPropertyDataType.UInt8, value));
                }
                else
                {
                    throw new NotSupportedException("Datatype not supported by TDMS Libraray.");
                }
            }
        }

        /// <summary>
        /// Checks the group first, so a missing group yields false instead of a call on the null
        /// that GetChannelGroup would return. The channel test calls the collection's Contains with
        /// the channel name.
        /// </summary>
        public bool ChannelExists(string ChannelGroupName, string ChannelName)
        {
            lock (syncCallsLock)
            {
                if (this.ChannelGroupExists(ChannelGroupName))
                {
                    return this.GetChannelGroup(ChannelGroupName).GetChannels().Contains(ChannelName);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the channel, or null when either the group or the channel name is unknown.
        /// Callers that need a channel either test for null or throw NullReferenceException
        /// themselves.
        /// </summary>
        private TdmsChannel GetChannel(string ChannelGroupName, string ChannelName)
        {
            lock (syncCallsLock)
            {
                if (this.ChannelExists(ChannelGroupName, ChannelName) && this.ChannelGroupExists(ChannelGroupName))
                {
                    return GetChannelGroup(ChannelGroupName).GetChannel(ChannelName);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Looks the name up in the file's group collection. It needs a file created by CreateFile,
        /// because tdmsFile is dereferenced directly.
        /// </summary>
        public bool ChannelGroupExists(string ChannelGroupName)
        {
            lock (syncCallsLock)
            {
                return this.tdmsFile.GetChannelGroups().Contains(ChannelGroupName);
            }
        }

        /// <summary>
        /// Adds the group to the collection returned by GetChannelGroups. Duplicate names are kept
        /// out only by the existence checks in the CreateChannelGroup overloads.
        /// </summary>
        private void AddChannelGroup(string ChannelGroupName, string Description)
        {
            lock (syncCallsLock)
            {
                this.tdmsFile.GetChannelGroups().Add(new TdmsChannelGroup(ChannelGroupName, Description));
            }
        }

        /// <summary>
        /// Returns null for an unknown name instead of throwing. Some callers test the result for
        /// null, while others call into it directly.
        /// </summary>
        private TdmsChannelGroup GetChannelGroup(string ChannelGroupName)
        {
            lock (syncCallsLock)
            {
                if (this.ChannelGroupExists(ChannelGroupName))
                {
                    return this.tdmsFile.GetChannelGroup(ChannelGroupName);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Translates this library's data type enum into the TdmsDataType used when creating
        /// channels. DateTime maps to TimeStamp, and a value without a case throws
        /// NotImplementedException.
        /// </summary>
        private TdmsDataType GetNiTdmsDataType(TdmsSupportedDataTypes dataType)
        {
            lock (syncCallsLock)
            {
                switch (dataType)
                {
                    case TdmsSupportedDataTypes.Boolean:
                        return TdmsDataType.Boolean;

                    case TdmsSupportedDataTypes.Double:
                        return TdmsDataType.DoubleFloat;

                    case TdmsSupportedDataTypes.Float:
                        return TdmsDataType.SingleFloat;

                    case TdmsSupportedDataTypes.Int16:
                        return TdmsDataType.I16;

                    case TdmsSupportedDataTypes.Int32:
                        return TdmsDataType.I32;

                    case TdmsSupportedDataTypes.Int64:
                        return TdmsDataType.I64;

                    case TdmsSupportedDataTypes.Int8:
                        return TdmsDataType.I8;

                    case TdmsSupportedDataTypes.String:
                        return TdmsDataType.String;

                    case TdmsSupportedDataTypes.UInt16:
                        return TdmsDataType.U16;

                    case TdmsSupportedDataTypes.UInt32:
                        return TdmsDataType.U32;

                    case TdmsSupportedDataTypes.UInt64:
                        return TdmsDataType.U64;

                    case TdmsSupportedDataTypes.UInt8:
                        return TdmsDataType.U8;

                    case TdmsSupportedDataTypes.DateTime:
                        return TdmsDataType.TimeStamp;

                    default:
                        throw new NotImplementedException("Unknown Type.");
                }
            }
        }
    }
}
