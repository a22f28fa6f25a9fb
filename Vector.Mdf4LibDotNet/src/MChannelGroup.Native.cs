/*
 * Exposes a native channel group to managed callers by forwarding each call through the unmanaged
 * pointer m_pChannelGroup, the only state its methods share. On the way in, enum arguments are
 * cast to int, and optional wrapper objects become native pointers through GetPtr and Native.Ptr.
 * On the way out, native objects pass through Native.Wrap, enum results are cast back, and
 * strings, bools and numbers are returned directly. Outcomes travel through the caller's ref
 * ErrorCode rather than exceptions. Dispose has to come last: once it nulls the pointer, every
 * other method takes its closed branch instead of dereferencing native memory.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MChannelGroup: each reports eAlreadyClosed once the native IChannelGroup is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MChannelGroup
    {
        /// <summary>
        /// The null test must come before the pointer access, because
        /// m_pChannelGroup-&gt;GetComment on a cleared pointer would dereference null. The same
        /// guard opens every method below.
        /// </summary>
        public unsafe IComment GetComment(ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->GetComment(ref errorCode));
        }

        /// <summary>
        /// Reads a comment through a separate native call from GetComment. The closed branch still
        /// returns null with eAlreadyClosed, so callers can tell it from a group that simply has no
        /// data group comment only by errorCode.
        /// </summary>
        public unsafe IComment GetDataGroupComment(ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->GetDataGroupComment(ref errorCode));
        }

        /// <summary>
        /// The name is returned as the native call gives it, with no wrapping. A null result means
        /// either closed or whatever the native side returned, and errorCode decides which.
        /// </summary>
        public unsafe string GetAcquisitionName(ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pChannelGroup->GetAcquisitionName(ref errorCode);
        }

        public unsafe ISourceInfo GetSourceInfo(ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->GetSourceInfo(ref errorCode));
        }

        /// <summary>
        /// SyncType travels as its underlying int, so the enum's numeric values must match what the
        /// native interface expects.
        /// </summary>
        public unsafe IChannel GetMasterChannel(SyncType masterSyncType, ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->GetMasterChannel((int)masterSyncType, ref errorCode));
        }

        /// <summary>
        /// Filter flags are cast to int as a whole, so any combination of bits reaches the native
        /// side unchanged.
        /// </summary>
        public unsafe IChannelSet GetChannelSet(ChannelFilterFlags filterFlags, ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->GetChannelSet((int)filterFlags, ref errorCode));
        }

        /// <summary>
        /// False on the closed path looks the same as an unsorted group, so callers must check
        /// errorCode before trusting the answer.
        /// </summary>
        public unsafe bool IsSorted(ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return false;
            }
            return m_pChannelGroup->IsSorted(ref errorCode);
        }

        public unsafe IDataPointer CreateDataPointer(ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->CreateDataPointer(ref errorCode));
        }

        public unsafe bool ContainsBusEvent(ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return false;
            }
            return m_pChannelGroup->ContainsBusEvent(ref errorCode);
        }

        /// <summary>
        /// The native int is cast to BusEventType without a range check, so an unknown native value
        /// becomes an unnamed enum value. The closed branch returns the enum's zero value.
        /// </summary>
        public unsafe BusEventType GetBusEventType(ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return default(BusEventType);
            }
            return (BusEventType)m_pChannelGroup->GetBusEventType(ref errorCode);
        }

        /// <summary>
        /// Each optional object uses ?. before GetPtr, so passing null for comment, unit,
        /// conversion or source hands null to Native.Ptr instead of throwing here.
        /// </summary>
        public unsafe IChannel CreateMasterChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType, SyncType syncType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->CreateMasterChannel(name, byteOffset, bitCount, (int)dataType, (int)syncType, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), Native.Ptr<MDF4Lib.IConversion>(conversion?.GetPtr()), Native.Ptr<MDF4Lib.ISourceInfo>(channelSource?.GetPtr()), ref errorCode));
        }

        /// <summary>
        /// This overload takes a plain conversionFactor instead of unit, conversion and source
        /// objects. Only the comment is turned into a pointer.
        /// </summary>
        public unsafe IChannel CreateMasterChannel(string name, uint byteOffset, double conversionFactor, uint bitCount, ChannelDataType dataType, SyncType syncType, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->CreateMasterChannel(name, byteOffset, conversionFactor, bitCount, (int)dataType, (int)syncType, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        /// <summary>
        /// Flags are cast to int, while invalBitPos and bitOffset pass through untouched. Any range
        /// rules for them are left to the native call.
        /// </summary>
        public unsafe IChannel CreateDataChannel(string name, uint byteOffset, uint bitCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos, byte bitOffset, ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->CreateDataChannel(name, byteOffset, bitCount, (int)dataType, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), Native.Ptr<MDF4Lib.IConversion>(conversion?.GetPtr()), Native.Ptr<MDF4Lib.ISourceInfo>(channelSource?.GetPtr()), (int)flags, invalBitPos, bitOffset, ref errorCode));
        }

        public unsafe IChannel CreateVLSDChannel(string name, uint byteOffset, ChannelDataType channelDataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos, ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->CreateVLSDChannel(name, byteOffset, (int)channelDataType, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), Native.Ptr<MDF4Lib.IConversion>(conversion?.GetPtr()), Native.Ptr<MDF4Lib.ISourceInfo>(channelSource?.GetPtr()), (int)flags, invalBitPos, ref errorCode));
        }

        /// <summary>
        /// The size channel is converted like the optional objects. A null sizeChannel therefore
        /// reaches Native.Ptr as null rather than failing at this call.
        /// </summary>
        public unsafe IChannel CreateMLSDChannel(string name, uint byteOffset, IChannel sizeChannel, uint maxByteCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos, ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->CreateMLSDChannel(name, byteOffset, Native.Ptr<MDF4Lib.IChannel>(sizeChannel?.GetPtr()), maxByteCount, (int)dataType, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), Native.Ptr<MDF4Lib.IConversion>(conversion?.GetPtr()), Native.Ptr<MDF4Lib.ISourceInfo>(channelSource?.GetPtr()), (int)flags, invalBitPos, ref errorCode));
        }

        public unsafe IChannel CreateStreamSyncChannel(string name, uint byteOffset, IAttachment streamAttachment, SyncType syncType, uint bitCount, ChannelDataType dataType, IComment comment, IUnit unit, IConversion conversion, ISourceInfo channelSource, ChannelFlags flags, uint invalBitPos, ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->CreateStreamSyncChannel(name, byteOffset, Native.Ptr<MDF4Lib.IAttachment>(streamAttachment?.GetPtr()), (int)syncType, bitCount, (int)dataType, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), Native.Ptr<MDF4Lib.IConversion>(conversion?.GetPtr()), Native.Ptr<MDF4Lib.ISourceInfo>(channelSource?.GetPtr()), (int)flags, invalBitPos, ref errorCode));
        }

        /// <summary>
        /// errorCode comes first here, unlike most methods in this class, and the compression
        /// setting is passed as its int value.
        /// </summary>
        public unsafe IDataWriter CreateDataWriter(ref ErrorCode errorCode, uint recordCountForWriteBuffer, ZipTypeAndLevel zipTypeAndLevel)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->CreateDataWriter(ref errorCode, recordCountForWriteBuffer, (int)zipTypeAndLevel));
        }

        /// <summary>
        /// Returns a 16-bit code unit, not a char. The closed branch gives 0, which only errorCode
        /// distinguishes from a real value.
        /// </summary>
        public unsafe ushort GetPathSeparatorChar(ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pChannelGroup->GetPathSeparatorChar(ref errorCode);
        }

        /// <summary>
        /// Takes raw uint flags with no enum cast, passed as given. CreateDataPointer takes no
        /// flags at all.
        /// </summary>
        public unsafe IDataPointer CreateDataPointerEx(uint flags, ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->CreateDataPointerEx(flags, ref errorCode));
        }

        public unsafe IEventSet GetEventSet(EventFilterFlags filterFlags, ref ErrorCode errorCode)
        {
            if (m_pChannelGroup == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannelGroup->GetEventSet((int)filterFlags, ref errorCode));
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            // The check makes a second Dispose, from either Dispose or the finalizer, skip the
            // release. Nulling the field right after the release is what sends later calls to the
            // eAlreadyClosed branch.
            if (m_pChannelGroup != null)
            {
                MDF4Lib.Native.Release(m_pChannelGroup);
                m_pChannelGroup = null;
            }
        }
    }
}
