/*
 * Wraps a native factory pointer behind IFactory and builds comments, units, source infos and many
 * conversion kinds from managed arguments. Each public member here fills in defaults and forwards
 * to a fuller overload. isXml defaults to false, and name and comment default to null.
 * CreateIdentityConversion() also passes a null unit, and an algebraic formula given without a
 * syntax version gets eSyntaxVersionUnspec. A local ErrorCode is created per call and never read
 * back, so callers who want the code have to use the overloads that take a ref ErrorCode.
 */
using MDF4Lib;
using System;
using System.Runtime.InteropServices;

namespace Vector.Mdf4LibDotNet
{
    internal sealed unsafe partial class MFactory : IFactory
    {
        /// <summary>
        /// Native factory pointer stored unchanged from the constructor and exposed by GetPtr.
        /// </summary>
        private MDF4Lib.IFactory* m_pInterface;

        public MFactory(MDF4Lib.IFactory* pInterface)
        {
            m_pInterface = pInterface;
        }

        #region Internal

        public nint GetPtr()
        {
            return (nint)m_pInterface;
        }

        #endregion

        #region IFactory Members

        /// <summary>
        /// Treats the text as non-XML by passing isXml false.
        /// </summary>
        public IComment CreateComment(string text)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateComment(text, false, ref exceptionErrorCode);
        }

