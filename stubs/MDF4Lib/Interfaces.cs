// Stand-in for the native MDF4 library (MDF4Lib): the interfaces the .NET wrapper points to. Each is
// an unmanaged struct holding a handle to a managed model object (see Native and Model); the
// methods compute their results from that model.
using System;
using System.Linq;

namespace MDF4Lib
{
    /// <summary>
    /// The native IChannel: a handle to the ChannelModel it stands for.
    /// </summary>
    public unsafe struct IChannel
    {
        internal IntPtr Handle;

        internal ChannelModel M => (ChannelModel)Native.Target(Handle);

        public string GetName<E>(ref E errorCode) where E : struct => M.Name;
        /// <summary>
        /// This stub leaves sourceId and indexInSource unchanged and returns only the message name,
        /// unlike the real library, which also writes the message's source id and its index within
        /// that source into them.
        /// </summary>
        public string GetMessageName<E>(ref E errorCode, ref long sourceId, ref long indexInSource) where E : struct => M.MessageName;
        public string GetExtendedNamePrefix<E>(ref E errorCode) where E : struct => M.ExtendedNamePrefix;
        public string GetDisplayName<E>(ref E errorCode) where E : struct => M.DisplayName;
        public string GetDescription<E>(ref E errorCode) where E : struct => M.Description;
        public IComment* GetComment<E>(ref E errorCode) where E : struct => Native.New<IComment>(M.Comment);
        public ISourceInfo* GetSourceInfo<E>(ref E errorCode) where E : struct => Native.New<ISourceInfo>(M.Source);
        public int GetCompositionType<E>(ref E errorCode) where E : struct => M.CompositionType;
        public int GetComponentType<E>(ref E errorCode) where E : struct => M.ComponentType;
        public IConversion* GetConversion<E>(ref E errorCode) where E : struct => Native.New<IConversion>(M.Conversion);
        public IUnit* GetUnit<E>(bool channelOnly, ref E errorCode) where E : struct => Native.New<IUnit>(M.Unit ?? (channelOnly ? null : M.Conversion?.Unit));
        public byte GetPrecision<E>(bool channelOnly, ref E errorCode) where E : struct => channelOnly || M.Conversion == null ? M.Precision : M.Conversion.Precision;
        public IChannelGroup* GetChannelGroup<E>(ref E errorCode) where E : struct => Native.New<IChannelGroup>(M.Group);
        public IChannelSet* GetChildChannelSet<E>(int filterFlags, ref E errorCode) where E : struct => Native.New<IChannelSet>(ChannelModel.Filter(M.Children, filterFlags));
        public ulong GetAttachmentCount<E>(ref E errorCode) where E : struct => (ulong)M.Attachments.Count;
        public IAttachment* GetAttachment<E>(ulong index, ref E errorCode) where E : struct => Native.New<IAttachment>(Native.At(M.Attachments, index, ref errorCode));
        public IAttachment* GetSyncStreamAttachment<E>(ref E errorCode) where E : struct => Native.New<IAttachment>(M.SyncAttachment);
        public IDataPointer* CreateDataPointer<E>(ref E errorCode) where E : struct => Native.New<IDataPointer>(new DataPointerModel(M.Group));
        public IChannel* CreateChildDataChannel<E>(string name, uint relativeByteOffset, uint bitCount, int channelDataType, IComment* comment, IUnit* unit, IConversion* conversion, int flags, uint invalBitPos, byte bitOffset, ref E errorCode) where E : struct => Native.New<IChannel>(M.AddChild(ChannelModel.Fixed, name, relativeByteOffset, bitCount, channelDataType, Native.Get<CommentModel>(comment), Native.Get<UnitModel>(unit), Native.Get<ConversionModel>(conversion), null, flags, invalBitPos, bitOffset, ref errorCode));
        public IChannel* CreateChildMLSDChannel<E>(string name, uint relativeByteOffset, IChannel* sizeChannel, uint maxByteCount, int channelDataType, IComment* comment, IUnit* unit, IConversion* conversion, int flags, uint invalBitPos, ref E errorCode) where E : struct => Native.New<IChannel>(M.AddChild(ChannelModel.Mlsd, name, relativeByteOffset, maxByteCount * 8, channelDataType, Native.Get<CommentModel>(comment), Native.Get<UnitModel>(unit), Native.Get<ConversionModel>(conversion), null, flags, invalBitPos, 0, ref errorCode, Native.Get<ChannelModel>(sizeChannel)));
        public IChannel* CreateChildVLSDChannel<E>(string name, uint relativeByteOffset, int channelDataType, IComment* comment, IUnit* unit, IConversion* conversion, int flags, uint invalBitPos, ref E errorCode) where E : struct => Native.New<IChannel>(M.AddChild(ChannelModel.Vlsd, name, relativeByteOffset, 64, channelDataType, Native.Get<CommentModel>(comment), Native.Get<UnitModel>(unit), Native.Get<ConversionModel>(conversion), null, flags, invalBitPos, 0, ref errorCode));
        public IChannel* GetDefaultXChannel<E>(ref E errorCode) where E : struct => Native.New<IChannel>(M.Group.Master(1));
        public IDataPointer* CreateDataPointerEx<E>(int flags, ref E errorCode) where E : struct => Native.New<IDataPointer>(new DataPointerModel(M.Group));
        public int ConvertToArray(ushort dimCount, ulong[] dimSizeArray, int arrayType, int arrayProperties, uint arg4, uint arg5) => M.ConvertToArray(dimCount, dimSizeArray, arrayType, arrayProperties);
        public IArrayInfo* GetArrayInfo<E>(ref E errorCode) where E : struct => Native.New<IArrayInfo>(M.Array ?? Native.Fail<ArrayModel, E>(ref errorCode, Err.eNotFound));
        /// <summary>
        /// The filterFlags argument is ignored in this stub, so every event that the file links to
        /// this channel is returned, unlike the real library, which narrows the set by those flags;
        /// the same holds for the other GetEventSet methods.
        /// </summary>
        public IEventSet* GetEventSet<E>(int filterFlags, ref E errorCode) where E : struct => Native.New<IEventSet>(M.Group.File.EventsOf(M));
    }

    /// <summary>
    /// The native IFile: a handle to the FileModel it stands for.
    /// </summary>
    public unsafe struct IFile
    {
        internal IntPtr Handle;

        internal FileModel M => (FileModel)Native.Target(Handle);

