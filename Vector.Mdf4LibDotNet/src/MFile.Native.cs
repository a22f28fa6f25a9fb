/*
 * Forwards file-level queries and builders to the native file object in m_pInterface, with every
 * member following one shape: test that shared pointer, and if it is null set errorCode to
 * eAlreadyClosed and return a neutral value, otherwise forward the arguments and hand any returned
 * native pointer to Native.Wrap. Managed argument objects cross as raw pointers through GetPtr and
 * Native.Ptr, and enums cross as ints. Once ReleaseLog clears m_pInterface, every other member
 * here takes its closed branch.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MFile: each reports eAlreadyClosed once the native IFile is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MFile
    {
        /// <summary>
        /// The null test has to run first, since the next step dereferences m_pInterface;
        /// object-returning members give null when closed.
        /// </summary>
        public unsafe IFormatInfo GetFormatInfo(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            // Whatever native pointer comes back is handed to Native.Wrap, so the managed object
            // returned is built there and not in this method.
            return Native.Wrap(m_pInterface->GetFormatInfo(ref errorCode));
        }

        /// <summary>
        /// Bool queries answer false when closed, which looks the same as a real false unless
        /// errorCode is read; for example, a released file reports HasWriteAccess false together
        /// with eAlreadyClosed.
        /// </summary>
        public unsafe bool HasWriteAccess(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return false;
            }
            return m_pInterface->HasWriteAccess(ref errorCode);
        }

        public unsafe bool IsSorted(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return false;
            }
            return m_pInterface->IsSorted(ref errorCode);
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

        /// <summary>
        /// The string getters pass the native string straight back without Native.Wrap; a closed
        /// file yields null for each of them.
        /// </summary>
        public unsafe string GetPlainCommentText(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetPlainCommentText(ref errorCode);
        }

        public unsafe string GetAuthor(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetAuthor(ref errorCode);
        }

        public unsafe string GetDepartment(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetDepartment(ref errorCode);
        }

        public unsafe string GetProject(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetProject(ref errorCode);
        }

        public unsafe string GetSubject(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetSubject(ref errorCode);
        }

        /// <summary>
        /// Counts give 0 when closed, so a loop from 0 up to the count runs no iterations and never
        /// reaches the index getters on a released object.
        /// </summary>
        public unsafe ulong GetAdditionalCommentFieldCount(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetAdditionalCommentFieldCount(ref errorCode);
        }

        /// <summary>
        /// No range check is made here; the index goes to the native call unchanged, along with
        /// errorCode.
        /// </summary>
        public unsafe string GetAdditionalCommentFieldName(ulong index, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetAdditionalCommentFieldName(index, ref errorCode);
        }

        public unsafe string GetAdditionalCommentFieldValue(ulong index, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetAdditionalCommentFieldValue(index, ref errorCode);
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

        /// <summary>
        /// The start time comes back as a wrapped ITimeStamp object, unlike the start angle and
        /// distance that follow, which are plain doubles.
        /// </summary>
        public unsafe ITimeStamp GetStartTime(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetStartTime(ref errorCode));
        }

        /// <summary>
        /// Doubles return 0 when closed, which could also be a real start angle or distance, so
        /// only errorCode tells the two cases apart.
        /// </summary>
        public unsafe double GetStartAngle(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetStartAngle(ref errorCode);
        }

        public unsafe double GetStartDistance(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetStartDistance(ref errorCode);
        }

        /// <summary>
        /// filterFlags is cast to int for the native call, so several ChannelFilterFlags values
        /// combined with | arrive as one integer mask.
        /// </summary>
        public unsafe IChannelSet GetChannelSet(ChannelFilterFlags filterFlags, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetChannelSet((int)filterFlags, ref errorCode));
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

        public unsafe ulong GetAttachmentCount(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetAttachmentCount(ref errorCode);
        }

        public unsafe IAttachment GetAttachment(ulong index, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetAttachment(index, ref errorCode));
        }

        public unsafe ulong GetFileHistoryLogCount(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetFileHistoryLogCount(ref errorCode);
        }

        /// <summary>
        /// Each history entry comes back as the same ICreatorInfo type that GetCreatorInfo returns,
        /// indexed like the other count and getter pairs, with no range check here.
        /// </summary>
        public unsafe ICreatorInfo GetFileHistoryLog(ulong index, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetFileHistoryLog(index, ref errorCode));
        }

        /// <summary>
        /// Creation also goes through the closed check, so no group data pointer is requested from
        /// a released file.
        /// </summary>
        public unsafe IGroupDataPointer CreateGroupDataPointer(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateGroupDataPointer(ref errorCode));
        }

        public unsafe IFactory GetFactory(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetFactory(ref errorCode));
        }

        /// <summary>
        /// Optional inputs use ?. so GetPtr is never called on a null acquisitionSource or comment;
        /// the null itself reaches Native.Ptr, which produces the pointer type the native signature
        /// expects. acquisitionName is passed as a managed string.
        /// </summary>
        public unsafe IChannelGroup CreateChannelGroup(string acquisitionName, ISourceInfo acquisitionSource, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateChannelGroup(acquisitionName, Native.Ptr<MDF4Lib.ISourceInfo>(acquisitionSource?.GetPtr()), Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        /// <summary>
        /// progressCallback is passed as the managed interface itself, not through GetPtr and
        /// Native.Ptr as the comment is; compressionLevel and calculateMD5 are forwarded as given.
        /// </summary>
        public unsafe IAttachment CreateAttachment(string filePath, string mimeType, IComment comment, bool embedded, int compressionLevel, bool calculateMD5, IProgressCallback progressCallback, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateAttachment(filePath, mimeType, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), embedded, compressionLevel, calculateMD5, progressCallback, ref errorCode));
        }

        /// <summary>
        /// Takes the attachment content from buffer instead of a file path and has no embedded
        /// parameter; the array reference is handed on as it is.
        /// </summary>
        public unsafe IAttachment CreateEmbeddedAttachment(byte[] buffer, string mimeType, IComment comment, int compressionLevel, bool calculateMD5, IProgressCallback progressCallback, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateEmbeddedAttachment(buffer, mimeType, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), compressionLevel, calculateMD5, progressCallback, ref errorCode));
        }

        public unsafe bool ContainsBusEvent(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return false;
            }
            return m_pInterface->ContainsBusEvent(ref errorCode);
        }

        /// <summary>
        /// The native int is cast to BusEventType; when closed, default gives the enum's zero
        /// value.
        /// </summary>
        public unsafe BusEventType GetBusEventType(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return default(BusEventType);
            }
            return (BusEventType)m_pInterface->GetBusEventType(ref errorCode);
        }

        public unsafe IFileSizeObserver GetFileSizeObserver(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetFileSizeObserver(ref errorCode));
        }

        /// <summary>
        /// Same int-mask conversion as GetChannelSet, here applied to EventFilterFlags.
        /// </summary>
        public unsafe IEventSet GetEventSet(EventFilterFlags filterFlags, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetEventSet((int)filterFlags, ref errorCode));
        }

        /// <summary>
        /// Both CreateEventW overloads send type, cause and syncType as ints; this one forwards
        /// syncBase, syncFactor and syncType where the next overload forwards a single
        /// timeInSeconds.
        /// </summary>
        public unsafe IEvent CreateEventW(EventType type, EventCause cause, string name, long syncBase, double syncFactor, SyncType syncType, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateEventW((int)type, (int)cause, name, syncBase, syncFactor, (int)syncType, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        public unsafe IEvent CreateEventW(EventType type, EventCause cause, string name, double timeInSeconds, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateEventW((int)type, (int)cause, name, timeInSeconds, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        /// <summary>
        /// Field properties go through Native.ToManaged rather than Native.Wrap to become
        /// FieldProperties; when closed, default(FieldProperties) is returned.
        /// </summary>
        public unsafe FieldProperties GetStandardCommentFieldProperties(StandardFieldType type, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return default(FieldProperties);
            }
            return Native.ToManaged(m_pInterface->GetStandardCommentFieldProperties((int)type, ref errorCode));
        }

        public unsafe FieldProperties GetAdditionalCommentFieldProperties(ulong index, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return default(FieldProperties);
            }
            return Native.ToManaged(m_pInterface->GetAdditionalCommentFieldProperties(index, ref errorCode));
        }

        /// <summary>
        /// When closed this returns null, not an empty array, so iterating the result needs a null
        /// check first.
        /// </summary>
        public unsafe FieldProperties[] GetAdditionalCommentFieldPropertiesList(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.ToManaged(m_pInterface->GetAdditionalCommentFieldPropertiesList(ref errorCode));
        }

        /// <summary>
        /// Unlike the getters, this returns its ErrorCode instead of filling a ref parameter;
        /// additionalCommentFields is converted by Native.ToNative before the call, and mergeFlags
        /// goes across as an int.
        /// </summary>
        public unsafe ErrorCode SetCommentTextAndFields(string comment, string author, string department, string project, string subject, FieldProperties[] additionalCommentFields, CommentMergeFlags mergeFlags)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->SetCommentTextAndFields(comment, author, department, project, subject, Native.ToNative(additionalCommentFields), (int)mergeFlags);
        }

        /// <summary>
        /// Frees the file's log sinks, closes the native file, which completes it on disk, and
        /// releases it.
        /// </summary>
        private unsafe void ReleaseLog()
        {
            // Log sinks are cleared first and unconditionally, so the collection is emptied even
            // when the native file was already released.
            m_LogSinks.Clear();
            if (m_pInterface != null)
            {
                // Close runs before Release so the file is completed while the native object is
                // still held; after Release there would be no object left to close.
                m_pInterface->Close();
                MDF4Lib.Native.Release(m_pInterface);
                // Clearing the pointer makes a second ReleaseLog skip both native calls and sends
                // every later member into its eAlreadyClosed branch.
                m_pInterface = null;
            }
        }
    }
}
