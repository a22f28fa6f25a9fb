/*
 * Gives managed access to a native creator-info object through m_pInterface, the one piece of
 * state every member shares. Each getter either takes the closed path or forwards to the native
 * interface. The comment and time-stamp results go through Native.Wrap, while the four strings are
 * returned exactly as the native call gives them. Dispose(bool) releases the pointer and clears
 * it, and from then on every getter takes the closed path.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MCreatorInfo: each reports eAlreadyClosed once the native ICreatorInfo is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MCreatorInfo
    {
        public unsafe IComment GetComment(ref ErrorCode errorCode)
        {
            // The check runs before m_pInterface is dereferenced, so a closed wrapper returns null
            // with errorCode set instead of touching a null pointer.
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetComment(ref errorCode));
        }

        public unsafe ITimeStamp GetTimeStamp(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetTimeStamp(ref errorCode));
        }

        public unsafe string GetToolName(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            // Strings need no Native.Wrap. On the open path the wrapper does not write errorCode
            // itself and leaves it to the native call.
            return m_pInterface->GetToolName(ref errorCode);
        }

        public unsafe string GetVendorName(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetVendorName(ref errorCode);
        }

        public unsafe string GetToolVersion(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetToolVersion(ref errorCode);
        }

        public unsafe string GetUserName(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetUserName(ref errorCode);
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            if (m_pInterface != null)
            {
                // The null test means only the first Dispose reaches Release, and clearing the
                // field right after stops the same pointer from being released twice.
                MDF4Lib.Native.Release(m_pInterface);
                m_pInterface = null;
            }
        }
    }
}
