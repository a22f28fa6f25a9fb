/*
 * Describes an object model for reading and writing MDF 4 measurement files, with IFile at its
 * root. IFile hands out channel groups, channels, attachments, events, history entries and an
 * IFactory. The comments, units, conversions and source infos that the factory builds are the
 * argument types IFile, IChannelGroup and IChannel take when they create groups, channels and
 * attachments. Reading goes from a channel group or channel to an IDataPointer, and writing goes
 * from IChannelGroup.CreateDataWriter to an IDataWriter. Many members come twice: once returning
 * the value alone, once with a ref ErrorCode for the status.
 */
namespace Vector.Mdf4LibDotNet
{
	using System;

	// The interfaces of the wrapped native objects; each lists the public members of the class
	// that implements it (MChannel for IChannel and so on).

	public interface IArrayInfo : IDisposable
	{
		IntPtr GetPtr();
		/// <summary>
		/// This GetType hides object.GetType for any expression typed as IArrayInfo, so
		/// arrayInfo.GetType() returns an ArrayType such as eIsLookUp, not a System.Type. To get
		/// the runtime type, call it through an object reference, as ((object)arrayInfo).GetType().
		/// </summary>
		ArrayType GetType();
		/// <summary>
		/// GetDimCount and GetDimSize describe the array's shape. In MDF arrays the element count
		/// is the product of the dimension sizes, so two dimensions of sizes 3 and 4 hold 12
		/// elements. The dimension index is a ushort, the same type GetDimCount returns.
		/// </summary>
		ushort GetDimCount();
		ulong GetDimSize(ushort dimension);
		/// <summary>
		/// Some accessors are per dimension: GetAxisChannel, GetAxisConversion,
		/// GetFixAxisRawValues, GetDynamicSizeChannel and GetInputQuantityChannel each take the
		/// dimension they describe. The output and comparison quantity channels take none and
		/// belong to the array as a whole.
		/// </summary>
		IChannel GetAxisChannel(ushort dimension);
		IConversion GetAxisConversion(ushort dimension);
		/// <summary>
		/// The count of values to read is the caller's arrayElements; it is not derived here from
		/// the dimension. The ref overload further down returns an ErrorCode instead and hands the
		/// values back through a ref array.
		/// </summary>
		double[] GetFixAxisRawValues(ushort dimension, ulong arrayElements);
		IChannel GetDynamicSizeChannel(ushort dimension);
		IChannel GetInputQuantityChannel(ushort dimension);
		IChannel GetOutputQuantityChannel();
		IChannel GetComparisonQuantityChannel();
		/// <summary>
		/// From here the same getters repeat with a trailing ref ErrorCode. ErrorCode.eSuccess and
		/// eOK are both 0, so a variable declared as ErrorCode err = default already reads as
		/// success before the call. Compare it with eSuccess after the call, since the return value
		/// of these overloads carries the data.
		/// </summary>
		ArrayType GetType(ref ErrorCode errorCode);
		ushort GetDimCount(ref ErrorCode errorCode);
		ulong GetDimSize(ushort dimension, ref ErrorCode errorCode);
		IChannel GetAxisChannel(ushort dimension, ref ErrorCode errorCode);
		IConversion GetAxisConversion(ushort dimension, ref ErrorCode errorCode);
		/// <summary>
		/// Unlike its siblings, this overload returns the ErrorCode and passes the data through ref
		/// axisValues. Because the array is passed by ref, the callee may assign a new array, so
		/// read the values from the variable after the call and not from another reference to the
		/// old array.
		/// </summary>
		ErrorCode GetFixAxisRawValues(ushort dimension, ref double[] axisValues, ulong arrayElements);
		IChannel GetDynamicSizeChannel(ushort dimension, ref ErrorCode errorCode);
		IChannel GetInputQuantityChannel(ushort dimension, ref ErrorCode errorCode);
		IChannel GetOutputQuantityChannel(ref ErrorCode errorCode);
		IChannel GetComparisonQuantityChannel(ref ErrorCode errorCode);
	}

	/// <summary>
	/// An attachment is embedded, embedded compressed or external, as GetType reports through
	/// AttachmentType. As with IArrayInfo, this GetType hides object.GetType when called on an
	/// IAttachment reference.
	/// </summary>
	public interface IAttachment : IDisposable
	{
		string GetFileName(ref ErrorCode errorCode);
		IComment GetComment(ref ErrorCode errorCode);
		string GetMimeType(ref ErrorCode errorCode);
		AttachmentType GetType(ref ErrorCode errorCode);
		/// <summary>
		/// ReadCheckSumMD5 and CalculateCheckSumMD5 both yield an MD5 digest, which is 16 bytes
		/// long. To compare two such digests, compare their contents, for example with
		/// Enumerable.SequenceEqual, because == on two byte[] compares references only. Only the
		/// calculation takes an IProgressCallback, the same callback type that IFile's attachment
		/// creators accept.
		/// </summary>
		ErrorCode ReadCheckSumMD5(ref byte[] checksum);
		ICreatorInfo GetCreatorInfo(ref ErrorCode errorCode);
		ulong GetEmbeddedSize(ref ErrorCode errorCode);
		/// <summary>
		/// One ReadData call asks for at most a uint count of bytes, while offset and
		/// GetEmbeddedSize are ulong. Data larger than uint.MaxValue (4294967295 bytes) therefore
		/// needs several calls with a growing offset. For example, 10000 bytes read in 4096-byte
		/// requests use offsets 0, 4096 and 8192, and numberOfBytesRead reports what each call
		/// delivered.
		/// </summary>
		ErrorCode ReadData(ref byte[] buffer, uint numberOfBytesToRead, ref uint numberOfBytesRead, ulong offset);
		ErrorCode CalculateCheckSumMD5(ref byte[] checksum, IProgressCallback progressCallback);
		string GetFilePath(ref ErrorCode errorCode);
		/// <summary>
		/// The overloads without ErrorCode follow from here. ReadCheckSumMD5, ReadData and
		/// CalculateCheckSumMD5 in this group return the byte array itself instead of filling a ref
		/// array, so they report nothing but the bytes.
		/// </summary>
		IntPtr GetPtr();
		string GetFileName();
		IComment GetComment();
		string GetMimeType();
		AttachmentType GetType();
		byte[] ReadCheckSumMD5();
		ICreatorInfo GetCreatorInfo();
		ulong GetEmbeddedSize();
		/// <summary>
		/// This overload has no numberOfBytesRead, so the returned array's Length is the only count
		/// of bytes delivered.
		/// </summary>
		byte[] ReadData(uint numberOfBytesToRead, ulong offset);
		byte[] CalculateCheckSumMD5(IProgressCallback progressCallback);
		string GetFilePath();
	}