        public IFormatInfo* GetFormatInfo<E>(ref E errorCode) where E : struct => Native.New<IFormatInfo>(M);
        public bool HasWriteAccess<E>(ref E errorCode) where E : struct => M.Writable;
        public bool IsSorted<E>(ref E errorCode) where E : struct => M.Groups.TrueForAll(g => g.IsSorted);
        public IComment* GetComment<E>(ref E errorCode) where E : struct => Native.New<IComment>(M.Comment);
        public string GetPlainCommentText<E>(ref E errorCode) where E : struct => M.Comment.PlainText;
        public string GetAuthor<E>(ref E errorCode) where E : struct => M.StandardField(0)?.Value;
        public string GetDepartment<E>(ref E errorCode) where E : struct => M.StandardField(1)?.Value;
        public string GetProject<E>(ref E errorCode) where E : struct => M.StandardField(2)?.Value;
        public string GetSubject<E>(ref E errorCode) where E : struct => M.StandardField(3)?.Value;
        public ulong GetAdditionalCommentFieldCount<E>(ref E errorCode) where E : struct => (ulong)M.AdditionalFields.Count;
        public string GetAdditionalCommentFieldName<E>(ulong index, ref E errorCode) where E : struct => Native.At(M.AdditionalFields, index, ref errorCode)?.Name;
        public string GetAdditionalCommentFieldValue<E>(ulong index, ref E errorCode) where E : struct => Native.At(M.AdditionalFields, index, ref errorCode)?.Value;
        public ICreatorInfo* GetCreatorInfo<E>(ref E errorCode) where E : struct => Native.New<ICreatorInfo>(M.History[0]);
        public ITimeStamp* GetStartTime<E>(ref E errorCode) where E : struct => Native.New<ITimeStamp>(M.StartTime);
        public double GetStartAngle<E>(ref E errorCode) where E : struct => M.StartAngle;
        public double GetStartDistance<E>(ref E errorCode) where E : struct => M.StartDistance;
        public IChannelSet* GetChannelSet<E>(int filterFlags, ref E errorCode) where E : struct => Native.New<IChannelSet>(ChannelModel.Filter(M.Groups.SelectMany(g => g.Channels), filterFlags));
        public ulong GetChannelGroupCount<E>(ref E errorCode) where E : struct => (ulong)M.Groups.Count;
        public IChannelGroup* GetChannelGroup<E>(ulong index, ref E errorCode) where E : struct => Native.New<IChannelGroup>(Native.At(M.Groups, index, ref errorCode));
        public ulong GetAttachmentCount<E>(ref E errorCode) where E : struct => (ulong)M.Attachments.Count;
        public IAttachment* GetAttachment<E>(ulong index, ref E errorCode) where E : struct => Native.New<IAttachment>(Native.At(M.Attachments, index, ref errorCode));
        public ulong GetFileHistoryLogCount<E>(ref E errorCode) where E : struct => (ulong)M.History.Count;
        public ICreatorInfo* GetFileHistoryLog<E>(ulong index, ref E errorCode) where E : struct => Native.New<ICreatorInfo>(Native.At(M.History, index, ref errorCode));
        public IGroupDataPointer* CreateGroupDataPointer<E>(ref E errorCode) where E : struct => Native.New<IGroupDataPointer>(new GroupPointerModel());
        public IFactory* GetFactory<E>(ref E errorCode) where E : struct => Native.New<IFactory>(M);
        public IChannelGroup* CreateChannelGroup<E>(string acquisitionName, ISourceInfo* acquisitionSource, IComment* comment, ref E errorCode) where E : struct => Native.New<IChannelGroup>(M.AddGroup(acquisitionName, Native.Get<SourceInfoModel>(acquisitionSource), Native.Get<CommentModel>(comment), ref errorCode));
        public IAttachment* CreateAttachment<E>(string filePath, string mimeType, IComment* comment, bool embedded, int compressionLevel, bool calculateMD5, object progressCallback, ref E errorCode) where E : struct => Native.New<IAttachment>(M.AddAttachment(AttachmentModel.FromFile(filePath, mimeType, Native.Get<CommentModel>(comment), embedded, compressionLevel, calculateMD5, progressCallback, ref errorCode), ref errorCode));
        public IAttachment* CreateEmbeddedAttachment<E>(byte[] buffer, string mimeType, IComment* comment, int compressionLevel, bool calculateMD5, object progressCallback, ref E errorCode) where E : struct => Native.New<IAttachment>(M.AddAttachment(AttachmentModel.FromData(buffer, mimeType, Native.Get<CommentModel>(comment), compressionLevel, calculateMD5, progressCallback), ref errorCode));
        /// <summary>
        /// This stub always reports no bus event, and GetBusEventType below always gives 0,
        /// whatever the file holds, unlike the real library, which inspects the file's groups for
        /// bus logging.
        /// </summary>
        public bool ContainsBusEvent<E>(ref E errorCode) where E : struct => false;
        public int GetBusEventType<E>(ref E errorCode) where E : struct => 0;
        public IFileSizeObserver* GetFileSizeObserver<E>(ref E errorCode) where E : struct => Native.New<IFileSizeObserver>(M);
        public IEventSet* GetEventSet<E>(int filterFlags, ref E errorCode) where E : struct => Native.New<IEventSet>(new EventSetModel(M.Events));
        public IEvent* CreateEventW<E>(int type, int cause, string name, long syncBase, double syncFactor, int syncType, IComment* comment, ref E errorCode) where E : struct => Native.New<IEvent>(M.AddEvent(type, cause, name, syncBase * syncFactor, syncType, Native.Get<CommentModel>(comment), ref errorCode));
        public IEvent* CreateEventW<E>(int type, int cause, string name, double timeInSeconds, IComment* comment, ref E errorCode) where E : struct => Native.New<IEvent>(M.AddEvent(type, cause, name, timeInSeconds, 1, Native.Get<CommentModel>(comment), ref errorCode));
        public Field GetStandardCommentFieldProperties<E>(int type, ref E errorCode) where E : struct => M.StandardField(type) ?? Native.Fail<Field, E>(ref errorCode, Err.eNotFound);
        public Field GetAdditionalCommentFieldProperties<E>(ulong index, ref E errorCode) where E : struct => Native.At(M.AdditionalFields, index, ref errorCode);
        public Field[] GetAdditionalCommentFieldPropertiesList<E>(ref E errorCode) where E : struct => M.AdditionalFields.ToArray();
        public void Close() => M.Close();
        public int SetCommentTextAndFields(string comment, string author, string department, string project, string subject, Field[] additionalCommentFields, int mergeFlags) => M.SetCommentTextAndFields(comment, author, department, project, subject, additionalCommentFields, mergeFlags);
    }

    /// <summary>
    /// The native IFileManager: a handle to the ManagerModel it stands for.
    /// </summary>
    public unsafe struct IFileManager
    {
        internal IntPtr Handle;

        internal ManagerModel M => (ManagerModel)Native.Target(Handle);

