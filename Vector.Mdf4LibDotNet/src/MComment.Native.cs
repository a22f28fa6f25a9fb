/*
 * Gives managed access to a native comment's text in its several forms, the kind of object it
 * belongs to and its structured fields, all through the single pointer m_pInterface that Dispose
 * releases and clears. Strings come back unchanged from native, the parent kind is cast from the
 * native int, and the field set is wrapped into a managed object by Native.Wrap.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MComment: each reports eAlreadyClosed once the native IComment is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MComment
    {
        public unsafe string GetText(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetText(ref errorCode);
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

        public unsafe string GetPlainText(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetPlainText(ref errorCode);
        }

        /// <summary>
        /// The cast from the native int is unchecked, so an unknown parent kind becomes an unnamed
        /// enum value. The closed branch returns the enum's zero value.
        /// </summary>
        public unsafe CommentParentType GetParentType(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return default(CommentParentType);
            }
            return (CommentParentType)m_pInterface->GetParentType(ref errorCode);
        }

        /// <summary>
        /// The filter flags pass as one int, so any bit combination reaches the native call as
        /// given.
        /// </summary>
        public unsafe ICommentFieldSet GetCommentFieldSet(CommentFieldFilterFlags filterFlags, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetCommentFieldSet((int)filterFlags, ref errorCode));
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            // Releasing only when non-null and clearing right after makes repeated disposal
            // harmless and turns later calls into eAlreadyClosed.
            if (m_pInterface != null)
            {
                MDF4Lib.Native.Release(m_pInterface);
                m_pInterface = null;
            }
        }
    }
}
