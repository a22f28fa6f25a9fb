using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MEventSet: each reports eAlreadyClosed once the native IEventSet is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MEventSet
    {
        public unsafe IEvent GetEventByIndex(ulong index, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetEventByIndex(index, ref errorCode));
        }

        public unsafe IEventSet GetEventSubSet(string eventName, EventFilterFlags filterFlags, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetEventSubSet(eventName, (int)filterFlags, ref errorCode));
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