        public IFile* OpenFile<E>(string filePath, ref E errorCode, int mode, bool allowMultiThreading) where E : struct => Native.New<IFile>(M.Open(filePath, mode, ref errorCode));
        public int SortFile(string srcFilePath, string dstFilePath, uint flags, object progressCallback) => M.Sort(srcFilePath, dstFilePath, flags, progressCallback);
        public string GetLibraryVersion(ref byte majorVersion, ref byte minorVersion, ref byte revision) => ManagerModel.Version(ref majorVersion, ref minorVersion, ref revision);
        public string GetInterfaceVersion(ref byte majorVersion, ref byte minorVersion, ref byte revision) => ManagerModel.Version(ref majorVersion, ref minorVersion, ref revision);
        public ushort GetMaxSupportedMdfVersion(byte majorVersion) => (ushort)(majorVersion == 4 ? 420 : majorVersion == 3 ? 330 : 0);
        public int LogMessage(int logLevel, string message) => M.Log(logLevel, message);
        public IntPtr RegisterLogSink(object logSink, int minimumLevel) => M.AddSink(logSink, minimumLevel);
        public void UnregisterLogSink(IntPtr token) => M.RemoveSink(token);
        public IFileManager* AddRef() => Native.New<IFileManager>(M);
        /// <summary>
        /// License level, customer name and serial number are fixed values in this stub and do not
        /// depend on any installed license, unlike the real library, which reports the license in
        /// use.
        /// </summary>
        public int GetLicenseLevel() => 0;
        public string GetCustomerName() => "";
        public string GetSerialNumber() => "";
        public IFile* CreateFile<E>(string filePath, ushort mdfVersion, ref E errorCode, uint flags, bool allowMultiThreading, string progId) where E : struct => Native.New<IFile>(M.Create(filePath, mdfVersion, progId, ref errorCode));
        public int FinalizeFile(string srcFilePath, string dstFilePath, uint flags, object progressCallback) => M.FinalizeFile(srcFilePath, dstFilePath, flags, progressCallback);
        public int ValidateFile(string filePath, uint flags, object validateFileCallback, object progressCallback) => M.Validate(filePath, flags, validateFileCallback, progressCallback);
    }

    /// <summary>
    /// The native IFactory: a handle to the FileModel it stands for.
    /// </summary>
    public unsafe struct IFactory
    {
        internal IntPtr Handle;

        internal FileModel M => (FileModel)Native.Target(Handle);

        public IComment* CreateComment<E>(string text, bool isXml, ref E errorCode) where E : struct => Native.New<IComment>(CommentModel.Create(text, isXml, ref errorCode));
        public IComment* CreateComment<E>(string text, bool isXml, ref E errorCode, int parentType, Field[] commentFields, string plainText, int options) where E : struct => Native.New<IComment>(CommentModel.Create(text, isXml, ref errorCode, parentType, commentFields, plainText, options));
        public IUnit* CreateUnit<E>(string text, bool isXml, ref E errorCode) where E : struct => Native.New<IUnit>(new UnitModel { Text = text, IsXml = isXml });
        public ISourceInfo* CreateSourceInfo<E>(string name, string path, int type, int busType, IComment* comment, ref E errorCode) where E : struct => Native.New<ISourceInfo>(new SourceInfoModel { Name = name, Path = path, Type = type, BusType = busType, Comment = Native.Get<CommentModel>(comment) });
        public IConversion* CreateIdentityConversion<E>(IUnit* unit, string name, IComment* comment, ref E errorCode) where E : struct => Native.New<IConversion>(ConversionModel.Create(0, unit, name, comment));
        public IConversion* CreateLinearConversion<E>(double factor, double offset, IUnit* unit, string name, IComment* comment, ref E errorCode) where E : struct => Native.New<IConversion>(ConversionModel.Create(1, unit, name, comment, new[] { offset, factor }));
        public IConversion* CreateRationalConversion<E>(double[] parameterArray, int type, IUnit* unit, string name, IComment* comment, ref E errorCode) where E : struct => Native.New<IConversion>(ConversionModel.Create(type, unit, name, comment, parameterArray));
        /// <summary>
        /// The syntaxVersion argument is ignored in this stub, so the formula text is stored as
        /// given, unlike the real library, which reads the text in the requested syntax.
        /// </summary>
        public IConversion* CreateAlgebraicConversion<E>(string formulaText, int syntaxVersion, IUnit* unit, string name, IComment* comment, ref E errorCode) where E : struct => Native.New<IConversion>(ConversionModel.CreateAlgebraic(formulaText, unit, name, comment, ref errorCode));
        public IConversion* CreateValue2ValueConversion<E>(TableEntry[] value2ValueArray, bool interpolate, IUnit* unit, string name, IComment* comment, ref E errorCode) where E : struct => Native.New<IConversion>(ConversionModel.Create(interpolate ? 4 : 5, unit, name, comment, null, value2ValueArray));
        public IConversion* CreateValue2TextConversion<E>(TableEntry[] value2TextArray, string defaultValue, string name, IComment* comment, ref E errorCode) where E : struct => Native.New<IConversion>(ConversionModel.Create(7, null, name, comment, null, value2TextArray, new TableEntry { Text = defaultValue }));
        public IConversion* CreateText2ValueConversion<E>(TableEntry[] text2ValueArray, double defaultValue, IUnit* unit, string name, IComment* comment, ref E errorCode) where E : struct => Native.New<IConversion>(ConversionModel.Create(9, unit, name, comment, null, text2ValueArray, new TableEntry { Value = defaultValue }));
        public IConversion* CreateText2TextConversion<E>(TableEntry[] text2TextArray, string defaultValue, string name, IComment* comment, ref E errorCode) where E : struct => Native.New<IConversion>(ConversionModel.Create(10, null, name, comment, null, text2TextArray, new TableEntry { Text = defaultValue }));
        public IConversion* CreateValueRange2ValueConversion<E>(TableEntry[] valueRange2ValueArray, double defaultValue, IUnit* unit, string name, IComment* comment, ref E errorCode) where E : struct => Native.New<IConversion>(ConversionModel.Create(6, unit, name, comment, null, valueRange2ValueArray, new TableEntry { Value = defaultValue }));
        public IConversion* CreateValueRange2TextConversion<E>(TableEntry[] valueRange2TextArray, string defaultValue, string name, IComment* comment, ref E errorCode) where E : struct => Native.New<IConversion>(ConversionModel.Create(8, null, name, comment, null, valueRange2TextArray, new TableEntry { Text = defaultValue }));
        public IConversion* CreateStatusStringTableConversion<E>(TableEntry[] valueRange2TextArray, IConversion* mainConversion, string name, IComment* comment, ref E errorCode) where E : struct => Native.New<IConversion>(ConversionModel.StatusStringTable(8, valueRange2TextArray, mainConversion, name, comment));
        public IConversion* CreatePartialConversion<E>(TableEntry[] valueRange2TextOrConversionArray, TableEntry defaultValue, string name, IComment* comment, ref E errorCode) where E : struct => Native.New<IConversion>(ConversionModel.Partial(8, valueRange2TextOrConversionArray, defaultValue, name, comment));
        public ISourceInfo* CreateBusSourceInfoMdf3<E>(uint busChannelNumber, string messageName, uint messageID, string description, ref E errorCode) where E : struct => Native.New<ISourceInfo>(new SourceInfoModel { Name = messageName, Path = description, Type = 2, BusType = 2, BusChannel = busChannelNumber, MessageId = messageID });
        public ISourceInfo* CreateEcuSourceInfoMdf3<E>(string deviceName, string description, ushort moduleNumber, uint address, ref E errorCode) where E : struct => Native.New<ISourceInfo>(new SourceInfoModel { Name = deviceName, Path = description, Type = 1, BusChannel = moduleNumber, MessageId = address });
        public IUnit* GetOrCreateUnit<E>(string text, bool isXml, ref E errorCode) where E : struct => Native.New<IUnit>(M.GetOrCreateUnit(text, isXml));
    }

