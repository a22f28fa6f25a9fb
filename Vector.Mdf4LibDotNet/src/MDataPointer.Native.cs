/*
 * Reads channel values and invalidation bits through a native data pointer, either one sample at a
 * time or in blocks. Every member first checks m_pInterface. Each IChannel is turned into its
 * native pointer with Native.Ptr over channel?.GetPtr(), and the caller's ref buffers and counters
 * go straight to the native call. Single-value getters report errors through a ref errorCode,
 * while reads return the native result cast to ErrorCode. The private forms add a bool physical,
 * forwarded as the last native argument, and Dispose(bool) releases and clears the pointer.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MDataPointer: each reports eAlreadyClosed once the native IDataPointer is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MDataPointer
    {
        /// <summary>
        /// False is returned when closed, and false is also an ordinary bit state, so only
        /// errorCode tells the two cases apart.
        /// </summary>
        public unsafe bool GetInvalBitState(IChannel channel, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return false;
            }
            // Because of channel?.GetPtr(), a null channel reaches Native.Ptr as null instead of
            // throwing here.
            return m_pInterface->GetInvalBitState(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref errorCode);
        }

        /// <summary>
        /// When closed, eAlreadyClosed is returned before the native call, so stateArray and
        /// elementsRead keep whatever the caller passed in. Check the return value before reading
        /// them.
        /// </summary>
        public unsafe ErrorCode MultiReadInvalBitState(IChannel channel, ref bool[] stateArray, uint arrayElements, ref uint elementsRead, uint interval)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->MultiReadInvalBitState(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref stateArray, arrayElements, ref elementsRead, interval);
        }

        public unsafe ZipType GetZipType(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                // default(ZipType) is the enum's zero value, so errorCode, not the returned
                // ZipType, shows that the wrapper was closed.
                return default(ZipType);
            }
            return (ZipType)m_pInterface->GetZipType(ref errorCode);
        }

        /// <summary>
        /// The Read methods fill value and isValid through ref. On the closed path neither is
        /// written, so both keep their previous contents.
        /// </summary>
        public unsafe ErrorCode ReadPhysValueDouble(IChannel channel, ref double value, ref bool isValid)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->ReadPhysValueDouble(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref value, ref isValid);
        }

        public unsafe ErrorCode ReadRawValueDouble(IChannel channel, ref double value, ref bool isValid)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->ReadRawValueDouble(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref value, ref isValid);
        }

        public unsafe ErrorCode ReadRawValueInt64(IChannel channel, ref long value, ref bool isValid)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->ReadRawValueInt64(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref value, ref isValid);
        }

        /// <summary>
        /// readSize and the ref actualSize go with byteArray, but the wrapper does not compare them
        /// with byteArray.Length and passes all three on unchanged.
        /// </summary>
        public unsafe ErrorCode ReadRawValueByteArray(IChannel channel, ref byte[] byteArray, uint readSize, ref uint actualSize, ref bool isValid)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->ReadRawValueByteArray(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref byteArray, readSize, ref actualSize, ref isValid);
        }

        public unsafe ErrorCode MultiReadRawValueInt64(IChannel channel, ref long[] valueArray, uint arrayElements, ref uint elementsRead, uint interval)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->MultiReadRawValueInt64(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref valueArray, arrayElements, ref elementsRead, interval);
        }

        /// <summary>
        /// arrayElements, bufferSize, dataSizeArray and elementsRead go to the native call
        /// untouched. The wrapper neither allocates bufferArray nor checks its shape against these
        /// counts.
        /// </summary>
        public unsafe ErrorCode MultiReadRawValueByteArray(IChannel channel, ref byte[][] bufferArray, uint arrayElements, uint bufferSize, ref uint[] dataSizeArray, ref uint elementsRead, uint interval)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->MultiReadRawValueByteArray(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref bufferArray, arrayElements, bufferSize, ref dataSizeArray, ref elementsRead, interval);
        }

        /// <summary>
        /// This follows the same unchecked hand-off as the jagged-array form, but uses one flat
        /// byteStream with streamLength and maxElementsToRead in place of bufferArray and
        /// bufferSize.
        /// </summary>
        public unsafe ErrorCode MultiReadRawValueByteArrayIntoStream(IChannel channel, ref byte[] byteStream, uint streamLength, uint maxElementsToRead, ref uint[] dataSizeArray, ref uint elementsRead, uint interval)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->MultiReadRawValueByteArrayIntoStream(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref byteStream, streamLength, maxElementsToRead, ref dataSizeArray, ref elementsRead, interval);
        }

        /// <summary>
        /// The timestamp array and the value array are both passed by ref next to a single
        /// arrayElements count that the wrapper does not compare with either length.
        /// </summary>
        public unsafe ErrorCode MultiReadTimeNsAndRawValueInt64(IChannel channel, ref long[] timeStampArrayNs, ref long[] valueArray, uint arrayElements, ref uint elementsRead, uint interval)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->MultiReadTimeNsAndRawValueInt64(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref timeStampArrayNs, ref valueArray, arrayElements, ref elementsRead, interval);
        }

        public unsafe ErrorCode MultiReadTimeNsAndRawValueByteArray(IChannel channel, ref long[] timeStampArrayNs, ref byte[][] bufferArray, uint arrayElements, uint bufferSize, ref uint[] dataSizeArray, ref uint elementsRead, uint interval)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->MultiReadTimeNsAndRawValueByteArray(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref timeStampArrayNs, ref bufferArray, arrayElements, bufferSize, ref dataSizeArray, ref elementsRead, interval);
        }

        /// <summary>
        /// Unlike the other members, the channels are converted without ?. or Native.Ptr. On an
        /// open wrapper, a null channels array makes Array.ConvertAll throw ArgumentNullException,
        /// and a null element throws NullReferenceException inside the lambda, both before the
        /// native call.
        /// </summary>
        public unsafe ErrorCode MultiReadPhysValueDoubleOfMultipleChannels(IChannel[] channels, ref long[] timeStampArrayNs, ref double[][] valueArrays, uint arrayElements, ref uint elementsRead, uint interval)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            // Array.ConvertAll builds a new array of the raw GetPtr() results in the same order as
            // channels.
            return (ErrorCode)m_pInterface->MultiReadPhysValueDoubleOfMultipleChannels(Array.ConvertAll(channels, c => c.GetPtr()), ref timeStampArrayNs, ref valueArrays, arrayElements, ref elementsRead, interval);
        }

        /// <summary>
        /// The private helpers from here on keep the same closed check and ref hand-off as the
        /// public reads and add only the physical flag.
        /// </summary>
        private unsafe ErrorCode ReadValueString(IChannel channel, ref string stringBuffer, uint readSize, ref uint actualSize, ref bool isValid, bool physical)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            // stringBuffer is passed by ref along with readSize and actualSize, so the native call
            // receives the caller's variable itself rather than a copy of the string.
            return (ErrorCode)m_pInterface->ReadValueString(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref stringBuffer, readSize, ref actualSize, ref isValid, physical);
        }

        private unsafe ErrorCode MultiReadValueDouble(IChannel channel, ref double[] valueArray, uint arrayElements, ref uint elementsRead, uint interval, bool physical)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->MultiReadValueDouble(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref valueArray, arrayElements, ref elementsRead, interval, physical);
        }

        /// <summary>
        /// Per-element sizes come back through dataSizeArray. stringSize and arrayElements are not
        /// checked against stringArray here.
        /// </summary>
        private unsafe ErrorCode MultiReadValueStringIntern(IChannel channel, ref string[] stringArray, uint arrayElements, uint stringSize, ref uint[] dataSizeArray, ref uint elementsRead, uint interval, bool physical)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->MultiReadValueStringIntern(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref stringArray, arrayElements, stringSize, ref dataSizeArray, ref elementsRead, interval, physical);
        }

        private unsafe ErrorCode MultiReadTimeNsAndValueDouble(IChannel channel, ref long[] timeStampArrayNs, ref double[] valueArray, uint arrayElements, ref uint elementsRead, uint interval, bool physical)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->MultiReadTimeNsAndValueDouble(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref timeStampArrayNs, ref valueArray, arrayElements, ref elementsRead, interval, physical);
        }

        private unsafe ErrorCode MultiReadTimeNsAndValueString(IChannel channel, ref long[] timeStampArrayNs, ref string[] stringArray, uint arrayElements, uint stringSize, ref uint[] dataSizeArray, ref uint elementsRead, uint interval, bool physical)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pInterface->MultiReadTimeNsAndValueString(Native.Ptr<MDF4Lib.IChannel>(channel?.GetPtr()), ref timeStampArrayNs, ref stringArray, arrayElements, stringSize, ref dataSizeArray, ref elementsRead, interval, physical);
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            // Once released, the pointer is cleared, so every member above takes its closed branch
            // and a second Dispose skips Release.
            if (m_pInterface != null)
            {
                MDF4Lib.Native.Release(m_pInterface);
                m_pInterface = null;
            }
        }
    }
}
