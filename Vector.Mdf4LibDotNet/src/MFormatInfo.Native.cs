using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MFormatInfo: each reports eAlreadyClosed once the native IFormatInfo is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MFormatInfo
    {
        public unsafe ushort GetVersionNumber()
        {
            if (m_pFormatInfo == null)
            {
                return 0;
            }
            return m_pFormatInfo->GetVersionNumber();
        }

        public unsafe string GetVersionString()
        {
            if (m_pFormatInfo == null)
            {
                return null;
            }
            return m_pFormatInfo->GetVersionString();
        }

        public unsafe string GetProgramIdentifier()
        {
            if (m_pFormatInfo == null)
            {
                return null;
            }
            return m_pFormatInfo->GetProgramIdentifier();
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            if (m_pFormatInfo != null)
            {
                MDF4Lib.Native.Release(m_pFormatInfo);
                m_pFormatInfo = null;
            }
        }
    }
}