    /// <summary>
    /// The native IDataPointer: a handle to the DataPointerModel it stands for.
    /// </summary>
    public unsafe struct IDataPointer
    {
        internal IntPtr Handle;

        internal DataPointerModel M => (DataPointerModel)Native.Target(Handle);

        public bool GetInvalBitState<E>(IChannel* channel, ref E errorCode) where E : struct => M.Read(channel, ref errorCode, (r, c) => c.IsInvalid(r));
        public int MultiReadInvalBitState(IChannel* channel, ref bool[] stateArray, uint arrayElements, ref uint elementsRead, uint interval) => M.MultiRead(channel, ref stateArray, arrayElements, ref elementsRead, interval, (r, c) => c.IsInvalid(r));
        /// <summary>
        /// This stub always returns -1 and reports no compression type for the data, unlike the
        /// real library, which reports how the group's data blocks are zipped.
        /// </summary>
        public int GetZipType<E>(ref E errorCode) where E : struct => -1;
        public int ReadPhysValueDouble(IChannel* channel, ref double value, ref bool isValid) => M.ReadOne(channel, ref value, ref isValid, (r, c) => c.PhysDouble(r));
        public int ReadRawValueDouble(IChannel* channel, ref double value, ref bool isValid) => M.ReadOne(channel, ref value, ref isValid, (r, c) => c.RawDouble(r));
        public int ReadRawValueInt64(IChannel* channel, ref long value, ref bool isValid) => M.ReadOne(channel, ref value, ref isValid, (r, c) => c.RawInt64(r));
        public int ReadRawValueByteArray(IChannel* channel, ref byte[] byteArray, uint readSize, ref uint actualSize, ref bool isValid) => M.ReadBytes(channel, ref byteArray, readSize, ref actualSize, ref isValid);
        public int MultiReadRawValueInt64(IChannel* channel, ref long[] valueArray, uint arrayElements, ref uint elementsRead, uint interval) => M.MultiRead(channel, ref valueArray, arrayElements, ref elementsRead, interval, (r, c) => c.RawInt64(r));
        public int MultiReadRawValueByteArray(IChannel* channel, ref byte[][] bufferArray, uint arrayElements, uint bufferSize, ref uint[] dataSizeArray, ref uint elementsRead, uint interval) => M.MultiReadSized(channel, ref bufferArray, arrayElements, bufferSize, ref dataSizeArray, ref elementsRead, interval, (r, c) => c.Bytes(r));
        public int MultiReadRawValueByteArrayIntoStream(IChannel* channel, ref byte[] byteStream, uint streamLength, uint maxElementsToRead, ref uint[] dataSizeArray, ref uint elementsRead, uint interval) => M.MultiReadStream(channel, ref byteStream, streamLength, maxElementsToRead, ref dataSizeArray, ref elementsRead, interval);
        public int MultiReadTimeNsAndRawValueInt64(IChannel* channel, ref long[] timeStampArrayNs, ref long[] valueArray, uint arrayElements, ref uint elementsRead, uint interval) => M.MultiReadTimed(channel, ref timeStampArrayNs, ref valueArray, arrayElements, ref elementsRead, interval, (r, c) => c.RawInt64(r));
        public int MultiReadTimeNsAndRawValueByteArray(IChannel* channel, ref long[] timeStampArrayNs, ref byte[][] bufferArray, uint arrayElements, uint bufferSize, ref uint[] dataSizeArray, ref uint elementsRead, uint interval) => M.MultiReadTimedSized(channel, ref timeStampArrayNs, ref bufferArray, arrayElements, bufferSize, ref dataSizeArray, ref elementsRead, interval, (r, c) => c.Bytes(r));
        public int MultiReadPhysValueDoubleOfMultipleChannels(IntPtr[] channels, ref long[] timeStampArrayNs, ref double[][] valueArrays, uint arrayElements, ref uint elementsRead, uint interval) => M.MultiReadChannels(channels, ref timeStampArrayNs, ref valueArrays, arrayElements, ref elementsRead, interval);
        public int ReadValueString(IChannel* channel, ref string stringBuffer, uint readSize, ref uint actualSize, ref bool isValid, bool physical) => M.ReadString(channel, ref stringBuffer, readSize, ref actualSize, ref isValid, physical);
        public int MultiReadValueDouble(IChannel* channel, ref double[] valueArray, uint arrayElements, ref uint elementsRead, uint interval, bool physical) => M.MultiRead(channel, ref valueArray, arrayElements, ref elementsRead, interval, (r, c) => physical ? c.PhysDouble(r) : c.RawDouble(r));
        public int MultiReadValueStringIntern(IChannel* channel, ref string[] stringArray, uint arrayElements, uint stringSize, ref uint[] dataSizeArray, ref uint elementsRead, uint interval, bool physical) => M.MultiReadSized(channel, ref stringArray, arrayElements, stringSize, ref dataSizeArray, ref elementsRead, interval, (r, c) => c.Text(r, physical));
        public int MultiReadTimeNsAndValueDouble(IChannel* channel, ref long[] timeStampArrayNs, ref double[] valueArray, uint arrayElements, ref uint elementsRead, uint interval, bool physical) => M.MultiReadTimed(channel, ref timeStampArrayNs, ref valueArray, arrayElements, ref elementsRead, interval, (r, c) => physical ? c.PhysDouble(r) : c.RawDouble(r));
        public int MultiReadTimeNsAndValueString(IChannel* channel, ref long[] timeStampArrayNs, ref string[] stringArray, uint arrayElements, uint stringSize, ref uint[] dataSizeArray, ref uint elementsRead, uint interval, bool physical) => M.MultiReadTimedSized(channel, ref timeStampArrayNs, ref stringArray, arrayElements, stringSize, ref dataSizeArray, ref elementsRead, interval, (r, c) => c.Text(r, physical));
    }

    /// <summary>
    /// The native IDataWriter: a handle to the WriterModel it stands for.
    /// </summary>
    public unsafe struct IDataWriter
    {
        internal IntPtr Handle;