	/// <summary>
	/// A channel is passed to every IDataPointer read and IDataWriter write, and it is also a node
	/// in a tree. CompositionType and ComponentType describe its place in a structure or array, and
	/// the CreateChild methods add channels beneath it.
	/// </summary>
	public interface IChannel : IDisposable
	{
		IntPtr GetPtr();
		string GetName();
		string GetMessageName();
		string GetExtendedNamePrefix();
		string GetDisplayName();
		string GetDescription();
		IComment GetComment();
		ISourceInfo GetSourceInfo();
		CompositionType GetCompositionType();
		ComponentType GetComponentType();
		IConversion GetConversion();
		/// <summary>
		/// IConversion also declares GetUnit and GetPrecision, so a unit or precision can sit on a
		/// channel's conversion as well as on the channel. channelOnly is passed the same way in
		/// the plain form and the ref ErrorCode form.
		/// </summary>
		IUnit GetUnit(bool channelOnly);
		byte GetPrecision(bool channelOnly);
		IChannelGroup GetChannelGroup();
		IChannelSet GetChildChannelSet();
		/// <summary>
		/// ChannelFilterFlags has one non-zero value, eExcludeMasterChannels (1). A filter passed
		/// here is therefore either that value or eChannelFilterUnspecified (0).
		/// </summary>
		IChannelSet GetChildChannelSet(ChannelFilterFlags filterFlags);
		ulong GetAttachmentCount();
		/// <summary>
		/// Attachments are addressed by a ulong index below GetAttachmentCount.
		/// IChannelGroup.CreateStreamSyncChannel takes an IAttachment as streamAttachment, and
		/// GetSyncStreamAttachment is the getter on the channel side that returns the same type.
		/// </summary>
		IAttachment GetAttachment(ulong index);
		IAttachment GetSyncStreamAttachment();
		/// <summary>
		/// CreateDataPointer takes no options. CreateDataPointerEx takes DataPointerOptionsFlags,
		/// whose only non-zero value is eUseReadBuffer (1).
		/// </summary>
		IDataPointer CreateDataPointer();
		/// <summary>
		/// The CreateChildDataChannel overloads form a ladder, from name and offset alone up to the
		/// full form with flags, invalBitPos and bitOffset. Only the longest form, further down,
		/// also takes ref ErrorCode.
		/// </summary>
		IChannel CreateChildDataChannel(string name, uint relativeByteOffset);
		IChannel CreateChildDataChannel(string name, uint relativeByteOffset, uint bitCount, ChannelDataType channelDataType, IComment comment);
		IChannel CreateChildDataChannel(string name, uint relativeByteOffset, uint bitCount, ChannelDataType channelDataType, IComment comment, IUnit unit, IConversion conversion);
		/// <summary>
		/// ChannelFlags is a [Flags] enum, so its values combine with |: eFlagInvalBitValid |
		/// eFlagPrecisionValid is 2 | 4 = 6, and eFlagUnspecified (0) sets none. bitOffset is a
		/// byte, so it spans 0 to 255.
		/// </summary>
		IChannel CreateChildDataChannel(string name, uint relativeByteOffset, uint bitCount, ChannelDataType channelDataType, IComment comment, IUnit unit, IConversion conversion, ChannelFlags flags, uint invalBitPos, byte bitOffset);
		/// <summary>
		/// Of the three child kinds, only the MLSD creators take a sizeChannel (an existing
		/// IChannel) and a maxByteCount. The VLSD creators take neither. No MLSD or VLSD overload
		/// takes a bitCount or a bitOffset.
		/// </summary>
		IChannel CreateChildMLSDChannel(string name, uint relativeByteOffset, IChannel sizeChannel, uint maxByteCount);
		IChannel CreateChildMLSDChannel(string name, uint relativeByteOffset, IChannel sizeChannel, uint maxByteCount, ChannelDataType channelDataType, IComment comment);
		IChannel CreateChildMLSDChannel(string name, uint relativeByteOffset, IChannel sizeChannel, uint maxByteCount, ChannelDataType channelDataType, IComment comment, IUnit unit, IConversion conversion, ChannelFlags flags, uint invalBitPos);
		IChannel CreateChildVLSDChannel(string name, uint relativeByteOffset);
		IChannel CreateChildVLSDChannel(string name, uint relativeByteOffset, ChannelDataType channelDataType, IComment comment);
		IChannel CreateChildVLSDChannel(string name, uint relativeByteOffset, ChannelDataType channelDataType, IComment comment, IUnit unit, IConversion conversion, ChannelFlags flags, uint invalBitPos);
		IChannel GetDefaultXChannel();
		IDataPointer CreateDataPointerEx(DataPointerOptionsFlags flags);
		/// <summary>
		/// ConvertToArray returns its ErrorCode directly and has no ref ErrorCode form. dimCount is
		/// given apart from dimSizeArray, so the call itself does not tie the two together. A 3 by
		/// 4 array is described by dimCount 2 and new ulong[] { 3, 4 }.
		/// </summary>
		ErrorCode ConvertToArray(ushort dimCount, ulong[] dimSizeArray);
		IArrayInfo GetArrayInfo();
		/// <summary>
		/// EventFilterFlags defines only eIncludeAllEventTypes (0), so the filtered GetEventSet can
		/// be given no other named value.
		/// </summary>
		IEventSet GetEventSet();
		IEventSet GetEventSet(EventFilterFlags filterFlags);
		/// <summary>
		/// From here the overloads mostly take ref ErrorCode, and each returns the same type as its
		/// plain twin above.
		/// </summary>
		string GetName(ref ErrorCode errorCode);
		/// <summary>
		/// This form of GetMessageName also returns sourceId and indexInSource through ref long
		/// parameters, which the plain GetMessageName does not expose. Here the ErrorCode comes
		/// first, not last.
		/// </summary>
		string GetMessageName(ref ErrorCode errorCode, ref long sourceId, ref long indexInSource);
		string GetExtendedNamePrefix(ref ErrorCode errorCode);
		string GetDisplayName(ref ErrorCode errorCode);
		string GetDescription(ref ErrorCode errorCode);
		IComment GetComment(ref ErrorCode errorCode);
		ISourceInfo GetSourceInfo(ref ErrorCode errorCode);
		CompositionType GetCompositionType(ref ErrorCode errorCode);
		ComponentType GetComponentType(ref ErrorCode errorCode);
		IConversion GetConversion(ref ErrorCode errorCode);
		IUnit GetUnit(bool channelOnly, ref ErrorCode errorCode);
		byte GetPrecision(bool channelOnly, ref ErrorCode errorCode);
		IChannelGroup GetChannelGroup(ref ErrorCode errorCode);
		/// <summary>
		/// The unfiltered GetChildChannelSet has no status-reporting twin, so this overload always
		/// needs a filter. eChannelFilterUnspecified (0) sets no flag.
		/// </summary>
		IChannelSet GetChildChannelSet(ChannelFilterFlags filterFlags, ref ErrorCode errorCode);
		ulong GetAttachmentCount(ref ErrorCode errorCode);
		IAttachment GetAttachment(ulong index, ref ErrorCode errorCode);
		IAttachment GetSyncStreamAttachment(ref ErrorCode errorCode);
		IDataPointer CreateDataPointer(ref ErrorCode errorCode);
		/// <summary>
		/// The status-reporting child creators exist only in their longest forms. A caller who
		/// wants an ErrorCode therefore passes every argument, down to flags, invalBitPos and, for
		/// data channels, bitOffset.
		/// </summary>
		IChannel CreateChildDataChannel(string name, uint relativeByteOffset, uint bitCount, ChannelDataType channelDataType, IComment comment, IUnit unit, IConversion conversion, ChannelFlags flags, uint invalBitPos, byte bitOffset, ref ErrorCode errorCode);
		IChannel CreateChildMLSDChannel(string name, uint relativeByteOffset, IChannel sizeChannel, uint maxByteCount, ChannelDataType channelDataType, IComment comment, IUnit unit, IConversion conversion, ChannelFlags flags, uint invalBitPos, ref ErrorCode errorCode);
		IChannel CreateChildVLSDChannel(string name, uint relativeByteOffset, ChannelDataType channelDataType, IComment comment, IUnit unit, IConversion conversion, ChannelFlags flags, uint invalBitPos, ref ErrorCode errorCode);
		IChannel GetDefaultXChannel(ref ErrorCode errorCode);
		IDataPointer CreateDataPointerEx(DataPointerOptionsFlags flags, ref ErrorCode errorCode);
		/// <summary>
		/// arg4 and arg5 are plain uint values with no enum behind them. ArrayPropertyFlags defines
		/// only eArrayPropertyUnspecified (0).
		/// </summary>
		ErrorCode ConvertToArray(ushort dimCount, ulong[] dimSizeArray, ArrayType arrayType, ArrayPropertyFlags arrayProperties, uint arg4, uint arg5);
		IArrayInfo GetArrayInfo(ref ErrorCode errorCode);
		IEventSet GetEventSet(EventFilterFlags filterFlags, ref ErrorCode errorCode);
	}

