// Stand-in for the MesSy measurement devices: plays an analog device or a CAN/LIN device on a
// loopback address and port, streaming what its command line or input file tells it to send.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace MesSyDevice
{
    /// <summary>
    /// Usage: MesSyDevice.exe analog|canlin &lt;ip&gt; &lt;port&gt; [--file &lt;input&gt;] [item ...]
    /// Each item (or line of the input file) is one of:
    ///   "analog &lt;channel&gt; &lt;value&gt;" or "analog &lt;channel&gt; sine &lt;amplitude&gt; &lt;Hz&gt;"
    ///   "can &lt;source&gt; &lt;id&gt; &lt;hex data&gt; [rx|tx]"
    ///   "lin &lt;source&gt; &lt;id&gt; &lt;hex data&gt; [rx|tx]"
    ///   "timestamp on" (serial packets carry the controller timestamp block)
    /// Ids are hexadecimal with 0x, sources are the StreamingSource values (0, 1: CAN; 2-6: serial).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: MesSyDevice.exe analog|canlin <ip> <port> [--file <input>] [\"can 0 0x100 0102\" ...]");
                return 1;
            }
            var items = args.Skip(3).ToList();
            int file = items.IndexOf("--file");
            if (file >= 0)
            {
                items.AddRange(File.ReadAllLines(items[file + 1]).Where(line => line.Trim().Length > 0 && !line.StartsWith("#")));
                items.RemoveRange(file, 2);
            }
            Device device = args[0] == "analog" ? new AnalogDevice() : new CanLinDevice();
            foreach (string item in items)
            {
                device.Configure(item.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            }
            device.Start(IPAddress.Parse(args[1]), int.Parse(args[2]));
            Console.WriteLine($"{args[0]} device on {args[1]}:{args[2]}; Ctrl+C ends it.");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
