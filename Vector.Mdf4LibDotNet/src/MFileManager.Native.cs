/*
 * Forwards file operations (opening, creating, sorting, finalizing and validating) and library
 * queries to the native file manager in m_pFileManager. It also tracks log sink registrations in
 * m_LogSinks, which maps each managed sink to the IntPtr token the native side returned.
 * RegisterLogSink and UnregisterLogSink keep that map and the native registrations in step, and
 * CleanUp drops every registration before releasing the manager. After that, each member takes its
 * closed branch.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    /// <summary>
    /// The long forms of MFileManager: each reports eAlreadyClosed once the native IFileManager is released,
    /// else calls it and wraps what it returns.
    /// </summary>
    unsafe partial class MFileManager
    {
        /// <summary>
        /// mode crosses as an int, and the returned native file goes through Native.Wrap like every
        /// other object result here.
        /// </summary>
        public unsafe IFile OpenFile(string filePath, ref ErrorCode errorCode, OpenFileMode mode, bool allowMultiThreading)
        {
            if (m_pFileManager == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pFileManager->OpenFile(filePath, ref errorCode, (int)mode, allowMultiThreading));
        }

        public unsafe ErrorCode SortFile(string srcFilePath, string dstFilePath, uint flags, IProgressCallback progressCallback)
        {
            if (m_pFileManager == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pFileManager->SortFile(srcFilePath, dstFilePath, flags, progressCallback);
        }

        /// <summary>
        /// With no error code to set, a closed manager returns null and leaves the three version
        /// bytes as the caller passed them, so the null string is the only sign of closure.
        /// </summary>
        public unsafe string GetLibraryVersion(ref byte majorVersion, ref byte minorVersion, ref byte revision)
        {
            if (m_pFileManager == null)
            {
                return null;
            }
            return m_pFileManager->GetLibraryVersion(ref majorVersion, ref minorVersion, ref revision);
        }

        public unsafe string GetInterfaceVersion(ref byte majorVersion, ref byte minorVersion, ref byte revision)
        {
            if (m_pFileManager == null)
            {
                return null;
            }
            return m_pFileManager->GetInterfaceVersion(ref majorVersion, ref minorVersion, ref revision);
        }

        /// <summary>
        /// A closed manager answers 0 and reports no error.
        /// </summary>
        public unsafe ushort GetMaxSupportedMdfVersion(byte majorVersion)
        {
            if (m_pFileManager == null)
            {
                return 0;
            }
            return m_pFileManager->GetMaxSupportedMdfVersion(majorVersion);
        }

        public unsafe ErrorCode LogMessage(LogSinkLevel logLevel, string message)
        {
            if (m_pFileManager == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pFileManager->LogMessage((int)logLevel, message);
        }

        /// <summary>
        /// When closed, default(LicenseLevel) gives the enum's zero value, with no error code.
        /// </summary>
        public unsafe LicenseLevel GetLicenseLevel()
        {
            if (m_pFileManager == null)
            {
                return default(LicenseLevel);
            }
            return (LicenseLevel)m_pFileManager->GetLicenseLevel();
        }

        public unsafe string GetCustomerName()
        {
            if (m_pFileManager == null)
            {
                return null;
            }
            return m_pFileManager->GetCustomerName();
        }

        public unsafe string GetSerialNumber()
        {
            if (m_pFileManager == null)
            {
                return null;
            }
            return m_pFileManager->GetSerialNumber();
        }

        public unsafe IFile CreateFile(string filePath, ushort mdfVersion, ref ErrorCode errorCode, uint flags, bool allowMultiThreading, string progId)
        {
            if (m_pFileManager == null)
            {
                errorCode = ErrorCode.eAlreadyClosed;
                return null;
            }
            return Native.Wrap(m_pFileManager->CreateFile(filePath, mdfVersion, ref errorCode, flags, allowMultiThreading, progId));
        }

        public unsafe ErrorCode FinalizeFile(string srcFilePath, string dstFilePath, uint flags, IProgressCallback progressCallback)
        {
            if (m_pFileManager == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pFileManager->FinalizeFile(srcFilePath, dstFilePath, flags, progressCallback);
        }

        public unsafe ErrorCode ValidateFile(string filePath, uint flags, IValidateFileCallback validateFileCallback, IProgressCallback progressCallback)
        {
            if (m_pFileManager == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            return (ErrorCode)m_pFileManager->ValidateFile(filePath, flags, validateFileCallback, progressCallback);
        }

        /// <summary>
        /// The sink receives the library's messages at minimumLevel and above; registering it again
        /// replaces its level.
        /// </summary>
        public unsafe ErrorCode RegisterLogSink(ILogSink logSink, LogSinkLevel minimumLevel)
        {
            if (m_pFileManager == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            // Removing any earlier registration first keeps at most one native registration per
            // sink, so calling again with a new level replaces the old token; the eNotFound
            // returned for a sink not yet registered is ignored.
            UnregisterLogSink(logSink);
            // The token is kept because UnregisterLogSink needs it to undo this registration.
            // eSuccess is returned once the manager is open, whatever token comes back.
            m_LogSinks[logSink] = m_pFileManager->RegisterLogSink(logSink, (int)minimumLevel);
            return ErrorCode.eSuccess;
        }

        public unsafe ErrorCode UnregisterLogSink(ILogSink logSink)
        {
            if (m_pFileManager == null)
            {
                return ErrorCode.eAlreadyClosed;
            }
            IntPtr token;
            // Only sinks registered through this object have tokens, so an unknown sink gets
            // eNotFound without any native call.
            if (!m_LogSinks.TryGetValue(logSink, out token))
            {
                return ErrorCode.eNotFound;
            }
            m_pFileManager->UnregisterLogSink(token);
            m_LogSinks.Remove(logSink);
            return ErrorCode.eSuccess;
        }

        /// <summary>
        /// Unregisters the log sinks and releases the native file manager.
        /// </summary>
        private unsafe void CleanUp()
        {
            if (m_pFileManager != null)
            {
                // The keys are copied to a list first because UnregisterLogSink removes entries,
                // and changing a Dictionary while enumerating its Keys makes the enumerator throw.
                foreach (ILogSink logSink in new System.Collections.Generic.List<ILogSink>(m_LogSinks.Keys))
                {
                    UnregisterLogSink(logSink);
                }
                // Release must follow the loop: once m_pFileManager is null, UnregisterLogSink
                // returns eAlreadyClosed without reaching the native side.
                MDF4Lib.Native.Release(m_pFileManager);
                // A second CleanUp finds null and does nothing.
                m_pFileManager = null;
            }
        }
    }
}
