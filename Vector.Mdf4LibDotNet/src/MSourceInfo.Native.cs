/*
 * Guards every call on the native source-info pointer. The calls that take an error code set
 * eAlreadyClosed and return null or 0, while GetSourceType, GetBusType and IsSimulated fall back
 * to the type's default or false without any error. Dispose nulls the pointer after releasing it,
 * so every later call takes the guard branch.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MSourceInfo: each reports eAlreadyClosed once the native ISourceInfo is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MSourceInfo
    {
        public unsafe string GetName(ref ErrorCode errorCode)
        {
            if (m_pSourceInfo == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pSourceInfo->GetName(ref errorCode);
        }

        public unsafe string GetPath(ref ErrorCode errorCode)
        {
            if (m_pSourceInfo == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pSourceInfo->GetPath(ref errorCode);
        }

        public unsafe IComment GetComment(ref ErrorCode errorCode)
        {
            if (m_pSourceInfo == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            // Native.Wrap gives null for a null native pointer and otherwise a new MComment on
            // each call, so two calls give two distinct wrapper objects.
            return Native.Wrap(m_pSourceInfo->GetComment(ref errorCode));
        }

        public unsafe SourceType GetSourceType()
        {
            if (m_pSourceInfo == null)
            {
                // A closed object yields the enum's zero value, which cannot be told apart from a
                // real zero source type.
                return default(SourceType);
            }
            return (SourceType)m_pSourceInfo->GetSourceType();
        }

        public unsafe SourceBusType GetBusType()
        {
            if (m_pSourceInfo == null)
            {
                return default(SourceBusType);
            }
            return (SourceBusType)m_pSourceInfo->GetBusType();
        }

        public unsafe uint GetBusChannelNumber(ref ErrorCode errorCode)
        {
            if (m_pSourceInfo == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                // Zero can also be a real channel number, so only errorCode shows that the object
                // was closed.
                return 0;
            }
            return m_pSourceInfo->GetBusChannelNumber(ref errorCode);
        }

        public unsafe bool IsSimulated()
        {
            if (m_pSourceInfo == null)
            {
                return false;
            }
            return m_pSourceInfo->IsSimulated();
        }

        public unsafe ErrorCode SetComment(IComment comment)
        {
            if (m_pSourceInfo == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            // A null comment reaches the native call as a null pointer through Native.Ptr, and the
            // native integer result is cast straight to ErrorCode.
            return (ErrorCode)m_pSourceInfo->SetComment(Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()));
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            if (m_pSourceInfo != null)
            {
                MDF4Lib.Native.Release(m_pSourceInfo);
                // Nulling the pointer makes a second Dispose, or the finalizer after an explicit
                // Dispose, do nothing.
                m_pSourceInfo = null;
            }
        }
    }
}
