/*
 * Wraps a native comment-field-set pointer behind ICommentFieldSet and turns the set into managed
 * arrays. AsArray returns one ICommentField wrapper per index. AsArrayOfStructs instead fetches
 * each field, copies it with ToStruct and disposes the wrapper at once. Both read the count
 * through GetCount and walk indexes upward from 0 with the caller's error code. Both return null
 * for a closed set, an empty set, or the first element that fails.
 */
using MDF4Lib;
using System;

namespace Vector.Mdf4LibDotNet
{
    internal sealed unsafe partial class MCommentFieldSet : ICommentFieldSet
    {
        private MDF4Lib.ICommentFieldSet* m_pInterface;

        public MCommentFieldSet(MDF4Lib.ICommentFieldSet* pInterface)
        {
            m_pInterface = pInterface;
        }

        #region Internal
        public nint GetPtr()
        {
            return (nint)m_pInterface;
        }
        #endregion

        #region ICommentFieldSet Members
        public ICommentField GetFieldByIndex(UInt64 index)
        {
            // Unlike the other parameterless wrappers, this local starts as eAlreadyClosed instead
            // of the default value.
            ErrorCode exceptionErrorCode = ErrorCode.eAlreadyClosed;
            return GetFieldByIndex(index, ref exceptionErrorCode);
        }

        public ICommentField[] AsArray()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return AsArray(ref exceptionErrorCode);
        }

        public ICommentField[] AsArray(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }

            // The count comes from GetCount, which takes no error code. An empty set yields null,
            // not an empty array.
            int count = (int)GetCount();
            if (count > 0)
            {
                ICommentField[] fieldArray = new ICommentField[count];
                for (int i = 0; i < count; ++i)
                {
                    // The caller's errorCode is shared by every element fetch. The first non-OK
                    // code ends the loop, and the wrappers built so far are not returned.
                    fieldArray[i] = GetFieldByIndex((UInt64)i, ref errorCode);
                    if (errorCode != ErrorCode.eOK)
                    {
                        return null;
                    }
                }
                return fieldArray;
            }

            return null;
        }

        public FieldProperties[] AsArrayOfStructs()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return AsArrayOfStructs(ref exceptionErrorCode);
        }

        public FieldProperties[] AsArrayOfStructs(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }

            // Convert.ToInt32 throws OverflowException if the count exceeds int.MaxValue.
            int count = Convert.ToInt32(GetCount());
            if (count > 0)
            {
                FieldProperties[] fields = new FieldProperties[count];

                ICommentField field;
                for (int i = 0; i < count; ++i)
                {
                    field = GetFieldByIndex((UInt64)i, ref errorCode);
                    // A null field ends the method with null; errorCode keeps whatever the fetch
                    // set.
                    if (field == null) return null;
                    // A field can come back with a non-OK code, so it is disposed before null is
                    // returned.
                    if (errorCode != ErrorCode.eOK)
                    {
                        field.Dispose();
                        return null;
                    }

                    // Each wrapper is disposed right after ToStruct copies it, so at most one
                    // field wrapper is alive at a time. With two fields where ToStruct fails on
                    // the second, the first was already disposed, the second is disposed here, and
                    // the method returns null.
                    fields[i] = field.ToStruct(ref errorCode);
                    field.Dispose();

                    if (errorCode != ErrorCode.eOK)
                    {
                        return null;
                    }
                }
                return fields;
            }
            return null;
        }
        #endregion

        ~MCommentFieldSet()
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
