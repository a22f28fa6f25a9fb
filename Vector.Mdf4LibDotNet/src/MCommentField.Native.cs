/*
 * Reads one structured field of a native comment through m_pInterface: its name, its indexed
 * values, unit, description, language, creator history and a struct of all its properties. Values
 * are fetched by index, bounded by GetValueCount. The struct form goes through Native.ToManaged,
 * and creator entries through Native.Wrap. After Dispose clears the pointer, each method returns
 * an empty value with eAlreadyClosed.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MCommentField: each reports eAlreadyClosed once the native ICommentField is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MCommentField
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

        /// <summary>
        /// Zero on the closed path equals a field with no values, so loops bounded by this count
        /// simply do nothing after disposal.
        /// </summary>
        public unsafe uint GetValueCount(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetValueCount(ref errorCode);
        }

        /// <summary>
        /// The index is passed straight to native with no managed bounds check. Valid indexes run
        /// from 0 to GetValueCount minus 1, and anything outside that is left to the native call to
        /// report.
        /// </summary>
        public unsafe string GetValue(uint index, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetValue(index, ref errorCode);
        }

        public unsafe string GetUnit(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetUnit(ref errorCode);
        }

        public unsafe string GetDescription(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetDescription(ref errorCode);
        }

        public unsafe string GetLanguage(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetLanguage(ref errorCode);
        }

        /// <summary>
        /// errorCode comes before historyIndex here, the reverse of GetValue's order. historyIndex
        /// is handed to native as given.
        /// </summary>
        public unsafe ICreatorInfo GetCreatorInfo(ref ErrorCode errorCode, ulong historyIndex)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetCreatorInfo(ref errorCode, historyIndex));
        }

        /// <summary>
        /// The native struct is converted by Native.ToManaged into a managed FieldProperties. When
        /// closed, the default struct is returned with all members at their zero values.
        /// </summary>
        public unsafe FieldProperties ToStruct(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return default(FieldProperties);
            }
            return Native.ToManaged(m_pInterface->ToStruct(ref errorCode));
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            // The null test keeps a repeated Dispose from releasing twice, and clearing the field
            // afterwards routes later calls to the closed branch.
            if (m_pInterface != null)
            {
                MDF4Lib.Native.Release(m_pInterface);
                m_pInterface = null;
            }
        }
    }
}
