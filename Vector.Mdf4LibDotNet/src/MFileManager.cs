/*
 * Wraps a native MDF4 file manager pointer behind the managed IFileManager interface, keeping that
 * pointer next to a table that maps managed log sinks to IntPtr values. The public overloads here
 * only fill in default arguments and convert enum flags to uint before forwarding to the fullest
 * overload of each operation. The defaults are shared read mode, multithreading allowed, zero
 * option flags, no progress callback and no program id. Destroy, Dispose and Dispose(bool) all end
 * in CleanUp, so teardown has one path.
 */
using System;

namespace Vector.Mdf4LibDotNet
{
    internal sealed unsafe partial class MFileManager : IFileManager
    {
        /// <summary>
        /// Raw pointer to the unmanaged file manager, stored exactly as passed to the constructor
        /// and handed back unchanged by GetPtr.
        /// </summary>
        private MDF4Lib.IFileManager*                   m_pFileManager;
        /// <summary>
        /// Maps each registered managed log sink to an IntPtr. As a Dictionary key, a sink can be
        /// held at most once. The table starts empty.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<ILogSink, IntPtr> m_LogSinks;

        public MFileManager(MDF4Lib.IFileManager* pFileManager)
        {
            m_pFileManager = pFileManager;
            m_LogSinks     = new System.Collections.Generic.Dictionary<ILogSink, IntPtr>();
        }

        /// <summary>
        /// Private teardown entry that goes straight to CleanUp, the same step both Dispose paths
        /// use.
        /// </summary>
        private void Destroy()
        {
            CleanUp();
        }

        public IntPtr GetPtr()
        {
            return (IntPtr)m_pFileManager;
        }

        public IFile OpenFile(string filePath)
        {
            // The error code filled in by the full overload is a local and is dropped here.
            // Callers that need the failure reason must use an overload taking ref ErrorCode.
            ErrorCode errorCode = default(ErrorCode);
            return OpenFile(filePath, ref errorCode, OpenFileMode.eReadShare, true);
        }

        public IFile OpenFile(string filePath, OpenFileMode mode)
        {
            ErrorCode errorCode = default(ErrorCode);
            return OpenFile(filePath, ref errorCode, mode, true);
        }

        public IFile OpenFile(string filePath, OpenFileMode mode, bool allowMultiThreading)
        {
            ErrorCode errorCode = default(ErrorCode);
            return OpenFile(filePath, ref errorCode, mode, allowMultiThreading);
        }

        public ErrorCode SortFile(string srcFilePath,
                                  string dstFilePath)
        {
            // 0u is an exact uint match, so this binds straight to the raw-flags overload with no
            // options and no progress callback rather than to the enum overload.
            return SortFile(srcFilePath, dstFilePath, 0u, null);
        }

        public ErrorCode SortFile(string srcFilePath,
                                  string dstFilePath,
                                  SortFileOptionFlags flags)
        {
            return SortFile(srcFilePath, dstFilePath, flags, null);
        }

        public ErrorCode SortFile(string srcFilePath,
                                  string dstFilePath,
                                  SortFileOptionFlags flags,
                                  IProgressCallback progressCallback)
        {
            // The cast to uint is what routes this call to the raw-flags overload. Without it,
            // overload resolution would pick this same method again and recurse without end.
            return SortFile(srcFilePath, dstFilePath, (uint)flags, progressCallback);
        }

        public IFile CreateFile(string filePath, ushort mdfVersion, CreateFileOptionFlags flags, bool allowMultiThreading, string progId)
        {
            ErrorCode errorCode = default(ErrorCode);
            // Only this progId-taking form forwards a caller's program id. The shorter CreateFile
            // overloads pass null, and the shortest also default to multithreading on.
            return CreateFile(filePath, mdfVersion, ref errorCode, (uint)flags, allowMultiThreading, progId);
        }

        public IFile CreateFile(string filePath,
                                ushort mdfVersion,
                                CreateFileOptionFlags flags,
                                bool allowMultiThreading)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateFile(filePath, mdfVersion, ref errorCode, (uint)(flags), allowMultiThreading, null);
        }

        public IFile CreateFile(string filePath,
                                ushort mdfVersion,
                                CreateFileOptionFlags flags)
        {
            ErrorCode errorCode = default(ErrorCode);
            return CreateFile(filePath, mdfVersion, ref errorCode, (uint)(flags), true, null);
        }

        public IFile CreateFile(string filePath,
                                ushort mdfVersion)
        {
            ErrorCode errorCode = default(ErrorCode);
            // Fewest arguments: no option flags, multithreading enabled and no program id. Any
            // error code reported is discarded.
            return CreateFile(filePath,
                              mdfVersion,
                              ref errorCode,
                              0u,
                              true,
                              null);
        }

        public IFile CreateFile(string filePath,
                                ushort mdfVersion,
                                ref ErrorCode errorCode,
                                uint flags,
                                bool allowMultiThreading)
        {
            return CreateFile(filePath, mdfVersion, ref errorCode, flags, allowMultiThreading, null);
        }

        public IFile CreateFile(string filePath,
                                ushort mdfVersion,
                                ref ErrorCode errorCode,
                                CreateFileOptionFlags flags,
                                bool allowMultiThreading)
        {
            return CreateFile(filePath, mdfVersion, ref errorCode, (uint)(flags), allowMultiThreading, null);
        }

        public IFile CreateFile(string filePath,
                                ushort mdfVersion,
                                ref ErrorCode errorCode,
                                CreateFileOptionFlags flags,
                                bool allowMultiThreading,
                                string progId)
        {
            // As with the other enum overloads, the uint cast keeps this from resolving back to
            // itself and moves the call to the raw-flags form.
            return CreateFile(filePath, mdfVersion, ref errorCode, (uint)(flags), allowMultiThreading, progId);
        }

        public ErrorCode FinalizeFile(string srcFilePath,
                                      string dstFilePath,
                                      FinalizeFileOptionFlags flags)
        {
            return FinalizeFile(srcFilePath, dstFilePath, (uint)(flags), null);
        }

        public ErrorCode FinalizeFile(string srcFilePath,
                                      string dstFilePath,
                                      FinalizeFileOptionFlags flags,
                                      IProgressCallback progressCallback)
        {
            // The uint cast selects the raw-flags FinalizeFile. With the enum type left as is,
            // this call would match this same method.
            return FinalizeFile(srcFilePath, dstFilePath, (uint)(flags), progressCallback);
        }

        public ErrorCode ValidateFile(string filePath,
                                      ValidateFileOptionFlags flags,
                                      IValidateFileCallback validateFileCallback)
        {
            return ValidateFile(filePath, (uint)flags, validateFileCallback, null);
        }

        public ErrorCode ValidateFile(string filePath,
                                      ValidateFileOptionFlags flags,
                                      IValidateFileCallback validateFileCallback,
                                      IProgressCallback progressCallback)
        {
            // Casting flags to uint forwards to the raw-flags ValidateFile with both callbacks.
            // The shorter overload above passes null for the progress callback.
            return ValidateFile(filePath, (uint)flags, validateFileCallback, progressCallback);
        }

        protected void Dispose(bool disposing)
        {
            // Both branches call CleanUp, so explicit disposal and a call with disposing false
            // tear down the same way.
            if (disposing)
            {
                // Dispose managed resources.
                CleanUp();
            }
            else
            {
                CleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to run a finalizer for this object, because CleanUp has
            // already run through Dispose(true).
            GC.SuppressFinalize(this);
        }
    }
}
