using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MCommentFieldSet: each reports eAlreadyClosed once the native ICommentFieldSet is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MCommentFieldSet
    {
        public unsafe ICommentField GetFieldByIndex(ulong index, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetFieldByIndex(index, ref errorCode));
        }

        public unsafe ulong GetCount()
        {
            if (m_pInterface == null)
            {
                return 0;
            }
            return m_pInterface->GetCount();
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
