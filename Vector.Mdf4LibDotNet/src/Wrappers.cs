/*
 * Wraps native MDF4Lib interface pointers in managed classes that implement the library's public
 * interfaces, each holding one raw pointer received in its constructor. Most members shown are
 * convenience overloads: they seed a local ErrorCode with eSuccess, fill in default arguments,
 * call the fuller overload that takes the error code by ref, and drop the code, so the caller
 * learns of failure only through the return value. MChannelSet.AsArray builds a managed array from
 * repeated indexed lookups. Each Dispose calls Dispose(true) and then suppresses finalization.
 */
using MDF4Lib;
using System;

namespace Vector.Mdf4LibDotNet
{
    #region IChannelGroup. See Mdf4.h for details.
    internal sealed partial class MChannelGroup : IChannelGroup
    {
        /// <summary>
        /// Wrapper pointer for pChannelGroup
        /// </summary>
        unsafe private MDF4Lib.IChannelGroup* m_pChannelGroup;

        /// <summary>
        /// Creates the wrapper for interface pChannelGroup
        /// </summary>
        unsafe public MChannelGroup(MDF4Lib.IChannelGroup* pChannelGroup) { m_pChannelGroup = pChannelGroup; }

        /// <summary>
        /// Exposes the stored native pointer as an IntPtr so other wrappers or interop calls can
        /// pass it back to the native side; no reference or ownership is handed over by this cast.
        /// </summary>
        unsafe public IntPtr GetPtr() { return (IntPtr)m_pChannelGroup; } // dump

        /// <summary>
        /// This and each sibling below start from eSuccess and discard the error code after the
        /// call, so a null or default result is the only sign that a lookup failed.
        /// </summary>
        public IComment GetComment() { ErrorCode err = ErrorCode.eSuccess; return GetComment(ref err); }// dump
        public IComment GetDataGroupComment() { ErrorCode err = ErrorCode.eSuccess; return GetDataGroupComment(ref err); }// dump
        public string GetAcquisitionName() { ErrorCode err = ErrorCode.eSuccess; return GetAcquisitionName(ref err); }// dump
        public ISourceInfo GetSourceInfo() { ErrorCode err = ErrorCode.eSuccess; return GetSourceInfo(ref err); }// dump
        /// <summary>
        /// Defaults to SyncType.eTimeSync; use the overload below to ask for the master channel of
        /// another synchronization type.
        /// </summary>
        public IChannel GetMasterChannel() { ErrorCode err = ErrorCode.eSuccess; return GetMasterChannel(SyncType.eTimeSync, ref err); }// dump
        public IChannel GetMasterChannel(SyncType masterSyncType) { ErrorCode err = ErrorCode.eSuccess; return GetMasterChannel(masterSyncType, ref err); }// dump
        /// <summary>
        /// Passes 0 as the filter, which is not a named ChannelFilterFlags member in the shown
        /// code.
        /// </summary>
        public IChannelSet GetChannelSet() { ErrorCode err = ErrorCode.eSuccess; return GetChannelSet(0, ref err); }// dump
        /// <summary>
        /// Forwards the caller's flags unchanged to the ref-error overload.
        /// </summary>
        public IChannelSet GetChannelSet(ChannelFilterFlags filterFlags) { ErrorCode err = ErrorCode.eSuccess; return GetChannelSet(filterFlags, ref err); }// dump

        /// <summary>
        /// A failed call still yields a plain bool here, so false can mean either "not sorted" or
        /// "call failed".
        /// </summary>
        public bool IsSorted() { ErrorCode err = ErrorCode.eSuccess; return IsSorted(ref err); } // dump
        public IDataPointer CreateDataPointer() { ErrorCode err = ErrorCode.eSuccess; return CreateDataPointer(ref err); } // dump

        /// <summary>
        /// As with IsSorted, false cannot be told apart from a failure because the error code is
        /// dropped.
        /// </summary>
        public bool ContainsBusEvent() { ErrorCode err = ErrorCode.eSuccess; return ContainsBusEvent(ref err); } // dump
        public BusEventType GetBusEventType() { ErrorCode err = ErrorCode.eSuccess; return GetBusEventType(ref err); } // dump

