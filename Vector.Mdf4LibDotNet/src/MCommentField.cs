/*
 * Wraps a native MDF4Lib comment-field pointer behind ICommentField. It gives access to a field's
 * name, its list of values, unit, description, language, creator info, struct form and parent
 * node. Most public members create a throwaway ErrorCode and forward to the overload taking a ref
 * ErrorCode. GetValues asks GetValueCount first, then calls GetValue once per index with the
 * caller's error code, stopping at the first failure. The finalizer and Dispose both end in
 * Dispose(bool).
 */
using MDF4Lib;
using System;

namespace Vector.Mdf4LibDotNet
{
    internal sealed unsafe partial class MCommentField : ICommentField
    {
        private MDF4Lib.ICommentField* m_pInterface;

        public MCommentField(MDF4Lib.ICommentField* pInterface)
        {
            m_pInterface = pInterface;
        }

        #region Internal
        public nint GetPtr()
        {
            return (nint)m_pInterface;
        }
        #endregion

        #region ICommentField Members
        public string GetName()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetName(ref exceptionErrorCode);
        }

        public uint GetValueCount()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetValueCount(ref exceptionErrorCode);
        }

        /// <summary>
        /// The parameterless form reads the value at index 0, the first one.
        /// </summary>
        public string GetValue()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetValue(0, ref exceptionErrorCode);
        }

        public string GetValue(uint index)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetValue(index, ref exceptionErrorCode);
        }

        public string[] GetValues()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetValues(ref exceptionErrorCode);
        }

        /// <summary>
        /// Returns null in three cases: the pointer is null (errorCode set to eAlreadyClosed), the
        /// count is 0, or any GetValue call leaves errorCode other than eOK. For a count of 3 it
        /// calls GetValue with 0, 1 and 2 in order. If the call for index 1 fails, the partly
        /// filled array is dropped and null is returned.
        /// </summary>
        public string[] GetValues(ref ErrorCode errorCode)
        {
            string[] valueArray = null;

            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return valueArray;
            }

            // The same errorCode is reused by every later call. After a complete loop it therefore
            // holds eOK from the last GetValue check.
            uint count = GetValueCount(ref errorCode);

            if (count > 0)
            {
                valueArray = new string[count];

                for (uint i = 0; i < count; ++i)
                {
                    // Index i is a uint, so it matches both the array index and the GetValue(uint)
                    // overload without casts.
                    valueArray[i] = GetValue(i, ref errorCode);
                    if (errorCode != ErrorCode.eOK)
                    {
                        return null;
                    }
                }
            }
            return valueArray;
        }

        public string GetUnit()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetUnit(ref exceptionErrorCode);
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

        public ICreatorInfo GetCreatorInfo(ref ErrorCode errorCode)
        {
            // Forwards the caller's errorCode together with ulong.MaxValue as the extra argument
            // of the two-argument overload.
            return GetCreatorInfo(ref errorCode, ulong.MaxValue);
        }

        public FieldProperties ToStruct()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return ToStruct(ref exceptionErrorCode);
        }

        public ICommentNode GetParentNode()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetParentNode(ref exceptionErrorCode);
        }

        /// <summary>
        /// The node (&lt;tree&gt;) of an XML comment that holds this field; null for a top-level field.
        /// </summary>
        public ICommentNode GetParentNode(ref ErrorCode errorCode)
        {
            // A null pointer is reported as eAlreadyClosed and is never dereferenced.
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetParentNode(ref errorCode));
        }
        #endregion

        /// <summary>
        /// Passes false, which in the dispose pattern marks a call from the finalizer rather than
        /// from Dispose().
        /// </summary>
        ~MCommentField()
        {
            Dispose(false);
        }

        #region IDispose Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
