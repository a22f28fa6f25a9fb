/*
 * Wraps a raw pointer to a native MDF4Lib array-info object and exposes it through the managed
 * IArrayInfo interface. Each public query creates a local ErrorCode and passes it by ref to the
 * same-named overload that takes one. It then returns that overload's result and never reads the
 * code back. GetFixAxisRawValues differs: it passes a null array by ref and returns whatever the
 * overload leaves in it. The finalizer and Dispose both end in Dispose(bool), and Dispose() also
 * suppresses finalization.
 */
using MDF4Lib;
using System;

namespace Vector.Mdf4LibDotNet
{
    internal sealed unsafe partial class MArrayInfo : IArrayInfo
    {
        /// <summary>
        /// Native pointer stored exactly as given to the constructor; it is not checked for null
        /// when stored.
        /// </summary>
        private MDF4Lib.IArrayInfo* m_pInterface;

        public MArrayInfo(MDF4Lib.IArrayInfo* pInterface)
        {
            m_pInterface = pInterface;
        }

        #region Internal
        /// <summary>
        /// Returns the stored pointer as a native-sized integer, with no null check, so it can be
        /// handed back to code that works with raw pointers.
        /// </summary>
        public nint GetPtr()
        {
            return (nint)m_pInterface;
        }
        #endregion

        #region IArrayInfo Members
        public ArrayType GetType()
        {
            // A fresh local for each call, so no error state carries over between queries; its
            // value after the call is discarded.
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetType(ref exceptionErrorCode);
        }

        public ushort GetDimCount()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetDimCount(ref exceptionErrorCode);
        }

        public ulong GetDimSize(ushort dimension)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetDimSize(dimension, ref exceptionErrorCode);
        }

        public IChannel GetAxisChannel(ushort dimension)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetAxisChannel(dimension, ref exceptionErrorCode);
        }

        public IConversion GetAxisConversion(ushort dimension)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetAxisConversion(dimension, ref exceptionErrorCode);
        }

        public double[] GetFixAxisRawValues(ushort dimension, ulong arrayElements)
        {
            // Starts null, so if the overload assigns nothing the caller gets null rather than an
            // empty array.
            double[] axisRawValueListPtr = null;
            GetFixAxisRawValues(dimension, ref axisRawValueListPtr, arrayElements);
            return axisRawValueListPtr;
        }

        public IChannel GetDynamicSizeChannel(ushort dimension)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetDynamicSizeChannel(dimension, ref exceptionErrorCode);
        }

        public IChannel GetInputQuantityChannel(ushort dimension)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetInputQuantityChannel(dimension, ref exceptionErrorCode);
        }

        public IChannel GetOutputQuantityChannel()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetOutputQuantityChannel(ref exceptionErrorCode);
        }

        public IChannel GetComparisonQuantityChannel()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetComparisonQuantityChannel(ref exceptionErrorCode);
        }
        #endregion

        /// <summary>
        /// Runs only if Dispose() was never called, because Dispose() suppresses finalization.
        /// Passing false marks, in the usual dispose pattern, a call from the finalizer rather than
        /// from user code.
        /// </summary>
        ~MArrayInfo()
        {
            Dispose(false);
        }

        #region IDispose Members
        public void Dispose()
        {
            // Calling SuppressFinalize after Dispose(true) keeps the finalizer from running
            // Dispose(false) a second time for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
