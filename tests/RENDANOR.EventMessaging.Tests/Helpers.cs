/*
 * Provides test fixtures: a scratch directory under the system temp path that lives from
 * construction to Dispose, and factories for CAN and LIN messages with a fixed timestamp and
 * direction, so callers vary only bus, id and payload.
 */
using System;
using System.IO;
using RENDANOR.EventMessaging;
using RENDANOR.EventMessaging.GenericSubscriber;

// The file tests read sizes that background writes reach late when the thread pool is busy.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RENDANOR.EventMessaging.Tests
{
    public class TempFolder : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format gives each instance its own directory name.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "em_" + Guid.NewGuid().ToString("N"));

        public TempFolder() => Directory.CreateDirectory(Path);

        public string File(string name) => System.IO.Path.Combine(Path, name);

        public string[] Files(string pattern = "*") => Directory.GetFiles(Path, pattern);

        /// <summary>
        /// The delete is recursive, so files the test wrote go with it; it throws if one of them is
        /// still open.
        /// </summary>
        public void Dispose() => Directory.Delete(Path, true);
    }

    public static class Messages
    {
        /// <summary>
        /// DLC follows the payload length, so Can("CAN 1", 5) has no data bytes and DLC 0.
        /// </summary>
        public static GenericCanMessage Can(string bus, uint id, params byte[] data) =>
            new GenericCanMessage(new GenericCanMessageStruct { Interface = bus, CanId = id, TimeStamp = 1.5, IsRxMessage = true, DLC = (uint)data.Length, Data = data });

        public static GenericLinMessage Lin(string bus, params byte[] data) =>
            new GenericLinMessage(new GenericLinMessageStruct { Interface = bus, TimeStamp = 2.25, IsRxMessage = false, Data = data });
    }
}
