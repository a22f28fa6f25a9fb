// Stand-in for the native MDF4 library (MDF4Lib): files on disk, and the file manager's jobs.
// A file of this stand-in is NOT an ASAM MDF4 file: it is a header line, then the file model
// serialized by BinaryFormatter. Opening anything else fails with eInvalidFileFormat.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace MDF4Lib
{
    /// <summary>
    /// Storage writes a model as a fixed ASCII header followed by a BinaryFormatter stream, and its
    /// Load gives null when the header does not match or deserialization throws, which ManagerModel
    /// turns into eInvalidFileFormat. ManagerModel's Create accepts versions 400 to 420 and saves
    /// the new file as unfinished, while Open sets Writable only for mode 2. Sort and FinalizeFile
    /// share Transform, which loads the source and refuses an existing other destination without
    /// flag 1. It then steps progress once per group, where a false Step ends with eCanceled,
    /// applies the change and saves unless flag 8 is set, keeping the Unfinalized state. Sort
    /// reorders each group's records by ascending TimeNs of their index. Load and Create failures
    /// are logged at level 2, and a sink receives a message whose level is at least the sink's
    /// minimum.
    /// </summary>
    internal static class Storage
    {
        private static readonly byte[] Header = Encoding.ASCII.GetBytes("MDF4Lib stand-in file (not ASAM MDF4)\n");

        /// <summary>
        /// Writes the file; unfinished marks a file written while still open. A path that cannot be
        /// written answers eNoWriteAccess.
        /// </summary>
        internal static Err Save(FileModel file, bool unfinished = false)
        {
            lock (file)
            {
                file.Unfinalized = unfinished;
                try
                {
                    using (var stream = new FileStream(file.Path, FileMode.Create, FileAccess.Write, FileShare.Read))
                    {
                        stream.Write(Header, 0, Header.Length);
                        new BinaryFormatter().Serialize(stream, file);
                    }
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    return Err.eNoWriteAccess;
                }
                return Err.eSuccess;
            }
        }

        internal static FileModel Load(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var header = new byte[Header.Length];
                if (stream.Read(header, 0, header.Length) != header.Length || !header.SequenceEqual(Header))
                {
                    return null;
                }
                try
                {
                    var file = (FileModel)new BinaryFormatter().Deserialize(stream);
                    file.Path = path;
                    return file;
                }
                catch (Exception)
                {
                    // A truncated or damaged file fails in many ways while it is read back.
                    return null;
                }
            }
        }
    }

    /// <summary>
    /// Creates, opens, sorts, finalizes and validates files, and hands its messages to the log
    /// sinks registered at or below the message's level.
    /// </summary>
    public class ManagerModel
    {
        private readonly List<Tuple<IntPtr, object, int>> sinks = new List<Tuple<IntPtr, object, int>>();
        private int nextToken;

        internal static string Version(ref byte major, ref byte minor, ref byte revision)
        {
            major = 1;
            minor = 0;
            revision = 0;
            return "1.0.0";
        }

        internal IntPtr AddSink(object sink, int minimumLevel)
        {
            var token = (IntPtr)(++nextToken);
            sinks.Add(Tuple.Create(token, sink, minimumLevel));
            return token;
        }

        internal void RemoveSink(IntPtr token) => sinks.RemoveAll(s => s.Item1 == token);

        internal int Log(int level, string message)
        {
            foreach (var sink in sinks.Where(s => level >= s.Item3).ToList())
            {
                Native.Call(sink.Item2, "OnLogEntry", level, message);
            }
            return 0;
        }

        internal FileModel Create<E>(string path, ushort version, string programId, ref E errorCode) where E : struct
        {
            if (version < 400 || version > 420 || string.IsNullOrEmpty(path))
            {
                Log(2, "Cannot create '" + path + "': MDF version " + version + " is not supported.");
                return Native.Fail<FileModel, E>(ref errorCode, Err.eInvalidArgument);
            }
            var file = new FileModel { Path = Path.GetFullPath(path), Version = version, ProgramId = programId ?? "MDF4Lib", Writable = true };
            file.History.Add(CreatorInfoModel.Create(file.ProgramId, "created"));
            Err saved = Storage.Save(file, true);
            if (saved != Err.eSuccess)
            {
                Log(2, "Cannot write '" + file.Path + "'.");
                return Native.Fail<FileModel, E>(ref errorCode, saved);
            }
            Log(0, "Created '" + file.Path + "'.");
            return file;
        }

        internal FileModel Open<E>(string path, int mode, ref E errorCode) where E : struct
        {
            FileModel file = Load(path, ref errorCode);
            if (file != null)
            {
                file.Writable = mode == 2;
                if (file.Writable)
                {
                    file.History.Add(CreatorInfoModel.Create(file.ProgramId, "opened for writing"));
                }
                Log(0, "Opened '" + path + "'.");
            }
            return file;
        }

        private FileModel Load<E>(string path, ref E errorCode) where E : struct
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Log(2, "File '" + path + "' not found.");
                return Native.Fail<FileModel, E>(ref errorCode, Err.eFileNotFound);
            }
            FileModel file = Storage.Load(path);
            if (file == null)
            {
                Log(2, "'" + path + "' is not a file of this library.");
                return Native.Fail<FileModel, E>(ref errorCode, Err.eInvalidFileFormat);
            }
            return file;
        }

        /// <summary>
        /// Loads the source, changes it and writes it to the destination (the source itself when
        /// none is given); flag 1 allows overwriting an existing destination, flag 8 (test mode)
        /// only checks.
        /// </summary>
        private int Transform(string source, string destination, uint flags, object callback, string job, Action<FileModel> change)
        {
            var progress = new Progress(callback, job + " " + source);
            int error = 0;
            FileModel file = Load(source, ref error);
            if (file == null)
            {
                return progress.Finish((Err)error, job + " failed.");
            }
            bool inPlace = string.IsNullOrEmpty(destination) || Path.GetFullPath(destination) == Path.GetFullPath(source);
            if (!inPlace && File.Exists(destination) && (flags & 1) == 0)
            {
                return progress.Finish(Err.eFileExists, destination + " exists.");
            }
            for (int i = 0; i < file.Groups.Count; i++)
            {
                if (!progress.Step(100 * i / Math.Max(1, file.Groups.Count)))
                {
                    return progress.Finish(Err.eCanceled, job + " canceled.");
                }
            }
            change(file);
            if ((flags & 8) == 0)
            {
                file.Path = inPlace ? source : destination;
                Err saved = Storage.Save(file, file.Unfinalized);
                if (saved != Err.eSuccess)
                {
                    return progress.Finish(saved, "Cannot write " + file.Path + ".");
                }
            }
            progress.Step(100);
            Log(0, job + " '" + source + "' done.");
            return progress.Finish(Err.eSuccess, job + " done.");
        }

        internal int Sort(string source, string destination, uint flags, object callback) =>
            Transform(source, destination, flags, callback, "Sort", file =>
            {
                foreach (GroupModel group in file.Groups)
                {
                    var order = Enumerable.Range(0, group.Records.Count).OrderBy(group.TimeNs).ToList();
                    group.Records = order.Select(i => group.Records[i]).ToList();
                }
            });

        internal int FinalizeFile(string source, string destination, uint flags, object callback) =>
            Transform(source, destination, flags, callback, "Finalize", file => file.Unfinalized = false);

        /// <summary>
        /// Reports records out of time order, and with the flags an unfinished file (8) and
        /// malformed XML comments (4); flag 1 adds warnings for groups without records.
        /// </summary>
        internal int Validate(string path, uint flags, object validateCallback, object progressCallback)
        {
            var progress = new Progress(progressCallback, "Validate " + path);
            int error = 0;
            FileModel file = Load(path, ref error);
            if (file == null)
            {
                return progress.Finish((Err)error, "Validation failed.");
            }
            int errors = 0;
            Action<string, string, string> report = (message, node, property) =>
            {
                errors++;
                Native.Call(validateCallback, "OnError", message, node, property, 0);
            };
            if ((flags & 8) != 0 && file.Unfinalized)
            {
                report("The file is not finalized.", "HD", "Unfinalized");
            }
            for (int i = 0; i < file.Groups.Count; i++)
            {
                GroupModel group = file.Groups[i];
                if (!progress.Step(100 * i / file.Groups.Count))
                {
                    return progress.Finish(Err.eCanceled, "Validation canceled.");
                }
                if (!group.IsSorted)
                {
                    report("Records are out of time order.", "CG " + group.Name, "Records");
                }
                if ((flags & 1) != 0 && group.Records.Count == 0)
                {
                    Native.Call(validateCallback, "OnWarning", "The group has no records.", "CG " + group.Name, "Records", 0);
                }
            }
            if ((flags & 4) != 0)
            {
                var comments = new[] { Tuple.Create("HD", file.Comment) }
                    .Concat(file.Groups.Select(g => Tuple.Create("CG " + g.Name, g.Comment)))
                    .Concat(file.Groups.SelectMany(g => g.AllChannels).Select(c => Tuple.Create("CN " + c.Name, c.Comment)))
                    .Concat(file.Events.Select(e => Tuple.Create("EV " + e.Name, e.Comment)));
                foreach (var comment in comments.Where(c => c.Item2 != null && c.Item2.IsMalformed))
                {
                    report("The XML comment is malformed.", comment.Item1, "Comment");
                }
            }
            progress.Step(100);
            return progress.Finish(errors > 0 ? Err.eValidationFailed : Err.eSuccess, errors + " problems found.");
        }
    }
}
