/*
 * Wraps a native IArrayInfo pointer held in m_pInterface so managed code can read an array
 * channel's layout: its type, dimension count and per-dimension sizes, and the channels and
 * conversion tied to each axis. Every method tests m_pInterface first, so a call made after
 * Dispose returns early instead of dereferencing a released pointer. Enum results cross the
 * boundary as raw values and are cast here, and native object results go through Native.Wrap to
 * become managed interfaces. Dispose clears the pointer after releasing it, and later calls test
 * for that cleared state.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MArrayInfo: each reports eAlreadyClosed once the native IArrayInfo is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MArrayInfo
    {
        public unsafe ArrayType GetType(ref ErrorCode errorCode)
        {
            // A null pointer is the closed state left by Dispose. The zero, null or default
            // results returned in that case look like real values, so callers must read errorCode
            // to tell them apart.
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return default(ArrayType);
            }
            // On the open path this wrapper never writes errorCode itself; it hands errorCode by
            // ref to the native call.
            return (ArrayType)m_pInterface->GetType(ref errorCode);
        }

        public unsafe ushort GetDimCount(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetDimCount(ref errorCode);
        }

        public unsafe ulong GetDimSize(ushort dimension, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            // dimension is forwarded unchecked, so any range check against GetDimCount is left to
            // the native call.
            return m_pInterface->GetDimSize(dimension, ref errorCode);
        }

        public unsafe IChannel GetAxisChannel(ushort dimension, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetAxisChannel(dimension, ref errorCode));
        }

        public unsafe IConversion GetAxisConversion(ushort dimension, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetAxisConversion(dimension, ref errorCode));
        }

        public unsafe ErrorCode GetFixAxisRawValues(ushort dimension, ref double[] axisValues, ulong arrayElements)
        {
            if (m_pInterface == null)
            {
                // Unlike the getters above, this method returns its status instead of writing a
                // ref errorCode, so a closed wrapper reports closure as the return value and
                // leaves axisValues untouched.
                return ErrorCode.eAlreadyClosed;
            }
            // axisValues is passed by ref, so the native call may replace the caller's array
            // reference rather than only fill its elements; arrayElements is forwarded unchanged.
            return (ErrorCode)m_pInterface->GetFixAxisRawValues(dimension, ref axisValues, arrayElements);
        }

        public unsafe IChannel GetDynamicSizeChannel(ushort dimension, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetDynamicSizeChannel(dimension, ref errorCode));
        }

        public unsafe IChannel GetInputQuantityChannel(ushort dimension, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetInputQuantityChannel(dimension, ref errorCode));
        }

        public unsafe IChannel GetOutputQuantityChannel(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetOutputQuantityChannel(ref errorCode));
        }

        public unsafe IChannel GetComparisonQuantityChannel(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetComparisonQuantityChannel(ref errorCode));
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            // Clearing the field right after Release turns a second Dispose into a no-op instead
            // of a double release, and it sends every getter above into its closed branch.
            if (m_pInterface != null)
            {
                MDF4Lib.Native.Release(m_pInterface);
                m_pInterface = null;
            }
        }
    }
}
