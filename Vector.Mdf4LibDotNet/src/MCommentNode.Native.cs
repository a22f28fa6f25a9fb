/*
 * Reads one node of a native comment's structure through m_pInterface: its texts, its creator
 * record, the node above it and a filtered set of its fields. Related objects are returned through
 * Native.Wrap and strings pass through unchanged. Walking upward means calling GetParentNode
 * repeatedly, and each returned node is a separate wrapper with its own pointer to dispose.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MCommentNode: each reports eAlreadyClosed once the native ICommentNode is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MCommentNode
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
        /// Unlike the comment field's form, this takes no history index, so only whatever single
        /// creator record the native node supplies is reachable.
        /// </summary>
        public unsafe ICreatorInfo GetCreatorInfo(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetCreatorInfo(ref errorCode));
        }

        /// <summary>
        /// Each call produces a new wrapper from Native.Wrap. Disposing this node does not clear
        /// the parent's pointer, and the reverse holds too.
        /// </summary>
        public unsafe ICommentNode GetParentNode(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetParentNode(ref errorCode));
        }

        /// <summary>
        /// The flags travel as one int, so combined bits reach the native filter unchanged.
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
            // Releasing only while the pointer is set and then clearing it makes disposal
            // idempotent and sends later calls to eAlreadyClosed.
            if (m_pInterface != null)
            {
                MDF4Lib.Native.Release(m_pInterface);
                m_pInterface = null;
            }
        }
    }
}
