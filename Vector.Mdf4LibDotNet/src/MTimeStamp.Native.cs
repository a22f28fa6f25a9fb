/*
 * Forwards each call to the native time-stamp pointer after a null check. Once Dispose has
 * released and nulled that pointer, the calls with an error code report eAlreadyClosed and
 * GetTimeParts returns it. IsLocalTime, AreOffsetsValid and GetFlags return false or the default
 * flags instead. Results, strings included, are passed back from the native object without
 * wrapping.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MTimeStamp: each reports eAlreadyClosed once the native ITimeStamp is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MTimeStamp
    {
        public unsafe ulong GetTimeStampNs(bool localTime, ref ErrorCode errorCode)
        {
            if (m_pTimeStamp == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            // The native call fills errorCode, and only errorCode tells the 0 of the closed path
            // apart from a real zero time stamp.
            return m_pTimeStamp->GetTimeStampNs(localTime, ref errorCode);
        }

        public unsafe string GetTimeString(bool localTime, bool addDate, bool addTimeZone, byte precisionForNs, ref ErrorCode errorCode)
        {
            if (m_pTimeStamp == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            // precisionForNs is handed on unchecked, and the string's format is decided by the
            // native object.
            return m_pTimeStamp->GetTimeString(localTime, addDate, addTimeZone, precisionForNs, ref errorCode);
        }

        public unsafe ErrorCode GetTimeParts(bool localTime, ref uint year, ref uint month, ref uint day, ref uint hour, ref uint minute, ref uint second, ref uint ns)
        {
            if (m_pTimeStamp == null)
            {
                // On a closed object none of the seven ref outputs is written, so they keep
                // whatever the caller put in them.
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pTimeStamp->GetTimeParts(localTime, ref year, ref month, ref day, ref hour, ref minute, ref second, ref ns);
        }

        public unsafe int GetTimeZoneOffset(ref ErrorCode errorCode)
        {
            if (m_pTimeStamp == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                // Both offset getters return 0 when closed, the same as a real zero offset, and
                // only errorCode separates the two.
                return 0;
            }
            return m_pTimeStamp->GetTimeZoneOffset(ref errorCode);
        }

        public unsafe int GetDaylightSavingTimeOffset(ref ErrorCode errorCode)
        {
            if (m_pTimeStamp == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pTimeStamp->GetDaylightSavingTimeOffset(ref errorCode);
        }

        public unsafe bool IsLocalTime()
        {
            if (m_pTimeStamp == null)
            {
                return false;
            }
            return m_pTimeStamp->IsLocalTime();
        }

        public unsafe bool AreOffsetsValid()
        {
            if (m_pTimeStamp == null)
            {
                return false;
            }
            return m_pTimeStamp->AreOffsetsValid();
        }

        public unsafe TimeFlags GetFlags()
        {
            if (m_pTimeStamp == null)
            {
                return default(TimeFlags);
            }
            // The native flag value is cast unchanged, so bits without a named TimeFlags member
            // survive the cast.
            return (TimeFlags)m_pTimeStamp->GetFlags();
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            if (m_pTimeStamp != null)
            {
                MDF4Lib.Native.Release(m_pTimeStamp);
                m_pTimeStamp = null;
            }
        }
    }
}
