/*
 * Creates comments, units, source infos and many kinds of conversion by forwarding to a native
 * factory. Each creator checks m_pInterface, then turns its managed arguments into native ones in
 * argument order. Enums become ints, optional IUnit, IComment and IConversion references go
 * through Native.Ptr over ?.GetPtr(), and table arrays go through Native.ToNative. The native
 * result is handed to Native.Wrap, and errors come back through a ref errorCode. Dispose(bool)
 * releases and clears the pointer.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MFactory: each reports eAlreadyClosed once the native IFactory is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MFactory
    {
        public unsafe IComment CreateComment(string text, bool isXml, ref ErrorCode errorCode)
        {
            // The closed check comes first, so on a released factory none of the argument
            // conversions run and nothing is created.
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateComment(text, isXml, ref errorCode));
        }

        /// <summary>
        /// The longer overload keeps errorCode in third place, as in the native call. parentType
        /// and options are passed as ints, and commentFields is converted by Native.ToNative.
        /// </summary>
        public unsafe IComment CreateComment(string text, bool isXml, ref ErrorCode errorCode, CommentParentType parentType, FieldProperties[] commentFields, string plainText, CommentMergeFlags options)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateComment(text, isXml, ref errorCode, (int)parentType, Native.ToNative(commentFields), plainText, (int)options));
        }

        public unsafe IUnit CreateUnit(string text, bool isXml, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateUnit(text, isXml, ref errorCode));
        }

        /// <summary>
        /// type and busType are cast to int. A null comment is not rejected by the wrapper and
        /// reaches Native.Ptr as null.
        /// </summary>
        public unsafe ISourceInfo CreateSourceInfo(string name, string path, SourceType type, SourceBusType busType, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateSourceInfo(name, path, (int)type, (int)busType, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        public unsafe IConversion CreateIdentityConversion(IUnit unit, string name, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateIdentityConversion(Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), name, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        /// <summary>
        /// factor and offset go through unchanged as doubles. unit and comment get the same
        /// ?.-based pointer conversion as in the other creators.
        /// </summary>
        public unsafe IConversion CreateLinearConversion(double factor, double offset, IUnit unit, string name, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateLinearConversion(factor, offset, Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), name, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        /// <summary>
        /// parameterArray is the one table passed as a plain managed array without Native.ToNative,
        /// and its length is not checked against type here.
        /// </summary>
        public unsafe IConversion CreateRationalConversion(double[] parameterArray, ConversionType type, IUnit unit, string name, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateRationalConversion(parameterArray, (int)type, Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), name, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        public unsafe IConversion CreateAlgebraicConversion(string formulaText, SyntaxVersion syntaxVersion, IUnit unit, string name, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateAlgebraicConversion(formulaText, (int)syntaxVersion, Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), name, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        /// <summary>
        /// C# evaluates arguments left to right, so Native.ToNative finishes converting the table
        /// before unit and comment are turned into pointers.
        /// </summary>
        public unsafe IConversion CreateValue2ValueConversion(Value2Value[] value2ValueArray, bool interpolate, IUnit unit, string name, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateValue2ValueConversion(Native.ToNative(value2ValueArray), interpolate, Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), name, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        /// <summary>
        /// This creator, like the Text2Text, ValueRange2Text, status-string-table and partial
        /// forms, takes no IUnit, unlike Text2Value and ValueRange2Value.
        /// </summary>
        public unsafe IConversion CreateValue2TextConversion(Value2Text[] value2TextArray, string defaultValue, string name, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateValue2TextConversion(Native.ToNative(value2TextArray), defaultValue, name, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        public unsafe IConversion CreateText2ValueConversion(Text2Value[] text2ValueArray, double defaultValue, IUnit unit, string name, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateText2ValueConversion(Native.ToNative(text2ValueArray), defaultValue, Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), name, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        public unsafe IConversion CreateText2TextConversion(Text2Text[] text2TextArray, string defaultValue, string name, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateText2TextConversion(Native.ToNative(text2TextArray), defaultValue, name, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        public unsafe IConversion CreateValueRange2ValueConversion(ValueRange2Value[] valueRange2ValueArray, double defaultValue, IUnit unit, string name, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateValueRange2ValueConversion(Native.ToNative(valueRange2ValueArray), defaultValue, Native.Ptr<MDF4Lib.IUnit>(unit?.GetPtr()), name, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        public unsafe IConversion CreateValueRange2TextConversion(ValueRange2Text[] valueRange2TextArray, string defaultValue, string name, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateValueRange2TextConversion(Native.ToNative(valueRange2TextArray), defaultValue, name, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        /// <summary>
        /// The two CreateStatusStringTableConversion overloads differ only in the table element
        /// type. Both pass mainConversion as a native IConversion pointer, so an existing
        /// IConversion is handed in by reference.
        /// </summary>
        public unsafe IConversion CreateStatusStringTableConversion(ValueRange2Text[] valueRange2TextArray, IConversion mainConversion, string name, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateStatusStringTableConversion(Native.ToNative(valueRange2TextArray), Native.Ptr<MDF4Lib.IConversion>(mainConversion?.GetPtr()), name, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        public unsafe IConversion CreateStatusStringTableConversion(Value2Text[] value2TextArray, IConversion mainConversion, string name, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateStatusStringTableConversion(Native.ToNative(value2TextArray), Native.Ptr<MDF4Lib.IConversion>(mainConversion?.GetPtr()), name, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        /// <summary>
        /// defaultValue is converted with Native.ToNative just like the table. The two
        /// CreatePartialConversion overloads differ only in the table element type.
        /// </summary>
        public unsafe IConversion CreatePartialConversion(ValueRange2TextOrConversion[] valueRange2TextOrConversionArray, ValueType defaultValue, string name, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreatePartialConversion(Native.ToNative(valueRange2TextOrConversionArray), Native.ToNative(defaultValue), name, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        public unsafe IConversion CreatePartialConversion(Value2TextOrConversion[] value2TextOrConversionArray, ValueType defaultValue, string name, IComment comment, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreatePartialConversion(Native.ToNative(value2TextOrConversionArray), Native.ToNative(defaultValue), name, Native.Ptr<MDF4Lib.IComment>(comment?.GetPtr()), ref errorCode));
        }

        /// <summary>
        /// The two Mdf3 creators take only plain numbers and strings, so they need no pointer or
        /// table conversion.
        /// </summary>
        public unsafe ISourceInfo CreateBusSourceInfoMdf3(uint busChannelNumber, string messageName, uint messageID, string description, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateBusSourceInfoMdf3(busChannelNumber, messageName, messageID, description, ref errorCode));
        }

        public unsafe ISourceInfo CreateEcuSourceInfoMdf3(string deviceName, string description, ushort moduleNumber, uint address, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->CreateEcuSourceInfoMdf3(deviceName, description, moduleNumber, address, ref errorCode));
        }

        /// <summary>
        /// This takes the same arguments as CreateUnit and is handled the same way by the wrapper;
        /// any difference in behaviour lies in the native call.
        /// </summary>
        public unsafe IUnit GetOrCreateUnit(string text, bool isXml, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetOrCreateUnit(text, isXml, ref errorCode));
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            // Clearing the field after Release stops a second Dispose from releasing the same
            // pointer and sends every creator down the closed path.
            if (m_pInterface != null)
            {
                MDF4Lib.Native.Release(m_pInterface);
                m_pInterface = null;
            }
        }
    }
}
