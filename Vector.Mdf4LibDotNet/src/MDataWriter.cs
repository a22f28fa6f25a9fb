/*
 * Wraps a native data-writer pointer behind IDataWriter. GetRecordCount forwards to its error-code
 * overload with a discarded local, and Dispose and the finalizer both end in Dispose(bool).
 */
using MDF4Lib;
using System;

namespace Vector.Mdf4LibDotNet
{
    internal sealed unsafe partial class MDataWriter : IDataWriter
    {
        private MDF4Lib.IDataWriter* m_pInterface;

        public MDataWriter(MDF4Lib.IDataWriter* pInterface)
        {
            m_pInterface = pInterface;
        }

        #region Internal
        public nint GetPtr()
        {
            return (nint)m_pInterface;
        }
        #endregion

        #region IDataWriter Members
        public ulong GetRecordCount()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetRecordCount(ref exceptionErrorCode);
        }
        #endregion

        /// <summary>
        /// Runs only when Dispose() was never called, since Dispose() suppresses finalization.
        /// </summary>
        ~MDataWriter()
        {
            Dispose(false);
        }

        #region IDispose Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
