using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MChannelSet: each reports eAlreadyClosed once the native IChannelSet is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MChannelSet
    {
        public unsafe IChannel GetChannelByIndex(ulong index, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetChannelByIndex(index, ref errorCode));
        }

        public unsafe IChannel GetChannelByName(string channelName, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetChannelByName(channelName, ref errorCode));
        }

        public unsafe IChannelSet GetChannelSubSet(string channelName, string extendedNamePrefix, ChannelSubSetFilterFlags subSetFilterFlags, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetChannelSubSet(channelName, extendedNamePrefix, (int)subSetFilterFlags, ref errorCode));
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
