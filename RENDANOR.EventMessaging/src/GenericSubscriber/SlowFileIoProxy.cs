/*
 * Moves file operations off the caller's thread. Each call on this IFileTypeStrategy becomes a
 * command in a blocking queue, and a background task executes the commands in order against the
 * wrapped strategy. NewFile creates the queue, queues the file opening and starts the consumer;
 * WriteToFile queues writes; CloseFile queues the closing, stops further adds, waits for the
 * consumer to drain the queue and then releases the queue and task. NewFile must therefore come
 * before any writes and before CloseFile, and each session uses a fresh queue and task.
 */
using RENDANOR.TDMS.Writer;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    class SlowFileIoProxy : IFileTypeStrategy
    {
        private readonly IFileTypeStrategy file;
        private Task CommandClientTask;
        private BlockingCollection<ICommand> CommandQueue;
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly object thisLock = new object();
        /// <summary>
        /// Counts writes accepted into the queue during one session, not writes completed. It is
        /// reset in NewFile and logged by CloseFile.
        /// </summary>
        uint MessageCounter;

        public SlowFileIoProxy(IFileTypeStrategy file)
        {
            this.file = file;
        }
        public void CloseFile()
        {
            lock (thisLock)
            {            
                CommandQueue.Add(new CloseFileCommand(this.file));
                // After CompleteAdding, further WriteToFile calls are ignored, so CloseFileCommand
                // is the last command the consumer takes.
                CommandQueue.CompleteAdding();
            }
            // The wait runs outside the lock, so concurrent WriteToFile calls can still take the
            // lock and return. If the consumer ended with an exception, WaitAll throws an
            // AggregateException and the objects are not disposed.
            Task.WaitAll(CommandClientTask);

            if (MessageCounter <= 0)
            {
                Logger.Error(new Exception("No Messages received."));
            }
            else
            {
                Logger.Info("Number of messages written: " + MessageCounter.ToString());
            }

            lock (thisLock)
            {
                DisposeOfObjects();
            }
        }

        private void DisposeOfObjects()
        {
            CommandClientTask.Dispose();
            CommandClientTask = null;
            CommandQueue.Dispose();
            CommandQueue = null;
        }
        public void NewFile()
        {
            lock (thisLock)
            {
                try
                {
                    // The NewFileCommand is queued before the consumer starts, so it is the first
                    // command executed.
                    CommandQueue = new BlockingCollection<ICommand>(new ConcurrentQueue<ICommand>());
                    MessageCounter = 0;
                    CommandQueue.Add(new NewFileCommand(this.file));
                    CommandClientTask = Task.Run(() => CommandClient());
                }
                catch (Exception e)
                {
                    // The wrapped strategy's hash code is attached so the error can be matched to
                    // the Execute log lines, which print the same value.
                    e.Data.Add("File.HashCode", file.GetHashCode());
                    Logger.Error(e);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Only errors whose message contains one of these two TDMS handle texts are tolerated;
        /// every other exception ends the consumer.
        /// </summary>
        private static bool IsNotExpectedError(Exception ex)
        {
            return !ex.Message.Contains("NationalInstruments.Tdms.TdmsException: Invalid channel handle.")
                && !ex.Message.Contains("NationalInstruments.Tdms.TdmsException: Invalid channel group handle.");
        }

        private void CommandClient()
        {
            //runs in background
            while (true)        //take commands from Queue (blocking) until CloseFileCommand is executed!
            {
                try
                {
                    // Take blocks until a command arrives.
                    ICommand currentCommand = CommandQueue.Take();
                    Logger.Info("Execute command: " + currentCommand.Name + "  File.HashCode: " + this.file.GetHashCode().ToString());
                    currentCommand.Execute();
                    // Leaving the loop after the close command ends the task that CloseFile is
                    // waiting for.
                    if (currentCommand.Name == "CloseFileCommand")
                        break;
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    // A rethrow ends the loop and faults the task, so the commands still queued,
                    // including the close, are not run.
                    if (IsNotExpectedError(e))
                        throw e;
                    Logger.Info("Error not rethrown.");
                }
            }
        }

        public void WriteToFile(EventAggregatorMessage Message)
        {
            // The unlocked check skips locking when no session is open, and the second check under
            // the lock guards against CloseFile finishing in between.
            if (CommandQueue != null)
            {
                lock (thisLock)
                {
                    if (CommandQueue != null && !CommandQueue.IsAddingCompleted)
                    {
                        CommandQueue.Add(new WriteToFileCommand(this.file, Message));
                        MessageCounter++;
                    }
                }
            }
        }
    }

    internal class WriteToFileCommand : ICommand
    {
        readonly EventAggregatorMessage Message;
        readonly IFileTypeStrategy file;
        readonly private object SubscriptionDetails;
        public string Name { get; }
        public WriteToFileCommand(IFileTypeStrategy file, EventAggregatorMessage Message)
        {
            this.Message = Message;
            
            this.file = file;
            this.Name = "WriteToFileCommand";
        }
        public void Execute()
        {
            if(this.file != null)
            {
                this.file.WriteToFile(this.Message);
            }
        }
    }
    internal class NewFileCommand : ICommand
    {
        readonly IFileTypeStrategy file;
        public string Name { get; }
        public NewFileCommand(IFileTypeStrategy file)
        {
            this.Name = "NewFileCommand";
            this.file = file;
        }
        public void Execute()
        {
            file.NewFile();
        }
    }
    internal class CloseFileCommand : ICommand
    {
        readonly IFileTypeStrategy file;
        public string Name { get; }
        public CloseFileCommand(IFileTypeStrategy file)
        {
            this.Name = "CloseFileCommand";
            this.file = file;
        }
        public void Execute()
        {
            file.CloseFile();
        }
    }

}
