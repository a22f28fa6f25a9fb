/*
 * Wraps a native IAttachment pointer held in m_pAttachment, exposing an attachment's file name and
 * path, MIME type, comment, creator info, embedded size, data and MD5 checksum, both stored and
 * calculated. Each call tests the pointer before it touches native code, so use after Dispose
 * yields an eAlreadyClosed status instead of a dereference of released memory. Strings and numbers
 * come back as the native call returns them, enums are cast, and native objects are wrapped
 * through Native.Wrap.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MAttachment: each reports eAlreadyClosed once the native IAttachment is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MAttachment
    {
        public unsafe string GetFileName(ref ErrorCode errorCode)
        {
            // The null, zero or default results of the closed branches cannot be told apart from
            // genuine values, so callers need errorCode to spot the closed case.
            if (m_pAttachment == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pAttachment->GetFileName(ref errorCode);
        }

        public unsafe IComment GetComment(ref ErrorCode errorCode)
        {
            if (m_pAttachment == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pAttachment->GetComment(ref errorCode));
        }

        public unsafe string GetMimeType(ref ErrorCode errorCode)
        {
            if (m_pAttachment == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pAttachment->GetMimeType(ref errorCode);
        }

        public unsafe AttachmentType GetType(ref ErrorCode errorCode)
        {
            if (m_pAttachment == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                // default(AttachmentType) is the enum's zero value, so a closed wrapper looks like
                // an attachment of that type unless errorCode is checked.
                return default(AttachmentType);
            }
            return (AttachmentType)m_pAttachment->GetType(ref errorCode);
        }

        public unsafe ErrorCode ReadCheckSumMD5(ref byte[] checksum)
        {
            if (m_pAttachment == null)
            {
                // The methods that return a status, namely this one, ReadData and
                // CalculateCheckSumMD5, report closure as their return value and leave their ref
                // buffers unchanged.
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pAttachment->ReadCheckSumMD5(ref checksum);
        }

        public unsafe ICreatorInfo GetCreatorInfo(ref ErrorCode errorCode)
        {
            if (m_pAttachment == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pAttachment->GetCreatorInfo(ref errorCode));
        }

        public unsafe ulong GetEmbeddedSize(ref ErrorCode errorCode)
        {
            if (m_pAttachment == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pAttachment->GetEmbeddedSize(ref errorCode);
        }

        public unsafe ErrorCode ReadData(ref byte[] buffer, uint numberOfBytesToRead, ref uint numberOfBytesRead, ulong offset)
        {
            if (m_pAttachment == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            // buffer and numberOfBytesRead are passed by ref, so the native call can update both.
            // numberOfBytesToRead and offset are forwarded as given, with no check against
            // GetEmbeddedSize here.
            return (ErrorCode)m_pAttachment->ReadData(ref buffer, numberOfBytesToRead, ref numberOfBytesRead, offset);
        }

        public unsafe ErrorCode CalculateCheckSumMD5(ref byte[] checksum, IProgressCallback progressCallback)
        {
            if (m_pAttachment == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            // progressCallback is forwarded as is, including null, so the native call decides how
            // a missing callback is handled.
            return (ErrorCode)m_pAttachment->CalculateCheckSumMD5(ref checksum, progressCallback);
        }

        public unsafe string GetFilePath(ref ErrorCode errorCode)
        {
            if (m_pAttachment == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pAttachment->GetFilePath(ref errorCode);
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            if (m_pAttachment != null)
            {
                // Nulling the field right after Release keeps a repeated Dispose from releasing
                // the same object twice.
                MDF4Lib.Native.Release(m_pAttachment);
                m_pAttachment = null;
            }
        }
    }
}
