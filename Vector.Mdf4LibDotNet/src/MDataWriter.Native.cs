/*
 * Writes record values through a native data writer. Per-channel raw values and invalidation bits
 * are sent with the channel's native pointer, and WriteRecord takes no arguments. The writes
 * return the native result cast to ErrorCode, while GetRecordCount answers through a ref
 * errorCode. Dispose(bool) releases and clears the pointer, after which nothing reaches the native
 * side.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MDataWriter: each reports eAlreadyClosed once the native IDataWriter is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MDataWriter
    {
        public unsafe ulong GetRecordCount(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                // Zero is also a possible record count, so only errorCode marks the closed case.
                return 0;
            }
            return m_pInterface->GetRecordCount(ref errorCode);
        }

        public unsafe ErrorCode WriteRawValueDouble(IChannel channel, double value)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            // A null channel reaches Native.Ptr as null through ?.; the wrapper itself does not
            // reject it.
            return (ErrorCode)m_pInterface->WriteRawValueDouble(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), value);
        }

        public unsafe ErrorCode WriteRawValueInt64(IChannel channel, long value)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->WriteRawValueInt64(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), value);
        }

        /// <summary>
        /// The byte array goes to the native call as given, with no copy or length check in this
        /// wrapper.
        /// </summary>
        public unsafe ErrorCode WriteRawValueByteArray(IChannel channel, byte[] value)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->WriteRawValueByteArray(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), value);
        }

        public unsafe ErrorCode SetInvalBitState(IChannel channel, bool invalid)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->SetInvalBitState(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), invalid);
        }

        public unsafe ErrorCode WriteRecord()
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            // On the closed path this returns without any native call, so nothing is written.
            return (ErrorCode)m_pInterface->WriteRecord();
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            // Clearing m_pInterface after Release sends every later call, including another
            // Dispose, down the closed path.
            if (m_pInterface != null)
            {
                MDF4Lib.Native.Release(m_pInterface);
                m_pInterface = null;
            }
        }
    }
}
