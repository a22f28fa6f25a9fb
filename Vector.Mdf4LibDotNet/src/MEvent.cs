/*
 * Wraps a native MDF4Lib event pointer as the managed IEvent. Each convenience getter passes a
 * zeroed ErrorCode by ref to its full overload and drops the code that comes back.
 * GetAttachmentList builds an array by reading the attachment count and then fetching each
 * attachment by index. A null pointer is reported as eAlreadyClosed.
 */
using System;
using MDF4Lib;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// This class provide the comprehensive functions about event object
    /// </summary>
    unsafe sealed partial class MEvent : IEvent
    {
        /// <summary>
        /// GetAttachmentList treats null here as an event that is already closed.
        /// </summary>
        private MDF4Lib.IEvent* m_pInterface;

        #region GetPtr
        unsafe public IntPtr GetPtr()
        {
            return new IntPtr(m_pInterface);
        }
        #endregion

        #region Constructor & Destructor

        unsafe public MEvent(MDF4Lib.IEvent* pInterface)
        {
            m_pInterface = pInterface;
        }
        #endregion

        #region IEvent Members

        /// <summary>
        /// Like the other getters in this region, this forwards a zeroed ErrorCode and ignores the
        /// code returned.
        /// </summary>
        public string GetName()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetName(ref errorCode);
        }

        public IComment GetComment()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetComment(ref errorCode);
        }

        public double GetSyncValue()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetSyncValue(ref errorCode);
        }

        public double GetPreTrigInterval()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetPreTrigInterval(ref errorCode);
        }

        public double GetPostTrigInterval()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetPostTrigInterval(ref errorCode);
        }

        public ICreatorInfo GetCreatorInfo()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetCreatorInfo(ref errorCode);
        }

        public IEvent GetRangeEvent()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetRangeEvent(ref errorCode);
        }

        public IEvent GetParentEvent()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetParentEvent(ref errorCode);
        }

        public UInt32 GetScopeListCount()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetScopeListCount(ref errorCode);
        }

        public IChannel GetScopeListChannelItem(UInt32 index)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetScopeListChannelItem(index, ref errorCode);
        }

        public IChannelGroup GetScopeListGroupItem(UInt32 index)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetScopeListGroupItem(index, ref errorCode);
        }


        /// <summary>
        /// Only the boolean result reaches the caller, so a false from a failed call looks the same
        /// as a channel that is out of scope.
        /// </summary>
        public bool IsInScope(IChannel channel)
        {

            ErrorCode errorCode = default(ErrorCode);
            return IsInScope(channel, ref errorCode);
        }

        public UInt64 GetAttachmentCount()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetAttachmentCount(ref errorCode);
        }

        public IAttachment GetAttachment(UInt64 index)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetAttachment(index, ref errorCode);
        }

        public IAttachment[] GetAttachmentList()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetAttachmentList(ref errorCode);
        }

        /// <summary>
        /// Checks the pointer before doing anything else, so a closed event yields null with
        /// eAlreadyClosed and no count call is made.
        /// </summary>
        unsafe public IAttachment[] GetAttachmentList(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }

            int i;
            // The UInt64 count is narrowed to int here; only a positive result leads to the loop.
            int count = (int)GetAttachmentCount(ref errorCode);

            // Returns null rather than an empty array, both when there are no attachments and when
            // the count call failed. In the failing case, errorCode keeps the code that call set.
            if (count <= 0)
            {
                return null;
            }

            IAttachment[] items = new IAttachment[count];

            // Stops at the first failing fetch and returns null, dropping any items already read.
            // For example, with a count of 3 and a failure at index 1, the caller gets null and
            // that call's error code.
            for (i = 0; i < count; ++i)
            {
                items[i] = GetAttachment((ulong)i, ref errorCode);
                if (0 != errorCode)
                {
                    return null;
                }
            }

            return items;
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    } // class MEvent
} // namespace Vector.Mdf4LibDotNet