        internal WriterModel M => (WriterModel)Native.Target(Handle);

        public ulong GetRecordCount<E>(ref E errorCode) where E : struct => (ulong)M.Group.Records.Count;
        public int WriteRawValueDouble(IChannel* channel, double value) => M.Write(channel, (c, r) => c.SetRawDouble(r, value));
        public int WriteRawValueInt64(IChannel* channel, long value) => M.Write(channel, (c, r) => c.SetRawInt64(r, value));
        public int WriteRawValueByteArray(IChannel* channel, byte[] value) => M.Write(channel, (c, r) => c.SetBytes(r, value));
        public int SetInvalBitState(IChannel* channel, bool invalid) => M.Write(channel, (c, r) => c.SetInvalid(r, invalid));
        public int WriteRecord() => M.WriteRecord();
    }

    /// <summary>
    /// The native IEvent: a handle to the EventModel it stands for.
    /// </summary>
    public unsafe struct IEvent
    {
        internal IntPtr Handle;

        internal EventModel M => (EventModel)Native.Target(Handle);

        public string GetName<E>(ref E errorCode) where E : struct => M.Name;
        public IComment* GetComment<E>(ref E errorCode) where E : struct => Native.New<IComment>(M.Comment);
        public double GetSyncValue<E>(ref E errorCode) where E : struct => M.SyncValue;
        public double GetPreTrigInterval<E>(ref E errorCode) where E : struct => M.PreTrigger;
        public double GetPostTrigInterval<E>(ref E errorCode) where E : struct => M.PostTrigger;
        public ICreatorInfo* GetCreatorInfo<E>(ref E errorCode) where E : struct => Native.New<ICreatorInfo>(M.Creator);
        public IEvent* GetRangeEvent<E>(ref E errorCode) where E : struct => Native.New<IEvent>(M.Range);
        public IEvent* GetParentEvent<E>(ref E errorCode) where E : struct => Native.New<IEvent>(M.Parent);
        public uint GetScopeListCount<E>(ref E errorCode) where E : struct => (uint)M.Scope.Count;
        public IChannel* GetScopeListChannelItem<E>(uint index, ref E errorCode) where E : struct => Native.New<IChannel>(Native.At(M.Scope, index, ref errorCode) as ChannelModel);
        public IChannelGroup* GetScopeListGroupItem<E>(uint index, ref E errorCode) where E : struct => Native.New<IChannelGroup>(Native.At(M.Scope, index, ref errorCode) as GroupModel);
        public bool IsInScope<E>(IChannel* channel, ref E errorCode) where E : struct => M.IsInScope(Native.Get<ChannelModel>(channel));
        public ulong GetAttachmentCount<E>(ref E errorCode) where E : struct => (ulong)M.Attachments.Count;
        public IAttachment* GetAttachment<E>(ulong index, ref E errorCode) where E : struct => Native.New<IAttachment>(Native.At(M.Attachments, index, ref errorCode));
    }

    /// <summary>
    /// The native IEventSet: a handle to the EventSetModel it stands for.
    /// </summary>
    public unsafe struct IEventSet
    {
        internal IntPtr Handle;

        internal EventSetModel M => (EventSetModel)Native.Target(Handle);

        public IEvent* GetEventByIndex<E>(ulong index, ref E errorCode) where E : struct => Native.New<IEvent>(Native.At(M.Events, index, ref errorCode));
        public IEventSet* GetEventSubSet<E>(string eventName, int filterFlags, ref E errorCode) where E : struct => Native.New<IEventSet>(new EventSetModel(M.Events.Where(e => e.Name == eventName)));
        public ulong GetCount() => (ulong)M.Events.Count;
    }

    /// <summary>
    /// The native IComment: a handle to the CommentModel it stands for.
    /// </summary>
    public unsafe struct IComment
    {
        internal IntPtr Handle;

        internal CommentModel M => (CommentModel)Native.Target(Handle);

        public string GetText<E>(ref E errorCode) where E : struct => M.Text;
        public string GetXml<E>(ref E errorCode) where E : struct => M.Xml;
        public string GetPlainText<E>(ref E errorCode) where E : struct => M.PlainText;
        public int GetParentType<E>(ref E errorCode) where E : struct => M.ParentType;
        public ICommentFieldSet* GetCommentFieldSet<E>(int filterFlags, ref E errorCode) where E : struct => Native.New<ICommentFieldSet>(new FieldSetModel(M.Fields));
    }

    /// <summary>
    /// The native ICommentField: a handle to the Field it stands for.
    /// </summary>
    public unsafe struct ICommentField
    {
        internal IntPtr Handle;

        internal Field M => (Field)Native.Target(Handle);

        public string GetName<E>(ref E errorCode) where E : struct => M.Name;
        public uint GetValueCount<E>(ref E errorCode) where E : struct => (uint)(M.Values?.Length ?? 0);
        public string GetValue<E>(uint index, ref E errorCode) where E : struct => Native.At(M.Values ?? new string[0], index, ref errorCode);
        public string GetUnit<E>(ref E errorCode) where E : struct => M.Unit;
        public string GetDescription<E>(ref E errorCode) where E : struct => M.Description;
        public string GetLanguage<E>(ref E errorCode) where E : struct => M.Language;
        /// <summary>
        /// The historyIndex argument is ignored in this stub, so the field's single creator is
        /// returned for any index, unlike the real library, which picks the file history entry at
        /// that index.
        /// </summary>
        public ICreatorInfo* GetCreatorInfo<E>(ref E errorCode, ulong historyIndex) where E : struct => Native.New<ICreatorInfo>(M.Creator);
        public Field ToStruct<E>(ref E errorCode) where E : struct => M;
        public ICommentNode* GetParentNode<E>(ref E errorCode) where E : struct => Native.New<ICommentNode>(M.Parent);
    }

    /// <summary>
    /// The native ICommentFieldSet: a handle to the FieldSetModel it stands for.
    /// </summary>
    public unsafe struct ICommentFieldSet
    {
        internal IntPtr Handle;

        internal FieldSetModel M => (FieldSetModel)Native.Target(Handle);

        public ICommentField* GetFieldByIndex<E>(ulong index, ref E errorCode) where E : struct => Native.New<ICommentField>(Native.At(M.Fields, index, ref errorCode));
        public ulong GetCount() => (ulong)M.Fields.Count;
    }

    /// <summary>
    /// The native ICommentNode: a handle to the NodeModel it stands for.
    /// </summary>
    public unsafe struct ICommentNode
    {
        internal IntPtr Handle;

        internal NodeModel M => (NodeModel)Native.Target(Handle);

