/*
 * Writes byte arrays to a rotating file through a 2048-byte BufferedStream and starts a new file
 * once the current one reaches a size limit. NewFile resolves the name pattern and opens the file
 * and buffer, WriteByteArrayToFile queues writes on the buffer, and CloseFile drains, flushes and
 * closes them; ReplaceFile chains CloseFile and NewFile. These methods share fileStream,
 * streamBuffer and WriteTask under one lock. Because C# locks are reentrant, the nested calls from
 * ReplaceFile and the private helpers do not deadlock. Subclasses decide in WriteToFile how a
 * message becomes bytes.
 */
using RENDANOR.TDMS.Writer;
using System;
using System.Linq;
using System.IO;
using System.Threading.Tasks;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public abstract class AsciiFileWriter : IFileTypeStrategy
    {
        public FileStream fileStream;
        public BufferedStream streamBuffer;
        public Task WriteTask;
        /// <summary>
        /// Size limit in bytes, checked against the file's current length before each write.
        /// </summary>
        public int maxFileSize;
        public int FileFormat;
        int streamBufferSize = 2048;
        private string FilenameWithTags;
        private readonly object locker = new object();

        public AsciiFileWriter(string FilenameWithTags, int maxFileSize)
        {
            this.FilenameWithTags = FilenameWithTags;
            this.maxFileSize = maxFileSize;
        }

        public abstract void WriteToFile(EventAggregatorMessage Message);

        public void NewFile()
        {
            lock (locker)
            {
                CreateNewFile();
            }
        }

        public void CloseFile()
        {
            lock (locker)
            {
                // Buffered bytes must reach the file before it is closed, so the last write task
                // is ended and the buffer flushed first.
                EndWriteTaskAndFlushStreamBuffer();
                CloseFileIfOpen();
                CloseStreamBufferIfExists();
            }
        }

        public void ReplaceFile()
        {
            lock (locker)
            {
                CloseFile();
                NewFile();
            }
        }

        public void WriteByteArrayToFile(byte[] dataToWrite)
        {
            lock(locker)
            {
                // Empty arrays are dropped silently, as are writes made before NewFile or after
                // the stream can no longer write.
                if ((dataToWrite.Length > 0) && (fileStream != null) && fileStream.CanWrite)
                {
                    //normal write: pure writing without any handling needed
                    if (fileStream.Length < maxFileSize)
                    {
                        // The file length counts only bytes the buffer has already passed on, so
                        // this check can lag behind what has actually been written.
                        WriteTask = streamBuffer.WriteAsync(dataToWrite, 0, dataToWrite.Length);
                    }
                    //handle recording: write the last dataset and handle the new file then for the next dataset
                    else
                    {
                        // Once the limit is reached, the current array still goes into the old
                        // file, and only then does ReplaceFile close that file and open the next.
                        // A file therefore ends past maxFileSize rather than splitting an array.
                        WriteTask = streamBuffer.WriteAsync(dataToWrite, 0, dataToWrite.Length);
                        ReplaceFile();
                    }
                }
            }
        }

        private void CloseStreamBufferIfExists()
        {
            lock (locker)
            {
                if (streamBuffer != null)
                {
                    streamBuffer.Close();
                    streamBuffer.Dispose();
                }
            }
        }

        private void CloseFileIfOpen()
        {
            lock(locker)
            {
                if (fileStream != null)
                {
                    fileStream.Flush();
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
        }

        private void EndWriteTaskAndFlushStreamBuffer()
        {
            lock (locker)
            {
                if (WriteTask != null)
                {
                    streamBuffer.EndWrite(WriteTask);
                    streamBuffer.Flush();
                    WriteTask.Dispose();
                }
            }
        }
        private void CreateNewFile()
        {
            lock(locker)
            {
                // The buffer wraps the new stream, so both fields are replaced together, and bytes
                // reach the file only when the buffer fills or is flushed.
                fileStream = GetNewFilestream(FilenameWithTags);
                streamBuffer = new BufferedStream(fileStream, streamBufferSize);
            }
        }

        private FileStream GetNewFilestream(string PathWithTags)
        {
            lock (locker)
            {
                string path = PathWithTags;
                // Tags are replaced from the local clock, <time> as HHmmssfff (hours through
                // milliseconds) and <date> as yyyyMMdd, so files opened at different moments get
                // different names.
                path = path.Replace("<time>", DateTime.Now.ToString("HHmmssfff"));
                path = path.Replace("<date>", DateTime.Now.ToString("yyyyMMdd"));

                // CreateDirectory on an existing parent does nothing, so this only ensures the
                // parent exists; a bare file name has none and goes to the working folder.
                if (!string.IsNullOrEmpty(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }

                // If the name is taken, an index is inserted before the extension and counted up
                // until the name is free. For example, with trace.asc and trace(1).asc present,
                // the file opens as trace(2).asc.
                if (File.Exists(path))
                {
                    string dir = Path.GetDirectoryName(path);
                    string newPath = "";
                    bool pathExists = true;
                    int index = 1;
                    while (pathExists)
                    {
                        newPath = Path.Combine(dir, Path.GetFileNameWithoutExtension(path) + "(" + index.ToString() + ")" + Path.GetExtension(path));
                        pathExists = File.Exists(newPath);
                        index++;
                    }

                    return File.OpenWrite(newPath);
                }
                else
                {
                    return File.OpenWrite(path);
                }
            }
        }
    }
}
