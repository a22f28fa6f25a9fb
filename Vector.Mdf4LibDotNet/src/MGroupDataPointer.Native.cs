/*
 * Forwards channel-group setup, positioning, timing and value-read calls to the native group data
 * pointer in m_pInterface, each guarded by the same closed check. Every typed read goes through
 * the private ReadValue, which fills a boxed object that the public reader then unboxes into its
 * own type. The shorter overloads supply groupIndex -1 and a discarded error code. The seconds
 * variants divide the nanosecond results, so all timing passes through the native nanosecond
 * getters.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MGroupDataPointer: each reports eAlreadyClosed once the native IGroupDataPointer is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MGroupDataPointer
    {
        /// <summary>
        /// The channel group crosses as a raw pointer via GetPtr and Native.Ptr, and timeOffsetNs
        /// is passed as given; a closed pointer returns 0 with eAlreadyClosed.
        /// </summary>
        public unsafe int AddChannelGroup(IChannelGroup channelGroup, ref ErrorCode errorCode, long timeOffsetNs)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->AddChannelGroup(Native.Ptr<MDF4Lib.IChannelGroup>(channelGroup?.GetPtr()), ref errorCode, timeOffsetNs);
        }

        public unsafe ulong GetChannelGroupCount(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetChannelGroupCount(ref errorCode);
        }

        public unsafe IChannelGroup GetChannelGroup(ulong index, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetChannelGroup(index, ref errorCode));
        }

        /// <summary>
        /// Attaching and moving report status only through their return value, with no ref
        /// parameter, so that value is the only place a failure shows.
        /// </summary>
        public unsafe ErrorCode AttachToCurrentThread()
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->AttachToCurrentThread();
        }

        public unsafe ErrorCode SeekFirst()
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->SeekFirst();
        }

        /// <summary>
        /// Inc takes a number of steps, while IncTimeNs and IncTimeSec take an interval in
        /// nanoseconds or seconds; all three forward the amount unchanged.
        /// </summary>
        public unsafe ErrorCode Inc(ulong steps)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->Inc(steps);
        }

        public unsafe ErrorCode IncTimeNs(ulong timeIntervalNs)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->IncTimeNs(timeIntervalNs);
        }

        public unsafe ErrorCode IncTimeSec(double timeIntervalSec)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->IncTimeSec(timeIntervalSec);
        }

        /// <summary>
        /// groupIndex is passed through as given; the convenience overloads below use -1 when the
        /// caller names none.
        /// </summary>
        public unsafe long GetPos(ref ErrorCode errorCode, int groupIndex)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetPos(ref errorCode, groupIndex);
        }

        public unsafe ulong GetRecordCount(ref ErrorCode errorCode, int groupIndex)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetRecordCount(ref errorCode, groupIndex);
        }

        public unsafe long GetTimeNs(ref ErrorCode errorCode, int groupIndex)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetTimeNs(ref errorCode, groupIndex);
        }

        public unsafe long GetNextTimeNs(ref ErrorCode errorCode, int groupIndex)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetNextTimeNs(ref errorCode, groupIndex);
        }

        /// <summary>
        /// All typed reads share this call. kind is a fixed code chosen by each public reader, and
        /// readSize is 0 for the double and int64 reads, so only the byte-array and string readers
        /// pass a caller size. When closed, value is left untouched.
        /// </summary>
        private unsafe ErrorCode ReadValue(IChannel channel, ref object value, ref bool isValid, uint readSize, int kind, ValueAccessMode accessMode)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->ReadValue(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref value, ref isValid, readSize, kind, (int)accessMode);
        }

        public unsafe bool GetInvalBitState(IChannel channel, ref ErrorCode errorCode, ValueAccessMode accessMode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return false;
            }
            return m_pInterface->GetInvalBitState(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref errorCode, (int)accessMode);
        }

        /// <summary>
        /// Overloads without errorCode use a local that is thrown away, so a closed pointer's
        /// eAlreadyClosed is lost and only the 0 result remains.
        /// </summary>
        public long GetPos()
        {
            ErrorCode err = ErrorCode.eSuccess;
            return GetPos(ref err, -1);
        }

        public long GetPos(int groupIndex)
        {
            ErrorCode err = ErrorCode.eSuccess;
            return GetPos(ref err, groupIndex);
        }

        public long GetPos(ref ErrorCode errorCode)
        {
            return GetPos(ref errorCode, -1);
        }

        public ulong GetRecordCount()
        {
            ErrorCode err = ErrorCode.eSuccess;
            return GetRecordCount(ref err, -1);
        }

        public ulong GetRecordCount(int groupIndex)
        {
            ErrorCode err = ErrorCode.eSuccess;
            return GetRecordCount(ref err, groupIndex);
        }

        public ulong GetRecordCount(ref ErrorCode errorCode)
        {
            return GetRecordCount(ref errorCode, -1);
        }

        public long GetTimeNs()
        {
            ErrorCode err = ErrorCode.eSuccess;
            return GetTimeNs(ref err, -1);
        }

        public long GetTimeNs(int groupIndex)
        {
            ErrorCode err = ErrorCode.eSuccess;
            return GetTimeNs(ref err, groupIndex);
        }

        public long GetTimeNs(ref ErrorCode errorCode)
        {
            return GetTimeNs(ref errorCode, -1);
        }

        public long GetNextTimeNs()
        {
            ErrorCode err = ErrorCode.eSuccess;
            return GetNextTimeNs(ref err, -1);
        }

        public long GetNextTimeNs(int groupIndex)
        {
            ErrorCode err = ErrorCode.eSuccess;
            return GetNextTimeNs(ref err, groupIndex);
        }

        public long GetNextTimeNs(ref ErrorCode errorCode)
        {
            return GetNextTimeNs(ref errorCode, -1);
        }

        /// <summary>
        /// Seconds come from dividing the nanosecond value by 1e9 in double arithmetic; for
        /// example, 1,500,000,000 ns gives 1.5, and on a closed pointer the nanosecond 0 becomes
        /// 0.0.
        /// </summary>
        public double GetTimeSec()
        {
            return GetTimeNs() / 1e9;
        }

        public double GetTimeSec(int groupIndex)
        {
            return GetTimeNs(groupIndex) / 1e9;
        }

        public double GetTimeSec(ref ErrorCode errorCode)
        {
            return GetTimeNs(ref errorCode) / 1e9;
        }

        public double GetTimeSec(ref ErrorCode errorCode, int groupIndex)
        {
            return GetTimeNs(ref errorCode, groupIndex) / 1e9;
        }

        public double GetNextTimeSec()
        {
            return GetNextTimeNs() / 1e9;
        }

        public double GetNextTimeSec(int groupIndex)
        {
            return GetNextTimeNs(groupIndex) / 1e9;
        }

        public double GetNextTimeSec(ref ErrorCode errorCode)
        {
            return GetNextTimeNs(ref errorCode) / 1e9;
        }

        public double GetNextTimeSec(ref ErrorCode errorCode, int groupIndex)
        {
            return GetNextTimeNs(ref errorCode, groupIndex) / 1e9;
        }

        public double ReadPhysValueDouble(IChannel channel, ValueAccessMode accessMode)
        {
            // value starts at the default, so the result is 0 when nothing is read, and isValid is
            // discarded, so this overload cannot tell an invalid sample from a real 0.
            double value = default(double);
            bool isValid = false;
            ReadPhysValueDouble(channel, ref value, ref isValid, accessMode);
            return value;
        }

        public ErrorCode ReadPhysValueDouble(IChannel channel, ref double value, ref bool isValid, ValueAccessMode accessMode)
        {
            object result = null;
            // If ReadValue leaves the result null, for example when the pointer is closed and the
            // native call is skipped, value keeps what the caller passed in and the returned
            // ErrorCode carries the reason.
            ErrorCode errorCode = ReadValue(channel, ref result, ref isValid, 0, 0, accessMode);
            if (result != null)
            {
                // The unboxing cast needs the boxed object to be exactly a double; a boxed value
                // of any other type makes it throw InvalidCastException.
                value = (double)result;
            }
            return errorCode;
        }

        public double ReadRawValueDouble(IChannel channel, ValueAccessMode accessMode)
        {
            double value = default(double);
            bool isValid = false;
            ReadRawValueDouble(channel, ref value, ref isValid, accessMode);
            return value;
        }

        public ErrorCode ReadRawValueDouble(IChannel channel, ref double value, ref bool isValid, ValueAccessMode accessMode)
        {
            object result = null;
            // Same path as the physical double read, differing only in the kind code handed to
            // ReadValue.
            ErrorCode errorCode = ReadValue(channel, ref result, ref isValid, 0, 1, accessMode);
            if (result != null)
            {
                value = (double)result;
            }
            return errorCode;
        }

        public long ReadRawValueInt64(IChannel channel, ValueAccessMode accessMode)
        {
            long value = default(long);
            bool isValid = false;
            ReadRawValueInt64(channel, ref value, ref isValid, accessMode);
            return value;
        }

        public ErrorCode ReadRawValueInt64(IChannel channel, ref long value, ref bool isValid, ValueAccessMode accessMode)
        {
            object result = null;
            ErrorCode errorCode = ReadValue(channel, ref result, ref isValid, 0, 2, accessMode);
            if (result != null)
            {
                // Unboxing here needs a boxed long; a boxed int or other integer type would throw
                // InvalidCastException.
                value = (long)result;
            }
            return errorCode;
        }

        public byte[] ReadRawValueByteArray(IChannel channel, uint readSize, ValueAccessMode accessMode)
        {
            byte[] value = default(byte[]);
            bool isValid = false;
            ReadRawValueByteArray(channel, ref value, readSize, ref isValid, accessMode);
            return value;
        }

        public ErrorCode ReadRawValueByteArray(IChannel channel, ref byte[] value, uint readSize, ref bool isValid, ValueAccessMode accessMode)
        {
            object result = null;
            // The caller's readSize is passed through here, and the returned array reference is
            // cast, not copied.
            ErrorCode errorCode = ReadValue(channel, ref result, ref isValid, readSize, 3, accessMode);
            if (result != null)
            {
                value = (byte[])result;
            }
            return errorCode;
        }

        public string ReadPhysValueString(IChannel channel, uint readSize, ValueAccessMode accessMode)
        {
            string value = default(string);
            bool isValid = false;
            ReadPhysValueString(channel, ref value, readSize, ref isValid, accessMode);
            return value;
        }

        public ErrorCode ReadPhysValueString(IChannel channel, ref string value, uint readSize, ref bool isValid, ValueAccessMode accessMode)
        {
            object result = null;
            // Strings follow the byte-array path with their own kind code; the string reference is
            // cast and not copied.
            ErrorCode errorCode = ReadValue(channel, ref result, ref isValid, readSize, 4, accessMode);
            if (result != null)
            {
                value = (string)result;
            }
            return errorCode;
        }

        public string ReadRawValueString(IChannel channel, uint readSize, ValueAccessMode accessMode)
        {
            string value = default(string);
            bool isValid = false;
            ReadRawValueString(channel, ref value, readSize, ref isValid, accessMode);
            return value;
        }

        public ErrorCode ReadRawValueString(IChannel channel, ref string value, uint readSize, ref bool isValid, ValueAccessMode accessMode)
        {
            object result = null;
            ErrorCode errorCode = ReadValue(channel, ref result, ref isValid, readSize, 5, accessMode);
            if (result != null)
            {
                value = (string)result;
            }
            return errorCode;
        }

        /// <summary>
        /// Like the other short overloads, this drops the error code, so a closed pointer simply
        /// reports false.
        /// </summary>
        public bool GetInvalBitState(IChannel channel, ValueAccessMode accessMode)
        {
            ErrorCode err = ErrorCode.eSuccess;
            return GetInvalBitState(channel, ref err, accessMode);
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            if (m_pInterface != null)
            {
                // Nulling after Release makes any later Dispose, from the finalizer or from a
                // caller, skip the release.
                MDF4Lib.Native.Release(m_pInterface);
                m_pInterface = null;
            }
        }
    }
}
