/*
 * Sets up an isolated MDF test: Mdf owns one library, the file manager taken from it and a
 * uniquely named temporary folder, and its indexer and Create turn bare file names into files
 * inside that folder. LogSink and Progress record each callback they receive as a string, so tests
 * can compare the calls afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Vector.Mdf4LibDotNet;

namespace Vector.Mdf4LibDotNet.Tests
{
    /// <summary>
    /// A library, its file manager and a temporary folder for one test.
    /// </summary>
    public class Mdf : IDisposable
    {
        public readonly VMdf4Lib Library = new VMdf4Lib();
        public readonly IFileManager Manager;
        /// <summary>
        /// The GUID in "N" format (32 hex digits, no hyphens) gives each fixture its own folder, so
        /// parallel tests do not share files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "mdf_" + Guid.NewGuid().ToString("N"));

        public Mdf()
        {
            Directory.CreateDirectory(Folder);
            Manager = Library.GetFileManager();
        }

        /// <summary>
        /// Only joins the path; it neither creates nor checks the file.
        /// </summary>
        public string this[string name] => Path.Combine(Folder, name);

        public IFile Create(string name)
        {
            ErrorCode errorCode = ErrorCode.eSuccess;
            // Creates an MDF 4.10 file (410); any code other than eSuccess becomes an
            // InvalidOperationException carrying the code's name, so a failed create never returns
            // a file.
            IFile file = Manager.CreateFile(this[name], 410, ref errorCode, 0u, true, "tests");
            if (errorCode != ErrorCode.eSuccess) throw new InvalidOperationException(errorCode.ToString());
            return file;
        }

        public void Dispose()
        {
            // The manager is released before the library it came from, and only then is the folder
            // deleted recursively, with any files the test left in it.
            Manager.Dispose();
            Library.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    public class LogSink : ILogSink
    {
        public readonly List<string> Entries = new List<string>();

        /// <summary>
        /// Entries read like "eError msg": the enum name, a space, then the message.
        /// </summary>
        public void OnLogEntry(LogSinkLevel level, string msg) => Entries.Add(level + " " + msg);

        public string GetIdentifier() => "test";

        public void Dispose()
        {
        }
    }
}

namespace Vector.Mdf4LibDotNet.Tests
{
    public class Progress : IProgressCallback, IValidateFileCallback
    {
        public readonly System.Collections.Generic.List<string> Calls = new System.Collections.Generic.List<string>();
        public bool Cancel;

        public void OnInitialize(string message) => Calls.Add("init");
        public void OnFinish(ErrorCode result, string message) => Calls.Add("finish " + result);
        /// <summary>
        /// Progress always lets the operation continue; the only way to stop it is setting Cancel,
        /// which OnCheckCancel returns.
        /// </summary>
        public bool OnProgress(byte percentage) => true;
        public bool OnCheckCancel() => Cancel;
        public void OnError(string message, string nodeName, string propertyName, MessageTypeValidateCallback messageType) => Calls.Add("error " + nodeName + ": " + message);
        public void OnWarning(string message, string nodeName, string propertyName, MessageTypeValidateCallback messageType) => Calls.Add("warning " + nodeName + ": " + message);
        public void Dispose()
        {
        }
    }
}