        /// <summary>
        /// Fills the remaining arguments with SyncType.eTimeSync and four nulls for the optional
        /// references, going to the ten-argument overload.
        /// </summary>
        public IChannel CreateMasterChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType)// dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateMasterChannel(name, byteOffset, bitCount, dataType, SyncType.eTimeSync, null, null, null, null, ref err); }// dump
        /// <summary>
        /// Same idea as above but through the overload that also takes a conversion factor, which
        /// has a single optional reference, passed as null.
        /// </summary>
        public IChannel CreateMasterChannel(string name, uint byteOffset, double conversionFactor, uint bitCount, ChannelDataType dataType) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateMasterChannel(name, byteOffset, conversionFactor, bitCount, dataType, SyncType.eTimeSync, null , ref err); }// dump
        /// <summary>
        /// Resolves to the conversion-factor overload: byte offset 0, factor 1 (the literal becomes
        /// a double), 64 bits, little-endian real, time sync. For example, CreateMasterChannel("t")
        /// describes a 64-bit LE float master channel at offset 0.
        /// </summary>
        public IChannel CreateMasterChannel(string name) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateMasterChannel(name, 0, 1, 64, ChannelDataType.eReal_LE, SyncType.eTimeSync, null, ref err); }// dump

        /// <summary>
        /// Full form that only adds the discarded error code; the shorter overloads below fall back
        /// through these defaults.
        /// </summary>
        public IChannel CreateDataChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos, byte bitOffset) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateDataChannel(name, byteOffset, bitCount, dataType, comment, unit, conversion, channelSource, flags, invalBitPos, bitOffset, ref err); } // dump
        /// <summary>
        /// Defaults flags to eFlagUnspecified, invalid-bit position to 0 and bit offset to 0.
        /// </summary>
        public IChannel CreateDataChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateDataChannel(name, byteOffset, bitCount, dataType, comment, unit, conversion, channelSource, ChannelFlags.eFlagUnspecified, 0, 0, ref err); } // dump
        /// <summary>
        /// Same defaults as above, plus a null channel source.
        /// </summary>
        public IChannel CreateDataChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateDataChannel(name, byteOffset, bitCount, dataType, comment, unit, conversion, null, ChannelFlags.eFlagUnspecified, 0, 0, ref err); } // dump
        /// <summary>
        /// Passes null for unit, conversion and channel source.
        /// </summary>
        public IChannel CreateDataChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType, IComment comment) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateDataChannel(name, byteOffset, bitCount, dataType, comment, null, null, null, ChannelFlags.eFlagUnspecified, 0, 0, ref err); } // dump
        /// <summary>
        /// Leaves comment, unit, conversion and source all null.
        /// </summary>
        public IChannel CreateDataChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateDataChannel(name, byteOffset, bitCount, dataType, null, null, null, null, ChannelFlags.eFlagUnspecified, 0, 0, ref err); } // dump
        /// <summary>
        /// Assumes a 64-bit little-endian real value, so CreateDataChannel("x", 8) describes an
        /// 8-byte double starting at record byte 8.
        /// </summary>
        public IChannel CreateDataChannel(string name, uint byteOffset) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateDataChannel(name, byteOffset, 64, ChannelDataType.eReal_LE, null, null, null, null, ChannelFlags.eFlagUnspecified, 0, 0, ref err); } // dump

        /// <summary>
        /// Full VLSD form; unlike CreateDataChannel there is no bit count or bit offset parameter
        /// to default.
        /// </summary>
        public IChannel CreateVLSDChannel(string name, uint byteOffset, ChannelDataType channelDataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateVLSDChannel(name, byteOffset, channelDataType, comment, unit, conversion, channelSource, flags, invalBitPos, ref err); } // dump
        /// <summary>
        /// Null unit, conversion and source; flags eFlagUnspecified and invalid-bit position 0.
        /// </summary>
        public IChannel CreateVLSDChannel(string name, uint byteOffset, ChannelDataType channelDataType, IComment comment) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateVLSDChannel(name, byteOffset, channelDataType, comment, null, null, null, ChannelFlags.eFlagUnspecified, 0, ref err); } // dump
        /// <summary>
        /// All optional references null with the same flag defaults as above.
        /// </summary>
        public IChannel CreateVLSDChannel(string name, uint byteOffset, ChannelDataType channelDataType) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateVLSDChannel(name, byteOffset, channelDataType, null, null, null, null, ChannelFlags.eFlagUnspecified, 0, ref err); } // dump
        /// <summary>
        /// Defaults the data type to eByteArray, so the channel carries raw bytes.
        /// </summary>
        public IChannel CreateVLSDChannel(string name, uint byteOffset) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateVLSDChannel(name, byteOffset, ChannelDataType.eByteArray, null, null, null, null, ChannelFlags.eFlagUnspecified, 0, ref err); } // dump

        /// <summary>
        /// Full MLSD form; sizeChannel and maxByteCount are passed through as given.
        /// </summary>
        public IChannel CreateMLSDChannel(string name, uint byteOffset, IChannel sizeChannel, uint maxByteCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateMLSDChannel(name, byteOffset, sizeChannel, maxByteCount, dataType, comment, unit, conversion, channelSource, flags, invalBitPos, ref err); } // dump
        /// <summary>
        /// Null unit, conversion and source; flags eFlagUnspecified and invalid-bit position 0.
        /// </summary>
        public IChannel CreateMLSDChannel(string name, uint byteOffset, IChannel sizeChannel, uint maxByteCount, ChannelDataType dataType, IComment comment) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateMLSDChannel(name, byteOffset, sizeChannel, maxByteCount, dataType, comment, null, null, null, ChannelFlags.eFlagUnspecified, 0, ref err); } // dump
        /// <summary>
        /// Defaults the data type to eByteArray with every optional reference null.
        /// </summary>
        public IChannel CreateMLSDChannel(string name, uint byteOffset, IChannel sizeChannel, uint maxByteCount) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateMLSDChannel(name, byteOffset, sizeChannel, maxByteCount, ChannelDataType.eByteArray, null, null, null, null,ChannelFlags.eFlagUnspecified, 0, ref err); } // dump

        /// <summary>
        /// Full stream-sync form, forwarding all twelve arguments with the dropped error code last.
        /// </summary>
        public IChannel CreateStreamSyncChannel(string name, uint byteOffset, IAttachment streamAttachment, SyncType syncType, uint bitCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource ,ChannelFlags flags, uint invalBitPos) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateStreamSyncChannel(name, byteOffset, streamAttachment, syncType, bitCount, dataType, comment, unit, conversion, channelSource, flags, invalBitPos, ref err); } // dump
        /// <summary>
        /// Keeps the caller's sync type, bit count and data type; only the trailing optional
        /// references and flags take defaults.
        /// </summary>
        public IChannel CreateStreamSyncChannel(string name, uint byteOffset, IAttachment streamAttachment, SyncType syncType, uint bitCount, ChannelDataType dataType, IComment comment) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateStreamSyncChannel(name, byteOffset, streamAttachment, syncType, bitCount, dataType, comment, null, null, null, ChannelFlags.eFlagUnspecified, 0, ref err); } // dump
        /// <summary>
        /// Defaults to SyncType.eIndexSync stored as a 32-bit unsigned little-endian integer, e.g.
        /// a 4-byte index into the attachment.
        /// </summary>
        public IChannel CreateStreamSyncChannel(string name, uint byteOffset, IAttachment streamAttachment) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateStreamSyncChannel(name, byteOffset, streamAttachment, SyncType.eIndexSync, 32, ChannelDataType.eInteger_Unsigned_LE, null, null, null, null, ChannelFlags.eFlagUnspecified, 0, ref err); } // dump

        /// <summary>
        /// The target overload takes the ref error first, then the record count; 0 is passed for
        /// the record count.
        /// </summary>
        public IDataWriter CreateDataWriter(ZipTypeAndLevel zipTypeAndLevel)// dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateDataWriter(ref err, 0, zipTypeAndLevel); }// dump
        /// <summary>
        /// Passes the caller's record count and compression setting straight through.
        /// </summary>
        public IDataWriter CreateDataWriter(uint recordCountForWriteBuffer, ZipTypeAndLevel zipTypeAndLevel) // dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateDataWriter(ref err, recordCountForWriteBuffer, zipTypeAndLevel); }// dump
        /// <summary>
        /// Record count 0 and ZipTypeAndLevel.eNoCompression, so data is written uncompressed.
        /// </summary>
        public IDataWriter CreateDataWriter()// dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateDataWriter(ref err, 0, ZipTypeAndLevel.eNoCompression); }// dump


        /// <summary>
        /// Returns the separator as a ushort rather than a char; callers cast it if they need a
        /// character.
        /// </summary>
        public ushort GetPathSeparatorChar() { ErrorCode err = ErrorCode.eSuccess; return GetPathSeparatorChar(ref err); }// dump

        /// <summary>
        /// Defaults to DataPointerOptionsFlags.eUseReadBuffer.
        /// </summary>
        public IDataPointer CreateDataPointerEx()// dump
        { ErrorCode err = ErrorCode.eSuccess; return CreateDataPointerEx(DataPointerOptionsFlags.eUseReadBuffer, ref err); }// dump
        /// <summary>
        /// Converts the enum to uint so the call binds to the uint-flag overload; this one lets the
        /// caller see the error code.
        /// </summary>
        public IDataPointer CreateDataPointerEx(DataPointerOptionsFlags flags, ref ErrorCode errorCode) { return CreateDataPointerEx((uint)flags, ref errorCode); }// dump
        /// <summary>
        /// Same uint conversion as above, but the error code is discarded.
        /// </summary>
        public IDataPointer CreateDataPointerEx(DataPointerOptionsFlags flags) { ErrorCode err = ErrorCode.eSuccess; return CreateDataPointerEx((uint)flags, ref err); }// dump

        /// <summary>
        /// Passes 0 as the event filter, as GetChannelSet does for channels.
        /// </summary>
        public IEventSet GetEventSet() { ErrorCode err = ErrorCode.eSuccess; return GetEventSet(0, ref err); }// dump
        /// <summary>
        /// Forwards the caller's event filter flags unchanged.
        /// </summary>
        public IEventSet GetEventSet(EventFilterFlags filterFlags) { ErrorCode err = ErrorCode.eSuccess; return GetEventSet(filterFlags, ref err); }// dump

        //Dummy call Dispose(bool)
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        // Dump end

    }
    #endregion

    #region IChannelSet. See Mdf4.h for details.
    internal sealed partial class MChannelSet : IChannelSet
    {
        /// <summary>
        /// Wrapper pointer for pChannelSet
        /// </summary>
        unsafe private MDF4Lib.IChannelSet* m_pInterface;

        /// <summary>
        /// Creates the wrapper for interface pChannelSet
        /// </summary>
        unsafe public MChannelSet(MDF4Lib.IChannelSet* pChannelSet) { m_pInterface = pChannelSet; }


        // Dump start

        public IChannel GetChannelByIndex(ulong index) { ErrorCode err = ErrorCode.eSuccess; return GetChannelByIndex(index, ref err); }// dump
        /// <summary>
        /// Returns whatever the ref overload gives for a name that is not found; the error code
        /// saying why is dropped.
        /// </summary>
        public IChannel GetChannelByName(string channelName) { ErrorCode err = ErrorCode.eSuccess; return GetChannelByName(channelName, ref err); }// dump

        /// <summary>
        /// With no prefix or filter, passes a null extendedNamePrefix and
        /// eSubSetFilterFlagsUnspecified.
        /// </summary>
        public IChannelSet GetChannelSubSet(string channelName) { ErrorCode err = ErrorCode.eSuccess; return GetChannelSubSet(channelName, null, ChannelSubSetFilterFlags.eSubSetFilterFlagsUnspecified, ref err); }// dump
        /// <summary>
        /// Keeps the caller's prefix but still uses the unspecified filter flags.
        /// </summary>
        public IChannelSet GetChannelSubSet(string channelName, string extendedNamePrefix) { ErrorCode err = ErrorCode.eSuccess; return GetChannelSubSet(channelName, extendedNamePrefix, ChannelSubSetFilterFlags.eSubSetFilterFlagsUnspecified, ref err); }// dump
        /// <summary>
        /// All three inputs are forwarded; only the error code is discarded.
        /// </summary>
        public IChannelSet GetChannelSubSet(string channelName, string extendedNamePrefix, ChannelSubSetFilterFlags subSetFilterFlags) { ErrorCode err = ErrorCode.eSuccess; return GetChannelSubSet(channelName, extendedNamePrefix, subSetFilterFlags, ref err); }// dump

        /// <summary>
        /// Convenience form of AsArray: a null result is the only signal for closed sets, empty
        /// sets and failed lookups alike.
        /// </summary>
        public IChannel[] AsArray()// Wrapper function
        {
            // Must start at eSuccess because the loop in the ref overload compares against it
            // after each lookup.
            ErrorCode errorCode = ErrorCode.eSuccess;
            return AsArray(ref errorCode);
        }

        /// <summary>
        /// Builds a managed snapshot of the channel set by calling GetCount once and then
        /// GetChannelByIndex for each index 0..count-1.
        /// </summary>
        unsafe public IChannel[] AsArray(ref ErrorCode errorCode)
        {
            //Check wether pChannelSet is != null. If null, return null
            if (m_pInterface == null)
            {
                // A null native pointer means the set has been closed, so the caller gets
                // eAlreadyClosed and no array.
                errorCode = ErrorCode.eAlreadyClosed;
                // Stops here so no native call is made through the null pointer.
                return null;
            }
            //Get amount of channels in channelset from Base
            ulong u64Count = GetCount();
            // The cast from ulong is unchecked in the default context, so a count of 2^31 or more
            // turns into a negative or smaller int rather than throwing.
            int i32Count = (int)u64Count;
            // An empty set returns null, not a zero-length array, and leaves errorCode untouched,
            // so a caller cannot tell "empty" from "failed" by the return value alone.
            if (0 >= i32Count) { return null; }

            // Sized once from the count read above; the set is not re-queried while filling it.
            IChannel[] arrIChannel = new IChannel[i32Count];

            //Loop adding channels to our array
            for(int i = 0; i < i32Count; i++)
            {
                // Each call writes through the same errorCode, so the value seen after the loop
                // comes from the last lookup.
                arrIChannel[i] = GetChannelByIndex((ulong)i,ref errorCode);
                // Any non-success status aborts the whole copy, even after some channels were
                // fetched.
                if (ErrorCode.eSuccess != errorCode)
                {
                    // The partly filled array is discarded; errorCode still holds the failing
                    // status for the caller.
                    return null;
                }
            }

            // Reached only when every lookup succeeded, so every slot holds the result of its own
            // lookup.
            return arrIChannel;
        }
        // Dump end

        //Dummy call Dispose(bool)
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
    }
    #endregion

    #region ITimeStamp. See Mdf4.h for details.
    internal sealed partial class MTimeStamp : ITimeStamp
    {
        /// <summary>
        /// Wrapper pointer for pTimeStamp
        /// </summary>
        unsafe private MDF4Lib.ITimeStamp* m_pTimeStamp;

        /// <summary>
        /// Creates the wrapper for interface pTimeStamp
        /// </summary>
        unsafe public MTimeStamp(MDF4Lib.ITimeStamp* pTimeStamp) { m_pTimeStamp = pTimeStamp; }
        /// <summary>
        /// Lets the stored native timestamp pointer be handed to other wrappers as an IntPtr.
        /// </summary>
        unsafe public IntPtr GetPtr() { return (IntPtr)m_pTimeStamp; }

        // Dump start

        public ulong GetTimeStampNs(bool localTime) { ErrorCode err = ErrorCode.eSuccess; return GetTimeStampNs(localTime, ref err); } // dump
        /// <summary>
        /// All four formatting options are forwarded as given; precisionForNs is a byte, so it
        /// cannot exceed 255.
        /// </summary>
        public string GetTimeString(bool localTime, bool addDate, bool addTimeZone, byte precisionForNs) { ErrorCode err = ErrorCode.eSuccess; return GetTimeString(localTime, addDate, addTimeZone, precisionForNs, ref err); } // dump
        /// <summary>
        /// A failed call yields the same int type as a real offset, so the error is not visible
        /// here.
        /// </summary>
        public int GetTimeZoneOffset() { ErrorCode err = ErrorCode.eSuccess; return GetTimeZoneOffset(ref err); } // dump
        /// <summary>
        /// Same pattern as GetTimeZoneOffset: value only, error code dropped.
        /// </summary>
        public int GetDaylightSavingTimeOffset() { ErrorCode err = ErrorCode.eSuccess; return GetDaylightSavingTimeOffset(ref err); } // dump

        //Dummy call Dispose(bool)
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        // Dump end
    }
    #endregion

    #region IFormatInfo. See Mdf4.h for details.
    internal sealed partial class MFormatInfo : IFormatInfo
    {
        /// <summary>
        /// Wrapper pointer for pFormatInfo
        /// </summary>
        unsafe private MDF4Lib.IFormatInfo* m_pFormatInfo;

        /// <summary>
        /// Creates the wrapper for interface pFormatInfo
        /// </summary>
        unsafe public MFormatInfo(MDF4Lib.IFormatInfo* pFormatInfo) { m_pFormatInfo = pFormatInfo; }

        // Dump start
        //Dummy call Dispose(bool)
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        // Dump end
    }
    #endregion

    #region ICreatorInfo. See Mdf4.h for details.
    internal sealed partial class MCreatorInfo : ICreatorInfo
    {
        /// <summary>
        /// Wrapper pointer for pCreatorInfo
        /// </summary>
        unsafe private MDF4Lib.ICreatorInfo* m_pInterface;

        /// <summary>
        /// Creates the wrapper for interface pCreatorInfo
        /// </summary>
        unsafe public MCreatorInfo(MDF4Lib.ICreatorInfo* pCreatorInfo) { m_pInterface = pCreatorInfo; }

        // Dump start

        public IComment GetComment() { ErrorCode err = ErrorCode.eSuccess; return GetComment(ref err); } // dump
        /// <summary>
        /// Returns the timestamp wrapper from the ref overload; the status is dropped.
        /// </summary>
        public ITimeStamp GetTimeStamp() { ErrorCode err = ErrorCode.eSuccess; return GetTimeStamp(ref err); } // dump

        /// <summary>
        /// This and the next three string getters return only the string; failures are not reported
        /// apart from what the string itself shows.
        /// </summary>
        public string GetToolName() { ErrorCode err = ErrorCode.eSuccess; return GetToolName(ref err); } // dump
        /// <summary>
        /// Same pattern as GetToolName.
        /// </summary>
        public string GetVendorName() { ErrorCode err = ErrorCode.eSuccess; return GetVendorName(ref err); } // dump
        /// <summary>
        /// Same pattern as GetToolName.
        /// </summary>
        public string GetToolVersion() { ErrorCode err = ErrorCode.eSuccess; return GetToolVersion(ref err); } // dump
        /// <summary>
        /// Shares its name with the creator info's user-name field; it reads from the wrapped
        /// object, not from the environment.
        /// </summary>
        public string GetUserName() { ErrorCode err = ErrorCode.eSuccess; return GetUserName(ref err); } // dump

        //Dummy call Dispose(bool)
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        // Dump end
    }
    #endregion

    #region IGroupDataPointer. See Mdf4.h for details.
    internal sealed partial class MGroupDataPointer : IGroupDataPointer
    {
        /// <summary>
        /// Wrapper pointer for pGroupDataPointer
        /// </summary>
        unsafe private MDF4Lib.IGroupDataPointer* m_pInterface;

        /// <summary>
        /// Creates the wrapper for interface pGroupDataPointer
        /// </summary>
        unsafe public MGroupDataPointer(MDF4Lib.IGroupDataPointer* pGroupDataPointer) { m_pInterface = pGroupDataPointer; }

        // Dump start

        public int AddChannelGroup(IChannelGroup channelGroup) { ErrorCode err = ErrorCode.eSuccess; return AddChannelGroup(channelGroup, ref err, 0); } // dump
        /// <summary>
        /// The ref error sits between the group and the offset in the target overload; the
        /// single-argument form above passes 0 ns as the offset.
        /// </summary>
        public int AddChannelGroup(IChannelGroup channelGroup, long timeOffsetNs) { ErrorCode err = ErrorCode.eSuccess; return AddChannelGroup(channelGroup, ref err, timeOffsetNs); } // dump

        /// <summary>
        /// Count of groups added so far as reported by the ref overload; a failure is returned as a
        /// plain ulong.
        /// </summary>
        public ulong GetChannelGroupCount() { ErrorCode err = ErrorCode.eSuccess; return GetChannelGroupCount(ref err); } // dump

        /// <summary>
        /// Index is forwarded unchanged; no range check is made in this method.
        /// </summary>
        public IChannelGroup GetChannelGroup(ulong index) { ErrorCode err = ErrorCode.eSuccess; return GetChannelGroup(index, ref err); } // dump

        //Dummy call Dispose(bool)
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        // Dump end
    }
    #endregion

    #region IAttachment. See Mdf4.h for details.
    internal sealed partial class MAttachment : IAttachment
    {
        /// <summary>
        /// Wrapper pointer for pAttachment
        /// </summary>
        unsafe private MDF4Lib.IAttachment* m_pAttachment;

        /// <summary>
        /// Creates the wrapper for interface pAttachment
        /// </summary>
        unsafe public MAttachment(MDF4Lib.IAttachment* pAttachment) { m_pAttachment = pAttachment; }
        /// <summary>
        /// Exposes the attachment pointer, which CreateStreamSyncChannel-style callers may need
        /// when passing an attachment back to native code.
        /// </summary>
        unsafe public IntPtr GetPtr() { return (IntPtr)m_pAttachment; }

        // Dump start

        public string GetFileName() { ErrorCode err = ErrorCode.eSuccess; return GetFileName(ref err); } // dump

        /// <summary>
        /// Same comment getter pattern as the other wrappers: value only.
        /// </summary>
        public IComment GetComment() { ErrorCode err = ErrorCode.eSuccess; return GetComment(ref err); } // dump

        /// <summary>
        /// Returns the MIME type string; the status is dropped.
        /// </summary>
        public string GetMimeType() { ErrorCode err = ErrorCode.eSuccess; return GetMimeType(ref err); } // dump

        /// <summary>
        /// Declared without new, so within MAttachment this hides object.GetType(); code that wants
        /// the CLR type must call it through an object reference.
        /// </summary>
        public AttachmentType GetType() { ErrorCode err = ErrorCode.eSuccess; return GetType(ref err); } // dump

        /// <summary>
        /// Starts from a null array; if the ref call leaves it unset, null is returned, and the
        /// call's status is ignored.
        /// </summary>
        public Byte[] ReadCheckSumMD5() { Byte[] results = null; ReadCheckSumMD5(ref results); return results; } // dump

        /// <summary>
        /// Returns the creator info wrapper; the status is dropped.
        /// </summary>
        public ICreatorInfo GetCreatorInfo() { ErrorCode err = ErrorCode.eSuccess; return GetCreatorInfo(ref err); } // dump

        /// <summary>
        /// Returns the size as reported; a failure is indistinguishable from a real size here.
        /// </summary>
        public ulong GetEmbeddedSize() { ErrorCode err = ErrorCode.eSuccess; return GetEmbeddedSize(ref err); } // dump

        /// <summary>
        /// The count of bytes actually read is collected but thrown away, so callers must use the
        /// array length to see how much data came back.
        /// </summary>
        public Byte[] ReadData(uint numberOfBytesToRead, ulong offset) { Byte[] results = null; uint numberOfBytesRead=0; ReadData(ref results, numberOfBytesToRead, ref numberOfBytesRead, offset); return results; } // dump

        /// <summary>
        /// The progress callback is passed through unchanged; as with ReadCheckSumMD5, null is
        /// returned if the call leaves the array unset.
        /// </summary>
        public Byte[] CalculateCheckSumMD5(IProgressCallback progressCallback) { Byte[] results = null; CalculateCheckSumMD5(ref results, progressCallback); return results; } // dump

        /// <summary>
        /// Returns the path string; the status is dropped.
        /// </summary>
        public string GetFilePath() { ErrorCode err = ErrorCode.eSuccess; return GetFilePath(ref err); } // dump

        //Dummy call Dispose(bool)
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        // Dump end
    }
    #endregion

    #region IFileSizeObserver. See Mdf4.h for details.
    internal sealed partial class MFileSizeObserver : IFileSizeObserver
    {
        /// <summary>
        /// Wrapper pointer for pInterface
        /// </summary>
        unsafe private MDF4Lib.IFileSizeObserver* m_pInterface;

        /// <summary>
        /// Creates the wrapper for interface pInterface
        /// </summary>
        unsafe public MFileSizeObserver(MDF4Lib.IFileSizeObserver* pInterface) { m_pInterface = pInterface; }
        /// <summary>
        /// Exposes the stored observer pointer as an IntPtr for interop use.
        /// </summary>
        unsafe public IntPtr GetPtr() { return (IntPtr)m_pInterface; }

        // Dump start

        public ulong GetEstimatedFileSize() { ErrorCode err = ErrorCode.eSuccess; return GetEstimatedFileSize(ref err); }

        //Dummy call Dispose(bool)
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        // Dump end
    }
    #endregion

    #region IUnit. See Mdf4.h for details.
    internal sealed partial class MUnit : IUnit
    {
        /// <summary>
        /// Wrapper pointer for pInterface
        /// </summary>
        unsafe private MDF4Lib.IUnit* m_pInterface;

        /// <summary>
        /// Creates the wrapper for interface pInterface
        /// </summary>
        unsafe public MUnit(MDF4Lib.IUnit* pInterface) { m_pInterface = pInterface; }

        /// <summary>
        /// Exposes the unit pointer so it can be passed to channel-creation calls that accept an
        /// IUnit.
        /// </summary>
        unsafe public IntPtr GetPtr() { return (IntPtr)m_pInterface; }

        // Dump start

        public string GetName() { ErrorCode err = ErrorCode.eSuccess; return GetName(ref err); } // dump

        /// <summary>
        /// Returns the XML text as a string; the status is dropped.
        /// </summary>
        public string GetXml() { ErrorCode err = ErrorCode.eSuccess; return GetXml(ref err); } // dump

        //Dummy call Dispose(bool)
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        // Dump end
    }
    #endregion


    #region IConversion. See Mdf4.h for details.
    internal sealed partial class MConversion : IConversion
    {
        /// <summary>
        /// Wrapper pointer for pInterface
        /// </summary>
        unsafe private MDF4Lib.IConversion* m_pInterface;

        /// <summary>
        /// Creates the wrapper for interface pInterface
        /// </summary>
        unsafe public MConversion(MDF4Lib.IConversion* pInterface) { m_pInterface = pInterface; }

        /// <summary>
        /// Exposes the conversion pointer for calls that take an IConversion.
        /// </summary>
        unsafe public IntPtr GetPtr() { return (IntPtr)m_pInterface; }

        // Dump start

        public string GetName() { ErrorCode err = ErrorCode.eSuccess; return GetName(ref err); } // dump

        /// <summary>
        /// Same comment getter pattern as the other wrappers.
        /// </summary>
        public IComment GetComment() { ErrorCode err = ErrorCode.eSuccess; return GetComment(ref err); } // dump

        /// <summary>
        /// Returns the inverse conversion wrapper, or whatever the ref overload yields when there
        /// is none.
        /// </summary>
        public IConversion GetInverse() { ErrorCode err = ErrorCode.eSuccess; return GetInverse(ref err); } // dump

        /// <summary>
        /// Returns the unit wrapper; the status is dropped.
        /// </summary>
        public IUnit GetUnit() { ErrorCode err = ErrorCode.eSuccess; return GetUnit(ref err); } // dump

        /// <summary>
        /// Returns the precision as a byte; a failed call returns a byte just the same.
        /// </summary>
        public byte GetPrecision() { ErrorCode err = ErrorCode.eSuccess; return GetPrecision(ref err); } // dump
        /// <summary>
        /// Returns the owning file wrapper; the status is dropped.
        /// </summary>
        public IFile GetFile() { ErrorCode err = ErrorCode.eSuccess; return GetFile(ref err); } // dump
        /// <summary>
        /// A false result may also mean the call failed, since the error code is dropped.
        /// </summary>
        public bool IsPartialConversion() { ErrorCode err = ErrorCode.eSuccess; return IsPartialConversion(ref err); } // dump
        /// <summary>
        /// Returns the table type; the status is dropped.
        /// </summary>
        public ConversionType GetStatusStringTableType() { ErrorCode err = ErrorCode.eSuccess; return GetStatusStringTableType(ref err); } // dump
        /// <summary>
        /// Pairs with GetParameterValue: valid indexes are below this count.
        /// </summary>
        public uint GetParameterCount() { ErrorCode err = ErrorCode.eSuccess; return GetParameterCount(ref err); } // dump

        /// <summary>
        /// Returns the whole parameter array at once, as an alternative to indexed reads.
        /// </summary>
        public double[] GetParameterValues() { ErrorCode err = ErrorCode.eSuccess; return GetParameterValues(ref err); } // dump

        /// <summary>
        /// Index is forwarded without a range check in this method.
        /// </summary>
        public double GetParameterValue(uint index) { ErrorCode err = ErrorCode.eSuccess; return GetParameterValue(index, ref err); } // dump

        /// <summary>
        /// The syntax version is forwarded so the ref overload can render the formula in that
        /// version.
        /// </summary>
        public string GetFormulaText(SyntaxVersion syntaxVersion) { ErrorCode err = ErrorCode.eSuccess; return GetFormulaText(syntaxVersion, ref err); } // dump

        /// <summary>
        /// Use this count as arrayElements for the GetTableEntries* methods below.
        /// </summary>
        public uint GetTableEntryCount() { ErrorCode err = ErrorCode.eSuccess; return GetTableEntryCount(ref err); } // dump

        /// <summary>
        /// Use this count as arrayElements for the GetStatusStringTableEntries* methods below.
        /// </summary>
        public uint GetStatusStringTableEntryCount() { ErrorCode err = ErrorCode.eSuccess; return GetStatusStringTableEntryCount(ref err); } // dump

        /// <summary>
        /// Returns the filled array only when the ref form reports eSuccess; any other status
        /// yields null and the status is lost.
        /// </summary>
        public Value2Value[] GetTableEntriesValue2Value(uint arrayElements) { Value2Value[] ret = null; return (ErrorCode.eSuccess == GetTableEntriesValue2Value(ref ret, arrayElements)) ? ret : null; } // dump
        /// <summary>
        /// Passes 0 as the third argument of the full overload and returns its status, so callers
        /// who need the reason for failure should use this form.
        /// </summary>
        public ErrorCode GetTableEntriesValue2Value(ref Value2Value[] value2ValueArray, uint arrayElements) { return GetTableEntriesValue2Value(ref value2ValueArray, arrayElements, 0); } // dump

        /// <summary>
        /// Same success-or-null pattern as GetTableEntriesValue2Value.
        /// </summary>
        public ValueRange2Value[] GetTableEntriesValueRange2Value(uint arrayElements) { ValueRange2Value[] ret = null; return (ErrorCode.eSuccess == GetTableEntriesValueRange2Value(ref ret, arrayElements)) ? ret : null; } // dump
        /// <summary>
        /// Same forwarding with 0 as the last argument, returning the status.
        /// </summary>
        public ErrorCode GetTableEntriesValueRange2Value(ref ValueRange2Value[] valueRange2ValueArray, uint arrayElements) { return GetTableEntriesValueRange2Value(ref valueRange2ValueArray, arrayElements, 0); } // dump

        /// <summary>
        /// Success-or-null wrapper for text-to-value entries.
        /// </summary>
        public Text2Value[] GetTableEntriesText2Value(uint arrayElements) { Text2Value[] ret = null; return (ErrorCode.eSuccess == GetTableEntriesText2Value(ref ret, arrayElements)) ? ret : null; } // dump
        /// <summary>
        /// Forwards with 0 as the last argument and returns the status.
        /// </summary>
        public ErrorCode GetTableEntriesText2Value(ref Text2Value[] text2ValueArray, uint arrayElements) { return GetTableEntriesText2Value(ref text2ValueArray, arrayElements, 0); } // dump

        /// <summary>
        /// Success-or-null wrapper for text-to-text entries.
        /// </summary>
        public Text2Text[] GetTableEntriesText2Text(uint arrayElements) { Text2Text[] ret = null; return (ErrorCode.eSuccess == GetTableEntriesText2Text(ref ret, arrayElements)) ? ret : null; } // dump
        /// <summary>
        /// Forwards with 0 as the last argument and returns the status.
        /// </summary>
        public ErrorCode GetTableEntriesText2Text(ref Text2Text[] text2TextArray, uint arrayElements) { return GetTableEntriesText2Text(ref text2TextArray, arrayElements, 0); } // dump

        /// <summary>
        /// Success-or-null wrapper for value-to-text entries.
        /// </summary>
        public Value2Text[] GetTableEntriesValue2Text(uint arrayElements) { Value2Text[] ret = null; return (ErrorCode.eSuccess == GetTableEntriesValue2Text(ref ret, arrayElements)) ? ret : null; } // dump
        /// <summary>
        /// Forwards with 0 as the last argument and returns the status.
        /// </summary>
        public ErrorCode GetTableEntriesValue2Text(ref Value2Text[] value2TextArray, uint arrayElements) { return GetTableEntriesValue2Text(ref value2TextArray, arrayElements, 0); } // dump

        /// <summary>
        /// Success-or-null wrapper for value-range-to-text entries.
        /// </summary>
        public ValueRange2Text[] GetTableEntriesValueRange2Text(uint arrayElements) { ValueRange2Text[] ret = null; return (ErrorCode.eSuccess == GetTableEntriesValueRange2Text(ref ret, arrayElements)) ? ret : null; } // dump
        /// <summary>
        /// Forwards with 0 as the last argument and returns the status.
        /// </summary>
        public ErrorCode GetTableEntriesValueRange2Text(ref ValueRange2Text[] valueRange2TextArray, uint arrayElements) { return GetTableEntriesValueRange2Text(ref valueRange2TextArray, arrayElements, 0); } // dump

        /// <summary>
        /// Success-or-null wrapper for value-to-text-or-conversion entries.
        /// </summary>
        public Value2TextOrConversion[] GetTableEntriesValue2TextOrConversion(uint arrayElements) { Value2TextOrConversion[] ret = null; return (ErrorCode.eSuccess == GetTableEntriesValue2TextOrConversion(ref ret, arrayElements)) ? ret : null; } // dump
        /// <summary>
        /// Forwards with 0 as the last argument and returns the status.
        /// </summary>
        public ErrorCode GetTableEntriesValue2TextOrConversion(ref Value2TextOrConversion[] value2TextOrConversionArray, uint arrayElements) { return GetTableEntriesValue2TextOrConversion(ref value2TextOrConversionArray, arrayElements, 0); } // dump

        /// <summary>
        /// Success-or-null wrapper for value-range-to-text-or-conversion entries.
        /// </summary>
        public ValueRange2TextOrConversion[] GetTableEntriesValueRange2TextOrConversion(uint arrayElements) { ValueRange2TextOrConversion[] ret = null; return (ErrorCode.eSuccess == GetTableEntriesValueRange2TextOrConversion(ref ret, arrayElements)) ? ret : null; } // dump
        /// <summary>
        /// Forwards with 0 as the last argument and returns the status.
        /// </summary>
        public ErrorCode GetTableEntriesValueRange2TextOrConversion(ref ValueRange2TextOrConversion[] valueRange2TextOrConversionArray, uint arrayElements) { return GetTableEntriesValueRange2TextOrConversion(ref valueRange2TextOrConversionArray, arrayElements, 0); } // dump

        /// <summary>
        /// Reads the status string table rather than the main table; sized by
        /// GetStatusStringTableEntryCount.
        /// </summary>
        public Value2Text[] GetStatusStringTableEntriesValue2Text(uint arrayElements) { Value2Text[] ret = null; return (ErrorCode.eSuccess == GetStatusStringTableEntriesValue2Text(ref ret, arrayElements)) ? ret : null; } // dump
        /// <summary>
        /// Forwards with 0 as the last argument and returns the status.
        /// </summary>
        public ErrorCode GetStatusStringTableEntriesValue2Text(ref Value2Text[] value2TextArray, uint arrayElements) { return GetStatusStringTableEntriesValue2Text(ref value2TextArray, arrayElements, 0); } // dump

        /// <summary>
        /// Status string table counterpart for value-range-to-text entries.
        /// </summary>
        public ValueRange2Text[] GetStatusStringTableEntriesValueRange2Text(uint arrayElements) { ValueRange2Text[] ret = null; return (ErrorCode.eSuccess == GetStatusStringTableEntriesValueRange2Text(ref ret, arrayElements)) ? ret : null; } // dump
        /// <summary>
        /// Forwards with 0 as the last argument and returns the status.
        /// </summary>
        public ErrorCode GetStatusStringTableEntriesValueRange2Text(ref ValueRange2Text[] valueRange2TextArray, uint arrayElements) { return GetStatusStringTableEntriesValueRange2Text(ref valueRange2TextArray, arrayElements, 0); } // dump

        /// <summary>
        /// Seeded with 0.0 and the status of the ref call is ignored, so a failure returns 0.0, the
        /// same as a real default of zero.
        /// </summary>
        public double GetTableDefaultValueDouble() { double result = default(double); GetTableDefaultValueDouble(ref result); return result; } // dump
        /// <summary>
        /// Same as above for the text-or-conversion default: on failure the caller gets
        /// default(TextOrConversion).
        /// </summary>
        public TextOrConversion GetTableDefaultValueTextOrConversion() { TextOrConversion result = default(TextOrConversion); GetTableDefaultValueTextOrConversion(ref result); return result; } // dump
        // Dump end

        #region UnmanagedToManaged Type Converter
        private static void UnmanagedToManaged(ref double result, double input) { result = input; }
        /// <summary>
        /// A null native pointer maps to a null string; otherwise new string(char*) copies UTF-16
        /// characters up to the first null terminator, so the pointer must point at a terminated
        /// buffer.
        /// </summary>
        private unsafe static void UnmanagedToManaged(ref string result, char* input) { result = (null == input) ? null : new string(input); }
        
        #endregion UnmanagedToManaged Type Converter

        //Dummy call Dispose(bool)
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
    }
    #endregion
}