        /// <summary>
        /// MarshalAs(U1) sets a one-byte bool only when the method is marshalled across an interop
        /// boundary; for managed callers it changes nothing.
        /// </summary>
        public IComment CreateComment(string text, [MarshalAs(UnmanagedType.U1)] bool isXml)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateComment(text, isXml, ref exceptionErrorCode);
        }

        /// <summary>
        /// The full form of CreateComment.
        /// </summary>
        public IComment CreateComment(string text, [MarshalAs(UnmanagedType.U1)] bool isXml,
                                      CommentParentType parentType, FieldProperties[] commentFields,
                                      string plainText, CommentMergeFlags options)
        {
            // The ref error code goes fourth, ahead of parentType, commentFields, plainText and
            // options, so the callee's argument order differs from this method's.
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateComment(text, isXml, ref exceptionErrorCode,
                                 parentType, commentFields, plainText, options);
        }

        /// <summary>
        /// Units default to non-XML text, as comments do.
        /// </summary>
        public IUnit CreateUnit(string text)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateUnit(text, false, ref exceptionErrorCode);
        }

        public IUnit CreateUnit(string text, [MarshalAs(UnmanagedType.U1)] bool isXml)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateUnit(text, isXml, ref exceptionErrorCode);
        }

        /// <summary>
        /// Forwards all five arguments unchanged; only the discarded error code is added.
        /// </summary>
        public ISourceInfo CreateSourceInfo(string name, string path, SourceType type,
                                            SourceBusType busType, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateSourceInfo(name, path, type, busType, comment, ref exceptionErrorCode);
        }

        /// <summary>
        /// Identity conversion with no unit, name or comment: all three are passed as null.
        /// </summary>
        public IConversion CreateIdentityConversion()
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateIdentityConversion(null, null, null, ref exceptionErrorCode);
        }

        public IConversion CreateIdentityConversion(IUnit unit, string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateIdentityConversion(unit, name, comment, ref exceptionErrorCode);
        }

        /// <summary>
        /// Factor and offset are forwarded unchanged, with null name and comment.
        /// </summary>
        public IConversion CreateLinearConversion(double factor, double offset, IUnit unit)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateLinearConversion(factor, offset, unit, null, null, ref exceptionErrorCode);
        }

        public IConversion CreateLinearConversion(double factor, double offset, IUnit unit,
                                                  string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateLinearConversion(factor, offset, unit, name, comment, ref exceptionErrorCode);
        }

        /// <summary>
        /// The parameter array and conversion type go through as given, with null name and comment.
        /// </summary>
        public IConversion CreateRationalConversion(double[] parameterArray, ConversionType type, IUnit unit)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateRationalConversion(parameterArray, type, unit, null, null, ref exceptionErrorCode);
        }

        public IConversion CreateRationalConversion(double[] parameterArray, ConversionType type,
                                                    IUnit unit, string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateRationalConversion(parameterArray, type, unit, name, comment, ref exceptionErrorCode);
        }

        /// <summary>
        /// The syntax version is passed through explicitly here; compare the overloads below that
        /// leave it out.
        /// </summary>
        public IConversion CreateAlgebraicConversion(string formulaText, SyntaxVersion syntaxVersion, IUnit unit)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateAlgebraicConversion(formulaText, syntaxVersion, unit, null, null, ref exceptionErrorCode);
        }

        public IConversion CreateAlgebraicConversion(string formulaText, SyntaxVersion syntaxVersion, IUnit unit,
                                                     string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateAlgebraicConversion(formulaText, syntaxVersion, unit, name, comment, ref exceptionErrorCode);
        }

        /// <summary>
        /// Without a syntax version the call takes two steps. This overload adds null name and
        /// comment, then the ref overload below inserts eSyntaxVersionUnspec before reaching the
        /// versioned form.
        /// </summary>
        public IConversion CreateAlgebraicConversion(string formulaText, IUnit unit)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateAlgebraicConversion(formulaText, unit, null, null, ref exceptionErrorCode);
        }

        public IConversion CreateAlgebraicConversion(string formulaText, IUnit unit, string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateAlgebraicConversion(formulaText, unit, name, comment, ref exceptionErrorCode);
        }

        /// <summary>
        /// The ref overload that sets eSyntaxVersionUnspec. It hands the caller's errorCode
        /// through, so the caller sees the code left by the versioned overload.
        /// </summary>
        public IConversion CreateAlgebraicConversion(string formulaText, IUnit unit, string name, IComment comment,
                                                     ref ErrorCode errorCode)
        {
            return CreateAlgebraicConversion(formulaText, SyntaxVersion.eSyntaxVersionUnspec, unit, name,
                                             comment, ref errorCode);
        }

        /// <summary>
        /// interpolate is forwarded unchanged; the MarshalAs note on CreateComment applies here
        /// too.
        /// </summary>
        public IConversion CreateValue2ValueConversion(Value2Value[] value2ValueArray,
                                                       [MarshalAs(UnmanagedType.U1)] bool interpolate, IUnit unit)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateValue2ValueConversion(value2ValueArray, interpolate, unit, null, null,
                                               ref exceptionErrorCode);
        }

        public IConversion CreateValue2ValueConversion(Value2Value[] value2ValueArray,
                                                       [MarshalAs(UnmanagedType.U1)] bool interpolate, IUnit unit,
                                                       string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateValue2ValueConversion(value2ValueArray, interpolate, unit, name, comment,
                                               ref exceptionErrorCode);
        }

        /// <summary>
        /// Text-output conversions take no unit, unlike the value-output ones; only name and
        /// comment default to null.
        /// </summary>
        public IConversion CreateValue2TextConversion(Value2Text[] value2TextArray, string defaultValue)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateValue2TextConversion(value2TextArray, defaultValue, null, null, ref exceptionErrorCode);
        }

        public IConversion CreateValue2TextConversion(Value2Text[] value2TextArray, string defaultValue,
                                                      string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateValue2TextConversion(value2TextArray, defaultValue, name, comment,
                                              ref exceptionErrorCode);
        }

        /// <summary>
        /// Text input with numeric output: here defaultValue is a double and a unit is accepted.
        /// </summary>
        public IConversion CreateText2ValueConversion(Text2Value[] text2ValueArray, double defaultValue, IUnit unit)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateText2ValueConversion(text2ValueArray, defaultValue, unit, null, null, ref exceptionErrorCode);
        }

        public IConversion CreateText2ValueConversion(Text2Value[] text2ValueArray, double defaultValue,
                                                      IUnit unit, string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateText2ValueConversion(text2ValueArray, defaultValue, unit, name, comment, 
                                              ref exceptionErrorCode);
        }

        /// <summary>
        /// Text-to-text form: defaultValue is a string and no unit is taken.
        /// </summary>
        public IConversion CreateText2TextConversion(Text2Text[] text2TextArray, string defaultValue)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateText2TextConversion(text2TextArray, defaultValue, null, null, ref exceptionErrorCode);
        }

        public IConversion CreateText2TextConversion(Text2Text[] text2TextArray, string defaultValue,
                                                     string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateText2TextConversion(text2TextArray, defaultValue, name, comment, ref exceptionErrorCode);
        }

        /// <summary>
        /// Value-range input with numeric output: a double default and a unit, as in the
        /// text-to-value form.
        /// </summary>
        public IConversion CreateValueRange2ValueConversion(ValueRange2Value[] valueRange2ValueArray,
                                                            double defaultValue, IUnit unit)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateValueRange2ValueConversion(valueRange2ValueArray, defaultValue, unit, null, null,
                                                    ref exceptionErrorCode);
        }

        public IConversion CreateValueRange2ValueConversion(ValueRange2Value[] valueRange2ValueArray,
            double defaultValue, IUnit unit, string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateValueRange2ValueConversion(valueRange2ValueArray, defaultValue, unit, name, comment,
                                                    ref exceptionErrorCode);
        }

        /// <summary>
        /// Value-range input with text output: a string default and no unit.
        /// </summary>
        public IConversion CreateValueRange2TextConversion(ValueRange2Text[] valueRange2TextArray,
                                                           string defaultValue)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateValueRange2TextConversion(valueRange2TextArray, defaultValue, null, null,
                                                   ref exceptionErrorCode);
        }

        public IConversion CreateValueRange2TextConversion(ValueRange2Text[] valueRange2TextArray,
            string defaultValue, string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateValueRange2TextConversion(valueRange2TextArray, defaultValue, name, comment,
                                                   ref exceptionErrorCode);
        }

        /// <summary>
        /// The two status-string-table forms differ only in the table type: value ranges here,
        /// single values below. Both pass mainConversion through unchanged.
        /// </summary>
        public IConversion CreateStatusStringTableConversion(ValueRange2Text[] valueRange2TextArray,
                                                             IConversion mainConversion)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateStatusStringTableConversion(valueRange2TextArray, mainConversion, null, null,
                                                     ref exceptionErrorCode);
        }

        public IConversion CreateStatusStringTableConversion(ValueRange2Text[] valueRange2TextArray,
            IConversion mainConversion, string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateStatusStringTableConversion(valueRange2TextArray, mainConversion, name, comment,
                                                     ref exceptionErrorCode);
        }

        public IConversion CreateStatusStringTableConversion(Value2Text[] value2TextArray,
                                                             IConversion mainConversion)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateStatusStringTableConversion(value2TextArray, mainConversion, null, null,
                                                     ref exceptionErrorCode);
        }

        public IConversion CreateStatusStringTableConversion(Value2Text[] value2TextArray, 
            IConversion mainConversion, string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateStatusStringTableConversion(value2TextArray, mainConversion, name, comment,
                                                     ref exceptionErrorCode);
        }

        /// <summary>
        /// defaultValue is typed System.ValueType, so any boxed struct, such as a double, can be
        /// passed. This overload takes value ranges; the one below takes single values.
        /// </summary>
        public IConversion CreatePartialConversion(ValueRange2TextOrConversion[] valueRange2TextOrConversionArray,
                                                   System.ValueType defaultValue)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreatePartialConversion(valueRange2TextOrConversionArray, defaultValue, null, 
                                           null, ref exceptionErrorCode);
        }

        public IConversion CreatePartialConversion(ValueRange2TextOrConversion[] valueRange2TextOrConversionArray,
                                                   System.ValueType defaultValue, string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreatePartialConversion(valueRange2TextOrConversionArray, defaultValue, name, comment,
                                           ref exceptionErrorCode);
        }

        public IConversion CreatePartialConversion(Value2TextOrConversion[] value2TextOrConversionArray,
                                                   System.ValueType defaultValue)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreatePartialConversion(value2TextOrConversionArray, defaultValue, null, null,
                                           ref exceptionErrorCode);
        }

        public IConversion CreatePartialConversion(Value2TextOrConversion[] value2TextOrConversionArray,
                                                   System.ValueType defaultValue, string name, IComment comment)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreatePartialConversion(value2TextOrConversionArray, defaultValue, name, comment,
                                           ref exceptionErrorCode);
        }

        /// <summary>
        /// MDF3-style bus source: channel number, message name, message ID and description are
        /// forwarded with a discarded error code.
        /// </summary>
        public ISourceInfo CreateBusSourceInfoMdf3(uint busChannelNumber, string messageName, uint messageID,
                                                   string description)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateBusSourceInfoMdf3(busChannelNumber, messageName, messageID, description,
                                           ref exceptionErrorCode);
        }

        /// <summary>
        /// MDF3-style ECU source: moduleNumber (ushort) and address (uint) are forwarded unchanged
        /// with the names.
        /// </summary>
        public ISourceInfo CreateEcuSourceInfoMdf3(string deviceName, string description, ushort moduleNumber,
                                                   uint address)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return CreateEcuSourceInfoMdf3(deviceName, description, moduleNumber, address, ref exceptionErrorCode);
        }

        /// <summary>
        /// Forwards with isXml false; whether an existing unit is reused is left to the overload it
        /// calls.
        /// </summary>
        public IUnit GetOrCreateUnit(string text)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetOrCreateUnit(text, false, ref exceptionErrorCode);
        }

        public IUnit GetOrCreateUnit(string text, [MarshalAs(UnmanagedType.U1)] bool isXml)
        {
            ErrorCode exceptionErrorCode = default(ErrorCode);
            return GetOrCreateUnit(text, isXml, ref exceptionErrorCode);
        }

        /// <summary>
        /// Sits inside the IFactory region but belongs to the dispose pattern. It passes false and
        /// runs only if Dispose() was not called.
        /// </summary>
        ~MFactory()
        {
            Dispose(false);
        }
        #endregion

        #region IDispose Members
        /// <summary>
        /// Calls Dispose(true) then SuppressFinalize, so the finalizer does not run again for this
        /// object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