        public string GetName<E>(ref E errorCode) where E : struct => M.Name;
        public string GetDescription<E>(ref E errorCode) where E : struct => M.Description;
        public string GetLanguage<E>(ref E errorCode) where E : struct => M.Language;
        public ICreatorInfo* GetCreatorInfo<E>(ref E errorCode) where E : struct => Native.New<ICreatorInfo>(M.Creator);
        public ICommentNode* GetParentNode<E>(ref E errorCode) where E : struct => Native.New<ICommentNode>(M.Parent);
        public ICommentFieldSet* GetCommentFieldSet<E>(int filterFlags, ref E errorCode) where E : struct => Native.New<ICommentFieldSet>(new FieldSetModel(M.Fields));
    }

    /// <summary>
    /// The native ISourceInfo: a handle to the SourceInfoModel it stands for.
    /// </summary>
    public unsafe struct ISourceInfo
    {
        internal IntPtr Handle;

        internal SourceInfoModel M => (SourceInfoModel)Native.Target(Handle);

        public string GetName<E>(ref E errorCode) where E : struct => M.Name;
        public string GetPath<E>(ref E errorCode) where E : struct => M.Path;
        public IComment* GetComment<E>(ref E errorCode) where E : struct => Native.New<IComment>(M.Comment);
        public int GetSourceType() => M.Type;
        public int GetBusType() => M.BusType;
        public uint GetBusChannelNumber<E>(ref E errorCode) where E : struct => M.BusChannel;
        public bool IsSimulated() => M.Simulated;
        public int SetComment(IComment* comment) => Native.Ok(M.Comment = Native.Get<CommentModel>(comment));
    }

    /// <summary>
    /// The native IArrayInfo: a handle to the ArrayModel it stands for.
    /// </summary>
    public unsafe struct IArrayInfo
    {
        internal IntPtr Handle;

        internal ArrayModel M => (ArrayModel)Native.Target(Handle);

        public int GetType<E>(ref E errorCode) where E : struct => M.Type;
        public ushort GetDimCount<E>(ref E errorCode) where E : struct => (ushort)M.DimSizes.Length;
        public ulong GetDimSize<E>(ushort dimension, ref E errorCode) where E : struct => Native.At(M.DimSizes, dimension, ref errorCode);
        public IChannel* GetAxisChannel<E>(ushort dimension, ref E errorCode) where E : struct => Native.New<IChannel>(Native.At(M.Axes, dimension, ref errorCode));
        public IConversion* GetAxisConversion<E>(ushort dimension, ref E errorCode) where E : struct => Native.New<IConversion>(Native.At(M.AxisConversions, dimension, ref errorCode));
        public int GetFixAxisRawValues(ushort dimension, ref double[] axisValues, ulong arrayElements) => M.FixAxisValues(dimension, ref axisValues, arrayElements);
        public IChannel* GetDynamicSizeChannel<E>(ushort dimension, ref E errorCode) where E : struct => Native.New<IChannel>(Native.At(M.DynamicSizes, dimension, ref errorCode));
        public IChannel* GetInputQuantityChannel<E>(ushort dimension, ref E errorCode) where E : struct => Native.New<IChannel>(Native.At(M.InputQuantities, dimension, ref errorCode));
        public IChannel* GetOutputQuantityChannel<E>(ref E errorCode) where E : struct => Native.New<IChannel>(M.OutputQuantity);
        public IChannel* GetComparisonQuantityChannel<E>(ref E errorCode) where E : struct => Native.New<IChannel>(M.ComparisonQuantity);
    }

    /// <summary>
    /// The native IChannelGroup: a handle to the GroupModel it stands for.
    /// </summary>
    public unsafe struct IChannelGroup
    {
        internal IntPtr Handle;

        internal GroupModel M => (GroupModel)Native.Target(Handle);

        public IComment* GetComment<E>(ref E errorCode) where E : struct => Native.New<IComment>(M.Comment);
        public IComment* GetDataGroupComment<E>(ref E errorCode) where E : struct => Native.New<IComment>(M.DataGroupComment);
        public string GetAcquisitionName<E>(ref E errorCode) where E : struct => M.Name;
        public ISourceInfo* GetSourceInfo<E>(ref E errorCode) where E : struct => Native.New<ISourceInfo>(M.Source);
        public IChannel* GetMasterChannel<E>(int masterSyncType, ref E errorCode) where E : struct => Native.New<IChannel>(M.Master(masterSyncType));
        public IChannelSet* GetChannelSet<E>(int filterFlags, ref E errorCode) where E : struct => Native.New<IChannelSet>(ChannelModel.Filter(M.Channels, filterFlags));
        public bool IsSorted<E>(ref E errorCode) where E : struct => M.IsSorted;
        public IDataPointer* CreateDataPointer<E>(ref E errorCode) where E : struct => Native.New<IDataPointer>(new DataPointerModel(M));
        public bool ContainsBusEvent<E>(ref E errorCode) where E : struct => false;
        public int GetBusEventType<E>(ref E errorCode) where E : struct => 0;
        public IChannel* CreateMasterChannel<E>(string name, uint byteOffset, uint bitCount, int dataType, int syncType, IComment* comment, IUnit* unit, IConversion* conversion, ISourceInfo* channelSource, ref E errorCode) where E : struct => Native.New<IChannel>(M.AddMaster(name, byteOffset, bitCount, dataType, syncType, Native.Get<CommentModel>(comment), Native.Get<UnitModel>(unit), Native.Get<ConversionModel>(conversion), Native.Get<SourceInfoModel>(channelSource), ref errorCode));
        public IChannel* CreateMasterChannel<E>(string name, uint byteOffset, double conversionFactor, uint bitCount, int dataType, int syncType, IComment* comment, ref E errorCode) where E : struct => Native.New<IChannel>(M.AddMaster(name, byteOffset, bitCount, dataType, syncType, Native.Get<CommentModel>(comment), M.File.GetOrCreateUnit("s", false), conversionFactor == 1 ? null : ConversionModel.Create(1, null, null, null, new[] { 0, conversionFactor }), null, ref errorCode));
        public IChannel* CreateDataChannel<E>(string name, uint byteOffset, uint bitCount, int dataType, IComment* comment, IUnit* unit, IConversion* conversion, ISourceInfo* channelSource, int flags, uint invalBitPos, byte bitOffset, ref E errorCode) where E : struct => Native.New<IChannel>(M.AddChannel(ChannelModel.Fixed, name, byteOffset, bitCount, dataType, Native.Get<CommentModel>(comment), Native.Get<UnitModel>(unit), Native.Get<ConversionModel>(conversion), Native.Get<SourceInfoModel>(channelSource), flags, invalBitPos, bitOffset, ref errorCode));
        public IChannel* CreateVLSDChannel<E>(string name, uint byteOffset, int channelDataType, IComment* comment, IUnit* unit, IConversion* conversion, ISourceInfo* channelSource, int flags, uint invalBitPos, ref E errorCode) where E : struct => Native.New<IChannel>(M.AddChannel(ChannelModel.Vlsd, name, byteOffset, 64, channelDataType, Native.Get<CommentModel>(comment), Native.Get<UnitModel>(unit), Native.Get<ConversionModel>(conversion), Native.Get<SourceInfoModel>(channelSource), flags, invalBitPos, 0, ref errorCode));
        public IChannel* CreateMLSDChannel<E>(string name, uint byteOffset, IChannel* sizeChannel, uint maxByteCount, int dataType, IComment* comment, IUnit* unit, IConversion* conversion, ISourceInfo* channelSource, int flags, uint invalBitPos, ref E errorCode) where E : struct => Native.New<IChannel>(M.AddChannel(ChannelModel.Mlsd, name, byteOffset, maxByteCount * 8, dataType, Native.Get<CommentModel>(comment), Native.Get<UnitModel>(unit), Native.Get<ConversionModel>(conversion), Native.Get<SourceInfoModel>(channelSource), flags, invalBitPos, 0, ref errorCode, Native.Get<ChannelModel>(sizeChannel)));
        public IChannel* CreateStreamSyncChannel<E>(string name, uint byteOffset, IAttachment* streamAttachment, int syncType, uint bitCount, int dataType, IComment* comment, IUnit* unit, IConversion* conversion, ISourceInfo* channelSource, int flags, uint invalBitPos, ref E errorCode) where E : struct => Native.New<IChannel>(M.AddStreamSync(name, byteOffset, Native.Get<AttachmentModel>(streamAttachment), syncType, bitCount, dataType, Native.Get<CommentModel>(comment), Native.Get<UnitModel>(unit), Native.Get<ConversionModel>(conversion), Native.Get<SourceInfoModel>(channelSource), flags, invalBitPos, ref errorCode));
        /// <summary>
        /// The zipTypeAndLevel argument is ignored in this stub, so written data is never
        /// compressed, unlike the real library, which zips data blocks with the requested type and
        /// level.
        /// </summary>
        public IDataWriter* CreateDataWriter<E>(ref E errorCode, uint recordCountForWriteBuffer, int zipTypeAndLevel) where E : struct => Native.New<IDataWriter>(M.File.Writable ? new WriterModel(M, recordCountForWriteBuffer) : Native.Fail<WriterModel, E>(ref errorCode, Err.eNoWriteAccess));
        public ushort GetPathSeparatorChar<E>(ref E errorCode) where E : struct => M.PathSeparator;
        public IDataPointer* CreateDataPointerEx<E>(uint flags, ref E errorCode) where E : struct => Native.New<IDataPointer>(new DataPointerModel(M));
        public IEventSet* GetEventSet<E>(int filterFlags, ref E errorCode) where E : struct => Native.New<IEventSet>(M.File.EventsOf(M));
    }

