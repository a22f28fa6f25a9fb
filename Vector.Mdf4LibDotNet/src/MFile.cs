/*
 * Wraps a native MDF4Lib file pointer as the managed IFile. It also keeps a map of log sinks that
 * is released whenever the object is disposed or finalized. Most members create a zeroed
 * ErrorCode, forward it by ref to the full overload and return only the result. The creation forms
 * fill in fixed defaults such as a null progress callback. GetAttachmentList and
 * GetFileHistoryLogList turn a count and index-based getter into an array, returning null on a
 * closed file, an empty source or any failed fetch. Dispose and the finalizer both end in
 * CloseLog, and Dispose suppresses finalization so that release runs only once.
 */
using System;
using System.Collections.Generic;
using MDF4Lib;
using System.Runtime.InteropServices;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// This class provide the comprehensive functions about file object
    /// </summary>
    unsafe sealed partial class MFile : IFile
    {
        /// <summary>
        /// Native file interface pointer. The list builders treat null as a closed file.
        /// </summary>
        private MDF4Lib.IFile* m_pInterface;
        /// <summary>
        /// Pairs each ILogSink with an IntPtr. It is readonly and created empty in the constructor.
        /// </summary>
        private readonly Dictionary<ILogSink, IntPtr> m_LogSinks;

        #region Constructor & Destructor

        /// <summary>
        /// Stores the pointer without checking it and starts the sink map empty.
        /// </summary>
        unsafe public MFile(MDF4Lib.IFile* pFile)
        {
            m_pInterface = pFile;
            m_LogSinks = new Dictionary<ILogSink, IntPtr>();
        }
        #endregion

        #region To strengthen the release of managed resources
        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization. It
        /// releases the log state in that case.
        /// </summary>
        ~MFile()
        {
            CloseLog();
        }

        /// <summary>
        /// The single cleanup path shared by the finalizer and both Dispose branches.
        /// </summary>
        private void CloseLog()
        {
            ReleaseLog();
        }
        #endregion

        #region IFile Members

        #region Get properties
        /// <summary>
        /// Like the other getters in this region, this forwards a zeroed ErrorCode and returns only
        /// the result.
        /// </summary>
        public IFormatInfo GetFormatInfo()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetFormatInfo(ref errorCode);
        }

        public bool HasWriteAccess()
        {
            ErrorCode errorCode = default(ErrorCode);
            return HasWriteAccess(ref errorCode);
        }

        public bool IsSorted()
        {
            ErrorCode errorCode = default(ErrorCode);
            return IsSorted(ref errorCode);
        }

        public IComment GetComment()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetComment(ref errorCode);
        }

        public string GetPlainCommentText()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetPlainCommentText(ref errorCode);
        }

        public string GetAuthor()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetAuthor(ref errorCode);
        }

        public string GetDepartment()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetDepartment(ref errorCode);
        }

        public string GetProject()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetProject(ref errorCode);
        }

        public string GetSubject()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetSubject(ref errorCode);
        }

        public UInt64 GetAdditionalCommentFieldCount()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetAdditionalCommentFieldCount(ref errorCode);
        }

        public string GetAdditionalCommentFieldName(UInt64 index)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetAdditionalCommentFieldName(index, ref errorCode);
        }

        public string GetAdditionalCommentFieldValue(UInt64 index)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetAdditionalCommentFieldValue(index, ref errorCode);
        }

        public ICreatorInfo GetCreatorInfo()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetCreatorInfo(ref errorCode);
        }

        public ITimeStamp GetStartTime()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetStartTime(ref errorCode);
        }

        public double GetStartAngle()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetStartAngle(ref errorCode);
        }

        public double GetStartDistance()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetStartDistance(ref errorCode);
        }

        /// <summary>
        /// 0u is an empty ChannelFilterFlags value, so no filter flag is applied.
        /// </summary>
        public IChannelSet GetChannelSet()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetChannelSet(0u, ref errorCode);
        }

        public IChannelSet GetChannelSet(ChannelFilterFlags filterFlags)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetChannelSet(filterFlags, ref errorCode);
        }

        public UInt64 GetChannelGroupCount()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetChannelGroupCount(ref errorCode);
        }

        public IChannelGroup GetChannelGroup(UInt64 index)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetChannelGroup(index, ref errorCode);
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
        /// Same pattern as the event list: a null pointer gives eAlreadyClosed and null, and no
        /// count is read.
        /// </summary>
        unsafe public IAttachment[] GetAttachmentList(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }

            int i;
            // The UInt64 count is narrowed to int; only a positive value leads to the loop below.
            int count = (int)GetAttachmentCount(ref errorCode);

            // Zero attachments and a failed count both give null, not an empty array.
            if (count <= 0)
            {
                return null;
            }

            IAttachment[] items = new IAttachment[count];

            // Fetches attachments by index from 0 upward. The first non-zero error code ends the
            // loop, and null is returned even if earlier items were read.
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
        
        public UInt64 GetFileHistoryLogCount()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetFileHistoryLogCount(ref errorCode);
        }

        public ICreatorInfo GetFileHistoryLog(UInt64 index)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetFileHistoryLog(index,ref errorCode);
        }

        public ICreatorInfo[] GetFileHistoryLogList()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetFileHistoryLogList(ref errorCode);
        }

        /// <summary>
        /// Builds the history array the same way as GetAttachmentList. It gives null on a closed
        /// file, on a count of zero or less, or on the first failing GetFileHistoryLog, and in each
        /// case errorCode keeps the last code set.
        /// </summary>
        unsafe public ICreatorInfo[] GetFileHistoryLogList(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }

            int i;
            int count = (int)GetFileHistoryLogCount(ref errorCode);

            if (count <= 0)
            {
                return null;
            }

            ICreatorInfo[] items = new ICreatorInfo[count];

            for (i = 0; i < count; ++i)
            {
                items[i] = GetFileHistoryLog((ulong)i, ref errorCode);
                if (0 != errorCode)
                {
                    return null;
                }
            }

            return items;
        }

        public IGroupDataPointer CreateGroupDataPointer()
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateGroupDataPointer(ref errorCode);
        }

        public IFactory GetFactory()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetFactory(ref errorCode);
        }

        /// <summary>
        /// All three arguments go through unchanged; only the error code is hidden.
        /// </summary>
        public IChannelGroup CreateChannelGroup(string acquisitionName,
            ISourceInfo acquisitionSource,
            IComment comment)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateChannelGroup(acquisitionName,
                acquisitionSource,
                comment,
                ref errorCode);
        }

        /// <summary>
        /// Forwards a null progress callback, so the copy runs without progress reports.
        /// </summary>
        public IAttachment CreateAttachment(string filePath,
            string mimeType,
            IComment comment,
            bool embedded,
            int compressionLevel,
            bool calculateMD5)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateAttachment(filePath,
                mimeType,
                comment,
                embedded,
                compressionLevel,
                calculateMD5,
                null,
                ref errorCode);
        }

        /// <summary>
        /// Same as the form above, but the caller's progress callback is passed on.
        /// </summary>
        public IAttachment CreateAttachment(string filePath,
            string mimeType,
            IComment comment,
            bool embedded,
            int compressionLevel,
            bool calculateMD5,
            IProgressCallback progressCallback)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateAttachment(filePath,
                mimeType,
                comment,
                embedded,
                compressionLevel,
                calculateMD5,
                progressCallback,
                ref errorCode);
        }

        /// <summary>
        /// Defaults: calculateMD5 false and a null progress callback. The buffer, MIME type,
        /// comment and compression level are forwarded as given.
        /// </summary>
        public IAttachment CreateEmbeddedAttachment(Byte[] buffer,
            string mimeType,
            IComment comment,
            int compressionLevel)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateEmbeddedAttachment(buffer,
                mimeType,
                comment,
                compressionLevel,
                false,
                null,
                ref errorCode);
        }

        /// <summary>
        /// Keeps the caller's MD5 choice but still passes a null progress callback.
        /// </summary>
        public IAttachment CreateEmbeddedAttachment(Byte[] buffer,
            string mimeType,
            IComment comment,
            int compressionLevel,
            bool calculateMD5)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateEmbeddedAttachment(buffer,
                mimeType,
                comment,
                compressionLevel,
                calculateMD5,
                null,
                ref errorCode);
        }

        /// <summary>
        /// Takes every argument except the error code, which is hidden.
        /// </summary>
        public IAttachment CreateEmbeddedAttachment(Byte[] buffer,
            string mimeType,
            IComment comment,
            int compressionLevel,
            bool calculateMD5,
            IProgressCallback progressCallback)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateEmbeddedAttachment(buffer,
                mimeType,
                comment,
                compressionLevel,
                calculateMD5,
                progressCallback,
                ref errorCode);
        }

        public bool ContainsBusEvent()
        {
            ErrorCode errorCode = default(ErrorCode);
            return ContainsBusEvent(ref errorCode);
        }

        public BusEventType GetBusEventType()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetBusEventType(ref errorCode);
        }

        public IFileSizeObserver GetFileSizeObserver()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetFileSizeObserver(ref errorCode);
        }

        /// <summary>
        /// 0u sets no EventFilterFlags, matching the channel-set default above.
        /// </summary>
        public IEventSet GetEventSet()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetEventSet(0u , ref errorCode);
        }

        public IEventSet GetEventSet(EventFilterFlags filterFlags)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetEventSet(filterFlags, ref errorCode);
        }

        /// <summary>
        /// This form places the event with a sync base, a sync factor and a sync type. The next
        /// form takes a time in seconds instead.
        /// </summary>
        public IEvent CreateEventW(EventType type,
            EventCause cause,
            string name,
            Int64 syncBase,
            double syncFactor,
            SyncType syncType,
            IComment comment)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateEventW(type,
                cause,
                name,
                syncBase,
                syncFactor,
                syncType,
                comment,
                ref errorCode);
        }

        /// <summary>
        /// Places the event by a time in seconds instead of a sync base and factor. Only the error
        /// code is hidden.
        /// </summary>
        public IEvent CreateEventW(EventType type,
            EventCause cause,
            string name,
            double timeInSeconds,
            IComment comment)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateEventW(type,
                cause,
                name,
                timeInSeconds,
                comment,
                ref errorCode);
        }

        public FieldProperties GetStandardCommentFieldProperties(StandardFieldType type)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetStandardCommentFieldProperties(type, ref errorCode);
        }

        public FieldProperties GetAdditionalCommentFieldProperties(UInt64 index)
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetAdditionalCommentFieldProperties(index, ref errorCode);
        }

        /// <summary>
        /// Only the array reaches the caller; the error code from the full overload is dropped.
        /// </summary>
        public FieldProperties[] GetAdditionalCommentFieldPropertiesList()
        {
            ErrorCode errorCode = default(ErrorCode);
            return GetAdditionalCommentFieldPropertiesList(ref errorCode);
        }

        /// <summary>
        /// Returns the ErrorCode instead of hiding it. The merge mode is fixed to
        /// CommentMergeFlags.eKeepExstingInformation, and all text and field arguments go through
        /// unchanged.
        /// </summary>
        public ErrorCode SetCommentTextAndFields(string comment,
            string author,
            string department,
            string project,
            string subject,
            FieldProperties[] additionalCommentFields)
        {
            return SetCommentTextAndFields(comment, author, department, project,
                subject, additionalCommentFields, CommentMergeFlags.eKeepExstingInformation);
        }
        #endregion
        #endregion

        #region Dispose
        /// <summary>
        /// Both branches call CloseLog, so the disposing flag does not change what happens.
        /// MarshalAs(U1) declares the flag as a one-byte value for marshaling.
        /// </summary>
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                CloseLog();
            }
            else
            {
                CloseLog();
            }
        }

        /// <summary>
        /// Close file object and release unmanaged resource.
        /// </summary>
        public void Dispose()
        {
            // Releases the log state, then suppresses the finalizer so ~MFile does not call
            // CloseLog a second time.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    } // class MFile
} // namespace Vector.Mdf4LibDotNet
