/*
 * Converts between the managed wrappers and the native library's types in both directions. Ptr and
 * Wrap move object pointers across and map null to a null pointer and back. The ToNative overloads
 * flatten every kind of conversion table into TableEntry rows, and the field helpers copy
 * FieldProperties to Field and back. Each array helper returns null for a null array instead of an
 * empty one.
 */
using System;
using System.Linq;
using MDF4Lib;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// Helpers of the long forms: native pointers of wrapped objects, wrappers of returned native
    /// pointers, and the structs of struct_conversions.cs in the native library's form.
    /// </summary>
    internal static unsafe class Native
    {
        /// <summary>
        /// Null goes to IntPtr.Zero and so to a null T*, which lets callers write
        /// Ptr&lt;T&gt;(obj?.GetPtr()) for an optional argument.
        /// </summary>
        internal static T* Ptr<T>(IntPtr? p) where T : unmanaged => (T*)(p ?? IntPtr.Zero);

        /// <summary>
        /// Each Wrap builds a new wrapper per call and keeps no cache, so wrapping one pointer
        /// twice gives two different objects, and only a null pointer yields null.
        /// </summary>
        internal static IArrayInfo Wrap(MDF4Lib.IArrayInfo* p) => p == null ? null : new MArrayInfo(p);
        internal static IAttachment Wrap(MDF4Lib.IAttachment* p) => p == null ? null : new MAttachment(p);
        internal static IChannel Wrap(MDF4Lib.IChannel* p) => p == null ? null : new MChannel(p);
        internal static IChannelGroup Wrap(MDF4Lib.IChannelGroup* p) => p == null ? null : new MChannelGroup(p);
        internal static IChannelSet Wrap(MDF4Lib.IChannelSet* p) => p == null ? null : new MChannelSet(p);
        internal static IComment Wrap(MDF4Lib.IComment* p) => p == null ? null : new MComment(p);
        internal static ICommentField Wrap(MDF4Lib.ICommentField* p) => p == null ? null : new MCommentField(p);
        internal static ICommentFieldSet Wrap(MDF4Lib.ICommentFieldSet* p) => p == null ? null : new MCommentFieldSet(p);
        internal static ICommentNode Wrap(MDF4Lib.ICommentNode* p) => p == null ? null : new MCommentNode(p);
        internal static IConversion Wrap(MDF4Lib.IConversion* p) => p == null ? null : new MConversion(p);
        internal static ICreatorInfo Wrap(MDF4Lib.ICreatorInfo* p) => p == null ? null : new MCreatorInfo(p);
        internal static IDataPointer Wrap(MDF4Lib.IDataPointer* p) => p == null ? null : new MDataPointer(p);
        internal static IDataWriter Wrap(MDF4Lib.IDataWriter* p) => p == null ? null : new MDataWriter(p);
        internal static IEvent Wrap(MDF4Lib.IEvent* p) => p == null ? null : new MEvent(p);
        internal static IEventSet Wrap(MDF4Lib.IEventSet* p) => p == null ? null : new MEventSet(p);
        internal static IFactory Wrap(MDF4Lib.IFactory* p) => p == null ? null : new MFactory(p);
        internal static IFile Wrap(MDF4Lib.IFile* p) => p == null ? null : new MFile(p);
        internal static IFileManager Wrap(MDF4Lib.IFileManager* p) => p == null ? null : new MFileManager(p);
        internal static IFileSizeObserver Wrap(MDF4Lib.IFileSizeObserver* p) => p == null ? null : new MFileSizeObserver(p);
        internal static IFormatInfo Wrap(MDF4Lib.IFormatInfo* p) => p == null ? null : new MFormatInfo(p);
        internal static IGroupDataPointer Wrap(MDF4Lib.IGroupDataPointer* p) => p == null ? null : new MGroupDataPointer(p);
        internal static ISourceInfo Wrap(MDF4Lib.ISourceInfo* p) => p == null ? null : new MSourceInfo(p);
        internal static ITimeStamp Wrap(MDF4Lib.ITimeStamp* p) => p == null ? null : new MTimeStamp(p);
        internal static IUnit Wrap(MDF4Lib.IUnit* p) => p == null ? null : new MUnit(p);

        /// <summary>
        /// A single key becomes a one-point range: key 3 with result 7 gives Min 3, Max 3, Value 7.
        /// </summary>
        internal static TableEntry[] ToNative(Value2Value[] a) => a?.Select(e => new TableEntry { Min = e.key, Max = e.key, Value = e.result }).ToArray();
        internal static TableEntry[] ToNative(Value2Text[] a) => a?.Select(e => new TableEntry { Min = e.key, Max = e.key, Text = e.result }).ToArray();
        /// <summary>
        /// Text keys go in Key and leave Min and Max at zero.
        /// </summary>
        internal static TableEntry[] ToNative(Text2Value[] a) => a?.Select(e => new TableEntry { Key = e.key, Value = e.result }).ToArray();
        internal static TableEntry[] ToNative(Text2Text[] a) => a?.Select(e => new TableEntry { Key = e.key, Text = e.result }).ToArray();
        /// <summary>
        /// A key range keeps its bounds, so min 0, max 10 and result 1 give Min 0, Max 10, Value 1.
        /// </summary>
        internal static TableEntry[] ToNative(ValueRange2Value[] a) => a?.Select(e => new TableEntry { Min = e.keyRange.min, Max = e.keyRange.max, Value = e.result }).ToArray();
        internal static TableEntry[] ToNative(ValueRange2Text[] a) => a?.Select(e => new TableEntry { Min = e.keyRange.min, Max = e.keyRange.max, Text = e.result }).ToArray();
        internal static TableEntry[] ToNative(Value2TextOrConversion[] a) => a?.Select(e => Entry(e.key, e.key, e.result)).ToArray();
        internal static TableEntry[] ToNative(ValueRange2TextOrConversion[] a) => a?.Select(e => Entry(e.keyRange.min, e.keyRange.max, e.result)).ToArray();

        /// <summary>
        /// A partial conversion's default: a text or conversion, or a number.
        /// </summary>
        internal static TableEntry ToNative(ValueType value) => value is TextOrConversion t ? Entry(0, 0, t) : new TableEntry { Value = Convert.ToDouble(value) };

        /// <summary>
        /// Both Text and Conversion are filled, and a missing conversion is stored as IntPtr.Zero,
        /// which ToTextOrConversion reads back as text only.
        /// </summary>
        private static TableEntry Entry(double min, double max, TextOrConversion result) =>
            new TableEntry { Min = min, Max = max, Text = result.text, Conversion = result.conversion?.GetPtr() ?? IntPtr.Zero };

        /// <summary>
        /// A non-zero conversion pointer wins and any text in the same entry is dropped; otherwise
        /// the text, possibly null, is kept.
        /// </summary>
        internal static TextOrConversion ToTextOrConversion(TableEntry e) =>
            e.Conversion != IntPtr.Zero ? new TextOrConversion(Wrap((MDF4Lib.IConversion*)e.Conversion)) : new TextOrConversion(e.Text);

        /// <summary>
        /// The two enums travel as plain ints, and the other members of each FieldProperties are
        /// assigned to the Field as they are.
        /// </summary>
        internal static Field[] ToNative(FieldProperties[] a) => a?.Select(f => new Field { Name = f.name, Values = f.values, Unit = f.unit, Description = f.desc, Language = f.lang, DataType = (int)f.type, FieldType = (int)f.fieldType, ReadOnly = f.ro }).ToArray();

        /// <summary>
        /// A null Field turns into a default FieldProperties, so ToManaged on an array with null
        /// elements gives default entries instead of failing.
        /// </summary>
        internal static FieldProperties ToManaged(Field f) => f == null ? default(FieldProperties) :
            new FieldProperties { name = f.Name, values = f.Values, unit = f.Unit, desc = f.Description, lang = f.Language, type = (FieldDataType)f.DataType, fieldType = (CommentFieldType)f.FieldType, ro = f.ReadOnly };

        internal static FieldProperties[] ToManaged(Field[] a) => a?.Select(ToManaged).ToArray();
    }
}
