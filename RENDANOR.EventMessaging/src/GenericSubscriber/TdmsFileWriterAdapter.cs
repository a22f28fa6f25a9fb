/*
 * Writes subscribed analog and timed-channel messages into TDMS files through a TdmsWriter,
 * rebuilding the layout from a TdmsFileDescription in each file. NewFile creates the writer and
 * the file and marks the file ready. WriteToFile sends each message by its type to the matching
 * append routine, then compares the size on disk with maxFileSize and rolls over to a fresh file
 * when it is exceeded. CloseFile saves the file and releases the writer. All state is shared under
 * one lock, and methods holding it call each other, which works because C# locks are reentrant for
 * the same thread.
 */
using RENDANOR.TDMS.Writer;
using System;
using System.Collections.Generic;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    class TdmsFileWriterAdapter : IFileTypeStrategy
    {
        TdmsWriter tdmsWriter;

        /// <summary>
        /// False until NewFile finishes and false again from the start of CloseFile; WriteToFile
        /// throws while it is false.
        /// </summary>
        bool FileReadyToWrite;
        /// <summary>
        /// Records whether the first ISupportTdms message has already written its start properties
        /// into the current file.
        /// </summary>
        bool TimestampsWritten;
        string CurrentFilePath;
        readonly TdmsFileProperties TdmsFile;

        readonly AnalogChannelSubscription SubscriptionDetails;
        readonly List<TdmsChannelGroup> ChannelGroups;
        readonly List<TdmsProperty> tdmsProperties;
        readonly List<TdmsChannelScaling> scalings;
        readonly object syncCallsLock = new object();


        public TdmsFileWriterAdapter(AnalogChannelSubscription SubscriptionDetails, TdmsFileDescription FileDescription)
        {
            this.SubscriptionDetails = SubscriptionDetails;
            TdmsFile = FileDescription.FileProperties;
            ChannelGroups = FileDescription.ChannelGroups;
            tdmsProperties = FileDescription.TdmsProperties;
            scalings = FileDescription.Scaling;
        }
        /// <summary>
        /// Needs a writer from an earlier NewFile, because tdmsWriter is null before that and after
        /// a previous CloseFile. The flag is cleared first, so it stays false even if saving or
        /// closing throws.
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

        public void NewFile()
        {
            lock (syncCallsLock) 
            {
                // Each file gets a new writer. Groups and channels are created before the
                // properties and scaling that refer to them by name, and the file is saved before
                // the ready flag is set.
                tdmsWriter = new TdmsWriter();
                CurrentFilePath = AdaptFilePathIfRequired(TdmsFile.filePath);
                tdmsWriter.CreateFile(CurrentFilePath, true, true, true);
                tdmsWriter.SetStandardFileProperties(TdmsFile.Name, TdmsFile.Title, TdmsFile.Author, TdmsFile.Description);
                AddChannelGroups(ChannelGroups);
                CreateTdmsProperties();
                AddChannelScaling();

                tdmsWriter.SaveFile();
                FileReadyToWrite = true;
                // Clearing TimestampsWritten makes every new file get its start properties from
                // the first message written to it.
                TimestampsWritten = false;
            }
        }

        /// <summary>
        /// The configured path passes through FileName.HandleFilePathTags and then
        /// FileName.GetIndexedPathIfNecessary, and the directory step runs on that result. The
        /// result becomes CurrentFilePath, which GetFileSize later measures.
        /// </summary>
        private string AdaptFilePathIfRequired(string TdmsFilePath)
        {
            lock (syncCallsLock)
            {
                string FilePath = FileName.HandleFilePathTags(TdmsFilePath);
                string TdmsFileNameCandidate = FileName.GetIndexedPathIfNecessary(FilePath);
                FileName.CreateDirectoryIfNecessary(TdmsFileNameCandidate);

                return TdmsFileNameCandidate;
            }
        }

        private void AddChannelScaling()
        {
            lock (syncCallsLock) 
            {
                // A null scaling list is skipped, unlike the group and property lists.
                if (scalings!=null)
                {
                    foreach (TdmsChannelScaling ChannelScaling in scalings)
                        tdmsWriter.AddScalingInformation(ChannelScaling.ChannelGroupName, ChannelScaling.ChannelName, new TdmsChannelScalingInformation(ChannelScaling.Gain, ChannelScaling.Offset));
                }
            }
        }

        public void WriteToFile(EventAggregatorMessage Message)
        {
            lock (syncCallsLock)
            {
                // A null message, such as a null result from a converter, is ignored without error
                // even when no file is open.
                if (Message != null)
                {
                    if (FileReadyToWrite)
                        WriteMessageToFile(Message);
                    else
                        throw new Exception("File not ready.");
                }
            }
        }

        private void WriteMessageToFile(EventAggregatorMessage Message)
        {
            lock (syncCallsLock)
            {
                // An AnalogMessage whose publication details are neither of the two analog types
                // writes nothing but still reaches the size check below.
                if (Message is AnalogMessage)
                {
                    AnalogMessage analogMessage = Message as AnalogMessage;
                    if (analogMessage.publicationDetails is AnalogChannelPublicationDetails)
                        WriteSingleChannelToFile(analogMessage);
                    else if (analogMessage.publicationDetails is AnalogDevicePublicationDetails)
                        WriteWaveformsToFile(analogMessage);
                }
                else if (Message is TimedChannelMessages)
                {
                    TimedChannelMessages messages = Message as TimedChannelMessages;
                    foreach (TimedChannelMessage timedChannelMessage in messages.messages)
                    {                                                
                        foreach (TimedChannelPoint point in timedChannelMessage.TimedChannelPoints)
                        {
                            // For each point, the timestamp is written as DateTime to the timing
                            // channel, then each value is written as Double to the channel named
                            // by its key, all within the message's ChannelGroup.
                            tdmsWriter.AppendDataToChannel(timedChannelMessage.ChannelGroup, timedChannelMessage.TimingChannelName, point.timeStamp, TdmsSupportedDataTypes.DateTime);
                            foreach (KeyValuePair<string,double> channelValuePair in point.ChannelValuePairs)
                                tdmsWriter.AppendDataToChannel(timedChannelMessage.ChannelGroup, channelValuePair.Key, channelValuePair.Value, TdmsSupportedDataTypes.Double);                                                                                 
                        }
                    }
                }
                // Other messages that can write themselves do so.
                else if (Message is ISupportTdms)
                {
                    ISupportTdms tdmsMessage = Message as ISupportTdms;
                    // Start properties come only from the first such message in each file.
                    CreateTimestamps(tdmsMessage);
                    tdmsMessage.AppendToTdms(tdmsWriter, SubscriptionDetails);
                }
                else
                    throw (new InvalidCastException(Message.ToString()));

                // For example, with maxFileSize 10485760, a write that leaves the file at 10485761
                // bytes closes it and opens the next one through ReplaceFile.
                if (GetFileSize() > TdmsFile.maxFileSize)
                  ReplaceFile();
            }
        }

        private void CreateTimestamps(ISupportTdms msg)
        {
            if (!TimestampsWritten)
            {
                msg.CreateProperties(tdmsWriter, SubscriptionDetails);
            }
            TimestampsWritten = true;
        }

        public void ReplaceFile()
        {
            lock (syncCallsLock) 
            {
            // The old file is saved and closed before NewFile resolves the configured path again
            // for the replacement.
            CloseFile();
            NewFile();
            }
        }

        private void WriteWaveformsToFile(AnalogMessage analogMessage)
        {
            lock (syncCallsLock)
            {
                List<Waveform> Waveforms = new List<Waveform>();
                // Every subscribed channel at the publishing device's IP address contributes one
                // waveform, so one device message can feed several TDMS channels; all of them are
                // appended in one call, even when none matched.
                foreach (SubscribedAnalogChannel subscribedAnalogChannel in SubscriptionDetails.subscribedSources)
                {
                    if (subscribedAnalogChannel.IpAddress == (analogMessage.publicationDetails as AnalogDevicePublicationDetails).IpAddress)
                    {
                        AnalogDevicePublicationDetails analogDevicePublicationDetails = analogMessage.publicationDetails as AnalogDevicePublicationDetails;
                        short[] ChannelData = GetChannelDataFromTcpMessage(analogMessage.AnalogData as short[], subscribedAnalogChannel.AnalogChannel, analogDevicePublicationDetails.NumberOfDataSets, analogDevicePublicationDetails.TotalNumberOfChannels);
                        TdmsFileDestination subscribedFileDestination = subscribedAnalogChannel.FileDestination;
                        // The message's DataType is converted to TdmsSupportedDataTypes by its
                        // numeric value.
                        Waveforms.Add(new Waveform(subscribedFileDestination.GroupName, subscribedFileDestination.ChannelName, ChannelData, (TdmsSupportedDataTypes)(int)analogMessage.DataType));
                    }
                }
                tdmsWriter.AppendWaveforms<short>(Waveforms);
            }
        }

        private void WriteSingleChannelToFile(AnalogMessage analogMessage)
        {
            lock (syncCallsLock) 
            {
                string GroupName;
                string ChannelName;
                GetChannel(analogMessage, out GroupName, out ChannelName);
                tdmsWriter.AppendDataToChannel(GroupName, ChannelName, analogMessage.AnalogData, (TdmsSupportedDataTypes)(int)analogMessage.DataType);
            }
        }

        /// <summary>
        /// Samples are interleaved by data set, so the value for data set d sits at d *
        /// NumberOfAnalogChannel + ChannelNumber. With 4 channels, channel 2 of data set 3 is at
        /// index 14.
        /// </summary>
        private short[] GetChannelDataFromTcpMessage(short[] TcpMessage, int ChannelNumber, int NumberOfDataSets, int NumberOfAnalogChannel)
        {
            lock (syncCallsLock)
            {
                short[] ChannelDataSets = new short[NumberOfDataSets];
                for (int dataset = 0; dataset < NumberOfDataSets; dataset++)
                    ChannelDataSets[dataset] = TcpMessage[dataset * NumberOfAnalogChannel + ChannelNumber];
                return ChannelDataSets;
            }
        }

        private void AddChannelGroups(List<TdmsChannelGroup> channelGroups)
        {
            lock (syncCallsLock) 
            {
                foreach (TdmsChannelGroup tdmsChannelGroup in channelGroups)
                {
                    tdmsWriter.CreateChannelGroup(tdmsChannelGroup.Name, tdmsChannelGroup.Description);
                    foreach (TdmsChannel tdmsChannel in tdmsChannelGroup.Channels)
                        tdmsWriter.CreateChannel(tdmsChannelGroup.Name, tdmsChannel.Name, tdmsChannel.TdmsChannelDataType, tdmsChannel.Description, tdmsChannel.UnitString);
                }
            }
        }
        private void CreateTdmsProperties()
        {
            lock (syncCallsLock) 
            {
                foreach (TdmsProperty tdmsProperty in tdmsProperties)
                    CreateTdmsProperty(tdmsProperty);
            }
        }

        private void CreateTdmsProperty(TdmsProperty tdmsProperty)
        {
            lock (syncCallsLock) 
            {
                // A null entry in the property list is skipped.
                if (tdmsProperty != null)
                {
                    if ((tdmsProperty.ChannelGroupName == "") && (tdmsProperty.ChannelName == ""))
                        tdmsWriter.CreateFileProperty(tdmsProperty.PropertyName, tdmsProperty.PropertyValue);
                    else if ((tdmsProperty.ChannelGroupName != "") && (tdmsProperty.ChannelName == ""))
                        tdmsWriter.CreateChannelGroupProperty(tdmsProperty.ChannelGroupName, tdmsProperty.PropertyName, tdmsProperty.PropertyValue);
                    else if ((tdmsProperty.ChannelGroupName != "") && (tdmsProperty.ChannelName != ""))
                        tdmsWriter.CreateChannelProperty(tdmsProperty.ChannelGroupName, tdmsProperty.ChannelName, tdmsProperty.PropertyName, tdmsProperty.PropertyValue);
                }
            }
        }


        /// <summary>
        /// Matches on the analog channel number only. If several subscribed channels match, the
        /// last one wins; if none match, both names stay empty strings.
        /// </summary>
        private void GetChannel(AnalogMessage analogMessage, out string GroupName, out string ChannelName)
        {
            lock (syncCallsLock)
            {
                GroupName = "";
                ChannelName = "";
                foreach (SubscribedAnalogChannel subscribedAnalogChannel in SubscriptionDetails.subscribedSources)
                    if (subscribedAnalogChannel.AnalogChannel == (analogMessage.publicationDetails as AnalogChannelPublicationDetails).AnalogChannel)
                    {
                        GroupName = subscribedAnalogChannel.FileDestination.GroupName;
                        ChannelName = subscribedAnalogChannel.FileDestination.ChannelName;
                    }
            }
        }

        /// <summary>
        /// Reads the length of the file at CurrentFilePath from disk rather than asking the writer.
        /// </summary>
        public long GetFileSize()
        {
            lock (syncCallsLock) 
            {
                System.IO.FileInfo TdmsFileInfo = new System.IO.FileInfo(CurrentFilePath);
                return TdmsFileInfo.Length;
            }
        }

       
        public bool CanWrite()
        {
            lock (syncCallsLock) 
            {
                return FileReadyToWrite;
            }
        }
    }
}
