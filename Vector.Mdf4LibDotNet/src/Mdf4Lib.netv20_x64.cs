/*
 * Declares the contracts for a native MDF file library, along with the enums their methods take
 * and return. IFileManager opens, creates, sorts, finalizes and validates files, and it reports
 * back through log-sink, progress and validation callback interfaces that the caller implements.
 * Most queries come in pairs: one returns the value directly, and the other also fills a ref
 * ErrorCode. Several objects expose GetPtr to hand out an IntPtr to the native object behind them.
 * Every bool marked MarshalAs U1 crosses the native boundary as one byte, and every interface
 * extends IDisposable.
 */
namespace Vector.Mdf4LibDotNet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Entry point for whole-file operations. Overloads that take a ref ErrorCode report status
	/// through that argument while still returning the IFile. Overloads that take a uint flags sit
	/// beside ones taking the matching flags enum, so a combined raw value can be passed directly.
	/// For example, SortFile with 129 sets eOverwriteDestinationFile (1) and eCheckTime (128).
	/// </summary>
	public interface IFileManager : IDisposable
	{
		IntPtr GetPtr();
		IFile OpenFile(string filePath);
		IFile OpenFile(string filePath, OpenFileMode mode);
		IFile OpenFile(string filePath, OpenFileMode mode, [MarshalAs(UnmanagedType.U1)] bool allowMultiThreading);
		IFile OpenFile(string filePath, ref ErrorCode errorCode, OpenFileMode mode, [MarshalAs(UnmanagedType.U1)] bool allowMultiThreading);
		ErrorCode SortFile(string srcFilePath, string dstFilePath);
		ErrorCode SortFile(string srcFilePath, string dstFilePath, SortFileOptionFlags flags);
		ErrorCode SortFile(string srcFilePath, string dstFilePath, uint flags, IProgressCallback progressCallback);
		ErrorCode SortFile(string srcFilePath, string dstFilePath, SortFileOptionFlags flags, IProgressCallback progressCallback);
		/// <summary>
		/// The major, minor and revision bytes come back through the ref arguments, while the
		/// return value is a string. GetInterfaceVersion follows the same shape.
		/// </summary>
		string GetLibraryVersion(ref byte majorVersion, ref byte minorVersion, ref byte revision);
		string GetInterfaceVersion(ref byte majorVersion, ref byte minorVersion, ref byte revision);
		/// <summary>
		/// Takes only a major version byte and answers with a ushort, the same type CreateFile
		/// takes as mdfVersion.
		/// </summary>
		ushort GetMaxSupportedMdfVersion(byte majorVersion);
		/// <summary>
		/// Pairs with UnregisterLogSink, which takes the same ILogSink instance.
		/// </summary>
		ErrorCode RegisterLogSink(ILogSink logSink, LogSinkLevel minimumLevel);
		ErrorCode UnregisterLogSink(ILogSink logSink);
		ErrorCode LogMessage(LogSinkLevel logLevel, string message);
		LicenseLevel GetLicenseLevel();
		string GetCustomerName();
		string GetSerialNumber();
		/// <summary>
		/// The longest overload adds a progId string. The shorter overloads drop progId, then
		/// allowMultiThreading, then flags.
		/// </summary>
		IFile CreateFile(string filePath, ushort mdfVersion, CreateFileOptionFlags flags, [MarshalAs(UnmanagedType.U1)] bool allowMultiThreading, string progId);
		IFile CreateFile(string filePath, ushort mdfVersion, CreateFileOptionFlags flags, [MarshalAs(UnmanagedType.U1)] bool allowMultiThreading);
		IFile CreateFile(string filePath, ushort mdfVersion, CreateFileOptionFlags flags);
		IFile CreateFile(string filePath, ushort mdfVersion);
		IFile CreateFile(string filePath, ushort mdfVersion, ref ErrorCode errorCode, uint flags, [MarshalAs(UnmanagedType.U1)] bool allowMultiThreading);
		IFile CreateFile(string filePath, ushort mdfVersion, ref ErrorCode errorCode, uint flags, [MarshalAs(UnmanagedType.U1)] bool allowMultiThreading, string progId);
		IFile CreateFile(string filePath, ushort mdfVersion, ref ErrorCode errorCode, CreateFileOptionFlags flags, [MarshalAs(UnmanagedType.U1)] bool allowMultiThreading);
		IFile CreateFile(string filePath, ushort mdfVersion, ref ErrorCode errorCode, CreateFileOptionFlags flags, [MarshalAs(UnmanagedType.U1)] bool allowMultiThreading, string progId);
		ErrorCode FinalizeFile(string srcFilePath, string dstFilePath, uint flags, IProgressCallback progressCallback);
		ErrorCode FinalizeFile(string srcFilePath, string dstFilePath, FinalizeFileOptionFlags flags);
		ErrorCode FinalizeFile(string srcFilePath, string dstFilePath, FinalizeFileOptionFlags flags, IProgressCallback progressCallback);
		ErrorCode ValidateFile(string filePath, uint flags, IValidateFileCallback validateFileCallback, IProgressCallback progressCallback);
		ErrorCode ValidateFile(string filePath, ValidateFileOptionFlags flags, IValidateFileCallback validateFileCallback);
		ErrorCode ValidateFile(string filePath, ValidateFileOptionFlags flags, IValidateFileCallback validateFileCallback, IProgressCallback progressCallback);
	}

	/// <summary>
	/// Ties an estimated size to the file it observes, which GetFile returns. The ref ErrorCode
	/// overload lets a failed estimate be told apart from a real size.
	/// </summary>
	public interface IFileSizeObserver : IDisposable
	{
		IFile GetFile();
		ulong GetEstimatedFileSize();
		ulong GetEstimatedFileSize(ref ErrorCode errorCode);
	}

	public interface IFormatInfo : IDisposable
	{
		ushort GetVersionNumber();
		string GetVersionString();
		string GetProgramIdentifier();
	}

	/// <summary>
	/// A cursor over the records of one or more channel groups. Groups are added with an optional
	/// time offset in nanoseconds; the cursor is then placed with SeekFirst and moved with Inc,
	/// IncTimeNs or IncTimeSec. Position, record count and times can be asked for overall or for
	/// one int groupIndex, and channel values are read at the cursor.
	/// </summary>
	public interface IGroupDataPointer : IDisposable
	{
		int AddChannelGroup(IChannelGroup channelGroup);
		int AddChannelGroup(IChannelGroup channelGroup, long timeOffsetNs);
		int AddChannelGroup(IChannelGroup channelGroup, ref ErrorCode errorCode, long timeOffsetNs);
		ulong GetChannelGroupCount();
		ulong GetChannelGroupCount(ref ErrorCode errorCode);
		IChannelGroup GetChannelGroup(ulong index);
		IChannelGroup GetChannelGroup(ulong index, ref ErrorCode errorCode);
		/// <summary>
		/// Returns an ErrorCode like the movement methods, so the result of binding the pointer to
		/// the calling thread can be checked.
		/// </summary>
		ErrorCode AttachToCurrentThread();
		ErrorCode SeekFirst();
		/// <summary>
		/// Moves by a record count, while IncTimeNs moves by an unsigned nanosecond interval and
		/// IncTimeSec by a double number of seconds.
		/// </summary>
		ErrorCode Inc(ulong steps);
		ErrorCode IncTimeNs(ulong timeIntervalNs);
		ErrorCode IncTimeSec(double timeIntervalSec);
		long GetPos();
		long GetPos(int groupIndex);
		long GetPos(ref ErrorCode errorCode);
		long GetPos(ref ErrorCode errorCode, int groupIndex);
		ulong GetRecordCount();
		ulong GetRecordCount(int groupIndex);
		ulong GetRecordCount(ref ErrorCode errorCode);
		ulong GetRecordCount(ref ErrorCode errorCode, int groupIndex);
		/// <summary>
		/// Times come in two forms: nanoseconds as a long, and seconds as a double. The GetNextTime
		/// methods mirror them.
		/// </summary>
		long GetTimeNs();
		long GetTimeNs(int groupIndex);
		long GetTimeNs(ref ErrorCode errorCode);
		long GetTimeNs(ref ErrorCode errorCode, int groupIndex);
		double GetTimeSec();
		double GetTimeSec(int groupIndex);
		double GetTimeSec(ref ErrorCode errorCode);
		double GetTimeSec(ref ErrorCode errorCode, int groupIndex);
		long GetNextTimeNs();
		long GetNextTimeNs(int groupIndex);
		long GetNextTimeNs(ref ErrorCode errorCode);
		long GetNextTimeNs(ref ErrorCode errorCode, int groupIndex);
		double GetNextTimeSec();
		double GetNextTimeSec(int groupIndex);
		double GetNextTimeSec(ref ErrorCode errorCode);
		double GetNextTimeSec(ref ErrorCode errorCode, int groupIndex);
		/// <summary>
		/// Each read exists in two forms. One returns the value directly. The other returns an
		/// ErrorCode and hands back the value and an isValid flag through ref arguments. The string
		/// and byte-array reads also take a readSize.
		/// </summary>
		double ReadPhysValueDouble(IChannel channel, ValueAccessMode accessMode);
		ErrorCode ReadPhysValueDouble(IChannel channel, ref double value, ref bool isValid, ValueAccessMode accessMode);
		string ReadPhysValueString(IChannel channel, uint readSize, ValueAccessMode accessMode);
		ErrorCode ReadPhysValueString(IChannel channel, ref string stringBuffer, uint readSize, ref bool isValid, ValueAccessMode accessMode);
		double ReadRawValueDouble(IChannel channel, ValueAccessMode accessMode);
		ErrorCode ReadRawValueDouble(IChannel channel, ref double value, ref bool isValid, ValueAccessMode accessMode);
		long ReadRawValueInt64(IChannel channel, ValueAccessMode accessMode);
		ErrorCode ReadRawValueInt64(IChannel channel, ref long value, ref bool isValid, ValueAccessMode accessMode);
		byte[] ReadRawValueByteArray(IChannel channel, uint readSize, ValueAccessMode accessMode);
		ErrorCode ReadRawValueByteArray(IChannel channel, ref byte[] byteArray, uint readSize, ref bool isValid, ValueAccessMode accessMode);
		string ReadRawValueString(IChannel channel, uint readSize, ValueAccessMode accessMode);
		ErrorCode ReadRawValueString(IChannel channel, ref string stringBuffer, uint readSize, ref bool isValid, ValueAccessMode accessMode);
		/// <summary>
		/// Reports the invalidation bit of a channel at the cursor, chosen by the same
		/// ValueAccessMode as the reads.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool GetInvalBitState(IChannel channel, ValueAccessMode accessMode);
		[return: MarshalAs(UnmanagedType.U1)]
		bool GetInvalBitState(IChannel channel, ref ErrorCode errorCode, ValueAccessMode accessMode);
	}

	/// <summary>
	/// Implemented by the caller to receive log entries once registered through
	/// IFileManager.RegisterLogSink.
	/// </summary>
	public interface ILogSink : IDisposable
	{
		void OnLogEntry(LogSinkLevel level, string msg);
		string GetIdentifier();
	}

	/// <summary>
	/// Implemented by the caller for long-running sort, finalize and validate calls. OnInitialize
	/// and OnFinish bracket the work, and OnFinish carries the resulting ErrorCode. OnProgress gets
	/// a byte percentage, and both it and OnCheckCancel answer with a one-byte bool.
	/// </summary>
	public interface IProgressCallback : IDisposable
	{
		void OnInitialize(string message);
		void OnFinish(ErrorCode result, string message);
		[return: MarshalAs(UnmanagedType.U1)]
		bool OnProgress(byte percentage);
		[return: MarshalAs(UnmanagedType.U1)]
		bool OnCheckCancel();
	}

	public interface ISourceInfo : IDisposable
	{
		IntPtr GetPtr();
		string GetName();
		string GetName(ref ErrorCode errorCode);
		string GetPath();
		string GetPath(ref ErrorCode errorCode);
		IComment GetComment();
		IComment GetComment(ref ErrorCode errorCode);
		/// <summary>
		/// SourceType and SourceBusType each have an Unspec member with value -1, so that value can
		/// come back here.
		/// </summary>
		SourceType GetSourceType();
		SourceBusType GetBusType();
		uint GetBusChannelNumber();
		uint GetBusChannelNumber(ref ErrorCode errorCode);
		[return: MarshalAs(UnmanagedType.U1)]
		bool IsSimulated();
		ErrorCode SetComment(IComment comment);
	}

	/// <summary>
	/// The localTime flag chooses the clock for each query. GetTimeParts splits the stamp into year
	/// through second plus a separate nanosecond part, and precisionForNs sets how many sub-second
	/// digits GetTimeString prints.
	/// </summary>
	public interface ITimeStamp : IDisposable
	{
		IntPtr GetPtr();
		ulong GetTimeStampNs([MarshalAs(UnmanagedType.U1)] bool localTime);
		ulong GetTimeStampNs([MarshalAs(UnmanagedType.U1)] bool localTime, ref ErrorCode errorCode);
		string GetTimeString([MarshalAs(UnmanagedType.U1)] bool localTime, [MarshalAs(UnmanagedType.U1)] bool addDate, [MarshalAs(UnmanagedType.U1)] bool addTimeZone, byte precisionForNs);
		string GetTimeString([MarshalAs(UnmanagedType.U1)] bool localTime, [MarshalAs(UnmanagedType.U1)] bool addDate, [MarshalAs(UnmanagedType.U1)] bool addTimeZone, byte precisionForNs, ref ErrorCode errorCode);
		ErrorCode GetTimeParts([MarshalAs(UnmanagedType.U1)] bool localTime, ref uint year, ref uint month, ref uint day, ref uint hour, ref uint minute, ref uint second, ref uint ns);
		int GetTimeZoneOffset();
		int GetTimeZoneOffset(ref ErrorCode errorCode);
		int GetDaylightSavingTimeOffset();
		int GetDaylightSavingTimeOffset(ref ErrorCode errorCode);
		[return: MarshalAs(UnmanagedType.U1)]
		bool IsLocalTime();
		[return: MarshalAs(UnmanagedType.U1)]
		bool AreOffsetsValid();
		/// <summary>
		/// TimeFlags bits can be combined, so the result can be 3, meaning both eFlagLocalTime and
		/// eFlagOffsetsValid are set.
		/// </summary>
		TimeFlags GetFlags();
	}

	/// <summary>
	/// A unit is either a plain name or XML. IsXml tells which one applies, and GetXml returns the
	/// XML form.
	/// </summary>
	public interface IUnit : IDisposable
	{
		IntPtr GetPtr();
		string GetName();
		string GetName(ref ErrorCode errorCode);
		[return: MarshalAs(UnmanagedType.U1)]
		bool IsXml();
		string GetXml();
		string GetXml(ref ErrorCode errorCode);
	}

	/// <summary>
	/// Receives findings from IFileManager.ValidateFile. Errors and warnings have the same shape: a
	/// message, a node name, a property name and a message type.
	/// </summary>
	public interface IValidateFileCallback : IDisposable
	{
		void OnError(string message, string nodeName, string propertyName, MessageTypeValidateCallback messageType);
		void OnWarning(string message, string nodeName, string propertyName, MessageTypeValidateCallback messageType);
	}

	/// <summary>
	/// Values rise from eInvalidLicense (0) to eWriteLicense (4), and eLicenseLevelUnspec is -1.
	/// </summary>
	public enum LicenseLevel
	{
		eWriteLicense = 4,
		eValidLicense = 3,
		eTestLicense = 2,
		eDemoLicense = 1,
		eInvalidLicense = 0,
		eLicenseLevelUnspec = -1
	}

	public enum LimitType
	{
		eTotalSizeOfBuffer = 0,
		eLimitTypeUnspec = -1
	}

	/// <summary>
	/// Severities rise from eInfo (0) to eFatalError (3). RegisterLogSink takes one of these as its
	/// minimumLevel.
	/// </summary>
	public enum LogSinkLevel
	{
		eFatalError = 3,
		eError = 2,
		eWarning = 1,
		eInfo = 0,
		eLogSinkLevelUnspec = -1
	}

	public enum MessageTypeValidateCallback
	{
		eMessageTypeUnspecified = 0
	}

	/// <summary>
	/// Chosen when a file is opened. eReadExclusive (0) is the value with all bits clear.
	/// </summary>
	public enum OpenFileMode
	{
		eReadWriteExclusive = 2,
		eReadShare = 1,
		eReadExclusive = 0
	}

	public enum RangeType
	{
		eRangeEnd = 2,
		eRangeBegin = 1,
		ePoint = 0,
		eRangeTypeUnspec = -1
	}

	public enum ScopeType
	{
		eScopeChannel = 2,
		eScopeGroup = 1,
		eScopeFileGlobal = 0,
		eScopeTypeUnspec = -1
	}

	public enum SeekPosMode
	{
		eSeekRelative = 1,
		eSeekAbsolute = 0
	}

	/// <summary>
	/// Picks which record a time lookup lands on when no record matches the time exactly, with
	/// eSeekNearest as 0.
	/// </summary>
	public enum SeekTimeMode
	{
		eSeekGreaterOrEqual = 5,
		eSeekGreater = 4,
		eSeekLessOrEqual = 3,
		eSeekLess = 2,
		eSeekEqual = 1,
		eSeekNearest = 0
	}

	/// <summary>
	/// Bit flags meant to be ORed together. Value 64 has no member, and eSortFileOptionUnspecified
	/// (0) means no option is set.
	/// </summary>
	[Flags]
	public enum SortFileOptionFlags
	{
		eCheckTime = 128,
		eDebugLogSink = 32,
		eDebugLogFile = 16,
		eTestSortMode = 8,
		eFixMdf3GapRecords = 4,
		eFixMdf3AddRecords = 2,
		eOverwriteDestinationFile = 1,
		eSortFileOptionUnspecified = 0
	}

	public enum SourceBusType
	{
		eBusUSB = 8,
		eBusEthernet = 7,
		eBusKLine = 6,
		eBusFLEXRAY = 5,
		eBusMOST = 4,
		eBusLIN = 3,
		eBusCAN = 2,
		eBusOther = 1,
		eBusNone = 0,
		eSourceBusTypeUnspec = -1
	}

	public enum SourceType
	{
		eSourceUser = 5,
		eSourceTool = 4,
		eSourceIO = 3,
		eSourceBus = 2,
		eSourceEcu = 1,
		eSourceOther = 0,
		eSourceTypeUnspec = -1
	}

	public enum StandardFieldType
	{
		eSubject = 3,
		eProject = 2,
		eDepartment = 1,
		eAuthor = 0,
		eStandardFieldTypeUnspec = -1
	}

	public enum SyncType
	{
		eIndexSync = 4,
		eDistanceSync = 3,
		eAngleSync = 2,
		eTimeSync = 1,
		eNoSync = 0,
		eSyncTypeUnspec = -1
	}

	public enum SyntaxVersion
	{
		eSyntaxVersionMDF4 = 1,
		eSyntaxVersionMDF3 = 0,
		eSyntaxVersionUnspec = -1
	}

	public enum TimeCheckMode
	{
		eTimeCheckDuringSetTime = 2,
		eTimeCheckDuringFlush = 1,
		eTimeCheckDisabled = 0
	}

	/// <summary>
	/// The two bits match IsLocalTime and AreOffsetsValid on ITimeStamp.
	/// </summary>
	[Flags]
	public enum TimeFlags
	{
		eFlagOffsetsValid = 2,
		eFlagLocalTime = 1,
		eTimeFlagsUnspecified = 0
	}

	public enum TimeStampType
	{
		eLocalTimeWithOffsets = 3,
		eUtcTimeWithOffsets = 2,
		eLocalTime = 1,
		eUtcTime = 0,
		eTimeStampTypeUnspec = -1
	}

	/// <summary>
	/// Bit flags for ValidateFile. For example, eReportWarnings | eCheckForGaps gives 3.
	/// </summary>
	[Flags]
	public enum ValidateFileOptionFlags
	{
		eCheckUnfinalized = 8,
		eCheckXmlFragments = 4,
		eCheckForGaps = 2,
		eReportWarnings = 1,
		eValidateFileOptionUnspecified = 0
	}

	/// <summary>
	/// Tells a read whether to use the current record, the next record, or an interpolated value.
	/// </summary>
	public enum ValueAccessMode
	{
		eGetInterpolated = 2,
		eGetNext = 1,
		eGetCurrent = 0
	}

	public enum XmlDataType
	{
		eXmlDateTime = 7,
		eXmlTime = 6,
		eXmlDate = 5,
		eXmlBoolean = 4,
		eXmlFloat = 3,
		eXmlInteger = 2,
		eXmlDecimal = 1,
		eXmlString = 0,
		eXmlDataTypeUnspec = -1
	}

	public enum ZipType
	{
		eTransposeDeflate = 1,
		eDeflate = 0,
		eZipTypeUnspec = -1
	}

	/// <summary>
	/// Packs the compression level into the upper 16 bits and the ZipType into the low bits. For
	/// example, eTransposeDeflate_9 is 9 × 65536 + 1 = 589825, and eDeflate_3 is 3 × 65536 + 0 =
	/// 196608. The _Default members have level 0, so they equal the plain ZipType values 1 and 0.
	/// </summary>
	public enum ZipTypeAndLevel
	{
		eTransposeDeflate_9 = 589825,
		eTransposeDeflate_8 = 524289,
		eTransposeDeflate_7 = 458753,
		eTransposeDeflate_6 = 393217,
		eTransposeDeflate_5 = 327681,
		eTransposeDeflate_4 = 262145,
		eTransposeDeflate_3 = 196609,
		eTransposeDeflate_2 = 131073,
		eTransposeDeflate_1 = 65537,
		eTransposeDeflate_Default = 1,
		eDeflate_9 = 589824,
		eDeflate_8 = 524288,
		eDeflate_7 = 458752,
		eDeflate_6 = 393216,
		eDeflate_5 = 327680,
		eDeflate_4 = 262144,
		eDeflate_3 = 196608,
		eDeflate_2 = 131072,
		eDeflate_1 = 65536,
		eDeflate_Default = 0,
		/// <summary>
		/// -1 has every bit set, so it matches neither packing above. It stands apart from all the
		/// level and type combinations.
		/// </summary>
		eNoCompression = -1
	}
}
