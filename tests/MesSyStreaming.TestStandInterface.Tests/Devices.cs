/*
 * Provides the simulated devices and the temporary folders that the streaming tests share, and
 * turns off parallel test runs because the API keeps process-wide state. Devices starts four
 * loopback devices once for the collection and stops them when it is disposed. DevicesCollection
 * ties that lifetime to every class in the "devices" collection. Folder gives each test a uniquely
 * named temp directory and deletes it recursively on Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using MesSyDevice;
using Xunit;

// The API works on process-wide singletons (aggregator, manager, publishers keyed by IP).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MesSyStreaming.TestStandInterface.Tests
{
    /// <summary>
    /// Plays two analog and two CAN/LIN devices on loopback for the whole test run.
    /// </summary>
    public class Devices : IDisposable
    {
        public const int AnalogPort = 47301, CanLinPort = 47302;
        private readonly Device[] devices;

        public Devices()
        {
            // Each configuration string is split on spaces and passed to the device. The second
            // CAN/LIN device also gets 1000 CAN frames on source 1, which the rotation test uses.
            devices = new Device[] { Make(new AnalogDevice(), "127.0.0.1", AnalogPort, "analog 0 100", "analog 5 -7"),
                                     Make(new AnalogDevice(), "127.0.0.2", AnalogPort, "analog 0 200"),
                                     Make(new CanLinDevice(), "127.0.0.1", CanLinPort, "can 0 0x100 0102 rx", "can 0 0x200 3412 tx", "lin 2 0x10 AABB rx"),
                                     Make(new CanLinDevice(), "127.0.0.2", CanLinPort, new[] { "timestamp on", "lin 3 0x11 CC tx" }.Concat(Enumerable.Range(0, 1000).Select(i => "can 1 0x300 " + i.ToString("X8"))).ToArray()) };
        }

        private static Device Make(Device device, string ip, int port, params string[] items)
        {
            foreach (string item in items)
            {
                device.Configure(item.Split(' '));
            }
            // Configuration has to be complete before Start runs the device on the given address
            // and port.
            device.Start(IPAddress.Parse(ip), port);
            return device;
        }

        public void Dispose()
        {
            foreach (Device device in devices)
            {
                device.Stop();
            }
        }
    }

    [CollectionDefinition("devices")]
    public class DevicesCollection : ICollectionFixture<Devices>
    {
    }

    public class Folder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "messy_" + Guid.NewGuid().ToString("N"));

        public Folder() => Directory.CreateDirectory(Path);

        public string this[string name] => System.IO.Path.Combine(Path, name);

        /// <summary>
        /// Sorting by path length before name puts a base file ahead of its (1) and (2) variants.
        /// </summary>
        public string[] Files(string pattern) => Directory.GetFiles(Path, pattern).OrderBy(f => f.Length).ThenBy(f => f).ToArray();

        public void Dispose() => Directory.Delete(Path, true);

        /// <summary>
        /// The tests rely on fixed sleeps, 800 ms by default, to let the devices send data.
        /// </summary>
        public static void Wait(int milliseconds = 800) => Thread.Sleep(milliseconds);
    }
}