    /// <summary>
    /// The native IChannelSet: a handle to the ChannelSetModel it stands for.
    /// </summary>
    public unsafe struct IChannelSet
    {
        internal IntPtr Handle;

        internal ChannelSetModel M => (ChannelSetModel)Native.Target(Handle);

        public IChannel* GetChannelByIndex<E>(ulong index, ref E errorCode) where E : struct => Native.New<IChannel>(Native.At(M.Channels, index, ref errorCode));
        public IChannel* GetChannelByName<E>(string channelName, ref E errorCode) where E : struct => Native.New<IChannel>(M.Channels.Find(c => c.Name == channelName) ?? Native.Fail<ChannelModel, E>(ref errorCode, Err.eNotFound));
        public IChannelSet* GetChannelSubSet<E>(string channelName, string extendedNamePrefix, int subSetFilterFlags, ref E errorCode) where E : struct => Native.New<IChannelSet>(M.SubSet(channelName, extendedNamePrefix, subSetFilterFlags));
        public ulong GetCount() => (ulong)M.Channels.Count;
    }

    /// <summary>
    /// The native ITimeStamp: a handle to the TimeStampModel it stands for.
    /// </summary>
    public unsafe struct ITimeStamp
    {
        internal IntPtr Handle;

        internal TimeStampModel M => (TimeStampModel)Native.Target(Handle);

        public ulong GetTimeStampNs<E>(bool localTime, ref E errorCode) where E : struct => M.Ns(localTime);
        public string GetTimeString<E>(bool localTime, bool addDate, bool addTimeZone, byte precisionForNs, ref E errorCode) where E : struct => M.Text(localTime, addDate, addTimeZone, precisionForNs);
        public int GetTimeParts(bool localTime, ref uint year, ref uint month, ref uint day, ref uint hour, ref uint minute, ref uint second, ref uint ns) => M.Parts(localTime, ref year, ref month, ref day, ref hour, ref minute, ref second, ref ns);
        public int GetTimeZoneOffset<E>(ref E errorCode) where E : struct => M.TimeZoneOffsetMinutes;
        public int GetDaylightSavingTimeOffset<E>(ref E errorCode) where E : struct => M.DstOffsetMinutes;
        public bool IsLocalTime() => (M.Flags & 1) != 0;
        public bool AreOffsetsValid() => (M.Flags & 2) != 0;
        public int GetFlags() => M.Flags;
    }

    /// <summary>
    /// The native IFormatInfo: a handle to the FileModel it stands for.
    /// </summary>
    public unsafe struct IFormatInfo
    {
        internal IntPtr Handle;

        internal FileModel M => (FileModel)Native.Target(Handle);

        public ushort GetVersionNumber() => M.Version;
        public string GetVersionString() => string.Format("{0}.{1:00}", M.Version / 100, M.Version % 100);
        public string GetProgramIdentifier() => M.ProgramId;
    }

    /// <summary>
    /// The native ICreatorInfo: a handle to the CreatorInfoModel it stands for.
    /// </summary>
    public unsafe struct ICreatorInfo
    {
        internal IntPtr Handle;

        internal CreatorInfoModel M => (CreatorInfoModel)Native.Target(Handle);

        public IComment* GetComment<E>(ref E errorCode) where E : struct => Native.New<IComment>(M.Comment);
        public ITimeStamp* GetTimeStamp<E>(ref E errorCode) where E : struct => Native.New<ITimeStamp>(M.Time);
        public string GetToolName<E>(ref E errorCode) where E : struct => M.ToolName;
        public string GetVendorName<E>(ref E errorCode) where E : struct => M.VendorName;
        public string GetToolVersion<E>(ref E errorCode) where E : struct => M.ToolVersion;
        public string GetUserName<E>(ref E errorCode) where E : struct => M.UserName;
    }

    /// <summary>
    /// The native IGroupDataPointer: a handle to the GroupPointerModel it stands for.
    /// </summary>
    public unsafe struct IGroupDataPointer
    {
        internal IntPtr Handle;

        internal GroupPointerModel M => (GroupPointerModel)Native.Target(Handle);

