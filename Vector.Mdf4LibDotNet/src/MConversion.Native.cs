/*
 * Reads a native value conversion through m_pInterface. Scalar properties and related objects are
 * forwarded directly, while lookup tables are fetched whole from native as TableEntry arrays and
 * reshaped in managed code. The typed table getters differ only in which table they pick and which
 * TableEntry fields their lambda copies, and all of them go through the generic GetTableEntries,
 * which slices by start index and count. Unlike the ref ErrorCode methods, the table and
 * default-value getters return their ErrorCode and deliver data through a ref parameter. Once
 * Dispose clears the pointer, every public method takes its closed branch.
 */
using System;
using System.Linq;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MConversion: each reports eAlreadyClosed once the native IConversion is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MConversion
    {
        public unsafe string GetName(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetName(ref errorCode);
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

        public unsafe IConversion GetInverse(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetInverse(ref errorCode));
        }

        public unsafe IUnit GetUnit(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetUnit(ref errorCode));
        }

        /// <summary>
        /// Zero on the closed path is also a valid precision, so only errorCode tells the two
        /// apart.
        /// </summary>
        public unsafe byte GetPrecision(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetPrecision(ref errorCode);
        }

        public unsafe IFile GetFile(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pInterface->GetFile(ref errorCode));
        }

        public unsafe bool IsPartialConversion(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return false;
            }
            return m_pInterface->IsPartialConversion(ref errorCode);
        }

        /// <summary>
        /// The native int is cast to ConversionType unchecked. The closed branch returns the enum's
        /// zero value, which only errorCode distinguishes from a real answer.
        /// </summary>
        public unsafe ConversionType GetStatusStringTableType(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return default(ConversionType);
            }
            return (ConversionType)m_pInterface->GetStatusStringTableType(ref errorCode);
        }

        public unsafe uint GetParameterCount(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetParameterCount(ref errorCode);
        }

        /// <summary>
        /// Returns the whole parameter array in one call, whereas GetParameterValue fetches a
        /// single entry by index and GetParameterCount gives their number.
        /// </summary>
        public unsafe double[] GetParameterValues(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetParameterValues(ref errorCode);
        }

        /// <summary>
        /// The index goes to native unchecked. A closed conversion yields 0, indistinguishable from
        /// a real zero parameter except by errorCode.
        /// </summary>
        public unsafe double GetParameterValue(uint index, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetParameterValue(index, ref errorCode);
        }

        public unsafe string GetFormulaText(SyntaxVersion syntaxVersion, ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return m_pInterface->GetFormulaText((int)syntaxVersion, ref errorCode);
        }

        public unsafe uint GetTableEntryCount(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetTableEntryCount(ref errorCode);
        }

        public unsafe uint GetStatusStringTableEntryCount(ref ErrorCode errorCode)
        {
            if (m_pInterface == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return 0;
            }
            return m_pInterface->GetStatusStringTableEntryCount(ref errorCode);
        }

        /// <summary>
        /// This private helper has no error code: it returns null when closed, else the whole
        /// native table, or the status-string table when statusTable is true. Public callers test
        /// m_pInterface first, so they never get the closed null from here.
        /// </summary>
        private unsafe MDF4Lib.TableEntry[] GetTableEntries(bool statusTable)
        {
            if (m_pInterface == null)
            {
                return null;
            }
            return m_pInterface->GetTableEntries(statusTable);
        }

        /// <summary>
        /// Returns null both when closed and when the native call gives null. The default-value
        /// getters rule out the closed case first, so any null they see is read as eNotFound.
        /// </summary>
        private unsafe MDF4Lib.TableEntry GetTableDefault()
        {
            if (m_pInterface == null)
            {
                return null;
            }
            return m_pInterface->GetTableDefault();
        }

        /// <summary>
        /// Each typed getter passes false for the main table and a lambda naming the TableEntry
        /// fields its record needs. For single-value keys Min serves as the key and Max is ignored.
        /// </summary>
        public ErrorCode GetTableEntriesValue2Value(ref Value2Value[] array, uint arrayElements, uint startIndex)
        {
            return GetTableEntries(ref array, arrayElements, startIndex, false, e => new Value2Value(e.Min, e.Value));
        }

        public ErrorCode GetTableEntriesValueRange2Value(ref ValueRange2Value[] array, uint arrayElements, uint startIndex)
        {
            return GetTableEntries(ref array, arrayElements, startIndex, false, e => new ValueRange2Value(e.Min, e.Max, e.Value));
        }

        public ErrorCode GetTableEntriesText2Value(ref Text2Value[] array, uint arrayElements, uint startIndex)
        {
            // Text keys come from Key, whereas the numeric forms take their key from Min and, for
            // ranges, Max.
            return GetTableEntries(ref array, arrayElements, startIndex, false, e => new Text2Value(e.Key, e.Value));
        }

        public ErrorCode GetTableEntriesText2Text(ref Text2Text[] array, uint arrayElements, uint startIndex)
        {
            return GetTableEntries(ref array, arrayElements, startIndex, false, e => new Text2Text(e.Key, e.Text));
        }

        public ErrorCode GetTableEntriesValue2Text(ref Value2Text[] array, uint arrayElements, uint startIndex)
        {
            return GetTableEntries(ref array, arrayElements, startIndex, false, e => new Value2Text(e.Min, e.Text));
        }

        public ErrorCode GetTableEntriesValueRange2Text(ref ValueRange2Text[] array, uint arrayElements, uint startIndex)
        {
            return GetTableEntries(ref array, arrayElements, startIndex, false, e => new ValueRange2Text(e.Min, e.Max, e.Text));
        }

        /// <summary>
        /// Here the result side is built by Native.ToTextOrConversion from the whole entry instead
        /// of copying Text or Value.
        /// </summary>
        public ErrorCode GetTableEntriesValue2TextOrConversion(ref Value2TextOrConversion[] array, uint arrayElements, uint startIndex)
        {
            return GetTableEntries(ref array, arrayElements, startIndex, false, e => new Value2TextOrConversion(e.Min, Native.ToTextOrConversion(e)));
        }

        public ErrorCode GetTableEntriesValueRange2TextOrConversion(ref ValueRange2TextOrConversion[] array, uint arrayElements, uint startIndex)
        {
            return GetTableEntries(ref array, arrayElements, startIndex, false, e => new ValueRange2TextOrConversion(e.Min, e.Max, Native.ToTextOrConversion(e)));
        }

        /// <summary>
        /// The status-string forms pass true, reading the separate status table with the same
        /// slicing and the same field choice as their main-table counterparts.
        /// </summary>
        public ErrorCode GetStatusStringTableEntriesValue2Text(ref Value2Text[] array, uint arrayElements, uint startIndex)
        {
            return GetTableEntries(ref array, arrayElements, startIndex, true, e => new Value2Text(e.Min, e.Text));
        }

        public ErrorCode GetStatusStringTableEntriesValueRange2Text(ref ValueRange2Text[] array, uint arrayElements, uint startIndex)
        {
            return GetTableEntries(ref array, arrayElements, startIndex, true, e => new ValueRange2Text(e.Min, e.Max, e.Text));
        }

        /// <summary>
        /// Copies at most arrayElements table entries from startIndex on into a new array.
        /// </summary>
        private unsafe ErrorCode GetTableEntries<T>(ref T[] array, uint arrayElements, uint startIndex, bool statusTable, Func<MDF4Lib.TableEntry, T> convert)
        {
            // Checked before fetching, so the helper's closed null never reaches entries.Length
            // below.
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            MDF4Lib.TableEntry[] entries = GetTableEntries(statusTable);
            // A startIndex equal to the entry count passes and yields an empty array with
            // eSuccess; only a start past the end fails, leaving array unchanged. With 5 entries,
            // startIndex 5 gives an empty array and 6 gives eIndexOutOfRange.
            if (startIndex > entries.Length)
            {
                return ErrorCode.eIndexOutOfRange;
            }
            // The caller's array is replaced, not filled, so its earlier length does not matter
            // and arrayElements alone caps the copy. With 5 entries, startIndex 3 and
            // arrayElements 10, Skip(3).Take(10) keeps entries 3 and 4, so array gets length 2.
            array = entries.Skip((int)startIndex).Take((int)arrayElements).Select(convert).ToArray();
            return ErrorCode.eSuccess;
        }

        public unsafe ErrorCode GetTableDefaultValueDouble(ref double value)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            // Fetched only after the closed check, so a null here means no default exists, and
            // value is left as the caller passed it.
            MDF4Lib.TableEntry entry = GetTableDefault();
            if (entry == null)
            {
                return ErrorCode.eNotFound;
            }
            // Only the numeric Value is copied. Text or conversion defaults need
            // GetTableDefaultValueTextOrConversion.
            value = entry.Value;
            return ErrorCode.eSuccess;
        }

        public unsafe ErrorCode GetTableDefaultValueTextOrConversion(ref TextOrConversion value)
        {
            if (m_pInterface == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            MDF4Lib.TableEntry entry = GetTableDefault();
            if (entry == null)
            {
                return ErrorCode.eNotFound;
            }
            // Same lookup and failure cases as the double form, but the whole entry goes through
            // Native.ToTextOrConversion instead of copying a single field.
            value = Native.ToTextOrConversion(entry);
            return ErrorCode.eSuccess;
        }

        /// <summary>
        /// Releases the native object, also from the finalizer; the wrapper reports eAlreadyClosed
        /// afterwards.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            // The null test keeps a repeated Dispose from releasing twice, and clearing the field
            // afterwards sends every public method to its closed branch.
            if (m_pInterface != null)
            {
                MDF4Lib.Native.Release(m_pInterface);
                m_pInterface = null;
            }
        }
    }
}
