/*
 * Exposes a native event's data to managed code. Scalar and string getters return the native value
 * directly, while related objects pass through Native.Wrap. Every getter checks m_pInterface first
 * and reports errors through a ref errorCode. Indexed getters pair with a count getter of the same
 * index type: uint for the scope list and ulong for attachments. Dispose(bool) releases and clears
 * the pointer.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MEvent: each reports eAlreadyClosed once the native IEvent is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MEvent
    {
        public unsafe string GetName(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                // Null here cannot be told apart from an event with no name except through
                // errorCode.
                return null;
            }
            return m_pInterface->GetName(ref errorCode);
        }

        public unsafe IComment GetComment(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetComment(ref errorCode));
        }

        public unsafe double GetSyncValue(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                // The closed path returns 0, which may equal a real sync value, so errorCode is
                // the signal to check.
                return 0;
            }
            return m_pInterface->GetSyncValue(ref errorCode);
        }

        public unsafe double GetPreTrigInterval(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                // Both trigger intervals follow the same rule: 0 on the closed path, so errorCode
                // must be read alongside the result.
                return 0;
            }
            return m_pInterface->GetPreTrigInterval(ref errorCode);
        }

        public unsafe double GetPostTrigInterval(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetPostTrigInterval(ref errorCode);
        }

        public unsafe ICreatorInfo GetCreatorInfo(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetCreatorInfo(ref errorCode));
        }

        public unsafe IEvent GetRangeEvent(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetRangeEvent(ref errorCode));
        }

        public unsafe IEvent GetParentEvent(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetParentEvent(ref errorCode));
        }

        public unsafe uint GetScopeListCount(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            // The two scope-list item getters take a uint index, the same type as this count.
            return m_pInterface->GetScopeListCount(ref errorCode);
        }

        /// <summary>
        /// The index goes to the native call unchecked; the wrapper does not bound it by
        /// GetScopeListCount.
        /// </summary>
        public unsafe IChannel GetScopeListChannelItem(uint index, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetScopeListChannelItem(index, ref errorCode));
        }

        public unsafe IChannelGroup GetScopeListGroupItem(uint index, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetScopeListGroupItem(index, ref errorCode));
        }

        /// <summary>
        /// A null channel passes through channel?.GetPtr() as null. False comes back both when
        /// closed and when the native call answers false, so read errorCode as well.
        /// </summary>
        public unsafe bool IsInScope(IChannel channel, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return false;
            }
            return m_pInterface->IsInScope(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref errorCode);
        }

        public unsafe ulong GetAttachmentCount(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            // The count is a ulong, matching the index type of GetAttachment.
            return m_pInterface->GetAttachmentCount(ref errorCode);
        }

        /// <summary>
        /// As with the scope-list getters, the index is not range-checked here.
        /// </summary>
        public unsafe IAttachment GetAttachment(ulong index, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetAttachment(index, ref errorCode));
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            // After Release the field is cleared, so a later Dispose finds null and does nothing.
            if (m_pInterface != null)
            {
                MDF4Lib.Native.Release(m_pInterface);
                m_pInterface = null;
            }
        }
    }
}
