/*
 * Wraps a native comment-node pointer behind ICommentNode. It reads a node's name, description,
 * language, creator info and parent node, plus the set of fields it holds. Each public member
 * creates a local ErrorCode, forwards it by ref to the matching overload, and then discards it.
 * The finalizer and Dispose both end in Dispose(bool), and Dispose() also suppresses finalization.
 */
using MDF4Lib;
using System;

namespace Vector.Mdf4LibDotNet
{
    internal sealed unsafe partial class MCommentNode : ICommentNode
    {
        private MDF4Lib.ICommentNode* m_pInterface;

        public MCommentNode(MDF4Lib.ICommentNode* pInterface)
        {
            m_pInterface = pInterface;
        }

        #region Internal
        public nint GetPtr()
        {
            return (nint)m_pInterface;
        }
        #endregion

        #region ICommentNode Members
        public string GetName()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetName(ref exceptionErrorCode);
        }

        public string GetDescription()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetDescription(ref exceptionErrorCode);
        }

        public string GetLanguage()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetLanguage(ref exceptionErrorCode);
        }

        public ICreatorInfo GetCreatorInfo()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetCreatorInfo(ref exceptionErrorCode);
        }

        public ICommentNode GetParentNode()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetParentNode(ref exceptionErrorCode);
        }

        /// <summary>
        /// Without a filter, all field types are included through eIncludeAllFieldTypes. Use the
        /// overload below to pass narrower flags.
        /// </summary>
        public ICommentFieldSet GetCommentFieldSet()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetCommentFieldSet(CommentFieldFilterFlags.eIncludeAllFieldTypes, ref exceptionErrorCode);
        }

        public ICommentFieldSet GetCommentFieldSet(CommentFieldFilterFlags filterFlags)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetCommentFieldSet(filterFlags, ref exceptionErrorCode);
        }
        #endregion

        ~MCommentNode()
        {
            Dispose(false);
        }

        #region IDispose Members
        /// <summary>
        /// Suppressing finalization after Dispose(true) keeps the finalizer from running
        /// Dispose(false) again.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
