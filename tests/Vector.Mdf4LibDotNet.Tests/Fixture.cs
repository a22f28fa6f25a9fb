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
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "mdf_" + Guid.NewGuid().ToString("N"));

        public Mdf()
        {
            Directory.CreateDirectory(Folder);
            Manager = Library.GetFileManager();
        }

        public string this[string name] => Path.Combine(Folder, name);

        public IFile Create(string name)
        {
            ErrorCode errorCode = ErrorCode.eSuccess;
            IFile file = Manager.CreateFile(this[name], 410, ref errorCode, 0u, true, "tests");
            if (errorCode != ErrorCode.eSuccess) throw new InvalidOperationException(errorCode.ToString());
            return file;
        }

        public void Dispose()
        {
            Manager.Dispose();
            Library.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    public class LogSink : ILogSink
    {
        public readonly List<string> Entries = new List<string>();

        public void OnLogEntry(LogSinkLevel level, string msg) => Entries.Add(level + " " + msg);

        public string GetIdentifier() => "test";

        public void Dispose()
        {
        }
    }
}
