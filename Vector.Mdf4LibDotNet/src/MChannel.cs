/*
 * Wraps a native MDF4Lib channel pointer as the managed IChannel and supplies the convenience
 * forms of its members. Each form without an ErrorCode parameter creates a zeroed ErrorCode,
 * passes it by ref to the matching overload that takes one, and returns only that overload's
 * result, so the caller never sees the error code. The child-channel creation forms fill in fixed
 * defaults for the arguments they omit before forwarding. ConvertToArray is the one convenience
 * form that returns its ErrorCode instead of discarding it. Dispose forwards to Dispose(true) and
 * then suppresses finalization.
 */
using System;
using MDF4Lib;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// This class provide the comprehensive functions about channel object.
    /// </summary>
    unsafe sealed partial class MChannel : IChannel
    {
        /// <summary>
        /// Native channel interface pointer, stored as given by the constructor. It may be null,
        /// because the constructor does not check it.
        /// </summary>
        private MDF4Lib.IChannel* m_pChannel;

        #region GetPtr
        /// <summary>
        /// Wraps the stored address in an IntPtr without touching the native object. A null pointer
        /// comes back as IntPtr.Zero.
        /// </summary>
        unsafe public IntPtr GetPtr()
        {
            return new IntPtr(m_pChannel);
        }
        #endregion

        #region Constructor & Destructor
        /// <summary>
        /// Only keeps the pointer. The native object is not called or validated here, so a bad
        /// pointer shows up only when a member that uses it is called.
        /// </summary>
        unsafe public MChannel(MDF4Lib.IChannel* pChannel)
        {
            m_pChannel = pChannel;
        }
        #endregion

        #region IChannel Members

        #region Get metadata
        /// <summary>
        /// Like the other parameterless getters below, this starts from default(ErrorCode) and
        /// forwards it by ref. The code written back is dropped, so a failure can only be seen
        /// through the returned value.
        /// </summary>
        public string GetName()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetName(ref errorCode);
        }

        public string GetMessageName()
        {
            ErrorCode errorCode = default(ErrorCode);
            Int64 sourceId;
            Int64 indexInSource;
            // Both ids must be assigned before they can be passed by ref. Whatever the overload
            // writes into them is thrown away, and only the message name is returned.
            sourceId = 0x00;
            indexInSource = 0x00;
            return GetMessageName(ref errorCode ,ref sourceId, ref indexInSource);
        }

        public string GetExtendedNamePrefix()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetExtendedNamePrefix(ref errorCode);
        }

        public string GetDisplayName()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetDisplayName(ref errorCode);
        }

        public string GetDescription()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetDescription(ref errorCode);
        }

        public IComment GetComment()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetComment(ref errorCode);
        }

        public ISourceInfo GetSourceInfo()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetSourceInfo(ref errorCode);
        }

        public CompositionType GetCompositionType()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetCompositionType(ref errorCode);
        }

        public ComponentType GetComponentType()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetComponentType(ref errorCode);
        }

        public IConversion GetConversion()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetConversion(ref errorCode);
        }

        /// <summary>
        /// channelOnly is passed through unchanged; this form only hides the error code.
        /// </summary>
        public IUnit GetUnit(bool channelOnly)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetUnit(channelOnly, ref errorCode);
        }

        public byte GetPrecision(bool channelOnly)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetPrecision(channelOnly, ref errorCode);
        }

        public IChannelGroup GetChannelGroup()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetChannelGroup(ref errorCode);
        }

        /// <summary>
        /// 0u converts to an empty ChannelFilterFlags value, so the child set is requested with no
        /// filter flag set.
        /// </summary>
        public IChannelSet GetChildChannelSet()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetChildChannelSet(0u, ref errorCode);
        }

        public IChannelSet GetChildChannelSet(ChannelFilterFlags filterFlags)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetChildChannelSet(filterFlags, ref errorCode);
        }

        public UInt64 GetAttachmentCount()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetAttachmentCount(ref errorCode);
        }

        public IAttachment GetAttachment(UInt64 index)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetAttachment(index, ref errorCode);
        }

        public IAttachment GetSyncStreamAttachment()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetSyncStreamAttachment(ref errorCode);
        }
        #endregion

        #region Create channnel

        public IDataPointer CreateDataPointer()
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateDataPointer(ref errorCode);
        }

        /// <summary>
        /// Defaults: 64 bits, ChannelDataType.eReal_LE, no comment, unit or conversion,
        /// eFlagUnspecified, and 0 for both invalBitPos and bitOffset. For example,
        /// CreateChildDataChannel("x", 8) asks for a 64-bit eReal_LE child at relative byte offset
        /// 8.
        /// </summary>
        public IChannel CreateChildDataChannel(string name,
            UInt32 relativeByteOffset)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateChildDataChannel(name,
                relativeByteOffset,
                64,
                ChannelDataType.eReal_LE,
                null,
                null,
                null,
                ChannelFlags.eFlagUnspecified,
                0x00,
                0x00,
                ref errorCode);
        }

        /// <summary>
        /// The caller picks the bit count, data type and comment. Unit and conversion stay null,
        /// and flags, invalBitPos and bitOffset keep the same defaults as the shortest form.
        /// </summary>
        public IChannel CreateChildDataChannel(string name,
            UInt32 relativeByteOffset,
            UInt32 bitCount,
            ChannelDataType channelDataType,
            IComment comment)
        {

            ErrorCode errorCode = default(ErrorCode);
            return CreateChildDataChannel(name,
                relativeByteOffset,
                bitCount,
                channelDataType,
                comment,
                null,
                null,
                ChannelFlags.eFlagUnspecified,
                0x00,
                0x00,
                ref errorCode);
        }

        /// <summary>
        /// Same as the form above, but with the caller's unit and conversion. Flags stay
        /// eFlagUnspecified, and invalBitPos and bitOffset stay 0.
        /// </summary>
        public IChannel CreateChildDataChannel(string name,
            UInt32 relativeByteOffset,
            UInt32 bitCount,
            ChannelDataType channelDataType,
            IComment comment,
            IUnit unit,
            IConversion conversion)
        {

            ErrorCode errorCode = default(ErrorCode);
            return CreateChildDataChannel(name,
                relativeByteOffset,
                bitCount,
                channelDataType,
                comment,
                unit,
                conversion,
                ChannelFlags.eFlagUnspecified,
                0x00,
                0x00,
                ref errorCode);
        }

        /// <summary>
        /// Takes every argument, so the only thing this form changes is that the error code is
        /// hidden.
        /// </summary>
        public IChannel CreateChildDataChannel(string name,
            UInt32 relativeByteOffset,
            UInt32 bitCount,
            ChannelDataType channelDataType,
            IComment comment,
            IUnit unit,
            IConversion conversion,
            ChannelFlags flags,
            UInt32 invalBitPos,
            byte bitOffset)
        {

            ErrorCode errorCode = default(ErrorCode);
            return CreateChildDataChannel(name,
                relativeByteOffset,
                bitCount,
                channelDataType,
                comment,
                unit,
                conversion,
                flags,
                invalBitPos,
                bitOffset,
                ref errorCode);
        }

        /// <summary>
        /// The size channel and maximum byte count are always caller-supplied. The data type
        /// defaults to eByteArray, comment, unit and conversion to null, flags to eFlagUnspecified
        /// and invalBitPos to 0. There is no bit-offset argument in any MLSD form.
        /// </summary>
        public IChannel CreateChildMLSDChannel(string name,
            UInt32 relativeByteOffset,
            IChannel sizeChannel,
            UInt32 maxByteCount)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateChildMLSDChannel(name,
                relativeByteOffset,
                sizeChannel,
                maxByteCount,
                ChannelDataType.eByteArray,
                null,
                null,
                null,
                ChannelFlags.eFlagUnspecified,
                0x00,
                ref errorCode);
        }

        /// <summary>
        /// The caller sets the data type and comment; unit and conversion stay null, with the same
        /// flag and invalBitPos defaults.
        /// </summary>
        public IChannel CreateChildMLSDChannel(string name,
            UInt32 relativeByteOffset,
            IChannel sizeChannel,
            UInt32 maxByteCount,
            ChannelDataType channelDataType,
            IComment comment)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateChildMLSDChannel(name,
                relativeByteOffset,
                sizeChannel,
                maxByteCount,
                channelDataType,
                comment,
                null,
                null,
                ChannelFlags.eFlagUnspecified,
                0x00,
                ref errorCode);
        }

        /// <summary>
        /// Takes every MLSD argument, so only the error code is hidden.
        /// </summary>
        public IChannel CreateChildMLSDChannel(string name,
            UInt32 relativeByteOffset,
            IChannel sizeChannel,
            UInt32 maxByteCount,
            ChannelDataType channelDataType,
            IComment comment,
            IUnit unit,
            IConversion conversion,
            ChannelFlags flags,
            UInt32 invalBitPos)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateChildMLSDChannel(name,
                relativeByteOffset,
                sizeChannel,
                maxByteCount,
                channelDataType,
                comment,
                unit,
                conversion,
                flags,
                invalBitPos,
                ref errorCode);
        }

        /// <summary>
        /// Unlike the MLSD forms, the VLSD forms take no size channel and no maximum byte count.
        /// The data type defaults to eByteArray, comment, unit and conversion to null, flags to
        /// eFlagUnspecified and invalBitPos to 0.
        /// </summary>
        public IChannel CreateChildVLSDChannel(string name,
            UInt32 relativeByteOffset)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateChildVLSDChannel(name,
                relativeByteOffset,
                ChannelDataType.eByteArray,
                null,
                null,
                null,
                ChannelFlags.eFlagUnspecified,
                0x00,
                ref errorCode);
        }

        /// <summary>
        /// The caller sets the data type and comment; unit, conversion and flags keep their
        /// defaults.
        /// </summary>
        public IChannel CreateChildVLSDChannel(string name,
            UInt32 relativeByteOffset,
            ChannelDataType channelDataType,
            IComment comment)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateChildVLSDChannel(name,
                relativeByteOffset,
                channelDataType,
                comment,
                null,
                null,
                ChannelFlags.eFlagUnspecified,
                0x00,
                ref errorCode);
        }

        /// <summary>
        /// Takes every VLSD argument, so only the error code is hidden.
        /// </summary>
        public IChannel CreateChildVLSDChannel(string name,
            UInt32 relativeByteOffset,
            ChannelDataType channelDataType,
            IComment comment,
            IUnit unit,
            IConversion conversion,
            ChannelFlags flags,
            UInt32 invalBitPos)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateChildVLSDChannel(name,
                relativeByteOffset,
                channelDataType,
                comment,
                unit,
                conversion,
                flags,
                invalBitPos,
                ref errorCode);
        }

        public IChannel GetDefaultXChannel()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetDefaultXChannel(ref errorCode);
        }

        /// <summary>
        /// The option flags are forwarded as given. Only the error code is hidden compared with the
        /// overload it calls.
        /// </summary>
        public IDataPointer CreateDataPointerEx(DataPointerOptionsFlags flags)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateDataPointerEx(flags, ref errorCode);
        }

        /// <summary>
        /// Returns the ErrorCode itself rather than hiding it. The array type is fixed to
        /// eIsValueArray with eArrayPropertyUnspecified, and the last two arguments are passed as
        /// 0. For example, ConvertToArray(2, new UInt64[] { 3, 4 }) requests a 3-by-4 value array.
        /// </summary>
        public ErrorCode ConvertToArray(UInt16 dimCount,
            UInt64[] dimSizeArray)
        {
            return ConvertToArray(dimCount, dimSizeArray, ArrayType.eIsValueArray, ArrayPropertyFlags.eArrayPropertyUnspecified, 0x00, 0x00);
        }

        public IArrayInfo GetArrayInfo()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetArrayInfo(ref errorCode);
        }

        /// <summary>
        /// As with GetChildChannelSet(), 0u means no EventFilterFlags are set.
        /// </summary>
        public IEventSet GetEventSet()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetEventSet(0u, ref errorCode);
        }

        public IEventSet GetEventSet(EventFilterFlags filterFlags)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetEventSet(filterFlags, ref errorCode);
        }
        #endregion
        #endregion

        #region Dispose
        /// <summary>
        /// Runs Dispose(true) and then tells the runtime not to run a finalizer for this object, so
        /// cleanup is not repeated at collection time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    } // class MChannel
} // namespace Vector.Mdf4LibDotNet
