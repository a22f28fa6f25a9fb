using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using RENDANOR.TDMS.ReadWrite;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    /// <summary>
    /// Writes ISupportTdms messages into one TDMS file at a time and rolls over to a new file once
    /// the size limit is passed. All public members take syncCallsLock, so the nested calls below
    /// re-enter the same monitor on one thread.
    /// </summary>
    internal class TdmsFileWriterAdapter : IFileTypeStrategy
    {
        private readonly object syncCallsLock = new object();
        private TdmsReaderWriter tdmsWriter;
        private bool FileReadyToWrite;
        private string CurrentFilePath;
        private bool TimestampsWritten;
        private readonly TdmsFileDescription TdmsFile;
        private readonly AnalogChannelSubscription SubscriptionDetails;

        public TdmsFileWriterAdapter(AnalogChannelSubscription SubscriptionDetails, TdmsFileDescription FileDescription)
        {
            this.SubscriptionDetails = SubscriptionDetails;
            this.TdmsFile = FileDescription;
        }

        /// <summary>
        /// Flags the adapter as not ready before saving, so a write that follows gets "File not
        /// ready." instead of reaching the null writer. Calling this before NewFile throws, since
        /// tdmsWriter is still null.
        /// </summary>
        public void CloseFile()
        {
            lock (syncCallsLock)
            {
                FileReadyToWrite = false;
                tdmsWriter.SaveFile();
                tdmsWriter.CloseFile();
                tdmsWriter = null;
            }
        }

        /// <summary>
        /// The order matters: the file must exist before groups, channels, properties and scaling
        /// are added, and it is saved before writes are enabled. Clearing TimestampsWritten makes
        /// every new file get its start properties from the first message written to it.
        /// </summary>
        public void NewFile()
        {
            lock (syncCallsLock)
            {
                TdmsFileDescription.FileProperties FileProperties = TdmsFile.fileProperties;
                tdmsWriter = new TdmsReaderWriter();

                CurrentFilePath = AdaptFilePathIfRequired(FileProperties.filePath);
                tdmsWriter.CreateFile(CurrentFilePath, true, true, true);
                tdmsWriter.SetStandardFileProperties(FileProperties.Name, FileProperties.Title, FileProperties.Author, FileProperties.Description);

                AddChannelGroups(TdmsFile.ChannelGroups);
                CreateTdmsProperties();
                AddChannelScaling();

                tdmsWriter.SaveFile();

                FileReadyToWrite = true;
                TimestampsWritten = false;
            }
        }

        /// <summary>
        /// The path is resolved again for every file, so on rollover the indexed path can differ
        /// from the previous one.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private string AdaptFilePathIfRequired(string TdmsFilePath)
        {
            lock (syncCallsLock)
            {
                TdmsFilePath = FileName.HandleFilePathTags(TdmsFilePath);
                TdmsFilePath = FileName.GetIndexedPathIfNeccessary(TdmsFilePath);
                FileName.CreateDirecotryIfNeccessary(TdmsFilePath);

                return TdmsFilePath;
            }          
        }

        [ExcludeFromCodeCoverage]
        private void AddChannelScaling()
        {
            lock (syncCallsLock)
            {
                // A null Scaling list means no channel gets scaling information.
                if (TdmsFile.Scaling != null)
                {
                    foreach (TdmsFileDescription.ChannelScaling scaling in TdmsFile.Scaling)
                    {
                        tdmsWriter.AddScalingInformation(scaling.ChannelGroupName, scaling.ChannelName, new TdmsChannelScalingInformation(scaling.Gain, scaling.Offset));
                    }
                }
            }            
        }

        /// <summary>
        /// A null message is ignored silently. A non-null message sent while no file is open
        /// throws.
        /// </summary>
        public void WriteToFile(EventAggregatorMessage Message)
        {
            lock (syncCallsLock)
            {
                if (Message != null)
                {
                    if (FileReadyToWrite)
                    {
                        WriteMessageToFile(Message);
                    }
                    else throw new Exception("File not ready.");
                }
            }
        }

        private void WriteMessageToFile(IEventAggregatorMessage Message)
        {
            lock (syncCallsLock)
            {
                // Only ISupportTdms messages can write themselves. Anything else throws
                // InvalidCastException, carrying the message text.
                if (Message is ISupportTdms)
                {
                    ISupportTdms tdmsMessage = Message as ISupportTdms;
                    CreateTimestamps(tdmsMessage);
                    tdmsMessage.AppendToTdms(tdmsWriter, SubscriptionDetails);
                }
                else throw new InvalidCastException(Message.ToString());

                // The size is checked after the append, so a file can grow past maxFileSize by one
                // message before it is replaced.
                if (GetFileSize() > TdmsFile.fileProperties.maxFileSize)
                {
                    ReplaceFile();
                }
            }
        }

        /// <summary>
        /// Start properties are written only once per file, taken from the first message.
        /// TimestampsWritten is set even when the message's CreateProperties does nothing.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void CreateTimestamps(ISupportTdms msg)
        {
            if (!TimestampsWritten)
            {
                msg.CreateProperties(tdmsWriter, SubscriptionDetails);
            }
            TimestampsWritten = true;
        }

        /// <summary>
        /// Runs inside the caller's lock, so no write can fall between closing the old file and
        /// opening the new one.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void ReplaceFile()
        {
            lock (syncCallsLock)
            {
                CloseFile();
                NewFile();
            }
        }

        [ExcludeFromCodeCoverage]
        private void AddChannelGroups(List<TdmsFileDescription.ChannelGroup> channelGroups)
        {
            lock (syncCallsLock)
            {
                // The groups must come before their channels. A null group list throws.
                foreach (TdmsFileDescription.ChannelGroup group in channelGroups)
                {
                    tdmsWriter.CreateChannelGroup(group.Name, group.Description);
                    foreach (TdmsFileDescription.Channel channel in group.Channels)
                    {
                        tdmsWriter.CreateChannel(group.Name, channel.Name, channel.TdmsChannelDataType, channel.Description, channel.UnitString);
                    }
                }
            }            
        }

        [ExcludeFromCodeCoverage]
        private void CreateTdmsProperties()
        {
            lock (syncCallsLock)
            {
                foreach (TdmsFileDescription.Property property in TdmsFile.Properties)
                {
                    CreateTdmsProperty(property);
                }
            }            
        }

        [ExcludeFromCodeCoverage]
        private void CreateTdmsProperty(TdmsFileDescription.Property tdmsProperty)
        {
            lock (syncCallsLock)
            {
                // Null entries in the property list are skipped.
                if (tdmsProperty != null)
                {
                    tdmsWriter.CreateProperty(tdmsProperty.ChannelGroupName, tdmsProperty.ChannelName, tdmsProperty.PropertyName, tdmsProperty.PropertyValue);
                }
            }            
        }

        /// <summary>
        /// Reads the length from disk, so it reflects only what the writer has already flushed.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public long GetFileSize()
        {
            lock (syncCallsLock)
            {
                FileInfo currentFile = new FileInfo(CurrentFilePath);
                return currentFile.Length;
            }           
        }

        /// <summary>
        /// True only between NewFile and CloseFile.
        /// </summary>
        public bool CanWrite()
        {
            lock (syncCallsLock)
            {
                return FileReadyToWrite;
            }            
        }
    }
}