	/// <summary>
	/// Writing starts at a channel group: CreateDataWriter is declared here and not on IChannel or
	/// IFile. IFile.CreateChannelGroup builds a group from an acquisition name, an ISourceInfo and
	/// an IComment, and GetAcquisitionName, GetSourceInfo and GetComment read these back.
	/// </summary>
	public interface IChannelGroup : IDisposable
	{
		/// <summary>
		/// In this interface the ref ErrorCode overloads come first, and the plain ones follow from
		/// GetPtr on.
		/// </summary>
		IComment GetComment(ref ErrorCode errorCode);
		IComment GetDataGroupComment(ref ErrorCode errorCode);
		string GetAcquisitionName(ref ErrorCode errorCode);
		ISourceInfo GetSourceInfo(ref ErrorCode errorCode);
		IChannel GetMasterChannel(SyncType masterSyncType, ref ErrorCode errorCode);
		IChannelSet GetChannelSet(ChannelFilterFlags filterFlags, ref ErrorCode errorCode);
		bool IsSorted(ref ErrorCode errorCode);
		IDataPointer CreateDataPointer(ref ErrorCode errorCode);
		/// <summary>
		/// ContainsBusEvent answers yes or no, while GetBusEventType names the bus through
		/// BusEventType, where eBusEventNone (0) is also the enum's default value.
		/// </summary>
		bool ContainsBusEvent(ref ErrorCode errorCode);
		BusEventType GetBusEventType(ref ErrorCode errorCode);
		/// <summary>
		/// CreateMasterChannel comes in two status-reporting shapes. One takes a SyncType, an
		/// IConversion and an ISourceInfo; the other takes a double conversionFactor and a SyncType
		/// but no conversion, unit or source.
		/// </summary>
		IChannel CreateMasterChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType, SyncType syncType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ref ErrorCode errorCode);
		IChannel CreateMasterChannel(string name, uint byteOffset, double conversionFactor, uint bitCount, ChannelDataType dataType, SyncType syncType, IComment comment, ref ErrorCode errorCode);
		/// <summary>
		/// The group-level creators take an ISourceInfo channelSource, which none of IChannel's
		/// CreateChild methods accept.
		/// </summary>
		IChannel CreateDataChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos, byte bitOffset, ref ErrorCode errorCode);
		IChannel CreateVLSDChannel(string name, uint byteOffset, ChannelDataType channelDataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos, ref ErrorCode errorCode);
		IChannel CreateMLSDChannel(string name, uint byteOffset, IChannel sizeChannel, uint maxByteCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos, ref ErrorCode errorCode);
		/// <summary>
		/// CreateStreamSyncChannel binds the new channel to an existing IAttachment passed as
		/// streamAttachment. That attachment, made through IFile.CreateAttachment or
		/// CreateEmbeddedAttachment, has to exist before this call.
		/// </summary>
		IChannel CreateStreamSyncChannel(string name, uint byteOffset, IAttachment streamAttachment, SyncType syncType, uint bitCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos, ref ErrorCode errorCode);
		/// <summary>
		/// In this overload the ErrorCode comes first, before recordCountForWriteBuffer and
		/// zipTypeAndLevel. The plain forms below shorten to CreateDataWriter(count, zip),
		/// CreateDataWriter(zip) and CreateDataWriter().
		/// </summary>
		IDataWriter CreateDataWriter(ref ErrorCode errorCode, uint recordCountForWriteBuffer, ZipTypeAndLevel zipTypeAndLevel);
		/// <summary>
		/// GetPathSeparatorChar returns a ushort, not a char, so cast it, as (char)sep, before
		/// comparing it with a char or putting it in a string. Concatenating the ushort itself
		/// writes its number: "a" + (ushort)47 gives "a47".
		/// </summary>
		ushort GetPathSeparatorChar(ref ErrorCode errorCode);
		/// <summary>
		/// CreateDataPointerEx is declared here with a uint flags parameter and, further down, with
		/// DataPointerOptionsFlags, both with ref ErrorCode. Pass an argument typed as the one
		/// intended, such as DataPointerOptionsFlags.eUseReadBuffer or 1u.
		/// </summary>
		IDataPointer CreateDataPointerEx(uint flags, ref ErrorCode errorCode);
		IEventSet GetEventSet(EventFilterFlags filterFlags, ref ErrorCode errorCode);
		IntPtr GetPtr();
		IComment GetComment();
		IComment GetDataGroupComment();
		string GetAcquisitionName();
		ISourceInfo GetSourceInfo();
		/// <summary>
		/// The parameterless GetMasterChannel has no status-reporting twin; only the SyncType form
		/// reports an ErrorCode.
		/// </summary>
		IChannel GetMasterChannel();
		IChannel GetMasterChannel(SyncType masterSyncType);
		IChannelSet GetChannelSet();
		IChannelSet GetChannelSet(ChannelFilterFlags filterFlags);
		bool IsSorted();
		IDataPointer CreateDataPointer();
		bool ContainsBusEvent();
		BusEventType GetBusEventType();
		/// <summary>
		/// Neither plain CreateMasterChannel overload takes a SyncType, which both status-reporting
		/// forms above require. CreateMasterChannel(name) is the shortest form.
		/// </summary>
		IChannel CreateMasterChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType);
		IChannel CreateMasterChannel(string name, uint byteOffset, double conversionFactor, uint bitCount, ChannelDataType dataType);
		IChannel CreateMasterChannel(string name);
		/// <summary>
		/// The plain CreateDataChannel overloads shorten from the full argument list to name and
		/// byteOffset alone. Only the full form above reports an ErrorCode.
		/// </summary>
		IChannel CreateDataChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos, byte bitOffset);
		IChannel CreateDataChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource);
		IChannel CreateDataChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion);
		IChannel CreateDataChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType, IComment comment);
		IChannel CreateDataChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType);
		IChannel CreateDataChannel(string name, uint byteOffset);
		IChannel CreateVLSDChannel(string name, uint byteOffset, ChannelDataType channelDataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos);
		IChannel CreateVLSDChannel(string name, uint byteOffset, ChannelDataType channelDataType, IComment comment);
		IChannel CreateVLSDChannel(string name, uint byteOffset, ChannelDataType channelDataType);
		IChannel CreateVLSDChannel(string name, uint byteOffset);
		IChannel CreateMLSDChannel(string name, uint byteOffset, IChannel sizeChannel, uint maxByteCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos);
		IChannel CreateMLSDChannel(string name, uint byteOffset, IChannel sizeChannel, uint maxByteCount, ChannelDataType dataType, IComment comment);
		IChannel CreateMLSDChannel(string name, uint byteOffset, IChannel sizeChannel, uint maxByteCount);
		IChannel CreateStreamSyncChannel(string name, uint byteOffset, IAttachment streamAttachment, SyncType syncType, uint bitCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos);
		IChannel CreateStreamSyncChannel(string name, uint byteOffset, IAttachment streamAttachment, SyncType syncType, uint bitCount, ChannelDataType dataType, IComment comment);
		IChannel CreateStreamSyncChannel(string name, uint byteOffset, IAttachment streamAttachment);
		IDataWriter CreateDataWriter(ZipTypeAndLevel zipTypeAndLevel);
		IDataWriter CreateDataWriter(uint recordCountForWriteBuffer, ZipTypeAndLevel zipTypeAndLevel);
		IDataWriter CreateDataWriter();
		ushort GetPathSeparatorChar();
		IDataPointer CreateDataPointerEx();
		/// <summary>
		/// This is the DataPointerOptionsFlags twin of the uint-based CreateDataPointerEx above;
		/// the two differ only in the type of flags.
		/// </summary>
		IDataPointer CreateDataPointerEx(DataPointerOptionsFlags flags, ref ErrorCode errorCode);
		IDataPointer CreateDataPointerEx(DataPointerOptionsFlags flags);
		IEventSet GetEventSet();
		IEventSet GetEventSet(EventFilterFlags filterFlags);
	}

	/// <summary>
	/// A channel set is countable and indexable: GetCount gives a ulong, and GetChannelByIndex
	/// takes one. AsArray returns a C# array whose Length is an int. IChannelSet declares no
	/// GetPtr.
	/// </summary>
	public interface IChannelSet : IDisposable
	{
		IChannel GetChannelByIndex(ulong index, ref ErrorCode errorCode);
		IChannel GetChannelByName(string channelName, ref ErrorCode errorCode);
		/// <summary>
		/// GetChannelSubSet narrows a set by channel name and extended name prefix.
		/// ChannelSubSetFilterFlags has eIgnoreCase (1) as its only non-zero flag, and only the
		/// three-argument forms pass a flag at all.
		/// </summary>
		IChannelSet GetChannelSubSet(string channelName, string extendedNamePrefix, ChannelSubSetFilterFlags subSetFilterFlags, ref ErrorCode errorCode);
		ulong GetCount();
		IChannel GetChannelByIndex(ulong index);
		IChannel GetChannelByName(string channelName);
		IChannelSet GetChannelSubSet(string channelName);
		IChannelSet GetChannelSubSet(string channelName, string extendedNamePrefix);
		IChannelSet GetChannelSubSet(string channelName, string extendedNamePrefix, ChannelSubSetFilterFlags subSetFilterFlags);
		IChannel[] AsArray();
		IChannel[] AsArray(ref ErrorCode errorCode);
	}

	/// <summary>
	/// A comment can be read three ways: GetText, GetXml and GetPlainText. It reports what it is
	/// attached to through CommentParentType, which runs from eParentUnspecified (0) to
	/// eParentFileHistory (9).
	/// </summary>
	public interface IComment : IDisposable
	{
		IntPtr GetPtr();
		string GetText();
		string GetXml();
		string GetPlainText();
		CommentParentType GetParentType();
		ICommentFieldSet GetCommentFieldSet();
		/// <summary>
		/// CommentFieldFilterFlags defines only eIncludeAllFieldTypes (0), so the filtered
		/// GetCommentFieldSet can be asked by named value for all field types only.
		/// </summary>
		ICommentFieldSet GetCommentFieldSet(CommentFieldFilterFlags filterFlags);
		string GetText(ref ErrorCode errorCode);
		string GetXml(ref ErrorCode errorCode);
		string GetPlainText(ref ErrorCode errorCode);
		CommentParentType GetParentType(ref ErrorCode errorCode);
		ICommentFieldSet GetCommentFieldSet(CommentFieldFilterFlags filterFlags, ref ErrorCode errorCode);
	}

	/// <summary>
	/// A field holds one or more string values, counted by GetValueCount and read by index or all
	/// at once with GetValues. It also carries a unit, description, language and creator, and can
	/// lead up to an ICommentNode.
	/// </summary>
	public interface ICommentField : IDisposable
	{
		IntPtr GetPtr();
		string GetName();
		uint GetValueCount();
		/// <summary>
		/// GetValue() has no index and no status-reporting twin; GetValue(uint index) is the form
		/// that has both.
		/// </summary>
		string GetValue();
		string GetValue(uint index);
		string[] GetValues();
		string[] GetValues(ref ErrorCode errorCode);
		string GetUnit();
		string GetDescription();
		string GetLanguage();
		ICreatorInfo GetCreatorInfo();
		ICreatorInfo GetCreatorInfo(ref ErrorCode errorCode);
		/// <summary>
		/// ToStruct turns the field into a FieldProperties value. ICommentFieldSet.AsArrayOfStructs
		/// returns the same type as an array, and IFactory.CreateComment and
		/// IFile.SetCommentTextAndFields accept it, so fields read from one comment can be handed
		/// to those calls.
		/// </summary>
		FieldProperties ToStruct();
		ICommentNode GetParentNode();
		ICommentNode GetParentNode(ref ErrorCode errorCode);
		string GetName(ref ErrorCode errorCode);
		uint GetValueCount(ref ErrorCode errorCode);
		string GetValue(uint index, ref ErrorCode errorCode);
		string GetUnit(ref ErrorCode errorCode);
		string GetDescription(ref ErrorCode errorCode);
		string GetLanguage(ref ErrorCode errorCode);
		/// <summary>
		/// Only this status-reporting GetCreatorInfo takes a historyIndex, and it places the
		/// ErrorCode before that index; the plain GetCreatorInfo() takes nothing.
		/// </summary>
		ICreatorInfo GetCreatorInfo(ref ErrorCode errorCode, ulong historyIndex);
		FieldProperties ToStruct(ref ErrorCode errorCode);
	}

	/// <summary>
	/// Fields can be fetched one at a time by ulong index below GetCount, as interface objects
	/// through AsArray, or as FieldProperties values through AsArrayOfStructs.
	/// </summary>
	public interface ICommentFieldSet : IDisposable
	{
		IntPtr GetPtr();
		ICommentField GetFieldByIndex(ulong index);
		ICommentField[] AsArray();
		ICommentField[] AsArray(ref ErrorCode errorCode);
		FieldProperties[] AsArrayOfStructs();
		FieldProperties[] AsArrayOfStructs(ref ErrorCode errorCode);
		ICommentField GetFieldByIndex(ulong index, ref ErrorCode errorCode);
		ulong GetCount();
	}

	/// <summary>
	/// Nodes and fields form a tree: GetParentNode goes up, GetCommentFieldSet goes down to the
	/// fields, and ICommentField.GetParentNode leads from a field back to its node.
	/// </summary>
	public interface ICommentNode : IDisposable
	{
		IntPtr GetPtr();
		string GetName();
		string GetDescription();
		string GetLanguage();
		ICreatorInfo GetCreatorInfo();
		ICommentNode GetParentNode();
		ICommentFieldSet GetCommentFieldSet();
		ICommentFieldSet GetCommentFieldSet(CommentFieldFilterFlags filterFlags);
		string GetName(ref ErrorCode errorCode);
		string GetDescription(ref ErrorCode errorCode);
		string GetLanguage(ref ErrorCode errorCode);
		ICreatorInfo GetCreatorInfo(ref ErrorCode errorCode);
		ICommentNode GetParentNode(ref ErrorCode errorCode);
		ICommentFieldSet GetCommentFieldSet(CommentFieldFilterFlags filterFlags, ref ErrorCode errorCode);
	}

	/// <summary>
	/// A conversion is read by kind. Formula-based kinds go through GetParameterCount,
	/// GetParameterValues or GetFormulaText. Table-based kinds go through GetTableEntryCount and
	/// one GetTableEntries method per entry type. A second table, the status string table, has its
	/// own count, type and entry readers.
	/// </summary>
	public interface IConversion : IDisposable
	{
		/// <summary>
		/// In this interface the ref ErrorCode forms come first, and the plain ones start at
		/// GetPtr.
		/// </summary>
		string GetName(ref ErrorCode errorCode);
		IComment GetComment(ref ErrorCode errorCode);
		/// <summary>
		/// GetInverse returns another IConversion, and GetFile returns an IFile, so a caller can
		/// navigate from a conversion without going back through its channel.
		/// </summary>
		IConversion GetInverse(ref ErrorCode errorCode);
		IUnit GetUnit(ref ErrorCode errorCode);
		byte GetPrecision(ref ErrorCode errorCode);
		IFile GetFile(ref ErrorCode errorCode);
		bool IsPartialConversion(ref ErrorCode errorCode);
		/// <summary>
		/// The status string table's type is reported as a ConversionType, the same enum that lists
		/// the main conversion kinds. It has 15 values, from eIdentity (0) to eLogarithmic (14).
		/// </summary>
		ConversionType GetStatusStringTableType(ref ErrorCode errorCode);
		uint GetParameterCount(ref ErrorCode errorCode);
		double[] GetParameterValues(ref ErrorCode errorCode);
		double GetParameterValue(uint index, ref ErrorCode errorCode);
		/// <summary>
		/// GetFormulaText takes a SyntaxVersion in both forms, matching the SyntaxVersion argument
		/// of IFactory.CreateAlgebraicConversion.
		/// </summary>
		string GetFormulaText(SyntaxVersion syntaxVersion, ref ErrorCode errorCode);
		uint GetTableEntryCount(ref ErrorCode errorCode);
		uint GetStatusStringTableEntryCount(ref ErrorCode errorCode);
		/// <summary>
		/// In the status-reporting table readers, arrayElements and startIndex choose part of the
		/// table, and the entries come back through a ref array. The plain readers below take only
		/// arrayElements and have no startIndex.
		/// </summary>
		ErrorCode GetTableEntriesValue2Value(ref Value2Value[] array, uint arrayElements, uint startIndex);
		ErrorCode GetTableEntriesValueRange2Value(ref ValueRange2Value[] array, uint arrayElements, uint startIndex);
		ErrorCode GetTableEntriesText2Value(ref Text2Value[] array, uint arrayElements, uint startIndex);
		ErrorCode GetTableEntriesText2Text(ref Text2Text[] array, uint arrayElements, uint startIndex);
		ErrorCode GetTableEntriesValue2Text(ref Value2Text[] array, uint arrayElements, uint startIndex);
		ErrorCode GetTableEntriesValueRange2Text(ref ValueRange2Text[] array, uint arrayElements, uint startIndex);
		/// <summary>
		/// The TextOrConversion entry arrays are the same entry types that
		/// IFactory.CreatePartialConversion takes, and they are read back here for conversions
		/// where IsPartialConversion applies.
		/// </summary>
		ErrorCode GetTableEntriesValue2TextOrConversion(ref Value2TextOrConversion[] array, uint arrayElements, uint startIndex);
		ErrorCode GetTableEntriesValueRange2TextOrConversion(ref ValueRange2TextOrConversion[] array, uint arrayElements, uint startIndex);
		ErrorCode GetStatusStringTableEntriesValue2Text(ref Value2Text[] array, uint arrayElements, uint startIndex);
		ErrorCode GetStatusStringTableEntriesValueRange2Text(ref ValueRange2Text[] array, uint arrayElements, uint startIndex);
		/// <summary>
		/// There are two default-value readers, one giving a double and one giving a
		/// TextOrConversion. Both return an ErrorCode and pass the value back through ref.
		/// </summary>
		ErrorCode GetTableDefaultValueDouble(ref double value);
		ErrorCode GetTableDefaultValueTextOrConversion(ref TextOrConversion value);
		IntPtr GetPtr();
		string GetName();
		IComment GetComment();
		IConversion GetInverse();
		IUnit GetUnit();
		byte GetPrecision();
		IFile GetFile();
		bool IsPartialConversion();
		ConversionType GetStatusStringTableType();
		uint GetParameterCount();
		double[] GetParameterValues();
		double GetParameterValue(uint index);
		string GetFormulaText(SyntaxVersion syntaxVersion);
		uint GetTableEntryCount();
		uint GetStatusStringTableEntryCount();
		/// <summary>
		/// Each entry type has both a form that returns the array and a form that fills a ref array
		/// and returns an ErrorCode.
		/// </summary>
		Value2Value[] GetTableEntriesValue2Value(uint arrayElements);
		ErrorCode GetTableEntriesValue2Value(ref Value2Value[] value2ValueArray, uint arrayElements);
		ValueRange2Value[] GetTableEntriesValueRange2Value(uint arrayElements);
		ErrorCode GetTableEntriesValueRange2Value(ref ValueRange2Value[] valueRange2ValueArray, uint arrayElements);
		Text2Value[] GetTableEntriesText2Value(uint arrayElements);
		ErrorCode GetTableEntriesText2Value(ref Text2Value[] text2ValueArray, uint arrayElements);
		Text2Text[] GetTableEntriesText2Text(uint arrayElements);
		ErrorCode GetTableEntriesText2Text(ref Text2Text[] text2TextArray, uint arrayElements);
		Value2Text[] GetTableEntriesValue2Text(uint arrayElements);
		ErrorCode GetTableEntriesValue2Text(ref Value2Text[] value2TextArray, uint arrayElements);
		ValueRange2Text[] GetTableEntriesValueRange2Text(uint arrayElements);
		ErrorCode GetTableEntriesValueRange2Text(ref ValueRange2Text[] valueRange2TextArray, uint arrayElements);
		Value2TextOrConversion[] GetTableEntriesValue2TextOrConversion(uint arrayElements);
		ErrorCode GetTableEntriesValue2TextOrConversion(ref Value2TextOrConversion[] value2TextOrConversionArray, uint arrayElements);
		ValueRange2TextOrConversion[] GetTableEntriesValueRange2TextOrConversion(uint arrayElements);
		ErrorCode GetTableEntriesValueRange2TextOrConversion(ref ValueRange2TextOrConversion[] valueRange2TextOrConversionArray, uint arrayElements);
		Value2Text[] GetStatusStringTableEntriesValue2Text(uint arrayElements);
		ErrorCode GetStatusStringTableEntriesValue2Text(ref Value2Text[] value2TextArray, uint arrayElements);
		ValueRange2Text[] GetStatusStringTableEntriesValueRange2Text(uint arrayElements);
		ErrorCode GetStatusStringTableEntriesValueRange2Text(ref ValueRange2Text[] valueRange2TextArray, uint arrayElements);
		/// <summary>
		/// The plain default-value getters return the value itself and report no status.
		/// </summary>
		double GetTableDefaultValueDouble();
		TextOrConversion GetTableDefaultValueTextOrConversion();
	}

	/// <summary>
	/// Creator info gathers tool name, vendor, version, user, time stamp and comment. It is
	/// returned by IFile.GetCreatorInfo, for each entry of the file history log, and by
	/// attachments, events, comment fields and comment nodes.
	/// </summary>
	public interface ICreatorInfo : IDisposable
	{
		IComment GetComment(ref ErrorCode errorCode);
		ITimeStamp GetTimeStamp(ref ErrorCode errorCode);
		string GetToolName(ref ErrorCode errorCode);
		string GetVendorName(ref ErrorCode errorCode);
		string GetToolVersion(ref ErrorCode errorCode);
		string GetUserName(ref ErrorCode errorCode);
		IComment GetComment();
		ITimeStamp GetTimeStamp();
		string GetToolName();
		string GetVendorName();
		string GetToolVersion();
		string GetUserName();
	}

	/// <summary>
	/// A data pointer reads channel values. Every read method takes the IChannel to read, or an
	/// array of channels for the multiple-channel reader; only GetZipType takes none.
	/// </summary>
	public interface IDataPointer : IDisposable
	{
		IntPtr GetPtr();
		/// <summary>
		/// GetInvalBitState returns one bool. MultiReadInvalBitState returns, or fills, one bool
		/// per element, up to arrayElements.
		/// </summary>
		bool GetInvalBitState(IChannel channel);
		bool[] MultiReadInvalBitState(IChannel channel, uint arrayElements);
		ErrorCode MultiReadInvalBitState(IChannel channel, ref bool[] stateArray, uint arrayElements);
		ZipType GetZipType();
		/// <summary>
		/// In MDF terms, Phys and Raw readers differ in whether the channel's conversion is
		/// applied. With a linear conversion of factor 0.5 and offset 10, a raw 4 reads as physical
		/// 12. These plain double readers return the value with no validity flag; the ref overloads
		/// further down add isValid.
		/// </summary>
		double ReadPhysValueDouble(IChannel channel);
		double ReadRawValueDouble(IChannel channel);
		/// <summary>
		/// The string readers take a readSize and report actualSize and isValid through ref. The
		/// plain ReadPhysValueString(channel, readSize) returns the string only.
		/// </summary>
		ErrorCode ReadPhysValueString(IChannel channel, ref string stringBuffer, uint readSize, ref uint actualSize, ref bool isValid);
		string ReadPhysValueString(IChannel channel, uint readSize);
		ErrorCode ReadRawValueString(IChannel channel, ref string stringBuffer, uint readSize, ref uint actualSize, ref bool isValid);
		string ReadRawValueString(IChannel channel, uint readSize);
		/// <summary>
		/// ReadRawValueInt64 keeps integers exact that a double cannot. A double holds integers
		/// exactly only up to 2^53 (9007199254740992), so a raw 9007199254740993 read as a double
		/// comes back as 9007199254740992.
		/// </summary>
		long ReadRawValueInt64(IChannel channel);
		byte[] ReadRawValueByteArray(IChannel channel, uint readSize);
		/// <summary>
		/// The Multi readers read up to arrayElements values per call, and their longest forms add
		/// ref elementsRead and interval. Because the value array is passed by ref, the callee may
		/// replace it, so read it from the variable after the call.
		/// </summary>
		ErrorCode MultiReadPhysValueDouble(IChannel channel, ref double[] valueArray, uint arrayElements, ref uint elementsRead, uint interval);
		ErrorCode MultiReadPhysValueDouble(IChannel channel, ref double[] valueArray, uint arrayElements);
		double[] MultiReadPhysValueDouble(IChannel channel, uint arrayElements);
		ErrorCode MultiReadRawValueDouble(IChannel channel, ref double[] valueArray, uint arrayElements, ref uint elementsRead, uint interval);
		double[] MultiReadRawValueDouble(IChannel channel, uint arrayElements);
		ErrorCode MultiReadRawValueDouble(IChannel channel, ref double[] valueArray, uint arrayElements);
		/// <summary>
		/// String multi-reads take a stringSize and return dataSizeArray alongside stringArray.
		/// </summary>
		ErrorCode MultiReadPhysValueString(IChannel channel, ref string[] stringArray, uint arrayElements, uint stringSize, ref uint[] dataSizeArray, ref uint elementsRead, uint interval);
		ErrorCode MultiReadPhysValueString(IChannel channel, ref string[] stringArray, uint arrayElements);
		string[] MultiReadPhysValueString(IChannel channel, uint arrayElements);
		ErrorCode MultiReadRawValueString(IChannel channel, ref string[] stringArray, uint arrayElements, uint stringSize, ref uint[] dataSizeArray, ref uint elementsRead, uint interval);
		string[] MultiReadRawValueString(IChannel channel, uint arrayElements);
		ErrorCode MultiReadRawValueString(IChannel channel, ref string[] stringArray, uint arrayElements);
		long[] MultiReadRawValueInt64(IChannel channel, uint arrayElements);
		ErrorCode MultiReadRawValueInt64(IChannel channel, ref long[] valueArray, uint arrayElements);
		byte[][] MultiReadRawValueByteArray(IChannel channel, uint arrayElements);
		ErrorCode MultiReadRawValueByteArray(IChannel channel, ref byte[][] bufferArray, uint arrayElements);
		/// <summary>
		/// MultiReadRawValueByteArrayIntoStream writes into a single byte array of streamLength
		/// rather than one array per element. Its long form also returns sizes in dataSizeArray.
		/// </summary>
		ErrorCode MultiReadRawValueByteArrayIntoStream(IChannel channel, ref byte[] byteStream, uint streamLength, uint maxElementsToRead);
		/// <summary>
		/// The TimeNs readers fill a long timestamp array beside the value array. A long reaches
		/// 9223372036854775807, which as nanoseconds is about 292 years.
		/// </summary>
		ErrorCode MultiReadTimeNsAndPhysValueDouble(IChannel channel, ref long[] timeStampArrayNs, ref double[] valueArray, uint arrayElements, ref uint elementsRead, uint interval);
		ErrorCode MultiReadTimeNsAndPhysValueDouble(IChannel channel, ref long[] timeStampArrayNs, ref double[] valueArray, uint arrayElements);
		ErrorCode MultiReadTimeNsAndRawValueDouble(IChannel channel, ref long[] timeStampArrayNs, ref double[] valueArray, uint arrayElements, ref uint elementsRead, uint interval);
		ErrorCode MultiReadTimeNsAndRawValueDouble(IChannel channel, ref long[] timeStampArrayNs, ref double[] valueArray, uint arrayElements);
		ErrorCode MultiReadTimeNsAndRawValueInt64(IChannel channel, ref long[] timeStampArrayNs, ref long[] valueArray, uint arrayElements);
		ErrorCode MultiReadTimeNsAndPhysValueString(IChannel channel, ref long[] timeStampArrayNs, ref string[] stringArray, uint arrayElements, uint stringSize, ref uint[] dataSizeArray, ref uint elementsRead, uint interval);
		ErrorCode MultiReadTimeNsAndPhysValueString(IChannel channel, ref long[] timeStampArrayNs, ref string[] stringArray, uint arrayElements);
		ErrorCode MultiReadTimeNsAndRawValueString(IChannel channel, ref long[] timeStampArrayNs, ref string[] stringArray, uint arrayElements, uint stringSize, ref uint[] dataSizeArray, ref uint elementsRead, uint interval);
		ErrorCode MultiReadTimeNsAndRawValueString(IChannel channel, ref long[] timeStampArrayNs, ref string[] stringArray, uint arrayElements);
		ErrorCode MultiReadTimeNsAndRawValueByteArray(IChannel channel, ref long[] timeStampArrayNs, ref byte[][] bufferArray, uint arrayElements);
		/// <summary>
		/// This reader takes several channels but a single timestamp array, so all the channels
		/// passed share that one array. valueArrays is jagged, double[][], which leaves room for
		/// one array per channel.
		/// </summary>
		ErrorCode MultiReadPhysValueDoubleOfMultipleChannels(IChannel[] channels, ref long[] timeStampArrayNs, ref double[][] valueArrays, uint arrayElements);
		/// <summary>
		/// From here the single-value readers return an ErrorCode and pass the value and an isValid
		/// flag through ref. These are the read forms that report whether the value read is valid.
		/// </summary>
		bool GetInvalBitState(IChannel channel, ref ErrorCode errorCode);
		ErrorCode MultiReadInvalBitState(IChannel channel, ref bool[] stateArray, uint arrayElements, ref uint elementsRead, uint interval);
		ZipType GetZipType(ref ErrorCode errorCode);
		ErrorCode ReadPhysValueDouble(IChannel channel, ref double value, ref bool isValid);
		ErrorCode ReadRawValueDouble(IChannel channel, ref double value, ref bool isValid);
		ErrorCode ReadRawValueInt64(IChannel channel, ref long value, ref bool isValid);
		ErrorCode ReadRawValueByteArray(IChannel channel, ref byte[] byteArray, uint readSize, ref uint actualSize, ref bool isValid);
		ErrorCode MultiReadRawValueInt64(IChannel channel, ref long[] valueArray, uint arrayElements, ref uint elementsRead, uint interval);
		ErrorCode MultiReadRawValueByteArray(IChannel channel, ref byte[][] bufferArray, uint arrayElements, uint bufferSize, ref uint[] dataSizeArray, ref uint elementsRead, uint interval);
		ErrorCode MultiReadRawValueByteArrayIntoStream(IChannel channel, ref byte[] byteStream, uint streamLength, uint maxElementsToRead, ref uint[] dataSizeArray, ref uint elementsRead, uint interval);
		ErrorCode MultiReadTimeNsAndRawValueInt64(IChannel channel, ref long[] timeStampArrayNs, ref long[] valueArray, uint arrayElements, ref uint elementsRead, uint interval);
		ErrorCode MultiReadTimeNsAndRawValueByteArray(IChannel channel, ref long[] timeStampArrayNs, ref byte[][] bufferArray, uint arrayElements, uint bufferSize, ref uint[] dataSizeArray, ref uint elementsRead, uint interval);
		ErrorCode MultiReadPhysValueDoubleOfMultipleChannels(IChannel[] channels, ref long[] timeStampArrayNs, ref double[][] valueArrays, uint arrayElements, ref uint elementsRead, uint interval);
	}

	/// <summary>
	/// The per-channel setters take a channel and a value but no record index, and WriteRecord
	/// takes no arguments, so no call here chooses which record the values go to. Only raw values
	/// can be written: there is no physical-value writer. Each setter returns an ErrorCode.
	/// </summary>
	public interface IDataWriter : IDisposable
	{
		IntPtr GetPtr();
		ulong GetRecordCount();
		ulong GetRecordCount(ref ErrorCode errorCode);
		ErrorCode WriteRawValueDouble(IChannel channel, double value);
		ErrorCode WriteRawValueInt64(IChannel channel, long value);
		ErrorCode WriteRawValueByteArray(IChannel channel, byte[] value);
		ErrorCode SetInvalBitState(IChannel channel, bool invalid);
		ErrorCode WriteRecord();
	}

	/// <summary>
	/// An event has a sync value with pre- and post-trigger intervals and may link to a range event
	/// and a parent event. It carries a scope list whose entries are channels or channel groups,
	/// read by uint index below GetScopeListCount.
	/// </summary>
	public interface IEvent : IDisposable
	{
		IntPtr GetPtr();
		string GetName();
		IComment GetComment();
		/// <summary>
		/// IFile.CreateEventW can give this value as syncBase and syncFactor, which in MDF 4
		/// multiply: a base of 2500 with a factor of 0.001 gives 2.5.
		/// </summary>
		double GetSyncValue();
		double GetPreTrigInterval();
		double GetPostTrigInterval();
		ICreatorInfo GetCreatorInfo();
		IEvent GetRangeEvent();
		IEvent GetParentEvent();
		uint GetScopeListCount();
		IChannel GetScopeListChannelItem(uint index);
		IChannelGroup GetScopeListGroupItem(uint index);
		/// <summary>
		/// IsInScope tests a channel only; it has no form for a channel group, even though the
		/// scope list can hold groups.
		/// </summary>
		bool IsInScope(IChannel channel);
		ulong GetAttachmentCount();
		IAttachment GetAttachment(ulong index);
		IAttachment[] GetAttachmentList();
		IAttachment[] GetAttachmentList(ref ErrorCode errorCode);
		string GetName(ref ErrorCode errorCode);
		IComment GetComment(ref ErrorCode errorCode);
		double GetSyncValue(ref ErrorCode errorCode);
		double GetPreTrigInterval(ref ErrorCode errorCode);
		double GetPostTrigInterval(ref ErrorCode errorCode);
		ICreatorInfo GetCreatorInfo(ref ErrorCode errorCode);
		IEvent GetRangeEvent(ref ErrorCode errorCode);
		IEvent GetParentEvent(ref ErrorCode errorCode);
		uint GetScopeListCount(ref ErrorCode errorCode);
		IChannel GetScopeListChannelItem(uint index, ref ErrorCode errorCode);
		IChannelGroup GetScopeListGroupItem(uint index, ref ErrorCode errorCode);
		bool IsInScope(IChannel channel, ref ErrorCode errorCode);
		ulong GetAttachmentCount(ref ErrorCode errorCode);
		IAttachment GetAttachment(ulong index, ref ErrorCode errorCode);
	}

	/// <summary>
	/// An event set is indexed by ulong below GetCount and can be narrowed by eventName. Only the
	/// status form of GetEventSubSet takes filter flags.
	/// </summary>
	public interface IEventSet : IDisposable
	{
		IntPtr GetPtr();
		IEvent GetEventByIndex(ulong index);
		IEventSet GetEventSubSet(string eventName);
		IEvent[] AsArray();
		IEvent[] AsArray(ref ErrorCode errorCode);
		IEvent GetEventByIndex(ulong index, ref ErrorCode errorCode);
		IEventSet GetEventSubSet(string eventName, EventFilterFlags filterFlags, ref ErrorCode errorCode);
		ulong GetCount();
	}

	/// <summary>
	/// The factory, reached through IFile.GetFactory, builds IComment, IUnit, ISourceInfo and
	/// IConversion objects. These are then passed to the Create methods of IFile, IChannelGroup and
	/// IChannel.
	/// </summary>
	public interface IFactory : IDisposable
	{
		IntPtr GetPtr();
		IComment CreateComment(string text);
		IComment CreateComment(string text, bool isXml);
		/// <summary>
		/// The full CreateComment also takes a CommentParentType, FieldProperties for the fields, a
		/// separate plain text and a CommentMergeFlags value. Since eKeepExstingInformation is 0,
		/// it is also default(CommentMergeFlags).
		/// </summary>
		IComment CreateComment(string text, bool isXml, CommentParentType parentType, FieldProperties[] commentFields, string plainText, CommentMergeFlags options);
		IUnit CreateUnit(string text);
		IUnit CreateUnit(string text, bool isXml);
		ISourceInfo CreateSourceInfo(string name, string path, SourceType type, SourceBusType busType, IComment comment);
		IConversion CreateIdentityConversion();
		IConversion CreateIdentityConversion(IUnit unit, string name, IComment comment);
		/// <summary>
		/// In MDF 4 linear terms a physical value is offset + factor × raw, so a factor of 2 and an
		/// offset of -40 map raw 100 to 160.
		/// </summary>
		IConversion CreateLinearConversion(double factor, double offset, IUnit unit);
		IConversion CreateLinearConversion(double factor, double offset, IUnit unit, string name, IComment comment);
		/// <summary>
		/// CreateRationalConversion is the only creator that takes a ConversionType, so the kind is
		/// chosen by the caller's argument rather than by the method name.
		/// </summary>
		IConversion CreateRationalConversion(double[] parameterArray, ConversionType type, IUnit unit);
		IConversion CreateRationalConversion(double[] parameterArray, ConversionType type, IUnit unit, string name, IComment comment);
		/// <summary>
		/// The algebraic creators come with and without a SyntaxVersion; the shortest form takes
		/// only the formula text and a unit.
		/// </summary>
		IConversion CreateAlgebraicConversion(string formulaText, SyntaxVersion syntaxVersion, IUnit unit);
		IConversion CreateAlgebraicConversion(string formulaText, SyntaxVersion syntaxVersion, IUnit unit, string name, IComment comment);
		IConversion CreateAlgebraicConversion(string formulaText, IUnit unit);
		IConversion CreateAlgebraicConversion(string formulaText, IUnit unit, string name, IComment comment);
		IConversion CreateAlgebraicConversion(string formulaText, IUnit unit, string name, IComment comment, ref ErrorCode errorCode);
		/// <summary>
		/// CreateValue2ValueConversion has an interpolate flag, while ConversionType lists
		/// eValue2ValueInterpolated and eValue2Value as separate kinds.
		/// </summary>
		IConversion CreateValue2ValueConversion(Value2Value[] value2ValueArray, bool interpolate, IUnit unit);
		IConversion CreateValue2ValueConversion(Value2Value[] value2ValueArray, bool interpolate, IUnit unit, string name, IComment comment);
		IConversion CreateValue2TextConversion(Value2Text[] value2TextArray, string defaultValue);
		IConversion CreateValue2TextConversion(Value2Text[] value2TextArray, string defaultValue, string name, IComment comment);
		IConversion CreateText2ValueConversion(Text2Value[] text2ValueArray, double defaultValue, IUnit unit);
		IConversion CreateText2ValueConversion(Text2Value[] text2ValueArray, double defaultValue, IUnit unit, string name, IComment comment);
		IConversion CreateText2TextConversion(Text2Text[] text2TextArray, string defaultValue);
		IConversion CreateText2TextConversion(Text2Text[] text2TextArray, string defaultValue, string name, IComment comment);
		IConversion CreateValueRange2ValueConversion(ValueRange2Value[] valueRange2ValueArray, double defaultValue, IUnit unit);
		IConversion CreateValueRange2ValueConversion(ValueRange2Value[] valueRange2ValueArray, double defaultValue, IUnit unit, string name, IComment comment);
		IConversion CreateValueRange2TextConversion(ValueRange2Text[] valueRange2TextArray, string defaultValue);
		IConversion CreateValueRange2TextConversion(ValueRange2Text[] valueRange2TextArray, string defaultValue, string name, IComment comment);
		/// <summary>
		/// A status string table conversion wraps a mainConversion and is built from a
		/// ValueRange2Text or a Value2Text table. IConversion's GetStatusStringTableEntryCount and
		/// GetStatusStringTableEntries readers read such a table back.
		/// </summary>
		IConversion CreateStatusStringTableConversion(ValueRange2Text[] valueRange2TextArray, IConversion mainConversion);
		IConversion CreateStatusStringTableConversion(ValueRange2Text[] valueRange2TextArray, IConversion mainConversion, string name, IComment comment);
		IConversion CreateStatusStringTableConversion(Value2Text[] value2TextArray, IConversion mainConversion);
		IConversion CreateStatusStringTableConversion(Value2Text[] value2TextArray, IConversion mainConversion, string name, IComment comment);
		IConversion CreatePartialConversion(ValueRange2TextOrConversion[] valueRange2TextOrConversionArray, ValueType defaultValue);
		IConversion CreatePartialConversion(ValueRange2TextOrConversion[] valueRange2TextOrConversionArray, ValueType defaultValue, string name, IComment comment);
		IConversion CreatePartialConversion(Value2TextOrConversion[] value2TextOrConversionArray, ValueType defaultValue);
		IConversion CreatePartialConversion(Value2TextOrConversion[] value2TextOrConversionArray, ValueType defaultValue, string name, IComment comment);
		/// <summary>
		/// The Mdf3 creators take bus details (bus channel number, message name and ID) or ECU
		/// details (device name, module number, address) in place of the name, path, SourceType and
		/// SourceBusType that CreateSourceInfo takes.
		/// </summary>
		ISourceInfo CreateBusSourceInfoMdf3(uint busChannelNumber, string messageName, uint messageID, string description);
		ISourceInfo CreateEcuSourceInfoMdf3(string deviceName, string description, ushort moduleNumber, uint address);
		IUnit GetOrCreateUnit(string text);
		IUnit GetOrCreateUnit(string text, bool isXml);
		/// <summary>
		/// The status-reporting factory methods follow. In the long CreateComment the ErrorCode
		/// sits after isXml and before the remaining arguments, instead of in the trailing position
		/// the others use.
		/// </summary>
		IComment CreateComment(string text, bool isXml, ref ErrorCode errorCode);
		IComment CreateComment(string text, bool isXml, ref ErrorCode errorCode, CommentParentType parentType, FieldProperties[] commentFields, string plainText, CommentMergeFlags options);
		IUnit CreateUnit(string text, bool isXml, ref ErrorCode errorCode);
		ISourceInfo CreateSourceInfo(string name, string path, SourceType type, SourceBusType busType, IComment comment, ref ErrorCode errorCode);
		IConversion CreateIdentityConversion(IUnit unit, string name, IComment comment, ref ErrorCode errorCode);
		IConversion CreateLinearConversion(double factor, double offset, IUnit unit, string name, IComment comment, ref ErrorCode errorCode);
		IConversion CreateRationalConversion(double[] parameterArray, ConversionType type, IUnit unit, string name, IComment comment, ref ErrorCode errorCode);
		IConversion CreateAlgebraicConversion(string formulaText, SyntaxVersion syntaxVersion, IUnit unit, string name, IComment comment, ref ErrorCode errorCode);
		IConversion CreateValue2ValueConversion(Value2Value[] value2ValueArray, bool interpolate, IUnit unit, string name, IComment comment, ref ErrorCode errorCode);
		IConversion CreateValue2TextConversion(Value2Text[] value2TextArray, string defaultValue, string name, IComment comment, ref ErrorCode errorCode);
		IConversion CreateText2ValueConversion(Text2Value[] text2ValueArray, double defaultValue, IUnit unit, string name, IComment comment, ref ErrorCode errorCode);
		IConversion CreateText2TextConversion(Text2Text[] text2TextArray, string defaultValue, string name, IComment comment, ref ErrorCode errorCode);
		IConversion CreateValueRange2ValueConversion(ValueRange2Value[] valueRange2ValueArray, double defaultValue, IUnit unit, string name, IComment comment, ref ErrorCode errorCode);
		IConversion CreateValueRange2TextConversion(ValueRange2Text[] valueRange2TextArray, string defaultValue, string name, IComment comment, ref ErrorCode errorCode);
		IConversion CreateStatusStringTableConversion(ValueRange2Text[] valueRange2TextArray, IConversion mainConversion, string name, IComment comment, ref ErrorCode errorCode);
		IConversion CreateStatusStringTableConversion(Value2Text[] value2TextArray, IConversion mainConversion, string name, IComment comment, ref ErrorCode errorCode);
		IConversion CreatePartialConversion(ValueRange2TextOrConversion[] valueRange2TextOrConversionArray, ValueType defaultValue, string name, IComment comment, ref ErrorCode errorCode);
		IConversion CreatePartialConversion(Value2TextOrConversion[] value2TextOrConversionArray, ValueType defaultValue, string name, IComment comment, ref ErrorCode errorCode);
		ISourceInfo CreateBusSourceInfoMdf3(uint busChannelNumber, string messageName, uint messageID, string description, ref ErrorCode errorCode);
		ISourceInfo CreateEcuSourceInfoMdf3(string deviceName, string description, ushort moduleNumber, uint address, ref ErrorCode errorCode);
		IUnit GetOrCreateUnit(string text, bool isXml, ref ErrorCode errorCode);
	}

	/// <summary>
	/// The file is the root. Header data (comment, author, department, project, subject, additional
	/// fields, start time, angle and distance), channel groups, attachments, the history log,
	/// events, the factory and a file size observer all come from here, and new groups, attachments
	/// and events are created here.
	/// </summary>
	public interface IFile : IDisposable
	{
		IFormatInfo GetFormatInfo();
		bool HasWriteAccess();
		bool IsSorted();
		IComment GetComment();
		string GetPlainCommentText();
		string GetAuthor();
		string GetDepartment();
		string GetProject();
		string GetSubject();
		/// <summary>
		/// Additional comment fields are read by ulong index below GetAdditionalCommentFieldCount,
		/// with name and value fetched separately, or as FieldProperties through
		/// GetAdditionalCommentFieldProperties and its List form.
		/// </summary>
		ulong GetAdditionalCommentFieldCount();
		string GetAdditionalCommentFieldName(ulong index);
		string GetAdditionalCommentFieldValue(ulong index);
		ICreatorInfo GetCreatorInfo();
		ITimeStamp GetStartTime();
		double GetStartAngle();
		double GetStartDistance();
		IChannelSet GetChannelSet();
		IChannelSet GetChannelSet(ChannelFilterFlags filterFlags);
		/// <summary>
		/// Channel groups are addressed by a ulong index below GetChannelGroupCount.
		/// </summary>
		ulong GetChannelGroupCount();
		IChannelGroup GetChannelGroup(ulong index);
		ulong GetAttachmentCount();
		IAttachment GetAttachment(ulong index);
		IAttachment[] GetAttachmentList();
		IAttachment[] GetAttachmentList(ref ErrorCode errorCode);
		/// <summary>
		/// History entries are ICreatorInfo objects, read by index below GetFileHistoryLogCount or
		/// all at once with GetFileHistoryLogList.
		/// </summary>
		ulong GetFileHistoryLogCount();
		ICreatorInfo GetFileHistoryLog(ulong index);
		ICreatorInfo[] GetFileHistoryLogList();
		ICreatorInfo[] GetFileHistoryLogList(ref ErrorCode errorCode);
		IGroupDataPointer CreateGroupDataPointer();
		IFactory GetFactory();
		IChannelGroup CreateChannelGroup(string acquisitionName, ISourceInfo acquisitionSource, IComment comment);
		/// <summary>
		/// CreateAttachment takes a filePath and an embedded flag. CreateEmbeddedAttachment takes
		/// the bytes as buffer and has no embedded flag. Both take an int compressionLevel, and
		/// their longer forms add calculateMD5 and an IProgressCallback.
		/// </summary>
		IAttachment CreateAttachment(string filePath, string mimeType, IComment comment, bool embedded, int compressionLevel, bool calculateMD5);
		IAttachment CreateAttachment(string filePath, string mimeType, IComment comment, bool embedded, int compressionLevel, bool calculateMD5, IProgressCallback progressCallback);
		IAttachment CreateEmbeddedAttachment(byte[] buffer, string mimeType, IComment comment, int compressionLevel);
		IAttachment CreateEmbeddedAttachment(byte[] buffer, string mimeType, IComment comment, int compressionLevel, bool calculateMD5);
		IAttachment CreateEmbeddedAttachment(byte[] buffer, string mimeType, IComment comment, int compressionLevel, bool calculateMD5, IProgressCallback progressCallback);
		bool ContainsBusEvent();
		BusEventType GetBusEventType();
		IFileSizeObserver GetFileSizeObserver();
		IEventSet GetEventSet();
		IEventSet GetEventSet(EventFilterFlags filterFlags);
		/// <summary>
		/// CreateEventW comes in two shapes: a time in seconds, or a syncBase, syncFactor and
		/// SyncType. EventType runs from eRecording (0) to eMarker (6), and EventCause from
		/// eCauseOther (0) to eCauseUser (4).
		/// </summary>
		IEvent CreateEventW(EventType type, EventCause cause, string name, long syncBase, double syncFactor, SyncType syncType, IComment comment);
		IEvent CreateEventW(EventType type, EventCause cause, string name, double timeInSeconds, IComment comment);
		/// <summary>
		/// GetStandardCommentFieldProperties picks a field by StandardFieldType, and
		/// GetAdditionalCommentFieldProperties picks one by ulong index.
		/// </summary>
		FieldProperties GetStandardCommentFieldProperties(StandardFieldType type);
		FieldProperties GetAdditionalCommentFieldProperties(ulong index);
		FieldProperties[] GetAdditionalCommentFieldPropertiesList();
		/// <summary>
		/// SetCommentTextAndFields sets comment, author, department, project, subject and
		/// additional fields in one call and returns an ErrorCode. Its other overload adds a
		/// CommentMergeFlags value.
		/// </summary>
		ErrorCode SetCommentTextAndFields(string comment, string author, string department, string project, string subject, FieldProperties[] additionalCommentFields);
		/// <summary>
		/// The status-reporting forms of the getters above follow, each returning the same type as
		/// its plain form.
		/// </summary>
		IFormatInfo GetFormatInfo(ref ErrorCode errorCode);
		bool HasWriteAccess(ref ErrorCode errorCode);
		bool IsSorted(ref ErrorCode errorCode);
		IComment GetComment(ref ErrorCode errorCode);
		string GetPlainCommentText(ref ErrorCode errorCode);
		string GetAuthor(ref ErrorCode errorCode);
		string GetDepartment(ref ErrorCode errorCode);
		string GetProject(ref ErrorCode errorCode);
		string GetSubject(ref ErrorCode errorCode);
		ulong GetAdditionalCommentFieldCount(ref ErrorCode errorCode);
		string GetAdditionalCommentFieldName(ulong index, ref ErrorCode errorCode);
		string GetAdditionalCommentFieldValue(ulong index, ref ErrorCode errorCode);
		ICreatorInfo GetCreatorInfo(ref ErrorCode errorCode);
		ITimeStamp GetStartTime(ref ErrorCode errorCode);
		double GetStartAngle(ref ErrorCode errorCode);
		double GetStartDistance(ref ErrorCode errorCode);
		IChannelSet GetChannelSet(ChannelFilterFlags filterFlags, ref ErrorCode errorCode);
		ulong GetChannelGroupCount(ref ErrorCode errorCode);
		IChannelGroup GetChannelGroup(ulong index, ref ErrorCode errorCode);
		ulong GetAttachmentCount(ref ErrorCode errorCode);
		IAttachment GetAttachment(ulong index, ref ErrorCode errorCode);
		ulong GetFileHistoryLogCount(ref ErrorCode errorCode);
		ICreatorInfo GetFileHistoryLog(ulong index, ref ErrorCode errorCode);
		IGroupDataPointer CreateGroupDataPointer(ref ErrorCode errorCode);
		IFactory GetFactory(ref ErrorCode errorCode);
		IChannelGroup CreateChannelGroup(string acquisitionName, ISourceInfo acquisitionSource, IComment comment, ref ErrorCode errorCode);
		/// <summary>
		/// The status-reporting attachment creators exist only in their longest forms, with
		/// calculateMD5 and an IProgressCallback.
		/// </summary>
		IAttachment CreateAttachment(string filePath, string mimeType, IComment comment, bool embedded, int compressionLevel, bool calculateMD5, IProgressCallback progressCallback, ref ErrorCode errorCode);
		IAttachment CreateEmbeddedAttachment(byte[] buffer, string mimeType, IComment comment, int compressionLevel, bool calculateMD5, IProgressCallback progressCallback, ref ErrorCode errorCode);
		bool ContainsBusEvent(ref ErrorCode errorCode);
		BusEventType GetBusEventType(ref ErrorCode errorCode);
		IFileSizeObserver GetFileSizeObserver(ref ErrorCode errorCode);
		IEventSet GetEventSet(EventFilterFlags filterFlags, ref ErrorCode errorCode);
		IEvent CreateEventW(EventType type, EventCause cause, string name, long syncBase, double syncFactor, SyncType syncType, IComment comment, ref ErrorCode errorCode);
		IEvent CreateEventW(EventType type, EventCause cause, string name, double timeInSeconds, IComment comment, ref ErrorCode errorCode);
		FieldProperties GetStandardCommentFieldProperties(StandardFieldType type, ref ErrorCode errorCode);
		FieldProperties GetAdditionalCommentFieldProperties(ulong index, ref ErrorCode errorCode);
		FieldProperties[] GetAdditionalCommentFieldPropertiesList(ref ErrorCode errorCode);
		/// <summary>
		/// This is the only SetCommentTextAndFields form with CommentMergeFlags. Because
		/// eKeepExstingInformation is 0, default(CommentMergeFlags) selects it, and
		/// eReplaceExistingInformation (1) has to be passed explicitly.
		/// </summary>
		ErrorCode SetCommentTextAndFields(string comment, string author, string department, string project, string subject, FieldProperties[] additionalCommentFields, CommentMergeFlags mergeFlags);
	}
}
