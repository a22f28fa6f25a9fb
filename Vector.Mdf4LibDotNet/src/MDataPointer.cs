/*
 * Wraps a native MDF4Lib data pointer and adds convenience overloads for reading channel values.
 * Apart from the constructor and GetPtr, each method here only fills in defaults and forwards to a
 * fuller overload or a shared helper. The defaults are an interval of 1 in most cases, a string
 * size of 0, and locals that discard error codes, validity flags, element counts and per-element
 * size arrays. The Phys and Raw forms of a read share one helper and differ only in its final
 * boolean: true for physical values, false for raw. Result arrays and buffers start as null and
 * are passed by ref, so the caller gets whatever the forwarded call assigns, or null if it assigns
 * nothing.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
	/// <summary>
	/// @brief wraps MDF4Lib's IDataPointer interface in a .NET class
	/// </summary>
	internal sealed partial class MDataPointer : IDataPointer
	{
		/// <summary>
		/// Raw pointer to the native interface, stored as given; nothing in this part checks it for
		/// null.
		/// </summary>
		private unsafe MDF4Lib.IDataPointer* m_pInterface;

		/// <summary>
		/// Keeps the pointer without copying or validating it; a null pointer is accepted here.
		/// </summary>
		public unsafe MDataPointer(MDF4Lib.IDataPointer* pInterface)
		{
			m_pInterface = pInterface;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::GetPtr()
		/// </summary>
		public unsafe IntPtr GetPtr()
		{
			// Returns the stored address unchanged, so a null interface pointer comes back as
			// IntPtr.Zero.
			return new IntPtr(m_pInterface);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::GetInvalBitState()
		/// </summary>
		public bool GetInvalBitState(IChannel channel)
		{
			// The error code lives only in this method, so a caller of this overload cannot learn
			// why a lookup failed; use the ref ErrorCode overload for that.
			ErrorCode errorCode = default(ErrorCode);
			return GetInvalBitState(channel, ref errorCode);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadInvalBitState(Vector::Mdf4LibDotNet::IChannel^,unsigned int)
		/// </summary>
		public bool[] MultiReadInvalBitState(IChannel channel, uint arrayElements)
		{
			// stateArray starts null and goes in by ref, so the returned array is exactly what the
			// full overload assigns, or null if it assigns none.
			bool[] stateArray;
			// The count of elements actually read is thrown away, as is the returned ErrorCode;
			// only the array survives.
			uint elementsRead = 0;
			stateArray = null;
			// Uses an interval of 1, the value every short overload in this class passes except
			// the stream read.
			MultiReadInvalBitState(channel, ref stateArray, arrayElements, ref elementsRead, 1);
			return stateArray;
		}

		/// <summary>
		/// This form returns the status, but the element count is local, so the caller cannot see
		/// from it how many entries of stateArray were written.
		/// </summary>
		public ErrorCode MultiReadInvalBitState(IChannel channel, ref bool[] stateArray,
													uint arrayElements)
		{
			uint elementsRead = 0;
			return MultiReadInvalBitState(channel, ref stateArray, arrayElements, ref elementsRead, 1);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::GetZipType()
		/// </summary>
		public ZipType GetZipType()
		{
			// As with the other parameterless getters, the error code is local and lost, and only
			// the ZipType value comes back.
			ErrorCode errorCode = default(ErrorCode);
			return GetZipType(ref errorCode);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::ReadPhysValueDouble(Vector::Mdf4LibDotNet::IChannel^)
		/// </summary>
		public double ReadPhysValueDouble(IChannel channel)
		{
			// value starts at 0.0, and both the validity flag and any error are dropped. A caller
			// therefore gets whatever the full overload leaves in value, with no way to tell an
			// invalid sample from a valid one.
			double value = 0.0;
			bool isValid = false;
			ReadPhysValueDouble(channel, ref value, ref isValid);
			return value;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::ReadRawValueDouble(Vector::Mdf4LibDotNet::IChannel^)
		/// </summary>
		public double ReadRawValueDouble(IChannel channel)
		{
			// The same pattern as ReadPhysValueDouble, but for the raw value: start at 0.0,
			// discard isValid, and return the double as the full overload leaves it.
			double value = 0.0;
			bool isValid = false;
			ReadRawValueDouble(channel, ref value, ref isValid);
			return value;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::ReadPhysValueString(Vector::Mdf4LibDotNet::IChannel^,System::String^&,unsigned int,unsigned int&,bool&)
		/// </summary>
		public ErrorCode ReadPhysValueString(IChannel channel, ref string stringBuffer, uint readSize,
										ref uint actualSize, ref bool isValid)
		{
			// Forwards to the shared ReadValueString helper; the trailing true selects the
			// physical, converted value.
			return ReadValueString(channel, ref stringBuffer, readSize, ref actualSize, ref isValid, true);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::ReadPhysValueString(Vector::Mdf4LibDotNet::IChannel^,System::String^&,unsigned int,unsigned int&,bool&)
		/// </summary>
		public string ReadPhysValueString(IChannel channel, uint readSize)
		{
				// stringBuffer starts null, and actualSize and isValid are discarded, so the
				// returned string is whatever the helper assigns, possibly null.
				string stringBuffer;
				uint actualSize = 0;
				bool isValid = false;
				stringBuffer = null;
				// readSize is passed through untouched; this overload adds no limit or default of
				// its own.
				ReadValueString(channel, ref stringBuffer, readSize, ref actualSize, ref isValid, true);
				return stringBuffer;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::ReadRawValueString(Vector::Mdf4LibDotNet::IChannel^,System::String^&,unsigned int,unsigned int&,bool&)
		/// </summary>
		public ErrorCode ReadRawValueString(IChannel channel, ref string stringBuffer, uint readSize,
										ref uint actualSize, ref bool isValid)
		{
			// The same helper as the physical variant; the trailing false selects the raw value.
			return ReadValueString(channel, ref stringBuffer, readSize, ref actualSize, ref isValid, false);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::ReadRawValueString(Vector::Mdf4LibDotNet::IChannel^,unsigned int)
		/// </summary>
		public string ReadRawValueString(IChannel channel, uint readSize)
		{
			// Raw counterpart of the parameterless string read: a null start buffer, with the size
			// and validity outputs thrown away.
			string stringBuffer;
			uint actualSize = 0;
			bool isValid = false;
			stringBuffer = null;
			ReadValueString(channel, ref stringBuffer, readSize, ref actualSize, ref isValid, false);
			return stringBuffer;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::ReadRawValueInt64(Vector::Mdf4LibDotNet::IChannel^)
		/// </summary>
		public long ReadRawValueInt64(IChannel channel)
		{
			// Starts at 0, discards isValid, and returns the 64-bit raw value as the full overload
			// leaves it.
			long value = 0;
			bool isValid = false;
			ReadRawValueInt64(channel, ref value, ref isValid);
			return value;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::ReadRawValueByteArray(Vector::Mdf4LibDotNet::IChannel^,unsigned int)
		/// </summary>
		public byte[] ReadRawValueByteArray(IChannel channel, uint readSize)
		{
			// buffer starts null and goes in by ref. The actual size written is discarded, so the
			// caller cannot tell from this overload how many bytes of the array are meaningful.
			byte[] buffer;
			uint actualSize = 0;
			bool isValid = false;
			buffer = null;
			ReadRawValueByteArray(channel, ref buffer, readSize, ref actualSize, ref isValid);
			return buffer;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadPhysValueDouble(Vector::Mdf4LibDotNet::IChannel^,array<System::Double>^&,unsigned int,unsigned int&,unsigned int)
		/// </summary>
		public ErrorCode MultiReadPhysValueDouble(IChannel channel, ref double[] valueArray, uint arrayElements,
													ref uint elementsRead, uint interval)
		{
			// The full physical form, which passes the caller's interval and elementsRead straight
			// through to MultiReadValueDouble with true.
			return MultiReadValueDouble(channel, ref valueArray, arrayElements, ref elementsRead, interval, true);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadPhysValueDouble(Vector::Mdf4LibDotNet::IChannel ,array<Double>^&,unsigned int)
		/// </summary>
		public ErrorCode MultiReadPhysValueDouble(IChannel channel, ref double[] valueArray, uint arrayElements)
		{
			// Reuses the caller's valueArray by ref but fixes the interval at 1 and hides the
			// element count.
			uint elementsRead = 0;
			return MultiReadValueDouble(channel, ref valueArray, arrayElements, ref elementsRead, 1, true);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadPhysValueDouble(Vector::Mdf4LibDotNet::IChannel^,unsigned int)
		/// </summary>
		public double[] MultiReadPhysValueDouble(IChannel channel, uint arrayElements)
		{
			// Allocating variant: valueArray starts null, so the array returned is the one
			// MultiReadValueDouble assigns; any error code it returns is ignored.
			double[] valueArray;
			uint elementsRead = 0;
			valueArray = null;
			MultiReadValueDouble(channel, ref valueArray, arrayElements, ref elementsRead, 1, true);
			return valueArray;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadRawValueDouble(Vector::Mdf4LibDotNet::IChannel^,array<System::Double>^&,unsigned int,unsigned int&,unsigned int)
		/// </summary>
		public ErrorCode MultiReadRawValueDouble(IChannel channel, ref double[] valueArray, uint arrayElements,
												ref uint elementsRead, uint interval)
		{
			// Raw twin of the full physical form; only the final false differs.
			return MultiReadValueDouble(channel, ref valueArray, arrayElements, ref elementsRead, interval, false);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadRawValueDouble(Vector::Mdf4LibDotNet::IChannel^,unsigned int)
		/// </summary>
		public double[] MultiReadRawValueDouble(IChannel channel, uint arrayElements)
		{
			// Raw variant of the allocating read, with an interval of 1, a discarded count and the
			// error code ignored.
			double[] valueArray;
			uint elementsRead = 0;
			valueArray = null;
			MultiReadValueDouble(channel, ref valueArray, arrayElements, ref elementsRead, 1, false);
			return valueArray;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadRawValueDouble(Vector::Mdf4LibDotNet::IChannel ,array<System::Double>^ &,unsigned int )
		/// </summary>
		public ErrorCode MultiReadRawValueDouble(IChannel channel, ref double[] valueArray, uint arrayElements)
		{
			// Raw variant that fills the caller's array by ref with an interval of 1 and returns
			// only the status.
			uint elementsRead = 0;
			return MultiReadValueDouble(channel, ref valueArray, arrayElements, ref elementsRead, 1, false);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadPhysValueString(Vector::Mdf4LibDotNet::IChannel^,array<System::String^>^&,unsigned int,unsigned int,array<unsigned int>^&,unsigned int&,unsigned int)
		/// </summary>
		public ErrorCode MultiReadPhysValueString(IChannel channel, ref string[] stringArray, uint arrayElements,
												uint stringSize, ref uint[] dataSizeArray,
												ref uint elementsRead, uint interval)
		{
			// Routes the physical string read through MultiReadValueStringIntern, passing the
			// caller's stringSize, size array, count and interval unchanged.
			return MultiReadValueStringIntern(channel, ref stringArray, arrayElements, stringSize,
				ref dataSizeArray, ref elementsRead, interval, true);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadPhysValueString(Vector::Mdf4LibDotNet::IChannel^,array<System::String^>^&,unsigned int)
		/// </summary>
		public ErrorCode MultiReadPhysValueString(IChannel channel, ref string[] stringArray, uint arrayElements)
		{
			// The per-element size array is a local starting at null, so any sizes the helper
			// writes are lost when this method returns.
			uint[] dataSizeArray;
			uint elementsRead = 0;
			dataSizeArray = null;
			// Passes 0 as stringSize and 1 as interval; how a size of 0 is treated is decided
			// inside MultiReadValueStringIntern.
			return MultiReadValueStringIntern(channel, ref stringArray, arrayElements,
										0, ref dataSizeArray, ref elementsRead, 1, true);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadPhysValueString(Vector::Mdf4LibDotNet::IChannel^,unsigned int)
		/// </summary>
		public string[] MultiReadPhysValueString(IChannel channel, uint arrayElements)
		{
			// Both stringArray and dataSizeArray start null, so the result is whatever array the
			// helper assigns; the status it returns is ignored.
			string[] stringArray;
			uint[] dataSizeArray;
			uint elementsRead = 0;
			stringArray = null;
			dataSizeArray = null;
			MultiReadValueStringIntern(channel, ref stringArray, arrayElements, 0,
					ref dataSizeArray, ref elementsRead, 1, true);
			return stringArray;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadRawValueString(Vector::Mdf4LibDotNet::IChannel^,array<System::String^>^&,unsigned int,unsigned int,array<unsigned int>^&,unsigned int&,unsigned int)
		/// </summary>
		public ErrorCode MultiReadRawValueString(IChannel channel, ref string[] stringArray, uint arrayElements,
												uint stringSize, ref uint[] dataSizeArray,
												ref uint elementsRead, uint interval)
		{
			// The full raw string read, identical to the physical one except for the final false.
			return MultiReadValueStringIntern(channel, ref stringArray, arrayElements, stringSize
							, ref dataSizeArray, ref elementsRead, interval, false);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadRawValueString(Vector::Mdf4LibDotNet::IChannel^,unsigned int)
		/// </summary>
		public string[] MultiReadRawValueString(IChannel channel, uint arrayElements)
			{
			// Raw allocating string read with a string size of 0 and an interval of 1; the sizes,
			// count and status are dropped.
			string[] stringArray;
			uint[] dataSizeArray;
			uint elementsRead = 0;
			stringArray = null;
			dataSizeArray = null;
				MultiReadValueStringIntern(channel, ref stringArray, arrayElements, 0,
					ref dataSizeArray, ref elementsRead, 1, false);
				return stringArray;
			}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadRawValueString(Vector::Mdf4LibDotNet::IChannel^,array<System::String^>^&,unsigned int)
		/// </summary>
		public ErrorCode MultiReadRawValueString(IChannel channel, ref string[] stringArray,
			uint arrayElements)
		{
			// Fills the caller's stringArray by ref with raw strings; only the ErrorCode reaches
			// the caller.
			uint[] dataSizeArray;
			uint elementsRead = 0;
			dataSizeArray = null;
			return MultiReadValueStringIntern(channel, ref stringArray, arrayElements, 0,
				ref dataSizeArray, ref elementsRead, 1, false);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadRawValueInt64()
		/// </summary>
		public long[] MultiReadRawValueInt64(IChannel channel, uint arrayElements)
		{
			// Allocating Int64 read: valueArray starts null and the returned status is ignored, so
			// a failed read can show up only as a null or partly filled array.
			long[] valueArray;
			uint elementsRead = 0;
			valueArray = null;
			MultiReadRawValueInt64(channel, ref valueArray, arrayElements, ref elementsRead, 1);
			return valueArray;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadRawValueInt64
		/// </summary>
		public ErrorCode MultiReadRawValueInt64(IChannel channel, ref long[] valueArray, uint arrayElements)
		{
			// Caller-supplied array form with an interval of 1; the element count stays local.
			uint elementsRead = 0;
			return MultiReadRawValueInt64(channel, ref valueArray, arrayElements, ref elementsRead, 1);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadRawValueByteArray(Vector::Mdf4LibDotNet::IChannel^,unsigned int)
		/// </summary>
		public byte[][] MultiReadRawValueByteArray(IChannel channel, uint arrayElements)
		{
			// bufferArray and dataSizeArray both start null, so the caller receives only the outer
			// array the full overload assigns.
			byte[][] bufferArray;
			uint[] dataSizeArray;
			uint elementsRead = 0;
			dataSizeArray = null;
			bufferArray = null;
			// Passes 0 for the per-element size argument and 1 for the interval, the same defaults
			// as the string reads.
			MultiReadRawValueByteArray(channel, ref bufferArray, arrayElements, 0, ref dataSizeArray, ref elementsRead, 1);
			return bufferArray;
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadRawValueByteArray(Vector::Mdf4LibDotNet::IChannel^,array<array<System::Byte>^>^&,unsigned int)
		/// </summary>
		public ErrorCode MultiReadRawValueByteArray(IChannel channel, ref byte[][] bufferArray, uint arrayElements)
		{
			// Keeps the caller's bufferArray by ref and returns the status, but the per-element
			// sizes and the count are discarded.
			uint[] dataSizeArray;
			uint elementsRead = 0;
			dataSizeArray = null;
			return MultiReadRawValueByteArray(channel, ref bufferArray, arrayElements, 0,
				ref dataSizeArray, ref elementsRead, 1);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadRawValueByteArrayIntoStream(Vector::Mdf4LibDotNet::IChannel^,array<System::Byte>^&,unsigned int,unsigned int)
		/// </summary>
		public ErrorCode MultiReadRawValueByteArrayIntoStream(IChannel channel,
														ref byte[] byteStream, uint streamLength,
														uint maxElementsToRead)
		{
			// The per-element sizes and the count are local, so only byteStream and the returned
			// status reach the caller.
			uint[] dataSizeArray;
			uint elementsRead = 0;
			dataSizeArray = null;
			// The final argument here is 0, where the other short forms in this class pass 1.
			return MultiReadRawValueByteArrayIntoStream(channel, ref byteStream, streamLength,
				maxElementsToRead, ref dataSizeArray, ref elementsRead, 0);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadTimeNsAndPhysValueDouble(Vector::Mdf4LibDotNet::IChannel^,array<System::Int64>^&,array<System::Double>^&,unsigned int,unsigned int&,unsigned int)
		/// </summary>
		public ErrorCode MultiReadTimeNsAndPhysValueDouble(IChannel channel,
														ref long[] timeStampArrayNs,
														ref double[] valueArray,
														uint arrayElements,
														ref uint elementsRead, uint interval)
		{
			// Timestamps and physical values are read together through one helper, so both arrays
			// correspond to the same read.
			return MultiReadTimeNsAndValueDouble(channel, ref timeStampArrayNs, ref valueArray,
				arrayElements, ref elementsRead, interval, true);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadTimeNsAndPhysValueDouble(Vector::Mdf4LibDotNet::IChannel^,array<System::Int64>^ &,array<System::Double>^ &,unsigned int)
		/// </summary>
		public ErrorCode MultiReadTimeNsAndPhysValueDouble(IChannel channel,
														ref long[] timeStampArrayNs,
														ref double[] valueArray,
														uint arrayElements)
		{
			// Interval fixed at 1 and count hidden; both arrays are passed by ref, so the caller's
			// arrays may be replaced.
			uint elementsRead = 0;
			return MultiReadTimeNsAndValueDouble(channel, ref timeStampArrayNs, ref valueArray,
				arrayElements, ref elementsRead, 1, true);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadTimeNsAndRawValueDouble(Vector::Mdf4LibDotNet::IChannel^,array<System::Int64>^&,array<System::Double>^&,unsigned int,unsigned int&,unsigned int)
		/// </summary>
		public ErrorCode MultiReadTimeNsAndRawValueDouble(IChannel channel,
														ref long[] timeStampArrayNs,
														ref double[] valueArray,
														uint arrayElements,
														ref uint elementsRead, uint interval)
		{
			// Raw counterpart of the paired time and value read, selected by the final false.
			return MultiReadTimeNsAndValueDouble(channel, ref timeStampArrayNs, ref valueArray,
				arrayElements, ref elementsRead, interval, false);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadTimeNsAndRawValueDouble(Vector::Mdf4LibDotNet::IChannel^,array<System::Int64>^ &,array<System::Double>^ &,unsigned int)
		/// </summary>
		public ErrorCode MultiReadTimeNsAndRawValueDouble(IChannel channel,
														ref long[] timeStampArrayNs,
														ref double[] valueArray,
														uint arrayElements)
		{
			// Raw paired read with an interval of 1; only the status is returned.
			uint elementsRead = 0;
			return MultiReadTimeNsAndValueDouble(channel, ref timeStampArrayNs, ref valueArray,
				arrayElements, ref elementsRead, 1, false);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadTimeNsAndRawValueInt64(Vector::Mdf4LibDotNet::IChannel^,array<System::Int64>^ &,array<System::Int64>^ &,unsigned int)
		/// </summary>
		public ErrorCode MultiReadTimeNsAndRawValueInt64(IChannel channel,
														ref long[] timeStampArrayNs,
														ref long[] valueArray,
														uint arrayElements)
		{
			// Int64 raw paired read, forwarding to its own full overload rather than to a shared
			// helper, with an interval of 1.
			uint elementsRead = 0;
			return MultiReadTimeNsAndRawValueInt64(channel, ref timeStampArrayNs, ref valueArray,
				arrayElements, ref elementsRead, 1);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadTimeNsAndPhysValueString(Vector::Mdf4LibDotNet::IChannel^,array<System::Int64>^&,array<System::String^>^&,unsigned int,unsigned int,array<unsigned int>^&,unsigned int&,unsigned int)
		/// </summary>
		public ErrorCode MultiReadTimeNsAndPhysValueString(IChannel channel,
														ref long[] timeStampArrayNs,
														ref string[] stringArray,
														uint arrayElements,
														uint stringSize,
														ref uint[] dataSizeArray,
														ref uint elementsRead, uint interval)
		{
			// Full physical string read with timestamps; every size, count and interval argument
			// is forwarded unchanged.
			return MultiReadTimeNsAndValueString(channel, ref timeStampArrayNs, ref stringArray,
				arrayElements, stringSize, ref dataSizeArray, ref elementsRead, interval, true);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadTimeNsAndPhysValueString(Vector::Mdf4LibDotNet::IChannel^,array<System::Int64>^ &,array<System::String^>^ &,unsigned int)
		/// </summary>
		public ErrorCode MultiReadTimeNsAndPhysValueString(IChannel channel,
														ref long[] timeStampArrayNs,
														ref string[] stringArray,
														uint arrayElements)
		{
			// The size array is local and null, so per-string sizes are dropped; a string size of
			// 0 and an interval of 1 are passed.
			uint[] dataSizeArray;
			uint elementsRead = 0;
			dataSizeArray = null;
			return MultiReadTimeNsAndValueString(channel, ref timeStampArrayNs, ref stringArray,
				arrayElements, 0, ref dataSizeArray, ref elementsRead, 1, true);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadTimeNsAndRawValueString(Vector::Mdf4LibDotNet::IChannel^,array<System::Int64>^ &,array<System::String^>^ &,unsigned int,unsigned int,array<unsigned int>^&,unsigned int&,unsigned int)
		/// </summary>
		public ErrorCode MultiReadTimeNsAndRawValueString(IChannel channel,
														ref long[] timeStampArrayNs,
														ref string[] stringArray,
														uint arrayElements,
														uint stringSize,
														ref uint[] dataSizeArray,
														ref uint elementsRead, uint interval)
		{
			// Raw variant of the full timestamped string read, differing only in the final false.
			return MultiReadTimeNsAndValueString(channel, ref timeStampArrayNs, ref stringArray,
				arrayElements, stringSize, ref dataSizeArray, ref elementsRead, interval, false);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadTimeNsAndRawValueString(Vector::Mdf4LibDotNet::IChannel^,array<System::Int64>^ &,array<System::String^>^ &,unsigned int)
		/// </summary>
		public ErrorCode MultiReadTimeNsAndRawValueString(IChannel channel,
														ref long[] timeStampArrayNs,
														ref string[] stringArray,
														uint arrayElements)
		{
			// Raw timestamped string read with the same defaults as its physical twin.
			uint[] dataSizeArray;
			uint elementsRead = 0;
			dataSizeArray = null;
			return MultiReadTimeNsAndValueString(channel, ref timeStampArrayNs, ref stringArray,
				arrayElements, 0, ref dataSizeArray, ref elementsRead, 1, false);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadTimeNsAndRawValueByteArray(Vector::Mdf4LibDotNet::IChannel^,array<System::Int64>^ &,array<array<System::Byte>^>^ &,unsigned int)
		/// </summary>
		public ErrorCode MultiReadTimeNsAndRawValueByteArray(IChannel channel,
														ref long[] timeStampArrayNs,
														ref byte[][] bufferArray,
														uint arrayElements)
		{
			// Timestamped byte-array read with a size of 0 and an interval of 1; the per-buffer
			// sizes and the count are discarded.
			uint[] dataSizeArray;
			uint elementsRead = 0;
			dataSizeArray = null;
			return MultiReadTimeNsAndRawValueByteArray(channel, ref timeStampArrayNs, ref bufferArray,
				arrayElements, 0, ref dataSizeArray, ref elementsRead, 1);
		}

		/// <summary>
		/// @copydoc Vector::Mdf4LibDotNet::IDataPointer::MultiReadPhysValueDoubleOfMultipleChannels(array<Vector::Mdf4LibDotNet::IChannel^>^,array<System::Int64>^ &,array<array<System::Double>^>^ &,unsigned int)
		/// </summary>
		public ErrorCode MultiReadPhysValueDoubleOfMultipleChannels(IChannel[] channels,
			ref long[] timeStampArrayNs,
			ref double[][] valueArrays,
			uint arrayElements)
		{
			// Reads several channels against one shared timestamp array, with an interval of 1;
			// valueArrays is jagged, holding one inner array per channel.
			uint elementsRead = 0;
			return MultiReadPhysValueDoubleOfMultipleChannels(channels,
				ref timeStampArrayNs, ref valueArrays, arrayElements, ref elementsRead, 1);
		}

		/// <summary>
		/// Calls Dispose(true) before GC.SuppressFinalize, so that finalization is suppressed only
		/// after the dispose logic has returned without throwing.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
