using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MUnit: each reports eAlreadyClosed once the native IUnit is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MUnit
    {
        public unsafe string GetName(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetName(ref errorCode);
        }

        public unsafe bool IsXml()
        {
            if (m_pInterface == null)
            {
                return false;
            }
            return m_pInterface->IsXml();
        }

        public unsafe string GetXml(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetXml(ref errorCode);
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
