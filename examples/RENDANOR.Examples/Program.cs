/*
 * Runs one example chosen by the first command-line argument. The second argument, when given,
 * overrides that example's default file or folder. For "streaming", the optional third to fifth
 * arguments give the IP and the two ports, and the ports are read with int.Parse, which throws on
 * text that is not a number. A known subcommand returns 0; anything else, including no arguments,
 * prints the usage and returns 1.
 */
using System;

namespace RENDANOR.Examples
{
    /// <summary>
    /// One subcommand per library part: each does its caller's part and prints what came back.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Null when only the subcommand is given, so each case falls back to its own default
            // through ??.
            string target = args.Length > 1 ? args[1] : null;
            switch (args.Length > 0 ? args[0] : "")
            {
                case "tdms":
                    TdmsExample.Run(target ?? "example.tdms");
                    return 0;
                case "messages":
                    MessagesExample.Run(target ?? "messages");
                    return 0;
                case "streaming":
                    // Each optional argument is checked on its own: with three arguments, the
                    // ports keep their defaults of 5001 for CAN/LIN and 5000 for analog.
                    StreamingExample.Run(target ?? "streaming", args.Length > 2 ? args[2] : "127.0.0.1", args.Length > 3 ? int.Parse(args[3]) : 5001, args.Length > 4 ? int.Parse(args[4]) : 5000);
                    return 0;
                case "dialogs":
                    DialogsExample.Run(target ?? "dialogs");
                    return 0;
                case "mdf":
                    MdfExample.Run(target ?? "example.mf4");
                    return 0;
                case "ltt":
                    LttExample.Run(target ?? "ltt");
                    return 0;
                default:
                    Console.WriteLine("usage: RENDANOR.Examples.exe tdms <file> | messages <folder> | streaming <folder> [ip canLinPort analogPort] | dialogs <folder> | mdf <file> | ltt <folder>");
                    return 1;
            }
        }
    }
}