        public int AddChannelGroup<E>(IChannelGroup* channelGroup, ref E errorCode, long timeOffsetNs) where E : struct => M.Add(Native.Get<GroupModel>(channelGroup), timeOffsetNs);
        public ulong GetChannelGroupCount<E>(ref E errorCode) where E : struct => (ulong)M.Groups.Count;
        public IChannelGroup* GetChannelGroup<E>(ulong index, ref E errorCode) where E : struct => Native.New<IChannelGroup>(Native.At(M.Groups, index, ref errorCode));
        /// <summary>
        /// This stub does nothing and returns 0, unlike the real library, which binds the pointer
        /// to the calling thread.
        /// </summary>
        public int AttachToCurrentThread() => 0;
        public int SeekFirst() => M.SeekFirst();
        public int Inc(ulong steps) => M.Inc(steps);
        public int IncTimeNs(ulong timeIntervalNs) => M.IncTime((long)timeIntervalNs);
        public int IncTimeSec(double timeIntervalSec) => M.IncTime((long)Math.Round(timeIntervalSec * 1e9));
        public long GetPos<E>(ref E errorCode, int groupIndex) where E : struct => M.Pos(groupIndex, ref errorCode);
        public ulong GetRecordCount<E>(ref E errorCode, int groupIndex) where E : struct => M.RecordCount(groupIndex, ref errorCode);
        public long GetTimeNs<E>(ref E errorCode, int groupIndex) where E : struct => M.TimeNs(groupIndex, false, ref errorCode);
        public long GetNextTimeNs<E>(ref E errorCode, int groupIndex) where E : struct => M.TimeNs(groupIndex, true, ref errorCode);
        public int ReadValue(IChannel* channel, ref object value, ref bool isValid, uint readSize, int kind, int accessMode) => M.ReadValue(Native.Get<ChannelModel>(channel), ref value, ref isValid, readSize, kind, accessMode);
        public bool GetInvalBitState<E>(IChannel* channel, ref E errorCode, int accessMode) where E : struct => M.IsInvalid(Native.Get<ChannelModel>(channel), accessMode, ref errorCode);
    }

    /// <summary>
    /// The native IAttachment: a handle to the AttachmentModel it stands for.
    /// </summary>
    public unsafe struct IAttachment
    {
        internal IntPtr Handle;

        internal AttachmentModel M => (AttachmentModel)Native.Target(Handle);

        public string GetFileName<E>(ref E errorCode) where E : struct => M.FileName;
        public IComment* GetComment<E>(ref E errorCode) where E : struct => Native.New<IComment>(M.Comment);
        public string GetMimeType<E>(ref E errorCode) where E : struct => M.MimeType;
        public int GetType<E>(ref E errorCode) where E : struct => M.Type;
        public int ReadCheckSumMD5(ref byte[] checksum) => M.StoredMd5(ref checksum);
        public ICreatorInfo* GetCreatorInfo<E>(ref E errorCode) where E : struct => Native.New<ICreatorInfo>(M.Creator);
        public ulong GetEmbeddedSize<E>(ref E errorCode) where E : struct => (ulong)(M.Embedded?.Length ?? 0);
        public int ReadData(ref byte[] buffer, uint numberOfBytesToRead, ref uint numberOfBytesRead, ulong offset) => M.Read(ref buffer, numberOfBytesToRead, ref numberOfBytesRead, offset);
        public int CalculateCheckSumMD5(ref byte[] checksum, object progressCallback) => M.CalculateMd5(ref checksum, progressCallback);
        public string GetFilePath<E>(ref E errorCode) where E : struct => M.FilePath;
    }

    /// <summary>
    /// The native IFileSizeObserver: a handle to the FileModel it stands for.
    /// </summary>
    public unsafe struct IFileSizeObserver
    {
        internal IntPtr Handle;

        internal FileModel M => (FileModel)Native.Target(Handle);

        public IFile* GetFile() => Native.New<IFile>(M);
        public ulong GetEstimatedFileSize<E>(ref E errorCode) where E : struct => M.EstimatedSize();
    }

    /// <summary>
    /// The native IUnit: a handle to the UnitModel it stands for.
    /// </summary>
    public unsafe struct IUnit
    {
        internal IntPtr Handle;

        internal UnitModel M => (UnitModel)Native.Target(Handle);

        public string GetName<E>(ref E errorCode) where E : struct => M.Name;
        public bool IsXml() => M.IsXml;
        public string GetXml<E>(ref E errorCode) where E : struct => M.Xml;
    }

    /// <summary>
    /// The native IConversion: a handle to the ConversionModel it stands for.
    /// </summary>
    public unsafe struct IConversion
    {
        internal IntPtr Handle;

        internal ConversionModel M => (ConversionModel)Native.Target(Handle);

        public string GetName<E>(ref E errorCode) where E : struct => M.Name;
        public IComment* GetComment<E>(ref E errorCode) where E : struct => Native.New<IComment>(M.Comment);
        public IConversion* GetInverse<E>(ref E errorCode) where E : struct => Native.New<IConversion>(M.InverseConversion);
        public IUnit* GetUnit<E>(ref E errorCode) where E : struct => Native.New<IUnit>(M.Unit);
        public byte GetPrecision<E>(ref E errorCode) where E : struct => M.Precision;
        public IFile* GetFile<E>(ref E errorCode) where E : struct => Native.New<IFile>(M.File);
        public bool IsPartialConversion<E>(ref E errorCode) where E : struct => M.IsPartial;
        public int GetStatusStringTableType<E>(ref E errorCode) where E : struct => M.StatusTableType;
        public uint GetParameterCount<E>(ref E errorCode) where E : struct => (uint)(M.Parameters?.Length ?? 0);
        public double[] GetParameterValues<E>(ref E errorCode) where E : struct => M.Parameters;
        public double GetParameterValue<E>(uint index, ref E errorCode) where E : struct => Native.At(M.Parameters ?? new double[0], index, ref errorCode);
        /// <summary>
        /// The syntaxVersion argument is ignored in this stub, so the stored formula is returned as
        /// is, unlike the real library, which gives the formula in the requested syntax version.
        /// </summary>
        public string GetFormulaText<E>(int syntaxVersion, ref E errorCode) where E : struct => M.Formula;
        public uint GetTableEntryCount<E>(ref E errorCode) where E : struct => (uint)(M.IsStatusTable ? M.Main.Table.Count : M.Table.Count);
        public uint GetStatusStringTableEntryCount<E>(ref E errorCode) where E : struct => (uint)(M.IsStatusTable ? M.Table.Count : 0);
        public TableEntry[] GetTableEntries(bool statusTable) => (statusTable ? M : M.IsStatusTable ? M.Main : M).Table.Select(ConversionModel.Export).ToArray();
        public TableEntry GetTableDefault() => ConversionModel.Export(M.Default);
    }
}
