/*
 * Wraps a native IChannel pointer held in m_pChannel, giving managed access to a channel's names,
 * description and comment, source info, types, conversion, unit and precision, its parent group
 * and child channels, attachments, array and event data, and data pointers for reading values. It
 * also creates child channels, turning managed IComment, IUnit, IConversion and IChannel arguments
 * back into native pointers through GetPtr and Native.Ptr. Each method first tests m_pChannel, so
 * a call made after Dispose returns a closed status without reaching native code. Flag and enum
 * arguments are cast to int on the way in, and enum results are cast back on the way out.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MChannel: each reports eAlreadyClosed once the native IChannel is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MChannel
    {
        public unsafe string GetName(ref ErrorCode errorCode)
        {
            // A null m_pChannel is the closed state. The null, zero and default results returned
            // then look like ordinary values, so only errorCode shows that the call did not run.
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pChannel->GetName(ref errorCode);
        }

        public unsafe string GetMessageName(ref ErrorCode errorCode, ref long sourceId, ref long indexInSource)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            // sourceId and indexInSource are passed by ref with errorCode, so the native call can
            // return them as extra outputs along with the name. In the closed branch they keep the
            // caller's values.
            return m_pChannel->GetMessageName(ref errorCode, ref sourceId, ref indexInSource);
        }

        public unsafe string GetExtendedNamePrefix(ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pChannel->GetExtendedNamePrefix(ref errorCode);
        }

        public unsafe string GetDisplayName(ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pChannel->GetDisplayName(ref errorCode);
        }

        public unsafe string GetDescription(ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pChannel->GetDescription(ref errorCode);
        }

        public unsafe IComment GetComment(ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannel->GetComment(ref errorCode));
        }

        public unsafe ISourceInfo GetSourceInfo(ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannel->GetSourceInfo(ref errorCode));
        }

        public unsafe CompositionType GetCompositionType(ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                // default(CompositionType) is the zero-valued member, which a caller who reads
                // only the return value could take for a real result.
                return default(CompositionType);
            }
            return (CompositionType)m_pChannel->GetCompositionType(ref errorCode);
        }

        public unsafe ComponentType GetComponentType(ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return default(ComponentType);
            }
            return (ComponentType)m_pChannel->GetComponentType(ref errorCode);
        }

        public unsafe IConversion GetConversion(ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannel->GetConversion(ref errorCode));
        }

        public unsafe IUnit GetUnit(bool channelOnly, ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            // GetUnit and GetPrecision forward channelOnly unchanged together with errorCode.
            return Native.Wrap(m_pChannel->GetUnit(channelOnly, ref errorCode));
        }

        public unsafe byte GetPrecision(bool channelOnly, ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pChannel->GetPrecision(channelOnly, ref errorCode);
        }

        public unsafe IChannelGroup GetChannelGroup(ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannel->GetChannelGroup(ref errorCode));
        }

        public unsafe IChannelSet GetChildChannelSet(ChannelFilterFlags filterFlags, ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            // The flags are cast to int for the native call, so combined flag bits pass through as
            // one integer and are not validated here.
            return Native.Wrap(m_pChannel->GetChildChannelSet((int)filterFlags, ref errorCode));
        }

        public unsafe ulong GetAttachmentCount(ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pChannel->GetAttachmentCount(ref errorCode);
        }

        public unsafe IAttachment GetAttachment(ulong index, ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            // index is not checked against GetAttachmentCount, so any out-of-range handling
            // belongs to the native call.
            return Native.Wrap(m_pChannel->GetAttachment(index, ref errorCode));
        }

        public unsafe IAttachment GetSyncStreamAttachment(ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannel->GetSyncStreamAttachment(ref errorCode));
        }

        public unsafe IDataPointer CreateDataPointer(ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannel->CreateDataPointer(ref errorCode));
        }

        public unsafe IChannel CreateChildDataChannel(string name, uint relativeByteOffset, uint bitCount, ChannelDataType channelDataType, IComment comment, IUnit unit, IConversion conversion, ChannelFlags flags, uint invalBitPos, byte bitOffset, ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            // Each optional managed object is converted with ?.GetPtr(). A null argument skips
            // GetPtr and hands null to Native.Ptr, so a null comment, unit or conversion raises no
            // NullReferenceException at this point.
            return Native.Wrap(m_pChannel->CreateChildDataChannel(name, relativeByteOffset, bitCount, (int)channelDataType, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), Native.Ptr<MDF4Lib.IConversion>(conversion?.GetPtr()), (int)flags, invalBitPos, bitOffset, ref errorCode));
        }

        public unsafe IChannel CreateChildMLSDChannel(string name, uint relativeByteOffset, IChannel sizeChannel, uint maxByteCount, ChannelDataType channelDataType, IComment comment, IUnit unit, IConversion conversion, ChannelFlags flags, uint invalBitPos, ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            // Unlike the other two create methods, this one also takes sizeChannel, which is
            // converted the same way as the other object arguments; maxByteCount is forwarded
            // unchanged.
            return Native.Wrap(m_pChannel->CreateChildMLSDChannel(name, relativeByteOffset, Native.Ptr<MDF4Lib.IChannel>(sizeChannel?.GetPtr()), maxByteCount, (int)channelDataType, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), Native.Ptr<MDF4Lib.IConversion>(conversion?.GetPtr()), (int)flags, invalBitPos, ref errorCode));
        }

        public unsafe IChannel CreateChildVLSDChannel(string name, uint relativeByteOffset, ChannelDataType channelDataType, IComment comment, IUnit unit, IConversion conversion, ChannelFlags flags, uint invalBitPos, ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            // The VLSD variant passes no bit count or bit offset, while CreateChildDataChannel
            // forwards bitCount and bitOffset. All three variants cast channelDataType and flags
            // to int in the same way.
            return Native.Wrap(m_pChannel->CreateChildVLSDChannel(name, relativeByteOffset, (int)channelDataType, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), Native.Ptr<MDF4Lib.IConversion>(conversion?.GetPtr()), (int)flags, invalBitPos, ref errorCode));
        }

        public unsafe IChannel GetDefaultXChannel(ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannel->GetDefaultXChannel(ref errorCode));
        }

        public unsafe IDataPointer CreateDataPointerEx(DataPointerOptionsFlags flags, ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            // Differs from CreateDataPointer by forwarding DataPointerOptionsFlags, cast to int,
            // to a separate native method.
            return Native.Wrap(m_pChannel->CreateDataPointerEx((int)flags, ref errorCode));
        }

        public unsafe ErrorCode ConvertToArray(ushort dimCount, ulong[] dimSizeArray, ArrayType arrayType, ArrayPropertyFlags arrayProperties, uint arg4, uint arg5)
        {
            if (m_pChannel == null)
            {
                // Returns its status directly instead of through a ref errorCode, so closure shows
                // up as the return value.
                return ErrorCode.eAlreadyClosed;
            }
            // dimSizeArray is passed with no length check against dimCount. arg4 and arg5 are
            // forwarded unchanged, and arrayType and arrayProperties are cast to int.
            return (ErrorCode)m_pChannel->ConvertToArray(dimCount, dimSizeArray, (int)arrayType, (int)arrayProperties, arg4, arg5);
        }

        public unsafe IArrayInfo GetArrayInfo(ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pChannel->GetArrayInfo(ref errorCode));
        }

        public unsafe IEventSet GetEventSet(EventFilterFlags filterFlags, ref ErrorCode errorCode)
        {
            if (m_pChannel == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            // EventFilterFlags goes through the same int cast as the channel filter flags, with no
            // validation here.
            return Native.Wrap(m_pChannel->GetEventSet((int)filterFlags, ref errorCode));
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            // The null test together with the reset makes Dispose idempotent: a second call finds
            // the field null and skips Release, and every method above then takes its closed
            // branch.
            if (m_pChannel != null)
            {
                MDF4Lib.Native.Release(m_pChannel);
                m_pChannel = null;
            }
        }
    }
}
