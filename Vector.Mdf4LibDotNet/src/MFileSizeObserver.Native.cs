using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MFileSizeObserver: each reports eAlreadyClosed once the native IFileSizeObserver is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MFileSizeObserver
    {
        public unsafe IFile GetFile()
        {
            if (m_pInterface == null)
            {
                return null;
            }
            return Native.Wrap(m_pInterface->GetFile());
        }

        public unsafe ulong GetEstimatedFileSize(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetEstimatedFileSize(ref errorCode);
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            if (m_pInterface != null)
            {
                MDF4Lib.Native.Release(m_pInterface);
                m_pInterface = null;
            }
        }
    }
}
